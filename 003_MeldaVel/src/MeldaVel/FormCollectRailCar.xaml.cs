/*
 * Gathers rail car-base data from the active AutoCAD drawing into four static
 * ObservableCollections shown in a WPF window, then hands them to an export step. The constructor
 * binds three grids to those collections, clears them, lists the plot style tables and builds a
 * two-row ReoGrid header. Button_Click lets the user pick entities and exports two layers to a
 * file. Then, inside one transaction, it fills listLineAll and m_vp and runs the collectors in a
 * fixed order. Collect_Grid1Info_car must run before Collect_Grid2HouseInfo and
 * Collect_DesignInfo, because it calls dealCommon, which sets groupedLines. Button_output checks
 * the data and the plot style, then opens a self-check dialog before exporting.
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
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Interop;
using System.Globalization;
using System.Diagnostics;
using GeolibAdapter;
using MeldaVel.interactive.input;
using System.Linq.Expressions;
using System.Windows.Threading;
using unvell.ReoGrid;
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using RedactionManager.UI.CheckTable;


namespace MeldaVel
{
    /// <summary>
    /// FormCollectRailCar.xaml 的交互逻辑
    /// </summary>
    public partial class FormCollectRailCar : Window
    {
        /// <summary>
        /// 项目统计选项信息
        /// </summary>
        public static ObservableCollection<CCoutInfo> listRailCar_MainInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// 建筑退界信息
        /// </summary>
        public static ObservableCollection<CRoadInfo> listRailCar_HouseInfo = new ObservableCollection<CRoadInfo>();
        /// <summary>
        /// 轨道红虚线拐点
        /// </summary>
        public static ObservableCollection<CPointInfo> listRailCar_RedPointInfo = new ObservableCollection<CPointInfo>();
        /// <summary>
        /// 轨道设计参数
        /// </summary>
        public static ObservableCollection<CCoutInfo> listRailCar_DesignInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// 项目名称
        /// </summary>
        public static string sProjectName;
        /// <summary>
        ///   获取红点线的使用
        /// </summary>
        private static Viewport m_vp = null;
        /// <summary>
        /// Empties all four shared lists. They are static, so rows from an earlier instance of this
        /// window stay in them until cleared; the grids bound to them empty at the same time.
        /// </summary>
        private void ClearData()
        {
            listRailCar_MainInfo.Clear();
            listRailCar_HouseInfo.Clear();
            listRailCar_RedPointInfo.Clear();
            listRailCar_DesignInfo.Clear();
        }
        /// <summary>
        /// Returns true and shows a warning when the main info, house info or red point list is
        /// empty. listRailCar_DesignInfo is not part of this check. Button_output stops the export
        /// on true.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listRailCar_MainInfo.Count == 0 || listRailCar_HouseInfo.Count == 0 || listRailCar_RedPointInfo.Count == 0)
            {
                MessageBox.Show("【主要参数指标表】、【各单体建筑-房屋统计一览表】、【用地红线坐标】这三个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// The sheet in reoGridControl, set by load1 from the constructor; Collect_Grid2HouseInfo
        /// writes house rows into it, so load1 must have run first.
        /// </summary>
        private unvell.ReoGrid.Worksheet worksheet = null;
        /// <summary>
        /// Line groups built by dealCommon and null until then; Collect_Grid2HouseInfo reads them
        /// to find its table, and Collect_DesignInfo returns early while they are null.
        /// </summary>
        private List<List<GeolibAdapter.XDBBoundLine>> groupedLines = null;
        /// <summary>
        /// Horizontal lines from layer "成果" in model space, cleared and refilled on each
        /// Button_Click; GetRedLine passes them to GetLeftRightRange to find column bounds.
        /// </summary>
        private List<XDBBoundLine> listLineAll = new List<XDBBoundLine>();
        /// <summary>
        /// 构造函数
        /// </summary>
        public FormCollectRailCar()
        {
            this.InitializeComponent();
            // Binding the grids straight to the static collections means each later Add or Clear
            // in the collectors shows up without rebinding.
            this.Grid1.DataContext = FormCollectRailCar.listRailCar_MainInfo;
            this.Grid2.DataContext = FormCollectRailCar.listRailCar_RedPointInfo;
            this.Grid3.DataContext = FormCollectRailCar.listRailCar_DesignInfo;

            // Clears after binding, so the grids start empty even though the static lists may
            // still hold results from a window opened earlier.
            ClearData();

            /**************初始化窗体****************/
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // The COM document is needed because the plot style table names are read through its
            // ActiveLayout.
            AutoCAD.AcadDocument aDoc = (AutoCAD.AcadDocument)acDoc.GetAcadDocument();


            //展示打印机
            string[] ReplyStyleSheetList = aDoc.ActiveLayout.GetPlotStyleTableNames();
            this.ComboStyleSheet.ItemsSource = ReplyStyleSheetList;
            // Only presets the shown text; Button_output reads SelectedItem and refuses to export
            // while it is null.
            this.ComboStyleSheet.Text = "monochrome.ctb";

            this.KeyDown += new KeyEventHandler(this.SignatureWindow_KeyDown);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(this.MainWindow_Resize);
            // The grid takes the stack width less 10 and 16 percent of the window height; for a
            // window 800 high that is 128. MainWindow_Resize repeats this on every size change.
            this.reoGridControl.Width = this.stack11.Width - 10;
            this.reoGridControl.Height = this.Height * 0.16;

            this.KeyDown += new KeyEventHandler(this.SignatureWindow_KeyDown);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(this.MainWindow_Resize);
            load1();
        }
        /// <summary>
        /// Stretches the four stack panels to the window width and re-sizes the grid as in the
        /// constructor. When maximized, the widths are fixed at 1940 and the grid at 1930, while
        /// the grid height still follows 16 percent of the window height.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            this.stack1.Width = this.Width;
            this.stack11.Width = this.Width;
            this.stack2.Width = this.Width;
            this.stack3.Width = this.Width;
            this.reoGridControl.Width = this.stack11.Width - 10;
            this.reoGridControl.Height = this.Height * 0.16;
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                this.stack1.Width = 1940;
                this.stack11.Width = 1940;
                this.stack2.Width = 1940;
                this.stack3.Width = 1940;
                this.reoGridControl.Width = 1930;
                this.reoGridControl.Height = this.Height * 0.16;
            }
        }
        /// <summary>
        /// Queues a LISP command expression on the active document's command line as the window
        /// closes, with the document activated and the command echoed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            acDoc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        /// <summary>
        /// 出图类型改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// Builds the fixed two-row header that Collect_Grid2HouseInfo writes under, starting at
        /// row 2. Row 0 holds the group titles and row 1 the 地上/地下 sub-titles under 建设规模, 层数 and
        /// 高度. Columns without sub-titles are merged down over both rows, and each group title is
        /// merged across its two sub-columns.
        /// </summary>
        private void load1()
        {
            this.worksheet = this.reoGridControl.CurrentWorksheet;

            // Auto format is turned off so that cell text such as areas or heights is kept as
            // written rather than re-typed by the grid.
            this.worksheet.SetSettings(WorksheetSettings.Edit_AutoFormatCell, false);
            this.worksheet.SetSettings(WorksheetSettings.Edit_Readonly, false);

            // 设置行数
            this.worksheet.SetRows(10);
            this.worksheet.SetCols(11);

            // 分组多级表头
            // 第一行
            this.worksheet[0, 0] = "序号";
            this.worksheet[0, 1] = "名称";
            this.worksheet[0, 2] = "结构类型";
            this.worksheet[0, 3] = "建筑面积(m2)";
            this.worksheet[0, 4] = "建设规模(m2)";
            // 第二行

            this.worksheet[1, 4] = "地上";
            this.worksheet[1, 5] = "地下";

            // 第一行

            this.worksheet[0, 6] = "层数";

            // 第二行

            this.worksheet[1, 6] = "地上";
            this.worksheet[1, 7] = "地下";

            // 第一行

            this.worksheet[0, 8] = "高度(m)";

            // 第二行

            this.worksheet[1, 8] = "地上";
            this.worksheet[1, 9] = "地下";

            // 第一行
            this.worksheet[0, 10] = "正负零标高";

            // Columns A, B, C, D and K have no sub-title, so they span both header rows; E-F, G-H
            // and I-J are joined across under their shared group title.
            this.worksheet.MergeRange("A0:A1");
            this.worksheet.MergeRange("B0:B1");
            this.worksheet.MergeRange("C0:C1");
            this.worksheet.MergeRange("D0:D1");
            this.worksheet.MergeRange("E0:F0");
            this.worksheet.MergeRange("G0:H0");
            this.worksheet.MergeRange("I0:J0");
            this.worksheet.MergeRange("K0:K1");


            // SetColumnsWidth takes a start column and a count, so each call widens exactly one
            // column: 1, 2, 3, 7 and 10.
            this.worksheet.SetColumnsWidth(1, 1, 200);
            this.worksheet.SetColumnsWidth(2, 1, 200);
            this.worksheet.SetColumnsWidth(3, 1, 150);
            this.worksheet.SetColumnsWidth(7, 1, 150);
            this.worksheet.SetColumnsWidth(10, 1, 150);

            // The centering range reaches well past the 11 used columns and the first rows, so
            // rows added later by Collect_Grid2HouseInfo are centered too.
            this.worksheet.SetRangeStyles("A0:U22", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.HorizontalAlign,
                HAlign = ReoGridHorAlign.Center
            });//设置水平居中

            this.worksheet.SetRangeStyles("A0:U22", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.VerticalAlign,
                VAlign = ReoGridVerAlign.Middle
            });//设置垂直居中

            // Gray fill and borders mark the header block only, not the data rows below it.
            this.worksheet.SetRangeStyles("A1:K2", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = Color.FromRgb(240, 240, 240)
            });//设置单元格填充颜色

            this.worksheet.SetRangeBorders("A1:K2", BorderPositions.All, new RangeBorderStyle()
            {
                Color = Color.FromRgb(220, 220, 220),
                Style = BorderLineStyle.BoldSolid
            });
        }

        /// <summary>
        /// 窗体快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window, which in turn raises Window_Closed.
            bool ifEscape = e.Key == Key.Escape;
            if (ifEscape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }
        /// <summary>
        /// 1、提取最高建筑物判断是否在场坪，2、搜集最高建筑物高度
        /// </summary>
        /// <param name="strTable">要判断的字符串</param>
        /// <param name="strListContent">要查找的典型建筑的名称List</param>
        /// <param name="sTextLayer">只查找的图层</param>
        /// <param name="sPLineLayer">图框的图层</param>
        /// <returns></returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // For each header text in strListContent, finds that header next to the strTable text,
            // takes the grid lines around it and reads the texts on layer "PUB_TAB" inside that
            // cell column, ordered top to bottom. The header "名称" fills the names and any other
            // header fills the heights. It then returns the name and the height of the tallest
            // building.
            List<string> strBuildingName = new List<string>();
            List<string> strBuildingHeight = new List<string>();
            foreach (var item in strListContent)
            {
                DBText pText = GetTargerText(sTextLayer, strTable, item);
                // Type 1 gives the nearest horizontal-span curves above and below the header, and
                // type 2 gives the nearest vertical-span curves to its right and left, in that
                // order.
                List<Curve> curveLineX = GetNearrestLine(sPLineLayer, pText, 1);
                List<Curve> curveLineY = GetNearrestLine(sPLineLayer, pText, 2);
                // Both corners lie on the lower curve (index 1), at the points nearest to the
                // start of the right and the left vertical curve; the two vertical curves' end
                // points close the polygon.
                Point3d p1 = curveLineX[1].GetClosestPointTo(curveLineY[0].StartPoint, false);
                Point3d p2 = curveLineX[1].GetClosestPointTo(curveLineY[1].StartPoint, false);
                Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { p1, p2, curveLineY[1].EndPoint, curveLineY[0].EndPoint });
                if (item == "名称")
                    strBuildingName = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    strBuildingHeight = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
            }
            List<string> strHeight = new List<string>(strBuildingHeight);
            // Sorts a copy from highest to lowest by numeric value, so the original list keeps its
            // row order for the index lookup. Every height must parse as a double or double.Parse
            // throws.
            strHeight.Sort((a, b) => double.Parse(b).CompareTo(double.Parse(a)));
            // Looks the top value up in the unsorted list; with heights "12.5", "30", "8" the copy
            // starts with "30", idx becomes 1 and the name at index 1 is returned. With equal
            // heights, IndexOf yields the first row.
            int idx = strBuildingHeight.IndexOf(strHeight[0]);
            List<string> strReslult = new List<string> { strBuildingName[idx], strBuildingHeight[idx] };
            return strReslult;
        }


        /// <summary>
        /// 获取建筑物的面积
        /// </summary>
        /// <param name="sTextLayer">文字所在图层</param>
        /// <param name="strContent">要选择的文字</param>
        /// <param name="sPLineLayer">所在aotuCAD图层</param>
        /// <returns></returns>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Returns "" when the header text is not found. Otherwise it builds a quadrilateral
            // from the curves just above and below it and returns the text that follows strContent
            // in that band, read left to right.
            DBText pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null)
                return "";
            List<Curve> curveLines = GetNearrestLine(sPLineLayer, pText, 1);
            Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { curveLines[0].StartPoint, curveLines[0].EndPoint, curveLines[1].EndPoint, curveLines[1].StartPoint });
            // Default sort "X" orders the band's texts left to right, so the value cell sits right
            // after its label.
            List<string> strListResult = GetTextInEdge("PUB_TAB", ptsCrossing);
            return GetNextString(strListResult, strContent);
        }
        /// <summary>
        /// 获取坐标对应文字
        /// </summary>
        /// <param name="sTextLayer">文字图层</param>
        /// <param name="sOriginalText">第一个文字</param>
        /// <param name="sTargerText">第二个文字</param>
        /// <returns></returns>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every TEXT entity in the drawing on any layer. A text equal to sOriginalText
            // becomes the anchor, with the last match winning, and texts equal to sTargerText
            // become candidates. The method returns the candidate nearest the anchor, or null when
            // either is missing. ObjectId.GetObject opens through the top transaction, so a
            // transaction such as the one in Button_Click must be open.
            List<DBText> iDBTextList = new List<DBText>();
            DBText oDBText = null;
            DBText rtnDBText = null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[1] { new TypedValue((int)DxfCode.Start, "TEXT") };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objIdArr = psr.Value.GetObjectIds();
                for (int i = 0; i < objIdArr.Length; i++)
                {
                    DBObject dbObj = objIdArr[i].GetObject(OpenMode.ForRead);//取得对象
                    if (dbObj == null)
                        continue;
                    DBText pText = (DBText)dbObj;
                    // A text matching both strings is kept only as the anchor, because of the else
                    // branch, and never as a candidate.
                    if (pText.TextString == sOriginalText)
                        oDBText = pText;
                    else
                    {
                        if (pText.TextString == sTargerText)
                            iDBTextList.Add(pText);
                    }
                }
            }
            if (iDBTextList.Count == 0 || oDBText == null)
                return null;
            // Starts from the first candidate's distance; because the test is "<=", a later
            // candidate at the same distance replaces an earlier one.
            double dMin = iDBTextList[0].Position.DistanceTo(oDBText.Position);
            foreach (var item in iDBTextList)
            {
                if (item.Position.DistanceTo(oDBText.Position) <= dMin)
                {
                    rtnDBText = item;
                    dMin = item.Position.DistanceTo(oDBText.Position);
                }
            }
            return rtnDBText;
        }
        /// <summary>
        /// 获取轨道图框最近的线
        /// </summary>
        /// <param name="sPLineLayer">多段线轨道图框所在图层</param>
        /// <param name="pText">文字</param>
        /// <param name="iType">1为横向，2为纵向</param>
        /// <returns></returns>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Picks LINE and LWPOLYLINE entities on the given layer and returns two curves. For
            // type 1 these are the nearest curve above and the nearest below the text, among
            // curves whose X span covers the text's X. For type 2 they are the nearest to the
            // right and to the left, among curves whose Y span covers its Y. Distances use each
            // curve's StartPoint only, and either returned entry may be null.
            Curve cCurve = null;
            Curve cCurve2 = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // The or/and groups mean: LWPOLYLINE on the layer, or LINE on the layer.
            TypedValue[] tvs = new TypedValue[10]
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
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objIdArr = psr.Value.GetObjectIds();
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < objIdArr.Length; i++)
                    {
                        // Both LINE and LWPOLYLINE derive from Curve, so the cast below holds for
                        // every entity the filter lets through.
                        Entity entCol1 = (Entity)tr.GetObject(objIdArr[i], OpenMode.ForRead, true);//这个对象必须在当前空间中
                        if (entCol1 == null)
                            continue;
                        Curve pCurve = (Curve)(entCol1);
                        if (iType == 1)
                        {
                            // Skips curves lying wholly left or wholly right of the text; a curve
                            // touching the text's X at an end point is still kept.
                            if ((pCurve.StartPoint.X < pText.Position.X && pCurve.EndPoint.X < pText.Position.X) ||
                                (pCurve.StartPoint.X > pText.Position.X && pCurve.EndPoint.X > pText.Position.X))
                                continue;
                            // The first qualifying curve on each side seeds its slot, so the
                            // distance comparisons below always have a reference.
                            if (cCurve == null)
                                if (pCurve.StartPoint.Y >= pText.Position.Y)
                                    cCurve = pCurve;
                            if (cCurve2 == null)
                                if (pCurve.StartPoint.Y <= pText.Position.Y)
                                    cCurve2 = pCurve;
                            // Keeps the curve with the smallest non-negative rise above the text;
                            // with "<=", a later curve at the same height replaces the earlier
                            // one.
                            if (pCurve.StartPoint.Y >= pText.Position.Y && (pCurve.StartPoint.Y - pText.Position.Y) <= (cCurve.StartPoint.Y - pText.Position.Y))
                            {
                                cCurve = pCurve;
                            }
                            else if (pCurve.StartPoint.Y <= pText.Position.Y && (pText.Position.Y - pCurve.StartPoint.Y) <= (pText.Position.Y - cCurve2.StartPoint.Y))
                            {
                                cCurve2 = pCurve;
                            }
                        }
                        else if (iType == 2)
                        {
                            // Type 2 mirrors type 1 with X and Y swapped: it keeps curves spanning
                            // the text's Y and measures horizontal distance from the start points.
                            if ((pCurve.StartPoint.Y < pText.Position.Y && pCurve.EndPoint.Y < pText.Position.Y) ||
                                (pCurve.StartPoint.Y > pText.Position.Y && pCurve.EndPoint.Y > pText.Position.Y))
                                continue;
                            if (cCurve == null)
                                if (pCurve.StartPoint.X >= pText.Position.X)
                                    cCurve = pCurve;
                            if (cCurve2 == null)
                                if (pCurve.StartPoint.X <= pText.Position.X)
                                    cCurve2 = pCurve;

                            if (pCurve.StartPoint.X >= pText.Position.X && (pCurve.StartPoint.X - pText.Position.X) <= (cCurve.StartPoint.X - pText.Position.X))
                            {
                                cCurve = pCurve;
                            }
                            else if (pCurve.StartPoint.X <= pText.Position.X && (pText.Position.X - pCurve.StartPoint.X) <= (pText.Position.X - cCurve2.StartPoint.X))
                            {
                                cCurve2 = pCurve;
                            }

                        }
                    }
                }
            }
            return new List<Curve> { cCurve, cCurve2 };
        }
        /// <summary>
        /// 获取框线内的文字
        /// </summary>
        /// <param name="sTextLayer">文字图层</param>
        /// <param name="ptsCrossing">范围线坐标</param>
        /// <param name="strSortBy">X或者Y</param>
        /// <returns></returns>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Selects TEXT on sTextLayer whose geometry lies fully inside the polygon, then
            // returns their strings. With "X" they are sorted left to right, with "Y" top to
            // bottom, and with any other value in selection order. Window-polygon selection in
            // AutoCAD looks only at what the current view shows, so the table has to be on screen.
            List<string> listTextString = new List<string>();
            List<DBText> listText = new List<DBText>();
            TypedValue[] tvs = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "TEXT"), new TypedValue((int)DxfCode.LayerName, sTextLayer) };
            SelectionFilter sf = new SelectionFilter(tvs);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectWindowPolygon(ptsCrossing, sf);

            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objIdArr = psr.Value.GetObjectIds();
                for (int i = 0; i < objIdArr.Length; i++)
                {
                    DBObject dbObj = objIdArr[i].GetObject(OpenMode.ForRead);//取得对象
                    if (dbObj == null)
                        continue;
                    DBText pText = (DBText)dbObj;
                    listText.Add(pText);
                }
            }
            
            if (strSortBy == "X")
                listText.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));//X
            else if (strSortBy == "Y")
                listText.Sort((a, b) => b.Position.Y.CompareTo(a.Position.Y));//Y
            foreach (var item in listText)
            {
                listTextString.Add(item.TextString);
            }
            return listTextString;
        }
        /// <summary>
        /// 获取文字传入下一段的文字
        /// </summary>
        /// <param name="listTextString"></param>
        /// <param name="strText"></param>
        /// <returns></returns>
        public string GetNextString(List<string> listTextString, string strText)
        {
            // Returns the entry after the first exact match of strText, or an empty string when it
            // is absent or last; for ["面积","1200"] and "面积" the result is "1200".
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index != listTextString.Count - 1)
            {
                return listTextString[index + 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// 提取设计车辆基地开口宽和设计车辆基地底宽
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="sPLineLayer"></param>
        /// <param name="db"></param>
        private void GetRiverWidth(Autodesk.AutoCAD.DatabaseServices.Transaction transaction, string sPLineLayer, Database db)
        {
            // Reads the two aligned dimensions on layer "平面图标注" and stores their override text as
            // the opening width and bottom width, at index 1 and 2. Non-aligned dimensions are
            // skipped, and any count other than two adds nothing.
            CultureInfo thisCultureInfo = new CultureInfo("en-US");
            TypedValue[] tvs = new TypedValue[2]
            {
                new TypedValue((int)DxfCode.Start, "DIMENSION"),
                new TypedValue((int)DxfCode.LayerName, "平面图标注")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectAll(sf);

            if (psr.Status != PromptStatus.OK)
            {
                return;
            }
            ObjectId[] objIdArr = psr.Value.GetObjectIds();

            List<AlignedDimension> lstdbAlignedDimension = new List<AlignedDimension>();
            for (int i = 0; i < objIdArr.Length; i++)
            {
                AlignedDimension dbObj = transaction.GetObject(objIdArr[i], OpenMode.ForRead) as AlignedDimension;
                if (dbObj == null)
                    continue;
                lstdbAlignedDimension.Add(dbObj);
            }
            if (lstdbAlignedDimension.Count != 2)
                return;
            // The dimension whose text holds "~" (a max~min range) is taken as the opening width
            // and the other as the bottom width; when the first has no "~", the roles swap.
            if (lstdbAlignedDimension[0].DimensionText.Contains("~"))
            {
                //最大宽度~最小宽度
                listRailCar_MainInfo.Add(new CCoutInfo { index = 1, name= "设计车辆基地开口宽", content= lstdbAlignedDimension[0].DimensionText });

                listRailCar_MainInfo.Add(new CCoutInfo { index= 2, name= "设计车辆基地底宽", content= lstdbAlignedDimension[1].DimensionText });
            }
            else
            {
                listRailCar_MainInfo.Add(new CCoutInfo { index = 1, name = "设计车辆基地开口宽", content = lstdbAlignedDimension[1].DimensionText });
                listRailCar_MainInfo.Add(new CCoutInfo { index = 2, name = "设计车辆基地底宽", content = lstdbAlignedDimension[0].DimensionText });
            }
        }


        /// <summary>
        /// 提取设计车辆段中线的方向和
        /// </summary>
        /// <param name="sBlockLayer"></param>
        public void GetCenterLineInfo(string sBlockLayer)
        {
            // Requires exactly one LWPOLYLINE on layer "车辆基地中线" and exactly two attribute texts
            // containing "+" on blocks in sBlockLayer. The centerline end nearest the block with
            // the smaller text becomes the start point, and both ends are added to the main info
            // as one-decimal coordinates.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[2]
                {
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, "车辆基地中线")
                };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);

            if (psr.Status != PromptStatus.OK)
            {
                return;
            }
            ObjectId[] objIdArr = psr.Value.GetObjectIds();

            List<Polyline> lstdbPLine = new List<Polyline>();
            for (int i = 0; i < objIdArr.Length; i++)
            {
                // Direct cast; the filter admits only LWPOLYLINE, which AutoCAD exposes as
                // Polyline.
                Polyline dbObj = (Polyline)objIdArr[i].GetObject(OpenMode.ForRead);
                lstdbPLine.Add(dbObj);
            }
            if (lstdbPLine.Count != 1)
                return;
            Polyline m_pPLine = lstdbPLine[0];


            List<BlockReference> listBR = new List<BlockReference>();
            List<string> listStr = new List<string>();
            tvs = new TypedValue[2]
                {
                new TypedValue((int)DxfCode.Start, "INSERT"),
                new TypedValue((int)DxfCode.LayerName, sBlockLayer)
                };
            sf = new SelectionFilter(tvs);
            psr = ed.SelectAll(sf);
            if (psr.Status != PromptStatus.OK)
            {
                return;
            }
            objIdArr = psr.Value.GetObjectIds();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < objIdArr.Length; i++)
                {
                    DBObject dbObj = objIdArr[i].GetObject(OpenMode.ForRead);//取得对象
                    if (dbObj == null)
                        continue;
                    BlockReference pBlockRef = (BlockReference)dbObj;
                    int iAttCount = pBlockRef.AttributeCollection.Count;
                    // Every attribute containing "+" is collected, whichever block it is on;
                    // pairing listStr[i] with listBR[i] below holds only when each block
                    // contributes exactly one such attribute.
                    foreach (ObjectId arObjId in pBlockRef.AttributeCollection)
                    {
                        AttributeReference pAR = tr.GetObject(arObjId, OpenMode.ForRead) as AttributeReference;
                        if (pAR.TextString.Contains("+"))
                        {
                            listStr.Add(pAR.TextString);
                        }
                    }
                    listBR.Add(pBlockRef);
                }
            }
            if (listStr.Count != 2) return; //必须等于两个
            CultureInfo thisCultureInfo = new CultureInfo("en-US");
            string strStart, strEnd;
            // Compares the texts as strings, not as numbers, so "K10+000" sorts before "K9+000".
            if (listStr[0].CompareTo(listStr[1]) == -1)//0小1大
            {
                double dStart = listBR[0].Position.DistanceTo(m_pPLine.StartPoint);
                double dEnd = listBR[0].Position.DistanceTo(m_pPLine.EndPoint);
                if (dStart < dEnd)
                {
                    // Points are formatted with one decimal under en-US so that the decimal
                    // separator is a period whatever the machine's culture is.
                    strStart = m_pPLine.StartPoint.ToString("f1", thisCultureInfo);
                    strEnd = m_pPLine.EndPoint.ToString("f1", thisCultureInfo);
                }
                else
                {
                    strStart = m_pPLine.EndPoint.ToString("f1", thisCultureInfo);
                    strEnd = m_pPLine.StartPoint.ToString("f1", thisCultureInfo);
                }
            }
            else
            {
                double dStart = listBR[1].Position.DistanceTo(m_pPLine.StartPoint);
                double dEnd = listBR[1].Position.DistanceTo(m_pPLine.EndPoint);
                if (dStart < dEnd)
                {
                    strStart = m_pPLine.StartPoint.ToString("f1", thisCultureInfo);
                    strEnd = m_pPLine.EndPoint.ToString("f1", thisCultureInfo);
                }
                else
                {
                    strStart = m_pPLine.EndPoint.ToString("f1", thisCultureInfo);
                    strEnd = m_pPLine.StartPoint.ToString("f1", thisCultureInfo);
                }
            }
            // Indexes continue from the current list count, so the numbers depend on which
            // collectors ran before.
            listRailCar_MainInfo.Add(new CCoutInfo { index = listRailCar_MainInfo.Count + 1, name = "车辆基地起始点坐标", content = strStart });
            listRailCar_MainInfo.Add(new CCoutInfo { index = listRailCar_MainInfo.Count + 1, name = "车辆基地终止点坐标", content = strEnd });
        }
        /// <summary>
        /// 提取带指定内容的文字
        /// </summary>
        /// <param name="sTextTitle"></param>
        /// <returns></returns>
        public List<DBText> GetGridText(string sTextTitle)
        {
            // The parameter is used as a layer name filter, with "*" matching every layer. Only
            // single-line TEXT entities are returned, in selection order; an empty list means none
            // matched.
            List<DBText> listText = new List<DBText>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[2]
        {
                new TypedValue((int) DxfCode.Start, "TEXT"),
                new TypedValue((int) DxfCode.LayerName, sTextTitle)
        };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objIdArr = psr.Value.GetObjectIds();
                for (int i = 0; i < objIdArr.Length; i++)
                {
                    DBObject dbObj = objIdArr[i].GetObject(OpenMode.ForRead);//取得对象
                    if (dbObj == null)
                        continue;
                    DBText pText = (DBText)dbObj;
                    listText.Add(pText);
                }
            }
            return listText;
        }
        /// <summary>
        /// 获取表格中的建设位置
        /// </summary>
        public void Get_BuildingPosDescritiion()
        {
            // Looks for the first text containing "建设位置：" on any layer and stores what follows the
            // full-width colon; "建设位置：A区" yields "A区". Nothing is added when no such text exists.
            string sTextTitle = "*";
            List<DBText> listText = GetGridText(sTextTitle);
            DBText pDBTextPos = listText.Find(tt => tt.TextString.Contains("建设位置："));
            if (pDBTextPos == null)
                return;
            string strPos = pDBTextPos.TextString;
            int index = strPos.IndexOf("：");
            // The colon is searched as the full-width character, so a text written with an ASCII
            // colon is not split here.
            if (index > 0)
            {
                strPos = strPos.Substring(index + 1);
                listRailCar_MainInfo.Add(new CCoutInfo { index = listRailCar_MainInfo.Count + 1, name = "建设位置", content = strPos });
                return;
            }
        }
        /// <summary>
        /// 寻找指定高度的文字
        /// </summary>
        public void Get_BuildingHeight()
        {
            string sTextTitle = "场地标高";

            List<DBText> listText = GetGridText(sTextTitle);
        }
        /// <summary>
        /// 周边道路和出入口--无边框，前面是名称，后面是具体名称
        /// </summary>
        public void Get_Building_RoadAndInoutPort()
        {
            // Each of the two layers yields one main-info row whose content is all its texts
            // joined with a trailing comma, so "A","B" become "A,B,". The row's location is the
            // first text's position.
            string sTextTitle = "规划审查_周边道路";
            List<DBText> listText = GetGridText(sTextTitle);
            if (listText.Count > 0)
            {
                string strContent = "";
                foreach (DBText pTemp in listText)
                {
                    strContent = strContent + pTemp.TextString + ",";
                }
                XYZPoint pt = MathKit.Trans2XYZPoint(listText.First().Position);
                listRailCar_MainInfo.Add(new CCoutInfo { index = listRailCar_MainInfo.Count + 1, name = "车辆基地周边道路", content = strContent, location = pt });
            }

            sTextTitle = "规划审查_出入口";
            List<DBText> listText2 = GetGridText(sTextTitle);
            if (listText2.Count > 0)
            {
                string strContent = "";
                foreach (DBText pTemp in listText2)
                {
                    strContent = strContent + pTemp.TextString + ",";
                }
                XYZPoint pt = MathKit.Trans2XYZPoint(listText2.First().Position);
                listRailCar_MainInfo.Add(new CCoutInfo { index = listRailCar_MainInfo.Count + 1, name = "出入口", content = strContent, location = pt });
            }
        }

        /// <summary>
        /// Collects every line and polyline in the current layout on any layer, converts them to
        /// XDBBoundLine, groups them with LineGrouping and drops small groups with a limit of 3.
        /// The result is stored in groupedLines for the table readers that follow.
        /// </summary>
        public void dealCommon()
        {
            string strCurLayout = LayoutManager.Current.CurrentLayout;
            List<XDBBoundLine> allLines = new List<XDBBoundLine>();
            List<Line> listLine = new List<Line>();
            listLine = CommonDeal.GetLineCommon("*", strCurLayout);
            List<Polyline> listPline = CommonDeal.GetPlines(true, "*", strCurLayout);
            List<XDBBoundLine> listLineX = new List<XDBBoundLine>();
            List<XDBBoundLine> listLineXPline = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, listLineX);
            CommonDeal.TransPLine2XDBBoundLine(listPline, listLineXPline, true);
            allLines.AddRange(listLineX);
            allLines.AddRange(listLineXPline);
            groupedLines = LineGrouping.GroupLines(allLines);

            LineGrouping.RemoveSmallGroups(ref groupedLines, 3);
        }

        /// <summary>
        ///车辆基地使用
        /// </summary>
        public void Collect_Grid1Info_car()
        {
            // Reads the two-column table titled "用地经济技术指标表" into the main info. The line group
            // nearest the title bounds the table, the 名称 and 数量 headers give the two column X
            // ranges, and each 数量 cell defines a row whose 名称 cell becomes the item name. Every
            // item in the list then gets the center of all rows read here as its location.
            string sTextTitle = "*";
            string sTextTitleCross = "*";

            string strCurLayout = LayoutManager.Current.CurrentLayout;

            // Must come before the table lookup, because it fills groupedLines that
            // FindNearestGroup searches; Collect_Grid2HouseInfo and Collect_DesignInfo rely on
            // this call too.
            dealCommon();

            List<DBText> listText = CommonDeal.GetTextCommonByWindow(sTextTitle, strCurLayout);

            List<DBText> listTextCross = CommonDeal.GetTextCommonByWindow(sTextTitleCross, strCurLayout);
            List<DBText> listCrossTitle = listTextCross.FindAll(s => s.TextString.Contains("用地经济技术指标表"));
            if (listCrossTitle.Count == 0)
                return;
            DBText pTextTable = listCrossTitle.First();
            double dY_min_reg = 0;
            double dY_max_reg = 0;
            double dX_max_reg = 0;
            double dX_min_reg = 0;

            //拿到这一行在哪一个分组线内
            List<XDBBoundLine> groupGridLine = LineGrouping.FindNearestGroup(pTextTable.Position, groupedLines);
            Pair<double, double> minmaxY = new Pair<double, double>(dY_min_reg, dY_max_reg);
            minmaxY = LineGrouping.GetMinMaxFromGroup(groupGridLine);
            dY_min_reg = minmaxY.First;
            dY_max_reg = minmaxY.Second;

            Pair<double, double> minmaxX = new Pair<double, double>(dY_min_reg, dY_max_reg);
            minmaxX = LineGrouping.GetMinMaxXFromGroup(groupGridLine);
            double dX_min_group = minmaxX.First;
            double dX_max_group = minmaxX.Second;
            // 横向线对齐换行时使用
            List<XDBBoundLine> horizalLine = new List<XDBBoundLine>();
            //竖向线
            List<XDBBoundLine> vertialLine = new List<XDBBoundLine>();

            // Splits the grid lines by direction; the horizontal ones are later passed to
            // GetLeftRightRange and the vertical ones to GetUpDownRange.
            foreach (XDBBoundLine the in groupGridLine)
            {
                if (MathKit.IsLineHorizal(the))
                    horizalLine.Add(the);
                else
                    vertialLine.Add(the);
            }

            //X范围内的文字
            List<DBText> txtInRangeX = new List<DBText>();
            CommonDeal.CollectTextInRange(dX_min_group, dX_max_group, dY_max_reg, dY_min_reg, listTextCross, txtInRangeX);
            // The group's width serves as the search limit when finding a column's left and right
            // bounds.
            double dHeightRegion = dX_max_group - dX_min_group;
            DBText pTextName = CommonDeal.GetNearTextByName(pTextTable, txtInRangeX, "名称", -1);
            if (pTextName == null) return;
            DBText pTextAmount = CommonDeal.GetNearTextByName(pTextTable, txtInRangeX, "数量", -1);
            if (pTextAmount == null) return;

            Point3d tempMin = pTextAmount.Bounds.Value.MinPoint;
            Point3d tempMax = pTextAmount.Bounds.Value.MaxPoint;
            double dCellHeight2 = tempMax.Y - tempMin.Y;
            // Moves the upper row limit below the 数量 header by a tenth of its height, so the
            // header itself is not read as a data row.
            dY_max_reg = pTextAmount.Bounds.Value.MinPoint.Y - 0.1*dCellHeight2;

            List<DBText> listNameText = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(horizalLine, pTextName, ref dX_min_reg, ref dX_max_reg, dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX, listNameText);

            List<DBText> listAereaText = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(horizalLine, pTextAmount, ref dX_min_reg, ref dX_max_reg, dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX, listAereaText);


            List<double> locationX = new List<double>();
            List<double> locationY = new List<double>();
            List<DBText> listText_ = new List<DBText>();
            foreach (var item in listAereaText)
                listText_.Add(item);
            double dHeightOffset = 0;
            // Each value text in the 数量 column defines one row; the title row containing "车辆段经济技术"
            // is skipped.
            foreach (DBText pText in listText_)
            {
                if (pText.TextString.Contains("车辆段经济技术"))
                    continue;
                //获取框线的四个点

                tempMin = pText.Bounds.Value.MinPoint;
                tempMax = pText.Bounds.Value.MaxPoint;
                double dCellHeight = tempMax.Y - tempMin.Y;//行高
                dHeightOffset = Math.Max(dHeightOffset, dCellHeight);//取所有行的最大值

                // The row band extends 20 percent of the text height beyond each side; a text
                // spanning Y 100 to 103 gives a band from 99.4 to 103.6 before GetUpDownRange
                // refines it.
                double dCellY_reg_ = tempMin.Y - dCellHeight * 0.2;
                double dCellY_reg = tempMax.Y + dCellHeight * 0.2;
                // The search limit is ten times the tallest text seen so far; rows whose band
                // cannot be bounded by vertical lines are skipped.
                if (!CommonDeal.GetUpDownRange(vertialLine, pText, ref dCellY_reg, ref dCellY_reg_, dHeightOffset * 10))
                    continue;

                Point3d ptLocation = new Point3d();
                string strLocation = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, listAereaText, ref ptLocation);
                string rtnSectionGroup = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, listNameText);
                listRailCar_MainInfo.Add(new CCoutInfo
                {
                    index = listRailCar_MainInfo.Count + 1,
                    name = rtnSectionGroup,
                    content = strLocation
                });
                // Records both the value text and its cell position, so the center computed below
                // spans the whole read area.
                locationX.Add(pText.Position.X);
                locationX.Add(ptLocation.X);
                locationY.Add(pText.Position.Y);
                locationY.Add(ptLocation.Y);
            }

            locationX.Sort();
            locationY.Sort();
            //计算中心点
            if (locationX.Count > 0 && locationY.Count > 0)
            {
                Point3d ptCenter = new Point3d(0.5 * (locationX.First() + locationX.Last()), 0.5 * (locationY.First() + locationY.Last()), 0);
                // This overwrites the location of every item already in the list, including the
                // road and entrance rows added before this method.
                foreach (var item in listRailCar_MainInfo)
                {
                    item.location = MathKit.Trans2XYZPoint(ptCenter);
                }
            }
        }
        /// <summary>
        /// 拿到建筑物高度搜集轨道（车辆基地数据）
        /// </summary>
        /// <param name="strBuildingName">建筑物名称</param>
        /// <param name="strHightInfo">建筑物高度</param>
        /// <param name="ptPos">建筑物位置</param>
        /// <returns></returns>
        private bool GetBuildingPosByLayer(string strBuildingName, ref string strHightInfo, ref Point3d ptPos)
        {
            // Reads the texts on layer "规划审查_" plus the building name. "X=" and "Y=" texts give a
            // coordinate, stored in ptPos after conversion to layout space, and a "%%P0.000=" text
            // gives the ground-floor level. It returns true only when both coordinates were found
            // and parsed.
            string sLayerRoot = "规划审查_";
            string sLayerName = sLayerRoot + strBuildingName;

            List<DBText> lstText = CommonDeal.GetTextCommon(sLayerName);

            DBText pTextXYZ = lstText.Find(s => s.TextString.Contains("X="));
            if (pTextXYZ == null) return false;
            bool bSuccess = false;
            try
            {
                DBText pTextXYZ2 = lstText.Find(s => s.TextString.Contains("Y="));
                if (pTextXYZ2 != null)
                {
                    string strX = pTextXYZ.TextString.Substring(2);
                    string strY = pTextXYZ2.TextString.Substring(2);

                    // The number after "X=" becomes the point's Y and the one after "Y=" its X,
                    // matching ProcessVertex, which writes a vertex's Y as XPos.
                    Point3d pt = new Point3d(Convert.ToDouble(strY), Convert.ToDouble(strX), 0);
                    ptPos = CommonDeal.TransToLayout_3d(m_vp, pt);
                    bSuccess = true;
                }

                // "%%P" is AutoCAD's code for the plus-minus sign; Substring(9) drops the nine
                // characters of "%%P0.000=".
                DBText pTextHeight = lstText.Find(s => s.TextString.Contains("%%P0.000="));
                if (pTextHeight != null)
                {
                    //%% P0.000 = 4.95
                    strHightInfo = pTextHeight.TextString.Substring(9);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return bSuccess;
        }

        /// <summary>
        /// 搜集房屋基本统计表
        /// </summary>
        public void Collect_Grid2HouseInfo()
        {
            // Reads the table titled "房屋统计一览表" into listRailCar_HouseInfo and into sheet rows from
            // row 2 on. It locates the column headers 名称, 结构类型 and 建筑面积, plus the 地上/地下
            // sub-headers under 规模, 层数 and 高度, and takes one row per text in the 名称 column. Any
            // missing header ends the method before a row is added.
            string sTextTitle = "*";
            string sTextTitleCross = "*";
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(sTextTitleCross, LayoutManager.Current.CurrentLayout);
            DBText listCrossTitle = listText.Find(s => s.TextString.Contains("房屋统计一览表"));
            if (listCrossTitle == null)
                return;
            DBText pTextTable = listCrossTitle;
            double dY_min_reg = 0;
            double dY_max_reg = 0;
            double dX_max_reg = 0;
            double dX_min_reg = 0;

            //拿到这一行在哪一个分组线内
            List<XDBBoundLine> groupGridLine = LineGrouping.FindNearestGroup(pTextTable.Position, groupedLines);
            Pair<double, double> minmaxY = new Pair<double, double>(dY_min_reg, dY_max_reg);
            minmaxY = LineGrouping.GetMinMaxFromGroup(groupGridLine);
            dY_min_reg = minmaxY.First;
            dY_max_reg = minmaxY.Second;

            Pair<double, double> minmaxX = new Pair<double, double>(dY_min_reg, dY_max_reg);
            minmaxX = LineGrouping.GetMinMaxXFromGroup(groupGridLine);
            double dX_min_group = minmaxX.First;
            double dX_max_group = minmaxX.Second;
            //竖向线
            List<XDBBoundLine> vertialLine = new List<XDBBoundLine>();
            //横向线对齐换行时使用
            List<XDBBoundLine> horizalLine = new List<XDBBoundLine>();
            foreach (XDBBoundLine the in groupGridLine)
            {
                if (MathKit.IsLineHorizal(the))
                    horizalLine.Add(the);
                else
                    vertialLine.Add(the);
            }

            //X范围内的文字
            List<DBText> txtInRangeX = new List<DBText>();
            CommonDeal.CollectTextInRange(dX_min_group, dX_max_group, dY_max_reg, dY_min_reg, listText, txtInRangeX);
            double dHeightRegion = dX_max_group - dX_min_group;
            DBText dBTextName = CommonDeal.GetNearTextByName(pTextTable, txtInRangeX, "名称", -1);
            if (dBTextName == null) return;
            List<DBText> txtInRegionY = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextName, ref dX_min_reg, ref dX_max_reg, dHeightRegion))
                return;
            // Sets the top limit 0.5 drawing units below the 名称 header; every column below is read
            // with the same limit, so all header texts stay out.
            dY_max_reg = dBTextName.Bounds.Value.MinPoint.Y-0.5;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionY);

            DBText dBTextType = CommonDeal.GetNearTextByName(pTextTable, txtInRangeX, "结构类型", -1);
            if (dBTextType == null)
                return;
            List<DBText> txtInRegionType = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextType, ref dX_min_reg, ref dX_max_reg,
                    dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionType);

            DBText dBTextArea = CommonDeal.GetNearTextByName(pTextTable, txtInRangeX, "建筑面积", -1);
            if (dBTextArea == null)
                return;
            List<DBText> txtInRegionArea = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextArea, ref dX_min_reg, ref dX_max_reg,
                    dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionArea);

            DBText dBTextBuilsSize = CommonDeal.GetNearTextByName(pTextTable, txtInRangeX, "规模", -1);
            if (dBTextBuilsSize == null)
                return;
            // Sub-headers are searched relative to their group header, so the 地上 under 规模 is told
            // apart from the 地上 under 层数 and 高度.
            DBText dBTextBuilsSizeUp = CommonDeal.GetNearTextByName(dBTextBuilsSize, txtInRangeX, "地上", -1);
            if (dBTextBuilsSizeUp == null)
                return;
            DBText dBTextBuilsSizeDown = CommonDeal.GetNearTextByName(dBTextBuilsSize, txtInRangeX, "地下", -1);
            if (dBTextBuilsSizeDown == null)
                return;
            List<DBText> txtInRegionBuildSizeUp = new List<DBText>();
            List<DBText> txtInRegionBuildSizeDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextBuilsSizeUp, ref dX_min_reg, ref dX_max_reg,
                    dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionBuildSizeUp);
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextBuilsSizeDown, ref dX_min_reg, ref dX_max_reg,
                    dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionBuildSizeDown);

            DBText dBTextBuilsLevel = CommonDeal.GetNearTextByName(pTextTable, txtInRangeX, "层数", -1);
            if (dBTextBuilsLevel == null)
                return;
            DBText dBTextBuilsLevelUp = CommonDeal.GetNearTextByName(dBTextBuilsLevel, txtInRangeX, "地上", -1);
            if (dBTextBuilsLevelUp == null)
                return;
            DBText dBTextBuilsLevelDown = CommonDeal.GetNearTextByName(dBTextBuilsLevel, txtInRangeX, "地下", -1);
            if (dBTextBuilsLevelDown == null)
                return;
            List<DBText> txtInRegionBuildLevelUp = new List<DBText>();
            List<DBText> txtInRegionBuildLevelDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextBuilsLevelUp, ref dX_min_reg, ref dX_max_reg,
                    dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionBuildLevelUp);
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextBuilsLevelDown, ref dX_min_reg, ref dX_max_reg,
                    dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionBuildLevelDown);

            DBText dBTextHeight = CommonDeal.GetNearTextByName(pTextTable, txtInRangeX, "高度", -1);
            if (dBTextHeight == null)
                return;
            DBText dBTextHeightUp = CommonDeal.GetNearTextByName(dBTextHeight, txtInRangeX, "地上", -1);
            if (dBTextHeightUp == null)
                return;
            DBText dBTextHeightDown = CommonDeal.GetNearTextByName(dBTextHeight, txtInRangeX, "地下", -1);
            if (dBTextHeightDown == null)
                return;
            List<DBText> txtInRegionHeightUp = new List<DBText>();
            List<DBText> txtInRegionHeightDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextHeightUp, ref dX_min_reg, ref dX_max_reg,
                    dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionHeightUp);
            if (!CommonDeal.GetLeftRightRange(horizalLine, dBTextHeightDown, ref dX_min_reg, ref dX_max_reg,
                    dHeightRegion))
                return;
            CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, txtInRangeX,
                txtInRegionHeightDown);

            List<double> locationX = new List<double>();
            List<double> locationY = new List<double>();

            List<DBText> listDBTextIndex = new List<DBText>();
            foreach (var item in txtInRegionY)
                listDBTextIndex.Add(item);

            // 动态行管理代表
            int dynRows = listDBTextIndex.Count + 2;
            // Two extra rows leave room for the two header rows built by load1.
            worksheet.SetRows(dynRows);
            int iRow = 2;

            // 使用逻辑块名称列表匹配房屋名称
            string sLayerLogical = "规划审查_房屋名称";
            // All texts on layer "规划审查_房屋名称" are loaded once and matched by name for every row.
            List<DBText> logicalNames = CommonDeal.GetTextCommon(sLayerLogical, "");

            foreach (DBText pText in listDBTextIndex)
            {
                //获取框线的四个点

                Point3d tempMin = pText.Bounds.Value.MinPoint;
                Point3d tempMax = pText.Bounds.Value.MaxPoint;
                double dCellHeight = tempMax.Y - tempMin.Y;

                double dCellY_reg_ = tempMin.Y - dCellHeight * 0.2;
                double dCellY_reg = tempMax.Y + dCellHeight * 0.2;

                Point3d ptLocation = new Point3d();
                string strHeightDown = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionHeightDown, ref ptLocation);
                string strBuildingName = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionY);
                // 使用逻辑块名查找带绝对坐标的对象
                string strHightInfo = "";
                Point3d ptPos = new Point3d(0, 0, 0);
                // Fills name10 with the level text; ptPos may be replaced below by the position of
                // a matching name text.
                bool bSuccess = GetBuildingPosByLayer(strBuildingName, ref strHightInfo, ref ptPos);

                // 使用逻辑块坐标替代海量文字匹配
                bool bPosFound = false;
                // Matches by substring, so an empty cell name matches the first text in
                // logicalNames, since every string contains the empty string.
                DBText targetPosDBText = logicalNames.Find(s => s.TextString.Contains(strBuildingName));
                if (targetPosDBText != null)
                {
                    ptPos = targetPosDBText.Position;
                    bPosFound = true;
                }

                listRailCar_HouseInfo.Add(new CRoadInfo
                {
                    name1 = strBuildingName,
                    name2 = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionType),
                    name3 = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionArea),
                    name4 = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionBuildSizeUp),
                    name5 = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionBuildSizeDown),
                    name6 = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionBuildLevelUp),
                    name7 = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionBuildLevelDown),
                    name8 = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, txtInRegionHeightUp),
                    name9 = strHeightDown,
                    name10 = strHightInfo
                });

                // Only rows whose name text was found get a layout location; the others keep
                // ptlocation unset.
                if (bPosFound)
                {
                    listRailCar_HouseInfo.Last().ptlocation=MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_vp, ptPos));
                }

                // 表格填充
                worksheet[iRow, 0] = (iRow - 1).ToString();
                worksheet[iRow, 1] = listRailCar_HouseInfo.Last().name1;
                worksheet[iRow, 2] = listRailCar_HouseInfo.Last().name2;
                worksheet[iRow, 3] = listRailCar_HouseInfo.Last().name3;
                worksheet[iRow, 4] = listRailCar_HouseInfo.Last().name4;
                worksheet[iRow, 5] = listRailCar_HouseInfo.Last().name5;
                worksheet[iRow, 6] = listRailCar_HouseInfo.Last().name6;
                worksheet[iRow, 7] = listRailCar_HouseInfo.Last().name7;
                worksheet[iRow, 8] = listRailCar_HouseInfo.Last().name8;

                iRow++;

                locationX.Add(pText.Position.X);
                locationX.Add(ptLocation.X);
                locationY.Add(pText.Position.Y);
                locationY.Add(ptLocation.Y);
            }

            locationX.Sort();
            locationY.Sort();
            //计算中心点
            if (locationX.Count > 0 && locationY.Count > 0)
            {
                // The smallest and largest X and Y of all rows form one box, converted through
                // m_vp; every house item gets the same two corners and a serial index from 1.
                Point3d min8 = CommonDeal.TransToLayout_3d(m_vp, new Point3d(locationX.First(), locationY.First(), 0));
                Point3d max12 = CommonDeal.TransToLayout_3d(m_vp, new Point3d(locationX.Last(), locationY.Last(), 0));
                int iIndex = 0;
                foreach (var item in listRailCar_HouseInfo)
                {
                    item.index = (iIndex + 1).ToString();
                    item.ptLeftDown = MathKit.Trans2XYZPoint(min8);
                    item.ptRightUp = MathKit.Trans2XYZPoint(max12);
                    iIndex++;
                }
            }
        }
        /// <summary>
        /// Reads boundary coordinate tables marked by texts containing "该用地范围已经测量". The headers 桩号,
        /// 测量单位, 横坐标 and 纵坐标 near each marker set the row band and three column ranges. Each
        /// distinct point number then becomes a CPointInfo with its X and Y text and a layout
        /// location.
        /// </summary>
        public void GetRedLine()
        {
            string sTextTitle = "*";
            string sTextTitleCross = "*";
            //搜集所有的文字
            List<DBText> listText = CommonDeal.GetTextCommon(sTextTitle);
            List<DBText> listTextCross = CommonDeal.GetTextCommon(sTextTitleCross);

            double dY_min_reg = 0;
            double dY_max_reg = 0;
            double dX_max_reg = 0;
            double dX_min_reg = 0;
            var temp = listTextCross.FindAll(s => s.TextString.Contains("该用地范围已经测量"));
            if (temp == null)
                return;

            foreach (DBText pText in temp)
            {
                //如果包含拐点的文字，比如有拐点1，拐点2，拐点3
                Point3d ptxy = pText.Bounds.Value.MaxPoint;
                DBText dbTextNum = CommonDeal.GetNearTextByPoint(ptxy, listTextCross, "桩号", -1, false, -1, true);
                if (dbTextNum == null)
                {
                    continue;
                }
                DBText dbTextShape = CommonDeal.GetNearTextByPoint(ptxy, listTextCross, "测量单位", -1, false, -1, true);// Area boundary (Map Projection Coordinate)

                if (dbTextShape == null)
                {
                    continue;
                }

                // The data rows lie between one unit below the 桩号 header and one unit above the
                // 测量单位 text.
                dY_max_reg = dbTextNum.Bounds.Value.MinPoint.Y - 1;
                dY_min_reg = dbTextShape.Bounds.Value.MaxPoint.Y + 1;

                List<DBText> listNumInfo = new List<DBText>();

                // A failed column search ends the whole method, while a missing header only skips
                // to the next marker text.
                if (!CommonDeal.GetLeftRightRange(listLineAll, dbTextNum, ref dX_min_reg, ref dX_max_reg, 40))
                    return;
                CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, listTextCross, listNumInfo);

                DBText dbTextX = CommonDeal.GetNearTextByPoint(ptxy, listTextCross, "横坐标", -1, false, -1, true);

                if (dbTextX == null)
                {
                    continue;
                }
                List<DBText> listLXInfo = new List<DBText>();

                if (!CommonDeal.GetLeftRightRange(listLineAll, dbTextX, ref dX_min_reg, ref dX_max_reg, 40))
                    return;
                CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, listTextCross, listLXInfo);


                DBText dbTextY = CommonDeal.GetNearTextByPoint(ptxy, listTextCross, "纵坐标", -1, false, -1, true);
                if (dbTextY == null)
                {
                    continue;
                }
                List<DBText> listLYInfo = new List<DBText>();

                if (!CommonDeal.GetLeftRightRange(listLineAll, dbTextY, ref dX_min_reg, ref dX_max_reg, 40))
                    return;
                CommonDeal.CollectTextInRange(dX_min_reg, dX_max_reg, dY_max_reg, dY_min_reg, listTextCross, listLYInfo);

                List<string> hadFind = new List<string>();
                List<CPointInfo> lstPointInfo = new List<CPointInfo>();
                foreach (DBText itemIndex in listNumInfo)
                {
                    // Duplicates are found by substring: once "J12" is stored, a later "J1" is
                    // skipped as well.
                    string find = hadFind.Find(s => s.Contains(itemIndex.TextString));
                    if (find != null)
                        continue;
                    hadFind.Add(itemIndex.TextString);

                    Point3d tempMin = itemIndex.Bounds.Value.MinPoint;
                    Point3d tempMax = itemIndex.Bounds.Value.MaxPoint;
                    double dCellHeight = tempMax.Y - tempMin.Y;

                    double dCellY_reg_ = tempMin.Y - dCellHeight * 0.2;
                    double dCellY_reg = tempMax.Y + dCellHeight * 0.2;
                    Point3d ptworld = new Point3d();
                    string strX = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, listLXInfo);
                    string strY = CommonDeal.Collect_CellInfo(dCellY_reg_, dCellY_reg, listLYInfo);
                    try
                    {
                        // When either coordinate is not a number, the catch leaves ptworld at its
                        // default and the point is still added with that location.
                        Point3d ptModelSpaceLocationOfthisPoint = new Point3d(Convert.ToDouble(strX), Convert.ToDouble(strY), 0);

                        ptworld = CommonDeal.TransToLayout_3d(m_vp, ptModelSpaceLocationOfthisPoint);
                    }
                    catch (Exception)
                    {
                        dCellHeight = 0;
                    }
                    lstPointInfo.Add(new CPointInfo
                    {
                        Num = hadFind.Last(),
                        XPos = strX,
                        YPos = strY,
                        location = MathKit.Trans2XYZPoint(ptworld)
                    });
                }

                foreach (var t in lstPointInfo)
                {
                    listRailCar_RedPointInfo.Add(t);
                }
            }

        }
        /// <summary>
        /// Selects LWPOLYLINE and POLYLINE entities on sPLineLayer within the layout named
        /// sLayoutName, using DXF group 410. It turns every vertex into a CPointInfo through the
        /// strategy matching the entity type and appends them to listRailCar_RedPointInfo with
        /// running numbers. Other polyline kinds are skipped.
        /// </summary>
        public void DealTwoTypePolyline(string sPLineLayer, string sLayoutName = "")
        {
            Editor ed = acadApp.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[3]
            {
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE,POLYLINE"),
                new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                new TypedValue(410, sLayoutName),
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status != PromptStatus.OK)
            {
                return;
            }

            Document doc = acadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Vertices are first gathered in a local list so that the shared list is only appended
            // once all entities are read.
            List<CPointInfo> listRailCar_RedPointInfo_this = new List<CPointInfo>();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead); //块表记录
                BlockTableRecord model =
                    (BlockTableRecord)tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);


                LwPolylineVertexProcessingStrategy lwPolylineVertexProcessingStrategy = new LwPolylineVertexProcessingStrategy();
                PolylineVertexProcessingStrategy polylineVertexProcessingStrategy =
                    new PolylineVertexProcessingStrategy();
                // The starting strategy is always replaced by SetStrategy before Process, so it
                // has no effect on the result.
                VertexProcessingContext context = new VertexProcessingContext(lwPolylineVertexProcessingStrategy);

                ObjectId[] objIds = psr.Value.GetObjectIds();
                for (int i = 0; i < objIds.Length; i++)
                {
                    Entity en = (Entity)tr.GetObject(objIds[i], OpenMode.ForRead);

                    // 检查实体类型
                    if (en is Polyline)
                    {
                        // The strategy must be set for each entity, because the context keeps the
                        // last one and both polyline kinds can occur in one selection.
                        context.SetStrategy(lwPolylineVertexProcessingStrategy);
                    }
                    else if (en is Polyline2d)
                    {
                        context.SetStrategy(polylineVertexProcessingStrategy);
                    }
                    else
                    {
                        continue; // 忽略其他类型
                    }

                    // 处理顶点
                    context.Process(en, listRailCar_RedPointInfo_this);
                }
                tr.Commit();
            }
            foreach (var item in listRailCar_RedPointInfo_this)
            {
                // Overwrites the provisional number set in ProcessVertex with the next position in
                // the shared list; three vertices added to a list of 5 become "6", "7" and "8".
                item.Num = (listRailCar_RedPointInfo.Count + 1).ToString();
                listRailCar_RedPointInfo.Add(item);
            }
        }
        /// <summary>
        /// Contract for turning one entity's vertices into CPointInfo entries appended to the given
        /// list.
        /// </summary>
        public interface IVertexProcessingStrategy
        {
            void ProcessVertices(Entity entity, List<CPointInfo> list);
        }
        // 顶点处理策略基类
        public abstract class VertexProcessingStrategyBase : IVertexProcessingStrategy
        {
            public abstract void ProcessVertices(Entity entity, List<CPointInfo> list);

            /// <summary>
            /// Converts one model-space vertex into a CPointInfo. The location goes through
            /// TransModelSpacePoint.tran2dcs and then TransToLayout_3d with the shared m_vp, so
            /// m_vp must be set first, as Button_Click does. XPos takes the vertex Y and YPos the
            /// X, with three decimals under en-US; vertex (500123.4567, 3012345.1) gives XPos
            /// "3012345.100" and YPos "500123.457".
            /// </summary>
            public CPointInfo ProcessVertex(Point3d vertex3d)
            {
                CultureInfo thisCultureInfo = new CultureInfo("en-US");
                Point3d ptModelSpaceLocationOfthisPoint = TransModelSpacePoint.tran2dcs(vertex3d);
                XYZPoint xyz = new XYZPoint();

                xyz = MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_vp, ptModelSpaceLocationOfthisPoint)); //这个点会随着比例变换
                return new CPointInfo
                {
                    Num = (listRailCar_RedPointInfo.Count + 1).ToString(),
                    XPos = vertex3d.Y.ToString("f3", thisCultureInfo),
                    YPos = vertex3d.X.ToString("f3", thisCultureInfo),
                    location = xyz
                };
            }
        }

        // LWPOLYLINE 的顶点处理策略
        public class LwPolylineVertexProcessingStrategy : VertexProcessingStrategyBase
        {
            /// <summary>
            /// Reads the vertices in order by index, with Z set to 0; entities that are not
            /// Polyline add nothing.
            /// </summary>
            public override void ProcessVertices(Entity entity, List<CPointInfo> list)
            {
                Polyline lwPolyline = entity as Polyline;
                if (lwPolyline != null)
                {
                    for (int j = 0, I_count = lwPolyline.NumberOfVertices; j < I_count; j++)
                    {
                        var p2d = lwPolyline.GetPoint2dAt(j);
                        CPointInfo pointInfo = ProcessVertex(new Point3d(p2d.X, p2d.Y, 0));
                        list.Add(pointInfo);
                    }
                }
            }
        }

        // POLYLINE 的顶点处理策略
        public class PolylineVertexProcessingStrategy : VertexProcessingStrategyBase
        {
            /// <summary>
            /// Uses the entity's stretch points as its vertex list; entities that are not
            /// Polyline2d add nothing.
            /// </summary>
            public override void ProcessVertices(Entity entity, List<CPointInfo> list)
            {
                Polyline2d polyline = entity as Polyline2d;
                if (polyline != null)
                {
                    Point3dCollection pts = new Point3dCollection();
                    polyline.GetStretchPoints(pts);
                    for (int j = 0, I_count = pts.Count; j < I_count; j++)
                    {
                        CPointInfo pointInfo = ProcessVertex(pts[j]);
                        list.Add(pointInfo);
                    }
                }
            }
        }

        // 上下文类，用于决策如何处理顶点
        public class VertexProcessingContext
        {
            /// <summary>
            /// The strategy used by Process, replaced through SetStrategy.
            /// </summary>
            private IVertexProcessingStrategy _strategy;

            public VertexProcessingContext(IVertexProcessingStrategy strategy)
            {
                _strategy = strategy;
            }

            public void SetStrategy(IVertexProcessingStrategy strategy)
            {
                _strategy = strategy;
            }

            /// <summary>
            /// Forwards to the current strategy.
            /// </summary>
            public void Process(Entity entity, List<CPointInfo> list)
            {
                _strategy.ProcessVertices(entity, list);
            }
        }
        /// <summary>
        ///   获取左上的文字点
        /// </summary>
        /// <param name="textNum"></param>
        /// <param name="listTextPos"></param>
        /// <param name="dblXStart"></param>
        /// <returns></returns>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblXStart)
        {
            // Walks a probe segment downward from textNum in steps of 1.2 times its height. At
            // each step it takes the first text in listTextPos whose bounding-box diagonal the
            // probe crosses. Found texts are removed from the caller's list, so each is returned
            // once. The walk stops after four empty steps in a row or after 9999 steps.
            Point3d posleft = textNum.Bounds.Value.MinPoint;
            Point3d posRight = textNum.Bounds.Value.MaxPoint;
            double disOffset = (posRight.Y - posleft.Y) * 1.2;

            // The probe runs from the text's top, moved left by dblXStart, down to its bottom
            // right corner.
            posRight = new Point3d(posRight.X, posleft.Y, 0);
            posleft = new Point3d(posleft.X - dblXStart, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d posMid = MathKit.GetMidPoint3d(posleft, posRight);

            List<DBText> listText = new List<DBText>();
            int iNum = 0;//搜集到的文本
            for (int i = 1; i < 10000; i++)
            {
                posleft = posleft - Vector3d.YAxis * disOffset;
                posRight = posRight - Vector3d.YAxis * disOffset;
                XDBBoundLine lineHorizon = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(posleft, posRight);
                // iNum counts steps since the last hit and is reset on each hit; four empty steps,
                // or 4.8 text heights below the last hit, end the walk.
                iNum++;
                //获取每一个文字
                int idx = 0;

                foreach (DBText item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;

                    if (item.TextString.Contains("车辆段经济技术指标表")) continue;
                    Point3d minPoint = item.Bounds.Value.MinPoint;
                    Point3d maxPoint = item.Bounds.Value.MaxPoint;
                    minPoint = new Point3d(minPoint.X, minPoint.Y, 0);
                    maxPoint = new Point3d(maxPoint.X, maxPoint.Y, 0);
                    XDBBoundLine lineVertical = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(minPoint, maxPoint);
                    XDBXYZ pInter = new XDBXYZ();
                    bool bExit = CGeo.linelineInterPoint(lineHorizon, lineVertical, pInter);
                    if (bExit)
                    {
                        var pTextExit = listText.Where(x => x.Handle == item.Handle)
                            .FirstOrDefault();
                        if (pTextExit == null)
                        {
                            listText.Add(item);
                            idx++;
                            iNum = 0;
                            //弹出该文字
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            // At most one text is taken per step, so two texts in the same row
                            // take two steps.
                            break;
                        }
                    }
                }
                if (idx == 0 && iNum == 4)
                    break;
            }
            return listText;
        }
        /// <summary>
        /// 获取桩号
        /// </summary>
        /// <param name="sText"></param>
        public void GetText(string sText)
        {
            // Reads the chainage texts on layer sText. A text with "起始" gives the start and any
            // other text with "K" gives the end, the last such text winning. It adds start, end,
            // the length between them in metres and a width of 40 to the main info. Nothing is
            // added unless both a start and an end are found.
            List<DBText> listText = new List<DBText>();
            Document doc = acadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = acadApp.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[2]
        {
                new TypedValue((int) DxfCode.Start, "TEXT"),
                new TypedValue((int) DxfCode.LayerName, sText)
        };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objIdArr = psr.Value.GetObjectIds();
                for (int i = 0; i < objIdArr.Length; i++)
                {
                    DBObject dbObj = objIdArr[i].GetObject(OpenMode.ForRead);//取得对象
                    if (dbObj == null)
                        continue;
                    DBText pText = (DBText)dbObj;
                    listText.Add(pText);
                }
            }
            if (listText.Count == 0)
                return;

            //获取end、名称、长度、宽度

            string start = "";
            string end = "";

            List<string> pTexts = new List<string>();
            List<Point3d> pPoints = new List<Point3d>();//桩号文字
            //获取桩号
            foreach (DBText text in listText)
            {
                if (!text.TextString.Contains("K"))
                    continue;
                int index = text.TextString.LastIndexOf('K');

                // The last "K" must sit at index 2 or later, so a text beginning with "K" is
                // skipped.
                if (index <= 1)
                    continue;
                pTexts.Add(text.TextString.Substring(index));
                pPoints.Add(text.Position);

                if (text.TextString.Contains("起始"))
                {
                    start = text.TextString.Substring(index);
                }
                else
                {
                    end = text.TextString.Substring(index);
                }
            }

            if (start.Length == 0 || end.Length == 0)
                return;
            string sLength = "";
            string sHeight = "";
            double iStartCode = 0, iEndCode = 0;
            string[] sArray = new string[] { "+" };
            string[] Stringpieces;
            // Drops the "K" and splits on "+"; kilometres times 1000 plus metres gives the code,
            // so "K12+345" yields 12345 and "K13+100" yields 13100, a length of 755.
            string temp = start.Substring(1);
            Stringpieces = temp.Split(sArray, StringSplitOptions.RemoveEmptyEntries);

            if (Stringpieces.Length == 2)
            {
                iStartCode = 1000 * Convert.ToDouble(Stringpieces[0]);
                iStartCode += Convert.ToDouble(Stringpieces[1]);
            }

            temp = end.Substring(1);
            Stringpieces = temp.Split(sArray, StringSplitOptions.RemoveEmptyEntries);

            if (Stringpieces.Length == 2)
            {
                iEndCode = 1000 * Convert.ToDouble(Stringpieces[0]);
                iEndCode += Convert.ToDouble(Stringpieces[1]);
            }

            sLength = (iEndCode - iStartCode).ToString();

            sHeight = 40.ToString();

            listRailCar_MainInfo.Add(new CCoutInfo
            {
                index = listRailCar_MainInfo.Count + 1,
                name = "起点桩号",
                content = start
            });
            listRailCar_MainInfo.Add(new CCoutInfo
            {
                index = listRailCar_MainInfo.Count + 1,
                name = "终点桩号",
                content = end
            });
            listRailCar_MainInfo.Add(new CCoutInfo
            {
                index = listRailCar_MainInfo.Count + 1,
                name = "车辆基地全长",
                content = sLength
            });
            listRailCar_MainInfo.Add(new CCoutInfo
            {
                index = listRailCar_MainInfo.Count + 1,
                name = "车辆基地宽度",
                content = sHeight
            });
        }

        public void Collect_DesignInfo()
        {
            // groupedLines is null until dealCommon has run; the main design table is then found
            // by its title "设计标准表".
            if (groupedLines == null) return;
            CommonDeal.Collect_DesignInfoByGroupLine(groupedLines, "设计标准表", ref listRailCar_DesignInfo);

        }

        /// <summary>
        /// Runs one complete extraction. It hides the window so entities can be picked in the
        /// drawing and resets the four status labels to red. It then exports the boundary and
        /// building outline layers, and collects all data inside one transaction. Each status label
        /// turns green when its list ends up non-empty.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            System.Windows.Media.Color color1 = System.Windows.Media.Color.FromRgb(255, 0, 0);
            this.status1.Text = "未提取";
            this.status1.Foreground = new System.Windows.Media.SolidColorBrush(color1);

            this.status11.Text = "未提取";
            this.status11.Foreground = new System.Windows.Media.SolidColorBrush(color1);

            this.status2.Text = "未提取";
            this.status2.Foreground = new System.Windows.Media.SolidColorBrush(color1);

            this.status3.Text = "未提取";
            this.status3.Foreground = new System.Windows.Media.SolidColorBrush(color1);

            sProjectName = this.projectName.Text;

            // Clearing the static lists first means each run replaces the previous results rather
            // than adding to them.
            listRailCar_MainInfo.Clear();
            ClearData();
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;
            // If the window pick fails, the window is shown again and nothing is collected.
            if (!CommonDeal.GetEntityByWindow())
            {

                Show();
                return;
            }


            //逻辑导图
            try
            {
                string sTime = "登图文件.dwg";

                sTime = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Railway_CarBase) + sTime;
                // A failed export is only written to the command line; collection goes on.
                CommonDeal.ExportEntityByLayer("规划审查_用地红线,规划审查_房屋轮廓", sTime);
            }
            catch (Exception ex)
            {
                acDoc.Editor.WriteMessage($"\n捕捉到异常：");
                acDoc.Editor.WriteMessage(ex.Message);
            }

            Show();

            // The collectors open objects through ObjectId.GetObject, which needs this enclosing
            // transaction.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction transaction = db.TransactionManager.StartTransaction())

            {
                string stablePLINE = "成果";

                List<Line> lstLine = CommonDeal.GetLineCommon(stablePLINE, "MODEL");

                List<Polyline> lstPLine = CommonDeal.GetPlines(false, stablePLINE, "MODEL");
                List<XDBBoundLine> lstLineX = new List<XDBBoundLine>();
                List<XDBBoundLine> lstLineXPLine = new List<XDBBoundLine>();

                CommonDeal.TransLine2XDBBoundLine(lstLine, lstLineX);
                CommonDeal.TransPLine2XDBBoundLine(lstPLine, lstLineXPLine, true);
                // Only horizontal lines from layer "成果" in model space are kept, as the
                // row-aligned lines GetRedLine needs.
                listLineAll.Clear();
                foreach (var item in lstLineX)
                {
                    if (MathKit.IsLineHorizal(item))
                    {
                        listLineAll.Add(item);
                    }
                }
                foreach (var item in lstLineXPLine)
                {
                    if (MathKit.IsLineHorizal(item))
                    {
                        listLineAll.Add(item);
                    }
                }
                //获取table 视口
                m_vp = CommonDeal.GetViewPortOfBigArea(db);

                // The order matters: Collect_Grid1Info_car fills groupedLines for the collectors
                // after it and overwrites the location of main rows added before it. An exception
                // skips the remaining collectors but keeps what was already added.
                try
                {
                    Get_BuildingPosDescritiion();
                    Get_BuildingHeight();
                    Get_Building_RoadAndInoutPort();
                    Collect_Grid1Info_car();
                    Collect_Grid2HouseInfo();
                    GetRedLineByPLine();
                    Collect_DesignInfo();
                }
                catch (Exception exx)
                {
                    acDoc.Editor.WriteMessage("捕捉到数据搜集的异常：" + exx.Message + "\n");
                }
                // Committed even after a collector failed; the collectors only read.
                transaction.Commit();
            }

            color1 = System.Windows.Media.Color.FromRgb(0, 255, 0);
            if (listRailCar_MainInfo.Count > 0)
            {
                this.status1.Text = "提取成功";
                this.status1.Foreground = new System.Windows.Media.SolidColorBrush(color1);
            }
            if (listRailCar_HouseInfo.Count > 0)
            {
                this.status11.Text = "提取成功";
                this.status11.Foreground = new System.Windows.Media.SolidColorBrush(color1);
            }
            if (listRailCar_RedPointInfo.Count > 0)
            {
                this.status2.Text = "提取成功";
                this.status2.Foreground = new System.Windows.Media.SolidColorBrush(color1);
            }
            if (listRailCar_DesignInfo.Count > 0)
            {
                this.status3.Text = "提取成功";
                this.status3.Foreground = new System.Windows.Media.SolidColorBrush(color1);
            }
        }


        /// <summary>
        /// 内容都在点击主界面中的导出按钮之后产生的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Checks run in order: a project name, then the three required lists, then a selected
            // plot style; the first failure shows a warning and stops.
            sProjectName = this.projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (IsHaveNullDatas())
                return;

            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // A fresh TotalData is created for each export and filled by
            // InitDataInfo_MainStationCar before the dialog sees it.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_MainStationCar();

            TotalData tempXTotalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            SelfCheck_Railway SWin = SelfCheck_Railway.GetInstance(tempXTotalData, true);
            SWin.WindowState = System.Windows.WindowState.Normal;
            // The self-check dialog is modal; the export runs only when it reports IsExport.
            SWin.ShowDialog();

            if (SWin.IsExport)
            {
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_Railway_CarBase, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
        /// <summary>
        /// Collects red line vertices from polylines on layer "规划审查_用地红线" in model space. It writes
        /// a note to the command line when the shared list is still empty afterwards.
        /// </summary>
        private void GetRedLineByPLine()
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            DealTwoTypePolyline("规划审查_用地红线", "MODEL");
            if (listRailCar_RedPointInfo.Count == 0)
            {
                acDoc.Editor.WriteMessage("在【{0}】图层，未搜集到用地红线\n", "规划审查_用地红线");
                return;
            }
        }
    }
}
