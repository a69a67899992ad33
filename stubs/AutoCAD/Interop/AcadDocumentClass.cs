// Stand-in for AutoCAD's COM interop (namespace AutoCAD): the COM document behind a managed Document (see DocumentExtension.GetAcadDocument).
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AutoCAD
{
    public class AcadDocumentClass : AcadDocument
    {
        readonly Dictionary<Layout, AcadLayoutClass> layouts = new Dictionary<Layout, AcadLayoutClass>();

        public AcadDocumentClass(Document document)
        {
            Document = document;
            Plot = new AcadPlotClass(this);
        }

        public Document Document { get; }

        public AcadApplication Application => AcadApplicationClass.Instance;

        public AcadPlot Plot { get; }

        // The current layout tab; its plot settings are the managed Layout's.
        public AcadLayout ActiveLayout
        {
            get
            {
                Database db = Document.Database;
                Layout layout = (Layout)db.LayoutManager.GetLayoutId(db.LayoutManager.CurrentLayout).GetObject(OpenMode.ForRead);
                if (!layouts.TryGetValue(layout, out AcadLayoutClass com))
                    layouts[layout] = com = new AcadLayoutClass(layout);
                return com;
            }
        }

        // Model space while the model tab is current; choosing paper space makes the first paper layout current.
        public AcActiveSpace ActiveSpace
        {
            get => Document.Database.TileMode ? AcActiveSpace.acModelSpace : AcActiveSpace.acPaperSpace;
            set
            {
                Database db = Document.Database;
                if (value == AcActiveSpace.acModelSpace)
                {
                    db.LayoutManager.CurrentLayout = "Model";
                    return;
                }
                if (!db.TileMode) return;
                Layout first = null;
                foreach (Layout l in db.Layouts)
                    if (!l.IsErased && !l.LayoutName.Equals("Model", StringComparison.OrdinalIgnoreCase) && (first == null || l.TabOrder < first.TabOrder))
                        first = l;
                if (first != null) db.LayoutManager.CurrentLayout = first.LayoutName;
            }
        }

        // Whether a paper layout works in model space through a viewport; only remembered.
        public bool MSpace { get; set; }

        public AcadModelSpace ModelSpace => new AcadBlockClass(Document.Database.ModelSpace);

        public AcadPaperSpace PaperSpace => new AcadBlockClass(Document.Database.PaperSpace);

        // System variables are the application's (Core.Application.GetSystemVariable / SetSystemVariable).
        public void SetVariable(string name, object value) => CoreApplication.SetSystemVariable(name, value);

        public dynamic GetVariable(string name) => CoreApplication.GetSystemVariable(name);
    }
}
