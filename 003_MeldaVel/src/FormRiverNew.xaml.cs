/*
 * Builds a WPF window inside AutoCAD that reads three tables from the current drawing into three
 * static observable collections bound to its grids: river or embankment indicator rows,
 * main-building indicator rows, and stub distances where aligned dimensions cross a design
 * polyline. Button_Click hides the window so the user can pick entities, exports the red-line
 * layer to a drawing file, then in one transaction runs Collect_Grid1Info, Collect_Grid2Info and
 * Collect_StubDistance for layer prefixes 0 upward. Collect_Grid1Info stores the grouped table
 * lines in groupedLines, and Collect_Grid2Info reuses them, so the two must run in that order.
 * Button_output checks the project name, the first two tables and the plot style, shows a
 * self-check dialog, and exports only if the user confirms there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Interop;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using MeldaVel.interactive.input;
using Autodesk.AutoCAD.Runtime;



namespace MeldaVel
{
    /// <summary>
    /// FormRiverNew.xaml 的交互逻辑
    /// </summary>
    public partial class FormRiverNew : Window
    {
        /// <summary>
        /// 用于保存段落信息
        /// </summary>
        private class CMTextInfo
        {
            /// <summary>
            /// Pairs a text string with its insertion point.
            /// </summary>
            public string TextString { get; set; }
            public Point3d Position { get; set; }
        }

        //记录工程名称
        public static string sProjectName;

        //记录导出信息
        public static ObservableCollection<CRoadInfo> listRiver_grid1 = new ObservableCollection<CRoadInfo>();
        /// <summary>
        /// Main-building rows filled by Collect_Grid2Info. Like the river rows above, these lists
        /// are static, so they outlive the window and are shared by every instance until ClearData
        /// runs.
        /// </summary>
        public static ObservableCollection<CRoadInfo> listRiver_grid2 = new ObservableCollection<CRoadInfo>();
        /// <summary>
        /// Stub-distance rows appended by each successful Collect_StubDistance call, numbered
        /// across all layer prefixes.
        /// </summary>
        public static ObservableCollection<CRiverDistInfo> listRiver_grid3 = new ObservableCollection<CRiverDistInfo>();

        /// <summary>
        /// The grids are bound to these collections, so clearing them also empties the visible
        /// tables.
        /// </summary>
        private void ClearData()
        {
            listRiver_grid1.Clear();
            listRiver_grid2.Clear();
            listRiver_grid3.Clear();
        }

        /// <summary>
        /// Returns true and warns when either of the first two tables is empty. The stub-distance
        /// table is not checked, so export may proceed with no rows in it.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listRiver_grid1.Count == 0 ||
                listRiver_grid2.Count == 0)
            {
                System.Windows.MessageBox.Show("【河道工程-审查技术指标一览表】、【主要建筑物-审查技术指标一览表】这两个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Line groups built by Collect_Grid1Info and read again by Collect_Grid2Info. It stays
        /// null or empty when Collect_Grid1Info returns before grouping, and Collect_Grid2Info then
        /// returns without rows.
        /// </summary>
        private List<List<GeolibAdapter.XDBBoundLine>> groupedLines = null;
        /// <summary>
        /// Viewport cached on the first extraction and kept for the life of this window.
        /// </summary>
        private Viewport m_vp = null;

        public FormRiverNew()
        {
            InitializeComponent();

            // Each grid binds straight to one static collection, so rows added during extraction
            // show up without any further refresh.
            Grid1.DataContext = listRiver_grid1;
            Grid2.DataContext = listRiver_grid2;
            Grid3.DataContext = listRiver_grid3;
            // Clears rows left by an earlier window, because the collections are static.
            ClearData();

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Goes through the COM document object because the plot style table names come from
            // the active layout there.
            AutoCAD.AcadDocument AcDoc = (AutoCAD.AcadDocument)acDoc.GetAcadDocument();
            string[] sPlot = AcDoc.ActiveLayout.GetPlotStyleTableNames();

            ComboStyleSheet.ItemsSource = sPlot;
            // Preselects the default style by text. Button_output reads SelectedItem, so export
            // only goes ahead when an item is actually selected.
            ComboStyleSheet.Text = "monochrome.ctb";

            // Escape closes the window, and resizing keeps the two stack panels as wide as the
            // window.
            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);
        }

        // 更新子组件的大小的事件
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // Both panels follow the window width. When the window is maximized they are set to a
            // fixed 1940 instead.
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Queues a cancel into the active document's command line when the window closes, to
            // end any command still pending.
            acDoc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Closes the window on Escape. Other keys are ignored.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }

        //获取最高的一级构筑物
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // For each column label, finds the label copy nearest the strTable text and the grid
            // lines around it, then reads the column's texts top to bottom. The "名称" column gives
            // titles and any other label gives values. Returns [title, value] for the row holding
            // the largest numeric value. Example: titles [A, B, C] and values ["3", "7", "5"] give
            // [B, "7"].
            List<string> strTitle = new List<string>();
            List<string> strList = new List<string>();
            for (int i = 0; i < strListContent.Count; i++)
            {
                string strItem = strListContent[i];
                DBText pText = GetTargerText(sTextLayer, strTable, strItem);
                // A label that cannot be found in the drawing is skipped, and the lists keep what
                // earlier labels produced.
                if (pText == null) continue;
                var strLineX = GetNearrestLine(sPLineLayer, pText, 1);
                var strLineY = GetNearrestLine(sPLineLayer, pText, 2);
                // From GetNearrestLine: strLineX[1] is the nearest horizontal line below the
                // label, strLineY[0] the nearest vertical line to its right, and strLineY[1] the
                // nearest to its left. The polygon runs from the lower horizontal line down to the
                // end points of the two vertical lines.
                Point3d pointCrossingL = strLineX[1].GetClosestPointTo(strLineY[0].StartPoint, false);    //表格的左边的线
                Point3d pointCrossingR = strLineX[1].GetClosestPointTo(strLineY[1].StartPoint, false);    //表格的右边的线
                Point3dCollection PointsCrossing = new Point3dCollection(new Point3d[] { pointCrossingL, pointCrossingR, strLineY[1].EndPoint, strLineY[0].EndPoint });
                // When several non-title labels are given, each one overwrites strList, so only
                // the last value column that was found is used.
                if (strItem == "名称")
                    strTitle = GetTextInEdge("PUB_TAB", PointsCrossing, "Y");
                else
                    strList = GetTextInEdge("PUB_TAB", PointsCrossing, "Y");
            }

            List<string> strListSort = new List<string>(strList);
            strListSort.Sort(delegate(string a, string b)
            {
                return MathKit.ToDoubleOrMin(b).CompareTo(MathKit.ToDoubleOrMin(a));
            });

            if (strListSort.Count == 0) return new List<string>();

            // IndexOf returns the first row holding that string, so with duplicate maxima the
            // upper row wins.
            int index = strList.IndexOf(strListSort[0]);

            // Guards against a value column longer than the title column.
            if (index >= strTitle.Count) return new List<string>();

            List<string> strRes = new List<string>() { strTitle[index], strList[index] };

            return strRes;
        }

        //获取占地面积
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Finds the label nearest the strTable text and the horizontal lines just above and
            // below it. It reads every text in that row band from left to right and returns the
            // one after the label. Example: ["Area", "1200", "m2"] with strContent "Area" gives
            // "1200".
            DBText pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null) return "";
            var strLine = GetNearrestLine(sPLineLayer, pText, 1);
            // Without both bounding lines there is no row band, so an empty string is returned.
            if (strLine[0] == null || strLine[1] == null) return "";
            Point3dCollection PointsCrossing = new Point3dCollection(new Point3d[] { strLine[0].StartPoint, strLine[0].EndPoint, strLine[1].EndPoint, strLine[1].StartPoint });
            List<string> listSortByX = GetTextInEdge("PUB_TAB", PointsCrossing, "X");
            return GetNextString(listSortByX, strContent);
        }

        //获取特定的文字
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every TEXT entity in the drawing. It remembers a text equal to sOriginalText,
            // the last such one when there are several, and collects every text equal to
            // sTargerText, then returns the collected text nearest that anchor. Returns null when
            // either kind is missing.
            List<DBText> listText = new List<DBText>();
            DBText pText = null;
            DBText pStrangeText = null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            //指定筛选条件-文字
            TypedValue[] acTypValAr = new TypedValue[]
             {
                    new TypedValue((int)DxfCode.Start, "TEXT")
             };
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            PromptSelectionResult acSSPrompt = ed.SelectAll(acSelFtr);
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                ObjectId[] acEntIdArr = acSSPrompt.Value.GetObjectIds();
                foreach (ObjectId InsertId in acEntIdArr)
                {
                    DBObject Entity = InsertId.GetObject(OpenMode.ForRead);
                    if (Entity == null) continue;
                    // The cast holds because the selection filter admits only TEXT entities.
                    DBText pPoline = (DBText)Entity;
                    if (pPoline.TextString == sOriginalText)
                        pText = pPoline;
                    else if (pPoline.TextString == sTargerText)
                        listText.Add(pPoline);
                }
            }


            if (listText.Count == 0 || pText == null) return null;

            // Starts from the first candidate's distance. Because the test is <=, a later
            // candidate at an equal distance replaces an earlier one. Example: distances 5, 3, 3
            // return the third text.
            double dblLength = listText[0].Position.DistanceTo(pText.Position);
            foreach (var item in listText)
            {
                if (item.Position.DistanceTo(pText.Position) <= dblLength)
                {
                    pStrangeText = item;
                    dblLength = item.Position.DistanceTo(pText.Position);
                }
            }
            return pStrangeText;
        }

        //获取多段线
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Selects lines and lightweight polylines on sPLineLayer. With iType 1, pLine is the
            // nearest curve starting at or above the text and pLine2 the nearest starting at or
            // below it. With iType 2, the same rule on X gives the nearest curve to the right and
            // to the left. Only StartPoint is compared, so each curve is treated as straight along
            // that axis. Either result may be null.
            Curve pLine = null, pLine2 = null;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            //指定筛选条件-多段线
            TypedValue[] acTypValAr = new TypedValue[]
             {
                   new TypedValue((int)DxfCode.Operator, "<or"),
                    new TypedValue((int)DxfCode.Operator, "<and"),
                    new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                    new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                    new TypedValue((int)DxfCode.Operator, "and>"),
                    new TypedValue((int)DxfCode.Operator, "<and"),
                    new TypedValue((int)DxfCode.Start, "LINE"),
                    new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                    new TypedValue((int)DxfCode.Operator, "and>"),
                    new TypedValue((int)DxfCode.Operator, "or>")
             };

            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            PromptSelectionResult acSSPrompt = ed.SelectAll(acSelFtr);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                ObjectId[] acEntIdArr = acSSPrompt.Value.GetObjectIds();
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId InsertId in acEntIdArr)
                    {
                        // Opens erased objects as well; the true argument allows it.
                        DBObject Entity = trans.GetObject(InsertId, OpenMode.ForRead, true);
                        if (Entity == null) continue;
                        Curve pPoline = (Curve)Entity;
                        if (iType == 1)     //水平方向
                        {
                            // Keeps only curves whose X span reaches the text. Example: with the
                            // text at X=10, a curve from 12 to 20 is skipped and one from 5 to 15
                            // is kept.
                            if ((true == (pPoline.StartPoint.X < pText.Position.X && pPoline.EndPoint.X < pText.Position.X))
                            || (true == (pPoline.StartPoint.X > pText.Position.X && pPoline.EndPoint.X > pText.Position.X)))
                                continue;

                            // Seeds each side with its first candidate so the comparisons below
                            // always have a line to compare against.
                            if (pLine == null && pPoline.StartPoint.Y >= pText.Position.Y)
                                pLine = pPoline;

                            if (pLine2 == null && pPoline.StartPoint.Y <= pText.Position.Y)
                                pLine2 = pPoline;

                            // A curve starting exactly at the text's Y fits both tests, but the
                            // else-if lets it update only the upper side.
                            if (pPoline.StartPoint.Y >= pText.Position.Y
                            && pPoline.StartPoint.Y - pText.Position.Y <= pLine.StartPoint.Y - pText.Position.Y)
                            {
                                pLine = pPoline;
                            }
                            else if (pPoline.StartPoint.Y <= pText.Position.Y
                            && pText.Position.Y - pPoline.StartPoint.Y <= pText.Position.Y - pLine2.StartPoint.Y)
                            {
                                pLine2 = pPoline;
                            }
                        }
                        else if (iType == 2)    //垂直方向
                        {
                            if ((true == (pPoline.StartPoint.Y < pText.Position.Y && pPoline.EndPoint.Y < pText.Position.Y))
                            || (true == (pPoline.StartPoint.Y > pText.Position.Y && pPoline.EndPoint.Y > pText.Position.Y)))
                                continue;

                            if (pLine == null && pPoline.StartPoint.X >= pText.Position.X)
                                pLine = pPoline;

                            if (pLine2 == null && pPoline.StartPoint.X <= pText.Position.X)
                                pLine2 = pPoline;

                            if (pPoline.StartPoint.X >= pText.Position.X
                            && pPoline.StartPoint.X - pText.Position.X <= pLine.StartPoint.X - pText.Position.X)
                            {
                                pLine = pPoline;
                            }
                            else if (pPoline.StartPoint.X <= pText.Position.X
                            && pText.Position.X - pPoline.StartPoint.X <= pText.Position.X - pLine2.StartPoint.X)
                            {
                                pLine2 = pPoline;
                            }
                        }

                    }
                    // Copies the chosen curves while the transaction is still open. The returned
                    // objects are not database-resident and stay usable after it is disposed.
                    if (pLine != null) pLine = (Curve)pLine.Clone();
                    if (pLine2 != null) pLine2 = (Curve)pLine2.Clone();
                }
            }


            return new List<Curve>() { pLine, pLine2 };
        }

        /// <summary>
        /// 获取范围内的文字实体
        /// </summary>
        /// <param name="sTextLayer">文字图层</param>
        /// <param name="ptsCrossing">选择范围</param>
        /// <param name="strSortBy">排序方向</param>
        /// <returns></returns>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Window-polygon selection of TEXT on sTextLayer. Only texts lying entirely inside the
            // polygon are picked. The strings come back sorted left to right for "X", top to
            // bottom for "Y", and in selection order for any other value.
            List<string> strRes = new List<string>();
            List<DBText> listText = new List<DBText>();

            TypedValue[] tvs = new TypedValue[]
             {
                     new TypedValue((int)DxfCode.Start, "TEXT") ,
                     new TypedValue((int)DxfCode.LayerName, sTextLayer)
             };
            SelectionFilter ssf = new SelectionFilter(tvs);

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectWindowPolygon(ptsCrossing, ssf);

            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject dbObj = ids[i].GetObject(OpenMode.ForRead);
                    if (dbObj == null) continue;

                    DBText pText = (DBText)dbObj;
                    listText.Add(pText);
                }
            }

            if (strSortBy == "X")
            {
                listText.Sort(delegate(DBText a, DBText b)
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                listText.Sort(delegate(DBText a, DBText b)
                {
                    // Compares b with a so that larger Y comes first, which reads the texts from
                    // the top down.
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }

            foreach (var item in listText)
            {
                strRes.Add(item.TextString);
            }

            return strRes;
        }

        //获取相邻的下一个字符串
        public string GetNextString(List<string> listTextString, string strText)
        {
            // Returns the element after the first occurrence of strText. Returns an empty string
            // when strText is absent or is the last element. Example: ["Area", "1200"] with "Area"
            // gives "1200".
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index != listTextString.Count - 1)
            {
                return listTextString[index + 1];
            }
            return string.Empty;
        }

        //收集表格
        public string Collect_CellInfo(double dMin, double dMax, List<DBText> listText)
        {
            // Returns the first text whose Y lies strictly between dMin and dMax, or "" when none
            // does. The callers pass the lower bound first (dblHigh), then the upper (dblLow).
            // When several texts fall in the band, list order decides which one is returned.
            string strInfo = "";
            foreach (DBText x in listText)
            {
                if (x.Position.Y > dMin && x.Position.Y < dMax)
                {
                    return x.TextString;
                }
            }
            return strInfo;
        }

        public void Collect_Grid1Info()
        {
            // Locates the river or embankment title among all texts in the current layout. From
            // its 序号 header it walks down to collect the serial-number texts, which stand for the
            // rows. It then groups all lines and polylines, keeps the group nearest the title as
            // the table, finds the X range of the 指标名称, 单位, 数量 and 备注 columns, and adds one
            // CRoadInfo per serial number. Any missing header or range stops it, leaving whatever
            // rows were already added.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            var strRiverReference = "*";

            var listTexts1 = CommonDeal.GetTextCommonByWindow(strRiverReference, LayoutManager.Current.CurrentLayout);

            var strFind = "河道工程--审查技术指标一览表";
            var strFind2 = "堤防工程--审查技术指标一览表";
            // Either title variant is accepted. When several texts match, the first one in the
            // list is used.
            var pRiverSegment = listTexts1.Find(s => (s.TextString.Contains(strFind)||s.TextString.Contains(strFind2)));

            if (pRiverSegment == null)
            {
                doc.Editor.WriteMessage("无法查找定位到对应文字实体：参照文字实体为" + strFind + "和" + strFind2 + "。\n");
                return;
            }

            // Removing the title keeps it out of the header and row searches that follow.
            listTexts1.Remove(pRiverSegment);

            var pSerialNumber = CommonDeal.GetNearTextByName(pRiverSegment, listTexts1, "序号");

            if (pSerialNumber == null)
                return;

            // GetInteractText also removes every serial text it finds from listTexts1, so those
            // texts are absent from listTexts2 and from the column lists built below.
            var listTextInRegion = GetInteractText(pSerialNumber, listTexts1);

            if (listTextInRegion.Count == 0)
                return;

            double minXOfSegment = 0, maxXOfSegment = 0, minYOfSegment = 0, maxYOfSegment = 0;

            string strRiverBasePline = "*";
            List<GeolibAdapter.XDBBoundLine> listLines = new List<GeolibAdapter.XDBBoundLine>();
            List<Autodesk.AutoCAD.DatabaseServices.Line> listALines = CommonDeal.GetLineCommon(strRiverBasePline, LayoutManager.Current.CurrentLayout);

            List<Polyline> listPlines = CommonDeal.GetPlines(false, strRiverBasePline, LayoutManager.Current.CurrentLayout);

            List<GeolibAdapter.XDBBoundLine> listLines_1 = new List<GeolibAdapter.XDBBoundLine>();
            List<GeolibAdapter.XDBBoundLine> listLines_2 = new List<GeolibAdapter.XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listALines, listLines_1, null);
            CommonDeal.TransPLine2XDBBoundLine(listPlines, listLines_2, false, null);

            listLines.AddRange(listLines_1);
            listLines.AddRange(listLines_2);


            // 对这些件进行分组
            groupedLines = LineGrouping.GroupLines(listLines);
            // Groups are pruned with a threshold of 3 before use. The result is kept in
            // groupedLines for Collect_Grid2Info.
            LineGrouping.RemoveSmallGroups(ref groupedLines, 3);
            if (groupedLines.Count == 0) return;

            // The group nearest the title's position is taken as the table's grid, and its Y and X
            // extents become the table bounds.
            var nearestGroup = LineGrouping.FindNearestGroup(pRiverSegment.Position, groupedLines);

            var rangeOfSegment = new Pair<double, double>(minYOfSegment, maxYOfSegment);
            rangeOfSegment = LineGrouping.GetMinMaxFromGroup(nearestGroup);
            minYOfSegment = rangeOfSegment.First;
            maxYOfSegment = rangeOfSegment.Second;

            var rangeXOfSegment = new Pair<double, double>(minXOfSegment, maxXOfSegment);
            rangeXOfSegment = LineGrouping.GetMinMaxXFromGroup(nearestGroup);
            var minXOfTable = rangeXOfSegment.First;
            var maxXOfTable = rangeXOfSegment.Second;


            // The table width is passed to the range helpers as the distance they search within.
            var DistanceOfSegment = maxXOfTable - minXOfTable;

            // 获取选框内包含的字体列表
            var listTexts2 = new List<DBText>();
            CommonDeal.CollectTextInRange(minXOfTable, maxXOfTable, maxYOfSegment, minYOfSegment, listTexts1, listTexts2);


            // 组成最终的线组链表 yhorline已经是分好横线和竖线的线集

            var yhorline = new List<GeolibAdapter.XDBBoundLine>();
            var yverline = new List<GeolibAdapter.XDBBoundLine>();
            foreach (var item in nearestGroup)
            {
                // MathKit.IsLineHorizal splits the grid: horizontal lines give column ranges, and
                // the rest go to yverline for row bands.
                if (MathKit.IsLineHorizal(item))
                    yhorline.Add(item);
                else
                    yverline.Add(item);
            }




            // 获取表格的第一个左上角的坐标位置
            maxYOfSegment = pSerialNumber.Bounds.Value.MinPoint.Y - 1;
            // maxYOfSegment has just been reset to one unit below the bottom of the 序号 header, so
            // each column collection below keeps only cells under the header row.
            var windowMinPoint = pSerialNumber.Bounds.Value.MinPoint;
            var windowMaxPoint = pSerialNumber.Bounds.Value.MaxPoint;
            var windowWidth = windowMaxPoint.X - windowMinPoint.X;

            // 获取指标名称列左右边界
            DBText pNameCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "指标名称");
            if (pNameCol == null) return;

            var dblColWidth = pNameCol.Position.X - pSerialNumber.Position.X - (windowMaxPoint.X - windowMinPoint.X);
            var dblAvgWidth = windowMaxPoint.X - windowMinPoint.X;

            List<DBText> listCountInSectionCol = new List<DBText>();
            // GetLeftRightRange writes the column's left and right X into the shared variables by
            // ref. Each later column overwrites them, so each CollectTextInRange must run before
            // the next column's range is computed. A false return abandons the table.
            if (!CommonDeal.GetLeftRightRange(yhorline, pNameCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;
            CommonDeal.CollectTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts2, listCountInSectionCol);

            // 获取单位列左右边界
            DBText pUnitCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "单位");
            if (pUnitCol == null) return;

            List<DBText> listCountInUnitCol = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(yhorline, pUnitCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;
            CommonDeal.CollectTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts2, listCountInUnitCol);

            // 获取数量列左右边界
            DBText pLenthCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "数量");
            if (pLenthCol == null) return;

            List<DBText> listCountInLenthCol = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(yhorline, pLenthCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;
            CommonDeal.CollectTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts2, listCountInLenthCol);

            // 获取备注列左右边界
            DBText pMemoCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "备注");
            if (pMemoCol == null) return;

            List<DBText> listCountInMemoCol = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(yhorline, pMemoCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;
            CommonDeal.CollectTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts2, listCountInMemoCol);


            List <double> listPos = new List<double>();
            List <double> listHigh = new List<double>();
            // Each serial text defines one row. Its band is widened by 0.8 of its own height on
            // both sides.
            foreach (var item in listTextInRegion)
            {
                maxYOfSegment = item.Bounds.Value.MinPoint.Y;
                minYOfSegment = item.Bounds.Value.MaxPoint.Y;
                // Worked example: bounds Y 100 to 103.5 give dblPitch 3.5, dblHigh 97.2 and dblLow
                // 106.3. dblHigh is the lower limit despite its name.
                var dblPitch = minYOfSegment - maxYOfSegment;
                var dblHigh = maxYOfSegment - dblPitch * 0.8;
                var dblLow = minYOfSegment + dblPitch * 0.8;
                // GetUpDownRange may adjust the band by ref from the non-horizontal lines. Rows
                // for which it returns false are left out.
                if (!CommonDeal.GetUpDownRange(yverline, item, ref dblLow, ref dblHigh, DistanceOfSegment))
                    continue;
                // name1 to name4 come from the 指标名称, 单位, 数量 and 备注 columns in that order, one text
                // per cell.
                listRiver_grid1.Add(new CRoadInfo()
                {
                    index = item.TextString,
                    name1 = Collect_CellInfo(dblHigh, dblLow, listCountInSectionCol),
                    name2 = Collect_CellInfo(dblHigh, dblLow, listCountInUnitCol),
                    name3 = Collect_CellInfo(dblHigh, dblLow, listCountInLenthCol),
                    name4 = Collect_CellInfo(dblHigh, dblLow, listCountInMemoCol)

                });
                listPos.Add(item.Position.X);
                                                listHigh.Add(item.Position.Y);
            }
            // X and Y are sorted separately, so the two corners combine the extreme X and the
            // extreme Y and may come from different rows.
            listPos.Sort();
            listHigh.Sort();
            if (listPos.Count > 0 && listHigh.Count > 0)
            {
                var centerP = new Point3d(0.5 * (listPos.First() + listPos.Last()), 0.5 * (listHigh.First() + listHigh.Last()), 0);
                //添加四个角点
                var ptLeftDown = new Point3d(listPos.First(), listHigh.First(), 0);
                var ptRightUp = new Point3d(listPos.Last(), listHigh.Last(), 0);
                foreach (var item in listRiver_grid1)
                {
                    // Every row gets the same corner pair. Unlike Collect_Grid2Info, no DCS
                    // conversion happens here.
                    item.ptLeftDown = MathKit.Trans2XYZPoint(ptLeftDown);
                    item.ptRightUp = MathKit.Trans2XYZPoint(ptRightUp);
                }
            }

        }


        public void Collect_Grid2Info()
        {
            // Reads the main-building table the same way as Collect_Grid1Info. It reuses
            // groupedLines, merges MText with TEXT for the cell contents, and treats every text in
            // the 序号 column as a row. Columns read are 指标名称, 起止桩号, 规模 and 备注, and the stub and
            // scale cells are cleaned with ExtractValidInfo.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            string pSegment = "*";

            var listTexts1 = CommonDeal.GetTextCommonByWindow(pSegment, LayoutManager.Current.CurrentLayout);
            var strFind = "主要建筑物--审查技术指标一览表";
            var pRiverSegment = listTexts1.Find(s => (s.TextString.Contains(strFind)));

            if (pRiverSegment == null)
            {
                doc.Editor.WriteMessage("无法查找定位到对应文字实体：参照文字实体为" + strFind + "。\n");
                return;
            }

            listTexts1.Remove(pRiverSegment);



            double minXOfSegment = 0, maxXOfSegment = 0, minYOfSegment = 0, maxYOfSegment = 0;

            // Depends on groupedLines from Collect_Grid1Info, so this must run after it in the
            // same extraction.
            if (groupedLines == null || groupedLines.Count == 0) return;

            var nearestGroup = LineGrouping.FindNearestGroup(pRiverSegment.Position, groupedLines);

            var rangeOfSegment = new Pair<double, double>(minYOfSegment, maxYOfSegment);
            rangeOfSegment = LineGrouping.GetMinMaxFromGroup(nearestGroup);
            minYOfSegment = rangeOfSegment.First;
            maxYOfSegment = rangeOfSegment.Second;

            var rangeXOfSegment = new Pair<double, double>(minXOfSegment, maxXOfSegment);
            rangeXOfSegment = LineGrouping.GetMinMaxXFromGroup(nearestGroup);
            var minXOfTable = rangeXOfSegment.First;
            var maxXOfTable = rangeXOfSegment.Second;


            var DistanceOfSegment = maxXOfTable - minXOfTable;

            // 获取选框内包含的字体列表
            var listTexts2 = new List<DBText>();
            CommonDeal.CollectTextInRange(minXOfTable, maxXOfTable, maxYOfSegment, minYOfSegment, listTexts1, listTexts2);


            // 将获取到的clist数据转化为textlist
            var listTexts3 = CommonDeal.Trans2TextList(listTexts2);


            var curentLayout = LayoutManager.Current.CurrentLayout;

            var listMTexttemp = CommonDeal.GetMTextCommon(pSegment, curentLayout);

            var lstMtext = new List<MText>();

            // Only MTexts inside the table's X and Y bounds are kept.
            CommonDeal.CollectMTextInRange(minXOfTable, maxXOfTable, maxYOfSegment, minYOfSegment, listMTexttemp, lstMtext);
            // 将获取到的clist数据转化为textlist
            var listMTexts = CommonDeal.Trans2TextList(lstMtext);

            // 合并搜索到的数据
            listTexts3.AddRange(listMTexts);

            // 组成最终的线组链表 yhorline已经是分好横线和竖线的线集
            var yhorline = new List<GeolibAdapter.XDBBoundLine>();
            var yverline = new List<GeolibAdapter.XDBBoundLine>();
            foreach (var item in nearestGroup)
            {
                if (MathKit.IsLineHorizal(item))
                    yhorline.Add(item);
                else
                    yverline.Add(item);
            }

            // Headers are looked up in listTexts2, which holds TEXT only, so header labels must be
            // single-line text while cells may also be MText.
            var pNumCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "序号");
            if (pNumCol == null) return;
            // 获取表格的第一个左上角的坐标位置
            maxYOfSegment = pNumCol.Bounds.Value.MinPoint.Y - 1;
            // The lower edge of the 序号 header minus one unit bounds every column below, so header
            // texts are not read as cells.
            if (!CommonDeal.GetLeftRightRange(yhorline, pNumCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;

            var listCountInNumCol = new List<CTextInfo>();
            CommonDeal.CollectCTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts3, listCountInNumCol);

            // 获取表格的第一个左上角的坐标位置

            var windowMinPoint = pNumCol.Bounds.Value.MinPoint;
            var windowMaxPoint = pNumCol.Bounds.Value.MaxPoint;
            var windowWidth = windowMaxPoint.X - windowMinPoint.X;

            var pNameCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "指标名称");
            if (pNameCol == null) return;

            var dblColWidth = pNameCol.Position.X - pNumCol.Position.X - (windowMaxPoint.X - windowMinPoint.X);
            var dblAvgWidth = windowMaxPoint.X - windowMinPoint.X;
            if (!CommonDeal.GetLeftRightRange(yhorline, pNameCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;

            var listCountInSectionCol = new List<CTextInfo>();
            CommonDeal.CollectCTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts3, listCountInSectionCol);

            // 获取起止桩号列左右边界
            DBText pAreaCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "起止桩号");
            if (pAreaCol == null) return;

            List<DBText> listCountInAreaCol = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(yhorline, pAreaCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;
            var listCountInAreaCol2 = new List<CTextInfo>();
            CommonDeal.CollectCTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts3, listCountInAreaCol2);


            // 获取规模列左右边界
            DBText pPersonCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "规模");
            if (pPersonCol == null) return;

            List<DBText> listCountInPersonCol = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(yhorline, pPersonCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;
            var listCountInPersonCol2 = new List<CTextInfo>();
            CommonDeal.CollectCTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts3, listCountInPersonCol2);

            // 获取备注列左右边界
            DBText pMemoCol = CommonDeal.GetNearTextByName(pRiverSegment, listTexts2, "备注");
            if (pMemoCol == null) return;

            var listCountInMemoCol2 = new List<CTextInfo>();
            if (!CommonDeal.GetLeftRightRange(yhorline, pMemoCol, ref minXOfSegment, ref maxXOfSegment, DistanceOfSegment))
                return;
            CommonDeal.CollectCTextInRange(minXOfSegment, maxXOfSegment, maxYOfSegment, minYOfSegment, listTexts3, listCountInMemoCol2);
            List<double> listPos = new List<double>();
            List<double> listHigh = new List<double>();//为了添加角点
            // Each text found in the 序号 column becomes a row, using the same 0.8-height widening
            // as in Collect_Grid1Info.
            foreach (var ltem in listCountInNumCol)
            {
                maxYOfSegment = ltem.MinPoint.Y;
                minYOfSegment = ltem.MaxPoint.Y;
                var dblPitch = minYOfSegment - maxYOfSegment;
                var dblHigh = maxYOfSegment - dblPitch * 0.8;
                var dblLow = minYOfSegment + dblPitch * 0.8;
                // Uses the position-based variant because CTextInfo is not a DBText.
                if (!CommonDeal.GetUpDownRangeByPosition(yverline, ltem.Position, ref dblLow, ref dblHigh, DistanceOfSegment))
                    continue;

                listRiver_grid2.Add(new CRoadInfo()
                {
                    index = ltem.TextString.Trim(),
                    name1 = CommonDeal.Collect_CellInfo_CText(dblHigh, dblLow, listCountInSectionCol),
                    name2 = CommonDeal.Collect_CellInfo_CText(dblHigh, dblLow, listCountInAreaCol2),
                    name3 = CommonDeal.Collect_CellInfo_CText(dblHigh, dblLow, listCountInPersonCol2),
                    name4 = CommonDeal.Collect_CellInfo_CText(dblHigh, dblLow, listCountInMemoCol2),
                });
                // Only the 起止桩号 and 规模 cells are passed through CommonDeal.ExtractValidInfo after
                // the row is added.
                listRiver_grid2.Last().name2 = CommonDeal.ExtractValidInfo(listRiver_grid2.Last().name2);
                listRiver_grid2.Last().name3 = CommonDeal.ExtractValidInfo(listRiver_grid2.Last().name3);
                listPos.Add(ltem.Position.X);
                listHigh.Add(ltem.Position.Y);
            }
            listPos.Sort();
            listHigh.Sort();
            if (listPos.Count > 0 && listHigh.Count > 0)
            {
                var centerP = new Point3d(0.5 * (listPos.First() + listPos.Last()), 0.5 * (listHigh.First() + listHigh.Last()), 0);
                //添加四个角点
                var ptLeftDown = new Point3d(listPos.First(), listHigh.First(), 0);
                var ptRightUp = new Point3d(listPos.Last(), listHigh.Last(), 0);
                // Unlike the first table, the corners are converted with
                // TransModelSpacePoint.tran2dcs before being stored on every row.
                ptLeftDown = TransModelSpacePoint.tran2dcs(ptLeftDown);
                ptRightUp = TransModelSpacePoint.tran2dcs(ptRightUp);
                foreach (var item in listRiver_grid2)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(ptLeftDown);
                    item.ptRightUp = MathKit.Trans2XYZPoint(ptRightUp);
                }
            }

        }


        /// <summary>
        /// 采集平面尺寸标注对应的桩号距离
        /// </summary>
        /// <param name="strPreLayer">编辑图层名称前缀</param>
        /// <returns></returns>
        public int Collect_StubDistance(string strPreLayer)
        {
            // For one layer prefix, measures where each aligned dimension crosses the single
            // design polyline, as distance along the polyline from a start point set by the
            // nearest stub block. Each crossing is turned into a stub string from the block's base
            // stub. Rows are appended to listRiver_grid3 in order of distance. Returns -1 when the
            // polyline or block is missing and 0 otherwise.
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            // 获取所有多段线，用多段线生成的点才能和桩号线的点吻合
            var lstPersecComponents = CommonDeal.GetPlines(true, strPreLayer + "规划审查_设计导线", "MODEL");
            // Exactly one polyline must exist on the prefixed design-line layer in model space.
            // Zero or several polylines both return -1.
            if (lstPersecComponents.Count != 1)
            {
                // Only prefix "0" warns, so when a later prefix ends the caller's loop no message
                // is written.
                if(strPreLayer == "0")
                {
                    ed.WriteMessage("通过图层【" + strPreLayer + "规划审查_设计导线】无法获得构件。\n");
                }
                return -1;
            }

            var pPline = lstPersecComponents.First();


            var lstBlockRefernce = CommonDeal.GetBlockList(strPreLayer + "规划审查_桩号");

            BlockReference nearstBlockRef = null;
            // 从图块中检测获取到离参考线起点最近的桩号字符串
            CommonDeal.GetNearrestDistBlock(pPline.StartPoint, lstBlockRefernce, ref nearstBlockRef);
            if (nearstBlockRef == null)
            {
                doc.Editor.WriteMessage("无法查找定位到桩号图层所在的图块。\n");
                return -1;
            }


            var lstDimensions = new List<AlignedDimension>();

            CommonDeal.GetAlignedDimensions(strPreLayer + "规划审查_平面尺寸标注", db, lstDimensions);

            string strStubBaseAttribute = "";
            List<GeolibAdapter.XDBBoundLine> listXDBSegment = new List<GeolibAdapter.XDBBoundLine>();
            foreach (var item in lstDimensions)
            {
                var xdbline = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(item.XLine1Point, item.XLine2Point);
                listXDBSegment.Add(xdbline);
            }

            // Fallback base stub used when the block yields no text.
            strStubBaseAttribute = "Z0+000.0";
            GeolibAdapter.XDBBoundLine pFirstSegment = null;
            DBText pDbText = null;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                int j = nearstBlockRef.AttributeCollection.Count;
                CommonDeal.GetDBTextFromBlockInsert(trans, nearstBlockRef, ref pDbText);

                if (pDbText != null)
                {
                    strStubBaseAttribute = pDbText.TextString;
                }

                // The return value is not used. What matters is the out segment, which is tested
                // for null below.
                if (CommonDeal.GetSegmentOrPLineFromBlockInsert(trans, nearstBlockRef, out pFirstSegment))
                {
                }
            }

            var numCoord = pPline.NumberOfVertices;
            var ptCaculateStart = pPline.StartPoint;
            var lstPosts = new List<GeolibAdapter.XDBXYZ>();
            var ptInter = new GeolibAdapter.XDBXYZ();
            var grantHit = false;
            var plinelist = new List<GeolibAdapter.XDBBoundLine>();

            // Flattens each pair of neighbouring vertices into a segment with z set to 0, so
            // intersection tests are done in plan.
            for (int i = 0; i < numCoord; i++)
            {
                var pPt = pPline.GetPoint3dAt(i);
                lstPosts.Add(CurveModelHelperTrans.CurveModelTransHelper.trans2XDBPoint(pPt));
                int j = i + 1;
                if (j == numCoord)
                    break;

                var pPt2 = pPline.GetPoint3dAt(j);
                GeolibAdapter.XDBBoundLine pSegPline = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pPt, pPt2);
                pSegPline.startPoint.z = pSegPline.endPoint.z = 0;


                plinelist.Add(pSegPline);

                // Only the first segment the block's segment crosses sets the start. grantHit
                // keeps later crossings from moving it.
                if (pFirstSegment != null && !grantHit)
                {
                    var bHit = GeolibAdapter.CGeo.getInterPoint(pSegPline, pFirstSegment, ptInter);
                    if (bHit == true)
                    {
                        grantHit = true;
                        ptCaculateStart = pPline.GetClosestPointTo(CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(ptInter), false);
                    }
                }
            }

            // 计算从事知道直接的距离，不允许从第二个图块处开始
            if (pFirstSegment == null)
            {
                // Without a block segment, and only when block text was read, the start becomes
                // the polyline end nearer the block's insertion point. Example: block 5 from the
                // start and 80 from the end gives StartPoint. Otherwise it stays at StartPoint.
                if (pDbText != null)
                {
                    var distToFirstline = nearstBlockRef.Position.DistanceTo(pPline.StartPoint);
                    var distToEndline = nearstBlockRef.Position.DistanceTo(pPline.EndPoint);
                    if (distToFirstline > distToEndline)
                        ptCaculateStart = pPline.EndPoint;
                    else
                        ptCaculateStart = pPline.StartPoint;
                }
            }
            // en-US formatting keeps "." as the decimal separator whatever the system locale is.
            var curcul = new CultureInfo("en-US");
            List<CRiverDistInfo> ltemp = new List<CRiverDistInfo>();

            var stubCalcM = new CStubCalcInfo();
            stubCalcM.InitStartStub(strStubBaseAttribute, 1000, true);
            var leftLength = pPline.Length;
            foreach (var item in lstDimensions)
            {
                // The dimension is represented by the segment between its two extension-line
                // points, and that segment is tested against every polyline segment.
                var xdbline = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(item.XLine1Point, item.XLine2Point);

                foreach (var totalItem in plinelist)
                {
                    // A dimension crossing more than one segment yields one row per crossing.
                    var bSucess = GeolibAdapter.CGeo.getInterPoint(totalItem, xdbline, ptInter);
                    if (bSucess == true)
                    {
                        var ptInterm = pPline.GetClosestPointTo(CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(ptInter), false);
                        // Both points lie on the polyline, so this is a distance along the curve.
                        // Example: start at 20 and crossing at 135 give 115.
                        var dblPos = GetDistanceBetweenPoints(pPline, ptInterm, ptCaculateStart);

                        ltemp.Add(new CRiverDistInfo()
                        {
                            Num = (ltemp.Count + 1).ToString(),
                            Name = stubCalcM.GetNewStub(dblPos, "f1", "f3"),
                            Length = dblPos,
                            strWidth = item.XLine1Point.DistanceTo(item.XLine2Point).ToString("f3", curcul),
                            location = MathKit.Trans2XYZPoint(TransModelSpacePoint.tran2dcs(ptInterm))
                        });
                    }
                }
            }
            // Sorting happens within this prefix only. Rows from earlier prefixes keep their place
            // ahead of these.
            ltemp.Sort(delegate(CRiverDistInfo t1, CRiverDistInfo t2)
            {
                return t1.Length.CompareTo(t2.Length);
            });
            foreach (var item in ltemp)
            {
                // Renumbers so that numbering continues after rows already in grid3 from earlier
                // prefixes.
                item.Num = (listRiver_grid3.Count + 1).ToString();
                listRiver_grid3.Add(item);
            }


            return 0;
        }
        //获取两点间距离
        private double GetDistanceBetweenPoints(Polyline pline, Point3d point1, Point3d point2)
        {
            // Both points must lie on the polyline for GetDistAtPoint, which is why callers snap
            // them with GetClosestPointTo or use its end points. The absolute difference makes the
            // argument order irrelevant.
            double distance1 = pline.GetDistAtPoint(point1);
            double distance2 = pline.GetDistAtPoint(point2);

            return Math.Abs(distance1 - distance2);
        }



        /// <summary>
        /// Collects row texts below textNum by sliding a probe line downward one step at a time.
        /// Each step adds at most one text. Every text found is removed from listTextPos, which
        /// changes the caller's list.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight = 0)
        {
            //扩展左右区间
            var pMin = textNum.Bounds.Value.MinPoint;
            var pMax = textNum.Bounds.Value.MaxPoint;

            // Step height is 1.2 times the header's text height. Example: height 2.5 gives a step
            // of 3.0.
            double width = (pMax.Y - pMin.Y) * 1.2;
            // The probe runs diagonally from the header box's upper-left corner, widened by
            // dblLeft, to its lower-right corner, widened by dblRight.
            pMax = new Point3d(pMax.X + dblRight, pMin.Y, 0);
            pMin = new Point3d(pMin.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);


            var midPoint = MathKit.GetMidPoint3d(pMin, pMax);


            List<DBText> resTexts = new List<DBText>();
            int nCounter = 0;

            // Stops after four steps in a row without a hit, since nCounter resets on each hit, or
            // at 9999 steps. Example: with a step of 3.0, a 12-unit gap ends the walk.
            for (int i = 1; i < 10000; i++)
            {
                pMin = pMin - Vector3d.YAxis * width;
                pMax = pMax - Vector3d.YAxis * width;



                var lline = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pMin, pMax);

                nCounter++;
                int count = 0;

                foreach (var item in listTextPos)
                {
                    // Handles compare entities, so the header itself is never taken as a row.
                    if (textNum.Handle == item.Handle) continue;

                    //获取包围框信息
                    var findMinPoint = item.Bounds.Value.MinPoint;
                    var findMaxPoint = item.Bounds.Value.MaxPoint;
                    findMinPoint = new Point3d(findMinPoint.X, findMinPoint.Y, 0);
                    findMaxPoint = new Point3d(findMaxPoint.X, findMaxPoint.Y, 0);
                    // Each candidate text is represented by the diagonal of its bounding box,
                    // flattened to z 0.
                    var xdbline2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(findMinPoint, findMaxPoint);

                    GeolibAdapter.XDBXYZ point = new GeolibAdapter.XDBXYZ();
                    var sHit = GeolibAdapter.CGeo.linelineInterPoint(lline, xdbline2, point);


                    // The first candidate the probe crosses is taken, and break ends this step so
                    // that one step never returns two texts.
                    if (sHit)
                    {
                        var tText = resTexts.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (tText == null)
                        {
                            resTexts.Add(item);
                            count++;
                            nCounter = 0;
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                    else
                    {
                        //如果存在右边线段相交
                        //从左下角到右下角画线
                        var p_RightDown = new Point3d(pMin.X, pMax.Y, 0);
                        var p_RightUp = new Point3d(pMax.X, pMax.Y, 0);
                        var xdbline3 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(p_RightDown, p_RightUp);
                        sHit = GeolibAdapter.CGeo.linelineInterPoint(xdbline3, xdbline2, point);
                        if (sHit)
                        {
                            var tText = resTexts.Where(x => x.Handle == item.Handle).FirstOrDefault();
                            if (tText == null)
                            {
                                resTexts.Add(item);
                                count++;
                                nCounter = 0;
                                listTextPos.RemoveAll(s => s.Handle == item.Handle);
                                break;
                            }
                        }
                    }
                }
                //如果到达绘制到一半还没有检测到数据则停止
                if (count == 0 && nCounter == 4) break;
            }

            return resTexts;
        }


        /// <summary>
        /// 导出数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden while the user picks entities in the drawing. The three status
            // labels are reset to red 未提取 before anything is read.
            this.Hide();
            // 表格重新绘制的时候需要恢复未未提取
            Color statusColor = Color.FromRgb(255, 0, 0);

            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(statusColor);

            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(statusColor);

            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(statusColor);

            //记录用户输入的信息
            sProjectName = projectName.Text;
            // Clears the three tables so each extraction starts from empty.
            ClearData();

            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            #region 交互
            // When the user cancels or the pick fails, the window comes back and nothing is
            // extracted.
            if (!CommonDeal.GetEntityByWindow())
            {
                // 调出窗口
                this.Show();
                return;
            }
            #endregion

            #region  生成用地红线dwg
            // A failed export of the red-line layer is only written to the command line, and
            // extraction continues.
            try
            {
                var filepath = "登图文件.dwg";

                // The file name is appended to the export folder for the river-plan type.
                filepath = OutputBdbManager.GetExportFolder(BdbProfessionType.e_River_Plan) + filepath;
                CommonDeal.ExportEntityByLayer("0规划审查_用地红线", filepath);
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage("\n捕捉到异常：");
                doc.Editor.WriteMessage(ex.Message);
            }
            #endregion

            // 执行完交互操作
            this.Show();


            // All collectors run inside this one transaction, which is committed after the stub
            // loop.
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                // The viewport is fetched once per window instance and then reused.
                if (m_vp == null)
                {
                    m_vp = CommonDeal.GetViewPort(db);
                }

                #region 搜索表格和序列

                Collect_Grid1Info();

                // Must follow Collect_Grid1Info because it reads the groupedLines built there.
                Collect_Grid2Info();

                // Tries prefixes 0, 1, 2, and so on up to 49, and stops at the first one that
                // returns -1. A gap in the numbering therefore hides every later prefix.
                for (int i = 0; i < 50; ++i)
                {
                    if (Collect_StubDistance(i.ToString()) < 0)
                    {
                        break;
                    }
                }
                #endregion



                tran.Commit();
            }

            // 颜色显示等信息
            statusColor = Color.FromRgb(0, 255, 0);

            // Only tables that got rows turn green. An empty table keeps the red 未提取 label.
            if(listRiver_grid1.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(statusColor);
            }

            if (listRiver_grid2.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(statusColor);

            }

            if (listRiver_grid3.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(statusColor);
            }
        }

        //输出文件
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Export requires a project name, rows in the first two tables and a selected plot
            // style, checked in that order. Each failed check shows a message and stops.
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (IsHaveNullDatas()) return;

            // The style is stored in the static CommonDeal.m_StyleSheet. A missing selection
            // becomes "" and stops the export below.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0) 
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A new TotalData replaces any earlier one before
            // OutputBdbManager.InitDataInfo_RiverPlan fills it.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_RiverPlan();
            TotalData totaldata = OutputBdbManager.m_totalData;
            // 当点击导出的时候弹出界面并进行确认，再确定是否导出
            OutputBdbManager.m_totalData.sProjectName = sProjectName;

            // Shows the self-check dialog modally, and the export waits until it closes.
            var dlg = RedactionManager.UI.CheckTable.SelfCheck.GetInstance(totaldata, true);
            dlg.WindowState = WindowState.Normal;
            dlg.ShowDialog();

            // 确定导出，再导出
            if (dlg.IsExport)
            {
                // Runs only when the user confirms in the dialog, and passes the selected plot
                // style along.
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_River_Plan, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
    }
}
