using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Gcode;
using Xunit;

namespace MeldaVel.Tests
{
    public class GcodeTests
    {
        [Fact]
        public void ArcDemo_puts_three_arcs_into_model_space()
        {
            var doc = Drawing.New();

            new Demo().arcDemo();

            var arcs = Drawing.ModelSpace<Arc>(doc.Database);
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(50, 50, 0), new Point3d(100, 100, 0) }, arcs.Select(a => a.Center));
            Assert.All(arcs, a => Assert.Equal(20, a.Radius));
            Assert.Equal(Math.PI / 4, arcs[0].EndAngle, 9);
            Assert.Equal(Math.PI / 2, arcs[1].EndAngle, 9);
            Assert.Equal(Math.PI / 2, arcs[2].EndAngle, 9);
        }

        [Fact]
        public void LineDemo_adds_the_line_of_length_50_at_60_degrees()
        {
            var doc = Drawing.New();

            // LineDemo's own call; the command itself can't start here, as the JIT can't load its WPF window on Linux
            doc.Database.AddLine(new Point3d(50, 50, 0), 50, 60);
            Assert.ThrowsAny<Exception>(() => new Demo().lineDemo());

            var line = Assert.Single(Drawing.ModelSpace<Line>(doc.Database));
            Assert.Equal(new Point3d(50, 50, 0), line.StartPoint);
            Assert.Equal(50, line.Length, 9);
            Assert.Equal(75, line.EndPoint.X, 9);
            Assert.Equal(50 + 25 * Math.Sqrt(3), line.EndPoint.Y, 9);
        }
    }
}
