/*
 * Runs a WPF window inside AutoCAD that reads three highway review tables, drawn as lines and text
 * in the current drawing, shows their rows in three ReoGrid sheets and exports them together with
 * the plot windows the user picks. On the first pick, Button_Click groups the lines on the table
 * layers into groupedLines and calls Collect_Grid1, Collect_Grid2 and Collect_Grid3 in that order
 * inside one transaction. Each collector finds its table by the title text and resolves each
 * column from its header. It splits the text into columns by X bounds and into rows by the band
 * around each row-key text, then appends CRoadInfo records to a static collection and writes the
 * same values into its sheet. The static collections and the plot window list outlive the window
 * and are reset by ClearData; Button_output checks them, runs a self-check dialog and exports.
 */
using System.Windows.Media;
using MeldaVel.interactive.input;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using GeolibAdapter;
using System.Collections.ObjectModel;
using unvell.ReoGrid;
using System.Windows.Input;

namespace MeldaVel
{

    public partial class FormCollectHighway : Window
    {
        /// <summary>
        /// Project name typed in the window, copied from projectName when a plot window is picked
        /// and again on export, where an empty value stops the export. Being static it keeps its
        /// last value after the window closes.
        /// </summary>
        public static string sProjectName;
        
        /// <summary>
        /// Plot windows picked so far, in pick order; Button_output names their PDF files with
        /// numbers 1, 2, 3 in this order. Static, so every instance of this window shares the list,
        /// and only ClearData or Button_ClearSelectWindow empties it.
        /// </summary>
        public static List<CPlotWindow> m_listPlotWindow = new List<CPlotWindow>();
        

        //高速基本线路信息
        public static ObservableCollection<CRoadInfo> listHighRoadBaseInfo = new ObservableCollection<CRoadInfo>();

        //高速附属设施信息
        public static ObservableCollection<CRoadInfo> listHighRoadAttatchInfo = new ObservableCollection<CRoadInfo>();


        //高速附属建筑信息
        public static ObservableCollection<CRoadInfo> listHighRoadArchiInfo = new ObservableCollection<CRoadInfo>();


        /// <summary>
        /// Gate for export: shows a warning box and returns true only when the first table produced
        /// no record in listHighRoadBaseInfo. The facilities and buildings lists may be empty and
        /// the check still passes; Button_output stops when this returns true.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listHighRoadBaseInfo.Count == 0)
            {
                System.Windows.MessageBox.Show("【公路工程_审查技术指标一览表】这个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the three panels at the window width and each grid 20 units narrower than its
        /// panel. The height expressions cancel out: for any finite nonzero Height, Height × (150 /
        /// Height) is 150, so the grids keep fixed heights of 150, 139 and 134 whatever the window
        /// size.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {

            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;
            reoGridControl.Width = stack1.Width - 20;
            reoGridContro2.Width = stack1.Width - 20;
            reoGridContro3.Width = stack1.Width - 20;
            reoGridControl.Height = this.Height * (150.0 / this.Height);
            reoGridContro2.Height = this.Height * (139.0 / this.Height);
            reoGridContro3.Height = this.Height * (134.0 / this.Height);
            if (WindowState == WindowState.Maximized)
            {
                // When maximized, the widths just set from the window are replaced by fixed widths
                // of 1940 for the panels and 1920 for the grids.
                stack1.Width = 1940;
                stack2.Width = 1940;
                stack3.Width = 1940;
                reoGridControl.Width = 1920;
                reoGridContro2.Width = 1920;
                reoGridContro3.Width = 1920;
            }

        }

        //初始化表格
        Worksheet worksheet = null;
        /// <summary>
        /// Sheets of the three grid controls, assigned by load1, load2 and load3; until then they
        /// are null, so ClearData and the collectors can only run after the three loads.
        /// </summary>
        Worksheet worksheet2 = null;
        Worksheet worksheet3 = null;
        /// <summary>
        /// Line groups built from the table layers in Button_Click; each collector takes the group
        /// nearest its title from here, so Collect_Grid1 to Collect_Grid3 depend on Button_Click
        /// having filled it first.
        /// </summary>
        private List<List<XDBBoundLine>> groupedLines = null;
        /// <summary>
        /// Table-layer text gathered by Collect_Grid1; Collect_Grid2 and Collect_Grid3 look up
        /// their titles in this same list, so they only find their tables when Collect_Grid1 ran
        /// earlier in the same pass.
        /// </summary>
        private List<DBText> listTextAll = new List<DBText>();
        /// <summary>
        /// Sets up the window: sizes the grids, fills the plot style list from the active layout,
        /// hooks Escape and resize handling, builds the three sheet headers and then resets all
        /// data.
        /// </summary>
        public FormCollectHighway()
        {
            InitializeComponent();
            // Initial widths follow stack1 before any resize event arrives; MainWindow_Resize
            // keeps them in step afterwards.
            reoGridControl.Width = stack1.Width - 20;
            reoGridContro2.Width = stack1.Width - 20;
            reoGridContro3.Width = stack1.Width - 20;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // The COM document is used because the plot style table names are read from the
            // ActiveLayout of the COM object.
            var acadDoc = (AutoCAD.AcadDocument)doc.GetAcadDocument();
            string[] myArray = acadDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = myArray;
            // Presets the combo's text to monochrome.ctb; Button_output later reads SelectedItem
            // to decide the plot style.
            ComboStyleSheet.Text = "monochrome.ctb";

            // Both handlers are attached here rather than in markup, so they exist for every
            // instance created through this constructor.
            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);

            load1();
            load2();
            load3();
            // ClearData writes through worksheet, worksheet2 and worksheet3, so it has to follow
            // the three load calls that assign them; it also empties static records and plot
            // windows left from an earlier window.
            ClearData();

            // Expanders start open so all three sheets are visible at once.
            Expander1.IsExpanded = true;
            Expander2.IsExpanded = true;
            Expander3.IsExpanded = true;
        }



        /// <summary>
        /// Builds the header of the first sheet: 20 columns and three header rows, with group
        /// headings in row 0, sub-headings in row 1 and the split of the left hard shoulder into
        /// 整体式 and 分离式 in row 2. Collect_Grid1 writes data from row 3, and its column order, start
        /// point at column 1 through remark at column 19, must match these headings.
        /// </summary>
        private void load1()
        {
            // Binds worksheet to the first grid; ClearData and Collect_Grid1 later write through
            // this field.
            worksheet = reoGridControl.CurrentWorksheet;
            worksheet.SetSettings(WorksheetSettings.View_ShowRowHeader, false);
            worksheet.SetSettings(WorksheetSettings.View_ShowColumnHeader, false);
            // 20 columns hold the running number plus the 19 values of a record; 8 rows give the
            // three header rows and five blank rows for the empty view.
            worksheet.SetCols(20);
            worksheet.SetRows(8);
            worksheet[0, 0] = "序号";
            worksheet[0, 1] = "道路起止点（桩号）";
            worksheet[1, 1] = "起点";
            worksheet[1, 2] = "止点";
            worksheet[0, 3] = "设计速度（km/h）";
            worksheet[0, 4] = "道路长度（m）";
            worksheet[0, 5] = "道路等级";
            worksheet[0, 6] = "车道数";
            worksheet[0, 7] = "路基宽度";
            worksheet[1, 7] = "整体式";
            worksheet[1, 8] = "分离式";
            worksheet[1, 9] = "左土路肩宽(m)";
            worksheet[1, 10] = "左硬路肩宽(m)";
            worksheet[2, 10] = "整体式";
            worksheet[2, 11] = "分离式";
            worksheet[1, 12] = "左行车道宽";
            worksheet[1, 13] = "中间带宽";
            worksheet[1, 14] = "右行车道宽";
            worksheet[1, 15] = "右硬路肩宽(m)";
            worksheet[1, 16] = "右土路肩宽(m)";
            worksheet[1, 17] = "用地(m2)";
            worksheet[1, 18] = "立交个数";
            worksheet[0, 19] = "备注";
            // Columns 1 to 3 get widths again further down and those later calls decide their
            // final width; column 4 keeps the 130 set here.
            worksheet.SetColumnsWidth(1, 1, 120);
            worksheet.SetColumnsWidth(2, 1, 120);
            worksheet.SetColumnsWidth(3, 1, 130);
            worksheet.SetColumnsWidth(4, 1, 130);
            // Merges join each single heading over all header rows and each group heading over its
            // sub-columns; the range strings must change together with the header texts above if
            // the layout changes.
            worksheet.MergeRange("B2:B3");
            worksheet.MergeRange("C2:C3");
            worksheet.MergeRange("B0:C0");
            worksheet.MergeRange("A0:A2");
            worksheet.MergeRange("D0:D2");
            worksheet.MergeRange("E0:E2");
            worksheet.MergeRange("F0:F2");
            worksheet.MergeRange("G0:G2");
            worksheet.MergeRange("H2:H3");
            worksheet.MergeRange("I2:I3");
            worksheet.MergeRange("J2:J3");
            worksheet.MergeRange("M2:M3");
            worksheet.MergeRange("N2:N3");
            worksheet.MergeRange("O2:O3");
            worksheet.MergeRange("P2:P3");
            worksheet.MergeRange("Q2:Q3");
            worksheet.MergeRange("R2:R3");
            worksheet.MergeRange("S2:S3");
            worksheet.MergeRange("T0:T2");
            worksheet.MergeRange("H0:Q0");
            worksheet.MergeRange("K2:L2");
            worksheet.MergeRange("R1:S1");

            worksheet.SetColumnsWidth(1, 1, 130);
            worksheet.SetColumnsWidth(2, 1, 130);
            worksheet.SetColumnsWidth(3, 1, 130);
            worksheet.SetColumnsWidth(9, 1, 130);
            worksheet.SetColumnsWidth(10, 1, 110);
            worksheet.SetColumnsWidth(11, 1, 110);
            worksheet.SetColumnsWidth(12, 1, 120);
            worksheet.SetColumnsWidth(14, 1, 120);
            worksheet.SetColumnsWidth(15, 1, 120);
            worksheet.SetColumnsWidth(16, 1, 120);

            // Centering is applied to a block wider than the initial eight rows, covering the
            // header and the first data rows.
            worksheet.SetRangeStyles("A0:T10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.HorizontalAlign,
                HAlign = ReoGridHorAlign.Center
            });

