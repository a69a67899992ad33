/*
 * A WPF window hosted in AutoCAD that reads bridge data from the active drawing and shows it in
 * two grids. Button_Click clears the two static observable lists and runs GetText and
 * GetPostionInfo inside one open transaction. GetText reads station texts into the
 * basic-information list, and GetPostionInfo reads the label/value rows under each bridge
 * record-table title into the memo list. The other methods locate table cells. They find a label
 * text near a title, find the boundary curves around it, then collect the texts inside the
 * resulting window polygon or down a column. Several helpers open objects through
 * ObjectId.GetObject, so a transaction must already be open when they run.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.AutoCAD.EditorInput;
using System.Xml.Serialization;
using GeolibAdapter;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using CurveModelHelperTrans;
using MeldaVel;
using MeldaVel.interactive.input;
using System.Linq;

namespace MeldaVel
{
    /// <summary>
    /// FormCollectBriagePlan.xaml 的交互逻辑
    /// </summary>
    public partial class FormCollectBriagePlan : System.Windows.Window
    {
        /// <summary>
        /// Static list of basic bridge rows bound to Grid1. Because it is static, its rows outlive
        /// the window and are shared by every instance until Button_Click clears them.
        /// ObservableCollection notifies the bound grid as rows are added.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listBriageBaseInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Static list of record-table rows bound to Grid2. GetPostionInfo fills it and numbers
        /// each row by its current Count + 1.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listBriageMemoInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Holds the project name typed into the window, copied at the start of each extraction.
        /// </summary>
        public static string sProjectName;
        /// <summary>
        /// Binds each grid to its static list, so rows added later by the extraction methods appear
        /// without rebinding. The constructor also wires Escape-to-close and resize handling.
        /// </summary>
        public FormCollectBriagePlan()
        {
            InitializeComponent();
            Grid1.DataContext = listBriageBaseInfo;
            Grid2.DataContext = listBriageMemoInfo;
            this.KeyDown += SignatureWindow_KeyDown;
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);
        }

        /// <summary>
        /// Keeps both stack panels as wide as the window.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            // When maximized, the panels get a fixed width of 1920 + 20 = 1940 instead of
            // following the window width.
            if (this.WindowState==WindowState.Maximized)
            {
                stack1.Width = 1920+20;
                stack2.Width = 1920+20;
            }
          

        }

        /// <summary>
        /// On close, the window queues a cancel expression to the active document's command line.
        /// The flags activate that document and echo the string, and the string does not wrap up an
        /// inactive document.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        /// <summary>
        /// Escape closes the window, which in turn raises Window_Closed.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (this != null)
                {
                    Close();
                }
            }

        }

        /// <summary>
        /// Finds, in a two-column table, the name whose height value is largest. Each string in
        /// strListContent is a column header: the "名称" header fills the name column, and any other
        /// header fills the height column. Both columns are read top to bottom, so row i of one
        /// matches row i of the other. If any header cannot be found near strTable, an empty list
        /// is returned.
        /// </summary>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            List<string> listBuildingName = new List<string>();
            List<string> listBuildingHeight = new List<string>();
            foreach (string strContent in strListContent)
            {
                // The header text nearest the strTable text is the one used.
                DBText nameFindText = GetTargerText(sTextLayer, strTable, strContent);
                if (nameFindText == null)
                    return new List<string>();
                // Mode 1 gives the horizontal boundaries above and below the header, and mode 2
                // gives the vertical boundaries to its right ([0]) and left ([1]).
                List<Curve> listPline = GetNearrestLine(sPLineLayer, nameFindText, 1);
                List<Curve> listPline2 = GetNearrestLine(sPLineLayer, nameFindText, 2);
                // Both points lie on the curve just below the header, taken where the two vertical
                // boundaries begin. The column's polygon therefore starts under the header row and
                // excludes the header itself.
                Point3d dLeftUpper = listPline[1].GetClosestPointTo(listPline2[0].StartPoint, false);
                Point3d dRightUpper = listPline[1].GetClosestPointTo(listPline2[1].StartPoint, false);
                // The quadrilateral runs along the line under the header, then down to the end
                // points of the two vertical boundaries. It encloses that column's cells.
                Point3dCollection pts = new Point3dCollection(new Point3d[4] { dLeftUpper, dRightUpper, listPline2[1].EndPoint, listPline2[0].EndPoint });
                // Sorting by "Y" returns the cell texts from top to bottom, keeping names and
                // heights in matching row order.
                if (strContent == "名称")
                    listBuildingName = GetTextInEdge("PUB_TAB", pts, "Y");
                else
                    listBuildingHeight = GetTextInEdge("PUB_TAB", pts, "Y");
            }
            // A copy is sorted in descending numeric order, leaving the original column order
            // intact for the index lookup below. For example, ["12.5","30","18"] sorts to
            // ["30","18","12.5"].
            List<string> sortBuildHeight = new List<string>(listBuildingHeight);
            sortBuildHeight.Sort(delegate (string a, string b)
            {
                return double.Parse(b).CompareTo(double.Parse(a));
            }
            );
            // IndexOf on the unsorted column gives the row of the largest value. With
            // ["12.5","30","18"] that is row 1. With duplicate maxima, the first row wins.
            int index = listBuildingHeight.IndexOf(sortBuildHeight[0]);
            // Returns a pair of the building name and its height as found in the drawing, in that
            // order.
            List<string> strHeightestInfo = new List<string> { listBuildingName[index], listBuildingHeight[index] };
            return strHeightestInfo;
        }

        /// <summary>
        /// 楼层面积的获取
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // The label text closest to the strTable text marks the row to read.
            DBText nameFindText = GetTargerText(sTextLayer, strTable, strContent);
            if (nameFindText == null)
                return "";
            // Mode 1 returns [0], the nearest curve starting at or above the label, and [1], the
            // nearest curve starting at or below it. These are the row's top and bottom borders.
            List<Curve> listPline = GetNearrestLine(sPLineLayer, nameFindText, 1);
            if (listPline[0] == null || listPline[1] == null)
                return "";
            // The polygon follows the top border from start to end and returns along the bottom
            // border, enclosing the whole row.
            Point3dCollection pts = new Point3dCollection(new Point3d[4] { listPline[0].StartPoint, listPline[0].EndPoint, listPline[1].EndPoint, listPline[1].StartPoint });
            List<string> listBuildingName = GetTextInEdge("PUB_TAB", pts, "X");
            // The row's texts are sorted left to right, so the value is the text right after the
            // label. For example, ["面积","1250.3"] gives "1250.3".
            return GetNextString(listBuildingName, strContent);
        }

        /// <summary>
        /// Finds the two boundary curves nearest a text among LWPOLYLINE and LINE entities on
        /// sPLineLayer. Mode 1 looks for horizontal borders and mode 2 for vertical ones. The
        /// result is always a two-item list [same-or-greater side, same-or-less side], measured by
        /// each curve's start point. An item stays null when no curve qualifies or when the
        /// selection fails.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve closestBottom = null;
            Curve closestTop = null;
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The filter matches lightweight polylines or lines, either one only on the given
            // layer.
            TypedValue[] acTypValAr = new TypedValue[10] {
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
            SelectionFilter acSelFtrAll = new SelectionFilter(acTypValAr);
            PromptSelectionResult acSSPromptAll;
            acSSPromptAll = ed.SelectAll(acSelFtrAll);

            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (acSSPromptAll.Status == PromptStatus.OK)
            {
                ObjectId[] array_ssObjectsAll = acSSPromptAll.Value.GetObjectIds();
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < array_ssObjectsAll.Length; i++)
                    {
                        // The third argument also allows erased objects to open. The cast to Curve
                        // holds because the filter admits only polylines and lines.
                        Entity ent = (Entity)tr.GetObject(array_ssObjectsAll[i], OpenMode.ForRead, true);
                        if (ent == null)
                        {
                            continue;
                        }
                        Curve pLine = (Curve)ent;
                        // Mode 1 keeps only curves whose X span covers the text's insertion X.
                        // Curves lying wholly to the left or right of the text are skipped.
                        if (iType == 1)
                        {
                            //距离文字左右端点最近的两个PLINE
                            if (pLine.StartPoint.X < pText.Position.X
                                && pLine.EndPoint.X < pText.Position.X
                                ||
                                pLine.StartPoint.X > pText.Position.X
                                && pLine.EndPoint.X > pText.Position.X)
                            {
                                continue;
                            }
                            // The first qualifying curve on each side seeds that side. This
                            // guarantees the side is non-null before its distance is compared
                            // below.
                            if (closestBottom == null && pLine.StartPoint.Y >= pText.Position.Y)
                                closestBottom = pLine;
                            if (closestTop == null && pLine.StartPoint.Y <= pText.Position.Y)
                                closestTop = pLine;
                            // The side at or above the text keeps the smallest start-point Y gap,
                            // and the side below keeps the smallest gap downward. For text at Y=10
                            // with curves starting at 12, 15 and 7, [0] ends as the curve at 12
                            // and [1] as the curve at 7. The <= lets a later curve replace an
                            // equally distant one.
                            if (pLine.StartPoint.Y >= pText.Position.Y &&
                                pLine.StartPoint.Y - pText.Position.Y <= closestBottom.StartPoint.Y - pText.Position.Y)
                            {
                                closestBottom = pLine;
                            }
                            else if (pLine.StartPoint.Y <= pText.Position.Y &&
                                 pText.Position.Y - pLine.StartPoint.Y <= pText.Position.Y - closestTop.StartPoint.Y)
                            {
                                closestTop = pLine;
                            }
                        }
                        else if (iType == 2)
                        {
                            // Mode 2 mirrors mode 1 on the other axis. Only curves whose Y span
                            // covers the text's insertion Y are kept, and they are compared by
                            // start-point X to the right ([0]) and left ([1]).
                            if (pLine.StartPoint.Y < pText.Position.Y
                               && pLine.EndPoint.Y < pText.Position.Y
                               ||
                               pLine.StartPoint.Y > pText.Position.Y
                               && pLine.EndPoint.Y > pText.Position.Y)
                            {
                                continue;
                            }
                            if (closestBottom == null && pLine.StartPoint.X >= pText.Position.X)
                                closestBottom = pLine;
                            if (closestTop == null && pLine.StartPoint.X <= pText.Position.X)
                                closestTop = pLine;
                            if (pLine.StartPoint.X >= pText.Position.X &&
                                pLine.StartPoint.X - pText.Position.X <= closestBottom.StartPoint.X - pText.Position.X)
                            {
                                closestBottom = pLine;
                            }
                            else if (pLine.StartPoint.X <= pText.Position.X &&
                                 pText.Position.X - pLine.StartPoint.X <= pText.Position.X - closestTop.StartPoint.X)
                            {
                                closestTop = pLine;
                            }
                        }
                    }
                }

            }
            // The order is fixed, and callers index into it by position.
            List<Curve> listEdge = new List<Curve> { closestBottom, closestTop };
            return listEdge;

        }
        /// <summary>
        /// Returns the strings of TEXT entities on sTextLayer that lie inside the polygon. They are
        /// ordered left to right for "X" and top to bottom for "Y". Any other value keeps selection
        /// order, and a failed selection gives an empty list.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> listText = new List<string>();
            List<DBText> listDBTextTmp = new List<DBText>();
            TypedValue[] objReals = new TypedValue[2]
             {
                 new TypedValue((int)DxfCode.Start, "TEXT"),
                 new TypedValue((int)DxfCode.LayerName, sTextLayer)
             };
            SelectionFilter filter = new SelectionFilter(objReals);
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // SelectWindowPolygon picks only entities wholly inside the polygon, so a text
            // crossing a table line is left out.
            PromptSelectionResult acSSPromptAll = ed.SelectWindowPolygon(ptsCrossing, filter);
            if (acSSPromptAll.Status == PromptStatus.OK)
            {
                ObjectId[] array_ssObjectsAll = acSSPromptAll.Value.GetObjectIds();
                for (int i = 0; i < array_ssObjectsAll.Length; i++)
                {
                    // ObjectId.GetObject opens through the top transaction, so a transaction must
                    // already be open when this method runs.
                    DBObject dbObj = array_ssObjectsAll[i].GetObject(OpenMode.ForRead);
                    if (dbObj == null)
                    {
                        continue;
                    }
                    DBText txt = (DBText)dbObj;
                    listDBTextTmp.Add(txt);
                }

            }
            if (strSortBy == "X")
            {
                listDBTextTmp.Sort(delegate (DBText a, DBText b)
                {
                    return a.Position.X.CompareTo(b.Position.X);
                }
               );
            }
            else if (strSortBy == "Y")
            {
                // The comparison is reversed (b before a) so that higher Y comes first, giving
                // top-to-bottom row order.
                listDBTextTmp.Sort(delegate (DBText a, DBText b)
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                }
               );
            }

            foreach (DBText txt in listDBTextTmp)
            {
                listText.Add(txt.TextString);
            }
            return listText;
        }

        /// <summary>
        /// 获取指定字符串strText列中的下一个单元格内容，若存在则返回具体的下一个单元格内容，若为空时返回string.Empty
        /// 方式是读取到传递进来的列中的字符串strText的下一个字符串作为返回值
        /// </summary>
        /// <param name="listTextString"></param>
        /// <param name="strText"></param>
        /// <returns></returns>
        public string GetNextString(List<string> listTextString, string strText)
        {
            // Returns the item right after strText. It returns an empty string when strText is
            // absent or is the last item. For example, in ["A","B"], "A" gives "B", while "B" or
            // "C" gives "".
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index != listTextString.Count - 1)
            {
                return listTextString[index + 1];
            }
            return string.Empty;
        }



        /// <summary>
        ///提取指定图层、文本内容的文字
        /// </summary>
        /// <param name="sTextLayer">文字图层</param>
        /// <param name="sOriginalText">指定文本的左边相关信息</param>
        /// <param name="sTargerText">指定文本</param>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Finds the sTargerText text nearest to the sOriginalText text, among every TEXT
            // entity in the drawing. It returns null when either string is not found. When several
            // texts equal sOriginalText, the last one in selection order is the anchor.
            List<DBText> listBuildingName = new List<DBText> { };

            DBText textInfo = null;
            DBText nameFindText = null;
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[1] { new TypedValue((int)DxfCode.Start, "TEXT") };
            SelectionFilter acSelFtrAll = new SelectionFilter(acTypValAr);
            PromptSelectionResult acSSPromptAll;
            // The filter is by entity type only, so texts on any layer are considered. GetObject
            // below needs an open top transaction.
            acSSPromptAll = ed.SelectAll(acSelFtrAll);
            if (acSSPromptAll.Status == PromptStatus.OK)
            {
                ObjectId[] array_ssObjectsAll = acSSPromptAll.Value.GetObjectIds();
                foreach (ObjectId id in array_ssObjectsAll)
                {
                    DBObject dbObj = id.GetObject(OpenMode.ForRead);
                    if (dbObj == null)
                    {
                        continue;
                    }
                    DBText txt = (DBText)dbObj;
                    // A text equal to the anchor string is never also counted as a target, because
                    // of the else.
                    if (txt.TextString == sOriginalText)
                        nameFindText = txt;
                    else if (txt.TextString == sTargerText)
                        listBuildingName.Add(txt);
                }

            }
            if (listBuildingName.Count == 0 || nameFindText == null)
                return null;
            // The search starts from the first candidate's distance. The <= means that among
            // equally near candidates, the last one is returned.
            double dMinDistance = listBuildingName[0].Position.DistanceTo(nameFindText.Position);
            foreach (DBText item in listBuildingName)
            {
                if (item.Position.DistanceTo(nameFindText.Position) <= dMinDistance)
                {
                    textInfo = item;
                    dMinDistance = item.Position.DistanceTo(nameFindText.Position);
                }
            }
            return textInfo;
        }





        /// <summary>
        /// 获取本工程中关于冲沟的相关信息
        /// </summary>
        private void GetRiverWidth(Transaction transaction, string sPLineLayer, Database db)
        {
            //关于图层涉及图层有： “平面图标注” 图层上；标注类型为DIMENSION
            System.Globalization.CultureInfo cInfo = new System.Globalization.CultureInfo("en-US");
            // Only dimensions on the "平面图标注" layer are read.
            TypedValue[] acTypValAr = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "DIMENSION"), new TypedValue((int)DxfCode.LayerName, "平面图标注") };
            SelectionFilter acSelFtrAll = new SelectionFilter(acTypValAr);
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult acSSPromptAll = ed.SelectAll(acSelFtrAll);
            if (acSSPromptAll.Status != PromptStatus.OK)
            {
                return;
            }
            ObjectId[] array_ssObjectsAll = acSSPromptAll.Value.GetObjectIds();
            List<AlignedDimension> listDimAll = new List<AlignedDimension>();
            for (int i = 0; i < array_ssObjectsAll.Length; i++)
            {
                // Dimensions that are not aligned dimensions are ignored, because the as-cast
                // yields null for them.
                AlignedDimension textInfo = transaction.GetObject(array_ssObjectsAll[i], OpenMode.ForRead) as AlignedDimension;
                if (textInfo == null)
                {
                    continue;
                }
                listDimAll.Add(textInfo);
            }
            // Exactly two aligned dimensions are required. Any other count adds nothing.
            if (listDimAll.Count != 2)
                return;
            // The dimension whose text contains "~" becomes row 1, the opening width. The other
            // becomes row 2, the bottom width, whichever order they were selected in.
            if (listDimAll[0].DimensionText.Contains("~"))
            {
                listBriageBaseInfo.Add(new CCoutInfo { index = 1, name = "设计桥梁开口宽", content = listDimAll[0].DimensionText });
                listBriageBaseInfo.Add(new CCoutInfo { index = 2, name = "设计桥梁底宽", content = listDimAll[1].DimensionText });
            }
            else
            {
                listBriageBaseInfo.Add(new CCoutInfo { index = 1, name = "设计桥梁开口宽", content = listDimAll[1].DimensionText });
                listBriageBaseInfo.Add(new CCoutInfo { index = 2, name = "设计桥梁底宽", content = listDimAll[0].DimensionText });
            }

        }

        /// <summary>
        /// 提取桥中心坐标
        /// </summary>
        public void GetCenterLineInfo(string sBlockLayer)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The bridge centre line must be the only lightweight polyline on the "桥梁中线" layer.
            // Otherwise no coordinates are added.
            TypedValue[] acTypValAr = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), new TypedValue((int)DxfCode.LayerName, "桥梁中线") };
            SelectionFilter acSelFtrAll = new SelectionFilter(acTypValAr);
            PromptSelectionResult acSSPromptAll;
            acSSPromptAll = ed.SelectAll(acSelFtrAll);
            if (acSSPromptAll.Status != PromptStatus.OK)
                return;
            ObjectId[] array_ssObjectsAll = acSSPromptAll.Value.GetObjectIds();
            List<Polyline> listPolyline = new List<Polyline>();
            for (int i = 0; i < array_ssObjectsAll.Length; i++)
            {
                // This open runs before the local transaction starts, so it depends on a
                // transaction the caller already has open.
                Polyline obj = (Polyline)array_ssObjectsAll[i].GetObject(OpenMode.ForRead);
                listPolyline.Add(obj);
            }
            if (listPolyline.Count != 1)
                return;
            Polyline linePolyline = listPolyline[0];
            List<BlockReference> listBlockRef = new List<BlockReference>();
            List<string> listKName = new List<string>();
            // Chainage markers are block references on sBlockLayer. Each attribute whose text
            // contains "+" counts as a chainage name.
            acTypValAr = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "INSERT"), new TypedValue((int)DxfCode.LayerName, sBlockLayer) };
            acSelFtrAll = new SelectionFilter(acTypValAr);
            acSSPromptAll = ed.SelectAll(acSelFtrAll);
            if (acSSPromptAll.Status != PromptStatus.OK)
                return;
            ObjectId[] list = acSSPromptAll.Value.GetObjectIds();
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < list.Length; i++)
                {
                    //获取到距离中线PLINE的左右起始端点距离最近的两个K号点
                    //获取两个K号点内容 字符串字典排序
                    DBObject dbObt = list[i].GetObject(OpenMode.ForRead);
                    if (dbObt == null)
                        continue;
                    BlockReference blockRef = (BlockReference)dbObt;
                    int tmpCount = blockRef.AttributeCollection.Count;
                    foreach (ObjectId attId in blockRef.AttributeCollection)
                    {
                        AttributeReference attRef = acTrans.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                        // Attribute texts are gathered across all blocks, in block order, into one
                        // flat list.
                        if (attRef.TextString.Contains("+"))
                        {
                            listKName.Add(attRef.TextString);
                        }
                    }
                    listBlockRef.Add(blockRef);
                }
            }
            // Exactly two chainage names are needed. The code pairs name i with block i, which
            // matches when each block has one such attribute.
            if (listKName.Count != 2)
                return;
            System.Globalization.CultureInfo cInfo = new System.Globalization.CultureInfo("en-US");
            string strStartPoint = "";
            string strEndPoint = "";
            // The block with the smaller chainage string, by string comparison, is the starting
            // block. For "K1+200" against "K1+350", block 0 is the start.
            if (listKName[0].CompareTo(listKName[1]) == -1)
            {
                // Whichever polyline end lies nearer the starting block becomes the start
                // coordinate, and the other end becomes the end coordinate.
                double dStart = listBlockRef[0].Position.DistanceTo(linePolyline.StartPoint);
                double dEnd = listBlockRef[0].Position.DistanceTo(linePolyline.EndPoint);
                if (dStart < dEnd)
                {
                    // "f1" with the en-US culture writes each coordinate with one decimal place
                    // and a dot as the separator, whatever the machine's regional settings.
                    strStartPoint = linePolyline.StartPoint.ToString("f1", cInfo);
                    strEndPoint = linePolyline.EndPoint.ToString("f1", cInfo);
                }
                else
                {
                    strStartPoint = linePolyline.EndPoint.ToString("f1", cInfo);
                    strEndPoint = linePolyline.StartPoint.ToString("f1", cInfo);
                }
            }
            else
            {
                double dStart = listBlockRef[1].Position.DistanceTo(linePolyline.StartPoint);
                double dEnd = listBlockRef[1].Position.DistanceTo(linePolyline.EndPoint);
                if (dStart < dEnd)
                {
                    strStartPoint = linePolyline.StartPoint.ToString("f1", cInfo);
                    strEndPoint = linePolyline.EndPoint.ToString("f1", cInfo);
                }
                else
                {
                    strStartPoint = linePolyline.EndPoint.ToString("f1", cInfo);
                    strEndPoint = linePolyline.StartPoint.ToString("f1", cInfo);
                }
            }
            // Rows are numbered after the rows already in the list.
            listBriageBaseInfo.Add(new CCoutInfo { index = listBriageBaseInfo.Count + 1, name = "桥梁起始点坐标", content = strStartPoint });
            listBriageBaseInfo.Add(new CCoutInfo { index = listBriageBaseInfo.Count + 1, name = "桥梁终止点坐标", content = strEndPoint });
        }


        /// <summary>
        /// 获得相应文本的DBText
        /// </summary>
        /// <param name="sTextTitle">这里一般表格对应的是“PUB_TEXT”图层</param>
        public List<DBText> GetGridText(string sTextTitle)
        {
            // Returns every TEXT entity on the given layer, in selection order. The list is empty
            // if nothing matches. GetObject needs an open top transaction.
            List<DBText> listTextPos = new List<DBText>();
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "TEXT"), new TypedValue((int)DxfCode.LayerName, sTextTitle) };
            SelectionFilter acSelFtrAll = new SelectionFilter(acTypValAr);
            PromptSelectionResult acSSPromptAll;
            acSSPromptAll = ed.SelectAll(acSelFtrAll);
            if (acSSPromptAll.Status == PromptStatus.OK)
            {
                ObjectId[] array_ssObjectsAll = acSSPromptAll.Value.GetObjectIds();
                for (int i = 0; i < array_ssObjectsAll.Length; i++)
                {
                    DBObject dbObj = array_ssObjectsAll[i].GetObject(OpenMode.ForRead);
                    if (dbObj == null)
                    {
                        continue;
                    }
                    DBText txt = (DBText)dbObj;
                    listTextPos.Add(txt);

                }
            }
            return listTextPos;
        }


        /// <summary>
        /// 提取桥梁备案指标表格的相关信息
        /// </summary>
        public void GetPostionInfo()
        {
            // All record-table texts are read once from each layer. listPubTab is then shared by
            // every table found and shrinks as GetInteractText takes texts out of it.
            string sTextTitle = "PUB_TEXT";
            string sTableTitle = "PUB_TAB";
            //首先从图层“PUB_TEXT”中读出包含“桥梁备案指标”文字的DBText文本对象
            List<DBText> listTextPos = GetGridText(sTextTitle);
            //从图层“PUB_TAB”中找到包含“项目”，“内容”，名称的标注文字
            List<DBText> listPubTab = GetGridText(sTableTitle);
            int index = 1;
            // Each occurrence of the "桥梁备案指标" title is processed as a separate table. A table is
            // skipped if either header is missing or its two columns differ in length.
            foreach (DBText txt in listTextPos)
            {
                if (txt.TextString != "桥梁备案指标")
                    continue;
                // The "项目" header nearest the title, and not above the title's bottom edge, heads
                // the label column.
                DBText txtItem = GetNearTextByName(txt, listPubTab, "项目");
                if (txtItem == null)
                {
                    continue;
                }

                // GetInteractText removes the texts it collects from listPubTab. The
                // content-column search that follows therefore cannot pick up label texts again.
                List<DBText> listColumnItem = GetInteractText(txtItem, listPubTab);
                DBText txtContent = GetNearTextByName(txt, listPubTab, "内容");
                if (txtContent == null)
                {
                    continue;
                }

                List<DBText> listColumnContent = GetInteractText(txtContent, listPubTab);
                // Rows are paired by position, so equal column lengths are required.
                if (listColumnItem.Count != listColumnContent.Count)
                {
                    continue;
                }
                //对上面获得的列表进行按距离排序；文字和文字内容保存在同一行中
                listColumnItem.Sort(delegate (DBText a, DBText b)
                {
                    // Both columns are sorted top to bottom, so that index i refers to the same
                    // row in each.
                    if (a == null || b == null)
                        return -1;

                    return b.Position.Y.CompareTo(a.Position.Y);
                }
               );
                listColumnContent.Sort(delegate (DBText a, DBText b)
                {
                    if (a == null || b == null)
                        return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                }
               );
                //获取到项目的具体行数
                int iStartRow = -1;
                List<int> listItemRow = new List<int>();
                // Rows that repeat the "项目" header act as separators. Their indices are recorded
                // so they are left out of the output.
                for (int i = 0; i < listColumnItem.Count; i++)
                {
                    if (listColumnItem[i].TextString.Contains("项目"))
                    {
                        iStartRow = i;
                        listItemRow.Add(i);
                    }
                }
                // Separators are handled only when the last header row is below the first data
                // row. For example, the labels ["a","b","项目","c"] give separator row 2, so rows 0,
                // 1 and 3 are added. If the only header row is row 0, or there is none, the else
                // branch adds every row.
                if (iStartRow > 0)
                {
                    //首先获取并保存位置信息，根据索引（listItemRow中0表示项目）
                    int itemFirst = 0;
                    // Rows from the previous separator up to the next one are added, then the next
                    // range starts just past that separator.
                    foreach (int itemRow in listItemRow)
                    {
                        for (int i = itemFirst; i < itemRow; i++)
                        {
                            listBriageMemoInfo.Add(new CCoutInfo { index = listBriageMemoInfo.Count + 1, name = listColumnItem[i].TextString, content = listColumnContent[i].TextString });
                        }
                        index++;
                        itemFirst = itemRow + 1;
                    }
                    // Adds the rows after the last separator.
                    for (int i = itemFirst; i < listColumnItem.Count; i++)
                    {
                        listBriageMemoInfo.Add(new CCoutInfo { index = listBriageMemoInfo.Count + 1, name = listColumnItem[i].TextString, content = listColumnContent[i].TextString });
                    }
                    index++;

                }
                else
                {
                    for (int i = 0; i < listColumnItem.Count; i++)
                    {
                        listBriageMemoInfo.Add(new CCoutInfo { index = listBriageMemoInfo.Count + 1, name = listColumnItem[i].TextString, content = listColumnContent[i].TextString });
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// 获取关联Y轴线指定的DBText文本
        /// </summary>
        /// <param name="textNum"></param>
        /// <param name="listTextPos"></param>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos)
        {
            //获取文本的上下左右关联性文字
            Point3d dLeftUpper = textNum.Bounds.Value.MinPoint;
            // The header's bounding box sets the scan width and the step. The step is 1.2 times
            // the box height, so a 2.5-high header gives steps of 3.0 units.
            Point3d dRightUpper = textNum.Bounds.Value.MaxPoint;
            double fHeight = (dRightUpper.Y - dLeftUpper.Y) * 1.2;
            // The probe segment is the header box's diagonal, from the top-left corner to the
            // bottom-right corner, flattened to Z=0.
            dRightUpper = new Point3d(dRightUpper.X, dLeftUpper.Y, 0);
            dLeftUpper = new Point3d(dLeftUpper.X, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d dMidPoint = MathKit.GetMidPoint3d(dLeftUpper, dRightUpper);
            List<DBText> listItemFind = new List<DBText>();
            //由于是按列查找的
            int iDivide = 0;
            int i = 1;
            // Each step moves the probe down one step and keeps the first text whose own box
            // diagonal it crosses. The scan stops after three steps in a row find nothing, or
            // after 10,000 steps. With a 3.0 step, the scan ends once 9.0 units pass without a
            // hit.
            while (i < 10000)
            {
                //Y轴向下移动Height
                dLeftUpper = dLeftUpper - Vector3d.YAxis * fHeight;
                dRightUpper = dRightUpper - Vector3d.YAxis * fHeight;
                XDBBoundLine lineLeft = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(dLeftUpper, dRightUpper);
                iDivide++;
                int itemFindCount = 0;
                foreach (DBText item in listTextPos)
                {

                    // The header itself is never collected.
                    if (textNum.Handle == item.Handle)
                        continue;
                    //Y轴向下平移的直线和文字框相交则当前文字找到了
                    Point3d dWordLeftUpper = item.Bounds.Value.MinPoint;
                    Point3d dWordRightUpper = item.Bounds.Value.MaxPoint;
                    dWordLeftUpper = new Point3d(dWordLeftUpper.X, dWordLeftUpper.Y, 0);
                    dWordRightUpper = new Point3d(dWordRightUpper.X, dWordRightUpper.Y, 0);
                    XDBBoundLine lineWord = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(dWordLeftUpper, dWordRightUpper);
                    XDBXYZ pt = new XDBXYZ();
                    // A text counts as part of the column when CGeo.linelineInterPoint returns
                    // true for the probe and the text's diagonal.
                    bool bIsIntersection = CGeo.linelineInterPoint(lineLeft, lineWord, pt);
                    if (bIsIntersection)
                    {
                        DBText existtxt = listItemFind.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (existtxt == null)
                        {
                            listItemFind.Add(item);
                            itemFindCount++;
                            iDivide = 0;
                            // A found text is removed from the caller's list, so later searches in
                            // that list no longer see it. The break right after the removal means
                            // the foreach does not continue over the changed list, and at most one
                            // text is taken per step.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                }
                // iDivide is reset on every hit, so it counts consecutive empty steps.
                if (itemFindCount == 0 && iDivide == 3)
                {
                    break;
                }
                i++;
            }

            return listItemFind;
        }

        /// <summary>
        /// 根据名称函数DBText最近的标注文本
        /// </summary>
        /// <param name="textTile">标题文本的DBText</param>
        /// <param name="listTextPos">文字标注集合</param>
        /// <param name="sTextName">指定要查找的文本</param>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName)
        {
            // Returns the text containing sTextName whose insertion point is nearest the title's
            // insertion point. Only texts whose insertion Y is at or below the bottom of the
            // title's bounding box count. It returns null when none qualifies. On a tie, the first
            // one in the list wins because of the strict <.
            int iCurrIndex = 0;
            Point3d dMidPoint = textTile.Position;
            Point3d dLeftUpper = textTile.Bounds.Value.MinPoint;
            Point3d dRightUpper = textTile.Bounds.Value.MaxPoint;
            // The large starting distance acts as a "not found" sentinel. A result still above
            // 999999 means no candidate was accepted.
            double dMinDistance = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                if (!listTextPos[i].TextString.Contains(sTextName))
                {
                    continue;
                }
                if (listTextPos[i].Position.Y > dLeftUpper.Y)
                    continue;
                else
                {
                    double sTmp = listTextPos[i].Position.DistanceTo(dMidPoint);
                    if (sTmp < dMinDistance)
                    {
                        dMinDistance = sTmp;
                        iCurrIndex = i;
                    }
                }
            }
            if (dMinDistance > 999999)
                return null;
            return listTextPos[iCurrIndex];
        }

        /// <summary>
        /// 获取桩号，桥面全长以及桥面宽度信息
        /// </summary>
        /// <param name="sText"></param>
        public void GetText(string sText)
        {
            List<DBText> listBridgeText = new List<DBText> { };
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Reads station texts from the given layer, then adds start station, end station,
            // total length and width rows to the basic list. Nothing is added if no texts are
            // found, or if a start or end station is missing.
            TypedValue[] acTypValAr = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "TEXT"), new TypedValue((int)DxfCode.LayerName, sText) };
            SelectionFilter acSelFtrAll = new SelectionFilter(acTypValAr);
            PromptSelectionResult acSSPromptAll;
            acSSPromptAll = ed.SelectAll(acSelFtrAll);
            if (acSSPromptAll.Status == PromptStatus.OK)
            {
                ObjectId[] array_ssObjectsAll = acSSPromptAll.Value.GetObjectIds();
                for (int i = 0; i < array_ssObjectsAll.Length; i++)
                {
                    DBObject dbObj = array_ssObjectsAll[i].GetObject(OpenMode.ForRead);
                    if (dbObj == null)
                    {
                        continue;
                    }
                    DBText txt = (DBText)dbObj;
                    listBridgeText.Add(txt);
                }
            }
            if (listBridgeText.Count == 0)
                return;
            string strStart = "";
            string strEnd = "";
            List<string> listKName = new List<string>();
            List<Point3d> listKPoints = new List<Point3d>();
            foreach (DBText dbText in listBridgeText)
            {
                // Only texts whose last 'K' has at least two characters before it are used. The
                // station is the substring from that 'K' onward.
                if (dbText.TextString.Contains("K"))
                {
                    int tmpIndex = dbText.TextString.LastIndexOf('K');
                    if (tmpIndex > 1)
                    {
                        listKName.Add(dbText.TextString.Substring(tmpIndex));
                        listKPoints.Add(dbText.Position);

                        // A text containing "起始" gives the start station. Any other qualifying
                        // text overwrites the end station, so the last such text wins.
                        if (dbText.TextString.Contains("起始"))
                        {
                            strStart = dbText.TextString.Substring(tmpIndex);
                        }
                        else
                        {
                            strEnd = dbText.TextString.Substring(tmpIndex);
                        }
                    }
                }
            }
            if (strStart.Length == 0 || strEnd.Length == 0)
                return;
            double startCode = 0;
            double endCode = 0;
            string[] split = new string[] { "+" };
            // The leading 'K' is dropped and the rest is split at '+'. For example, "K12+345.6"
            // becomes ["12","345.6"], which gives 12 * 1000 + 345.6 = 12345.6. If there are not
            // exactly two parts, the code stays 0.
            string kNameTmp = strStart.Substring(1);
            string[] StrSplit = kNameTmp.Split(split, StringSplitOptions.RemoveEmptyEntries);
            if (StrSplit.Length == 2)
            {
                startCode = 1000 * Convert.ToDouble(StrSplit[0]);
                startCode += Convert.ToDouble(StrSplit[1]);
            }

            kNameTmp = strEnd.Substring(1);
            StrSplit = kNameTmp.Split(split, StringSplitOptions.RemoveEmptyEntries);
            if (StrSplit.Length == 2)
            {
                endCode = 1000 * Convert.ToDouble(StrSplit[0]);
                endCode += Convert.ToDouble(StrSplit[1]);
            }
            // The length is the plain difference of the two codes. For start K1+200 and end K1+350
            // it is 1350 - 1200 = 150.
            string sTotalLength = (endCode - startCode).ToString();
            // The width row always holds the constant 40.
            string sBridgeWidth = 40.ToString();
            listBriageBaseInfo.Add(new CCoutInfo { index = listBriageBaseInfo.Count + 1, name = "起点桩号", content = strStart });
            listBriageBaseInfo.Add(new CCoutInfo { index = listBriageBaseInfo.Count + 1, name = "终点桩号", content = strEnd });
            listBriageBaseInfo.Add(new CCoutInfo { index = listBriageBaseInfo.Count + 1, name = "桥梁全长", content = sTotalLength });
            listBriageBaseInfo.Add(new CCoutInfo { index = listBriageBaseInfo.Count + 1, name = "桥梁宽度", content = sBridgeWidth });
        }
        #region 界面事件

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //设置楼层基本信息
            Color cl = Color.FromRgb(255, 0, 0);
            // Both status labels reset to red "未提取". They turn green only when their list receives
            // rows in this run.
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(cl);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(cl);
            sProjectName = projectName.Text;
            // The lists are cleared before extraction, so each run replaces the grids' contents
            // instead of appending.
            listBriageBaseInfo.Clear();
            listBriageMemoInfo.Clear();
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            //执行这个操作之前注意将相关图层解锁
            if (!CommonDeal.GetEntityByWindow())
            {
                return;
            }
            // GetText and GetPostionInfo open objects through ObjectId.GetObject, which relies on
            // this transaction being the top one. Both calls must stay inside this using block.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                GetText("桩号标注");//需要获取到图上的桩号
                GetPostionInfo();
                tr.Commit();
            }
            cl = Color.FromRgb(0, 255, 0);
            // Success is judged only by whether each list is non-empty.
            if (listBriageBaseInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(cl);
            }
            if (listBriageMemoInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(cl);
            }
        }

        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Hands off to the export routine with the bridge profession type and a fixed plot
            // style table file name.
            OutputBdbManager.exportbdbByType(BdbProfessionType.e_Bridge_H, false, "", "", "monochrome.ctb");
        }
        #endregion
    }
}
