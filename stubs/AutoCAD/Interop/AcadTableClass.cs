// Stand-in for AutoCAD's COM interop (namespace AutoCAD): a table added through ModelSpace/PaperSpace.AddTable. Its cells, row heights and
// column widths are those of the managed Table entity it drew; merges, text heights, alignment and colours are kept here.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace AutoCAD
{
    public class AcadTableClass : AcadTable
    {
        // AcRowType bits: data, title, header.
        const int DataRow = 1, TitleRow = 2, HeaderRow = 4;

        readonly List<int[]> merges = new List<int[]>();
        readonly Dictionary<int, double> textHeights = new Dictionary<int, double> { [DataRow] = 0.18, [TitleRow] = 0.25, [HeaderRow] = 0.18 };
        readonly Dictionary<int, AcCellAlignment> alignments = new Dictionary<int, AcCellAlignment>
        {
            [DataRow] = AcCellAlignment.acTopCenter, [TitleRow] = AcCellAlignment.acMiddleCenter, [HeaderRow] = AcCellAlignment.acMiddleCenter
        };
        readonly Dictionary<int, AcColor> contentColors = new Dictionary<int, AcColor>();
        readonly Dictionary<(int, int), AcColor> gridColors = new Dictionary<(int, int), AcColor>();

        public AcadTableClass(Table table)
        {
            Table = table;
        }

        public Table Table { get; }

        public int Rows => Table.NumRows;
        public int Columns => Table.NumColumns;
        public object InsertionPoint => new[] { Table.Position.X, Table.Position.Y, Table.Position.Z };

        public void SetText(int row, int col, string pStr) => Table.Cells[row, col].TextString = pStr ?? "";
        public string GetText(int row, int col) => Table.Cells[row, col].TextString;

        public void SetColumnWidth(int col, double width) => Table.Columns[col].Width = width;
        public double GetColumnWidth(int col) => Table.Columns[col].Width;

        public void SetRowHeight(int row, double height) => Table.Rows[row].Height = height;
        public double GetRowHeight(int row) => Table.Rows[row].Height;

        public void SetTextHeight(int rowTypes, double textHeight)
        {
            foreach (int t in RowTypes(rowTypes)) textHeights[t] = textHeight;
        }
        public double GetTextHeight(int rowType) => textHeights[rowType];

        public void SetAlignment(int rowTypes, AcCellAlignment cellAlignment)
        {
            foreach (int t in RowTypes(rowTypes)) alignments[t] = cellAlignment;
        }
        public AcCellAlignment GetAlignment(int rowType) => alignments[rowType];

        public void SetContentColor(int rowTypes, AcadAcCmColor pColor)
        {
            foreach (int t in RowTypes(rowTypes)) contentColors[t] = pColor.ColorIndex;
        }
        public AcadAcCmColor GetContentColor(int rowType) =>
            new AcadAcCmColorClass { ColorIndex = contentColors.TryGetValue(rowType, out AcColor c) ? c : AcColor.acByBlock };

        public void SetGridColor(int gridLineTypes, int rowTypes, AcadAcCmColor pColor)
        {
            for (int line = 1; line <= 32; line <<= 1)
            {
                if ((gridLineTypes & line) == 0) continue;
                foreach (int t in RowTypes(rowTypes)) gridColors[(line, t)] = pColor.ColorIndex;
            }
        }
        public AcadAcCmColor GetGridColor(int gridLineType, int rowType) =>
            new AcadAcCmColorClass { ColorIndex = gridColors.TryGetValue((gridLineType, rowType), out AcColor c) ? c : AcColor.acByBlock };

        public void MergeCells(int minRow, int maxRow, int minCol, int maxCol)
        {
            if (minRow < 0 || maxRow >= Rows || minCol < 0 || maxCol >= Columns || minRow > maxRow || minCol > maxCol)
                throw new ArgumentException("invalid cell range");
            merges.Add(new[] { minRow, maxRow, minCol, maxCol });
        }

        public bool IsMergedCell(int row, int col, out int minRow, out int maxRow, out int minCol, out int maxCol)
        {
            foreach (int[] m in merges)
            {
                if (row >= m[0] && row <= m[1] && col >= m[2] && col <= m[3])
                {
                    minRow = m[0]; maxRow = m[1]; minCol = m[2]; maxCol = m[3];
                    return true;
                }
            }
            minRow = maxRow = row;
            minCol = maxCol = col;
            return false;
        }

        // The row types named by a bit mask of AcRowType values.
        static IEnumerable<int> RowTypes(int mask)
        {
            foreach (int t in new[] { DataRow, TitleRow, HeaderRow })
                if ((mask & t) != 0) yield return t;
        }
    }

    public class AcadAcCmColorClass : AcadAcCmColor
    {
        public AcColor ColorIndex { get; set; } = AcColor.acByLayer;
    }
}
