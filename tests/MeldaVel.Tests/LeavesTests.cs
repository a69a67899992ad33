using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using MeldaVel.AppConfig;
using ReportManager.Model;
using Xunit;

namespace MeldaVel.Tests
{
    public class LeavesTests
    {
        static LeavesTests()
        {
            // LayerOperation opens "<dll dir>" + "AppConfig\\specialLayer.xml": on Linux that is one file name with a backslash in it.
            string dir = Path.GetDirectoryName(typeof(LayerOperation).Assembly.Location);
            File.Copy(Path.Combine(dir, "AppConfig", "specialLayer.xml"), Path.Combine(dir, "AppConfig\\specialLayer.xml"), true);
        }

        static Point3d P(double x, double y) => new Point3d(x, y, 0);

        // The windows' dealCommon: lines and polyline edges of the layout, as XDBBoundLines, grouped.
        static List<List<XDBBoundLine>> GroupLayoutLines()
        {
            var lines = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(CommonDeal.GetLineCommon("*", "Model"), lines, null);
            CommonDeal.TransPLine2XDBBoundLine(CommonDeal.GetPlines(false, "*", "Model", ""), lines, true, null);
            return LineGrouping.GroupLines(lines);
        }

        [Fact]
        public void Table_lines_group_with_their_leaves_and_the_title_finds_its_table()
        {
            var doc = Drawing.New();
            Drawing.Pline(doc, "0", 0, 0, 100, 0, 100, 30, 0, 30);
            Drawing.Line(doc, "0", 0, 15, 100, 15);
            Drawing.Line(doc, "0", 50, 0, 50, 30);
            Drawing.Line(doc, "0", 100.3, 5, 120, 5);   // 0.3 from the border: a leaf of table A
            Drawing.Line(doc, "0", 100.7, 25, 120, 25); // 0.7 away: alone
            Drawing.Pline(doc, "0", 200, 0, 260, 0, 260, 20, 200, 20);
            Drawing.Line(doc, "0", 200, 10, 260, 10);
            Drawing.Line(doc, "0", 400, 0, 410, 0);
            Drawing.Line(doc, "0", 410, 0, 410, 10);

            var groups = GroupLayoutLines();
            Assert.Equal(new[] { 7, 1, 5, 2 }, groups.Select(g => g.Count));
            LineGrouping.RemoveSmallGroups(ref groups, 3);
            Assert.Equal(new[] { 7, 5 }, groups.Select(g => g.Count));

            var a = LineGrouping.FindNearestGroup(P(30, 35), groups);
            Assert.Same(groups[0], a);
            var ay = LineGrouping.GetMinMaxFromGroup(a);
            var ax = LineGrouping.GetMinMaxXFromGroup(a);
            Assert.Equal((0.0, 30.0, 0.0, 120.0), (ay.First, ay.Second, ax.First, ax.Second));

            var b = LineGrouping.FindNearestGroup(P(230, 25), groups);
            Assert.Same(groups[1], b);
            var bx = LineGrouping.GetMinMaxXFromGroup(b);
            Assert.Equal((200.0, 260.0), (bx.First, bx.Second));
        }

        [Fact]
        public void Without_lines_no_group_is_found()
        {
            var doc = Drawing.New();
            Drawing.Add(doc, "0", new DBText { Position = P(0, 0), TextString = "主要技术参数指标表" });
            var groups = GroupLayoutLines();
            Assert.Empty(groups);
            Assert.Null(LineGrouping.FindNearestGroup(P(0, 0), groups));

            // a line of no length is grouped alone, dropped as small, and is never nearest
            var dot = new XDBBoundLine { startPoint = new XDBXYZ { x = 5, y = 5 }, endPoint = new XDBXYZ { x = 5, y = 5 } };
            var dots = LineGrouping.GroupLines(new List<XDBBoundLine> { dot });
            Assert.Single(Assert.Single(dots));
            Assert.Null(LineGrouping.FindNearestGroup(P(5, 5), dots));
            Assert.Empty(LineGrouping.RemoveSmallGroups(dots, 3));
        }

        [Fact]
        public void Special_layers_come_from_the_shipped_xml()
        {
            var entities = AppConfigLayerTools.GetLayerEntitys();
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8 }, entities.Select(e => e.key));
            Assert.Equal(("污水主管", "Continuous"), (entities[0].name, entities[0].LineType));
            Assert.Equal(new[] { EntityTypeDefinitionModel.ExtendTypeEnum.RedLine }, entities[3].EntityEnumType);
            Assert.Equal("1", entities[3].Color);

            Assert.Equal("用地红线", AppConfigLayerTools.GetLayerconfigname(LayerOperation.LayerdType.e_FactoryPline));
        }

        [Fact]
        public void A_stub_number_carries_metres_that_round_to_1000_into_the_kilometres()
        {
            var stub = new CStubCalcInfo();
            stub.InitStartStub("K0+000", 1000);
            Assert.Equal("K0+250.0", stub.GetNewStub(250));
            Assert.Equal("K1+0.0", stub.GetNewStub(999.96));
        }

        [Fact]
        public void Texts_are_read_row_by_row_from_the_top_left()
        {
            var doc = Drawing.New();
            DBText T(string s, double x, double y) => new DBText { TextString = s, Position = P(x, y), Height = 2.5 };
            var texts = new List<DBText> { T("D", 30, 95), T("B", 20, 100), T("E", 10, 99), T("C", 5, 95.5), T("A", 0, 100.8) };
            texts.ForEach(t => Drawing.Add(doc, "0", t));

            // a row takes texts within height x 0.5 = 1.25 of its top: E, 1.8 below A (0.8 below B), starts its own row
            var sorted = new DBTextSorter().Sort(Drawing.ModelSpace<DBText>(doc.Database), 0.5);
            Assert.Equal("ABECD", string.Concat(sorted.Select(t => t.TextString)));

            Assert.Empty(new DBTextSorter().Sort(null));
            Assert.Equal("A", Assert.Single(new DBTextSorter().Sort(new List<DBText> { texts[4] })).TextString);
        }
    }
}
