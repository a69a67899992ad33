// Stand-in for AutoCAD's COM interop (namespace AutoCAD, embedded interop types): the enums the plug-in uses.
namespace AutoCAD
{
    public enum AcActiveSpace
    {
        acPaperSpace = 0,
        acModelSpace = 1
    }

    // Same numbers as Autodesk.AutoCAD.DatabaseServices.StdScaleType.
    public enum AcPlotScale
    {
        acScaleToFit = 0,
    }

    public enum AcColor
    {
        acYellow = 2,
    }

    public enum AcCellAlignment
    {
        acMiddleCenter = 5,
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcZoomScaleType
    {
        acZoomScaledRelative = 1,
    }
}
