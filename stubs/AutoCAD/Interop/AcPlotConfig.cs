namespace AutoCAD
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("3E1DFD4E-556C-4377-A3D5-F9DAEA98ECF3")]
    [TypeIdentifier("644614d2-93dc-48c6-a061-21abce65a4c0", "AutoCAD.AcPlotRotation")]
    public enum AcPlotRotation
    {
        ac0degrees = 0,
        ac180degrees = 2,
        ac270degrees = 3,
        ac90degrees = 1
    }
}
