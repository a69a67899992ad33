using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using GeolibAdapter;
using MeldaVel.interactive.input;
using System.Collections.ObjectModel;
using unvell.ReoGrid;

namespace MeldaVel
{
    /// <summary>
    /// FormRangeAttatch.xaml 的交互逻辑
    /// </summary>
    public partial class FormRangeAttatch : Window
    {
        /// <summary>
        /// Captured from the projectName box in both Button_Click and Button_output; Button_output
        /// refuses to export while it is empty and copies it into the fresh TotalData.
        /// </summary>
        public static string sProjectName;
        /// <summary>
        /// Main indicator rows, shown through Grid1. Collect_Grid1Info appends table rows and
        /// Collect_Licheng inserts station and crossing rows at the front, so index values are only
        /// consistent after Button_Click renumbers them. Being static, the contents are shared by
        /// every instance of the window.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listRangeAttatch_MainInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Rows of the building parameter table, filled by Collect_Grid2Info; the constructor binds
        /// no grid to this collection, and the same values are mirrored into the ReoGrid worksheet.
        /// Button_output requires it to be non-empty.
        /// </summary>
        public static ObservableCollection<CRoadInfo> listRangeAttatch_BuildingInfo = new ObservableCollection<CRoadInfo>();
        /// <summary>
        /// Control-point rows from GetPostionInfo_Common, bound to Grid2; Num is either a running
        /// count or the drawing's own index text, depending on which branch produced the row.
        /// </summary>
        public static ObservableCollection<CPointInfo> listRangeAttatch_PointInfo = new ObservableCollection<CPointInfo>();
        /// <summary>
        /// Design-standard rows bound to Grid3 and filled by CommonDeal.Collect_DesignInfo through
        /// a ref argument; this is the one collection Button_output does not require before export.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listRangeAttatch_DesignInfo = new ObservableCollection<CCoutInfo>();

        private void ClearData()
        {
            // Clearing in place instead of assigning new collections keeps the DataContext
            // bindings made in the constructor attached to the same objects.
            listRangeAttatch_MainInfo.Clear();
            listRangeAttatch_BuildingInfo.Clear();
            listRangeAttatch_PointInfo.Clear();
            listRangeAttatch_DesignInfo.Clear();
        }

        // 是否有空白数据
        private bool IsHaveNullDatas()
        {
            // Only three of the four collections are checked, so an empty design-standard list
            // does not block export. The method returns true after showing the warning so
            // Button_output can stop there.
            if (listRangeAttatch_MainInfo.Count == 0 || listRangeAttatch_BuildingInfo.Count == 0 || listRangeAttatch_PointInfo.Count == 0)
            {
                MessageBox.Show("【主要技术参数指标表】、【区间风井建筑主要技术参数指标】、【控制点坐标表】这三个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set by load1 from the control's current sheet; Collect_Grid2Info writes rows into it, so
        /// load1 must have run first, which the constructor ensures.
        /// </summary>
        Worksheet worksheet = null;

        /// <summary>
        /// Stays null until dealCommon runs. Only Collect_Grid1Info calls dealCommon, while
        /// Collect_Grid2Info and GetPostionInfo_Common just read this field, so both depend on
        /// running after Collect_Grid1Info, as Button_Click orders them.
        /// </summary>
        List<List<XDBBoundLine>> groupedLines = null;
        /// <summary>
        /// Paper-space viewport handed to TransToLayout_3d to map model coordinates onto the
        /// layout. Button_Click fetches it only while it is null, so the viewport found on the
        /// first extraction is reused by later clicks on the same window.
        /// </summary>
        Viewport m_vp = null;

        public FormRangeAttatch()
        {
            InitializeComponent();

            // The data grids bind directly to the static collections, so rows appear as the
            // collectors add them; building rows are shown through the worksheet instead.
            Grid1.DataContext = listRangeAttatch_MainInfo;
            Grid2.DataContext = listRangeAttatch_PointInfo;
            Grid3.DataContext = listRangeAttatch_DesignInfo;
            // Runs after binding and empties any rows left in the static collections by an earlier
            // instance of this window.
            ClearData();

            //打印样式
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The COM document object is needed because the plot style table names are read from
            // the ActiveX layout object of the active layout.
            AutoCAD.AcadDocument acDoc = (AutoCAD.AcadDocument)doc.GetAcadDocument();
            string[] stys = acDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = stys;
            // Preselects a default style by text; Button_output later reads SelectedItem, not
            // Text, and refuses to export when no item is selected.
            ComboStyleSheet.Text = "monochrome.ctb";

            // Same sizing rule as MainWindow_Resize: the grid is 10 narrower than the first stack
            // and 17% of the window height, e.g. a window 600 high gives a grid 102 high.
            reoGridControl.Width = stack1.Width - 10;
            reoGridControl.Height = this.Height * 0.17;
            //绑定确认键
            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            //窗口大小变化
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);

            // The header cells are written here, before any extraction fills data rows from row 2
            // downward.
            load1();

            Expander1.IsExpanded = true;
            Expander2.IsExpanded = true;
            Expander3.IsExpanded = true;
            Expander4.IsExpanded = true;
        }

        //主窗口改变大小能改变各种控件
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // While not maximized, every stack follows the window width; when maximized, the block
            // below pins the stacks to 1940 and the grid to 1930, overriding the values just set.
            stack1.Width = this.Width;
            stack12.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;
            reoGridControl.Width = stack1.Width - 10;
            reoGridControl.Height = this.Height * 0.17;
            if (this.WindowState == WindowState.Maximized)
            {
                stack1.Width = 1950 - 10;
                stack12.Width = 1950 - 10;
                stack2.Width = 1950 - 10;
                stack3.Width = 1950 - 10;
                reoGridControl.Width = 1950 - 20;
                reoGridControl.Height = this.Height * 0.17;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Queues a LISP command expression in the active document that cancels any AutoCAD
            // command still running once the window has closed; the flags activate the document
            // and echo the command.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        private void PrintType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void load1()
        {
            // Sheet layout: rows 0 and 1 form a two-level header and data starts at row 2, which
            // is where Collect_Grid2Info begins writing.
            worksheet = reoGridControl.CurrentWorksheet;

            //隐藏页头页尾
            worksheet.SetSettings(WorksheetSettings.View_ShowRowHeader, false);
            worksheet.SetSettings(WorksheetSettings.View_ShowColumnHeader, false);

            //设置单元表格的行列数
            worksheet.SetRows(10);
            // Nine columns: serial, name, floor area, then three pairs of above-ground and
            // below-ground values for scale, floors and height.
            worksheet.SetCols(9);

            //第一行赋值
            worksheet[0, 0] = "序号";//序号   
            worksheet[0, 1] = "名称";
            worksheet[0, 2] = "建筑面积(m2)";

            // Each two-level heading puts the group name in row 0 and its above-ground and
            // below-ground halves in row 1 of the next two columns.
            worksheet[0, 3] = "建设规模(m2)";
            worksheet[1, 3] = "地上";
            worksheet[1, 4] = "地下";

            worksheet[0, 5] = "层数";
            worksheet[1, 5] = "地上";
            worksheet[1, 6] = "地下";

            worksheet[0, 7] = "高度(m)";
            worksheet[1, 7] = "地上";
            worksheet[1, 8] = "地下";

            //合并单元格
            worksheet.MergeRange("A0:A1");
            worksheet.MergeRange("B0:B1");
            worksheet.MergeRange("D0:E0");
            worksheet.MergeRange("F0:G0");
            worksheet.MergeRange("H0:I0");
            //单元格行、列居中对齐
            worksheet.SetRangeStyles("A0:U22", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.HorizontalAlign,
                HAlign = ReoGridHorAlign.Center,
            });//横向
            worksheet.SetRangeStyles("A0:U22", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.VerticalAlign,
                VAlign = ReoGridVerAlign.Middle
            });//纵向

            //设置列宽
            worksheet.SetColumnsWidth(1, 1, 202);
            worksheet.SetColumnsWidth(2, 1, 180);

            //单元格边框
            worksheet.SetRangeStyles("A1:I2", new WorksheetRangeStyle
            {
                Flag = PlainStyleFlag.BackColor,
                BackColor = System.Windows.Media.Color.FromRgb(240, 240, 240)
            });//背景
            // Shading and bold borders mark the two header rows only; data rows keep the default
            // style.
            worksheet.SetRangeBorders("A1:I2", BorderPositions.All, new RangeBorderStyle { Color = System.Windows.Media.Color.FromRgb(220, 220, 220), Style = BorderLineStyle.BoldSolid });//边框
        }

        //Esc键退出快捷
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Escape is the keyboard shortcut for closing the window.
            bool a = e.Key == System.Windows.Input.Key.Escape;
            if (a)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }

