// Stand-in for ReoGrid's Worksheet: cell values kept in memory; sizes, merges, styles, borders and settings only shape
// what the real control draws, and this one draws nothing, so they are taken and not kept.
using System;
using System.Collections.Generic;

namespace unvell.ReoGrid
{
    public class Worksheet
    {
        readonly Dictionary<(int, int), object> values = new Dictionary<(int, int), object>();

        internal Worksheet()
        {
        }

        public object this[int row, int col]
        {
            get => values.TryGetValue((row, col), out object v) ? v : null;
            set
            {
                if (row < 0 || col < 0)
                    throw new ArgumentOutOfRangeException(row < 0 ? nameof(row) : nameof(col));
                if (value == null) values.Remove((row, col));
                else values[(row, col)] = value;
            }
        }

        // Cells past the new size are dropped.
        public void SetRows(int rows)
        {
            foreach (var key in new List<(int, int)>(values.Keys))
                if (key.Item1 >= rows) values.Remove(key);
        }

        public void SetCols(int cols)
        {
            foreach (var key in new List<(int, int)>(values.Keys))
                if (key.Item2 >= cols) values.Remove(key);
        }

        public void SetColumnsWidth(int col, int count, int width)
        {
        }

        public void MergeRange(string address)
        {
        }

        public void SetRangeStyles(string address, WorksheetRangeStyle style)
        {
        }

        public void SetRangeBorders(string address, BorderPositions positions, RangeBorderStyle style)
        {
        }

        public void SetSettings(WorksheetSettings flags, bool value)
        {
        }
    }
}
