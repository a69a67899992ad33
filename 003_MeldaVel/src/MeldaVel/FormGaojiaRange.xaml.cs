/*
 * Pulls table data out of the active AutoCAD drawing into three static observable lists bound to
 * this window's grids, then passes them on to an export. Button_Click hides the window while the
 * user picks entities, writes layer "规划审查_区间轮廓" to a separate drawing, and then runs the
 * extractors inside one transaction. Collect_Grid1Info, GetOutsidePoints and GetControlPoints each
 * find table cells in the same way: they locate header text, take column X ranges from nearby
 * lines, and match row text by Y bands. Button_output only proceeds when a project name, a plot
 * style and data in all three lists are present.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using GeolibAdapter;
using Autodesk.AutoCAD.Geometry;
using MeldaVel.轨道交通.区间关联;
using Autodesk.AutoCAD.ApplicationServices;
using AutoCAD;
using Autodesk.AutoCAD.Runtime;
using MeldaVel.interactive.input;
using RedactionManager.UI.CheckTable;

namespace MeldaVel
{
    public partial class FormGaojiaRange : Window
    {
        /// <summary>
        /// Rows of the interval detail table, one CRoadInfo per row, filled by Collect_Grid1Info
        /// and shown in Grid1. Because the field is static, its contents outlive any one window and
        /// are emptied by ClearData.
        /// </summary>
        public static ObservableCollection<CRoadInfo> listGaojia_MainInfo = new ObservableCollection<CRoadInfo>();
        /// <summary>
        /// Coordinate rows from the permanent land-use coordinate table, filled by
        /// GetOutsidePoints_SingleVp and shown in Grid2.
        /// </summary>
        public static ObservableCollection<CPointInfo> listGaojia_OutsidePointInfo = new ObservableCollection<CPointInfo>();
        /// <summary>
        /// Boundary points and station entries, filled by GetControlPoints and shown in Grid3.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listGaojia_ControlPointInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Filled by reference in Collect_DesignInfo. Unlike the three grid lists, ClearData leaves
        /// it untouched.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listUnderRange_DesignInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Taken from the projectName text box by both Button_Click and Button_output, so it holds
        /// whatever was typed at the most recent click.
        /// </summary>
        public static string sProjectName = "";

        
        #region 初始化相关代码
        /// <summary>
        /// Empties the contents of the grid-bound lists but keeps the same list objects, so the
        /// grids' DataContext bindings stay valid and the grids show empty at once.
        /// </summary>
        private void ClearData()
        {
            listGaojia_MainInfo.Clear();
            listGaojia_OutsidePointInfo.Clear();
            listGaojia_ControlPointInfo.Clear();
        }

        /// <summary>
        /// Guard for Button_output: returns true after showing a warning if any of the three grid
        /// lists is empty, and export goes ahead only when it returns false.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listGaojia_MainInfo.Count == 0 || listGaojia_OutsidePointInfo.Count == 0 || listGaojia_ControlPointInfo.Count == 0)
            {
                MessageBox.Show("【主要参数指标表】、【永久占地坐标表】、【分界点标注】这三个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }
        #endregion

        private List<XDBBoundLine> listLineAll = new List<XDBBoundLine>();
        /// <summary>
        /// Binds each grid to its static list and then clears the lists, so a new window starts
        /// with empty grids. It needs an active MDI document, because the plot style names come
        /// from that document's active layout.
        /// </summary>
        public FormGaojiaRange()
        {
            InitializeComponent();
            Grid1.DataContext = listGaojia_MainInfo;
            Grid2.DataContext = listGaojia_OutsidePointInfo;
            Grid3.DataContext = listGaojia_ControlPointInfo;
            ClearData();
            AcadApp.Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            // GetAcadDocument returns the COM document object. The cast to AcadDocument is what
            // gives access to ActiveLayout.GetPlotStyleTableNames.
            AcadDocument pAcadDoc = (AcadDocument)doc.GetAcadDocument();
            string[] styleNames = pAcadDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = styleNames;
            // Setting Text picks the matching entry if the table list contains it. Button_output
            // reads SelectedItem, so if no entry matches, the user has to choose one before
            // exporting.
            ComboStyleSheet.Text = "monochrome.ctb";
            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += MainWindow_Resize;
        }

        /// <summary>
        /// Sets the three stack panels to the window's Width on every size change. When the window
        /// is maximized, a fixed 1940 is used instead of this.Width.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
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
            AcadApp.Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            // Queues the LISP expression "(command ^C)" on the active document so that any command
            // left running in the drawing is cancelled once this window closes.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);

        }

        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        #region 通用操作
        /// <summary>
        /// Closes the window when Escape is pressed, hooked up in the constructor through KeyDown.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            bool isEscape = e.Key == Key.Escape;
            if (isEscape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }
        #endregion

       
        /// <summary>
        /// Each entry of strListContent is a column header. "名称" fills the name list and any other
        /// entry fills the height list. The method returns {name, height} for the row whose height
        /// sorts highest. It gives an empty list if a header cannot be found. It relies on the name
        /// and height columns having the same number of rows, in the same top-to-bottom order, so
        /// an index in one list points to the same row in the other.
        /// </summary>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            List<string> listName = new List<string>();
            List<string> listHeigth = new List<string>();
            foreach (string sItem in strListContent)
            {
                DBText textPos = GetTargerText(sTextLayer, strTable, sItem);
                if (textPos == null) return new List<string>();
                // With type 1, index 0 is the nearest line at or above the header and index 1 the
                // nearest at or below. With type 2, index 0 is the nearest line at or to the right
                // and index 1 at or to the left. Either entry can be null.
                List<Curve> curveHoriz = GetNearrestLine(sPLineLayer, textPos, 1);
                List<Curve> curveVert = GetNearrestLine(sPLineLayer, textPos, 2);
                //求交点pts
                Point3d ptStartRow = curveHoriz[1].GetClosestPointTo(curveVert[0].StartPoint, false);
                Point3d ptEndRow = curveHoriz[1].GetClosestPointTo(curveVert[1].StartPoint, false);
                Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] {
                ptStartRow,ptEndRow,curveVert[1].EndPoint,curveVert[0].EndPoint});
                //求表格中的数据
                if (sItem == "名称")
                    listName = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    listHeigth = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
            }
            // The sort is done on a copy so that listHeigth keeps its row order and stays aligned
            // with listName.
            List<string> listHeigthClone = new List<string>(listHeigth);
            listHeigthClone.Sort(delegate(string a, string b)
            {
                // Comparing b to a gives a descending order. For example, heights "12", "30.5",
                // "8" sort to "30.5", "12", "8".
                return MathKit.ToDoubleOrMin(b).CompareTo(MathKit.ToDoubleOrMin(a));
            });
            // IndexOf returns the first row with an equal string, so when two rows share the
            // highest value, the upper row is chosen. With the example above, iIndex is 1 and the
            // result is {listName[1], "30.5"}.
            int iIndex = listHeigth.IndexOf(listHeigthClone[0]);
            List<string> listBack = new List<string>() { listName[iIndex],
            listHeigth[iIndex]};
            return listBack;
        }

        /// <summary>
        /// Finds the table row that holds strContent, bounded by the nearest horizontal lines above
        /// and below the header. It collects PUB_TAB text inside that strip, sorted left to right,
        /// and returns the cell just after the label. For example, a strip holding "建筑面积" and
        /// "1200" with strContent "建筑面积" gives "1200". It returns "" if the header is missing.
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            DBText textPos = GetTargerText(sTextLayer, strTable, strContent);
            if (textPos == null) return "";
            List<Curve> curveHoriz = GetNearrestLine(sPLineLayer, textPos, 1);
            // The four corners form a simple quadrilateral only when both horizontal lines are
            // drawn in the same direction. Otherwise the polygon crosses itself.
            Point3dCollection ptsCrossing = new Point3dCollection(
                new Point3d[] {
                curveHoriz[0].StartPoint,
                curveHoriz[0].EndPoint,
                curveHoriz[1].EndPoint,
                curveHoriz[1].StartPoint});
            List<string> listAreaTable = GetTextInEdge("PUB_TAB", ptsCrossing, "X");
            return GetNextString(listAreaTable, strContent);
        }

        /// <summary>
        /// Looks at every TEXT entity in the drawing. The last text exactly equal to sOriginalText
        /// becomes the anchor, because later matches overwrite earlier ones. Every text equal to
        /// sTargerText is a candidate, and the candidate nearest the anchor is returned. It returns
        /// null when either text is absent.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> listTargerText = new List<DBText>();
            DBText textOriginal = null;
            DBText textTarger = null;
            //提取符合条件的文字
            Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[] {
                    new TypedValue((int)DxfCode.Start, "TEXT")
                };


            SelectionFilter pFilterType = new SelectionFilter(acTypValAr);
            PromptSelectionResult pSelRes = ed.SelectAll(pFilterType);
            if (pSelRes.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pSelRes.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    // The DxfCode.Start "TEXT" filter means every selected object is a DBText, so
                    // this cast holds for each id.
                    DBText dbTextWithTag = (DBText)obj;
                    if (dbTextWithTag.TextString == sOriginalText)
                        textOriginal = dbTextWithTag;
                    else if (dbTextWithTag.TextString == sTargerText)
                        listTargerText.Add(dbTextWithTag);
                }
            }
            if (listTargerText.Count == 0 || textOriginal == null) return null;
            // Seeding with the first candidate's distance, together with the <= test below,
            // ensures one candidate is always picked. On ties, the one later in selection order
            // wins.
            double distance = listTargerText[0].Position.DistanceTo(textOriginal.Position);
            //提取最近的文字
            foreach (DBText item in listTargerText)
            {
                if (item.Position.DistanceTo(textOriginal.Position) <= distance)
                {
                    textTarger = item;
                    distance = item.Position.DistanceTo(textOriginal.Position);
                }
            }
            return textTarger;
        }

        /// <summary>
        /// Selects LINE and LWPOLYLINE entities on sPLineLayer; the filter is an OR of two AND
        /// groups. For type 1 it keeps curves whose X span covers the text's X and finds the
        /// nearest start Y above and below the text. Type 2 does the same with X and Y swapped.
        /// Only StartPoint is compared, so the table lines are assumed to run parallel to the axes.
        /// Any other type returns two nulls.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve curveLeft = null;
            Curve curveRight = null;
            Editor ed = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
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
            SelectionFilter pFilterType = new SelectionFilter(acTypValAr);
            PromptSelectionResult pSelRes = ed.SelectAll(pFilterType);

            Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            //提取最近的线段
            if (pSelRes.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pSelRes.Value.GetObjectIds();
                using (Transaction pTran = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // The filter admits only lines and lightweight polylines, both of which
                        // derive from Curve, so the cast below is valid for each selected id.
                        Entity ent = (Entity)(pTran.GetObject(ids[i], OpenMode.ForRead, true));
                        if (ent == null)
                            continue;
                        Curve curve = (Curve)ent;
                        if(iType == 1)
                        {
                            if (curve.StartPoint.X < pText.Position.X && curve.EndPoint.X < pText.Position.X
                    || curve.StartPoint.X > pText.Position.X && curve.EndPoint.X > pText.Position.X)
                                continue;
                            // The first curve found on each side seeds the result, and the tests
                            // below replace it with any curve that is as close or closer. For
                            // example, with text at Y=100 and curves starting at 110, 105 and 90:
                            // 110 seeds the upper slot, 105 replaces it (5 ≤ 10), and 90 fills the
                            // lower slot.
                            if (curveLeft == null && curve.StartPoint.Y >= pText.Position.Y)
                                curveLeft = curve;
                            if (curveRight == null && curve.StartPoint.Y <= pText.Position.Y)
                                curveRight = curve;
                            // A curve starting exactly at the text's Y passes both seed tests, but
                            // this if/else sends it only to the upper slot when it comes to
                            // replacing.
                            if (curve.StartPoint.Y >= pText.Position.Y && curve.StartPoint.Y - pText.Position.Y <= curveLeft.StartPoint.Y - pText.Position.Y)
                            {
                                curveLeft = curve;
                            }
                            else if (curve.StartPoint.Y <= pText.Position.Y && pText.Position.Y - curve.StartPoint.Y <= pText.Position.Y - curveRight.StartPoint.Y)
                            {
                                curveRight = curve;

                            }
                        }
                        else if(iType==2)
                        {
                            if (curve.StartPoint.Y < pText.Position.Y && curve.EndPoint.Y < pText.Position.Y
                        || curve.StartPoint.Y > pText.Position.Y && curve.EndPoint.Y > pText.Position.Y)
                                continue;
                            if (curveLeft == null && curve.StartPoint.X >= pText.Position.X)
                                curveLeft = curve;
                            if (curveRight == null && curve.StartPoint.X <= pText.Position.X)
                                curveRight = curve;
                            if (curve.StartPoint.X >= pText.Position.X && curve.StartPoint.X - pText.Position.X <= curveLeft.StartPoint.X - pText.Position.X)
                            {
                                curveLeft = curve;
                            }
                            else if (curve.StartPoint.X <= pText.Position.X && pText.Position.X - curve.StartPoint.X <= pText.Position.X - curveRight.StartPoint.X)
                            {
                                curveRight = curve;

                            }

                        }
                    }
                    // Cloning makes copies that are not tied to the database, so callers can still
                    // read their points after this transaction is disposed.
                    curveLeft = curveLeft == null ? null : (Curve)curveLeft.Clone();
                    curveRight = curveRight == null ? null : (Curve)curveRight.Clone();
                }
            }
            return new List<Curve>() { curveLeft, curveRight };
        }

        /// <summary>
        /// Collects TEXT entities on sTextLayer that lie wholly inside the polygon. "X" sorts them
        /// left to right, "Y" sorts them top to bottom, and any other value keeps selection order.
        /// Like other window selections in AutoCAD, it works on what is shown in the current view.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> strBackList = new List<string>();
            List<DBText> listDBText= new List<DBText>();
            TypedValue[] acTypValAr = new TypedValue[] 
                {
                    new TypedValue((int)DxfCode.Start, "TEXT"),
                    new TypedValue((int)DxfCode.LayerName, sTextLayer)
                };
            SelectionFilter pFilterType = new SelectionFilter(acTypValAr);
            Editor ed = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult pSelRes = ed.SelectWindowPolygon(ptsCrossing, pFilterType);
            if (pSelRes.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pSelRes.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    DBText dbTextWithTag = (DBText)obj;
                    listDBText.Add(dbTextWithTag);
                }
            }
            if (strSortBy == "X")
            {
                listDBText.Sort(delegate(DBText a, DBText b)
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                listDBText.Sort(delegate(DBText a, DBText b)
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }
            foreach (DBText item in listDBText)
            {
                strBackList.Add(item.TextString);
            }
            return strBackList;
        }

        /// <summary>
        /// Returns the entry after the first occurrence of strText. For example, {"面积","1200","备注"}
        /// with "面积" gives "1200". It returns empty when the text is missing or is the last entry.
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int idx = listTextString.IndexOf(strText);
            if (idx > -1 && idx < listTextString.Count - 1)
            {
                return listTextString[idx + 1];
            }
            return string.Empty;
        }


        #region 通用模块
        /// <summary>
        /// Returns every TEXT entity on the named layer. The name goes into a selection filter, so
        /// wildcard patterns work; "*" matches every layer.
        /// </summary>
        public List<DBText> GetGridText(string sTextTitle)
        {
            List<DBText> listDBText = new List<DBText>();
            Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[] 
                {
                    new TypedValue((int)DxfCode.Start, "TEXT"),
                    new TypedValue((int)DxfCode.LayerName, sTextTitle)
                };

            SelectionFilter pFilterType = new SelectionFilter(acTypValAr);
            PromptSelectionResult pSelRes = ed.SelectAll(pFilterType);
            if (pSelRes.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pSelRes.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    DBText dbTextWithTag = (DBText)obj;
                    listDBText.Add(dbTextWithTag);
                }
            }
            return listDBText;
        }
        #endregion
        //信息处理
        public void Get_BuildingPosDescritiion()
        {
            // Looks on every layer for the first text containing the label "建设位置：" and returns
            // early if there is none.
            string strTextTitle = "*";
            List<DBText> listDBText = GetGridText(strTextTitle);
            DBText dtPosition = listDBText.Find(tt => tt.TextString.Contains("建设位置："));
            if (dtPosition == null) return;
            string strBuildPos = dtPosition.TextString;
        }

        /// <summary>
        /// Parses every interval detail table in the current layout. For each "区间长度" header it
        /// finds the rows below, then looks up the column headers for number, name, mileage,
        /// method, section width, bridge structure and total bridge area. It collects each column's
        /// text within the table's vertical band and adds one CRoadInfo per row. A missing column
        /// header skips that table, while a failed column range ends the whole method.
        /// </summary>
        public void Collect_Grid1Info()
        {
            string strTextTitle = "*";
            string strTextTitle2 = "*";
            string strLineTitle = "*";
            List<XDBBoundLine> listLineAll = new List<XDBBoundLine>();
            List<Line> listLine = CommonDeal.GetLineCommon(strLineTitle, LayoutManager.Current.CurrentLayout);
            List<Polyline> listPline = CommonDeal.GetPlines(false, strLineTitle,LayoutManager.Current.CurrentLayout);

            List<XDBBoundLine> lineLines = new List<XDBBoundLine>();
            List<XDBBoundLine> linePlines = new List<XDBBoundLine>();
            // Lines and polylines are converted to XDBBoundLine. Only those MathKit.IsLineHorizal
            // accepts are passed to GetLeftRightRange.
            CommonDeal.TransLine2XDBBoundLine(listLine, lineLines);
            CommonDeal.TransPLine2XDBBoundLine(listPline, linePlines);
            listLineAll.Clear();
            foreach (XDBBoundLine line in lineLines)
            {
                if (MathKit.IsLineHorizal(line))
                {
                    listLineAll.Add(line);
                }
            }
            foreach (XDBBoundLine line in linePlines)
            {
                if (MathKit.IsLineHorizal(line))
                {
                    listLineAll.Add(line);
                }
            }

            List<DBText> listDBText = CommonDeal.GetTextCommonByWindow(strTextTitle, LayoutManager.Current.CurrentLayout);
            List<DBText> listDBTextDetail = CommonDeal.GetTextCommonByWindow(strTextTitle2, LayoutManager.Current.CurrentLayout);
            //范围
            List<DBText> listRange = listDBTextDetail.FindAll(s => s.TextString.Contains("区间长度"));
            if (listRange == null)
                return;
            double dblXStart = 0;
            double dblXEnd = 0;
            double ydistStart = 0;
            double ydistEnd = 0;
            foreach (DBText dtRange in listRange)
            {
                // Row texts under the header. An empty result ends the whole method, including any
                // tables that were not yet processed.
                List<DBText> listRowTitle = CommonDeal.GetInteractText(dtRange, listDBTextDetail, 0);
                if (listRowTitle.Count == 0) return;
                // Vertical band of the table body. For example, a header bottom at Y=500 and a
                // last row bottom at Y=440 give a band from 499 down to 438.
                ydistStart = dtRange.Bounds.Value.MinPoint.Y - 1;
                ydistEnd = listRowTitle.Last().Bounds.Value.MinPoint.Y - 2;
                // Reference point 2 units above the header's insertion point, used to find the
                // nearest instance of each column header.
                Point3d ptLeftTop = new Point3d(dtRange.Position.X, dtRange.Position.Y+2, 0);
                DBText txtNum = CommonDeal.GetNearTextByPointNoYJudge(ptLeftTop, listDBTextDetail, "序号");
                if (txtNum == null)
                    continue;
                List<DBText> listNum = new List<DBText>();
                // dblXStart and dblXEnd are shared by reference across all columns. Each call
                // overwrites them before CollectTextInRange reads them, so the order of calls
                // matters.
                if (!CommonDeal.GetLeftRightRange(listLineAll,txtNum, ref dblXStart, ref dblXEnd, 40))
                    return;
                CommonDeal.CollectTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listDBTextDetail, listNum);

                DBText txtRecView1 = CommonDeal.GetNearTextByPointNoYJudge(ptLeftTop, listDBTextDetail, "区间名称");
                if (txtRecView1 == null)
                    continue;
                List<DBText> listRectangle1 = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listLineAll,txtRecView1, ref dblXStart, ref dblXEnd, 40))
                    return;
                CommonDeal.CollectTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listDBTextDetail, listRectangle1);

                DBText txtRecView2 = CommonDeal.GetNearTextByPointNoYJudge(ptLeftTop, listDBTextDetail, "区间里程");
                if (txtRecView2 == null)
                    continue;
                List<DBText> listRectangle2 = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listLineAll,txtRecView2, ref dblXStart, ref dblXEnd, 40))
                    return;
                CommonDeal.CollectTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listDBTextDetail, listRectangle2);

                DBText txtRecView3 = CommonDeal.GetNearTextByPointNoYJudge(ptLeftTop, listDBTextDetail, "工法");
                if (txtRecView3 == null)
                    continue;
                List<DBText> listRectangle3 = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listLineAll,txtRecView3, ref dblXStart, ref dblXEnd, 40))
                    return;
                CommonDeal.CollectTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listDBTextDetail, listRectangle3);

                DBText txtRecView4 = CommonDeal.GetNearTextByPointNoYJudge(ptLeftTop, listDBTextDetail, "断面宽度");
                if (txtRecView4 == null)
                    continue;
                List<DBText> listArea4 = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listLineAll,txtRecView4, ref dblXStart, ref dblXEnd, 40))
                    return;
                CommonDeal.CollectTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listDBTextDetail, listArea4);

                DBText txtRecView5 = CommonDeal.GetNearTextByPointNoYJudge(ptLeftTop, listDBTextDetail, "桥梁结构");
                if (txtRecView5 == null)
                    continue;
                List<DBText> listArea5 = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listLineAll,txtRecView5, ref dblXStart, ref dblXEnd, 40))
                    return;
                CommonDeal.CollectTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listDBTextDetail, listArea5);

                DBText txtRecView6 = CommonDeal.GetNearTextByPointNoYJudge(ptLeftTop, listDBTextDetail, "桥梁总面积");
                if (txtRecView6 == null)
                    continue;
                List<DBText> listArea6 = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listLineAll,txtRecView6, ref dblXStart, ref dblXEnd, 40))
                    return;
                CommonDeal.CollectTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listDBTextDetail, listArea6);

                List<DBText> listNumClone = new List<DBText>();
                foreach (DBText dbText in listRowTitle)
                    listNumClone.Add(dbText);
                //获取分界点:
                List<DBText> listTipAll = CommonDeal.GetTextCommon("规划审查_分界点", "");
                for (int i = 0; i < listNumClone.Count; i++)
                {
                    DBText dbItem = listNumClone[i];
                    // Row band is the text's bounds widened by 20% of its height on each side. For
                    // example, bounds from Y 100 to 103.5 (height 3.5) give a band from 99.3 to
                    // 104.2.
                    Point3d ptMin = dbItem.Bounds.Value.MinPoint;
                    Point3d ptMax = dbItem.Bounds.Value.MaxPoint;
                    double dblHeight = ptMax.Y - ptMin.Y;
                    double dMin = ptMin.Y - dblHeight * 0.2;
                    double dMax = ptMax.Y + dblHeight * 0.2;

                    string strTipAll = "";
                    // Every text in the name column is joined, whatever its row, which treats it
                    // as a merged cell. The method (name4) and total bridge area (name7) columns
                    // are handled the same way.
                    foreach (DBText txtTip in listRectangle1)
                    {
                        strTipAll += txtTip.TextString;
                    }
                    string sRectView = GetMergeCellInfo(dMin, dMax, listRectangle2);
                    // Uses only the first text of the mileage column, so every row of a table gets
                    // the same location.
                    Point3d ptLicengPos = GetLicengPosition(listRectangle2, listTipAll);
                    string sRecSktX = GetMergeCellInfo(dMin, dMax, listArea4);
                    string sRecSktY = "";
                    string sRecFj = GetMergeCellInfo(dMin, dMax, listArea5);
                    string sRecTotal2 = "";
                    foreach (DBText v in listRectangle3)
                    {
                        sRecSktY += v.TextString;
                    }
                    foreach (DBText v in listArea6)
                    {
                        sRecTotal2 += v.TextString;
                    }

                    // Index comes from the number column and name3 from the row-title texts, both
                    // limited to this row's band. ptlocation goes through GetNearViewPortAndTrans,
                    // which returns its input unchanged.
                    listGaojia_MainInfo.Add(new CRoadInfo
                    {
                        index = CommonDeal.Collect_CellInfo(dMin, dMax, listNum),
                        name1 = strTipAll,
                        name2 = sRectView,
                        name3 = CommonDeal.Collect_CellInfo(dMin, dMax, listRowTitle),
                        name4 = sRecSktY,
                        name5 = GetMergeCellInfo(dMin, dMax, listArea4),
                        name6 = sRecFj,
                        name7 = sRecTotal2,
                        ptlocation = MathKit.Trans2XYZPoint(GetNearViewPortAndTrans(ptLicengPos))
                    });
                }
            }
        }
        /// <summary>
        /// Joins, each followed by a space, the texts whose bounds midpoint, insertion point,
        /// bottom or top Y lies strictly inside (dMin, dMax). For example, with a band of
        /// 99.3–104.2, a text with bounds 98–101 is included through its top. A tall text with
        /// insertion at 90, bounds 90–120 and midpoint 105 is left out.
        /// </summary>
        public string GetMergeCellInfo(double dMin,double dMax, List<DBText> listText)
        {
            string strBack = "";
            int iCount = 0;
            foreach (DBText txtRow in listText)
            {
                Point3d ptMin = txtRow.Bounds.Value.MinPoint;
                Point3d ptMax = txtRow.Bounds.Value.MaxPoint;
                Point3d ptMit = MathKit.GetMidPoint3d(ptMin, ptMax);
                if (ptMit.Y > dMin &&ptMit.Y < dMax
                    ||txtRow.Position.Y > dMin &&
                    txtRow.Position.Y < dMax ||
                    ptMin.Y > dMin &&
                    ptMin.Y < dMax ||
                    ptMax.Y > dMin &&
                    ptMax.Y < dMax)
                {
                    string sCell = txtRow.TextString;
                    strBack += (sCell + " ");
                }
                iCount++;
            }
            return strBack;
        }
        /// <summary>
        /// Takes the first text, trims it and removes "~", so "  12+300~ " becomes "12+300". If the
        /// result contains "+", it returns the position of the first model text containing it.
        /// Otherwise, or when nothing matches, it returns (0,0,0), which cannot be told apart from
        /// a real origin.
        /// </summary>
        public Point3d GetLicengPosition(List<DBText> listText, List<DBText> listTextPosInModelSpace)
        {
            Point3d ptPos = new Point3d();
            if (listText.Count < 1)
                return ptPos;
            string strLiceng = listText.First().TextString;
            strLiceng = strLiceng.Trim();
            strLiceng = strLiceng.Replace("~", "");
            
            if (strLiceng.Contains("+"))
            {
                DBText dbRes = listTextPosInModelSpace.Find(s => s.TextString.Contains(strLiceng));
                if (dbRes != null)
                    ptPos = dbRes.Position;
            }
            return ptPos;
        }
        /// <summary>
        /// Returns true only when the list has a text containing "联络通道兼泵房".
        /// </summary>
        public bool GetBengfangPosition(List<DBText> listText, List<DBText> listTextPosInModelSpace)
        {
            Point3d ptPos = new Point3d();
            if (listText.Count < 1)
                return false;
            DBText dbRes = listText.Find(s => s.TextString.Contains("联络通道兼泵房"));
            if (dbRes == null)
                return false;
            return true;
        }
        public Point3d GetNearViewPortAndTrans(Point3d ptPos)
        {
            return ptPos;
        }
        /// <summary>
        /// Projects each model-space text into paper space through the viewport and keeps those
        /// whose projected point lies inside the viewport's bounds. Each one gets a square box
        /// whose half-size is CustomScale × text height; for example, scale 0.01 and height 250
        /// give 2.5. Handle is a new GUID on every call, so the same text gets different handles in
        /// different viewports.
        /// </summary>
        public List<MyDbText> GetMyDbTextByVPortWindow(List<DBText> listTextPos, Viewport vp)
        {
            List<MyDbText> listBack = new List<MyDbText>();
            //转换
            Point3d ptVPMin = vp.Bounds.Value.MinPoint;
            Point3d ptVPMax = vp.Bounds.Value.MaxPoint;

            foreach (DBText txtRow in listTextPos)
            {
                Point3d ptPos = CommonDeal.TransToLayout_3d(vp, txtRow.Position);
                if (ptPos.X < ptVPMin.X || ptPos.X > ptVPMax.X || 
                    ptPos.Y < ptVPMin.Y ||ptPos.Y > ptVPMax.Y)
                {
                    continue;
                }
                string value = Guid.NewGuid().ToString();
                double scale = vp.CustomScale;
                scale *= txtRow.Height;
                Point3d ptMin = new Point3d(ptPos.X - scale,ptPos.Y-scale,0);
                Point3d ptMax = new Point3d(ptPos.X + scale, ptPos.Y + scale, 0);
                listBack.Add(new MyDbText
                {
                    TextString = txtRow.TextString,
                    Height = txtRow.Height,
                    Position = ptPos,
                    PositionModel = txtRow.Position,
                    Handle = value,
                    MinPoint = ptMin,
                    MaxPoint = ptMax
                });
            }
            return listBack;
        }
        /// <summary>
        /// Keeps a line only when both projected endpoints fall inside the viewport's bounds, and
        /// returns the projected endpoints.
        /// </summary>
        public List<XDBBoundLine> GetXDBBoundLineByVPortWindow(List<XDBBoundLine> listTextPos, Viewport vp)
        {
            List<XDBBoundLine> listBack = new List<XDBBoundLine>();
            //转换
            Point3d ptVPMin = vp.Bounds.Value.MinPoint;
            Point3d ptVPMax = vp.Bounds.Value.MaxPoint;

            foreach (XDBBoundLine txtRow in listTextPos)
            {
                Point3d ptPosStart = CommonDeal.TransToLayout_3d(vp, MathKit.TransXDBXYZ2Point3d(txtRow.startPoint));
                if (ptPosStart.X < ptVPMin.X || ptPosStart.X > ptVPMax.X ||
                    ptPosStart.Y < ptVPMin.Y || ptPosStart.Y > ptVPMax.Y)
                {
                    continue;
                }
                Point3d ptPosEnd = CommonDeal.TransToLayout_3d(vp, MathKit.TransXDBXYZ2Point3d(txtRow.endPoint));
                if (ptPosEnd.X < ptVPMin.X || ptPosEnd.X > ptVPMax.X ||
                    ptPosEnd.Y < ptVPMin.Y || ptPosEnd.Y > ptVPMax.Y)
                {
                    continue;
                }
                double scale = ptPosStart.X - ptPosEnd.X;
                if (Math.Abs(scale) < 0.5)
                {
                    scale = 1;
                }
                listBack.Add(new XDBBoundLine
                {
                    startPoint = MathKit.Trans2XDBXYZ(ptPosStart),
                    endPoint = MathKit.Trans2XDBXYZ(ptPosEnd)
                });
            }
            return listBack;
        }
        /// <summary>
        /// Gathers all model-space text and lines once, then for each viewport projects them into
        /// paper space and parses the coordinate table visible through it. Viewports that show no
        /// text are skipped.
        /// </summary>
        public void GetOutsidePoints(List<Viewport> listVV)
        {
            string sTableLayerTitle = "*";
            List<DBText> listTextTitle = CommonDeal.GetTextCommon(sTableLayerTitle, "Model");
            List<DBText> listTab = listTextTitle.FindAll(s => s.TextString.Contains("永久占地坐标表"));
            // FindAll never gives null, so an empty result does not return here.
            if (listTab == null)
                return;
            string sTextContentLayerTitle = "*";
            List<DBText> listTextContent = CommonDeal.GetTextCommon(sTextContentLayerTitle, "Model");
            List<XDBBoundLine> listLineAll = new List<XDBBoundLine>();
            string strLineLayer = "*";
            List<Line> listLineTemp2 = CommonDeal.
                GetLineCommon(strLineLayer, "Model");
            List<Polyline> listLineTemp4 = CommonDeal.
                GetPlines(false, strLineLayer, "Model");
            List<XDBBoundLine> listLineTemp1 = new List<XDBBoundLine>();
            List<XDBBoundLine> listLineTemp3 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLineTemp2, listLineTemp1);
            CommonDeal.TransPLine2XDBBoundLine(listLineTemp4, listLineTemp3);
            foreach (XDBBoundLine line in listLineTemp1)
            {
                listLineAll.Add(line);
            }
            foreach (XDBBoundLine line in listLineTemp3)
            {
                listLineAll.Add(line);
            }

            foreach (Viewport vp in listVV)
            {
                List<MyDbText> listTextPos = GetMyDbTextByVPortWindow(listTextContent, vp);
                if (listTextPos.Count == 0)
                    continue;
                List<XDBBoundLine> listLine = GetXDBBoundLineByVPortWindow(listLineAll, vp);

                GetOutsidePoints_SingleVp(vp, listTextContent, listTextPos, listLine);
            }
        }
        /// <summary>
        /// Parses the coordinate tables seen through one viewport. Each "点号" header is handled left
        /// to right, together with its nearest "X" and "Y" headers. The rows are found below the
        /// point-number header, and each column's values are collected within the table band. Every
        /// row is added to listGaojia_OutsidePointInfo. A missing X or Y header skips that table,
        /// while an empty row list or a failed column range ends the method for this viewport.
        /// </summary>
        public void GetOutsidePoints_SingleVp(Viewport vp, List<DBText> listTextTitle,
            List<MyDbText> listTextPos, List<XDBBoundLine> listLineAll)
        {
            //范围
            double dblXStart = 0;
            double dblXEnd = 0;
            double ydistStart = 0;
            double ydistEnd = 0;
            DBText txtTab = listTextTitle.Find(s => s.TextString.Contains("永久占地坐标表"));
            if (txtTab == null)
                return;
            List<MyDbText> listNumText = listTextPos.FindAll(s => s.TextString.Contains("点号"));
            if (listNumText == null)
                return;
            // With no "点号" header, a message is written to the command line and nothing is added
            // for this viewport.
            if (listNumText.Count == 0)
            {
                Editor ed = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                ed.WriteMessage("无法查找定位表头【点号】。\n");
            }
            else
            {
                listNumText.Sort(
                    delegate(MyDbText t1, MyDbText t2)
                    {
                        return t1.Position.X.CompareTo(t2.Position.X);
                    }
                    );
                foreach (MyDbText txtNum in listNumText)
                {
                    Point3d ptLeftTop = txtNum.Position;
                    MyDbText txtPosX = CommonDeal.GetFixMatch(ptLeftTop, listTextPos, "X");//轴X
                    if (txtPosX == null)
                        continue;
                    MyDbText txtPosY = CommonDeal.GetFixMatch(ptLeftTop, listTextPos, "Y");//轴Y
                    if (txtPosY == null)
                        continue;
                    List<MyDbText> listNum = CommonDeal.GetInteractMyDbText(txtNum, listTextPos);
                    if (listNum.Count == 0)
                        return;
                    // Table band runs from 1 unit below the header's insertion point down to 1
                    // unit below the lowest row text's box.
                    ydistStart = txtNum.Position.Y - 1;
                    ydistEnd = listNum.Last().MinPoint.Y - 1;
                    //获取X具体数值
                    List<MyDbText> listNumX = new List<MyDbText>();
                    // As in Collect_Grid1Info, dblXStart and dblXEnd are overwritten by each range
                    // lookup just before the matching collection reads them.
                    if (!CommonDeal.GetLeftRightRange_MyDbText(listLineAll, txtPosX.Position, ref dblXStart, ref dblXEnd, 40))
                        return;
                    CommonDeal.CollectMyDbTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listTextPos, listNumX);
                    //获取Y具体数值
                    List<MyDbText> listNumY = new List<MyDbText>();
                    if (!CommonDeal.GetLeftRightRange_MyDbText(listLineAll, txtPosY.Position, ref dblXStart, ref dblXEnd, 40))
                        return;
                    CommonDeal.CollectMyDbTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listTextPos, listNumY);

                    #region 补丁
                    //bug补丁--如果识别到的数值中有缺失，则需要补全
                    if(listNum.Count < listNumX.Count)
                    {
                        //重新收集所有文字点
                        List<MyDbText> listRecollect = new List<MyDbText>();
                        // When fewer point numbers than X values were found, the point-number
                        // column is collected again over the same band. The results are appended
                        // and the list is re-sorted so rows still run top to bottom.
                        if (!CommonDeal.GetLeftRightRange_MyDbText(listLineAll, txtNum.Position, ref dblXStart, ref dblXEnd, 40))
                            return;
                        CommonDeal.CollectMyDbTextInRange(dblXStart, dblXEnd, ydistStart, ydistEnd, listTextPos, listRecollect);
                        listNum.AddRange(listRecollect);
                        listNum.Sort(
                            delegate(MyDbText x, MyDbText y)
                            {
                                // Negating the ascending Y comparison gives descending Y, so the
                                // top row comes first.
                                return -x.Position.Y.CompareTo(y.Position.Y);
                            }
                            );
                    } 
                    //补丁结束
                    #endregion
                    
                    List<string> listResult = new List<string>();
                    List<CPointInfo> listPointInfo = new List<CPointInfo>();
                    //按照序号的Y坐标提取其他数据：X、Y
                    List<MyDbText> listNumCopy = new List<MyDbText>();
                    foreach (MyDbText item in listNum)
                        listNumCopy.Add(item);
                    foreach (MyDbText dbItem in listNumCopy)
                    {
                        Point3d ptMin = dbItem.MinPoint;
                        Point3d ptMax = dbItem.MaxPoint;
                        double dblHeight = ptMax.Y - ptMin.Y;
                        // Same 20%-of-height row band as in Collect_Grid1Info, used to match the
                        // number, X and Y cells of one row.
                        double dMin = ptMin.Y - dblHeight * 0.2;
                        double dMax = ptMax.Y + dblHeight * 0.2;
                        Point3d vptLic = new Point3d();
                        string sNum = CommonDeal.Collect_CellInfo_MyDbText(dMin, dMax, listNum);
                        string sX = CommonDeal.Collect_CellInfo_MyDbText(dMin, dMax, listNumX);
                        string sY = CommonDeal.Collect_CellInfo_MyDbText(dMin, dMax, listNumY);
                        try
                        {
                            // The Y column value becomes the point's X and the X column value its
                            // Y. If parsing fails, for example on an empty or merged cell, vptLic
                            // stays at (0,0,0) and the row is still added.
                            Point3d ptWorldPos = new Point3d(Convert.ToDouble(sY), Convert.ToDouble(sX), 0);
                            vptLic = CommonDeal.TransToLayout_3d(vp, ptWorldPos);
                        }
                        catch (System.Exception)
                        {
                            dblHeight = 0;
                        }
                        listPointInfo.Add(new CPointInfo
                        {
                            Num = sNum,
                            XPos = sX,
                            YPos = sY,
                            location = MathKit.Trans2XYZPoint(vptLic)
                        });
                    }
                    foreach (CPointInfo info in listPointInfo)
                        listGaojia_OutsidePointInfo.Add(info);
                }
            }
        }

        /// <summary>
        /// Walks downward from a header to collect the texts under it, one per step. The probe is a
        /// segment across the header's box, from top-left (moved left by dblXStart) to
        /// bottom-right, shifted down 1.2 × text height each step. The first text whose bounds
        /// diagonal crosses it is taken and removed from listTextPos, so the caller's list is
        /// changed. Four steps in a row with no hit end the search; with height 3, that is 14.4
        /// units below the last hit.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblXStart)
        {
            Point3d ptMinNum = textNum.Bounds.Value.MinPoint;
            Point3d ptMaxNum = textNum.Bounds.Value.MaxPoint;
            double dHeight = (ptMaxNum.Y - ptMinNum.Y) * 1.2;
            ptMaxNum = new Point3d(ptMaxNum.X, ptMinNum.Y, 0);
            ptMinNum = new Point3d(ptMinNum.X - dblXStart, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d ptMitNum = MathKit.GetMidPoint3d(ptMinNum, ptMaxNum);
            List<DBText> listDBTexts = new List<DBText>();
            int iLine = 0;
            //逐行扩张
            for (int i = 1; i < 10000; i++)
            {
                ptMinNum -= Vector3d.YAxis * dHeight;
                ptMaxNum -= Vector3d.YAxis * dHeight;
                XDBBoundLine lineRow = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMinNum, ptMaxNum);
                iLine++;
                int utilJudge = 0;
                //开始下一行的判断
                foreach (var item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;
                    // Table title text is skipped so it is never taken as a row.
                    if (item.TextString.Contains("车辆段经济技术指标表"))
                    {
                        continue;
                    }
                    Point3d ptMinItem = item.Bounds.Value.MinPoint;
                    Point3d ptMaxItem = item.Bounds.Value.MaxPoint;
                    ptMinItem = new Point3d(ptMinItem.X, ptMinItem.Y, 0);
                    ptMaxItem = new Point3d(ptMaxItem.X, ptMaxItem.Y, 0);
                    XDBBoundLine lineRecItem = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMinItem, ptMaxItem);

                    XDBXYZ pt1 = new XDBXYZ();
                    bool isMid = GeolibAdapter.CGeo.linelineInterPoint(lineRow, lineRecItem, pt1);
                    if (isMid)
                    {
                        var listDBTextsTemp = listDBTexts.Where(
                             x => x.Handle == item.Handle).FirstOrDefault();
                        if (listDBTextsTemp == null)
                        {
                            listDBTexts.Add(item);
                            utilJudge++;
                            iLine = 0;
                            //防止覆盖
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                }
                if (utilJudge == 0 && iLine == 4)
                {
                    break;
                }
            }
            return listDBTexts;
        }

        public void Collect_DesignInfo()
        {
            string strRectangleLayer = "*";
            string strTextTitle = "*";
            // Passes the design standard table title "设计标准表" to CommonDeal, which fills
            // listUnderRange_DesignInfo by reference.
            CommonDeal.Collect_DesignInfo(strRectangleLayer, strTextTitle, "设计标准表",ref listUnderRange_DesignInfo);
        }

        /// <summary>
        /// Reads text on layer "规划审查_分界点标注". If none is found, it writes a message and returns. The
        /// parser is chosen by the first text only: if it contains both "X" and "Y",
        /// GetControlPoints1 is used, otherwise GetControlPoints2. The parsed points and then every
        /// text containing "+" are added in one running sequence. For example, two points become
        /// 分界点1 and 分界点2 with index 1 and 2, and one station text follows with index 3.
        /// </summary>
        public void GetControlPoints()
        {
            string sControlPointLayerTitle = "规划审查_分界点标注";
            List<DBText> listTextTitle = CommonDeal.GetTextCommon(sControlPointLayerTitle, "");
            if (listTextTitle == null || listTextTitle.Count == 0)
            {
                Editor ed = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                ed.WriteMessage("从图层【" + sControlPointLayerTitle + "】无法筛查到任何文字构件。\n");
                return;
            }
            List<CPointInfo> listPointInfo = null;
            string strText = listTextTitle.First().TextString;
            if (strText.Contains("X") && strText.Contains("Y"))
            {
                //输出以前格式
                CommonDeal.GetControlPoints1(listTextTitle, out listPointInfo);
                
            }
            else
            {
                //输出底部连在一起格式
                CommonDeal.GetControlPoints2(listTextTitle, out listPointInfo);
            }
            foreach (CPointInfo info in listPointInfo)
            {
                // Count + 1 is read before the Add, so Num matches the index the new entry
                // receives.
                info.Num = (listGaojia_ControlPointInfo.Count + 1).ToString();
                listGaojia_ControlPointInfo.Add(new CCoutInfo
                {
                    index = listGaojia_ControlPointInfo.Count + 1,
                    name = string.Format("分界点{0}", listGaojia_ControlPointInfo.Count + 1),
                    content = "(" + info.XPos + "," + info.YPos + ")",
                    location = info.location
                });
            }
            //处理车站下：规划审查_分界点_车站
            List<DBText> listStation = listTextTitle.FindAll(s => s.TextString.Contains("+"));
            // FindAll never gives null. An empty result just adds no station entries.
            if (listStation == null)
                return;
            foreach (DBText dbText in listStation)
            {
                listGaojia_ControlPointInfo.Add(new CCoutInfo
                {
                    index = listGaojia_ControlPointInfo.Count + 1,
                    name = CommonDeal.GetControlStubInfo(dbText, listTextTitle, 20) ?? "",
                    content = dbText.TextString ?? "",
                    location = MathKit.Trans2XYZPoint(dbText.Position)
                });
            }
        }
        #region 事件处理
        /// <summary>
        /// Hides the window while the user picks entities in the drawing and marks all three
        /// statuses red as not extracted. If the pick is cancelled, the window is shown again and
        /// nothing runs. The three lists are cleared before any extraction, so a failed run leaves
        /// them empty rather than holding old data.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            Color color = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(color);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(color);
            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(color);
            sProjectName = projectName.Text;
            ClearData();

            Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (!CommonDeal.GetEntityByWindow())
            {
                Show();
                return;
            }
            //输出登图文件
            try
            {
                string strFileTemp = @"登图文件.dwg";
                // The export file goes into the folder OutputBdbManager gives for this profession
                // type. A failure is only reported, and extraction still continues.
                strFileTemp = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Railway_HighLevelRange) + strFileTemp;
                CommonDeal.ExportEntityByLayer( "规划审查_区间轮廓", strFileTemp);
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage("捕捉到导出登图的异常：" + ex.Message + "\n");
            }
            
            Show();
            // The extractors open objects through ObjectId.GetObject, which needs a top
            // transaction. This one wraps all of them and is committed even when one of them
            // fails.
            using (Transaction CommandTransaction = db.TransactionManager.StartTransaction())
            {
                List<Viewport> listVport = new List<Viewport>();
                CommonDeal.GetViewPortOfBigArea(db, ref listVport);
                // An exception stops the steps that come after it. Lists that were already filled
                // keep their data, so the status colours below show which steps produced rows.
                try
                {
                    Get_BuildingPosDescritiion();       //项目描述
                    Collect_Grid1Info();                //列表：区间明细表
                    GetOutsidePoints(listVport);      //列表：分界点坐标
                    GetControlPoints();                 //列表：分界点信息
                }
                catch (System.Exception ex)
                {
                    doc.Editor.WriteMessage("\n捕捉到异常：");
                    doc.Editor.WriteMessage(ex.Message);
                }
                CommandTransaction.Commit();
            }
            // Each list with rows turns its status green, and empty lists stay red.
            color = Color.FromRgb(0, 255, 0);
            if (listGaojia_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color);
            }
            if (listGaojia_OutsidePointInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color);
            }
            if (listGaojia_ControlPointInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(color);
            }
        }
        /// <summary>
        /// Requires a project name, data in all three lists and a selected plot style. It then
        /// builds a fresh TotalData for the project and opens the self-check dialog modally. The
        /// export runs only if the dialog's IsExport is set.
        /// </summary>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (IsHaveNullDatas())
                return;
            // The selected style is stored in the static CommonDeal.m_StyleSheet and passed to the
            // export call below.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_HignLevel();
            TotalData totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            SelfCheck_Gaojia sck = SelfCheck_Gaojia.GetInstance(totalData);
            sck.WindowState = WindowState.Normal;
            sck.ShowDialog();
            if (sck.IsExport)
            {

                OutputBdbManager.exportbdbByType(BdbProfessionType.e_Railway_HighLevelRange,true,"","", CommonDeal.m_StyleSheet);
            }
        }
        #endregion
    }
}
