// Stand-in for ReoGrid's WPF control ReoGridControl: holds one worksheet, draws nothing.
using System.Windows.Controls;

namespace unvell.ReoGrid
{
    public class ReoGridControl : Control
    {
        readonly Worksheet currentWorksheet = new Worksheet();

        public Worksheet CurrentWorksheet => currentWorksheet;
    }
}
