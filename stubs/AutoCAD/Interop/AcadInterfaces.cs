// Stand-in for AutoCAD's COM interop (namespace AutoCAD, embedded interop types, and the PIA's Autodesk.AutoCAD.Interop): the interfaces the plug-in casts to.
namespace AutoCAD
{
    /// <summary>
    /// AutoCAD's COM AcadApplication has many more members, such as ActiveDocument and Visible.
    /// Only ZoomExtents is declared here.
    /// </summary>
    public interface AcadApplication
    {
        void ZoomExtents();
    }

    public interface AcadDocument
    {
        AcadApplication Application { get; }
        AcadLayout ActiveLayout { get; }
        AcActiveSpace ActiveSpace { get; set; }
        bool MSpace { get; set; }
        AcadModelSpace ModelSpace { get; }
        AcadPaperSpace PaperSpace { get; }
        AcadPlot Plot { get; }
        void SetVariable(string name, object value);
        dynamic GetVariable(string name);
    }

    public interface AcadLayout
    {
        string ConfigName { get; set; }
        string CanonicalMediaName { get; set; }
        string StyleSheet { get; set; }
        AcPlotType PlotType { get; set; }
        bool UseStandardScale { get; set; }
        AcPlotScale StandardScale { get; set; }
        bool CenterPlot { get; set; }
        AcPlotRotation PlotRotation { get; set; }
        AcPlotPaperUnits PaperUnits { get; set; }
        bool PlotWithLineweights { get; set; }
        bool PlotWithPlotStyles { get; set; }
        dynamic GetCanonicalMediaNames();
        string GetLocaleMediaName(string name);
        dynamic GetPlotStyleTableNames();
        void GetWindowToPlot(out object lowerLeft, out object upperRight);
        void SetWindowToPlot(object lowerLeft, object upperRight);
        void RefreshPlotDeviceInfo();
    }

    public interface AcadPlot : IAcadPlot
    {
    }

    public interface AcadModelSpace
    {
        AcadTable AddTable(object insertionPoint, int numRows, int numColumns, double rowHeight, double colWidth);
    }

    public interface AcadPaperSpace
    {
        AcadTable AddTable(object insertionPoint, int numRows, int numColumns, double rowHeight, double colWidth);
    }

    public interface AcadAcCmColor
    {
        AcColor ColorIndex { get; set; }
    }

    // Row types and grid line types are the AcRowType / AcGridLineType bit values, passed as ints.
    public interface AcadTable
    {
        void SetText(int row, int col, string pStr);
        void SetColumnWidth(int col, double width);
        void SetRowHeight(int row, double height);
        void SetTextHeight(int rowTypes, double textHeight);
        void SetAlignment(int rowTypes, AcCellAlignment cellAlignment);
        void SetContentColor(int rowTypes, AcadAcCmColor pColor);
        void SetGridColor(int gridLineTypes, int rowTypes, AcadAcCmColor pColor);
        void MergeCells(int minRow, int maxRow, int minCol, int maxCol);
    }
}

namespace Autodesk.AutoCAD.Interop
{
    using Autodesk.AutoCAD.Interop.Common;

    /// <summary>
    /// The PIA's AcadApplication likewise has far more members. Only these three zooms are declared
    /// here, so any other call does not compile against this stub.
    /// </summary>
    public interface AcadApplication
    {
        void ZoomExtents();
        void ZoomWindow(object lowerLeft, object upperRight);
        void ZoomScaled(double scale, AcZoomScaleType scaleType);
    }
}
