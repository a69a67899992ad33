/*
 * Reads three review tables drawn as lines and text on the layer 规划审查_城市道路指标表, shows them in three
 * ReoGrid sheets and passes them on to export. The constructor builds the empty two-row headers.
 * Button_Click clears the static lists and gets a window selection. It then loads the layer's text
 * into listTextAll and its lines into groupedLines, and calls Collect_Grid1, Collect_Grid2 and
 * Collect_Grid3 in that order inside one transaction. Each Collect method finds its table by an
 * exact title, bounds each header's column and the data rows, and adds one record per row to a
 * static list and its sheet. Button_output validates the input and starts the self-check and
 * export.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using unvell.ReoGrid;
using System.Windows;
using System.Collections.Generic;
using MeldaVel.interactive.input;
using AcadCOM = AutoCAD;
using Autodesk.AutoCAD.Windows;

using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Collections.ObjectModel;
using Window = System.Windows.Window;
using System.Windows.Media;
using GeolibAdapter;

namespace MeldaVel
{
    /// <summary>
    /// FormCollectRoadPlan.xaml 的交互逻辑
    /// </summary>
    public partial class FormCollectRoadPlan : Window
    {
        // 申请数据存储容器，与界面绑定
        // listRoadInfo -> 收集的数据
        public static ObservableCollection<CRoadInfo> listRoadInfo = new ObservableCollection<CRoadInfo>(); // 道路信息
        /// <summary>
        /// Together with listRoadInfo above, these static collections hold the records of the last
        /// extraction. Button_click clears all three before it selects anything. Collect_Grid2
        /// fills this list and Collect_Grid3 fills the next one. Each record added to a list also
        /// gets a row in the matching sheet, so list order and sheet row order agree, with the
        /// sheet two rows ahead because of the header.
        /// </summary>
        public static ObservableCollection<CRoadInfo> listRoadAttatchInfo = new ObservableCollection<CRoadInfo>(); // 交通附属信息
        public static ObservableCollection<CRoadInfo> listRoadArchiInfo = new ObservableCollection<CRoadInfo>(); // 交通附属建筑信息

        /// <summary>
        /// 检测是否有数据是0
        /// </summary>
        /// <returns ></returns>
        private bool IsHaveNullDatas()
        {

            // Only the road table is checked here. An empty listRoadInfo blocks export with a
            // warning box, while empty attachment or building lists pass. The method returns true
            // when export must stop, and Button_output returns at once on true.
            if (listRoadInfo.Count == 0) // 道路信息
            {
                System.Windows.MessageBox.Show("【城市道路_审查技术指标一览表】这个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }



        /// <summary>
        /// Stretches the three stack panels to the window's current width and makes each grid 20
        /// units narrower. For example, a 1200-wide window gives panels of 1200 and grids of 1180.
        /// It runs once from the constructor, before any size-change event has fired.
        /// </summary>
        private void InitSize()
        {
            stack1.Width = this.Width;  // 1
            stack2.Width = this.Width;  // 2
            stack3.Width = this.Width;  // 3
            reoGridControl.Width = stack1.Width - 20;
            reoGridContro2.Width = stack1.Width - 20;
            reoGridContro3.Width = stack1.Width - 20;

        }

        /// <summary>
        /// 窗口大小变化时重新定义表格尺寸
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // Grid heights follow the window height on every size change. A 1000-high window gives
            // 234, 234 and 222 for the three sheets. Widths change only when the window is
            // maximized, to fixed values of 1940 for the panels and 1920 for the grids. When the
            // window is restored or resized in normal state, the widths keep whatever was last
            // set.
            reoGridControl.Height = this.Height * 0.234;
            reoGridContro2.Height = this.Height * 0.234;
            reoGridContro3.Height = this.Height * 0.222;
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;  // 1
                stack2.Width = 1940;  // 1
                stack3.Width = 1940;  // 1
                reoGridControl.Width = 1920;
                reoGridContro2.Width = 1920;
                reoGridContro3.Width = 1920;
            }
        }

        /// <summary>
        /// Shared project name. It is copied from the projectName text box in both Button_Click and
        /// Button_output, and Button_output also writes it into the export data before the
        /// self-check dialog opens.
        /// </summary>
        public static string sProjectName; // 项目名称
        /// <summary>
        /// The three sheets are captured in load1, load2 and load3 and filled by Collect_Grid1,
        /// Collect_Grid2 and Collect_Grid3. Each keeps its two header rows at indices 0 and 1 and
        /// gets data from row 2 down, so the load methods must run before any Collect method.
        /// </summary>
        Worksheet worksheet = null;         // 表格1
        Worksheet worksheet2 = null;        // 表格2
        Worksheet worksheet3 = null;        // 表格3
        /// <summary>
        /// Line groups that Button_Click builds from the layer's lines and polylines. Each Collect
        /// method takes the group nearest its title text as its table frame, so this must be set
        /// before any of them runs. It starts null and is replaced on each extraction.
        /// </summary>
        List<List<XDBBoundLine>> groupedLines = null;    // cad中的line 
        /// <summary>
        /// Every single-line text from the review layer in the current layout, reloaded by
        /// Button_Click on each extraction. The Collect methods search it for their title by exact
        /// string match and then cut their table's text out of it by the table's bounding box.
        /// </summary>
        List<DBText> listTextAll = new List<DBText>();  // cad中的Text
        List<XDBBoundLine> listLineAll_Vertical = new List<XDBBoundLine>();  // cad中的line 
        List<XDBBoundLine> listLineAll_Hori = new List<XDBBoundLine>();  // cad中的line 
        Point3d ptTransCenter = new Point3d(0, 0, 0);    // 转换中心点  新城道路

        public FormCollectRoadPlan()
        {
            // Sizing comes after InitializeComponent because the stack panels and grids only exist
            // after it. The three width assignments below set the same values InitSize has just
            // set.
            InitializeComponent();
            InitSize();
            reoGridControl.Width = stack1.Width - 20;
            reoGridContro2.Width = stack1.Width - 20;
            reoGridContro3.Width = stack1.Width - 20;

            // The plot style table names come from the active layout through the AutoCAD COM
            // document. The list fills the style combo, and its text is preset to monochrome.ctb.
            // Button_output later reads the choice through SelectedItem, not through this text.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            AcadCOM.AcadDocument adoc = (AcadCOM.AcadDocument)doc.GetAcadDocument();
            string[] strTableNames = adoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = strTableNames;
            ComboStyleSheet.Text = "monochrome.ctb";

            // Esc closes the window through SignatureWindow_KeyDown. Every size change runs
            // MainWindow_Resize, so grid heights follow the window from the first resize on.
            this.KeyDown += new System.Windows.Input.KeyEventHandler(this.SignatureWindow_KeyDown);
            this.SizeChanged += new SizeChangedEventHandler(this.MainWindow_Resize); // 绑定大小变换时的改变宽度事件


            // The headers must exist before any extraction, because Collect_Grid1, Collect_Grid2
            // and Collect_Grid3 write data rows from row 2 of the worksheets captured in these
            // calls.
            load1(); // 表格1
            load2(); // 表格2
            load3(); // 表格3

            // 显示提取数据的表格
            Expander1.IsExpanded = true;
            Expander2.IsExpanded = true;
            Expander3.IsExpanded = true;
        }



        private void load1()
        {
            // Stores the grid's current worksheet in the field Collect_Grid1 writes to, then draws
            // a two-row header with 25 columns. The columns are: 序号, start and end stake, red line
            // width, speed, length, grade, section form, fourteen cross-section widths from 道路全宽
            // to 右人行道宽, the maximum and minimum grade, and 备注. Sheet column k matches field namek
            // of a CRoadInfo record.
            worksheet = reoGridControl.CurrentWorksheet;


            // 隐藏行列标题
            worksheet.SetSettings(WorksheetSettings.View_ShowColumnHeader, false);
            // Row and column headers are hidden, so the first two sheet rows act as the visible
            // header themselves.
            worksheet.SetSettings(WorksheetSettings.View_ShowRowHeader, false);
            // 设置行列数
            worksheet.SetCols(25);
            worksheet.SetRows(3);
            // Row 0 holds the group titles and row 1 holds the sub-titles. A title alone on row 0
            // is joined with the cell below by the merges that follow, and the three group titles
            // are spread across their sub-columns.
            worksheet[0, 0] = "序号";
            worksheet[0, 1] = "道路起止点（桩号）";
            worksheet[1, 1] = "起点";
            worksheet[1, 2] = "止点";
            worksheet[0, 3] = "道路红线宽（m）";
            worksheet[0, 4] = "设计速度（km/h）";
            worksheet[0, 5] = "道路长度（Km）";
            worksheet[0, 6] = "道路等级";
            worksheet[0, 7] = "路幅型式";
            worksheet[0, 8] = "横断面";
            worksheet[1, 8] = "道路全宽";
            worksheet[1, 9] = "左人行道宽";
            worksheet[1, 10] = "左行道树设施带宽";
            worksheet[1, 11] = "左绿化设施带宽";
            worksheet[1, 12] = "左非机动车道宽";
            worksheet[1, 13] = "左外侧分隔带宽";
            worksheet[1, 14] = "左机动车道宽";
            worksheet[1, 15] = "中央分隔带宽";
            worksheet[1, 16] = "右机动车道宽";
            worksheet[1, 17] = "右外侧分隔带宽";
            worksheet[1, 18] = "右非机动车道宽";
            worksheet[1, 19] = "右绿化设施带宽";
            worksheet[1, 20] = "右行道树设施带宽";
            worksheet[1, 21] = "右人行道宽";
            worksheet[0, 22] = "纵断面";
            worksheet[1, 22] = "最大纵坡（%）";
            worksheet[1, 23] = "最小纵坡（%）";
            worksheet[0, 24] = "备注";
            // 合并单元格
            worksheet.MergeRange("A0:A1");
            worksheet.MergeRange("D0:D1");
            worksheet.MergeRange("E0:E1");
            worksheet.MergeRange("F0:F1");
            worksheet.MergeRange("G0:G1");
            worksheet.MergeRange("H0:H1");
            worksheet.MergeRange("Y0:Y1");
            
            worksheet.MergeRange("B0:C0");
            worksheet.MergeRange("I0:V0");
            worksheet.MergeRange("W0:X0");

            // Columns 3 through 23 get a width of 130. Columns 0 to 2 and 24 keep the grid's
            // default width.
            for (int i = 3; i < 24; i++)
            {
                worksheet.SetColumnsWidth(i, 1, 130);
            }
            // 设置字体居中
            worksheet.SetRangeStyles("A0:Y10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.HorizonAlign,
                HAlign = ReoGridHorAlign.Center
            });
            // 设置垂直居中
            worksheet.SetRangeStyles("A0:Y10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.VerticalAlign,
                VAlign = ReoGridVerAlign.Middle
            });
            // 设置背景色
            worksheet.SetRangeStyles("A1:Y2", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = Color.FromRgb(240, 240, 240)
            });
            // 设置边框
            worksheet.SetRangeBorders("A1:Y2", BorderPositions.All, new RangeBorderStyle
            {
                Color = Color.FromRgb(220, 220, 220),
                Style = BorderLineStyle.BoldSolid
            });
        }
        /// <summary>
        /// Builds the header for the traffic attachment table in the same pattern as load1, with 18
        /// columns. K:L holds 净宽 and 净高 under 建筑限界, and M:Q holds five design-standard items under
        /// 设计标准. Every other title spans both header rows. Column k matches namek of the records
        /// Collect_Grid2 adds, and column 0 takes the row's 序号 text.
        /// </summary>
        private void load2()
        {
            worksheet2 = reoGridContro2.CurrentWorksheet;

            // 隐藏行列标题
            worksheet2.SetSettings(WorksheetSettings.View_ShowColumnHeader, false);
            worksheet2.SetSettings(WorksheetSettings.View_ShowRowHeader, false);
            // 设置行列数
            worksheet2.SetCols(18);
            worksheet2.SetRows(3);
            worksheet2[0, 0] = "序号";
            worksheet2[0, 1] = "交通设施类型";
            worksheet2[0, 2] = "设计桩号";
            // The leading spaces and the newline lay this title out on two lines inside its cell.
            // The building-height title and the remark title below use the same layout.
            worksheet2[0, 3] = "         结构形式\n(桥梁形式 涵洞类型 通道类型)";
            worksheet2[0, 4] = "面积(m2）";
            worksheet2[0, 5] = "长度(m)";
            worksheet2[0, 6] = "宽度(m)";
            worksheet2[0, 7] = "桥下净高(m)";
            worksheet2[0, 8] = "        建筑高度(m)\n(结构净高+辅装+横坡)";
            worksheet2[0, 9] = "主要跨度(m)";
            worksheet2[0, 10] = "建筑限界(m)";
            worksheet2[1, 10] = "净宽";
            worksheet2[1, 11] = "净高";
            worksheet2[0, 12] = "设计标准";
            worksheet2[1, 12] = "抗震设防烈度";
            worksheet2[1, 13] = "防洪标准";
            worksheet2[1, 14] = "荷载等级";
            worksheet2[1, 15] = "结构安全等级";
            worksheet2[1, 16] = "结构设计使用年限";
            worksheet2[0, 17] = "备注\n(管涵净尺寸值等)";
            // 合并单元格
            worksheet2.MergeRange("A0:A1");
            worksheet2.MergeRange("B0:B1");
            worksheet2.MergeRange("C0:C1");
            worksheet2.MergeRange("D0:D1");
            worksheet2.MergeRange("E0:E1");
            worksheet2.MergeRange("F0:F1");
            worksheet2.MergeRange("G0:G1");
            worksheet2.MergeRange("H0:H1");
            worksheet2.MergeRange("I0:I1");
            worksheet2.MergeRange("J0:J1");
            worksheet2.MergeRange("R0:R1");

            worksheet2.MergeRange("M0:Q0");
            worksheet2.MergeRange("K0:L0");


            // Widths are set per column index. Columns 0, 4 to 6, 10, 11, 13 and 14 keep the
            // default width.
            worksheet2.SetColumnsWidth(1, 1, 222);
            worksheet2.SetColumnsWidth(2, 1, 222);
            worksheet2.SetColumnsWidth(3, 1, 222);
            worksheet2.SetColumnsWidth(7, 1, 100);
            worksheet2.SetColumnsWidth(8, 1, 250);
            worksheet2.SetColumnsWidth(9, 1, 100);
            worksheet2.SetColumnsWidth(12, 1, 100);
            worksheet2.SetColumnsWidth(15, 1, 100);
            worksheet2.SetColumnsWidth(16, 1, 150);
            worksheet2.SetColumnsWidth(17, 1, 150);
            // 设置字体居中
            worksheet2.SetRangeStyles("A0:U10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.HorizonAlign,
                HAlign = ReoGridHorAlign.Center
            });
            // 设置垂直居中
            worksheet2.SetRangeStyles("A0:U10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.VerticalAlign,
                VAlign = ReoGridVerAlign.Middle
            });
            // 设置背景色
            worksheet2.SetRangeStyles("A1:R2", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = Color.FromRgb(240, 240, 240)
            });
            // 设置边框
            worksheet2.SetRangeBorders("A1:R2", BorderPositions.All, new RangeBorderStyle
            {
                Color = Color.FromRgb(220, 220, 220),
                Style = BorderLineStyle.BoldSolid
            });
        }


        /// <summary>
        /// Builds the header for the traffic building table, with 11 columns. 地上 and 地下 pairs sit
        /// under 建筑规模 (D:E), 层数 (F:G) and 高度 (H:I). Because the same two sub-titles repeat three
        /// times, Collect_Grid3 searches each one from its group title rather than from the table
        /// title. Column k matches namek of the records Collect_Grid3 adds.
        /// </summary>
        private void load3()
        {
            worksheet3 = reoGridContro3.CurrentWorksheet;

            // 隐藏行列标题
            worksheet3.SetSettings(WorksheetSettings.View_ShowColumnHeader, false);
            worksheet3.SetSettings(WorksheetSettings.View_ShowRowHeader, false);
            // 设置行列数
            worksheet3.SetCols(11);
            worksheet3.SetRows(3);
            worksheet3[0, 0] = "序号";
            worksheet3[0, 1] = "交通附属建筑性质";
            worksheet3[0, 2] = "总建筑面积(m2)";
            worksheet3[0, 3] = "建筑规模(m2)";
            worksheet3[1, 3] = "地上";
            worksheet3[1, 4] = "地下";
            worksheet3[0, 5] = "层数";
            worksheet3[1, 5] = "地上";
            worksheet3[1, 6] = "地下";
            worksheet3[0, 7] = "高度(m)";
            worksheet3[1, 7] = "地上";
            worksheet3[1, 8] = "地下";
            worksheet3[0, 9] = "栋数";
            worksheet3[0, 10] = "备注";
            // 合并单元格
            worksheet3.MergeRange("A0:A1");
            worksheet3.MergeRange("B0:B1");
            worksheet3.MergeRange("C0:C1");
            worksheet3.MergeRange("D0:E0");
            worksheet3.MergeRange("F0:G0");
            worksheet3.MergeRange("H0:I0");
            worksheet3.MergeRange("J0:J1");
            worksheet3.MergeRange("K0:K1");

            // Only columns 1 and 2 get explicit widths. All other columns keep the default.
            worksheet3.SetColumnsWidth(1, 1, 120);
            worksheet3.SetColumnsWidth(2, 1, 100);
            // 设置字体居中
            worksheet3.SetRangeStyles("A0:U10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.HorizonAlign,
                HAlign = ReoGridHorAlign.Center
            });
            // 设置垂直居中
            worksheet3.SetRangeStyles("A0:U10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.VerticalAlign,
                VAlign = ReoGridVerAlign.Middle
            });
            // 设置背景色
            worksheet3.SetRangeStyles("A1:K2", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = Color.FromRgb(240, 240, 240)
            });
            // 设置边框
            worksheet3.SetRangeBorders("A1:K2", BorderPositions.All, new RangeBorderStyle
            {
                Color = Color.FromRgb(220, 220, 220),
                Style = BorderLineStyle.BoldSolid
            });
        }


        /// <summary>
        /// Queues the AutoLISP text (command ^C) on the active document's command line, with
        /// activation and echo turned on. Because SendStringToExecute queues the string, it runs
        /// after this handler has returned, not inside it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }


        private void PrintType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }


        /// <summary>
        /// 按Escape 退出模态窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Esc is handled; every other key passes through unchanged. Closing here ends the
            // window the same way its close button does.
            if ((e.Key == System.Windows.Input.Key.Escape))
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Scans every LINE and LWPOLYLINE on layer sPLineLayer in the whole drawing through
        /// SelectAll, not only a window. Returns the nearest curve on each side of pText. With
        /// iType 1, only curves whose X span reaches the text's X are kept, ranked by StartPoint.Y
        /// above and below the text. With iType 2, X and Y swap roles. Any other iType, or no
        /// match, leaves both results null.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve linehorizon = null;
            Curve linevertical = null;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // 指定Lwpolyline第二个过滤条件 
            TypedValue[] pvaluesPolyline = new TypedValue[]
            {
                new TypedValue(-4,"<or"), //或
                new TypedValue(-4,"<and"),//and
                new TypedValue(0,"LWPOLYLINE"),
                new TypedValue(8,sPLineLayer), //图层
                new TypedValue(-4,"and>"),
                new TypedValue(-4,"<and"),
                new TypedValue(0,"LINE"), 	//0组代码表示对象类型
                new TypedValue(8,sPLineLayer), //图层
                new TypedValue(-4,"and>"),
                new TypedValue(-4,"or>")
            };
            //定义具有以上(value)的一个过滤条件：即Filter
            SelectionFilter filter = new SelectionFilter(pvaluesPolyline);
            //选择全部符合条件的对象：
            PromptSelectionResult acPrompt = ed.SelectAll(filter);

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            //扫描到：
            if (acPrompt.Status == PromptStatus.OK)
            {
                // Each selected id is opened read-only inside one transaction, and the third
                // argument also opens erased objects. The filter admits only LINE and LWPOLYLINE
                // entities, so the cast to Curve below applies to every opened entity.
                ObjectId[] array = acPrompt.Value.GetObjectIds();

                using (Transaction t = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        Entity apply = (Entity)t.GetObject(array[i], OpenMode.ForRead, true);
                        if (apply == null)
                        {
                            continue;
                        }
                        Curve pNearLine = (Curve)apply;
                        // 左右 距离
                        if (iType == 1)
                        {
                            // A curve that lies entirely left or entirely right of the text's X is
                            // skipped. For example, with the text at X = 50, a line from X = 10 to
                            // X = 40 is dropped, while a line from 10 to 80 is kept, and so is one
                            // ending exactly at 50.
                            if ((pNearLine.StartPoint.X < pText.Position.X && pNearLine.EndPoint.X < pText.Position.X) ||
                                (pNearLine.StartPoint.X > pText.Position.X && pNearLine.EndPoint.X > pText.Position.X))
                                continue;

                            // The first kept curve starting at or above the text seeds
                            // linehorizon, and the first starting at or below seeds linevertical.
                            // The comparisons below replace them with any curve whose start is no
                            // farther away. Because the test uses <=, the last curve scanned wins
                            // among equal distances. Only StartPoint.Y is measured, not the
                            // curve's nearest point.
                            if (linehorizon == null && pNearLine.StartPoint.Y >= pText.Position.Y)
                                linehorizon = pNearLine;
                            if (linevertical == null && pNearLine.StartPoint.Y <= pText.Position.Y)
                                linevertical = pNearLine;

                            if (pNearLine.StartPoint.Y >= pText.Position.Y &&
                                Math.Abs(pNearLine.StartPoint.Y - pText.Position.Y) <= (Math.Abs(linehorizon.StartPoint.Y - pText.Position.Y)))
                            {
                                linehorizon = pNearLine;
                            }
                            else if (pNearLine.StartPoint.Y <= pText.Position.Y &&
                            Math.Abs(pText.Position.Y - pNearLine.StartPoint.Y) <= (Math.Abs(pText.Position.Y - linevertical.StartPoint.Y)))
                            {
                                linevertical = pNearLine;
                            }
                        }
                        else if (iType == 2)
                        {
                            // The same selection turned by 90 degrees. Curves whose Y span misses
                            // the text's Y are skipped. linehorizon gets the nearest start at or
                            // to the right of the text, and linevertical gets the nearest start at
                            // or to the left of it, again measured at StartPoint only.
                            if ((pNearLine.StartPoint.Y < pText.Position.Y && pNearLine.EndPoint.Y < pText.Position.Y) ||
                                (pNearLine.StartPoint.Y > pText.Position.Y && pNearLine.EndPoint.Y > pText.Position.Y))
                                continue;
                            if (linehorizon == null && pNearLine.StartPoint.X >= pText.Position.X)
                                linehorizon = pNearLine;
                            if (linevertical == null && pNearLine.StartPoint.X <= pText.Position.X)
                                linevertical = pNearLine;

                            if (pNearLine.StartPoint.X >= pText.Position.X &&
                                Math.Abs(pNearLine.StartPoint.X - pText.Position.X) <= (Math.Abs(linehorizon.StartPoint.X - pText.Position.X)))
                            {
                                linehorizon = pNearLine;
                            }
                            else if (pNearLine.StartPoint.X <= pText.Position.X &&
                                Math.Abs(pText.Position.X - pNearLine.StartPoint.X) <= (Math.Abs(pText.Position.X - linevertical.StartPoint.X)))
                            {
                                linevertical = pNearLine;
                            }
                        }
                    }


                }
            }

            // Index 0 is always linehorizon and index 1 is always linevertical, and either may be
            // null. The list length is always 2, so callers have to check each entry rather than
            // the count.
            List<Curve> curvelist = new List<Curve>();
            curvelist.Add(linehorizon);
            curvelist.Add(linevertical);
            return curvelist;
        }


        /// <summary>
        /// 查找给定字符串的下一个字符串
        /// </summary>
        /// <param name="listTextString"></param>
        /// <param name="strText"></param>
        /// <returns></returns>
        public string GetNextString(List<string> listTextString, string strText)
        {
            // IndexOf finds only the first exact match, so duplicates resolve to the entry after
            // the first occurrence. For ["a","b","c"], "a" gives "b". "c" is last and gives an
            // empty string, and a string not in the list also gives an empty string.
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index < listTextString.Count - 1)
            {
                return listTextString[index + 1];
            }
            return string.Empty;
        }


        /// <summary>
        /// 获取某个范围内的表格文本
        /// </summary>
        /// <param name="sTextTitle"></param>
        /// <returns></returns>
        private List<CTextInfo> GetGridText(string sTextTitle)
        {
            // sTextTitle is used as the layer filter. Only TEXT entities on that layer that
            // SelectWindow finds between CommonDeal.m_pLeftDown and m_ptRightUp are taken. Each
            // one is converted with CommonDeal.Trans2Text in selection order, and a failed or
            // empty selection gives an empty list.
            List<CTextInfo> listTextPos = new List<CTextInfo>();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            //指定图层过滤条件：
            TypedValue[] pvalues = new TypedValue[]
      {
        new TypedValue(0, "TEXT"),
        new TypedValue(8,sTextTitle), //图层
      };
            //定义具有以上(value)的一个过滤条件：即Filter
            SelectionFilter filter = new SelectionFilter(pvalues);
            //在范围点内选择：
            PromptSelectionResult acPrompt = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp,
              filter);
            //扫描到：
            if (acPrompt.Status == PromptStatus.OK)
            {
                ObjectId[] array = acPrompt.Value.GetObjectIds();
                for (int i = 0; i < array.Length; i++)
                {
                    // ObjectId.GetObject is called directly instead of through a transaction
                    // variable, so it depends on a transaction already being open when this method
                    // runs.
                    DBObject apply = array[i].GetObject(OpenMode.ForRead);

                    if (apply == null)
                    {
                        continue;
                    }
                    DBText pText = (DBText)apply;
                    listTextPos.Add(CommonDeal.Trans2Text(pText));
                }
            }

            return listTextPos;
        }


        /// <summary>
        /// 在给定的纵向范围内查找第一个文字，返回其内容
        /// </summary>
        /// <param name="dMin"></param>
        /// <param name="dMax"></param>
        /// <param name="listText"></param>
        /// <returns></returns>
        string Collect_CellInfo(double dMin, double dMax, List<DBText> listText)
        {
            // Returns the string of the first text, in list order, whose insertion Y lies strictly
            // between dMin and dMax, or an empty string if none does. Only Y is tested, so the
            // list must already be limited to one column. For example, with a band of 49.4 to
            // 53.6, texts at Y 60 and Y 51 give the one at 51, and a text at exactly 49.4 is
            // excluded.
            string strCellData = "";

            foreach (var pText in listText)
            {
                if (pText.Position.Y > dMin && pText.Position.Y < dMax)
                {
                    return pText.TextString;
                }
            }           
            return strCellData;
        }

        /// <summary>
        /// Adds an apostrophe before non-empty text, so "12" becomes "'12", while an empty string
        /// stays empty. Every record value written to the three sheets passes through here, except
        /// the 序号 column.
        /// </summary>
        public string GetMergeInfo(string strTmp)
        {
            // 有内容时开头加上英文半角单引号
            if (strTmp.Length > 0)
            {
                strTmp = "'" + strTmp;
            }
            return strTmp;
        }

        /// <summary>
        /// Reads the road index table, titled 城市道路_审查技术指标一览表, into listRoadInfo and the first
        /// sheet. It finds the title, bounds the table by the nearest line group, then finds each
        /// header text below the title. For each header it collects a column between its X limits
        /// and the data area's Y limits. Rows come from the 序号 column. If any header is not found,
        /// a message is written and the method returns before adding any record.
        /// </summary>
        private void Collect_Grid1()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            double dXEditPointLeft = 0, dXEditPointRight = 0;
            double dMinY = 0, dMaxY = 0;

            // The title match is exact, so extra spaces or different wording in the drawing make
            // the whole table fail. Button_Click has already required this same string before
            // calling here.
            DBText pText = listTextAll.Find(s => s.TextString.Equals("城市道路_审查技术指标一览表"));
            if (pText == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【】文字构件！\n");
                return;
            }

            // 查找最近的直线构件
            List<XDBBoundLine> currentGroupLines = LineGrouping.FindNearestGroup(pText.Position, groupedLines);
            // Here the pair from GetMinMaxFromGroup is stored in dMaxY, then dMinY, the opposite
            // of Collect_Grid2 and Collect_Grid3. Those two methods also pass their pair to
            // CollectTextInRange in reverse, so the same values reach the same argument slots in
            // all three methods.
            Pair<double, double> rangeY = LineGrouping.GetMinMaxFromGroup(currentGroupLines);
            dMaxY = rangeY.First;
            dMinY = rangeY.Second;
            Pair<double, double> rangeX = LineGrouping.GetMinMaxXFromGroup(currentGroupLines);
            double minX = rangeX.First;
            double maxX = rangeX.Second;

            // 根据范围获取对应的信息
            List<DBText> aimListDBText = new List<DBText>();
            // aimListDBText narrows listTextAll to the texts inside the table's box. Every header
            // search and column collection below works on this subset, so text from a neighbouring
            // table cannot match. The group's lines are then split with MathKit.IsLineHorizal:
            // horizontal ones feed the column bounds and the rest feed the row bounds.
            CommonDeal.CollectTextInRange(minX, maxX, dMinY, dMaxY, listTextAll, aimListDBText);
            List<XDBBoundLine> aimListDBTextLineH = new List<XDBBoundLine>();
            List<XDBBoundLine> aimListDBTextLineV = new List<XDBBoundLine>();
            foreach (XDBBoundLine item in currentGroupLines)
            {
                if (MathKit.IsLineHorizal(item))
                    aimListDBTextLineH.Add(item);
                else aimListDBTextLineV.Add(item);
            }



            // 【起点】的位置
            DBText pTextNextToTitle = CommonDeal.GetNearTextByName(pText, aimListDBText, "起点", -1);
            // Each header is searched by name starting from the title text. -1 is passed as the
            // last argument for every header except 备注, which gets stretchYEnd.
            if (pTextNextToTitle == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【起点】文字构件！\n");
                return;
            }
            // 以【起点】的下边界作为数据区的上边界
            var rangePoint = ((Autodesk.AutoCAD.GraphicsInterface.Drawable)pTextNextToTitle).Bounds;
            // 起点's bounding box sets the top of the data area, at 10% of its height below its
            // lower edge, so the header row itself stays out. For example, bounds from Y 100 to
            // 103.5 give a height of 3.5 and a limit of 99.65. Every column collected below uses
            // this limit, so it must be set before the first CollectTextInRange call that follows.
            Point3d ptMin1 = rangePoint.Value.MinPoint;
            Point3d ptMax1 = rangePoint.Value.MaxPoint;
            double height = ptMax1.Y - ptMin1.Y;
            dMinY = ptMin1.Y - 0.1 * height;
            // 搜集【起点】所在列的文本
            List<DBText> yiList = new List<DBText>();

            // GetLeftRightRange writes the column's limits into dXEditPointLeft and
            // dXEditPointRight through ref, using the horizontal lines and the table width. These
            // two variables are reused for every header, so each column must be collected before
            // the next call overwrites them.
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，无法计算出起点的左右边界！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, yiList);

            // 起点 is the key column: a row whose band holds no 起点 text is skipped later. An empty
            // column here means no row could be read, so the method stops.
            if (yiList.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_审查技术指标一览表】，搜集【起点】所在列的数据为空！\n");
                return;
            }

            // 【序号】的位置
            DBText pTextNextToTitle0 = CommonDeal.GetNearTextByName(pText, aimListDBText, "序号", -1);
            if (pTextNextToTitle0 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【序号】文字构件！\n");
                return;
            }
            // 搜索【】这个文字和在【】的平衡线之下搜集文字，如果发现与【】同列的文字，则搜集
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle0, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX)) return;
            List<DBText> xuhaoList = new List<DBText>();
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, xuhaoList);
            // 序号 drives the row loop. The sheet is sized to its count plus the two header rows,
            // and each 序号 text defines one row band, so an empty column stops the method here.
            if (xuhaoList.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【城市道路_审查技术指标一览表】，搜集【】所在列的数据为空！\n");
                return;
            }
            // 【止点】的位置
            double stretchYEnd = 5 * System.Math.Abs(pText.Position.Y - pTextNextToTitle.Position.Y);
            DBText pTextNextToTitle1 = CommonDeal.GetNearTextByName(pText, aimListDBText, "止点", -1);
            if (pTextNextToTitle1 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【止点】文字构件！\n");
                return;
            }
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle1, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【城市道路_审查技术指标一览表】，无法计算出构件的左右边界！\n");
                return;
            }
            // This overload of CollectTextInRange returns the collected list instead of filling a
            // list passed in. The same overload serves this column and the next three. From 道路等级
            // on, each column is collected into a list created beforehand.
            List<DBText> endList = CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText);

            // 【道路红线宽】的位置
            DBText pTextNextToTitle2 = CommonDeal.GetNearTextByName(pText, aimListDBText, "道路红线宽", -1);
            if (pTextNextToTitle2 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【道路红线宽】文字构件！\n");
                return;
            }
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle2, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【城市道路_审查技术指标一览表】，无法计算出构件的左右边界！\n");
                return;
            }
            List<DBText> dlhxList = CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText);

            // 【设计速度】的位置
            DBText pTextNextToTitle3 = CommonDeal.GetNearTextByName(pText, aimListDBText, "设计速度", -1);
            if (pTextNextToTitle3 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【设计速度】文字构件！\n");
                return;
            }
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle3, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【城市道路_审查技术指标一览表】，无法计算出构件的左右边界！\n");
                return;
            }
            List<DBText> sjsdList = CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText);

            // 【道路长度】的位置
            DBText pTextNextToTitle4 = CommonDeal.GetNearTextByName(pText, aimListDBText, "道路长度", -1);
            if (pTextNextToTitle4 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【道路长度】文字构件！\n");
                return;
            }
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle4, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【城市道路_审查技术指标一览表】，无法计算出构件的左右边界！\n");
                return;
            }
            List<DBText> dllList = CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText);

            // 【道路等级】的位置
            DBText pTextNextToTitle5 = CommonDeal.GetNearTextByName(pText, aimListDBText, "道路等级", -1);
            if (pTextNextToTitle5 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【道路等级】文字构件！\n");
                return;
            }
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle5, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【城市道路_审查技术指标一览表】，无法计算出构件的左右边界！\n");
                return;
            }
            List<DBText> dldjList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle5, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【道路等级】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, dldjList);

            // 【路幅型式】的位置
            DBText pTextNextToTitle6 = CommonDeal.GetNearTextByName(pText, aimListDBText, "路幅型式", -1);
            if (pTextNextToTitle6 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【路幅型式】文字构件！\n");
                return;
            }
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【城市道路_审查技术指标一览表】，无法计算出构件的左右边界！\n");
                return;
            }
            List<DBText> lsxsList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle6, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【路幅型式】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, lsxsList);

            // 【道路全宽】的位置
            DBText pTextNextToTitle7 = CommonDeal.GetNearTextByName(pText, aimListDBText, "道路全宽", -1);
            if (pTextNextToTitle7 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【道路全宽】文字构件！\n");
                return;
            }
            List<DBText> dlqkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle7, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【道路全宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, dlqkList);

            // 【左人行道宽】的位置
            DBText pTextNextToTitle8 = CommonDeal.GetNearTextByName(pText, aimListDBText, "左人行道宽", -1);
            if (pTextNextToTitle8 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左人行道宽】文字构件！\n");
                return;
            }
            List<DBText> zrxdxList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle8, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左人行道宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, zrxdxList);

            // 【左行道树设施带宽】的位置
            DBText pTextNextToTitle9 = CommonDeal.GetNearTextByName(pText, aimListDBText, "左行道树设施带宽", -1);
            if (pTextNextToTitle9 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左行道树设施带宽】文字构件！\n");
                return;
            }
            List<DBText> zxdsdsskList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle9, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左行道树设施带宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, zxdsdsskList);

            // 【左绿化设施带宽】的位置
            DBText pTextNextToTitle10 = CommonDeal.GetNearTextByName(pText, aimListDBText, "左绿化设施带宽", -1);
            if (pTextNextToTitle10 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左绿化设施带宽】文字构件！\n");
                return;
            }
            List<DBText> zlhkssdkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle10, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左绿化设施带宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, zlhkssdkList);

            // 【左非机动车道宽】的位置
            DBText pTextNextToTitle11 = CommonDeal.GetNearTextByName(pText, aimListDBText, "左非机动车道宽", -1);
            if (pTextNextToTitle11 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左非机动车道宽】文字构件！\n");
                return;
            }
            List<DBText> zfjdcdkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle11, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左非机动车道宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, zfjdcdkList);


            // 【左外侧分隔带宽】的位置
            DBText pTextNextToTitle12 = CommonDeal.GetNearTextByName(pText, aimListDBText, "左外侧分隔带宽", -1);
            if (pTextNextToTitle12 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左外侧分隔带宽】文字构件！\n");
                return;
            }
            List<DBText> zwcfgdkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle12, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左外侧分隔带宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, zwcfgdkList);

            // 【左机动车道宽】的位置
            DBText pTextNextToTitle13 = CommonDeal.GetNearTextByName(pText, aimListDBText, "左机动车道宽", -1);
            if (pTextNextToTitle13 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左机动车道宽】文字构件！\n");
                return;
            }
            List<DBText> zjdkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle13, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【左机动车道宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, zjdkList);

            // 【中央分隔带宽】的位置
            DBText pTextNextToTitle14 = CommonDeal.GetNearTextByName(pText, aimListDBText, "中央分隔带宽", -1);
            if (pTextNextToTitle14 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【中央分隔带宽】文字构件！\n");
                return;
            }
            List<DBText> zyfgdkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle14, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【中央分隔带宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, zyfgdkList);

            // 【右机动车道宽】的位置
            DBText pTextNextToTitle15 = CommonDeal.GetNearTextByName(pText, aimListDBText, "右机动车道宽", -1);
            if (pTextNextToTitle15 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右机动车道宽】文字构件！\n");
                return;
            }
            List<DBText> yjdckList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle15, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右机动车道宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, yjdckList);


            // 【右外侧分隔带宽】的位置
            DBText pTextNextToTitle16 = CommonDeal.GetNearTextByName(pText, aimListDBText, "右外侧分隔带宽", -1);
            if (pTextNextToTitle16 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右外侧分隔带宽】文字构件！\n");
                return;
            }
            List<DBText> ywcfgdkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle16, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右外侧分隔带宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, ywcfgdkList);

            // 【右非机动车道宽】的位置
            DBText pTextNextToTitle17 = CommonDeal.GetNearTextByName(pText, aimListDBText, "右非机动车道宽", -1);
            if (pTextNextToTitle17 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右非机动车道宽】文字构件！\n");
                return;
            }
            List<DBText> yfjdcdkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle17, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右非机动车道宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, yfjdcdkList);

            // 【右绿化设施带宽】的位置
            DBText pTextNextToTitle18 = CommonDeal.GetNearTextByName(pText, aimListDBText, "右绿化设施带宽", -1);
            if (pTextNextToTitle18 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右绿化设施带宽】文字构件！\n");
                return;
            }
            List<DBText> yhksssdkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle18, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右绿化设施带宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, yhksssdkList);

            // 【右行道树设施带宽】的位置
            DBText pTextNextToTitle19 = CommonDeal.GetNearTextByName(pText, aimListDBText, "右行道树设施带宽", -1);
            if (pTextNextToTitle19 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右行道树设施带宽】文字构件！\n");
                return;
            }
            List<DBText> yxdsdsskList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle19, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右行道树设施带宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, yxdsdsskList);

            // 【右人行道宽】的位置
            DBText pTextNextToTitle20 = CommonDeal.GetNearTextByName(pText, aimListDBText, "右人行道宽", -1);
            if (pTextNextToTitle20 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右人行道宽】文字构件！\n");
                return;
            }
            List<DBText> yrxdxList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle20, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【右人行道宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, yrxdxList);

            // 【最大纵坡（%）】的位置
            DBText pTextNextToTitle21 = CommonDeal.GetNearTextByName(pText, aimListDBText, "最大纵坡（%）", -1);
            if (pTextNextToTitle21 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【最大纵坡（%）】文字构件！\n");
                return;
            }
            List<DBText> zdzpList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle21, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【最大纵坡（%）】文字构件！\n");
                return;
            }

            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, zdzpList);

            // 【最小纵坡（%）】的位置
            DBText pTextNextToTitle22 = CommonDeal.GetNearTextByName(pText, aimListDBText, "最小纵坡（%）", -1);
            if (pTextNextToTitle22 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【最小纵坡（%）】文字构件！\n");
                return;
            }
            List<DBText> minzpList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle22, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【最小纵坡（%）】文字构件！\n");
                return;
            }

            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, minzpList);
            // 【备注】的位置
            DBText pTextNextToTitle23 = CommonDeal.GetNearTextByName(pText, aimListDBText, "备注", stretchYEnd);
            if (pTextNextToTitle23 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【备注】文字构件！\n");
                return;
            }
            List<DBText> remarkList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(aimListDBTextLineH, pTextNextToTitle23, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_城市道路指标表】，没有【备注】文字构件！\n");
                return;
            }

            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMinY, dMaxY, aimListDBText, remarkList);

            // iRow starts at 2, below the two header rows. The sheet is first sized for every 序号
            // text and trimmed after the loop to the rows actually written, because rows whose
            // band cannot be found or that have no 起点 are skipped.
            int iRow = 2;
            worksheet.SetRows(xuhaoList.Count + 2);
            // listX starts with the 备注 header's X, so the right-hand corner reaches the table's
            // last column. lisY gets only row positions.
            List<double> listX = new List<double>();
            listX.Add(pTextNextToTitle23.Position.X);

            List<double> lisY = new List<double>();

            foreach (var item in xuhaoList)
            {
                // Each 序号 text's box, widened by 20% of its height above and below, is the first
                // guess at its row band. For example, a box from Y 50 to 53 becomes 49.4 to 53.6.
                // GetUpDownRange then adjusts both limits through ref from the non-horizontal
                // lines, with five text heights (15 here) as its last argument. If it fails, the
                // row is skipped with a message.
                var rangeItem = ((Autodesk.AutoCAD.GraphicsInterface.Drawable)item).Bounds;
                Point3d ptMinItem = rangeItem.Value.MinPoint;
                Point3d ptMaxItem = rangeItem.Value.MaxPoint;
                double dheight = ptMaxItem.Y - ptMinItem.Y;
                double dMinYItem = ptMinItem.Y - dheight * (0.2);
                double dMaxYItem = ptMaxItem.Y + dheight * (0.2);
                if (!CommonDeal.GetUpDownRange(aimListDBTextLineV, item, ref dMaxYItem, ref dMinYItem, dheight * 5))
                {
                    Document doccc = Application.DocumentManager.MdiActiveDocument;
                    doccc.Editor.WriteMessage("表格1的序号" + item.TextString + "无法计算出上下交点！\n"); continue;
                }

                listX.Add(item.Position.X);
                lisY.Add(item.Position.Y);

                // A row with no 起点 text in its band is skipped without a message. Its position has
                // already been added to listX and lisY, so it still widens the corner points.
                string sname1 = Collect_CellInfo(dMinYItem, dMaxYItem, yiList); // 通过（序号）所在行取起点
                if (sname1 == "")
                {
                    continue;
                }

                // Fields name1 to name24 follow sheet columns 1 to 24 in load1's order, and each
                // is read from its column list within this row's Y band. index keeps the 序号 string
                // as drawn.
                listRoadInfo.Add(new CRoadInfo
                {
                    index = item.TextString,
                    name1 = sname1,
                    name2 = Collect_CellInfo(dMinYItem, dMaxYItem, endList),
                    name3 = Collect_CellInfo(dMinYItem, dMaxYItem, dlhxList),
                    name4 = Collect_CellInfo(dMinYItem, dMaxYItem, sjsdList),
                    name5 = Collect_CellInfo(dMinYItem, dMaxYItem, dllList),
                    name6 = Collect_CellInfo(dMinYItem, dMaxYItem, dldjList),
                    name7 = Collect_CellInfo(dMinYItem, dMaxYItem, lsxsList),
                    name8 = Collect_CellInfo(dMinYItem, dMaxYItem, dlqkList),
                    name9 = Collect_CellInfo(dMinYItem, dMaxYItem, zrxdxList),
                    name10 = Collect_CellInfo(dMinYItem, dMaxYItem, zxdsdsskList),
                    name11 = Collect_CellInfo(dMinYItem, dMaxYItem, zlhkssdkList),
                    name12 = Collect_CellInfo(dMinYItem, dMaxYItem, zfjdcdkList),
                    name13 = Collect_CellInfo(dMinYItem, dMaxYItem, zwcfgdkList),
                    name14 = Collect_CellInfo(dMinYItem, dMaxYItem, zjdkList),
                    name15 = Collect_CellInfo(dMinYItem, dMaxYItem, zyfgdkList),
                    name16 = Collect_CellInfo(dMinYItem, dMaxYItem, yjdckList),
                    name17 = Collect_CellInfo(dMinYItem, dMaxYItem, ywcfgdkList),
                    name18 = Collect_CellInfo(dMinYItem, dMaxYItem, yfjdcdkList),
                    name19 = Collect_CellInfo(dMinYItem, dMaxYItem, yhksssdkList),
                    name20 = Collect_CellInfo(dMinYItem, dMaxYItem, yxdsdsskList),
                    name21 = Collect_CellInfo(dMinYItem, dMaxYItem, yrxdxList),
                    name22 = Collect_CellInfo(dMinYItem, dMaxYItem, zdzpList),
                    name23 = Collect_CellInfo(dMinYItem, dMaxYItem, minzpList),
                    name24 = Collect_CellInfo(dMinYItem, dMaxYItem, remarkList)
                });

                // 序号
                worksheet[iRow, 0] = listRoadInfo.Count().ToString();

                // Column 0 above shows the running record count, not the drawing's 序号 text. It
                // starts at 1 because Button_Click clears listRoadInfo before extraction. Columns
                // 1 to 24 copy the record just added, which Last() returns.
                worksheet[iRow, 1] = GetMergeInfo(listRoadInfo.Last().name1);
                worksheet[iRow, 2] = GetMergeInfo(listRoadInfo.Last().name2);
                worksheet[iRow, 3] = GetMergeInfo(listRoadInfo.Last().name3);
                worksheet[iRow, 4] = GetMergeInfo(listRoadInfo.Last().name4);
                worksheet[iRow, 5] = GetMergeInfo(listRoadInfo.Last().name5);
                worksheet[iRow, 6] = GetMergeInfo(listRoadInfo.Last().name6);
                worksheet[iRow, 7] = GetMergeInfo(listRoadInfo.Last().name7);
                worksheet[iRow, 8] = GetMergeInfo(listRoadInfo.Last().name8);
                worksheet[iRow, 9] = GetMergeInfo(listRoadInfo.Last().name9);
                worksheet[iRow, 10] = GetMergeInfo(listRoadInfo.Last().name10);
                worksheet[iRow, 11] = GetMergeInfo(listRoadInfo.Last().name11);
                worksheet[iRow, 12] = GetMergeInfo(listRoadInfo.Last().name12);
                worksheet[iRow, 13] = GetMergeInfo(listRoadInfo.Last().name13);
                worksheet[iRow, 14] = GetMergeInfo(listRoadInfo.Last().name14);
                worksheet[iRow, 15] = GetMergeInfo(listRoadInfo.Last().name15);
                worksheet[iRow, 16] = GetMergeInfo(listRoadInfo.Last().name16);
                worksheet[iRow, 17] = GetMergeInfo(listRoadInfo.Last().name17);
                worksheet[iRow, 18] = GetMergeInfo(listRoadInfo.Last().name18);
                worksheet[iRow, 19] = GetMergeInfo(listRoadInfo.Last().name19);
                worksheet[iRow, 20] = GetMergeInfo(listRoadInfo.Last().name20);
                worksheet[iRow, 21] = GetMergeInfo(listRoadInfo.Last().name21);
                worksheet[iRow, 22] = GetMergeInfo(listRoadInfo.Last().name22);
                worksheet[iRow, 23] = GetMergeInfo(listRoadInfo.Last().name23);
                worksheet[iRow, 24] = GetMergeInfo(listRoadInfo.Last().name24);
                iRow++;
            }
            worksheet.SetRows(iRow);
            // 表格中的第一个点与最后一点为坐标转换点

            listX.Sort();
            // After sorting, the smallest X is paired with the smallest Y, and the largest X with
            // the largest Y, to form two corner points that need not be actual text positions. For
            // example, 备注 at X 500 and rows at (10, 80) and (10, 60) give (10, 60) and (500, 80).
            // Both corners go through TransModelSpacePoint.tran2dcs and MathKit.Trans2XYZPoint and
            // are stored on every road record.
            lisY.Sort();

            // listX always holds the 备注 X, so lisY is what decides this test: when no row band
            // could be found, no corner points are set.
            if (listX.Count > 0 && lisY.Count > 0)
            {
                Point3d pointMin = new Point3d(listX.First(), lisY.First(), 0);
                Point3d ptTransCenterNew = TransModelSpacePoint.tran2dcs(pointMin);
                Point3d pointMax = new Point3d(listX.Last(), lisY.Last(), 0);
                Point3d ptTransCenterNewEnd = TransModelSpacePoint.tran2dcs(pointMax);
                foreach (var item in listRoadInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(ptTransCenterNew);
                    item.ptRightUp = MathKit.Trans2XYZPoint(ptTransCenterNewEnd);
                }
            }
        }

        /// <summary>
        /// Reads the traffic attachment table, titled 交通附属设施_审查技术指标一览表, into listRoadAttatchInfo
        /// and worksheet2, in the same steps as Collect_Grid1. It differs in three ways. 结构形式 and
        /// 备注 are searched first among multi-line texts, falling back to single-line ones. Rows
        /// come from the 交通设施类型 column, with 序号 read per row. Each record gets a location found by
        /// name on layer 规划审查_交通附属设施.
        /// </summary>
        public void Collect_Grid2()
        {
            string layerName = "规划审查_城市道路指标表";

            Document doc = Application.DocumentManager.MdiActiveDocument;
            double dXEditPointLeft = 0, dXEditPointRight = 0;
            double dMinY = 0, dMaxY = 0;

            // Multi-line texts from the layer are converted to CTextInfo here and later cut to the
            // table box in listMergedText. Only the 结构形式 and 备注 lookups use them.
            List<MText> listMText = CommonDeal.GetMText(layerName, ""); // cad中的多行文字
            // 从CAD中搜集到的文字
            List<CTextInfo> listTransedText = CommonDeal.Trans2TextList(listMText);
            List<CTextInfo> listMergedText = new List<CTextInfo>();
            // text定位
            DBText pText = listTextAll.Find(s => s.TextString.Equals("交通附属设施_审查技术指标一览表"));
            if (pText == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【交通附属设施_审查技术指标一览表】文字构件！\n");
                return;
            }

            // 查找最近的直线构件
            List<XDBBoundLine> currentGroupLines = LineGrouping.FindNearestGroup(pText.Position, groupedLines);
            // Here the pair is stored in dMinY, then dMaxY, and passed to CollectTextInRange as
            // dMaxY, dMinY. Once dMaxY is reset from the 防洪标准 header below, it carries the
            // data-area top in the same argument slot that Collect_Grid1 fills with its dMinY.
            Pair<double, double> rangeY = LineGrouping.GetMinMaxFromGroup(currentGroupLines);
            dMinY = rangeY.First;
            dMaxY = rangeY.Second;
            Pair<double, double> rangeX = LineGrouping.GetMinMaxXFromGroup(currentGroupLines);
            double minX = rangeX.First;
            double maxX = rangeX.Second;

            // 根据范围获取对应的信息
            List<DBText> aimListDBText = new List<DBText>();
            CommonDeal.CollectTextInRange(minX, maxX, dMaxY, dMinY, listTextAll, aimListDBText);

            // The multi-line texts are cut to the same table box as the single-line ones, so the
            // two header lookups that use them cannot reach a neighbouring table.
            CommonDeal.CollectTextInRange_TransedText(minX, maxX, dMaxY, dMinY, listTransedText, listMergedText);

            List<XDBBoundLine> currentListLines_Vertical = new List<XDBBoundLine>();
            List<XDBBoundLine> currentListLines_Hori = new List<XDBBoundLine>();
            foreach (XDBBoundLine item in currentGroupLines)
            {
                if (MathKit.IsLineHorizal(item))
                    currentListLines_Hori.Add(item);
                else currentListLines_Vertical.Add(item);
            }


            // 【防洪标准】的位置，其下边界作为数据区的上边界
            DBText pTextNextToTitle = CommonDeal.GetNearTextByName(pText, aimListDBText, "防洪标准", -1);
            if (pTextNextToTitle == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【防洪标准】文字构件！\n");
                return;
            }
            // 防洪标准 sits on the lower header row, so a point 10% of its height below its lower edge
            // marks the top of the data area, as 起点 does in Collect_Grid1. It is found here first
            // for that purpose, and its own column is collected further down.
            var rangePoint = ((Autodesk.AutoCAD.GraphicsInterface.Drawable)pTextNextToTitle).Bounds;
            Point3d ptMin1 = rangePoint.Value.MinPoint;
            Point3d ptMax1 = rangePoint.Value.MaxPoint;

            double height = ptMax1.Y - ptMin1.Y;
            dMaxY = ptMin1.Y - 0.1 * height;
            // 【序号】的位置
            DBText pTextNextToTitle0 = CommonDeal.GetNearTextByName(pText, aimListDBText, "序号", -1);
            if (pTextNextToTitle0 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【序号】文字构件！\n");
                return;
            }
            // 搜索【】这个文字和在【】的平衡线之下搜集文字，如果发现与【】同列的文字，则搜集
            List<DBText> listXH = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle0, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，无法计算【序号】文字的边界范围！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listXH);
            // The 序号 column must not be empty, even though the rows here are driven by 交通设施类型. 序号
            // is only read per row band as the record's index.
            if (listXH.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，搜集【序号】所在列的数据为空！\n");
                return;
            }
            // 【交通设施类型】的位置
            DBText pTextNextToTitle1 = CommonDeal.GetNearTextByName(pText, aimListDBText, "交通设施类型", -1);
            if (pTextNextToTitle1 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【交通设施类型】文字构件！\n");
                return;
            }
            List<DBText> listJTSSLX = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle1, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【交通设施类型】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listJTSSLX);

            // 【设计桩号】的位置
            DBText pTextNextToTitle2 = CommonDeal.GetNearTextByName(pText, aimListDBText, "设计桩号", -1);
            if (pTextNextToTitle2 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【】设计桩号文字构件！\n");
                return;
            }
            List<DBText> listSJZH = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle2, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【设计桩号】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listSJZH);

            // 【结构形式】的位置
            CTextInfo pTransedText0 = GetNearMTextByName(CommonDeal.Trans2Text(pText), listMergedText, "结构形式");
            // 结构形式 is searched first with GetNearMTextByName among the table's multi-line texts.
            // Only when none matches is a single-line text searched, and that result is converted
            // with Trans2Text, so both paths give a CTextInfo for GetLeftRightRange_TransedText.
            if (pTransedText0 == null)
            {
                DBText PTextNew = CommonDeal.GetNearTextByName(pText, aimListDBText, "结构形式", -1);
                if (PTextNew == null)
                {
                    doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【结构形式】文字构件！\n");
                    return;
                }
                pTransedText0 = CommonDeal.Trans2Text(PTextNew);
            }
            List<DBText> pTransedTextList0 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange_TransedText(currentListLines_Hori, pTransedText0, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【结构形式】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, pTransedTextList0);

            // 【面积】的位置
            DBText pTextNextToTitle3 = CommonDeal.GetNearTextByName(pText, aimListDBText, "面积", -1);
            if (pTextNextToTitle3 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【面积】文字构件！\n");
                return;
            }
            List<DBText> listMJ = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle3, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【面积】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listMJ);

            // 【长度】的位置
            DBText pTextNextToTitle4 = CommonDeal.GetNearTextByName(pText, aimListDBText, "长度", -1);
            if (pTextNextToTitle4 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【长度】文字构件！\n");
                return;
            }
            List<DBText> listCD = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle4, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【长度】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listCD);

            // 【宽度】的位置
            DBText pTextNextToTitle5 = CommonDeal.GetNearTextByName(pText, aimListDBText, "宽度", -1);
            if (pTextNextToTitle5 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【宽度】文字构件！\n");
                return;
            }
            List<DBText> listKD = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle5, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【宽度】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listKD);

            // 【桥下净高（m）】的位置
            DBText pTextNextToTitle6 = CommonDeal.GetNearTextByName(pText, aimListDBText, "桥下净高", -1);
            if (pTextNextToTitle6 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【桥下净高】文字构件！\n");
                return;
            }
            List<DBText> listQXJG = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle6, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【桥下净高】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listQXJG);

            // 【建筑高度（m）】的位置
            DBText pTextNextToTitle7 = CommonDeal.GetNearTextByName(pText, aimListDBText, "建筑高度", -1);
            if (pTextNextToTitle7 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【建筑高度】文字构件！\n");
                return;
            }
            List<DBText> listJZGD = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle7, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【建筑高度】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listJZGD);

            // 【主要跨度（m）】的位置
            DBText pTextNextToTitle8 = CommonDeal.GetNearTextByName(pText, aimListDBText, "主要跨度", -1);
            if (pTextNextToTitle8 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【主要跨度】文字构件！\n");
                return;
            }
            List<DBText> listZYKD = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle8, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【主要跨度】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listZYKD);

            // 【建筑限界】的位置
            DBText pTextNextToTitle9 = CommonDeal.GetNearTextByName(pText, aimListDBText, "建筑限界", -1);
            if (pTextNextToTitle9 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【建筑限界】文字构件！\n");
                return;
            }
            // 净宽 and 净高 are searched from the 建筑限界 text rather than the title, so the nearest
            // match to that group header is taken.
            DBText pTar = CommonDeal.GetNearTextByName(pTextNextToTitle9, aimListDBText, "净宽", -1);
            if (pTar == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【净宽】文字构件！\n");
                return;
            }
            List<DBText> listJK = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTar, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【净宽】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listJK);

            // 【建筑限界净高】的位置
            DBText pTar_ = CommonDeal.GetNearTextByName(pTextNextToTitle9, aimListDBText, "净高", -1);
            if (pTar_ == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【净高】文字构件！\n");
                return;
            }
            List<DBText> listJG = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTar_, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【净高】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listJG);

            // 【抗震设防烈度】的位置
            DBText pTextNextToTitle10 = CommonDeal.GetNearTextByName(pText, aimListDBText, "抗震设防烈度", -1);
            if (pTextNextToTitle10 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【抗震设防烈度】文字构件！\n");
                return;
            }
            List<DBText> listKZFFLD = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle10, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【抗震设防烈度】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listKZFFLD);

            // 【防洪标准】的位置
            List<DBText> listFHBZ = new List<DBText>();
            // The 防洪标准 text found at the start is reused here for its column limits.
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【防洪标准】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listFHBZ);

            // 【荷载等级】的位置
            DBText pTextNextToTitle12 = CommonDeal.GetNearTextByName(pText, aimListDBText, "荷载等级", -1);
            if (pTextNextToTitle12 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【荷载等级】文字构件！\n");
                return;
            }
            List<DBText> listHZDJ = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle12, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【荷载等级】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listHZDJ);

            // 【结构安全等级】的位置
            DBText pTextNextToTitle13 = CommonDeal.GetNearTextByName(pText, aimListDBText, "结构安全等级", -1);
            if (pTextNextToTitle13 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【结构安全等级】文字构件！\n");
                return;
            }
            List<DBText> listJGAQDJ = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle13, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【结构安全等级】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listJGAQDJ);


            // 【结构设计使用年限】的位置
            DBText pTextNextToTitle14 = CommonDeal.GetNearTextByName(pText, aimListDBText, "结构设计使用年限", -1);
            if (pTextNextToTitle14 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【结构设计使用年限】文字构件！\n");
                return;
            }
            List<DBText> listSJSYNX = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle14, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【结构设计使用年限】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listSJSYNX);

            // 【备注】的位置
            CTextInfo pTextNextToTitle15 = CommonDeal.GetNearTextByName_TransedText(CommonDeal.Trans2Text(pText), listMergedText, "备注", -1);
            // 备注 follows the same two-step lookup as 结构形式, multi-line first and single-line as
            // fallback, through the _TransedText variant of GetNearTextByName with -1 as its last
            // argument.
            if (pTextNextToTitle15 == null)
            {
                DBText PTextNew = CommonDeal.GetNearTextByName(pText, aimListDBText, "备注", -1);
                if (PTextNew == null)
                {
                    doc.Editor.WriteMessage("搜集异常：搜集【交通附属设施_审查技术指标一览表】，没有【备注】文字构件！\n");
                    return;
                }
                pTextNextToTitle15 = CommonDeal.Trans2Text(PTextNew);
            }
            List<DBText> listBZ = new List<DBText>();
            // The return value of GetLeftRightRange_TransedText is not checked here, so the 备注
            // column is collected whatever the call reports.
            CommonDeal.GetLeftRightRange_TransedText(currentListLines_Hori, pTextNextToTitle15, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX);
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listBZ);

            // The sheet is first sized from the 交通设施类型 column, which drives the rows in this
            // table, and is trimmed to the rows actually written after the loop.
            int iRow = 2;
            worksheet2.SetRows(listJTSSLX.Count + 2);
            List<double> listX = new List<double>();
            // listX is seeded with the 结构设计使用年限 header's X, which is the right-hand anchor for
            // this table's corner points.
            listX.Add(pTextNextToTitle14.Position.X);

            List<double> listY = new List<double>();
            // Texts on layer 规划审查_交通附属设施 are loaded once before the loop, and each row searches
            // them for its name.
            var listText = CommonDeal.GetTextCommon("规划审查_交通附属设施", ""); // cad中的Text
            foreach (var item in listJTSSLX)
            {
                // 通过【交通设施类型】的位置为横坐标，附近的纵坐标位置序号
                var rangeItem = ((Autodesk.AutoCAD.GraphicsInterface.Drawable)item).Bounds;
                Point3d ptMinItem = rangeItem.Value.MinPoint;
                Point3d ptMaxItem = rangeItem.Value.MaxPoint;
                double dheight = ptMaxItem.Y - ptMinItem.Y;

                double dMinYItem = ptMinItem.Y - dheight * (0.2);
                double dMaxYItem = ptMaxItem.Y + dheight * (0.2);
                // The row band comes from the type text's box, widened by 20% of its height, then
                // adjusted by GetUpDownRange exactly as in Collect_Grid1. A failure skips the row
                // with a message naming table 2.
                if (!CommonDeal.GetUpDownRange(currentListLines_Vertical, item, ref dMaxYItem, ref dMinYItem, dheight * 5))
                {
                    Document doccc = Application.DocumentManager.MdiActiveDocument;
                    doccc.Editor.WriteMessage("表格2的序号" + item.TextString + "无法计算出上下交点！\n"); continue;
                }

                listX.Add(item.Position.X);
                listY.Add(item.Position.Y);

                // 序号 is read from the row band like any other column. A row with no 序号 still gets
                // a record, with an empty index.
                string sxuhao = Collect_CellInfo(dMinYItem, dMaxYItem, listXH);
                string sname1 = item.TextString;
                if (sname1 == "")
                {
                    continue;
                }
                // The row name is passed through CommonDeal.GetPreTrimedName, and the first text
                // on the facility layer that contains the result supplies the location. If two
                // texts contain it, the first in listText order wins. If none does, ptlocation
                // stays null.
                string snameTrim = CommonDeal.GetPreTrimedName(sname1);
                DBText pDBText_Init = listText.Find(tt => tt.TextString.Contains(snameTrim));
                Point3d ptLocation = new Point3d(0, 0, 0);
                if (pDBText_Init != null) ptLocation = TransModelSpacePoint.tran2dcs(pDBText_Init.Position);

                // name1 is the type text itself, and name2 to name17 follow sheet columns 2 to 17
                // in load2's order. The record's index and sheet column 0 both hold the 序号 string
                // as drawn.
                listRoadAttatchInfo.Add(new CRoadInfo
                {
                    index = sxuhao,
                    name1 = sname1,
                    name2 = Collect_CellInfo(dMinYItem, dMaxYItem, listSJZH),
                    name3 = Collect_CellInfo(dMinYItem, dMaxYItem, pTransedTextList0),
                    name4 = Collect_CellInfo(dMinYItem, dMaxYItem, listMJ),
                    name5 = Collect_CellInfo(dMinYItem, dMaxYItem, listCD),
                    name6 = Collect_CellInfo(dMinYItem, dMaxYItem, listKD),
                    name7 = Collect_CellInfo(dMinYItem, dMaxYItem, listQXJG),
                    name8 = Collect_CellInfo(dMinYItem, dMaxYItem, listJZGD),
                    name9 = Collect_CellInfo(dMinYItem, dMaxYItem, listZYKD),
                    name10 = Collect_CellInfo(dMinYItem, dMaxYItem, listJK),
                    name11 = Collect_CellInfo(dMinYItem, dMaxYItem, listJG),
                    name12 = Collect_CellInfo(dMinYItem, dMaxYItem, listKZFFLD),
                    name13 = Collect_CellInfo(dMinYItem, dMaxYItem, listFHBZ),
                    name14 = Collect_CellInfo(dMinYItem, dMaxYItem, listHZDJ),
                    name15 = Collect_CellInfo(dMinYItem, dMaxYItem, listJGAQDJ),
                    name16 = Collect_CellInfo(dMinYItem, dMaxYItem, listSJSYNX),
                    name17 = Collect_CellInfo(dMinYItem, dMaxYItem, listBZ),
                    ptlocation = pDBText_Init == null ? null : MathKit.Trans2XYZPoint(ptLocation)
                });

                worksheet2[iRow, 0] = sxuhao;
                worksheet2[iRow, 1] = GetMergeInfo(listRoadAttatchInfo.Last().name1);
                worksheet2[iRow, 2] = GetMergeInfo(listRoadAttatchInfo.Last().name2);
                worksheet2[iRow, 3] = GetMergeInfo(listRoadAttatchInfo.Last().name3);
                worksheet2[iRow, 4] = GetMergeInfo(listRoadAttatchInfo.Last().name4);
                worksheet2[iRow, 5] = GetMergeInfo(listRoadAttatchInfo.Last().name5);
                worksheet2[iRow, 6] = GetMergeInfo(listRoadAttatchInfo.Last().name6);
                worksheet2[iRow, 7] = GetMergeInfo(listRoadAttatchInfo.Last().name7);
                worksheet2[iRow, 8] = GetMergeInfo(listRoadAttatchInfo.Last().name8);
                worksheet2[iRow, 9] = GetMergeInfo(listRoadAttatchInfo.Last().name9);
                worksheet2[iRow, 10] = GetMergeInfo(listRoadAttatchInfo.Last().name10);
                worksheet2[iRow, 11] = GetMergeInfo(listRoadAttatchInfo.Last().name11);
                worksheet2[iRow, 12] = GetMergeInfo(listRoadAttatchInfo.Last().name12);
                worksheet2[iRow, 13] = GetMergeInfo(listRoadAttatchInfo.Last().name13);
                worksheet2[iRow, 14] = GetMergeInfo(listRoadAttatchInfo.Last().name14);
                worksheet2[iRow, 15] = GetMergeInfo(listRoadAttatchInfo.Last().name15);
                worksheet2[iRow, 16] = GetMergeInfo(listRoadAttatchInfo.Last().name16);
                worksheet2[iRow, 17] = GetMergeInfo(listRoadAttatchInfo.Last().name17);
                iRow++;
            }
            worksheet2.SetRows(iRow);
            listX.Sort();
            listY.Sort();
            // Same corner-point step as in Collect_Grid1: the sorted minimum and maximum X and Y
            // give two corners, which are converted and stored on every attachment record.
            if (listX.Count > 0 && listY.Count > 0)
            {
                // 表格中的坐标转换
                Point3d pointMin = new Point3d(listX.First(), listY.First(), 0);
                Point3d ptTransCenterNew = TransModelSpacePoint.tran2dcs(pointMin);

                Point3d pointMax = new Point3d(listX.Last(), listY.Last(), 0);
                Point3d ptTransCenterNewEnd = TransModelSpacePoint.tran2dcs(pointMax);

                foreach (var item in listRoadAttatchInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(ptTransCenterNew);
                    item.ptRightUp = MathKit.Trans2XYZPoint(ptTransCenterNewEnd);
                }
            }
        }




        /// <summary>
        /// Reads the traffic building table, titled 交通附属建筑_审查技术指标一览表, into listRoadArchiInfo and
        /// worksheet3 in the same steps as Collect_Grid2. The data area starts below the 地上 under
        /// 建设规模. Each 地上 and 地下 is found from its own group title (建设规模, 层数 or 高度), and rows come
        /// from the 交通附属建筑性质 column. Locations are looked up by name on layer 规划审查_交通附属建筑.
        /// </summary>
        public void Collect_Grid3()
        {
            string layerName = "规划审查_城市道路指标表";
            string layerName0 = "规划审查_城市道路指标表";
            Document doc = Application.DocumentManager.MdiActiveDocument;
            List<MText> listMText = CommonDeal.GetMText(layerName0, ""); // cad中的多行文字
            double dXEditPointLeft = 0, dXEditPointRight = 0;
            double dMinY = 0, dMaxY = 0;

            // text定位
            DBText pText = listTextAll.Find(s => s.TextString.Equals("交通附属建筑_审查技术指标一览表"));
            if (pText == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【交通附属建筑_审查技术指标一览表】文字构件！\n");
                return;
            }

            // 查找最近的直线构件
            List<XDBBoundLine> currentGroupLines = LineGrouping.FindNearestGroup(pText.Position, groupedLines);
            Pair<double, double> rangeY = LineGrouping.GetMinMaxFromGroup(currentGroupLines);
            dMinY = rangeY.First;
            dMaxY = rangeY.Second;
            Pair<double, double> rangeX = LineGrouping.GetMinMaxXFromGroup(currentGroupLines);
            double minX = rangeX.First;
            double maxX = rangeX.Second;

            // 根据范围获取对应的信息
            List<DBText> aimListDBText = new List<DBText>();
            // Only single-line texts inside the table box are used here, so every header,
            // including 备注, must be single-line text in this table.
            CommonDeal.CollectTextInRange(minX, maxX, dMaxY, dMinY, listTextAll, aimListDBText);


            List<XDBBoundLine> currentListLines_Vertical = new List<XDBBoundLine>();
            List<XDBBoundLine> currentListLines_Hori = new List<XDBBoundLine>();
            foreach (XDBBoundLine item in currentGroupLines)
            {
                if (MathKit.IsLineHorizal(item))
                    currentListLines_Hori.Add(item);
                else currentListLines_Vertical.Add(item);
            }


            // 【建设规模】的位置
            DBText pTextNextToTitle = CommonDeal.GetNearTextByName(pText, aimListDBText, "建设规模", -1);
            if (pTextNextToTitle == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【建设规模】文字构件！\n");
                return;
            }

            // 地上 is searched from 建设规模 rather than the title, so the 地上 nearest that group is
            // taken. Its lower edge, less 10% of its height, becomes the data-area top.
            DBText pTextOne = CommonDeal.GetNearTextByName(pTextNextToTitle, aimListDBText, "地上", -1);
            if (pTextOne == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【建设规模地上】文字构件！\n");
                return;
            }

            // 以【建设规模地上】的下边界作为数据区的上边界
            var rangePoint = ((Autodesk.AutoCAD.GraphicsInterface.Drawable)pTextOne).Bounds;
            Point3d ptMin1 = rangePoint.Value.MinPoint;
            Point3d ptMax1 = rangePoint.Value.MaxPoint;

            double height = ptMax1.Y - ptMin1.Y;
            dMaxY = ptMin1.Y - 0.1 * height;
            // 【序号】的位置
            DBText pTextNextToTitle0 = CommonDeal.GetNearTextByName(pText, aimListDBText, "序号", -1);
            if (pTextNextToTitle0 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【序号】文字构件！\n");
                return;
            }
            // 搜索【】这个文字和在【】的平衡线之下搜集文字，如果发现与【】同列的文字，则搜集
            List<DBText> listXH = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle0, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，无法计算【序号】文字的边界范围！\n");
                return;
            }

            // As in Collect_Grid2, the 序号 column must not be empty, although the rows are driven
            // by the 性质 column collected next.
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listXH);
            if (listXH.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，搜集【序号】所在列的数据为空！\n");
                return;
            }
            // 【交通附属建筑性质】的位置
            DBText pTextNextToTitle1 = CommonDeal.GetNearTextByName(pText, aimListDBText, "交通附属建筑性质", -1);
            if (pTextNextToTitle1 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【交通附属建筑性质】文字构件！\n");
                return;
            }
            List<DBText> listJTSSLX = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle1, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【交通附属建筑性质】文字构件！\n");
                return;
            }
            // The table must also contain a 总计 text below the title, otherwise collection stops
            // here. The 性质 column is collected after this check, using the limits computed just
            // above.
            DBText pTextNextToTitle2 = CommonDeal.GetNearTextByName(pText, aimListDBText, "总计", -1);
            if (pTextNextToTitle2 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【总计】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listJTSSLX);

            // 【总建筑面积】的位置
            DBText pTextNextToTitle3 = CommonDeal.GetNearTextByName(pText, aimListDBText, "总建筑面积", -1);
            if (pTextNextToTitle3 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【】文字构件！\n");
                return;
            }
            // The list names here repeat those of Collect_Grid2 but hold this table's columns.
            // This one holds the 总建筑面积 column, which becomes name2.
            List<DBText> listSJZH = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle3, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listSJZH);

            // The 地上 found at the start gives the 建设规模 地上 column (name3). Its 地下 partner is found
            // next, from 建设规模, and gives name4.
            List<DBText> listHQSM = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextOne, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【建设规模地上】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listHQSM);

            // 【建设规模地下】的位置
            DBText pTextNextToTitle4 = CommonDeal.GetNearTextByName(pTextNextToTitle, aimListDBText, "地下", -1);
            if (pTextNextToTitle4 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【建设规模地下】文字构件！\n");
                return;
            }
            List<DBText> pTransedTextList0 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle4, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【建设规模地下】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, pTransedTextList0);

            // 【层数地上】的位置
            DBText pTextNextToTitle5 = CommonDeal.GetNearTextByName(pText, aimListDBText, "层数", -1);
            if (pTextNextToTitle5 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【层数】文字构件！\n");
                return;
            }
            // 层数 and 高度 each have their own 地上 and 地下, searched from their group title so that the
            // nearest sub-title to each group is taken. 层数 gives name5 and name6, and 高度 gives
            // name7 and name8.
            DBText pTextNextToTitle6 = CommonDeal.GetNearTextByName(pTextNextToTitle5, aimListDBText, "地上", -1);
            if (pTextNextToTitle6 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【地层数上】文字构件！\n");
                return;
            }
            List<DBText> listMJ = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle6, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【层数地上】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listMJ);

            // 【层数地下】的位置
            DBText pTextNextToTitle7 = CommonDeal.GetNearTextByName(pTextNextToTitle5, aimListDBText, "地下", -1);
            if (pTextNextToTitle7 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【层数地下】文字构件！\n");
                return;
            }
            List<DBText> listCD = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle7, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【层数地下】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listCD);

            // 【高度（m）】的位置
            DBText pTextNextToTitle8 = CommonDeal.GetNearTextByName(pText, aimListDBText, "高度", -1);
            if (pTextNextToTitle8 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【高度】文字构件！\n");
                return;
            }
            DBText pTextNextToTitle9 = CommonDeal.GetNearTextByName(pTextNextToTitle8, aimListDBText, "地上", -1);
            if (pTextNextToTitle9 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【高度地上】文字构件！\n");
                return;
            }
            List<DBText> listKD = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle9, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【高度地上】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listKD);

            DBText pTextNextToTitle10 = CommonDeal.GetNearTextByName(pTextNextToTitle8, aimListDBText, "地下", -1);
            if (pTextNextToTitle10 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【高度地下】文字构件！\n");
                return;
            }
            List<DBText> listQXJG = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle10, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【高度地下】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listQXJG);
            // 【栋数】的位置
            DBText pTextNextToTitle11 = CommonDeal.GetNearTextByName(pText, aimListDBText, "栋数", -1);
            if (pTextNextToTitle11 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【栋数】文字构件！\n");
                return;
            }
            List<DBText> listJZGD = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle11, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【栋数】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listJZGD);

            // 【备注】的位置
            DBText pTextNextToTitle12 = CommonDeal.GetNearTextByName(pText, aimListDBText, "备注", -1);
            if (pTextNextToTitle12 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【备注】文字构件！\n");
                return;
            }
            List<DBText> listBZ = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(currentListLines_Hori, pTextNextToTitle12, ref dXEditPointLeft, ref dXEditPointRight, maxX - minX))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【交通附属建筑_审查技术指标一览表】，没有【备注】文字构件！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dXEditPointLeft, dXEditPointRight, dMaxY, dMinY, aimListDBText, listBZ);

            int iRow = 2;


            // The sheet is first sized for the larger of the 序号 and 性质 counts plus the two header
            // rows, then trimmed after the loop to the rows actually written.
            int rowsNum = Math.Max(listXH.Count, listJTSSLX.Count);
            worksheet3.SetRows(rowsNum + 2);
            List<double> listX = new List<double>();
            // The 备注 header's X seeds listX as this table's right-hand anchor.
            listX.Add(pTextNextToTitle12.Position.X);

            List<double> listY = new List<double>();
            var listText = CommonDeal.GetTextCommon("规划审查_交通附属建筑", ""); // 文字构件


            foreach (var item in listJTSSLX)
            {
                // 通过【交通附属建筑性质】的位置为横坐标，附近的纵坐标位置序号
                var rangeItem = ((Autodesk.AutoCAD.GraphicsInterface.Drawable)item).Bounds;
                Point3d ptMinItem = rangeItem.Value.MinPoint;
                Point3d ptMaxItem = rangeItem.Value.MaxPoint;
                double dheight = ptMaxItem.Y - ptMinItem.Y;

                double dMinYItem = ptMinItem.Y - dheight * (0.2);
                double dMaxYItem = ptMaxItem.Y + dheight * (0.2);
                // Row bands are built from the 性质 text's box and GetUpDownRange as in the other
                // two tables. A failure skips the row with a message naming table 3.
                if (!CommonDeal.GetUpDownRange(currentListLines_Vertical, item, ref dMaxYItem, ref dMinYItem, dheight * 5))
                {
                    Document doccc = Application.DocumentManager.MdiActiveDocument;
                    doccc.Editor.WriteMessage("表格3的序号" + item.TextString + "无法计算出上下交点！\n"); continue;
                }

                listX.Add(item.Position.X);
                listY.Add(item.Position.Y);
                string sxuhao = Collect_CellInfo(dMinYItem, dMaxYItem, listXH);
                string sname1 = item.TextString;
                if (sname1 == "")
                {
                    continue;
                }
                string snameTrim = CommonDeal.GetPreTrimedName(sname1);
                DBText pDBText_Init = listText.Find(tt => tt.TextString.Contains(snameTrim));
                // name2 to name10 follow sheet columns 2 to 10 in load3's order: total area, scale
                // above and below ground, storeys above and below, height above and below,
                // building count, and remark. ptlocation is computed inline, the same way as in
                // Collect_Grid2.
                listRoadArchiInfo.Add(new CRoadInfo
                {
                    index = sxuhao,
                    name1 = sname1,
                    name2 = Collect_CellInfo(dMinYItem, dMaxYItem, listSJZH),
                    name3 = Collect_CellInfo(dMinYItem, dMaxYItem, listHQSM),
                    name4 = Collect_CellInfo(dMinYItem, dMaxYItem, pTransedTextList0),
                    name5 = Collect_CellInfo(dMinYItem, dMaxYItem, listMJ),
                    name6 = Collect_CellInfo(dMinYItem, dMaxYItem, listCD),
                    name7 = Collect_CellInfo(dMinYItem, dMaxYItem, listKD),
                    name8 = Collect_CellInfo(dMinYItem, dMaxYItem, listQXJG),
                    name9 = Collect_CellInfo(dMinYItem, dMaxYItem, listJZGD),
                    name10 = Collect_CellInfo(dMinYItem, dMaxYItem, listBZ),
                    ptlocation = pDBText_Init == null ? null : MathKit.Trans2XYZPoint(TransModelSpacePoint.tran2dcs(pDBText_Init.Position))
                });
                worksheet3[iRow, 0] = sxuhao;
                worksheet3[iRow, 1] = GetMergeInfo(listRoadArchiInfo.Last().name1);
                worksheet3[iRow, 2] = GetMergeInfo(listRoadArchiInfo.Last().name2);
                worksheet3[iRow, 3] = GetMergeInfo(listRoadArchiInfo.Last().name3);
                worksheet3[iRow, 4] = GetMergeInfo(listRoadArchiInfo.Last().name4);
                worksheet3[iRow, 5] = GetMergeInfo(listRoadArchiInfo.Last().name5);
                worksheet3[iRow, 6] = GetMergeInfo(listRoadArchiInfo.Last().name6);
                worksheet3[iRow, 7] = GetMergeInfo(listRoadArchiInfo.Last().name7);
                worksheet3[iRow, 8] = GetMergeInfo(listRoadArchiInfo.Last().name8);
                worksheet3[iRow, 9] = GetMergeInfo(listRoadArchiInfo.Last().name9);
                worksheet3[iRow, 10] = GetMergeInfo(listRoadArchiInfo.Last().name10);
                iRow++;
            }
            worksheet3.SetRows(iRow);
            listX.Sort();
            listY.Sort();
            // Same corner-point step as the other two tables, applied to every building record.
            if (listX.Count > 0 && listY.Count > 0)
            {
                // 表格中的第一个点与最后一点为坐标转换点
                Point3d pointMin = new Point3d(listX.First(), listY.First(), 0);
                Point3d ptTransCenterNew = TransModelSpacePoint.tran2dcs(pointMin);

                Point3d pointMax = new Point3d(listX.Last(), listY.Last(), 0);
                Point3d ptTransCenterNewEnd = TransModelSpacePoint.tran2dcs(pointMax);

                foreach (var item in listRoadArchiInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(ptTransCenterNew);
                    item.ptRightUp = MathKit.Trans2XYZPoint(ptTransCenterNewEnd);
                }
            }
        }

        /// <summary>
        /// 获取1行有 交点 的横向 或者竖线。（不包含单独的文字。不需要判断高度5倍）
        /// </summary>
        /// <param name="textNum">起始文本</param>
        /// <param name="listTextPos">待搜索的文本，找到的文本会从中移除</param>
        /// <returns></returns>
        List<CTextInfo> GetInteractText_transedText(CTextInfo textNum, List<CTextInfo> listTextPos)
        {
            // 从上往下看，从一个文本搜集向下查，直到无文字的时候回退3行。
            Point3d ptMin = textNum.MinPoint;
            Point3d ptMax = textNum.MaxPoint;
            // d is 1.2 times the start text's height and is the step between search positions; for
            // example, a 2.5-high text gives a step of 3. The two reassignments below turn the box
            // corners into a segment from its top-left to its bottom-right. That segment moves
            // down by d each round before testing.
            double d = (ptMax.Y - ptMin.Y) * 1.2;
            // 初始搜线
            ptMax = new Point3d(ptMax.X, ptMin.Y, 0);
            ptMin = new Point3d(ptMin.X, textNum.MaxPoint.Y, 0);
            Point3d ptMid = MathKit.GetMidPoint3d(ptMin, ptMax);
            List<CTextInfo> _list = new List<CTextInfo>();

            // Each round tests the moved segment against every remaining candidate, takes at most
            // one match and resets the miss counter. The loop ends after three rounds in a row
            // without a match, or after 9999 rounds. Found texts are removed from listTextPos, so
            // the caller's list shrinks, and they are returned in the order found, from the top
            // down.
            int iBackLevelActual = 0; // 实际后退的行数
            int iBackLevelToSet = 3; // 允许后退的行数
            int iBackLineCount = 10000; // 可搜索的总行数
            for (int iLine = 1; iLine < iBackLineCount; iLine++)
            {
                ptMin = ptMin - Vector3d.YAxis * d;
                ptMax = ptMax - Vector3d.YAxis * d;

                // 线判断
                XDBBoundLine pLinehorizonItem = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin, ptMax);
                iBackLevelActual++;

                // 根据当前搜索的直线查找是否有经过的文字
                int iNextCount = 0; // 当前行找到的数量
                // 找符合搜索线的文本
                foreach (var item in listTextPos)
                {
                    // The start text is never matched against itself; texts are compared by
                    // Handle.
                    if (textNum.Handle == item.Handle) continue;
                    Point3d pointMin = item.MinPoint;
                    Point3d pointMax = item.MaxPoint;
                    // Before the test, dHalfWidth is half the X gap between the segment's right
                    // end and the candidate's right edge. dHalfHeight is half the Y gap between
                    // the segment's left end and the candidate's top. If the candidate's left edge
                    // lies left of the segment's X midpoint, its top-right corner moves by
                    // (dHalfWidth, dHalfHeight); otherwise its bottom-left corner moves by the
                    // negated offsets.
                    double dHalfWidth = (ptMax.X - pointMax.X) * 0.5; // 单个汉子字符宽度的一半
                    double dHalfHeight = (ptMin.Y - pointMax.Y) * 0.5; // 单个汉子字符高度的一半
                    if (pointMin.X < (ptMin.X + ptMax.X) * 0.5)
                    {
                        pointMin = new Point3d(pointMin.X, pointMin.Y, 0);
                        pointMax = new Point3d(pointMax.X + dHalfWidth, pointMax.Y + dHalfHeight, 0);
                    }
                    else
                    {
                        pointMin = new Point3d(pointMin.X - dHalfWidth, pointMin.Y - dHalfHeight, 0);
                        pointMax = new Point3d(pointMax.X, pointMax.Y, 0);
                    }
                    XDBBoundLine pLine2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pointMin, pointMax);
                    XDBXYZ pPoint = new XDBXYZ();
                    // The diagonal of the adjusted candidate box is intersected with the search
                    // segment through CGeo.linelineInterPoint. Only the true or false result is
                    // used; the intersection point written into pPoint is not read.
                    bool bhas = CGeo.linelineInterPoint(pLinehorizonItem, pLine2, pPoint);

                    // 搜到的文字放入容器
                    if (bhas)
                    {
                        // Checking _list by Handle keeps the same text from being taken twice.
                        // After a hit, the text is removed from listTextPos and the candidate loop
                        // breaks, so at most one text is taken per round.
                        CTextInfo _loopTextFind = _list.Where(x => x.Handle == item.Handle).FirstOrDefault();

                        if (_loopTextFind == null)
                        {
                            _list.Add(item);
                            iNextCount++;

                            // 下一行搜集从0 开始
                            iBackLevelActual = 0;
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                }
                // iBackLevelActual counts rounds since the last hit. It rises each round and
                // resets to 0 on a hit, so three empty rounds in a row reach iBackLevelToSet and
                // end the search.
                if (iNextCount == 0 && iBackLevelActual == iBackLevelToSet)
                {
                    break;
                }
            }
            return _list;
        }

        /// <summary>
        /// 通过字符串来查找标题下方最近的文本
        /// </summary>
        /// <param name="textTile"></param>
        /// <param name="listTextPos"></param>
        /// <param name="sTextName"></param>
        /// <returns></returns>
        CTextInfo GetNearMTextByName(CTextInfo textTile, List<CTextInfo> listTextPos, string sTextName)
        {
            // Among texts whose string contains sTextName and whose insertion Y is not above the
            // title's lower edge (MinPoint.Y), returns the one whose insertion point is closest to
            // the title's insertion point. Ties keep the earlier entry. When nothing qualifies,
            // the sentinel 999999999 stays in place. Any best distance above 999999 also counts as
            // no match and gives null.
            Point3d ptMin = textTile.Position;
            Point3d ptMinT = textTile.MinPoint; // 以最小点为目标点
            Point3d ptMax = textTile.MaxPoint;
            int iINdex = 0;
            double dNearToTitle = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                if (!listTextPos[i].TextString.Contains(sTextName)) continue;
                if (listTextPos[i].Position.Y > ptMinT.Y) continue;  // 向下找
                double dLength = listTextPos[i].Position.DistanceTo(ptMin);
                if (dLength < dNearToTitle)
                {
                    dNearToTitle = dLength;
                    iINdex = i;
                }

            }
            if (dNearToTitle > 999999.0) return null;
            return listTextPos[iINdex];
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Runs one extraction. The window is hidden while the user selects in the drawing. The
            // status texts are first reset to 未提取 in pure red, since colorGreen holds 255,0,0 at
            // this point. They turn to 提取成功 in pure green only for tables that yielded records, so
            // an early return leaves all three red.
            this.Hide();
            Color colorGreen = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(colorGreen);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(colorGreen);
            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(colorGreen);

            // The project name is read here as well, so sProjectName reflects the text box at the
            // time of the last extraction.
            sProjectName = projectName.Text;
            // 数据初始化
            listTextAll.Clear();
            // The cached text, the line groups and all three static lists are cleared before
            // selection. A failed selection therefore leaves the lists empty, and Button_output
            // will then refuse to export.
            if (groupedLines != null)
                groupedLines.Clear();
            // 数据初始化
            listRoadInfo.Clear();
            listRoadAttatchInfo.Clear();
            listRoadArchiInfo.Clear();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // If the window selection returns false, the window is shown again and the click ends
            // with nothing collected.
            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }


            // 导出cad图层
            try
            {
                // The centre-line and red-line layers are written to 登图文件.dwg in the export folder
                // for the road profession type. A failure here is written to the command line, and
                // extraction continues.
                string sdwgName = "登图文件.dwg";
                sdwgName = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Road_H) + sdwgName;
                CommonDeal.ExportEntityByLayer("规划审查_中线,规划审查_道路红线", sdwgName);
            }
            catch (System.Exception eee)
            {
                doc.Editor.WriteMessage("\n捕捉到异常：");
                doc.Editor.WriteMessage(eee.Message);
            }


            // 获取数据
            this.Show();
            // All reading below happens inside one transaction. Returning early from inside the
            // using block disposes the transaction without Commit, which AutoCAD treats as an
            // abort.
            using (Transaction toop = db.TransactionManager.StartTransaction())
            {
                //  文本
                string layerName = "规划审查_城市道路指标表";
                // listTextAll is replaced with the layer's single-line texts in the current
                // layout. Without the road table title, nothing else is read, and the other two
                // tables are not tried either.
                listTextAll = CommonDeal.GetTextCommonByWindow(layerName, LayoutManager.Current.CurrentLayout); // 文字构件
                // text定位
                DBText pText = listTextAll.Find(s => s.TextString.Equals("城市道路_审查技术指标一览表"));
                if (pText == null)
                {
                    doc.Editor.WriteMessage("搜集异常：没有搜集到【城市道路_审查技术指标一览表】文字构件！\n");
                    return;
                }


                // An identity matrix is passed to both the line and the polyline conversions
                // below.
                CMatrix3dInfo matrix3dInfo = new CMatrix3dInfo();
                matrix3dInfo.mt = Matrix3d.Identity;
                // 表格
                List<Line> lineList = CommonDeal.GetLineCommonByWindow(layerName, LayoutManager.Current.CurrentLayout);
                List<Polyline> polylineList = CommonDeal.GetPlines(true, layerName, LayoutManager.Current.CurrentLayout);
                List<XDBBoundLine> currentListLines = new List<XDBBoundLine>();
                List<XDBBoundLine> currentListLines1 = new List<XDBBoundLine>();

                CommonDeal.TransLine2XDBBoundLine(lineList, currentListLines, matrix3dInfo);
                CommonDeal.TransPLine2XDBBoundLine(polylineList, currentListLines1, true, matrix3dInfo);
                // 合并两个容器
                List<XDBBoundLine> allLines = new List<XDBBoundLine>();
                allLines.AddRange(currentListLines);
                allLines.AddRange(currentListLines1);
                // Lines and polylines are merged into one list before grouping, so both kinds are
                // grouped together. Groups are then pruned with a threshold of 3, and if no group
                // remains the method returns before any table is read.
                groupedLines = LineGrouping.GroupLines(allLines);
                LineGrouping.RemoveSmallGroups(ref groupedLines, 3);
                if (groupedLines.Count == 0)
                    return;

                // The three tables are read in this order and independently: a failure in one
                // returns from that method only, and the next one still runs. Commit comes after
                // all three.
                Collect_Grid1();
                Collect_Grid2();
                Collect_Grid3();
                toop.Commit();
            }
            // 改动颜色状态栏 
            colorGreen = Color.FromRgb(0, 255, 0);
            // Each status turns green only when its list received at least one record. A table
            // that failed part-way keeps its red 未提取 text.
            if (listRoadInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(colorGreen);
            }
            if (listRoadAttatchInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(colorGreen);
            }
            if (listRoadArchiInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(colorGreen);
            }

        }

        /// <summary>
        /// Export stops with a warning box at the first failing check, in this order: empty project
        /// name, empty road list, no plot style selected. Then the shared export data is reset and
        /// initialised for the road profession type, given the project name, and shown in the modal
        /// self-check dialog. The bdb file is written only when that dialog reports IsExport.
        /// </summary>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // 项目名称不为空！
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (IsHaveNullDatas())
                return;
            //  检测是否选择样式表
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A fresh TotalData is set before InitDataInfo_RoadH runs. The local totalData is read
            // after that call, so the dialog gets whatever object is current then, and the project
            // name is set on that same object.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_RoadH();
            TotalData totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;

            // 显示自审表格+输出bdb
            var formSelfCheck = RedactionManager.UI.CheckTable.SelfCheck_Road.GetInstance(totalData, true);
            // ShowDialog blocks until the self-check window closes. GetInstance receives the
            // shared data and true as its second argument, and IsExport is read only after the
            // dialog has returned.
            formSelfCheck.WindowState = System.Windows.WindowState.Normal;
            formSelfCheck.ShowDialog();
            if (formSelfCheck.IsExport)
            {
                // 保存bdb
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_Road_H, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
    }
}
