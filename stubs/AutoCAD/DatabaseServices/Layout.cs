// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): layouts and the layout manager (plot members: Plotting/).
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class PlotSettings : DBObject
    {
    }

    // A layout tab: "Model" for model space, the others for paper spaces.
    public partial class Layout : PlotSettings
    {
        public string LayoutName { get; set; } = "";
        public int TabOrder { get; set; }
        public ObjectId BlockTableRecordId { get; internal set; }
    }

    public sealed partial class LayoutManager : RXObject
    {
        readonly Database database;

        internal LayoutManager(Database database)
        {
            this.database = database;
        }

        // The layout manager of the working database.
        public static LayoutManager Current => HostApplicationServices.WorkingDatabase.LayoutManager;

        public string CurrentLayout
        {
            get => database.CurrentLayoutName;
            set
            {
                Layout layout = database.FindLayout(value);
                if (layout == null) throw new Runtime.Exception(ErrorStatus.KeyNotFound);
                database.CurrentLayoutName = layout.LayoutName;
            }
        }

        public ObjectId GetLayoutId(string name)
        {
            Layout layout = database.FindLayout(name);
            return layout == null ? ObjectId.Null : layout.ObjectId;
        }
    }
}
