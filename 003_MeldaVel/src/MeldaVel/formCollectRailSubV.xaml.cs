/*
 * Collects tabular data from the active AutoCAD drawing into two static observable collections,
 * which are bound to two grids on this window. Button_Click clears both collections and asks the
 * user for a window selection through CommonDeal. Inside one transaction it then reads the
 * technical-parameter table (GetPostionInfo) and the outline-corner coordinate table
 * (GetPostionInfo_XY). Both readers find header texts below a title with GetNearTextByName and
 * walk each column downward with GetInteractText, pairing cells row by row. The other public
 * helpers pull values by layer through Editor selection filters and append name/content rows in
 * the same way: texts, bounding lines, aligned dimensions, a centre polyline with station blocks,
 * and station labels. Closing the window cancels the active command, and the output button hands
 * export to OutputBdbManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using CurveModelHelperTrans;
using GeolibAdapter;
using MeldaVel.interactive.input;

namespace MeldaVel
{
    /// <summary>
    /// formCollectRailSubV.xaml 的交互逻辑
    /// </summary>
    public partial class FormCollectRailSubV : Window
    {
        /// <summary>
        /// Shared by every instance of the window and bound to Grid1; GetPostionInfo, GetText,
        /// GetCenterLineInfo and GetRiverWidth append to it, and most of them number rows as Count
        /// + 1, so indexes follow insertion order until Button_Click clears the list.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listMainStationInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Bound to Grid2 and filled only by GetPostionInfo_XY, one row per coordinate-table line,
        /// with the X cell as name and the Y cell as content.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listStationControlPointInfo = new ObservableCollection<CCoutInfo>();

        /// <summary>
        /// Refreshed from the projectName box on every extraction click; being static, it stays
        /// readable after the window closes.
        /// </summary>
        public static string sProjectName;
        /// <summary>
        /// Wires the grids to the static collections and hooks the Escape-key and resize handlers,
        /// so rows added later by the extraction methods show up without further binding code.
        /// </summary>
        public FormCollectRailSubV()
        {
            InitializeComponent();

            //把WPF的表格呈现设置链接到数据
            Grid1.DataContext = listMainStationInfo;
            Grid2.DataContext = listStationControlPointInfo;

            this.KeyDown += SignatureWindow_KeyDown;
            this.SizeChanged += MainWindow_Resize;
        }

        /// <summary>
        /// Keeps both stack panels as wide as the window.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;

            // When the window is maximized, the panels get a fixed width of 1940 instead of
            // following Width.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                stack1.Width = 1940d;
                stack2.Width = 1940d;
            }
        }

        /// <summary>
        /// Runs when the window closes, so the AutoCAD command that opened the window does not stay
        /// pending.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            //调用命令完成后，结束命令
            Autodesk.AutoCAD.ApplicationServices.Document doc =
Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // Sends a LISP cancel expression to the active document's command line; the arguments
            // activate the document and echo the string.
            doc.SendStringToExecute("(command ^C)\n", true, false, true); //在 AutoCAD 命令行提示符处发送命令
        }
        //窗口按下Esc按钮时，关闭窗口
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Escape closes the window; every other key passes through untouched.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 获取图框内容
        /// </summary>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // For each header in strListContent, finds that header text nearest the table title,
            // then the nearest horizontal and vertical lines around it, and collects the PUB_TAB
            // texts inside the cell column they bound, ordered top to bottom. If any header is
            // missing, the whole call returns an empty list.
            List<string> listAreaName = new List<string>();
            List<string> listArea = new List<string>();
            foreach (string strContent in strListContent)
            {
                DBText pText = GetTargerText(sTextLayer, strTable, strContent);
                if (pText == null) return new List<string>();
                List<Curve> listLines1 = GetNearrestLine(sPLineLayer, pText, 1);
                List<Curve> listLines2 = GetNearrestLine(sPLineLayer, pText, 2);
                //四个位置坐标点，下面的横线的起点和重点，左面的横线和右面的横线相交
                Point3d pts1 = listLines1[1].GetClosestPointTo(listLines2[0].StartPoint, false);
                Point3d pts2 = listLines1[1].GetClosestPointTo(listLines2[1].StartPoint, false);
                Point3dCollection pts = new Point3dCollection(new Point3d[] { pts1, pts2, listLines2[1].EndPoint, listLines2[0].EndPoint });
                // Only the "名称" header fills the name column; any other header fills the area
                // column, so with several such headers the last one processed wins.
                if (strContent == "名称")
                    listAreaName = GetTextInEdge("PUB_TAB", pts, "Y");
                else
                    listArea = GetTextInEdge("PUB_TAB", pts, "Y");
            }

            //获取最大建筑，从listArea获取最大值，再在listAreaName中找到对应的值
            List<string> listArea2 = new List<string>(listArea);
            // Sorts a copy in descending numeric order, so the original list keeps the row order
            // needed to find the matching name; double.Parse throws if a cell is not numeric.
            listArea2.Sort((a, b) => double.Parse(b).CompareTo(double.Parse(a)));
            if (listArea2.Count == 0) return new List<string>();
            // Maps the largest value back to its row. With areas ["120.5","300","88"], the sorted
            // head is "300" at index 1, so the result is [listAreaName[1], "300"]; for equal
            // strings, the first row is taken.
            int index = listArea.IndexOf(listArea2[0]);
            // Returns an empty list when the name column has fewer rows than the area index points
            // to.
            if (index >= listAreaName.Count) return new List<string>();
            List<string> content = new List<string>() { listAreaName[index], listArea[index] };
            return content;
        }

        /// <summary>
        /// 获取建筑面积
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Finds the label text nearest the table title and returns "" if either is missing.
            DBText pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null) return "";
            // The first entry is the nearest horizontal line at or above the label and the second
            // the nearest at or below, so the polygon is the row band between them.
            List<Curve> listLines = GetNearrestLine(sPLineLayer, pText, 1);
            // Either side can be null when no line spans the label's X, and then no band can be
            // built.
            if (listLines[0] == null || listLines[1] == null) return "";
            // Joins the upper line's start and end with the lower line's end and start in reverse
            // order, so two lines drawn in the same direction form a non-crossing ring.
            Point3dCollection pts = new Point3dCollection(new Point3d[] { listLines[0].StartPoint, listLines[0].EndPoint, listLines[1].EndPoint, listLines[1].StartPoint });
            List<string> listTextString = GetTextInEdge("PUB_TAB", pts, "X");
            // Texts in the row are sorted left to right, so the value is the text that directly
            // follows the label.
            return GetNextString(listTextString, strContent);
        }


        //获取目标文本
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every TEXT entity in the drawing. It keeps the one whose string equals
            // sOriginalText as the anchor (the last match found wins) and every exact match of
            // sTargerText as a candidate, then returns the candidate nearest the anchor. It
            // returns null if either is missing.
            List<DBText> listText = new List<DBText>();
            DBText pOriginalText = null, pRetText = null;
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[] {
                new TypedValue((int)DxfCode.Start,"TEXT")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            double fDistance;
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    //获取db对象
                    var db_obj = id.GetObject(OpenMode.ForRead);
                    if (db_obj == null)
                        continue;
                    // The selection filter admits only TEXT entities, which open as DBText, so the
                    // cast matches the filtered type.
                    DBText pDBText = (DBText)db_obj;
                    if (pDBText.TextString == sOriginalText)
                        pOriginalText = pDBText;
                    else if (pDBText.TextString == sTargerText)
                        listText.Add(pDBText);
                }
            }

            if (listText.Count == 0 || pOriginalText == null)
            {
                return null;
            }
            // Seeds the running minimum with the first candidate. Because the test below uses <=,
            // a later candidate at an equal distance replaces an earlier one.
            fDistance = listText[0].Position.DistanceTo(pOriginalText.Position);
            foreach (DBText pText in listText)
            {
                if (pText.Position.DistanceTo(pOriginalText.Position) <= fDistance)
                {
                    pRetText = pText;
                    fDistance = pText.Position.DistanceTo(pOriginalText.Position);
                }
            }

            return pRetText;
        }



        //获取最近直线
        //工程特点：文本靠近直线，直线为图框中的长直线
        //当iType=1时，寻找的是水平方向的2条长直线
        //当iType=2时，寻找的是竖直方向的2条长直线
        //解决思路：
        //1、给直线图层直线对象增加判断的数据，直线图层中直线肯定会穿过pText的点坐标对的x和y值
        //2、在1的基础上，获取文本与直线距离的最小值，分别给lsPos和lsNeg赋值
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // lsPos tracks the nearest line on the positive side of the text (above for iType 1,
            // right for iType 2) and lsNeg the nearest on the negative side. Either stays null
            // when nothing qualifies or the selection fails.
            Curve lsPos = null, lsNeg = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Matches LWPOLYLINE or LINE entities on sPLineLayer; the nested <or and <and groups
            // apply the layer test to both entity types.
            TypedValue[] tvs = new TypedValue[] {
                new TypedValue((int)DxfCode.Operator,"<or"),//or
                new TypedValue((int)DxfCode.Operator,"<and"),//and1
                new TypedValue((int)DxfCode.Start,"LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName,sPLineLayer),
                new TypedValue((int)DxfCode.Operator,"and>"),//and1
                new TypedValue((int)DxfCode.Operator,"<and"),//and1
                new TypedValue((int)DxfCode.Start,"LINE"),
                new TypedValue((int)DxfCode.LayerName,sPLineLayer),
                new TypedValue((int)DxfCode.Operator,"and>"),//and1
                new TypedValue((int)DxfCode.Operator,"or>")//or
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Opens with openErased set to true, so erased entities that the selection
                        // still returns are read rather than rejected.
                        Entity entity =
                            (Entity)trans.GetObject(ids[i],
                            OpenMode.ForRead, true);
                        if (entity == null)
                            continue;
                        Curve pLine = (Curve)entity;

                        //iType == 1为寻找两条水平方向最近的直线，iType == 2为寻找两条竖直方向最近的直线
                        if (iType == 1)
                        {
                            // Skips any line whose X span lies entirely on one side of the text.
                            // With the text at X=50, a line from 10 to 40 is skipped and one from
                            // 10 to 80 is kept, so only lines passing over or under the text
                            // count.
                            if ((pLine.StartPoint.X < pText.Position.X && pLine.EndPoint.X < pText.Position.X)
                                || (pLine.StartPoint.X > pText.Position.X && pLine.EndPoint.X > pText.Position.X)
                                ) continue;
                            // The first qualifying line on each side seeds that side, so the
                            // distance comparisons below always have a reference; a line exactly
                            // at the text's height seeds both sides.
                            if (lsPos == null && pLine.StartPoint.Y >= pText.Position.Y)
                                lsPos = pLine;
                            if (lsNeg == null && pLine.StartPoint.Y <= pText.Position.Y)
                                lsNeg = pLine;
                            // Only the start point's Y is measured, so a sloped line is judged by
                            // its start. With the text at Y=100 and lines at Y=130 and then Y=110,
                            // lsPos ends as the Y=110 line; on ties, the later line wins.
                            if (pLine.StartPoint.Y >= pText.Position.Y &&
                                pLine.StartPoint.Y - pText.Position.Y <= lsPos.StartPoint.Y - pText.Position.Y)
                            {
                                lsPos = pLine;
                            }
                            else if (pLine.StartPoint.Y <= pText.Position.Y &&
                                pText.Position.Y - pLine.StartPoint.Y <= pText.Position.Y - lsNeg.StartPoint.Y)
                            {
                                lsNeg = pLine;
                            }
                        }
                        else if (iType == 2)
                        {
                            // The vertical case mirrors the horizontal one: lines whose Y span
                            // misses the text are skipped, and the start point's X decides right
                            // (lsPos) or left (lsNeg).
                            if ((pLine.StartPoint.Y < pText.Position.Y && pLine.EndPoint.Y < pText.Position.Y)
                                || (pLine.StartPoint.Y > pText.Position.Y && pLine.EndPoint.Y > pText.Position.Y)
                                ) continue;
                            if (lsPos == null && pLine.StartPoint.X >= pText.Position.X)
                                lsPos = pLine;
                            if (lsNeg == null && pLine.StartPoint.X <= pText.Position.X)
                                lsNeg = pLine;
                            if (pLine.StartPoint.X >= pText.Position.X &&
                                pLine.StartPoint.X - pText.Position.X <= lsPos.StartPoint.X - pText.Position.X)
                            {
                                lsPos = pLine;
                            }
                            else if (pLine.StartPoint.X <= pText.Position.X &&
                                pText.Position.X - pLine.StartPoint.X <= pText.Position.X - lsNeg.StartPoint.X)
                            {
                                lsNeg = pLine;
                            }
                        }
                    }
                }

            }
            // Always returns two entries, positive side first; callers index [0] and [1] and must
            // allow for nulls.
            return new List<Curve>() { lsPos, lsNeg };
        }

        /// <summary>
        /// 获取文本中已经排好序的,点集合里面的文本
        /// </summary>
        //获取封闭区域内的文本
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Selects TEXT on sTextLayer with a window polygon, so only texts lying inside
            // ptsCrossing are returned.
            List<string> listTextString = new List<string>();
            List<DBText> listTextPos = new List<DBText>();
            TypedValue[] tvs = new TypedValue[] {
                new TypedValue((int)DxfCode.Start,"TEXT"),
                new TypedValue((int)DxfCode.LayerName,sTextLayer)
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectWindowPolygon(ptsCrossing, sf);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    //获取db对象
                    var db_obj = id.GetObject(OpenMode.ForRead);
                    if (db_obj == null)
                        continue;
                    DBText pText = (DBText)db_obj;
                    listTextPos.Add(pText);
                }
            }
            //遍历列表得到文本
            if (strSortBy == "X")
            {
                // "X" orders texts left to right, "Y" orders them top to bottom (descending Y),
                // and any other value keeps the selection order.
                listTextPos.Sort((a, b) => a.Position.X.CompareTo(b.Position.X));
            }
            else if (strSortBy == "Y")
            {
                listTextPos.Sort((a, b) => b.Position.Y.CompareTo(a.Position.Y));
            }
            foreach (DBText pText in listTextPos)
            {
                listTextString.Add(pText.TextString);
            }

            return listTextString;
        }

        /// <summary>
        /// Returns the string after the first occurrence of strText, or an empty string when
        /// strText is absent or is the last element. For example, ["建筑面积","1234.5"] with "建筑面积"
        /// gives "1234.5".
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
        //获取设计地下区间宽度
        private void GetRiverWidth(Transaction transaction, string sPLineLayer, Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            // Reads aligned dimensions from the "平面图标注" layer through the caller's transaction.
            CultureInfo UsaCulture = new CultureInfo("en-US");
            TypedValue[] tvs = new TypedValue[] {
                new TypedValue((int)DxfCode.Start,"DIMENSION"),
                new TypedValue((int)DxfCode.LayerName,"平面图标注")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status != PromptStatus.OK)
            {
                return;
            }

            ObjectId[] ids = psr.Value.GetObjectIds();
            List<AlignedDimension> listDimension = new List<AlignedDimension>();
            //把数据传递过去
            for (int i = 0; i < ids.Length; i++)
            {
                // The "as" cast drops dimensions of other kinds, so only AlignedDimension objects
                // are counted.
                AlignedDimension pDimension =
                    transaction.GetObject(ids[i],
                    OpenMode.ForRead) as AlignedDimension;
                if (pDimension == null)
                    continue;
                listDimension.Add(pDimension);
            }
            // Exactly two aligned dimensions are required; any other count adds no rows.
            if (listDimension.Count != 2)
                return;

            // Only the first dimension's text is tested for "~". Unlike the other methods, the two
            // rows get fixed indexes 1 and 2 rather than Count + 1.
            if (listDimension[0].DimensionText.Contains("~"))
            {
                //文字中含有～符号，则开口宽为第一个，底宽为第二个
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = 1,
                    name = "设计地下区间纵断开口宽",
                    content = listDimension[0].DimensionText
                });
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = 2,
                    name = "设计地下区间纵断底宽",
                    content = listDimension[1].DimensionText
                });
            }
            else
            {
                //文字中不含有～符号，则开口宽为第二个，底宽为第一个
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = 1,
                    name = "设计地下区间纵断开口宽",
                    content = listDimension[1].DimensionText
                });
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = 2,
                    name = "设计地下区间纵断底宽",
                    content = listDimension[0].DimensionText
                });
            }
        }


        //获取地下区间纵断起始点坐标、地下区间纵断终止点坐标
        //需要一个中线线条和端点的2个图块进行计算比对
        //解决方案思路：
        //1、读取图块的2个端点，查看读取的2个端点的属性值是不是+的形式
        //2、用桩号小的图块与中心线起点、终点的距离，确定起点和终点
        public void GetCenterLineInfo(string sBlockLayer)
        {

            //获取中心线的位置，路径直接输入“地下区间纵断中线”
            //路径不能用sPLineLayer变量

            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Needs exactly one LWPOLYLINE on the "地下区间纵断中线" layer and exactly two "+" attribute
            // strings from blocks on sBlockLayer; otherwise it returns without adding rows.
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[] {
                new TypedValue((int)DxfCode.Start,"LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName,"地下区间纵断中线")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status != PromptStatus.OK)
            {
                return;
            }
            ObjectId[] ids = psr.Value.GetObjectIds();
            //如果此时读到的中线个数不为1，则返回
            List<Polyline> listPolyline = new List<Polyline>();
            for (int i = 0; i < ids.Length; i++)
            {
                // ObjectId.GetObject opens through the database's top transaction, so this must
                // run while a transaction is open, such as the one in Button_Click.
                var temp = ids[i].GetObject(OpenMode.ForRead);
                // The filter admits only LWPOLYLINE, which opens as Polyline.
                Polyline x = (Polyline)temp;
                listPolyline.Add(x);
            }
            if (listPolyline.Count != 1)
                return;
            Polyline pLine = listPolyline[0];



            List<BlockReference> listBR = new List<BlockReference>();
            List<string> listMark = new List<string>();
            tvs = new TypedValue[] {
                new TypedValue((int)DxfCode.Start,"INSERT"),
                new TypedValue((int)DxfCode.LayerName,sBlockLayer)
            };
            sf = new SelectionFilter(tvs);
            psr = ed.SelectAll(sf);
            if (psr.Status != PromptStatus.OK)
            {
                return;
            }
            ids = psr.Value.GetObjectIds();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    //ids[i].GetObject(OpenMode.ForRead)就相当于读取数据对象
                    DBObject x = ids[i].GetObject(OpenMode.ForRead);
                    if (x == null)
                        continue;
                    BlockReference pBR = (BlockReference)x;
                    int iCount = pBR.AttributeCollection.Count;

                    // Every attribute whose text contains "+" is kept. listMark[i] pairs with
                    // listBR[i] only when each block has exactly one such attribute.
                    foreach (ObjectId objId in pBR.AttributeCollection)
                    {
                        //识别含+的属性的字符，将字符串放到集合中
                        AttributeReference pAR = trans.GetObject(objId, OpenMode.ForRead)
                                     as AttributeReference;
                        if (pAR.TextString.Contains("+"))
                        {
                            listMark.Add(pAR.TextString);
                        }
                    }
                    listBR.Add(pBR);
                }
            }

            // Exactly two station marks are needed to decide which end of the centre line is the
            // start.
            if (listMark.Count != 2)
                return;
            CultureInfo UsaCulture = new CultureInfo("en-US");
            //桩号--斜数（+偏距）小的做起点

            if (listMark[0].CompareTo(listMark[1]) == -1)
            {
                //当前点到起点的距离、当前点到终点的距离
                double dis1 = listBR[0].Position.DistanceTo(pLine.StartPoint);
                double dis2 = listBR[0].Position.DistanceTo(pLine.EndPoint);

                string startValue, endValue;

                // The centre-line end nearer the start block becomes the start coordinate. Each
                // point is written with one decimal per coordinate and a period separator, because
                // the en-US culture is used.
                if (dis1 < dis2)
                {
                    startValue = pLine.StartPoint.ToString("f1", UsaCulture);
                    endValue = pLine.EndPoint.ToString("f1", UsaCulture);
                }
                else
                {
                    startValue = pLine.EndPoint.ToString("f1", UsaCulture);
                    endValue = pLine.StartPoint.ToString("f1", UsaCulture);
                }
                //三维坐标转换为文本
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = listMainStationInfo.Count + 1,
                    name = "地下区间纵断起始点坐标",
                    content = startValue
                });
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = listMainStationInfo.Count + 1,
                    name = "地下区间纵断终止点坐标",
                    content = endValue
                });
            }
            else
            {
                // Mirrors the branch above using the second block, which holds the lower mark
                // here.
                double dis1 = listBR[1].Position.DistanceTo(pLine.StartPoint);
                double dis2 = listBR[1].Position.DistanceTo(pLine.EndPoint);

                string startValue, endValue;

                if (dis1 < dis2)
                {
                    startValue = pLine.StartPoint.ToString("f1", UsaCulture);
                    endValue = pLine.EndPoint.ToString("f1", UsaCulture);
                }
                else
                {
                    startValue = pLine.EndPoint.ToString("f1", UsaCulture);
                    endValue = pLine.StartPoint.ToString("f1", UsaCulture);
                }

                listMainStationInfo.Add(new CCoutInfo
                {
                    index = listMainStationInfo.Count + 1,
                    name = "地下区间纵断起始点坐标",
                    content = startValue
                });
                listMainStationInfo.Add(new CCoutInfo
                {
                    index = listMainStationInfo.Count + 1,
                    name = "地下区间纵断终止点坐标",
                    content = endValue
                });
            }

        }
        /// <summary>
        /// Returns every TEXT entity on layer sTextTitle, opened for read. The objects stay usable
        /// only while the caller's transaction is open.
        /// </summary>
        public List<DBText> GetGridText(string sTextTitle)
        {
            List<DBText> listText = new List<DBText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc =
    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[] {
                new TypedValue((int)DxfCode.Start,"TEXT"),
                new TypedValue((int)DxfCode.LayerName,sTextTitle)
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    //获取db对象
                    DBObject temp = id.GetObject(OpenMode.ForRead);
                    if (temp == null)
                        continue;
                    DBText pDBText = (DBText)temp;
                    listText.Add(pDBText);
                }
            }

            return listText;
        }

        /// <summary>
        /// Reads every "主要技术参数指标表" table whose title and cells are on layer "0", pairing the item
        /// column with the description column row by row into listMainStationInfo.
        /// </summary>
        public void GetPostionInfo()
        {
            string sTextTitle = "0";
            //系统表元
            string sTextArea = "0";

            List<DBText> listText = GetGridText(sTextTitle);
            // The same list instance is passed to every GetInteractText call, and that method
            // removes each text it finds, so cells taken by one table are not picked up again for
            // a later one.
            List<DBText> listTextPos = GetGridText(sTextArea);

            int iTableCount = 1;

            foreach (DBText pText in listText)
            {
                if (pText.TextString != "主要技术参数指标表")
                    continue;
                //寻找最近的目标文本
                DBText pTextIndex = GetNearTextByName(pText, listTextPos, "序 号");
                if (pTextIndex == null)
                {
                    continue;
                }
                DBText pTextGrid = GetNearTextByName(pText, listTextPos, "项 目");
                if (pTextGrid == null)
                {
                    continue;
                }

                Point3d p1 = pTextIndex.Bounds.Value.MinPoint;
                Point3d p2 = pTextIndex.Bounds.Value.MaxPoint;

                // The horizontal gap between the right edge of the "序 号" header and the "项 目"
                // header's insertion point. With the index at X=100 and 20 units wide, and the
                // item header at X=150, this gives 30; the downward search line is extended that
                // far left so longer item cells are still hit.
                double fXDis = pTextGrid.Position.X - pTextIndex.Position.X - (p2.X - p1.X);

                //获取所有项目
                List<DBText> listTextGrid = GetInteractText(pTextGrid, listTextPos, fXDis);

                DBText pTextContent = GetNearTextByName(pText, listTextPos, "描 述");
                if (pTextContent == null)
                {
                    continue;
                }

                List<DBText> listTextContent = GetInteractText(pTextContent, listTextPos, 0.0);
                // The item and description columns must have the same number of cells, otherwise
                // the rows cannot be paired and the table is skipped.
                if (listTextGrid.Count != listTextContent.Count)
                {
                    continue;
                }
                //按照坐标对列表元素进行排序
                listTextGrid.Sort((a, b) =>
                {
                    if (a == null || b == null) return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
                listTextContent.Sort((a, b) =>
                {
                    if (a == null || b == null) return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });

                int iTemp = -1;
                List<int> listTemp = new List<int>();
                // Repeated "项 目" cells mark the header rows of stacked sub-tables; their positions
                // split the rows into groups.
                for (int i = 0; i < listTextGrid.Count; i++)
                {
                    if (listTextGrid[i].TextString.Contains("项 目"))
                    {
                        iTemp = i;
                        listTemp.Add(i);
                    }
                }
                // iTemp > 0 only when a "项 目" cell sits below the first row. For rows [a, b, 项 目,
                // c], listTemp is [2], so a and b are added, left becomes 3, and c is added after
                // the loop, with the header row left out. A match at index 0 alone falls to the
                // else branch, which copies every row.
                if (iTemp > 0)
                {
                    int left = 0;
                    foreach (int j in listTemp)
                    {
                        for (int i = left; i < j; i++)
                        {
                            listMainStationInfo.Add(new CCoutInfo
                            {
                                index = listMainStationInfo.Count + 1,
                                name = listTextGrid[i].TextString,
                                content = listTextContent[i].TextString
                            });
                        }
                        iTableCount++;
                        left = j + 1;
                    }
                    for (int i = left; i < listTextGrid.Count; i++)
                    {
                        listMainStationInfo.Add(new CCoutInfo
                        {
                            index = listMainStationInfo.Count + 1,
                            name = listTextGrid[i].TextString,
                            content = listTextContent[i].TextString
                        });
                    }
                    iTableCount++;
                }
                else
                {
                    for (int i = 0; i < listTextGrid.Count; i++)
                    {
                        listMainStationInfo.Add(new CCoutInfo
                        {
                            index = listMainStationInfo.Count + 1,
                            name = listTextGrid[i].TextString,
                            content = listTextContent[i].TextString
                        });
                    }
                    iTableCount++;
                }
            }
        }

        /// <summary>
        /// Reads every "主体结构外轮廓拐点坐标表" table (title on PUB_TEXT, cells on "0"), listing each X cell
        /// with the Y cell in the same row into listStationControlPointInfo.
        /// </summary>
        public void GetPostionInfo_XY()
        {
            string sTextTitle = "PUB_TEXT";
            //系统表元
            string sTextArea = "0";

            List<DBText> listText = GetGridText(sTextTitle);
            List<DBText> listTextPos = GetGridText(sTextArea);

            int iTableCount = 1;

            foreach (DBText pText in listText)
            {
                if (pText.TextString != "主体结构外轮廓拐点坐标表")
                    continue;
                //寻找最近的目标文本
                DBText pTextGrid = GetNearTextByName(pText, listTextPos, "X");
                if (pTextGrid == null)
                {
                    continue;
                }

                Point3d p1 = pTextGrid.Bounds.Value.MinPoint;
                Point3d p2 = pTextGrid.Bounds.Value.MaxPoint;

                // The X header's width widens the downward search for both columns, so cells
                // slightly left of a header are still reached.
                double fXDis = p2.X - p1.X;

                //获取所有项目
                List<DBText> listTextGrid = GetInteractText(pTextGrid, listTextPos, fXDis);

                DBText pTextContent = GetNearTextByName(pText, listTextPos, "Y");
                if (pTextContent == null)
                {
                    continue;
                }

                List<DBText> listTextContent = GetInteractText(pTextContent, listTextPos, fXDis);
                //按照坐标对列表元素进行排序
                listTextGrid.Sort((a, b) =>
                {
                    if (a == null || b == null) return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
                listTextContent.Sort((a, b) =>
                {
                    if (a == null || b == null) return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });

                // Rows are paired by position after both columns are sorted top to bottom; when
                // the Y column is shorter, the extra X rows get empty content.
                for (int i = 0; i < listTextGrid.Count; i++)
                {
                    string sTemp = "";
                    if (i < listTextContent.Count)
                    {
                        sTemp = listTextContent[i].TextString;
                    }
                    listStationControlPointInfo.Add(new CCoutInfo
                    {
                        index = listStationControlPointInfo.Count + 1,
                        name = listTextGrid[i].TextString,
                        content = sTemp
                    });
                }
                iTableCount++;
            }
        }

        /// <summary>
        /// Walks downward from a header text and collects the column cells beneath it, at most one
        /// per step.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblXStart)
        {
            //文本的左下角和右上角
            Point3d ptMin = textNum.Bounds.Value.MinPoint;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;
            //确定搜索过程中偏移量
            double fOffsetY = (ptMax.Y - ptMin.Y) * 1.2;
            // Together with the next line, this forms a diagonal across the header's bounding box,
            // from its top-left corner (extended dblXStart to the left) to its bottom-right
            // corner. Z is flattened to 0 so the intersection test works in plan.
            ptMax = new Point3d(ptMax.X, ptMin.Y, 0.0);
            ptMin = new Point3d(ptMin.X - dblXStart, textNum.Bounds.Value.MaxPoint.Y, 0.0);
            Point3d ptMid = MathKit.GetMidPoint3d(ptMin, ptMax);

            List<DBText> listText = new List<DBText>();
            int iCount = 0;
            for (int i = 1; i < 10000; i++)
            {
                // Both ends move together, so the diagonal keeps its shape and only slides
                // downward.
                ptMin -= Vector3d.YAxis * fOffsetY;
                ptMax -= Vector3d.YAxis * fOffsetY;
                XDBBoundLine lMainBoundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin, ptMax);
                iCount++;
                int iCurrCount = 0;
                foreach (DBText item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;
                    // Each candidate is represented by the diagonal of its own bounding box,
                    // flattened to Z=0, and the two diagonals are tested with
                    // CGeo.linelineInterPoint.
                    Point3d ptMin1 = item.Bounds.Value.MinPoint;
                    Point3d ptMax1 = item.Bounds.Value.MaxPoint;
                    ptMin1 = new Point3d(ptMin1.X, ptMin1.Y, 0.0);
                    ptMax1 = new Point3d(ptMax1.X, ptMax1.Y, 0.0);
                    XDBBoundLine lItemBoundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin1, ptMax1);
                    XDBXYZ pt = new XDBXYZ();
                    bool isOk = CGeo.linelineInterPoint(lMainBoundLine, lItemBoundLine, pt);
                    if (isOk)
                    {
                        // Skips a text whose handle is already collected, so the same cell is
                        // never added twice.
                        DBText pText = listText.Where(x => x.Handle == item.Handle).FirstOrDefault();

                        if (pText == null)
                        {
                            //寻到交叉点，则放到列表中
                            listText.Add(item);
                            iCurrCount++;
                            iCount = 0;
                            // Removes the hit from the caller's list as well, which keeps other
                            // columns and later tables from reusing it.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            // Leaving the loop right after RemoveAll avoids continuing an
                            // enumeration of a list that has just been modified, and limits each
                            // step to one cell.
                            break;
                        }
                    }
                }
                // iCount counts steps since the last hit. Four empty steps in a row end the
                // column, so with 3.6-unit steps a vertical gap of about 14.4 units stops the
                // search; otherwise it runs to 9999 steps.
                if (iCurrCount == 0 && iCount == 4)
                {
                    break;
                }
            }
            return listText;
        }

        /// <summary>
        /// Returns the text containing sTextName that lies nearest the title's insertion point,
        /// among texts whose insertion point is not above the title's bottom edge.
        /// </summary>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName)
        {
            Point3d pt1 = textTile.Position;
            Point3d ptMin = textTile.Bounds.Value.MinPoint;
            Point3d ptMax = textTile.Bounds.Value.MaxPoint;
            int iCurr = 0;
            // A large sentinel distance. If no text qualifies it remains, and the check below
            // returns null; a match farther than 999999 units away is also treated as not found.
            double fDistanceMin = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                if (!listTextPos[i].TextString.Contains(sTextName))
                    continue;
                if (listTextPos[i].Position.Y > ptMin.Y)
                    continue;
                double fdoubleance = listTextPos[i].Position.DistanceTo(pt1);
                if (fdoubleance < fDistanceMin)
                {
                    fDistanceMin = fdoubleance;
                    iCurr = i;
                }
            }
            if (fDistanceMin > 999999)
                return null;
            return listTextPos[iCurr];
        }

        /*录入起点桩号、终点桩号、地下区间纵断全长和地下区间纵断宽度*/
        public void GetText(string sText)
        {
            // Reads station labels from layer sText and adds start station, end station, total
            // length and a fixed width of 40 to listMainStationInfo.
            List<DBText> listText = new List<DBText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc =
Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[] {
                new TypedValue((int)DxfCode.Start,"TEXT"),
                new TypedValue((int)DxfCode.LayerName,sText)
            };
            SelectionFilter sf = new SelectionFilter(tvs);

            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    //获取db对象
                    DBObject temp = id.GetObject(OpenMode.ForRead);
                    if (temp == null)
                        continue;
                    DBText pDBText = (DBText)temp;
                    listText.Add(pDBText);
                }
            }

            if (listText.Count == 0)
                return;

            //获取起始桩号、终止桩号
            string sStart = "";
            string sEnd = "";
            List<string> listTextString = new List<string>();
            List<Point3d> listPos = new List<Point3d>();

            foreach (DBText pText in listText)
            {
                //查找带起点的文本
                if (pText.TextString.Contains("K"))
                {
                    // Keeps only labels whose last 'K' sits at index 2 or later, and takes the
                    // station from that 'K' to the end, e.g. "起始桩号K12+345.6" gives "K12+345.6". A
                    // label containing "起始" sets the start; any other label overwrites the end.
                    int iCurr = pText.TextString.LastIndexOf('K');
                    if (iCurr > 1)
                    {
                        listTextString.Add(pText.TextString.Substring(iCurr));
                        listPos.Add(pText.Position);
                        if (pText.TextString.Contains("起始"))
                        {
                            sStart = pText.TextString.Substring(iCurr);
                        }
                        else
                        {
                            sEnd = pText.TextString.Substring(iCurr);
                        }
                    }
                }
            }

            // Both a start and an end label are needed before any row is added.
            if (sStart.Length == 0 || sEnd.Length == 0)
                return;

            double startBack=0, endBack=0;
            string[] strMark = { "+" };
            //起始点
            string sTemp = sStart.Substring(1);
            string[] listTemp = sTemp.Split(strMark, StringSplitOptions.RemoveEmptyEntries);
            if (listTemp.Length == 2)
            {
                startBack = 1000 * Convert.ToDouble(listTemp[0]);
                startBack += Convert.ToDouble(listTemp[1]);
            }
            //终点
            sTemp = sEnd.Substring(1);
            listTemp = sTemp.Split(strMark, StringSplitOptions.RemoveEmptyEntries);
            if (listTemp.Length == 2)
            {
                endBack = 1000 * Convert.ToDouble(listTemp[0]);
                endBack += Convert.ToDouble(listTemp[1]);
            }

            // The total length is end minus start; with K12+345.6 and K13+000 it is 13000 -
            // 12345.6, about 654.4.
            string totalWidth = (endBack - startBack).ToString();
            string interval = 40.ToString();
            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "起点桩号",
                content = sStart
            });
            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "终点桩号",
                content = sEnd
            });

            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "地下区间纵断全长",
                content = totalWidth
            });

            listMainStationInfo.Add(new CCoutInfo
            {
                index = listMainStationInfo.Count + 1,
                name = "地下区间纵断宽度",
                content = interval
            });
        }

        /// <summary>
        /// Runs a full extraction: resets the status labels to red "未提取", clears both collections,
        /// and reads both tables.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Media.Color Color = new System.Windows.Media.Color();
            Color = System.Windows.Media.Color.FromRgb(0xff, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new System.Windows.Media.SolidColorBrush(Color);
            status2.Text = "未提取";
            status2.Foreground = new System.Windows.Media.SolidColorBrush(Color);
            status3.Text = "未提取";
            status3.Foreground = new System.Windows.Media.SolidColorBrush(Color);
            sProjectName = projectName.Text;

            // Clearing first keeps repeated clicks from stacking rows, and makes Count + 1 indexes
            // restart at 1.
            listMainStationInfo.Clear();
            listStationControlPointInfo.Clear();
            Autodesk.AutoCAD.ApplicationServices.Document doc =
Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            // When CommonDeal.GetEntityByWindow returns false, extraction stops with empty grids
            // and red statuses.
            if (!CommonDeal.GetEntityByWindow())
            {
                return;
            }

            // The open transaction keeps the DBText objects returned by the helpers valid while
            // they are read; nothing is written, and Commit ends it.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                GetPostionInfo();

                //获取坐标点
                GetPostionInfo_XY();

                trans.Commit();
            }
            // Each status label turns green with "提取成功" only if its collection received at least
            // one row.
            Color = System.Windows.Media.Color.FromRgb(0, 0xff, 0);
            if (listMainStationInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new System.Windows.Media.SolidColorBrush(Color);
            }

            if (listStationControlPointInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new System.Windows.Media.SolidColorBrush(Color);
            }
            return;
        }

        /// <summary>
        /// Hands export to OutputBdbManager, using the railway type BdbProfessionType.e_Railway_V
        /// and CommonDeal.m_StyleSheet.
        /// </summary>
        private void Button_output(object sender, System.Windows.RoutedEventArgs e)
        {
            OutputBdbManager.exportbdbByType(BdbProfessionType.e_Railway_V, false, "", "", CommonDeal.m_StyleSheet);
        }
    }


}
