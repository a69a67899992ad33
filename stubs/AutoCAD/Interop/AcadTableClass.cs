// Stand-in for AutoCAD's COM interop (namespace AutoCAD): a table added through ModelSpace/PaperSpace.AddTable. Its cells, row heights and
// column widths are those of the managed Table entity it drew; text heights, alignment, colours and merges are not kept (nothing reads them back).
using System;
using Autodesk.AutoCAD.DatabaseServices;

namespace AutoCAD
{
    public class AcadTableClass : AcadTable
    {
        public AcadTableClass(Table table)
        {
            Table = table;
        }

        public Table Table { get; }

        public void SetText(int row, int col, string pStr) => Table.Cells[row, col].TextString = pStr ?? "";

        public void SetColumnWidth(int col, double width) => Table.Columns[col].Width = width;

        public void SetRowHeight(int row, double height) => Table.Rows[row].Height = height;

        public void SetTextHeight(int rowTypes, double textHeight) { }

        public void SetAlignment(int rowTypes, AcCellAlignment cellAlignment) { }

        public void SetContentColor(int rowTypes, AcadAcCmColor pColor) { }

        public void SetGridColor(int gridLineTypes, int rowTypes, AcadAcCmColor pColor) { }

        public void MergeCells(int minRow, int maxRow, int minCol, int maxCol)
        {
            if (minRow < 0 || maxRow >= Table.NumRows || minCol < 0 || maxCol >= Table.NumColumns || minRow > maxRow || minCol > maxCol)
                throw new ArgumentException("invalid cell range");
        }
    }
}
