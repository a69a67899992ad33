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
        ac1_1 = 16
    }

    public enum AcColor
    {
        acByBlock = 0,
        acRed = 1,
        acYellow = 2,
        acGreen = 3,
        acCyan = 4,
        acBlue = 5,
        acMagenta = 6,
        acWhite = 7,
        acByLayer = 256
    }

    public enum AcCellAlignment
    {
        acTopLeft = 1,
        acTopCenter = 2,
        acTopRight = 3,
        acMiddleLeft = 4,
        acMiddleCenter = 5,
        acMiddleRight = 6,
        acBottomLeft = 7,
        acBottomCenter = 8,
        acBottomRight = 9
    }
}

namespace Autodesk.AutoCAD.Interop.Common
{
    public enum AcZoomScaleType
    {
        acZoomScaledAbsolute = 0,
        acZoomScaledRelative = 1,
        acZoomScaledRelativePSpace = 2
    }
}
