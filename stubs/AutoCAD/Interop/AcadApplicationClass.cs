// Stand-in for AutoCAD's COM interop (AutoCAD.AcadApplication and the PIA's Autodesk.AutoCAD.Interop.AcadApplication): the application object.
// Zooms change only the view, and nothing is drawn here: they record the window they would show.
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Interop.Common;
using CoreApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AutoCAD
{
    public class AcadApplicationClass : AcadApplication, Autodesk.AutoCAD.Interop.AcadApplication
    {
        public static AcadApplicationClass Instance { get; } = new AcadApplicationClass();

        // Corners {x, y, z} of the last zoom window; null before the first zoom.
        public double[] ZoomLowerLeft { get; private set; }
        public double[] ZoomUpperRight { get; private set; }

        public void ZoomExtents()
        {
            Database db = CoreApplication.DocumentManager.MdiActiveDocument.Database;
            Record(new[] { db.Extmin.X, db.Extmin.Y, db.Extmin.Z }, new[] { db.Extmax.X, db.Extmax.Y, db.Extmax.Z });
        }

        public void ZoomWindow(object lowerLeft, object upperRight)
        {
            Record((double[])lowerLeft, (double[])upperRight);
        }

        // Relative zooms shrink the last window about its centre by the factor (2 shows half as much).
        public void ZoomScaled(double scale, AcZoomScaleType scaleType)
        {
            if (ZoomLowerLeft == null || scale <= 0) return;
            var a = new double[3];
            var b = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double centre = (ZoomLowerLeft[i] + ZoomUpperRight[i]) / 2.0;
                double half = (ZoomUpperRight[i] - ZoomLowerLeft[i]) / 2.0 / scale;
                a[i] = centre - half;
                b[i] = centre + half;
            }
            Record(a, b);
        }

        void Record(double[] a, double[] b)
        {
            ZoomLowerLeft = new double[3];
            ZoomUpperRight = new double[3];
            for (int i = 0; i < 3; i++)
            {
                double p = i < a.Length ? a[i] : 0.0, q = i < b.Length ? b[i] : 0.0;
                ZoomLowerLeft[i] = Math.Min(p, q);
                ZoomUpperRight[i] = Math.Max(p, q);
            }
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        // The COM application object; it is both AutoCAD.AcadApplication and Autodesk.AutoCAD.Interop.AcadApplication.
        public static object AcadApplication => global::AutoCAD.AcadApplicationClass.Instance;
    }
}
