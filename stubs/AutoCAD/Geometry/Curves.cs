// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): 3D line segment and 2D circular arc.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract class Entity3d : IDisposable
    {
        public void Dispose() { }
    }

    public abstract class Curve3d : Entity3d
    {
        public abstract Point3d StartPoint { get; }
        public abstract Point3d EndPoint { get; }
    }

    public abstract class LinearEntity3d : Curve3d
    {
        public abstract Vector3d Direction { get; }
    }

    public class LineSegment3d : LinearEntity3d
    {
        private readonly Point3d start;
        private readonly Point3d end;

        public LineSegment3d(Point3d startPoint, Point3d endPoint)
        {
            start = startPoint;
            end = endPoint;
        }

        public override Point3d StartPoint => start;
        public override Point3d EndPoint => end;
        public override Vector3d Direction => (end - start).GetNormal();
        public double Length => start.DistanceTo(end);
        public Point3d MidPoint => start + (end - start) / 2;
    }

    public abstract class Entity2d : IDisposable
    {
        public void Dispose() { }
    }

    public abstract class Curve2d : Entity2d
    {
        public abstract Point2d StartPoint { get; }
        public abstract Point2d EndPoint { get; }
    }

    // A point at angle a is Center + Radius * (cos a * ref + sin a * perp), where perp is the reference
    // vector turned a quarter turn counter-clockwise (or clockwise when IsClockWise); StartAngle <= EndAngle.
    public class CircularArc2d : Curve2d
    {
        public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, Vector2d refVec, bool isClockWise)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
            ReferenceVector = refVec.GetNormal();
            IsClockWise = isClockWise;
        }

        // Arc from startPoint through pointOnArc to endPoint.
        public CircularArc2d(Point2d startPoint, Point2d pointOnArc, Point2d endPoint)
        {
            Vector2d b = pointOnArc - startPoint, c = endPoint - startPoint;
            double d = 2 * (b.X * c.Y - b.Y * c.X);
            if (d == 0)
                throw new ArgumentException("The three points are on one line.");
            double bb = b.DotProduct(b), cc = c.DotProduct(c);
            Center = startPoint + new Vector2d((c.Y * bb - b.Y * cc) / d, (b.X * cc - c.X * bb) / d);
            Radius = Center.GetDistanceTo(startPoint);
            IsClockWise = d < 0;
            ReferenceVector = Vector2d.XAxis;
            StartAngle = AngleOf(startPoint);
            EndAngle = AngleOf(endPoint);
            if (EndAngle <= StartAngle)
                EndAngle += 2 * Math.PI;
        }

        public Point2d Center { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public Vector2d ReferenceVector { get; }
        public bool IsClockWise { get; }

        public override Point2d StartPoint => PointAt(StartAngle);
        public override Point2d EndPoint => PointAt(EndAngle);

        private Vector2d Perpendicular => IsClockWise
            ? new Vector2d(ReferenceVector.Y, -ReferenceVector.X)
            : new Vector2d(-ReferenceVector.Y, ReferenceVector.X);

        private Point2d PointAt(double angle) =>
            Center + ReferenceVector * (Radius * Math.Cos(angle)) + Perpendicular * (Radius * Math.Sin(angle));

        private double AngleOf(Point2d point)
        {
            Vector2d v = point - Center;
            double a = Math.Atan2(v.DotProduct(Perpendicular), v.DotProduct(ReferenceVector));
            return a < 0 ? a + 2 * Math.PI : a;
        }
    }
}
