// Stand-in for AutoCAD's COM interop (namespace AutoCAD): moved here from the plug-in's CADRuntime folder; [TypeIdentifier] removed, as it is not an embedded type here.
namespace AutoCAD
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("3E1DFD4E-556C-4377-A3D5-F9DAEA98ECF3")]
    public enum AcPlotRotation
    {
        ac0degrees = 0,
        ac180degrees = 2,
        ac270degrees = 3,
        ac90degrees = 1
    }
}
