/*
 * Reads tabular data and boundary polylines from an AutoCAD drawing into static observable
 * collections that the window's grids display, and passes them on to a check dialog and export.
 * Button_Click hides the form while the user window-selects, takes the paper-space viewport when
 * not in model space, and then runs Collect_Grid1Info and GetRedLineInfo inside one transaction.
 * Table reading follows one pattern: find a title text, then the nearest header text below it,
 * then the column entries stepping downward. Each column's x-range comes from horizontal lines,
 * and each row's cell is read in a y band around its key text. m_vp links selection to coordinate
 * conversion, because GetPostionInfo and GetRedLineInfo both map points through the viewport
 * chosen at click time.
 */
namespace MeldaVel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;
    using Autodesk.AutoCAD.Runtime;
    using GeolibAdapter;
    using MeldaVel.interactive.input;

    public partial class FormManyAttatch : Window
    {

        #region 定义公共变量
        /// <summary>
        /// 项目名称
        /// </summary>
        public static string sProjectName;
        /// <summary>
        /// 技术经济指标表，对所有相关信息进行收集
        /// </summary>
        public static ObservableCollection<CNamesInfo> listTechnologylInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// 主要房屋信息表
        /// </summary>
        public static ObservableCollection<CNamesInfo> listCarHouseInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// 控制点坐标
        /// </summary>
        public static ObservableCollection<CPointInfo> listBoundaryInfo = new ObservableCollection<CPointInfo>();
        /// <summary>
        /// 设计依据收集
        /// </summary>
        public static ObservableCollection<CCoutInfo> listFactory_DesignInfo = new ObservableCollection<CCoutInfo>();
        //重置数据
        private void ClearData()
        {
            // Only these three lists are reset; listFactory_DesignInfo keeps its entries, so its
            // index numbering continues from whatever it already holds.
            listTechnologylInfo.Clear();
            listCarHouseInfo.Clear();
            listBoundaryInfo.Clear();
        }
        /// <summary>
        /// Set by Button_Click only when the current layout is not model space, so in model space
        /// it keeps any value from an earlier click. GetPostionInfo and GetRedLineInfo pass it to
        /// the CommonDeal point transforms, and both change behaviour when it is null.
        /// </summary>
        private Viewport m_vp = null; //选中的视口代表的范围
        #endregion

        #region 构造和析构部分
        /// <summary>
        /// The data lists are static, so every instance of the form shares them, and constructing a
        /// new form empties the data collected by a previous one.
        /// </summary>
        public FormManyAttatch()
        {
            InitializeComponent();
            // The grids bind to the ObservableCollection instances themselves, so rows added later
            // by the collectors appear without rebinding; replacing a list object instead of
            // clearing it would break this link.
            Grid1.DataContext = listTechnologylInfo;
            Grid3.DataContext = listBoundaryInfo;
            projectName.Text = "";
            ClearData();
            // Escape closes the window through the KeyDown handler, which in turn raises
            // Window_Closed.
            this.KeyDown += new System.Windows.Input.KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);
        }
        private void MainWindow_Resize(object sender, System.EventArgs e)
        {
            // The stacks follow the window width, but a maximized window reports its restore
            // width, so in that state a fixed width of 1940 is used instead.
            stack1.Width = this.Width;
            stack3.Width = this.Width;
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack3.Width = 1940;
            }
        }
        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Needs an active document; with none open, doc is null and the next call throws.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Queues the string on the active document's command line with activation and echo
            // turned on. Because it is queued rather than run immediately, it executes after the
            // window has finished closing.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
        //按下escape键，窗体关闭
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Escape is handled; other keys pass through to the window's controls.
            bool isEsc = (e.Key == System.Windows.Input.Key.Escape);
            if (isEsc)
            {
                if (this != null)
                    this.Close();
            }
        }
        #endregion
        #region 第一个表格处理部分


        /// <summary>
        /// 获取最高楼，输出序号和高度
        /// </summary>
        /// <param name="strTable">查找表格文字</param>
        /// <param name="strListContent">要查找的第二级文字</param>
        /// <param name="sTextLayer">文字图层</param>
        /// <param name="sPLineLayer">多段线线图层</param>
        /// <returns></returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // listNumber is filled from the column labelled "名称" and listHeight_Number from any
            // other label, so strListContent is expected to hold "名称" plus one height label. If a
            // label appears twice, the later pass overwrites the earlier list.
            List<string> listNumber = new List<string>();  //序列号集合
            List<string> listHeight_Number = new List<string>(); //高度集合  
            foreach (var itemContent in strListContent)
            {
                // Finds the nearest text equal to itemContent relative to the table title text;
                // labels with no match are skipped, leaving their list empty.
                DBText pText = GetTargerText(sTextLayer, strTable, itemContent); //从理论上来说，在所有文字中是唯一的
                if (pText == null) continue;
                //找到最靠近此文字的左右垂直边界
                List<Curve> listVertical = GetNearrestLine(sPLineLayer, pText, 1);
                //找到最靠近此文字的上下水平边界
                List<Curve> listHorizal = GetNearrestLine(sPLineLayer, pText, 2);
                //下面要设计一个矩形，把这四个边界进行交互计算，获取矩形框
                //获取交点
                Point3d ptLeftUp = listVertical[1].GetClosestPointTo(listHorizal[0].StartPoint, false);
                // Each of the four curves must exist: a null entry from GetNearrestLine throws
                // here. The window polygon's first two corners are points on the second type-1
                // curve nearest the start points of the two type-2 curves, and its last two are
                // those type-2 curves' end points, ordered so the edges do not cross.
                Point3d ptRightUp = listVertical[1].GetClosestPointTo(listHorizal[1].StartPoint, false);
                //构建交互点集合
                Point3dCollection ptsCrossing =
                  new Point3dCollection(new Point3d[] { ptLeftUp, ptRightUp, listHorizal[1].EndPoint, listHorizal[0].EndPoint });
                //获取交互点坐标范围的数据
                if (itemContent == "名称")
                    listNumber = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    listHeight_Number = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
            }
            //排序高度集合
            List<string> listHeightSorted = new List<string>(listHeight_Number);
            // No heights means nothing to compare, so an empty list is returned rather than
            // indexing into an empty sort result.
            if (listHeightSorted.Count == 0) return new List<string>();
            // The comparator is b before a, so heights sort descending and the largest value lands
            // at index 0. For example, ["12.5","30","8"] becomes ["30","12.5","8"].
            listHeightSorted.Sort((a, b) => MathKit.ToDoubleOrMin(b).CompareTo(MathKit.ToDoubleOrMin(a)));
            //获取最大的高度数据
            int iIndex = listHeight_Number.IndexOf(listHeightSorted[0]);
            // IndexOf finds the first occurrence of the largest height string in the unsorted
            // column, which gives the row number. Continuing the example, "30" is at index 1, so
            // the result is [listNumber[1], "30"]. The name column must have at least that many
            // entries or this throws.
            List<string> strLongHeight = new List<string>() { listNumber[iIndex], listHeight_Number[iIndex] };
            return strLongHeight;
        }
        /// <summary>
        /// 获取建筑面积数值
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strContent"></param>
        /// <param name="sTextLayer"></param>
        /// <param name="sPLineLayer"></param>
        /// <returns></returns>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Returns an empty string when either the table title or the label text is missing,
            // before any geometry is read.
            DBText pText = GetTargerText(sTextLayer, strTable, strContent); //从理论上来说，在所有文字中是唯一的
            if (pText == null) return "";
            //找到最靠近此文字的上下水平边界
            List<Curve> listHorizal = GetNearrestLine(sPLineLayer, pText, 1);
            //构建交互点集合
            Point3dCollection ptsCrossing =
              new Point3dCollection(new Point3d[] { listHorizal[0].StartPoint, listHorizal[0].EndPoint, listHorizal[1].EndPoint, listHorizal[1].StartPoint });
            //获取交互点坐标范围的数据
            List<string> listHeight_Number = GetTextInEdge("PUB_TAB", ptsCrossing, "X");
            // The band is read left to right (sort "X"), so the value is the text immediately to
            // the right of the label. For example, ["建筑面积","1520.3","m2"] with label "建筑面积" gives
            // "1520.3".
            string strValue = GetNextString(listHeight_Number, strContent);
            return strValue;

        }
        
        /// <summary>
        /// 获取目标文字对应位置
        /// </summary>
        /// <param name="sTextLayer">文字图层</param>
        /// <param name="sOriginalText">原始文字</param>
        /// <param name="sTargerText">目标文字</param>
        /// <returns></returns>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Collects every text whose string equals the target label as a candidate. The one
            // equal to the table title becomes the anchor; if the title text appears several
            // times, the last one met in selection order wins.
            List<DBText> listDBText = new List<DBText>();
            DBText pOriginalText = null;
            DBText pTargerText = null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            #region 选择集过滤
            // The filter uses entity type only, so the whole drawing's TEXT entities are scanned
            // regardless of layer.
            TypedValue[] tvs = new TypedValue[]
               {
                    new TypedValue((int)DxfCode.Start, "TEXT")
               };
            SelectionFilter sf = new SelectionFilter(tvs);
            // A non-OK status (for example, no TEXT entities at all) leaves both lists empty, and
            // the method then returns null.
            PromptSelectionResult selRes = ed.SelectAll(sf);
            #endregion
            #region 创建选择集
            if (selRes.Status == PromptStatus.OK)
            {
                ObjectId[] idArray = selRes.Value.GetObjectIds();
                foreach (ObjectId id in idArray)
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    DBText pTextNumber = (DBText)obj;
                    // Comparison is exact and case-sensitive on the raw string, so leading or
                    // trailing spaces in the drawing prevent a match.
                    if (pTextNumber.TextString == sOriginalText)
                        pOriginalText = pTextNumber;
                    else if (pTextNumber.TextString == sTargerText)
                        listDBText.Add(pTextNumber);
                }
            }
            #endregion
            //如果为0，说明没有找到
            if (listDBText.Count == 0 || pOriginalText == null) return null;
            //假设在第一个范围内
            double dis = listDBText[0].Position.DistanceTo(pOriginalText.Position);
            //逐个计算，以获取最近的
            foreach (var item in listDBText)
            {
                // Uses <=, so among candidates at equal distance the one enumerated last is
                // returned. The loop starts with the first candidate's distance, which guarantees
                // at least one assignment.
                if (item.Position.DistanceTo(pOriginalText.Position) <= dis)
                {
                    pTargerText = item;
                    dis=item.Position.DistanceTo(pOriginalText.Position);
                }
            }
            return pTargerText;
        }

        /// <summary>
        /// 找到最近的两边线
        /// </summary>
        /// <param name="sPLineLayer"></param>
        /// <param name="pText"></param>
        /// <param name="iType">1：表示找左右边界，2 是找上下边界</param>
        /// <returns></returns>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            //寻找最近的垂直线，并且在线上拉出水平线
            Curve ptVerticalUp = null;
            // The result always has two slots: index 0 is the nearest curve on the higher side
            // (iType 1) or the right side (iType 2), and index 1 is the other side. A slot stays
            // null when no qualifying curve exists.
            Curve ptVerticalDown = null;
            #region MyRegion
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            #region MyRegion
            // Selects LWPOLYLINE or LINE entities that are on sPLineLayer; the nested and-groups
            // inside the or-group tie the layer test to each entity type.
            TypedValue[] tvs = new TypedValue[]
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
            SelectionFilter sf = new SelectionFilter(tvs);
            #endregion
            PromptSelectionResult selRes = ed.SelectAll(sf);
            #endregion
            #region 创建选择集
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (selRes.Status == PromptStatus.OK)
            {
                ObjectId[] idArray = selRes.Value.GetObjectIds();
                using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in idArray)
                    {
                        // Opened with openErased set to true, so erased entities can be returned;
                        // the cast to Curve relies on the filter admitting only line types.
                        Entity ent = (Entity)trans.GetObject(id, OpenMode.ForRead,true);
                        if (ent == null)
                        {
                            continue;
                        }
                        Curve pLine = (Curve)ent;
                        #region 选择集为垂直线
                        if (iType == 1)
                        {
                            // Type 1 keeps only curves whose X span covers the text's X, meaning
                            // curves passing above or below the text. Nearness is then measured on
                            // StartPoint.Y alone, so for a sloped curve the distance reflects its
                            // start point only.
                            if ((pLine.StartPoint.X < pText.Position.X) && (pLine.EndPoint.X < pText.Position.X) || (pLine.StartPoint.X > pText.Position.X) && (pLine.EndPoint.X > pText.Position.X)) continue;
                            //获取Y坐标大于文字的第一个数据
                            if (ptVerticalUp == null && pLine.StartPoint.Y >= pText.Position.Y) ptVerticalUp = pLine;
                            //获取Y坐标小于文字的第一个数据
                            if (ptVerticalDown == null && pLine.StartPoint.Y <= pText.Position.Y) ptVerticalDown = pLine;
                            //判断获取最近的一条
                            if (pLine.StartPoint.Y >= pText.Position.Y && (pLine.StartPoint.Y - pText.Position.Y) <= (ptVerticalUp.StartPoint.Y - pText.Position.Y))
                            {
                                // The first-found checks above guarantee the reference curve is
                                // non-null before its StartPoint is read here, because &&
                                // short-circuits when the candidate lies on the other side.
                                ptVerticalUp = pLine;
                            }
                            else if (pLine.StartPoint.Y <= pText.Position.Y && (pText.Position.Y - pLine.StartPoint.Y) <= (pText.Position.Y - ptVerticalDown.StartPoint.Y))
                            {
                                ptVerticalDown = pLine;
                            }
                        }
                        #endregion
                        #region 选择集为水平线
                        if (iType == 2)
                        {
                            // Type 2 mirrors type 1 on the other axis: it keeps curves whose Y
                            // span covers the text's Y, then takes the nearest start X on each
                            // side. The <= tests mean a later curve at equal distance replaces an
                            // earlier one.
                            if ((pLine.StartPoint.Y < pText.Position.Y) && (pLine.EndPoint.Y < pText.Position.Y) || (pLine.StartPoint.Y > pText.Position.Y) && (pLine.EndPoint.Y > pText.Position.Y)) continue;
                            //获取X坐标大于文字的第一个数据
                            if (ptVerticalUp == null && pLine.StartPoint.X >= pText.Position.X) ptVerticalUp = pLine;
                            //获取X坐标小于文字的第一个数据
                            if (ptVerticalDown == null && pLine.StartPoint.X <= pText.Position.X) ptVerticalDown = pLine;
                            //判断获取最近的一条
                            if (pLine.StartPoint.X >= pText.Position.X && (pLine.StartPoint.X - pText.Position.X) <= (ptVerticalUp.StartPoint.X - pText.Position.X))
                            {
                                ptVerticalUp = pLine;
                            }
                            else if (pLine.StartPoint.X <= pText.Position.X && (pText.Position.X - pLine.StartPoint.X) <= (pText.Position.X - ptVerticalDown.StartPoint.X))
                            {
                                ptVerticalDown = pLine;
                            }
                        }
                        #endregion
                    }
                }
            }
            #endregion
            // Callers index [0] and [1] directly, so they depend on this list always having
            // exactly two entries, even when they are null.
            return new List<Curve>() { ptVerticalUp, ptVerticalDown };
        }
        /// <summary>
        /// 获取范围内的文字
        /// </summary>
        /// <param name="sTextLayer">文字图层</param>
        /// <param name="strSortBy">是否排序</param>
        /// <param name="ptsCrossing">范围坐标</param>
        /// <returns></returns>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> listTextGet = new List<string>();
            List<DBText> listTextPos = new List<DBText>();
            #region MyRegion
            // Unlike GetTargerText, this filter also restricts by layer. Callers pass "PUB_TAB"
            // regardless of their own layer arguments.
            TypedValue[] tvs = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start, "TEXT"),
                    new TypedValue((int)DxfCode.LayerName, sTextLayer),                   
                };
            SelectionFilter sf = new SelectionFilter(tvs);
            #endregion
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // SelectWindowPolygon takes only entities lying entirely inside the polygon. It works
            // on what is visible in the current view, so text outside the visible area may be
            // missed.
            PromptSelectionResult selRes = ed.SelectWindowPolygon(ptsCrossing, sf);
            #region 创建选择集
            if (selRes.Status == PromptStatus.OK)
            {
                ObjectId[] idArray = selRes.Value.GetObjectIds();
                foreach (ObjectId id in idArray)
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    DBText pTextNumber = (DBText)obj;
                    listTextPos.Add(pTextNumber);
                }
            }
            #endregion
            #region 依据指定来进行排序，从上开始，从左开始
            if (strSortBy == "X")
            {
                // "X" sorts ascending by insertion X (left to right), and "Y" sorts descending by
                // Y (top to bottom). Any other value keeps the selection order.
                listTextPos.Sort((a, b) => { return a.Position.X.CompareTo(b.Position.X); });
            }
            else if (strSortBy == "Y")
            {
                listTextPos.Sort((a, b) => { return b.Position.Y.CompareTo(a.Position.Y); });
            }
            #endregion
            //得到所有数据
            foreach (var item in listTextPos)
            {
                listTextGet.Add(item.TextString);
            }

            return listTextGet;
        }
        /// <summary>
        /// 获得某个给定的字符下一个字符是什么
        /// </summary>
        /// <param name="listTextString"></param>
        /// <param name="strText"></param>
        /// <returns></returns>
        public string GetNextString(List<string> listTextString, string strText)
        {
            //找到项目中的下一个字符
            int iIndex = listTextString.IndexOf(strText);
            // The upper bound excludes the last element, which has no successor. A missing label
            // or a label in last position both yield an empty string.
            if (iIndex > -1 && iIndex < listTextString.Count - 1)
            {
                return listTextString[iIndex + 1];
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns "1" as soon as any checked field from name2 through name13 differs from the
        /// empty string, else "0". name1 is not part of the test, and a null field counts as filled
        /// because null != "".
        /// </summary>
        private string IsOk(ref CNamesInfo info)
        {
            string Number = "0";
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
            return Number;
        }
        #endregion

        #region 收集设计依据信息
        public void Collect_DesignInfo()
        {
            // "*" is passed as the layer pattern so texts on every layer of the current layout are
            // gathered.
            string textAndLayers = "*";
            List<DBText> listTexts = CommonDeal.GetTextCommonByWindow(textAndLayers, LayoutManager.Current.CurrentLayout);
            // The length test requires more than the four-character label itself, so the whole
            // string, label included, is stored as content.
            DBText text = listTexts.Find((DBText tt) => tt.TextString.Contains("建设规模") && tt.TextString.Length > 4);
            if (text != null)
            {
                string content = text.TextString;
                listFactory_DesignInfo.Add(new CCoutInfo
                {
                    index = listFactory_DesignInfo.Count + 1,
                    name = "建设规模",
                    content = content,
                    State = content != ""?"1":"0"
                });
            }
            // For the following items only the first matching text is used, even if several texts
            // contain the phrase.
            text = listTexts.Find((DBText tt) => tt.TextString.Contains("设计抗震设防烈度"));
            if (text != null)
            {
                string content = text.TextString;
                content = content.Trim();
                content = content.Replace("。", "");
                // Takes the text after the first "度" plus one more character. For example,
                // "设计抗震设防烈度：7度" has its first "度" at index 7, so Substring(9) gives "7度".
                int index = content.IndexOf("度");
                // Allows index == Length-2, where Substring(Length) yields "" and the row is added
                // with State "0". A "度" in first position (index 0) is rejected.
                if (index > 0 && index <= content.Length - 2)
                {
                    // The skipped character after the keyword is not checked, so a value written
                    // directly after the keyword loses its first character.
                    content = content.Substring(index + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo
                    {
                        index = listFactory_DesignInfo.Count + 1,
                        name = "设计抗震设防烈度",
                        content = content,
                        State = content != "" ? "1" : "0"
                    });
                }
            }
            text = listTexts.Find((DBText tt) => tt.TextString.Contains("使用年限"));
            if (text != null)
            {
                string content = text.TextString;
                content = content.Trim();
                content = content.Replace("。", "");
                int index = content.IndexOf("限");
                // The bound is Length-3 here, so at least one character remains after index+2 and
                // State is always "1" when the row is added. A keyword too near the end adds no
                // row.
                if (index > 0 && index <= content.Length - 3)
                {
                    content = content.Substring(index + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo
                    {
                        index = listFactory_DesignInfo.Count + 1,
                        name = "建构筑物设计使用年限",
                        content = content,
                        State = content != "" ? "1" : "0"
                    });
                }
            }
            text = listTexts.Find((DBText tt) => tt.TextString.Contains("安全等级"));
            if (text != null)
            {
                string content = text.TextString;
                content = content.Trim();
                content = content.Replace("。", "");
                int index = content.IndexOf("级");
                // Same extraction as for "限": the first "级" found, one separator character
                // skipped, and the rest kept as content.
                if (index > 0 && index <= content.Length - 3)
                {
                    content = content.Substring(index + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo
                    {
                        index = listFactory_DesignInfo.Count + 1,
                        name = "安全等级",
                        content = content,
                        State = content != "" ? "1" : "0"
                    });
                }
            }
        }
        #endregion
        #region 收集第一个表格的信息
        /// <summary>
        /// Reads the technical-indicator table into listTechnologylInfo. It exits silently at the
        /// first missing piece (title, headers, column range), so a partial table can leave zero
        /// rows without any message.
        /// </summary>
        public void Collect_Grid1Info()
        {
            string textAndLayers = "*";
            string strLayerCurr = LayoutManager.Current.CurrentLayout;

            List<DBText> listTexts = CommonDeal.GetTextCommonByWindow(textAndLayers, strLayerCurr);
            // The title is removed from the working list so it cannot later be matched as a header
            // or a cell value.
            DBText text = listTexts.Find((DBText s) => { return s.TextString.Contains("主要技术参数指标"); });
            if (text == null) return;

            listTexts.Remove(text);
            //添加线信息
            List<XDBBoundLine> listLines = new List<XDBBoundLine>();
            List<Line> lines = CommonDeal.GetLineCommonByWindow(textAndLayers, strLayerCurr);
            List<Polyline> plines = CommonDeal.GetPlines(true, textAndLayers, strLayerCurr);

            List<XDBBoundLine> listLines1 = new List<XDBBoundLine>();
            List<XDBBoundLine> listLines2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(lines, listLines1, null);
            CommonDeal.TransPLine2XDBBoundLine(plines, listLines2, true, null);
            // Only horizontal lines are kept, because GetLeftRightRange uses them to find each
            // column's left and right limits around a header text.
            foreach (var itemline in listLines1)
            {
                if (MathKit.IsLineHorizal(itemline))
                {
                    listLines.Add(itemline);
                }
            }
            foreach (var itemline in listLines2)
            {
                if (MathKit.IsLineHorizal(itemline))
                {
                    listLines.Add(itemline);
                }
            }

            // Headers are looked up with this form's GetNearTextByName, which takes the matching
            // text below the title that is nearest its centre.
            DBText textNumTitile = GetNearTextByName(text, listTexts, "序号");
            if (textNumTitile == null) return;
            // The sequence-number entries under "序号" define the table's vertical extent. This
            // CommonDeal call may also take texts out of listTexts.
            List<DBText> listTextNum = CommonDeal.GetInteractText(textNumTitile, listTexts);
            if (listTextNum.Count == 0) return;

            //确定序号，项目、单位、指标三列的最大高度和最小高度
            double dbLeft = 0;
            double dbRight = 0;
            double dbMaxHight = 0;
            double dbMinHight = 0;
            // The data area starts 1 unit below the header's bottom and ends 2 units below the
            // last sequence entry's bottom. These are fixed drawing units, so they assume a
            // suitable text scale.
            dbMaxHight = textNumTitile.Bounds.Value.MinPoint.Y - 1;
            // Last() means the entry returned last, which is the lowest only if the collection
            // order is top to bottom.
            dbMinHight = listTextNum.Last().Bounds.Value.MinPoint.Y - 2;
            Point3d ltPos = textNumTitile.Bounds.Value.MinPoint;
            Point3d rbPos = textNumTitile.Bounds.Value.MaxPoint;
            // The header width serves as the scale for widening column searches: 20× for items, 5×
            // for units and 10× for indicators, because horizontal lines may not span the whole
            // table.
            double dbWith = rbPos.X - ltPos.X;
            DBText textItemTitle = GetNearTextByName(text, listTexts, "项目");
            if (textItemTitle == null) return;
            //水平线的左右边界
            List<DBText> textItems = new List<DBText>();
            //因为水平线并没有横穿表格，所以最好将左右两边的数据进行扩充，2th小数就是向左右各扩充
            if (!CommonDeal.GetLeftRightRange(listLines, textItemTitle, ref dbLeft, ref dbRight, dbWith * 20)) return;
            // dbLeft and dbRight are reused ref variables, overwritten for each column before its
            // text is collected.
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHight, dbMinHight, listTexts, textItems);
            List<DBText> textItems1 = new List<DBText>();
            // Rows containing "长" or "其中" are dropped, so they produce no record and do not count
            // toward the numbering.
            foreach (var item in textItems)
            {
                if (item.TextString.Contains("长") || item.TextString.Contains("其中"))
                {
                    continue;
                }
                textItems1.Add(item);

            }
            // The unit and indicator headers are found by point search from the title position
            // rather than by GetNearTextByName.
            DBText textDanWei = CommonDeal.GetNearTextByPoint(text.Position, listTexts, "单位", -1, false, -1, true);
            if (textDanWei == null) return;
            List<DBText> textDanWeis = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLines, textDanWei, ref dbLeft, ref dbRight, dbWith * 5)) return;
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHight, dbMinHight, listTexts, textDanWeis);
            DBText textZhibiao = CommonDeal.GetNearTextByPoint(text.Position, listTexts, "指标", -1, false, -1, true);
            if (textZhibiao == null) return;
            List<DBText> textZhibiaos = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLines, textZhibiao, ref dbLeft, ref dbRight, dbWith * 10)) return;
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHight, dbMinHight, listTexts, textZhibiaos);
            //获取文本位置范围
            List<double> listdbMandXAll = new List<double>();
            List<double> listdbMandYAll = new List<double>();

            // index tracks the position within textItems1 so the 主体外包 case can look at the next
            // item.
            int index = -1;
            foreach (DBText item in textItems1)
            {
                index++;
                ltPos = item.Bounds.Value.MinPoint;
                rbPos = item.Bounds.Value.MaxPoint;
                double dbHitht = rbPos.Y - ltPos.Y;
                // Builds the row's y band from its text box: dbMax lies 0.3 heights below the
                // bottom and dbMiy 0.2 heights above the top. For a text with bottom 100 and top
                // 103, the band is 99.1 to 103.6.
                double dbMax = ltPos.Y - dbHitht * 0.3;
                double dbMiy = rbPos.Y + dbHitht * 0.2;

                Point3d ointx = new Point3d();
                // units holds the sequence-number cell in the row band. ointx is filled by
                // reference with a position, which feeds the bounding box later.
                var units = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTextNum, ref ointx);
                //获取序号

                //一定包含名称
                var name1 = CommonDeal.Collect_CellInfo(dbMax, dbMiy, textItems1, ref ointx);
                // Sub-rows take their number from the row count. Example: with 3 rows present, 地上
                // gets "4.1" and is added; the count is then 4, so the next 地下 row gets "4.2", the
                // same parent number.
                if (name1 == "地上")
                {
                    units = (listTechnologylInfo.Count + 1) + ".1";
                }
                else if (name1 == "地下")
                {
                    units = (listTechnologylInfo.Count) + ".2";
                }
                else if (name1.Contains("主体外包"))
                {

                    // For 主体外包 the band's lower bound moves to just above the next item's top, so
                    // unit and indicator cells spanning several lines down to that row are
                    // included. The last item has no successor and keeps its band.
                    if (index < textItems1.Count - 1)
                    {
                        dbMax = textItems1[index + 1].Bounds.Value.MaxPoint.Y + 0.2 * dbHitht;
                    }
                }

                //不一定包含单位
                var dwName = CommonDeal.Collect_CellInfo(dbMax, dbMiy, textDanWeis);
                // Any unit containing "2" or "m" on an area, 地上 or 地下 row becomes "m2", which
                // normalises forms such as "m²" or "平方m".
                if (dwName.Contains("2") || dwName.Contains("m"))
                {
                    if (name1.Contains("面积") || name1.Contains("地上") || name1.Contains("地下")) dwName = "m2";
                }
                // "%%%" is AutoCAD's control code for a literal percent sign, so it is shown as
                // "%".
                if (dwName.Contains("%%%"))
                {
                    dwName = "%";
                }

                var zbName = CommonDeal.Collect_CellInfo(dbMax, dbMiy, textZhibiaos);
                // State is "1" whenever the item name is non-empty, whether or not a unit or value
                // was found.
                listTechnologylInfo.Add(new CNamesInfo { index = units, name1 = name1, name2 = dwName, name3 = zbName, State = name1 != "" ? "1" : "0" });
                listdbMandXAll.Add(item.Position.X);
                listdbMandXAll.Add(ointx.X);
                listdbMandYAll.Add(item.Position.Y);
                listdbMandYAll.Add(ointx.Y);
            }
            // Sorting each coordinate list separately gives min X/min Y and max X/max Y. These
            // form the corners of a box around all row texts and cell positions, not a box around
            // any single point.
            listdbMandXAll.Sort();
            listdbMandYAll.Sort();
            if (listdbMandXAll.Count > 0 && listdbMandYAll.Count > 0)
            {
                // Every record, including any already in the list, receives the same corner pair
                // as the table's extent.
                Point3d ptdbMandXMin = new Point3d(listdbMandXAll.First(), listdbMandYAll.First(), 0);
                Point3d ptdbMandYMax = new Point3d(listdbMandXAll.Last(), listdbMandYAll.Last(), 0);
                foreach (var item in listTechnologylInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(ptdbMandXMin);
                    item.ptRightUp = MathKit.Trans2XYZPoint(ptdbMandYMax);
                }
            }
        }

        //获取合计文本
        private bool GetHejiText(double dTextHeight,double dLeftX,double dRightX,double dYUp,double dYDown, List<DBText> listTextPos, ref DBText hejiTextInRange)
        {
            // The search runs from dYUp down to 3 text heights below dYDown, so a total row just
            // under the last numbered row is still found. The first text containing "合计" in
            // collection order wins.
            List<DBText> listDBText = new List<DBText>();
            CommonDeal.CollectTextInRange(dLeftX, dRightX, dYUp, dYDown-3*dTextHeight, listTextPos , listDBText);
            if (listDBText.Count == 0)
                return false;
            foreach (var item in listDBText)
            {
                if (item.TextString.Contains("合计"))
                {
                    hejiTextInRange = item;
                    return true;
                }
            }
            return false;
        }
        #endregion
        #region 收集第二个表格的信息
        /// <summary>
        /// Reads the main building area table into listCarHouseInfo with the same title, header,
        /// column and band steps as Collect_Grid1Info, plus numeric filtering and an optional total
        /// row.
        /// </summary>
        public void Collect_Grid2Info()
        {
            string textAndLayers = "*";
            string strLayerCurr = LayoutManager.Current.CurrentLayout;
            List<DBText> listTexts = CommonDeal.GetTextCommonByWindow(textAndLayers, strLayerCurr);
            DBText text = listTexts.Find((DBText s) => { return s.TextString.Contains("主要房屋面积表"); });
            if (text == null) return;
            //添加线信息
            List<XDBBoundLine> listLines = new List<XDBBoundLine>();
            List<Line> lines = CommonDeal.GetLineCommonByWindow(textAndLayers, strLayerCurr);
            List<Polyline> plines = CommonDeal.GetPlines(true, textAndLayers, strLayerCurr);
            List<XDBBoundLine> listLines1 = new List<XDBBoundLine>();
            List<XDBBoundLine> listLines2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(lines, listLines1, null);
            CommonDeal.TransPLine2XDBBoundLine(plines, listLines2, true, null);
            foreach (var itemline in listLines1)
            {
                if (MathKit.IsLineHorizal(itemline))
                {
                    listLines.Add(itemline);
                }
            }
            foreach (var itemline in listLines2)
            {
                if (MathKit.IsLineHorizal(itemline))
                {
                    listLines.Add(itemline);
                }
            }

            // Sequence entries that do not parse as numbers (for example, notes or repeated
            // headers) are filtered out below, so only numbered rows produce records.
            DBText textNumTitile = GetNearTextByName(text, listTexts, "序号");
            if (textNumTitile == null) return;
            List<DBText> textNumbers = new List<DBText>();
            List<DBText> listTextNum = CommonDeal.GetInteractText(textNumTitile, listTexts);
            if (listTextNum.Count == 0) return;
            foreach (var item in listTextNum)
            {
                try
                {
                    double num = Convert.ToDouble(item.TextString);
                    textNumbers.Add(item);
                }
                catch (System.Exception ex)
                {
                }
            }
            //确定序号，项目、单位、指标三列的最大高度和最小高度
            double dbLeft = 0;
            double dbRight = 0;
            double dbMaxHeight = 0;
            double dbMinHeight = 0;
            // 1 unit below the header's bottom marks the top of the data rows; the lowest numbered
            // entry minus 2 marks the bottom, set once textNumbers is confirmed non-empty.
            dbMaxHeight = textNumTitile.Bounds.Value.MinPoint.Y - 1;
            if (textNumbers.Count == 0) return;
            dbMinHeight = textNumbers.Last().Bounds.Value.MinPoint.Y - 2;
            // The header text height scales the total-row search and the extension of the bottom
            // limit.
            double dbTextHight = textNumTitile.Bounds.Value.MaxPoint.Y - textNumTitile.Bounds.Value.MinPoint.Y;
            Point3d ltPos = textNumTitile.Bounds.Value.MinPoint;
            Point3d rbPos = textNumTitile.Bounds.Value.MaxPoint;
            double dblWith = rbPos.X - ltPos.X;
            //首先获取项目表格
            DBText textFactoryTitle = GetNearTextByName(text, listTexts, "房屋名称");
            if (textFactoryTitle == null) return;

            //水平线的左右边界
            List<DBText> listTextFactory = new List<DBText>();
            //因为水平线并没有横穿表格，所以最好将左右两边的数据进行扩充，5th小数就是向左右各扩充
            if (!CommonDeal.GetLeftRightRange(listLines, textFactoryTitle, ref dbLeft, ref dbRight, dblWith * 20)) return;
            // Name column texts are gathered first so the last one can mark where a total row
            // might start.
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listTexts, listTextFactory);

            //可能含有合计项，小于一个合计的高度使用
            DBText textHeji = null;
            if (listTextFactory.Count == 0) return;
            // The total search starts 1 unit below the last name text.
            double dbMinHeightEx = listTextFactory.Last().Bounds.Value.MinPoint.Y - 1;
            // A total row found here becomes both a row key and a name cell, and the data bottom
            // drops to one text height below it so every other column includes that row.
            if (GetHejiText(dbTextHight, dbLeft, dbRight, dbMinHeightEx, dbMinHeight, listTexts, ref textHeji))
            {
                // Example: with text height 3 and 合计's bottom at 50, dbMinHeight becomes 47.
                dbMinHeight = textHeji.Bounds.Value.MinPoint.Y - dbTextHight;
                textNumbers.Add(textHeji);
                listTextFactory.Add(textHeji);
            }
            //下面处理建筑面积，建筑高度，层数，结构形式，体制数据
            DBText textJiZhuMianJi = CommonDeal.GetNearTextByPoint(text.Position, listTexts, "建筑面积", -1, false, -1, true);
            // Each of the five value columns is required; if any header is missing the method
            // returns and adds no rows.
            if (textJiZhuMianJi == null) return;
            List<DBText> listTexttextJiZhuMianJi = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLines, textJiZhuMianJi, ref dbLeft, ref dbRight, dblWith * 5)) return;
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listTexts, listTexttextJiZhuMianJi);

            DBText textZhanDiMianJi = CommonDeal.GetNearTextByPoint(text.Position, listTexts, "占地面积", -1, false, -1, true);
            if (textZhanDiMianJi == null) return;
            List<DBText> listTexttextZhanDiMianJi = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLines, textZhanDiMianJi, ref dbLeft, ref dbRight, dblWith * 10)) return;
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listTexts, listTexttextZhanDiMianJi);

            DBText textJieGouXingShi = CommonDeal.GetNearTextByPoint(text.Position, listTexts, "结构形式", -1, false, -1, true);
            if (textJieGouXingShi == null) return;
            List<DBText> listTexttextJieGouXingShi = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLines, textJieGouXingShi, ref dbLeft, ref dbRight, dblWith * 10)) return;
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listTexts, listTexttextJieGouXingShi);

            DBText textJianZhuGaodu = CommonDeal.GetNearTextByPoint(text.Position, listTexts, "建筑高度", -1, false, -1, true);
            if (textJianZhuGaodu == null) return;
            List<DBText> listTexttextJianZhuGaodu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLines, textJianZhuGaodu, ref dbLeft, ref dbRight, dblWith * 10)) return;
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listTexts, listTexttextJianZhuGaodu);

            DBText textCengShu = CommonDeal.GetNearTextByPoint(text.Position, listTexts, "层数", -1, false, -1, true);
            if (textCengShu == null) return;
            List<DBText> listTexttextCengShu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listLines, textCengShu, ref dbLeft, ref dbRight, dblWith * 10)) return;
            CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listTexts, listTexttextCengShu);
            //获取文本位置
            List<double> listdbMandXAll = new List<double>();
            List<double> listdbMandYAll = new List<double>();

            //获取项目文字名称
            foreach (var item in textNumbers)
            {
                // Rows are keyed by the numeric sequence texts (plus any total). The band extends
                // 0.2 heights beyond the key text on both sides.
                ltPos = item.Bounds.Value.MinPoint;
                rbPos = item.Bounds.Value.MaxPoint;
                double dbHitht = rbPos.Y - ltPos.Y;
                double dbMax = ltPos.Y - dbHitht * 0.2;
                double dbMiy = rbPos.Y + dbHitht * 0.2;

                //一定包含项目名称
                Point3d ointx = new Point3d();
                var name1 = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTextFactory, ref ointx);
                var name2 = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTexttextJiZhuMianJi);
                var name3 = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTexttextZhanDiMianJi);
                var name4 = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTexttextJieGouXingShi);

                var name5 = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTexttextJianZhuGaodu);
                var name6 = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTexttextCengShu);
                // The index is the 1-based row count, regenerated here rather than copied from the
                // drawing's sequence text.
                listCarHouseInfo.Add(new CNamesInfo { index = (listCarHouseInfo.Count + 1).ToString(), name1 = name1, name2 = name2, name3 = name3, name4 = name4, name5 = name5, name6 = name6, State = name1 != "" ? "1" : "0" });
                listdbMandXAll.Add(item.Position.X);
                listdbMandXAll.Add(ointx.X);
                listdbMandYAll.Add(item.Position.Y);
                listdbMandYAll.Add(ointx.Y);
            }
            listdbMandXAll.Sort();
            listdbMandYAll.Sort();
            if (listdbMandXAll.Count > 0 && listdbMandYAll.Count > 0)
            {
                Point3d ptdbMandXMin = new Point3d(listdbMandXAll.First(), listdbMandYAll.First(), 0);
                Point3d ptdbMandYMax = new Point3d(listdbMandXAll.Last(), listdbMandYAll.Last(), 0);
                foreach (var item in listCarHouseInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(ptdbMandXMin);
                    item.ptRightUp = MathKit.Trans2XYZPoint(ptdbMandYMax);
                }
            }
        }
        #endregion
        #region 获取附属制高电脑的坐标


        /// <summary>
        /// Reads control-point coordinate tables on fixed layers into listBoundaryInfo. Rows are
        /// grouped by repeated 序号 headers, and each group is named from the name-column MText.
        /// </summary>
        public void GetPostionInfo()
        {
            string strTextPositionLayer = "200比例";
            string strTextPositionLayer2 = "00附属报规坐标";

            string strLayerCurr = LayoutManager.Current.CurrentLayout;
            // With no viewport, an empty layout name is passed, which the CommonDeal readers treat
            // differently from a named layout.
            if (m_vp == null)
                strLayerCurr = "";

            // Table titles are searched on one layer and table contents on another.
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(strTextPositionLayer, strLayerCurr);
            List<DBText> listTextGet = CommonDeal.GetTextCommonByWindow(strTextPositionLayer2, strLayerCurr);
            // MText is read with an empty layout name regardless of m_vp.
            List<MText> listMText = CommonDeal.GetMText(strTextPositionLayer2, "");
            // Negating the comparison sorts by descending Y, so group names are consumed from the
            // top of the table downward.
            listMText.Sort((MText x, MText y) => { return -x.Location.Y.CompareTo(y.Location.Y); });
            //添加线信息
            List<XDBBoundLine> listLines = new List<XDBBoundLine>();
            List<Line> lines = CommonDeal.GetLineCommonByWindow(strTextPositionLayer2, strLayerCurr);
            List<Polyline> plines = CommonDeal.GetPlines(true, strTextPositionLayer2, strLayerCurr);
            List<XDBBoundLine> listLines1 = new List<XDBBoundLine>();
            List<XDBBoundLine> listLines2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(lines, listLines1, null);
            CommonDeal.TransPLine2XDBBoundLine(plines, listLines2, true, null);
            foreach (var itemline in listLines1)
            {
                if (MathKit.IsLineHorizal(itemline))
                {
                    listLines.Add(itemline);
                }
            }
            foreach (var itemline in listLines2)
            {
                if (MathKit.IsLineHorizal(itemline))
                {
                    listLines.Add(itemline);
                }
            }
            // Runs across all tables, giving each group lacking an MText name a running number,
            // "1", "2", and so on.
            int iIndexCout = 1;
            //地上附属建筑控制点坐标表
            foreach (var item in listText)
            {
                // Only these three title strings start a table; other texts on the title layer are
                // skipped.
                if (item.TextString != "地下附属建筑控制点坐标表" && item.TextString != "地上附属建筑控制点坐标表" && item.TextString != "地面永久占地范围控制点坐标表")
                {
                    continue;
                }
                //存在，则，以idtext为例
                DBText textHandle = GetNearTextByName(item, listTextGet, "名称");
                // A table missing its 名称, 序号, X or Y header, or whose X and Y columns differ in
                // length, is skipped with continue.
                if (textHandle == null)
                {
                    continue;
                }
                DBText idText = GetNearTextByName(item, listTextGet, "序号");
                if (idText == null)
                {
                    continue;
                }
                // ltPos and rbPos are reused later for each row's bounds, so the header values are
                // consumed here first.
                Point3d ltPos = idText.Bounds.Value.MinPoint;
                Point3d rbPos = idText.Bounds.Value.MaxPoint;
                double dbWith = rbPos.X - ltPos.X;
                // Column search widening here is 10× the 序号 header width for every column.
                dbWith *= 10;
                // This form's GetInteractText removes the found texts from listTextGet, so the
                // next table cannot pick them up again.
                List<DBText> textNumbers = GetInteractText(idText, listTextGet);
                if (textNumbers == null || textNumbers.Count == 0)
                {
                    continue;
                }
                // Sorted top to bottom so that group splitting and Last() follow the table's
                // visual order.
                textNumbers.Sort((DBText x, DBText y) => { return -x.Position.Y.CompareTo(y.Position.Y); });
                //确定序号，项目、单位、指标三列的最大高度和最小高度
                double dbLeft = 0;
                double dbRight = 0;
                // Rows must lie below 0.5 units under the header's bottom and above 1 unit under
                // the lowest entry's insertion point.
                double dbMaxHeight = ltPos.Y - 0.5;
                double dbMinHeight = textNumbers.Last().Position.Y - 1;

                //水平线的左右边界
                if (!CommonDeal.GetLeftRightRange(listLines, textHandle, ref dbLeft, ref dbRight, dbWith)) return;

                //根据左右范围搜集，水平方向其实这个是无用的
                List<MText> listMTexttextHandle = new List<MText>();
                // A failed GetLeftRightRange just before this returns from the whole method, so
                // later tables are not read either.
                CommonDeal.CollectMTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listMText, listMTexttextHandle);

                DBText textX = GetNearTextByName(item, listTextGet, "X坐标");
                if (textX == null)
                {
                    continue;
                }
                List<DBText> listTextX = new List<DBText>();
                // Both coordinate columns use the same widened range logic; only equal-length X
                // and Y lists pass the next check.
                if (!CommonDeal.GetLeftRightRange(listLines, textX, ref dbLeft, ref dbRight, dbWith)) return;
                CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listTextGet, listTextX);
                DBText textY = GetNearTextByName(item, listTextGet, "Y坐标");
                if (textY == null)
                {
                    continue;
                }
                List<DBText> listTextY = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listLines, textY, ref dbLeft, ref dbRight, dbWith)) return;
                CommonDeal.CollectTextInRange(dbLeft, dbRight, dbMaxHeight, dbMinHeight, listTextGet, listTextY);
                // Equal counts are taken as a sign that X and Y cells align row for row; otherwise
                // the table is skipped.
                if (listTextX.Count != listTextY.Count)
                {
                    continue;
                }
                // idxNum ends as the last index whose text contains 序号, and listIndexY lists all
                // such indices as group separators.
                int idxNum = -1;
                List<double> listdbMand = new List<double>();
                List<int> listIndexY = new List<int>();
                for (int i = 0; i < textNumbers.Count; i++)
                {
                    if (textNumbers[i].TextString.Contains("序号"))
                    {
                        idxNum = i;
                        listIndexY.Add(i);
                        listdbMand.Add(textNumbers[i].Position.Y);
                    }
                }
                // Grouping happens only when a repeated header sits below the first entry;
                // otherwise the else branch takes every entry as one group.
                if (idxNum > 0)
                {
                    //按照排数进行赋值
                    int iPreGroup = 0;
                    // Each separator closes one group. Example: entries [1,2,3,序号,1,2] give
                    // separator 3, so the first group covers 0–2, iPreGroup becomes 4, and the
                    // tail loop covers 4–5.
                    string sHandle = "";
                    int iAll = 0;
                    // iAll is declared outside the loop header, yet the code after the loop does
                    // not use it.
                    for (; iAll < listIndexY.Count; iAll++)
                    {
                        double dbTemp = listdbMand[iAll];
                        int iAmountday = listIndexY[iAll];
                        sHandle = iIndexCout.ToString();
                        // Group names come from the topmost remaining MText, with MText paragraph
                        // breaks ("\P") removed. When MText runs out, the running number is used.
                        if ((listMTexttextHandle != null) && (listMTexttextHandle.Count > 0))
                        {
                            sHandle = listMTexttextHandle.First().Contents;
                            sHandle = sHandle.Trim();
                            sHandle = sHandle.Replace("\\P", "");
                            listMTexttextHandle.RemoveAt(0);
                        }
                        // The range stops before the separator index, so header rows themselves
                        // never become points.
                        for (int ic = iPreGroup; ic < iAmountday; ic++)
                        {
                            if (ic >= textNumbers.Count)
                            {
                                continue;
                            }
                            var item1 = textNumbers[ic];
                            ltPos = item1.Bounds.Value.MinPoint;
                            rbPos = item1.Bounds.Value.MaxPoint;
                            double dbHitht = rbPos.Y - ltPos.Y;
                            // The y band reaches 0.8 of a text height beyond each side, wider than
                            // the other tables because coordinate cells may be offset from the
                            // number text.
                            double dbMax = ltPos.Y - dbHitht * 0.8;
                            double dbMiy = rbPos.Y + dbHitht * 0.8;
                            var X = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTextX);
                            var Y = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTextY);
                            Point3d pt = new Point3d();
                            // A non-numeric X or Y leaves pt at the origin; the row is still added
                            // with its raw strings.
                            try
                            {
                                Point3d ptd = new Point3d(Convert.ToDouble(X), Convert.ToDouble(Y), 0);
                                pt = CommonDeal.TransToLayout_3d(m_vp, ptd);
                            }
                            catch (System.Exception ex)
                            {
                                dbHitht = 0;
                            }

                            // XPos and YPos keep the table's text exactly, while location holds
                            // the point converted into layout coordinates through m_vp.
                            listBoundaryInfo.Add(new CPointInfo { Num = (listBoundaryInfo.Count + 1).ToString(), Name = sHandle, XPos = X, YPos = Y, location = MathKit.Trans2XYZPoint(pt) });
                        }
                        iIndexCout++;
                        // The next group starts just past the separator row.
                        iPreGroup = iAmountday + 1;
                    }
                    // The part after the last separator forms a final group and takes the next
                    // name in turn.
                    sHandle = iIndexCout.ToString();
                    if ((listMTexttextHandle != null) && (listMTexttextHandle.Count > 0))
                    {
                        sHandle = listMTexttextHandle.First().Contents;
                        sHandle = sHandle.Trim();
                        sHandle = sHandle.Replace("\\P", "");
                        listMTexttextHandle.RemoveAt(0);
                    }
                    // Same row handling as the grouped loop, run from the first row after the last
                    // separator to the end.
                    for (int ic = iPreGroup; ic < textNumbers.Count; ic++)
                    {
                        if (ic >= textNumbers.Count)
                        {
                            continue;
                        }
                        var item1 = textNumbers[ic];
                        ltPos = item1.Bounds.Value.MinPoint;
                        rbPos = item1.Bounds.Value.MaxPoint;
                        double dbHitht = rbPos.Y - ltPos.Y;
                        double dbMax = ltPos.Y - dbHitht * 0.8;
                        double dbMiy = rbPos.Y + dbHitht * 0.8;
                        var X = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTextX);
                        var Y = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTextY);
                        Point3d pt = new Point3d();
                        try
                        {
                            Point3d ptd = new Point3d(Convert.ToDouble(X), Convert.ToDouble(Y), 0);
                            pt = CommonDeal.TransToLayout_3d(m_vp, ptd);
                        }
                        catch (System.Exception ex)
                        {
                            dbHitht = 0;
                        }

                        listBoundaryInfo.Add(new CPointInfo { Num = (listBoundaryInfo.Count + 1).ToString(), Name = sHandle, XPos = X, YPos = Y, location = MathKit.Trans2XYZPoint(pt) });
                    }
                    // The counter advances once per group, so unnamed groups in later tables keep
                    // distinct numbers.
                    iIndexCout++;
                }
                else
                {
                    // With no repeated header the whole column is one group with a single name.
                    string sHandle = iIndexCout.ToString();
                    if ((listMTexttextHandle != null) && (listMTexttextHandle.Count > 0))
                    {
                        sHandle = listMTexttextHandle.First().Contents;
                        sHandle = sHandle.Trim();
                        sHandle = sHandle.Replace("\\P", "");
                        listMTexttextHandle.RemoveAt(0);
                    }
                    // The bound check inside this loop can never fire, since ic is already limited
                    // by the loop condition.
                    for (int ic = 0; ic < textNumbers.Count; ic++)
                    {
                        if (ic >= textNumbers.Count)
                        {
                            continue;
                        }
                        var item1 = textNumbers[ic];
                        ltPos = item1.Bounds.Value.MinPoint;
                        rbPos = item1.Bounds.Value.MaxPoint;
                        double dbHitht = rbPos.Y - ltPos.Y;
                        double dbMax = ltPos.Y - dbHitht * 0.8;
                        double dbMiy = rbPos.Y + dbHitht * 0.8;
                        var X = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTextX);
                        var Y = CommonDeal.Collect_CellInfo(dbMax, dbMiy, listTextY);
                        Point3d pt = new Point3d();
                        try
                        {
                            Point3d ptd = new Point3d(Convert.ToDouble(X), Convert.ToDouble(Y), 0);
                            pt = CommonDeal.TransToLayout_3d(m_vp, ptd);
                        }
                        catch (System.Exception ex)
                        {
                            dbHitht = 0;
                        }

                        // Num comes from the shared list's count, so numbering continues across
                        // tables and groups.
                        listBoundaryInfo.Add(new CPointInfo { Name = sHandle, Num = (listBoundaryInfo.Count + 1).ToString(), XPos = X, YPos = Y, location = MathKit.Trans2XYZPoint(pt) });
                    }
                    iIndexCout++;
                }

            }
        }
        #endregion
        #region 根据所选数据设计一些功能，例如允许重名，自动对应合计项数据等等
        /// <summary>
        /// 交互行数据
        /// </summary>
        /// <param name="textNum"></param>
        /// <param name="listTextPos"></param>
        /// <returns></returns>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight=0)
        {
            // Finds the texts stacked below textNum, one per step. Each text found is removed from
            // listTextPos, which changes the caller's list.
            Point3d ltPos = textNum.Bounds.Value.MinPoint;
            Point3d rbPos = textNum.Bounds.Value.MaxPoint;
            // The step is 1.2 header heights. For a 2.5-high header each band moves 3.0 units
            // down.
            double dbWith = (rbPos.Y - ltPos.Y) * 1.2;
            // The box spans the header's X range widened by dblRight and dblLeft. Its two corners
            // sit at opposite Y ends so the segment between them is a diagonal.
            rbPos = new Point3d(rbPos.X + dblRight,ltPos.Y, 0);
            ltPos = new Point3d(ltPos.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d ptCenter = MathKit.GetMidPoint3d(ltPos, rbPos);
            List<DBText> listTextGet = new List<DBText>();
            int iCount = 0;
            // The 10000 limit only caps the loop; it normally ends through the empty-step rule
            // below.
            for (int i = 1; i < 10000; i++)
            {
                // Both corners move down together, so each step tests a band one step lower than
                // the last.
                ltPos -= Vector3d.YAxis * dbWith;
                rbPos -= Vector3d.YAxis * dbWith;
                // The band's diagonal is the test line; any text whose own bounds diagonal crosses
                // it is taken as lying in the band.
                GeolibAdapter.XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ltPos, rbPos);
                iCount++;
                int ic = 0;
                //然后一旦搜集到一个 ，中间保持连续空白数据不超过4行，如果达到四行，则终止搜集，最后获取结果即可
                foreach (var item in listTextPos)
                {
                    // The header itself is excluded by handle.
                    if (textNum.Handle == item.Handle) continue;
                    Point3d ltItem = item.Bounds.Value.MinPoint;
                    Point3d rbItem = item.Bounds.Value.MaxPoint;
                    //对搜集的数据构建矩阵
                    ltItem = new Point3d(ltItem.X, ltItem.Y, 0);
                    rbItem = new Point3d(rbItem.X, rbItem.Y, 0);
                    // The text box's min-to-max diagonal stands in for the whole box in the
                    // crossing test.
                    XDBBoundLine line2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ltItem, rbItem);
                    GeolibAdapter.XDBXYZ pt1 = new XDBXYZ();
                    //如果能够和当前文字交叉，则添加到交互的文字集中
                    bool ck = CGeo.linelineInterPoint(line, line2, pt1);
                    // Only one text is taken per step, so two texts side by side in one band need
                    // separate steps.
                    if (ck)
                    {
                        var dbTextHave = listTextGet.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (dbTextHave == null)
                        {
                            listTextGet.Add(item);
                            ic++;
                            iCount = 0;
                            // Removal makes later calls skip this text. The break that follows is
                            // required because listTextPos is the collection being enumerated, and
                            // continuing the foreach after changing it would throw.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                    else
                    {
                        //如果不能和数据交叉，是否能和指定数据交叉，求出范围，指的是名字反白的交叉数据
                        Point3d pti1 = new Point3d(ltPos.X, rbPos.Y, 0);
                        Point3d pti2 = new Point3d(rbPos.X, rbPos.Y, 0);
                        // The fallback tests a horizontal segment along the band's lower Y, which
                        // catches wide texts whose diagonal misses the band's diagonal.
                        XDBBoundLine lineTemp = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pti1, pti2);
                        ck = CGeo.linelineInterPoint(lineTemp, line2, pt1);
                        if (ck)
                        {
                            var dbTextHave = listTextGet.Where(x => x.Handle == item.Handle).FirstOrDefault();
                            if (dbTextHave == null)
                            {
                                listTextGet.Add(item);
                                ic++;
                                iCount = 0;
                                listTextPos.RemoveAll(s => s.Handle == item.Handle);
                                break;
                            }
                        }
                    }
                }
                //一次没有数据，则+1，连续4次没有数据，立马终止
                if (ic == 0 && iCount == 4)
                {
                    // iCount resets on each hit and grows by one per step, so four consecutive
                    // empty steps end the search. This applies from the very first step, before
                    // any text is found.
                    break;
                }
            }

            return listTextGet;
        }
        /// <summary>
        /// 获取指定名称的文字，其在本文字的附近
        /// </summary>
        /// <param name="listTextPos"></param>
        /// <param name="sTextName"></param>
        /// <returns></returns>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnDelete = false)
        {
            // The reference point is the centre of the title's bounds, not its insertion point.
            Point3d ptLocate = textTile.Position;
            Point3d ltPos = textTile.Bounds.Value.MinPoint;
            Point3d rbPos = textTile.Bounds.Value.MaxPoint;
            ptLocate = MathKit.GetMidPoint3d(ltPos, rbPos);
            //都是从上向下寻找，取距离标题中心最近的
            int index = 0;
            // A large sentinel marks "not found". The later check also treats any match farther
            // than 999999 units as not found.
            double dblen = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string ss = listTextPos[i].TextString;
                ss = ss.Trim();
                ss = ss.Replace(" ", "");
                // Spaces are stripped before matching, so "序 号" still matches "序号". Matching is by
                // containment, so longer texts that include the name also qualify.
                if (!ss.Contains(sTextName)) 
                    continue;
                // Candidates whose insertion point lies above the title's bottom are rejected;
                // this includes texts level with the title.
                if (listTextPos[i].Position.Y > ltPos.Y)//大于说明在上方
                {
                    continue;
                }
                var dbsrtlen = listTextPos[i].Position.DistanceTo(ptLocate);
                if (dbsrtlen < dblen)
                {
                    dblen = dbsrtlen;
                    index = i;
                }
            }
            // Without the sentinel check, index 0 would be returned for an empty or non-matching
            // list.
            if (dblen > 999999) return null;
            DBText textReturn = listTextPos[index];
            // blnDelete lets callers consume the header so the same text is not found twice.
            if (blnDelete) listTextPos.RemoveAt(index);
            return textReturn;
        }

        #endregion

        #region 获取红线范围内的坐标点数据，基准点还出去，只计算相对

        /// <summary>
        /// Lists the vertices of the polylines on the permanent-land layer, plus arc midpoints, as
        /// boundary points. Each polyline forms one numbered group.
        /// </summary>
        private void GetRedLineInfo()
        {
            var dbPlines = new List<Polyline>();
            // Any layout whose name lacks "Model" is treated as paper space.
            if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
            {
                // In paper space, model-space polylines are read first and then limited to those
                // inside the chosen viewport.
                dbPlines = CommonDeal.GetPlines(false, "规划审查_永久占地", "MODEL");
                // Without a viewport model coordinates cannot be mapped to the layout, so the user
                // is told and nothing is added. When no polylines exist the method goes on with an
                // empty list.
                if (dbPlines.Count > 0 && m_vp == null)
                {
                    var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    doc.Editor.WriteMessage("在布局空间中，无法搜集用地信息，因为没有框选到视口，导致无法计算坐标点\n");
                    return;
                }
                dbPlines = CommonDeal.GetPolylineByVPortWindow(dbPlines, m_vp);
            }
            else
            {
                dbPlines = CommonDeal.GetPlines(true, "规划审查_永久占地", "MODEL");
            }
            // An invariant-style culture keeps "." as the decimal separator in XPos and YPos on
            // any system locale.
            var myCultureInfo = new System.Globalization.CultureInfo("en-US");
            int jj = 0;
            foreach (var itempt in dbPlines)
            {
                jj++;
                // j holds the vertex count, used both as the loop bound and as the modulus for the
                // wrap-around below.
                for (int j = itempt.NumberOfVertices, i = 0; i < j; i++)
                {
                    Point2d pt2d = itempt.GetPoint2dAt(i);
                    // The table keeps raw model X and Y to one decimal, such as "123.46" becoming
                    // "123.5", while location holds the point moved through the viewport.
                    Point2d ptResult = CommonDeal.TransMovePointbyViewPort_2d(m_vp, pt2d);
                    listBoundaryInfo.Add(new CPointInfo { Num = (listBoundaryInfo.Count + 1).ToString(), Name = "分组" + jj.ToString(), XPos = pt2d.X.ToString("f1", myCultureInfo), YPos = pt2d.Y.ToString("f1", myCultureInfo), location = MathKit.Trans2XYZPoint(ptResult) });
                    var typePoint = itempt.GetSegmentType(i);
                    // An arc segment adds one extra point at its midpoint after the start vertex,
                    // so arcs appear in the list in drawing order.
                    if (typePoint == SegmentType.Arc)
                    {
                        var dbArc = itempt.GetArcSegment2dAt(i);
                        var ptStart = itempt.GetPoint2dAt(i);
                        // The modulus wraps the last vertex to the first. With 4 vertices, i = 3
                        // pairs with vertex 0, which covers the closing segment of a closed
                        // polyline.
                        var ptEnde = itempt.GetPoint2dAt((i + 1) % j);
                        var ptMid = CommonDeal.CalculatePolylineArcMidpoint(dbArc, ptStart, ptEnde);
                        ptResult = CommonDeal.TransMovePointbyViewPort_2d(m_vp, ptMid);
                        listBoundaryInfo.Add(new CPointInfo { Num = (listBoundaryInfo.Count + 1).ToString(), Name = "分组" + jj.ToString(), XPos = ptMid.X.ToString("f1", myCultureInfo), YPos = ptMid.Y.ToString("f1", myCultureInfo), location = MathKit.Trans2XYZPoint(ptResult) });
                    }
                }
            }
        }
        #endregion

        #region 按钮响应
        /// <summary>
        /// Runs the extraction. The window is hidden first so the user can pick in the drawing, and
        /// it is shown again on both paths.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            ClearData();

            // Both status labels are set to red "未提取" before extraction, and only lists that end
            // up non-empty turn them green.
            System.Windows.Media.Color drawingColor = System.Windows.Media.Color.FromRgb(255, 0,0);
            status1.Text = "未提取";
            status1.Foreground = new System.Windows.Media.SolidColorBrush(drawingColor);
            status3.Text = "未提取";
            status3.Foreground = new System.Windows.Media.SolidColorBrush(drawingColor);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // A false result (for example, a cancelled pick) shows the form again and leaves the
            // cleared lists empty.
            if (!CommonDeal.GetEntityByWindow())
            {
                Show();
            }
            else
            {
                Show();
                // The viewport is taken only in paper space; in model space m_vp keeps its earlier
                // value.
                if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
                {
                    m_vp = CommonDeal.GetViewPort(db);
                }
                // Both collectors run inside one transaction, so entities they open are read
                // within it.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {  
                        // Both calls share one try, so an exception in Collect_Grid1Info also
                        // skips GetRedLineInfo. The message is written to the command line.
                        Collect_Grid1Info();
                        GetRedLineInfo();
                    }
                    catch (System.Exception ex)
                    {
                        doc.Editor.WriteMessage("\n捕捉到异常：");
                        doc.Editor.WriteMessage(ex.Message);
                    }

                    // The commit runs even after an exception, so anything collected before the
                    // failure stays in the lists.
                    trans.Commit();
                }
                drawingColor = System.Windows.Media.Color.FromRgb(0, 255, 0);
                // Success is judged only by row counts, regardless of the State flags.
                if (listTechnologylInfo.Count > 0)
                {
                    status1.Text = "提取成功";
                    status1.Foreground = new System.Windows.Media.SolidColorBrush(drawingColor);
                }
            
                if (listBoundaryInfo.Count > 0)
                {
                    status3.Text = "提取成功";
                    status3.Foreground = new System.Windows.Media.SolidColorBrush(drawingColor);
                }
            }
        }
        #endregion
        /// <summary>
        /// Exports the collected data after the user confirms it in a check dialog.
        /// </summary>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            // The project name is required; an empty text box blocks export with a warning.
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // A fresh TotalData replaces any previous one before InitDataInfo_ManyAttatch fills
            // it, so nothing from an earlier export remains.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_ManyAttatch();
            var totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            // ShowDialog blocks until the check window closes. Export runs only when that window
            // reports IsExport.
            RedactionManager.UI.CheckTable.SelfCheck_ManyRailway self = RedactionManager.UI.CheckTable.SelfCheck_ManyRailway.GetInstance(totalData, true);
            self.WindowState = WindowState.Normal;
            self.ShowDialog();
            if (self.IsExport)
            {
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_RailwayManyAttatch, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
    }
}
