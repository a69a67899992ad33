/*
 * Extracts station data from the active AutoCAD drawing into two static collections and shows them
 * in a WPF window. Button_Click clears both collections, then calls CommonDeal.GetEntityByWindow;
 * only if that returns true does it open a transaction, run GetPostionInfo (parameter table rows
 * into listMainStationInfo) and then GetPostionInfo_XY (coordinate table rows into
 * listStationControlPointInfo), and colour the status labels. Both table readers find a title
 * text, find the column headers beneath it, and step a probe segment down from each header to
 * collect that column's cells. Most helpers read entities through ObjectId.GetObject, which works
 * through the database's top transaction, so they depend on a transaction the caller has already
 * started. The remaining helpers (GetBuildingArea, GetHeightestBuilding, GetCenterLineInfo,
 * GetText, GetRiverWidth) read other table or drawing layouts and append to the same collections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using GeolibAdapter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using MeldaVel.interactive.input;

namespace MeldaVel
{
    /// <summary>
    /// FormCollectRailSubAll.xaml 的交互逻辑
    /// </summary>
    public partial class FormCollectRailSubAll : Window
    {
        /// <summary>
        /// Public and static, so it outlives any one window; it is overwritten from the projectName
        /// box on every extraction click.
        /// </summary>
        public static string sProjectName;
        /// <summary>
        /// Shared by every instance of the window and bound to Grid1. Appenders number entries as
        /// Count + 1, so numbering continues across the methods that fill it. It is cleared only at
        /// the start of Button_Click.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listMainStationInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Bound to Grid2 and filled only by GetPostionInfo_XY; like the main list it is static and
        /// is cleared at the start of Button_Click.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listStationControlPointInfo = new ObservableCollection<CCoutInfo>();

        public FormCollectRailSubAll()
        {
            InitializeComponent();

            // The grids bind straight to the static collections, so a newly opened window shows
            // whatever an earlier extraction left there until the next click clears it.
            Grid1.DataContext = listMainStationInfo;
            Grid2.DataContext = listStationControlPointInfo;

            // 添加按Esc键关闭窗口事件处理程序
            KeyDown += SignatureWindow_KeyDown;

            // Keeps the two stack panels as wide as the window whenever the window size changes.
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(MainWindow_Resize);
        }

        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // In a normal window the panels follow the window's own Width.
            stack1.Width = Width;
            stack2.Width = Width;

            // A maximized window keeps its restore-size Width, so a fixed panel width of 1940 is
            // used instead.
            if(this.WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
            }
            
        }


        // 重写函数，实现关闭窗口后取消cad命令
        private void Window_Closed(object sender, EventArgs e)
        {
            // Closing the window also cancels whatever command is still running in the active
            // AutoCAD document.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // 发送 Esc 键 取消AutoCAD 中正在执行的命令
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
        // 处理窗口的键盘按下事件
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Esc closes the window, which then runs Window_Closed and sends the cancel to
            // AutoCAD.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (this != null)
                {
                    this.Close(); // 关闭弹出框窗口
                }

            }
        }

        //获取最高的建筑物  返回名称和值
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // Each label in strListContent is located near the strTable text. Its column is then
            // bounded by the horizontal line below it (type 1, element 1) and the vertical lines
            // right and left of it (type 2, elements 0 and 1). The label equal to "名称" fills
            // listText1 and every other label fills listText2; both lists hold column cells read
            // top to bottom.
            List<string> listText1 = new List<string>();
            List<string> listText2 = new List<string>();
            foreach (string sContent in strListContent)
            {
                DBText dBText = GetTargerText(sTextLayer, strTable, sContent);
                // A missing label or boundary line ends the search with an empty list rather than
                // a partial result.
                if (dBText == null)
                    return new List<string>();
                List<Curve> curves1 = GetNearrestLine(sPLineLayer, dBText, 1);
                List<Curve> curves2 = GetNearrestLine(sPLineLayer, dBText, 2);
                if (curves1[1] == null || curves2[0] == null || curves2[1] == null)
                    return new List<string>();
                // Projecting the start points of the right and left column lines onto the lower
                // header line gives the top corners of the column body. The end points of the same
                // lines give its bottom corners.
                Point3d pos1 = curves1[1].GetClosestPointTo(curves2[0].StartPoint, false);
                Point3d pos2 = curves1[1].GetClosestPointTo(curves2[1].StartPoint, false);
                Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { pos1, pos2, curves2[1].EndPoint, curves2[0].EndPoint });
                if(sContent == "名称")
                    listText1= GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    listText2 = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
            }

            //获取最高建筑物的值 
            List<string> tempList = new List<string>(listText2);
            // Values are ordered as numbers, largest first, on a copy so listText2 keeps row
            // order. For example, listText2 ["12.5","30","8"] sorts to ["30","12.5","8"], IndexOf
            // gives 1, and the result is [listText1[1], "30"].
            tempList.Sort((a, b) => double.Parse(b).CompareTo(double.Parse(a)));
            int index = listText2.IndexOf(tempList[0]);
            List<string> strBuildArea = new List<string> { listText1[index], listText2[index] };
            return strBuildArea;
        }

        /// <summary>
        /// Returns the cell to the right of a label in a table row. The row band is bounded by the
        /// nearest horizontal line above the label (type 1, element 0) and the nearest one below it
        /// (element 1). Texts inside that band on PUB_TAB are sorted left to right, and
        /// GetNextString picks the one after the label. For example, a row reading ["A","1200"]
        /// with strContent "A" yields "1200". An empty string comes back when the label is not
        /// found.
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            //获取文字 改成取目标文字的下一个文字 需要注意
            DBText dBText = GetTargerText(sTextLayer, strTable, strContent);
            if (dBText == null)
                return "";
            List<Curve> curves = GetNearrestLine(sPLineLayer, dBText, 1);
            // The corners are ordered top start, top end, bottom end, bottom start, so the polygon
            // goes round the band instead of crossing itself.
            Point3dCollection ptsCrossing = new Point3dCollection(new Point3d[] { curves[0].StartPoint, curves[0].EndPoint, curves[1].EndPoint, curves[1].StartPoint });
            List<string> listText = GetTextInEdge("PUB_TAB", ptsCrossing, "X");
            return GetNextString(listText, strContent);
        }


        /// <summary>
        /// Scans every TEXT entity in the drawing. It remembers the one whose string equals
        /// sOriginalText (the last such one if there are several) and every one equal to
        /// sTargerText. It then returns the target nearest to the original by insertion point, or
        /// null if either is absent. Because the test is &lt;=, a tie goes to the later text: with
        /// the original at (0,0) and targets at (5,0) and (3,4), both are 5 away and (3,4) is
        /// returned.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> dBTexts = new List<DBText>();
            DBText originalDBText = null;
            DBText targrtText = null;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            #region

            TypedValue[] acTypValAr1 = new TypedValue[1];
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);

            SelectionFilter acFilter1 = new SelectionFilter(acTypValAr1);
            PromptSelectionResult acPro1 = ed.SelectAll(acFilter1);
            #endregion
            DBObject obj;
            DBText text;
            double diff;
            if (acPro1.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = acPro1.Value.GetObjectIds();
                for (int i = 0; i < objIds.Length; ++i)
                {
                    obj = objIds[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    text = (DBText)obj;
                    if (text.TextString == sOriginalText)
                        originalDBText = text;
                    else if (text.TextString == sTargerText)
                        dBTexts.Add(text);
                }
            }
            if (dBTexts.Count == 0 || originalDBText == null)
                return null;
            // Seeding with the first candidate's distance guarantees at least that candidate
            // passes the <= test, so targrtText is always set once this point is reached.
            diff = dBTexts[0].Position.DistanceTo(originalDBText.Position);
            foreach (DBText text1 in dBTexts)
            {
                if (text1.Position.DistanceTo(originalDBText.Position) <= diff)
                {
                    targrtText = text1;
                    diff = text1.Position.DistanceTo(originalDBText.Position);
                }
            }

            return targrtText;
        }

        /// <summary>
        /// Returns exactly two elements, either of which may be null. With iType 1 only curves
        /// whose X span straddles the text are kept; element 0 is the nearest one at or above the
        /// text by StartPoint.Y and element 1 the nearest at or below. With iType 2 only curves
        /// whose Y span straddles the text are kept; element 0 is the nearest at or right of it by
        /// StartPoint.X and element 1 the nearest at or left. Only start points are compared. For
        /// example, a text at Y=10 with straddling lines starting at Y 15, 12, 4 and 8 gets 12 and
        /// 8.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve curve1 = null;
            Curve curve2 = null;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            #region 构建选择集
            // Accepts lightweight polylines or plain lines, in either case only on sPLineLayer.
            TypedValue[] acTypValAr1 = new TypedValue[] {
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

            SelectionFilter acFilter1 = new SelectionFilter(acTypValAr1);
            PromptSelectionResult acPro1 = ed.SelectAll(acFilter1);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            #endregion
            if (acPro1.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = acPro1.Value.GetObjectIds();
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < objIds.Length; ++i)
                    {
                        Entity tempEntity = (Entity)transaction.GetObject(objIds[i], OpenMode.ForRead, true);
                        if (tempEntity == null)
                            continue;
                        Curve tempCurve = (Curve)tempEntity;
                        if (iType == 1)
                        {
                            // A curve with both ends on the same side of the text's X cannot pass
                            // above or below it, so it is not a row border.
                            if (tempCurve.StartPoint.X < pText.Position.X && tempCurve.EndPoint.X < pText.Position.X || tempCurve.StartPoint.X > pText.Position.X && tempCurve.EndPoint.X > pText.Position.X)
                                continue;
                            // The first candidate on each side seeds the comparison below so the
                            // distance test always has a reference curve. A curve whose start is
                            // exactly level with the text qualifies for both sides.
                            if (curve1 == null && tempCurve.StartPoint.Y >= pText.Position.Y)
                                curve1 = tempCurve;
                            if (curve2 == null && tempCurve.StartPoint.Y <= pText.Position.Y)
                                curve2 = tempCurve;
                            if (tempCurve.StartPoint.Y >= pText.Position.Y && tempCurve.StartPoint.Y - pText.Position.Y <= curve1.StartPoint.Y - pText.Position.Y)
                            {
                                curve1 = tempCurve;
                            }
                            else if (tempCurve.StartPoint.Y <= pText.Position.Y && pText.Position.Y - tempCurve.StartPoint.Y <= pText.Position.Y - curve2.StartPoint.Y)
                            {
                                curve2 = tempCurve;
                            }
                        }
                        else if (iType == 2)
                        {
                            if (tempCurve.StartPoint.Y < pText.Position.Y && tempCurve.EndPoint.Y < pText.Position.Y || tempCurve.StartPoint.Y > pText.Position.Y && tempCurve.EndPoint.Y > pText.Position.Y)
                                continue;
                            if (curve1 == null && tempCurve.StartPoint.X >= pText.Position.X)
                                curve1 = tempCurve;
                            if (curve2 == null && tempCurve.StartPoint.X <= pText.Position.X)
                                curve2 = tempCurve;
                            if (tempCurve.StartPoint.X >= pText.Position.X && tempCurve.StartPoint.X - pText.Position.X <= curve1.StartPoint.X - pText.Position.X)
                            {
                                curve1 = tempCurve;
                            }
                            else if (tempCurve.StartPoint.X <= pText.Position.X && pText.Position.X - tempCurve.StartPoint.X <= pText.Position.X - curve2.StartPoint.X)
                            {
                                curve2 = tempCurve;
                            }
                        }
                    }
                    // Clone gives copies that are not tied to the transaction, which is disposed
                    // right after this, so callers can still read the curves' points.
                    curve1 = curve1 == null ? null : (Curve)curve1.Clone();
                    curve2 = curve2 == null ? null : (Curve)curve2.Clone();
                }
            }
            return new List<Curve> { curve1, curve2 };
        }

        /// <summary>
        /// Collects the strings of TEXT entities on sTextLayer (DXF group 8 is the layer name) that
        /// lie inside the polygon. "X" orders them left to right and "Y" top to bottom; any other
        /// value keeps the selection order.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> strTextContent = new List<string>();
            List<DBText> dBTexts = new List<DBText>();
            TypedValue[] acTypValAr1 = new TypedValue[2];
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
            acTypValAr1.SetValue(new TypedValue(8, sTextLayer), 1);

            SelectionFilter acFilter1 = new SelectionFilter(acTypValAr1);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // A window polygon selects only entities lying wholly inside the boundary, so text
            // that crosses a table line is left out.
            PromptSelectionResult acPro1 = ed.SelectWindowPolygon(ptsCrossing, acFilter1);

            if (acPro1.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = acPro1.Value.GetObjectIds();
                for (int i = 0; i < objIds.Length; ++i)
                {
                    DBObject obj = objIds[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    DBText text = (DBText)obj;
                    dBTexts.Add(text);
                }
            }
            if (strSortBy == "X")
            {
                dBTexts.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));
            }
            else if (strSortBy == "Y")
            {
                dBTexts.Sort((a, b) => b.Position.Y.CompareTo(a.Position.Y));
            }
            foreach (DBText text in dBTexts)
            {
                strTextContent.Add(text.TextString);
            }
            return strTextContent;
        }

        /// <summary>
        /// Returns the element after the first occurrence of strText. For example, ["a","b","c"]
        /// with "b" gives "c". Both "c" (no successor) and a missing string give an empty string.
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index < listTextString.Count - 1)
            {
                return listTextString[index + 1];
            }
            else
                return string.Empty;
        }
        /// <summary>
        /// Reads the two aligned dimensions on the plan dimension layer through the caller's
        /// transaction. The one whose text contains "~" is stored as index 1 and the other as index
        /// 2. Anything other than exactly two aligned dimensions adds nothing. These two entries
        /// use fixed indexes rather than Count + 1.
        /// </summary>
        private void GetRiverWidth(Transaction transaction, string sPLineLayer, Database db)
        {
            CultureInfo culture = new CultureInfo("en-US");

            //获取平剖面标注 宽度
            TypedValue[] acTypValAr1 = new TypedValue[2];
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "DIMENSION"), 0);
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.LayerName, "平面图标注"), 1);

            SelectionFilter acFilter1 = new SelectionFilter(acTypValAr1);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult acPro1 = ed.SelectAll(acFilter1);

            if (acPro1.Status != PromptStatus.OK)
                return;

            ObjectId[] objIds = acPro1.Value.GetObjectIds();
            List<AlignedDimension> dbTexts = new List<AlignedDimension>();
            for (int i = 0; i < objIds.Length; ++i)
            {
                // Dimensions of other kinds on the layer are skipped by the as-cast, so they do
                // not count towards the required two.
                AlignedDimension dbText = transaction.GetObject(objIds[i], OpenMode.ForRead) as AlignedDimension;
                if (dbText == null)
                    continue;
                dbTexts.Add(dbText);
            }
            if (dbTexts.Count != 2)
                return;
            if (dbTexts[0].DimensionText.Contains("~"))
            {
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = 1,
                    name = "设计地下车站总图开口宽",
                    content = dbTexts[0].DimensionText,
                });
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = 2,
                    name = "设计地下车站总图底宽",
                    content = dbTexts[1].DimensionText,
                });
            }
            else
            {
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = 1,
                    name = "设计地下车站总图开口宽",
                    content = dbTexts[1].DimensionText,
                });
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = 2,
                    name = "设计地下车站总图底宽",
                    content = dbTexts[0].DimensionText,
                });
            }

        }

        /// <summary>
        /// Needs exactly one lightweight polyline on the centre-line layer and block references on
        /// sBlockLayer. It collects every attribute value containing "+", and exactly two such
        /// values must be found across all blocks. The polyline end nearer the reference block
        /// becomes the start coordinate and the other end the end coordinate, and both are appended
        /// to listMainStationInfo.
        /// </summary>
        public void GetCenterLineInfo(string sBlockLayer)
        {
            //多段线
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            #region 获取地下车站总图中线线
            TypedValue[] acTypValAr1 = new TypedValue[2];
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.LayerName, "地下车站总图中线"), 1);

            SelectionFilter acFilter1 = new SelectionFilter(acTypValAr1);
            PromptSelectionResult acPro1 = ed.SelectAll(acFilter1);
            if (acPro1.Status != PromptStatus.OK)
                return;

            ObjectId[] objIds = acPro1.Value.GetObjectIds();
            List<Polyline> lstPolylines = new List<Polyline>();
            for (int i = 0; i < objIds.Length; ++i)
            {
                // GetObject here opens through the caller's top transaction, not the transaction
                // started further down.
                Polyline polyline = (Polyline)objIds[i].GetObject(OpenMode.ForRead);
                lstPolylines.Add(polyline);
            }
            if (lstPolylines.Count != 1)
                return;
            // Any count other than one polyline returns before anything is appended.
            Polyline Pline = lstPolylines[0];
            #endregion
            #region 获取风管截图分区
            List<BlockReference> listBlocks = new List<BlockReference>();
            List<string> listText = new List<string>();
            acTypValAr1 = new TypedValue[2];
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start,"INSERT"), 0);
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.LayerName, sBlockLayer), 1);

            acFilter1 = new SelectionFilter(acTypValAr1);
            acPro1 = ed.SelectAll(acFilter1);
            if (acPro1.Status != PromptStatus.OK)
                return;
            ObjectId[] _objIds = acPro1.Value.GetObjectIds();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < _objIds.Length; ++i)
                {
                    DBObject dBObject = _objIds[i].GetObject(OpenMode.ForRead);
                    if (dBObject == null)
                        continue;
                    BlockReference blockRef = (BlockReference)dBObject;
                    int attrNum = blockRef.AttributeCollection.Count;
                    foreach (ObjectId attId in blockRef.AttributeCollection)
                    {
                        AttributeReference attRef = transaction.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                        if (attRef.TextString.Contains("+"))
                        {
                            listText.Add(attRef.TextString);
                        }
                    }
                    // Every block is kept, even one without a "+" attribute, so listBlocks[k]
                    // lines up with listText[k] only when each block carries exactly one such
                    // attribute.
                    listBlocks.Add(blockRef);
                }
            }
            #endregion
            if (listText.Count != 2)
                return;

            string x1, x2;

            CultureInfo culture = new CultureInfo("en-US");
            // The block whose label sorts first chooses the start end. For example, labels
            // ["A+1","A+2"] use listBlocks[0]; the reverse order uses listBlocks[1].
            if (listText[0].CompareTo(listText[1]) == -1)
            {
                double d1 = listBlocks[0].Position.DistanceTo(Pline.StartPoint);
                double d2 = listBlocks[0].Position.DistanceTo(Pline.EndPoint);
                if (d1 < d2)
                {
                    // With the "f1" format and en-US culture, each coordinate of the point is
                    // written with one decimal and a dot separator.
                    x1 = Pline.StartPoint.ToString("f1", culture);
                    x2 = Pline.EndPoint.ToString("f1", culture);
                }
                else
                {
                    x1 = Pline.EndPoint.ToString("f1", culture);
                    x2 = Pline.StartPoint.ToString("f1", culture);
                }
            }
            else
            {
                double d11 = listBlocks[1].Position.DistanceTo(Pline.StartPoint);
                double d22 = listBlocks[1].Position.DistanceTo(Pline.EndPoint);
                if (d11 < d22)
                {
                    x1 = Pline.StartPoint.ToString("f1", culture);
                    x2 = Pline.EndPoint.ToString("f1", culture);
                }
                else
                {
                    x1 = Pline.EndPoint.ToString("f1", culture);
                    x2 = Pline.StartPoint.ToString("f1", culture);
                }
            }

            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "地下车站总图起始点坐标",
                content = x1,
            });
            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "地下车站总图终止点坐标",
                content = x2,
            });
        }

        /// <summary>
        /// Returns every TEXT on the layer named by the argument, opened through the caller's
        /// transaction, or an empty list when nothing matches.
        /// </summary>
        public List<DBText> GetGridText(string sTextTitle)
        {
            List<DBText> listTextPos = new List<DBText>();

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            #region 获取文字标题
            TypedValue[] acTypValAr1 = new TypedValue[2];
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.LayerName, sTextTitle), 1);

            SelectionFilter acFilter1 = new SelectionFilter(acTypValAr1);
            PromptSelectionResult acPro1 = ed.SelectAll(acFilter1);

            #endregion
            // 遍历查找到的所有文字
            if (acPro1.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = acPro1.Value.GetObjectIds();
                // 访问每个对象
                for (int i = 0; i < objIds.Length; ++i)
                {
                    DBObject obj = objIds[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    DBText dBTextPoint = (DBText)obj;
                    listTextPos.Add(dBTextPoint);
                }
            }
            return listTextPos;
        }

        //获取变电所 定位信息
        public void GetPostionInfo()
        {
            // Titles and cells both come from layer "0", so the two lists start with the same
            // texts. They are separate lists, though, so removals from textContents do not affect
            // the loop over Texts.
            string sTextTitle = "0";
            string sTextContent = "0";
            List<DBText> Texts = GetGridText(sTextTitle);//获取文字标题
            List<DBText> textContents = GetGridText(sTextContent);//获取文字标题

            int index = 1;
            // Each occurrence of the table title text is processed as its own table, and all of
            // their rows are appended to the same main list.
            foreach (var item in Texts)
            {
                if (item.TextString != "主要技术参数指标表")
                    continue;
                DBText textPos = GetNearTextByName(item, textContents, "序 号");
                if (textPos == null)
                    continue;
                DBText textType = GetNearTextByName(item, textContents, "项 目");
                if (textType == null)
                    continue;
                Point3d ptMin = textPos.Bounds.Value.MinPoint;
                Point3d ptMax = textPos.Bounds.Value.MaxPoint;
                // The gap from the end of the number header's width to the item header's insertion
                // point. It widens the item-column probe leftward. For example, a number header at
                // X=0 and 10 wide with the item header at X=40 gives 30.
                double dblDiffX = textType.Position.X - textPos.Position.X - (ptMax.X - ptMin.X);
                // GetInteractText removes each matched cell from textContents. The later header
                // lookup and column scan therefore see a smaller list, and one cell cannot land in
                // two columns.
                List<DBText> textPosNumbers = GetInteractText(textType, textContents, dblDiffX);

                DBText textPosContent = GetNearTextByName(item, textContents, "描 述");
                if (textPosContent == null)
                    continue;
                List<DBText> textPosContents = GetInteractText(textPosContent, textContents, 0.0);
                // Names and descriptions are paired by row position, so the table is skipped when
                // the two column counts differ.
                if (textPosNumbers.Count != textPosContents.Count)
                    continue;
                // Sorting both columns top to bottom by insertion Y makes the i-th name and the
                // i-th description refer to the same row.
                textPosNumbers.Sort((a, b) =>
                {
                    if (a == null || b == null)
                        return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
                textPosContents.Sort((a, b) =>
                {
                    if (a == null || b == null)
                        return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });

                int flag = -1;
                List<int> stationIndex = new List<int>();
                // Rows whose name repeats the item header mark where a continued table restarts.
                // Their positions are collected so those header rows are not stored as data.
                for (int i = 0; i < textPosNumbers.Count; i++)
                {
                    if (textPosNumbers[i].TextString.Contains("项 目"))
                    {
                        flag = i;
                        stationIndex.Add(i);
                    }
                }
                // For example, names [a, b, "项 目", c] give stationIndex [2], so a and b are added,
                // then c, and the repeated header is dropped. If the only header row is at index
                // 0, flag stays 0 and the branch below adds every row, header included.
                if (flag > 0)
                {
                    int iStart = 0;
                    foreach (int iEnd in stationIndex)
                    {
                        for (int i = iStart; i < iEnd; i++)
                        {
                            listMainStationInfo.Add(new CCoutInfo
                            {
                                index = listMainStationInfo.Count + 1,
                                name = textPosNumbers[i].TextString,
                                content = textPosContents[i].TextString,
                            });
                        }
                        index++;
                        iStart = iEnd + 1;
                    }
                    // Adds the rows after the last repeated header.
                    for (int i = iStart; i < textPosNumbers.Count; i++)
                    {
                        listMainStationInfo.Add(new CCoutInfo
                        {
                            index = listMainStationInfo.Count + 1,
                            name = textPosNumbers[i].TextString,
                            content = textPosContents[i].TextString,
                        });
                    }
                    index++;
                }
                else
                {
                    for (int i = 0; i < textPosNumbers.Count; i++)
                    {
                        listMainStationInfo.Add(new CCoutInfo
                        {
                            index = listMainStationInfo.Count + 1,
                            name = textPosNumbers[i].TextString,
                            content = textPosContents[i].TextString,
                        });
                    }
                    index++;
                }
            }

        }
        //获取站控点 定位信息
        public void GetPostionInfo_XY()
        {
            // The coordinate table title is searched on PUB_TEXT, while its cells come from layer
            // "0".
            string sTextTitle = "PUB_TEXT";
            string sTextContent = "0";
            List<DBText> Texts = GetGridText(sTextTitle);//获取文字标题
            List<DBText> textContents = GetGridText(sTextContent);//获取文字标题
            int index = 1;
            foreach (var item in Texts)
            {
                if (item.TextString != "主体结构外轮廓拐点坐标表")
                    continue;
                // Any text containing "X" can qualify, and the nearest one below the title wins.
                DBText textPos1 = GetNearTextByName(item, textContents, "X");
                if (textPos1 == null)
                    continue;
                Point3d ptMin = textPos1.Bounds.Value.MinPoint;
                Point3d ptMax = textPos1.Bounds.Value.MaxPoint;
                // The X header's own width is the leftward widening used for both the X and the Y
                // column probes.
                double dblDiffX = ptMax.X - ptMin.X;
                List<DBText> textPosNumbers1 = GetInteractText(textPos1, textContents, dblDiffX);

                DBText textPos2 = GetNearTextByName(item, textContents, "Y");
                if (textPos2 == null)
                    continue;
                List<DBText> textPosContents2 = GetInteractText(textPos2, textContents, dblDiffX);
                textPosNumbers1.Sort((a, b) =>
                {
                    if (a == null || b == null)
                        return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
                textPosContents2.Sort((a, b) =>
                {
                    if (a == null || b == null)
                        return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });

                int flag = -1;
                if (flag > 0)
                {
                }
                else
                {
                    // Rows pair by sorted position. The X column decides how many entries are
                    // added, and a row with no matching Y cell gets an empty content.
                    for (int i = 0; i < textPosNumbers1.Count; i++)
                    {
                        string IName = "";
                        if (i < textPosContents2.Count)
                        {
                            IName = textPosContents2[i].TextString;
                        }
                        listStationControlPointInfo.Add(new CCoutInfo
                        {
                            index = listStationControlPointInfo.Count + 1,
                            name = textPosNumbers1[i].TextString,
                            content = IName,
                        });
                    }
                    index++;
                }
            }

        }

        /// <summary>
        /// Walks a probe segment down from the header text one row step at a time. Each step tests
        /// the probe against the diagonal of every other text's bounds using
        /// GeolibAdapter.CGeo.linelineInterPoint, and at most one new text is taken per step. Each
        /// hit is appended and removed from listTextPos, so the caller's list shrinks. Scanning
        /// stops after four consecutive steps with no hit, or after 9999 steps.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblXStart)
        {

            Point3d pointMin, ptMax;
            pointMin = textNum.Bounds.Value.MinPoint;
            ptMax = textNum.Bounds.Value.MaxPoint;
            // The row step is 1.2 times the header height. For example, header bounds from
            // (100,50) to (120,53) give a step of 3.6.
            double diffY = (ptMax.Y - pointMin.Y) * 1.2;
            ptMax = new Point3d(ptMax.X, pointMin.Y, 0);
            // The probe runs from the top-left corner, moved dblXStart to the left, to the
            // bottom-right corner of the header box. Continuing the example with dblXStart 30, the
            // first shifted probe runs from (70,49.4) to (120,46.4).
            pointMin = new Point3d(pointMin.X - dblXStart, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d midPoint = MathKit.GetMidPoint3d(pointMin, ptMax);
            List<DBText> textInLine = new List<DBText>();
            int iFlagLine = 0;
            for (int i = 1; i < 10000; i++)
            {
                pointMin -= Vector3d.YAxis * diffY;
                ptMax -= Vector3d.YAxis * diffY;
                XDBBoundLine boundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pointMin, ptMax);
                iFlagLine++;
                int index = 0;
                foreach (DBText item in listTextPos)
                {
                    // The header is compared by handle and skipped so it never counts as its own
                    // cell.
                    if (textNum.Handle == item.Handle)
                    { continue; }
                    Point3d pointMin1, pointMax1;
                    pointMin1 = item.Bounds.Value.MinPoint;
                    pointMax1 = item.Bounds.Value.MaxPoint;
                    pointMin1 = new Point3d(pointMin1.X, pointMin1.Y, 0);
                    pointMax1 = new Point3d(pointMax1.X, pointMax1.Y, 0);
                    // Each candidate is represented by the diagonal of its bounding box, from its
                    // min point to its max point, flattened to Z=0.
                    XDBBoundLine boundLine1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pointMin1, pointMax1);
                    XDBXYZ xdbxyz = new XDBXYZ();
                    bool IsIntersect = GeolibAdapter.CGeo.linelineInterPoint(boundLine, boundLine1, xdbxyz);
                    if (IsIntersect)
                    {
                        // Skips a text already collected so the same cell cannot be added twice.
                        DBText textInPos = textInLine.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (textInPos == null)
                        {
                            textInLine.Add(item);
                            index++;
                            iFlagLine = 0;
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            // The break right after RemoveAll is needed, because changing
                            // listTextPos while the foreach is still enumerating it would make the
                            // next step of the enumeration throw.
                            break;
                        }
                    }
                }
                // iFlagLine counts steps since the last hit, so a column ends after four empty
                // rows in a row.
                if (index == 0 && iFlagLine == 4)
                    break;
            }
            return textInLine;

        }

        /// <summary>
        /// Among texts containing sTextName whose insertion Y is not above the bottom of the
        /// title's bounds, returns the one whose insertion point is nearest the title's insertion
        /// point. The function returns null when there is no such text, and also when the nearest
        /// one is more than 999999 units away.
        /// </summary>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName)
        {
            Point3d pointMid = textTile.Position;
            Point3d ptMin = textTile.Bounds.Value.MinPoint;
            Point3d ptMax = textTile.Bounds.Value.MaxPoint;
            int iNum = 0;
            // The large starting value is a sentinel. If it survives the loop, no candidate
            // matched and the check below returns null.
            double diff = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                if (listTextPos[i].TextString.Contains(sTextName))
                {
                    if (listTextPos[i].Position.Y > ptMin.Y)
                        continue;
                    double dis = listTextPos[i].Position.DistanceTo(pointMid);
                    if (dis < diff)
                    {
                        diff = dis;
                        iNum = i;
                    }
                }
            }
            if (diff > 999999)
                return null;
            return listTextPos[iNum];

        }


        /// <summary>
        /// Reads start and end stations from TEXT on layer sText and appends four entries: start,
        /// end, length and a fixed width of "40". Nothing is added unless both a start and an end
        /// text are found.
        /// </summary>
        public void GetText(string sText)
        {
            List<DBText> dBTexts = new List<DBText>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            #region

            TypedValue[] acTypValAr1 = new TypedValue[2];
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
            acTypValAr1.SetValue(new TypedValue(8, sText), 1);

            SelectionFilter acFilter1 = new SelectionFilter(acTypValAr1);
            PromptSelectionResult acPro1 = ed.SelectAll(acFilter1);

            #endregion
            // 遍历查找到的所有文字
            if (acPro1.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = acPro1.Value.GetObjectIds();
                // 访问每个对象
                for (int i = 0; i < objIds.Length; ++i)
                {
                    DBObject obj = objIds[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    DBText text = (DBText)obj;
                    dBTexts.Add(text);
                }
            }
            if (dBTexts.Count == 0 )
                return;

            #region //获取起始桩号和终止桩号
            String stext1 = "";
            String stext2 = "";
            List<string> listText = new List<string>();
            List<Point3d> listpoints = new List<Point3d>();
            foreach (DBText text in dBTexts)
            {
                if (text.TextString.Contains("K"))
                {
                    // Only a 'K' with at least two characters before it counts. Everything from
                    // the last 'K' onward is kept as the station. A text containing "起始" is the
                    // start, and any other match overwrites the end, so the last such text wins.
                    int temp = text.TextString.LastIndexOf('K');
                    if (temp > 1)
                    {
                        listText.Add(text.TextString.Substring(temp));
                        listpoints.Add(text.Position);
                        if (text.TextString.Contains("起始"))
                        {
                            stext1 = text.TextString.Substring(temp);
                        }
                        else
                        {
                            stext2 = text.TextString.Substring(temp);
                        }
                    }
                }
            }
            if (stext1.Length == 0 || stext2.Length == 0)
                return;
            
            double dist1 = 0.0;
            double dist2 = 0.0;
            string[] sArray = new string[] { "+" };
            // The leading K is dropped and the rest split on "+" into kilometres and metres. For
            // example, "K12+345.6" becomes 12 * 1000 + 345.6 = 12345.6. A station that does not
            // split into exactly two parts leaves its distance at 0.
            string s = stext1.Substring(1);
            string[] strongMatches = s.Split(sArray, StringSplitOptions.RemoveEmptyEntries);

            if (strongMatches.Length == 2)
            {
                dist1 = 1000 * Convert.ToDouble(strongMatches[0]);
                dist1 += Convert.ToDouble(strongMatches[1]);
            }

            string sNumLength = stext2.Substring(1);
            string[] strongMatches2 = sNumLength.Split(sArray, StringSplitOptions.RemoveEmptyEntries);
            if (strongMatches2.Length == 2)
            {
                dist2 = 1000 * Convert.ToDouble(strongMatches2[0]);
                dist2 += Convert.ToDouble(strongMatches2[1]);
            }

            // For example, a start of K12+345.6 and an end of K12+845.6 give a length of "500".
            String sNumLength2 = (dist2 - dist1).ToString();
            String sNumWidth = (40).ToString();
            #endregion
            
            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "起点桩号",
                content = stext1,
            });
            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "终点桩号",
                content = stext2,
            });
            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "地下车站总图全长",
                content = sNumLength2,
            });
            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "地下车站总图宽度",
                content = sNumWidth,
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            Color c = Color.FromRgb(byte.Parse("255"), byte.Parse("0"), 
                byte.Parse("0"));
            // All three status labels are reset to the red not-extracted state before each run, so
            // a failed run does not show an earlier success.
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(c);

            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(c);

            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(c);

            sProjectName = projectName.Text;

            // Clearing both static lists first keeps this run's Count + 1 numbering starting at 1
            // and drops rows from earlier runs.
            listMainStationInfo.Clear();
            listStationControlPointInfo.Clear();

            // Extraction runs only when CommonDeal.GetEntityByWindow returns true.
            if(CommonDeal.GetEntityByWindow())
            {
                // This transaction is the top transaction that the ObjectId.GetObject calls inside
                // GetPostionInfo and GetPostionInfo_XY open entities through. GetPostionInfo runs
                // first.
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    //获取定位信息
                    GetPostionInfo();
                    GetPostionInfo_XY();
                    transaction.Commit();
                }
                c = Color.FromRgb(byte.Parse("0"), byte.Parse("255"),
                byte.Parse("0"));
                // A label turns green only when its list actually received rows. An empty table
                // leaves it red even though the run completed.
                if (listMainStationInfo.Count > 0)
                {
                    status1.Text = "提取成功";
                    status1.Foreground = new SolidColorBrush(c);
                }
                if (listStationControlPointInfo.Count > 0)
                {
                    status2.Text = "提取成功";
                    status2.Foreground = new SolidColorBrush(c);
                }
            }
        }

        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Hands the export to OutputBdbManager with the railway profession type and the style
            // sheet held by CommonDeal.
            OutputBdbManager.exportbdbByType(BdbProfessionType.e_Railway_H, false, "", "", CommonDeal.m_StyleSheet);
        }
    }
}
