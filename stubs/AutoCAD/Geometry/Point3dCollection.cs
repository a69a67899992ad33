// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): ordered list of 3D points.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>
    /// Unlike AutoCAD's disposable collection, this stub is a plain managed list with no Dispose.
    /// </summary>
    public sealed class Point3dCollection : IEnumerable<Point3d>
    {
        private readonly List<Point3d> points = new List<Point3d>();

        public Point3dCollection() { }

        public Point3dCollection(Point3d[] values)
        {
            points.AddRange(values);
        }

        public int Count => points.Count;

        public Point3d this[int index]
        {
            get => points[index];
            set => points[index] = value;
        }

        public int Add(Point3d value)
        {
            points.Add(value);
            return points.Count - 1;
        }

        public IEnumerator<Point3d> GetEnumerator() => points.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
