/*
 * Holds a named table as a flat list of cells, each placed by its row and column index.
 */
using System.Collections.Generic;

namespace ReportManager.Model.BDBModel
{
    public class CustomTable
    {
        public string Name { get; set; }
        
        /// <summary>
        /// Starts empty, so cells can be added at once; nothing here stops two cells sharing one
        /// position.
        /// </summary>
        public List<CustomeCell> CellList { get; set; } = new List<CustomeCell>();
    }
    public class CustomeCell
    {
        public int RowIndex { get; set; }
        
        public int ColumnIndex { get; set; }
        
        public string Text { get; set; }
    }
}
