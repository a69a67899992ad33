// Stand-in for AutoCAD's COM interop (namespace AutoCAD): moved here from the plug-in's CADRuntime folder; [TypeIdentifier] removed, as it is not an embedded type here.
namespace AutoCAD
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("B581161C-8BB1-4A62-90D5-10DC2253BD1B")]
    public enum AcPlotPaperUnits
    {
        acInches,
        acMillimeters,
        acPixels
    }
}