            //设置垂直方向为居中对齐
            worksheet.SetRangeStyles("A0:T10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.VerticalAlign,
                VAlign = ReoGridVerAlign.Middle
            });

            // Gray fill and bold light borders mark the header block only; data rows keep the
            // default style.
            worksheet.SetRangeStyles("A1:T3", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = System.Windows.Media.Color.FromRgb(240, 240, 240)
            });

            worksheet.SetRangeBorders("A1:T3", BorderPositions.All, new RangeBorderStyle
            {
                Color = System.Windows.Media.Color.FromRgb(220, 220, 220),
                Style = BorderLineStyle.BoldSolid
            });
        }

        /// <summary>
        /// Builds the header of the second sheet: 15 columns and two header rows, with the tunnel
        /// clearance heading split into road width and clearance and the design standard heading
        /// split into five sub-columns. Collect_Grid2 writes from row 2 in the same order, with the
        /// drawn 序号 value in column 0.
        /// </summary>
        private void load2()
        {
            worksheet2 = reoGridContro2.CurrentWorksheet;
            worksheet2.SetSettings(WorksheetSettings.View_ShowRowHeader, false);
            worksheet2.SetSettings(WorksheetSettings.View_ShowColumnHeader, false);
            // 15 columns hold 序号 and the 14 values of a record; 5 rows give two header rows and
            // three blank rows.
            worksheet2.SetCols(15);
            worksheet2.SetRows(5);
            worksheet2[0, 0] = "序号";
            worksheet2[0, 1] = "交通设施类型";
            worksheet2[0, 2] = "中心桩号";
            worksheet2[0, 3] = "长度(m)";
            worksheet2[0, 4] = "宽度(m)";
            worksheet2[0, 5] = "桥下净空(m)";
            worksheet2[0, 6] = "主要跨度(m)";
            worksheet2[0, 7] = "隧道建筑限界(m)";
            worksheet2[1, 7] = "路面宽";
            worksheet2[1, 8] = "净空";
            worksheet2[0, 9] = "设计标准";
            worksheet2[1, 9] = "设计抗震设防烈度";
            worksheet2[1, 10] = "防洪标准";
            worksheet2[1, 11] = "荷载等级";
            worksheet2[1, 12] = "结构安全等级";
            worksheet2[1, 13] = "结构设计使用年限";
            worksheet2[0,14] = "备注";

            // Single headings span both header rows, while H0:I0 and J0:N0 join the two group
            // headings over their sub-columns.
            worksheet2.MergeRange("A0:A1");
            worksheet2.MergeRange("B0:B1");
            worksheet2.MergeRange("C0:C1");
            worksheet2.MergeRange("D0:D1");
            worksheet2.MergeRange("E0:E1");
            worksheet2.MergeRange("F0:F1");
            worksheet2.MergeRange("G0:G1");
            worksheet2.MergeRange("H0:I0");
            worksheet2.MergeRange("J0:N0");
            worksheet2.MergeRange("O0:O1");

            worksheet2.SetColumnsWidth(1, 1, 130);
            worksheet2.SetColumnsWidth(5, 1, 130);
            worksheet2.SetColumnsWidth(6, 1, 130);
            worksheet2.SetColumnsWidth(12, 1, 130);
            worksheet2.SetColumnsWidth(13, 1, 180);

            worksheet2.SetRangeStyles("A0:O10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.HorizontalAlign,
                HAlign = ReoGridHorAlign.Center
            });

            //设置垂直方向为居中对齐
            worksheet2.SetRangeStyles("A0:O10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.VerticalAlign,
                VAlign = ReoGridVerAlign.Middle
            });

            worksheet2.SetRangeStyles("A1:O2", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = Color.FromRgb(240, 240, 240)
            });

            worksheet2.SetRangeBorders("A1:O2", BorderPositions.All, new RangeBorderStyle
            {
                Color = Color.FromRgb(220, 220, 220),
                Style = BorderLineStyle.BoldSolid
            });
        }

        /// <summary>
        /// Builds the header of the third sheet: 11 columns and two header rows, with building
        /// scale, floor count and height each split into 地上 and 地下 sub-columns. Collect_Grid3
        /// writes from row 2 in this column order.
        /// </summary>
        private void load3()
        {
            worksheet3 = reoGridContro3.CurrentWorksheet;
            worksheet3.SetSettings(WorksheetSettings.View_ShowRowHeader, false);
            worksheet3.SetSettings(WorksheetSettings.View_ShowColumnHeader, false);
            // 11 columns hold 序号 and the 10 values of a record; 5 rows as in load2.
            worksheet3.SetCols(11);
            worksheet3.SetRows(5);
            worksheet3[0, 0] = "序号";
            worksheet3[0, 1] = "交通附属建筑性质";
            worksheet3[0, 2] = "占地(m2)";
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

            worksheet3.MergeRange("A0:A1");
            worksheet3.MergeRange("B0:B1");
            worksheet3.MergeRange("C0:C1");
            worksheet3.MergeRange("D0:E0");
            worksheet3.MergeRange("F0:G0");
            worksheet3.MergeRange("H0:I0");
            worksheet3.MergeRange("J0:J1");
            worksheet3.MergeRange("K0:K1");

            worksheet3.SetColumnsWidth(1, 1, 120);
            worksheet3.SetColumnsWidth(2, 1, 100);

            // The alignment block reaches column U, wider than the 11 columns of this sheet.
            worksheet3.SetRangeStyles("A0:U10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.HorizontalAlign,
                HAlign = ReoGridHorAlign.Center
            });

            //设置垂直方向为居中对齐
            worksheet3.SetRangeStyles("A0:U10", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.VerticalAlign,
                VAlign = ReoGridVerAlign.Middle
            });

            worksheet3.SetRangeStyles("A1:K2", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = Color.FromRgb(240, 240, 240)
            });

            worksheet3.SetRangeBorders("A1:K2", BorderPositions.All, new RangeBorderStyle
            {
                Color = Color.FromRgb(220, 220, 220),
                Style = BorderLineStyle.BoldSolid
            });
        }

        /// <summary>
        /// After the window closes, queues a LISP command expression on the active document's
        /// command line; the flags ask AutoCAD to activate the document and echo the string.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }


        private void PrintType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Escape closes the window; the handler is attached to the window's KeyDown event in the
        /// constructor.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            bool bEscape = e.Key == Key.Escape;
            if (bEscape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }

        }

        /// <summary>
        /// Finds a TEXT entity whose string equals sOriginalText and returns, among all TEXT
        /// entities whose string equals sTargerText, the one whose insertion point lies closest to
        /// it. When several texts equal sOriginalText, the last one enumerated becomes the
        /// reference.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> listTargerText = new List<DBText>();
            DBText pOriginalText = null;
            DBText pTargerText = null;

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] filList = new TypedValue[1] { new TypedValue((int)DxfCode.Start, "TEXT")};
            SelectionFilter filter = new SelectionFilter(filList);
            // The filter selects TEXT entities only, from the whole drawing, which is why the cast
            // to DBText below holds; multi-line text is not included.
            PromptSelectionResult res = ed.SelectAll(filter);
            if (res.Status == PromptStatus.OK)
            {

                ObjectId[] idArray = res.Value.GetObjectIds();
                foreach (ObjectId entId in idArray)
                {
                    // ObjectId.GetObject opens through the database's top transaction, so this
                    // method needs a transaction already started by its caller.
                    DBObject obj = entId.GetObject(OpenMode.ForRead);
                    if (obj == null) { continue; }
                    DBText acText = (DBText)obj;
                    if (acText.TextString == sOriginalText) {
                        pOriginalText = acText;
                    }
                    else if (acText.TextString == sTargerText) {
                        listTargerText.Add(acText);
                    }
                }
            }
            // Returns null when either the reference text or every target is missing.
            if( listTargerText.Count == 0 || pOriginalText == null)
                return null;

            // Starts from the first target's distance and compares with <=, so on equal distances
            // the last target enumerated wins. Example: targets at 5, 3 and 3 units return the
            // third one.
            double distance = listTargerText[0].Position.DistanceTo(pOriginalText.Position);

            foreach (DBText pt in listTargerText)
            {
                if(pt.Position.DistanceTo(pOriginalText.Position) <= distance)
                {
                    pTargerText = pt;
                    distance = pt.Position.DistanceTo(pOriginalText.Position);
                }
            }
            return pTargerText;
        }

        /// <summary>
        /// Returns two curves on layer sPLineLayer that bracket pText. With iType 1 it considers
        /// LINE and LWPOLYLINE entities whose X span reaches the text's X and keeps the nearest
        /// starting at or above the text and the nearest starting at or below it. With iType 2 it
        /// does the same with the axes swapped, right and left. An element is null when no curve
        /// qualifies on that side, and any other iType gives two nulls.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve nearrestLine1 = null, nearrestLine2 = null;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // The filter reads as (LWPOLYLINE on the layer) or (LINE on the layer); both types
            // derive from Curve, which the cast below relies on.
            TypedValue[] filList = new TypedValue[10] { new TypedValue((int)DxfCode.Operator, "<or"), 
                                                    new TypedValue((int)DxfCode.Operator, "<and"), 
                                                    new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 
                                                    new TypedValue((int)DxfCode.LayerName, sPLineLayer), 
                                                    new TypedValue((int)DxfCode.Operator, "and>"), 

                                                    new TypedValue((int)DxfCode.Operator, "<and"),
                                                    new TypedValue((int)DxfCode.Start, "LINE"), 
                                                    new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                                                    new TypedValue((int)DxfCode.Operator, "and>"), 

                                                    new TypedValue((int)DxfCode.Operator, "or>"), 
                                                };
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult res = ed.SelectAll(filter);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // When SelectAll fails or finds nothing, no transaction is started and both results
            // stay null.
            if (res.Status == PromptStatus.OK)
            {
                ObjectId[] idArray = res.Value.GetObjectIds();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId entId in idArray)
                    {
                        // The third argument also opens erased objects.
                        Entity ent = trans.GetObject(entId, OpenMode.ForRead, true) as Entity;
                        if (ent == null) { continue; }
                        Curve pCurve = (Curve)ent;
                        if(iType == 1)
                        {
                            // Skips curves lying wholly left or wholly right of the text, so only
                            // curves whose ends straddle or touch the text's X are compared. Only
                            // the start point's Y is ranked below, so a sloped curve counts by its
                            // start.
                            if((pCurve.StartPoint.X < pText.Position.X 
                                && pCurve.EndPoint.X < pText.Position.X) 
                                || (pCurve.StartPoint.X > pText.Position.X 
                                && pCurve.EndPoint.X > pText.Position.X))

                                continue;
                            // The first qualifying curve on each side seeds that side so the
                            // distance tests below never read a null; a curve starting exactly at
                            // the text's Y seeds both sides.
                            if (nearrestLine1 == null && pCurve.StartPoint.Y >= pText.Position.Y)
                                nearrestLine1 = pCurve;
                            if (nearrestLine2 == null && pCurve.StartPoint.Y <= pText.Position.Y)
                                nearrestLine2 = pCurve;
                            // Keeps the closer upper curve, with <= so a later curve at the same
                            // distance replaces an earlier one. Example: text at Y 10 and curves
                            // starting at Y 14, 12 and 7 leave 12 as the upper curve and 7 as the
                            // lower.
                            if (pCurve.StartPoint.Y >= pText.Position.Y 
                                && pCurve.StartPoint.Y - pText.Position.Y <= nearrestLine1.StartPoint.Y - pText.Position.Y) {
                                    nearrestLine1 = pCurve;
                            }
                            else if (pCurve.StartPoint.Y <= pText.Position.Y
                                && pText.Position.Y - pCurve.StartPoint.Y <= pText.Position.Y - nearrestLine2.StartPoint.Y)
                            {
                                nearrestLine2 = pCurve;
                            }
                        }
                        else if(iType == 2)
                        {
                            // Same search with the axes swapped: curves must straddle the text's
                            // Y, and the start point's X picks the nearest curve to the right into
                            // nearrestLine1 and to the left into nearrestLine2.
                            if ((pCurve.StartPoint.Y < pText.Position.Y
                                && pCurve.EndPoint.Y < pText.Position.Y)
                                || (pCurve.StartPoint.Y > pText.Position.Y
                                && pCurve.EndPoint.Y > pText.Position.Y))

                                continue;
                            if (nearrestLine1 == null && pCurve.StartPoint.X >= pText.Position.X)
                                nearrestLine1 = pCurve;
                            if (nearrestLine2 == null && pCurve.StartPoint.X <= pText.Position.X)
                                nearrestLine2 = pCurve;
                            if (pCurve.StartPoint.X >= pText.Position.X
                                && pCurve.StartPoint.X - pText.Position.X <= nearrestLine1.StartPoint.X - pText.Position.X) {
                                    nearrestLine1 = pCurve;
                            }
                            else if (pCurve.StartPoint.X <= pText.Position.X
                                && pText.Position.X - pCurve.StartPoint.X <= pText.Position.X - nearrestLine2.StartPoint.X)
                            {
                                nearrestLine2 = pCurve;
                            }
                        }
                    }
                }
            }
            // Index 0 is the upper (iType 1) or right (iType 2) curve, index 1 the lower or left
            // one.
            return new List<Curve> { nearrestLine1, nearrestLine2 };
        }

        /// <summary>
        /// Returns the string after the first occurrence of strText, or an empty string when
        /// strText is absent or is the last element. Example: in the list A, B, C the text A gives
        /// B and C gives an empty string.
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index != listTextString.Count - 1)
            {
                return listTextString[++index];
            }
            return string.Empty;
        }

        /// <summary>
        /// Puts a single quote before any non-empty value written to a sheet cell, so 120 is
        /// written as '120; an empty string passes through unchanged, and a null argument throws a
        /// NullReferenceException at Length.
        /// </summary>
        public string GetMergeInfo(string strTmp)
        {
            if (strTmp.Length > 0)
            {
                strTmp = "'" + strTmp;
            }
            return strTmp;
        }

        // -------------------------------------------------------

        public void Collect_Grid1()
        {
            // Reads the highway base table. It finds the table by its title, takes the nearest
            // line group as the table frame and resolves each column from its header, then builds
            // one record per text in the 序号 column. A missing header or unresolved column ends the
            // method with a command-line message; all these exits come before the row loop, so an
            // aborted call adds no record.
            string strLayer = "规划审查_公路指标表";
            // Replaces the shared listTextAll on every call; Collect_Grid2 and Collect_Grid3
            // search it afterwards.
            listTextAll = CommonDeal.GetTextCommonByWindow(strLayer, Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout);

            double fLeftX = 0, fRightX = 0, fYUp = 0, fYDown = 0;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            //检出表格“公路指标表
            DBText roadTableTitle = listTextAll.Find(s => s.TextString.Equals("公路_审查技术指标一览表"));
            // A missing title ends only this table; Button_Click still runs the other two
            // collectors, which look for their own titles.
            if (roadTableTitle == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【公路_审查技术指标一览表】文字构件！\n");
                return;
            }

            // The line group nearest the title is taken as this table's frame, so groupedLines
            // must already hold the groups from Button_Click.
            List<XDBBoundLine> firstGroup = LineGrouping.FindNearestGroup(roadTableTitle.Position, groupedLines);
            var tupleX = new Pair<double, double>(fYDown, fYUp);
            // First and Second of GetMinMaxFromGroup become fYDown and fYUp, the frame's bottom
            // and top; GetMinMaxXFromGroup gives the frame's left and right X, kept in yMin and
            // yMax and used as the X range of the next call.
            tupleX = LineGrouping.GetMinMaxFromGroup(firstGroup);
            fYDown = tupleX.First;
            fYUp = tupleX.Second;
            var tuple = new Pair<double, double>(fYDown, fYUp);
            tuple = LineGrouping.GetMinMaxXFromGroup(firstGroup);
            double yMin = tuple.First;
            double yMax = tuple.Second;
            List<DBText> listRoadBaseInfo = new List<DBText>();
            // Narrows all layer text to what lies inside the frame rectangle; every header and
            // column search below works on this subset, so text of the other tables is left out.
            CommonDeal.CollectTextInRange(yMin, yMax, fYUp, fYDown, listTextAll, listRoadBaseInfo);
            List<XDBBoundLine> lstHorizalLines1 = new List<XDBBoundLine>();
            List<XDBBoundLine> lstVerticalLines1 = new List<XDBBoundLine>();
            // Splits the frame lines by orientation: the horizontal ones are passed to
            // GetLeftRightRange for column bounds, the vertical ones to GetUpDownRange for row
            // bands.
            foreach (XDBBoundLine xdbLine in firstGroup)
            {
                if (MathKit.IsLineHorizal(xdbLine))
                    lstHorizalLines1.Add(xdbLine);
                else
                    lstVerticalLines1.Add(xdbLine);
            }

            // Frame width in drawing units, handed to every GetLeftRightRange call of this table.
            double gridTotalLength = yMax - yMin;
            DBText textStart = CommonDeal.GetNearTextByName(roadTableTitle, listRoadBaseInfo, "起点");
            if (textStart == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【起点】文字构件！\n");
                return;
            }

            // The data area starts just under the 起点 sub-heading: fYUp moves to 10% of that text's
            // height below its bottom, while fYDown stays at the frame's bottom. Example: 起点
            // bounds from Y 200 to 203 give fYUp = 200 − 0.3 = 199.7. Every column below is cut
            // with this same vertical range.
            Point3d pMin = textStart.Bounds.Value.MinPoint;
            Point3d pMax = textStart.Bounds.Value.MaxPoint;
            double dHeight = pMax.Y - pMin.Y;
            fYUp = pMin.Y - dHeight * 0.1;
            List<DBText> indexList = new List<DBText> { };
            // Pattern repeated for each column below: find the header, let GetLeftRightRange write
            // its X bounds into fLeftX and fRightX, then collect the texts between those bounds
            // and between fYUp and fYDown. Each column overwrites fLeftX and fRightX, so every
            // collect must come right after its own bounds call.
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textStart, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出起点的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, indexList);

            // An empty start-point column ends the table, because each row is later kept only when
            // it has a start-point cell.
            if (indexList.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【公路_审查技术指标一览表】，搜集【起点】所在列的数据为空！\n");
                return;
            }

            DBText textXuHao = CommonDeal.GetNearTextByName(roadTableTitle, listRoadBaseInfo, "序号");
            if (textXuHao == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【公路_审查技术指标一览表】，没有【序号】文字构件！\n");
                return;
            }

            // The 序号 column drives the rows: each of its texts becomes one candidate row in the
            // loop below.
            List<DBText> xuhaoList = new List<DBText>();
            // Unlike the other columns, a failure here returns without a message.
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textXuHao, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, xuhaoList);
            if (xuhaoList.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【公路_审查技术指标一览表】，搜集【序号】所在列的数据为空！\n");
                return;
            }


            DBText textEnd = CommonDeal.GetNearTextByName(roadTableTitle, listRoadBaseInfo, "止点");
            if (textEnd == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【止点】文字构件！\n");
                return;
            }

            List<DBText> listEndInfo = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textEnd, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出止点的左右边界！\n");
                return;
            }

            // Unlike the start-point column, an empty end-point column does not stop the table.
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, listEndInfo);

            DBText textSudu = CommonDeal.GetNearTextByName(roadTableTitle, listRoadBaseInfo, "设计速度");
            if (textSudu == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【设计速度】文字构件！\n");
                return;
            }

            List<DBText> listSuDuInfo = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textSudu, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出设计速度的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, listSuDuInfo);

            DBText textLen = CommonDeal.GetNearTextByName(roadTableTitle, listRoadBaseInfo, "道路长度");
            if (textLen == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【道路长度】文字构件！\n");
                return;
            }

            List<DBText> lengList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textLen, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出道路长度的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, lengList);

            DBText textRoadLevel = CommonDeal.GetNearTextByName(roadTableTitle, listRoadBaseInfo, "道路等级");
            if (textRoadLevel == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【道路等级】文字构件！\n");
                return;
            }

            List<DBText> levelList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textRoadLevel, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出道路等级的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, levelList);

            DBText textCarNum = CommonDeal.GetNearTextByName(roadTableTitle, listRoadBaseInfo, "车道数");
            if (textCarNum == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【车道数】文字构件！\n");
                return;
            }

            List<DBText> carNumList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textCarNum, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出车道数的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, carNumList);

            DBText textRoadWidth = CommonDeal.GetNearTextByName(roadTableTitle, listRoadBaseInfo, "路基宽度");
            if (textRoadWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【路基宽度】文字构件！\n");
                return;
            }

            // The shoulder heading and its two sub-headings are looked up from 路基宽度 and then from
            // 左硬路肩宽, so each search starts at the nearest group heading instead of the title.
            DBText textLeftHardRoadWidth = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "左硬路肩宽");
            if (textLeftHardRoadWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【左硬路肩宽】文字构件！\n");
                return;
            }

            DBText textLeftHardRoadWidth1 = CommonDeal.GetNearTextByName(textLeftHardRoadWidth, listRoadBaseInfo, "整体式");
            if (textLeftHardRoadWidth1 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【左硬路肩宽-整体式】文字构件！\n");
                return;
            }
            // Removes this 整体式 label from the table text before the next lookups, so neither the
            // 分离式 search below nor the later 路基宽度 整体式 lookup can return it, and it cannot be
            // collected as a cell value. The shoulder sub-headings must therefore be resolved
            // before the road-width ones.
            listRoadBaseInfo.Remove(textLeftHardRoadWidth1);

            List<DBText> lefthardList1 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textLeftHardRoadWidth1, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出左硬路肩宽-整体式的左右边界！\n");
                return;
            }
            


            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, lefthardList1);

            DBText textLeftHardRoadWidth2 = CommonDeal.GetNearTextByName(textLeftHardRoadWidth, listRoadBaseInfo, "分离式");
            if (textLeftHardRoadWidth2 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【左硬路肩宽-分离式】文字构件！\n");
                return;
            }
            // Same removal for the 分离式 label under the shoulder heading, ahead of the road-width
            // 分离式 lookup.
            listRoadBaseInfo.Remove(textLeftHardRoadWidth2);

            List<DBText> lefthardList2 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textLeftHardRoadWidth2, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出左硬路肩宽-分离式的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, lefthardList2);

            // Runs after both shoulder labels were removed, so the 整体式 found here is a different
            // text from the one under 左硬路肩宽.
            DBText textCarWidth = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "整体式");
            if (textCarWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【整体式】文字构件！\n");
                return;
            }
            List<DBText> carWidthList1 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textCarWidth, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出整体式的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, carWidthList1);

            DBText textCarWidth2 = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "分离式");
            if (textCarWidth2 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【分离式】文字构件！\n");
                return;
            }
            List<DBText> carWidthList2 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textCarWidth2, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出分离式的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, carWidthList2);

            DBText textLeftWidth = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "左土路肩宽");
            if (textLeftWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【左土路肩宽】文字构件！\n");
                return;
            }
            List<DBText> leftWidthList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textLeftWidth, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，左土路肩宽的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, leftWidthList);

            DBText textLeftCarWidth = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "左行车道宽");
            if (textLeftCarWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【左行车道宽】文字构件！\n");
                return;
            }
            List<DBText> leftCarWidthList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textLeftCarWidth, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出左行车道宽的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, leftCarWidthList);

            DBText textYuandaiWidth = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "中间带宽");
            if (textYuandaiWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【中间带宽】文字构件！\n");
                return;
            }
            List<DBText> yuandaiWidthList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textYuandaiWidth, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出中间带宽的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, yuandaiWidthList);

            DBText textRightCarWidth = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "右行车道宽");
            if (textRightCarWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【右行车道宽】文字构件！\n");
                return;
            }
            List<DBText> rightCarWidthList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textRightCarWidth, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出右行车道宽的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, rightCarWidthList);

            DBText textRightHardWidth = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "右硬路肩宽");
            if (textRightHardWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【右硬路肩宽】文字构件！\n");
                return;
            }
            List<DBText> rightHardWidthList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textRightHardWidth, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出右硬路肩宽的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, rightHardWidthList);

            DBText textRightSoftWidth = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "右土路肩宽");
            if (textRightSoftWidth == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【右土路肩宽】文字构件！\n");
                return;
            }
            List<DBText> rightSoftWidthList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textRightSoftWidth, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出右土路肩宽的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, rightSoftWidthList);

            // The remaining columns, 用地, 立交个数 and 备注, are all looked up starting from 路基宽度.
            DBText textLand = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "用地");
            if (textLand == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【用地】文字构件！\n");
                return;
            }
            List<DBText> listLandList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textLand, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出用地的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, listLandList);

            DBText textLiJiaoNum = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "立交个数");
            if (textLiJiaoNum == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【立交个数】文字构件！\n");
                return;
            }
            List<DBText> listLiJiaoNumList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textLiJiaoNum, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出立交个数的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, listLiJiaoNumList);

            DBText textbeizhu = CommonDeal.GetNearTextByName(textRoadWidth, listRoadBaseInfo, "备注");
            if (textbeizhu == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【备注】文字构件！\n");
                return;
            }
            List<DBText> beizhuList = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textbeizhu, ref fLeftX, ref fRightX, gridTotalLength))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，无法计算出备注的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadBaseInfo, beizhuList);

            // Data rows start at sheet row 3, below the three header rows from load1; the sheet is
            // grown to one row per 序号 text now and trimmed to the rows actually written after the
            // loop.
            int iRow = 3;
            worksheet.SetRows(xuhaoList.Count + 3);
            // X positions start with the 备注 header's X and Y positions come only from the row
            // keys, so the extent computed after the loop runs from the 序号 texts across to the 备注
            // header.
            List<double> dList = new List<double>() { textbeizhu.Position.X };
            List<double> dtList = new List<double>();
            foreach (DBText index in xuhaoList)
            {
                // Each row band starts as the 序号 text's bounds widened by 20% of its height on
                // both sides, then GetUpDownRange adjusts fYUp1 and fYDown1 from the vertical
                // frame lines with five text heights as its last argument. Example: a 3.5-high
                // text from Y 100 to 103.5 starts with the band 99.3 to 104.2 and passes 17.5.
                Point3d pMin1 = index.Bounds.Value.MinPoint;
                Point3d pMax1 = index.Bounds.Value.MaxPoint;
                double dHeight1 = pMax1.Y - pMin1.Y;
                double fYDown1 = pMin1.Y - dHeight1 * 0.2;
                double fYUp1 = pMax1.Y + dHeight1 * 0.2;
                // A row whose band cannot be resolved is reported and skipped, with no record and
                // no sheet row.
                if (!CommonDeal.GetUpDownRange(lstVerticalLines1, index, ref fYUp1, ref fYDown1, dHeight1 * 5))
                {
                    Document doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    doc1.Editor.WriteMessage("表格1的序号" + index.TextString + "无法计算出上下交点！\n");
                    continue;
                }
                dList.Add(index.Position.X);
                dtList.Add(index.Position.Y);
                // Start-point cell inside this row's band; a row without a start point is dropped,
                // though its position was already added to the extent lists.
                string name1 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, indexList);
                if (name1 == "")
                {
                    continue;
                }
                // name1 to name19 follow sheet columns 1 to 19 from load1, while index keeps the
                // 序号 text as drawn.
                listHighRoadBaseInfo.Add(new CRoadInfo
                {
                    index = index.TextString,
                    name1 = name1,
                    name2 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listEndInfo),
                    name3 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listSuDuInfo),
                    name4 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, lengList),
                    name5 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, levelList),
                    name6 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, carNumList),
                    name7 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1,carWidthList1),
                    name8 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1,carWidthList2),
                    name9 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, leftWidthList),
                    name10 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1,lefthardList1),
                    name11 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1,lefthardList2),
                    name12 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, leftCarWidthList),
                    name13 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, yuandaiWidthList),
                    name14 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, rightCarWidthList),
                    name15 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, rightHardWidthList),
                    name16 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, rightSoftWidthList),
                    name17 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listLandList),
                    name18 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listLiJiaoNumList),
                    name19 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, beizhuList),
                });

                // Column 0 shows the record count rather than the drawn 序号 text; the record is
                // appended first, so with an empty list the first written row shows 1, and dropped
                // rows leave no gap in the numbering.
                worksheet[iRow, 0] = listHighRoadBaseInfo.Count().ToString();
                // Values pass through GetMergeInfo, so non-empty cells carry a leading quote in
                // the sheet while the record keeps the raw text.
                worksheet[iRow, 1] = GetMergeInfo(listHighRoadBaseInfo.Last().name1);
                worksheet[iRow, 2] = GetMergeInfo(listHighRoadBaseInfo.Last().name2);
                worksheet[iRow, 3] = GetMergeInfo(listHighRoadBaseInfo.Last().name3);
                worksheet[iRow, 4] = GetMergeInfo(listHighRoadBaseInfo.Last().name4);
                worksheet[iRow, 5] = GetMergeInfo(listHighRoadBaseInfo.Last().name5);
                worksheet[iRow, 6] = GetMergeInfo(listHighRoadBaseInfo.Last().name6);
                worksheet[iRow, 7] = GetMergeInfo(listHighRoadBaseInfo.Last().name7);
                worksheet[iRow, 8] = GetMergeInfo(listHighRoadBaseInfo.Last().name8);
                worksheet[iRow, 9] = GetMergeInfo(listHighRoadBaseInfo.Last().name9);
                worksheet[iRow, 10] = GetMergeInfo(listHighRoadBaseInfo.Last().name10);
                worksheet[iRow, 11] = GetMergeInfo(listHighRoadBaseInfo.Last().name11);
                worksheet[iRow, 12] = GetMergeInfo(listHighRoadBaseInfo.Last().name12);
                worksheet[iRow, 13] = GetMergeInfo(listHighRoadBaseInfo.Last().name13);
                worksheet[iRow, 14] = GetMergeInfo(listHighRoadBaseInfo.Last().name14);
                worksheet[iRow, 15] = GetMergeInfo(listHighRoadBaseInfo.Last().name15);
                worksheet[iRow, 16] = GetMergeInfo(listHighRoadBaseInfo.Last().name16);
                worksheet[iRow, 17] = GetMergeInfo(listHighRoadBaseInfo.Last().name17);
                worksheet[iRow, 18] = GetMergeInfo(listHighRoadBaseInfo.Last().name18);
                worksheet[iRow, 19] = GetMergeInfo(listHighRoadBaseInfo.Last().name19);
                iRow++;
            }

            // Trims the sheet to the header rows plus the rows written, dropping the spare rows
            // reserved for skipped 序号 texts.
            worksheet.SetRows(iRow);

            // After sorting, the smallest X and Y form the lower-left corner and the largest the
            // upper-right; dList always holds at least the 备注 X, so the check really depends on
            // whether any row band was resolved.
            dList.Sort();
            dtList.Sort();
            if (dList.Count > 0 && dtList.Count > 0)
            {
                Point3d dshi = new Point3d(dList.First(), dtList.First(), 0);
                // Corners are converted by TransModelSpacePoint, whose IsNeedTrans and mtModel
                // Button_Click sets before collecting, then turned into the record's point type;
                // every record in the list receives the same pair.
                Point3d dshi1 = TransModelSpacePoint.tran2dcs(dshi);
                Point3d dshi2 = new Point3d(dList.Last(), dtList.Last(), 0);
                Point3d dshi3 = TransModelSpacePoint.tran2dcs(dshi2);
                foreach (var item in listHighRoadBaseInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(dshi1);
                    item.ptRightUp = MathKit.Trans2XYZPoint(dshi3);
                }
            }
        }

        /// <summary>
        /// Looks for a total row: collects texts between dLeftX and dRightX from dYUp down to three
        /// text heights below dYDown, and returns true with the first one, in list order, whose
        /// string contains 合计. Otherwise returns false and leaves hejiTextInRange as passed.
        /// Example: dYDown 50 and text height 2.5 extend the bottom to 42.5.
        /// </summary>
        private bool GetHejiText(double dTextHeight, double dLeftX, double dRightX, double dYUp, double dYDown, List<DBText> listTextPos, ref DBText hejiTextInRange)
        {
            List<DBText> listText = new List<DBText> { };
            CommonDeal.CollectTextInRange(dLeftX, dRightX, dYUp, dYDown - dTextHeight * 3, listTextPos, listText);
            if (listText.Count == 0)
                return false;
            foreach (DBText t in listText)
            {
                if (t.TextString.Contains("合计"))
                {
                    hejiTextInRange = t;
                    return true;
                }
            }
            return false;
        }

        //==================================================================================================================
        public void Collect_Grid2()
        {
            // Reads the highway facilities table in the same way as Collect_Grid1, but the rows
            // come from the texts of the 交通设施类型 column, and each row's 序号 cell becomes the
            // record's index and column 0. Most failures here return without a message, and a
            // missing title simply leaves this table empty.
            double fLeftX = 0, fRightX = 0, fYUp = 0, fYDown = 0;

            // Searches listTextAll, so the title is only found when Collect_Grid1 ran earlier in
            // the same pass.
            DBText roadTableTitle = listTextAll.Find(s => s.TextString.Equals("公路附属设施_审查技术指标一览表"));
            if (roadTableTitle == null)
                return;

            string strLayer = "规划审查_公路指标表";
            // Multi-line text on the same layer is gathered separately as CTextInfo; below it
            // serves only as the first place to look for the 备注 header.
            List<MText> mList = CommonDeal.GetMText(strLayer);
            List<CTextInfo> MtextList = CommonDeal.Trans2TextList(mList);

            List<CTextInfo> listRoadAttatchInfo1 = new List<CTextInfo>();

            List<XDBBoundLine> firstGroup = LineGrouping.FindNearestGroup(roadTableTitle.Position, groupedLines);
            var tupleX = new Pair<double, double>(fYDown, fYUp);
            tupleX = LineGrouping.GetMinMaxFromGroup(firstGroup);
            fYDown = tupleX.First;
            fYUp = tupleX.Second;
            var tuple = new Pair<double, double>(fYDown, fYUp);
            tuple = LineGrouping.GetMinMaxXFromGroup(firstGroup);
            double yMin = tuple.First;
            double yMax = tuple.Second;
            List<DBText> listRoadAttatchInfo = new List<DBText>();
            CommonDeal.CollectTextInRange(yMin, yMax, fYUp, fYDown, listTextAll, listRoadAttatchInfo);
            // The multi-line texts are narrowed to the same frame rectangle into
            // listRoadAttatchInfo1.
            CommonDeal.CollectTextInRange_TransedText(yMin, yMax, fYUp, fYDown, MtextList, listRoadAttatchInfo1);

            List<XDBBoundLine> lstHorizalLines1 = new List<XDBBoundLine>();
            List<XDBBoundLine> lstVerticalLines1 = new List<XDBBoundLine>();
            foreach (XDBBoundLine xdbLine in firstGroup)
            {
                if (MathKit.IsLineHorizal(xdbLine))
                    lstHorizalLines1.Add(xdbLine);
                else
                    lstVerticalLines1.Add(xdbLine);
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            double gridTotalLength = yMax - yMin;

            // The tunnel clearance heading and its 路面宽 sub-heading anchor the data area; fYUp is
            // placed just below 路面宽 further down.
            DBText pDuanqiao = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "隧道建筑限界");
            if (pDuanqiao == null)
                return;

            DBText pDuanqiao1 = CommonDeal.GetNearTextByName(pDuanqiao, listRoadAttatchInfo, "路面宽");
            if (pDuanqiao1 == null)
                return;

            DBText txtStart = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "序号");
            if (txtStart == null)
            {
                Document doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                doc1.Editor.WriteMessage("搜集异常：搜集【公路_审查技术指标一览表】，没有【序号】文字构件！\n");
                return;
            }

            // Data starts 10% of the 路面宽 text's height below its bottom, the same rule as for 起点
            // in Collect_Grid1.
            Point3d pMin = pDuanqiao1.Bounds.Value.MinPoint;
            Point3d pMax = pDuanqiao1.Bounds.Value.MaxPoint;
            double dHeight = pMax.Y - pMin.Y;
            fYUp = pMin.Y - dHeight * 0.1;
            List<DBText> listTextTmp = new List<DBText> { };
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtStart, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            // Cells of the 序号 column; each row's value from here becomes the record's index and
            // sheet column 0.
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listTextTmp);
            if (listTextTmp.Count == 0)
            {
                Document doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                doc1.Editor.WriteMessage("搜集异常：搜集【公路_审查技术指标一览表】，搜集【】所在列的数据为空！\n");
                return;
            }

            // textXuHao holds the 交通设施类型 header here, and the texts in its column drive the row
            // loop.
            DBText textXuHao = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "交通设施类型");
            if (textXuHao == null)
                return;

            List<DBText> xuhaolist = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textXuHao, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, xuhaolist);

            DBText textName = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "中心桩号");
            if (textName == null)
                return;

            List<DBText> namelist = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textName, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, namelist);


            DBText txtChangdu = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "长度");
            if (txtChangdu == null)
                return;

            List<DBText> listWangmo = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtChangdu, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listWangmo);

            DBText txtKuandu = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "宽度");
            if (txtKuandu == null)
                return;

            List<DBText> listKuandu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtKuandu, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listKuandu);

            DBText txtHeight = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "桥下净空");
            if (txtHeight == null)
                return;

            List<DBText> listHeight = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtHeight, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listHeight);

            DBText txtZhuyao = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "主要跨度");
            if (txtZhuyao == null)
                return;

            List<DBText> listZhuyao = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtZhuyao, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listZhuyao);

            List<DBText> listDaolu = new List<DBText>();
            // The road-width column takes its bounds directly from the 路面宽 sub-heading found
            // above.
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, pDuanqiao1, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listDaolu);

            // Looked up from the tunnel clearance heading, so the search starts at that group
            // rather than at the title.
            DBText txtJingkong = CommonDeal.GetNearTextByName(pDuanqiao, listRoadAttatchInfo, "净空");
            if (txtJingkong == null)
                return;

            List<DBText> listJingkong = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtJingkong, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listJingkong);

            DBText txtKangzhen = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "抗震设防烈度");
            if (txtKangzhen == null)
                return;

            List<DBText> listKangzhen = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtKangzhen, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listKangzhen);

            DBText txtFanghong = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "防洪标准");
            if (txtFanghong == null)
                return;

            List<DBText> listFanghong = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtFanghong, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listFanghong);

            DBText txtHezhai = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "荷载等级");
            if (txtHezhai == null)
                return;

            List<DBText> listHezhai = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtHezhai, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listHezhai);

            DBText txtAnjiedji = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "结构安全等级");
            if (txtAnjiedji == null)
                return;

            List<DBText> listAnjiedji = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtAnjiedji, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listAnjiedji);

            DBText txtShejinian = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "结构设计使用年限");
            if (txtShejinian == null)
                return;

            List<DBText> listShejinian = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtShejinian, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listShejinian);


            // The 备注 header is looked up first among the multi-line texts and then among
            // single-line texts converted with Trans2Text; only when both miss does the method
            // stop with a message.
            CTextInfo textbeizhu = CommonDeal.GetNearTextByName_TransedText(CommonDeal.Trans2Text(roadTableTitle), listRoadAttatchInfo1, "备注");
            if (textbeizhu == null)
            {
                DBText textbeizhu1 = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "备注");
                if (textbeizhu1 == null)
                {
                    Document doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    doc1.Editor.WriteMessage("搜集异常：搜集【公路附属设施_审查技术指标一览表】，没有【备注】文字构件！\n");
                    return;
                }
                textbeizhu = CommonDeal.Trans2Text(textbeizhu1);
            }
                

            List<DBText> beizhuList1 = new List<DBText>();
            // Bounds come from the CTextInfo variant of GetLeftRightRange because textbeizhu is a
            // CTextInfo; the cells themselves are still collected from single-line text.
            CommonDeal.GetLeftRightRange_TransedText(lstHorizalLines1, textbeizhu, ref fLeftX, ref fRightX, gridTotalLength);

            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, beizhuList1);

            // Rows start at sheet row 2, below the two header rows from load2.
            int iRow = 2;
            worksheet2.SetRows(xuhaolist.Count + 2);
            // The X extent is seeded with the 结构设计使用年限 header's X.
            List<double> dList = new List<double>() { txtShejinian.Position.X };
            List<double> dtList = new List<double>();
            // Text on the facilities layer, searched once per row to attach a location point to
            // the record.
            List<DBText> listTmp=CommonDeal.GetTextCommon("规划审查_交通附属设施");
            foreach (DBText index in xuhaolist)
            {
                Point3d pMin1 = index.Bounds.Value.MinPoint;
                Point3d pMax1 = index.Bounds.Value.MaxPoint;
                double dHeight1 = pMax1.Y - pMin1.Y;
                double fYDown1 = pMin1.Y - dHeight1 * 0.2;
                double fYUp1 = pMax1.Y + dHeight1 * 0.2;
                // Row bands are resolved as in Collect_Grid1, from the row-key text's bounds and
                // the vertical frame lines; unresolved rows are reported and skipped.
                if (!CommonDeal.GetUpDownRange(lstVerticalLines1, index, ref fYUp1, ref fYDown1, dHeight1 * 5))
                {
                    Document doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    doc1.Editor.WriteMessage("表格2的序号" + index.TextString + "无法计算出上下交点！\n");
                    continue;
                }
                dList.Add(index.Position.X);
                dtList.Add(index.Position.Y);
                // 序号 cell inside this row's band, stored as index and written to column 0 in place
                // of a running number.
                string canzhao=CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listTextTmp);
                string namepz = index.TextString;
                // GetPreTrimedName trims the type name, and the first facilities-layer text
                // containing the trimmed name supplies ptlocation; with no match ptlocation stays
                // null.
                string snameTrim = CommonDeal.GetPreTrimedName(namepz);
                DBText pTmpDBText = listTmp.Find(tt => tt.TextString.Contains(snameTrim));
                // name1 to name14 map to sheet columns 1 to 14 as laid out in load2.
                listHighRoadAttatchInfo.Add(new CRoadInfo
                {
                    index = canzhao,
                    name1 = index.TextString,
                    name2 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, namelist),
                    name3 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listWangmo),
                    name4 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listKuandu),
                    name5 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listHeight),
                    name6 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listZhuyao),
                    name7 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listDaolu),
                    name8 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listJingkong),
                    name9 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listKangzhen),
                    name10 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listFanghong),
                    name11 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listHezhai),
                    name12 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listAnjiedji),
                    name13 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listShejinian),
                    name14 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, beizhuList1),
                    ptlocation= pTmpDBText != null ? MathKit.Trans2XYZPoint(pTmpDBText.Position) : null

                });
                worksheet2[iRow, 0] = canzhao;
                worksheet2[iRow, 1] = GetMergeInfo(listHighRoadAttatchInfo.Last().name1);
                worksheet2[iRow, 2] = GetMergeInfo(listHighRoadAttatchInfo.Last().name2);
                worksheet2[iRow, 3] = GetMergeInfo(listHighRoadAttatchInfo.Last().name3);
                worksheet2[iRow, 4] = GetMergeInfo(listHighRoadAttatchInfo.Last().name4);
                worksheet2[iRow, 5] = GetMergeInfo(listHighRoadAttatchInfo.Last().name5);
                worksheet2[iRow, 6] = GetMergeInfo(listHighRoadAttatchInfo.Last().name6);
                worksheet2[iRow, 7] = GetMergeInfo(listHighRoadAttatchInfo.Last().name7);
                worksheet2[iRow, 8] = GetMergeInfo(listHighRoadAttatchInfo.Last().name8);
                worksheet2[iRow, 9] = GetMergeInfo(listHighRoadAttatchInfo.Last().name9);
                worksheet2[iRow, 10] = GetMergeInfo(listHighRoadAttatchInfo.Last().name10);
                worksheet2[iRow, 11] = GetMergeInfo(listHighRoadAttatchInfo.Last().name11);
                worksheet2[iRow, 12] = GetMergeInfo(listHighRoadAttatchInfo.Last().name12);
                worksheet2[iRow, 13] = GetMergeInfo(listHighRoadAttatchInfo.Last().name13);
                worksheet2[iRow, 14] = GetMergeInfo(listHighRoadAttatchInfo.Last().name14);
                iRow++;
            }
            // Same trimming and extent assignment as in Collect_Grid1, applied to every record in
            // listHighRoadAttatchInfo.
            worksheet2.SetRows(iRow);
            dList.Sort();
            dtList.Sort();
            if (dList.Count > 0 && dtList.Count > 0)
            {
                Point3d dshi = new Point3d(dList.First(), dtList.First(), 0);
                Point3d dshi1 = TransModelSpacePoint.tran2dcs(dshi);
                Point3d dshi2 = new Point3d(dList.Last(), dtList.Last(), 0);
                Point3d dshi3 = TransModelSpacePoint.tran2dcs(dshi2);

                foreach (var item in listHighRoadAttatchInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(dshi1);
                    item.ptRightUp = MathKit.Trans2XYZPoint(dshi3);
                }
            }
        }


        //===============================================================================================

        public void Collect_Grid3()
        {
            
            // Reads the highway buildings table; rows come from the 交通附属建筑性质 column and the 序号
            // cells supply index and column 0, as in Collect_Grid2. The sub-headings 地上 and 地下
            // appear under each of 建设规模, 层数 and 高度, so each pair is looked up starting from its
            // own group heading.
            double fLeftX = 0, fRightX = 0, fYUp = 0, fYDown = 0;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            //检出表格“公路附属建筑一览表
            DBText roadTableTitle = listTextAll.Find(s => s.TextString.Equals("公路附属建筑_审查技术指标一览表"));
            if (roadTableTitle == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【规划审查_公路指标表】，没有【公路附属建筑_审查技术指标一览表】文字构件！\n");
                return;
            }

            List<XDBBoundLine> firstGroup = LineGrouping.FindNearestGroup(roadTableTitle.Position, groupedLines);
            var tupleX = new Pair<double, double>(fYDown, fYUp);
            tupleX = LineGrouping.GetMinMaxFromGroup(firstGroup);
            fYDown = tupleX.First;
            fYUp = tupleX.Second;
            var tuple = new Pair<double, double>(fYDown, fYUp);
            tuple = LineGrouping.GetMinMaxXFromGroup(firstGroup);
            double yMin = tuple.First;
            double yMax = tuple.Second;
            List<DBText> listRoadAttatchInfo = new List<DBText>();
            // As in the other collectors, text is limited to the frame rectangle before any header
            // is searched.
            CommonDeal.CollectTextInRange(yMin, yMax, fYUp, fYDown, listTextAll, listRoadAttatchInfo);

            List<XDBBoundLine> lstHorizalLines1 = new List<XDBBoundLine>();
            List<XDBBoundLine> lstVerticalLines1 = new List<XDBBoundLine>();
            foreach (XDBBoundLine xdbLine in firstGroup)
            {
                if (MathKit.IsLineHorizal(xdbLine))
                    lstHorizalLines1.Add(xdbLine);
                else
                    lstVerticalLines1.Add(xdbLine);
            }

            double gridTotalLength = yMax - yMin;

            // The 地上 sub-heading under 建设规模 sets the top of the data area and is also the first
            // area column.
            DBText pDuanqiao = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "建设规模");
            if (pDuanqiao == null)
                return;
            DBText pDuanqiao1 = CommonDeal.GetNearTextByName(pDuanqiao, listRoadAttatchInfo, "地上");
            if (pDuanqiao1 == null)
                return;

            Point3d pMin = pDuanqiao1.Bounds.Value.MinPoint;
            Point3d pMax = pDuanqiao1.Bounds.Value.MaxPoint;
            double dHeight = pMax.Y - pMin.Y;
            fYUp = pMin.Y - dHeight * 0.1;

            DBText txtStart = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "序号");
            if (txtStart == null)
                return;
            // The 序号 column is gathered by CommonDeal.GetInteractText starting from the 序号 header,
            // not by column bounds; the row band below picks each row's value out of this list.
            List<DBText> listTextTmp = CommonDeal.GetInteractText(txtStart, listRoadAttatchInfo, 0, 0, null);

            DBText textXuHao = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "交通附属建筑性质");
            if (textXuHao == null)
                return;

            List<DBText> xuhaolist = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textXuHao, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, xuhaolist);

            DBText textName = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "占地");
            if (textName == null)
                return;

            List<DBText> namelist = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, textName, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, namelist);

            List<DBText> listDishangzonye = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, pDuanqiao1, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listDishangzonye);

            // Looked up from pDuanqiao, the 建设规模 heading; the 地上 and 地下 labels under 层数 and 高度 are
            // looked up from their own headings in the same way.
            DBText txtDixiazongye = CommonDeal.GetNearTextByName(pDuanqiao, listRoadAttatchInfo, "地下");
            if (txtDixiazongye == null)
                return;

            List<DBText> listDixiazongye = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtDixiazongye, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listDixiazongye);

            DBText pDuanqiao2 = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "层数");
            if (pDuanqiao2 == null)
                return;
            DBText pDuanqiao3 = CommonDeal.GetNearTextByName(pDuanqiao2, listRoadAttatchInfo, "地上");
            if (pDuanqiao3 == null)
                return;

            List<DBText> listDishangcengshu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, pDuanqiao3, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listDishangcengshu);

            DBText txtDixiacengshu = CommonDeal.GetNearTextByName(pDuanqiao2, listRoadAttatchInfo, "地下");
            if (txtDixiacengshu == null)
                return;

            List<DBText> listDixiacengshu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtDixiacengshu, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listDixiacengshu);

            DBText pDuanqiao4 = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "高度");
            if (pDuanqiao4 == null)
                return;

            DBText pDuanqiao5 = CommonDeal.GetNearTextByName(pDuanqiao4, listRoadAttatchInfo, "地上");
            if (pDuanqiao5 == null)
                return;

            List<DBText> listDishanggaodu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, pDuanqiao5, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listDishanggaodu);

            DBText txtDixiagaodu = CommonDeal.GetNearTextByName(pDuanqiao4, listRoadAttatchInfo, "地下");
            if (txtDixiagaodu == null)
                return;

            List<DBText> listDixiagaodu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtDixiagaodu, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listDixiagaodu);

            DBText txtJichushu = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "栋数");
            if (txtJichushu == null)
                return;

            List<DBText> listJichushu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtJichushu, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listJichushu);

            DBText txtJicheng = CommonDeal.GetNearTextByName(roadTableTitle, listRoadAttatchInfo, "备注");
            if (txtJicheng == null)
                return;

            List<DBText> listJicheng = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(lstHorizalLines1, txtJicheng, ref fLeftX, ref fRightX, gridTotalLength))
                return;
            CommonDeal.CollectTextInRange(fLeftX, fRightX, fYUp, fYDown, listRoadAttatchInfo, listJicheng);

            // Rows start at sheet row 2, after the two header rows from load3, and the X extent is
            // seeded with the 备注 header's X.
            int iRow = 2;
            worksheet3.SetRows(xuhaolist.Count + 2);
            List<double> dList = new List<double>() { txtJicheng.Position.X };
            List<double> dtList = new List<double>();
            // Text on the buildings layer, matched against each row's trimmed building type to set
            // ptlocation.
            List<DBText> listTmp = CommonDeal.GetTextCommon("规划审查_交通附属建筑");
            foreach (DBText index in xuhaolist)
            {
                Point3d pMin1 = index.Bounds.Value.MinPoint;
                Point3d pMax1 = index.Bounds.Value.MaxPoint;
                double dHeight1 = pMax1.Y - pMin1.Y;
                double fYDown1 = pMin1.Y - dHeight1 * 0.2;
                double fYUp1 = pMax1.Y + dHeight1 * 0.2;
                if (!CommonDeal.GetUpDownRange(lstVerticalLines1, index, ref fYUp1, ref fYDown1, dHeight1 * 5))
                {
                    Document doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                    doc1.Editor.WriteMessage("表格2的序号" + index.TextString + "无法计算出上下交点！\n");
                    continue;
                }
                dList.Add(index.Position.X);
                dtList.Add(index.Position.Y);
                // canzhao is the 序号 text from GetInteractText's list that falls in this row's
                // band.
                string canzhao = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listTextTmp);
                string namepz = index.TextString;
                string snameTrim = CommonDeal.GetPreTrimedName(namepz);
                DBText pTmpDBText = listTmp.Find(tt => tt.TextString.Contains(snameTrim));
                // name1 to name10 follow sheet columns 1 to 10 from load3.
                listHighRoadArchiInfo.Add(new CRoadInfo
                {
                    index = canzhao,
                    name1 = index.TextString,
                    name2 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, namelist),
                    name3 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listDishangzonye),
                    name4 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listDixiazongye),
                    name5 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listDishangcengshu),
                    name6 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listDixiacengshu),
                    name7 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listDishanggaodu),
                    name8 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listDixiagaodu),
                    name9 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listJichushu),
                    name10 = CommonDeal.Collect_CellInfo(fYDown1, fYUp1, listJicheng),
                    ptlocation = pTmpDBText != null? MathKit.Trans2XYZPoint(pTmpDBText.Position):null
                    
                });
                worksheet3[iRow, 0] = canzhao;
                worksheet3[iRow, 1] = GetMergeInfo(listHighRoadArchiInfo.Last().name1);
                worksheet3[iRow, 2] = GetMergeInfo(listHighRoadArchiInfo.Last().name2);
                worksheet3[iRow, 3] = GetMergeInfo(listHighRoadArchiInfo.Last().name3);
                worksheet3[iRow, 4] = GetMergeInfo(listHighRoadArchiInfo.Last().name4);
                worksheet3[iRow, 5] = GetMergeInfo(listHighRoadArchiInfo.Last().name5);
                worksheet3[iRow, 6] = GetMergeInfo(listHighRoadArchiInfo.Last().name6);
                worksheet3[iRow, 7] = GetMergeInfo(listHighRoadArchiInfo.Last().name7);
                worksheet3[iRow, 8] = GetMergeInfo(listHighRoadArchiInfo.Last().name8);
                worksheet3[iRow, 9] = GetMergeInfo(listHighRoadArchiInfo.Last().name9);
                worksheet3[iRow, 10] = GetMergeInfo(listHighRoadArchiInfo.Last().name10);
                iRow++;
            }
            worksheet3.SetRows(iRow);
            dList.Sort();
            dtList.Sort();
            if (dList.Count > 0 && dtList.Count > 0)
            {
                Point3d dshi = new Point3d(dList.First(), dtList.First(), 0);
                Point3d dshi1 = TransModelSpacePoint.tran2dcs(dshi);
                Point3d dshi2 = new Point3d(dList.Last(), dtList.Last(), 0);
                Point3d dshi3 = TransModelSpacePoint.tran2dcs(dshi2);
                foreach (var item in listHighRoadArchiInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(dshi1);
                    item.ptRightUp = MathKit.Trans2XYZPoint(dshi3);
                }
            }
        }

        /// <summary>
        /// 从文字下方逐行向下搜索与扫描线相交的文字
        /// </summary>
        /// <param name="textNum"></param>
        /// <param name="listTextPos"></param>
        /// <returns></returns>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos)
        {
            // Scans downward from the given text for cells under it; dHeight, 1.2 times the text's
            // box height, is the step between scan positions.
            Point3d pMin = textNum.Bounds.Value.MinPoint;
            Point3d pMax = textNum.Bounds.Value.MaxPoint;
            double dHeight = (pMax.Y - pMin.Y) * 1.2;
            // The scan segment runs from the box's top-left corner to its bottom-right corner, a
            // diagonal, and is lowered one step before the first test, so the anchor's own row is
            // not tested.
            pMax = new Point3d(pMax.X, pMin.Y, 0);
            pMin = new Point3d(pMin.X, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d pMid = MathKit.GetMidPoint3d(pMin, pMax);
            List<DBText> listCell = new List<DBText> { };
            int nCounter = 0;
            // Each pass lowers the segment one step and tests it against the
            // bottom-left-to-top-right diagonal of every remaining text's box. The loop ends after
            // three passes in a row find nothing, or after 9999 passes. Example: a 2.5-high header
            // steps by 3.0, so the scan stops 9 units below the last cell found.
            for (int i = 1; i < 10000; i++)
            {
                pMin -= Vector3d.YAxis * dHeight;
                pMax -= Vector3d.YAxis * dHeight;

                XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pMin, pMax);
                nCounter++;
                int nFound = 0;
                foreach (DBText item in listTextPos)
                {
                    // Skips the anchor by handle in case it is in the list.
                    if (textNum.Handle == item.Handle)
                        continue;
                    Point3d pMin1 = item.Bounds.Value.MinPoint;
                    Point3d pMax1 = item.Bounds.Value.MaxPoint;
                    pMin1 = new Point3d(pMin1.X, pMin1.Y, 0);
                    pMax1 = new Point3d(pMax1.X, pMax1.Y, 0);

                    XDBBoundLine line1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pMin1, pMax1);
                    XDBXYZ pOut = new XDBXYZ();
                    bool bFind = CGeo.linelineInterPoint(line, line1, pOut);
                    if (bFind)
                    {
                        // The handle check keeps each text at most once in the result.
                        DBText t = listCell.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (t == null)
                        {
                            listCell.Add(item);
                            nFound++;
                            nCounter = 0;
                            // Found texts are removed from listTextPos, the caller's own list, so
                            // later searches over it no longer see them; the break right after
                            // also matters because a List<T> changed during foreach throws on the
                            // next step.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;  //保证每一行只搜索到距离直线最近的第一个文字
                        }
                    }
                }

                // Three empty passes in a row end the scan, so gaps of up to two steps between
                // cells are bridged.
                if (nFound == 0 && nCounter == 3)
                    break;

            }

            return listCell;
        }

        /// <summary>
        /// 从多行文字下方逐行向下搜索与扫描线相交的文字
        /// </summary>
        /// <param name="textNum"></param>
        /// <param name="listTextPos"></param>
        /// <returns></returns>
        public List<DBText> GetInteractMText(MText textNum, List<DBText> listTextPos)
        {
            // Same scan as GetInteractText but anchored on a multi-line text; the anchor is not a
            // DBText, so there is no self-skip, and found texts are likewise removed from the
            // caller's list.
            Point3d pMin = textNum.Bounds.Value.MinPoint;
            Point3d pMax = textNum.Bounds.Value.MaxPoint;
            double dHeight = (pMax.Y - pMin.Y) * 1.2;
            pMax = new Point3d(pMax.X, pMin.Y, 0);
            pMin = new Point3d(pMin.X, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d pMid = MathKit.GetMidPoint3d(pMin, pMax);
            List<DBText> listCell = new List<DBText> { };
            int nCounter = 0;
            for (int i = 1; i < 10000; i++)
            {
                pMin -= Vector3d.YAxis * dHeight;
                pMax -= Vector3d.YAxis * dHeight;

                XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pMin, pMax);
                nCounter++;
                int nFound = 0;
                foreach (DBText item in listTextPos)
                {
                    Point3d pMin1 = item.Bounds.Value.MinPoint;
                    Point3d pMax1 = item.Bounds.Value.MaxPoint;
                    pMin1 = new Point3d(pMin1.X, pMin1.Y, 0);
                    pMax1 = new Point3d(pMax1.X, pMax1.Y, 0);

                    XDBBoundLine line1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pMin1, pMax1);
                    XDBXYZ pOut = new XDBXYZ();
                    bool bFind = CGeo.linelineInterPoint(line, line1, pOut);
                    if (bFind)
                    {
                        DBText t = listCell.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (t == null)
                        {
                            listCell.Add(item);
                            nFound++;
                            nCounter = 0;
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;  //保证每一行只搜索到距离直线最近的第一个文字
                        }
                    }
                }

                if (nFound == 0 && nCounter == 3)
                    break;
            }

            return listCell;
        }

     

        /// <summary>
        /// 给定MText的对象限定名称找到最近的对象
        /// </summary>
        /// <param name="textTile"></param>
        /// <param name="listTextPos"></param>
        /// <param name="sTextName"></param>
        /// <returns></returns>
        public MText GetNearMTextByName(DBText textTile, List<MText> listTextPos, string sTextName)
        {
            // Among multi-line texts whose contents contain sTextName and whose Location is not
            // above the bottom of textTile's box, returns the one closest to textTile's insertion
            // point; on equal distances the earlier one wins.
            Point3d pos = textTile.Position;
            Point3d pMin = textTile.Bounds.Value.MinPoint;
            Point3d pMax = textTile.Bounds.Value.MaxPoint;

            int min = 0;
            // Sentinel distance: if nothing qualifies it stays above 999999 and null is returned,
            // and a match farther than 999999 units is treated as no match too.
            double distance = 999999999.0;

            for (int i = 0; i < listTextPos.Count; i++)
            {
                if (!listTextPos[i].Text.Contains(sTextName))
                    continue;
                if (listTextPos[i].Location.Y > pMin.Y)
                    continue;
                // Distance runs from textTile's insertion point to the MText's Location, both full
                // 3D points.
                double ddis = listTextPos[i].Location.DistanceTo(pos);
                if (ddis < distance)
                {
                    distance = ddis;
                    min = i;
                }
            }

            if (distance > 999999)
                return null;

            return listTextPos[min];
        }
        /// <summary>
        /// 清空
        /// </summary>
        private void ClearData()
        {
            // Resets the window to its starting state: no plot windows, red 未提取 status for all
            // three tables, blank sheets and empty static record lists.
            m_listPlotWindow.Clear();
            TextDisplayWindowNum.Text = string.Format("已经选择{0}个打印范围", m_listPlotWindow.Count);

            Color color = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(color);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(color);
            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(color);


            // Shrinking each sheet to its header rows drops data rows written by an earlier
            // collection; growing back to 8, 5 and 5 rows gives blank rows under the headers.
            worksheet.SetRows(3);
            worksheet2.SetRows(2);
            worksheet3.SetRows(2);

            worksheet.SetRows(8);
            worksheet2.SetRows(5);
            worksheet3.SetRows(5);
            // Emptying the static lists also re-enables collection in Button_Click, which skips
            // collecting while base or facilities records exist.
            listHighRoadBaseInfo.Clear();
            listHighRoadAttatchInfo.Clear();
            listHighRoadArchiInfo.Clear();
        }

        /// <summary>
        /// Picks one plot window and, on a pick made while no base or facilities records exist,
        /// exports the drawing layers for the result file and collects all three tables. The window
        /// is hidden so the user can pick in the drawing and is shown again before collection
        /// starts.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();

            // The project name is captured here as well as on export.
            sProjectName = projectName.Text;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database localDb = doc.Database;

            CPlotWindow pNewWindow = new CPlotWindow();
            // A cancelled or failed pick leaves the list unchanged and just brings the window
            // back.
            if (!CommonDeal.GetPlotWindow(ref pNewWindow))
            {
                Show();
                return;
            }

            m_listPlotWindow.Add(pNewWindow);

            TextDisplayWindowNum.Text = string.Format("已经选择{0}个打印范围", m_listPlotWindow.Count);
            // Once base or facilities records exist, later clicks only add plot windows; buildings
            // records are not part of this check.
            if (listHighRoadBaseInfo.Count > 0 || listHighRoadAttatchInfo.Count > 0)
            {
                Show();
                return;
            }

            Editor pTextText = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            // Model-space points are transformed only when the current view is twisted or its
            // target is away from the origin; the flag and matrix are kept on TransModelSpacePoint
            // for later conversions.
            TransModelSpacePoint.IsNeedTrans = false;
            //强行设置切换到模型空间
            if (Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout.Contains("Model"))
            {
                ViewTableRecord pView = pTextText.GetCurrentView();

                Matrix3d matWCS2DCS = CommonDeal.WCS2DCS(pView);
                // Thresholds: a twist above 0.001 radians or a view target more than 0.1 units
                // from the origin.
                if (pView.ViewTwist > 0.001 || pView.Target.DistanceTo(Point3d.Origin) > 0.1)
                {
                    TransModelSpacePoint.IsNeedTrans = true;
                    TransModelSpacePoint.mtModel = matWCS2DCS;
                }
            }

            // Plot scale of 0.5 passed with the plot rectangle.
            Scale3d pScale2 = new Scale3d(0.5);

            Point3d p1 = new Point3d(pNewWindow.m_plotLeftDown.X, pNewWindow.m_plotLeftDown.Y, 0);
            Point3d p2 = new Point3d(pNewWindow.m_plotRightUp.X, pNewWindow.m_plotRightUp.Y, 0);
            // Normalizes the picked corners into lower-left and upper-right whatever the pick
            // order. Example: corners (100, 50) and (20, 80) give (20, 50) and (100, 80).
            CommonDeal.m_pLeftDown = new Point3d(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), 0);
            CommonDeal.m_ptRightUp = new Point3d(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), 0);

            if (TransModelSpacePoint.IsNeedTrans)
            {
                // With a view transform the corners are transformed first and normalized
                // afterwards, since the transform can change which corner is lower-left.
                p1 = p1.TransformBy(TransModelSpacePoint.mtModel);
                p2 = p2.TransformBy(TransModelSpacePoint.mtModel);
                Point3d p11 = new Point3d(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), 0);
                Point3d p22 = new Point3d(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), 0);
                CommonDeal.m_pLeftDown = p11;
                CommonDeal.m_ptRightUp = p22;
                OutputBdbManager.SetPlotInfo(p11, p22, pScale2);
            }
            else
            {
                OutputBdbManager.SetPlotInfo(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, pScale2);
            }


            //将用于登图的信息导出
            try
            {
                // Exports the centre line and land-use line layers into 登图文件.dwg in the road
                // export folder; a failure is only written to the command line, and collection
                // goes ahead.
                string bdbName = "登图文件.dwg";
                bdbName = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Road_V) + bdbName;
                CommonDeal.ExportEntityByLayer("规划审查_中线,规划审查_占地线", bdbName);
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage("\n捕捉到异常：");
                doc.Editor.WriteMessage(ex.Message);
            }
            Show();



            // All table reading runs inside this transaction, committed once the three collectors
            // return; the early return when no line group remains disposes it uncommitted.
            using (Transaction trans = localDb.TransactionManager.StartTransaction())
            {


                //在闭合图框内，捕捉表格范围
                string straaa = "规划审查_公路指标表,规划审查_城市道路指标表";
                // Table lines come from both the highway and the city-road table layers, as lines
                // and polylines, all converted to XDBBoundLine.
                List<Line> listline = CommonDeal.GetLineCommon(straaa, Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout);
                List<Polyline> listpline = CommonDeal.GetPlines(false, straaa, Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout, "");
                List<XDBBoundLine> list1 = new List<XDBBoundLine>();
                List<XDBBoundLine> list2 = new List<XDBBoundLine>();
                CommonDeal.TransLine2XDBBoundLine(listline, list1);
                CommonDeal.TransPLine2XDBBoundLine(listpline, list2);

                List<XDBBoundLine> lstLines = new List<XDBBoundLine>();
                lstLines.AddRange(list1);
                lstLines.AddRange(list2);
                // Lines are grouped into candidate table frames and groups below the threshold of
                // 3 are removed; with no group left there is nothing to collect.
                groupedLines = LineGrouping.GroupLines(lstLines);
                LineGrouping.RemoveSmallGroups(ref groupedLines, 3);
                if (groupedLines.Count == 0)
                    return;

                // Order matters: Collect_Grid1 fills listTextAll, which the other two search for
                // their titles.
                Collect_Grid1();

                Collect_Grid2();

                Collect_Grid3();

                trans.Commit();
            }
            // Only tables that produced records turn green; the rest keep the red 未提取 status set
            // by ClearData.
            Color color = Color.FromRgb(0, 255, 0);
            if (listHighRoadBaseInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color);
            }

            if (listHighRoadAttatchInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color);
            }
            if (listHighRoadArchiInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(color);
            }

        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Exports after three checks, a project name, at least one base-table record and a
            // selected plot style, then shows the self-check dialog and exports only when it
            // reports IsExport.
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (IsHaveNullDatas())
                return;

            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem != null ? ComboStyleSheet.SelectedItem.ToString() : "";
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // A new TotalData replaces any earlier one before InitDataInfo_RoadV runs, and the
            // project name is set on it after that call.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_RoadV();
            TotalData totaldata = OutputBdbManager.m_totalData;
            totaldata.sProjectName = sProjectName;
            // ShowDialog blocks until the self-check window closes, and IsExport is read only
            // afterwards.
            RedactionManager.UI.CheckTable.SelfCheck_Road selfCheckForm = RedactionManager.UI.CheckTable.SelfCheck_Road.GetInstance(totaldata, true);
            selfCheckForm.WindowState = WindowState.Normal;
            selfCheckForm.ShowDialog();
            if (selfCheckForm.IsExport)
            {
                // PDF names follow pick order and start at 1: with project P the second window
                // becomes P_分幅_2.pdf.
                int nPlotWindow = 1;
                foreach (CPlotWindow plotWindow in m_listPlotWindow)
                {
                    plotWindow.strPdfFileName = string.Format("{0}_分幅_{1}.pdf", sProjectName, nPlotWindow++);
                }
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_Road_V, true, "", "", CommonDeal.m_StyleSheet);
            }

        }

        /// <summary>
        /// 清除所选窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_ClearSelectWindow(object sender, RoutedEventArgs e)
        {
            // Clears the plot windows and, through ClearData, all collected data as well;
            // ClearData repeats the clear and the label update.
            m_listPlotWindow.Clear();
            TextDisplayWindowNum.Text = string.Format("已经选择{0}个打印范围", m_listPlotWindow.Count);
            ClearData();
        }



    }
}
