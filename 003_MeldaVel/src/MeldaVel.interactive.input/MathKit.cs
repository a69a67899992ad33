using System;
using System.Globalization;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;

namespace MeldaVel.interactive.input
{
    /// <summary>
    /// 点、线、容差工具：在 Point3d、XYZPoint、XDBXYZ 之间转换，做带容差的比较
    /// </summary>
    public static class MathKit
    {
        // 默认容差
        public const double Tol = 0.001;

        #region 点的转换
        public static XYZPoint Trans2XYZPoint(this Point3d pt)
        {
            return new XYZPoint(pt.X, pt.Y, pt.Z);
        }

        public static XYZPoint Trans2XYZPoint(this Point2d pt)
        {
            return new XYZPoint(pt.X, pt.Y, 0);
        }

        public static Point3d Trans2Point3d(XYZPoint pt)
        {
            return new Point3d(pt.X, pt.Y, pt.Z);
        }

        public static XDBXYZ Trans2XDBXYZ(this Point3d pt)
        {
            return new XDBXYZ { x = pt.X, y = pt.Y, z = pt.Z };
        }

        public static Point3d TransXDBXYZ2Point3d(XDBXYZ pt)
        {
            return new Point3d(pt.x, pt.y, pt.z);
        }

        // "x,y"，保留三位小数
        public static string TransPoint2String(Point3d pt)
        {
            // With invariant culture the decimal mark is always '.', so the ',' separator stays
            // unambiguous. For example, 1.23456 becomes "1.235".
            return pt.X.ToString("f3", CultureInfo.InvariantCulture) + "," + pt.Y.ToString("f3", CultureInfo.InvariantCulture);
        }

        // 两点坐标串 "x1,y1,x2,y2"，与逐点拼接的格式一致
        public static string GetPoint2dString(Point3d pt1, Point3d pt2)
        {
            return TransPoint2String(pt1) + "," + TransPoint2String(pt2);
        }

        public static Point3d SetZ0(this Point3d pt)
        {
            return new Point3d(pt.X, pt.Y, 0);
        }
        #endregion

        #region 距离
        public static Point3d GetMidPoint3d(this Point3d pt1, Point3d pt2)
        {
            return new Point3d((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2, (pt1.Z + pt2.Z) / 2);
        }

        // 平面距离
        public static double GetDisFrom2Points(Point3d pt1, Point3d pt2)
        {
            double dx = pt2.X - pt1.X;
            double dy = pt2.Y - pt1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        // 点到直线（两端无限延长）的平面距离
        public static double GetDisFromPointToLine(Point3d lineStart, Point3d lineEnd, Point3d pt)
        {
            Point3d foot = GetFootOfPerpendicular(pt, lineStart, lineEnd);
            return GetDisFrom2Points(pt, foot);
        }

        // 点在直线（两端无限延长）上的垂足，线长为零时返回起点
        public static Point3d GetFootOfPerpendicular(Point3d pt, Point3d lineStart, Point3d lineEnd)
        {
            double dx = lineEnd.X - lineStart.X;
            double dy = lineEnd.Y - lineStart.Y;
            double len2 = dx * dx + dy * dy;
            // Guards the division below. A line shorter than about 1e-10 has no direction, so the
            // start point stands in as the foot.
            if (len2 < 1e-20)
                return lineStart;
            // t is the projection parameter and is not clamped, so the foot can lie beyond either
            // end. For example, line (0,0)-(10,0) and point (15,3) give t = 1.5 and foot (15,0).
            double t = ((pt.X - lineStart.X) * dx + (pt.Y - lineStart.Y) * dy) / len2;
            // Z follows the same t, so the foot is on the 3D line, but distances are still
            // measured in plane only.
            return new Point3d(lineStart.X + t * dx, lineStart.Y + t * dy, lineStart.Z + t * (lineEnd.Z - lineStart.Z));
        }
        #endregion

        #region 容差比较
        // 非扩展的两参数形式：供 using static 直接调用
        public static bool IsEqual(double a, double b)
        {
            // The bound is inclusive, so a difference of exactly Tol counts as equal.
            return Math.Abs(a - b) <= Tol;
        }

        public static bool IsEqual(this double a, double b, double tol)
        {
            return Math.Abs(a - b) <= tol;
        }

        // 平面上两点重合（z 不比较）
        public static bool IsEqual(XDBXYZ pt1, XDBXYZ pt2, double tol)
        {
            return Math.Abs(pt1.x - pt2.x) <= tol && Math.Abs(pt1.y - pt2.y) <= tol;
        }

        public static bool Greaterthan_Or_Equal(double a, double b, double tol = Tol)
        {
            // The bound is widened by tol, so a = 0.9995, b = 1 still counts.
            return a >= b - tol;
        }

        public static bool Lessthan_Or_Equal(double a, double b, double tol = Tol)
        {
            return a <= b + tol;
        }
        #endregion

        #region 表格数值
        // 表格里的数值文字转为 double；非数值文字得 double.MinValue，从大到小排序时排在最后
        public static double ToDoubleOrMin(string s)
        {
            double d;
            // Without a format provider this parses with the current culture, unlike the invariant
            // output of TransPoint2String. Null and empty strings also give double.MinValue.
            return double.TryParse(s, out d) ? d : double.MinValue;
        }
        #endregion

        #region 线的方向
        // 横向定界线（表格的左右边线）：起终点 x 相同，供 GetLeftRightRange 的水平射线求交
        public static bool IsLineHorizal(this XDBBoundLine line)
        {
            return IsSameX(line);
        }

        // 纵向定界线（表格的上下边线）：起终点 y 相同，供 GetUpDownRange 的竖直射线求交
        public static bool IsLine222Vertical(XDBBoundLine line)
        {
            return IsSameY(line);
        }

        public static bool IsSameX(XDBBoundLine line)
        {
            return Math.Abs(line.startPoint.x - line.endPoint.x) <= Tol;
        }

        public static bool IsSameY(XDBBoundLine line)
        {
            return Math.Abs(line.startPoint.y - line.endPoint.y) <= Tol;
        }
        #endregion
    }
}
