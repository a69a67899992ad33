// Stand-in for AutoCAD's managed API: namespaces the project imports without using anything from them; one type each so the usings compile.
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195,
    }
}

namespace Autodesk.AutoCAD.BoundaryRepresentation
{
    public sealed class Brep : DisposableWrapper
    {
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class CoreLayerUtilities
    {
    }
}

namespace Autodesk.AutoCAD.GraphicsSystem
{
    public sealed class KernelDescriptor : DisposableWrapper
    {
    }
}

namespace Autodesk.AutoCAD.DatabaseServices.Filters
{
    public class LayerFilter : DisposableWrapper
    {
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    public static class RibbonServices
    {
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public class Window : DisposableWrapper
    {
    }
}
