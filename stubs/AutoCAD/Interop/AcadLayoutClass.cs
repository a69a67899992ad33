// Stand-in for AutoCAD's COM interop (namespace AutoCAD): a layout's plot settings seen through COM; the state is the managed Layout's.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;

namespace AutoCAD
{
    public class AcadLayoutClass : AcadLayout
    {
        public AcadLayoutClass(Layout layout)
        {
            Layout = layout;
        }

        public Layout Layout { get; }

        public string ConfigName
        {
            get => Layout.PlotConfigurationName;
            set => Layout.PlotConfigurationName = value;
        }

        public string CanonicalMediaName
        {
            get => Layout.CanonicalMediaName;
            set => Layout.CanonicalMediaName = value;
        }

        public string StyleSheet
        {
            get => Layout.CurrentStyleSheet;
            set => Layout.CurrentStyleSheet = value;
        }

        public AcPlotType PlotType
        {
            get => (AcPlotType)(int)Layout.PlotType;
            set => Layout.PlotType = (Autodesk.AutoCAD.DatabaseServices.PlotType)(int)value;
        }

        public bool UseStandardScale
        {
            get => Layout.UseStandardScale;
            set => Layout.UseStandardScale = value;
        }

        public AcPlotScale StandardScale
        {
            get => (AcPlotScale)(int)Layout.StdScaleType;
            set => Layout.StdScaleType = (StdScaleType)(int)value;
        }

        public bool CenterPlot
        {
            get => Layout.PlotCentered;
            set => Layout.PlotCentered = value;
        }

        public AcPlotRotation PlotRotation
        {
            get => (AcPlotRotation)(int)Layout.PlotRotation;
            set => Layout.PlotRotation = (Autodesk.AutoCAD.DatabaseServices.PlotRotation)(int)value;
        }

        public AcPlotPaperUnits PaperUnits
        {
            get => (AcPlotPaperUnits)(int)Layout.PlotPaperUnits;
            set => Layout.PlotPaperUnits = (PlotPaperUnit)(int)value;
        }

        public bool PlotWithLineweights
        {
            get => Layout.PrintLineweights;
            set => Layout.PrintLineweights = value;
        }

        public bool PlotWithPlotStyles
        {
            get => Layout.PlotPlotStyles;
            set => Layout.PlotPlotStyles = value;
        }

        public dynamic GetCanonicalMediaNames() => PlotDevices.MediaNames(Layout.PlotConfigurationName);

        public string GetLocaleMediaName(string name) => PlotDevices.LocaleName(name);

        public dynamic GetPlotStyleTableNames() => (string[])PlotDevices.StyleTableNames.Clone();

        // Corners as double[2] {x, y}.
        public void GetWindowToPlot(out object lowerLeft, out object upperRight)
        {
            Extents2d area = Layout.PlotWindowArea;
            lowerLeft = new[] { area.MinPoint.X, area.MinPoint.Y };
            upperRight = new[] { area.MaxPoint.X, area.MaxPoint.Y };
        }

        public void SetWindowToPlot(object lowerLeft, object upperRight)
        {
            double[] a = (double[])lowerLeft, b = (double[])upperRight;
            Layout.PlotWindowArea = new Extents2d(Math.Min(a[0], b[0]), Math.Min(a[1], b[1]), Math.Max(a[0], b[0]), Math.Max(a[1], b[1]));
        }

        // The device's media and limits are read from the catalogue each time; nothing to refresh.
        public void RefreshPlotDeviceInfo()
        {
        }
    }
}
