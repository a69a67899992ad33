/*
 * Reads figures from the active AutoCAD drawing's tables and notes and shows them as name/value
 * rows in the window's grid. Button_Click drives the flow. It takes the text and polyline layers
 * from the layer configuration and clears the shared list. It then calls GetBuildingArea and
 * GetHeightestBuilding, which locate a label text, find the table lines around it, and read the
 * texts inside the resulting polygon. GetTargerText, GetNearrestLine, GetTextInEdge and
 * GetNextString are the building blocks of those lookups. All entity access runs inside one
 * transaction that Button_Click opens and then aborts, so changes made while searching are not
 * kept.
 */
namespace MeldaVel
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using AppConfig;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    public partial class FormCollectFactory : Window
    {
        /// <summary>
        /// Distance in drawing units within which GetTwoPline treats two polyline endpoints as
        /// touching.
        /// </summary>
        private double dblDistTol = 2.1; // 公差
        /// <summary>
        /// Static, so every instance of the window shares the same rows. Button_Click clears and
        /// refills it, and the grid is bound to it.
        /// </summary>
        public static ObservableCollection<CFactoryInfo> list = new ObservableCollection<CFactoryInfo>();

        public FormCollectFactory()
        {
            this.InitializeComponent();
            // Binding the grid to the observable collection makes rows added in Button_Click
            // appear without refreshing the grid by hand.
            this.DG1.DataContext = FormCollectFactory.list;
            this.KeyDown += new KeyEventHandler(this.SignatureWindow_KeyDown); // 注册事件处理,Cancel按钮的实现
        }

        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e) // 键盘按下,ESC的实现
        {
            //Esc键退出
            if (e.Key == Key.Escape)
            {
                this?.Close();
            }
        }

        /// <summary>
        /// Returns whatever is currently typed in the ProjectName text box.
        /// </summary>
        public string getProjectName()
        {
            return ProjectName.Text;
        }
        /// <summary>
        /// Scans every TEXT entity on sTextLayer and returns the first one, in selection order,
        /// whose string contains sText as a substring. Returns null when the selection fails or no
        /// text matches.
        /// </summary>
        public Autodesk.AutoCAD.DatabaseServices.DBText GetTextContain(string sTextLayer, string sText)
        {
            List<Autodesk.AutoCAD.DatabaseServices.DBText> listText = new List<Autodesk.AutoCAD.DatabaseServices.DBText>();

            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // DXF group 0 is the entity type and group 8 is the layer, so only single-line TEXT on
            // the given layer is selected.
            var selfilter = new TypedValue[]
                 {
                 new TypedValue(0, "TEXT"),
                 new TypedValue(8, sTextLayer)
                 };
            var filter = new SelectionFilter(selfilter);

            var acSSPrompt = ed.SelectAll(filter);

            if (acSSPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {

                Autodesk.AutoCAD.DatabaseServices.ObjectId[] ids = acSSPrompt.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    var acEnt = ids[i].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    if (acEnt == null)
                        continue;

                    // The filter admits only TEXT entities, so the cast to DBText matches what the
                    // selection returns.
                    Autodesk.AutoCAD.DatabaseServices.DBText pText = (Autodesk.AutoCAD.DatabaseServices.DBText)acEnt;
                    if (pText.TextString.Contains(sText))
                        return pText;
                }
            }
            return null;
        }


        /// <summary>
        /// Pulls labelled values out of one note text. Each key found in the string maps to the
        /// characters between the key and the next delimiter after it. Keys that do not occur are
        /// absent from the result.
        /// </summary>
        public Dictionary<string, string> SplitText(Autodesk.AutoCAD.DatabaseServices.DBText pText)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string strText = pText.TextString;

            List<string> regnumbers = new List<string>() { "结构安全等级", "使用年限", "抗震设防分类", "抗震设防烈度" };
            foreach (string sResult in regnumbers)
            {
                if (strText.Contains(sResult))
                {
                    int ix = strText.IndexOf(sResult);
                    int ixend = ix + sResult.Length;
                    // The value ends at the first full-width comma after the key, otherwise at the
                    // first period, otherwise at the end of the string. The search starts at the
                    // key's own position, so delimiters earlier in the text are ignored.
                    int ix1 = strText.IndexOf("，", ix);
                    if (ix1 < 0)
                        ix1 = strText.IndexOf(".", ix);
                    if (ix1 < 0)
                        ix1 = strText.Length;
                    // Example: for "结构安全等级二级，使用年限50年." the first key yields "二级", cut at "，". The
                    // second key finds no comma after it and stops at ".", yielding "50年".
                    string strValue = strText.Substring(ixend, ix1 - ixend);
                    // Add cannot hit a duplicate key here, because each key from the fixed list is
                    // visited once.
                    dict.Add(sResult, strValue);
                }
            }
            return dict;
        }


        /// <summary>
        /// Returns the name and height of the row with the largest height value in the table titled
        /// strTable. For each column header in strListContent, it finds the header text nearest the
        /// title and the table lines around it. It then reads that column's cells from top to
        /// bottom. Headers other than "名称" are treated as the height column. The result has two
        /// entries, both empty when heights are missing or the two columns differ in length.
        /// </summary>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            List<string> listName = new List<string>();
            List<string> listValue = new List<string>();

            foreach (var item in strListContent)
            {
                // Picks the header text closest to the table title, so a header repeated in other
                // tables does not interfere.
                var pText = GetTargerText(sTextLayer, strTable, item);
                // iType 1 returns the nearest horizontal lines: index 0 above the header and index
                // 1 below it.
                var pList1 = GetNearrestLine(sPLineLayer, pText, 1);
                // iType 2 returns the nearest vertical lines: index 0 to the right of the header
                // and index 1 to the left.
                var pList2 = GetNearrestLine(sPLineLayer, pText, 2);

                // Projects the top ends of the right and left column borders onto the line under
                // the header. This gives the top corners of the column body, just below the header
                // cell.
                var ptOutRight = pList1[1].GetClosestPointTo(pList2[0].StartPoint, false);
                var ptOutLeft = pList1[1].GetClosestPointTo(pList2[1].StartPoint, false);
                // The corners run top-right, top-left, bottom-left, bottom-right. The bottom
                // corners are the lower ends of the vertical borders, so the polygon spans the
                // column from under the header to where its borders end.
                var pointscrossing = new Point3dCollection(new Point3d[] { ptOutRight, ptOutLeft, pList2[1].EndPoint, pList2[0].EndPoint });
                // Sorting by "Y" yields cell texts from top to bottom, which keeps the name column
                // and the height column aligned row by row.
                if (item == "名称")
                    listName = GetTextInEdge("PUB_TAB", pointscrossing, "Y");
                else
                    listValue = GetTextInEdge("PUB_TAB", pointscrossing, "Y");
            }
            List<string> tempList = new List<string>(listValue);
            // A copy sorted in descending numeric order, so the first element is the greatest
            // height while listValue keeps the table's row order for pairing.
            tempList.Sort((a, b) => double.Parse(b).CompareTo(double.Parse(a)));
            // 高度列为空，或名称与高度个数不同时无法配对
            if (tempList.Count == 0 || listName.Count != listValue.Count)
                return new List<string>() { string.Empty, string.Empty };

            // Example: names ["A","B","C"] with heights ["12.5","30","8"] sort to
            // ["30","12.5","8"]. IndexOf("30") is 1, so the result is ["B","30"]. When equal
            // strings repeat, the first row holding that string wins.
            var ix = listValue.IndexOf(tempList[0]);
            List<string> listResult = new List<string>() { listName[ix], listValue[ix] };

            return listResult;
        }

        /// <summary>
        /// Reads the value written to the right of the label strContent in the table titled
        /// strTable. The label's own row is bounded by the horizontal lines just above and below
        /// it. Returns an empty string when the label or either bounding line is not found.
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            var pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null)
                return string.Empty;
            // After GetNearrestLine each horizontal line starts at its left end, which the polygon
            // corners below rely on.
            var pList = GetNearrestLine(sPLineLayer, pText, 1);
            if (pList[0] == null || pList[1] == null)
                return string.Empty;

            // Corners go upper-left, upper-right, lower-right, lower-left, which forms the band of
            // the table row that contains the label.
            var ptOutRight = new Point3dCollection(new Point3d[] { pList[0].StartPoint, pList[0].EndPoint, pList[1].EndPoint, pList[1].StartPoint });
            // Sorting by X orders the row's texts from left to right.
            var pListString = GetTextInEdge("PUB_TAB", ptOutRight, "X");
            // Example: row texts ["建设用地","12000"] give "12000". If the label is the last text in
            // the row, or is not on the PUB_TAB layer, the result is empty.
            return GetNextString(pListString, strContent);

        }

        // 在表格框中寻找与originaltext最近的内容为targerText的文本
        public Autodesk.AutoCAD.DatabaseServices.DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Selects every TEXT entity in the drawing, whatever its layer. It remembers the text
            // equal to sOriginalText and every text equal to sTargerText, then returns the
            // candidate whose insertion point lies nearest the original. When several texts equal
            // sOriginalText, the last one visited is used. Returns null if either is missing.
            List<Autodesk.AutoCAD.DatabaseServices.DBText> listText = new List<Autodesk.AutoCAD.DatabaseServices.DBText>();
            Autodesk.AutoCAD.DatabaseServices.DBText pTextOriginal = null;
            Autodesk.AutoCAD.DatabaseServices.DBText pTexttemp = null;

            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            var selfilter = new TypedValue[]
                 {
                 new TypedValue(0, "TEXT"),
                 };
            var filter = new SelectionFilter(selfilter);

            var acSSPrompt = ed.SelectAll(filter);

            if (acSSPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {

                Autodesk.AutoCAD.DatabaseServices.ObjectId[] ids = acSSPrompt.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    var acEnt = ids[i].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    if (acEnt == null)
                        continue;

                    Autodesk.AutoCAD.DatabaseServices.DBText pText = (Autodesk.AutoCAD.DatabaseServices.DBText)acEnt;
                    if (pText.TextString == sOriginalText)
                        pTextOriginal = pText;
                    else if (pText.TextString == sTargerText)
                        listText.Add(pText);
                }
            }


            if (listText.Count == 0 || pTextOriginal == null)
                return null;

            // Starting from the first candidate's distance ensures at least one candidate
            // satisfies the test. Because the comparison is <=, a later candidate at an equal
            // distance replaces an earlier one.
            double dist = listText[0].Position.DistanceTo(pTextOriginal.Position);
            foreach (DBText pText in listText)
            {
                if (pText.Position.DistanceTo(pTextOriginal.Position) <= dist)
                {
                    pTexttemp = pText;
                    dist = pText.Position.DistanceTo(pTextOriginal.Position);
                }
            }
            return pTexttemp;
        }

        // 根据选择结果 iType = 1: 获得选择框位置之上或之下最近的直线(L2里) iType=2: 获得左右最近的直线(L1里)
        public List<Autodesk.AutoCAD.DatabaseServices.Curve> GetNearrestLine(string sPLineLayer, Autodesk.AutoCAD.DatabaseServices.DBText pText, int iType)
        {
            // Returns [up, down] from the curves on sPLineLayer; either entry may be null. With
            // iType 1, only curves spanning the text horizontally count, and they are ranked by
            // the Y of their start point above or below the text. With iType 2, only curves
            // spanning the text vertically count, "up" means to the right and "down" to the left,
            // and they are ranked by start X. Only the start point is compared, so the lines are
            // expected to be horizontal or vertical respectively.
            Autodesk.AutoCAD.DatabaseServices.Curve pCurveUp = null;
            Autodesk.AutoCAD.DatabaseServices.Curve pCurveDown = null;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            var selfilter = new TypedValue[]
                 {
                    new TypedValue((int)DxfCode.Operator, "<or"),		// beginning of OR filter
                        new TypedValue((int)DxfCode.Operator, "<and"),	// beginning of AND filter
                            new TypedValue(0, "LWPOLYLINE"),					// DXF name == LWPOLYLINE
                            new TypedValue(8, sPLineLayer),		// Layer name == sPLineLayer
                        new TypedValue((int)DxfCode.Operator, "and>"),		// end of AND filter
                        new TypedValue((int)DxfCode.Operator, "<and"),	// another start of filters
                            new TypedValue(0, "LINE"),		// DXF name == Line
                            new TypedValue(8, sPLineLayer),		// Layer name == sPLineLayer
                        new TypedValue((int)DxfCode.Operator, "and>"),		// end of another AND filter
                    new TypedValue((int)DxfCode.Operator, "or>")		// end of OR filter
                 };
            var filter = new SelectionFilter(selfilter);

            var acSSPrompt = ed.SelectAll(filter);
            if (acSSPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId[] ids = acSSPrompt.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    // Opened ForWrite because ReverseCurve changes the entity. Callers run inside
                    // Button_Click's transaction, and that transaction is aborted, so the reversed
                    // direction is not kept in the drawing.
                    var acEnt = ids[i].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                    if (acEnt == null)
                        continue;

                    Autodesk.AutoCAD.DatabaseServices.Curve pCurve = (Autodesk.AutoCAD.DatabaseServices.Curve)acEnt;

                    // 计算最近的直线
                    if (iType == 1)
                    {
                        // After this step StartPoint is the left end, so callers can take
                        // StartPoint and EndPoint as the left and right corners.
                        if (pCurve.StartPoint.X > pCurve.EndPoint.X) // 将最左端的点置为起点
                            pCurve.ReverseCurve();
                        // A curve whose two ends both lie left of, or both right of, the text does
                        // not pass over or under it and is skipped.
                        if ((pCurve.StartPoint.X < pText.Position.X && pCurve.EndPoint.X < pText.Position.X) || (pCurve.StartPoint.X > pText.Position.X && pCurve.EndPoint.X > pText.Position.X))
                            continue;
                        // Seeds each side with the first qualifying curve so the distance
                        // comparisons below have something to compare against. A curve exactly
                        // level with the text can seed both sides.
                        if (pCurveUp == null && pCurve.StartPoint.Y >= pText.Position.Y)
                            pCurveUp = pCurve;
                        if (pCurveDown == null && pCurve.StartPoint.Y <= pText.Position.Y)
                            pCurveDown = pCurve;
                        // Keeps the smallest non-negative gap on each side. With <=, a later curve
                        // at the same gap replaces the earlier one.
                        if (pCurve.StartPoint.Y >= pText.Position.Y && pCurve.StartPoint.Y - pText.Position.Y <= pCurveUp.StartPoint.Y - pText.Position.Y)
                        {
                            pCurveUp = pCurve;
                        }
                        else if (pCurve.StartPoint.Y <= pText.Position.Y && pText.Position.Y - pCurve.StartPoint.Y <= pText.Position.Y - pCurveDown.StartPoint.Y)
                        {
                            pCurveDown = pCurve;
                        }
                    }
                    else if (iType == 2)
                    {
                        // After this step StartPoint is the top end, which GetHeightestBuilding
                        // uses as the top of a column border and EndPoint as its bottom.
                        if (pCurve.StartPoint.Y < pCurve.EndPoint.Y) // 将最上端的点置为起点
                            pCurve.ReverseCurve();

                        // A vertical curve lying wholly above or wholly below the text does not
                        // pass beside it and is skipped.
                        if ((pCurve.StartPoint.Y < pText.Position.Y && pCurve.EndPoint.Y < pText.Position.Y) || (pCurve.StartPoint.Y > pText.Position.Y && pCurve.EndPoint.Y > pText.Position.Y))
                            continue;

                        if (pCurveUp == null && pCurve.StartPoint.X >= pText.Position.X)
                            pCurveUp = pCurve;
                        if (pCurveDown == null && pCurve.StartPoint.X <= pText.Position.X)
                            pCurveDown = pCurve;

                        // 计算最近的直线
                        if (pCurve.StartPoint.X >= pText.Position.X && pCurve.StartPoint.X - pText.Position.X <= pCurveUp.StartPoint.X - pText.Position.X)
                        {
                            pCurveUp = pCurve;
                        }
                        else if (pCurve.StartPoint.X <= pText.Position.X && pText.Position.X - pCurve.StartPoint.X <= pText.Position.X - pCurveDown.StartPoint.X)
                        {
                            pCurveDown = pCurve;
                        }
                    }
                }
            }
            return new List<Autodesk.AutoCAD.DatabaseServices.Curve>() { pCurveUp, pCurveDown };
        }

        // 在polyline框中寻找特定文本(TextList)
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Selects TEXT on sTextLayer lying entirely inside the polygon ptsCrossing, because
            // window-polygon selection excludes objects that only cross the edge. Returns their
            // strings ordered left to right for "X", top to bottom for "Y", and in selection order
            // for any other value. An empty list results when nothing is selected.
            List<string> listTextString = new List<string>();
            List<Autodesk.AutoCAD.DatabaseServices.DBText> listText = new List<Autodesk.AutoCAD.DatabaseServices.DBText>();

            var selfilter = new TypedValue[]
                 {
                 new TypedValue(0, "TEXT"),
                 new TypedValue(8, sTextLayer)
                 };
            var filter = new SelectionFilter(selfilter);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult acSSPrompt = ed.SelectWindowPolygon(ptsCrossing, filter);
            if (acSSPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId[] ids = acSSPrompt.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    var acEnt = ids[i].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    if (acEnt == null)
                        continue;

                    Autodesk.AutoCAD.DatabaseServices.DBText pText1 = (Autodesk.AutoCAD.DatabaseServices.DBText)acEnt;
                    listText.Add(pText1);
                }
            }

            if (strSortBy == "X")
            {
                listText.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));
            }
            else if (strSortBy == "Y")
            {
                listText.Sort((a, b) => b.Position.Y.CompareTo(a.Position.Y));
            }
            foreach (DBText pText in listText)
            {
                listTextString.Add(pText.TextString);
            }
            return listTextString;
        }

        // 获取字符串数组中，由strText对应的，下一个字符串
        public string GetNextString(List<string> listTextString, string strText)
        {
            // Returns the string that follows the first occurrence of strText. Returns an empty
            // string when strText is absent or is the last element, so the index never goes out of
            // range.
            var a = listTextString.IndexOf(strText);

            if (a > -1 && a < listTextString.Count - 1)
            {
                return listTextString[a + 1];
            }
            else
                return string.Empty;
        }


        // 搜索图里指定图层里的块参照
        public List<Autodesk.AutoCAD.DatabaseServices.BlockReference> GetBlockList(string sBlockLayer)
        {
            // Collects every block reference (DXF type INSERT) on sBlockLayer. Returns an empty
            // list when none exist or the selection fails.
            List<Autodesk.AutoCAD.DatabaseServices.BlockReference> blockReferenceList = new List<Autodesk.AutoCAD.DatabaseServices.BlockReference>();

            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var selfilter = new TypedValue[]
                 {
                 new TypedValue(0, "INSERT"),
                 new TypedValue(8, sBlockLayer)
                 };
            var filter = new SelectionFilter(selfilter);

            var acSSPrompt = ed.SelectAll(filter);

            if (acSSPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId[] ids = acSSPrompt.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    var acEnt = ids[i].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    if (acEnt == null)
                        continue;

                    Autodesk.AutoCAD.DatabaseServices.BlockReference blockReference = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acEnt;
                    blockReferenceList.Add(blockReference);
                }
            }
            return blockReferenceList;
        }

        // 求距离pline最近的含"d="的标注文字,拆分出管径和长度
        public bool GetNearrestMText(Autodesk.AutoCAD.DatabaseServices.Polyline pline, List<Autodesk.AutoCAD.DatabaseServices.MText> listText, out string sTextDiameter, out string sTextLength)
        {
            // Measures from the midpoint of the chord between pline's start and end points, not
            // from a point on the polyline itself. The comparison is case-insensitive because the
            // text is lowercased before checking for "d=".
            sTextDiameter = "";
            sTextLength = "";

            Autodesk.AutoCAD.Geometry.Point3d ptCenter = new Autodesk.AutoCAD.Geometry.Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X),
                                                                    0.5 * (pline.StartPoint.Y + pline.EndPoint.Y),
                                                                    0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));
            // The initial value serves as "none found". Returns false when no text qualifies or
            // the nearest one is more than 999999 units away.
            int idx = 0;
            double minTemp = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                var strText = listText[i].Text.ToLower();
                if (!strText.Contains("d="))
                    continue;

                double dist = listText[i].Location.DistanceTo(ptCenter);
                if (dist < minTemp)
                {
                    minTemp = dist;
                    idx = i;

                    // Only a text splitting into exactly two space-separated parts sets the
                    // outputs. If the nearest text has another shape, the outputs keep values from
                    // a farther text accepted earlier, or stay empty.
                    string[] delimStr = new string[] { " " };
                    var array = strText.Split(delimStr, StringSplitOptions.RemoveEmptyEntries); ;
                    if (array.Length == 2)
                    {
                        sTextDiameter = array[0];
                        sTextLength = array[1];
                    }
                }
            }
            if (minTemp > 999999)
                return false;

            return true;

        }

        // 求距离pline最近的含"L="的标注
        public bool GetNearrestLengthText(Autodesk.AutoCAD.DatabaseServices.Polyline pline, List<Autodesk.AutoCAD.DatabaseServices.DBText> listText, out string sText)
        {
            // Same nearest-text search as GetNearrestMText, but over DBText, with a case-sensitive
            // "L=" test and the whole string as the output. Example: texts "L=12" at distance 5
            // and "L=30" at distance 2 give "L=30" and true.
            sText = "";

            Autodesk.AutoCAD.Geometry.Point3d ptCenter = new Autodesk.AutoCAD.Geometry.Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X),
                                                                    0.5 * (pline.StartPoint.Y + pline.EndPoint.Y),
                                                                    0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));
            int idx = 0;
            double minTemp = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].TextString.Contains("L="))
                    continue;


                double dist = listText[i].Position.DistanceTo(ptCenter);
                if (dist < minTemp)
                {
                    minTemp = dist;
                    idx = i;
                    sText = listText[i].TextString;
                }
            }
            if (minTemp > 999999)
                return false;

            return true;

        }

        // 在管线集合中找出端点管线l1,l2
        public bool GetTwoPline(List<Autodesk.AutoCAD.DatabaseServices.Polyline> listPlines, ref Autodesk.AutoCAD.DatabaseServices.Polyline l1, ref Autodesk.AutoCAD.DatabaseServices.Polyline l2)
        {
            // Finds the ends of a chain of polylines. For each polyline it counts how many other
            // polylines have an endpoint within dblDistTol of its start or end. Each neighbour is
            // counted once because of the continue statements. A count of exactly 1 marks an end.
            // Example: for a chain A-B-C, A and C count 1 and B counts 2, so l1 = A and l2 = C.
            // The first end found fills l1 only when l1 is null on entry; every later end
            // overwrites l2. The method returns true in all cases.
            for (int i = 0; i < listPlines.Count; i++)
            {
                var curPline = listPlines[i];
                Point3d ptStart, ptEnd;
                ptStart = curPline.StartPoint;
                ptEnd = curPline.EndPoint;
                int cc = 0;
                foreach (Polyline pline in listPlines)
                {
                    if (pline.Id == curPline.Id)
                        continue;
                    double dist = ptEnd.DistanceTo(pline.StartPoint);
                    double dist1 = ptEnd.DistanceTo(pline.EndPoint);
                    if (dist < dblDistTol || dist1 < dblDistTol)
                    {
                        cc += 1;
                        continue;
                    }
                    dist = ptStart.DistanceTo(pline.StartPoint);
                    dist1 = ptStart.DistanceTo(pline.EndPoint);
                    if (dist < dblDistTol || dist1 < dblDistTol)
                    {
                        cc += 1;
                        continue;
                    }
                }
                if (cc == 1)
                {
                    if (l1 == null)
                    {
                        l1 = curPline;
                    }
                    else
                    {
                        l2 = curPline;
                    }
                }
            }
            return true;
        }

        public bool GetEndpointFromPline(double dblAngle, Autodesk.AutoCAD.DatabaseServices.Polyline l1, Autodesk.AutoCAD.DatabaseServices.Polyline l2)
        {
            return true;
        }

        /// <summary>
        /// Finds the block reference nearest pt whose block name contains "箭头" and outputs its
        /// Rotation, which is in radians. Returns false, with dblAngle 0, when no such block lies
        /// within 999999 units.
        /// </summary>
        public bool GetNearrestArrowBlock(Autodesk.AutoCAD.Geometry.Point3d pt, List<Autodesk.AutoCAD.DatabaseServices.BlockReference> listText, out double dblAngle)
        {
            dblAngle = 0;
            double minTemp = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("箭头"))
                    continue;

                double dist = listText[i].Position.DistanceTo(pt);
                if (dist < minTemp)
                {
                    minTemp = dist;
                    dblAngle = listText[i].Rotation;
                }
            }
            if (minTemp > 999999)
                return false;

            return true;
        }

        private struct BuildingHeight
        {
            private string strName;
            private double dHeight;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string sPLayer = "污水主管";
            string sTlayer;
            // Entries with key 4 and key 5 supply the polyline layer and the text layer. The
            // literal assigned to sPLayer above is always replaced here.
            List<LayerConfigEntity> listConfigEntitys = AppConfigLayerTools.GetLayerEntitys();
            LayerConfigEntity layerConfigPipeLine = listConfigEntitys.FirstOrDefault(o => o.key == 4);
            sPLayer = layerConfigPipeLine.name;
            layerConfigPipeLine = listConfigEntitys.FirstOrDefault(o => o.key == 5);
            sTlayer = layerConfigPipeLine.name;

            // Clearing the shared static list empties the grid before new rows are added, so
            // repeated clicks do not pile up rows.
            list.Clear();
            CultureInfo culture = new CultureInfo("en-US");

            Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var selfilter = new TypedValue[]
                 {
                    new TypedValue((int)DxfCode.Operator, "<or"),		// beginning of OR filter
                        new TypedValue((int)DxfCode.Operator, "<and"),	// beginning of AND filter
                            new TypedValue(0, "TEXT"),					// DXF name == TEXT
                            new TypedValue(8, sTlayer),		// Layer name == sTlayer
                        new TypedValue((int)DxfCode.Operator, "and>"),		// end of AND filter
                        new TypedValue((int)DxfCode.Operator, "<and"),	// another start of filters
                            new TypedValue(0, "LWPOLYLINE"),		// DXF name == LWPOLYLINE
                            new TypedValue(8, sPLayer),		// Layer name == sPLayer
                        new TypedValue((int)DxfCode.Operator, "and>"),		// end of another AND filter
                    new TypedValue((int)DxfCode.Operator, "or>")		// end of OR filter
                 };
            var filter = new SelectionFilter(selfilter);
            // This selection only gates the rest. When the drawing has no matching text or
            // polyline on the configured layers, no rows are added.
            var acSSPrompt = ed.SelectAll(filter);

            if (acSSPrompt.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId[] ids = acSSPrompt.Value.GetObjectIds();
                // Locking is needed because the work starts from a window event rather than a
                // command. The lookups open entities, some of them ForWrite, through this
                // transaction.
                using (Autodesk.AutoCAD.ApplicationServices.DocumentLock doclock = Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        string strEcnTableName = "一期经济指标表";
                        // "²" is appended even when the lookup returns an empty string, so a
                        // missing value shows as "²" alone.
                        list.Add(new CFactoryInfo() { Name = "建设用地", ValueNumber = GetBuildingArea(strEcnTableName, "建设用地", sTlayer, sPLayer) + "²" });
                        list.Add(new CFactoryInfo() { Name = "构筑物占地面积", ValueNumber = GetBuildingArea(strEcnTableName, "构筑物占地面积", sTlayer, sPLayer) + "²" });
                        list.Add(new CFactoryInfo() { Name = "总建筑面积", ValueNumber = GetBuildingArea(strEcnTableName, "总建筑面积", sTlayer, sPLayer) + "²" });
                        
                        strEcnTableName = "建筑物一览表";
                        List<string> strListContent = new List<string>() { "名称", "出地面高度" };
                        // Yields the tallest building's name and height, or two empty strings when
                        // the columns cannot be paired.
                        var strResult = GetHeightestBuilding(strEcnTableName, strListContent, sTlayer, sPLayer);
                        list.Add(new CFactoryInfo() { Name = strResult[0], ValueNumber = strResult[1] });

                        var pText = GetTextContain("PUB_TEXT", "主体结构安全");
                        // When no note on PUB_TEXT contains "主体结构安全", an empty dictionary is used,
                        // so no structural rows are added.
                        Dictionary<string, string> sss = pText == null ? new Dictionary<string, string>() : SplitText(pText);
                        foreach (var item in sss)
                        {
                            list.Add(new CFactoryInfo() { Name = item.Key, ValueNumber = item.Value });
                        }
                        // Aborting rolls back the curve reversals made by GetNearrestLine, leaving
                        // the drawing unchanged by this read-only collection.
                        trans.Abort();
                    }
                }




            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // On close, sends the LISP expression "(command ^C)" to the active document's command
            // line with activation and echo on.
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

    }
}
