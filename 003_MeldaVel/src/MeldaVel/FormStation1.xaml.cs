/*
 * Reads tables from the active AutoCAD drawing into two grids of a WPF window: a
 * technical-parameter table becomes rows of listTechnologylInfo, and control points or red-line
 * polyline vertices become rows of listBoundaryInfo. Button_Click asks
 * CommonDeal.GetEntityByWindow for a window selection and stores the layout viewport when the
 * current layout name lacks "Model". It then runs Collect_Grid1Info and GetRedLineInfo inside one
 * transaction. Tables are read geometrically: a header text is found under a title, its column's X
 * range comes from nearby horizontal lines, and cells are matched to each row through a Y band
 * around that row's number text. The static collections and m_vp are the shared state, and
 * Button_output passes on to OutputBdbManager and a check dialog for export.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using CurveModelHelperTrans;
using GeolibAdapter;
using RedactionManager.UI.CheckTable;
using MeldaVel.interactive.input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MeldaVel
{
    /// <summary>
    /// FormStation1.xaml 的交互逻辑
    /// </summary>
    public partial class FormStation1 : Window
    {
        /// <summary>
        /// Static, so the name written by Button_output can be read through the class itself rather
        /// than through a window instance.
        /// </summary>
        public static string sProjectName;

        /// <summary>
        /// Paper-space viewport used to map model coordinates into the layout. It is assigned only
        /// in Button_Click, and only when the current layout name lacks "Model"; otherwise it keeps
        /// its earlier value, which is null on a new window.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.Viewport m_vp = null;

        public FormStation1()
        {
            InitializeComponent();
            // The grids get the static ObservableCollections as their data context, and these
            // raise change notifications when rows are added or cleared.
            Grid1.DataContext = listTechnologylInfo;
            Grid2.DataContext = listBoundaryInfo;

            projectName.Text = "";
            // Because the collections are static, opening a new window wipes whatever an earlier
            // window left in them.
            ClearData();

            this.KeyDown += SignatureWindow_KeyDown; // 绑定键盘按下事件
            // Both stack panels follow the window's width on every resize.
            SizeChanged += MainWindow_Resize;
        }
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;

            stack2.Width = this.Width;
            // A maximized window gives both panels a fixed width of 1940 instead of the Width
            // value.
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
            }
        }

        /// <summary>
        /// Technical-parameter rows filled by Collect_Grid1Info, with item, unit and value in
        /// name1, name2 and name3. They are static, so every FormStation1 instance shares them.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<CNamesInfo> listTechnologylInfo = new System.Collections.ObjectModel.ObservableCollection<CNamesInfo>();
        /// <summary>
        /// Boundary points filled by GetRedLineInfo and GetPostionInfo. Num is set to Count+1 at
        /// each insertion, so numbering continues across both sources within one extraction.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<CPointInfo> listBoundaryInfo = new System.Collections.ObjectModel.ObservableCollection<CPointInfo>();

        /// <summary>
        /// Design facts filled by Collect_DesignInfo. They are cleared with the other two lists,
        /// but the constructor gives them to no grid.
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<CCoutInfo> listFactory_DesignInfo = new System.Collections.ObjectModel.ObservableCollection<CCoutInfo>();

        //清空 指标信息 数据
        private void ClearData()
        {
            listTechnologylInfo.Clear();
            listBoundaryInfo.Clear();
            listFactory_DesignInfo.Clear();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The flags activate the document, leave inactive documents alone and echo the string
            // on the command line.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);  //发送ESC退出掉命令行指令
        }

        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            bool escape = (e.Key == System.Windows.Input.Key.Escape);
            // Escape closes the window, and Close raises the window's Closed event.
            if (escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }




        /// <summary>
        /// 获取高层建筑的面积 和 座号
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strListContent"></param>
        /// <returns></returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // Holds the '名称' column. strList holds the values of the last other header processed.
            // Both lists come out ordered top to bottom.
            List<string> converTodelete = new List<string>();
            List<string> strList = new List<string>();
            foreach (string item in strListContent)
            {
                // Header cell nearest the title text strTable. If any header is missing, the
                // method returns an empty list at once.
                DBText pText = GetTargerText(sTextLayer, strTable, item);
                if (pText == null)
                    return new List<string>();
                // XBoundry is [nearest line above, nearest line below] among lines crossing the
                // header's X. YBoundry is [nearest line to the right, nearest to the left] among
                // lines crossing its Y.
                List<Curve> XBoundry = GetNearrestLine(sPLineLayer, pText, 1);
                List<Curve> YBoundry = GetNearrestLine(sPLineLayer, pText, 2);
                // Projects the two side lines' start points onto the line below the header, then
                // closes the polygon with their end points. The area covers the column under the
                // header between its side lines.
                Point3d pt1 = XBoundry[1].GetClosestPointTo(YBoundry[0].StartPoint, false);
                Point3d pt3 = XBoundry[1].GetClosestPointTo(YBoundry[1].StartPoint, false);
                Point3dCollection pts = new Point3dCollection(new Point3d[] { pt1, pt3, YBoundry[1].EndPoint, YBoundry[0].EndPoint });
                // The '名称' header yields the names. Every other header overwrites the value list,
                // so only the last one counts.
                if (item == "名称")
                    converTodelete = GetTextInEdge("PUB_TAB", pts, "Y");
                else
                    strList = GetTextInEdge("PUB_TAB", pts, "Y");
            }
            // Sorts a copy, largest first, so strList keeps row order for the index lookup. Every
            // value must parse as a double, or double.Parse throws.
            List<string> listSort = new List<string>(strList);
            listSort.Sort(delegate (string a, string b)
            {
                return double.Parse(b).CompareTo(double.Parse(a));
            });
            // Gives the row of the largest value; with duplicates, IndexOf picks the topmost.
            // Example: values [120, 350, 80] give index 1, so the second name and "350" are
            // returned. This needs a non-empty value list and a name list at least as long.
            int indexMax = strList.IndexOf(listSort[0]);
            List<string> list = new List<string>() { converTodelete[indexMax], strList[indexMax] };

            return list;
        }

        /// <summary>
        /// 获取建筑的面积
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strContent"></param>
        /// <returns></returns>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Header cell nearest strTable whose text equals strContent. A miss returns an empty
            // string.
            DBText pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null)
                return "";
            // [above, below] lines around the header. The polygon runs along the upper line's
            // start and end, then the lower line's end and start, covering the row band between
            // them.
            List<Curve> Boundry = GetNearrestLine(sPLineLayer, pText, 1);
            Point3dCollection pts = new Point3dCollection(new Point3d[] { Boundry[0].StartPoint, Boundry[0].EndPoint, Boundry[1].EndPoint, Boundry[1].StartPoint });
            // Row texts are sorted left to right. The cell right after the header text is
            // returned, or an empty string when the header is last or absent.
            List<string> strList = GetTextInEdge("PUB_TAB", pts, "X");
            return GetNextString(strList, strContent);
        }

        /// <summary>
        /// Among all TEXT entities in the drawing, returns the one equal to sTargerText that lies
        /// nearest a text equal to sOriginalText.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> listTextPos = new List<DBText>();
            DBText pTextOriginal = null;
            DBText pTextClosest = null;
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[1];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
            SelectionFilter filter = new SelectionFilter(acTypValAr);
            PromptSelectionResult psrAll = ed.SelectAll(filter);
            if (psrAll.Status == PromptStatus.OK)
            {
                var ids = psrAll.Value.GetObjectIds();
                for (var i = 0; i < ids.Length; i++)
                {
                    DBObject pDb = ids[i].GetObject(OpenMode.ForRead);
                    ;
                    if (pDb == null)
                        continue;

                    DBText pText = pDb as DBText;
                    // When several texts equal sOriginalText, the last one selected becomes the
                    // reference. Every text equal to sTargerText is a candidate.
                    if (pText.TextString == sOriginalText)
                        pTextOriginal = pText;
                    else if (pText.TextString == sTargerText)
                        listTextPos.Add(pText);
                }
            }
            // Both a reference and at least one candidate are needed, otherwise null is returned.
            if (listTextPos.Count == 0 || pTextOriginal == null)
                return null;
            double dbDistance = listTextPos[0].Position.DistanceTo(pTextOriginal.Position);//求出第一个点与靠近线的距离，作为最小值，也是接下来比较的基础
            foreach (DBText db1 in listTextPos)
            {
                // Because the test is <=, a later candidate at an equal distance replaces an
                // earlier one.
                if (db1.Position.DistanceTo(pTextOriginal.Position) <= dbDistance)
                {
                    pTextClosest = db1;
                    dbDistance = db1.Position.DistanceTo(pTextOriginal.Position);
                }
            }
            return pTextClosest;
        }

        /// <summary>
        /// iType 1是查找上下边界线，2是查找左右边界线
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="iType"></param>
        /// <returns></returns>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // pLPline becomes the nearest curve on the high side of the text (above it, or to its
            // right), and pHPline the nearest on the low side. Either one stays null when no curve
            // qualifies.
            Curve pLPline = null;
            Curve pHPline = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Matches LWPOLYLINE or LINE entities, each only on sPLineLayer.
            TypedValue[] acTypValAr = new TypedValue[]{
                new TypedValue((int)DxfCode.Operator, "<or"), new TypedValue((int)DxfCode.Operator, "<and")
                ,new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),new TypedValue((int)DxfCode.LayerName, sPLineLayer)
                ,new TypedValue((int)DxfCode.Operator, "and>")
                ,new TypedValue((int)DxfCode.Operator, "<and")
                ,new TypedValue((int)DxfCode.Start, "LINE"),new TypedValue((int)DxfCode.LayerName, sPLineLayer)
                ,new TypedValue((int)DxfCode.Operator, "and>")
                ,new TypedValue((int)DxfCode.Operator, "or>")
            };
            SelectionFilter filter = new SelectionFilter(acTypValAr);
            PromptSelectionResult psrAll = ed.SelectAll(filter);
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (psrAll.Status == PromptStatus.OK)
            {
                var ids = psrAll.Value.GetObjectIds();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    for (var i = 0; i < ids.Length; i++)
                    {
                        // The third argument also allows erased objects to be opened.
                        Entity pDb = trans.GetObject(ids[i], OpenMode.ForRead, true) as Entity;
                        ;
                        if (pDb == null)
                            continue;
                        // Both filtered entity types derive from Curve, so the cast applies to
                        // each selected entity.
                        Curve pPolyLine = pDb as Curve;
                        if (iType == 1)
                        {
                            // Skips curves whose start and end both lie on the same side of the
                            // text's X, so only curves passing above or below the text remain.
                            // Nearness is then judged by StartPoint.Y alone.
                            if ((pPolyLine.StartPoint.X < pText.Position.X && pPolyLine.EndPoint.X < pText.Position.X) ||
                                (pPolyLine.StartPoint.X > pText.Position.X && pPolyLine.EndPoint.X > pText.Position.X))
                                continue;
                            // The first curve on each side seeds that side's minimum. A curve
                            // starting exactly at the text's Y seeds both sides.
                            if (pLPline == null && pPolyLine.StartPoint.Y >= pText.Position.Y)
                                pLPline = pPolyLine;
                            if (pHPline == null && pPolyLine.StartPoint.Y <= pText.Position.Y)
                                pHPline = pPolyLine;
                            // Example: text at Y=50 with curves starting at Y=60 and then Y=55.
                            // The first seeds pLPline, then 55 is closer (5 <= 10) and replaces
                            // it. Ties go to the later curve.
                            if (pPolyLine.StartPoint.Y >= pText.Position.Y && pPolyLine.StartPoint.Y - pText.Position.Y <= (pLPline.StartPoint.Y - pText.Position.Y))
                            {
                                pLPline = pPolyLine;
                            }
                            else if (pPolyLine.StartPoint.Y <= pText.Position.Y && (pText.Position.Y - pPolyLine.StartPoint.Y) <= (pText.Position.Y - pHPline.StartPoint.Y))
                            {
                                pHPline = pPolyLine;
                            }
                        }
                        else if (iType == 2)
                        {
                            // The same search turned sideways: curves must cross the text's Y, and
                            // StartPoint.X decides right (pLPline) and left (pHPline).
                            if ((pPolyLine.StartPoint.Y < pText.Position.Y && pPolyLine.EndPoint.Y < pText.Position.Y) ||
                               (pPolyLine.StartPoint.Y > pText.Position.Y && pPolyLine.EndPoint.Y > pText.Position.Y))
                                continue;
                            if (pLPline == null && pPolyLine.StartPoint.X >= pText.Position.X)
                                pLPline = pPolyLine;
                            if (pHPline == null && pPolyLine.StartPoint.X <= pText.Position.X)
                                pHPline = pPolyLine;
                            if (pPolyLine.StartPoint.X >= pText.Position.X && pPolyLine.StartPoint.X - pText.Position.X <= (pLPline.StartPoint.X - pText.Position.X))
                            {
                                pLPline = pPolyLine;
                            }
                            else if (pPolyLine.StartPoint.X <= pText.Position.X && (pText.Position.X - pPolyLine.StartPoint.X) <= (pText.Position.X - pHPline.StartPoint.X))
                            {
                                pHPline = pPolyLine;
                            }
                        }
                    }
                }
            }
            // Index 0 is the upper or right curve, index 1 the lower or left curve.
            return new List<Curve>() { pLPline, pHPline };
        }

        /// <summary>
        /// Returns the strings of TEXT entities on sTextLayer that lie inside the polygon, ordered
        /// by strSortBy.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, String strSortBy = "X")
        {
            List<string> listStrings = new List<string>();
            List<DBText> listTextPos = new List<DBText>();
            TypedValue[] acTypValAr1 = new TypedValue[2];
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
            acTypValAr1.SetValue(new TypedValue((int)DxfCode.LayerName, sTextLayer), 1);
            SelectionFilter filter1 = new SelectionFilter(acTypValAr1);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Window-polygon selection takes only entities fully inside ptsCrossing. When the
            // selection fails, the result is an empty list.
            PromptSelectionResult resultTextPos = ed.SelectWindowPolygon(ptsCrossing, filter1);
            if (resultTextPos.Status == PromptStatus.OK)
            {
                var benIds1 = resultTextPos.Value.GetObjectIds();
                for (var i = 0; i < benIds1.Length; i++)
                {
                    DBObject pDb = benIds1[i].GetObject(OpenMode.ForRead);
                    ;
                    if (pDb == null)
                        continue;
                    DBText pText = pDb as DBText;
                    listTextPos.Add(pText);
                }
            }

            // "X" orders left to right, for reading a row. "Y" orders top to bottom, for reading a
            // column. Any other value keeps the selection order.
            if (strSortBy == "X")
            {
                listTextPos.Sort(delegate (DBText a, DBText b)
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                listTextPos.Sort(delegate (DBText a, DBText b)
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }
            foreach (DBText db in listTextPos)
            {
                listStrings.Add(db.TextString);
            }
            return listStrings;
        }

        public string GetNextString(List<string> listTextString, string strText)
        {
            // IndexOf finds the first occurrence. Returns empty when strText is missing or is the
            // last item. Example: ["面积", "350"] with "面积" gives "350".
            int i = listTextString.IndexOf(strText);
            if (i > -1 && i < listTextString.Count - 1)
            {
                return listTextString[i + 1];
            }
            else
                return string.Empty;
        }

        string IsOk(ref CNamesInfo info)
        {
            // Returns "1" as soon as any of name2 through name13 is not "", and "0" otherwise;
            // name1 is not examined. A null field counts as filled, because null differs from "".
            string sRet = "0";

            if (info.name2 != "")
                return "1";
            if (info.name2 != "")
                return "1";
            if (info.name3 != "")
                return "1";
            if (info.name4 != "")
                return "1";
            if (info.name5 != "")
                return "1";
            if (info.name6 != "")
                return "1";

            if (info.name7 != "")
                return "1";
            if (info.name8 != "")
                return "1";
            if (info.name9 != "")
                return "1";
            if (info.name10 != "")
                return "1";
            if (info.name11 != "")
                return "1";
            if (info.name12 != "")
                return "1";
            if (info.name13 != "")
                return "1";
            return sRet;
        }

        public void Collect_DesignInfo()
        {
            // The "*" pattern takes texts from every layer of the current layout through the
            // CommonDeal window search.
            string strCompareLayer = "*";

            List<DBText> listText = CommonDeal.GetTextCommonByWindow(strCompareLayer, LayoutManager.Current.CurrentLayout);

            //建设规模
            DBText dbText = listText.Find(tt => tt.TextString.Contains("建设规模") && tt.TextString.Length > 4);
            // Length > 4 skips a text that is only the four-character label. The whole text, label
            // included, becomes the content.
            if (dbText != null)
            {
                string value = dbText.TextString;
                listFactory_DesignInfo.Add(new CCoutInfo()
                {
                    index = listFactory_DesignInfo.Count + 1,
                    name = "建设规模",
                    content = value,
                    State = value != "" ? "1" : "0",
                });
            }
            //设计抗震设防烈度
            dbText = listText.Find(tt => tt.TextString.Contains("设计抗震设防烈度"));
            if (dbText != null)
            {
                string value = dbText.TextString;
                value = value.Trim();
                value = value.Replace("。", "");
                // Content starts two characters after the first '度', skipping it and the separator
                // after it. Example: "设计抗震设防烈度：7度" has '度' at index 7, so the content is "7度". The
                // bound keeps i+2 inside the string, but the content may still be empty.
                int i = value.IndexOf("度");

                if (i > 0 && i <= value.Length - 2)
                {
                    value = value.Substring(i + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo()
                    {
                        index = listFactory_DesignInfo.Count + 1,
                        name = "设计抗震设防烈度",
                        content = value,
                        State = value != "" ? "1" : "0",
                    });
                }
            }
            //使用年限
            dbText = listText.Find(tt => tt.TextString.Contains("使用年限"));
            if (dbText != null)
            {
                string value = dbText.TextString;
                value = value.Trim();
                value = value.Replace("。", "");
                // Same rule for '限', except that at least one character must follow the two
                // skipped. Example: "设计使用年限：50年" gives "50年".
                int i = value.IndexOf("限");

                if (i > 0 && i <= value.Length - 3)
                {
                    value = value.Substring(i + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo()
                    {
                        index = listFactory_DesignInfo.Count + 1,
                        name = "建构筑物设计使用年限",
                        content = value,
                        State = value != "" ? "1" : "0",
                    });
                }
            }
            //安全等级
            dbText = listText.Find(tt => tt.TextString.Contains("安全等级"));
            if (dbText != null)
            {
                string value = dbText.TextString;
                value = value.Trim();
                value = value.Replace("。", "");
                // Same rule for the first '级'. Example: "结构安全等级：二级" gives "二级".
                int i = value.IndexOf("级");

                if (i > 0 && i <= value.Length - 3)
                {
                    value = value.Substring(i + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo()
                    {
                        index = listFactory_DesignInfo.Count + 1,
                        name = "安全等级",
                        content = value,
                        State = value != "" ? "1" : "0",
                    });
                }
            }
        }

        public void Collect_Grid1Info()
        {
            string strCompareLayer = "*";
            string layoutName = LayoutManager.Current.CurrentLayout;

            List<DBText> listText = CommonDeal.GetTextCommonByWindow(strCompareLayer, layoutName);
            // Without the title text no table is read, and listTechnologylInfo stays unchanged.
            DBText textTile = listText.Find(s => s.TextString.Contains("主要技术参数指标"));
            if (textTile == null)
                return;

            List<XDBBoundLine> listAllLine2 = new List<XDBBoundLine>();

            List<Line> listLine = CommonDeal.GetLineCommonByWindow(strCompareLayer, layoutName);
            List<Polyline> listPline = CommonDeal.GetPlines(true, strCompareLayer, layoutName);

            List<XDBBoundLine> l1 = new List<XDBBoundLine>();
            List<XDBBoundLine> l2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, l1);
            CommonDeal.TransPLine2XDBBoundLine(listPline, l2, true);

            // Only lines for which MathKit.IsLineHorizal returns true are kept. These are what
            // CommonDeal.GetLeftRightRange searches when it fixes a column's X range.
            foreach (var item in l1)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listAllLine2.Add(item);
                }
            }

            foreach (var item in l2)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listAllLine2.Add(item);
                }
            }

            //搜寻序号
            DBText textNum = GetNearTextByName(textTile, listText, "序号", false);
            if (textNum == null)
            {
                return;
            }

            List<DBText> listTextNum = new List<DBText>();
            List<DBText> newList = CommonDeal.GetInteractText(textNum, listText);

            if (newList.Count == 0) return;
            foreach (var item in newList)
            {
                try
                {
                    double text = Convert.ToDouble(item.TextString);   //如果报错了，就跳过
                    listTextNum.Add(item);
                }
                catch (Exception)
                {
                }
            }
            // Removing the title keeps the later column searches from picking it.
            listText.Remove(textTile);
            double xNum1 = 0;
            double xNum2 = 0;
            double ymin = 0;
            double ymax = 0;

            // Vertical span shared by all columns: from just under the '序号' header down to 2 below
            // the last number. At least one numeric cell is needed, because Last() throws on an
            // empty list.
            ymin = textNum.Bounds.Value.MinPoint.Y - 1;
            ymax = listTextNum.Last().Bounds.Value.MinPoint.Y - 2;
            //搜寻名称列
            Point3d p1 = textNum.Bounds.Value.MinPoint;
            Point3d p2 = textNum.Bounds.Value.MaxPoint;

            // The width of the '序号' header is the unit for each column's search distance: 20
            // widths for '项目', 5 for '单位' and 10 for '指标'.
            double dis = p2.X - p1.X;

            DBText textName = GetNearTextByName(textTile, listText, "项目", false);
            if (textName == null)
            {
                return;
            }

            List<DBText> listTextName = new List<DBText>();
            // xNum1 and xNum2 are overwritten for each column before its CollectTextInRange call,
            // so each column read must keep its own GetLeftRightRange call directly before it.
            if (!CommonDeal.GetLeftRightRange(listAllLine2, textName, ref xNum1, ref xNum2, dis * 20))
                return;

            CommonDeal.CollectTextInRange(xNum1, xNum2, ymin, ymax, listText, listTextName);

            //搜寻单位列
            DBText textDanwei = CommonDeal.GetNearTextByPoint(textTile.Position, listText, "单位", -1, false, -1, true);
            if (textDanwei == null)
            {
                return;
            }

            List<DBText> listTextDanwei = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listAllLine2, textDanwei, ref xNum1, ref xNum2, dis * 5))
                return;
            CommonDeal.CollectTextInRange(xNum1, xNum2, ymin, ymax, listText, listTextDanwei);

            //搜寻指标列
            DBText textZhibiao = CommonDeal.GetNearTextByPoint(textTile.Position, listText, "指标", -1, false, -1, true);
            if (textZhibiao == null)
            {
                return;
            }
            List<DBText> listTextZhibiao = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listAllLine2, textZhibiao, ref xNum1, ref xNum2, dis * 10))
                return;

            CommonDeal.CollectTextInRange(xNum1, xNum2, ymin, ymax, listText, listTextZhibiao);

            List<double> listX = new List<double>();         //记录原始的X坐标位置
            List<double> listY = new List<double>();         //记录原始的Y坐标位置
            foreach (var item in listTextNum)
            {
                p1 = item.Bounds.Value.MinPoint;
                p2 = item.Bounds.Value.MaxPoint;
                double lh1 = p2.Y - p1.Y;
                // The row band is the number's bounds widened by 20% of its height in each
                // direction. Example: bounds from Y 100 to 103 give a band from 99.4 to 103.6.
                double ymin1 = p1.Y - lh1 * 0.2;
                double ymax2 = p2.Y + lh1 * 0.2;

                Point3d point;
                point = new Point3d();
                // point receives a position from the item cell, which is used later for the
                // table's bounding box.
                String strItem = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextName, ref point);

                String strUnit = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextDanwei);

                // An area row whose unit contains '2' or 'm' is normalized to "m2".
                if (strUnit.Contains("2") || strUnit.Contains("m"))
                {
                    if (strItem.Contains("面积"))
                        strUnit = "m2";
                }
                // %%% is the AutoCAD text control code for a percent sign.
                if (strUnit.Contains("%%%"))
                {
                    strUnit = "%";
                }
                String strValue = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextZhibiao);
                // State is "1" only when an item name was found for the row.
                listTechnologylInfo.Add(new CNamesInfo()
                {
                    index = "" + (listTechnologylInfo.Count + 1),
                    name1 = strItem,
                    name2 = strUnit,
                    name3 = strValue,
                    State = strItem != "" ? "1" : "0",
                });
                listX.Add(item.Position.X);
                listX.Add(point.X);
                listY.Add(item.Position.Y);
                listY.Add(point.Y);
            }

            // X and Y are sorted separately, so the corners form the bounding box of all number
            // and item positions, not of any single point. Example: X values 10 and 40 with Y
            // values 90 and 100 give corners (10,90) and (40,100).
            listX.Sort();
            listY.Sort();
            if (listX.Count > 0 && listY.Count > 0)
            {
                Point3d ptld = new Point3d(listX.First(), listY.First(), 0);
                Point3d ptru = new Point3d(listX.Last(), listY.Last(), 0);

                // Every row in the list, including rows added before this pass, receives the same
                // two corners.
                foreach (CNamesInfo item in listTechnologylInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(ptld);
                    item.ptRightUp = MathKit.Trans2XYZPoint(ptru);
                }
            }
        }

        //线路附属控制点表 布局搜集
        public void GetPostionInfo()
        {
            // Table titles are read from the first layer, and all table content from the second.
            string strCompareLayer = "200比例";
            string strBorderLayer = "00附属报规坐标";

            string layoutName = LayoutManager.Current.CurrentLayout;

            // Without a viewport, the layout name passed to CommonDeal is empty.
            if (m_vp == null)
                layoutName = "";
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(strCompareLayer, layoutName);
            List<DBText> textPositionList = CommonDeal.GetTextCommonByWindow(strBorderLayer, layoutName);

            List<MText> listMTextPositionY = CommonDeal.GetMText(strBorderLayer);    //文字说明的Y坐标
            // The MText descriptions are ordered top to bottom, so the first remaining one names
            // the next point group.
            listMTextPositionY.Sort((MText x, MText y) => -x.Location.Y.CompareTo(y.Location.Y));

            List<XDBBoundLine> listAllLine2 = new List<XDBBoundLine>();

            List<Line> listLine = CommonDeal.GetLineCommonByWindow(strBorderLayer, layoutName);
            List<Polyline> listPline = CommonDeal.GetPlines(true, strBorderLayer, layoutName);

            List<XDBBoundLine> l1 = new List<XDBBoundLine>();
            List<XDBBoundLine> l2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, l1);
            CommonDeal.TransPLine2XDBBoundLine(listPline, l2, true);

            foreach (var item in l1)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listAllLine2.Add(item);
                }
            }

            foreach (var item in l2)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listAllLine2.Add(item);
                }
            }

            int num = 1;
            foreach (var item in listText)
            {
                // Only the three control-point table titles start a table read. All other texts on
                // the title layer are skipped.
                if (item.TextString != "地下附属建筑控制点坐标表" && item.TextString != "地上附属建筑控制点坐标表" && item.TextString != "地面永久占地范围控制点坐标表")
                    continue;
                //查找名字

                DBText textName = GetNearTextByName(item, textPositionList, "名称", false);
                if (textName == null)
                {
                    continue;
                }

                //搜寻左右边界
                DBText textX = GetNearTextByName(item, textPositionList, "序号", false);
                if (textX == null)
                {
                    continue;
                }

                Point3d p1 = textX.Bounds.Value.MinPoint;
                Point3d p2 = textX.Bounds.Value.MaxPoint;
                // Ten widths of the '序号' header are the search distance for every column range of
                // this table.
                double lh1 = p2.X - p1.X;
                lh1 *= 10.0;

                //搜寻点序号
                List<DBText> listTextNum = GetInteractText(textX, textPositionList);
                if (listTextNum == null || listTextNum.Count == 0)
                {
                    continue;
                }

                // Numbers are sorted top to bottom.
                listTextNum.Sort((DBText x, DBText y) => -x.Position.Y.CompareTo(y.Position.Y));

                //找出点的搜集范围
                double xNum1 = 0;
                double xNum2 = 0;
                // Rows run from just under the header down to 1 below the lowest number.
                double ymin = textX.Bounds.Value.MinPoint.Y - 0.5;
                double ymax = listTextNum.Last().Position.Y - 1;

                if (!CommonDeal.GetLeftRightRange(listAllLine2, textName, ref xNum1, ref xNum2, lh1))
                    continue;

                List<MText> listTextInfo = new List<MText>();    //记录上边文本说明
                // Collects the MText descriptions that lie in the '名称' column's range and the
                // rows' Y span.
                CommonDeal.CollectMTextInRange(xNum1, xNum2, ymin, ymax, listMTextPositionY, listTextInfo);

                //搜寻X坐标列
                DBText textPointX = GetNearTextByName(item, textPositionList, "X坐标", false);
                if (textPointX == null)
                {
                    continue;
                }

                List<DBText> listTextPointX = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listAllLine2, textPointX, ref xNum1, ref xNum2, lh1))
                    continue;
                CommonDeal.CollectTextInRange(xNum1, xNum2, ymin, ymax, textPositionList, listTextPointX);

                //搜寻Y坐标列
                DBText textPointY = GetNearTextByName(item, textPositionList, "Y坐标", false);
                if (textPointY == null)
                {
                    continue;
                }

                List<DBText> listTextPointY = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listAllLine2, textPointY, ref xNum1, ref xNum2, lh1))
                    continue;
                CommonDeal.CollectTextInRange(xNum1, xNum2, ymin, ymax, textPositionList, listTextPointY);

                // The X and Y columns must hold the same number of cells, otherwise the whole
                // table is skipped.
                if (listTextPointX.Count != listTextPointY.Count)
                {
                    continue;
                }

                int iLast = -1;
                List<double> pointList = new List<double>();
                List<int> iPtCount = new List<int>();

                // A repeated '序号' inside the number column separates one point group from the
                // next. iPtCount records each separator's index, and pointList its Y.
                for (int iItem = 0; iItem < listTextNum.Count; iItem++)
                {
                    if (listTextNum[iItem].TextString.Contains("序号"))
                    {
                        iLast = iItem;
                        iPtCount.Add(iItem);
                        pointList.Add(listTextNum[iItem].Position.Y);
                    }
                }

                //如果有“序号”两个字，就不读序号上一个文本，而是从“序号”之后的文本读起来
                if (iLast > 0)
                {
                    // Example: rows 1, 2, 3, 序号, 1, 2 give a separator at index 3. The first group
                    // takes rows 0 to 2, and the code after this loop takes rows 4 to 5. iCo is
                    // the first row of the current group.
                    int iCo = 0;
                    string textNoteCurrent = "";

                    for (int iPCi = 0; iPCi < iPtCount.Count; iPCi++)
                    {
                        double pointYCurrent = pointList[iPCi];
                        int iPtRange = iPtCount[iPCi];//这个点的范围

                        // A group is named by the next unused MText description, or by the running
                        // number num when none is left. The description is trimmed and loses its
                        // \P paragraph codes.
                        textNoteCurrent = num.ToString();
                        if (listTextInfo != null && listTextInfo.Count > 0)
                        {
                            textNoteCurrent = listTextInfo.First().Contents;
                            textNoteCurrent = textNoteCurrent.Trim();
                            textNoteCurrent = textNoteCurrent.Replace(@"\P", "");

                            listTextInfo.RemoveAt(0);
                        }

                        for (int iPt = iCo; iPt < iPtRange; iPt++)
                        {
                            if (iPt >= listTextNum.Count)
                                break;

                            DBText textPositionNum = listTextNum[iPt];
                            p1 = textPositionNum.Bounds.Value.MinPoint;
                            p2 = textPositionNum.Bounds.Value.MaxPoint;
                            lh1 = p2.Y - p1.Y;

                            // The row band is the number's bounds widened by 80% of its height in
                            // each direction, wider than the 20% band used for the parameter
                            // table.
                            double ymin1 = p1.Y - lh1 * 0.8;
                            double ymax2 = p2.Y + lh1 * 0.8;

                            String strPointX = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextPointX);
                            String strPointY = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextPointY);
                            Point3d location = new Point3d();

                            // Unparsable coordinates leave location at the origin, but the row is
                            // still added with the raw strings.
                            try
                            {
                                var ptNow = new Point3d(Convert.ToDouble(strPointX), Convert.ToDouble(strPointY), 0);

                                // Model coordinates are mapped into the layout through m_vp.
                                location = CommonDeal.TransToLayout_3d(m_vp, ptNow);
                            }
                            catch (Exception)
                            {
                                lh1 = 0;
                            }

                            listBoundaryInfo.Add(new CPointInfo()
                            {
                                Num = "" + (listBoundaryInfo.Count + 1),
                                Name = textNoteCurrent,
                                XPos = strPointX,
                                YPos = strPointY,
                                location = MathKit.Trans2XYZPoint(location),
                            });

                        }
                        num++;

                        // Starts the next group one row after the separator, so the separator row
                        // itself is never read as a point.
                        iCo = iPtRange + 1;

                    }

                    //剩下的点都属于下一个多边形
                    textNoteCurrent = num.ToString();
                    if (listTextInfo != null && listTextInfo.Count > 0)
                    {
                        textNoteCurrent = listTextInfo.First().Contents;
                        textNoteCurrent = textNoteCurrent.Trim();
                        textNoteCurrent = textNoteCurrent.Replace(@"\P", "");

                        listTextInfo.RemoveAt(0);
                    }

                    for (int iPt = iCo; iPt < listTextNum.Count; iPt++)
                    {
                        if (iPt >= listTextNum.Count)
                            break;

                        DBText textPositionNum = listTextNum[iPt];
                        p1 = textPositionNum.Bounds.Value.MinPoint;
                        p2 = textPositionNum.Bounds.Value.MaxPoint;
                        lh1 = p2.Y - p1.Y;

                        double ymin1 = p1.Y - lh1 * 0.8;
                        double ymax2 = p2.Y + lh1 * 0.8;

                        String strPointX = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextPointX);
                        String strPointY = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextPointY);
                        Point3d location = new Point3d();

                        try
                        {
                            var ptNow = new Point3d(Convert.ToDouble(strPointX), Convert.ToDouble(strPointY), 0);
                            location = CommonDeal.TransToLayout_3d(m_vp, ptNow);
                        }
                        catch (Exception)
                        {
                            lh1 = 0;
                        }

                        listBoundaryInfo.Add(new CPointInfo()
                        {
                            Num = "" + (listBoundaryInfo.Count + 1),
                            Name = textNoteCurrent,
                            XPos = strPointX,
                            YPos = strPointY,
                            location = MathKit.Trans2XYZPoint(location),
                        });

                    }
                    num++;
                }
                else
                {
                    // With no separator after the first row, all numbered rows form a single
                    // group, named the same way as the groups above.
                    string textNote = num.ToString();

                    if (listTextInfo != null && listTextInfo.Count > 0)
                    {
                        textNote = listTextInfo.First().Contents;
                        textNote = textNote.Trim();
                        textNote = textNote.Replace(@"\P", "");

                        listTextInfo.RemoveAt(0);
                    }

                    for (int iPt = 0; iPt < listTextNum.Count; iPt++)
                    {
                        if (iPt >= listTextNum.Count)
                            break;

                        DBText textPositionNum = listTextNum[iPt];
                        p1 = textPositionNum.Bounds.Value.MinPoint;
                        p2 = textPositionNum.Bounds.Value.MaxPoint;
                        lh1 = p2.Y - p1.Y;

                        double ymin1 = p1.Y - lh1 * 0.8;
                        double ymax2 = p2.Y + lh1 * 0.8;

                        String strPointX = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextPointX);
                        String strPointY = CommonDeal.Collect_CellInfo(ymin1, ymax2, listTextPointY);
                        Point3d location = new Point3d();

                        try
                        {
                            var ptNow = new Point3d(Convert.ToDouble(strPointX), Convert.ToDouble(strPointY), 0);
                            location = CommonDeal.TransToLayout_3d(m_vp, ptNow);
                        }
                        catch (Exception)
                        {
                            lh1 = 0;
                        }

                        listBoundaryInfo.Add(new CPointInfo()
                        {
                            Name = textNote,
                            Num = "" + (listBoundaryInfo.Count + 1),
                            XPos = strPointX,
                            YPos = strPointY,
                            location = MathKit.Trans2XYZPoint(location),
                        });
                    }
                    // num counts groups across all tables read in this call, so fallback names
                    // keep increasing.
                    num++;
                }
            }
        }


        /// <summary>
        /// 搜寻序号，返回一个集合
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight = 0)
        {
            Point3d p1 = textNum.Bounds.Value.MinPoint;
            Point3d p2 = textNum.Bounds.Value.MaxPoint;

            // The step size is 1.2 times the header's height.
            double hei = (p2.Y - p1.Y) * 1.2;
            // p1 becomes the top-left and p2 the bottom-right corner of the header box, widened by
            // dblLeft and dblRight. Their diagonal is the probe.
            p2 = new Point3d(p2.X + dblRight, p1.Y, 0);
            p1 = new Point3d(p1.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);

            var bot = MathKit.GetMidPoint3d(p1, p2);
            List<DBText> listTextNum = new List<DBText>();
            int index = 0;
            // Each step moves the probe down one band and takes at most one text that meets it.
            // index counts steps since the last hit, so four empty bands in a row end the scan, as
            // does the 9999-step cap. Example: a header height of 2.5 gives 3-unit steps, so 12
            // units with no hit end the column.
            for (int i = 1; i < 10000; i++)
            {
                p1 -= Vector3d.YAxis * hei;
                p2 -= Vector3d.YAxis * hei;

                var ln1 = CurveModelTransHelper.trans2XDBLine(p1, p2);
                index++;
                int count = 0;
                foreach (var item in listTextPos)
                {
                    // The header itself is never a candidate.
                    if (textNum.Handle == item.Handle)
                    {
                        continue;
                    }

                    Point3d p3 = item.Bounds.Value.MinPoint;
                    Point3d p4 = item.Bounds.Value.MaxPoint;
                    p3 = new Point3d(p3.X, p3.Y, 0);
                    p4 = new Point3d(p4.X, p4.Y, 0);

                    // A candidate is represented by the diagonal of its bounds, from lower-left to
                    // upper-right.
                    var ln2 = CurveModelTransHelper.trans2XDBLine(p3, p4);

                    XDBXYZ xYZ = new XDBXYZ();
                    // A hit is either the two diagonals crossing or, failing that, the candidate's
                    // diagonal crossing the bottom edge of the probe box.
                    bool ret = CGeo.linelineInterPoint(ln1, ln2, xYZ);
                    if (ret)
                    {
                        var s = listTextNum.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (s == null)
                        {
                            listTextNum.Add(item);
                            count++;
                            index = 0;
                            // Found texts are removed from the caller's list so later steps and
                            // later callers skip them. The break right after keeps the foreach
                            // from continuing over the changed list.
                            listTextPos.RemoveAll(t => t.Handle == item.Handle);
                            break;
                        }
                    }
                    else
                    {
                        var sp1 = new Point3d(p1.X, p2.Y, 0);
                        var sp2 = new Point3d(p2.X, p2.Y, 0);
                        var ln3 = CurveModelTransHelper.trans2XDBLine(sp1, sp2);
                        ret = CGeo.linelineInterPoint(ln3, ln2, xYZ);
                        if (ret)
                        {
                            var s = listTextNum.Where(x => x.Handle == item.Handle).FirstOrDefault();
                            if (s == null)
                            {
                                listTextNum.Add(item);
                                count++;
                                index = 0;
                                listTextPos.RemoveAll(t => t.Handle == item.Handle);
                                break;
                            }
                        }
                    }
                }
                if (count == 0 && index == 4)
                {
                    break;
                }
            }
            // The list is in discovery order, top to bottom.
            return listTextNum;
        }

        //带一个文字过滤
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnDelete = false)
        {
            Point3d pPt = textTile.Position;
            var p1 = textTile.Bounds.Value.MinPoint;
            var p2 = textTile.Bounds.Value.MaxPoint;
            // The reference point is the centre of the title's bounds, not its insertion point.
            pPt = MathKit.GetMidPoint3d(p1, p2);

            int iTextPosition = 0;
            double dis = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string strName = listTextPos[i].TextString;
                strName = strName.Trim();
                strName = strName.Replace(" ", "");
                // Matching is by substring after trimming and removing spaces, so "序 号" matches
                // "序号".
                if (!strName.Contains(sTextName))
                    continue;
                // Texts whose insertion point is above the title's bottom edge are ignored, so
                // only texts under the title can be chosen.
                if (listTextPos[i].Position.Y > p1.Y)
                {
                    continue;
                }
                double text = listTextPos[i].Position.DistanceTo(pPt);
                if (text < dis)
                {
                    dis = text;
                    iTextPosition = i;
                }
            }

            // A distance still above 999999 means no match was found. A match farther away than
            // that is also treated as none.
            if (dis > 999999) return null;

            DBText textName = listTextPos[iTextPosition];
            // Removal is optional, and the callers in this class pass false.
            if (blnDelete)
                listTextPos.RemoveAt(iTextPosition);
            return textName;
        }

        private void GetRedLineInfo()
        {
            List<Polyline> polylinesAll = new List<Polyline>();
            // Paper-space layouts read the polylines from model space and need m_vp to map them.
            // Model layouts read them directly.
            if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
            {
                polylinesAll = CommonDeal.GetPlines(false, "规划审查_永久占地", "MODEL");

                if (polylinesAll.Count > 0 && m_vp == null)
                {
                    var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    doc.Editor.WriteMessage("在布局空间中，无法搜集用地信息，因为没有框选到视口，导致无法计算坐标点\n");
                    return;
                }

                // The polylines are narrowed by CommonDeal.GetPolylineByVPortWindow using m_vp.
                polylinesAll = CommonDeal.GetPolylineByVPortWindow(polylinesAll, m_vp);
            }
            else
            {
                polylinesAll = CommonDeal.GetPlines(true, "规划审查_永久占地", "MODEL");
            }

            // en-US with "f1" writes one decimal with a dot whatever the system culture; for
            // example 123.456 becomes "123.5".
            System.Globalization.CultureInfo combineDomainCultureInfo = new System.Globalization.CultureInfo("en-US");

            int totaNum = 0;
            // Each polyline becomes one group "分组N", with N counting from 1.
            foreach (var item in polylinesAll)
            {
                totaNum++;
                for (int iItem = 0, iCount = item.NumberOfVertices; iItem < iCount; iItem++)
                {
                    Point2d xDBXYZ = item.GetPoint2dAt(iItem);

                    //一个点 解算出来的比例关系
                    Point2d ptxYBtran2 = CommonDeal.TransMovePointbyViewPort_2d(m_vp, xDBXYZ);

                    // XPos and YPos keep the raw vertex coordinates, while location holds the
                    // point mapped through m_vp.
                    listBoundaryInfo.Add(new CPointInfo()
                    {
                        Num = "" + (listBoundaryInfo.Count + 1),
                        Name = "分组" + totaNum.ToString(),
                        XPos = xDBXYZ.X.ToString("f1", combineDomainCultureInfo),
                        YPos = xDBXYZ.Y.ToString("f1", combineDomainCultureInfo),
                        location = MathKit.Trans2XYZPoint(ptxYBtran2),
                    });

                    var segType = item.GetSegmentType(iItem);
                    // An arc segment also adds its midpoint as an extra point right after its
                    // start vertex.
                    if (segType == SegmentType.Arc)
                    {
                        var arc = item.GetArcSegment2dAt(iItem);

                        //取出当前点的坐标
                        var startPt = item.GetPoint2dAt(iItem);
                        // The modulo wraps the closing segment's end to vertex 0. With 4 vertices,
                        // segment 3 ends at vertex 0.
                        var enddPt = item.GetPoint2dAt((iItem + 1) % iCount);

                        var midPt = CommonDeal.CalculatePolylineArcMidpoint(arc, startPt, enddPt);
                        ptxYBtran2 = CommonDeal.TransMovePointbyViewPort_2d(m_vp, midPt);
                        listBoundaryInfo.Add(new CPointInfo()
                        {
                            Num = "" + (listBoundaryInfo.Count + 1),
                            Name = "分组" + totaNum.ToString(),
                            XPos = (midPt).X.ToString("f1", combineDomainCultureInfo),
                            YPos = (midPt).Y.ToString("f1", combineDomainCultureInfo),
                            location = MathKit.Trans2XYZPoint(ptxYBtran2),
                        });
                    }
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden while CommonDeal.GetEntityByWindow runs and shown again
            // whatever it returns. If it returns false, the lists stay cleared and both statuses
            // stay at "未提取".
            this.Hide();
            ClearData();
            System.Windows.Media.Color color = System.Windows.Media.Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(color);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(color);

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }
            else
                this.Show();


            // m_vp is refreshed only for paper-space layouts. In a model layout it keeps any
            // earlier value.
            if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
            {
                m_vp = CommonDeal.GetViewPort(db);
            }

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Both collectors share one try block, so an exception in Collect_Grid1Info also
                // skips GetRedLineInfo. The message goes to the command line, and the transaction
                // is still committed.
                try
                {
                    //  判断布局名，如果布局名中有Model字眼，那么在模型空间出图，如果没有，那么在布局空间出图，比例按1:1取模型空间的坐标

                    Collect_Grid1Info();


                    GetRedLineInfo();

                }
                catch (System.Exception ex)
                {
                    doc.Editor.WriteMessage("\n捕捉到异常：");
                    doc.Editor.WriteMessage(ex.Message);
                }

                trans.Commit();
            }

            // Each status turns green only when its list received rows. A list left empty keeps
            // its red text.
            color = System.Windows.Media.Color.FromRgb(0, 255, 0);
            if (listTechnologylInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color);
            }
            if (listBoundaryInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color);
            }
        }


        private void Button_output(object sender, RoutedEventArgs e)
        {
            // The project name goes into the static field, and an empty box stops the export with
            // a warning.
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                // A fresh TotalData replaces any earlier one before InitDataInfo_ManyStation fills
                // it. The project name is set afterwards.
                OutputBdbManager.m_totalData = new TotalData();
                OutputBdbManager.InitDataInfo_ManyStation();
                TotalData pData = OutputBdbManager.m_totalData;
                OutputBdbManager.m_totalData.sProjectName = sProjectName;

                // ShowDialog blocks until the check window closes. Export runs only when that
                // window's IsExport is true.
                SelfCheck_ManyRailway winSelfCheck_ManyRailway = SelfCheck_ManyRailway.GetInstance(pData, true);
                winSelfCheck_ManyRailway.WindowState = WindowState.Normal;
                winSelfCheck_ManyRailway.ShowDialog();

                if (winSelfCheck_ManyRailway.IsExport)
                    OutputBdbManager.exportbdbByType(BdbProfessionType.e_RailwayManyStation, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
    }
}
