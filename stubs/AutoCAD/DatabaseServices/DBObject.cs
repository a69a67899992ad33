// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices, .GraphicsInterface): the database object and entity bases.
using System.Threading;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.GraphicsInterface
{
    public abstract class Drawable : RXObject
    {
        public virtual ObjectId Id => ObjectId.Null;

        // World extents of the object; null when it has none.
        public virtual Extents3d? Bounds => null;
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class DBObject : GraphicsInterface.Drawable
    {
        static long lastSerial = 2000;

        protected DBObject()
        {
            Serial = Interlocked.Increment(ref lastSerial);
        }

        // Process-wide number of the object, shown by ObjectId.ToString().
        internal long Serial { get; private set; }
        internal DBObject Owner { get; set; }

        public Database Database { get; internal set; }
        public Handle Handle { get; internal set; }
        public ObjectId ObjectId => Database == null ? ObjectId.Null : new ObjectId(this);
        public override ObjectId Id => ObjectId;
        public bool IsErased { get; private set; }

        public void Erase() => IsErased = true;

        // A copy that belongs to no database.
        public override object Clone()
        {
            var copy = (DBObject)MemberwiseClone();
            copy.Serial = Interlocked.Increment(ref lastSerial);
            copy.Database = null;
            copy.Owner = null;
            copy.Handle = default;
            copy.IsErased = false;
            copy.CopyOwnData();
            return copy;
        }

        // Deep-copies what MemberwiseClone shares (lists of vertices, attributes, cells).
        internal virtual void CopyOwnData() { }

        // Called after the object joined a database, to bring in the objects it owns.
        internal virtual void OnAddedToDatabase() { }
    }

    public abstract class Entity : DBObject
    {
        string layer;

        public string Layer
        {
            get => layer ?? "0";
            set
            {
                layer = value;
                Database?.EnsureLayer(value);
            }
        }

        public string Linetype { get; set; } = "ByLayer";
        public int ColorIndex { get; set; } = 256;
        public bool Visible { get; set; } = true;
        public string BlockName => (Owner as BlockTableRecord)?.Name ?? "";

        // The layer an entity gets when it joins a database without one: the current layer.
        internal void SetDefaultLayer(Database db)
        {
            if (layer == null) layer = ((LayerTableRecord)db.Clayer.GetObject(OpenMode.ForRead)).Name;
            db.EnsureLayer(layer);
        }

        public Extents3d GeometricExtents
        {
            get
            {
                Extents3d? e = Bounds;
                if (e == null) throw new Runtime.Exception(ErrorStatus.InvalidExtents);
                return e.Value;
            }
        }

        public override Extents3d? Bounds => ComputeExtents();

        internal virtual Extents3d? ComputeExtents() => null;

        public virtual void TransformBy(Matrix3d transform)
        {
            throw new Runtime.Exception(ErrorStatus.NotApplicable);
        }

        public virtual void GetStretchPoints(Point3dCollection stretchPoints) { }

        public void Highlight() { }
        public void Unhighlight() { }

        // Layout name of the space the entity lies in (DXF code 410); empty when not in a layout.
        internal string LayoutName
        {
            get
            {
                var btr = Owner as BlockTableRecord;
                if (btr == null || btr.Database == null) return "";
                Layout layout = btr.Database.LayoutOf(btr);
                return layout == null ? "" : layout.LayoutName;
            }
        }

        // Extents of a set of points.
        internal static Extents3d? ExtentsOf(params Point3d[] points)
        {
            if (points.Length == 0) return null;
            var e = new Extents3d(points[0], points[0]);
            for (int i = 1; i < points.Length; i++) e.AddPoint(points[i]);
            return e;
        }
    }
}
