/*
 * Reads several tables drawn in the active AutoCAD layout into four static collections and a
 * ReoGrid sheet, then exports them. The extract button hides the window for a selection and
 * exports an outline layer. Inside one transaction it then runs the collectors in order:
 * Collect_Grid1Info first calls dealCommon, which groups the layout's lines into table frames kept
 * in groupedLines, and the later collectors read those frames. Each collector finds a title text,
 * takes the nearest frame, finds header texts inside it and reads cells column by column within
 * row bands bounded by frame lines. The output button checks the input and exports through a
 * self-check dialog.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using unvell.ReoGrid;
using Autodesk.AutoCAD.Geometry;
using AutoCAD;
using GeolibAdapter;
using MeldaVel.interactive.input;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Color = System.Windows.Media.Color;
using RedactionManager.UI.CheckTable;

namespace MeldaVel
{
    public partial class FormUnderStationAttatch : Window
    {
        /// <summary>
        /// Static, so the last project name typed into any instance of the window stays available
        /// after it closes; both buttons overwrite it from the text box before using it.
        /// </summary>
        public static string sProjectName;

        /// <summary>
        /// These four static collections hold the extraction results: MainInfo, PointInfo and
        /// DesignInfo back Grid1, Grid2 and Grid3 through DataContext, while BuildingInfo feeds
        /// only the ReoGrid sheet. Because they are static, every window instance shares them,
        /// which is why the constructor and every extraction start with ClearData.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listUnderStationAttatch_MainInfo = new ObservableCollection<CCoutInfo>();
        public static ObservableCollection<CRoadInfo> listUnderStationAttatch_BuildingInfo = new ObservableCollection<CRoadInfo>();
        public static ObservableCollection<CPointInfo> listUnderStationAttatch_PointInfo = new ObservableCollection<CPointInfo>();
        public static ObservableCollection<CCoutInfo> listUnderStationAttatch_DesignInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Used in two ways: as an absolute slack in drawing units when row bands are tested
        /// against name bands, and as a fraction of a header text's height when a bound is placed
        /// just below that header (0.1 × 3.0 = 0.3 units for a 3-unit-high header).
        /// </summary>
        private const double ControlPointNameYTol = 0.1;

        /// <summary>
        /// Groups the three header texts of one side-by-side copy of a control point table, so a
        /// wide table drawn as several index/X/Y column triples can be read one triple at a time.
        /// </summary>
        private struct ControlPointColumnBlock
        {
            public DBText IndexHeader;
            public DBText XHeader;
            public DBText YHeader;
        }
        /************************************************************************/
        /* 数据清零                                                              */
        /************************************************************************/
        private void ClearData()//清除保存的数据
        {
            // Clearing instead of reallocating keeps the grids bound to the same collection
            // objects, so the DataContext set in the constructor stays valid.
            listUnderStationAttatch_MainInfo.Clear();
            listUnderStationAttatch_BuildingInfo.Clear();
            listUnderStationAttatch_PointInfo.Clear();
            listUnderStationAttatch_DesignInfo.Clear();
        }
        /************************************************************************/
        /* 数据是否存在空值                                                     */
        /************************************************************************/
        private bool IsHaveNullDatas()
        {
            // Only the main parameter table is required; an export with empty building, point or
            // design data passes this check.
            if (listUnderStationAttatch_MainInfo.Count == 0)
            {
                MessageBox.Show("【主要技术参数指标表】表必须有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Binds the grids before clearing, so the bound views empty together with the shared
        /// collections. It then fills the plot style combo from the active layout's plot style
        /// table names, sizes the sheet control, hooks Escape-to-close and resizing, and lays out
        /// the sheet header. An AutoCAD document must be active, because MdiActiveDocument is
        /// dereferenced at once.
        /// </summary>
        public FormUnderStationAttatch()
        {
            InitializeComponent();
            Grid1.DataContext = listUnderStationAttatch_MainInfo;
            Grid2.DataContext = listUnderStationAttatch_PointInfo;
            Grid3.DataContext = listUnderStationAttatch_DesignInfo;
            ClearData();//清除保存的数据
            Document activeDocument = Application.DocumentManager.MdiActiveDocument;
            AutoCAD.AcadDocument thisDrawing = (AutoCAD.AcadDocument)activeDocument.GetAcadDocument();
            string[] strStyle =thisDrawing.ActiveLayout.GetPlotStyleTableNames();

            ComboStyleSheet.ItemsSource = strStyle;
            // Preselects this style by name; Button_output later reads SelectedItem and refuses to
            // export when it yields nothing.
            ComboStyleSheet.Text = "monochrome.ctb";

            reoGridControl.Width = stack1.Width-10 ;
            // The sheet takes 17% of the window height and the first panel's width less 10 units;
            // MainWindow_Resize repeats these two rules.
            reoGridControl.Height = this.Height * 0.17;

            //委托处理
            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);

            load1();
        }
        //窗口大小变化处理
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // Each panel follows the window width, and the sheet follows the first panel's width
            // less 10 and 17% of the window height.
            stack1.Width = this.Width;
            stack12.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;
             
            reoGridControl.Width = stack1.Width-10 ;
            reoGridControl.Height = this.Height * 0.17;
            
            // When the window is maximized, the widths set above are replaced by fixed values, so
            // in that state the panels no longer follow the window width.
            if (this.WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack12.Width = 1940;
                stack2.Width = 1940;
                stack3.Width = 1940;

                reoGridControl.Width =1930 ;
                reoGridControl.Height = this.Height * 0.17;
            }
            
        }
        //退出处理
        private void Window_Closed(object sender, EventArgs e)
        {
            // On close, a LISP (command ^C) expression is queued to the active document's command
            // line, which cancels any command still running there.
            Document doc =Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)" + "\n", true, false, true);
        }
        //更改打印样式表
        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }
        /// <summary>
        /// Sheet that shows the building table; load1 sets it in the constructor and
        /// Collect_Grid2Info fills it.
        /// </summary>
        Worksheet worksheet = null;
        /// <summary>
        /// Frame groups of the current layout, built by dealCommon. Every collector that looks up a
        /// table frame reads this field, so Collect_Grid1Info, which calls dealCommon, must run
        /// first; until then it is null and Collect_DesignInfo returns early.
        /// </summary>
        List<List<XDBBoundLine>> groupedLines = null;  // 成员变量
        /// <summary>
        /// Viewport used to map model points into layout coordinates; Button_Click fetches it once
        /// and later extractions in the same window reuse it.
        /// </summary>
        Viewport m_vp = null;
        /// <summary>
        /// Builds a two-row header: row 0 holds group titles and row 1 the above-ground and
        /// below-ground sub-titles. The columns are index (0), name (1–2 merged), area (3), scale
        /// (4–5), floors (6–7), height (8–9) and lift (10). Collect_Grid2Info writes data from row
        /// 2 in the same column order.
        /// </summary>
        private void load1()
        {
            worksheet = reoGridControl.CurrentWorksheet;
            worksheet.SetSettings(WorksheetSettings.Edit_AutoFormatCell, false);
            worksheet.SetSettings(WorksheetSettings.Edit_Readonly, false);

            // Ten rows is only a starting size; Collect_Grid2Info resizes the sheet to its row
            // count plus the two header rows.
            worksheet.SetRows(10);
            worksheet.SetCols(11);

            worksheet[0, 0] = "序号";
            worksheet[0, 1] = "名称";

            worksheet[0, 3] = "建筑面积(m2)";

            worksheet[0, 4] = "建设规模(m2)";
            worksheet[1, 4] = "地上";
            worksheet[1, 5] = "地下";

            worksheet[0, 6] = "层数";
            worksheet[1, 6] = "地上";
            worksheet[1, 7] = "地下";

            worksheet[0, 8] = "高度(m)";
            worksheet[1, 8] = "地上";
            worksheet[1, 9] = "地下";

            worksheet[0, 10] = "提升高度(米)";
            
            worksheet.MergeRange("K0:K1");
            worksheet.MergeRange("A0:A1");
            worksheet.MergeRange("B0:C1");
            worksheet.MergeRange("E0:F0");
            worksheet.MergeRange("G0:H0");
            worksheet.MergeRange("I0:J0");
            worksheet.SetColumnsWidth(2, 1, 202);
            worksheet.SetColumnsWidth(3, 1, 150);
            worksheet.SetColumnsWidth(4, 1, 150);
            worksheet.SetColumnsWidth(5, 1, 150);
            worksheet.SetColumnsWidth(10, 1, 150);
            

            worksheet.SetRangeStyles("A0:U22", new WorksheetRangeStyle { Flag = PlainStyleFlag.HorizontalAlign, HAlign = ReoGridHorAlign.Center });
            worksheet.SetRangeStyles("A0:U22", new WorksheetRangeStyle { Flag = PlainStyleFlag.VerticalAlign, VAlign = ReoGridVerAlign.Middle });
            worksheet.SetRangeStyles("A1:K2", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = Color.FromRgb(240, 240, 240)
            });

            worksheet.SetRangeBorders("A1:K2", BorderPositions.All, new RangeBorderStyle
            {
                Color = Color.FromRgb(220, 220, 220),
                Style = BorderLineStyle.BoldSolid
            });
        }

        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window from any focused control that lets the key event bubble up
            // to the window.
            if (e.Key == Key.Escape)
            {
                if (this != null)
                {   
                    this.Close();
                }
            }
        }
        /************************************************************************/
        /* 获取最高建筑物名称与层数                                             */
        /************************************************************************/
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // For each header keyword in strListContent, the column under it is found in three
            // steps: the keyword text nearest the table title, then the lines around that text,
            // then a four-corner polygon built from those lines. The texts inside the polygon,
            // read top to bottom, become that column. The keyword "名称" yields the name column and
            // any other keyword the floor column, so the list is expected to hold "名称" and one
            // floor keyword.
            List<string> listBuildingName = new List<string>();
            List<string> listLayerCount = new List<string>();
            foreach (string s in strListContent)
            {
                DBText textTarger = GetTargerText(sTextLayer, strTable, s);
                // Type 1 returns the lines above and below the keyword and type 2 the lines right
                // and left of it. Both results are indexed [0] and [1] below, so every header must
                // be boxed on all four sides.
                List<Curve> listLines = GetNearrestLine(sPLineLayer, textTarger, 1);
                List<Curve> listLines2 = GetNearrestLine(sPLineLayer, textTarger, 2);
                // Two corners come from projecting the start points of the right and left bounding
                // lines onto the line below the keyword, and the other two are the end points of
                // those side lines.
                Point3d rightdown = listLines[1].GetClosestPointTo(listLines2[0].StartPoint, false);
                Point3d rightup = listLines[1].GetClosestPointTo(listLines2[1].StartPoint, false);
                Point3dCollection pts = new Point3dCollection(new Point3d[] { rightdown, rightup, listLines2[1].EndPoint, listLines2[0].EndPoint });
                if (s == "名称")
                    listBuildingName = GetTextInEdge("PUB_TAB", pts, "Y");
                else
                    listLayerCount = GetTextInEdge("PUB_TAB", pts, "Y");
            }
            //层数排序，从高到低 
            List<string> listLayerCountSorted = new List<string>(listLayerCount);
            // Sorts a copy in descending numeric order, so listLayerCount keeps drawing order and
            // still lines up with listBuildingName. Example: counts "3", "12", "5" sort to "12",
            // "5", "3"; IndexOf("12") gives 1, so the result is name[1] with "12". With tied
            // maxima IndexOf returns the first row. Every floor cell must parse as a double.
            listLayerCountSorted.Sort((a, b) => double.Parse(b).CompareTo(double.Parse(a)));
            int index = listLayerCount.IndexOf(listLayerCountSorted[0]);
            return new List<string> { listBuildingName[index], listLayerCount[index] };
        }
        /************************************************************************/
        /* 获取最大建筑面积                                                     */
        /************************************************************************/
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Reads the keyword's row: the lines just above and below the keyword text bound a
            // polygon across the table, the texts inside are ordered left to right, and the value
            // is the text right after the keyword. Returns an empty string when the title or the
            // keyword text cannot be found, or when nothing follows the keyword.
            DBText textTarger = GetTargerText(sTextLayer, strTable, strContent);
            if (textTarger == null)
                return "";
            List<Curve> listLines = GetNearrestLine(sPLineLayer, textTarger, 1);
            // Corners are taken start, end, end, start, so the polygon runs along the upper line
            // and back along the lower one without crossing itself, provided both lines were drawn
            // in the same direction.
            Point3dCollection pts = new Point3dCollection(new Point3d[] { listLines[0].StartPoint, listLines[0].EndPoint, listLines[1].EndPoint, listLines[1].StartPoint });
            // Cell texts are read from the PUB_TAB layer and ordered left to right so that
            // GetNextString can take the neighbour.
            List<string> listBuildingArea = GetTextInEdge("PUB_TAB", pts, "X");
            return GetNextString(listBuildingArea, strContent);
        }
        /************************************************************************/
        /* 获取离关键字（特征）条件最近文字构件                                  */
        /************************************************************************/
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every TEXT entity in the drawing once. The text whose string equals
            // sOriginalText is the anchor, and the last such match wins; all texts equal to
            // sTargerText are candidates. Returns the candidate nearest the anchor, or null when
            // either the anchor or the candidates are missing.
            List<DBText> dbTextList = new List<DBText>();
            DBText oDBText = null;//原文字构件
            DBText tTargerDBText = null;//目标
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            //获取文本
            TypedValue[] tvs = new TypedValue[1]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
            };
            SelectionFilter filter = new SelectionFilter(tvs);
            PromptSelectionResult promptSelectionResult = ed.SelectAll(filter);
            if (promptSelectionResult.Status == PromptStatus.OK)
            {
                ObjectId[] objectIds = promptSelectionResult.Value.GetObjectIds();
                for (int i = 0; i < objectIds.Length; i++)
                {
                    DBObject dbObject = objectIds[i].GetObject(OpenMode.ForRead);
                    if (dbObject == null)
                        continue;
                    DBText text = (DBText)dbObject;

                    if (text.TextString == sOriginalText)
                        oDBText = text;
                    else if (text.TextString == sTargerText)
                        dbTextList.Add(text);
                }
            }
            if (dbTextList.Count == 0 || oDBText == null)
                return null;

            // Seeding with the first candidate's distance and comparing with <= means that a later
            // candidate at the same distance replaces an earlier one.
            double minDistance = dbTextList[0].Position.DistanceTo(oDBText.Position);
            foreach (var item in dbTextList)
            {
                if (item.Position.DistanceTo(oDBText.Position) <= minDistance)
                {   
                    tTargerDBText = item;
                    minDistance = item.Position.DistanceTo(oDBText.Position);
                }
            }
            return tTargerDBText;
        }
        /************************************************************************/
        /* 获取关键字（特征）最近的线条                                          */
        /* type=1:包含心 type=2:不包含心                                                */
        /************************************************************************/
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)//包含主心线的
        {
            // Returns {above-or-right line, below-or-left line}, and either may be null if no line
            // qualifies. Type 1 keeps curves whose X span covers the text position and picks the
            // nearest start Y at or above it, then at or below it. Type 2 swaps the roles of X and
            // Y. Example, type 1 with text Y = 50 and spanning lines starting at Y 60, 55 and 40:
            // the first result is the Y 55 line and the second the Y 40 line.
            Curve oLine = null;//标注线上边
            Curve tLine = null;//标注线下边
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The filter matches LWPOLYLINE or LINE entities, each only on sPLineLayer, through an
            // OR of two ANDs.
            TypedValue[] tvsLines = new TypedValue[]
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
                       new TypedValue((int)DxfCode.Operator, "or>"),
                    };
            SelectionFilter filterLines = new SelectionFilter(tvsLines);
            PromptSelectionResult promptSelectionResult = ed.SelectAll(filterLines);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (promptSelectionResult.Status == PromptStatus.OK)
            {
                ObjectId[] objectIds = promptSelectionResult.Value.GetObjectIds();
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < objectIds.Length; i++)
                    {
                        // Opening with openErased true also returns erased objects. The cast to
                        // Curve below holds for both selected types, since lines and lightweight
                        // polylines derive from Curve.
                        Entity entity = (Entity)transaction.GetObject(objectIds[i], OpenMode.ForRead, true);
                        if (entity == null)
                            continue;

                        //开始标注
                        Curve curvePl = (Curve)entity;
                        if (iType == 1)
                        {
                            if ((curvePl.StartPoint.X < pText.Position.X && curvePl.EndPoint.X < pText.Position.X) || (curvePl.StartPoint.X > pText.Position.X && curvePl.EndPoint.X > pText.Position.X))
                                continue;
                            // The null checks seed each side with the first qualifying curve, so
                            // the distance comparisons below always have a reference; a curve
                            // starting exactly at the text's Y seeds both sides.
                            if (oLine == null && curvePl.StartPoint.Y >= pText.Position.Y)
                                oLine = curvePl;
                            if (tLine == null && curvePl.StartPoint.Y <= pText.Position.Y)
                                tLine = curvePl;
                            if (curvePl.StartPoint.Y >= pText.Position.Y && curvePl.StartPoint.Y - pText.Position.Y <= oLine.StartPoint.Y - pText.Position.Y)
                                oLine = curvePl;
                            else if (curvePl.StartPoint.Y <= pText.Position.Y && pText.Position.Y - curvePl.StartPoint.Y <= pText.Position.Y - tLine.StartPoint.Y)
                                tLine = curvePl;
                        }
                        else if (iType == 2)
                        {
                            if ((curvePl.StartPoint.Y < pText.Position.Y && curvePl.EndPoint.Y < pText.Position.Y) || (curvePl.StartPoint.Y > pText.Position.Y && curvePl.EndPoint.Y > pText.Position.Y))
                                continue;
                            if (oLine == null && curvePl.StartPoint.X >= pText.Position.X)
                                oLine = curvePl;
                            if (tLine == null && curvePl.StartPoint.X <= pText.Position.X)
                                tLine = curvePl;
                            if (curvePl.StartPoint.X >= pText.Position.X && curvePl.StartPoint.X - pText.Position.X <= oLine.StartPoint.X - pText.Position.X)
                                oLine = curvePl;
                            else if (curvePl.StartPoint.X <= pText.Position.X && pText.Position.X - curvePl.StartPoint.X <= pText.Position.X - tLine.StartPoint.X)
                                tLine = curvePl;
                        }
                    }
                }
            }
            return new List<Curve> { oLine, tLine };
        }
        /************************************************************************/
        /* 获取线条中的文本                                                      */
        /* X表示从左往右，Y表示从上往下                                          */
        /************************************************************************/
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Window-polygon selection keeps only TEXT entities on sTextLayer that lie fully
            // inside ptsCrossing.
            List<string> listContent = new List<string>();

            List<DBText> dbTextList = new List<DBText>();//线条中需要的所有文字
            TypedValue[] tvsText = new TypedValue[2]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextLayer),
            };
            SelectionFilter filterText = new SelectionFilter(tvsText);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult promptSelectionResult = ed.SelectWindowPolygon(ptsCrossing, filterText);
            if (promptSelectionResult.Status == PromptStatus.OK)
            {
                ObjectId[] objectIds = promptSelectionResult.Value.GetObjectIds();
                for (int i = 0; i < objectIds.Length; i++)
                {

                    DBObject dbObject = objectIds[i].GetObject(OpenMode.ForRead);
                    if (dbObject == null)
                        continue;
                    DBText text = (DBText)dbObject;
                    dbTextList.Add(text);
                }

            }
            // "X" sorts left to right and "Y" top to bottom by insertion point; any other value
            // keeps the selection order.
            if (strSortBy == "X")
            {
                dbTextList.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));
            }
            else if (strSortBy == "Y")
            {
                dbTextList.Sort((a, b) => b.Position.Y.CompareTo(a.Position.Y));
            }
            foreach (var item in dbTextList)
            {
                listContent.Add(item.TextString);
            }
            return listContent;
        }
        /************************************************************************/
        /* 获取在指定内容之后的数值内容                                          */
        /************************************************************************/
        public string GetNextString(List<string> listTextString, string strText)
        {
            // Uses the first exact occurrence of strText. Example: ["面积", "120", "x"] with "面积"
            // returns "120". If the keyword is absent or is the last element, the result is an
            // empty string.
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index < listTextString.Count - 1)
            {
                return listTextString[index + 1];
            }
            return string.Empty;
        }
        /// <summary>
        /// Reads AlignedDimension objects on the "平面图标注" layer and stores them as entries 1 and 2
        /// of the main table. Other dimension types are ignored, and nothing is added unless
        /// exactly two aligned dimensions remain. The one whose DimensionText contains "~" is
        /// stored as the opening width and the other as the bottom width. The transaction passed in
        /// must be open, because the objects are fetched through it.
        /// </summary>
        private void GetRiverWidth(Transaction transaction,  string sPLineLayer, Database db)
        {
            //定义文化名字
            CultureInfo ukCulture = new CultureInfo("en-US");

            TypedValue[] tvs = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "DIMENSION"),
                        new TypedValue((int)DxfCode.LayerName, "平面图标注"),
                    };
            SelectionFilter filter = new SelectionFilter(tvs);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult promptSelectionResult = ed.SelectAll(filter);

            if (promptSelectionResult.Status != PromptStatus.OK)
                return;
            ObjectId[] objectIds = promptSelectionResult.Value.GetObjectIds();
            List<AlignedDimension> listPts = new List<AlignedDimension>();
            for (int i = 0; i < objectIds.Length; i++)
            {
                AlignedDimension dbObject = transaction.GetObject(objectIds[i], OpenMode.ForRead) as AlignedDimension;
                if (dbObject == null)
                    continue;
                listPts.Add(dbObject);

            }
            if (listPts.Count != 2)
                return;
            // Which of the two comes first in selection order does not matter; the "~" test alone
            // decides which dimension is the opening width.
            if (listPts[0].DimensionText.Contains("~"))
            {
                //前者为开口宽，后者为底宽
                listUnderStationAttatch_MainInfo.Add(new CCoutInfo { index = 1, name = "设计车站附属开口宽", content = listPts[0].DimensionText });
                listUnderStationAttatch_MainInfo.Add(new CCoutInfo { index = 2, name = "设计车站附属底宽", content = listPts[1].DimensionText });
            }
            else
            {
                listUnderStationAttatch_MainInfo.Add(new CCoutInfo { index = 1, name = "设计车站附属开口宽", content = listPts[1].DimensionText });
                listUnderStationAttatch_MainInfo.Add(new CCoutInfo { index = 2, name = "设计车站附属底宽", content = listPts[0].DimensionText });
            }
           
        }
        /****************************************************************/
        /* 获取中心线信息                                                 */
        /****************************************************************/
        public void GetCenterLineInfo(string sBlockLayer)
        {
            // Needs exactly one lightweight polyline on the "车站附属中线" layer, plus block references
            // on sBlockLayer that carry exactly two attribute values containing "+". The end of
            // the polyline nearer the block paired with the smaller attribute string becomes the
            // start coordinate. Both ends are appended to the main table as point strings with one
            // decimal and en-US separators.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvsPLine = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.LayerName, "车站附属中线"),
                    };

            SelectionFilter filterPLine = new SelectionFilter(tvsPLine);
            PromptSelectionResult promptSelectionResultPLine = ed.SelectAll(filterPLine);
            if (promptSelectionResultPLine.Status != PromptStatus.OK)
                return;
            ObjectId[] objectIdsPline = promptSelectionResultPLine.Value.GetObjectIds();
            List<Polyline> line = new List<Polyline>();
            for (int i = 0; i < objectIdsPline.Length; i++)
            {
                // The direct cast relies on the LWPOLYLINE filter, which returns Polyline objects
                // only.
                Polyline pl = (Polyline)objectIdsPline[i].GetObject(OpenMode.ForRead);
                line.Add(pl);
            }
            if (line.Count != 1)
                return;
            Polyline myLine = line[0];
            List<BlockReference> listBlockReference = new List<BlockReference>();//出入口符号
            List<string> listText = new List<string>();//里程编号

            TypedValue[] tvsInsert = new TypedValue[]
                    {
                        new TypedValue((int)DxfCode.Start, "INSERT"),
                        new TypedValue((int)DxfCode.LayerName, sBlockLayer),
                    };

            SelectionFilter filterInsert = new SelectionFilter(tvsInsert);
            PromptSelectionResult promptSelectionResultInsert = ed.SelectAll(filterInsert);
            if (promptSelectionResultInsert.Status != PromptStatus.OK)
                return;
            ObjectId[] objectIdsInsert = promptSelectionResultInsert.Value.GetObjectIds();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < objectIdsInsert.Length; i++)
                {
                    DBObject dbObject = objectIdsInsert[i].GetObject(OpenMode.ForRead);
                    if (dbObject == null)
                        continue;
       
                    BlockReference bdr = (BlockReference)dbObject;
                    int num = bdr.AttributeCollection.Count;
                    // Only attributes whose text contains "+" are kept. listText[k] is paired with
                    // listBlockReference[k] below, and that pairing holds when each block
                    // contributes exactly one such attribute.
                    foreach (ObjectId id in bdr.AttributeCollection)
                    {
                        AttributeReference ar = transaction.GetObject(id, OpenMode.ForRead) as AttributeReference;
                        if (ar.TextString.Contains("+"))
                        {
                            listText.Add(ar.TextString);
                        }
                    }

                    listBlockReference.Add(bdr);

                }
            }
            if (listText.Count != 2)
                return;
            CultureInfo ukCulture = new CultureInfo("en-US");
            string strStart;
            string strEnd;
            // When the first attribute string sorts before the second, block 0 decides the
            // direction; otherwise block 1 does. Example: a block 3 units from StartPoint and 40
            // from EndPoint makes StartPoint the start coordinate.
            if (listText[0].CompareTo(listText[1]) == -1)
            {
                double start = listBlockReference[0].Position.DistanceTo(myLine.StartPoint);
                double end = listBlockReference[0].Position.DistanceTo(myLine.EndPoint);
                if (start < end)
                {
                    //起点为开始坐标
                    strStart = myLine.StartPoint.ToString("f1", ukCulture);
                    strEnd = myLine.EndPoint.ToString("f1", ukCulture);
                }
                else
                {
                    //终点为开始坐标
                    strStart = myLine.EndPoint.ToString("f1", ukCulture);
                    strEnd = myLine.StartPoint.ToString("f1", ukCulture);
                }
            }
            else
            {
                double start2 = listBlockReference[1].Position.DistanceTo(myLine.StartPoint);
                double end2 = listBlockReference[1].Position.DistanceTo(myLine.EndPoint);
                if (start2 < end2)
                {
                    //起点为开始坐标
                    strStart = myLine.StartPoint.ToString("f1", ukCulture);
                    strEnd = myLine.EndPoint.ToString("f1", ukCulture);
                }
                else
                {
                    //终点为开始坐标
                    strStart = myLine.EndPoint.ToString("f1", ukCulture);
                    strEnd = myLine.StartPoint.ToString("f1", ukCulture);
                }
            }
            // The index is Count + 1 at insert time; Button_Click renumbers all main entries after
            // extraction.
            listUnderStationAttatch_MainInfo.Add(new CCoutInfo { index = listUnderStationAttatch_MainInfo.Count + 1, name = "车站附属起始点坐标", content = strStart });
            listUnderStationAttatch_MainInfo.Add(new CCoutInfo { index = listUnderStationAttatch_MainInfo.Count + 1, name = "车站附属终止点坐标", content = strEnd });
        }
        /// <summary>
        /// 按首字符在MText中查找分组名称
        /// </summary>
        private string GetGroupName(List<MText> listMText, DBText myText)
        {
            // Matches by first character only. The first MText in list order whose cleaned content
            // starts with the same character as myText wins, so list order decides between MTexts
            // that share a first character. Returns an empty string when none matches.
            string sFirst = myText.TextString;
            sFirst = sFirst.Substring(0, 1);
            string sResult = "";
            foreach (MText mtext in listMText)
            {
                string sContent = CommonDeal.ExtractValidInfo(mtext.Contents);
                if (sContent.Length > 0 && sContent.Substring(0, 1) == sFirst)
                {
                    return sContent;
                }
            }
            return sResult;
        }
        /// <summary>
        /// 收集范围内的文字，并为缩进的文字找到所属分组名称
        /// </summary>
        public List<CCoutInfoDb> CollectTextInRange(double dXLeft, double dXRight, double dYUp, double dYDown, List<MText> listMText, List<DBText> listTextPos, List<DBText> listTextInRange)
        {
            // Fills listTextInRange with the texts strictly inside the rectangle and returns null
            // if there are none. Otherwise it sorts them top to bottom and tags each with a
            // 1-based index. A text whose X differs from the topmost text's X by more than that
            // text's height counts as indented and takes its group name from an MText in the same
            // rectangle.
            foreach (DBText text in listTextPos)
            {
                Point3d pos = text.Position;
                if (pos.X > dXLeft && pos.X < dXRight && pos.Y < dYUp && pos.Y > dYDown)
                {
                    listTextInRange.Add(text);
                }
            }
            if (listTextInRange.Count == 0)
                return null;

            // Sorted highest first, so index 1 is the top row and the first text sets the
            // reference X and height for the indent test.
            listTextInRange.Sort((x, y) => -x.Position.Y.CompareTo(y.Position.Y));

            List<MText> listMTextInRange = new List<MText>();
            foreach (MText mtext in listMText)
            {
                Point3d pos = mtext.Location;
                if (pos.X > dXLeft && pos.X < dXRight && pos.Y < dYUp && pos.Y > dYDown)
                {
                    listMTextInRange.Add(mtext);
                }
            }
            listMTextInRange.Sort((x, y) => -x.Location.Y.CompareTo(y.Location.Y));
            // Only the local parameter is replaced: the caller's list is untouched, and
            // GetGroupName sees just the MTexts inside the rectangle, highest first.
            listMText = listMTextInRange;

            List<CCoutInfoDb> listResult = new List<CCoutInfoDb>();
            double dFirstX = listTextInRange.First().Position.X;
            double dFirstHeight = listTextInRange.First().Height;
            int index = 0;
            foreach (DBText text in listTextInRange)
            {
                index++;
                Point3d pos = text.Position;
                string sFatherName = "";
                // Example: the top text is at X 100 with height 3. A row at X 104 (offset 4 > 3)
                // gets a parent group name, while a row at X 102 does not.
                if (Math.Abs(pos.X - dFirstX) > dFirstHeight)
                {
                    sFatherName = GetGroupName(listMText, text);
                }
                listResult.Add(new CCoutInfoDb { index = index, DBTextEntity = text, fatherName = sFatherName });
            }
            return listResult;
        }
        /// <summary>
        /// 获取表格数据行的上下范围并收集名称列
        /// </summary>
        public List<CCoutInfoDb> Collect_GetRange(double dXLeft, double dXRight, DBText DBTextGridTitle, List<DBText> listTextPos, List<MText> listMText, ref double dYUp, ref double dYDown)
        {
            // Finds the "序号", "名称", "建筑面积" and "冷却塔" texts under the title without removing them,
            // and returns null as soon as one is missing. The ref bounds are set only once all
            // four are found.
            DBText tTextIndex = GetNearTextByName(DBTextGridTitle, listTextPos, "序号", false);
            if (tTextIndex == null)
                return null;
            Point3d ptIndexMin = tTextIndex.Bounds.Value.MinPoint;
            DBText tTextName = GetNearTextByName(DBTextGridTitle, listTextPos, "名称", false);
            if (tTextName == null)
                return null;
            DBText tTextArea = GetNearTextByName(DBTextGridTitle, listTextPos, "建筑面积", false);
            if (tTextArea == null)
                return null;
            DBText tTextLast = GetNearTextByName(DBTextGridTitle, listTextPos, "冷却塔", false);
            if (tTextLast == null)
                return null;
            Point3d ptLastMin = tTextLast.Bounds.Value.MinPoint;
            // The band runs from the bottom of the index header down to ControlPointNameYTol units
            // below the bottom of the "冷却塔" text, so that last row is inside the band.
            dYUp = ptIndexMin.Y;
            dYDown = ptLastMin.Y - ControlPointNameYTol;
            List<DBText> listTextInRange = new List<DBText>();
            return CollectTextInRange(dXLeft, dXRight, dYUp, dYDown, listMText, listTextPos, listTextInRange);
        }
        /// <summary>
        /// 收集车站主体及附属建筑主要技术参数指标
        /// </summary>
        public void Collect_Grid2Info()
        {
            // Reads the building parameter table. The frame group nearest the title is split into
            // horizontal and other lines, header texts locate each column, and the data area
            // starts just below the below-ground scale header. The name column drives the rows:
            // for each name text a row band comes from the frame lines, and every other column's
            // text inside that band fills the matching field. Rows go to
            // listUnderStationAttatch_BuildingInfo and then to the sheet. A missing header ends
            // the method with no message.
            string layout = "*";
            List<DBText> listTextAll = CommonDeal.GetTextCommonByWindow(layout, LayoutManager.Current.CurrentLayout);
            DBText item = listTextAll.Find(s =>
            {
                return s.TextString.Equals("车站主体及附属建筑主要技术参数指标");
            });
            if (item == null) return;

            double dLeft = 0;
            double dRgiht = 0;
            double yDown = 0;
            double yUp = 0;

            // The frame is the line group nearest the title's insertion point; its Y bounds
            // initialise yUp and yDown, and its X bounds limit the texts considered.
            List<XDBBoundLine> currentGroup = LineGrouping.FindNearestGroup(item.Position, groupedLines);
            Pair<double, double> pairY = LineGrouping.GetMinMaxFromGroup(currentGroup);
            yUp = pairY.First;
            yDown = pairY.Second;
            Pair<double, double> pairX = LineGrouping.GetMinMaxXFromGroup(currentGroup);
            double dGroupLeft = pairX.First;
            double dGroupRight = pairX.Second;

            List<XDBBoundLine> listLineAll_Hori = new List<XDBBoundLine>();
            List<XDBBoundLine> listLineAll_Vertical = new List<XDBBoundLine>();
            foreach (var x in currentGroup)
            {
                if (MathKit.IsLineHorizal(x))
                    listLineAll_Hori.Add(x);
                else
                    listLineAll_Vertical.Add(x);
            }
            List<DBText> listTextPos = new List<DBText>();
            // Restricts every later header and cell search to the texts inside the frame's
            // bounding box.
            CommonDeal.CollectTextInRange(dGroupLeft, dGroupRight, yDown, yUp, listTextAll, listTextPos);
            // The frame width is handed to GetLeftRightRange as its search distance for column
            // edges.
            double dblMoveOffset = dGroupRight - dGroupLeft;

            List<MText> listMText = CommonDeal.GetMText(layout, "");
            listMText.Sort((a, b) =>
            {
                if (a == null || b == null)
                    return -1;
                return b.Location.Y.CompareTo(a.Location.Y);
            });

            //名称列
            DBText tTextName = CommonDeal.GetNearTextByPoint(item.Position, listTextPos, "名称", -1, false, -1, true);
            if (tTextName == null) return;
            // Every GetLeftRightRange call overwrites dLeft and dRgiht, so each column's
            // collection must follow directly after its own range call, as it does below.
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextName, ref dLeft, ref dRgiht, dblMoveOffset))
                return;

            DBText tTextArea = CommonDeal.GetNearTextByName(item, listTextPos, "建筑面积", -1);
            if (tTextArea == null) return;
            DBText tTextScale = CommonDeal.GetNearTextByName(item, listTextPos, "建设规模", -1);
            if (tTextScale == null) return;
            DBText tTextScaleUp = CommonDeal.GetNearTextByName(tTextScale, listTextPos, "地上", -1);
            if (tTextScaleUp == null) return;
            DBText tTextScaleDown = CommonDeal.GetNearTextByName(tTextScale, listTextPos, "地下", -1);
            if (tTextScaleDown == null) return;

            Point3d ptScaleMin = tTextScaleDown.Bounds.Value.MinPoint;
            Point3d ptScaleMax = tTextScaleDown.Bounds.Value.MaxPoint;
            double dblScale_H = ptScaleMax.Y - ptScaleMin.Y;
            // The data area begins 0.1 of the header's height below the bottom of the below-ground
            // scale header, which keeps the header rows out of every column. Example: a header box
            // spanning Y 100..103 gives yDown = 100 − 0.3 = 99.7.
            yDown = ptScaleMin.Y - ControlPointNameYTol * dblScale_H;

            List<DBText> listTextName = new List<DBText>();
            // Name texts are collected together with the MText list, so indented names get a
            // parent group. A null result means there are no name rows, and nothing is written.
            List<CCoutInfoDb> listNameInfo = CollectTextInRange(dLeft, dRgiht, yDown, yUp, listMText, listTextPos, listTextName);
            if (listNameInfo == null) return;

            //序号列
            DBText tTextIndex = CommonDeal.GetNearTextByName(item, listTextPos, "序号", -1);
            if (tTextIndex == null) return;
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextIndex, ref dLeft, ref dRgiht, dblMoveOffset))
                return;
            List<DBText> listTextIndex = new List<DBText>();
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextIndex);

            DBText tTextLayer = CommonDeal.GetNearTextByName(item, listTextPos, "层数", -1);
            if (tTextLayer == null) return;
            DBText tTextLayerUp = CommonDeal.GetNearTextByName(tTextLayer, listTextPos, "地上", -1);
            if (tTextLayerUp == null) return;
            DBText tTextLayerDown = CommonDeal.GetNearTextByName(tTextLayer, listTextPos, "地下", -1);
            if (tTextLayerDown == null) return;

            // These local lookups remove the text they find from listTextPos. "提升高度" is taken
            // first because it also contains "高度", and removing it keeps the "高度" lookup from
            // matching the lift header. The height sub-headers are removed in the same way once
            // found.
            DBText tTextLift = GetNearTextByName(item, listTextPos, "提升高度", true);
            if (tTextLift == null) return;
            DBText tTextHeight = GetNearTextByName(item, listTextPos, "高度", true);
            if (tTextHeight == null) return;
            DBText tTextHeightUp = GetNearTextByName(tTextHeight, listTextPos, "地上", true);
            if (tTextHeightUp == null) return;
            DBText tTextHeightDown = GetNearTextByName(tTextHeight, listTextPos, "地下", true);
            if (tTextHeightDown == null) return;

            List<DBText> listTextArea = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextArea, ref dLeft, ref dRgiht, dblMoveOffset)) return;
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextArea);

            List<DBText> listTextScaleUp = new List<DBText>();
            List<DBText> listTextScaleDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextScaleUp, ref dLeft, ref dRgiht, dblMoveOffset)) return;
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextScaleUp);
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextScaleDown, ref dLeft, ref dRgiht, dblMoveOffset)) return;
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextScaleDown);

            List<DBText> listTextLayerUp = new List<DBText>();
            List<DBText> listTextLayerDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextLayerUp, ref dLeft, ref dRgiht, dblMoveOffset)) return;
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextLayerUp);
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextLayerDown, ref dLeft, ref dRgiht, dblMoveOffset)) return;
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextLayerDown);

            List<DBText> listTextHeightUp = new List<DBText>();
            List<DBText> listTextHeightDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextHeightUp, ref dLeft, ref dRgiht, dblMoveOffset)) return;
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextHeightUp);
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextHeightDown, ref dLeft, ref dRgiht, dblMoveOffset)) return;
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextHeightDown);

            List<DBText> listTextLift = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextLift, ref dLeft, ref dRgiht, dblMoveOffset)) return;
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextLift);

            // Sizes the sheet to two header rows plus one row per name text; rows skipped below
            // leave blank lines at the end.
            worksheet.SetRows(listNameInfo.Count + 2);
            List<DBText> listBuildingText = CommonDeal.GetTextCommon("规划审查_附属建筑", "");
            foreach (CCoutInfoDb info in listNameInfo)
            {
                Point3d ptTextMin = info.DBTextEntity.Bounds.Value.MinPoint;
                Point3d ptTextMax = info.DBTextEntity.Bounds.Value.MaxPoint;
                double dblText_H = ptTextMax.Y - ptTextMin.Y;
                // The starting band is the text box grown by 20% of its height on each side.
                // GetUpDownRange may replace it using frame lines within ten text heights, and a
                // row whose band cannot be found is skipped.
                double dblText_YDown = ptTextMin.Y - dblText_H * 0.2;
                double dblText_YUp = ptTextMax.Y + dblText_H * 0.2;
                if (!CommonDeal.GetUpDownRange(listLineAll_Vertical, info.DBTextEntity, ref dblText_YUp, ref dblText_YDown, dblText_H * 10))
                    continue;

                string sIndex = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextIndex);
                string sText1 = info.fatherName;
                sText1 = sText1.Replace("\\P", "");
                XYZPoint ptLocation = new XYZPoint();
                // The building text is found by containment: the first text on the building layer
                // whose string contains the group name supplies the location. Without a group name
                // or a match, the location stays a default XYZPoint.
                DBText tBuilding = string.IsNullOrEmpty(sText1) ? null : listBuildingText.Find(tt => tt.TextString.Contains(sText1));
                if (tBuilding != null)
                {
                    Point3d ptLayout = CommonDeal.TransToLayout_3d(m_vp, tBuilding.Position);
                    ptLocation = MathKit.Trans2XYZPoint(ptLayout);
                }
                listUnderStationAttatch_BuildingInfo.Add(new CRoadInfo
                {
                    index = sIndex,
                    name1 = sText1,
                    name2 = info.DBTextEntity.TextString,
                    name3 = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextArea),
                    name4 = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextScaleUp),
                    name5 = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextScaleDown),
                    name6 = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextLayerUp),
                    name7 = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextLayerDown),
                    name8 = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextHeightUp),
                    name9 = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextHeightDown),
                    name10 = CommonDeal.Collect_CellInfo(dblText_YDown, dblText_YUp, listTextLift),
                    ptlocation = ptLocation
                });
            }

            //同组的序号补齐
            var listGroups = listUnderStationAttatch_BuildingInfo.Where(x => !string.IsNullOrEmpty(x.name1)).GroupBy(x => x.name1).ToList();
            // Fills missing indices inside each named group with the first non-empty index of that
            // group. Example: a group's rows with indices "3", "", "" all become "3". Rows without
            // a group name are left as they are.
            foreach (var group in listGroups)
            {
                CRoadInfo firstInfo = group.FirstOrDefault(x => !string.IsNullOrEmpty(x.index));
                if (firstInfo != null)
                {
                    foreach (CRoadInfo road in group)
                    {
                        if (string.IsNullOrEmpty(road.index))
                        {
                            road.index = firstInfo.index;
                        }
                    }
                }
            }

            // Data rows start at sheet row 2, under the two header rows laid out by load1.
            int row = 2;
            foreach (CRoadInfo road in listUnderStationAttatch_BuildingInfo)
            {
                worksheet[row, 0] = road.index;
                worksheet[row, 1] = road.name1;
                worksheet[row, 2] = road.name2;
                // A row without a parent group shows its own name across the merged name columns B
                // and C. The A1-style range uses row + 1, so sheet row 2 merges "B3:C3".
                if (string.IsNullOrEmpty(road.name1))
                {
                    worksheet[row, 1] = road.name2;
                    string sRange = string.Format("B{0}:C{1}", row + 1, row + 1);
                    worksheet.MergeRange(sRange);
                }
                worksheet[row, 3] = road.name3;
                worksheet[row, 4] = road.name4;
                worksheet[row, 5] = road.name5;
                worksheet[row, 6] = road.name6;
                worksheet[row, 7] = road.name7;
                worksheet[row, 8] = road.name8;
                worksheet[row, 9] = road.name9;
                worksheet[row, 10] = road.name10;
                row++;
            }
        }
        /// <summary>
        /// 收集设计标准表
        /// </summary>
        public void Collect_DesignInfo()
        {
            // Depends on groupedLines, which dealCommon fills; called before Collect_Grid1Info, it
            // returns without collecting.
            if (groupedLines == null)
                return;
            CommonDeal.Collect_DesignInfoByGroupLine(groupedLines, "设计标准表", ref listUnderStationAttatch_DesignInfo);
        }

        public void dealCommon()
        {   
            // Gathers every line and polyline of the current layout, converts both kinds into
            // XDBBoundLine segments and groups them into frames. The result replaces groupedLines,
            // so later collectors see only the current layout's frames.
            String sLayer = Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout;
            List<XDBBoundLine> listAllLine = new List<XDBBoundLine>();
            List<Line> listLines = new List<Line>();
          
            listLines = CommonDeal.GetLineCommon("*", sLayer);
            List<Polyline> listPLines = CommonDeal.GetPlines(true, "*", sLayer, "");
            List<XDBBoundLine> listLines1 = new List<XDBBoundLine>();
            List<XDBBoundLine> listPline1 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLines, listLines1, null);
            CommonDeal.TransPLine2XDBBoundLine(listPLines, listPline1, true, null);
            listAllLine.AddRange(listLines1);
            listAllLine.AddRange(listPline1);
            groupedLines = LineGrouping.GroupLines(listAllLine);
            // Small groups are pruned with a threshold of 3 before any collector searches for the
            // frame nearest a title.
            LineGrouping.RemoveSmallGroups(ref groupedLines, 3);
        }
        /// <summary>
        /// 收集主要技术参数指标表
        /// </summary>
        public void Collect_Grid1Info()
        {
            // Rebuilds the frame groups first, then reads the main parameter table. The index
            // column's texts define the rows, each row's band comes from the frame lines, and the
            // "项目" and "描述" columns supply name and content. Finally every entry in the main table
            // gets one shared location, the centre of the extent covered by the index texts and
            // description cells. Each failed step writes a message to the command line and stops.
            dealCommon();

            string layout = "*";
            List<DBText> listTextAll = CommonDeal.GetTextCommonByWindow(layout, LayoutManager.Current.CurrentLayout);

            DBText item = listTextAll.Find(s =>
            {
                return (s.TextString.Equals("主要技术参数指标表"));
            });
            if (item == null) return;

            double dLeft = 0;
            double dRgiht = 0;
            double yDown = 0;
            double yUp = 0;

            List<XDBBoundLine> currentGroup = LineGrouping.FindNearestGroup(item.Position, groupedLines);
            Pair<double, double> pairY = LineGrouping.GetMinMaxFromGroup(currentGroup);
            yUp = pairY.First;
            yDown = pairY.Second;
            Pair<double, double> pairX = LineGrouping.GetMinMaxXFromGroup(currentGroup);
            double dGroupLeft = pairX.First;
            double dGroupRight = pairX.Second;

            List<XDBBoundLine> listLineAll_Hori = new List<XDBBoundLine>();
            List<XDBBoundLine> listLineAll_Vertical = new List<XDBBoundLine>();
            foreach (var x in currentGroup)
            {   
                if (MathKit.IsLineHorizal(x))
                    listLineAll_Hori.Add(x);               
                else
                    listLineAll_Vertical.Add(x);
            }
            Document doc = Application.DocumentManager.MdiActiveDocument;
            //识别左右区域
            List<DBText> listTextPos = new List<DBText>();
            CommonDeal.CollectTextInRange(dGroupLeft, dGroupRight, yDown, yUp, listTextAll, listTextPos);
            double dblMoveOffset = dGroupRight - dGroupLeft;
            //找到序列的区域
            DBText tTextIndex = CommonDeal.GetNearTextByName(item, listTextPos, "序号", -1);
            if (tTextIndex == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【地下附属建筑控制点坐标表】，没有【序号】文字构件！\n");
                return;
            }
            Point3d ptIndexMin = tTextIndex.Bounds.Value.MinPoint;
            Point3d ptIndexMax = tTextIndex.Bounds.Value.MaxPoint;
            double dblIndex_H = ptIndexMax.Y - ptIndexMin.Y;
            // Data starts a tenth of the index header's height below that header, which keeps the
            // header row out of every column collected below.
            yDown = ptIndexMin.Y - ControlPointNameYTol * dblIndex_H;
            List<DBText> listTextFind1 = new List<DBText>();
            //找到序列的左右，在左右指定范围内收集的数据+位置
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextIndex, ref dLeft, ref dRgiht, dblMoveOffset))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【序号】，无法计算出起点的左右边界！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextFind1);
            if (listTextFind1.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【序号】所在列的数据为空！\n");
                return;
            }
            //找到名字的区域
            List<DBText> listTextFind2 = new List<DBText>();
            DBText tTextName = CommonDeal.GetNearTextByName(item, listTextPos, "项目", -1);
            if (tTextName == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【grid1】，没有【序号】文字构件！\n");
                return;
            }
            //找到序列的左右，在左右指定范围内收集的数据+位置
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextName, ref dLeft, ref dRgiht, dblMoveOffset))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【项目】，无法计算出起点的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextFind2);
            if (listTextFind2.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【项目】所在列的数据为空！\n");
                return;
            }
            //找到描述的区域
            List<DBText> listTextFind3 = new List<DBText>();
            DBText tTextName2 = CommonDeal.GetNearTextByName(item, listTextPos, "描述", -1);
            if (tTextName2 == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【grid1】，没有【描述】文字构件！\n");
                return;
            }
            //找到序列的左右，在左右指定范围内收集的数据+位置
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextName2, ref dLeft, ref dRgiht, dblMoveOffset))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【描述】，无法计算出起点的左右边界！\n");
                return;
            }

            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listTextFind3);
            if (listTextFind3.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【描述】所在列的数据为空！\n");
                return;
            }


            List<double> listAllPointX = new List<double>();
            List<double> listAllPointY = new List<double>();
            foreach (var name in listTextFind1)
            {
                /*
                    定义查找框的4个点
                */
                Point3d conventLDPoint = name.Bounds.Value.MinPoint;
                Point3d conventRHPoint = name.Bounds.Value.MaxPoint;
                // This value is the text's height. The band starts as the text box grown by 0.8 of
                // that height on both sides and may be refined from frame lines within five
                // heights. Example: height 2.5 gives a band from min − 2 to max + 2 and a search
                // distance of 12.5.
                double dblName_W = conventRHPoint.Y - conventLDPoint.Y;
                double dblName_YDown = conventLDPoint.Y - dblName_W * 0.8;
                double dblName_YUp = conventRHPoint.Y + dblName_W * 0.8;
                bool yResult = CommonDeal.GetUpDownRange(listLineAll_Vertical, name, ref dblName_YUp, ref dblName_YDown, dblName_W*5);

                if (!yResult)
                {
                    Document new_doc = Application.DocumentManager.MdiActiveDocument;
                    new_doc.Editor.WriteMessage("表格1的序号" + name.TextString + "无法计算出上下交点！\n");
                    continue;
                }
                // Reads the "项目" cell inside the row band; the second call also reports through
                // location0 where the description cell was found.
                String sNumber0 = CommonDeal.Collect_CellInfo(dblName_YDown, dblName_YUp, listTextFind2);
                Point3d location0=new Point3d();
                String sNumber1 =CommonDeal.Collect_CellInfo(dblName_YDown, dblName_YUp, listTextFind3, ref location0);
                   
                listUnderStationAttatch_MainInfo.Add(new CCoutInfo { index = listUnderStationAttatch_MainInfo.Count + 1, name = sNumber0, content = sNumber1});
                listAllPointX.Add(name.Position.X);
                listAllPointX.Add(location0.X);
                listAllPointY.Add(name.Position.Y);
                listAllPointY.Add(location0.Y);
            }
            // After sorting, the first and last X and Y values bound the extent. Example: X values
            // 10, 50, 12 and 52 sort to 10, 12, 50, 52, giving a centre X of (10 + 52) / 2 = 31.
            listAllPointX.Sort();
            listAllPointY.Sort();
            if (listAllPointX.Count > 0 && listAllPointY.Count > 0)
            {
                // All entries in the main table share this single centre point as their location.
                Point3d ptCenter = new Point3d((listAllPointX.First() + listAllPointX.Last()) * 0.5, (listAllPointY.First() + listAllPointY.Last()) * 0.5, 0);
                foreach (var num in listUnderStationAttatch_MainInfo)
                {
                    num.location = (MathKit.Trans2XYZPoint(ptCenter));

                }
            }

        }
        /// <summary>
        /// Trims the text and removes spaces, so "序 号" counts; blank text is never an index header.
        /// </summary>
        private static bool IsControlPointIndexHeaderCellText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            string norm = text.Trim().Replace(" ", "");
            return norm == "序号" || norm == "编号";
        }

        // 帮助方法：获取关键单元格
        private static DBText GetControlPointIndexColumnHeader(DBText tableTitle, List<DBText> listTextPos)
        {
            // 兼容处理：优先找“序号”，如果没找到，就找“编号”
            DBText indexHeader = CommonDeal.GetNearTextByName(tableTitle, listTextPos, "序号", -1);
            if (indexHeader == null)
            {
                indexHeader = CommonDeal.GetNearTextByName(tableTitle, listTextPos, "编号", -1);
            }

            return indexHeader; // 如果都没找到，返回 null
        }
        /// <summary>
        /// Accepts any text that contains "X坐标" once trimmed and stripped of spaces; for example "X
        /// 坐标(m)" becomes "X坐标(m)" and qualifies. A null text counts as empty.
        /// </summary>
        private static bool IsControlPointXHeaderText(string text)
        {
            string norm = (text ?? "").Trim().Replace(" ", "");
            return norm == "X坐标" || norm.Contains("X坐标");
        }

        private static bool IsControlPointYHeaderText(string text)
        {
            string norm = (text ?? "").Trim().Replace(" ", "");
            return norm == "Y坐标" || norm.Contains("Y坐标");
        }
        /// <summary>
        /// Compares the vertical centre of the text box with headerY, not the insertion point;
        /// texts without bounds are never in the header row.
        /// </summary>
        private static bool IsControlPointTopHeaderRowY(DBText t, double headerY, double headerTol)
        {
            if (t == null || !t.Bounds.HasValue)
            {
                return false;
            }
            double yc = 0.5 * (t.Bounds.Value.MinPoint.Y + t.Bounds.Value.MaxPoint.Y);
            return Math.Abs(yc - headerY) <= headerTol;
        }
        /// <summary>
        /// Sorts header-row texts into index, X and Y lists, orders each list left to right and
        /// pairs them by rank, so the k-th index header goes with the k-th X and Y headers.
        /// </summary>
        private static List<ControlPointColumnBlock> BuildControlPointColumnBlocks(
            List<DBText> listTextPos,
            double headerY,
            double headerTol)
        {
            List<DBText> idxList = new List<DBText>();
            List<DBText> xList = new List<DBText>();
            List<DBText> yList = new List<DBText>();

            foreach (DBText t in listTextPos)
            {
                if (!IsControlPointTopHeaderRowY(t, headerY, headerTol))
                {
                    continue;
                }
                string s = (t.TextString ?? "").Trim().Replace(" ", "");
                if (IsControlPointIndexHeaderCellText(s))
                {
                    idxList.Add(t);
                }
                else if (IsControlPointXHeaderText(s))
                {
                    xList.Add(t);
                }
                else if (IsControlPointYHeaderText(s))
                {
                    yList.Add(t);
                }
            }

            idxList.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));
            xList.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));
            yList.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));

            List<ControlPointColumnBlock> listBlocks = new List<ControlPointColumnBlock>();
            // The number of blocks is the smallest of the three counts. Example: two table copies
            // side by side with two index, two X and only one Y header found give one block, built
            // from the leftmost header of each kind.
            int n = Math.Min(idxList.Count, Math.Min(xList.Count, yList.Count));
            for (int i = 0; i < n; i++)
            {
                listBlocks.Add(new ControlPointColumnBlock
                {
                    IndexHeader = idxList[i],
                    XHeader = xList[i],
                    YHeader = yList[i]
                });
            }
            return listBlocks;
        }
        /// <summary>
        /// Clears listCol first, so a failed call leaves it empty. The column's side edges come
        /// from the supplied lines around colHeader within dblMoveOffset, and the texts of that
        /// column between dYUp and dYDown are gathered. Returns true when at least one text was
        /// found.
        /// </summary>
        private static bool CollectControlPointColumnTexts(
            DBText colHeader,
            List<XDBBoundLine> listLineAll_Vertical,
            double dYUp,
            double dYDown,
            List<DBText> listTextPos,
            double dblMoveOffset,
            List<DBText> listCol)
        {
            listCol.Clear();
            if (colHeader == null)
            {
                return false;
            }
            double dLeft = 0;
            double dRight = 0;
            if (!CommonDeal.GetLeftRightRange(listLineAll_Vertical, colHeader, ref dLeft, ref dRight, dblMoveOffset))
            {
                return false;
            }
            CommonDeal.CollectTextInRange(dLeft, dRight, dYUp, dYDown, listTextPos, listCol);
            return listCol.Count > 0;
        }
        /// <summary>
        /// Splits a point number into prefix, major and minor parts. With a dash, the text after
        /// the first dash is the minor number, and the text before it is split at its first digit
        /// into prefix and major. Example: "A12-3" gives prefix "A", major 12 and minor 3; "7"
        /// gives major 7. Parts that fail to parse stay 0, so "12-" has minor 0.
        /// </summary>
        private static void ParseControlPointNumKey(string num, out string prefix, out int major, out int minor)
        {
            prefix = "";
            major = 0;
            minor = 0;
            num = (num ?? "").Trim();
            if (num.Length == 0)
            {
                return;
            }
            int dash = num.IndexOf('-');
            if (dash < 0)
            {
                int.TryParse(num, out major);
                return;
            }
            string a = num.Substring(0, dash);
            string b = num.Substring(dash + 1);
            int.TryParse(b, out minor);
            int i = 0;
            while (i < a.Length && !char.IsDigit(a[i]))
            {
                i++;
            }
            prefix = a.Substring(0, i);
            if (i < a.Length)
            {
                int.TryParse(a.Substring(i), out major);
            }
        }
        /// <summary>
        /// Orders by prefix (ordinal, case-insensitive), then by major, then by minor, so numbers
        /// sort by value: "A2-10" comes before "A10-1" because 2 &lt; 10, whereas plain string
        /// order would put "A10-1" first.
        /// </summary>
        private static int CompareControlPointNum(string numA, string numB)
        {
            string pa;
            int ma, na;
            ParseControlPointNumKey(numA, out pa, out ma, out na);
            string pb;
            int mb, nb;
            ParseControlPointNumKey(numB, out pb, out mb, out nb);
            int c = string.Compare(pa, pb, StringComparison.OrdinalIgnoreCase);
            if (c != 0)
            {
                return c;
            }
            c = ma.CompareTo(mb);
            if (c != 0)
            {
                return c;
            }
            return na.CompareTo(nb);
        }
        /// <summary>
        /// Appends one row per index text. A separator is a null text or a header word such as 序号,
        /// 名称, X坐标 or Y坐标. When one sits after the first position, the column is split into
        /// segments at each separator: each segment starts with an empty carried group name,
        /// advances idxGroup and builds rows with X and Y swapped. Otherwise a single pass reads
        /// all rows unswapped and advances idxGroup once. Rows go to targetList when one is given,
        /// else to the point collection.
        /// </summary>
        private void AppendControlPointRowsFromColumns(
            ref int idxGroup,
            List<DBText> listTextFind,
            List<DBText> listTextFindXPos,
            List<DBText> listTextFindYPos,
            List<XDBBoundLine> listLineAll_Hori,
            List<CTextMinMaxInfo> listAllNameInfo,
            ref string carryGroupName,
            List<CPointInfo> targetList = null)
        {
            if (listTextFind == null || listTextFindXPos == null || listTextFindYPos == null)
            {
                return;
            }
            if (listTextFind.Count == 0)
            {
                return;
            }
            // Holds the position of the last separator. A separator only at position 0 leaves it
            // at 0, so such a column takes the single-pass branch, where
            // ShouldSkipControlPointDataRow drops the header row.
            int cntOrigSepPreParse = -1;
            List<int> sepIndices = new List<int>();
            for (int i = 0; i < listTextFind.Count; i++)
            {
                if (IsControlPointIndexSeparator(listTextFind[i]))
                {
                    cntOrigSepPreParse = i;
                    sepIndices.Add(i);
                }
            }
            // hasSep is passed on as swapXYModel, so segmented columns use the Y cell as the first
            // model coordinate and the X cell as the second.
            bool hasSep = cntOrigSepPreParse > 0;
            if (cntOrigSepPreParse > 0)
            {
                int segmentStart = 0;
                string sGroupName = "";
                for (int sep = 0; sep < sepIndices.Count; sep++)
                {
                    int sepIdx = sepIndices[sep];
                    // Resetting at the start of each segment keeps one segment's group name from
                    // carrying into the next; sGroupName, by contrast, is shared across segments.
                    carryGroupName = "";
                    for (int i = segmentStart; i < sepIdx; i++)
                    {
                        if (!TryAppendOneControlPointRow(
                                listTextFind, listTextFindXPos, listTextFindYPos,
                                listLineAll_Hori, listAllNameInfo, ref carryGroupName,
                                ref sGroupName, i, hasSep, targetList))
                        {
                            continue;
                        }
                    }
                    idxGroup++;
                    segmentStart = sepIdx + 1;
                }
                // The rows after the last separator form a final segment, which counts as one more
                // group.
                carryGroupName = "";
                for (int i = segmentStart; i < listTextFind.Count; i++)
                {
                    if (!TryAppendOneControlPointRow(
                            listTextFind, listTextFindXPos, listTextFindYPos,
                            listLineAll_Hori, listAllNameInfo, ref carryGroupName,
                            ref sGroupName, i, hasSep, targetList))
                    {
                        continue;
                    }
                }
                idxGroup++;
                return;
            }
            string sGroupNameSingle = "";
            carryGroupName = "";
            for (int i = 0; i < listTextFind.Count; i++)
            {
                if (!TryAppendOneControlPointRow(
                        listTextFind, listTextFindXPos, listTextFindYPos,
                        listLineAll_Hori, listAllNameInfo, ref carryGroupName,
                        ref sGroupNameSingle, i, false, targetList))
                {
                    continue;
                }
            }
            idxGroup++;
        }

        /// <summary>
        /// Builds a row band around the index text, reads the X and Y cells inside it, skips
        /// separators, header words and non-numeric coordinates, resolves the group name by Y
        /// overlap and converts the coordinates to a layout location. Returns true only when a
        /// point was added; any exception while building or storing the point is caught and
        /// returned as false.
        /// </summary>
        private bool TryAppendOneControlPointRow(
            List<DBText> listTextFind,
            List<DBText> listTextFindXPos,
            List<DBText> listTextFindYPos,
            List<XDBBoundLine> listLineAll_Hori,
            List<CTextMinMaxInfo> listAllNameInfo,
            ref string carryGroupName,
            ref string sGroupName,
            int i,
            bool swapXYModel,
            List<CPointInfo> targetList)
        {
            if (i >= listTextFind.Count)
                return false;

            DBText itemIndex = listTextFind[i];

            Point3d conventLDPoint = itemIndex.Bounds.Value.MinPoint;
            Point3d conventRHPoint = itemIndex.Bounds.Value.MaxPoint;
            double dblName_W = conventRHPoint.Y - conventLDPoint.Y;
            double dblName_YDown = conventLDPoint.Y - dblName_W * 0.8;
            double dblName_YUp = conventRHPoint.Y + dblName_W * 0.8;
            // The band starts as the text box grown by 0.8 of its height on each side and may be
            // replaced using the supplied lines within five heights. If no band is found, the
            // command line gets a message and the row is skipped.
            bool yResult = CommonDeal.GetUpDownRange(listLineAll_Hori, itemIndex, ref dblName_YUp, ref dblName_YDown, dblName_W * 5);
            if (!yResult)
            {
                Document new_doc = Application.DocumentManager.MdiActiveDocument;
                new_doc.Editor.WriteMessage("坐标表的" + itemIndex.TextString + "无法计算出上下交点！\n");
                return false;
            }
            string stextxx = CommonDeal.Collect_CellInfo(dblName_YDown, dblName_YUp, listTextFindXPos);
            string stextyy = CommonDeal.Collect_CellInfo(dblName_YDown, dblName_YUp, listTextFindYPos);
            // Checked before the group name is resolved, so separator and header rows leave
            // carryGroupName unchanged.
            if (ShouldSkipControlPointDataRow(itemIndex, stextxx, stextyy))
            {
                return false;
            }
            // The group name is resolved before the location, so carryGroupName advances even when
            // the coordinates later fail to convert.
            sGroupName = ResolveControlPointGroupName(dblName_YDown, dblName_YUp, listAllNameInfo, ref carryGroupName);

            try
            {
                XYZPoint location = ResolveControlPointLocation(itemIndex, swapXYModel, stextxx, stextyy);
                if (location == null)
                {
                    return false;
                }

                CPointInfo info = new CPointInfo
                {
                    Num = itemIndex.TextString,
                    Name = sGroupName,
                    XPos = stextxx,
                    YPos = stextyy,
                    location = location
                };
                if (targetList != null)
                    targetList.Add(info);
                else
                    listUnderStationAttatch_PointInfo.Add(info);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private XYZPoint ResolveControlPointLocation(DBText itemIndex, bool swapXYModel, string stextxx, string stextyy)
        {
            try
            {
                Point3d ptModel = swapXYModel
                    ? new Point3d(Convert.ToDouble(stextyy), Convert.ToDouble(stextxx), 0)
                    : new Point3d(Convert.ToDouble(stextxx), Convert.ToDouble(stextyy), 0);
                return TransModelPointToLayoutLocation(ptModel);
            }
            catch (System.Exception)
            {
                if (itemIndex == null)
                {
                    return null;
                }
                return TransModelPointToLayoutLocation(itemIndex.Position);
            }
        }

        /// <summary>
        /// Maps a model point into the layout through m_vp, drops Z, applies tran2dcs and wraps the
        /// result. m_vp must already be set, which Button_Click does before collecting.
        /// </summary>
        private XYZPoint TransModelPointToLayoutLocation(Point3d ptModel)
        {
            Point3d layoutPos = CommonDeal.TransToLayout_3d(m_vp, ptModel);
            layoutPos = TransModelSpacePoint.tran2dcs(new Point3d(layoutPos.X, layoutPos.Y, 0));
            return MathKit.Trans2XYZPoint(layoutPos);
        }

        /// <summary>
        /// A null text counts as a separator, as does any header word after trimming and removing
        /// spaces.
        /// </summary>
        private static bool IsControlPointIndexSeparator(DBText itemIndex)
        {
            if (itemIndex == null)
            {
                return true;
            }
            string head = (itemIndex.TextString ?? "").Trim().Replace(" ", "");
            if (IsControlPointIndexHeaderCellText(head))
                return true;
            return head == "名称" || head == "X坐标" || head == "Y坐标";
        }

        /// <summary>
        /// Unlike the separator test, blank text also counts as a header label here, so an empty X
        /// or Y cell causes its row to be skipped.
        /// </summary>
        private static bool IsControlPointTableHeaderLabel(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            string n = text.Trim().Replace(" ", "");
            if (IsControlPointIndexHeaderCellText(n))
                return true;
            return n == "名称" || n == "X坐标" || n == "Y坐标";
        }

        /// <summary>
        /// A row is kept only if its index text is not a separator and both coordinate strings are
        /// non-blank, are not header words and parse as doubles.
        /// </summary>
        private static bool ShouldSkipControlPointDataRow(DBText itemIndex, string stextxx, string stextyy)
        {
            if (IsControlPointIndexSeparator(itemIndex))
            {
                return true;
            }
            if (IsControlPointTableHeaderLabel(stextxx) || IsControlPointTableHeaderLabel(stextyy))
            {
                return true;
            }
            double _;
            return !double.TryParse(stextxx?.Trim(), out _) || !double.TryParse(stextyy?.Trim(), out _);
        }

        /// <summary>两带 Y 区间在容差扩展下是否有交。</summary>
        private static bool ControlPointRowOverlapsYRange(double rowYMin, double rowYMax, double nameYMin, double nameYMax)
        {
            // The intervals overlap when each reaches the other within ControlPointNameYTol.
            // Example with a tolerance of 0.1: row 10..14 and name band 14.05..20 overlap, because
            // 14 ≥ 13.95.
            return rowYMax >= nameYMin - ControlPointNameYTol && rowYMin <= nameYMax + ControlPointNameYTol;
        }

        /// <summary>
        /// Can be negative when two bands only meet within the tolerance, which then lowers that
        /// candidate's score.
        /// </summary>
        private static double ControlPointYRangeOverlap(double rowYMin, double rowYMax, double nameYMin, double nameYMax)
        {
            return Math.Min(rowYMax, nameYMax) - Math.Max(rowYMin, nameYMin);
        }

        /// <summary>组名按 Y 匹配：多组则取与行带重叠的组，同重叠下取 Y 区间最细的组；都不重叠则沿用上一行组名。</summary>
        private static string ResolveControlPointGroupName(
            double rowYMin,
            double rowYMax,
            List<CTextMinMaxInfo> listAllNameInfo,
            ref string carryGroupName)
        {
            // Scores each overlapping name band: 1e6 if the row's centre falls inside it (within
            // the tolerance), plus 1000 × overlap length, minus the band's height. Containment
            // therefore beats overlap, and overlap beats a narrow band. Example: a row 10..14 has
            // centre 12; band 8..16 scores 1e6 + 4000 − 8 and band 13..30 scores 1000 − 17, so
            // 8..16 wins. The winner becomes the carried name; with no winner, the previous row's
            // name is reused.
            if (listAllNameInfo == null || listAllNameInfo.Count == 0)
            {
                return carryGroupName ?? "";
            }
            double y = 0.5 * (rowYMin + rowYMax);
            CTextMinMaxInfo best = null;
            double bestScore = double.NegativeInfinity;
            foreach (CTextMinMaxInfo item in listAllNameInfo)
            {
                if (IsControlPointTableHeaderLabel(item.TextString))
                {
                    continue;
                }
                if (!ControlPointRowOverlapsYRange(rowYMin, rowYMax, item.dMinPoint, item.dMaxPoint))
                {
                    continue;
                }
                double ov = ControlPointYRangeOverlap(rowYMin, rowYMax, item.dMinPoint, item.dMaxPoint);
                double h = item.dMaxPoint - item.dMinPoint;
                bool center = (y <= item.dMaxPoint + ControlPointNameYTol && y >= item.dMinPoint - ControlPointNameYTol);
                double score = (center ? 1e6 : 0.0) + ov * 1000.0 - h;
                if (score > bestScore)
                {
                    bestScore = score;
                    best = item;
                }
            }
            if (best != null)
            {
                carryGroupName = (best.TextString ?? "").Trim();
                return carryGroupName;
            }
            return carryGroupName ?? "";
        }

        /// <summary>由 MText 生成分组名及其 Y 范围，无 CAD Bounds 时按位置占位。</summary>
        private static List<CTextMinMaxInfo> BuildControlPointMTextNameInfos(
            List<MText> listMText,
            List<XDBBoundLine> listLineAll_Hori)
        {
            // For each MText, the box centre seeds a band search among lines within 50 heights;
            // without bounds, the insertion point and a height of 1 are used instead. If the
            // search fails, the MText's own box becomes the band, and an MText with neither is
            // skipped. Contents are cleaned and paragraph breaks removed, and blank results are
            // dropped.
            List<CTextMinMaxInfo> listRes = new List<CTextMinMaxInfo>();
            if (listMText == null || listMText.Count == 0)
            {
                return listRes;
            }
            foreach (MText mt in listMText)
            {
                Point3d pos = mt.Location;
                double charH = 1.0;
                if (mt.Bounds.HasValue)
                {
                    Point3d a = mt.Bounds.Value.MinPoint;
                    Point3d b = mt.Bounds.Value.MaxPoint;
                    pos = new Point3d(0.5 * (a.X + b.X), 0.5 * (a.Y + b.Y), 0);
                    // The height is at least 1, so even a tiny MText searches at least 50 units.
                    charH = Math.Max(b.Y - a.Y, 1.0);
                }
                double yUp = 0, yDown = 0;
                if (!CommonDeal.GetUpDownRangeByPosition(listLineAll_Hori, pos, ref yUp, ref yDown, charH * 50.0))
                {
                    if (!mt.Bounds.HasValue)
                    {
                        continue;
                    }
                    yDown = mt.Bounds.Value.MinPoint.Y;
                    yUp = mt.Bounds.Value.MaxPoint.Y;
                }
                string clean = CommonDeal.ExtractValidInfo(mt.Contents);
                clean = (clean ?? "").Replace("\\P", "").Trim();
                if (string.IsNullOrWhiteSpace(clean))
                {
                    continue;
                }
                listRes.Add(new CTextMinMaxInfo
                {
                    TextString = clean,
                    Position = pos,
                    dMaxPoint = yUp,
                    dMinPoint = yDown
                });
            }
            return listRes;
        }

        /// <summary>
        /// Joins the DBText and MText name bands and sorts them top to bottom by position. Each
        /// band's bottom is raised to the next lower band's top where the two overlap, so one row
        /// cannot fall into two neighbouring bands. The CTextMinMaxInfo objects are changed in
        /// place.
        /// </summary>
        private static List<CTextMinMaxInfo> MergeControlPointNameInfos(List<CTextMinMaxInfo> listDbNameInfo, List<CTextMinMaxInfo> listMTextNameInfo)
        {
            List<CTextMinMaxInfo> listRes = new List<CTextMinMaxInfo>();
            if (listDbNameInfo != null)
            {
                listRes.AddRange(listDbNameInfo);
            }
            if (listMTextNameInfo != null)
            {
                listRes.AddRange(listMTextNameInfo);
            }
            if (listRes.Count < 2)
            {
                return listRes;
            }
            listRes.Sort((a, b) => -a.Position.Y.CompareTo(b.Position.Y));
            for (int i = 0; i < listRes.Count - 1; i++)
            {
                double ytarger = listRes[i + 1].dMaxPoint;
                // Example: an upper band 20..30 above a band whose top is 25 becomes 25..30.
                if (listRes[i].dMinPoint < ytarger)
                {
                    listRes[i].dMinPoint = ytarger;
                }
            }
            return listRes;
        }

        /// <summary>
        /// 搜集指定坐标表中的数据
        ///   只要有满足“地下附属建筑控制点坐标表”的table名称，就进行搜集。
        /// </summary>
        /// <param name="DBTextOjb">table名称对应的CAD对象</param>
        public void GetPostionInfo_common(ref int idxGroup, DBText DBTextOjb, List<DBText> listTextAll, List<MText> listMText)
        {
            // Reads one control point table in five steps: find the frame nearest the title,
            // restrict texts to it, find the name and index headers, build group-name bands from
            // the name column, then read each index/X/Y header triple on the header row into point
            // rows.
            double dLeft = 0;
            double dRgiht = 0;
            double yDown = 0;
            double yUp = 0;
            Document doc = Application.DocumentManager.MdiActiveDocument;

            // The frame is the line group nearest the title; its Y and X bounds set the initial
            // data area and the text filter for this table.
            List<XDBBoundLine> currentGroup = LineGrouping.FindNearestGroup(DBTextOjb.Position, groupedLines);
            Pair<double, double> pairY = LineGrouping.GetMinMaxFromGroup(currentGroup);
            yUp = pairY.First;
            yDown = pairY.Second;
            Pair<double, double> pairX = LineGrouping.GetMinMaxXFromGroup(currentGroup);
            double dGroupLeft = pairX.First;
            double dGroupRight = pairX.Second;
            //识别左右区域
            List<DBText> listTextPos = new List<DBText>();
            CommonDeal.CollectTextInRange(dGroupLeft, dGroupRight, yDown, yUp, listTextAll, listTextPos);
            List<XDBBoundLine> listLineAll_Hori = new List<XDBBoundLine>();
            List<XDBBoundLine> listLineAll_Vertical = new List<XDBBoundLine>(); 
            foreach (var x in currentGroup)
            {
                if (MathKit.IsLineHorizal(x))
                    listLineAll_Hori.Add(x);
                else
                    listLineAll_Vertical.Add(x);
            }
            double dblMoveOffset = dGroupRight - dGroupLeft;
            //找到标题
            DBText item = DBTextOjb;
            DBText tTextName = CommonDeal.GetNearTextByName(item, listTextPos, "名称", -1);
            if (tTextName == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【" + item.TextString + "】，没有【名称】文字构件！\n");
                return;
            }
            //找到序列的区域
            DBText tTextIndex = GetControlPointIndexColumnHeader(item, listTextPos);
            if (tTextIndex == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【" + item.TextString + "】，没有【序号】或【编号】列头文字构件！\n");
                return;
            }
            Point3d conventLDPoint3 = tTextIndex.Bounds.Value.MinPoint;
            Point3d conventRHPoint3 = tTextIndex.Bounds.Value.MaxPoint;
            double dblIndex_W = conventRHPoint3.Y - conventLDPoint3.Y;
            // The data area starts a tenth of the index header's height below that header; yDown
            // and yUp then bound every column read in this table.
            yDown = conventLDPoint3.Y - ControlPointNameYTol * dblIndex_W;
            if (!CommonDeal.GetLeftRightRange(listLineAll_Hori, tTextName, ref dLeft, ref dRgiht, dblMoveOffset))
                return;
            //找到MText区域
            List<MText> listMTextIndex = new List<MText>();
            CommonDeal.CollectMTextInRange(dLeft, dRgiht, yDown, yUp, listMText, listMTextIndex);
            List<DBText> listDBTextIndex = new List<DBText>();
            CommonDeal.CollectTextInRange(dLeft, dRgiht, yDown, yUp, listTextPos, listDBTextIndex);
            // -> TEXT 中包括了表头等数据，剔除这些数据
            listDBTextIndex.RemoveAll(t => IsControlPointTableHeaderLabel(t.TextString));

            List<CTextMinMaxInfo> listAllNameInfo;
            CommonDeal2.GetTextInfos(listDBTextIndex, listLineAll_Vertical, out listAllNameInfo);
            List<CTextMinMaxInfo> listAllNameInfo_MText = BuildControlPointMTextNameInfos(listMTextIndex, listLineAll_Vertical);
            listAllNameInfo = MergeControlPointNameInfos(listAllNameInfo, listAllNameInfo_MText);
            string carryGroupName = "";

            double tableHeaderY = 0.5 * (conventLDPoint3.Y + conventRHPoint3.Y);
            // The header-row tolerance is 1.5 index-header heights, but never less than 0.5 units.
            // Example: height 3 gives 4.5, and height 0.2 gives 0.5.
            double tableHeaderTol = Math.Max(dblIndex_W * 1.5, 0.5);
            List<ControlPointColumnBlock> listBlocks = BuildControlPointColumnBlocks(
                listTextPos, tableHeaderY, tableHeaderTol);
            // If no triple is found on the header row, one block is built from the index header
            // and the "X坐标" and "Y坐标" texts nearest the title.
            if (listBlocks.Count == 0)
            {
                DBText hX = CommonDeal.GetNearTextByName(item, listTextPos, "X坐标", -1);
                DBText hY = CommonDeal.GetNearTextByName(item, listTextPos, "Y坐标", -1);
                if (tTextIndex != null && hX != null && hY != null)
                {
                    listBlocks.Add(new ControlPointColumnBlock
                    {
                        IndexHeader = tTextIndex,
                        XHeader = hX,
                        YHeader = hY
                    });
                }
            }

            bool everAppended = false;
            // With several blocks, their rows are gathered in listBlockMerge and sorted by point
            // number before being appended. A single block writes straight into the point
            // collection, because targetList is then null.
            bool mergeBlocks = listBlocks.Count > 1;
            List<CPointInfo> listBlockMerge = mergeBlocks ? new List<CPointInfo>() : null;
            foreach (ControlPointColumnBlock b in listBlocks)
            {
                List<DBText> listTextFindInfo = new List<DBText>();
                List<DBText> listTextFindInfoXPos = new List<DBText>();
                List<DBText> listTextFindInfoYPos = new List<DBText>();
                // Column edges come from the horizontal frame lines, while the row appender
                // receives the other lines for its row bands through its listLineAll_Hori
                // parameter.
                if (!CollectControlPointColumnTexts(b.IndexHeader, listLineAll_Hori, yDown, yUp, listTextPos, dblMoveOffset, listTextFindInfo))
                {
                    continue;
                }
                if (!CollectControlPointColumnTexts(b.XHeader, listLineAll_Hori, yDown, yUp, listTextPos, dblMoveOffset, listTextFindInfoXPos))
                {
                    continue;
                }
                if (!CollectControlPointColumnTexts(b.YHeader, listLineAll_Hori, yDown, yUp, listTextPos, dblMoveOffset, listTextFindInfoYPos))
                {
                    continue;
                }
                AppendControlPointRowsFromColumns(
                    ref idxGroup, listTextFindInfo, listTextFindInfoXPos, listTextFindInfoYPos,
                    listLineAll_Vertical, listAllNameInfo,
                    ref carryGroupName, listBlockMerge);
                // Set once all three columns yield texts, even if every row is skipped later, so
                // the message below appears only when no block had data in all three columns.
                everAppended = true;
            }

            if (mergeBlocks && listBlockMerge != null && listBlockMerge.Count > 0)
            {
                // Sorting by CompareControlPointNum interleaves the rows of side-by-side blocks
                // back into point-number order.
                listBlockMerge.Sort((a, b) => CompareControlPointNum(a.Num, b.Num));
                foreach (CPointInfo p in listBlockMerge)
                {
                    listUnderStationAttatch_PointInfo.Add(p);
                }
            }
            if (!everAppended)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【" + item.TextString + "】，未搜集到有效的【序号/编号】与坐标列数据！\n");
                return;
            }
        }
        /// <summary>
        /// 搜集指定坐标表中的数据
        ///   只要有满足“地下附属建筑控制点坐标表”的table名称，就进行搜集。
        /// </summary>

        public void GetPostionInfo()
        {
            // Loads all texts in the current layout window and all MText, highest first, then
            // reads every text whose string equals one of the three control point table titles.
            String layout = "*";
            String slayer_MText = "*";

            List<DBText> listTextAll = CommonDeal.GetTextCommonByWindow(layout, LayoutManager.Current.CurrentLayout);
            List<MText> listMText = CommonDeal.GetMText(slayer_MText, "");
            listMText.Sort((x, y) => -x.Location.Y.CompareTo(y.Location.Y));
            Document doc = Application.DocumentManager.MdiActiveDocument;
            //遍历所有的表格
            //找到文字：地下附属建筑控制点坐标表；地上附属建筑控制点坐标表；地面永久占地范围控制点坐标表
            List<DBText> listTable = listTextAll.FindAll(s =>
            {
                // Titles must match exactly; a title with extra spaces or characters is not read.
                bool result = (s.TextString == "地下附属建筑控制点坐标表" ||
                s.TextString == "地上附属建筑控制点坐标表" ||
                s.TextString == "地面永久占地范围控制点坐标表");
                return result;
            });
            if (listTable.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：没有单元格表头文字：【地下附属建筑控制点坐标表】、【地上附属建筑控制点坐标表】、【地面永久占地范围控制点坐标表】！\n");
                return;
            }
            // Starts at 1 and is shared by all tables, so group numbering continues from one table
            // to the next.
            int idxGroupAA = 1;
            foreach (DBText item in listTable)
            {
                GetPostionInfo_common(ref idxGroupAA, item, listTextAll, listMText);
            }
        }
        /// <summary>
        /// 获取text下方相交的构件
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft=0, double dblRight=0)
        {
            // Walks downward from textNum in steps of 1.2 text heights. Each step's probe is the
            // diagonal of a strip as wide as the text plus dblLeft and dblRight. Another text is
            // hit when its own box diagonal crosses that diagonal or, failing that, the strip's
            // top edge. The walk stops after four steps in a row without a hit, or after 9999
            // steps.
            Point3d LeftBottomL = textNum.Bounds.Value.MinPoint;
            Point3d RightTopL = textNum.Bounds.Value.MaxPoint;
            double dblMoveY = (RightTopL.Y - LeftBottomL.Y) * 1.2;

            RightTopL = new Point3d(RightTopL.X + dblRight, LeftBottomL.Y, 0);
            // Despite the names, this start point carries the text's top Y and the other point its
            // bottom Y, so the probe runs from the upper left to the lower right of the text box
            // before being shifted down.
            LeftBottomL = new Point3d(LeftBottomL.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);

            List<DBText> listFindRes = new List<DBText>();
            int index = 0;

            // -> 区间大小
            for (int i0 = 1; i0 < 10000; i0++)
            {
                LeftBottomL = LeftBottomL - Vector3d.YAxis * (dblMoveY);
                RightTopL = RightTopL - Vector3d.YAxis * (dblMoveY);
                // -> 新建一条线
                XDBBoundLine tLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(LeftBottomL, RightTopL);
                index++;
                int n = 0;
                foreach (var item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;
                    //处理横线
                    {
                        //识别文字是不是超横线的相交问题，进来的是一个文字构件
                        Point3d LeftBottom = item.Bounds.Value.MinPoint;
                        Point3d RightTop = item.Bounds.Value.MaxPoint;
                        LeftBottom = new Point3d(LeftBottom.X, LeftBottom.Y, 0);
                        RightTop = new Point3d(RightTop.X, RightTop.Y, 0);

                        XDBBoundLine tLine2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(LeftBottom, RightTop);
                        XDBXYZ xyz = new XDBXYZ();
                        bool ret = CGeo.linelineInterPoint(tLine, tLine2, xyz);
                        if (ret)
                        {
                            if (listFindRes.Where(x => x.Handle == item.Handle).FirstOrDefault() == null)
                            {
                                listFindRes.Add(item);
                                n++;
                                index = 0;
                                // The first hit in a step is removed from listTextPos, which
                                // changes the caller's list, and ends that step's scan.
                                listTextPos.RemoveAll(s => s.Handle == item.Handle);
                                break;
                            }
                        }
                        //处理竖线
                        else
                        {
                            {
                                Point3d LL = new Point3d(LeftBottomL.X, RightTopL.Y, 0);
                                Point3d RR = new Point3d(RightTopL.X, RightTopL.Y, 0);

                                XDBBoundLine tLine1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(LL, RR);
                                ret = CGeo.linelineInterPoint(tLine1, tLine2, xyz);
                                if (ret)
                                {
                                    if (listFindRes.Where(x => x.Handle == item.Handle).FirstOrDefault() == null)
                                    {
                                        listFindRes.Add(item);
                                        n++;
                                        index = 0;
                                        listTextPos.RemoveAll(s => s.Handle == item.Handle);
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
                // index counts the steps since the last hit and is reset on each hit, so reaching
                // 4 with no hit this step means four empty steps in a row. Example: with height 2
                // each step is 2.4, so the walk gives up about 9.6 units below the last hit.
                if (n == 0 && index == 4)
                {
                    break;
                }
            }
            return listFindRes;
        }
        /************************************************************************/
        /* 通过标题名称获得                                                     */
        /************************************************************************/
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnDelete = false)
        {
            // 定义每个标题
            Point3d ptCenter = textTile.Position;
            // Among texts that contain sTextName after trimming and removing spaces, and whose
            // insertion point is not above the title's bottom, picks the one nearest the centre of
            // the title box. Returns null when none qualifies, since the distance then keeps its
            // large initial value.
            Point3d leftbottom = textTile.Bounds.Value.MinPoint;
            Point3d rightTop = textTile.Bounds.Value.MaxPoint;
            ptCenter = MathKit.GetMidPoint3d(leftbottom, rightTop);

            int n2 = 0;
            double dis = 999999999;
            //动写最近点
            for (int i = 0; i < listTextPos.Count; i++)
            {
                //获取标题区域内的文字
                string sText = listTextPos[i].TextString;
                sText = sText.Trim();
                sText = sText.Replace(" ", "");
                if (!sText.Contains(sTextName))
                    continue;
                //文字不能大于标题
                if (listTextPos[i].Position.Y > leftbottom.Y)
                    continue;
                double dis2 = listTextPos[i].Position.DistanceTo(ptCenter);
                if (dis2 < dis)
                {
                    dis = dis2;
                    n2 = i;
                }
            }
            //如果距离过大则直接退出
            if (dis > 999999)
                return null;
            DBText textTarger = listTextPos[n2];
            // Removing the found text keeps later lookups from returning it again; for example, a
            // second "地上" lookup then finds the next header.
            if (blnDelete)
                listTextPos.RemoveAt(n2);//删除本身文字构件
            return textTarger;
        }

        /// <summary>
        /// 收集里程
        /// </summary>
        public void Collect_Licheng(Database db)
        {
            // Pairs label texts with their values on the "规划审查_里程及坐标" layer of model space. Seeds
            // are the texts that contain "里程" and those that contain "X", and each seed is paired
            // with the nearest other text on that layer. A seed containing "X" becomes a
            // crossing-point entry whose content joins both strings. Any other seed becomes an
            // entry named by its own text, with the neighbour as content.
            string slayer_DBText = "规划审查_里程及坐标";

            List<DBText> listDBText = CommonDeal.GetTextCommon(slayer_DBText, "MODEL");
            List<DBText> listTextFindXY = listDBText.FindAll(s => { return s.TextString.Contains("里程"); });
            if(listTextFindXY == null) 
                return;
            List<DBText> listDBTextXY = listDBText.FindAll(s => { return s.TextString.Contains("X"); });
            // A text containing both words sits in the seed list twice; each pass removes one
            // occurrence.
            if(listDBTextXY != null)
            {
                listTextFindXY.AddRange(listDBTextXY);
            }

            int x = 0;
            while (x <= 500)
            {
                if (0 == listTextFindXY.Count)
                    break;
                // Seeds are taken from the end of the list, and both texts of a pair leave the
                // pool, so neither is paired again.
                DBText tFindFirst = listTextFindXY.Last();
                //寻站 1.找到最近的距离 2.最近的距离最上或最下方
                DBText tFindLast = tFindFirst;
                double dis2 = -1;
                foreach(var item in listDBText)
                {   
                    if (item.Handle == tFindFirst.Handle)
                        continue;
                    double dis = item.Position.DistanceTo(tFindFirst.Position);
                    if (dis2 < 0)//初始
                    {   
                        dis2 = dis;
                        tFindLast = item;
                    }
                    else
                    {
                        if (dis < dis2)
                        {
                            dis2 = dis;
                            tFindLast = item;
                        }   
                    }
                }
                // Happens only when the seed is the last text left in the pool. The seed is not
                // removed, so the loop ends once x passes 500, or at once if exactly 20 seeds
                // remain.
                if (dis2 < 0)
                {
                    x++;
                    if (listTextFindXY.Count == 20)
                        break;
                    continue;
                }
              
                Point3d point = CommonDeal.TransToLayout_3d(m_vp, tFindFirst.Position);
                if (tFindFirst.TextString.Contains("X"))
                {
                    // Inserting at position 0 puts these entries before the ones from
                    // Collect_Grid1Info; Button_Click rewrites their indices afterwards.
                    listUnderStationAttatch_MainInfo.Insert(0, new CCoutInfo { index = listUnderStationAttatch_MainInfo.Count + 1, name = "左右线路相交点坐标", content = tFindFirst.TextString + "," + tFindLast.TextString , location = (MathKit.Trans2XYZPoint(point))});
                }
                else
                    listUnderStationAttatch_MainInfo.Insert(0, new CCoutInfo { index = listUnderStationAttatch_MainInfo.Count + 1, name = tFindFirst.TextString, content = tFindLast.TextString , location = (MathKit.Trans2XYZPoint(point))});
                listDBText.Remove(tFindLast);
                listDBText.Remove(tFindFirst);
                listTextFindXY.Remove(tFindFirst);
            }
        }    
        /// <summary>
        /// Hides the window for the window selection, resets the four status labels and clears the
        /// collections, then stops if the selection is cancelled. Otherwise it exports the outline
        /// layer to a drawing in the export folder and runs every collector inside one transaction,
        /// Grid1 first because it builds groupedLines. Finally it marks each non-empty collection
        /// as extracted and renumbers the main table from 1.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {   
            this.Hide();
            Color redColor = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(redColor);

            status12.Text = "未提取";
            status12.Foreground = new SolidColorBrush(redColor);

            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(redColor);

            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(redColor);

            sProjectName = projectName.Text;
            ClearData();//清除保存的数据
            
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            //获得输出登图
            if(CommonDeal.GetEntityByWindow() == false)
            {
                this.Show();
                return;
            }  
            else
            {
                try
                {
                    string strOutput = "登图文件.dwg";
                    strOutput = OutputBdbManager.GetExportFolder(BdbProfessionType.e_RailwayAttatch) + strOutput;
                    // An export failure is reported on the command line, and extraction still
                    // continues.
                    CommonDeal.ExportEntityByLayer("规划审查_附属轮廓", strOutput);
                }
                catch (System.Exception ex)
                {
                    doc.Editor.WriteMessage("捕捉到导出登图的异常：" + ex.Message + "\n");
                }
               
                this.Show();
            }
            
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                // The viewport is fetched only once per window; later extractions reuse it.
                if (m_vp == null)
                {
                    m_vp = CommonDeal.GetViewPort(db);
                }
                Collect_Grid1Info();
                Collect_Grid2Info();
                // Exceptions from the control point tables are caught here, so the design and
                // mileage collectors still run.
                try
                {
                    GetPostionInfo();
                }
                catch (System.Exception)
                {
                }
                // interg->搜集设计信息内容
                Collect_DesignInfo();
                //搜集CAD内容
                Collect_Licheng(db);

                transaction.Commit();

            }
            
            Color greenColor = Color.FromRgb(0, 255, 0);
            if (listUnderStationAttatch_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(greenColor);
                // Renumbering is needed because Collect_Licheng inserts at the front with indices
                // taken from the count at insert time.
                int num = 1;
                foreach (var tmp in listUnderStationAttatch_MainInfo)
                    tmp.index = num++;
            }
            if (listUnderStationAttatch_BuildingInfo.Count > 0)
            {
                status12.Text = "提取成功";
                status12.Foreground = new SolidColorBrush(greenColor);
            }
            if (listUnderStationAttatch_PointInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(greenColor);
            }
            if (listUnderStationAttatch_DesignInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(greenColor);
            }
        }
        
        //开始输出
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Checks, in order, that a project name is typed, that the main table has rows and
            // that a plot style is selected, showing a warning and stopping at the first failure.
            // It then rebuilds the shared export data, opens the self-check dialog modally and
            // exports only when the dialog reports IsExport.
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (IsHaveNullDatas())
                return;

            // An empty selection yields an empty string, which blocks the export below.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem?.ToString() ?? "";
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // interg->重新生产文件化表格
            OutputBdbManager.m_totalData = new TotalData();
            // The data object is replaced before InitDataInfo_MainStationAttatch runs, and the
            // project name is set afterwards on the same object that is handed to the dialog.
            OutputBdbManager.InitDataInfo_MainStationAttatch();
            TotalData totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            //在自检窗口进行导出
            SelfCheck_Railway check = SelfCheck_Railway.GetInstance(totalData, true);
            check.WindowState = WindowState.Normal;
            check.ShowDialog();
            if (check.IsExport)
            {
                //开始导出文件到本地路经
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_RailwayAttatch, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
    }
}
