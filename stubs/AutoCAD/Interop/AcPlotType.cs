// Stand-in for AutoCAD's COM interop (namespace AutoCAD): moved here from the plug-in's CADRuntime folder; [TypeIdentifier] removed, as it is not an embedded type here.
namespace AutoCAD
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("492DF439-58A6-4061-AF3B-8DA68523F79F")]
    public enum AcPlotType
    {
        acDisplay,
        acExtents,
        acLimits,
        acView,
        acWindow,
        acLayout
    }
}
