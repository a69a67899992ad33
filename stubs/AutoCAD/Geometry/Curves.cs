// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): 3D line segment and 2D circular arc.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public class LineSegment3d
    {
        private readonly Point3d start;
        private readonly Point3d end;

        public LineSegment3d(Point3d startPoint, Point3d endPoint)
        {
            start = startPoint;
            end = endPoint;
        }

        public Point3d StartPoint => start;
        public Point3d EndPoint => end;
    }

    // A point at angle a is Center + Radius * (cos a * ref + sin a * perp), where perp is the reference
    // vector turned a quarter turn counter-clockwise (or clockwise when IsClockWise); StartAngle <= EndAngle.
    public class CircularArc2d
    {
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

        private Vector2d Perpendicular => IsClockWise
            ? new Vector2d(ReferenceVector.Y, -ReferenceVector.X)
            : new Vector2d(-ReferenceVector.Y, ReferenceVector.X);

        private double AngleOf(Point2d point)
        {
            Vector2d v = point - Center;
            double a = Math.Atan2(v.DotProduct(Perpendicular), v.DotProduct(ReferenceVector));
            return a < 0 ? a + 2 * Math.PI : a;
        }
    }
}