        #region common
        /// <summary>
        /// 获取表格中最高建筑的名称及高度
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strListContent"></param>
        /// <param name="sTextLayer"></param>
        /// <param name="sPLineLayer"></param>
        /// <returns></returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // Returns the name and height of the row with the largest height, reading two columns
            // of a drawn table. For each header label in strListContent, a "名称" label fills the
            // name list and any other label fills the height list; both must come from columns
            // with the same rows so that positions line up. As soon as one label cannot be found,
            // two empty strings are returned.
            List<string> strPlace = new List<string>();
            List<string> strHeight = new List<string>();
            foreach (string strTitle in strListContent)
            {
                //找到表格名称
                DBText myTitle = GetTargerText(sTextLayer, strTable, strTitle);
                if (myTitle == null)
                    return new List<string> { "", "" };
                //找到表格左右靠近的线
                List<Curve> listCurvesLR = GetNearrestLine(sPLineLayer, myTitle, 1); 
                // iType 1 gives the horizontal lines just above and below the label as [above,
                // below] despite the LR name, and iType 2 gives the vertical lines to its right
                // and left as [right, left].
                List<Curve> listCurvesUD = GetNearrestLine(sPLineLayer, myTitle, 2); 
                // The polygon runs from two points on the line below the label, under the right
                // and left verticals, down to those verticals' end points; it encloses the column
                // beneath the header only when each vertical's StartPoint is its upper end.
                Point3d ptStart = listCurvesLR[1].GetClosestPointTo(listCurvesUD[0].StartPoint, false);
                Point3d ptEnd = listCurvesLR[1].GetClosestPointTo(listCurvesUD[1].StartPoint, false);

                Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] {
                    ptStart , ptEnd,listCurvesUD[1].EndPoint,listCurvesUD[0].EndPoint
                });
                // Texts come back sorted top to bottom by "Y", so the n-th name and the n-th
                // height belong to the same row.
                if (strTitle == "名称")
                    strPlace = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    strHeight = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
            }

            List<string> listNew = new List<string>(strHeight);
            // Sorting a copy in descending order keeps strHeight in drawing order for the index
            // lookup; double.Parse throws on any non-numeric height. Example: heights
            // ["12.5","30","8"] sort with "30" first, IndexOf gives 1, and the name at position 1
            // is returned. When two rows share the top value, IndexOf picks the upper one.
            listNew.Sort((string a, string b) => double.Parse(b).CompareTo(double.Parse(a)));

            int iSelect = strHeight.IndexOf(listNew[0]);
            List<string> strList = new List<string> { strPlace[iSelect], strHeight[iSelect] };
            return strList;
        }

        /// <summary>
        /// Reads the value to the right of a label in a drawn table: it finds the label nearest
        /// strTable's title text, takes the horizontal lines directly above and below it, and
        /// selects the texts inside the band between them. Returns an empty string when the label
        /// is missing or is the last text in the band.
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            DBText myTitle = GetTargerText(sTextLayer, strTable, strContent);
            if (myTitle == null)
                return "";
            //找右侧线
            List<Curve> listCurves = GetNearrestLine(sPLineLayer, myTitle, 1);
            //找表右端点
            Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] {
                listCurves[0].StartPoint ,listCurves[0].EndPoint,listCurves[1].EndPoint,listCurves[1].StartPoint
            });
            // The quad uses the full length of both lines, so the band spans the whole table row;
            // texts sort left to right and GetNextString returns the one after the label, e.g.
            // ["建筑面积", "1250"] gives "1250".
            List<string> list = GetTextInEdge("PUB_TAB", ptsCrossing);//获取顺序表格内容  
            return GetNextString(list, strContent);
        }

        /// <summary>
        /// Scans every TEXT entity in the drawing: an exact match of sOriginalText becomes the
        /// anchor, with the last one found winning, and exact matches of sTargerText become
        /// candidates. Returns the candidate nearest the anchor, or null when either the anchor or
        /// all candidates are missing. ObjectId.GetObject opens through the database's top
        /// transaction, so a caller must have one started.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> blockList = new List<DBText>();
            DBText target1 = null;
            DBText target2 = null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = { new TypedValue((int)DxfCode.Start, "TEXT") };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult pmtSelRes = ed.SelectAll(sf);
            if (pmtSelRes.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pmtSelRes.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    DBText myText = obj as DBText;
                    // 找到源
                    if (myText.TextString == sOriginalText)
                    {
                        target1 = myText;
                        continue;
                    }
                    if (myText.TextString != sTargerText)
                        continue;
                    blockList.Add(myText);
                }
            }
            if (blockList.Count == 0 || target1 == null)
                return null;
            else
            {
                double dis = blockList[0].Position.DistanceTo(target1.Position);
                foreach (var item in blockList)
                {
                    // Because of <=, a later candidate at exactly the same distance replaces an
                    // earlier one.
                    if (item.Position.DistanceTo(target1.Position) <= dis)
                    {
                        target2 = item;
                        dis = item.Position.DistanceTo(target1.Position);
                    }
                }
                return target2;
            }
        }

        /// <summary>
        /// iType : 1 y方向标题在前，为水平方向 2 x方向标题在前，为垂直方向
        /// </summary>
        /// <param name="sPLineLayer"></param>
        /// <param name="pText"></param>
        /// <param name="iType"></param>
        /// <returns></returns>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Finds the nearest bounding lines around a text among the LINE and LWPOLYLINE
            // entities on sPLineLayer; either returned entry is null when no qualifying line lies
            // on that side.
            Curve Upline = null;
            Curve Downline = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The DXF operators build (LWPOLYLINE on the layer) OR (LINE on the layer), so no
            // other entity type or layer is returned.
            TypedValue[] tvs ={ new TypedValue((int)DxfCode.Operator,"<or"),
                 new TypedValue((int)DxfCode.Operator,"<and"),
                 new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                 new TypedValue((int)DxfCode.LayerName,sPLineLayer),
                 new TypedValue((int)DxfCode.Operator,"and>"),
                 new TypedValue((int)DxfCode.Operator,"<and"),
                 new TypedValue((int)DxfCode.Start,"LINE"),
                 new TypedValue((int)DxfCode.LayerName,sPLineLayer),
                 new TypedValue((int)DxfCode.Operator,"and>"),
                 new TypedValue((int)DxfCode.Operator,"or>")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult pmtSelRes = ed.SelectAll(sf);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (pmtSelRes.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pmtSelRes.Value.GetObjectIds();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        Entity ent = (Entity)trans.GetObject(ids[i], OpenMode.ForRead, true);
                        if (ent == null)
                            continue;
                        Curve pLine = (Curve)ent;
                        if (iType == 1)
                        {
                            // && binds tighter than ||, so a line is skipped only when both ends
                            // lie left of the text or both lie right; the kept lines cross the
                            // text's X and pass above or below it.
                            if (pLine.StartPoint.X < pText.Position.X && pLine.EndPoint.X < pText.Position.X ||
                            pLine.StartPoint.X > pText.Position.X && pLine.EndPoint.X > pText.Position.X)
                                continue;
                            // The first qualifying line seeds each side so the comparisons below
                            // have a reference; distances use StartPoint.Y only, which is the
                            // line's height for a horizontal line. Example: a text at Y 100 with
                            // crossing lines at Y 120, 105 and 98 ends with Upline 105 and
                            // Downline 98.
                            if (Upline == null && pLine.StartPoint.Y >= pText.Position.Y)
                                Upline = pLine;
                            if (Downline == null && pLine.StartPoint.Y <= pText.Position.Y)
                                Downline = pLine;
                            // A line exactly at the text's Y qualifies for both sides, but the
                            // continue means it can only replace the upper one.
                            if (pLine.StartPoint.Y >= pText.Position.Y && pLine.StartPoint.Y - pText.Position.Y <= Upline.StartPoint.Y - pText.Position.Y)
                            {
                                Upline = pLine;
                                continue;
                            }
                            if (pLine.StartPoint.Y <= pText.Position.Y && pText.Position.Y - pLine.StartPoint.Y <= pText.Position.Y - Downline.StartPoint.Y)
                            {
                                Downline = pLine;
                                continue;
                            }
                        }
                        //主表头在列中
                        else if (iType == 2)
                        {
                            // Same test rotated: kept lines cross the text's Y, Upline ends as the
                            // nearest line at or right of the text and Downline as the nearest at
                            // or left of it.
                            if (pLine.StartPoint.Y < pText.Position.Y && pLine.EndPoint.Y < pText.Position.Y ||
                             pLine.StartPoint.Y > pText.Position.Y && pLine.EndPoint.Y > pText.Position.Y)
                                continue;
                            if (Upline == null && pLine.StartPoint.X >= pText.Position.X)
                                Upline = pLine;
                            if (Downline == null && pLine.StartPoint.X <= pText.Position.X)
                                Downline = pLine;
                            if (pLine.StartPoint.X >= pText.Position.X && pLine.StartPoint.X - pText.Position.X <= Upline.StartPoint.X - pText.Position.X)
                            {
                                Upline = pLine;
                                continue;
                            }
                            if (pLine.StartPoint.X <= pText.Position.X && pText.Position.X - pLine.StartPoint.X <= pText.Position.X - Downline.StartPoint.X)
                            {
                                Downline = pLine;
                                continue;
                            }
                        }
                    }
                }
            }
            // Always two entries, [up or right, down or left], either of which may be null.
            return new List<Curve> { Upline, Downline };
        }

        /// <summary>
        /// Selects TEXT on sTextLayer lying entirely inside the polygon, as a window-polygon
        /// selection does, and returns their strings ordered left to right for "X" or top to bottom
        /// for "Y"; any other key keeps selection order. Returns an empty list when nothing is
        /// selected.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> strList = new List<string>();
            List<DBText> blockList = new List<DBText>();
            TypedValue[] TextTvs = { new TypedValue((int)DxfCode.Start, "TEXT"),new TypedValue((int)DxfCode.LayerName,sTextLayer),
            };
            SelectionFilter TextsF = new SelectionFilter(TextTvs);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult TextPmtSelRes = ed.SelectWindowPolygon(ptsCrossing, TextsF);
            if (TextPmtSelRes.Status == PromptStatus.OK)
            {
                ObjectId[] ids = TextPmtSelRes.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    DBText myText = obj as DBText;
                    blockList.Add(myText);
                }
            }
            if (strSortBy == "X")
            {
                blockList.Sort((DBText a, DBText b) => a.Position.X.CompareTo(b.Position.X));
            }
            else if (strSortBy == "Y")
            {
                blockList.Sort((DBText a, DBText b) => b.Position.Y.CompareTo(a.Position.Y));
            }
            foreach (var item in blockList)
            {
                strList.Add(item.TextString);
            }
            return strList;
        }

        /// <summary>
        /// Returns the element after the first exact match, or an empty string when strText is
        /// absent or last; e.g. ["A","B","C"] with "B" gives "C", and with "C" gives "".
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index != listTextString.Count - 1)
            {
                return listTextString[index + 1];
                // 有后一个数据
            }
            return string.Empty;
        }
        #endregion

        #region grid1Info

        /// <summary>
        /// Returns the Contents of the first MText whose first character equals the text's first
        /// character, so "A1" would match an MText reading "Area A"; returns an empty string when
        /// none matches. Substring(0, 1) throws on an empty TextString or Contents.
        /// </summary>
        private string GetGroupName(List<MText> listMText, DBText myText)
        {
            string strFirst = myText.TextString;
            strFirst = strFirst.Substring(0, 1);
            string strName = "";
            foreach (MText infoMText in listMText)
            {
                Point3d pt = infoMText.Location;

                if (infoMText.Contents.Substring(0, 1) == strFirst)
                {
                    return infoMText.Contents;
                }
            }
            return strName;
        }
        /// <summary>
        /// Splits listTextPos with a strict box test: a text whose insertion point lies strictly
        /// between dXLeft and dXRight and between dYDown and dYUp is appended to listTextInRange,
        /// which is then sorted top to bottom; a text exactly on an edge is left out. Returns null
        /// when nothing was inside and otherwise a new empty list, so the result only signals found
        /// or not found, while the texts arrive through listTextInRange.
        /// </summary>
        public List<CCoutInfoDb> CollectTextInRange(double dXLeft, double dXRight, double dYUp, double dYDown, List<DBText> listTextPos, List<DBText> listTextInRange)
        {
            List<DBText> listInfoTextLater = new List<DBText>();

            foreach (DBText infoDBText in listTextPos)
            {
                Point3d pt3d = infoDBText.Position;
                if (pt3d.X > dXLeft && pt3d.X < dXRight && pt3d.Y < dYUp && pt3d.Y > dYDown)
                {
                    listTextInRange.Add(infoDBText);
                }
                else
                {
                    listInfoTextLater.Add(infoDBText);
                }
            }
            if (listTextInRange.Count == 0)
                return null;
            listTextInRange.Sort((x, y) => (-x.Position.Y.CompareTo(y.Position.Y)));
            listTextPos = listInfoTextLater;
            List<CCoutInfoDb> listCCoutInfoDb = new List<CCoutInfoDb>();
            return listCCoutInfoDb;
        }
        // 收集单元格信息
        public List<CCoutInfoDb> Collect_GetRange(DBText DBTextGridTitle, List<DBText> listTextPos, ref double dYUp, ref double dYDown)
        {
            // Looks for the serial, name, floor-area and 本次申报 header texts below DBTextGridTitle;
            // any missing one returns with the ref bounds unchanged. Every path returns null, so
            // the useful output is the ref values: dYUp becomes the bottom of the serial header
            // and dYDown one unit above the top of the 本次申报 text. Example: a serial header bottom
            // at 180 and a 本次申报 top at 95 give dYUp 180 and dYDown 96.
            DBText titleNo = GetNearTextByName(DBTextGridTitle, listTextPos, "序号", false);
            if (titleNo == null)
                return null;

            Point3d ptNoMin = titleNo.GeometricExtents.MinPoint;
            Point3d ptNoMax = titleNo.GeometricExtents.MaxPoint;

            DBText titleName = GetNearTextByName(DBTextGridTitle, listTextPos, "名称", false);
            if (titleName == null)
                return null;

            DBText titleNumberStandard = GetNearTextByName(DBTextGridTitle, listTextPos, "建筑面积", false);
            if (titleNumberStandard == null)
                return null;
            Point3d ptNMin = titleNumberStandard.GeometricExtents.MinPoint;
            Point3d ptNMax = titleNumberStandard.GeometricExtents.MaxPoint;

            DBText titleLevel = GetNearTextByName(DBTextGridTitle, listTextPos, "本次申报", false);
            if (titleLevel == null)
                return null;
            Point3d ptLevel = titleLevel.GeometricExtents.MaxPoint;
            dYUp = ptNoMin.Y;
            // 垂直方向截止；不是必须
            dYDown = ptLevel.Y + 1;

            // 所有在序号范围内的文字
            double dXLeft = ptNoMax.X;
            double dXRight = ptNMin.X;

            List<DBText> listInfoTextLater = new List<DBText>();


            return null;
        }
        /// <summary>
        /// Reads the building parameter table: finds the title by keyword, takes the nearest line
        /// group as the frame, locates every column header, gathers each column's texts below the
        /// header, and builds one row per serial-number text. Any missing header or failed column
        /// bound returns quietly before a single row is written, so BuildingInfo and the worksheet
        /// are then left as they were.
        /// </summary>
        public void Collect_Grid2Info()
        {
            string strPerMit = "*";
            List<DBText> listTextPos = CommonDeal.GetTextCommonByWindow(strPerMit, LayoutManager.Current.CurrentLayout);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            DBText DBTextGridTitle = listTextPos.Find(s => s.TextString.Contains("区间风井建筑主要技术参数指标"));
            if (DBTextGridTitle == null)
            {
                doc.Editor.WriteMessage("无法查找定位到表头，关键字为【区间风井建筑主要技术参数指标】。\n");
                return;
            }

            double dblStart = 0.0, dblEnd = 0.0;
            double dYUp = 0.0, dYDown = 0.0;
            // 获取普通分组
            List<XDBBoundLine> lines = LineGrouping.FindNearestGroup(DBTextGridTitle.Position, groupedLines);
            // First of the pair is the minimum, so it becomes dYDown, the bottom edge, and Second
            // becomes dYUp; the X pair likewise yields left then right.
            Pair<double, double> Ypair = LineGrouping.GetMinMaxFromGroup(lines); // 纵坐标边界
            dYDown = Ypair.First;
            dYUp = Ypair.Second;

            Pair<double, double> Xpair = LineGrouping.GetMinMaxXFromGroup(lines);// 横坐标边界
            double dXLeft = Xpair.First;
            double dXRight = Xpair.Second;
            List<XDBBoundLine> LineH = new List<XDBBoundLine>();
            List<XDBBoundLine> LineV = new List<XDBBoundLine>();
            foreach (XDBBoundLine item in lines)
            {
                // Horizontal segments go to LineH, which every GetLeftRightRange call below uses
                // to work out a column's left and right bounds.
                if (MeldaVel.interactive.input.MathKit.IsLineHorizal(item))
                    LineH.Add(item);
                else
                    LineV.Add(item);
            }

            List<DBText> listTextPosInRange = new List<DBText>();
            // First narrowing: only texts inside the table frame are searched for headers and
            // cells, so the same words elsewhere on the layout are ignored.
            CommonDeal.CollectTextInRange(dXLeft, dXRight, dYUp, dYDown, listTextPos, listTextPosInRange);

            // dMenjin is the frame width, passed to every GetLeftRightRange call in this method
            // except the last.
            double dMenjin = dXRight - dXLeft;

            // "序号"
            DBText DBTextItemNo = CommonDeal.GetNearTextByName(DBTextGridTitle, listTextPosInRange, "序号", -1);
            if (DBTextItemNo == null)
                return;
            Point3d ptNoMin = DBTextItemNo.GeometricExtents.MinPoint;
            Point3d ptNoMax = DBTextItemNo.GeometricExtents.MaxPoint;
            // Example: a 序号 header with extents from Y 200 to 203.5 gives dblHeight 3.5 and a data
            // top of 199.65, so the header text itself lies outside the data band.
            double dblHeight = ptNoMax.Y - ptNoMin.Y;
            // 数据区从表头下方开始
            dYUp = ptNoMin.Y - 0.1 * dblHeight;
            // Each header's column bounds are written into the shared dblStart and dblEnd,
            // overwriting the previous column's; a false result aborts the whole table.
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextItemNo, ref dblStart, ref dblEnd, dMenjin))
                return;
            List<DBText> listInfoNo = new List<DBText>();
            // listInfoNo drives the rows: one building row is produced for each text collected in
            // the serial column.
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoNo);

            // "名称"
            DBText DBTextName = CommonDeal.GetNearTextByName(DBTextGridTitle, listTextPosInRange, "名称", -1);
            if (DBTextName == null)
                return;
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextName, ref dblStart, ref dblEnd, dMenjin))
                return;
            List<DBText> listInfoName = new List<DBText>();
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoName);

            // 表头各列
            DBText DBTextArea = CommonDeal.GetNearTextByName(DBTextGridTitle, listTextPosInRange, "建筑面积", -1);
            if (DBTextArea == null)
                return;
            DBText DBTextScale = CommonDeal.GetNearTextByName(DBTextGridTitle, listTextPosInRange, "建设规模", -1);
            if (DBTextScale == null)
                return;
            // 地上 and 地下 appear under scale, floors and height alike, so each is searched from its
            // own group heading rather than from the table title, picking the copy nearest that
            // heading.
            DBText DBTextScaleUp = CommonDeal.GetNearTextByName(DBTextScale, listTextPosInRange, "地上", -1);
            if (DBTextScaleUp == null)
                return;
            DBText DBTextScaleDown = CommonDeal.GetNearTextByName(DBTextScale, listTextPosInRange, "地下", -1);
            if (DBTextScaleDown == null)
                return;
            DBText DBTextFloor = CommonDeal.GetNearTextByName(DBTextGridTitle, listTextPosInRange, "层数", -1);
            if (DBTextFloor == null)
                return;
            DBText DBTextFloorUp = CommonDeal.GetNearTextByName(DBTextFloor, listTextPosInRange, "地上", -1);
            if (DBTextFloorUp == null)
                return;
            DBText DBTextFloorDown = CommonDeal.GetNearTextByName(DBTextFloor, listTextPosInRange, "地下", -1);
            if (DBTextFloorDown == null)
                return;
            DBText DBTextHeight = CommonDeal.GetNearTextByName(DBTextGridTitle, listTextPosInRange, "高度", -1);
            if (DBTextHeight == null)
                return;
            DBText DBTextHeightUp = CommonDeal.GetNearTextByName(DBTextHeight, listTextPosInRange, "地上", -1);
            if (DBTextHeightUp == null)
                return;
            DBText DBTextHeightDown = CommonDeal.GetNearTextByName(DBTextHeight, listTextPosInRange, "地下", -1);
            if (DBTextHeightDown == null)
                return;

            // 各列数据
            List<DBText> listInfoArea = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextArea, ref dblStart, ref dblEnd, dMenjin))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoArea);

            List<DBText> listInfoScaleUp = new List<DBText>();
            List<DBText> listInfoScaleDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextScaleUp, ref dblStart, ref dblEnd, dMenjin))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoScaleUp);
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextScaleDown, ref dblStart, ref dblEnd, dMenjin))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoScaleDown);

            List<DBText> listInfoFloorUp = new List<DBText>();
            List<DBText> listInfoFloorDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextFloorUp, ref dblStart, ref dblEnd, dMenjin))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoFloorUp);
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextFloorDown, ref dblStart, ref dblEnd, dMenjin))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoFloorDown);

            List<DBText> listInfoHeightUp = new List<DBText>();
            List<DBText> listInfoHeightDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextHeightUp, ref dblStart, ref dblEnd, dMenjin))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoHeightUp);
            // The below-ground height column receives a fixed 60 in place of dMenjin.
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextHeightDown, ref dblStart, ref dblEnd, 60))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoHeightDown);

            // Two header rows plus one row per serial text.
            worksheet.SetRows(listInfoNo.Count + 2);
            // 附属建筑名称所在位置
            List<DBText> listBuildingText = CommonDeal.GetTextCommon("规划审查_附属建筑", "");

            int nRow = 2;
            foreach (DBText item in listInfoNo)
            {
                Point3d ptItemMin = item.GeometricExtents.MinPoint;
                Point3d ptItemMax = item.GeometricExtents.MaxPoint;

                double dbl = ptItemMax.Y - ptItemMin.Y;

                // Row band around the serial text, padded by 20% of its height on each side:
                // extents 150 to 153 give 149.4 to 153.6, and every column's cell for this row is
                // read within that same band.
                double dYUpFix = ptItemMin.Y - 0.2 * dbl;
                double dYDownFix = ptItemMax.Y + 0.2 * dbl;

                // Name and the two heights are read with GetMergeCellInfo, the other columns with
                // Collect_CellInfo, all using the same band.
                string sName = CommonDeal.GetMergeCellInfo(dYUpFix, dYDownFix, listInfoName);
                XYZPoint ptLocation = new XYZPoint();
                // The first building text containing the row name supplies the location; without a
                // match the row keeps a default XYZPoint.
                DBText buildingText = listBuildingText.Find(tt => tt.TextString.Contains(sName));
                if (buildingText != null)
                    ptLocation = MeldaVel.interactive.input.MathKit.Trans2XYZPoint(buildingText.Position);

                string sNo = CommonDeal.Collect_CellInfo(dYUpFix, dYDownFix, listInfoNo);
                string sArea = CommonDeal.Collect_CellInfo(dYUpFix, dYDownFix, listInfoArea);
                string sScaleUp = CommonDeal.Collect_CellInfo(dYUpFix, dYDownFix, listInfoScaleUp);
                string sScaleDown = CommonDeal.Collect_CellInfo(dYUpFix, dYDownFix, listInfoScaleDown);
                string sFloorUp = CommonDeal.Collect_CellInfo(dYUpFix, dYDownFix, listInfoFloorUp);
                string sFloorDown = CommonDeal.Collect_CellInfo(dYUpFix, dYDownFix, listInfoFloorDown);
                string sHeightUp = CommonDeal.GetMergeCellInfo(dYUpFix, dYDownFix, listInfoHeightUp);
                string sHeightDown = CommonDeal.GetMergeCellInfo(dYUpFix, dYDownFix, listInfoHeightDown);

                // Each row goes both into the collection and into the worksheet at the matching
                // position, starting at row 2 under the header.
                listRangeAttatch_BuildingInfo.Add(new CRoadInfo
                {
                    index = sNo,
                    name1 = sName,
                    name2 = sArea,
                    name3 = sScaleUp,
                    name4 = sScaleDown,
                    name5 = sFloorUp,
                    name6 = sFloorDown,
                    name7 = sHeightUp,
                    name8 = sHeightDown,
                    ptlocation = ptLocation
                });

                worksheet[nRow, 0] = sNo;
                worksheet[nRow, 1] = sName;
                worksheet[nRow, 2] = sArea;
                worksheet[nRow, 3] = sScaleUp;
                worksheet[nRow, 4] = sScaleDown;
                worksheet[nRow, 5] = sFloorUp;
                worksheet[nRow, 6] = sFloorDown;
                worksheet[nRow, 7] = sHeightUp;
                worksheet[nRow, 8] = sHeightDown;
                nRow++;
            }
        }

        /// <summary>
        /// Delegates to CommonDeal with wildcard filters and the 设计标准表 keyword; the collection is
        /// passed by ref, so the helper can add to it or replace it.
        /// </summary>
        public void Collect_DesignInfo()
        {
            string strPerMit = "*";
            string strLayer = "*";
            CommonDeal.Collect_DesignInfo(strPerMit, strLayer, "设计标准表", ref listRangeAttatch_DesignInfo);
        }

        // 收集当前布局中的表格线并分组
        public void dealCommon()
        {
            // Gathers the lines and polylines of the current layout, converts both into
            // XDBBoundLine segments, groups them with LineGrouping and drops small groups with
            // threshold 3. The result in groupedLines is the set of table frames that
            // FindNearestGroup picks from, so this must run before any table reader; only
            // Collect_Grid1Info calls it.
            string sLayout = LayoutManager.Current.CurrentLayout;
            List<XDBBoundLine> listAllLines = new List<XDBBoundLine>();
            List<Autodesk.AutoCAD.DatabaseServices.Line> listLine = CommonDeal.GetLineCommon("*", sLayout);
            List<Autodesk.AutoCAD.DatabaseServices.Polyline> listPLine = CommonDeal.GetPlines(true, "*", sLayout, "");
            List<XDBBoundLine> listLineTrans = new List<XDBBoundLine>();
            List<XDBBoundLine> listPLineTrans = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, listLineTrans, null);
            CommonDeal.TransPLine2XDBBoundLine(listPLine, listPLineTrans, true, null);
            listAllLines.AddRange(listLineTrans);
            listAllLines.AddRange(listPLineTrans);
            groupedLines = LineGrouping.GroupLines(listAllLines);
            LineGrouping.RemoveSmallGroups(ref groupedLines, 3);
        }

        /// <summary>
        /// Reads the main technical indicator table with columns 序号, 项目 and 描述. It rebuilds
        /// groupedLines first, which makes it the collector that has to run first. Each
        /// serial-column text yields one CCoutInfo whose name and content come from the item and
        /// description cells in the same row band; afterwards every row receives one shared
        /// location at the centre of the table's texts.
        /// </summary>
        public void Collect_Grid1Info()
        {
            dealCommon();
            string strPerMit = "*";
            List<DBText> listTextPos = CommonDeal.GetTextCommonByWindow(strPerMit, LayoutManager.Current.CurrentLayout);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            DBText DBTextGridTitle = listTextPos.Find(s => s.TextString.Contains("主要技术参数指标表"));
            if (DBTextGridTitle == null)
            {
                doc.Editor.WriteMessage("无法查找定位到表头，关键字为【主要技术参数指标表】。\n");
                return;
            }

            double dblStart = 0.0, dblEnd = 0.0;
            double dYUp = 0.0, dYDown = 0.0;
            // 获取普通分组
            List<XDBBoundLine> lines = LineGrouping.FindNearestGroup(DBTextGridTitle.Position, groupedLines);
            Pair<double, double> Ypair = LineGrouping.GetMinMaxFromGroup(lines); // 纵坐标边界
            dYDown = Ypair.First;
            dYUp = Ypair.Second;

            Pair<double, double> Xpair = LineGrouping.GetMinMaxXFromGroup(lines);// 横坐标边界
            double dXLeft = Xpair.First;
            double dXRight = Xpair.Second;
            List<XDBBoundLine> LineH = new List<XDBBoundLine>();
            List<XDBBoundLine> LineV = new List<XDBBoundLine>();
            foreach (XDBBoundLine item in lines)
            {
                if (MeldaVel.interactive.input.MathKit.IsLineHorizal(item))
                    LineH.Add(item);
                else
                    LineV.Add(item);
            }

            // Headers are searched from the top-right corner of the title's extents through
            // GetNearTextByPoint rather than from its insertion point.
            Point3d ptTitleMax = DBTextGridTitle.GeometricExtents.MaxPoint;
            List<DBText> listTextPosInRange = new List<DBText>();
            CommonDeal.CollectTextInRange(dXLeft, dXRight, dYUp, dYDown, listTextPos, listTextPosInRange);

            double dMenjin = dXRight - dXLeft;

            // "序号"
            DBText DBTextItemNo = CommonDeal.GetNearTextByPoint(ptTitleMax, listTextPosInRange, "序号", -1, false, -1, true);
            if (DBTextItemNo == null)
                return;
            Point3d ptNoMin = DBTextItemNo.GeometricExtents.MinPoint;
            Point3d ptNoMax = DBTextItemNo.GeometricExtents.MaxPoint;
            double dblHeight = ptNoMax.Y - ptNoMin.Y;
            // 数据区从表头下方开始
            dYUp = ptNoMin.Y - 0.1 * dblHeight;

            List<DBText> listInfoNo = new List<DBText>();
            // Unlike the later columns, a failure on the serial column writes a message to the
            // command line before returning.
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextItemNo, ref dblStart, ref dblEnd, dMenjin))
            {
                doc.Editor.WriteMessage("搜集异常：搜集【序号】，无法计算出起点的左右边界！\n");
                return;
            }
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoNo);
            // With no serial texts no row could be built, so extraction stops with a message.
            if (listInfoNo.Count == 0)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【序号】所在列的数据为空！\n");
                return;
            }

            // "项目"
            DBText DBTextItemName = CommonDeal.GetNearTextByPoint(ptTitleMax, listTextPosInRange, "项目", -1, false, -1, true);
            if (DBTextItemName == null)
                return;
            List<DBText> listInfoItem = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextItemName, ref dblStart, ref dblEnd, dMenjin))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoItem);

            // "描述"
            DBText DBTextItemDesc = CommonDeal.GetNearTextByPoint(ptTitleMax, listTextPosInRange, "描述", -1, false, -1, true);
            if (DBTextItemDesc == null)
                return;
            List<DBText> listInfoDesc = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextItemDesc, ref dblStart, ref dblEnd, dMenjin))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPosInRange, listInfoDesc);

            List<double> listX = new List<double>();
            List<double> listY = new List<double>();
            foreach (var item in listInfoNo)
            {
                Point3d ptItemMin = item.GeometricExtents.MinPoint;
                Point3d ptItemMax = item.GeometricExtents.MaxPoint;

                double dbl = ptItemMax.Y - ptItemMin.Y;

                // This band is padded by 80% of the serial text's height, wider than the 20% used
                // for building rows: extents 50 to 52.5 give 48 to 54.5.
                double dYUpFix = ptItemMin.Y - 0.8 * dbl;
                double dYDownFix = ptItemMax.Y + 0.8 * dbl;

                string sText1 = CommonDeal.Collect_CellInfo(dYUpFix, dYDownFix, listInfoItem);
                Point3d ptReturn = new Point3d();
                // This overload also returns the description cell's position through ptReturn,
                // which feeds the centre computation below.
                string sText2 = CommonDeal.Collect_CellInfo(dYUpFix, dYDownFix, listInfoDesc, ref ptReturn);

                CCoutInfo item1 = new CCoutInfo();
                // index counts from 1 in insertion order; Button_Click renumbers all rows after
                // the remaining collectors have run.
                item1.index = listRangeAttatch_MainInfo.Count + 1;
                item1.name = sText1;
                item1.content = sText2;
                listRangeAttatch_MainInfo.Add(item1);

                listX.Add(item.Position.X);
                listX.Add(ptReturn.X);

                listY.Add(item.Position.Y);
                listY.Add(ptReturn.Y);
            }
            // Sorting each axis separately puts its extremes at First and Last; the centre is the
            // middle of their bounding box, e.g. X values 100, 180, 102 and 185 give 142.5.
            listX.Sort();
            listY.Sort();
            if (listX.Count > 0 && listY.Count > 0)
            {
                Point3d ptCenter = new Point3d((listX.First() + listX.Last()) * 0.5, (listY.First() + listY.Last()) * 0.5, 0);
                foreach (var item in listRangeAttatch_MainInfo)
                {
                    // Every row in the collection gets the same location; within Button_Click only
                    // this table's rows are present at this point, since ClearData ran first.
                    item.location = MathKit.Trans2XYZPoint(ptCenter);
                }
            }
        }
        /// <summary>
        /// Spaces are removed before comparing, so " 序 号 " counts as a header cell, while null or
        /// blank text never does.
        /// </summary>
        private static bool IsControlPointIndexHeaderCellText(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return false;

            string normalized = text.Trim().Replace(" ", "");
            return normalized == "编号" || normalized == "序号";
        }

        private static DBText GetControlPointIndexColumnHeader(DBText tableTitle, List<DBText> listTextPos)
        {
            // 编号 is tried before 序号, so a table containing both uses the 编号 column.
            DBText myTitle = CommonDeal.GetNearTextByName(tableTitle, listTextPos, "编号", -1);
            if (myTitle == null)
                myTitle = CommonDeal.GetNearTextByName(tableTitle, listTextPos, "序号", -1);
            return myTitle;
        }

        private static bool IsControlPointIndexSeparator(DBText itemIndex)
        {
            // A missing entry counts as a separator just like a repeated header cell;
            // GetPostionInfo_Common uses separators to split the index column into groups.
            if (itemIndex == null)
                return true;
            return IsControlPointIndexHeaderCellText(itemIndex.TextString);
        }

        /// <summary>
        /// Reads one control-point coordinate table anchored at DBTextGridTitle and appends its
        /// points to PointInfo. It takes the nearest line group as the frame, finds the 名称, index,
        /// X and Y headers, and collects each column's texts. Every index-column entry becomes a
        /// point whose X and Y cells are read in that entry's row band and mapped onto the layout
        /// through m_vp. idxGroup is shared across tables and numbers the default group names.
        /// </summary>
        public void GetPostionInfo_Common(ref int idxGroup, DBText DBTextGridTitle, List<MText> listMText, List<DBText> listTextAll)
        {
            double dblStart = 0.0, dblEnd = 0.0;
            // 获取普通分组
            double dYUp = 0.0, dYDown = 0.0;
            List<XDBBoundLine> lines = LineGrouping.FindNearestGroup(DBTextGridTitle.Position, groupedLines);
            Pair<double, double> Ypair = new Pair<double, double>(dYDown, dYUp);
            Ypair = LineGrouping.GetMinMaxFromGroup(lines); // 纵坐标边界
            dYDown = Ypair.First;
            dYUp = Ypair.Second;

            Pair<double, double> Xpair = new Pair<double, double>(dYDown, dYUp);
            Xpair = LineGrouping.GetMinMaxXFromGroup(lines);// 横坐标边界
            double dXLeft = Xpair.First;
            double dXRight = Xpair.Second;

            List<XDBBoundLine> LineH = new List<XDBBoundLine>();
            List<XDBBoundLine> LineV = new List<XDBBoundLine>();
            foreach (var item in lines)
            {
                if (MeldaVel.interactive.input.MathKit.IsLineHorizal(item))
                    LineH.Add(item);
                else
                    LineV.Add(item);
            }

            List<DBText> listTextPos = new List<DBText>();
            // Only texts inside this table's frame are considered for headers and cells.
            CommonDeal.CollectTextInRange(dXLeft, dXRight, dYUp, dYDown, listTextAll, listTextPos);
            listTextAll = listTextAll.Except(listTextPos).ToList();

            double dMenjin40 = dXRight - dXLeft;
            DBText DBTextName = GetNearTextByName(DBTextGridTitle, listTextPos, "名称", false);
            if (DBTextName == null)
                return;
            DBText DBTextItemNo = GetControlPointIndexColumnHeader(DBTextGridTitle, listTextPos);
            if (DBTextItemNo == null)
                return;
            // Index-column entries found under the header are sorted top to bottom so that row
            // order follows the drawing.
            List<DBText> listItemNoForward = CommonDeal.GetInteractText(DBTextItemNo, listTextPos);
            if (listItemNoForward == null || listItemNoForward.Count == 0)
                return;
            listItemNoForward.Sort((x, y) => (-x.Position.Y.CompareTo(y.Position.Y)));
            Point3d ptName = DBTextItemNo.GeometricExtents.MinPoint;
            Point3d ptName1 = DBTextItemNo.GeometricExtents.MaxPoint;

            // The name column uses a fixed 40 instead of the frame width; names are gathered both
            // as MText into listInfoDesc and as single-line text into listInfoItem.
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextName, ref dblStart, ref dblEnd, 40))
                return;
            // 所有在"名称范围内"的文字
            List<MText> listInfoDesc = new List<MText>();
            List<DBText> listInfoItem = new List<DBText>();
            CommonDeal.CollectMTextInRange(dblStart, dblEnd, dYUp, dYDown, listMText, listInfoDesc);
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPos, listInfoItem);

            // "X"
            DBText DBTextPtX = CommonDeal.GetNearTextByPoint(DBTextGridTitle.Position, listTextPos, "X", -1, false, -1, true);
            if (DBTextPtX == null)
                return;
            List<DBText> listInfoX = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextPtX, ref dblStart, ref dblEnd, 40))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPos, listInfoX);

            // "Y"
            DBText DBTextPtY = CommonDeal.GetNearTextByPoint(DBTextGridTitle.Position, listTextPos, "Y", -1, true, DBTextGridTitle.Position.X, true);
            if (DBTextPtY == null)
                return;
            List<DBText> listInfoY = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(LineH, DBTextPtY, ref dblStart, ref dblEnd, 40))
                return;
            CommonDeal.CollectTextInRange(dblStart, dblEnd, dYUp, dYDown, listTextPos, listInfoY);
            // Points are recorded only when the X and Y columns hold the same number of texts;
            // otherwise this table adds no rows and idxGroup is unchanged.
            if (listInfoX.Count != listInfoY.Count)
            {

            }
            else
            {
                int iFirstRowNonEmpty = -1;
                List<double> listY = new List<double>();
                List<int> nums = new List<int>();
                // Records every separator's index in nums; iFirstRowNonEmpty ends as the last
                // separator's index, and a value above 0 selects the grouped branch. A single
                // separator at index 0, or none at all, falls to the per-row branch, where that
                // first entry is read like any other row.
                for (int i = 0; i < listItemNoForward.Count; i++)
                {
                    if (IsControlPointIndexSeparator(listItemNoForward[i]))
                    {
                        iFirstRowNonEmpty = i;
                        nums.Add(i);
                        listY.Add(listItemNoForward[i].Position.Y);
                    }
                }
                // Example: index entries [1, 2, 编号, 1, 2] give nums [2]; the loop below turns rows
                // 0 and 1 into one group and skips the separator row, then the tail turns rows 3
                // and 4 into a second group, so idxGroup advances by 2.
                if (iFirstRowNonEmpty > 0)
                {
                    // 对于构筑物名称：两行或多行合并 描述项也合并
                    int nBegin = 0;
                    // 构筑物名称
                    string sTextName = "";
                    int nr = 0;
                    for (; nr < nums.Count; nr++)
                    {
                        double dblY = listY[nr];// 行Y值
                        int nend = nums[nr]; // 结束序号
                        // 构筑物名称
                        sTextName = idxGroup.ToString();
                        // Each group takes the first remaining MText from the name column and
                        // consumes it; once none remain, the group's number from idxGroup becomes
                        // its name.
                        if (listInfoDesc != null && listInfoDesc.Count > 0)
                        {
                            sTextName = listInfoDesc.First().Contents;
                            sTextName = sTextName.Trim();
                            // \P is the MText paragraph-break code; removing it joins a multi-line
                            // name into one string.
                            sTextName = sTextName.Replace("\\P", "");
                            listInfoDesc.RemoveAt(0);
                        }
                        for (int ne = nBegin; ne < nend; ne++)
                        {
                            if (ne >= listItemNoForward.Count)
                                continue;
                            DBText itemIndex = listItemNoForward[ne];

                            Point3d ptLineMin = itemIndex.GeometricExtents.MinPoint;
                            Point3d ptLineMax = itemIndex.GeometricExtents.MaxPoint;

                            double dMenjin3 = ptLineMax.Y - ptLineMin.Y;
                            // Row band padded by 80% of the index text's height on each side, the
                            // same rule used for every row of this table.
                            double dUp = ptLineMin.Y - dMenjin3 * 0.8;
                            double dDown = ptLineMax.Y + dMenjin3 * 0.8;

                            string sTextX = CommonDeal.Collect_CellInfo(dUp, dDown, listInfoX);
                            // 当前行的 y 坐标数据
                            string sTextY = CommonDeal.Collect_CellInfo(dUp, dDown, listInfoY);
                            Point3d ptor = new Point3d();
                            try
                            {
                                // The Y cell becomes the point's X and the X cell its Y; the point
                                // is then taken into display coordinates and mapped onto the
                                // layout through m_vp.
                                Point3d pt1 = new Point3d(System.Convert.ToDouble(sTextY), System.Convert.ToDouble(sTextX), 0);
                                Point3d pt2 = TransModelSpacePoint.tran2dcs(pt1);
                                ptor = CommonDeal.TransToLayout_3d(m_vp, pt2);
                            }
                            catch (System.Exception)
                            {
                                // A non-numeric or empty coordinate cell ends up here, and the row
                                // is still added with ptor left at the origin.
                                dMenjin3 = 0;
                            }
                            // Num here is a running count over all control-point rows of all
                            // tables, not the drawing's index text.
                            listRangeAttatch_PointInfo.Add(new CPointInfo
                            {
                                Num = (listRangeAttatch_PointInfo.Count + 1).ToString(),
                                Name = sTextName,
                                XPos = sTextX,
                                YPos = sTextY,
                                location = MathKit.Trans2XYZPoint(ptor)
                            });
                        }
                        idxGroup++;
                        // Starting the next group past nend leaves the separator row itself out of
                        // every group.
                        nBegin = nend + 1;
                    }
                    // y方向有多行
                    sTextName = idxGroup.ToString();
                    // The rows after the last separator form one more group, named by the next
                    // remaining MText or by idxGroup.
                    if (listInfoDesc != null && listInfoDesc.Count > 0)
                    {
                        sTextName = listInfoDesc.First().Contents;
                        sTextName = sTextName.Trim();
                        sTextName = sTextName.Replace("\\P", "");
                        listInfoDesc.RemoveAt(0);
                    }
                    for (int ine = nBegin; ine < listItemNoForward.Count; ine++)
                    {
                        if (ine >= listItemNoForward.Count)
                            continue;
                        DBText itemIndex = listItemNoForward[ine];

                        Point3d ptLineMin = itemIndex.GeometricExtents.MinPoint;
                        Point3d ptLineMax = itemIndex.GeometricExtents.MaxPoint;

                        double dMenjin3 = ptLineMax.Y - ptLineMin.Y;
                        double dUp = ptLineMin.Y - dMenjin3 * 0.8;
                        double dDown = ptLineMax.Y + dMenjin3 * 0.8;

                        string sTextX = CommonDeal.Collect_CellInfo(dUp, dDown, listInfoX);
                        // 当前行的 y 坐标数据
                        string sTextY = CommonDeal.Collect_CellInfo(dUp, dDown, listInfoY);
                        Point3d ptor = new Point3d();
                        try
                        {
                            Point3d pt1 = new Point3d(System.Convert.ToDouble(sTextY), System.Convert.ToDouble(sTextX), 0);
                            Point3d pt2 = TransModelSpacePoint.tran2dcs(pt1);
                            ptor = CommonDeal.TransToLayout_3d(m_vp, pt2);
                        }
                        catch (System.Exception)
                        {
                            dMenjin3 = 0;
                        }
                        listRangeAttatch_PointInfo.Add(new CPointInfo
                        {
                            Num = (listRangeAttatch_PointInfo.Count + 1).ToString(),
                            Name = sTextName,
                            XPos = sTextX,
                            YPos = sTextY,
                            location = MathKit.Trans2XYZPoint(ptor)
                        });
                    }
                    idxGroup++;// 退出y多行的循环
                }
                else
                {
                    // 一个序号对应一行
                    string sTextName1 = idxGroup.ToString();
                    if (listInfoDesc != null && listInfoDesc.Count > 0)
                    {
                        sTextName1 = listInfoDesc.First().Contents;
                        sTextName1 = sTextName1.Trim();
                        sTextName1 = sTextName1.Replace("\\P", "");
                        listInfoDesc.RemoveAt(0);
                    }
                    // 对于构筑物名称：两行或多行合并 描述项也合并
                    List<CTextMinMaxInfo> listInfo;
                    // In this branch names come per row from the single-line name cells:
                    // GetTextInfos relates them to the vertical lines and GetTextInfoByTextPos
                    // picks a name for each index text's position, replacing the MText name taken
                    // just above.
                    CommonDeal2.GetTextInfos(listInfoItem, LineV, out listInfo);
                    for (int neg = 0; neg < listItemNoForward.Count; neg++)
                    {
                        if (neg >= listItemNoForward.Count)
                            continue;
                        DBText itemIndex = listItemNoForward[neg];
                        sTextName1 = CommonDeal2.GetTextInfoByTextPos(listInfo, itemIndex.Position);
                        Point3d ptLineMin = itemIndex.GeometricExtents.MinPoint;
                        Point3d ptLineMax = itemIndex.GeometricExtents.MaxPoint;

                        double dMenjin3 = ptLineMax.Y - ptLineMin.Y;
                        double dUp = ptLineMin.Y - dMenjin3 * 0.8;
                        double dDown = ptLineMax.Y + dMenjin3 * 0.8;

                        string sTextX = CommonDeal.Collect_CellInfo(dUp, dDown, listInfoX);
                        string sTextY = CommonDeal.Collect_CellInfo(dUp, dDown, listInfoY);
                        Point3d ptor = new Point3d();
                        try
                        {
                            Point3d pt1 = new Point3d(System.Convert.ToDouble(sTextY), System.Convert.ToDouble(sTextX), 0);
                            Point3d pt2 = TransModelSpacePoint.tran2dcs(pt1);
                            ptor = CommonDeal.TransToLayout_3d(m_vp, pt2);
                        }
                        catch (System.Exception)
                        {
                            dMenjin3 = 0;
                        }
                        // Here Num keeps the drawing's own index text rather than a running count.
                        listRangeAttatch_PointInfo.Add(new CPointInfo
                        {
                            Name = sTextName1,
                            Num = itemIndex.TextString,
                            XPos = sTextX,
                            YPos = sTextY,
                            location = MathKit.Trans2XYZPoint(ptor)
                        });
                    }

                    idxGroup++;
                }
            }
        }
        /// <summary>
        /// Every layout text containing 控制点坐标 is treated as a table title and read in turn. MText
        /// is sorted top to bottom before any table is read, and the titles are removed from the
        /// candidate texts so they cannot be taken as cells. idxGroup starts at 1 and carries
        /// across tables, so when the first table has two groups, the second table's unnamed groups
        /// start at 3.
        /// </summary>
        public void GetPostionInfo()
        {
            string strPerMit = "*";
            List<DBText> listTextPos = CommonDeal.GetTextCommonByWindow(strPerMit, LayoutManager.Current.CurrentLayout);
            List<MText> listMText = CommonDeal.GetMText(strPerMit, "");
            listMText.Sort((MText x, MText y) => (-x.Location.Y.CompareTo(y.Location.Y)));
            List<DBText> listTextGridTitle1 = listTextPos.FindAll(s => s.TextString.Contains("控制点坐标"));

            listTextPos = listTextPos.Except(listTextGridTitle1).ToList();


            int idxGroup = 1;
            foreach (var DBTextGridTitle in listTextGridTitle1)
            {
                GetPostionInfo_Common(ref idxGroup, DBTextGridTitle, listMText, listTextPos);

            }
        }

        //按表头文字的位置逐行向下遍历，查找该列中的数值文字
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight = 0)
        {
            // Walks down below a header text collecting numeric texts. The probe is a diagonal
            // across the header's extents, widened by dblLeft and dblRight, and moved down one
            // step at a time; a numeric text is taken when the diagonal of its own extents crosses
            // the probe, or crosses a horizontal segment at the probe's lower edge.
            Point3d pt1 = textNum.GeometricExtents.MinPoint;
            Point3d pt2 = textNum.GeometricExtents.MaxPoint;
            // Step size is 1.2 times the header's height, e.g. 3.0 per step for a header 2.5 high.
            double dbl = (pt2.Y - pt1.Y) * 1.2;
            pt2 = new Point3d(pt2.X + dblRight, pt1.Y, 0);
            pt1 = new Point3d(pt1.X - dblLeft, textNum.GeometricExtents.MaxPoint.Y, 0);

            Point3d pt3d = MathKit.GetMidPoint3d(pt1, pt2);
            List<DBText> listDBTextgot = new List<DBText>();

            int nfalse = 0;
            // At most 9999 steps; nfalse counts consecutive steps without a hit and is reset to 0
            // on each hit.
            for (int i = 1; i < 10000; i++)
            {
                pt1 -= Vector3d.YAxis * dbl;
                pt2 -= Vector3d.YAxis * dbl;
                XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt1, pt2);
                nfalse++;
                int ifalse = 0;
                double dd;

                // 在每个循环内搜寻与表“错位”的文字
                foreach (var item in listTextPos)
                {
                    // 去除目标文本
                    if (textNum.Handle == item.Handle)
                        continue;
                    // 数值类型
                    try
                    {

                        dd = Convert.ToDouble(item.TextString);
                    }
                    catch (System.Exception)
                    {
                        continue;
                    }
                    Point3d itempt0 = item.GeometricExtents.MinPoint;
                    Point3d itempt1 = item.GeometricExtents.MaxPoint;
                    itempt0 = new Point3d(itempt0.X, itempt0.Y, 0);
                    itempt1 = new Point3d(itempt1.X, itempt1.Y, 0);
                    XDBBoundLine line1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(itempt0, itempt1);
                    XDBXYZ pt = new XDBXYZ();
                    bool bGotop = CGeo.linelineInterPoint(line, line1, pt);
                    if (bGotop)
                    {
                        // Handles identify texts, so a text already collected is not added twice.
                        DBText inf = listDBTextgot.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (inf == null) // 不存在重复数据
                        {
                            listDBTextgot.Add(item);
                            ifalse++;
                            nfalse = 0;
                            // Removing the hit from listTextPos changes the caller's list, so the
                            // text cannot be collected again in later steps or later calls.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            // At most one text is taken per step.
                            break;
                        }
                    }
                    else
                    {
                        // Fallback probe: a horizontal segment at the probe's lower Y, spanning
                        // the probe's X range.
                        Point3d lease = new Point3d(pt1.X, pt2.Y, 0);
                        Point3d lease1 = new Point3d(pt2.X, pt2.Y, 0);
                        //第二次尝试按照
                        XDBBoundLine line2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(lease, lease1);

                        bGotop = CGeo.linelineInterPoint(line2, line1, pt);
                        if (bGotop)
                        {
                            DBText inf = listDBTextgot.Where(x => x.Handle == item.Handle).FirstOrDefault();
                            if (inf == null) // 不存在重复数据
                            {
                                listDBTextgot.Add(item);
                                ifalse++;
                                nfalse = 0;
                                listTextPos.RemoveAll(s => s.Handle == item.Handle);
                                break;
                            }
                        }
                    }
                }
                // 连续4轮没有查到文字时退出循环
                if (ifalse == 0 && nfalse == 4)
                {
                    break;
                }
            }
            return listDBTextgot;
        }

        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnDelete = false)
        {
            // Distances are measured from the midpoint of the title's extents, and candidates
            // whose insertion point lies above the title's bottom edge are ignored. Matching is by
            // substring after trimming and removing spaces, so "建筑 面积(m2)" matches "建筑面积". Returns
            // null when nothing matches, and the 999999 threshold also rejects a nearest hit
            // farther away than that; with blnDelete the hit is removed from the caller's list.
            Point3d pt3d = textTile.Position;
            Point3d pt3dLeft = textTile.GeometricExtents.MinPoint;
            Point3d pt3dRight = textTile.GeometricExtents.MaxPoint;
            // 偏移一半实现水平方向的对齐
            pt3d = MathKit.GetMidPoint3d(pt3dLeft, pt3dRight);
            // 选择最近的一个
            int index = 0;
            double dMin = 999999999;
            double dis;

            for (int i = 0; i < listTextPos.Count(); i++)
            {
                string strThis = listTextPos[i].TextString;
                strThis = strThis.Trim();
                strThis = strThis.Replace(" ", "");
                if (!strThis.Contains(sTextName))
                    continue;
                // 排除上侧的文字
                if (listTextPos[i].Position.Y > pt3dLeft.Y)
                    continue;

                dis = listTextPos[i].Position.DistanceTo(pt3d);
                if (dis < dMin)
                {
                    dMin = dis;
                    index = i;
                }
            }
            if (dMin > 999999)
                return null;
            DBText result = listTextPos[index];
            if (blnDelete)
                listTextPos.RemoveAt(index);
            return result;
        }
        #endregion

        #region grid2Info
        // 获取里程信息
        public void GetText(string sText)
        {
            // Reads station texts from the TEXT entities on the layer named by sText. A text
            // containing 起始 sets the start station and any other text with a qualifying K sets the
            // end station, with the last one found winning; both are required. Four rows are then
            // appended to MainInfo: start, end, length and a fixed width of 40.
            List<DBText> blockList = new List<DBText>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = { new TypedValue((int)DxfCode.Start, "TEXT"), new TypedValue((int)DxfCode.LayerName, sText) };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult pmtSelRes = ed.SelectAll(sf);
            if (pmtSelRes.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pmtSelRes.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    DBText myText = obj as DBText;
                    blockList.Add(myText);
                }
            }
            if (blockList.Count == 0)
                return;

            string startKm= "";
            string endKm = "";
            List<string> kmlist = new List<string>();
            List<Point3d> ptlist = new List<Point3d>();

            foreach (var text in blockList)
            {
                if (text.TextString.Contains("K"))
                {
                    int index = text.TextString.LastIndexOf('K');
                    // index > 1 requires at least two characters before the last K, so a text that
                    // begins with its station, such as "K12+300", is ignored.
                    if (index > 1)
                    {
                        kmlist.Add(text.TextString.Substring(index));
                        ptlist.Add(text.Position);
                        
                        if (text.TextString.Contains("起始"))
                        {
                            startKm = text.TextString.Substring(index); 
                        }
                        else
                        {
                            endKm = text.TextString.Substring(index);
                        }
                    }
                }
            }

            if (startKm.Length == 0 || endKm.Length == 0)
                return;

            double dLC1 = 0;
            double dLC2 = 0;
            string[] split = new string[] { "+" };

            string str1 = startKm.Substring(1);
            string[] items = str1.Split(split, System.StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 2)
            {
                dLC1 = 1000 * System.Convert.ToDouble(items[0]);
                dLC1 += System.Convert.ToDouble(items[1]);
            }
            string str2 = endKm.Substring(1);
            items = str2.Split(split, System.StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 2)
            {
                dLC2 =1000 * System.Convert.ToDouble(items[0]);
                dLC2 += System.Convert.ToDouble(items[1]);
            }

            // Example: a start of K12+345.6 and an end of K13+100 give a length of 754.4.
            string sText1 = (dLC2 - dLC1).ToString();//起点终点相减
            string sText2 = 40.ToString();//左右线间距离

            listRangeAttatch_MainInfo.Add(new CCoutInfo { index = listRangeAttatch_MainInfo.Count + 1, name = "起点桩号", content = startKm });
            listRangeAttatch_MainInfo.Add(new CCoutInfo { index = listRangeAttatch_MainInfo.Count + 1, name = "终点桩号", content = endKm });
            listRangeAttatch_MainInfo.Add(new CCoutInfo { index = listRangeAttatch_MainInfo.Count + 1, name = "区间附属全长", content = sText1 });
            listRangeAttatch_MainInfo.Add(new CCoutInfo { index = listRangeAttatch_MainInfo.Count + 1, name = "区间附属宽度", content = sText2 });
        }

        // 搜集里程和线路坐标信息
        public void Collect_Licheng(Database db)
        {
            // Pairs labels with values among the model-space texts on layer 规划审查_里程及坐标: each text
            // containing 里程 or X is matched with the nearest other text on the layer, and the pair
            // becomes a row inserted at the front of MainInfo with the label's layout position.
            string sSrcLayer = "规划审查_里程及坐标"; // 线路坐标
            List<DBText> lstDBText = CommonDeal.GetTextCommon(sSrcLayer, "MODEL");

            // 搜集里程信息
            List<DBText> lstDBItem = lstDBText.FindAll(s => s.TextString.Contains("里程"));
            if (lstDBItem == null)
                return;
            // X-containing texts join the work list after the 里程 labels, so they are handled
            // first, because the loop takes items from the end.
            List<DBText> listPtX = lstDBText.FindAll(s => s.TextString.Contains("X"));
            if (listPtX != null)
            {
                lstDBItem.AddRange(listPtX);
            }

            int pidx = 0;
            while (true)
            {
                if (lstDBItem.Count == 0)
                    return;
                // 获取 还没被处理过的 最后一个 
                DBText itemLC = lstDBItem.Last();
                DBText itemLC_Min = itemLC;
                // -1 means no candidate yet; the first other text found seeds the minimum.
                double dmindis = -1;

                // 搜寻值
                foreach (var item in lstDBText)
                {
                    if (item.Handle == itemLC.Handle)
                        continue;
                    double dis = item.Position.DistanceTo(itemLC.Position);
                    if (dmindis < 0)
                    {
                        dmindis = dis;
                        itemLC_Min = item;
                        continue;
                    }
                    if (dis < dmindis)
                    {
                        dmindis = dis;
                        itemLC_Min = item;
                    }
                }
                // When no other text remains on the layer nothing is removed, so the same item is
                // tried again; after 20 such passes the method gives up.
                if (dmindis < 0)
                {
                    pidx++;
                    if (pidx == 20)
                        return;
                    continue;
                }
                // The row's location is the label's position mapped onto the layout through m_vp.
                Point3d ptTrans1 = CommonDeal.TransToLayout_3d(m_vp, itemLC.Position);
                // 【利用规划审查】特定添加：- 起止里程中如果包含对应的X坐标所在位置 
                if (itemLC.TextString.Contains("X"))
                {
                    // Insert(0) places these rows ahead of the Collect_Grid1Info rows, each new
                    // one before the previous; the index assigned here is renumbered later in
                    // Button_Click.
                    listRangeAttatch_MainInfo.Insert(0, new CCoutInfo
                    {
                        index = listRangeAttatch_MainInfo.Count + 1,
                        name = "左右线路相交点坐标",
                        content = itemLC.TextString + "," + itemLC_Min.TextString,
                        location = MathKit.Trans2XYZPoint(ptTrans1)
                    });
                }
                else
                {
                    listRangeAttatch_MainInfo.Insert(0, new CCoutInfo
                    {
                        index = listRangeAttatch_MainInfo.Count + 1,
                        name = itemLC.TextString,
                        content = itemLC_Min.TextString,
                        location = MathKit.Trans2XYZPoint(ptTrans1)
                    });
                }

                // Removing both label and value from lstDBText stops a value from being paired
                // with a second label.
                lstDBText.Remove(itemLC_Min);
                lstDBText.Remove(itemLC);
                lstDBItem.Remove(itemLC);
            }
        }
        #endregion
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Runs one extraction. The window hides so the user can pick entities in the drawing,
            // the four status labels reset to red, and the shared collections are emptied. Then
            // the outline layer is exported, and the collectors run inside one transaction; each
            // non-empty collection turns its status green.
            Hide();
            
            System.Windows.Media.Color addcolor = System.Windows.Media.Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new System.Windows.Media.SolidColorBrush(addcolor);
            status12.Text = "未提取";
            status12.Foreground = new System.Windows.Media.SolidColorBrush(addcolor);
            status2.Text = "未提取";
            status2.Foreground = new System.Windows.Media.SolidColorBrush(addcolor);
            status3.Text = "未提取";
            status3.Foreground = new System.Windows.Media.SolidColorBrush(addcolor);
            sProjectName = projectName.Text;
            ClearData();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Without a window selection the window comes back and nothing is extracted.
            if (!CommonDeal.GetEntityByWindow()) 
            {
                Show();
                return;
            }
            try
            {
                //获取登图文件
                string nameNew = "登图文件.dwg";
                // The DWG goes into the export folder for e_RailwayRangeAttatch; an exception only
                // writes a message, and extraction still proceeds.
                nameNew = OutputBdbManager.GetExportFolder(BdbProfessionType.e_RailwayRangeAttatch) + nameNew;
                CommonDeal.ExportEntityByLayer("规划审查_附属轮廓", nameNew);
            }
            catch (System.Exception error)
            {
                doc.Editor.WriteMessage("捕捉到导出登图的异常：" + error.Message + "\n");
            }
            Show();
            // All collectors run inside this one transaction, which is committed after the last of
            // them.
            using (Transaction transx1 = db.TransactionManager.StartTransaction())
            {
                // 获取图纸空间viewport，用于坐标系转换
                if (m_vp == null)
                {
                    // Fetched once and cached in the field for later clicks on this window.
                    m_vp = CommonDeal.GetViewPort(db);
                }

                // Order matters: Collect_Grid1Info rebuilds groupedLines, which Collect_Grid2Info
                // and GetPostionInfo then read.
                Collect_Grid1Info();
                Collect_Grid2Info();

                try
                {
                    // Any exception from the control-point reader is swallowed, keeping the points
                    // added so far and letting the remaining collectors run.
                    GetPostionInfo();
                }
                catch (System.Exception)
                {

                }

                Collect_DesignInfo();
                // Runs last, so the rows it inserts at the front come before the indicator table
                // rows.
                Collect_Licheng(db);

                transx1.Commit();
            }

            System.Windows.Media.Color resultcolor = System.Windows.Media.Color.FromRgb(0, 255, 0);
            if (listRangeAttatch_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new System.Windows.Media.SolidColorBrush(resultcolor);
                //序号[1~n]重新排序为连续的自然数
                int m = 1;
                // Example: three table rows indexed 1 to 3, followed by two inserted station rows,
                // leave indexes [5, 4, 1, 2, 3]; this loop rewrites them as 1 to 5 in list order.
                foreach (var item in listRangeAttatch_MainInfo)
                    item.index = m++;
            }
            if (listRangeAttatch_BuildingInfo.Count > 0)
            {
                status12.Text = "提取成功";
                status12.Foreground = new System.Windows.Media.SolidColorBrush(resultcolor);
            }
            if (listRangeAttatch_PointInfo.Count > 0) 
            {
                status2.Text = "提取成功";
                status2.Foreground = new System.Windows.Media.SolidColorBrush(resultcolor);
            }
            if (listRangeAttatch_DesignInfo.Count > 0) 
            {
                status3.Text = "提取成功";
                status3.Foreground = new System.Windows.Media.SolidColorBrush(resultcolor);
            }
        }

        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Export requires, in this order, a project name, the three required collections and a
            // selected plot style, stopping with a warning at the first one missing.
            sProjectName =  projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            else if (IsHaveNullDatas())
            {
                return;
            }
            // The style is read from SelectedItem into the static CommonDeal.m_StyleSheet, which
            // is also passed to the export call.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if(CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // A fresh TotalData replaces any previous one before InitDataInfo_RangeAttatch fills
            // it; the project name is set after that initialization.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_RangeAttatch();
            TotalData td = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;

            // The self-check dialog is modal, and the export only runs when its IsExport is true
            // after it closes.
            RedactionManager.UI.CheckTable.SelfCheck_RangeAttatch sc = RedactionManager.UI.CheckTable.SelfCheck_RangeAttatch.GetInstance(td, true);
            sc.WindowState = WindowState.Normal;
            sc.ShowDialog();
            if (sc.IsExport)
            {
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_RailwayRangeAttatch, true, "", "", CommonDeal.m_StyleSheet);
            }
        }

        // 自然顺序比较（数字按数值比较）
        public class NaturalSortComparer : IComparer<string>
        {
            /// <summary>
            /// Natural-order comparison: strings are split into digit runs and non-digit runs and
            /// compared run by run. Null sorts before any string and two nulls are equal.
            /// </summary>
            public int Compare(string x, string y)
            {
                if (x == null && y == null)
                    return 0;
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;

                // Splits into alternating digit and non-digit runs, e.g. "K12+3" becomes ["K",
                // "12", "+", "3"].
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(\\d+|\\D+)");
                string[] partsX = regex.Matches(x).Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();
                string[] partsY = regex.Matches(y).Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();

                int count = System.Math.Min(partsX.Length, partsY.Length);
                for (int i = 0; i < count; i++)
                {
                    string partX = partsX[i];
                    string partY = partsY[i];
                    int numX, numY;
                    // When both runs are numbers they compare as integers, so "K2" sorts before
                    // "K10"; a digit run too long for int falls back to the text comparison.
                    if (int.TryParse(partX, out numX) && int.TryParse(partY, out numY))
                    {
                        int result = numX.CompareTo(numY);
                        if (result != 0)
                            return result;
                    }
                    else
                    {
                        // Text runs compare ordinally, ignoring case.
                        int result = string.Compare(partX, partY, StringComparison.OrdinalIgnoreCase);
                        if (result != 0)
                            return result;
                    }
                }
                // With all shared runs equal, the string with fewer runs comes first, e.g. "A1"
                // before "A1b".
                return partsX.Length.CompareTo(partsY.Length);
            }
        }
    }
}
