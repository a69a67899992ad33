/*
 * Runs inside AutoCAD as a WPF window that reads tables drawn as text and lines in the current
 * layout and fills static observable collections, three of them bound to grids on the window. The
 * extract button hides the window, calls CommonDeal.GetEntityByWindow and stops if it returns
 * false, and exports one layer to a drawing file. It then picks a viewport and, inside one
 * transaction, runs the collectors in a fixed order. Collect_Grid1Info must run before
 * GetOutsidePoints, because it fills g_groupedLines, which GetOutsidePoints reads. The output
 * button checks the collected data, shows a self-check dialog, and exports only if that dialog
 * reports IsExport.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using AutoCAD;
using MeldaVel.interactive.input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.ApplicationServices;
using Exception = System.Exception;
using CurveModelHelperTrans;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using GeolibAdapter;

namespace MeldaVel
{
    /// <summary>
    /// FormUnderRange.xaml 的交互逻辑
    /// </summary>
    public partial class FormUnderRange : Window
    {
        #region
        /// <summary>
        /// Project name shared across instances; it is read from the projectName text box on both
        /// extract and output.
        /// </summary>
        public static string sProjectName;
        /// <summary>
        /// The collections are static, so every instance of the window shares them. The constructor
        /// binds the first three to Grid1–Grid3; DesignInfo is filled by Collect_DesignInfo but not
        /// bound to a grid here.
        /// </summary>
        public static ObservableCollection<CRoadInfo> listUnderRange_MainInfo = new ObservableCollection<CRoadInfo>();
        public  static ObservableCollection<CPointInfo> listUnderRange_OutsidePointInfo = new ObservableCollection<CPointInfo>();
        public static ObservableCollection<CCoutInfo> listUnderRange_ControlPointInfo = new ObservableCollection<CCoutInfo>();
        public static ObservableCollection<CCoutInfo> listUnderRange_DesignInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Empties all four shared collections. It runs in the constructor and at the start of
        /// every extraction, so rows from earlier runs never pile up; the bound grids refresh
        /// through the collection change events.
        /// </summary>
        private void ClearData()
        {
            listUnderRange_MainInfo.Clear();
            listUnderRange_OutsidePointInfo.Clear();
            listUnderRange_ControlPointInfo.Clear();
            listUnderRange_DesignInfo.Clear();
        }

  
        /// <summary>
        /// Returns true and shows a warning when any of the main, outline-point or control-point
        /// tables is empty. The design-info table is not checked, so it may be empty at export.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listUnderRange_MainInfo.Count == 0 || listUnderRange_OutsidePointInfo.Count==0||listUnderRange_ControlPointInfo.Count==0)
            {
                System.Windows.MessageBox.Show("【主要参数指标表】、【结构外轮廓坐标表】、【分界点标注】这三个表必须都有数据才可以导出！","提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Line groups built by Collect_Grid1Info and reused by GetOutsidePoints to find the grid
        /// around the coordinate table title. If Collect_Grid1Info returns before regrouping, this
        /// keeps its previous value, which starts as an empty list.
        /// </summary>
        List<List<XDBBoundLine>> g_groupedLines = new List<List<XDBBoundLine>>();
        List<XDBBoundLine> listLineAll = new List<XDBBoundLine>();
        // 视口最终的图纸位置
        Viewport m_Viewport = null;
        /// <summary>
        /// Binds the grids and clears old data. It fills the plot-style combo from the active
        /// layout's plot style table names, got through the COM AcadDocument, and wires
        /// Escape-to-close and resize handling. An active document must exist when the window is
        /// created.
        /// </summary>
        public FormUnderRange()
        {
            InitializeComponent();
            Grid1.DataContext = listUnderRange_MainInfo;
            Grid2.DataContext = listUnderRange_OutsidePointInfo;
            Grid3.DataContext = listUnderRange_ControlPointInfo;
            ClearData();
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AcadDocument acDoc = (AcadDocument)doc.GetAcadDocument();
            string[] array = acDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = array;
            // Button_output reads SelectedItem, not Text, so export is refused unless an item is
            // actually selected in this combo.
            ComboStyleSheet.Text = "monochrome.ctb";
            this.KeyDown += SignatureWindow_KeyDown;
            this.SizeChanged += MainWindow_Resize;
        }
        /// <summary>
        /// 检测主窗口是否被缩放，如果有则，同步缩放子窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void MainWindow_Resize(object sender, EventArgs e)
        {
            // The three stacks follow the window width. When the window is maximized they are set
            // to a fixed 1940 instead.
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;

            //最大化和还原时进行自适应调整。
            if (this.WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
                stack3.Width = 1940;
            }
        }

        #endregion

        #region 对话框的按钮的响应事件     
        /// <summary>
        /// 对话框关闭后，发送中断命令
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // After the window closes, a cancel sequence is queued to the command line so any
            // pending prompt started from this window ends. The string is echoed and the document
            // is activated first.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
      

        }

        /// <summary>
        /// Escape closes the window, which in turn raises Window_Closed and its cancel command.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }
        /// <summary>
        /// 获取最高的建筑物界限
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strListContent"></param>
        /// <param name="sTextLayer"></param>
        /// <param name="sPLineLayer"></param>
        /// <returns></returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // Processes each header label in strListContent. For each, it finds the header nearest
            // the table title, finds the lines above and below it (iType 1) and left and right of
            // it (iType 2), and reads PUB_TAB text inside that column from top to bottom. The "名称"
            // column becomes the names and any other column the heights. If a header is not found,
            // it returns an empty list.
            List<string> listName = new List<string>();
            List<string> listHeight = new List<string>();

            foreach (string strContent in strListContent)
            {
                var textTitle = GetTargerText(sTextLayer, strTable, strContent);
                if (textTitle == null)
                    return new List<string>();
                //计算出长度和宽度的边界，水平方向是长度，竖直方向是宽度；因为长度方向上的文字比较少，所以只需要寻找外边界的两条线
                List<Curve> listBoundPl = GetNearrestLine(sPLineLayer, textTitle, 1);
                List<Curve> listLine = GetNearrestLine(sPLineLayer, textTitle, 2);
                // Projects the start points of the left and right lines onto the lower boundary
                // line. Those two points, plus the end points of the right and left lines, form
                // the four-corner polygon of the column below the header.
                var pt11 = listBoundPl[1].GetClosestPointTo(listLine[0].StartPoint, false);
                var pt12 = listBoundPl[1].GetClosestPointTo(listLine[1].StartPoint, false);
                Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { pt11, pt12,listLine[1].EndPoint,listLine[0].EndPoint });

                if ("名称" == strContent)
                    listName = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    listHeight = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
            }

            // The sort runs on a copy so listHeight keeps drawing order and stays aligned index by
            // index with listName. For example, heights ["12.5","30","8"] sort to "30" first,
            // IndexOf gives 1, and the method returns [listName[1], "30"]. Any height that is not
            // a number makes double.Parse throw.
            List<string> copyList = new List<string>(listHeight);
            copyList.Sort((a, b) => { return double.Parse(b).CompareTo(double.Parse(a)); });
            int iHeightIndex = listHeight.IndexOf(copyList[0]);
            List<string> ret = new List<string>() { listName[iHeightIndex], listHeight[iHeightIndex] };
            return ret;
        }

            /// <summary>
            /// 获取位置表中的建筑物区域位置
            /// </summary>
            /// <param name="strTable"></param>
            /// <param name="strContent"></param>
            /// <param name="sTextLayer"></param>
            /// <param name="sPLineLayer"></param>
            /// <returns></returns>
            public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Takes the lines above and below the header, reads PUB_TAB text between them from
            // left to right, and returns the text right after strContent. It returns "" when the
            // header is missing or the label is the last text in the row.
            var textTitle = GetTargerText(sTextLayer, strTable, strContent);
            if (textTitle == null)
                return "";
            //计算出长度和宽度的边界，水平方向是长度，竖直方向是宽度；因为长度方向上的文字比较少，所以只需要寻找外边界的两条线
            List<Curve> listBoundPl = GetNearrestLine(sPLineLayer, textTitle, 1);
            // Goes start and end of the first line, then end and start of the second, so the
            // polygon does not cross itself when both lines are drawn in the same direction.
            Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { listBoundPl[0].StartPoint, listBoundPl[0].EndPoint,listBoundPl[1].EndPoint,listBoundPl[1].StartPoint });
            List<string> listTextInEdge = GetTextInEdge("PUB_TAB", ptsCrossing, "X");
            return GetNextString(listTextInEdge, strContent);
        }
        /// <summary>
        /// 获得模型空间下两个相近的文字
        /// </summary>
        /// <param name="sTextLayer"></param>
        /// <param name="sOriginalText"></param>
        /// <param name="sTargerText"></param>
        /// <returns></returns>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Selects every TEXT entity in the drawing. The last text equal to sOriginalText is
            // the anchor; among texts equal to sTargerText it returns the one whose insertion
            // point is closest to the anchor. It returns null when either is missing.
            // ObjectId.GetObject needs an already open top transaction, such as the one in
            // Button_Click.
            List<DBText> listText = new List<DBText>();
            DBText pTextOriginal = null;
            DBText pTextTarger= null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] values = new TypedValue[]
            {
                new TypedValue(0, "TEXT"),
            };
            SelectionFilter sf = new SelectionFilter(values);
            PromptSelectionResult result = editor.SelectAll(sf);
            if (result.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] array = result.Value.GetObjectIds();
                for (int i = 0; i < array.Length; i++)
                {
                    DBObject Object = array[i].GetObject(OpenMode.ForRead);//打开实体实例
                    if (Object == null)
                        continue;
                    DBText pText = Object as DBText;
                    if (pText.TextString == sOriginalText)
                        pTextOriginal = pText;
                    else if (pText.TextString == sTargerText)
                        listText.Add(pText);
                }
            }
            if (listText.Count == 0 || pTextOriginal == null)
                return null;
            // Seeds the minimum with the first candidate. Because the test below uses <=, a tie
            // goes to the later candidate in selection order.
            double dMinDistance = listText[0].Position.DistanceTo(pTextOriginal.Position);
            foreach (var temp in listText)
            {
                if (temp.Position.DistanceTo(pTextOriginal.Position) <= dMinDistance)
                {
                    pTextTarger = temp;
                    dMinDistance = temp.Position.DistanceTo(pTextOriginal.Position);
                }
            }
            return pTextTarger;
        }
        /// <summary>
        /// 获取文字相邻的两条线，iType为1时获取上下的线，为2时获取左右的线
        /// </summary>
        /// <param name="sPLineLayer"></param>
        /// <param name="pText"></param>
        /// <param name="iType"></param>
        /// <returns></returns>
        public  List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Selects lines and lightweight polylines on the layer. For iType 1 it keeps curves
            // whose X span covers the text and returns the nearest curve at or above the text and
            // the nearest at or below it, as [above, below]. iType 2 does the same in X and
            // returns [right, left]. A slot stays null if nothing qualifies.
            Curve ptStart = null;
            Curve pitEnd = null;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Operator, "<or"),
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Start,"LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                new TypedValue((int)DxfCode.Operator, "and>"),
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Start,"LINE"),
                new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                new TypedValue((int)DxfCode.Operator, "and>"),
                new TypedValue((int)DxfCode.Operator, "or>")
            };
            SelectionFilter sf = new SelectionFilter(values);
            PromptSelectionResult result = editor.SelectAll(sf);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (result.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] array = result.Value.GetObjectIds();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        // Opens the entity for read, allowing erased objects. The transaction is
                        // never committed, since nothing is changed.
                        Entity ent = trans.GetObject(array[i], OpenMode.ForRead, true) as Entity;
                        if (ent == null)
                            continue;
                        Curve curve = ent as Curve;
                        if (iType == 1)
                        {
                            // Comparisons use only StartPoint Y (or X for iType 2). Distance is
                            // therefore right only for straight horizontal (or vertical)
                            // boundaries. For example, with the text at Y=100 and lines starting
                            // at 110, 105 and 90, the result is [105, 90].
                            if ((curve.StartPoint.X < pText.Position.X && curve.EndPoint.X < pText.Position.X)
                                || (curve.StartPoint.X > pText.Position.X && curve.EndPoint.X > pText.Position.X))
                                continue;
                            // The first qualifying curve on each side seeds ptStart or pitEnd, so
                            // the nearer-than comparison below always has a reference.
                            if (ptStart == null && curve.StartPoint.Y >= pText.Position.Y)
                                ptStart = curve;
                            if (pitEnd == null && curve.StartPoint.Y <= pText.Position.Y)
                                pitEnd = curve;
                            // A curve at exactly the text's Y passes the first branch. The else-if
                            // then keeps it from also replacing the lower candidate on that pass.
                            if (curve.StartPoint.Y >= pText.Position.Y && curve.StartPoint.Y - pText.Position.Y <= ptStart.StartPoint.Y - pText.Position.Y)
                            {
                                ptStart = curve;
                            }
                            else if (curve.StartPoint.Y <= pText.Position.Y && pText.Position.Y - curve.StartPoint.Y <= pText.Position.Y - pitEnd.StartPoint.Y)
                            {
                                pitEnd = curve;
                            }
                        }
                        else if (iType == 2)
                        {
                            // Same filtering as iType 1, with the axes swapped: the curve must
                            // span the text's Y, and nearness is measured in X.
                            if ((curve.StartPoint.Y < pText.Position.Y && curve.EndPoint.Y < pText.Position.Y)
                                ||curve.StartPoint.Y > pText.Position.Y && curve.EndPoint.Y > pText.Position.Y)
                                continue;
                            if (ptStart == null && curve.StartPoint.X >= pText.Position.X)
                                ptStart = curve;
                            if (pitEnd == null && curve.StartPoint.X <= pText.Position.X)
                                pitEnd = curve;
                            if (curve.StartPoint.X >= pText.Position.X && curve.StartPoint.X - pText.Position.X <= ptStart.StartPoint.X - pText.Position.X)
                            {
                                ptStart = curve;
                            }
                            else if (curve.StartPoint.X <= pText.Position.X && pText.Position.X - curve.StartPoint.X <= pText.Position.X - pitEnd.StartPoint.X)
                            {
                                pitEnd = curve;
                            }
                        }
                    }

                }
            }
            return new List<Curve>() { ptStart, pitEnd };
        }
        /// <summary>
        /// 获取多段线内部的文字位置
        /// </summary>
        /// <param name="sTextLayer"></param>
        /// <param name="ptsCrossing"></param>
        /// <param name="strSortBy"></param>
        /// <returns></returns>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing,  string strSortBy = "X")
        {
            // Selects TEXT on sTextLayer with a window polygon, so only text inside the polygon is
            // picked. "X" sorts left to right, "Y" sorts top to bottom, and any other value keeps
            // selection order. It returns just the strings.
            List<string> listText = new List<string>();
            List<DBText> listLines = new List<DBText>();
            TypedValue[] values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start,"TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextLayer)
            };
            SelectionFilter sf = new SelectionFilter(values);
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult result = editor.SelectWindowPolygon(ptsCrossing, sf);
            if (result.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] ids = result.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; ++i)
                {
                    DBObject pObject = ids[i].GetObject(OpenMode.ForRead);//打开实体实例
                    if (pObject == null)
                        continue;
                    DBText pText = pObject as DBText;
                    listLines.Add(pText);
                }
            }
            if (strSortBy == "X")
            {
                listLines.Sort(delegate (DBText a, DBText b) { return a.Position.X.CompareTo(b.Position.X); });
            }
            else if (strSortBy == "Y")
            {
                // b is compared before a, so higher Y comes first, which gives the top-down
                // reading order of a column.
                listLines.Sort(delegate (DBText a, DBText b) { return b.Position.Y.CompareTo(a.Position.Y); });
            }

            foreach (DBText line in listLines)
            {
                listText.Add((line as DBText).TextString);
            }
            return listText;
        }
        /// <summary>
        /// 获取字符串的下一个标注文字
        /// </summary>
        /// <param name="listTextString"></param>
        /// <param name="strText"></param>
        /// <returns></returns>
        public  string GetNextString(List<string> listTextString, string strText)
        {
            // Uses the first occurrence. For example, ["位置","A区","B"] with "位置" returns "A区". A
            // missing label, or one in the last slot, returns string.Empty.
            int iIndex = listTextString.IndexOf(strText);
            if (iIndex > -1 && iIndex < listTextString.Count - 1)
            {
                return listTextString[iIndex + 1];
            }
            else
                return string.Empty;
        }
        /// <summary>
        /// Collects every TEXT on layers matching sTextTitle. The layer filter takes wildcard
        /// patterns, so "*" selects text on all layers.
        /// </summary>
        public  List<DBText>  GetGridText(string sTextTitle)
        {
            List<DBText> listPolyLine = new List<DBText>();
            Document doc =Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start,"TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextTitle)
            };
            SelectionFilter sf = new SelectionFilter(values);
            PromptSelectionResult result = editor.SelectAll(sf);
            if (result.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] array = result.Value.GetObjectIds();
                for (int i = 0; i < array.Length; i++)
                {
                    DBObject Object = array[i].GetObject(OpenMode.ForRead);//打开实体实例
                    if (Object == null)
                        continue;
                    DBText pText = Object as DBText;
                    listPolyLine.Add(pText);
                }
            }
            return listPolyLine;
        }
        public void Get_BuildingPosDescritiion()
        {
            // Looks across all layers for the first text containing the construction-location
            // label. It then finds the index of the full-width colon; n > 0 means the colon is not
            // the first character. No collection is changed here.
            string strTitleLayer = "*";
            List<DBText> listTextPosInModelSpace = GetGridText(strTitleLayer);
            DBText aim_content = listTextPosInModelSpace.Find((DBText tt) => { return tt.TextString.Contains("建设位置："); });
            if (aim_content == null)
                return;
            string sText = aim_content.TextString;
            int n = sText.IndexOf("：");
            if (n>0)
            {
               
            }
        }

        /// <summary>
        /// Finds every header containing "区间长度" and "m" in the current layout. For each, it uses
        /// the nearest line group as the table grid and locates the columns for index, section
        /// name, mileage, length, method, cross-section size and cross-section type by their
        /// headers. It reads one row per length cell into listUnderRange_MainInfo. If a column
        /// header is missing it skips to the next length header; if a column range fails, the whole
        /// method returns.
        /// </summary>
        public void Collect_Grid1Info()
        {
            //搜集主体的文字和分界点的多段线（用于后期搜集收头情况）
            string strTitleLayer = "*";
            string pGridLayer = "*";
            string pPLineLayer = "*";
            List<DBText> listTextPosInModelSpace = CommonDeal.GetTextCommonByWindow(strTitleLayer, LayoutManager.Current.CurrentLayout);
            List<DBText> textCommonByWindow = CommonDeal.GetTextCommonByWindow(pGridLayer, Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout);
            var findAll = textCommonByWindow.FindAll((DBText s) => s.TextString.Contains("区间长度")&&s.TextString.Contains("m"));
            if (findAll == null)
                return;
            List<XDBBoundLine> listLineMerged = new List<XDBBoundLine>();
            List<XDBBoundLine> listGridline = new List<XDBBoundLine>();
            List<XDBBoundLine> listLinesInGroup = new List<XDBBoundLine>();
            double  dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY;

            //返回包围和内部附属的多个XDBBoundLine的集合
            List<Line> listLine = CommonDeal.GetLineCommonByWindow(pPLineLayer, "");
            List<Polyline> listPline = CommonDeal.GetPlines(true, pPLineLayer);
            List<XDBBoundLine> listLineTmp = new List<XDBBoundLine>();
            List<XDBBoundLine> listLPlineTmp = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, listLineTmp);
            CommonDeal.TransPLine2XDBBoundLine(listPline, listLPlineTmp);
            listLineMerged.AddRange(listLineTmp);
            listLineMerged.AddRange(listLPlineTmp);

            dBoundaryMinX = 0.0;
            dBoundaryMaxX = 0.0;
            dMaxY = 0.0;
            dMinY = 0.0;
            //创建无序的分组，可以直接应用
            g_groupedLines = LineGrouping.GroupLines(listLineMerged);
            LineGrouping.RemoveSmallGroups(ref g_groupedLines, 3);
            if (g_groupedLines.Count == 0)
                return;

            //判断单独的序号所在区域
            foreach (var texPos in findAll)
            {
                List<DBText> listTextReceiveLength = new List<DBText>();
                // The line group nearest the header's insertion point is taken as this table's
                // grid. Its Y extent becomes the table's vertical range, and its X extent is
                // stored in dHeight and used as a tolerance below.
                var collinearLines = LineGrouping.FindNearestGroup(texPos.Position, g_groupedLines);
                Pair<double, double> pair = new Pair<double, double>(dMinY, dMaxY);
                pair = LineGrouping.GetMinMaxFromGroup(collinearLines);
                dMinY = pair.First;
                dMaxY = pair.Second;
                Pair<double, double> pair2 = new Pair<double, double>(dBoundaryMinX, dBoundaryMaxX);
                pair2 = LineGrouping.GetMinMaxXFromGroup(collinearLines);
                var dBoundaryMinx = pair2.First;
                var dBoundaryMaxx = pair2.Second;
                var dHeight = dBoundaryMaxx - dBoundaryMinx;
                listGridline.Clear();
                listLinesInGroup.Clear();
                // Splits the grid into horizontal lines and the rest. The horizontal lines are
                // what GetLeftRightRange gets for column spans; the rest are what GetUpDownRange
                // gets for row spans.
                foreach (var quad in collinearLines)
                {
                    if (MathKit.IsLineHorizal(quad))
                        listGridline.Add(quad);
                    else
                        listLinesInGroup.Add(quad);
                }
                // Moves the top of the data area to one drawing unit below the header text's
                // bounding box, so the header row is left out of every column collected below.
                dMaxY = texPos.Bounds.Value.MinPoint.Y - 1;
                // The search origin is two units above the length header's insertion point. Each
                // sibling header is looked up from here.
                Point3d ptTextCenter = new Point3d(texPos.Position.X, texPos.Position.Y + 2, 0);
                double textYLength = CommonDeal.GetTextYLength(texPos);
                // Only this lookup passes the header's text height as an extra argument.
                var texNum = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPosInModelSpace, "序号", textYLength);
                if(texNum==null)
                {
                    continue;
                }
                List<DBText> listTextNum = new List<DBText>();
                // dBoundaryMinX and dBoundaryMaxX are shared by reference and overwritten for each
                // column. Every CollectTextInRange must therefore run straight after its own
                // GetLeftRightRange.
                if (!CommonDeal.GetLeftRightRange(listGridline, texNum, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPosInModelSpace, listTextNum);
              
                DBText textNameSection = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPosInModelSpace, "区间项目名称");
                if (textNameSection == null)
                {
                    continue;
                }
                List<DBText> listTextNameSection = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, textNameSection, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPosInModelSpace, listTextNameSection);


                DBText texLiceng = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPosInModelSpace, "区间里程");
                if (texLiceng == null)
                {
                    continue;
                }
                List<DBText> listTextLiceng = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, texLiceng, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPosInModelSpace, listTextLiceng);

                // The length column is collected by the length header itself; its texts drive the
                // rows below.
                if (!CommonDeal.GetLeftRightRange(listGridline, texPos, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPosInModelSpace, listTextReceiveLength);

                DBText textshigong = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPosInModelSpace, "工法");
                if (textshigong == null)
                {
                    continue;
                }
                List<DBText> listTextshigong = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, textshigong, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPosInModelSpace, listTextshigong);

                DBText textduanmianchicun = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPosInModelSpace, "断面尺寸");
                if (textduanmianchicun == null)
                {
                    continue;
                }
                List<DBText> listTextduanmianchicun = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, textduanmianchicun, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPosInModelSpace, listTextduanmianchicun);

                DBText textduanmianjiegousitu = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPosInModelSpace, "断面结构形式");
                if (textduanmianjiegousitu == null)
                {
                    continue;
                }
                List<DBText> listTextduanmianjiegousitu = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, textduanmianjiegousitu, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPosInModelSpace, listTextduanmianjiegousitu);

                List<DBText> listTextcenterIndex = new List<DBText>();
                List<DBText> listTextcenterLiceng = new List<DBText>();
                List<DBText> listTextcenterGongfa = new List<DBText>();
                List<DBText> listTextcenterDesignWidth = new List<DBText>();

                DBText texCenterLiceng = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPosInModelSpace, "中心里程");
                if (texCenterLiceng != null)
                {

                }


                // A copy of the length-column texts, walked one by one so each length cell becomes
                // one table row.
                List<DBText> listTextLowInfo = new List<DBText>();
                foreach (DBText pText in listTextReceiveLength)
                    listTextLowInfo.Add(pText);

                // Text on the boundary-point layer is used to turn a row's mileage into a drawing
                // position.
                var textCenterLicengList = CommonDeal.GetTextCommon("规划审查_分界点", "");
                for (int k = 0; k < listTextLowInfo.Count; ++k)
                {
                    var pText = listTextLowInfo[k];
                    Point3d ptStart = pText.Bounds.Value.MinPoint;
                    Point3d ptEnd = pText.Bounds.Value.MaxPoint;
                    double dMySectionHeight = dMaxY - dMinY;
                    double dMyMaxY = 0;
                    double dMyMinY = 0;
                    // Finds the row band of this length cell from the non-horizontal grid lines,
                    // with the whole table height as tolerance. If that fails, the command line
                    // gets a message naming the cell and the row is skipped.
                    if (!CommonDeal.GetUpDownRange(listLinesInGroup, pText, ref dMyMinY, ref dMyMaxY, dMySectionHeight))
                    {
                        Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        activeDoc.Editor.WriteMessage("区间主体技术指标表的序号" + pText.TextString + "无法计算出上下交点！\n");
                        continue;
                    }

                    string Name1 = "";
                    foreach (var texPosName in listTextNameSection)
                    {
                        // Keeps name texts with dMyMaxY <= Y <= dMyMinY. Here dMyMaxY acts as the
                        // lower bound and dMyMinY as the upper, the same order the later
                        // GetMergeCellInfo(dMin, dMax) calls use. Matching pieces are joined with
                        // no separator.
                        if (texPosName.Position.Y > dMyMinY || texPosName.Position.Y < dMyMaxY)
                            continue;
                        Name1 += texPosName.TextString;
                    }
                    string Name2 = GetMergeCellInfo(dMyMaxY, dMyMinY, listTextLiceng);

                    // Uses the first mileage text of the column, not one from this row, so every
                    // row from one table gets the same position.
                    Point3d mergePt = GetLicengPosition(listTextLiceng, textCenterLicengList);
                    listUnderRange_MainInfo.Add(new CRoadInfo()
                    {
                        index = CommonDeal.Collect_CellInfo(dMyMaxY, dMyMinY, listTextNum),
                        name1 = Name1,
                        name2 = Name2,
                        name3 = CommonDeal.Collect_CellInfo(dMyMaxY, dMyMinY, listTextReceiveLength),
                        name4 = CommonDeal.Collect_CellInfo(dMyMaxY, dMyMinY, listTextshigong),
                        name5 = GetMergeCellInfo(dMyMaxY, dMyMinY, listTextduanmianchicun),
                        name6 = GetMergeCellInfo(dMyMaxY, dMyMinY, listTextduanmianjiegousitu),
                        ptlocation = MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_Viewport, mergePt)),
                    });
                }
                // Runs once per length header, inside the loop, so the attached table is scanned
                // again for each header. Its name check keeps repeated rows with an identical
                // name1 out.
                Collect_Grid1Info_Attatch( g_groupedLines,listTextPosInModelSpace);
            }
        }

        /// <summary>
        /// Handles tables headed "中心里程" with the same column-finding steps. Rows come from the "项目"
        /// column, and the center-mileage column gives the distance. Rows whose merged project text
        /// already exists as a name1 are skipped. A failed column range returns from the whole
        /// method.
        /// </summary>
        public void Collect_Grid1Info_Attatch(List<List<XDBBoundLine>> groupedLines,List<DBText> listTextPos)
        {
            List<DBText> listText = listTextPos.FindAll((DBText s) => s.TextString.Equals("中心里程"));
            if (listText == null)
                return;
            List<XDBBoundLine> listGridline = new List<XDBBoundLine>();
            List<XDBBoundLine> listTextOrder = new List<XDBBoundLine>();
            double dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY;
            dBoundaryMinX = 0.0;
            dBoundaryMaxX = 0.0;
            dMaxY = 0.0;
            dMinY = 0.0;
            foreach (var texPos in listText)
            {
                var collinearLines = LineGrouping.FindNearestGroup(texPos.Position, groupedLines);
                Pair<double, double> pair = new Pair<double, double>(dMinY, dMaxY);
                pair = LineGrouping.GetMinMaxFromGroup(collinearLines);
                dMinY = pair.First;
                dMaxY = pair.Second;
                Pair<double, double> pair2 = new Pair<double, double>(dBoundaryMinX, dBoundaryMaxX);
                pair2 = LineGrouping.GetMinMaxXFromGroup(collinearLines);
                var dBoundaryMinx = pair2.First;
                var dBoundaryMaxx = pair2.Second;
                var dHeight = dBoundaryMaxx - dBoundaryMinx;


                listGridline.Clear();
                listTextOrder.Clear();
                foreach (var quad in collinearLines)
                {
                    if (MathKit.IsLineHorizal(quad))
                        listGridline.Add(quad);
                    else
                        listTextOrder.Add(quad);
                }
                var ptMin = texPos.Bounds.Value.MinPoint;
                var ptMax = texPos.Bounds.Value.MaxPoint;
                double textHeight = ptMax.Y - ptMin.Y;
                // The data area starts 10% of the header's text height below it. For example,
                // header bounds from Y 100 to 103.5 give a height of 3.5 and a dMaxY of 99.65.
                dMaxY = texPos.Bounds.Value.MinPoint.Y - textHeight * 0.1;

                Point3d ptTextCenter = new Point3d(texPos.Position.X, texPos.Position.Y + 2, 0);
                var textNum = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPos, "序号");
                if (textNum == null)
                {
                    continue;
                }
                List<DBText> listTextNum = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, textNum, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPos, listTextNum);


                // The "项目" header's column supplies the row-driving texts used in the loop below.
                var textCenterInfo = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPos, "项目");
                if (textCenterInfo == null)
                {
                    continue;
                }
                List<DBText> listTextCenterInfo = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, textCenterInfo, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPos, listTextCenterInfo);


                List<DBText> listTextWidth = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, texPos, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPos, listTextWidth);

                var textshigong = CommonDeal.GetNearTextByPointNoYJudge(ptTextCenter, listTextPos, "工法");

                if (textshigong == null)
                {
                    continue;
                }
                List<DBText> listTextshigong = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, textshigong, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, listTextPos, listTextshigong);




                List<DBText> listTextLowInfo = new List<DBText>();
                foreach (DBText pText in listTextCenterInfo)
                    listTextLowInfo.Add(pText);

                var textCenterLicengList= CommonDeal.GetTextCommon("规划审查_分界点", "");
                for (int k = 0; k < listTextLowInfo.Count; ++k)
                {
                    var pText = listTextLowInfo[k];
                    Point3d ptStart = pText.Bounds.Value.MinPoint;
                    Point3d ptEnd = pText.Bounds.Value.MaxPoint;
                    // The initial row band reaches 20% of the table's Y extent below and above the
                    // cell text before GetUpDownRange refines it. For example, a table 50 units
                    // tall adds 10 units on each side.
                    double dWidth = dMaxY - dMinY;
                    double dMyMaxY = ptStart.Y - dWidth * 0.2;
                    double dMyMinY = ptEnd.Y + dWidth * 0.2;
                    if (!CommonDeal.GetUpDownRange(listTextOrder, pText,ref dMyMinY,ref dMyMaxY, dWidth))
                    {
                        Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        activeDoc.Editor.WriteMessage("表格1的序号" + texPos.TextString + "无法计算出上下交点！\n");
                        continue;
                    }
                    string stextMerge = GetMergeCellInfo(dMyMaxY, dMyMinY, listTextCenterInfo);
                    string sOtherDistance = GetMergeCellInfo(dMyMaxY, dMyMinY, listTextWidth);
                    Point3d merge = GetLicengPosition(listTextWidth, textCenterLicengList);
                    // Searches a snapshot of the current rows. A row is skipped when its name1
                    // equals this merged project text exactly, trailing space from
                    // GetMergeCellInfo included.
                    if (listUnderRange_MainInfo.ToList().Find((CRoadInfo s) => s.name1.Equals(stextMerge)) != null)
                        continue;
                    listUnderRange_MainInfo.Add(new CRoadInfo()
                    {
                        index = CommonDeal.Collect_CellInfo(dMyMaxY, dMyMinY, listTextNum),
                        name1 = stextMerge,
                        name2 = sOtherDistance,
                        name4 = CommonDeal.Collect_CellInfo(dMyMaxY, dMyMinY, listTextshigong),
                        ptlocation = MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_Viewport, merge)),
                    });
                }
            }
        }
        /// <summary>
        /// 将中心附属的列表信息添加到表格
        /// </summary>
        /// <param name="listTextPosInModelSpace"></param>
        /// <param name="listCenterIndex"></param>
        /// <param name="listCenterLiceng"></param>
        /// <param name="listCenterGongfa"></param>
        private void InitGrid1_CenterLiceng(List<DBText> listTextPosInModelSpace, List<DBText> listCenterIndex, List<DBText> listCenterLiceng, List<DBText> listCenterGongfa)
        {
            // Adds one fixed-name row per method text. Each row band is that text's own height
            // extended 20% below and above, used as bounds as in the other collectors. The row
            // position comes from the first center-mileage text, matched among
            // listTextPosInModelSpace.
            List<DBText> listTextLowInfo = new List<DBText>();
            foreach (DBText pText in listCenterGongfa)
                listTextLowInfo.Add(pText);

            for (int k = 0; k < listTextLowInfo.Count; ++k)
            {
                var pText = listTextLowInfo[k];
                Point3d ptStart = pText.Bounds.Value.MinPoint;
                Point3d ptEnd = pText.Bounds.Value.MaxPoint;
                double dWidth = ptEnd.Y - ptStart.Y;
                double dMyMaxY = ptStart.Y - dWidth * 0.2;
                double dMyMinY = ptEnd.Y + dWidth * 0.2;
                string sName = "联络通道兼泵房";
                string sOtherDistance = GetMergeCellInfo(dMyMaxY, dMyMinY, listCenterLiceng);
                Point3d merge = GetLicengPosition(listCenterLiceng, listTextPosInModelSpace);
                listUnderRange_MainInfo.Add(new CRoadInfo()
                {
                    index = CommonDeal.Collect_CellInfo(dMyMaxY, dMyMinY, listCenterIndex),
                    name1 = sName,
                    name2 = sOtherDistance,
                    name3 = "",
                    name4 = CommonDeal.Collect_CellInfo(dMyMaxY, dMyMinY, listCenterGongfa),
                    ptlocation = MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_Viewport, merge)),
                });
            }
        }

        /// <summary>
        /// Joins, in list order, every text whose center, insertion point, bottom or top Y lies
        /// strictly between dMin and dMax. Each is followed by a space. For example, in band (10,
        /// 20) a text with bounds 18 to 22 counts because its bottom, 18, is inside. If none match,
        /// it returns "".
        /// </summary>
        public string GetMergeCellInfo(double dMin, double dMax, List<DBText> listText)
        {
            string ss = "";
            int i = 0;
            foreach (var tt in listText)
            {
                var  min = tt.Bounds.Value.MinPoint;
                var max = tt.Bounds.Value.MaxPoint;
                var center = MathKit.GetMidPoint3d(min, max);
                if (center.Y >dMin&&center.Y<dMax
                     || tt.Position.Y > dMin && tt.Position.Y < dMax
                     || min.Y > dMin && min.Y < dMax
                     || (max.Y > dMin && max.Y < dMax))
                {
                    string sPos = tt.TextString;
                    ss += sPos+" ";
                }
                i++;
            }
            return ss;
        }
        /// <summary>
        /// Takes the first text, trims it and removes "~". Only a value containing "+" is searched
        /// for, as a substring, among listTextPosInModelSpace. For example, "K12+300~" becomes
        /// "K12+300". When there is no text, no "+", or no match, it returns the default origin
        /// point.
        /// </summary>
        public Point3d GetLicengPosition(List<DBText> listText, List<DBText> listTextPosInModelSpace)
        {
            Point3d ptResult= new Point3d();
            if (listText.Count < 1)
                return ptResult;
            string sName = listText.First().TextString;
            sName = sName.Trim();
            sName = sName.Replace("~", "");
            if (sName.Contains("+"))
            {
                var text = listTextPosInModelSpace.Find((DBText s) => s.TextString.Contains(sName));
                if (text!=null)
                    ptResult = text.Position;
            }
            return ptResult;
        }
        /// <summary>
        /// 判断文字列表中是否包含联络通道兼泵房
        /// </summary>
        /// <param name="listText"></param>
        /// <param name="listTextPosInModelSpace"></param>
        /// <returns></returns>
        public bool GetBengfangPosition(List<DBText> listText, List<DBText> listTextPosInModelSpace)
        {
            // Returns true only when listText holds a text containing the
            // connecting-passage-with-pump-room label. An empty list returns false.
            Point3d ptResult = new Point3d();
            if (listText.Count < 1)
                return false;
            var findRet = listText.Find((DBText s) => s.TextString.Contains("联络通道兼泵房"));
            if (findRet == null)
                return false;
            return true;
           
        }
        /// <summary>
        /// 从坐标表中获取外轮廓的点列表
        /// </summary>
        public void GetOutsidePoints()
        {
            // Only text on layers that are neither frozen nor hidden is used for the coordinate
            // table. The layer names are gathered first in their own transaction.
            List<string> listLayerNames = new List<string>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (var trans = db.TransactionManager.StartTransaction())
            {
                LayerTable layerTable = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                foreach (ObjectId layerID in layerTable)
                {
                    LayerTableRecord layer = trans.GetObject(layerID, OpenMode.ForRead) as LayerTableRecord;
                    if (layer.IsFrozen || layer.IsHidden)
                        continue;
                    listLayerNames.Add(layer.Name);
                }
                trans.Commit();
            }
             string strTitleLayer = "*";
            string strGridTitle = "区间结构控制点坐标表";
            string pGridLayer = "*";
            List<DBText> listTextPosInModelSpace = CommonDeal.GetTextCommonByWindow(strTitleLayer, LayoutManager.Current.CurrentLayout);
            List<DBText> listTextPosInSpace = CommonDeal.GetTextCommonByWindow(pGridLayer, Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout);
            List<DBText> findAll = listTextPosInSpace.FindAll((DBText s) => listLayerNames.Contains(s.Layer));

            List<XDBBoundLine> listGridline = new List<XDBBoundLine>();

            // The table is found through its title text. Its grid is the nearest group in
            // g_groupedLines, so this depends on Collect_Grid1Info having grouped lines first. If
            // the title is missing, a message is written and nothing is added.
            var aim_title = listTextPosInModelSpace.Find((DBText s) => { return s.TextString.Contains(strGridTitle); });
            if (aim_title == null)
            {
                doc.Editor.WriteMessage("无法查找定位到坐标表，关键字为" + strGridTitle + "。\n");
                return;
            }

            double  dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY;
            dBoundaryMinX = 0.0;
            dBoundaryMaxX = 0.0;
            dMaxY = 0.0;
            dMinY = 0.0;


            List<XDBBoundLine> listTextPos= LineGrouping.FindNearestGroup(aim_title.Position, g_groupedLines);
      
            Pair<double, double> pair = new Pair<double, double>(dMinY, dMaxY);
            pair = LineGrouping.GetMinMaxFromGroup(listTextPos);
            dMinY = pair.First;
            dMaxY = pair.Second;
            Pair<double, double> pair2 = new Pair<double, double>(dBoundaryMinX, dBoundaryMaxX);
            pair2 = LineGrouping.GetMinMaxXFromGroup(listTextPos);
            var dBoundaryMinx = pair2.First;
            var dBoundaryMaxx = pair2.Second;
            var dHeight = dBoundaryMaxx - dBoundaryMinx;

            foreach (var quad in listTextPos)
            {
                if (MathKit.IsLineHorizal(quad))
                    listGridline.Add(quad);
            }
            //根据x排序，取其中一个为序号的最高文字。
            var texNumMost = findAll.FindAll((DBText s) => s.Position.Y < aim_title.Position.Y && s.TextString.Contains("点号"));
            if (texNumMost == null)
            {
                doc.Editor.WriteMessage("无法查找定位到【点号】。\n");
                return;
            }
            texNumMost.Sort((DBText t1, DBText t2) => { return t1.Position.X.CompareTo(t2.Position.X); });
            List<CPointInfo> listLocation = new List<CPointInfo>();
            foreach (var texNum in texNumMost)
            {
                // The X and Y column headers are searched from the top-right corner of the
                // point-number header.
                Point3d pPos = texNum.Bounds.Value.MaxPoint;
                var textXPos = CommonDeal.GetNearTextByPoint(pPos, findAll, "X", -1, false);
                if (textXPos == null)
                    continue;
                var textYPos = CommonDeal.GetNearTextByPoint(pPos, findAll, "Y", -1, false);
                if (textYPos == null)
                    continue;


                // Walks down from the point-number header to gather the texts below it. If none
                // are found, it retries from the X header with a fresh copy of findAll.
                var textNumNext = CommonDeal.GetInteractText(texNum, findAll, 0);

                if (textNumNext.Count==0)
                {
                    List<DBText> listTextPosInSpaceTmp = new List<DBText>();
                    foreach (DBText item in findAll)
                    {
                        listTextPosInSpaceTmp.Add(item);
                    }
                    textNumNext = CommonDeal.GetInteractText(textXPos, listTextPosInSpaceTmp, 0);
                }

                if (textNumNext.Count == 0)
                    continue;
                // The data band runs from one unit below the point-number header down to one unit
                // below the last text found. That makes the bottom row fall inside it.
                dMaxY = texNum.Bounds.Value.MinPoint.Y - 1;
                dMinY = textNumNext.Last().Bounds.Value.MinPoint.Y - 1;

                List<DBText> listTextNum = new List<DBText>();
                // The X header's column goes into listTextNum and the Y header's column into
                // listTextMileageCenter, despite their names.
                if (!CommonDeal.GetLeftRightRange(listGridline, textXPos, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, findAll, listTextNum);

                List<DBText> listTextMileageCenter = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listGridline, textYPos, ref dBoundaryMinX, ref dBoundaryMaxX, dHeight))
                    return;
                CommonDeal.CollectTextInRange(dBoundaryMinX, dBoundaryMaxX, dMaxY, dMinY, findAll, listTextMileageCenter);

                List<DBText> listInPosCorrect = new List<DBText>();
                foreach(var r in listTextNum)
                {
                    listInPosCorrect.Add(r);
                }
                foreach (var tt in listInPosCorrect)
                {
                    Point3d ptMin = tt.Bounds.Value.MinPoint;
                    Point3d ptMax = tt.Bounds.Value.MaxPoint;
                    double dTextHeight = ptMax.Y - ptMin.Y;
                    // Each X cell gets a band 20% of its height beyond its bounds. For example,
                    // bounds 50 to 53 (height 3) give 49.4 to 53.6, and the Y value is read from
                    // that band.
                    double dMyMaxY = ptMin.Y - dTextHeight * 0.2;
                    double dMyMinY = ptMax.Y + dTextHeight * 0.2;
                    Point3d ptLocation = new Point3d();
                    string sXPos = tt.TextString;
                    string sYPos = CommonDeal.Collect_CellInfo(dMyMaxY, dMyMinY, listTextMileageCenter);
                    try
                    {
                        Point3d ptModel = new Point3d(Convert.ToDouble(sYPos), Convert.ToDouble(sXPos), 0);
                        ptLocation = CommonDeal.TransToLayout_3d(m_Viewport, ptModel);
                    }
                    catch (Exception)
                    {
                        //坐标无法解析时保留默认位置
                    }
                    listLocation.Add(new CPointInfo()
                    {
                        Num = (listLocation.Count + 1).ToString(),
                        XPos = sXPos,
                        YPos = sYPos,
                        location = MathKit.Trans2XYZPoint(ptLocation),
                    });
                }
            }
            // Points are moved into the bound collection only after every block has been read.
            foreach (CPointInfo info in listLocation)
            {
                listUnderRange_OutsidePointInfo.Add(info);
            }
        }
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblXStart)
        {
            // The scan segment starts as the header's bounding-box diagonal, from its top-left
            // (pushed left by dblXStart) to its bottom-right. Each step moves it down by 1.2 times
            // the header height; for example, a height of 2.5 gives a step of 3.0. A text is hit
            // when the segment meets that text's own min-to-max diagonal.
            Point3d ptTopLeft = textNum.Bounds.Value.MinPoint;
            Point3d ptBottomRight = textNum.Bounds.Value.MaxPoint;
            double dStep = (ptBottomRight.Y - ptTopLeft.Y) * 1.2;
            ptBottomRight = new Point3d(ptBottomRight.X, ptTopLeft.Y, 0);
            ptTopLeft = new Point3d(ptTopLeft.X - dblXStart, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d ptMiddle = MathKit.GetMidPoint3d(ptTopLeft, ptBottomRight);

            List<DBText> listGridText = new List<DBText>();

            int color = 0,
                colorValue = 1;
            // Takes at most one new text per step, then breaks out. Each hit is removed from
            // listTextPos, so the caller's list shrinks. The header itself and texts containing
            // the depot indicator-table title are never taken.
            for (; colorValue < 10000; ++colorValue)
            {
                ptTopLeft -= Vector3d.YAxis * dStep;
                ptBottomRight -=Vector3d.YAxis * dStep;

                var lineCurrentLine = CurveModelHelperTrans. CurveModelTransHelper.trans2XDBLine(ptTopLeft, ptBottomRight);
                ++color;
                int iHitCount = 0;
                foreach (var item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;
                    if (item.TextString.Contains("车辆段经济技术指标表"))
                        continue;
                    Point3d curBegin = item.Bounds.Value.MinPoint;
                    Point3d curEnd = item.Bounds.Value.MaxPoint;
                    curBegin = new Point3d(curBegin.X, curBegin.Y, 0);
                    curEnd = new Point3d(curEnd.X, curEnd.Y, 0);
                    var dbBoundarCurLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(curBegin, curEnd);
                    XDBXYZ retPt = new XDBXYZ();
                    bool bHit = CGeo.linelineInterPoint(lineCurrentLine, dbBoundarCurLine, retPt);
                    if (bHit)
                    {
                        var findCount = listGridText.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (findCount == null)
                        {
                            listGridText.Add(item);
                            ++iHitCount;
                            color = 0;
                            listTextPos.RemoveAll((DBText s) => s.Handle == item.Handle);
                            break;
                        }
                    }
                }
                // color counts steps since the last hit and is reset to zero on each hit. Four
                // empty steps in a row end the scan, including at the very start; otherwise it
                // stops after 9999 steps.
                if (iHitCount == 0 && color == 4) //连续4行没有命中，说明已经完成扫描了
                    break;
            }
            return listGridText;
        }
        #endregion
        /// <summary>
        /// 获取设计依据
        /// </summary>
        public void Collect_DesignInfo()
        {
            string pTextLayer = "*";
            string pPlineLayer = "*";
            // Reads the "设计标准表" table from all layers. The shared collection is passed by
            // reference, so the helper may replace it as well as fill it.
            CommonDeal.Collect_DesignInfo(pTextLayer, pPlineLayer, "设计标准表", ref listUnderRange_DesignInfo);
        }
        /// <summary>
        /// 获取分界点标注
        /// </summary>
        public void GetControlPoints()
        {
            //这个适应应该非常广泛。
            string sMarkLayer = "规划审查_分界点标注,规划审查_区间里程标注";
            //提取登录图层的点坐标信息
            var listText = CommonDeal.GetTextCommon(sMarkLayer, "");
            if (listText==null||listText.Count==0)
            {
                var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage("从图层【"+sMarkLayer+"】无法筛查到任何文字构件。\n");
                return;
            }
            List <CPointInfo> cPointInfoshow = null;
            var strText = listText.First().TextString;
            // The first text alone decides the parser: one containing both "X" and "Y" goes to
            // GetControlPoints1, anything else to GetControlPoints2.
            if (strText.Contains("X") && strText.Contains("Y"))
            {
                CommonDeal.GetControlPoints1(listText, out cPointInfoshow);
            }
            else
            {
                CommonDeal.GetControlPoints2(listText, out cPointInfoshow);
            }
            foreach (CPointInfo t in cPointInfoshow)
            {
                t.Num = (listUnderRange_ControlPointInfo.Count + 1).ToString();
                // The index and the name number are both read from Count before Add, so they
                // match. For example, an empty table gives index 1 and the name "分界点1".
                listUnderRange_ControlPointInfo.Add(new CCoutInfo() { index = listUnderRange_ControlPointInfo.Count + 1, name = "分界点" + (listUnderRange_ControlPointInfo.Count + 1), content = "(" + t.XPos + "," + t.YPos + ")", location = t.location });
            }
            //附属一个列表
            var texLicengList = listText.FindAll((DBText s) => s.TextString.Contains("+"));
            if (texLicengList == null)
                return;
            foreach(var texLiceng in texLicengList)
            {
                listUnderRange_ControlPointInfo.Add(new CCoutInfo() { index = listUnderRange_ControlPointInfo.Count + 1, name = CommonDeal.GetControlStubInfo(texLiceng,listText) ?? "", content = texLiceng.TextString??"", location =MathKit.Trans2XYZPoint( texLiceng.Position) });
            }
        }
        #region 提取按钮响应

        /// <summary>
        /// 点击提取按钮，收集数据，返回的list数据为信息对话框的数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hides the window so the user can work in the drawing, then marks all three statuses
            // red as "not extracted" before anything is collected.
            this.Hide();
            var green = System.Windows.Media.Color.FromRgb(255, 0, 0);
            this.status1.Text = "未提取";
            this.status1.Foreground = new SolidColorBrush(green);
            this.status2.Text = "未提取";
            this.status2.Foreground = new SolidColorBrush(green);
            this.status3.Text = "未提取";
            this.status3.Foreground = new SolidColorBrush(green);

            sProjectName = this.projectName.Text;
            ClearData();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // If CommonDeal.GetEntityByWindow returns false, the window is shown again and
            // extraction stops with the tables already cleared.
            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }
            //登图
            try
            {
                // Exports the entities on the section-outline layer to a file in the under-range
                // export folder. A failure here is only written to the command line, and
                // extraction still goes on.
                string sFileName = "登图文件.dwg";
                sFileName = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Railway_UnderRange) + sFileName;
                CommonDeal.ExportEntityByLayer("规划审查_区间轮廓", sFileName);
            }
            catch (Exception ex)
            {
                doc.Editor.WriteMessage("捕捉到导出登图的异常：" + ex.Message + "\n");
            }

            this.Show();
            // The helpers open objects with ObjectId.GetObject, which needs this top transaction.
            // It is committed even after a caught exception.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                List<Viewport> listVp = new List<Viewport>();

                CommonDeal.GetViewPortOfBigArea(db, ref listVp);
                if (listVp.Count > 0 )
                {
                    // The first viewport returned is used for every model-to-layout conversion. If
                    // none is returned, m_Viewport keeps its earlier value, which starts as null.
                    m_Viewport = listVp.First();
                }
            
                // The steps share one try block, so an exception in any step skips all later
                // steps. Collect_Grid1Info must come before GetOutsidePoints because of
                // g_groupedLines.
                try
                {
                    this.Get_BuildingPosDescritiion();
                    this.Collect_Grid1Info();
                    
                    this.GetOutsidePoints();
                    this.GetControlPoints();
                      this.Collect_DesignInfo();

                }
                catch (Exception ee)
                {
                    doc.Editor.WriteMessage("捕捉到异常：" + ee.Message + "\n");
                }
                trans.Commit();
            }
            // Green is used only for statuses whose table got at least one row; the others stay
            // red. The design-info table has no status.
            green = System.Windows.Media.Color.FromRgb(0, 255, 0);
            {
                if (listUnderRange_MainInfo.Count > 0)
                {

                    this.status1.Text = "提取成功";
                    this.status1.Foreground = new SolidColorBrush(green);
                }
                if (listUnderRange_OutsidePointInfo.Count > 0)
                {
                    this.status2.Text = "提取成功";
                    this.status2.Foreground = new SolidColorBrush(green);
                }
                 if (listUnderRange_ControlPointInfo.Count > 0)
                {
                    this.status3.Text = "提取成功";
                    this.status3.Foreground = new SolidColorBrush(green);
                }
               
            }
        }


        #endregion

        #region 输出按钮响应
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Export requires, in order, a project name, all three required tables filled, and a
            // plot style selected; each failure shows a message and returns.
            sProjectName = this.projectName.Text;
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (IsHaveNullDatas())
                return;

            // A null SelectedItem becomes "", which is then refused by the length check.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem?.ToString() ?? "";
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
               return;
            }
            //管理所有的数据
            OutputBdbManager.m_totalData = new TotalData();
            //管理配置导出信息
            OutputBdbManager.InitDataInfo_UnderRange();
            TotalData totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            RedactionManager.UI.CheckTable.SelfCheck_Railway selfCheck_UnderRange = RedactionManager.UI.CheckTable.SelfCheck_Railway.GetInstance(totalData, true);
            selfCheck_UnderRange.WindowState = WindowState.Normal;
            // The self-check dialog is modal. Files are exported only when it reports IsExport,
            // using the chosen plot style.
            selfCheck_UnderRange.ShowDialog();
            //只有点击导出的时候才进行下一步。
            if (selfCheck_UnderRange.IsExport)
            {
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_Railway_UnderRange, true, "", "", CommonDeal.m_StyleSheet);
            }
           
        }
        #endregion
    }
}
