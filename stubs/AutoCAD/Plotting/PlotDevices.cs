// Stand-in for AutoCAD's plotter configurations (the .pc3 devices and plot style tables of a default install): the media each device offers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.PlottingServices
{
    internal static class PlotDevices
    {
        public const string None = "None";
        public const string DwgToPdf = "DWG To PDF.pc3";
        public const string PublishToWebJpg = "PublishToWeb JPG.pc3";

        // ISO A sizes, short edge x long edge, in millimetres.
        static readonly (string Name, double Short, double Long)[] IsoSizes =
        {
            ("A0", 841, 1189), ("A1", 594, 841), ("A2", 420, 594), ("A3", 297, 420), ("A4", 210, 297)
        };

        static readonly (string Name, double Width, double Height)[] ScreenSizes =
        {
            ("VGA", 640, 480), ("Super_VGA", 800, 600), ("XGA", 1024, 768), ("SXGA", 1280, 1024),
            ("UXGA", 1600, 1200), ("User_1", 2000, 2000), ("QXGA", 2048, 1536)
        };

        static readonly string[] paperMedia = BuildPaperMedia();
        static readonly string[] screenMedia = ScreenSizes.Select(s => Canonical(s.Name, s.Width, s.Height, "Pixels")).ToArray();

        // Colour-dependent plot style tables of a default install.
        public static readonly string[] StyleTableNames =
        {
            "acad.ctb", "DWF Virtual Pens.ctb", "Fill Patterns.ctb", "Grayscale.ctb", "monochrome.ctb",
            "Screening 100%.ctb", "Screening 25%.ctb", "Screening 50%.ctb", "Screening 75%.ctb"
        };

        static readonly Regex SizePattern = new Regex(@"\((\d+\.\d\d)_x_(\d+\.\d\d)_(MM|Inches|Pixels)\)$");

        // Full-bleed sheets first (both orientations), then the sheets with the device's margins.
        static string[] BuildPaperMedia()
        {
            var names = new List<string>();
            foreach (string prefix in new[] { "ISO_full_bleed_", "ISO_" })
            {
                foreach (var s in IsoSizes)
                {
                    names.Add(Canonical(prefix + s.Name, s.Long, s.Short, "MM"));
                    names.Add(Canonical(prefix + s.Name, s.Short, s.Long, "MM"));
                }
            }
            return names.ToArray();
        }

        static string Canonical(string name, double width, double height, string unit) =>
            string.Format(CultureInfo.InvariantCulture, "{0}_({1:f2}_x_{2:f2}_{3})", name, width, height, unit);

        public static bool IsKnown(string device) =>
            device == None || device == DwgToPdf || device == PublishToWebJpg;

        public static string[] MediaNames(string device)
        {
            if (device == PublishToWebJpg) return (string[])screenMedia.Clone();
            if (device == None || device == DwgToPdf) return (string[])paperMedia.Clone();
            throw new ArgumentException("unknown plot device: " + device);
        }

        public static string DefaultMedia(string device) =>
            device == PublishToWebJpg ? Canonical("XGA", 1024, 768, "Pixels") : Canonical("ISO_A4", 210, 297, "MM");

        // The name the Chinese edition shows: spaces for underscores and the unit in Chinese.
        public static string LocaleName(string canonical)
        {
            string text = canonical.Replace('_', ' ');
            return text.Replace(" MM)", " 毫米)").Replace(" Inches)", " 英寸)").Replace(" Pixels)", " 像素)");
        }

        // Sheet size as printed on the media name, and the unit it is given in.
        public static bool TryGetSize(string canonical, out double width, out double height, out PlotPaperUnit unit)
        {
            width = height = 0;
            unit = PlotPaperUnit.Millimeters;
            Match m = SizePattern.Match(canonical ?? "");
            if (!m.Success) return false;
            width = double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            height = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            unit = m.Groups[3].Value == "Pixels" ? PlotPaperUnit.Pixels : m.Groups[3].Value == "Inches" ? PlotPaperUnit.Inches : PlotPaperUnit.Millimeters;
            return true;
        }

        // Unprintable margins in millimetres (left, bottom, right, top): none on full-bleed sheets and screens,
        // otherwise 17.79 along the long edges and 5.79 along the short edges, as DWG To PDF has them.
        public static (double Left, double Bottom, double Right, double Top) Margins(string canonical, double width, double height)
        {
            if (canonical.Contains("full_bleed") || canonical.EndsWith("_Pixels)"))
                return (0, 0, 0, 0);
            const double longEdge = 17.79, shortEdge = 5.79;
            return width <= height ? (longEdge, shortEdge, longEdge, shortEdge) : (shortEdge, longEdge, shortEdge, longEdge);
        }
    }
}
