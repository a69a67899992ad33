// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): 4x4 transformation matrix.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Unlike AutoCAD's Matrix3d, which declares == and != and has members such as PostMultiplyBy,
    /// Mirroring and AlignCoordinateSystem, this stub declares none of these. Its default Equals
    /// compares the backing array by reference, so two matrices with equal entries but built
    /// separately are unequal, and m1 == m2 does not compile.
    /// </summary>
    public struct Matrix3d
    {
        // Row-major 4x4; null (a default struct) reads as all zeros.
        private readonly double[] m;

        public Matrix3d(double[] data)
        {
            m = (double[])data.Clone();
        }

        public double this[int row, int column] => m == null ? 0 : m[row * 4 + column];

        public double[] ToArray() => m == null ? new double[16] : (double[])m.Clone();

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });

        public static Matrix3d Displacement(Vector3d vector) =>
            new Matrix3d(new double[] { 1, 0, 0, vector.X, 0, 1, 0, vector.Y, 0, 0, 1, vector.Z, 0, 0, 0, 1 });

        public static Matrix3d Scaling(double scaleAll, Point3d center)
        {
            double t = 1 - scaleAll;
            return new Matrix3d(new double[]
            {
                scaleAll, 0, 0, center.X * t,
                0, scaleAll, 0, center.Y * t,
                0, 0, scaleAll, center.Z * t,
                0, 0, 0, 1
            });
        }

        // Right-hand rotation by angle about the axis through center.
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            double[] r =
            {
                t * x * x + c,     t * x * y - s * z, t * x * z + s * y,
                t * x * y + s * z, t * y * y + c,     t * y * z - s * x,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c
            };
            double px = center.X, py = center.Y, pz = center.Z;
            return new Matrix3d(new double[]
            {
                r[0], r[1], r[2], px - (r[0] * px + r[1] * py + r[2] * pz),
                r[3], r[4], r[5], py - (r[3] * px + r[4] * py + r[5] * pz),
                r[6], r[7], r[8], pz - (r[6] * px + r[7] * py + r[8] * pz),
                0, 0, 0, 1
            });
        }

        // Plane axes by AutoCAD's arbitrary-axis algorithm; the matrix columns are X, Y and the normal.
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            Vector3d n = normal.GetNormal();
            Vector3d ax = Math.Abs(n.X) < 1.0 / 64 && Math.Abs(n.Y) < 1.0 / 64
                ? Vector3d.YAxis.CrossProduct(n)
                : Vector3d.ZAxis.CrossProduct(n);
            ax = ax.GetNormal();
            Vector3d ay = n.CrossProduct(ax).GetNormal();
            return new Matrix3d(new double[]
            {
                ax.X, ay.X, n.X, 0,
                ax.Y, ay.Y, n.Y, 0,
                ax.Z, ay.Z, n.Z, 0,
                0, 0, 0, 1
            });
        }

        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Transpose();

        public Matrix3d Transpose()
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = this[j, i];
            return new Matrix3d(r);
        }

        public Matrix3d PreMultiplyBy(Matrix3d leftSide) => leftSide * this;

        // Gauss-Jordan elimination with partial pivoting.
        public Matrix3d Inverse()
        {
            double[] a = ToArray();
            double[] inv = Identity.ToArray();
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int row = col + 1; row < 4; row++)
                    if (Math.Abs(a[row * 4 + col]) > Math.Abs(a[pivot * 4 + col]))
                        pivot = row;
                if (Math.Abs(a[pivot * 4 + col]) < 1e-300)
                    throw new InvalidOperationException("The matrix is singular.");
                if (pivot != col)
                    for (int k = 0; k < 4; k++)
                    {
                        (a[col * 4 + k], a[pivot * 4 + k]) = (a[pivot * 4 + k], a[col * 4 + k]);
                        (inv[col * 4 + k], inv[pivot * 4 + k]) = (inv[pivot * 4 + k], inv[col * 4 + k]);
                    }
                double d = a[col * 4 + col];
                for (int k = 0; k < 4; k++)
                {
                    a[col * 4 + k] /= d;
                    inv[col * 4 + k] /= d;
                }
                for (int row = 0; row < 4; row++)
                {
                    if (row == col)
                        continue;
                    double f = a[row * 4 + col];
                    if (f == 0)
                        continue;
                    for (int k = 0; k < 4; k++)
                    {
                        a[row * 4 + k] -= f * a[col * 4 + k];
                        inv[row * 4 + k] -= f * inv[col * 4 + k];
                    }
                }
            }
            return new Matrix3d(inv);
        }

        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return new Matrix3d(r);
        }

        public static Point3d operator *(Matrix3d a, Point3d p)
        {
            double x = a[0, 0] * p.X + a[0, 1] * p.Y + a[0, 2] * p.Z + a[0, 3];
            double y = a[1, 0] * p.X + a[1, 1] * p.Y + a[1, 2] * p.Z + a[1, 3];
            double z = a[2, 0] * p.X + a[2, 1] * p.Y + a[2, 2] * p.Z + a[2, 3];
            double w = a[3, 0] * p.X + a[3, 1] * p.Y + a[3, 2] * p.Z + a[3, 3];
            return w == 0 || w == 1 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        public static Vector3d operator *(Matrix3d a, Vector3d v) => new Vector3d(
            a[0, 0] * v.X + a[0, 1] * v.Y + a[0, 2] * v.Z,
            a[1, 0] * v.X + a[1, 1] * v.Y + a[1, 2] * v.Z,
            a[2, 0] * v.X + a[2, 1] * v.Y + a[2, 2] * v.Z);
    }
}
