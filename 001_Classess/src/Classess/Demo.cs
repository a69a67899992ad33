/*
 * AutoCAD commands that draw sample geometry into the current drawing. LineDemo adds one line by
 * start point, length and angle, then shows MainWindow modally. ArcDemo builds three arcs in three
 * different ways and adds all of them in a single transaction.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using ApplicationAcad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Gcode
{
    public class Demo
    {
        [CommandMethod("LineDemo")]
        public void lineDemo()
        {
            Line l1 = new Line(new Point3d(50, 50, 0), new Point3d(50, 100, 0));
            Line l2 = new Line(new Point3d(100, 100, 0), new Point3d(150, 100, 0));

            var doc = ApplicationAcad.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            db.AddLine(new Point3d(50, 50, 0), 50, 60);

            MainWindow mainWindow = new MainWindow();
            mainWindow.ShowDialog();
        }

        [CommandMethod("ArcDemo")]
        public void arcDemo()
        {
            Arc a1 = new Arc();
            a1.Center = new Point3d(0, 0, 0);
            // Arc angles are in radians and run counterclockwise, so a1 sweeps 90° from -45° to
            // 45°, centred on the positive X axis.
            a1.StartAngle = -(System.Math.PI / 4);
            a1.EndAngle = System.Math.PI / 4;
            a1.Radius = 20;

            // The degree values are converted to radians, giving a 45° sweep from 45° to 90°.
            Arc a2 = new Arc(new Point3d(50, 50, 0), 20, 45.0.dgree2Angle(), 90.0.dgree2Angle());
            Arc a3 = new Arc(new Point3d(100, 100, 0), new Vector3d(0, 0, 1), 20, System.Math.PI / 4, System.Math.PI / 2);

            Database db = HostApplicationServices.WorkingDatabase;
            db.Add(a1, a2, a3);
        }
    }
}
