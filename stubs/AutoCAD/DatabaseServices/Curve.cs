// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): curves (Curve, Line, Circle, Arc, Ellipse) with their geometry computed.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // One piece of a curve's path: a straight segment or a circular arc in the plane of (XAxis, YAxis).
    internal sealed class PathSeg
    {
        public Point3d Start, End;
        public bool IsArc;
        public Point3d Center;
        public double Radius, StartAngle, Sweep; // Sweep > 0 turns from XAxis towards YAxis
        public Vector3d XAxis, YAxis;

        public static PathSeg Line(Point3d a, Point3d b) => new PathSeg { Start = a, End = b };

        public static PathSeg Arc(Point3d center, double radius, double startAngle, double sweep, Vector3d xAxis, Vector3d yAxis)
        {
            var s = new PathSeg { IsArc = true, Center = center, Radius = radius, StartAngle = startAngle, Sweep = sweep, XAxis = xAxis, YAxis = yAxis };
            s.Start = s.PointAtAngle(startAngle);
            s.End = s.PointAtAngle(startAngle + sweep);
            return s;
        }

        public double Length => IsArc ? Math.Abs(Sweep) * Radius : Start.DistanceTo(End);

        public Point3d PointAtAngle(double a) => Center + XAxis * (Radius * Math.Cos(a)) + YAxis * (Radius * Math.Sin(a));

        public Point3d PointAtDist(double d)
        {
            double len = Length;
            if (len == 0) return Start;
            if (!IsArc) return Start + (End - Start) * (d / len);
            return PointAtAngle(StartAngle + Math.Sign(Sweep) * d / Radius);
        }

        // Closest point to p and its distance along the segment from Start.
        public Point3d Closest(Point3d p, bool extend, out double along)
        {
            if (!IsArc)
            {
                Vector3d d = End - Start;
                double l2 = d.LengthSqrd;
                double t = l2 == 0 ? 0 : (p - Start).DotProduct(d) / l2;
                if (!extend) t = Math.Max(0, Math.Min(1, t));
                along = t * Math.Sqrt(l2);
                return Start + d * t;
            }
            Vector3d v = p - Center;
            double a = Math.Atan2(v.DotProduct(YAxis), v.DotProduct(XAxis));
            double off = Offset(a);
            if (extend || off <= Math.Abs(Sweep))
            {
                along = off * Radius;
                return PointAtAngle(a);
            }
            if (p.DistanceTo(Start) <= p.DistanceTo(End))
            {
                along = 0;
                return Start;
            }
            along = Length;
            return End;
        }

        // Turn from StartAngle to angle a in the direction of the sweep, in [0, 2pi).
        double Offset(double a)
        {
            double t = Sweep >= 0 ? a - StartAngle : StartAngle - a;
            t %= 2 * Math.PI;
            if (t < 0) t += 2 * Math.PI;
            return t;
        }

        public void AddTo(ref Extents3d? ext)
        {
            Add(ref ext, Start);
            Add(ref ext, End);
            if (!IsArc) return;
            for (int k = 0; k < 3; k++)
            {
                double a0 = Math.Atan2(YAxis[k], XAxis[k]);
                foreach (double a in new[] { a0, a0 + Math.PI })
                    if (Offset(a) <= Math.Abs(Sweep)) Add(ref ext, PointAtAngle(a));
            }
        }

        static void Add(ref Extents3d? ext, Point3d p)
        {
            if (ext == null) ext = new Extents3d(p, p);
            else
            {
                Extents3d e = ext.Value;
                e.AddPoint(p);
                ext = e;
            }
        }

        public PathSeg Transformed(Matrix3d m)
        {
            if (!IsArc) return Line(Start.TransformBy(m), End.TransformBy(m));
            Vector3d x = XAxis.TransformBy(m) * Radius, y = YAxis.TransformBy(m) * Radius;
            double r = x.Length;
            return Arc(Center.TransformBy(m), r, StartAngle, Sweep, x / r, y / y.Length);
        }
    }

    public abstract class Curve : Entity
    {
        // The path of the curve, start to end.
        internal abstract List<PathSeg> Path();

        internal virtual bool IsClosedCurve => false;

        public virtual Point3d StartPoint
        {
            get
            {
                List<PathSeg> path = Path();
                return path.Count == 0 ? Point3d.Origin : path[0].Start;
            }
            set => throw new Runtime.Exception(ErrorStatus.NotApplicable);
        }

        public virtual Point3d EndPoint
        {
            get
            {
                List<PathSeg> path = Path();
                return path.Count == 0 ? Point3d.Origin : path[path.Count - 1].End;
            }
            set => throw new Runtime.Exception(ErrorStatus.NotApplicable);
        }

        internal double PathLength
        {
            get
            {
                double len = 0;
                foreach (PathSeg s in Path()) len += s.Length;
                return len;
            }
        }

        // Area enclosed by the curve, closed by a chord from end to start when open (as AutoCAD does).
        public virtual double Area
        {
            get
            {
                List<PathSeg> path = Path();
                if (path.Count == 0) return 0;
                Vector3d x = path[0].IsArc ? path[0].XAxis : Vector3d.XAxis;
                Vector3d y = path[0].IsArc ? path[0].YAxis : Vector3d.YAxis;
                PlaneOf(path, ref x, ref y);
                double sum = 0;
                foreach (PathSeg s in path)
                {
                    sum += Cross(s.Start, s.End, x, y);
                    if (s.IsArc)
                    {
                        double t = Math.Abs(s.Sweep);
                        double sign = Math.Sign(s.Sweep) * Math.Sign(s.XAxis.CrossProduct(s.YAxis).DotProduct(x.CrossProduct(y)));
                        sum += sign * s.Radius * s.Radius * (t - Math.Sin(t));
                    }
                }
                sum += Cross(path[path.Count - 1].End, path[0].Start, x, y);
                return Math.Abs(sum) / 2;
            }
        }

        static double Cross(Point3d a, Point3d b, Vector3d x, Vector3d y)
        {
            Vector3d va = a - Point3d.Origin, vb = b - Point3d.Origin;
            return va.DotProduct(x) * vb.DotProduct(y) - vb.DotProduct(x) * va.DotProduct(y);
        }

        // Plane axes of the first arc of the path, if any, else the world XY plane.
        static void PlaneOf(List<PathSeg> path, ref Vector3d x, ref Vector3d y)
        {
            foreach (PathSeg s in path)
                if (s.IsArc)
                {
                    Vector3d n = s.XAxis.CrossProduct(s.YAxis);
                    if (n.Z < 0) n = -n;
                    Matrix3d m = Matrix3d.PlaneToWorld(n);
                    x = Vector3d.XAxis.TransformBy(m);
                    y = Vector3d.YAxis.TransformBy(m);
                    return;
                }
        }

        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend)
        {
            List<PathSeg> path = Path();
            Point3d best = StartPoint;
            double bestDist = double.MaxValue;
            for (int i = 0; i < path.Count; i++)
            {
                bool ext = extend && path.Count == 1;
                Point3d p = path[i].Closest(givenPoint, ext, out _);
                double d = p.DistanceTo(givenPoint);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = p;
                }
            }
            return best;
        }

        public Point3d GetPointAtDist(double value)
        {
            double len = PathLength, tol = 1e-9 * Math.Max(1, len);
            if (value < -tol || value > len + tol) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            List<PathSeg> path = Path();
            double rest = Math.Max(0, Math.Min(len, value));
            foreach (PathSeg s in path)
            {
                if (rest <= s.Length) return s.PointAtDist(rest);
                rest -= s.Length;
            }
            return EndPoint;
        }

        // Distance along the curve to the point of the curve closest to the given point.
        public double GetDistAtPoint(Point3d point)
        {
            // AutoCAD throws InvalidInput when the point is not on the curve; this stub never
            // checks and returns the distance along the curve to the nearest point instead.
            double before = 0, best = 0, bestDist = double.MaxValue;
            foreach (PathSeg s in Path())
            {
                Point3d p = s.Closest(point, false, out double along);
                double d = p.DistanceTo(point);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = before + along;
                }
                before += s.Length;
            }
            return best;
        }

        public virtual void ReverseCurve()
        {
            throw new Runtime.Exception(ErrorStatus.NotApplicable);
        }

        internal override Extents3d? ComputeExtents()
        {
            Extents3d? ext = null;
            foreach (PathSeg s in Path()) s.AddTo(ref ext);
            return ext;
        }

        // Axes of the plane with the given normal (AutoCAD's arbitrary-axis algorithm).
        internal static void PlaneAxes(Vector3d normal, out Vector3d x, out Vector3d y)
        {
            Matrix3d m = Matrix3d.PlaneToWorld(normal);
            x = Vector3d.XAxis.TransformBy(m);
            y = Vector3d.YAxis.TransformBy(m);
        }

        internal static double NormalizeAngle(double a)
        {
            a %= 2 * Math.PI;
            if (a < 0) a += 2 * Math.PI;
            return a;
        }

        // Angle in the plane of the normal of a vector given in world coordinates.
        internal static double AngleInPlane(Vector3d v, Vector3d normal)
        {
            PlaneAxes(normal, out Vector3d x, out Vector3d y);
            return NormalizeAngle(Math.Atan2(v.DotProduct(y), v.DotProduct(x)));
        }
    }

    public class Line : Curve
    {
        public Line(Point3d pointer1, Point3d pointer2)
        {
            StartPoint = pointer1;
            EndPoint = pointer2;
        }

        Point3d start, end;

        public override Point3d StartPoint { get => start; set => start = value; }
        public override Point3d EndPoint { get => end; set => end = value; }
        public double Length => start.DistanceTo(end);

        internal override List<PathSeg> Path() => new List<PathSeg> { PathSeg.Line(start, end) };

        public override void TransformBy(Matrix3d transform)
        {
            start = start.TransformBy(transform);
            end = end.TransformBy(transform);
        }

        public override void ReverseCurve()
        {
            (start, end) = (end, start);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(start);
            stretchPoints.Add(end);
        }
    }

    public class Circle : Curve
    {
        public Circle(Point3d center, Vector3d normal, double radius)
        {
            Center = center;
            Normal = normal;
            Radius = radius;
        }

        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }
        public override double Area => Math.PI * Radius * Radius;
        internal override bool IsClosedCurve => true;

        internal override List<PathSeg> Path()
        {
            PlaneAxes(Normal, out Vector3d x, out Vector3d y);
            return new List<PathSeg> { PathSeg.Arc(Center, Radius, 0, 2 * Math.PI, x, y) };
        }

        public override void TransformBy(Matrix3d transform)
        {
            PlaneAxes(Normal, out Vector3d x, out _);
            // Unlike AutoCAD, which throws when a circle is scaled non-uniformly, this stub keeps
            // a circle and scales the radius by how much the plane's x axis stretches; e.g. with
            // normal Z, scaling x by 2 and y by 1 turns radius r into 2r.
            Radius *= x.TransformBy(transform).Length;
            Center = Center.TransformBy(transform);
            Normal = Normal.TransformBy(transform).GetNormal();
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(Center);
        }
    }

    public class Arc : Curve
    {
        double startAngle, endAngle;

        public Arc() { }

        public Arc(Point3d center, double radius, double startAngle, double endAngle)
            : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }

        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            Center = center;
            Normal = normal;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public double Radius { get; set; }

        // Angles in the arc's plane, kept in [0, 2pi) as AutoCAD does; the arc runs counterclockwise from start to end.
        public double StartAngle { get => startAngle; set => startAngle = NormalizeAngle(value); }
        public double EndAngle { get => endAngle; set => endAngle = NormalizeAngle(value); }

        public double TotalAngle
        {
            get
            {
                double t = NormalizeAngle(endAngle - startAngle);
                return t == 0 ? 2 * Math.PI : t;
            }
        }

        internal override List<PathSeg> Path()
        {
            PlaneAxes(Normal, out Vector3d x, out Vector3d y);
            return new List<PathSeg> { PathSeg.Arc(Center, Radius, startAngle, TotalAngle, x, y) };
        }

        public override void TransformBy(Matrix3d transform)
        {
            // As with Circle, non-uniform scaling does not throw here: the radius follows the
            // length of the transformed x axis and the arc stays circular.
            PathSeg s = Path()[0].Transformed(transform);
            Vector3d n = Normal.TransformBy(transform).GetNormal();
            bool mirrored = s.XAxis.CrossProduct(s.YAxis).DotProduct(n) < 0;
            Center = s.Center;
            Radius = s.Radius;
            Normal = n;
            StartAngle = AngleInPlane((mirrored ? s.End : s.Start) - s.Center, n);
            EndAngle = AngleInPlane((mirrored ? s.Start : s.End) - s.Center, n);
        }

        public override void ReverseCurve()
        {
            Normal = -Normal;
            Vector3d vs = StartPoint - Center, ve = EndPoint - Center;
            StartAngle = AngleInPlane(ve, Normal);
            EndAngle = AngleInPlane(vs, Normal);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(StartPoint);
            stretchPoints.Add(EndPoint);
        }
    }

    public class Ellipse : Curve
    {
        const int Steps = 360;

        public Point3d Center { get; set; }
        public Vector3d Normal { get; set; } = Vector3d.ZAxis;
        public Vector3d MajorAxis { get; set; } = Vector3d.XAxis;
        /// <summary>
        /// No range check: AutoCAD only accepts a ratio in (0, 1], while this stub takes any value,
        /// and TransformBy can set it above 1 when the minor axis grows longer than the major one.
        /// </summary>
        public double RadiusRatio { get; set; } = 1;
        /// <summary>
        /// StartAngle and EndAngle are used as ellipse parameters by PointAtParam, not as angles
        /// measured from the major axis as in AutoCAD; the two differ unless RadiusRatio is 1.
        /// </summary>
        public double StartAngle { get; set; }
        public double EndAngle { get; set; } = 2 * Math.PI;
        public Vector3d MinorAxis => Normal.GetNormal().CrossProduct(MajorAxis) * RadiusRatio;
        public double MajorRadius => MajorAxis.Length;
        public double MinorRadius => MajorAxis.Length * RadiusRatio;
        internal override bool IsClosedCurve => Math.Abs(EndAngle - StartAngle) >= 2 * Math.PI - 1e-12;
        public override double Area => IsClosedCurve ? Math.PI * MajorRadius * MinorRadius : base.Area;

        Point3d PointAtParam(double t) => Center + MajorAxis * Math.Cos(t) + MinorAxis * Math.Sin(t);

        // The ellipse as a fine chain of chords; lengths and nearest points are computed on it.
        internal override List<PathSeg> Path()
        {
            double sweep = EndAngle - StartAngle;
            if (sweep <= 0) sweep += 2 * Math.PI;
            var path = new List<PathSeg>();
            Point3d prev = PointAtParam(StartAngle);
            for (int i = 1; i <= Steps; i++)
            {
                Point3d p = PointAtParam(StartAngle + sweep * i / Steps);
                path.Add(PathSeg.Line(prev, p));
                prev = p;
            }
            return path;
        }

        public override void TransformBy(Matrix3d transform)
        {
            Point3d major = (Center + MajorAxis).TransformBy(transform), minor = (Center + MinorAxis).TransformBy(transform);
            Center = Center.TransformBy(transform);
            MajorAxis = major - Center;
            Vector3d minorAxis = minor - Center;
            RadiusRatio = minorAxis.Length / MajorAxis.Length;
            Normal = MajorAxis.CrossProduct(minorAxis).GetNormal();
        }
    }
}
