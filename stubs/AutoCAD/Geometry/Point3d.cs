// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): 3D point, vector and tolerance.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Equals compares the coordinates exactly, and no == or != operator is declared, so p == q
    /// does not compile here, though AutoCAD's Point3d declares both. Members such as GetVectorTo,
    /// Add and IsEqualTo are absent as well.
    /// </summary>
    public struct Point3d : IFormattable
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int i] => i switch { 0 => X, 1 => Y, 2 => Z, _ => throw new ArgumentOutOfRangeException(nameof(i)) };

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double DistanceTo(Point3d point) => (point - this).Length;
        public Point3d TransformBy(Matrix3d leftSide) => leftSide * this;

        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator *(Point3d p, double f) => new Point3d(p.X * f, p.Y * f, p.Z * f);

        public override bool Equals(object obj) => obj is Point3d p && p.X == X && p.Y == Y && p.Z == Z;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        public override string ToString() => ToString(null, null);
        public string ToString(string format, IFormatProvider provider) =>
            "(" + X.ToString(format, provider) + "," + Y.ToString(format, provider) + "," + Z.ToString(format, provider) + ")";
    }

    /// <summary>
    /// Like Point3d here, this Vector3d has no == or != operator, which AutoCAD's Vector3d has. It
    /// also lacks members such as IsParallelTo, GetPerpendicularVector and IsEqualTo.
    /// </summary>
    public struct Vector3d : IFormattable
    {
        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public double this[int i] => i switch { 0 => X, 1 => Y, 2 => Z, _ => throw new ArgumentOutOfRangeException(nameof(i)) };

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public double Length => Math.Sqrt(LengthSqrd);
        public double LengthSqrd => X * X + Y * Y + Z * Z;

        public Vector3d GetNormal()
        {
            double len = Length;
            return len == 0 ? this : this / len;
        }

        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) =>
            new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double GetAngleTo(Vector3d vector) => Math.Atan2(CrossProduct(vector).Length, DotProduct(vector));

        public Vector3d TransformBy(Matrix3d leftSide) => leftSide * this;

        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);
        public static Vector3d operator *(double f, Vector3d v) => v * f;
        public static Vector3d operator /(Vector3d v, double f) => new Vector3d(v.X / f, v.Y / f, v.Z / f);

        public override bool Equals(object obj) => obj is Vector3d v && v.X == X && v.Y == Y && v.Z == Z;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        public override string ToString() => ToString(null, null);
        public string ToString(string format, IFormatProvider provider) =>
            "(" + X.ToString(format, provider) + "," + Y.ToString(format, provider) + "," + Z.ToString(format, provider) + ")";
    }
}
