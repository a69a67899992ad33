// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): block references (INSERT) with attributes, and tables (ACAD_TABLE).
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class BlockReference : Entity
    {
        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            Position = position;
            BlockTableRecord = blockTableRecord;
            AttributeCollection = new AttributeCollection(this);
        }

        public Point3d Position { get; set; }
        public ObjectId BlockTableRecord { get; set; }
        public double Rotation { get; set; }
        public Scale3d ScaleFactors { get; set; } = new Scale3d(1);
        public AttributeCollection AttributeCollection { get; private set; }

        public virtual string Name => BlockTableRecord.IsNull ? "" : ((BlockTableRecord)BlockTableRecord.GetObject(OpenMode.ForRead)).Name;

        // Block coordinates to world: scale, rotate about Z, move the block origin to Position.
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d origin = BlockTableRecord.IsNull ? Point3d.Origin : ((BlockTableRecord)BlockTableRecord.GetObject(OpenMode.ForRead)).Origin;
                Scale3d s = ScaleFactors;
                var scaling = new Matrix3d(new double[] { s.X, 0, 0, 0, 0, s.Y, 0, 0, 0, 0, s.Z, 0, 0, 0, 0, 1 });
                return Matrix3d.Displacement(Position - Point3d.Origin)
                    * Matrix3d.Rotation(Rotation, Vector3d.ZAxis, Point3d.Origin)
                    * scaling
                    * Matrix3d.Displacement(Point3d.Origin - origin);
            }
        }

        internal override Extents3d? ComputeExtents()
        {
            Extents3d? ext = null;
            if (!BlockTableRecord.IsNull)
            {
                Matrix3d m = BlockTransform;
                foreach (ObjectId id in (BlockTableRecord)BlockTableRecord.GetObject(OpenMode.ForRead))
                {
                    Extents3d? e = ((Entity)id.GetObject(OpenMode.ForRead)).Bounds;
                    if (e == null) continue;
                    Extents3d t = e.Value;
                    t.TransformBy(m);
                    Add(ref ext, t);
                }
            }
            foreach (AttributeReference a in AttributeCollection.References)
            {
                Extents3d? e = a.Bounds;
                if (e != null) Add(ref ext, e.Value);
            }
            return ext;
        }

        static void Add(ref Extents3d? ext, Extents3d e)
        {
            if (ext == null) ext = e;
            else
            {
                Extents3d sum = ext.Value;
                sum.AddExtents(e);
                ext = sum;
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            // Scale comes from the length of the transformed X direction and is always positive,
            // so a mirroring transform changes only the rotation here, unlike AutoCAD, where
            // mirroring gives the block reference a negative scale factor.
            Vector3d dir = new Vector3d(Math.Cos(Rotation), Math.Sin(Rotation), 0).TransformBy(transform);
            double scale = dir.Length;
            ScaleFactors = new Scale3d(ScaleFactors.X * scale, ScaleFactors.Y * scale, ScaleFactors.Z * scale);
            Rotation = Curve.NormalizeAngle(Math.Atan2(dir.Y, dir.X));
            Position = Position.TransformBy(transform);
            foreach (AttributeReference a in AttributeCollection.References) a.TransformBy(transform);
        }

        public override void GetStretchPoints(Point3dCollection stretchPoints)
        {
            stretchPoints.Add(Position);
        }

        internal override void CopyOwnData()
        {
            var copy = new AttributeCollection(this);
            foreach (AttributeReference a in AttributeCollection.References) copy.AppendAttribute((AttributeReference)a.Clone());
            AttributeCollection = copy;
        }

        internal override void OnAddedToDatabase()
        {
            foreach (AttributeReference a in AttributeCollection.References)
                if (a.Database == null) Database.Register(a, this);
        }
    }

    // Attribute references of a block reference, enumerated as ObjectIds.
    public sealed class AttributeCollection : IEnumerable
    {
        readonly BlockReference owner;
        readonly List<AttributeReference> references = new List<AttributeReference>();

        internal AttributeCollection(BlockReference owner)
        {
            this.owner = owner;
        }

        internal List<AttributeReference> References => references;

        public int Count => references.Count;

        public ObjectId AppendAttribute(AttributeReference attributeReference)
        {
            references.Add(attributeReference);
            if (owner.Database != null) owner.Database.Register(attributeReference, owner);
            return attributeReference.ObjectId;
        }

        public IEnumerator GetEnumerator()
        {
            foreach (AttributeReference a in references) yield return a.ObjectId;
        }
    }

    public enum FormatOption
    {
        FormatOptionNone = 0,
        ForEditing = 1,
    }

    // A table: rows of cells below and to the right of Position (its top-left corner).
    public class Table : BlockReference
    {
        List<Row> rows = new List<Row>();
        List<Column> columns = new List<Column>();
        List<List<Cell>> cells = new List<List<Cell>>();

        public Table() : base(Point3d.Origin, ObjectId.Null)
        {
            Rows = new RowsCollection(rows);
            Columns = new ColumnsCollection(columns);
            Cells = new CellRange(this);
        }

        public int NumRows => rows.Count;
        public int NumColumns => columns.Count;
        public RowsCollection Rows { get; private set; }
        public ColumnsCollection Columns { get; private set; }
        public CellRange Cells { get; private set; }
        public override string Name => "";

        internal Cell CellAt(int row, int column) => cells[row][column];

        public void SetSize(int numRows, int numColumns)
        {
            while (rows.Count < numRows) rows.Add(new Row());
            rows.RemoveRange(numRows, rows.Count - numRows);
            while (columns.Count < numColumns) columns.Add(new Column());
            columns.RemoveRange(numColumns, columns.Count - numColumns);
            var grid = new List<List<Cell>>();
            for (int r = 0; r < numRows; r++)
            {
                var line = new List<Cell>();
                for (int c = 0; c < numColumns; c++)
                    line.Add(r < cells.Count && c < cells[r].Count ? cells[r][c] : new Cell());
                grid.Add(line);
            }
            cells = grid;
        }

        internal override Extents3d? ComputeExtents()
        {
            // Extents always run right and down from Position and ignore Rotation, unlike AutoCAD,
            // whose table bounds follow the table's direction.
            double w = 0, h = 0;
            foreach (Column c in columns) w += c.Width;
            foreach (Row r in rows) h += r.Height;
            return ExtentsOf(Position, new Point3d(Position.X + w, Position.Y - h, Position.Z));
        }

        public override void TransformBy(Matrix3d transform)
        {
            // Only the insertion point moves, and any rotation or scaling in the transform is
            // dropped, unlike AutoCAD, which also rotates and scales the table.
            Position = Position.TransformBy(transform);
        }

        internal override void CopyOwnData()
        {
            base.CopyOwnData();
            var copy = new List<List<Cell>>();
            foreach (List<Cell> line in cells)
            {
                var l = new List<Cell>();
                foreach (Cell c in line) l.Add(c.Copy());
                copy.Add(l);
            }
            cells = copy;
            rows = rows.ConvertAll(r => new Row { Height = r.Height });
            columns = columns.ConvertAll(c => new Column { Width = c.Width });
            Rows = new RowsCollection(rows);
            Columns = new ColumnsCollection(columns);
            Cells = new CellRange(this);
        }
    }

    public class Row
    {
        public double Height { get; set; } = 10;
    }

    public class Column
    {
        public double Width { get; set; } = 50;
    }

    public class RowsCollection : IEnumerable<Row>
    {
        readonly List<Row> rows;

        internal RowsCollection(List<Row> rows)
        {
            this.rows = rows;
        }

        public Row this[int index] => rows[index];
        public IEnumerator<Row> GetEnumerator() => rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => rows.GetEnumerator();
    }

    public class ColumnsCollection : IEnumerable<Column>
    {
        readonly List<Column> columns;

        internal ColumnsCollection(List<Column> columns)
        {
            this.columns = columns;
        }

        public Column this[int index] => columns[index];
        public IEnumerator<Column> GetEnumerator() => columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => columns.GetEnumerator();
    }

    public class CellRange
    {
        readonly Table table;

        internal CellRange(Table table)
        {
            this.table = table;
        }

        public Cell this[int row, int column] => table.CellAt(row, column);
    }

    public class Cell
    {
        internal Cell()
        {
            Contents = new CellContentsCollection();
        }

        public CellContentsCollection Contents { get; private set; }

        // Text of the first content.
        public string TextString
        {
            get => Contents.Count == 0 ? "" : Contents[0].TextString;
            set
            {
                if (Contents.Count == 0) Contents.Add();
                Contents[0].TextString = value;
            }
        }

        internal Cell Copy()
        {
            var c = new Cell();
            foreach (CellContent content in Contents) c.Contents.Add().TextString = content.TextString;
            return c;
        }
    }

    public class CellContentsCollection : IEnumerable<CellContent>
    {
        readonly List<CellContent> contents = new List<CellContent>();

        public int Count => contents.Count;
        public CellContent this[int i] => contents[i];

        public CellContent Add()
        {
            var c = new CellContent();
            contents.Add(c);
            return c;
        }

        public IEnumerator<CellContent> GetEnumerator() => contents.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => contents.GetEnumerator();
    }

    public class CellContent
    {
        public string TextString { get; set; } = "";

        // The text with MText format codes removed unless they are asked for (ForEditing).
        public string GetTextString(FormatOption nOption) => nOption == FormatOption.ForEditing ? TextString : MText.PlainText(TextString);
    }
}
