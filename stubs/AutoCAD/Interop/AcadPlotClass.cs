// Stand-in for AutoCAD's COM interop (namespace AutoCAD): a document's plot object; plotting writes the sheet to a file.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.PlottingServices;

namespace AutoCAD
{
    public class AcadPlotClass : AcadPlot
    {
        readonly AcadDocumentClass document;

        public AcadPlotClass(AcadDocumentClass document)
        {
            this.document = document;
        }

        public bool QuietErrorMode { get; set; }
        public int NumberOfCopies { get; set; } = 1;

        // Plots the active layout to plotFile with the layout's device, or with the device plotConfig names.
        // Nothing is drawn: the file is a blank sheet of the layout's media size.
        public bool PlotToFile(string plotFile, object plotConfig)
        {
            Layout layout = ((AcadLayoutClass)document.ActiveLayout).Layout;
            string device = plotConfig as string;
            if (string.IsNullOrEmpty(device)) device = layout.PlotConfigurationName;
            if (!PlotDevices.IsKnown(device) || device == PlotDevices.None) return false;

            string media = layout.CanonicalMediaName;
            if (Array.IndexOf(PlotDevices.MediaNames(device), media) < 0) media = PlotDevices.DefaultMedia(device);
            PlotDevices.TryGetSize(media, out double w, out double h, out PlotPaperUnit unit);
            if (unit == PlotPaperUnit.Inches)
            {
                w *= 25.4;
                h *= 25.4;
            }
            if (layout.PlotRotation == PlotRotation.Degrees090 || layout.PlotRotation == PlotRotation.Degrees270)
                (w, h) = (h, w);

            PlotFactory.ProcessPlotState = ProcessPlotState.ForegroundPlotting;
            try
            {
                if (device == PlotDevices.DwgToPdf)
                    PlotFileWriter.WritePdf(plotFile, w, h);
                else
                    PlotFileWriter.WriteBlankJpeg(plotFile, (int)Math.Round(w), (int)Math.Round(h));
            }
            finally
            {
                PlotFactory.ProcessPlotState = ProcessPlotState.NotPlotting;
            }
            return true;
        }
    }
}
