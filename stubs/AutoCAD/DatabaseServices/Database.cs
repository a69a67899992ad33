// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): an in-memory drawing database with transactions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        AC1800 = 27,
        Newest = 36,
    }

    public sealed class Database : RXObject
    {
        long nextHandle = 1;

        internal BlockTable BlockTable { get; }
        internal LayerTable LayerTable { get; }
        internal List<Layout> Layouts { get; } = new List<Layout>();
        internal string CurrentLayoutName { get; set; } = "Model";
        internal LayoutManager LayoutManager { get; }

        // A drawing with layer "0", model space and one paper space, and the layouts "Model" and "布局1".
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            // noDocument is ignored. The default drawing holds only layer 0, the two spaces and
            // two layouts, with none of the other tables (linetypes, text styles and so on) that
            // an AutoCAD default drawing has.
            TransactionManager = new TransactionManager();
            LayoutManager = new LayoutManager(this);
            BlockTable = new BlockTable();
            Register(BlockTable, null);
            LayerTable = new LayerTable();
            Register(LayerTable, null);
            if (!buildDefaultDrawing) return;
            Clayer = LayerTable.Add(new LayerTableRecord { Name = "0" });
            var model = new BlockTableRecord { Name = BlockTableRecord.ModelSpace };
            BlockTable.Add(model);
            var paper = new BlockTableRecord { Name = BlockTableRecord.PaperSpace };
            BlockTable.Add(paper);
            AddLayout("Model", model);
            AddLayout("布局1", paper);
        }

        void AddLayout(string name, BlockTableRecord space)
        {
            var layout = new Layout { LayoutName = name, TabOrder = Layouts.Count, BlockTableRecordId = space.ObjectId };
            Layouts.Add(layout);
            Register(layout, null);
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId => BlockTable.ObjectId;
        public ObjectId LayerTableId => LayerTable.ObjectId;
        public ObjectId Clayer { get; set; }

        // True while the model tab is current.
        public bool TileMode => string.Equals(CurrentLayoutName, "Model", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// AutoCAD keeps EXTMIN/EXTMAX as stored header values that change on regeneration; this
        /// stub computes them from the bounds of the entities in the space on every read, so they
        /// are never stale.
        /// </summary>
        public Point3d Extmin => SpaceExtents(ModelSpace, true);
        public Point3d Extmax => SpaceExtents(ModelSpace, false);
        public Point3d Pextmin => SpaceExtents(PaperSpace, true);
        public Point3d Pextmax => SpaceExtents(PaperSpace, false);

        internal BlockTableRecord ModelSpace => (BlockTableRecord)BlockTable.Find(BlockTableRecord.ModelSpace);
        internal BlockTableRecord PaperSpace => (BlockTableRecord)BlockTable.Find(BlockTableRecord.PaperSpace);

        internal BlockTableRecord CurrentSpace
        {
            get
            {
                Layout layout = FindLayout(CurrentLayoutName);
                return (BlockTableRecord)layout.BlockTableRecordId.GetObject(OpenMode.ForRead);
            }
        }

        // The entities that lie in a layout (model space, then paper space), in drawing order.
        internal IEnumerable<Entity> LayoutEntities()
        {
            foreach (Layout layout in Layouts)
                foreach (Entity e in ((BlockTableRecord)layout.BlockTableRecordId.GetObject(OpenMode.ForRead)).Entities)
                    if (!e.IsErased) yield return e;
        }

        // Drawing extents as AutoCAD keeps them: (1e20,...) and (-1e20,...) when the space is empty.
        static Point3d SpaceExtents(BlockTableRecord space, bool min)
        {
            Extents3d? ext = null;
            if (space != null)
                foreach (Entity e in space.Entities)
                {
                    if (e.IsErased) continue;
                    Extents3d? b = e.Bounds;
                    if (b == null) continue;
                    if (ext == null) ext = b;
                    else
                    {
                        Extents3d sum = ext.Value;
                        sum.AddExtents(b.Value);
                        ext = sum;
                    }
                }
            if (ext == null) return min ? new Point3d(1e20, 1e20, 1e20) : new Point3d(-1e20, -1e20, -1e20);
            return min ? ext.Value.MinPoint : ext.Value.MaxPoint;
        }

        internal Layout FindLayout(string name) =>
            Layouts.Find(l => !l.IsErased && string.Equals(l.LayoutName, name, StringComparison.OrdinalIgnoreCase));

        internal Layout LayoutOf(BlockTableRecord space) => Layouts.Find(l => l.BlockTableRecordId == space.ObjectId);

        // Gives an object its handle and owner in this database.
        internal void Register(DBObject obj, DBObject owner)
        {
            obj.Database = this;
            obj.Handle = new Handle(nextHandle++);
            obj.Owner = owner;
            obj.OnAddedToDatabase();
        }

        // Takes an object out again (a transaction that is aborted).
        internal void Unregister(DBObject obj)
        {
            if (obj.Owner is BlockTableRecord btr) btr.Entities.Remove(obj as Entity);
            else if (obj.Owner is SymbolTable table) table.Records.Remove(obj as SymbolTableRecord);
            obj.Erase();
        }

        // Layers named by entities are made when missing.
        internal void EnsureLayer(string name)
        {
            if (!string.IsNullOrEmpty(name) && !LayerTable.Has(name)) LayerTable.Add(new LayerTableRecord { Name = name });
        }

        // A new database holding copies of the given entities in its model space (with their layers and blocks).
        public Database Wblock(ObjectIdCollection outObjIds, Point3d basePoint)
        {
            // basePoint is ignored here; AutoCAD records it as the insertion base point of the new
            // drawing.
            var db = new Database(true, true);
            foreach (ObjectId id in outObjIds)
            {
                var copy = (Entity)((Entity)id.GetObject(OpenMode.ForRead)).Clone();
                CopyLayer(db, copy.Layer);
                if (copy is BlockReference br && !(copy is Table) && !br.BlockTableRecord.IsNull)
                    br.BlockTableRecord = CopyBlock(db, (BlockTableRecord)br.BlockTableRecord.GetObject(OpenMode.ForRead));
                db.ModelSpace.AppendEntity(copy);
            }
            return db;
        }

        void CopyLayer(Database db, string name)
        {
            if (db.LayerTable.Has(name)) return;
            var source = LayerTable.Find(name) as LayerTableRecord;
            db.LayerTable.Add(new LayerTableRecord
            {
                Name = name,
                IsOff = source != null && source.IsOff,
                IsFrozen = source != null && source.IsFrozen,
                IsLocked = source != null && source.IsLocked,
            });
        }

        ObjectId CopyBlock(Database db, BlockTableRecord block)
        {
            if (db.BlockTable.Has(block.Name)) return db.BlockTable[block.Name];
            var copy = new BlockTableRecord { Name = block.Name, Origin = block.Origin };
            db.BlockTable.Add(copy);
            foreach (Entity e in block.Entities)
            {
                if (e.IsErased) continue;
                var c = (Entity)e.Clone();
                CopyLayer(db, c.Layer);
                if (c is BlockReference br && !(c is Table) && !br.BlockTableRecord.IsNull)
                    br.BlockTableRecord = CopyBlock(db, (BlockTableRecord)br.BlockTableRecord.GetObject(OpenMode.ForRead));
                copy.AppendEntity(c);
            }
            return copy.ObjectId;
        }

        // Not a DWG: writes a plain-text listing of the layers and of the entities of each layout.
        public void SaveAs(string fileName, DwgVersion version)
        {
            var sb = new StringBuilder();
            string name = version == DwgVersion.Newest ? "AC1032" : version.ToString();
            sb.AppendLine("; stand-in drawing file (a text listing, not a DWG), version " + name);
            foreach (SymbolTableRecord r in LayerTable.Records)
                if (!r.IsErased) sb.AppendLine("LAYER " + r.Name);
            foreach (Layout layout in Layouts)
            {
                sb.AppendLine("LAYOUT " + layout.LayoutName);
                foreach (Entity e in ((BlockTableRecord)layout.BlockTableRecordId.GetObject(OpenMode.ForRead)).Entities)
                {
                    if (e.IsErased) continue;
                    Extents3d? b = e.Bounds;
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  {0} {1} layer={2} extents={3}",
                        e.GetRXClass().DxfName, e.Handle, e.Layer, b == null ? "none" : b.Value.ToString()));
                }
            }
            File.WriteAllText(fileName, sb.ToString());
        }
    }

    public class TransactionManager : RXObject
    {
        internal readonly List<Transaction> Active = new List<Transaction>();

        internal TransactionManager() { }

        public Transaction StartTransaction()
        {
            var tr = new Transaction(this);
            Active.Add(tr);
            return tr;
        }

        public Transaction TopTransaction => Active.Count == 0 ? null : Active[Active.Count - 1];
    }

    // Objects opened through a transaction stay valid after it ends. Ending it without Commit (Abort, or Dispose
    // alone) takes out the objects it added with AddNewlyCreatedDBObject; other changes are kept.
    public class Transaction : RXObject
    {
        readonly TransactionManager manager;
        readonly List<DBObject> added = new List<DBObject>();
        bool ended;

        internal Transaction(TransactionManager manager)
        {
            this.manager = manager;
        }

        public DBObject GetObject(ObjectId id, OpenMode mode) => id.GetObject(mode, false);

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => id.GetObject(mode, openErased);

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add) added.Add(obj);
            else added.Remove(obj);
        }

        public void Commit()
        {
            if (ended) return;
            ended = true;
            manager.Active.Remove(this);
            Transaction outer = manager.TopTransaction;
            if (outer != null) outer.added.AddRange(added);
        }

        public void Abort()
        {
            if (ended) return;
            ended = true;
            manager.Active.Remove(this);
            foreach (DBObject obj in added)
                obj.Database?.Unregister(obj);
        }

        protected override void DeleteUnmanagedObject() => Abort();
    }

    public abstract class HostApplicationServices : RXObject
    {
        /// <summary>
        /// This value is read from the active document, so it is null when no document is open, and
        /// it cannot be set, unlike AutoCAD's settable WorkingDatabase.
        /// </summary>
        public static Database WorkingDatabase => ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
    }
}
