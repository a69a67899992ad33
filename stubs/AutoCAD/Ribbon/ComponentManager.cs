// Stand-in for AutoCAD's ribbon framework (Autodesk.Windows, AdWindows.dll): the component manager that owns the ribbon.
using System;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        private static RibbonControl ribbon;

        // The host's ribbon; here it exists as soon as it is asked for.
        public static RibbonControl Ribbon
        {
            get
            {
                if (ribbon == null)
                    ribbon = new RibbonControl();
                return ribbon;
            }
        }

        // Raised by AutoCAD while it builds its own ribbon items; the stand-in builds none, so it never fires.
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItemEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; }
    }
}
