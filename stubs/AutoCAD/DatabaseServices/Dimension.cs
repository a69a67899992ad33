// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): dimensions (DIMENSION) and paper-space viewports (VIEWPORT).
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class Dimension : Entity
    {
        Point3d? textPosition;

        // Override text; empty means the measurement is shown.
        public string DimensionText { get; set; } = "";
        public abstract double Measurement { get; }

        public Point3d TextPosition
        {
            get => textPosition ?? DefaultTextPosition;
            set => textPosition = value;
        }

        internal abstract Point3d DefaultTextPosition { get; }
    }

    public class AlignedDimension : Dimension
    {
        /// <summary>
        /// The dimensionStyle argument is ignored in this stub, unlike AutoCAD, where this
        /// constructor sets the new dimension's style from it.
        /// </summary>
        public AlignedDimension(Point3d xLine1Point, Point3d xLine2Point, Point3d dimLinePoint, string dimensionText, ObjectId dimensionStyle)
        {
            XLine1Point = xLine1Point;
            XLine2Point = xLine2Point;
            DimLinePoint = dimLinePoint;
            DimensionText = dimensionText ?? "";
        }

        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }

        public override double Measurement => XLine1Point.DistanceTo(XLine2Point);

        // Ends of the dimension line: the extension-line points moved across to the line through DimLinePoint.
        void DimensionLine(out Point3d a, out Point3d b)
        {
            Vector3d d = XLine2Point - XLine1Point;
            if (d.Length == 0)
            {
                a = b = DimLinePoint;
                return;
            }
            Vector3d n = Vector3d.ZAxis.CrossProduct(d).GetNormal();
            double off = (DimLinePoint - XLine1Point).DotProduct(n);
            a = XLine1Point + n * off;
            b = XLine2Point + n * off;
        }

        // Extension line 1, dimension line and extension line 2 as one chain of points.
        internal Point3d[] Lines()
        {
            DimensionLine(out Point3d a, out Point3d b);
            return new[] { XLine1Point, a, b, XLine2Point };
        }

        internal override Point3d DefaultTextPosition
        {
            get
            {
                DimensionLine(out Point3d a, out Point3d b);
                return a + (b - a) / 2;
            }
        }

        internal override Extents3d? ComputeExtents()
        {
            DimensionLine(out Point3d a, out Point3d b);
            return ExtentsOf(XLine1Point, XLine2Point, a, b, TextPosition);
        }

        public override void TransformBy(Matrix3d transform)
        {
            Point3d text = TextPosition.TransformBy(transform);
            XLine1Point = XLine1Point.TransformBy(transform);
            XLine2Point = XLine2Point.TransformBy(transform);
            DimLinePoint = DimLinePoint.TransformBy(transform);
            TextPosition = text;
        }
    }

    // A window in paper space showing model space: the view centre, target, direction, twist and height set the scale.
    public class Viewport : Entity
    {
        public Point3d CenterPoint { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Point2d ViewCenter { get; set; }
        public Point3d ViewTarget { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double TwistAngle { get; set; }
        public double ViewHeight { get; set; } = 1;

        // Paper units per model unit.
        public double CustomScale
        {
            get => Height / ViewHeight;
            set => ViewHeight = Height / value;
        }

        internal override Extents3d? ComputeExtents() =>
            ExtentsOf(new Point3d(CenterPoint.X - Width / 2, CenterPoint.Y - Height / 2, CenterPoint.Z),
                new Point3d(CenterPoint.X + Width / 2, CenterPoint.Y + Height / 2, CenterPoint.Z));

        public override void TransformBy(Matrix3d transform)
        {
            double scale = Vector3d.XAxis.TransformBy(transform).Length;
            CenterPoint = CenterPoint.TransformBy(transform);
            Width *= scale;
            Height *= scale;
            ViewHeight *= scale;
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(CenterPoint);
        }
    }
}
