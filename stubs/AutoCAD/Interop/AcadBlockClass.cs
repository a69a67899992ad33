// Stand-in for AutoCAD's COM interop (namespace AutoCAD): model space and paper space of a document, as far as the plug-in adds to them.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace AutoCAD
{
    public class AcadBlockClass : AcadModelSpace, AcadPaperSpace
    {
        public AcadBlockClass(BlockTableRecord space)
        {
            Space = space;
        }

        public BlockTableRecord Space { get; }

        // Appends a Table entity (top-left corner at the insertion point {x, y, z}) and returns it seen through COM.
        public AcadTable AddTable(object insertionPoint, int numRows, int numColumns, double rowHeight, double colWidth)
        {
            double[] p = (double[])insertionPoint;
            var table = new Table { Position = new Point3d(p[0], p[1], p.Length > 2 ? p[2] : 0.0) };
            table.SetSize(numRows, numColumns);
            for (int r = 0; r < numRows; r++) table.Rows[r].Height = rowHeight;
            for (int c = 0; c < numColumns; c++) table.Columns[c].Width = colWidth;
            Space.AppendEntity(table);
            return new AcadTableClass(table);
        }
    }
}
