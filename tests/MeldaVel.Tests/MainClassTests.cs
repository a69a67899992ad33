/*
 * Runs MeldaVel commands by name against fresh drawings and checks what they leave in the database
 * and on the editor. Each test loads the command table, seeds entities through the Drawing
 * helpers, and queues editor answers that the commands read in order as prompt replies. An empty
 * answer acts as a cancelled prompt. Afterwards the tests inspect arcs, layer flags, the current
 * layer or the editor transcript.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Xunit;

namespace MeldaVel.Tests
{
    public class MainClassTests
    {
        // A fresh drawing with the commands of MeldaVel joined as AutoCAD joins them.
        static Document NewDrawing()
        {
            CommandTable.Load(typeof(MainClass).Assembly);
            return Drawing.New();
        }

        // Layers 管线 and 道路 with one line each: (0,0)-(10,0) and (20,0)-(30,0).
        static void AddTwoLayerLines(Document doc)
        {
            Drawing.Line(doc, "管线", 0, 0, 10, 0);
            Drawing.Line(doc, "道路", 20, 0, 30, 0);
        }

        /// <summary>
        /// Opens the layer table and the named record for read only, so the transaction is disposed
        /// without a commit.
        /// </summary>
        static LayerTableRecord Layer(Database db, string name)
        {
            using (var tr = db.TransactionManager.StartTransaction())
                return (LayerTableRecord)tr.GetObject(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead))[name], OpenMode.ForRead);
        }

        [Fact]
        public void ArcDemo_adds_three_arcs_the_last_two_from_45_to_90_degrees()
        {
            var doc = NewDrawing();
            CommandTable.Run("ArcDemo");

            var arcs = Drawing.ModelSpace<Arc>(doc.Database);
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(50, 50, 0), new Point3d(100, 100, 0) }, arcs.Select(a => a.Center));
            Assert.All(arcs, a => Assert.Equal(20, a.Radius));
            // The first arc runs from 7π/4 (315°) through zero to π/4 (45°), a 90° sweep across
            // the x-axis, compared to 9 decimal places.
            Assert.Equal(7 * Math.PI / 4, arcs[0].StartAngle, 9);
            Assert.Equal(Math.PI / 4, arcs[0].EndAngle, 9);
            foreach (Arc a in arcs.Skip(1))
            {
                Assert.Equal(Math.PI / 4, a.StartAngle, 9);
                Assert.Equal(Math.PI / 2, a.EndAngle, 9);
            }
        }

        [Fact]
        public void GetSzVersion_prints_the_plugin_version()
        {
            var doc = NewDrawing();
            CommandTable.Run("GetSzVersion");
            Assert.Equal("\n当前市政电子报建插件的版本为：1.0.0.36\n", doc.Editor.Transcript.ToString());
        }

        [Fact]
        public void Hhll_turns_off_the_layer_of_each_pick_until_a_pick_is_cancelled()
        {
            var doc = NewDrawing();
            AddTwoLayerLines(doc);
            foreach (string answer in new[] { "5,0", "", "25,0" })
                doc.Editor.Answers.Enqueue(answer);

            CommandTable.Run("hhll");

            Assert.True(Layer(doc.Database, "管线").IsOff);
            Assert.False(Layer(doc.Database, "道路").IsOff);
            // The pick at 5,0 hits the 管线 line and the empty answer ends the command, so 25,0 is
            // never read and 道路 stays on.
            Assert.Equal("25,0", Assert.Single(doc.Editor.Answers));
        }

        [Fact]
        public void Setclayer_makes_the_picked_entitys_layer_current()
        {
            var doc = NewDrawing();
            AddTwoLayerLines(doc);
            doc.Editor.Answers.Enqueue("25,0");
            doc.Editor.Answers.Enqueue("");

            CommandTable.Run("setclayer");

            Assert.Equal(Layer(doc.Database, "道路").ObjectId, doc.Database.Clayer);
            // Both answers are consumed: after the pick the command prompts again, and the empty
            // answer ends it.
            Assert.Empty(doc.Editor.Answers);
        }
    }
}
