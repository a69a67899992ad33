// Stand-in for ReoGrid's Worksheet: cell values, sizes, merges, styles and borders kept in memory.
using System;
using System.Collections.Generic;

namespace unvell.ReoGrid
{
    public class Worksheet
    {
        readonly Dictionary<(int, int), object> values = new Dictionary<(int, int), object>();
        readonly Dictionary<(int, int), WorksheetRangeStyle> styles = new Dictionary<(int, int), WorksheetRangeStyle>();
        readonly Dictionary<(int, int, BorderPositions), RangeBorderStyle> borders = new Dictionary<(int, int, BorderPositions), RangeBorderStyle>();
        readonly Dictionary<int, int> columnWidths = new Dictionary<int, int>();
        readonly List<Range> merged = new List<Range>();
        WorksheetSettings settings = WorksheetSettings.View_ShowRowHeader | WorksheetSettings.View_ShowColumnHeader
            | WorksheetSettings.Edit_AutoFormatCell | WorksheetSettings.Edit_AllowAdjustRowHeight;

        internal Worksheet()
        {
            RowCount = 200;
            ColumnCount = 100;
        }

        public int RowCount { get; private set; }
        public int ColumnCount { get; private set; }

        public object this[int row, int col]
        {
            get => values.TryGetValue((row, col), out object v) ? v : null;
            set
            {
                if (row < 0 || col < 0)
                    throw new ArgumentOutOfRangeException(row < 0 ? nameof(row) : nameof(col));
                if (row >= RowCount) RowCount = row + 1;
                if (col >= ColumnCount) ColumnCount = col + 1;
                if (value == null) values.Remove((row, col));
                else values[(row, col)] = value;
            }
        }

        public void SetRows(int rows)
        {
            RowCount = Math.Max(rows, 0);
            Trim();
        }

        public void SetCols(int cols)
        {
            ColumnCount = Math.Max(cols, 0);
            Trim();
        }

        public void SetColumnsWidth(int col, int count, int width)
        {
            for (int c = col; c < col + count; c++)
                columnWidths[c] = width;
        }

        public void MergeRange(string address)
        {
            Range r = Fit(Range.Parse(address));
            if (r.IsEmpty) return;
            merged.RemoveAll(m => m.Overlaps(r));
            merged.Add(r);
        }

        public void SetRangeStyles(string address, WorksheetRangeStyle style)
        {
            Range r = Fit(Range.Parse(address));
            for (int row = r.Row; row <= r.EndRow; row++)
                for (int col = r.Col; col <= r.EndCol; col++)
                {
                    if (!styles.TryGetValue((row, col), out WorksheetRangeStyle cell))
                        styles[(row, col)] = cell = new WorksheetRangeStyle();
                    cell.Apply(style);
                }
        }

        public void SetRangeBorders(string address, BorderPositions positions, RangeBorderStyle style)
        {
            Range r = Fit(Range.Parse(address));
            for (int row = r.Row; row <= r.EndRow; row++)
                for (int col = r.Col; col <= r.EndCol; col++)
                    foreach (BorderPositions side in new[] { BorderPositions.Top, BorderPositions.Bottom, BorderPositions.Left, BorderPositions.Right })
                        if ((positions & side) != 0)
                            borders[(row, col, side)] = style;
        }

        public void SetSettings(WorksheetSettings flags, bool value)
        {
            settings = value ? settings | flags : settings & ~flags;
        }

        void Trim()
        {
            foreach (var key in new List<(int, int)>(values.Keys))
                if (key.Item1 >= RowCount || key.Item2 >= ColumnCount)
                    values.Remove(key);
            foreach (var key in new List<(int, int)>(styles.Keys))
                if (key.Item1 >= RowCount || key.Item2 >= ColumnCount)
                    styles.Remove(key);
            foreach (var key in new List<(int, int, BorderPositions)>(borders.Keys))
                if (key.Item1 >= RowCount || key.Item2 >= ColumnCount)
                    borders.Remove(key);
            merged.RemoveAll(m => m.EndRow >= RowCount || m.EndCol >= ColumnCount);
        }

        // A range cut down to the worksheet's rows and columns.
        Range Fit(Range r) => new Range(r.Row, r.Col, Math.Min(r.EndRow, RowCount - 1), Math.Min(r.EndCol, ColumnCount - 1));

        readonly struct Range
        {
            public Range(int row, int col, int endRow, int endCol)
            {
                Row = row; Col = col; EndRow = endRow; EndCol = endCol;
            }

            public int Row { get; }
            public int Col { get; }
            public int EndRow { get; }
            public int EndCol { get; }
            public bool IsEmpty => EndRow < Row || EndCol < Col;

            public bool Overlaps(Range o) => Row <= o.EndRow && o.Row <= EndRow && Col <= o.EndCol && o.Col <= EndCol;

            // "B2" or "A1:K2": column letters, then a 1-based row number; row 0 is taken as the first row.
            public static Range Parse(string address)
            {
                string[] parts = address.Trim().Split(':');
                if (parts.Length < 1 || parts.Length > 2)
                    throw new ArgumentException("bad range address: " + address);
                (int r1, int c1) = ParseCell(parts[0], address);
                (int r2, int c2) = parts.Length == 2 ? ParseCell(parts[1], address) : (r1, c1);
                return new Range(Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
            }

            static (int, int) ParseCell(string cell, string address)
            {
                cell = cell.Trim().ToUpperInvariant();
                int i = 0, col = 0;
                while (i < cell.Length && cell[i] >= 'A' && cell[i] <= 'Z')
                    col = col * 26 + (cell[i++] - 'A' + 1);
                if (i == 0 || i == cell.Length || !int.TryParse(cell.Substring(i), out int row))
                    throw new ArgumentException("bad range address: " + address);
                return (Math.Max(row - 1, 0), col - 1);
            }
        }
    }
}
