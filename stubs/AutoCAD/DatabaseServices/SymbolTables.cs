// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): symbol tables and records (blocks, layers, views).
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class SymbolTable : DBObject, IEnumerable
    {
        internal readonly List<SymbolTableRecord> Records = new List<SymbolTableRecord>();

        internal SymbolTableRecord Find(string key)
        {
            foreach (SymbolTableRecord r in Records)
                if (!r.IsErased && string.Equals(r.Name, key, StringComparison.OrdinalIgnoreCase)) return r;
            return null;
        }

        public bool Has(string key) => Find(key) != null;

        public ObjectId this[string key]
        {
            get
            {
                SymbolTableRecord r = Find(key);
                if (r == null) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
                return r.ObjectId;
            }
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            if (Has(value.Name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName);
            Records.Add(value);
            if (Database != null) Database.Register(value, this);
            else value.Owner = this;
            return value.ObjectId;
        }

        public SymbolTableEnumerator GetEnumerator() => new SymbolTableEnumerator(Records.FindAll(r => !r.IsErased).ConvertAll(r => r.ObjectId));

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class SymbolTableEnumerator : DisposableWrapper, IEnumerator
    {
        readonly List<ObjectId> ids;
        int index = -1;

        internal SymbolTableEnumerator(List<ObjectId> ids)
        {
            this.ids = ids;
        }

        public ObjectId Current => ids[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < ids.Count;
        public void Reset() => index = -1;
    }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; } = "";
    }

    public sealed class BlockTable : SymbolTable
    {
    }

    public sealed class LayerTable : SymbolTable
    {
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public bool IsOff { get; set; }
        public bool IsFrozen { get; set; }
        public bool IsLocked { get; set; }
        public bool IsHidden { get; set; }
    }

    public class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public static string ModelSpace => "*Model_Space";
        public static string PaperSpace => "*Paper_Space";

        internal readonly List<Entity> Entities = new List<Entity>();

        public Point3d Origin { get; set; }

        public ObjectId AppendEntity(Entity entity)
        {
            if (entity.Database != null) throw new Runtime.Exception(ErrorStatus.InvalidInput, "eAlreadyInDb");
            Entities.Add(entity);
            if (Database != null)
            {
                entity.SetDefaultLayer(Database);
                Database.Register(entity, this);
            }
            else entity.Owner = this;
            return entity.ObjectId;
        }

        // Entities appended before the record joined a database join with it.
        internal override void OnAddedToDatabase()
        {
            foreach (Entity e in Entities)
                if (e.Database == null)
                {
                    e.SetDefaultLayer(Database);
                    Database.Register(e, this);
                }
        }

        public BlockTableRecordEnumerator GetEnumerator() => new BlockTableRecordEnumerator(Entities.FindAll(e => !e.IsErased).ConvertAll(e => e.ObjectId));

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        internal override void CopyOwnData()
        {
            throw new Runtime.Exception(ErrorStatus.NotApplicable);
        }
    }

    public sealed class BlockTableRecordEnumerator : DisposableWrapper, IEnumerator
    {
        readonly List<ObjectId> ids;
        int index = -1;

        internal BlockTableRecordEnumerator(List<ObjectId> ids)
        {
            this.ids = ids;
        }

        public ObjectId Current => ids[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < ids.Count;
        public void Reset() => index = -1;
    }

    public abstract class AbstractViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double ViewTwist { get; set; }
    }

    public class ViewTableRecord : AbstractViewTableRecord
    {
    }
}
