namespace AutoCAD
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("492DF439-58A6-4061-AF3B-8DA68523F79F")]
    [TypeIdentifier("644614d2-93dc-48c6-a061-21abce65a4c0", "AutoCAD.AcPlotType")]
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
