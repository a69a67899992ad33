// Stand-in for AutoCAD's ribbon framework (Autodesk.Windows, AdWindows.dll): the component manager that owns the ribbon.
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
    }
}
