// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): 2D point and vector.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public struct Point2d : IFormattable
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public double this[int i] => i switch { 0 => X, 1 => Y, _ => throw new ArgumentOutOfRangeException(nameof(i)) };

        public static Point2d Origin => new Point2d(0, 0);

        public double GetDistanceTo(Point2d point) => (point - this).Length;
        public Vector2d GetVectorTo(Point2d point) => point - this;
        public Vector2d GetAsVector() => new Vector2d(X, Y);
        public Point2d Add(Vector2d value) => this + value;
        public Point2d Subtract(Vector2d value) => this - value;
        public Point2d RotateBy(double angle, Point2d center)
        {
            Vector2d v = this - center;
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new Point2d(center.X + v.X * c - v.Y * s, center.Y + v.X * s + v.Y * c);
        }

        public bool IsEqualTo(Point2d point) => IsEqualTo(point, Tolerance.Global);
        public bool IsEqualTo(Point2d point, Tolerance tolerance) => GetDistanceTo(point) <= tolerance.EqualPoint;

        public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
        public static Point2d operator -(Point2d p, Vector2d v) => new Point2d(p.X - v.X, p.Y - v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Point2d operator *(Point2d p, double f) => new Point2d(p.X * f, p.Y * f);
        public static Point2d operator *(double f, Point2d p) => p * f;
        public static Point2d operator /(Point2d p, double f) => new Point2d(p.X / f, p.Y / f);
        public static bool operator ==(Point2d a, Point2d b) => a.IsEqualTo(b);
        public static bool operator !=(Point2d a, Point2d b) => !a.IsEqualTo(b);

        public override bool Equals(object obj) => obj is Point2d p && p.X == X && p.Y == Y;
        public override int GetHashCode() => HashCode.Combine(X, Y);

        public override string ToString() => ToString(null, null);
        public string ToString(IFormatProvider provider) => ToString(null, provider);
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
        public static Vector2d YAxis => new Vector2d(0, 1);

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

        public Vector2d GetNormal()
        {
            double len = Length;
            return len == 0 ? this : this / len;
        }

        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        // Unsigned angle between the two vectors, in [0, pi].
        public double GetAngleTo(Vector2d vector) => Math.Abs(Math.Atan2(X * vector.Y - Y * vector.X, DotProduct(vector)));
        public Vector2d Negate() => -this;

        public bool IsEqualTo(Vector2d vector) => IsEqualTo(vector, Tolerance.Global);
        public bool IsEqualTo(Vector2d vector, Tolerance tolerance) => (this - vector).Length <= tolerance.EqualVector;

        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Vector2d operator -(Vector2d v) => new Vector2d(-v.X, -v.Y);
        public static Vector2d operator *(Vector2d v, double f) => new Vector2d(v.X * f, v.Y * f);
        public static Vector2d operator *(double f, Vector2d v) => v * f;
        public static Vector2d operator /(Vector2d v, double f) => new Vector2d(v.X / f, v.Y / f);
        public static bool operator ==(Vector2d a, Vector2d b) => a.IsEqualTo(b);
        public static bool operator !=(Vector2d a, Vector2d b) => !a.IsEqualTo(b);

        public override bool Equals(object obj) => obj is Vector2d v && v.X == X && v.Y == Y;
        public override int GetHashCode() => HashCode.Combine(X, Y);

        public override string ToString() => ToString(null, null);
        public string ToString(IFormatProvider provider) => ToString(null, provider);
        public string ToString(string format, IFormatProvider provider) =>
            "(" + X.ToString(format, provider) + "," + Y.ToString(format, provider) + ")";
    }
}
