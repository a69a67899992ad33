/*
 * Checks pipe collection and table drawing against in-memory drawings built with the Drawing
 * helper. Each test draws polylines, texts and dimensions on named layers, runs
 * FormPipeDrain.dealDrainWater on the database, and then compares its result lists and the editor
 * transcript with expected values. Row flattens each pipe record to a string, so a whole list can
 * be checked in one assertion. The last test queues a point answer before calling
 * CreateTable.Create and then inspects the single table that is left in model space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace MeldaVel.Tests
{
    public class TableRulesTests
    {
        const string Main = "规划审查_设计污水干管", Leader = "规划审查_污水干管标注";

        /// <summary>
        /// Joins eight fields with bars, so an unset field leaves an empty slot: merged rows read
        /// "1|污水一路||干管|||40.0|300", with no Professional and no positions.
        /// </summary>
        static string Row(CPipeInfo p) => string.Join("|", p.Num, p.PipeName, p.Professional, p.PipeTypeName, p.StartPos, p.EndPos, p.Length, p.Diameter);

        // The start and end of sewer 污水一路: texts on the leader layer, each with a leader polyline to a pipe end.
        static void StartEnd(Document doc)
        {
            // Each leader runs from a sewer end, (0,0) or (100,0), to where its start or end text
            // sits.
            Drawing.Pline(doc, Leader, 0, 0, -10, 15);
            Drawing.Pline(doc, Leader, 100, 0, 110, 15);
            Drawing.Text(doc, Leader, -40, 15, "W0+000 污水一路设计起点");
            Drawing.Text(doc, Leader, 110, 15, "W0+100 污水一路设计终点");
        }

        [Fact]
        public void dealDrainWater_collects_the_sewer_its_branch_and_its_distance_to_the_road()
        {
            var doc = Drawing.New();
            // The two segments meet at x=40 and are expected as records 1 and 2, in that order.
            Drawing.Pline(doc, Main, 0, 0, 40, 0);
            Drawing.Pline(doc, Main, 40, 0, 100, 0);
            // Size labels: a leader from each pipe to a "d= L=" text.
            Drawing.Pline(doc, Leader, 20, 0, 20, 10);
            Drawing.Pline(doc, Leader, 70, 0, 70, 10);
            // The d= value becomes Diameter and the L= value becomes Length, so the first segment
            // reads 300 and 40.0.
            Drawing.Text(doc, Leader, 21, 10, "d=300 L=40.0");
            Drawing.Text(doc, Leader, 71, 10, "d=400 L=60.0");
            StartEnd(doc);
            // The branch leaves the main at x=60, yet its expected start and end both equal its
            // label position (61,-20).
            Drawing.Pline(doc, "规划审查_设计污水支管", 60, 0, 60, -20);
            Drawing.Text(doc, "规划审查_污水支管标注", 61, -20, "d=200 L=20.0");
            Drawing.Text(doc, "规划审查_污水支管标注", 61, -30, "d=150L=5.0");   // not two parts: skipped
            // The dimension between (30,0) and (30,12) measures 12, which appears as the length
            // "12.0" in listDesignInfo.
            Drawing.Add(doc, "规划审查_与道路中心线距离", new AlignedDimension(new Point3d(30, 0, 0), new Point3d(30, 12, 0), new Point3d(32, 6, 0), "", ObjectId.Null));

            var drain = new FormPipeDrain();
            drain.dealDrainWater(doc.Database);

            Assert.Equal(new[]
            {
                "1|污水一路|污水管|干管|(0.0,0.0,0.0)|(40.0,0.0,0.0)|40.0|300",
                "2|污水一路|污水管|干管|(40.0,0.0,0.0)|(100.0,0.0,0.0)|60.0|400",
                "3|污水一路|污水管|支管|(61.0,-20.0,0.0)|(61.0,-20.0,0.0)|20.0|200",
            }, drain.listMainPipesInfo.Select(Row));
            // DisplayPos joins the start and end X,Y to three decimals: (0,0) to (40,0) gives
            // "0.000,0.000,40.000,0.000".
            Assert.Equal("0.000,0.000,40.000,0.000", drain.listMainPipesInfo[0].DisplayPos);
            Assert.Equal(new[] { "1|污水一路||干管|||40.0|300", "2|污水一路||干管|||60.0|400", "3|污水一路||支管|||20.0|200" },
                drain.listMainPipesInfo_Merge.Select(Row));
            Assert.Equal(new[] { "1|污水一路|与道路中心线距离||||12.0|" }, drain.listDesignInfo.Select(Row));
            string said = doc.Editor.Transcript.ToString();
            // No rain-main layers are drawn, so their missing-data message is expected even here.
            Assert.Contains("通过图层【规划审查_雨水干管标注】没有搜集到相关干管信息。", said);
            // The sewer labels were found, so no message may name their layer.
            Assert.DoesNotContain(Leader, said);
        }

        [Fact]
        public void dealDrainWater_puts_each_branch_under_the_sewer_nearest_it()
        {
            var doc = Drawing.New();
            // Two parallel sewers 200 units apart, each with its own start and end labels.
            foreach (var (y, road) in new[] { (0, "污水一路"), (200, "污水二路") })
            {
                Drawing.Pline(doc, Main, 0, y, 100, y);
                Drawing.Pline(doc, Leader, 0, y, -10, y + 15);
                Drawing.Pline(doc, Leader, 100, y, 110, y + 15);
                Drawing.Text(doc, Leader, -40, y + 15, "W0+000 " + road + "设计起点");
                Drawing.Text(doc, Leader, 110, y + 15, "W0+100 " + road + "设计终点");
            }
            // Each branch starts on one sewer and points away from the other, so diameter 200
            // belongs to the y=0 road and 250 to the y=200 road.
            Drawing.Pline(doc, "规划审查_设计污水支管", 60, 0, 60, -20);
            Drawing.Text(doc, "规划审查_污水支管标注", 61, -20, "d=200 L=20.0");
            Drawing.Pline(doc, "规划审查_设计污水支管", 60, 200, 60, 220);
            Drawing.Text(doc, "规划审查_污水支管标注", 61, 220, "d=250 L=15.0");

            var drain = new FormPipeDrain();
            drain.dealDrainWater(doc.Database);

            // Sorting keeps the check independent of the order in which branches are found.
            Assert.Equal(new[] { "污水一路|200", "污水二路|250" },
                drain.listMainPipesInfo.Where(p => p.PipeTypeName == "支管").Select(p => p.PipeName + "|" + p.Diameter).OrderBy(r => r));
        }

        [Fact]
        public void dealDrainWater_reports_what_it_could_not_find()
        {
            var doc = Drawing.New();
            var drain = new FormPipeDrain();
            // Both leader layers are empty, so both missing-data messages appear and both lists
            // stay empty.
            drain.dealDrainWater(doc.Database);
            Assert.Contains("通过图层【规划审查_污水干管标注】没有搜集到相关干管信息。", doc.Editor.Transcript.ToString());
            Assert.Contains("通过图层【规划审查_雨水干管标注】没有搜集到相关干管信息。", doc.Editor.Transcript.ToString());
            Assert.Empty(drain.listMainPipesInfo);
            Assert.Empty(drain.listMainPipesInfo_Merge);
        }

        [Fact]
        public void CreateTable_draws_the_pipe_table_at_the_picked_point()
        {
            var doc = Drawing.New();
            var pipes = new List<CPipeInfo>
            {
                new CPipeInfo { PipeName = "污水一路", PipeTypeName = "干管", Diameter = "300", Length = "40.0" },
                new CPipeInfo { PipeName = "污水一路", PipeTypeName = "支管", Diameter = "200", Length = "20.0" },
            };
            // This answers the point prompt that Create issues; "10,20" becomes the insertion
            // point (10,20,0).
            doc.Editor.Answers.Enqueue("10,20");

            // Linux: Marshal.GetTypeFromCLSID gives null for the COM colour, so Activator.CreateInstance throws after all texts are set.
            Assert.Throws<ArgumentNullException>(() => CreateTable.Create(pipes));

            // The table is added before the exception, so it can still be read back.
            Table t = Assert.Single(Drawing.ModelSpace<Table>(doc.Database));
            Assert.Equal(new Point3d(10, 20, 0), t.Position);
            // One title row, one header row and one row per pipe: two pipes give four rows of
            // height 6.
            Assert.Equal(new[] { 6.0, 6.0, 6.0, 6.0 }, t.Rows.Select(r => r.Height));
            Assert.Equal(new[] { 49.0, 17.0, 25.0, 19.0 }, t.Columns.Select(c => c.Width));
            string[] Cells(int r) => Enumerable.Range(0, 4).Select(c => t.Cells[r, c].TextString).ToArray();
            // The title sits in the first cell; the rest of row 0 is empty.
            Assert.Equal(new[] { "主要经济技术指标表", "", "", "" }, Cells(0));
            Assert.Equal(new[] { "管线类型", "等级", "管线规格", "长度(m)" }, Cells(1));
            Assert.Equal(new[] { "污水一路", "干管", "300", "40.0" }, Cells(2));
            Assert.Equal(new[] { "污水一路", "支管", "200", "20.0" }, Cells(3));

            // Point prompt cancelled: the table goes to the origin.
            doc = Drawing.New();
            doc.Editor.Answers.Enqueue("");
            Assert.Throws<ArgumentNullException>(() => CreateTable.Create(new List<CPipeInfo>()));
            t = Assert.Single(Drawing.ModelSpace<Table>(doc.Database));
            Assert.Equal(Point3d.Origin, t.Position);
            // With no pipes, only the title and header rows remain.
            Assert.Equal(2, t.NumRows);
        }
    }
}
