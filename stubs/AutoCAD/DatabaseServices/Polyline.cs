// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): lightweight polylines (LWPOLYLINE) and 2D polylines (POLYLINE), with bulge arcs.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum SegmentType
    {
        Line = 0,
        Arc = 1,
        Coincident = 2,
        Point = 3,
        Empty = 4,
    }

    // Vertex of a polyline in the coordinates of its plane.
    internal struct PolyVertex
    {
        public double X, Y, Bulge, StartWidth, EndWidth;
    }

    // Geometry shared by Polyline and Polyline2d: vertices with bulges in the plane of a normal at an elevation.
    internal static class PolyGeometry
    {
        public static int SegmentCount(List<PolyVertex> v, bool closed) => v.Count < 2 ? 0 : closed ? v.Count : v.Count - 1;

        public static Point3d ToWorld(double x, double y, double elevation, Vector3d normal)
        {
            if (normal.X == 0 && normal.Y == 0 && normal.Z > 0) return new Point3d(x, y, elevation);
            return new Point3d(x, y, elevation).TransformBy(Matrix3d.PlaneToWorld(normal));
        }

        public static SegmentType TypeOf(List<PolyVertex> v, bool closed, int index)
        {
            if (v.Count == 1 && index == 0) return SegmentType.Point;
            if (index < 0 || index >= SegmentCount(v, closed)) return SegmentType.Empty;
            PolyVertex a = v[index], b = v[(index + 1) % v.Count];
            if (a.X == b.X && a.Y == b.Y) return SegmentType.Coincident;
            return a.Bulge == 0 ? SegmentType.Line : SegmentType.Arc;
        }

        // Centre (in plane coordinates), radius, start angle and signed sweep of the bulge arc from a to b.
        public static void BulgeArc(PolyVertex a, PolyVertex b, out double cx, out double cy, out double radius, out double startAngle, out double sweep)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y, chord = Math.Sqrt(dx * dx + dy * dy);
            sweep = 4 * Math.Atan(a.Bulge);
            radius = chord / (2 * Math.Abs(Math.Sin(sweep / 2)));
            double k = (1 - a.Bulge * a.Bulge) / (4 * a.Bulge);
            cx = (a.X + b.X) / 2 - dy * k;
            cy = (a.Y + b.Y) / 2 + dx * k;
            startAngle = Math.Atan2(a.Y - cy, a.X - cx);
        }

        public static List<PathSeg> Path(List<PolyVertex> v, bool closed, double elevation, Vector3d normal)
        {
            var path = new List<PathSeg>();
            Curve.PlaneAxes(normal, out Vector3d xAxis, out Vector3d yAxis);
            int n = SegmentCount(v, closed);
            for (int i = 0; i < n; i++)
            {
                PolyVertex a = v[i], b = v[(i + 1) % v.Count];
                Point3d pa = ToWorld(a.X, a.Y, elevation, normal), pb = ToWorld(b.X, b.Y, elevation, normal);
                if (a.Bulge == 0 || (a.X == b.X && a.Y == b.Y))
                {
                    path.Add(PathSeg.Line(pa, pb));
                    continue;
                }
                BulgeArc(a, b, out double cx, out double cy, out double r, out double start, out double sweep);
                PathSeg s = PathSeg.Arc(ToWorld(cx, cy, elevation, normal), r, start, sweep, xAxis, yAxis);
                s.Start = pa;
                s.End = pb;
                path.Add(s);
            }
            return path;
        }

        // Same vertices run backwards: each bulge moves to the segment it now starts and changes sign.
        public static void Reverse(List<PolyVertex> v)
        {
            int n = v.Count;
            var old = new List<PolyVertex>(v);
            for (int i = 0; i < n; i++)
            {
                PolyVertex src = old[((n - 2 - i) % n + n) % n];
                v[i] = new PolyVertex { X = old[n - 1 - i].X, Y = old[n - 1 - i].Y, Bulge = -src.Bulge, StartWidth = src.EndWidth, EndWidth = src.StartWidth };
            }
        }

        public static void TransformBy(List<PolyVertex> v, ref double elevation, ref Vector3d normal, Matrix3d m)
        {
            var points = new List<Point3d>();
            foreach (PolyVertex p in v) points.Add(ToWorld(p.X, p.Y, elevation, normal).TransformBy(m));
            PlaneAxes(normal, out Vector3d x, out Vector3d y);
            Vector3d tx = x.TransformBy(m), ty = y.TransformBy(m);
            // As AutoCAD does, the normal follows the matrix and a mirror turns the bulges round.
            normal = normal.TransformBy(m).GetNormal();
            bool mirrored = tx.CrossProduct(ty).DotProduct(normal) < 0;
            Matrix3d toPlane = Matrix3d.WorldToPlane(normal);
            double scale = tx.Length;
            for (int i = 0; i < v.Count; i++)
            {
                Point3d q = points[i].TransformBy(toPlane);
                PolyVertex p = v[i];
                v[i] = new PolyVertex { X = q.X, Y = q.Y, Bulge = mirrored ? -p.Bulge : p.Bulge, StartWidth = p.StartWidth * scale, EndWidth = p.EndWidth * scale };
                elevation = q.Z;
            }
        }

        static void PlaneAxes(Vector3d normal, out Vector3d x, out Vector3d y) => Curve.PlaneAxes(normal, out x, out y);
    }

    public class Polyline : Curve
    {
        List<PolyVertex> vertices = new List<PolyVertex>();
        double elevation;
        Vector3d normal = Vector3d.ZAxis;

        public Polyline() { }

        public int NumberOfVertices => vertices.Count;
        public bool Closed { get; set; }
        internal override bool IsClosedCurve => Closed;
        public double Length => PathLength;

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            vertices.Insert(index, new PolyVertex { X = pt.X, Y = pt.Y, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }

        public Point2d GetPoint2dAt(int index) => new Point2d(vertices[index].X, vertices[index].Y);

        public Point3d GetPoint3dAt(int index) => PolyGeometry.ToWorld(vertices[index].X, vertices[index].Y, elevation, normal);

        public double GetBulgeAt(int index) => vertices[index].Bulge;

        public SegmentType GetSegmentType(int index) => PolyGeometry.TypeOf(vertices, Closed, index);

        // Like AutoCAD, only a straight segment has a line segment.
        public LineSegment3d GetLineSegmentAt(int index)
        {
            SegmentType type = GetSegmentType(index);
            if (type != SegmentType.Line && type != SegmentType.Coincident) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            return new LineSegment3d(GetPoint3dAt(index), GetPoint3dAt((index + 1) % vertices.Count));
        }

        // The bulge arc of a segment, in the polyline's plane.
        public CircularArc2d GetArcSegment2dAt(int index)
        {
            if (GetSegmentType(index) != SegmentType.Arc) throw new Runtime.Exception(ErrorStatus.InvalidInput);
            PolyVertex a = vertices[index], b = vertices[(index + 1) % vertices.Count];
            PolyGeometry.BulgeArc(a, b, out double cx, out double cy, out double r, out double start, out double sweep);
            double mid = start + sweep / 2;
            return new CircularArc2d(new Point2d(a.X, a.Y), new Point2d(cx + r * Math.Cos(mid), cy + r * Math.Sin(mid)), new Point2d(b.X, b.Y));
        }

        internal override List<PathSeg> Path() => PolyGeometry.Path(vertices, Closed, elevation, normal);

        public override Point3d StartPoint => vertices.Count == 0 ? Point3d.Origin : GetPoint3dAt(0);

        public override Point3d EndPoint => vertices.Count == 0 ? Point3d.Origin : Closed ? GetPoint3dAt(0) : GetPoint3dAt(vertices.Count - 1);

        internal override Extents3d? ComputeExtents()
        {
            if (vertices.Count == 1) return ExtentsOf(GetPoint3dAt(0));
            return base.ComputeExtents();
        }

        public override void ReverseCurve() => PolyGeometry.Reverse(vertices);

        public override void TransformBy(Matrix3d transform) => PolyGeometry.TransformBy(vertices, ref elevation, ref normal, transform);

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            for (int i = 0; i < vertices.Count; i++) stretchPoints.Add(GetPoint3dAt(i));
        }

        internal override void CopyOwnData()
        {
            vertices = new List<PolyVertex>(vertices);
        }
    }

    // POLYLINE in its 2D form. Nothing here makes one with vertices (the DXF reader reads LWPOLYLINE), so its path is empty.
    public class Polyline2d : Curve
    {
        internal override List<PathSeg> Path() => new List<PathSeg>();
    }
}
