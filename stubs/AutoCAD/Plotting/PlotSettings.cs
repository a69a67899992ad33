// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): the plot settings of a layout and their enums.
// The COM AcadLayout (namespace AutoCAD) reads and writes this same state.
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum PlotType
    {
        Display = 0,
        Window = 4,
    }

    public enum PlotRotation
    {
        Degrees000 = 0,
        Degrees090 = 1,
        Degrees270 = 3
    }

    public enum PlotPaperUnit
    {
        Inches = 0,
        Millimeters = 1,
        Pixels = 2
    }

    // Same numbers as AutoCAD.AcPlotScale.
    public enum StdScaleType
    {
        ScaleToFit = 0,
    }

    public sealed class CustomScale
    {
        public CustomScale(double numerator, double denominator)
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        // Paper units ...
        public double Numerator { get; }
        // ... per this many drawing units.
        public double Denominator { get; }

        public override string ToString() => Numerator + ":" + Denominator;
    }

    public partial class PlotSettings
    {
        string plotConfigurationName = PlotDevices.None;
        string canonicalMediaName = PlotDevices.DefaultMedia(PlotDevices.None);

        public string PlotConfigurationName
        {
            get => plotConfigurationName;
            internal set
            {
                if (!PlotDevices.IsKnown(value)) throw new ArgumentException("unknown plot device: " + value);
                plotConfigurationName = value;
                if (Array.IndexOf(PlotDevices.MediaNames(value), canonicalMediaName) < 0)
                    canonicalMediaName = PlotDevices.DefaultMedia(value);
            }
        }

        public string CanonicalMediaName
        {
            get => canonicalMediaName;
            internal set
            {
                if (Array.IndexOf(PlotDevices.MediaNames(plotConfigurationName), value) < 0)
                    throw new ArgumentException("media not offered by " + plotConfigurationName + ": " + value);
                canonicalMediaName = value;
            }
        }

        public string CurrentStyleSheet { get; internal set; } = "";
        public PlotType PlotType { get; internal set; } = PlotType.Display;
        public Extents2d PlotWindowArea { get; internal set; }
        public bool UseStandardScale { get; internal set; } = true;
        public StdScaleType StdScaleType { get; internal set; } = StdScaleType.ScaleToFit;
        public bool PlotCentered { get; internal set; }
        public PlotRotation PlotRotation { get; internal set; } = PlotRotation.Degrees000;
        public PlotPaperUnit PlotPaperUnits { get; internal set; } = PlotPaperUnit.Millimeters;
        public bool PlotPlotStyles { get; set; } = true;
        public bool PrintLineweights { get; set; }

        // Sheet size in millimetres (pixels for a raster device), as the media name gives it.
        public Point2d PlotPaperSize
        {
            get
            {
                PlotDevices.TryGetSize(canonicalMediaName, out double w, out double h, out PlotPaperUnit unit);
                return unit == PlotPaperUnit.Inches ? new Point2d(w * 25.4, h * 25.4) : new Point2d(w, h);
            }
        }

        // Unprintable margins in millimetres: MinPoint = (left, bottom), MaxPoint = (right, top).
        public Extents2d PlotPaperMargins
        {
            get
            {
                Point2d size = PlotPaperSize;
                var m = PlotDevices.Margins(canonicalMediaName, size.X, size.Y);
                return new Extents2d(m.Left, m.Bottom, m.Right, m.Top);
            }
        }

        // Paper units per drawing unit: the fitted ratio for ScaleToFit, else the standard scale's.
        public double StdScale => StdScaleType == StdScaleType.ScaleToFit ? FitScale() : 1.0;

        public CustomScale CustomPrintScale
        {
            get
            {
                double s = StdScale;
                return s > 0 ? new CustomScale(1.0, 1.0 / s) : new CustomScale(1.0, 1.0);
            }
        }

        // Offset of the plot from the lower-left corner of the printable area, in paper units;
        // centred plots leave equal room on both sides.
        public Point2d PlotOrigin
        {
            get
            {
                if (!PlotCentered) return Point2d.Origin;
                (double pw, double ph) = PrintableArea();
                (double dw, double dh) = PlottedArea();
                double s = StdScale;
                return new Point2d((pw - dw * s) / 2.0, (ph - dh * s) / 2.0);
            }
        }

        double FitScale()
        {
            (double pw, double ph) = PrintableArea();
            (double dw, double dh) = PlottedArea();
            if (dw <= 0 && dh <= 0) return 1.0;
            if (dw <= 0) return ph / dh;
            if (dh <= 0) return pw / dw;
            return Math.Min(pw / dw, ph / dh);
        }

        // Width and height of the printable area in paper units, turned with the plot rotation
        // so that they line up with the drawing's x and y.
        (double, double) PrintableArea()
        {
            Point2d size = PlotPaperSize;
            Extents2d m = PlotPaperMargins;
            double w = size.X - m.MinPoint.X - m.MaxPoint.X;
            double h = size.Y - m.MinPoint.Y - m.MaxPoint.Y;
            if (PlotPaperUnits == PlotPaperUnit.Inches)
            {
                w /= 25.4;
                h /= 25.4;
            }
            return PlotRotation == PlotRotation.Degrees090 || PlotRotation == PlotRotation.Degrees270 ? (h, w) : (w, h);
        }

        // Width and height in drawing units of what is plotted: the window, or else the drawing's extents.
        (double, double) PlottedArea()
        {
            if (PlotType == PlotType.Window)
            {
                Extents2d a = PlotWindowArea;
                return (Math.Abs(a.MaxPoint.X - a.MinPoint.X), Math.Abs(a.MaxPoint.Y - a.MinPoint.Y));
            }
            Database db = Database ?? HostApplicationServices.WorkingDatabase;
            if (db == null) return (0, 0);
            Point3d min = db.Extmin, max = db.Extmax;
            if (max.X < min.X || max.Y < min.Y) return (0, 0);
            return (max.X - min.X, max.Y - min.Y);
        }
    }
}
