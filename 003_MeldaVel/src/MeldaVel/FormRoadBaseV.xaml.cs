/*
 * Collects data from the active AutoCAD drawing into two static tables that are bound to the
 * window's grids, then hands them to an export step. The extract button lets the user pick a
 * window region. Then, inside one transaction, it reads a polyline and its TEXT labels from one
 * layer to fill the first table, and aligned dimensions from another layer to fill the second. The
 * first collector must run before the second, because it initialises the station calculator and
 * the X origin that both of them use. The output button checks the project name, both tables and a
 * plot style, shows a modal check dialog, and exports only when that dialog reports IsExport.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using AutoCAD;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using CurveModelHelperTrans;
using RedactionManager.UI.CheckTable;
using GeolibAdapter;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MeldaVel
{
    public partial class FormRoadBaseV : Window
    {
        /// <summary>
        /// The two tables are static, so every instance of the window shares them. The constructor
        /// and each extraction clear them, so rows never carry over from an earlier run.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listRoadBaseV_MainInfo = new ObservableCollection<CNamesInfo>();
        public static ObservableCollection<CNamesInfo> listRoadBaseV_DealInfo = new ObservableCollection<CNamesInfo>();
        public static string sProjectName;


        private void ClearData()
        {
            listRoadBaseV_MainInfo.Clear();
            listRoadBaseV_DealInfo.Clear();
        }

        /// <summary>
        /// Returns true, after warning the user, when either table is empty. Export needs both
        /// tables filled.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listRoadBaseV_MainInfo.Count == 0 || listRoadBaseV_DealInfo.Count == 0)
            {
                MessageBox.Show("【路肩高程信息】、【地基处理信息】这两个表必须都有数据才可以导出！", "提示",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set up by Collect_Grid1Info from the nearest station label and then reused by
        /// Collect_Grid2Info. If the first collector returns early, the second reuses whatever
        /// state the calculator already had.
        /// </summary>
        private CStubCalcInfo m_stubCalc = new CStubCalcInfo();
        /// <summary>
        /// X of the polyline's first vertex, used as the zero point for station offsets in both
        /// tables. It keeps its earlier value (0 at first) when Collect_Grid1Info returns before
        /// setting it.
        /// </summary>
        private double m_dblStartX = 0;
        /// <summary>
        /// Viewport used to map model points to layout coordinates. It is fetched once, on the
        /// first extraction, and cached for the window's lifetime.
        /// </summary>
        private Viewport m_vp = null;

        public FormRoadBaseV()
        {
            InitializeComponent();
            Grid1.DataContext = listRoadBaseV_MainInfo;
            Grid2.DataContext = listRoadBaseV_DealInfo;
            // Clears the static lists, which may still hold rows from a window opened earlier.
            ClearData();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            AcadDocument aDoc = (AcadDocument)doc.GetAcadDocument();
            // Fills the combo with the plot style table names of the active layout. The default
            // text only sets the combo's displayed text; SelectedItem is what the output button
            // reads.
            var arr = (string[])aDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = arr;
            ComboStyleSheet.Text = "monochrome.ctb";

            KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);
        }

        /// <summary>
        /// The two stacks follow the window width, but a maximised window pins them to a fixed 1940
        /// instead.
        /// </summary>
        private void MainWindow_Resize(object sender, System.EventArgs e)
        {
            stack1.Width = Width;
            stack2.Width = Width;
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            // Queues a command string to the active document once the window has closed.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this != null)
                    Close();
            }
        }

        /// <summary>
        /// Returns every TEXT entity on the given layer across the whole drawing, or an empty list
        /// when the selection does not succeed. Opening each entity with GetObject needs an active
        /// top transaction, which Button_Click supplies.
        /// </summary>
        public List<DBText> GetGridText(string sTextTitle)
        {
            List<DBText> listGridText = new List<DBText>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] typeValue = new TypedValue[] { new TypedValue((int) DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextTitle) };
            SelectionFilter filter = new SelectionFilter(typeValue);
            PromptSelectionResult psr = ed.SelectAll(filter);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = psr.Value.GetObjectIds();
                for (int i = 0; i < objIds.Length; i++)
                {
                    DBObject obj = objIds[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    DBText gridText = (DBText)obj;
                    listGridText.Add(gridText);
                }
            }

            return listGridText;
        }

        public void Collect_Grid1Info()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            string sLayerName = "规划审查_路肩高程";
            var listPlines = CommonDeal.GetPlines(false, sLayerName);
            if (listPlines.Count == 0)
            {
                doc.Editor.WriteMessage("在图层【" + sLayerName + "】内，无法查找定位到高程多段线。\n");
                return;
            }
            // Only the first polyline found on the layer is used.
            Polyline plineRef = listPlines.First();

            List<DBText> listGridText = GetGridText(sLayerName);
            // Sorting by X also orders the non-"+" subset below, because FindAll keeps list order.
            // The leftmost height text therefore becomes the start height.
            listGridText.Sort((t1, t2) => t1.Position.X.CompareTo(t2.Position.X));
            if (listGridText.Count == 0)
            {
                doc.Editor.WriteMessage("在图层【" + sLayerName + "】内，无法查找定位到高程文字。\n");
                return;
            }

            List<DBText> listStubNums = listGridText.FindAll(s => s.TextString.Contains("+")); //在引线上的为桩号
            if (listStubNums.Count == 0)
            {
                doc.Editor.WriteMessage("在图层【" + sLayerName + "】内，无法查找定位到桩号。\n");
                return;
            }
            // The station label closest to the polyline's start point is taken as the starting
            // station.
            listStubNums.Sort((t1, t2) => t1.Position.DistanceTo(plineRef.StartPoint).CompareTo(t2.Position.DistanceTo(plineRef.StartPoint)));

            List<DBText> listHeightNums = listGridText.FindAll(s => !s.TextString.Contains("+"));
            if (listHeightNums.Count == 0)
            {
                doc.Editor.WriteMessage("在图层【" + sLayerName + "】内，无法查找定位到高程文字。\n");
                return;
            }

            string sStartStub = listStubNums.First().TextString;
            string sStartHeight = listHeightNums.First().TextString;
            // Start height of the profile; each vertex height is offset from this value.
            double dblStartHeight = Convert.ToDouble(sStartHeight);
            doc.Editor.WriteMessage("起始桩号为【" + sStartStub + "】，起始高程为【" + sStartHeight + "】。\n");

            int iNumber = plineRef.NumberOfVertices;
            double dblStartY = plineRef.StartPoint.Y;
            m_stubCalc.InitStartStub(sStartStub, 1000, true);

            m_dblStartX = plineRef.StartPoint.X; //系统默认0桩号的x值，属于规划高程x值的扩展
            double xScale;
            if (!double.TryParse(xscale.Text, out xScale))
            {
                doc.Editor.WriteMessage("横向比例输入无效，无法计算桩号。\n");
                return;
            }
            // One row per vertex. Example: a vertex 500 drawing units right of the start with a
            // scale of 10 gives an offset of 50, which the calculator turns into a station after
            // the start station.
            for (int i = 0; i < iNumber; i++)
            {
                Point3d pt = plineRef.GetPoint3dAt(i);
                double x = pt.X - m_dblStartX;
                x /= xScale;

                listRoadBaseV_MainInfo.Add(new CNamesInfo()
                {
                    index = (listRoadBaseV_MainInfo.Count + 1).ToString(),
                    name1 = GetHeightInfo(pt.Y - dblStartY, dblStartHeight),
                    name2 = m_stubCalc.GetNewStub(x, "f0", "f3"),
                    ptlocation = MeldaVel.interactive.input.MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_vp, pt)),
                });
            }
        }

        /// <summary>
        /// Converts a drawing Y offset into a height. Example: start 100, offset 20, scale 10 gives
        /// "102.000". The en-US culture forces '.' as the decimal separator.
        /// </summary>
        public string GetHeightInfo(double dblHeightNow, double dblFirstHeight)
        {
            CultureInfo myCI = new CultureInfo("en-US");
            double yScale = Convert.ToDouble(yscale.Text);
            string info = (dblFirstHeight + dblHeightNow / yScale).ToString("f3", myCI);
            return info;
        }

        public void Collect_Grid2Info()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            List<AlignedDimension> listAlignedDimensions = new List<AlignedDimension>();
            // Fills the list with the aligned dimensions found on the named layer.
            CommonDeal.GetAlignedDimensions("规划审查_地基处理", db, listAlignedDimensions);
            if (listAlignedDimensions.Count == 0)
            {
                ed.WriteMessage("无法查找定位到【规划审查_地基处理】图层所在的对齐标注。\n");
                return;
            }

            double xScale;
            if (!double.TryParse(xscale.Text, out xScale))
            {
                ed.WriteMessage("横向比例输入无效，无法计算桩号。\n");
                return;
            }

            CultureInfo myCI = new CultureInfo("en-US");
            foreach (var item in listAlignedDimensions)
            {
                // Length between the two extension-line points, rounded to a whole number below.
                // Example: 12.6 becomes "13".
                double dblDis = item.XLine1Point.DistanceTo(item.XLine2Point);
                listRoadBaseV_DealInfo.Add(new CNamesInfo()
                {
                    index = (listRoadBaseV_DealInfo.Count + 1).ToString(),
                    name1 = m_stubCalc.GetNewStub((item.XLine1Point.X - m_dblStartX) / xScale, "f0", "f1"),
                    name2 = item.DimensionText,
                    name3 = dblDis.ToString("f0", myCI),
                    ptlocation = MeldaVel.interactive.input.MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_vp, item.XLine1Point)),
                });
            }
        }

        /// <summary>
        /// Walks a horizontal probe segment downward from the given text and collects the other
        /// texts whose bounding-box diagonal it crosses, at most one per step. The probe runs from
        /// dblXStart left of the text's left edge to its right edge. Each step drops it by 1.2
        /// times the text height. Example: height 2.5 gives a 3.0 step, so the first probe sits 0.5
        /// below the text's bottom. Each hit is removed from the caller's listTextPos. The walk
        /// stops after four steps in a row without a hit, or after 9999 steps.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblXStart)
        {
            Point3d pt1 = textNum.Bounds.Value.MinPoint;
            Point3d pt2 = textNum.Bounds.Value.MaxPoint;
            double yStep = (pt2.Y - pt1.Y) * 1.2;
            pt2 = new Point3d(pt2.X, pt1.Y, 0);
            pt1 = new Point3d(pt1.X - dblXStart, textNum.Bounds.Value.MaxPoint.Y, 0);

            List<DBText> listResult = new List<DBText>();

            int nCont = 0;
            for (int i = 1; i < 10000; i++) //控制最多拉10000次
            {
                pt1 = pt1 - Vector3d.YAxis * yStep;
                pt2 = pt2 - Vector3d.YAxis * yStep;
                var pline = CurveModelTransHelper.trans2XDBLine(pt1, pt2);
                nCont++;

                int iHave = 0;
                foreach (var item in listTextPos)
                {
                    // Skips the starting text itself, and below that any text holding the fixed
                    // marker string.
                    if (textNum.Handle == item.Handle)
                        continue;

                    if (item.TextString.Contains("车辆段经济技术指标表"))
                        continue;

                    Point3d pt11 = item.Bounds.Value.MinPoint;
                    Point3d pt22 = item.Bounds.Value.MaxPoint;
                    pt11 = new Point3d(pt11.X, pt11.Y, 0);
                    pt22 = new Point3d(pt22.X, pt22.Y, 0);

                    var pline2 = CurveModelTransHelper.trans2XDBLine(pt11, pt22);
                    XDBXYZ interPt = new XDBXYZ();
                    var isOK = CGeo.linelineInterPoint(pline, pline2, interPt);
                    if (isOK == true)
                    {
                        DBText textData = listResult.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (textData == null)
                        {
                            listResult.Add(item);
                            iHave++;
                            // A hit resets the miss counter, so only consecutive empty steps end
                            // the walk.
                            nCont = 0;
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                }

                if (iHave == 0 && nCont == 4)
                    break;
            }

            return listResult;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hides the window while the user picks a region in the drawing. It is shown again
            // whether the pick succeeds or not.
            Hide();

            Color clrRed = Color.FromRgb(255, 0, 0);
            // Both statuses are reset to red before collecting, so a table left empty keeps the
            // red "not extracted" state.
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(clrRed);

            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(clrRed);
            sProjectName = projectName.Text;

            ClearData();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            if (!CommonDeal.GetEntityByWindow())
            {
                Show();
                return;
            }

            Show();
            // Both collectors open entities through GetObject, which needs this transaction to be
            // active.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                if (m_vp == null)
                {
                    m_vp = CommonDeal.GetViewPortOfBigArea(db);
                }

                // Order matters: Grid1 sets the station origin and calculator that Grid2 depends
                // on.
                Collect_Grid1Info();
                Collect_Grid2Info();

                trans.Commit();
            }

            Color clrGreen = Color.FromRgb(0, 255, 0);
            if (listRoadBaseV_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(clrGreen);
            }
            if (listRoadBaseV_DealInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(clrGreen);
            }
        }

        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (IsHaveNullDatas())
                return;

            // The chosen style is stored in a shared static field, which the export call below
            // also receives.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem?.ToString() ?? "";
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示",
                            MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A fresh TotalData is created and filled from the static tables for every export,
            // then given the project name before the check dialog shows it.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_RoadRangeV();
            var totaldata = OutputBdbManager.m_totalData;

            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            SelfCheck_RoadBase frm = SelfCheck_RoadBase.GetInstance(totaldata, true);
            frm.WindowState = WindowState.Normal;
            frm.ShowDialog();
            // Export runs only when the modal check dialog reports IsExport. The config name is
            // the project name with the fixed suffix added.
            if (frm.IsExport == true)
            {
                string sEndBDBName = "_纵断.bdb";
                string sConfigName = sProjectName + sEndBDBName;

                OutputBdbManager.exportbdbByType(
                    BdbProfessionType.e_Railway_RoadRangeV,
                    false, sConfigName, sEndBDBName, CommonDeal.m_StyleSheet);
            }

        }
    }
}
