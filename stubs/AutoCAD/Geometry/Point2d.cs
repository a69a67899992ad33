// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): 2D point and vector.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Equals compares X and Y exactly. Neither Point2d nor Vector2d here declares the == and !=
    /// operators that AutoCAD's types have, so p == q does not compile against this stub.
    /// </summary>
    public struct Point2d : IFormattable
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public static Point2d Origin => new Point2d(0, 0);

        public double GetDistanceTo(Point2d point) => (point - this).Length;

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);

        public override bool Equals(object obj) => obj is Point2d p && p.X == X && p.Y == Y;
        public override int GetHashCode() => HashCode.Combine(X, Y);

        public override string ToString() => ToString(null, null);
        public string ToString(string format, IFormatProvider provider) =>
            "(" + X.ToString(format, provider) + "," + Y.ToString(format, provider) + ")";
    }

    public struct Vector2d : IFormattable
    {
        public Vector2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public static Vector2d XAxis => new Vector2d(1, 0);

        public double Length => Math.Sqrt(X * X + Y * Y);

        // Angle from the X axis, counter-clockwise, in [0, 2pi).
        public double Angle
        {
            get
            {
                double a = Math.Atan2(Y, X);
                return a < 0 ? a + 2 * Math.PI : a;
            }
        }

        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        // Unsigned angle between the two vectors, in [0, pi].
        public double GetAngleTo(Vector2d vector) => Math.Abs(Math.Atan2(X * vector.Y - Y * vector.X, DotProduct(vector)));

        public static Vector2d operator *(Vector2d v, double f) => new Vector2d(v.X * f, v.Y * f);

        public override bool Equals(object obj) => obj is Vector2d v && v.X == X && v.Y == Y;
        public override int GetHashCode() => HashCode.Combine(X, Y);

        public override string ToString() => ToString(null, null);
        public string ToString(string format, IFormatProvider provider) =>
            "(" + X.ToString(format, provider) + "," + Y.ToString(format, provider) + ")";
    }
}
