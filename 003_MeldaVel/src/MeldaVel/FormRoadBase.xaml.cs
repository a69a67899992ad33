/*
 * Builds a WPF window that pulls two tables out of the active AutoCAD drawing and exports them.
 * The shared static lists are bound to Grid1 and Grid2. Pressing confirm lets the user
 * window-select an area, then fills the lists inside one transaction. It first reads station/name
 * texts from two fixed layers. It then reads a control-point table whose station, X and Y columns
 * are located from header texts and horizontal lines. Export validates the project name, both
 * lists and the plot style, runs a self-check dialog, and writes a plan .bdb file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MeldaVel.interactive.input;
using GeolibAdapter;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AutoCAD;

namespace MeldaVel
{
    public partial class FormRoadBase : Window
    {
        /// <summary>
        /// Project name copied from the text box on both extraction and export.
        /// </summary>
        public static string sProjectName = "";
        /// <summary>
        /// Public static, so both lists outlive any single window and are reached without an
        /// instance. The constructor clears them, so each new window starts empty.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listRoadBase_MainInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// Rows of station number, X text, Y text and converted location, filled only by
        /// GetControlPoints.
        /// </summary>
        public static ObservableCollection<CPointInfo> listRoadBase_ControlPointInfo = new ObservableCollection<CPointInfo>();

        // 清空数据，1.主要参数指标表、2.区间路基控制点坐标表
        private void ClearData()
        {
            listRoadBase_MainInfo.Clear();
            listRoadBase_ControlPointInfo.Clear();
        }

        // 判断两个表列中是否存在空列
        private bool IsHaveNullDatas()
        {
            // Export needs both tables; one empty list is enough to warn and block it.
            if (listRoadBase_MainInfo.Count == 0 || listRoadBase_ControlPointInfo.Count == 0)
            {
                MessageBox.Show("【主要参数指标表】、【区间路基控制点坐标表】这两个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Viewport used to map drawing points into layout coordinates. It is found on the first
        /// extraction and then reused for the life of this window.
        /// </summary>
        Viewport m_vp = null;
        public FormRoadBase()
        {
            InitializeComponent();
            // 绑定到表格Grid1
            Grid1.DataContext = listRoadBase_MainInfo;
            // 绑定到表格Grid2
            Grid2.DataContext = listRoadBase_ControlPointInfo;

            // Clears after binding, so rows left from an earlier window instance do not show.
            ClearData();

            Document doc = acadApp.DocumentManager.MdiActiveDocument;
            AcadDocument _doc = (AcadDocument)doc.GetAcadDocument();
            // Style names come from the active layout through the COM document, so the list
            // matches what the drawing can plot with.
            string[] StyleArray = _doc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = StyleArray;
            // Sets the text only; SelectedItem is what export reads, so this name counts only if
            // it is among the loaded names.
            ComboStyleSheet.Text = "monochrome.ctb";

            KeyDown += SignatureWindow_KeyDown;
            SizeChanged += MainWindow_Resize;
        }

        // 窗口大小改变时调整面板宽度
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // In the maximized state Width keeps the restored size, so a fixed width is used
            // instead.
            stack1.Width = Width;
            stack2.Width = Width;
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
            }
        }

        // 关闭时调用命令，取消GetEntity的执行
        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc = acadApp.DocumentManager.MdiActiveDocument;

            // Sends a LISP cancel to the command line so a selection prompt still waiting in the
            // editor is aborted when the window goes away.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        // 打印样式选择改变的时候
        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        // 按esc的时候关闭窗口	
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            bool esc = e.Key == System.Windows.Input.Key.Escape;
            if (esc)
            {
                if (this != null)
                {
                    Close();
                }
            }
        }

        // 获取指定的文本
        public List<DBText> GetGridText(string sTextTitle)
        {
            // An empty list is returned when SelectAll does not report OK, for example when no
            // text matches.
            List<DBText> listText = new List<DBText>();

            Document doc = acadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = acadApp.DocumentManager.MdiActiveDocument.Editor;

            // 按文字类型和图层过滤
            TypedValue[] filterlist = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start,"TEXT"),
                new TypedValue((int)DxfCode.LayerName,sTextTitle)
            };
            // AutoCAD treats a comma in the layer pattern as "or", so one call can match several
            // layers.
            SelectionFilter filter = new SelectionFilter(filterlist);
            PromptSelectionResult resultSel = ed.SelectAll(filter);
            if (resultSel.Status == PromptStatus.OK)
            {
                ObjectId[] textId = resultSel.Value.GetObjectIds();
                for (int i = 0; i < textId.Length; i++)
                {
                    // GetObject needs an active top transaction, which Button_Click opens before
                    // calling the collectors.
                    DBObject obj = textId[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    DBText pText = (DBText)obj;
                    listText.Add(pText);
                }
            }
            return listText;
        }

        // 公共的方法当中，处理区间关联4个表格的数据
        public void Collect_Grid1Info()
        {
            // Both layers are searched together; texts with a "+" are taken as stations and the
            // rest as owner names.
            string strLayer = "规划审查_区间里程标注,规划审查_分界点里程";
            List<DBText> listAllRangeText = GetGridText(strLayer);

            Document doc = acadApp.DocumentManager.MdiActiveDocument;
            List<DBText> listRangeNums = listAllRangeText.FindAll(s => s.TextString.Contains("+"));
            if (listRangeNums.Count == 0)
            {
                doc.Editor.WriteMessage("在图层【" + strLayer + "】内，无法查找定位到桩号。\n");
                return;
            }
            // 从图区间标注、分界点里程图层找到除桩号外的权属名称
            List<DBText> listRangerightinfo = listAllRangeText.FindAll(s => !s.TextString.Contains("+"));
            // Each station is paired with the name text nearest to it. The row index is the
            // current count plus one, so the third station added gets "3".
            foreach (DBText textNum in listRangeNums)
            {
                DBText leftRangetext = CommonDeal.GetNearTextByDist(textNum.Position, listRangerightinfo);
                // 主要参数指标表....表格
                listRoadBase_MainInfo.Add(new CNamesInfo
                {
                    index = (listRoadBase_MainInfo.Count + 1).ToString(),
                    name1 = leftRangetext.TextString,
                    name2 = textNum.TextString,
                    ptlocation = MathKit.Trans2XYZPoint(CommonDeal.TransToLayout_3d(m_vp, textNum.Position))
                });
            }
        }

        // 公共的方法当中，处理区间关联4个表格的数据
        public void GetControlPoints()
        {
            // "*" matches every layer, so texts, lines and polylines are gathered from the whole
            // drawing.
            string sLayer = "*";
            string sAttachmentLayer = "*";

            var Res1 = CommonDeal.GetTextCommon(sLayer, "");
            var Res2 = CommonDeal.GetTextCommon(sAttachmentLayer, "");
            var bHorizalLines = new List<XDBBoundLine>();
            var resultlines = CommonDeal.GetLineCommon(sAttachmentLayer, "Model");
            var resultplines = CommonDeal.GetPlines(false, sAttachmentLayer, "Model", "");
            List<XDBBoundLine> listHorizalLines1 = new List<XDBBoundLine>();
            List<XDBBoundLine> listHorizalLines2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(resultlines, listHorizalLines1, null);
            CommonDeal.TransPLine2XDBBoundLine(resultplines, listHorizalLines2, true, null);
            // Only horizontal segments from both lines and polylines are kept; they are what fixes
            // the column edges.
            foreach (var line in listHorizalLines1)
            {
                if (MathKit.IsLineHorizal(line))
                {
                    bHorizalLines.Add(line);
                }
            }
            foreach (var line in listHorizalLines2)
            {
                if (MathKit.IsLineHorizal(line))
                {
                    bHorizalLines.Add(line);
                }
            }

            double dblLeftRange = 0.0;
            double dblRightRange = 0.0;
            double dblYMin = 0.0;
            double dblYMax = 0.0;
            // 先从1.区间路基控制点坐标表格，这个表格开始找定位点,找表格的边界
            // 1.先找桩号（1个为定位，多个表格均有桩号）
            DBText textNum = Res1.Find(s => s.TextString.Contains("桩号"));
            // Without the station header no table can be located, so nothing is added.
            if (textNum == null) return;
            var dbMaxpt = textNum.Bounds.Value.MaxPoint;
            // 2.1定位X方向
            var textX = CommonDeal.GetNearTextByPoint(dbMaxpt, Res2, "X坐标", -1, false, -1, true);
            // The X and Y headers are searched near the station header's upper-right corner.
            if (textX == null) return;
            // 2.2定位Y方向
            var textY = CommonDeal.GetNearTextByPoint(dbMaxpt, Res2, "Y坐标", -1, false, -1, true);
            if (textY == null) return;

            // These are the station column's cells below the header; their count sets how many
            // rows are produced.
            var listIntText = CommonDeal.GetInteractText(textNum, Res2, 0, 0, null);

            if (listIntText.Count == 0) return;
            // 上下边界作为2条Limit线组成的一个框	
            dblYMax = textNum.Bounds.Value.MinPoint.Y - 1.0;
            // Rows lie between just under the header and just under the last station cell, each
            // with a one-unit margin.
            dblYMin = listIntText.Last().Bounds.Value.MinPoint.Y - 1.0;
            List<DBText> listLeftText = new List<DBText>();// X坐标
            // 获取X坐标列的左右边界
            if (!CommonDeal.GetLeftRightRange(bHorizalLines, textX, ref dblLeftRange, ref dblRightRange, 40)) return;
            CommonDeal.CollectTextInRange(dblLeftRange, dblRightRange, dblYMax, dblYMin, Res2, listLeftText);

            List<DBText> listRightText = new List<DBText>();// Y坐标
            if (!CommonDeal.GetLeftRightRange(bHorizalLines, textY, ref dblLeftRange, ref dblRightRange, 40)) return;
            CommonDeal.CollectTextInRange(dblLeftRange, dblRightRange, dblYMax, dblYMin, Res2, listRightText);

            List<CPointInfo> listElements = new List<CPointInfo>();
            List<DBText> listNum = new List<DBText>();
            // The loop walks a copy of the station cells, and each one defines one output row.
            foreach (var textInt in listIntText)
            {
                listNum.Add(textInt);
            }
            // 合并3列的数据
            foreach (var textInt in listNum)
            {
                Point3d start = textInt.Bounds.Value.MinPoint;
                Point3d stop = textInt.Bounds.Value.MaxPoint;
                double dblHeightFont = stop.Y - start.Y;
                // A row band is the cell's height widened by 20% on each side. A cell from Y 100
                // to 103.5 (height 3.5) gives a band from 99.3 to 104.2. X and Y cells whose texts
                // fall in it join the row.
                double dblYTargetMin = start.Y - (dblHeightFont * 0.2);
                double dblYTargetMax = stop.Y + (dblHeightFont * 0.2);
                // 真实布局的坐标系
                Point3d modelPos = new Point3d();
                // 先从桩号列开始找
                string strNumText = CommonDeal.Collect_CellInfo(dblYTargetMin, dblYTargetMax, listIntText);
                // X坐标
                string strLeft = CommonDeal.Collect_CellInfo(dblYTargetMin, dblYTargetMax, listLeftText);
                // Y坐标
                string strRight = CommonDeal.Collect_CellInfo(dblYTargetMin, dblYTargetMax, listRightText);
                try
                {
                    // The Y-column value becomes the point's X and the X-column value its Y. If
                    // either text fails to parse, the row is still added with modelPos left at the
                    // origin.
                    modelPos = CommonDeal.TransToLayout_3d(m_vp, new Point3d(Convert.ToDouble(strRight), Convert.ToDouble(strLeft), 0));
                }
                catch (Exception)
                {
                    dblHeightFont = 0;
                }
                listElements.Add(new CPointInfo
                {
                    Num = strNumText,
                    XPos = strLeft,
                    YPos = strRight,
                    location = MathKit.Trans2XYZPoint(modelPos)
                });
            }
            // Rows reach the bound list only after the whole table is built.
            foreach (var element in listElements)
            {
                listRoadBase_ControlPointInfo.Add(element);
            }
        }

        /// <summary>
        /// Walks down from a header text one row at a time and collects the texts that a sloping
        /// probe segment crosses. Matched texts are removed from the caller's list.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblXStart)
        {
            // 真实布局的坐标系
            Point3d start = textNum.Bounds.Value.MinPoint;
            Point3d stop = textNum.Bounds.Value.MaxPoint;
            // Row pitch is 1.2 times the header's text height.
            double dblHeight = (stop.Y - start.Y) * 1.2;
            stop = new Point3d(stop.X, start.Y, 0);
            // The probe runs from the header's top-left, pushed left by dblXStart, to its
            // bottom-right. With header bounds (10,100)-(30,104) the pitch is 4.8, and the first
            // probe spans Y 99.2 to 95.2.
            start = new Point3d(start.X - dblXStart, textNum.Bounds.Value.MaxPoint.Y, 0);
            List<DBText> listResult = new List<DBText>();
            int reachTopCount = 0;
            // The scan stops after four empty rows in a row, or at the 10000-row cap.
            for (int nextRow = 1; nextRow < 10000; nextRow++)
            {
                start -= Vector3d.YAxis * dblHeight;
                stop -= Vector3d.YAxis * dblHeight;
                var selectline = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(start, stop);
                reachTopCount++;
                int nAddElement = 0;
                foreach (var item in listTextPos)
                {
                    // The header itself and the title text are never taken as cells.
                    if (textNum.Handle == item.Handle)
                    {
                        continue;
                    }
                    if (item.TextString.Contains(@"车辆段经济技术指标表"))
                    {
                        continue;
                    }
                    Point3d min = item.Bounds.Value.MinPoint;
                    Point3d Max = item.Bounds.Value.MaxPoint;
                    min = new Point3d(min.X, min.Y, 0);
                    Max = new Point3d(Max.X, Max.Y, 0);
                    // Each candidate is reduced to its bounding-box diagonal, flattened to Z = 0,
                    // so a crossing means the probe passes through the text box.
                    var testRec = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(min, Max);
                    XDBXYZ pOutXYZ = new XDBXYZ();
                    bool res = CGeo.linelineInterPoint(selectline, testRec, pOutXYZ);
                    if (res)
                    {
                        var cur = listResult.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (cur == null)
                        {
                            listResult.Add(item);
                            nAddElement++;
                            reachTopCount = 0;
                            // At most one text is taken per row. The break is required because
                            // RemoveAll has just changed the list being enumerated.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                }
                // reachTopCount resets on every hit, so reaching 4 means four consecutive rows
                // found nothing.
                if (nAddElement == 0 && reachTopCount == 4)
                {
                    break;
                }
            }
            return listResult;
        }

        // 确认按钮，已经搜集到坐标位置信息
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden so the user can pick in the drawing; both exits of the
            // selection show it again.
            Hide();
            // 默认初始值为全部提取失败
            Color color_yes_color_red = Color.FromRgb(255, 0, 0);
            // Both statuses start red and turn green only for lists that end up non-empty.
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(color_yes_color_red);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(color_yes_color_red);

            sProjectName = projectName.Text;
            // Clearing before selection means a cancelled pick leaves both tables empty.
            ClearData();

            Document doc = acadApp.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;
            // 框选的方式
            bool isOK = CommonDeal.GetEntityByWindow();
            if (isOK == false)
            {
                Show();
                return;
            }
            Show();
            // 开始事务
            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                // The collectors read entities and the viewport inside this transaction; the
                // viewport is looked up only once.
                if (m_vp == null)
                {
                    m_vp = CommonDeal.GetViewPortOfBigArea(acCurDb);
                }
                #region 处理四个图表格的数据(获取数据)
                // Collect_Grid1Info fills the main list and GetControlPoints fills the
                // control-point list; each returns early and leaves its list unchanged when its
                // texts cannot be found.
                Collect_Grid1Info();
                GetControlPoints();
                #endregion
                trans.Commit();
            }
            // 提取成功的表格显示为绿色
            Color color_yes = Color.FromRgb(0, 255, 0);
            if (listRoadBase_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color_yes);
            }
            if (listRoadBase_ControlPointInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color_yes);
            }
            return;
        }

        // 导出按钮
        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            // The name is re-read from the text box, so edits made after extraction are used.
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // 判断两个表列中是否存在空列
            if (IsHaveNullDatas())
            {
                return;
            }
            // Concatenating with "" turns a null selection into an empty string, which the length
            // check then rejects.
            CommonDeal.m_StyleSheet = "" + ComboStyleSheet.SelectedItem;
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // 区间
            OutputBdbManager.m_totalData = new TotalData();
            // A fresh TotalData must be in place before InitDataInfo_RoadRange runs, and the
            // project name is set on it afterwards.
            OutputBdbManager.InitDataInfo_RoadRange();
            TotalData total = OutputBdbManager.m_totalData;

            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            RedactionManager.UI.CheckTable.SelfCheck_RoadBase win = RedactionManager.UI.CheckTable.SelfCheck_RoadBase.GetInstance(total, true);
            win.WindowState = WindowState.Normal;
            // The self-check dialog is modal; its IsExport flag decides whether a file is written.
            win.ShowDialog();
            if (win.IsExport)
            {
                string strPlan = "_平面.bdb";
                // The output file name is the project name plus "_平面.bdb", and the selected plot
                // style is passed along.
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_Railway_RoadRangeH, false, sProjectName + strPlan, strPlan, CommonDeal.m_StyleSheet);
            }
            return;

        }
    }
}
