/*
 * Reads station-body tables and labels from the active AutoCAD drawing into three static
 * observable collections, shows them in three grids, and hands them to the export step.
 * Button_Click hides the window so the user can pick an area with CommonDeal.GetEntityByWindow,
 * exports the station contour layer, then runs the Collect_* readers inside one transaction. Each
 * table reader works the same way: it finds a header text below a title with GetNearTextByName,
 * walks down its column with GetInteractText, and builds cell bands from horizontal and vertical
 * table lines. It then joins the texts that fall in each band. Button_output checks that the
 * collected data and settings are present, shows a self-check dialog, and exports only when that
 * dialog confirms. The collections are cleared by the constructor and by every extraction, so each
 * run starts empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using MeldaVel.interactive.input;

namespace MeldaVel
{
    /// <summary>
    /// 车站主体信息提取与导出
    /// </summary>
    public partial class FormUnderStationMain : Window
    {
        /// <summary>
        /// Project name typed by the user; it is copied from the text box on both extraction and
        /// export, and export requires it to be non-empty.
        /// </summary>
        public static string sProjectName;

        /// <summary>
        /// The three collections are static, so they outlive any single window instance and are
        /// reachable outside it. Grid1 shows main technical parameters, Grid2 control coordinate
        /// points and Grid3 design standards.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listUnderStationMain_MainInfo = new ObservableCollection<CCoutInfo>();
        public static ObservableCollection<CPointInfo> listUnderStationMain_PointInfo = new ObservableCollection<CPointInfo>();
        public static ObservableCollection<CCoutInfo> listUnderStationMain_DesignInfo = new ObservableCollection<CCoutInfo>();

        /// <summary>
        /// Viewport used to map model-space points onto the layout. It is fetched once, on the
        /// first extraction, and reused after that.
        /// </summary>
        private Viewport m_vp = null;

        /// <summary>
        /// Empties all three collections. It is called on construction and at the start of each
        /// extraction, so rows from a previous drawing never mix with new ones.
        /// </summary>
        private void ClearData()
        {
            listUnderStationMain_MainInfo.Clear();
            listUnderStationMain_PointInfo.Clear();
            listUnderStationMain_DesignInfo.Clear();
        }

        /// <summary>
        /// Returns true, after warning the user, when either the main-parameter table or the
        /// control-point table is empty. The design-standard table may be empty without blocking
        /// export.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listUnderStationMain_MainInfo.Count == 0 || listUnderStationMain_PointInfo.Count == 0)
            {
                MessageBox.Show("【主要技术参数指标表】、【控制坐标点】这两个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Binds each grid to its static collection before clearing. Because the bindings point at
        /// the same collection objects, clearing and refilling them later updates the grids without
        /// rebinding.
        /// </summary>
        public FormUnderStationMain()
        {
            InitializeComponent();
            Grid1.DataContext = listUnderStationMain_MainInfo;
            Grid2.DataContext = listUnderStationMain_PointInfo;
            Grid3.DataContext = listUnderStationMain_DesignInfo;
            ClearData();

            // The plot style names are read from the active layout through the COM document
            // object, so a drawing must be open when the window is built.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AutoCAD.AcadDocument acadDoc = (AutoCAD.AcadDocument)doc.GetAcadDocument();
            string[] styleNames = acadDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = styleNames;
            // Presets the style box to a default name. Export reads SelectedItem, not Text, and
            // refuses to export when SelectedItem is null.
            ComboStyleSheet.Text = "monochrome.ctb";

            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);
        }

        /// <summary>
        /// Keeps both stack panels as wide as the window. When the window is maximized they are set
        /// to a fixed 1940 instead of following Width.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
            }
        }

        /// <summary>
        /// On close, queues a LISP cancel expression to the active document's command line so that
        /// any pending AutoCAD prompt is ended.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Escape closes the window, which in turn triggers the command-line cancel in
        /// Window_Closed.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }

        /// <summary>
        /// Returns the name and height of the tallest row in a table. strListContent holds column
        /// headers; the header "名称" fills the name list and any other header fills the height list.
        /// Both lists are read top to bottom, so they pair by position. For example, heights
        /// "12.5", "30", "8" sort to "30" first, IndexOf gives 1, and the result is name[1] with
        /// "30". double.Parse throws on a height cell that is not a number.
        /// </summary>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            List<string> listName = new List<string>();
            List<string> listHeight = new List<string>();
            foreach (string content in strListContent)
            {
                DBText text = GetTargerText(sTextLayer, strTable, content);
                // Type 1 returns the nearest horizontal-crossing curves above and below the
                // header; type 2 returns those to its right and its left. Index 0 is the upper or
                // right one, index 1 the lower or left one.
                List<Curve> rowLines = GetNearrestLine(sPLineLayer, text, 1);
                List<Curve> columnLines = GetNearrestLine(sPLineLayer, text, 2);
                // The region starts on the line under the header row, between the right and left
                // column lines. It reaches down to those column lines' end points, so it covers
                // the cells under the header in that column.
                Point3d pt1 = rowLines[1].GetClosestPointTo(columnLines[0].StartPoint, false);
                Point3d pt2 = rowLines[1].GetClosestPointTo(columnLines[1].StartPoint, false);
                Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { pt1, pt2, columnLines[1].EndPoint, columnLines[0].EndPoint });
                if (content == "名称")
                    listName = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    listHeight = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
            }

            List<string> listSorted = new List<string>(listHeight);
            // Sorts a copy in descending numeric order so that listHeight keeps the row order
            // needed to find the matching name.
            listSorted.Sort((a, b) => double.Parse(b).CompareTo(double.Parse(a)));
            int index = listHeight.IndexOf(listSorted[0]);
            return new List<string>() { listName[index], listHeight[index] };
        }

        /// <summary>
        /// Reads the value written to the right of a label in the same table row. Returns "" when
        /// the label text cannot be found near the table title, and also when the label is the last
        /// text in its row.
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            DBText text = GetTargerText(sTextLayer, strTable, strContent);
            if (text == null)
                return "";

            List<Curve> lines = GetNearrestLine(sPLineLayer, text, 1);
            // The polygon is bounded by the row lines above and below the label, taken from the
            // upper line's start and end and back along the lower line. It therefore spans the
            // whole row, as far as those lines reach.
            Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { lines[0].StartPoint, lines[0].EndPoint, lines[1].EndPoint, lines[1].StartPoint });
            List<string> listText = GetTextInEdge("PUB_TAB", ptsCrossing, "X");
            return GetNextString(listText, strContent);
        }

        /// <summary>
        /// Scans every TEXT entity in the drawing. It keeps the last one whose string equals
        /// sOriginalText as the anchor and every exact match of sTargerText as candidates. It
        /// returns the candidate nearest the anchor, or null when either is missing. With the
        /// "&lt;=" test, a tie goes to the later candidate.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> listTarget = new List<DBText>();
            DBText textOriginal = null;
            DBText textResult = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "TEXT") };
            SelectionFilter filter = new SelectionFilter(values);
            PromptSelectionResult result = ed.SelectAll(filter);
            if (result.Status == PromptStatus.OK)
            {
                foreach (ObjectId id in result.Value.GetObjectIds())
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    DBText text = (DBText)obj;
                    if (text.TextString == sOriginalText)
                        textOriginal = text;
                    else if (text.TextString == sTargerText)
                        listTarget.Add(text);
                }
            }

            if (listTarget.Count == 0 || textOriginal == null)
                return null;

            // Seeding with the first candidate's distance guarantees that at least that candidate
            // passes the "<=" test, so textResult is never left null once candidates exist.
            double dMinDist = listTarget[0].Position.DistanceTo(textOriginal.Position);
            foreach (DBText text in listTarget)
            {
                if (text.Position.DistanceTo(textOriginal.Position) <= dMinDist)
                {
                    textResult = text;
                    dMinDist = text.Position.DistanceTo(textOriginal.Position);
                }
            }
            return textResult;
        }

        /// <summary>
        /// Finds the closest LINE or LWPOLYLINE on sPLineLayer on each side of the text position.
        /// Distance is judged only by each curve's start point, and the result list may hold null
        /// when no curve lies on a side.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve curveUp = null;
            Curve curveDown = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The filter is an OR of two ANDs, so it selects entities that are either lightweight
            // polylines or lines, in both cases on the given layer.
            TypedValue[] values = new TypedValue[]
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
            SelectionFilter filter = new SelectionFilter(values);
            PromptSelectionResult result = ed.SelectAll(filter);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (result.Status == PromptStatus.OK)
            {
                ObjectId[] ids = result.Value.GetObjectIds();
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in ids)
                    {
                        // The third argument opens erased objects as well, so erased curves on the
                        // layer can also take part in the search.
                        Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead, true);
                        if (ent == null)
                            continue;

                        Curve curve = (Curve)ent;
                        Point3d ptText = pText.Position;
                        // Type 1 looks for row lines. A curve is considered only if its X span
                        // straddles the text, meaning its two ends are not both left or both right
                        // of the text position.
                        if (iType == 1)
                        {
                            bool bOneSide = (curve.StartPoint.X < ptText.X && curve.EndPoint.X < ptText.X)
                                         || (curve.StartPoint.X > ptText.X && curve.EndPoint.X > ptText.X);
                            if (bOneSide)
                                continue;
                            // The first qualifying curve on each side seeds curveUp or curveDown,
                            // so the comparisons that follow never read a null reference.
                            if (curveUp == null && curve.StartPoint.Y >= ptText.Y)
                                curveUp = curve;
                            if (curveDown == null && curve.StartPoint.Y <= ptText.Y)
                                curveDown = curve;
                            // Keeps the curve with the smallest non-negative vertical gap. A curve
                            // whose start Y equals the text Y satisfies both sides but is tested
                            // against the upper side first.
                            if (curve.StartPoint.Y >= ptText.Y && curve.StartPoint.Y - ptText.Y <= curveUp.StartPoint.Y - ptText.Y)
                                curveUp = curve;
                            else if (curve.StartPoint.Y <= ptText.Y && ptText.Y - curve.StartPoint.Y <= ptText.Y - curveDown.StartPoint.Y)
                                curveDown = curve;
                        }
                        else if (iType == 2)
                        {
                            // Type 2 is the same search turned 90 degrees: the curve's Y span must
                            // straddle the text, and curves are compared by start X to the right
                            // (curveUp) and to the left (curveDown).
                            bool bOneSide = (curve.StartPoint.Y < ptText.Y && curve.EndPoint.Y < ptText.Y)
                                         || (curve.StartPoint.Y > ptText.Y && curve.EndPoint.Y > ptText.Y);
                            if (bOneSide)
                                continue;
                            if (curveUp == null && curve.StartPoint.X >= ptText.X)
                                curveUp = curve;
                            if (curveDown == null && curve.StartPoint.X <= ptText.X)
                                curveDown = curve;
                            if (curve.StartPoint.X >= ptText.X && curve.StartPoint.X - ptText.X <= curveUp.StartPoint.X - ptText.X)
                                curveUp = curve;
                            else if (curve.StartPoint.X <= ptText.X && ptText.X - curve.StartPoint.X <= ptText.X - curveDown.StartPoint.X)
                                curveDown = curve;
                        }
                    }
                }
            }
            return new List<Curve>() { curveUp, curveDown };
        }

        /// <summary>
        /// Returns the strings of TEXT entities on sTextLayer that lie entirely inside the polygon.
        /// With "X" they are ordered left to right, with "Y" top to bottom, and any other value
        /// leaves them in selection order.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> listResult = new List<string>();
            List<DBText> listText = new List<DBText>();
            TypedValue[] values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextLayer)
            };
            SelectionFilter filter = new SelectionFilter(values);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Window-polygon selection only takes entities fully enclosed by the polygon, so text
            // that crosses a cell border is left out.
            PromptSelectionResult result = ed.SelectWindowPolygon(ptsCrossing, filter);
            if (result.Status == PromptStatus.OK)
            {
                foreach (ObjectId id in result.Value.GetObjectIds())
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    listText.Add((DBText)obj);
                }
            }

            if (strSortBy == "X")
            {
                listText.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));
            }
            else if (strSortBy == "Y")
            {
                // The comparison is reversed (b against a) so that the largest Y, the topmost
                // text, comes first.
                listText.Sort((a, b) => b.Position.Y.CompareTo(a.Position.Y));
            }

            foreach (DBText text in listText)
            {
                listResult.Add(text.TextString);
            }
            return listResult;
        }

        /// <summary>
        /// Returns the element after the first exact match. For example, ["面积", "1200"] with "面积"
        /// gives "1200". It returns an empty string when the text is absent or is the last element.
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index < listTextString.Count - 1)
            {
                return listTextString[index + 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Reads exactly two aligned dimensions on the plan annotation layer and records them as
        /// main-table rows 1 and 2. Any other count adds nothing.
        /// </summary>
        private void GetRiverWidth(Transaction transaction, string sPLineLayer, Database db)
        {
            TypedValue[] values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "DIMENSION"),
                new TypedValue((int)DxfCode.LayerName, "平面图标注")
            };
            SelectionFilter filter = new SelectionFilter(values);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult result = ed.SelectAll(filter);
            if (result.Status != PromptStatus.OK)
                return;

            List<AlignedDimension> listDim = new List<AlignedDimension>();
            foreach (ObjectId id in result.Value.GetObjectIds())
            {
                // The "as" cast leaves out dimensions of other kinds, such as rotated or radial
                // ones, so only aligned dimensions are counted.
                AlignedDimension dim = transaction.GetObject(id, OpenMode.ForRead) as AlignedDimension;
                if (dim != null)
                    listDim.Add(dim);
            }
            if (listDim.Count != 2)
                return;

            // The dimension whose text override contains "~" is taken as the opening width and the
            // other one as the bottom width, whichever order selection returned them in.
            if (listDim[0].DimensionText.Contains("~"))
            {
                listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = 1, name = "设计车站主体开口宽", content = listDim[0].DimensionText });
                listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = 2, name = "设计车站主体底宽", content = listDim[1].DimensionText });
            }
            else
            {
                listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = 1, name = "设计车站主体开口宽", content = listDim[1].DimensionText });
                listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = 2, name = "设计车站主体底宽", content = listDim[0].DimensionText });
            }
        }

        /// <summary>
        /// Records the start and end coordinates of the single station centre-line polyline. It
        /// uses the two chainage-tagged blocks on sBlockLayer to decide which end is the start. It
        /// returns without adding rows when there is not exactly one polyline and exactly two
        /// chainage attributes.
        /// </summary>
        public void GetCenterLineInfo(string sBlockLayer)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, "车站主体中线")
            };
            SelectionFilter filter = new SelectionFilter(values);
            PromptSelectionResult result = ed.SelectAll(filter);
            if (result.Status != PromptStatus.OK)
                return;

            List<Polyline> listPline = new List<Polyline>();
            foreach (ObjectId id in result.Value.GetObjectIds())
            {
                listPline.Add((Polyline)id.GetObject(OpenMode.ForRead));
            }
            if (listPline.Count != 1)
                return;

            Polyline centerLine = listPline[0];
            List<BlockReference> listBlock = new List<BlockReference>();
            List<string> listStake = new List<string>();

            values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "INSERT"),
                new TypedValue((int)DxfCode.LayerName, sBlockLayer)
            };
            filter = new SelectionFilter(values);
            result = ed.SelectAll(filter);
            if (result.Status != PromptStatus.OK)
                return;

            ObjectId[] blockIds = result.Value.GetObjectIds();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in blockIds)
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    BlockReference block = (BlockReference)obj;
                    foreach (ObjectId attId in block.AttributeCollection)
                    {
                        AttributeReference attRef = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                        // Only attribute values containing "+" are treated as chainages; other
                        // attributes on the same block are ignored.
                        if (attRef.TextString.Contains("+"))
                        {
                            listStake.Add(attRef.TextString);
                        }
                    }
                    listBlock.Add(block);
                }
            }
            // listStake and listBlock are paired by index, so the pairing below holds when each
            // block contributes exactly one "+" attribute.
            if (listStake.Count != 2)
                return;

            CultureInfo culture = new CultureInfo("en-US");
            string sStartCoord;
            string sEndCoord;
            // When listStake[0] compares as -1 against listStake[1] under the current culture, the
            // first block carries the lower chainage and is the start. Otherwise the second block
            // is used.
            BlockReference startBlock = listStake[0].CompareTo(listStake[1]) == -1 ? listBlock[0] : listBlock[1];
            double distToStart = startBlock.Position.DistanceTo(centerLine.StartPoint);
            double distToEnd = startBlock.Position.DistanceTo(centerLine.EndPoint);
            // The polyline end nearer the start block becomes the start coordinate, so the output
            // follows increasing chainage whatever direction the polyline was drawn in.
            if (distToStart < distToEnd)
            {
                // en-US formatting makes the coordinates use a dot as the decimal separator and
                // show one decimal place, whatever the machine locale.
                sStartCoord = centerLine.StartPoint.ToString("f1", culture);
                sEndCoord = centerLine.EndPoint.ToString("f1", culture);
            }
            else
            {
                sStartCoord = centerLine.EndPoint.ToString("f1", culture);
                sEndCoord = centerLine.StartPoint.ToString("f1", culture);
            }

            listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = listUnderStationMain_MainInfo.Count + 1, name = "车站主体起始点坐标", content = sStartCoord });
            listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = listUnderStationMain_MainInfo.Count + 1, name = "车站主体终止点坐标", content = sEndCoord });
        }

        /// <summary>
        /// Adds the floor-count and height rows, above and below ground, from the parameters table,
        /// reading only the row of the first serial number. It must run after Collect_Grid1Info,
        /// because it copies the table rectangle from the first existing entry.
        /// </summary>
        public void Collect_Grid1Add()
        {
            string sTitleLayer = "*";
            string sTextLayer = "*";
            List<DBText> listTitleText = CommonDeal.GetTextCommonByWindow(sTitleLayer, LayoutManager.Current.CurrentLayout);
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(sTextLayer, LayoutManager.Current.CurrentLayout);

            // This title must match exactly, unlike Collect_Grid1Info, which accepts any text
            // containing its title phrase.
            DBText textTitle = listTitleText.Find(s => s.TextString.Equals("车站主体及附属建筑主要技术参数指标"));
            if (textTitle == null)
                return;

            // The "序号" header is searched below the title. The sub-headers "地上" and "地下" are then
            // searched below their own parent header, "层数" or "高度", so each one resolves to the
            // sub-header nearest that parent.
            DBText textNum = GetNearTextByName(textTitle, listText, "序号");
            if (textNum == null)
                return;

            double dLeft = 0;
            // GetInteractText removes every text it returns from listText, so these serial numbers
            // and later column values are no longer available to the searches that follow.
            List<DBText> listNum = GetInteractText(textNum, listText, dLeft, 0);
            if (listNum.Count == 0)
                return;

            DBText textFloor = GetNearTextByName(textTitle, listText, "层数");
            if (textFloor == null)
                return;
            DBText textFloorUp = GetNearTextByName(textFloor, listText, "地上");
            if (textFloorUp == null)
                return;
            DBText textFloorDown = GetNearTextByName(textFloor, listText, "地下");
            if (textFloorDown == null)
                return;

            Point3d ptMin = textFloorUp.Bounds.Value.MinPoint;
            Point3d ptMax = textFloorUp.Bounds.Value.MaxPoint;
            double dWidth = ptMax.X - ptMin.X;
            // Widens the downward scan to the left by 20% of the "地上" header width so that values
            // slightly offset from the header are still caught. For example, a header 5 units wide
            // adds 1 unit. The height columns reuse this same margin.
            dLeft = dWidth * 0.2;
            List<DBText> listFloorUp = GetInteractText(textFloorUp, listText, dLeft, 0);
            List<DBText> listFloorDown = GetInteractText(textFloorDown, listText, dLeft, 0);

            DBText textHeight = GetNearTextByName(textTitle, listText, "高度");
            if (textHeight == null)
                return;
            DBText textHeightUp = GetNearTextByName(textHeight, listText, "地上");
            if (textHeightUp == null)
                return;
            DBText textHeightDown = GetNearTextByName(textHeight, listText, "地下");
            if (textHeightDown == null)
                return;
            List<DBText> listHeightUp = GetInteractText(textHeightUp, listText, dLeft, 0);
            List<DBText> listHeightDown = GetInteractText(textHeightDown, listText, dLeft, 0);

            XYZPoint ptLeftDown = new XYZPoint();
            XYZPoint ptRightUp = new XYZPoint();
            // New rows share the table rectangle of the first main entry so that they point to the
            // same place on the layout. When the collection is empty they keep default points.
            if (listUnderStationMain_MainInfo.Count > 0)
            {
                ptLeftDown = listUnderStationMain_MainInfo.First().ptLeftDown;
                ptRightUp = listUnderStationMain_MainInfo.First().ptRightUp;
            }

            foreach (DBText text in listNum)
            {
                ptMin = text.Bounds.Value.MinPoint;
                ptMax = text.Bounds.Value.MaxPoint;
                double dHeight = ptMax.Y - ptMin.Y;
                // The row band is the number's text box extended by 20% of its height each way.
                // For example, a box from Y=100 to Y=103 gives a band from 99.4 to 103.6.
                double dMin = ptMin.Y - dHeight * 0.2;
                double dMax = ptMax.Y + dHeight * 0.2;
                string sFloorUp = CommonDeal.Collect_CellInfo(dMin, dMax, listFloorUp);
                string sFloorDown = CommonDeal.Collect_CellInfo(dMin, dMax, listFloorDown);
                string sHeightUp = CommonDeal.Collect_CellInfo(dMin, dMax, listHeightUp);
                string sHeightDown = CommonDeal.Collect_CellInfo(dMin, dMax, listHeightDown);
                listUnderStationMain_MainInfo.Add(new CCoutInfo()
                {
                    index = listUnderStationMain_MainInfo.Count + 1,
                    name = "层数（地上—地下）",
                    content = string.Format("{0},{1}", string.IsNullOrEmpty(sFloorUp) ? "/" : sFloorUp, sFloorDown),
                    ptLeftDown = ptLeftDown,
                    ptRightUp = ptRightUp
                });
                listUnderStationMain_MainInfo.Add(new CCoutInfo()
                {
                    index = listUnderStationMain_MainInfo.Count + 1,
                    name = "高度(m)（地上—地下）",
                    content = string.Format("{0},{1}", string.IsNullOrEmpty(sHeightUp) ? "/" : sHeightUp, sHeightDown),
                    ptLeftDown = ptLeftDown,
                    ptRightUp = ptRightUp
                });
                // Only the first serial-number row is turned into entries; the loop ends after one
                // pass.
                break;
            }
        }

        /// <summary>
        /// Delegates to CommonDeal, which locates the table titled "设计标准表" on any layer and fills
        /// the design collection through the ref parameter.
        /// </summary>
        public void Collect_DesignInfo()
        {
            string sTitleLayer = "*";
            string sTextLayer = "*";
            CommonDeal.Collect_DesignInfo(sTitleLayer, sTextLayer, "设计标准表", ref listUnderStationMain_DesignInfo);
        }

        /// <summary>
        /// Builds one main entry per serial-number row of the parameters table, joining the "项目"
        /// cells as the name and the "描述" cells as the content. It then stamps every main entry
        /// with the bounding rectangle of the rows it read.
        /// </summary>
        public void Collect_Grid1Info()
        {
            string sTextLayer = "*";
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(sTextLayer, LayoutManager.Current.CurrentLayout);
            DBText textTitle = listText.Find(s => s.TextString.Contains("主要技术参数指标表"));
            if (textTitle == null)
                return;
            // The title text is removed from the candidates so that a header search can never
            // match the title itself.
            listText.Remove(textTitle);

            DBText textNum = GetNearTextByName(textTitle, listText, "序号");
            if (textNum == null)
                return;

            List<DBText> listNum = GetInteractText(textNum, listText, 0, 0);
            if (listNum.Count == 0)
                return;

            double dLeft = 0;
            double dRight = 0;
            string sLineLayer = "*";
            List<XDBBoundLine> listVerticalLine = new List<XDBBoundLine>();
            List<XDBBoundLine> listHorizalLine = new List<XDBBoundLine>();
            List<Line> lines = CommonDeal.GetLineCommon(sLineLayer, LayoutManager.Current.CurrentLayout);
            List<Polyline> plines = CommonDeal.GetPlines(false, sLineLayer, LayoutManager.Current.CurrentLayout, "");
            List<XDBBoundLine> listLineBound = new List<XDBBoundLine>();
            List<XDBBoundLine> listPLineBound = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(lines, listLineBound, null);
            CommonDeal.TransPLine2XDBBoundLine(plines, listPLineBound, true, null);

            // Lines and polyline segments are split into vertical (same X) and horizontal (same Y)
            // table borders. Anything slanted goes into neither list.
            foreach (XDBBoundLine line in listLineBound)
            {
                if (MathKit.IsSameX(line))
                    listVerticalLine.Add(line);
                else if (MathKit.IsSameY(line))
                    listHorizalLine.Add(line);
            }
            foreach (XDBBoundLine line in listPLineBound)
            {
                if (MathKit.IsSameX(line))
                    listVerticalLine.Add(line);
                else if (MathKit.IsSameY(line))
                    listHorizalLine.Add(line);
            }

            // The vertical range runs from 1 unit below the header's bottom edge to 2 units below
            // the last serial number's bottom edge, so every data row sits inside it.
            double dTop = textNum.Bounds.Value.MinPoint.Y - 1;
            double dBottom = listNum.Last().Bounds.Value.MinPoint.Y - 2;
            Point3d ptMin = textNum.Bounds.Value.MinPoint;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;
            double dWidth = ptMax.X - ptMin.X;

            DBText textItem = GetNearTextByName(textTitle, listText, "项目");
            if (textItem == null)
                return;
            List<DBText> listItem = new List<DBText>();
            // GetLeftRightRange sets dLeft and dRight from the vertical borders around the header,
            // searching up to 15 header widths away. dLeft and dRight are reused by the next
            // column, so each call must succeed before its collection runs.
            if (!CommonDeal.GetLeftRightRange(listVerticalLine, textItem, ref dLeft, ref dRight, dWidth * 15))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dTop, dBottom, listText, listItem);

            DBText textDesc = GetNearTextByName(textTitle, listText, "描述");
            if (textDesc == null)
                return;
            List<DBText> listDesc = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listVerticalLine, textDesc, ref dLeft, ref dRight, dWidth * 15))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dTop, dBottom, listText, listDesc);

            List<double> listPosX = new List<double>();
            List<double> listPosY = new List<double>();
            foreach (DBText text in listNum)
            {
                ptMin = text.Bounds.Value.MinPoint;
                ptMax = text.Bounds.Value.MaxPoint;
                double dHeight = ptMax.Y - ptMin.Y;
                // The row band starts at 80% of the text height on each side. For example, a box
                // from Y=100 to Y=103 gives 97.6 to 105.4. GetUpDownRange then adjusts it using
                // horizontal borders within 5 header widths, and a row whose borders cannot be
                // found is skipped.
                double dMin = ptMin.Y - dHeight * 0.8;
                double dMax = ptMax.Y + dHeight * 0.8;
                if (!CommonDeal.GetUpDownRange(listHorizalLine, text, ref dMax, ref dMin, dWidth * 5))
                    continue;

                Point3d ptLast = new Point3d();
                // ptLast ends up at the position of the rightmost text in the description cell, or
                // in the name cell when the description cell is empty. It stays at the origin when
                // both cells are empty.
                string sName = GetMergeCellInfo(dMin, dMax, listItem, ref ptLast);
                string sContent = GetMergeCellInfo(dMin, dMax, listDesc, ref ptLast);
                listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = listUnderStationMain_MainInfo.Count + 1, name = sName, content = sContent });
                listPosX.Add(text.Position.X);
                listPosX.Add(ptLast.X);
                listPosY.Add(text.Position.Y);
                listPosY.Add(ptLast.Y);
            }

            // Sorting X and Y separately gives the smallest and largest of each, so the first and
            // last values form a lower-left and upper-right corner around all rows read.
            listPosX.Sort();
            listPosY.Sort();
            if (listPosX.Count > 0 && listPosY.Count > 0)
            {
                Point3d ptLeftDown = new Point3d(listPosX.First(), listPosY.First(), 0);
                Point3d ptRightUp = new Point3d(listPosX.Last(), listPosY.Last(), 0);
                // The rectangle is written to every main entry, including rows added before this
                // method ran.
                foreach (CCoutInfo info in listUnderStationMain_MainInfo)
                {
                    info.ptLeftDown = MathKit.Trans2XYZPoint(ptLeftDown);
                    info.ptRightUp = MathKit.Trans2XYZPoint(ptRightUp);
                }
            }
        }

        /// <summary>
        /// Joins, from left to right and with no separator, the texts whose box midpoint lies
        /// strictly inside (dMin, dMax). This lets a cell split across several text entities read
        /// as one string. ptPos is set to the rightmost text's position and is left unchanged when
        /// the band is empty.
        /// </summary>
        public string GetMergeCellInfo(double dMin, double dMax, List<DBText> listText, ref Point3d ptPos)
        {
            string sResult = "";
            List<DBText> listCell = new List<DBText>();
            foreach (DBText text in listText)
            {
                Point3d ptMin = text.Bounds.Value.MinPoint;
                Point3d ptMax = text.Bounds.Value.MaxPoint;
                Point3d ptMid = MathKit.GetMidPoint3d(ptMin, ptMax);
                if (ptMid.Y > dMin && ptMid.Y < dMax)
                {
                    listCell.Add(text);
                }
            }

            listCell.Sort((t1, t2) => t1.Position.X.CompareTo(t2.Position.X));
            foreach (DBText text in listCell)
            {
                sResult += text.TextString;
            }
            if (listCell.Count > 0)
                ptPos = listCell.Last().Position;
            return sResult;
        }

        /// <summary>
        /// Reads every control-point coordinate table in the picked area. Each title containing the
        /// heading is handled separately, and all tables share the same border lists and text pool.
        /// </summary>
        public void Collect_ControlPoint()
        {
            string sTextLayer = "*";
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(sTextLayer, LayoutManager.Current.CurrentLayout);
            List<DBText> listTitle = listText.FindAll(s => s.TextString.Contains("主体结构外轮廓拐点坐标表"));

            string sLineLayer = "*";
            List<XDBBoundLine> listVerticalLine = new List<XDBBoundLine>();
            List<XDBBoundLine> listHorizalLine = new List<XDBBoundLine>();
            List<Line> lines = CommonDeal.GetLineCommon(sLineLayer, LayoutManager.Current.CurrentLayout);
            List<Polyline> plines = CommonDeal.GetPlines(false, sLineLayer, LayoutManager.Current.CurrentLayout, "");
            List<XDBBoundLine> listLineBound = new List<XDBBoundLine>();
            List<XDBBoundLine> listPLineBound = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(lines, listLineBound, null);
            CommonDeal.TransPLine2XDBBoundLine(plines, listPLineBound, true, null);

            foreach (XDBBoundLine line in listLineBound)
            {
                if (MathKit.IsSameX(line))
                    listVerticalLine.Add(line);
                else if (MathKit.IsSameY(line))
                    listHorizalLine.Add(line);
            }
            foreach (XDBBoundLine line in listPLineBound)
            {
                if (MathKit.IsSameX(line))
                    listVerticalLine.Add(line);
                else if (MathKit.IsSameY(line))
                    listHorizalLine.Add(line);
            }

            foreach (DBText textTitle in listTitle)
            {
                // Removing each title before its table is read keeps it from being taken as a
                // header, and texts consumed by one table stay out of the pool for the next.
                listText.Remove(textTitle);
                Collect_ControlPoint_Single(textTitle, listText, listHorizalLine, listVerticalLine);
            }
        }

        /// <summary>
        /// Finds the header row of one coordinate table and splits it into groups of three headers
        /// ("点号", "X", "Y"). This handles several sub-tables placed side by side under one title.
        /// </summary>
        public void Collect_ControlPoint_Single(DBText textTitle, List<DBText> listTextPos, List<XDBBoundLine> listHorizalLine, List<XDBBoundLine> listVerticalLine)
        {
            DBText textX = GetNearTextByName(textTitle, listTextPos, "X");
            if (textX == null)
                return;

            Point3d ptMin = textX.Bounds.Value.MinPoint;
            Point3d ptMax = textX.Bounds.Value.MaxPoint;
            double dWidth = ptMax.X - ptMin.X;
            double dHeightMin = 0;
            double dHeightMax = 0;
            // The header row's vertical limits come from the horizontal borders around the "X"
            // header, searched within 5 header widths. Without them no headers are collected.
            if (!CommonDeal.GetUpDownRange(listHorizalLine, textX, ref dHeightMax, ref dHeightMin, dWidth * 5))
                return;

            List<DBText> listHeader = listTextPos.FindAll(s => s.TextString.Contains("点号") && s.Position.Y > dHeightMin && s.Position.Y < dHeightMax);
            List<DBText> listHeaderX = listTextPos.FindAll(s => s.TextString.Contains("X") && s.Position.Y > dHeightMin && s.Position.Y < dHeightMax);
            List<DBText> listHeaderY = listTextPos.FindAll(s => s.TextString.Contains("Y") && s.Position.Y > dHeightMin && s.Position.Y < dHeightMax);
            listHeader.AddRange(listHeaderX);
            listHeader.AddRange(listHeaderY);
            listHeader.Sort((t1, t2) => t1.Position.X.CompareTo(t2.Position.X));

            // Headers sorted by X are taken three at a time from the left. Any one or two headers
            // left over at the end are ignored.
            for (int i = 0; i < listHeader.Count - 2; i += 3)
            {
                Collect_ControlPoint_Single2(listHeader[i], listHeader[i + 1], listHeader[i + 2], listTextPos, listHorizalLine, listVerticalLine);
            }
        }

        /// <summary>
        /// Reads the rows of one "点号"/"X"/"Y" group. It returns without adding rows when the three
        /// headers are not in that order or the X column is empty.
        /// </summary>
        public void Collect_ControlPoint_Single2(DBText textXuhao, DBText textX, DBText textY, List<DBText> listTextPos, List<XDBBoundLine> listHorizalLine, List<XDBBoundLine> listVerticalLine)
        {
            if (!textXuhao.TextString.Contains("点号") || !textX.TextString.Contains("X") || !textY.TextString.Contains("Y"))
                return;

            Point3d ptMin = textX.Bounds.Value.MinPoint;
            Point3d ptMax = textX.Bounds.Value.MaxPoint;
            double dWidth = ptMax.X - ptMin.X;
            // The X column is scanned with a left margin of one header width. The serial-number
            // and Y columns are then cut out by their vertical borders over the same top-to-bottom
            // range.
            List<DBText> listX = GetInteractText(textX, listTextPos, dWidth, 0);
            if (listX.Count == 0)
                return;
            double dTop = textX.Bounds.Value.MinPoint.Y - 1;
            double dBottom = listX.Last().Bounds.Value.MinPoint.Y - 1;
            double dLeft = 0;
            double dRight = 0;

            List<DBText> listNum = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listVerticalLine, textXuhao, ref dLeft, ref dRight, dWidth * 15))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dTop, dBottom, listTextPos, listNum);

            List<DBText> listY = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listVerticalLine, textY, ref dLeft, ref dRight, dWidth * 15))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dTop, dBottom, listTextPos, listY);

            List<DBText> listRow = new List<DBText>(listX);
            foreach (DBText text in listRow)
            {
                ptMin = text.Bounds.Value.MinPoint;
                ptMax = text.Bounds.Value.MaxPoint;
                double dHeight = ptMax.Y - ptMin.Y;
                // Each X value defines its row band, extended by 20% of the text height above and
                // below, and that band picks the matching number and Y cells.
                double dMin = ptMin.Y - dHeight * 0.2;
                double dMax = ptMax.Y + dHeight * 0.2;
                Point3d ptLayout = new Point3d();
                string sNum = CommonDeal.Collect_CellInfo(dMin, dMax, listNum);
                string sX = CommonDeal.Collect_CellInfo(dMin, dMax, listX);
                string sY = CommonDeal.Collect_CellInfo(dMin, dMax, listY);
                // The table's Y value becomes the drawing X and the table's X value becomes the
                // drawing Y. If either cell does not convert to a number, the exception is
                // swallowed and the point stays at the origin.
                try
                {
                    Point3d ptModel = new Point3d(Convert.ToDouble(sY), Convert.ToDouble(sX), 0);
                    ptLayout = CommonDeal.TransToLayout_3d(m_vp, ptModel);
                }
                catch (Exception)
                {
                }
                // The row is added even when the coordinates did not parse, so the grid still
                // shows the raw strings.
                listUnderStationMain_PointInfo.Add(new CPointInfo() { Num = sNum, XPos = sX, YPos = sY, location = MathKit.Trans2XYZPoint(ptLayout) });
            }
        }

        /// <summary>
        /// Walks down from a header text to collect its column values. It moves a probe box the
        /// header's size one step at a time, widened by dblLeft and dblRight, and adds at most one
        /// intersecting text per step. Every text found is removed from listTextPos, so the
        /// caller's list shrinks.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight = 0)
        {
            Point3d ptMin = textNum.Bounds.Value.MinPoint;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;
            // The step is 1.2 times the header height. For example, a header 2.5 units tall moves
            // the probe 3.0 units per step.
            double dStep = (ptMax.Y - ptMin.Y) * 1.2;
            Point3d ptLowRight = new Point3d(ptMax.X + dblRight, ptMin.Y, 0);
            // Starts with the header's own box. The first shift happens before the first test, so
            // the header row itself is never probed.
            Point3d ptUpLeft = new Point3d(ptMin.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);

            List<DBText> listResult = new List<DBText>();
            int emptyCount = 0;
            for (int step = 1; step < 10000; step++)
            {
                // The probe is the diagonal from the upper-left to the lower-right corner of the
                // shifted box, tested against each text box's diagonal.
                ptUpLeft -= Vector3d.YAxis * dStep;
                ptLowRight -= Vector3d.YAxis * dStep;
                XDBBoundLine scanLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptUpLeft, ptLowRight);
                emptyCount++;
                int foundCount = 0;
                foreach (DBText item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;

                    Point3d itemMin = item.Bounds.Value.MinPoint;
                    Point3d itemMax = item.Bounds.Value.MaxPoint;
                    // Z is dropped from the text corners so that the intersection test is purely
                    // two-dimensional.
                    itemMin = new Point3d(itemMin.X, itemMin.Y, 0);
                    itemMax = new Point3d(itemMax.X, itemMax.Y, 0);
                    XDBBoundLine itemLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(itemMin, itemMax);
                    XDBXYZ interPoint = new XDBXYZ();
                    bool bIntersect = CGeo.linelineInterPoint(scanLine, itemLine, interPoint);
                    if (!bIntersect)
                    {
                        // When the diagonals miss, the bottom edge of the probe box is tested as
                        // well. This catches texts that only touch the lower part of the probe.
                        Point3d ptLineStart = new Point3d(ptUpLeft.X, ptLowRight.Y, 0);
                        Point3d ptLineEnd = new Point3d(ptLowRight.X, ptLowRight.Y, 0);
                        XDBBoundLine baseLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptLineStart, ptLineEnd);
                        bIntersect = CGeo.linelineInterPoint(baseLine, itemLine, interPoint);
                    }

                    if (bIntersect && !listResult.Any(x => x.Handle == item.Handle))
                    {
                        listResult.Add(item);
                        foundCount++;
                        emptyCount = 0;
                        // Removing the match from the pool, and breaking, means a text is claimed
                        // once. Each step then adds at most one value.
                        listTextPos.RemoveAll(s => s.Handle == item.Handle);
                        break;
                    }
                }

                // emptyCount is reset on every hit, so the scan stops after four empty steps in a
                // row. It also stops after 9999 steps.
                if (foundCount == 0 && emptyCount == 4)
                {
                    break;
                }
            }
            return listResult;
        }

        /// <summary>
        /// Returns the text containing sTextName, ignoring spaces, that lies nearest the title's
        /// insertion point. Only texts whose insertion Y is not above the title's bottom edge are
        /// considered. Returns null when none qualifies.
        /// </summary>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName)
        {
            Point3d ptTitle = textTile.Position;
            Point3d ptTitleMin = textTile.Bounds.Value.MinPoint;
            int nearestIndex = 0;
            double dMinDist = 9.99999999e+08;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string sText = listTextPos[i].TextString;
                // Spaces are removed so that headers typed with padding, such as "序 号", still
                // match.
                sText = sText.Trim();
                sText = sText.Replace(" ", "");
                if (!sText.Contains(sTextName))
                    continue;
                if (listTextPos[i].Position.Y > ptTitleMin.Y)
                    continue;

                double dist = listTextPos[i].Position.DistanceTo(ptTitle);
                if (dist < dMinDist)
                {
                    dMinDist = dist;
                    nearestIndex = i;
                }
            }
            // dMinDist is only lowered by a real match, so a value left above 999999 means no text
            // matched.
            if (dMinDist > 999999)
                return null;
            return listTextPos[nearestIndex];
        }

        /// <summary>
        /// Reads the start and end chainages from TEXT entities on the layer named sText. It adds
        /// start, end, length and a fixed width of 40 to the main table, or adds nothing when
        /// either chainage is missing.
        /// </summary>
        public void GetText(string sText)
        {
            List<DBText> listText = new List<DBText>();
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName, sText)
            };
            SelectionFilter filter = new SelectionFilter(values);
            PromptSelectionResult result = ed.SelectAll(filter);
            if (result.Status == PromptStatus.OK)
            {
                foreach (ObjectId id in result.Value.GetObjectIds())
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    listText.Add((DBText)obj);
                }
            }
            if (listText.Count == 0)
                return;

            string sStartStake = "";
            string sEndStake = "";
            foreach (DBText text in listText)
            {
                if (text.TextString.Contains("K"))
                {
                    int pos = text.TextString.LastIndexOf('K');
                    // The chainage is the part from the last "K" onward, and it is used only when
                    // that "K" has at least two characters before it. Texts containing "起始" give
                    // the start chainage and every other qualifying text overwrites the end
                    // chainage.
                    if (pos > 1)
                    {
                        if (text.TextString.Contains("起始"))
                            sStartStake = text.TextString.Substring(pos);
                        else
                            sEndStake = text.TextString.Substring(pos);
                    }
                }
            }
            if (sStartStake.Length == 0 || sEndStake.Length == 0)
                return;

            double dStart = 0;
            double dEnd = 0;
            string[] separator = new string[] { "+" };
            // Drops the leading "K" and splits on "+". For example, "K12+345.6" gives 12*1000 +
            // 345.6 = 12345.6. Any other number of parts leaves the value at 0.
            string[] parts = sStartStake.Substring(1).Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
            {
                dStart = 1000 * Convert.ToDouble(parts[0]);
                dStart += Convert.ToDouble(parts[1]);
            }
            parts = sEndStake.Substring(1).Split(separator, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
            {
                dEnd = 1000 * Convert.ToDouble(parts[0]);
                dEnd += Convert.ToDouble(parts[1]);
            }
            // Length is the plain difference between end and start chainages. For example,
            // K12+345.6 to K12+545.6 gives "200".
            string sLength = (dEnd - dStart).ToString();
            string sWidth = 40.ToString();

            listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = listUnderStationMain_MainInfo.Count + 1, name = "起点桩号", content = sStartStake });
            listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = listUnderStationMain_MainInfo.Count + 1, name = "终点桩号", content = sEndStake });
            listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = listUnderStationMain_MainInfo.Count + 1, name = "车站主体全长", content = sLength });
            listUnderStationMain_MainInfo.Add(new CCoutInfo() { index = listUnderStationMain_MainInfo.Count + 1, name = "车站主体宽度", content = sWidth });
        }

        /// <summary>
        /// Pairs label texts on the mileage-and-coordinate layer in model space with their nearest
        /// other text and inserts each pair at the top of the main table. It works from the last
        /// label backward, and each inserted row carries the label's position mapped onto the
        /// layout.
        /// </summary>
        public void Collect_Licheng(Database db)
        {
            string sLayer = "规划审查_里程及坐标";
            List<DBText> listText = CommonDeal.GetTextCommon(sLayer, "MODEL");
            // Labels are texts containing "里程" (mileage) or "X" (a coordinate). Both kinds are
            // searched for their value among all texts on the layer.
            List<DBText> listLabel = listText.FindAll(s => s.TextString.Contains("里程"));
            List<DBText> listCoord = listText.FindAll(s => s.TextString.Contains("X"));
            listLabel.AddRange(listCoord);

            int failCount = 0;
            while (listLabel.Count > 0)
            {
                DBText textLabel = listLabel.Last();
                DBText textValue = textLabel;
                double dMinDist = -1;
                foreach (DBText text in listText)
                {
                    if (text.Handle == textLabel.Handle)
                        continue;

                    double dist = text.Position.DistanceTo(textLabel.Position);
                    if (dMinDist < 0 || dist < dMinDist)
                    {
                        dMinDist = dist;
                        textValue = text;
                    }
                }

                // A label with no other text left cannot be paired and stays in listLabel, so it
                // is retried until failCount reaches 20 and the method returns.
                if (dMinDist < 0)
                {
                    failCount++;
                    if (failCount == 20)
                        return;
                }
                else
                {
                    // m_vp must already be set, which Button_Click does before calling this
                    // method.
                    Point3d ptLayout = CommonDeal.TransToLayout_3d(m_vp, textLabel.Position);
                    if (textLabel.TextString.Contains("X"))
                    {
                        // Inserting at index 0 puts later-processed pairs first. The index given
                        // here is provisional, because Button_Click renumbers every main entry
                        // afterwards.
                        listUnderStationMain_MainInfo.Insert(0, new CCoutInfo()
                        {
                            index = listUnderStationMain_MainInfo.Count + 1,
                            name = "左右线路相交点坐标",
                            content = textLabel.TextString + "," + textValue.TextString,
                            location = MathKit.Trans2XYZPoint(ptLayout)
                        });
                    }
                    else
                    {
                        listUnderStationMain_MainInfo.Insert(0, new CCoutInfo()
                        {
                            index = listUnderStationMain_MainInfo.Count + 1,
                            name = textLabel.TextString,
                            content = textValue.TextString,
                            location = MathKit.Trans2XYZPoint(ptLayout)
                        });
                    }
                    // Both texts of a used pair leave the pool so that neither can be matched
                    // again by a later label.
                    listText.Remove(textValue);
                    listText.Remove(textLabel);
                    listLabel.Remove(textLabel);
                }
            }
        }

        /// <summary>
        /// Runs a full extraction: it resets the status labels to red, clears the data, lets the
        /// user pick an area, exports the contour layer, reads every table, and turns a status
        /// green for each collection that received rows.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden while the user picks in the drawing. It is shown again whether
            // the pick is cancelled or completes.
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

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (!CommonDeal.GetEntityByWindow())
            {
                Show();
                return;
            }

            try
            {
                // A failed contour export is only reported on the command line; extraction still
                // continues.
                string sFileName = "登图文件.dwg";
                sFileName = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Railway_MainStation) + sFileName;
                CommonDeal.ExportEntityByLayer("规划审查_车站轮廓", sFileName);
            }
            catch (Exception ex)
            {
                doc.Editor.WriteMessage("\n捕捉到异常：");
                doc.Editor.WriteMessage(ex.Message);
            }
            Show();

            // All Collect_* readers run inside this one transaction, which is committed at the
            // end. Their GetObject calls rely on it being the active top transaction.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                if (m_vp == null)
                {
                    m_vp = CommonDeal.GetViewPort(db);
                }
                // The order matters: Grid1Info must add its entries before Grid1Add copies the
                // first entry's rectangle, and Licheng then inserts its rows ahead of both.
                Collect_Grid1Info();
                Collect_Grid1Add();
                Collect_ControlPoint();
                Collect_DesignInfo();
                Collect_Licheng(db);
                tr.Commit();
            }

            color = Color.FromRgb(0, 255, 0);
            if (listUnderStationMain_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color);
                // Renumbers the main entries from 1 in their final order, because inserts at the
                // front and the earlier appends leave the indexes out of sequence.
                int index = 1;
                foreach (CCoutInfo info in listUnderStationMain_MainInfo)
                    info.index = index++;
            }
            if (listUnderStationMain_PointInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color);
            }
            if (listUnderStationMain_DesignInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Exports the collected data. It stops with a message when the project name is empty, when
        /// the main or point table is empty, or when no plot style is selected.
        /// </summary>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (IsHaveNullDatas())
                return;

            // The chosen plot style is stored in a static field on CommonDeal and also passed to
            // the export call.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A fresh TotalData replaces any previous one before InitDataInfo_MainStation runs, so
            // each export starts from new data.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_MainStation();
            TotalData totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            // The self-check window is shown modally. Export only proceeds if the user confirms
            // it, which sets IsExport.
            RedactionManager.UI.CheckTable.SelfCheck_Railway checkWindow = RedactionManager.UI.CheckTable.SelfCheck_Railway.GetInstance(totalData, true);
            checkWindow.WindowState = WindowState.Normal;
            checkWindow.ShowDialog();
            if (checkWindow.IsExport)
            {
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_Railway_MainStation, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
    }
}
