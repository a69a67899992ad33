// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): bounding boxes and scale factors.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        public void AddPoint(Point3d point)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, point.X), Math.Min(MinPoint.Y, point.Y), Math.Min(MinPoint.Z, point.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, point.X), Math.Max(MaxPoint.Y, point.Y), Math.Max(MaxPoint.Z, point.Z));
        }

        public void AddExtents(Extents3d src)
        {
            AddPoint(src.MinPoint);
            AddPoint(src.MaxPoint);
        }

        // Transforms the eight corners and takes their bounding box.
        public void TransformBy(Matrix3d mat)
        {
            Point3d lo = MinPoint, hi = MaxPoint;
            Point3d first = new Point3d(lo.X, lo.Y, lo.Z).TransformBy(mat);
            var result = new Extents3d(first, first);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Point3d((i & 1) == 0 ? lo.X : hi.X, (i & 2) == 0 ? lo.Y : hi.Y, (i & 4) == 0 ? lo.Z : hi.Z);
                result.AddPoint(corner.TransformBy(mat));
            }
            this = result;
        }

        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    /// <summary>
    /// AutoCAD's Extents2d also has AddPoint and AddExtents. This stub only holds the two corners
    /// given to its constructors and has no way to grow them afterwards.
    /// </summary>
    public struct Extents2d
    {
        public Extents2d(Point2d min, Point2d max)
        {
            MinPoint = min;
            MaxPoint = max;
        }

        public Extents2d(double minX, double minY, double maxX, double maxY)
            : this(new Point2d(minX, minY), new Point2d(maxX, maxY)) { }

        public Point2d MinPoint { get; private set; }
        public Point2d MaxPoint { get; private set; }

        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }

        public Scale3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
