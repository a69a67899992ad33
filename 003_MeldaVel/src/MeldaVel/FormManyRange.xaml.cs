/*
 * Pulls table data out of the active drawing's current layout and fills four static collections
 * that the window's grids show. Button_Click hides the form while the user picks a region, reopens
 * it, and starts one transaction. Inside it the collectors run in order: the section-structure
 * table (Grid1), the shaft and substation parameter table (Grid2), and the land-boundary polyline
 * vertices read through the picked viewports. Most table readers follow the same steps: find a
 * header text, bound its column with nearby horizontal lines, gather the texts in that column,
 * then pair the columns row by row using vertical bands around each row's text. Button_output then
 * hands the collected data to OutputBdbManager, after a check dialog, for export.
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
using CurveModelHelperTrans;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using GeolibAdapter;
using MeldaVel.interactive.input;
using RedactionManager.UI.CheckTable;
using MeldaVel.轨道交通.区间关联;
using System.Globalization;

namespace MeldaVel
{
    /// <summary>
    /// FormManyRange.xaml 的交互逻辑
    /// </summary>
    public partial class FormManyRange : System.Windows.Window
    {
        /// <summary>
        /// Static, so every FormManyRange instance shares the same collections and sees the same
        /// rows; each CNamesInfo is one row of the section-structure table, with name1 to name7
        /// holding its columns.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listManyRangeStructInfo = new ObservableCollection<CNamesInfo>();
        public static ObservableCollection<CNamesInfo> listManyRangeTechnologylInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// One CPointInfo per boundary vertex or arc midpoint, filled by GetOutsidePoints (and by
        /// GetOutsidePoints_SingleVp when it is called).
        /// </summary>
        public static ObservableCollection<CPointInfo> listManyRangeBoundaryInfo = new ObservableCollection<CPointInfo>();
        /// <summary>
        /// Filled by reference through CommonDeal.Collect_DesignInfo; it is not bound to any grid
        /// in the constructor.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listUnderRange_DesignInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Copied from the projectName box on both Extract and Export, so the export always uses
        /// the name that is in the box at that moment.
        /// </summary>
        public static string sProjectName;

        /// <summary>
        /// Clears the collections in place instead of replacing them, because the grids stay bound
        /// to these exact instances.
        /// </summary>
        private void ClearData()
        {
            listManyRangeStructInfo.Clear();
            listManyRangeTechnologylInfo.Clear();
            listManyRangeBoundaryInfo.Clear();
            listUnderRange_DesignInfo.Clear();
        }
        
        List<XDBBoundLine> listLineAll = new List<XDBBoundLine>();

        /// <summary>
        /// The grids are bound to the static collections before they are cleared, so a new window
        /// starts empty even if an earlier window left results behind.
        /// </summary>
        public FormManyRange()
        {
            InitializeComponent();
            Grid1.DataContext = listManyRangeStructInfo;
            Grid2.DataContext = listManyRangeTechnologylInfo;
            Grid3.DataContext = listManyRangeBoundaryInfo;

            ClearData();

            this.KeyDown += SignatureWindow_KeyDown;
            this.SizeChanged += MainWindow_Resize;
        }

        /// <summary>
        /// Stretches the three stack panels to the window width; when the window is maximized the
        /// width is set to a fixed 1940 instead.
        /// </summary>
        private void MainWindow_Resize(object sender, System.EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;

            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
                stack3.Width = 1940;
            }
        }

        /// <summary>
        /// When the form closes, queues "(command ^C)" to the active drawing's command line, so
        /// whatever the drawing was doing for this form is ended.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)" + "\n", true, false, true);
        }

        /// <summary>
        /// Escape closes the form, which in turn raises Window_Closed.
        /// </summary>
        void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this != null)
                    this.Close();
            }
        }

        /// <summary>
        /// Returns [name, height] for the row with the largest value in the height column, or an
        /// empty list if any header or line lookup fails. For each header in strListContent, the
        /// header text nearest the strTable title is found first. Its column is then boxed in: the
        /// horizontal line just under the header, plus the nearest vertical lines on each side. The
        /// column's texts on layer "PUB_TAB" are read top to bottom. The two columns must line up
        /// row by row, because the result pairs them by index.
        /// </summary>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            List<string> listName = new List<string>();
            List<string> listHeight = new List<string>();
            foreach(string strContent in strListContent)
            {
                // Each header text must exist near the title. A single missing header makes the
                // whole lookup return an empty list.
                DBText pText = GetTargerText(sTextLayer, strTable, strContent);
                if (pText == null)
                    return new List<string>();
                // iType 1 gives [nearest line above, nearest line below] among lines crossing the
                // header's X. iType 2 gives [nearest line to the right, nearest line to the left]
                // among lines crossing its Y.
                List<Curve> listLeft = GetNearrestLine(sPLineLayer, pText, 1);
                List<Curve> listDown = GetNearrestLine(sPLineLayer, pText, 2);
                if (listLeft[1] == null || listDown[0] == null || listDown[1] == null)
                    return new List<string>();

                // The four corners are the points on the under-header line nearest each vertical
                // line's start, followed by the two vertical lines' end points. Together they
                // enclose the column below the header.
                Point3d pLt = listLeft[1].GetClosestPointTo(listDown[0].StartPoint, false);
                Point3d pRt = listLeft[1].GetClosestPointTo(listDown[1].StartPoint, false);
                Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { pLt, pRt, listDown[1].EndPoint, listDown[0].EndPoint });

                // A header equal to "名称" feeds the name column. Every other header overwrites
                // listHeight, so only the last height-like header counts.
                if(strContent == "名称")
                    listName = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    listHeight = GetTextInEdge("PUB_TAB",  ptsCrossing, "Y");

            }

            List<string> listHeightSort = new List<string>(listHeight);
            listHeightSort.Sort(delegate (string a, string b)
            {
                return MathKit.ToDoubleOrMin(b).CompareTo(MathKit.ToDoubleOrMin(a));
            });
            if (listHeightSort.Count == 0)
                return new List<string>();

            // IndexOf finds the first equal string, so when two rows tie for the largest height,
            // the upper row wins.
            int iIndex = listHeight.IndexOf(listHeightSort[0]);

            List<string> listResult = new List<string>();
            listResult.Add(listName[iIndex]);
            listResult.Add(listHeight[iIndex]);
            return listResult;
        }
        /// <summary>
        /// Reads a single value laid out beside its label in one table row. It finds the label
        /// nearest the title, takes the lines just above and below it, and reads that band left to
        /// right. The result is the text right after the label, or "" if the label text is not
        /// found.
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            DBText pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null)
                return "";
            //大概选取一跨建筑范围的直线
            List<Curve> listLine = GetNearrestLine(sPLineLayer, pText, 1);
            // The polygon runs along the line above and back along the line below, which covers
            // the full row containing the label.
            Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { listLine[0].StartPoint, listLine[0].EndPoint, listLine[1].EndPoint, listLine[1].StartPoint });
            //循环遍历，所有数据依次排序下来
            List<string> listPosData = GetTextInEdge("PUB_TAB",  ptsCrossing, "X");

            return GetNextString(listPosData, strContent);
        }

        /// <summary>
        /// Finds the text nearest the centre of textTile's bounds whose string, after trimming and
        /// removing spaces, contains sTextName. Texts whose insertion Y lies above the title's
        /// bottom edge are skipped. Returns null when nothing matches, because dblDis then stays at
        /// double.MaxValue. With blnDelete set, the hit is also removed from the caller's list, so
        /// a repeated call cannot return it again.
        /// </summary>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName , bool blnDelete = false)
        {
            Point3d ptStart = textTile.Position;
            Point3d pt1 = textTile.Bounds.Value.MinPoint;
            Point3d pt2 = textTile.Bounds.Value.MaxPoint;
            // The bounds midpoint replaces the insertion point, so distances are measured from the
            // visual centre of the title.
            ptStart = MathKit.GetMidPoint3d(pt1, pt2);

            int iIndex = 0;
            double dblDis = double.MaxValue;

            for (int i = 0; i < listTextPos.Count; i++)
            {
                string strTemp = listTextPos[i].TextString;
                strTemp = strTemp.Trim();
                strTemp = strTemp.Replace(" ", "");
                if (!strTemp.Contains(sTextName))
                    continue;

                //基于多级表头的情况，把y轴上面的数据也刨除去
                if (listTextPos[i].Position.Y > pt1.Y)
                    continue;

                // A strict "<" keeps the earliest of several equally near candidates.
                double dist = listTextPos[i].Position.DistanceTo(ptStart);
                if (dist < dblDis)
                {
                    dblDis = dist;
                    iIndex = i;
                }
            }
            //距离大于999999，则属于误判
            if (dblDis > 999999)
                return null;
            // iIndex starts at 0, but this point is reached only after at least one candidate set
            // it, because otherwise dblDis would still be above the limit.
            DBText dbtext = listTextPos[iIndex];
            if (blnDelete)
                listTextPos.RemoveAt(iIndex);

            return dbtext;
        }
        /// <summary>
        /// Scans every TEXT entity in the drawing on all layers. Texts that exactly equal
        /// sOriginalText act as the anchor, where the last one seen wins. Texts that exactly equal
        /// sTargerText are candidates. Returns the candidate nearest the anchor, or null if either
        /// is missing. ObjectId.GetObject uses the database's top transaction, so a transaction
        /// must already be open.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> listPosData = new List<DBText>();
            DBText originalText = null;
            DBText result = null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
    
            Editor en = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
    
            //选择集过滤，过滤文字
            TypedValue[] typedValues =
            {
                    new TypedValue((int)DxfCode.Start, "TEXT")
            };
            SelectionFilter filter = new SelectionFilter(typedValues);
            PromptSelectionResult pResult = en.SelectAll(filter);
    
            if(pResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] ids = pResult.Value.GetObjectIds();
                foreach (ObjectId entid in ids)
                {
                    DBObject pbject = entid.GetObject(OpenMode.ForRead);
                    if (pbject == null)
                        continue;
    
                    DBText dbText = pbject as DBText;
                    // The comparison is exact, with no trimming, so a title or header carrying
                    // extra spaces will not match.
                    if (dbText.TextString == sOriginalText)
                        originalText = dbText;
                    else if(dbText.TextString == sTargerText)
                        listPosData.Add(dbText);

                }
            }
    
    
            //比较距离差异，获取最近的一个跨度文字
            if (listPosData.Count == 0 || originalText == null)
                return null;
            //取出第一个进行比较，#检查反算成果表
            double mindist = listPosData[0].Position.DistanceTo(originalText.Position);
            // Because the comparison uses "<=", the last of several equally distant candidates is
            // returned.
            foreach (DBText text in listPosData)
            {
                if (text.Position.DistanceTo(originalText.Position) <= mindist)
                {
                    result = text;
                    mindist = text.Position.DistanceTo(originalText.Position);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns a two-element list that may hold nulls: [nearest on the high side, nearest on
        /// the low side] relative to pText. Only LINE and LWPOLYLINE entities on sPLineLayer are
        /// scanned. iType 1 keeps curves whose X span crosses the text and compares StartPoint.Y.
        /// iType 2 keeps curves whose Y span crosses the text and compares StartPoint.X. Any other
        /// iType returns two nulls.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve Temp_pCurveLeft = null;
            Curve Temp_pCurveRight = null;
    
            Editor en = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
    
            //选择集过滤，过滤线段
            TypedValue[] filList = new TypedValue[]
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
    
            // The filter is (LWPOLYLINE and layer) or (LINE and layer), so curves on other layers
            // never reach the distance tests.
            SelectionFilter lfilter = new SelectionFilter(filList);
            PromptSelectionResult lResult = en.SelectAll(lfilter);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (lResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] ids = lResult.Value.GetObjectIds();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; ++i)
                    {
                        // Opening erased objects too (the third argument true) lets the "as
                        // Entity" check filter anything unusable.
                        Entity obj = trans.GetObject(ids[i], OpenMode.ForRead, true) as Entity;
                        if (obj == null)
                            continue;
    
                        Curve pCurve = obj as Curve;
                        // Skips curves that lie fully left or fully right of the text. A
                        // horizontal table line passes only if it spans the text's X.
                        if (iType == 1)
                        {
                            if ((pCurve.StartPoint.X < pText.Position.X && pCurve.EndPoint.X < pText.Position.X)
                                || (pCurve.StartPoint.X > pText.Position.X && pCurve.EndPoint.X > pText.Position.X))
                                continue;
    
                            //距离比较，寻找最近的直线
                            if (Temp_pCurveLeft == null && pCurve.StartPoint.Y >= pText.Position.Y)
                                Temp_pCurveLeft = pCurve;
    
                            // A curve whose StartPoint.Y equals the text's Y can fill both slots
                            // on first sight. Later candidates still replace it through the
                            // comparisons below.
                            if (Temp_pCurveRight == null && pCurve.StartPoint.Y <= pText.Position.Y)
                                Temp_pCurveRight = pCurve;
    
                            // The "<=" comparisons let a later curve at the same distance replace
                            // an earlier one.
                            if (pCurve.StartPoint.Y >= pText.Position.Y)
                            {
                                if (pCurve.StartPoint.Y - pText.Position.Y <= Temp_pCurveLeft.StartPoint.Y - pText.Position.Y)
                                    Temp_pCurveLeft = pCurve;
                            }
                            else
                            {
                                if (pText.Position.Y - pCurve.StartPoint.Y <= pText.Position.Y - Temp_pCurveRight.StartPoint.Y)
                                    Temp_pCurveRight = pCurve;
                            }
                        }
                        else if(iType == 2)//down对象
                        {
                            // The same test with the axes swapped: a vertical line passes only if
                            // its Y span covers the text. The "Left" slot then holds the nearest
                            // line to the right, and the "Right" slot the nearest line to the
                            // left.
                            if ((pCurve.StartPoint.Y < pText.Position.Y && pCurve.EndPoint.Y < pText.Position.Y)
                                || (pCurve.StartPoint.Y > pText.Position.Y && pCurve.EndPoint.Y > pText.Position.Y))
                                continue;

                            //距离比较，寻找最近的直线
                            if (Temp_pCurveLeft == null && pCurve.StartPoint.X >= pText.Position.X)
                                Temp_pCurveLeft = pCurve;

                            if (Temp_pCurveRight == null && pCurve.StartPoint.X <= pText.Position.X)
                                Temp_pCurveRight = pCurve;

                            if (pCurve.StartPoint.X >= pText.Position.X)
                            {
                                if (pCurve.StartPoint.X - pText.Position.X <= Temp_pCurveLeft.StartPoint.X - pText.Position.X)
                                    Temp_pCurveLeft = pCurve;
                            }
                            else
                            {
                                if (pText.Position.X - pCurve.StartPoint.X <= pText.Position.X - Temp_pCurveRight.StartPoint.X)
                                    Temp_pCurveRight = pCurve;
                            }
                        }
                    }
                }
            }
            // Callers index both elements, so the list always has exactly two entries, even when
            // nothing was found.
            return new List<Curve>() { Temp_pCurveLeft, Temp_pCurveRight };
        }
        /// <summary>
        /// Returns the strings of TEXT entities on sTextLayer inside the polygon (a window polygon,
        /// so only fully enclosed texts). "X" sorts them left to right, "Y" sorts them top to
        /// bottom, and any other value keeps selection order.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing , string strSortBy = "X")
        {
            List<string> listPosData = new List<string>();
            List<DBText> listText = new List<DBText>();

            TypedValue[] typedValues =
            {
                    new TypedValue((int)DxfCode.Start, "TEXT"),//过滤对象为图层，则第二个参数为图层名，如果过滤对象为实体，则为实体名
                    new TypedValue((int)DxfCode.LayerName, sTextLayer)
            };
            SelectionFilter filter = new SelectionFilter(typedValues);

            Editor en = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // An empty or cancelled selection gives a status other than OK, and the method then
            // returns an empty list.
            PromptSelectionResult pResult = en.SelectWindowPolygon(ptsCrossing, filter);

            if (pResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] ids = pResult.Value.GetObjectIds();
                foreach (ObjectId entid in ids)
                {
                    DBObject pbject = entid.GetObject(OpenMode.ForRead);
                    if (pbject == null)
                        continue;

                    DBText dbText = pbject as DBText;
                    listText.Add(dbText);
                }
            }

            if (strSortBy == "X")
            {
                listText.Sort(delegate (DBText a, DBText b)
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if(strSortBy == "Y")
            {
                listText.Sort(delegate (DBText a, DBText b)
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }
            // Only the strings are returned, so callers lose positions and must rely on the sort
            // order alone.
            foreach (var text in listText)
            {
                listPosData.Add(text.TextString);
            }
            return listPosData;
        }
        /// <summary>
        /// Example: ["面积", "1200", "m2"] with "面积" returns "1200". A label that is the last item,
        /// or not present at all, returns string.Empty. IndexOf uses exact matching and the first
        /// occurrence.
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int iIndex = listTextString.IndexOf(strText);
            if (iIndex > -1 && iIndex < listTextString.Count - 1)
            {
                return listTextString[iIndex + 1];
            }
            return string.Empty;
        }
        

        //获取文字图元
        public List<DBText> GetGridText(string sTextTitle)
        {
            // Collects every TEXT entity on the layer named by sTextTitle (a wildcard such as "*"
            // matches all layers). It needs an open transaction for ObjectId.GetObject.
            List<DBText> listText = new List<DBText>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            Editor en = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            //选择集过滤，过滤文字
            TypedValue[] typedValues =
            {
                    new TypedValue((int)DxfCode.Start, "TEXT"),//过滤对象为图层，则第二个参数为图层名，如果过滤对象为实体，则为实体名
                    new TypedValue((int)DxfCode.LayerName, sTextTitle)
            };
            SelectionFilter filter = new SelectionFilter(typedValues);
            PromptSelectionResult pResult = en.SelectAll(filter);

            if (pResult.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] ids = pResult.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; ++i)
                {
                    DBObject pbject = ids[i].GetObject(OpenMode.ForRead);
                    if (pbject == null)
                        continue;

                    DBText dbText = pbject as DBText;
                    listText.Add(dbText);
                }
            }
            return listText;
        }
        //获取区间建设位置描述
        //找到文字为建设位置描述内容，用来匹配图框表格，获取数据
        public void Get_BuildingPosDescritiion()
        {
            // Reads only layer "d" and takes the first text containing "建设位置：". Nothing happens if
            // no such text exists.
            string sTextTitle = "d";
            List<DBText> listText = GetGridText(sTextTitle);
            DBText titleText = listText.Find(tt => tt.TextString.Contains("建设位置："));
            if (titleText == null)
                return;
            string strTemp = titleText.TextString;
            // The full-width colon is searched for, matching the colon used in the title string
            // above.
            int iIndex = strTemp.IndexOf("：");
            if (iIndex > 0)
            {
            }
        }
        /// <summary>
        /// Reads the section-structure table in the current layout and adds one CNamesInfo per row.
        /// Column headers are located near the "施工工法" title, and each column's x range is taken
        /// from horizontal frame lines. Rows are driven by the "区间长度" column: each of its texts
        /// defines a Y band, and the other columns are read within that band. Any missing header or
        /// failed range ends the method quietly, keeping whatever rows were already added.
        /// </summary>
        public void Collect_Grid1Info()
        {
            // "*" is a wildcard layer name, so texts and lines are taken from all layers.
            string sTextTitle = "*";
            string sTextLayerInfo = "*";
            string sPLineLayer = "*";
            List<XDBBoundLine> frameHorLines = new List<XDBBoundLine>();
            //直线图元
            List<Line> lines = CommonDeal.GetLineCommon(sPLineLayer, LayoutManager.Current.CurrentLayout);
            //多段线图元
            List<Polyline> listPolylines = CommonDeal.GetPlines(false, sPLineLayer, LayoutManager.Current.CurrentLayout);            
            List<XDBBoundLine> linesLeft = new List<XDBBoundLine>();
            List<XDBBoundLine> linesRight = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(lines, linesLeft);
            CommonDeal.TransPLine2XDBBoundLine(listPolylines, linesRight);
            frameHorLines.Clear();
            foreach (var item in linesLeft)
            {
                // Only horizontal segments are kept. The column ranges below are derived from
                // these table rules alone.
                if (MathKit.IsLineHorizal(item))
                {
                    frameHorLines.Add(item);
                }
            }
            foreach (var item in linesRight)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    frameHorLines.Add(item);
                }
            }
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(sTextTitle, LayoutManager.Current.CurrentLayout);
            List<DBText> listTextPos = CommonDeal.GetTextCommonByWindow(sTextLayerInfo, LayoutManager.Current.CurrentLayout);
            // Texts are matched by Contains, and the first match in collection order becomes the
            // anchor when several exist.
            List<DBText> listViewTitleInfo = listTextPos.FindAll(s => s.TextString.Contains("施工工法"));
            if (listViewTitleInfo == null)
                return;                
            if (listViewTitleInfo.Count == 0)
                return;

            double x_Left = 0;
            double x_Right = 0;
            double y_UP = 0;
            double y_Down = 0;

            DBText viewTitleD = listViewTitleInfo.First();
            // The CommonDeal helper walks down from the anchor to collect the column under "施工工法".
            // Its last text sets the bottom of the table.
            List<DBText> listColumn = CommonDeal.GetInteractText(viewTitleD, listTextPos, 0, 0);
            if (listColumn.Count == 0)
                return;
            // The Y window runs from 1 unit under the header's bottom to 2 units under the last
            // column text's bottom. This keeps the header row out of every column collected below.
            y_UP = viewTitleD.Bounds.Value.MinPoint.Y - 1;
            y_Down = listColumn.Last().Bounds.Value.MinPoint.Y - 2;
            Point3d ptCenter = new Point3d(viewTitleD.Position.X, viewTitleD.Position.Y + 2, 0);
            //先获取一个"序号"单元格的x值，左右不超过这个距离范围之内就可以判定是左右列
            DBText pNum = CommonDeal.GetNearTextByPointNoYJudge(ptCenter, listTextPos, "序号", -1);
            // Each column follows the same steps: find the header, get x_Left and x_Right from the
            // frame lines with a tolerance (40, 60 or 80), then collect texts in that rectangle.
            // x_Left and x_Right are reused by ref for every column.
            if (pNum == null)
                return;
            List<DBText> listTemp = new List<DBText>();
            // If the range cannot be found for any column, the whole table is skipped.
            if (!CommonDeal.GetLeftRightRange(frameHorLines, pNum, ref x_Left, ref x_Right, 40))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp);

            // Header lookups pass the title's Y as a reference height. This keeps matches in the
            // same table and avoids same-named headers elsewhere on the sheet.
            DBText pName_1 = CommonDeal.GetNearTextByHeight(ptCenter, listTextPos, "区间项目名称", viewTitleD.Position.Y);
            if (pName_1 == null)
                return;
            List<DBText> listTemp_Name_1 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(frameHorLines, pName_1, ref x_Left, ref x_Right, 60))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp_Name_1);

            DBText pName_2 = CommonDeal.GetNearTextByHeight(ptCenter, listTextPos, "区间里程", viewTitleD.Position.Y);
            if (pName_2 == null)
                return;
            List<DBText> listTemp_Name_2 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(frameHorLines, pName_2, ref x_Left, ref x_Right, 80))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp_Name_2);

            DBText pName_3 = CommonDeal.GetNearTextByHeight(ptCenter, listTextPos, "区间长度", viewTitleD.Position.Y);
            if (pName_3 == null)
                return;
            List<DBText> listTemp_Name_3 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(frameHorLines, pName_3, ref x_Left, ref x_Right, 60))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp_Name_3);

            DBText pName_4 = CommonDeal.GetNearTextByHeight(ptCenter, listTextPos, "断面尺寸", viewTitleD.Position.Y);
            if (pName_4 == null)
                return;
            List<DBText> listTemp_Name_4 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(frameHorLines, pName_4, ref x_Left, ref x_Right, 80))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp_Name_4);

            DBText pName_5 = CommonDeal.GetNearTextByHeight(ptCenter, listTextPos, "断面结构形式", viewTitleD.Position.Y);
            if (pName_5 == null)
                return;
            List<DBText> listTemp_Name_5 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(frameHorLines, pName_5, ref x_Left, ref x_Right, 40))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp_Name_5);
            
            DBText pName_6 = CommonDeal.GetNearTextByHeight(ptCenter, listTextPos, "备注", viewTitleD.Position.Y);
            if (pName_6 == null)
                return;
            List<DBText> listTemp_Name_6 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(frameHorLines, pName_6, ref x_Left, ref x_Right, 40))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp_Name_6);

            // Every row comes from one "区间长度" text, so rows without a length value produce no
            // CNamesInfo.
            List<DBText> listTextRef = new List<DBText>();
            foreach (DBText text in listTemp_Name_3)
                listTextRef.Add(text);

            //分界点查找的时候，不要查找到其他的图框里面去
            //文字顺序调整，从上到下，否则前后名称排都会出问题
            List<DBText> listName_51 = CommonDeal.GetTextCommon("规划审查_分界点", "");

            // Rows follow the order CollectTextInRange returned, which the grid then shows as is.
            for (int n = 0; n < listTextRef.Count; n++)
            {
                DBText pNum_1 = listTextRef[n];

                Point3d ptLeftTop = pNum_1.Bounds.Value.MinPoint;
                Point3d ptRightDown = pNum_1.Bounds.Value.MaxPoint;
                // The band grows 20% of the text height on each side. Example: bounds Y 100 to
                // 103.5 gives a height of 3.5 and a band from 99.3 to 104.2.
                double singleHeight = ptRightDown.Y - ptLeftTop.Y;
                double dMin = ptLeftTop.Y - singleHeight * 0.2;
                double dMax = ptRightDown.Y + singleHeight * 0.2;


                // All project-name texts are joined regardless of row, because that column is
                // treated as one merged cell for the whole table.
                string sBigTempPlaceName = "";
                foreach (DBText targetName in listTemp_Name_1)
                {
                    sBigTempPlaceName += targetName.TextString;
                }
                // GetMergeCellInfo accepts a text if any of four Y samples falls in the band. This
                // lets tall merged chainage cells attach to each row they span.
                string sTempPlaceName = GetMergeCellInfo(dMin, dMax, listTemp_Name_2);
                // Only chainage texts whose insertion point lies inside the band are used. The
                // first one is looked up among the texts on layer "规划审查_分界点" to give the row a
                // drawing location.
                Point3d pos7 = GetLicengPosition(listTemp_Name_2.FindAll(t => t.Position.Y > dMin && t.Position.Y < dMax), listName_51);

                string sTempPlaceName_2 = GetMergeCellInfo(dMin, dMax, listTemp_Name_4);
                string sTempPlaceName_3 = GetMergeCellInfo(dMin, dMax, listTemp_Name_5);
                string sTempPlaceName_4 = CommonDeal.Collect_CellInfo(dMin, dMax, listTemp_Name_6);

                // index comes from the "序号" column and name4 from the "施工工法" column found through
                // the title.
                string pCell_Num_1 = CommonDeal.Collect_CellInfo(dMin, dMax, listTemp);

                CNamesInfo cNamesinfo = new CNamesInfo();
                cNamesinfo.index = pCell_Num_1;
                cNamesinfo.name1 = sBigTempPlaceName;
                cNamesinfo.name2 = sTempPlaceName;
                cNamesinfo.name3 = CommonDeal.Collect_CellInfo(dMin, dMax, listTemp_Name_3);
                cNamesinfo.name4 = CommonDeal.Collect_CellInfo(dMin, dMax, listColumn);
                cNamesinfo.name5 = sTempPlaceName_2;
                cNamesinfo.name6 = sTempPlaceName_3;
                cNamesinfo.name7 = sTempPlaceName_4;
                // GetNearViewPortAndTrans currently returns its input unchanged, so ptlocation is
                // the matched boundary text's position, or (0,0,0) when nothing matched.
                cNamesinfo.ptlocation = MathKit.Trans2XYZPoint(GetNearViewPortAndTrans(pos7));
                listManyRangeStructInfo.Add(cNamesinfo);
            }
        }

        /// <summary>
        /// Reads the shaft and substation parameter table into listManyRangeTechnologylInfo, one
        /// entry per text in the "项目" column. It also stores a shared bounding box on every entry
        /// for highlighting. Column tolerances scale with the width of the "序号" header text instead
        /// of using fixed numbers.
        /// </summary>
        public void Collect_Grid2Info()
        {
            string sTextTitle = "*";
            string strLayoutName = LayoutManager.Current.CurrentLayout;
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(sTextTitle, strLayoutName);
            // The title is found by Contains. It is then removed from the list, so the header
            // searches below cannot match the title itself.
            DBText viewTitleD = listText.Find(s => s.TextString.Contains("区间风井及变电所主要技术参数指标"));
            if (viewTitleD == null)
                return;
            listText.Remove(viewTitleD);
            //获取专业图横斜线
            List<XDBBoundLine> listFrameHorLines = new List<XDBBoundLine>();
            //直线图元
            List<Line> lines = CommonDeal.GetLineCommonByWindow(sTextTitle, strLayoutName);
            //多段线图元
            List<Polyline> plines = CommonDeal.GetPlines(true, sTextTitle, strLayoutName);
            List<XDBBoundLine> linesLeft = new List<XDBBoundLine>();
            List<XDBBoundLine> linesRight = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(lines, linesLeft);
            CommonDeal.TransPLine2XDBBoundLine(plines, linesRight);
            // Lines come from all layers ("*") in the current layout window. Only the horizontal
            // ones bound columns.
            foreach (var item in linesLeft)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listFrameHorLines.Add(item);
                }
            }
            foreach (var item in linesRight)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listFrameHorLines.Add(item);
                }
            }

            // The "序号" header must lie below the title's bottom edge. GetNearTextByName enforces
            // this.
            DBText viewTitle_1 = GetNearTextByName(viewTitleD, listText, "序号");
            if (viewTitle_1 == null)
                return;
            List<DBText> listColumn = CommonDeal.GetInteractText(viewTitle_1, listText, 0, 0);
            if (listColumn.Count == 0)
                return;
            double x_Left = 0;
            double x_Right = 0;
            double y_UP = 0;
            double y_Down = 0;
            // Same window rule as Grid1: 1 unit under the "序号" header down to 2 units under its
            // column's last text.
            y_UP = viewTitle_1.Bounds.Value.MinPoint.Y - 1;
            y_Down = listColumn.Last().Bounds.Value.MinPoint.Y - 2;
            Point3d ptsLeftTop = viewTitle_1.Bounds.Value.MinPoint;
            Point3d ptsRightBottom = viewTitle_1.Bounds.Value.MaxPoint;
            // The header text width is the unit for column tolerances. Example: a width of 4 gives
            // tolerances of 80 for "项目", 20 for "单位" and 40 for "规模".
            double doubleWidth = ptsRightBottom.X - ptsLeftTop.X;
            DBText rows_1 = GetNearTextByName(viewTitleD, listText, "项目");
            if (rows_1 == null)
                return;
            List<DBText> listRows = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listFrameHorLines, rows_1, ref x_Left, ref x_Right, doubleWidth * 20))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listText, listRows);

            DBText units_1 = CommonDeal.GetNearTextByPoint(viewTitleD.Position, listText, "单位", -1, false, -1, true);
            if (units_1 == null)
                return;
            List<DBText> listColoumn_1 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listFrameHorLines, units_1, ref x_Left, ref x_Right, doubleWidth * 5))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listText, listColoumn_1);


            DBText gm_1 = CommonDeal.GetNearTextByPoint(viewTitleD.Position, listText, "规模", -1, false, -1, true);
            if (gm_1 == null)
                return;
            List<DBText> listColoumn_2 = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listFrameHorLines, gm_1, ref x_Left, ref x_Right, doubleWidth * 10))
                return;
            CommonDeal.CollectTextInRange(x_Left, x_Right, y_UP, y_Down, listText, listColoumn_2);

            // Collect every row's X and Y so one rectangle enclosing the table rows can be built
            // after the loop.
            List<double> listDblX = new List<double>();
            List<double> listDblY = new List<double>();
            int iRowCount = -1;
            // iRowCount is incremented but does not affect the result.
            foreach (DBText text in listRows)
            {
                iRowCount += 1;
                Point3d ptMin = text.Bounds.Value.MinPoint;
                Point3d ptMax = text.Bounds.Value.MaxPoint;
                double singleHeight = ptMax.Y - ptMin.Y;
                // The row band here reaches 30% of the text height downward and 20% upward,
                // slightly deeper than in Grid1.
                double dMin = ptMin.Y - singleHeight * 0.3;
                double dMax = ptMax.Y + singleHeight * 0.2;
                Point3d pp = new Point3d();
                // Both calls write into pp. Only the position left by the second call (project
                // column) is recorded below.
                string sIndex = CommonDeal.Collect_CellInfo(dMin, dMax, listColumn, ref pp);//序号值
                string sProName = CommonDeal.Collect_CellInfo(dMin, dMax, listRows, ref pp);//工程内容

                //当单位为m2的时候，直接修改为m2
                string sUnits = CommonDeal.Collect_CellInfo(dMin, dMax, listColoumn_1);

                // When a unit text contains "2" or "m" in a row about an area ("面积"), it is
                // normalized to "m2", whatever characters were captured.
                if (sUnits.Contains("2") || sUnits.Contains("m"))
                {
                    if (sProName.Contains("面积"))
                        sUnits = "m2";
                }
                // "%%%" is the AutoCAD text code for a literal percent sign, so it is shown as
                // "%".
                if (sUnits.Contains("%%%"))
                {
                    sUnits = "%";
                }

                string sGM = CommonDeal.Collect_CellInfo(dMin, dMax, listColoumn_2);


                //再次追加描述内容
                CNamesInfo cNamesinfo = new CNamesInfo { index = sIndex, name1 = sProName, name2 = sUnits, name3 = sGM };

                // State "1" marks rows with a project name and "0" marks rows read with an empty
                // name.
                if (sProName != "")
                    cNamesinfo.State = "1";
                else
                    cNamesinfo.State = "0";
                listManyRangeTechnologylInfo.Add(cNamesinfo);

                // Each row adds two X and two Y samples. With no rows, both lists stay empty and
                // the highlight box is skipped.
                listDblX.Add(text.Position.X);
                listDblX.Add(pp.X);

                listDblY.Add(text.Position.Y);
                listDblY.Add(pp.Y);
            }
            
            // After sorting, First and Last give the minimum and maximum coordinates, which are
            // the lower-left and upper-right corners.
            listDblX.Sort();
            listDblY.Sort();

            // Every entry gets the same box, so highlighting any row marks the whole block of
            // rows.
            if(listDblX.Count > 0 && listDblY.Count > 0)
            {
                //高亮需要用到的坐标位置
                Point3d pLeftDown = new Point3d(listDblX.First(), listDblY.First(), 0);
                Point3d pRightUp = new Point3d(listDblX.Last(), listDblY.Last(), 0);
                foreach(var item in listManyRangeTechnologylInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(pLeftDown);
                    item.ptRightUp = MathKit.Trans2XYZPoint(pRightUp);
                }
            }
        }

        
        /// <summary>
        /// Joins, each followed by "\n", the texts that fall in the open interval (dMin, dMax) at
        /// their bounds midpoint, insertion point, bottom or top. Example: a band of 99.3 to 104.2
        /// and a text spanning Y 95 to 110 has a midpoint of 102.5, so it counts even though both
        /// edges lie outside. Returns "" when nothing matches.
        /// </summary>
        public string GetMergeCellInfo(double dMin, double dMax, List<DBText> listText)
        {
            string strTemp = "";
            int i = 0;
            foreach (var item in listText)
            {
                Point3d ptLeftTop = item.Bounds.Value.MinPoint;
                Point3d ptRightDown = item.Bounds.Value.MaxPoint;
                Point3d ptMid = MathKit.GetMidPoint3d(ptLeftTop, ptRightDown);
                if ((ptMid.Y > dMin && ptMid.Y < dMax) ||
                    (item.Position.Y > dMin && item.Position.Y < dMax) || 
                    (ptLeftTop.Y > dMin && ptLeftTop.Y < dMax) || 
                    (ptRightDown.Y > dMin && ptRightDown.Y < dMax))
                {
                    strTemp += item.TextString+ "\n";
                }
                i++;
            }
            return strTemp;
        }

        /// <summary>
        /// Takes the first text in listText, trims it and removes "~". Only a string containing "+"
        /// is searched for. The position of the first boundary text whose string contains it is
        /// returned. Example: "K12+300~" becomes "K12+300". All other cases return (0,0,0).
        /// </summary>
        public Point3d GetLicengPosition(List<DBText> listText, List<DBText> listTextPosInModelSpace)
        {
            Point3d pCell = new Point3d();
            if (listText.Count < 1)
                return pCell;
            string sLicengPt = listText.First().TextString;
            sLicengPt = sLicengPt.Trim();
            sLicengPt = sLicengPt.Replace("~", "");
            //对不同的图纸格式做匹配
            if (sLicengPt.Contains("+"))
            {
                DBText pMatch = listTextPosInModelSpace.Find(s => s.TextString.Contains(sLicengPt));
                if (pMatch != null)
                    pCell = pMatch.Position;
            }
            return pCell;
        }


        /// <summary>
        /// Returns true only when at least one text in listText contains "联络通道兼泵房". An empty list
        /// returns false.
        /// </summary>
        public bool GetBengfangPosition(List<DBText> listText, List<DBText> listTextPosInModelSpace)
        {
            Point3d pCell = new Point3d();
            if (listText.Count < 1)
                return false;
            DBText pMatch = listText.Find(s => s.TextString.Contains("联络通道兼泵房"));
            if (pMatch == null)
                return false;
            return true;
        }

        /// <summary>
        /// Returns ptPos as given, with no viewport transform applied.
        /// </summary>
        public Point3d GetNearViewPortAndTrans(Point3d ptPos)
        {
            Point3d ptNewPosL = ptPos;
            return ptNewPosL;
        }

        //获取特定视口内的文字
        public List<MyDbText> GetMyDbTextByVPortWindow(List<DBText> listTextPos, Viewport vp)
        {
            // Maps each model-space text into layout coordinates through vp and keeps those whose
            // mapped point lies inside the viewport's bounds. Each kept text becomes a MyDbText
            // holding both positions.
            List<MyDbText> listResult = new List<MyDbText>();
            Point3d ptLeftBottom = vp.Bounds.Value.MinPoint;
            Point3d ptRightTop = vp.Bounds.Value.MaxPoint;

            foreach (var text in listTextPos)
            {
                Point3d ptTempLay = CommonDeal.TransToLayout_3d(vp, text.Position);
                if (ptTempLay.X < ptLeftBottom.X || ptTempLay.X > ptRightTop.X || 
                    ptTempLay.Y < ptLeftBottom.Y || ptTempLay.Y > ptRightTop.Y)
                {
                    continue;
                }
                // A fresh GUID is used as the handle, so handles are unique per call but differ
                // between calls for the same text.
                Guid id = Guid.NewGuid();
                //由文字自身的缩放比例化
                double dblScale = vp.CustomScale;
                
                // The box half-size is the viewport scale times the text height. Example: a scale
                // of 0.01 and a height of 350 give ±3.5 layout units around the mapped point.
                dblScale *= text.Height;
                Point3d minPoint = new Point3d(ptTempLay.X - dblScale, ptTempLay.Y - dblScale, 0.0);
                Point3d maxPoint = new Point3d(ptTempLay.X + dblScale, ptTempLay.Y + dblScale, 0.0);

                listResult.Add(new MyDbText()
                { TextString = text.TextString, Height = text.Height, Position = ptTempLay, PositionModel = text.Position, Handle = id.ToString(), MinPoint = minPoint, MaxPoint = maxPoint });
            }
            return listResult;

        }
        //获取特定视口内的线段
        public List<XDBBoundLine> GetXDBBoundLineByVPortWindow(List<XDBBoundLine> listTextPos, Viewport vp)
        {
            // Keeps a line only when both mapped end points fall inside the viewport's bounds. The
            // returned lines are new objects in layout coordinates, and the input list is
            // unchanged.
            List<XDBBoundLine> listResult = new List<XDBBoundLine>();
            Point3d ptLeftBottom = vp.Bounds.Value.MinPoint;
            Point3d ptRightTop = vp.Bounds.Value.MaxPoint;
            foreach (var text in listTextPos)
            {
                Point3d ptStarLay = CommonDeal.TransToLayout_3d(vp, MathKit.TransXDBXYZ2Point3d(text.startPoint));
                if (ptStarLay.X < ptLeftBottom.X || ptStarLay.X > ptRightTop.X || 
                    ptStarLay.Y < ptLeftBottom.Y || ptStarLay.Y > ptRightTop.Y)
                {
                    continue;
                }
                // The end point is mapped and tested only after the start point passes.
                Point3d ptEndLay = CommonDeal.TransToLayout_3d(vp, MathKit.TransXDBXYZ2Point3d(text.endPoint));
                if (ptEndLay.X < ptLeftBottom.X || ptEndLay.X > ptRightTop.X ||
                    ptEndLay.Y < ptLeftBottom.Y || ptEndLay.Y > ptRightTop.Y)
                {
                    continue;
                }
                listResult.Add(new XDBBoundLine()
                {startPoint = MathKit.Trans2XDBXYZ( ptStarLay), endPoint = MathKit.Trans2XDBXYZ(ptEndLay) });
            }
            return listResult;
        }

        /// <summary>
        /// Lists every vertex of each permanent-land-use polyline seen through the given viewports.
        /// Arc segments get an extra row for the arc midpoint. Text columns show model-space
        /// coordinates. location holds the point moved into the layout through the viewport, so the
        /// sheet can show where it appears.
        /// </summary>
        public void GetOutsidePoints(List<Viewport> listVV)
        {
            // en-US formatting keeps a dot as the decimal separator whatever the machine's culture
            // is. "f1" rounds to one decimal, so 123.456 becomes "123.5".
            NumberFormatInfo nfi = new CultureInfo("en-US").NumberFormat;
            List<Polyline> listPointsAll = new List<Polyline>();            

            // Polylines are read from model space on layer "规划审查_永久占地", because the geometry lives
            // there and the viewports only display it.
            listPointsAll = CommonDeal.GetPlines(false, "规划审查_永久占地", "MODEL");
            // iCount numbers polylines across all viewports, giving group names "分组1", "分组2" and
            // so on in viewport order.
            int iCount = 0;
            foreach (var item in listVV)
            {
                //文字是保存在MODEL里边的，是以MODEL里边的坐标为准               
                //获取视口中的多段线
                List<Polyline> listPointsTemp = CommonDeal.GetPolylineByVPortWindow(listPointsAll, item);
                if (listPointsTemp.Count == 0)
                    continue;

                foreach(var item2 in listPointsTemp)
                {
                    iCount += 1;
                    int j = item2.NumberOfVertices;//获得多段线点个数
                    // Num continues from the collection's current count, so numbering runs across
                    // all groups without restarting.
                    for (int k = 0; k < j; k++)
                    {
                        //提取每个点坐标
                        Point2d pPoint2d = item2.GetPoint2dAt(k);
                        Point2d pPoint2d2 = CommonDeal.TransMovePointbyViewPort_2d(item, pPoint2d);

                        listManyRangeBoundaryInfo.Add(new CPointInfo()
                        {
                            Num = (listManyRangeBoundaryInfo.Count + 1).ToString(), Name = "分组" + iCount.ToString(), XPos = pPoint2d.X.ToString("f1", nfi), YPos = pPoint2d.Y.ToString("f1", nfi),
                            location = MathKit.Trans2XYZPoint(pPoint2d2)
                        });
                        SegmentType sp = item2.GetSegmentType(k);

                        // For an arc segment, a midpoint row follows the vertex row. Example: a
                        // 4-vertex polyline whose third segment is an arc yields 5 rows.
                        if (sp == SegmentType.Arc)
                        {
                            CircularArc2d arc = item2.GetArcSegment2dAt(k);
                            Point2d pp2 = item2.GetPoint2dAt(k);
                            // The modulo wraps the last segment back to vertex 0, which is the
                            // closing segment of a closed polyline.
                            Point2d pp3 = item2.GetPoint2dAt((k + 1) % j);
                            Point2d pp4 = CommonDeal.CalculatePolylineArcMidpoint(arc, pp2, pp3);
                            pp2 = CommonDeal.TransMovePointbyViewPort_2d(item, pp4);

                            // The text columns show the midpoint's model coordinates. location
                            // uses the same point moved through the viewport.
                            listManyRangeBoundaryInfo.Add(new CPointInfo() { Num = (listManyRangeBoundaryInfo.Count + 1).ToString(), Name = "分组" + iCount.ToString(), XPos = pp4.X.ToString("f1", nfi), YPos = pp4.Y.ToString("f1", nfi), location = MathKit.Trans2XYZPoint(pp2) });
                        }
                    }

                    //从集合中移除，减少下次查找的个数，提升下次效率
                    listPointsAll.Remove(item2);
                }
            }
        }

        //返回单个视口的最近边界点，先支持单重数据的边界
        public void GetOutsidePoints_SingleVp(Viewport vp, List<DBText> listTextTitle, List<MyDbText> listTextPos, List<XDBBoundLine> listLineAll)
        {
            // Reads a "永久占地坐标表" coordinate table seen through one viewport, using layout-space
            // texts and lines. Each "点号" header starts a column group with its own "X" and "Y"
            // columns. Rows are matched by Y band, and each pair is moved into the layout as the
            // point's location.
            double x_Left = 0;
            double x_Right = 0;
            double y_UP = 0;
            double y_Down = 0;
            DBText titleText = listTextTitle.Find(s => s.TextString.Contains("永久占地坐标表"));
            if (titleText == null)
                return;
            //找出“点号”文字，分X,Y两列，分别获取数据，对应关系应该是相对与“点号”文字的Y轴来定位，然后向下遍历即可
            List<MyDbText> listViewTitleInfo = listTextPos.FindAll(s => s.TextString.Contains("点号"));
            if (listViewTitleInfo == null)
                return;
            // Headers are sorted left to right, so tables split into side-by-side blocks are read
            // in reading order.
            listViewTitleInfo.Sort(delegate (MyDbText t1, MyDbText t2)
            {
                return t1.Position.X.CompareTo(t2.Position.X);
            });
            
            foreach(var item in listViewTitleInfo)
            {
                Point3d ptWorld = (Point3d)item.Position;
                 //先查找x轴位置
                MyDbText posX = CommonDeal.GetFixMatch(ptWorld, listTextPos, "X");
                // A block without an "X" or "Y" header is skipped with continue. The failures
                // further down use return and stop all remaining blocks.
                if (posX == null)
                    continue;
                //查找Y轴内容
                MyDbText posY = CommonDeal.GetFixMatch(ptWorld, listTextPos, "Y");
                if (posY == null)
                    continue;
                //找到后，通过交互下探的方式查找最后一个
                List<MyDbText> listColumn = CommonDeal.GetInteractMyDbText(item, listTextPos, 0, 0);
                if (listColumn.Count == 0)
                    return;

                // The window runs from 1 unit under the header's insertion point down to 1 unit
                // under the bottom of the last point-number text.
                y_UP = item.Position.Y - 1;
                y_Down = listColumn.Last().MinPoint.Y - 1;
                // listTemp_Label receives the X column and listTemp_X receives the Y column; the
                // names do not match their contents.
                if (!CommonDeal.GetLeftRightRange_MyDbText(listLineAll, posX.Position, ref x_Left, ref x_Right, 40))
                    return;

                //获取X列数据
                List<MyDbText> listTemp_Label = new List<MyDbText>();
                CommonDeal.CollectMyDbTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp_Label);

                //获取Y列数据
                List<MyDbText> listTemp_X = new List<MyDbText>();
                if (!CommonDeal.GetLeftRightRange_MyDbText(listLineAll, posY.Position, ref x_Left, ref x_Right, 40))
                    return;
                CommonDeal.CollectMyDbTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTemp_X);

                //点号列数据少于X列时，按点号所在列补充数据，并从上往下排序
                if (listColumn.Count < listTemp_Label.Count)
                {
                    // When the walk-down found fewer point numbers than X values, point numbers
                    // are gathered again by column range. The list is then re-sorted by descending
                    // Y (top to bottom) so rows stay in order.
                    List<MyDbText> listTempNum = new List<MyDbText>();
                    if (!CommonDeal.GetLeftRightRange_MyDbText(listLineAll, item.Position, ref x_Left, ref x_Right, 40))
                        return;
                    CommonDeal.CollectMyDbTextInRange(x_Left, x_Right, y_UP, y_Down, listTextPos, listTempNum);

                    listColumn.AddRange(listTempNum);
                    listColumn.Sort(delegate(MyDbText x, MyDbText y)
                    {
                        return -x.Position.Y.CompareTo(y.Position.Y);
                    });
                }

                List<CPointInfo> listPointTemp = new List<CPointInfo>();
                List<MyDbText> listTempXYArea = new List<MyDbText>();
                foreach (var text in listColumn)
                {
                    listTempXYArea.Add(text);
                }
          
                foreach (var item_T1 in listTempXYArea)
                {
                    Point3d minPoint_text_y = item_T1.MinPoint;
                    Point3d maxPoint_text_y = item_T1.MaxPoint;
                    //y值设置一个误差点位，使x,y数据依次对应上
                    double singleHeight_Y = maxPoint_text_y.Y - minPoint_text_y.Y;
                    // The band is ±20% of the point-number text height, so a slightly offset X or
                    // Y text still lands in the same row.
                    double dMin_1 = minPoint_text_y.Y - singleHeight_Y * 0.2;
                    double dMax_1 = maxPoint_text_y.Y + singleHeight_Y * 0.2;
                    // Collect_CellInfo_MyDbText reads the point number, X text and Y text for the
                    // row from their own columns.
                    string sNum = CommonDeal.Collect_CellInfo_MyDbText(dMin_1, dMax_1, listColumn);//序号值
                    string sX_Coord = CommonDeal.Collect_CellInfo_MyDbText(dMin_1, dMax_1, listTemp_Label);
                    string strY_Coord = CommonDeal.Collect_CellInfo_MyDbText(dMin_1, dMax_1, listTemp_X);
                    Point3d ptLocation = new Point3d(0, 0, 0);
                    try
                    {
                        Point3d ptTemp = new Point3d(Convert.ToDouble(strY_Coord), Convert.ToDouble(sX_Coord), 0);
                        ptLocation = CommonDeal.TransToLayout_3d(vp, ptTemp);

                    }
                    catch(Exception)
                    {
                    }
                    // Rows are first built in listPointTemp, then appended, so a block's rows stay
                    // together in the shared collection.
                    listPointTemp.Add(new CPointInfo() { Num = sNum, XPos = sX_Coord, YPos = strY_Coord, location = MathKit.Trans2XYZPoint(ptLocation)});
                }
                foreach (var item_T2 in listPointTemp)
                {
                    listManyRangeBoundaryInfo.Add(item_T2);
                }
            }
        }

        //获取矩形范围之内的所有DBText图元，并对列按顺序进行遍历获取对应列的数据
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblXStart)
        {
            // Walks down from a header and collects texts below it, one per step, and removes each
            // hit from listTextPos, which changes the caller's list. The probe is a segment from
            // the header's top-left (moved left by dblXStart) to its bottom-right. Each step moves
            // it down by 1.2 times the header height. A text is hit when the diagonal of its
            // bounds crosses the probe. Four steps in a row without a hit stop the walk.
            Point3d pStart = textNum.Bounds.Value.MinPoint;
            Point3d pEnd = textNum.Bounds.Value.MaxPoint;
            // Example: a header 2.5 high gives steps of 3, so the probe is tested at 3, 6, 9 and
            // so on below its start.
            double singleHeight = (pEnd.Y - pStart.Y) * 1.2;

            //生成带有行高的矩形范围
            pEnd = new Point3d(pEnd.X, pStart.Y, 0);
            // pEnd has already taken the bottom-right corner of the bounds before pStart is moved
            // to the top-left, so the order of these two assignments matters.
            pStart = new Point3d(pStart.X - dblXStart, textNum.Bounds.Value.MaxPoint.Y, 0);

            List<DBText> listResult = new List<DBText>();
            //循环遍历，寻找到某处，既可以跳出循环
            int iCount_Recursion = 0;
            // The cap of 9999 steps only guards against an endless walk. Normally the four-miss
            // rule ends it much earlier.
            for (int i = 1; i < 10000; i++)
            {
                pStart = pStart - Vector3d.YAxis * singleHeight;
                pEnd = pEnd - Vector3d.YAxis * singleHeight;
                XDBBoundLine Line1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pStart, pEnd);
                iCount_Recursion += 1;
                int iCount = 0;
                foreach (var item in listTextPos)
                {
                    // The header itself and any "车辆段经济技术指标表" title are never collected.
                    if (textNum.Handle == item.Handle)//跳过图例
                        continue;
                    if (item.TextString.Contains("车辆段经济技术指标表"))
                    {
                        continue;
                    }

                    Point3d ptStart = item.Bounds.Value.MinPoint;
                    Point3d ptEnd = item.Bounds.Value.MaxPoint;
                    ptStart = new Point3d(ptStart.X, ptStart.Y, 0);
                    ptEnd = new Point3d(ptEnd.X, ptEnd.Y, 0);
                    XDBBoundLine Line2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptStart, ptEnd);
                    XDBXYZ posCenter = new XDBXYZ();
                    // The bounds are treated as diagonals from minimum to maximum point. These
                    // rise while the probe falls, so the two cross when the probe passes through
                    // the text's box.
                    bool istrue = CGeo.linelineInterPoint(Line1, Line2, posCenter);
                    if (istrue)
                    {
                        // Only the first new hit per step is taken (break). A second text at the
                        // same height is left for a later step.
                        DBText doubleData = listResult.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (doubleData == null)
                        {
                            listResult.Add(item);
                            iCount += 1;
                            iCount_Recursion = 0;
                            // Removing the hit from the source list stops other column walks from
                            // picking up the same text.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                }
                // iCount_Recursion counts steps since the last hit. Example: a hit at step 3
                // resets it, so steps 4 to 7 miss and the loop ends after step 7.
                if (iCount == 0 && iCount_Recursion == 4)
                    break;
            }
            return listResult;
        }

        public void Collect_DesignInfo()
        {
            string textTitle = "*";
            string sTextLayerInfo = "*";
            // Uses all layers ("*") for title and content. The rows of the "设计标准表" table go into
            // listUnderRange_DesignInfo through the by-reference parameter.
            CommonDeal.Collect_DesignInfo(textTitle, sTextLayerInfo, "设计标准表", ref listUnderRange_DesignInfo);
        }
        /// <summary>
        /// 获取填报总面积对应的视口
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static bool GetViewPortOfBigArea(Database db, ref List<Viewport> listVV)
        {
            // Selects VIEWPORT entities inside the window held in CommonDeal.m_pLeftDown and
            // CommonDeal.m_ptRightUp, adds clones of them to listVV, and returns true. It returns
            // false when nothing is selected or when a selected object is not a viewport.
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            //选择集过滤，只要Viewport
            TypedValue[] typedValues =
            {
                new TypedValue((int)DxfCode.Start, "VIEWPORT")
            };
            SelectionFilter filter = new SelectionFilter(typedValues);
            // SelectWindow keeps only viewports lying fully inside the picked window.
            PromptSelectionResult result = editor.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);
            if (result.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] objectIds = result.Value.GetObjectIds();
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < objectIds.Length; i++)
                    {
                        ObjectId objectId = objectIds[i];
                        if (!objectId.ObjectClass.DxfName.ToUpper().Equals("VIEWPORT"))
                            return false;
                        Viewport vp = transaction.GetObject(objectId, OpenMode.ForRead) as Viewport;
                        // Clones are kept, so the list holds copies that can be read after this
                        // transaction ends.
                        listVV.Add((Viewport)vp.Clone());
                    }
                    transaction.Commit();
                    //按照x方向顺序进行排序，后期文字匹配对应关系会比较简单
                    listVV.Sort(delegate (Viewport x, Viewport y)
                    {
                        // Viewports are ordered left to right by centre X, which sets the group
                        // order used in GetOutsidePoints.
                        return x.CenterPoint.X.CompareTo(y.CenterPoint.X);
                    });
                    return true;
                }
            }
            return false;
        }
        //显示提取结果
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hidden so the user can pick in the drawing behind the modal-looking form. Both early
            // exits show it again.
            this.Hide();
            Color color = Color.FromRgb(255, 0, 0);
            // The first two status labels are reset to red "未提取" before extraction, then turned
            // green below only for tables that produced rows.
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(color);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(color);

            sProjectName = projectName.Text;

            // Results from an earlier extraction are cleared so each run starts empty.
            ClearData();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }
            //窗口不加这两行代码，弹窗会看起来界面卡死
            this.Show();
            // The transaction covers all collectors, because their ObjectId.GetObject calls need
            // an open top transaction.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                List<Viewport> listVV = new List<Viewport>();
                // The return value is not checked. An empty listVV simply gives no boundary
                // points.
                GetViewPortOfBigArea(db, ref listVV);
                // The collectors run in a fixed order. An exception ends the remaining ones but
                // keeps rows already added and writes the message to the command line.
                try
                {
                    Get_BuildingPosDescritiion();
                    Collect_Grid1Info();
                    Collect_Grid2Info();
                    GetOutsidePoints(listVV);
                }
                catch (Exception ex)
                {
                    doc.Editor.WriteMessage("\n捕捉到异常：");
                    doc.Editor.WriteMessage(ex.Message);
                }
                // Committed whether or not a collector threw, so nothing read is rolled back.
                trans.Commit();
            }

            color = Color.FromRgb(0, 255, 0);
            // Each status turns green "提取成功" only if its collection has at least one row.
            if (listManyRangeStructInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color);
            }
            if (listManyRangeTechnologylInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color);
            }
            if (listManyRangeBoundaryInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(color);
            }
        }

        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;

            // Export is refused without a project name.
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A fresh TotalData is created on every export. InitDataInfo_ManyRange then fills it
            // before the name is set.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_ManyRange();
            TotalData ptotalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;

            //弹窗检查
            SelfCheck_ManyRailway check = SelfCheck_ManyRailway.GetInstance(ptotalData, true);

            // The check dialog is modal. Export runs only when the user confirms through IsExport.
            check.WindowState = WindowState.Normal;
            check.ShowDialog();
            if (check.IsExport)
            {
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_RailwayManyRange, true, "", "", CommonDeal.m_StyleSheet);
            }

        }


    }
}
