namespace AutoCAD
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("B581161C-8BB1-4A62-90D5-10DC2253BD1B")]
    [TypeIdentifier("644614d2-93dc-48c6-a061-21abce65a4c0", "AutoCAD.AcPlotPaperUnits")]
    public enum AcPlotPaperUnits
    {
        acInches,
        acMillimeters,
        acPixels
    }
}
