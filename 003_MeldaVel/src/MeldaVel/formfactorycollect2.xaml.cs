/*
 * A WPF dialog that reads site data from the active AutoCAD drawing and shows it in three grids
 * bound to static observable collections. The three sets are the vertices of a red-line boundary
 * polyline, the site elevation texts, and the rows of an economic-indicator table. Button_Click
 * drives the flow: it hides the dialog for a pick step, gets the viewport used to map model points
 * to layout points, then runs GetRedLineInfo, GetElevation and CollectGrid3_new in turn inside one
 * transaction. The table readers find a title text, locate the table lines around header texts,
 * and read cell texts inside polygons or coordinate ranges built from those lines. Because the
 * collections are static, their contents persist across dialog instances until a collector clears
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using MeldaVel.AppConfig;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using MeldaVel.interactive.input;
using System.Linq;
using GeolibAdapter;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MeldaVel
{
    public partial class FormFactoryCollect2 : Window
    {
        /// <summary>
        /// Static project name, copied from the projectName box each time the confirm button is
        /// pressed.
        /// </summary>
        public static string sProjectName;
        public static ObservableCollection<CFactoryInfo> listPipesInSection = new ObservableCollection<CFactoryInfo>();
        /// <summary>
        /// Static collections shared by every instance of the dialog. GetRedLineInfo and
        /// GetElevation each clear their own list before filling it, and Button_Click clears
        /// listAreaInfo before the table is read.
        /// </summary>
        public static ObservableCollection<CPointInfo> listRedLineInfo = new ObservableCollection<CPointInfo>();
        public static ObservableCollection<CHeightInfo> listCHeightInfo = new ObservableCollection<CHeightInfo>();
        public static ObservableCollection<CFactoryInfo> listAreaInfo = new ObservableCollection<CFactoryInfo>();
        /// <summary>
        /// Viewport used to map model-space points to layout coordinates. Button_Click sets it
        /// before any collector runs, and GetRedLineInfo and GetElevation pass it to the transform
        /// calls.
        /// </summary>
        private Viewport m_vp = null;
        public FormFactoryCollect2()
        {
            InitializeComponent();
            // Grid1 shows red-line vertices, Grid2 elevations and Grid3 table rows; binding the
            // static collections means later Clear and Add calls refresh the grids directly.
            Grid1.DataContext = listRedLineInfo;
            Grid2.DataContext = listCHeightInfo;
            Grid3.DataContext = listAreaInfo;

            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);   //绑定键盘事件，放开esc关闭
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);
        }
        /// <summary>
        /// MainWindow的尺寸变化时
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // The three stack panels follow the window width. When the window is maximized, the
            // fixed width of 1940 below overrides the width just set.
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
                stack3.Width = 1940;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            // Sends a cancel to the AutoCAD command line when the dialog closes, ending any
            // command still running in the active document.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        /// <summary>
        /// 监视esc按键，以关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            bool isEscType = (e.Key == Key.Escape);
            if (isEscType)
            {
                if (this != null)
                { Close(); }
            }
        }
        /// <summary>
        /// Lists each vertex of the polylines on layer 用地红线 in model space. Rows are numbered from
        /// 1, and X/Y are model coordinates with one decimal, so (1234.56, 789.04) becomes "1234.6"
        /// and "789.0". The location field holds the same point mapped through m_vp.
        /// </summary>
        private void GetRedLineInfo()
        {
            listRedLineInfo.Clear();
            List<Polyline> plines = CommonDeal.GetPlines(false, "用地红线", "MODEL", "");
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // en-US keeps a dot as the decimal separator whatever the machine's culture is.
            System.Globalization.CultureInfo cinfo = new System.Globalization.CultureInfo("en-US");
            foreach (Polyline pline in plines)
            {
                int nLen = pline.NumberOfVertices;
                for (int i = 0; i < nLen; i++)
                {
                    Point2d PointTemp = pline.GetPoint2dAt(i);
                    // Only the stored location uses the layout-mapped point; the displayed X and Y
                    // stay in model coordinates.
                    Point2d PointInLayout = CommonDeal.TransMovePointbyViewPort_2d(m_vp, PointTemp);
                    listRedLineInfo.Add(new CPointInfo() { Num = (i + 1).ToString(), XPos = PointTemp.X.ToString("f1", cinfo), YPos = PointTemp.Y.ToString("f1", cinfo), location = MathKit.Trans2XYZPoint(PointInLayout) });

                }
                // The status turns green only when at least one polyline was found, since it is
                // set inside the loop.
                status1.Text = "提取成功";
                var converter = Color.FromRgb(0, 255, 0);
                status1.Foreground = new SolidColorBrush(converter);
                // Leaving after the first polyline means any further red-line polylines are not
                // listed.
                break;
            }
        }

        /// <summary>
        /// Lists every TEXT on layer 场地标高 in the drawing as one elevation row. Height holds the raw
        /// text string, and rows are numbered in selection order, not by position.
        /// </summary>
        private void GetElevation()
        {
            listCHeightInfo.Clear();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            System.Globalization.CultureInfo cinfo = new System.Globalization.CultureInfo("en-US");
            TypedValue[] tvs = new TypedValue[2] {
                                   new TypedValue((int)DxfCode.Start,"TEXT"),
                                   new TypedValue(8,"场地标高")
                               };
            SelectionFilter sf = new SelectionFilter(tvs);
            // SelectAll searches the whole drawing with a filter on entity type TEXT and group
            // code 8, the layer name.
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                // ObjectId.GetObject below needs an open top transaction; Button_Click starts one
                // before calling this.
                ObjectId[] allids = psr.Value.GetObjectIds();
                if (allids.Length != 0)
                {
                    status2.Text = "提取成功";
                    var converter = Color.FromRgb(0, 255, 0);
                    status2.Foreground = new SolidColorBrush(converter);
                }
                for (int i = 0; i < allids.Length; i++)
                {
                    // 一个一个图元判断
                    DBText text = allids[i].GetObject(OpenMode.ForRead) as DBText;
                    Point3d pPosi = text.Position;
                    // The displayed coordinates are model coordinates; only location is mapped
                    // into the layout through m_vp.
                    Point3d PointDeal = CommonDeal.TransToLayout_3d(m_vp, pPosi);
                    listCHeightInfo.Add(new CHeightInfo() { Num = (i + 1).ToString(), XPos = pPosi.X.ToString("f1", cinfo), YPos = pPosi.Y.ToString("f1", cinfo), Height = text.TextString, location = MathKit.Trans2XYZPoint(PointDeal) });
                }
            }
        }

        /// <summary>
        /// Returns the first TEXT on the given layer whose string contains sText, in selection
        /// order, or null when none matches or the selection fails.
        /// </summary>
        public DBText GetTextContain(string sTextLayer, string sText)
        {
            List<DBText> listDBText = new List<DBText>();
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[] {
                                   new TypedValue((int)DxfCode.Start,"TEXT"),
                                   new TypedValue(8,sTextLayer)
                                  };

            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                //遍历所有保存下来的实体图元并判断
                ObjectId[] ids = psr.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                    { continue; }
                    DBText pText = obj as DBText;
                    if (pText.TextString.Contains(sText))
                        return pText;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads up to four labelled values from one text. For each key found, the value runs from
        /// just after the key to the next full-width comma, else the next period, else the end of
        /// the string. Example: "结构安全等级二级，使用年限50年." gives 结构安全等级 → "二级" and 使用年限 → "50年", because
        /// no full-width comma follows the second key and the period ends it.
        /// </summary>
        public Dictionary<string, string> SplitText(DBText pText)
        {
            Dictionary<string, string> dicText = new Dictionary<string, string>();

            string sText = pText.TextString;
            List<string> lsCheck = new List<string>() { "结构安全等级", "使用年限", "抗震设防分类", "抗震设防烈度" };
            foreach (string sTemp in lsCheck)
            {
                if (sText.Contains(sTemp))
                {
                    int nPos = sText.IndexOf(sTemp);
                    int ListPos = nPos + sTemp.Length;
                    // The search starts at the key itself, so separators before it are ignored.
                    int nSplit = sText.IndexOf("，", nPos);
                    if (nSplit < 0)
                        nSplit = sText.IndexOf(".", nPos);
                    if (nSplit < 0)
                        nSplit = sText.Length;
                    string sCetification = sText.Substring(ListPos, nSplit - ListPos);
                    // Each key is checked once, so Add never sees a duplicate and the dictionary
                    // holds at most four entries.
                    dicText.Add(sTemp, sCetification);
                }
            }
            return dicText;
        }

        #region 经济指标
        /// <summary>
        /// Reads a name column and a height column under the header texts in strListContent, then
        /// returns the name and height of the row with the largest height. Each header is found as
        /// the text nearest the table title, and its column is read top to bottom so that names and
        /// heights line up by index.
        /// </summary>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            List<string> listOneName = new List<string>();
            List<string> listOneHeight = new List<string>();
            foreach (string strContent in strListContent)
            {
                DBText indexText = GetTargerText(sTextLayer, strTable, strContent);
                // Type 1 returns the lines above and below the header, and type 2 the lines to its
                // right and left.
                List<Curve> lineTemp = GetNearrestLine(sPLineLayer, indexText, 1);
                List<Curve> lineTempH = GetNearrestLine(sPLineLayer, indexText, 2);
                Point3d p1 = lineTemp[1].GetClosestPointTo(lineTempH[0].StartPoint, false);
                Point3d p2 = lineTemp[1].GetClosestPointTo(lineTempH[1].StartPoint, false);
                // The polygon is bounded by the line below the header and the two side lines, so
                // it outlines that header's column of cells.
                Point3dCollection ptcol = new Point3dCollection(new Point3d[] { p1, p2, lineTempH[1].EndPoint, lineTempH[0].EndPoint });
                // Any header other than 名称 is read as the height column.
                if (strContent == "名称")
                {
                    listOneName = GetTextInEdge("PUB_TAB", ptcol, "Y");
                }
                else
                {
                    listOneHeight = GetTextInEdge("PUB_TAB", ptcol, "Y");
                }
            }
            List<string> listOneHeightSort = new List<string>(listOneHeight);
            // Sorts a copy in descending numeric order; double.Parse throws on any non-numeric
            // entry. Example: heights ["12.5","30","8"] sort to ["30","12.5","8"], IndexOf finds
            // "30" at index 1 of the unsorted list, and the name at index 1 is paired with it.
            listOneHeightSort.Sort(delegate(string a, string b) { return double.Parse(b).CompareTo(double.Parse(a)); });
            int iPos = listOneHeight.IndexOf(listOneHeightSort[0]);
            List<string> sTemp = new List<string>() { listOneName[iPos], listOneHeight[iPos] };
            return sTemp;
        }

        /// <summary>
        /// Finds the label text strContent nearest the table title and returns the text that
        /// follows it in its row. Returns "" when the label is not found or nothing follows it.
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            DBText indexText = GetTargerText(sTextLayer, strTable, strContent);
            if (indexText == null)
                return "";
            List<Curve> lineTemp = GetNearrestLine(sPLineLayer, indexText, 1);
            // The quadrilateral between the lines above and below the label covers the whole row.
            // Texts are read left to right, so the value comes right after its label.
            Point3dCollection ptcol = new Point3dCollection(new Point3d[] { lineTemp[0].StartPoint, lineTemp[0].EndPoint, lineTemp[1].EndPoint, lineTemp[1].StartPoint });
            List<string> ltext = GetTextInEdge("PUB_TAB", ptcol, "X");
            // Example: a row read as ["建设用地面积", "1200"] gives "1200".
            return GetNextString(ltext, strContent);
        }

        /// <summary>
        /// Selects every TEXT in the drawing on any layer. The last exact match of sOriginalText
        /// becomes the anchor, and the result is the exact match of sTargerText closest to it.
        /// Returns null if either string has no match.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> listDBText = new List<DBText>();
            DBText textOriginal = null;
            DBText textTarger = null;
            var doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[] {
                                   new TypedValue((int)DxfCode.Start,"TEXT")
                                  };

            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                //遍历所有保存下来的实体图元并判断
                ObjectId[] ids = psr.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                    { continue; }
                    DBText pText = obj as DBText;
                    if (pText.TextString == sOriginalText)
                        textOriginal = pText;
                    else if (pText.TextString == sTargerText)
                        listDBText.Add(pText);
                }
            }
            if (listDBText.Count == 0 || textOriginal == null)
                return null;
            // Seeding with the first candidate's distance and comparing with <= lets a later
            // candidate at an equal distance replace an earlier one.
            double dDist = listDBText[0].Position.DistanceTo(textOriginal.Position);
            foreach (DBText pText in listDBText)
            {
                if (pText.Position.DistanceTo(textOriginal.Position) <= dDist)
                {
                    textTarger = pText;
                    dDist = pText.Position.DistanceTo(textOriginal.Position);
                }
            }
            return textTarger;
        }

        /// <summary>
        /// Finds the LINE or LWPOLYLINE curves on the layer nearest to a text, one on each side,
        /// measuring only from each curve's start point. Returns {LeftLine, RightLine}; either
        /// entry is null when no curve qualifies on that side.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve LeftLine = null;
            Curve RightLine = null;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs;
            // The filter accepts either LWPOLYLINE or LINE entities, each limited to the given
            // layer.
            tvs = new TypedValue[] {
                                   new TypedValue((int)DxfCode.Operator, "<or"),
                                    new TypedValue((int)DxfCode.Operator, "<and"),
                                   new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                                   new TypedValue(8, sPLineLayer),
                                   new TypedValue((int)DxfCode.Operator, "and>"),
                                   new TypedValue((int)DxfCode.Operator, "<and"),
                                   new TypedValue((int)DxfCode.Start, "LINE"),
                                   new TypedValue(8, sPLineLayer),
                                   new TypedValue((int)DxfCode.Operator, "and>"),

                                   new TypedValue((int)DxfCode.Operator, "or>")
                               };

            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            Autodesk.AutoCAD.ApplicationServices.Document _doc = Application.DocumentManager.MdiActiveDocument;
            Database _db = _doc.Database;

            if (psr.Status == PromptStatus.OK)
            {
                //遍历所有保存下来的实体图元并判断
                ObjectId[] ids = psr.Value.GetObjectIds();

                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = _db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // The third argument opens erased objects too.
                        Entity ent1 = (Entity)trans.GetObject(ids[i], OpenMode.ForRead, true);
                        if (ent1 == null) continue;
                        Curve cLinePoly = ent1 as Curve;

                        if (iType == 1)
                        {
                            // Skips curves whose X range does not straddle the text. With the text
                            // at X=50, a line from 60 to 90 is skipped and one from 10 to 90 is
                            // kept.
                            if (cLinePoly.StartPoint.X < pText.Position.X && cLinePoly.EndPoint.X < pText.Position.X || cLinePoly.StartPoint.X > pText.Position.X && cLinePoly.EndPoint.X > pText.Position.X)
                                continue;
                            // The first candidate on each side seeds the nearest-so-far value, so
                            // the comparisons below always have a line to measure against.
                            if (LeftLine == null && cLinePoly.StartPoint.Y >= pText.Position.Y)
                                LeftLine = cLinePoly;
                            if (RightLine == null && cLinePoly.StartPoint.Y <= pText.Position.Y)
                                RightLine = cLinePoly;

                            // LeftLine keeps the nearest start point at or above the text and
                            // RightLine the nearest at or below it. A start exactly at the text's
                            // Y takes this first branch, so it goes to LeftLine.
                            if (cLinePoly.StartPoint.Y >= pText.Position.Y && cLinePoly.StartPoint.Y - pText.Position.Y <= LeftLine.StartPoint.Y - pText.Position.Y)
                            {
                                LeftLine = cLinePoly;
                            }
                            else if (cLinePoly.StartPoint.Y <= pText.Position.Y && pText.Position.Y - cLinePoly.StartPoint.Y <= pText.Position.Y - RightLine.StartPoint.Y)
                            {
                                RightLine = cLinePoly;
                            }
                        }
                        else if (iType == 2)
                        {
                            // The same search rotated: a curve must straddle the text's Y, and the
                            // nearest start X at or to the right goes to LeftLine, at or to the
                            // left to RightLine.
                            if (cLinePoly.StartPoint.Y < pText.Position.Y && cLinePoly.EndPoint.Y < pText.Position.Y || cLinePoly.StartPoint.Y > pText.Position.Y && cLinePoly.EndPoint.Y > pText.Position.Y)
                                continue;
                            if (LeftLine == null && cLinePoly.StartPoint.X >= pText.Position.X)
                                LeftLine = cLinePoly;
                            if (RightLine == null && cLinePoly.StartPoint.X <= pText.Position.X)
                                RightLine = cLinePoly;

                            if (cLinePoly.StartPoint.X >= pText.Position.X && cLinePoly.StartPoint.X - pText.Position.X <= LeftLine.StartPoint.X - pText.Position.X)
                            {
                                LeftLine = cLinePoly;
                            }
                            else if (cLinePoly.StartPoint.X <= pText.Position.X && pText.Position.X - cLinePoly.StartPoint.X <= pText.Position.X - RightLine.StartPoint.X)
                            {
                                RightLine = cLinePoly;
                            }
                        }

                    }
                }
            }
            return new List<Curve>() { LeftLine, RightLine };
        }

        /// <summary>
        /// Returns the strings of the TEXT entities on sTextLayer found by a window polygon
        /// selection, ordered by position. The list is empty when the selection fails.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> listDBText = new List<string>();
            List<DBText> listType3DBText = new List<DBText>();
            TypedValue[] tvs = new TypedValue[] {
                                   new TypedValue((int)DxfCode.Start,"TEXT"),
                                   new TypedValue(8,sTextLayer)
                               };
            SelectionFilter sf = new SelectionFilter(tvs);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // A window polygon selection takes only entities lying fully inside the polygon that
            // also pass the filter.
            PromptSelectionResult psr = ed.SelectWindowPolygon(ptsCrossing, sf);

            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead) as DBObject;
                    if (obj == null)
                    { continue; }
                    DBText pText = obj as DBText;
                    listType3DBText.Add(pText);
                }
            }

            #region 排序
            if (strSortBy == "X")
            {
                listType3DBText.Sort(delegate(DBText a, DBText b) { return a.Position.X.CompareTo(b.Position.X); });
            }
            else if (strSortBy == "Y")
            {
                // "Y" sorts by descending Y so rows read top to bottom, and "X" sorts by ascending
                // X to read left to right. Any other value keeps the selection order.
                listType3DBText.Sort(delegate(DBText a, DBText b) { return b.Position.Y.CompareTo(a.Position.Y); });
            }
            #endregion 排序

            foreach (DBText strTemp in listType3DBText)
            {
                listDBText.Add(strTemp.TextString);
            }
            return listDBText;
        }

        /// <summary>
        /// Returns the string after the first exact match of strText, or an empty string when there
        /// is no match or the match is the last item.
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int iPos = listTextString.IndexOf(strText);
            if (iPos > -1 && iPos < listTextString.Count - 1)
            {
                return listTextString[iPos + 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Fills the area grid using label lookups: three area rows read with GetBuildingArea, each
        /// suffixed with ², then a fourth row naming the tallest building from the 建筑物一览表 table.
        /// </summary>
        private void CollectGrid3_old(string strTable, string sPLineLayer, string sTextLayer)
        {
            // GetBuildingArea returns "" for a missing label, in which case the row shows only ².
            listAreaInfo.Add(new CFactoryInfo() { Num = "1", Name = "建设用地面积", ValueNumber = GetBuildingArea(strTable, "建设用地面积", sTextLayer, sPLineLayer) + "²" });
            listAreaInfo.Add(new CFactoryInfo() { Num = "2", Name = "构筑物占地面积", ValueNumber = GetBuildingArea(strTable, "构筑物占地面积", sTextLayer, sPLineLayer) + "²" });
            listAreaInfo.Add(new CFactoryInfo() { Num = "3", Name = "总建筑面积", ValueNumber = GetBuildingArea(strTable, "总建筑面积", sTextLayer, sPLineLayer) + "²" });
            strTable = "建筑物一览表";
            List<string> sListContent = new List<string>() { "名称", "出地面高度" };
            List<string> sTemp = GetHeightestBuilding(strTable, sListContent, sTextLayer, sPLineLayer);
            listAreaInfo.Add(new CFactoryInfo() { Num = "4", Name = sTemp[0], ValueNumber = sTemp[1] });
        }
        #endregion

        /// <summary>
        /// Reads the economic-indicator table by coordinates. The title text on PUB_TEXT locates
        /// the table, header texts on PUB_TAB locate its columns, and the horizontal table edges
        /// give each column's X range. One grid row is added per row text under the 序号 header,
        /// pairing the 项目 cell with the 数量 cell found in the same band.
        /// </summary>
        public void CollectGrid3_new(string strTable)
        {
            string sTextLayer = "PUB_TEXT";
            string sPLineLayer = "PUB_TAB";
            string strTableLayer = "PUB_TAB";
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            List<XDBBoundLine> BoundHorizaferLines = new List<XDBBoundLine>();

            // 获取edge
            List<Line> lineTable = CommonDeal.GetLineCommon(strTableLayer, LayoutManager.Current.CurrentLayout);
            List<Polyline> polyLineTable = CommonDeal.GetPlines(false, strTableLayer, LayoutManager.Current.CurrentLayout);

            List<XDBBoundLine> listEdge1 = new List<XDBBoundLine>();
            List<XDBBoundLine> listEdge2 = new List<XDBBoundLine>();

            // 边缘线转换为XDBBoundLine
            CommonDeal.TransLine2XDBBoundLine(lineTable, listEdge1);
            CommonDeal.TransPLine2XDBBoundLine(polyLineTable, listEdge2);

            // Only horizontal edges are kept; they are passed to GetLeftRightRange to fix each
            // column's X extent.
            BoundHorizaferLines.Clear();
            foreach (XDBBoundLine bdb in listEdge1)
            {
                if (MathKit.IsLineHorizal(bdb))
                {
                    BoundHorizaferLines.Add(bdb);
                }
            }
            foreach (XDBBoundLine bdb in listEdge2)
            {
                if (MathKit.IsLineHorizal(bdb))
                {
                    BoundHorizaferLines.Add(bdb);
                }
            }

            // 收集labelspt
            List<DBText> listTextsText = CommonDeal.GetTextCommonByWindow(sTextLayer, LayoutManager.Current.CurrentLayout);
            List<DBText> listTableText = CommonDeal.GetTextCommonByWindow(strTableLayer, LayoutManager.Current.CurrentLayout);
            // The title must match exactly. When it is missing, a message is written to the
            // command line and nothing is added.
            DBText foundtext = listTextsText.Find(s => s.TextString.Equals(strTable));
            if (foundtext == null)
            {
                doc.Editor.WriteMessage("找不到【经济指标表】！");
                return;
            }
            double MinX = 0;
            double MaxX = 0;
            double MinY = 0;
            double MaxY = 0;
            // 指标项text
            DBText dTextItem = CommonDeal.GetNearTextByName(foundtext, listTableText, "序号", -1);
            if (dTextItem == null)
                return;
            List<DBText> allItemTexts = CommonDeal.GetInteractText(dTextItem, listTableText);
            if (allItemTexts.Count == 0)
                return;
            Point3d ptItemTextMin = dTextItem.Bounds.Value.MinPoint;
            Point3d ptItemTextMax = dTextItem.Bounds.Value.MaxPoint;
            // The Y limits passed to both CollectTextInRange calls are 1 unit below the header's
            // bottom and 2 units below the bottom of the last row text.
            MinY = dTextItem.Bounds.Value.MinPoint.Y - 1;
            MaxY = allItemTexts.Last().Bounds.Value.MinPoint.Y - 2;
            //allItemNumber1
            DBText dTextSerialNumber1 = CommonDeal.GetNearTextByName(foundtext, listTableText, "项目", -1);
            if (dTextSerialNumber1 == null)
                return;
            List<DBText> allItem1Texts = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(BoundHorizaferLines, dTextSerialNumber1, ref MinX, ref MaxX))
            {
                return;
            }
            CommonDeal.CollectTextInRange(MinX, MaxX, MinY, MaxY, listTableText, allItem1Texts);

            // 列文本text
            DBText dTextItem2 = CommonDeal.GetNearTextByName(foundtext, listTableText, "数量", -1);
            if (dTextItem2 == null)
                return;
            List<DBText> allItemTexts22 = new List<DBText>();
            // MinX and MaxX are overwritten here for the 数量 column, while the Y limits are reused
            // unchanged.
            if (!CommonDeal.GetLeftRightRange(BoundHorizaferLines, dTextItem2, ref MinX, ref MaxX))
            {
                return;
            }
            CommonDeal.CollectTextInRange(MinX, MaxX, MinY, MaxY, listTableText, allItemTexts22);

            List<double> listItemXPos = new List<double>();
            List<double> listItemYPos = new List<double>();
            // 单元格处理
            // 所有row的单元格 row1 ，row2.....然后再next row
            List<DBText> allItemTextr = new List<DBText>();
            foreach (DBText dt in allItemTexts) allItemTextr.Add(dt);
            foreach (DBText dText in allItemTextr)
            {
                ptItemTextMin = dText.Bounds.Value.MinPoint;
                ptItemTextMax = dText.Bounds.Value.MaxPoint;
                double height = ptItemTextMax.Y - ptItemTextMin.Y;

                // The search band is the row text's bounds widened by 0.8 of its height on each
                // side. Bounds from Y=100 to 103.5 (height 3.5) give a band from 97.2 to 106.3.
                double ptMinYTarg = ptItemTextMin.Y - height * 0.8;
                double ptMaxYTarg = ptItemTextMax.Y + height * 0.8;
                string value = CommonDeal.Collect_CellInfo(ptMinYTarg, ptMaxYTarg, allItem1Texts);

                Point3d pt = new Point3d();
                // This overload also returns the position of the value cell in pt.
                string value2 = CommonDeal.Collect_CellInfo(ptMinYTarg, ptMaxYTarg, allItemTexts22, ref pt);

                value2 = value2.Trim();
                // When the first 'm' is the last character, ² is appended: "1200m" becomes
                // "1200m²", while "1200m2" or "mm" are left unchanged.
                if (value2.IndexOf('m') == (value2.Length - 1))
                {
                    value2 += "²";
                }
                // Num continues from the list's current count, giving 1-based numbering.
                listAreaInfo.Add(new CFactoryInfo() { Num = (listAreaInfo.Count + 1).ToString(), Name = value, ValueNumber = value2 });
                listItemXPos.Add(dText.Position.X);
                listItemXPos.Add(pt.X);
                listItemYPos.Add(dText.Position.Y);
                listItemYPos.Add(pt.Y);
            }
            listItemXPos.Sort();
            listItemYPos.Sort();

            if (listItemXPos.Count > 0 && listItemYPos.Count > 0)
            {
                Point3d pt3Middle = new Point3d(0.5 * (listItemXPos.First() + listItemXPos.Last()), 0.5 * (listItemYPos.First() + listItemYPos.Last()), 0);
                Point3d pt3XPos = new Point3d(listItemXPos.First(), listItemYPos.First(), 0);
                Point3d pt3YPos = new Point3d(listItemXPos.Last(), listItemYPos.Last(), 0);

                foreach (CFactoryInfo cBaseInfo in listAreaInfo)
                {
                }
            }
        }

        #region 按键实现
        /// <summary>
        /// 确定按键的实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is hidden so the user can pick in the drawing, and it is shown again
            // whether or not the pick succeeds.
            this.Hide();
            sProjectName = projectName.Text;
            // Only listAreaInfo is cleared here; the other two lists are cleared by their own
            // collectors.
            listAreaInfo.Clear();
            string sPLineLayer = "";
            string sTextLayer = "";
            List<LayerConfigEntity> ListEntitys = AppConfigLayerTools.GetLayerEntitys();
            LayerConfigEntity zoneLayer = ListEntitys.FirstOrDefault(o => o.key == 4);
            sPLineLayer = zoneLayer.name;
            zoneLayer = ListEntitys.FirstOrDefault(o => o.key == 5);
            sTextLayer = zoneLayer.name;
            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // 拾取图元点
            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }
            this.Show();
            // Without a viewport there is no model-to-layout mapping, so collection stops and the
            // status texts keep their previous state.
            m_vp = CommonDeal.GetViewPort(db);
            if (m_vp == null)
                return;
            // The collectors' ObjectId.GetObject calls use this as their top transaction. It is
            // committed after all three steps.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = db.TransactionManager.StartTransaction())
            {
                {
                    GetRedLineInfo();
                    GetElevation();
                    // 收集经济指标数据, 经济表通用处理
                    string strTable = "经济指标表";
                    CollectGrid3_new(strTable);
                    // The table status turns green only when at least one row was added.
                    if (listAreaInfo.Count > 0)
                    {
                        status3.Text = "提取成功";
                        var converter = Color.FromRgb(0, 255, 0);
                        status3.Foreground = new SolidColorBrush(converter);
                    }
                }
                trans.Commit();
            }
        }

        /// <summary>
        /// 输出按键的实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Hands off to OutputBdbManager for profession type e_Factory_H, passing
            // monochrome.ctb as the plot style table.
            OutputBdbManager.exportbdbByType(
            BdbProfessionType.e_Factory_H, true, "", "", "monochrome.ctb");
        }
        #endregion 按键实现

        private struct BuildingHeight
        {
            private string strName;
            private double dHeight;
        }
    }
}
