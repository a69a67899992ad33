// Stand-in for AutoCAD's ribbon framework (Autodesk.Windows, AdWindows.dll): the ribbon, its tabs and panels, kept as plain data.
using System.Collections.ObjectModel;

namespace Autodesk.Windows
{
    public class RibbonControl
    {
        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonTabCollection : Collection<RibbonTab>
    {
    }

    public class RibbonPanelCollection : Collection<RibbonPanel>
    {
    }

    public class RibbonItemCollection : Collection<RibbonItem>
    {
    }
}
