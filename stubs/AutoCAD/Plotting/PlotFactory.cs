// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.PlottingServices): whether a plot is running.
namespace Autodesk.AutoCAD.PlottingServices
{
    public enum ProcessPlotState
    {
        NotPlotting = 0,
        ForegroundPlotting = 1,
    }

    public static class PlotFactory
    {
        // Plots run in the foreground here (BACKGROUNDPLOT is not honoured), so this is NotPlotting
        // again as soon as PlotToFile returns.
        public static ProcessPlotState ProcessPlotState { get; internal set; } = ProcessPlotState.NotPlotting;
    }
}
