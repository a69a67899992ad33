/*
 * A WPF window hosted in AutoCAD reads drawn tables out of the current drawing and fills static
 * observable collections that back its grids. The tables are the 生产生活房屋指标表 index table, the 建筑物一览表
 * building list, the 构筑物一览表 structure list and the 点号 coordinate tables, together with the 用地红线
 * polyline. Button_Click hides the window for a window selection, exports one layer to a DWG, then
 * runs Collect_Grid1Info, Collect_Grid2Info, Collect_Grid22Info, Collect_ControlPoint and
 * GetRedLineInfo inside one transaction. Each table collector finds its title text, then the
 * nearest header cells below it. It finds the serial-number column with a downward sweep, takes
 * each column's x range from horizontal border lines, and pairs cells row by row. Button_output
 * validates the name, the tables and the plot style, then passes the data to a self-check dialog
 * that decides whether the export runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using GeolibAdapter;
using System.Resources;
using Microsoft.Win32;
using System.Globalization;
using MeldaVel.interactive.input;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MeldaVel
{
    /// <summary>
    /// FormShengchan.xaml 的交互逻辑
    /// </summary>
    public partial class FormShengchan : System.Windows.Window
    {
        /// <summary>
        /// These collections are static, so every FormShengchan instance shows and edits the same
        /// data. ClearData empties the first four when a window is built and before each
        /// extraction; the red-line list is emptied only at the start of GetRedLineInfo. Rows are
        /// appended in drawing order, and their index fields are 1-based counts taken at insert
        /// time.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listShengchan_MainInfo = new ObservableCollection<CNamesInfo>();
        public static ObservableCollection<CNamesInfo> listShengchan_BuildingInfo = new ObservableCollection<CNamesInfo>();
        public static ObservableCollection<CNamesInfo> listShengchan_StructInfo = new ObservableCollection<CNamesInfo>();
        public static ObservableCollection<CPointInfo> listShengchan_PointInfo = new ObservableCollection<CPointInfo>();
        public static ObservableCollection<CPointInfo> listShengchan_RedLineInfo = new ObservableCollection<CPointInfo>();

        /// <summary>
        /// Project name copied from the projectName box, both in ClearData and again in
        /// Button_output, which refuses to export when it is empty.
        /// </summary>
        public static string sProjectName;

        /// <summary>
        /// Shows a warning and returns true when the index, building or structure collection is
        /// empty; the point and red-line collections are not checked here. Button_output stops on
        /// true.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listShengchan_MainInfo.Count == 0 || listShengchan_BuildingInfo.Count == 0 || listShengchan_StructInfo.Count == 0)
            {
                MessageBox.Show("【生产生活用房指标表】、【建筑物一览表】、【构筑物一览表】这三个表必须都有数据才可以导出！", "提示",
                                 MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Viewport passed to CommonDeal.TransMovePointbyViewPort_2d when red-line points are
        /// turned into grid locations.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.Viewport m_vp = null;
        /// <summary>
        /// The grids are bound to the static collections before ClearData empties them, so the
        /// grids show empty tables rather than rows left from an earlier window.
        /// </summary>
        public FormShengchan()
        {
            InitializeComponent();

            Grid1.DataContext = listShengchan_MainInfo;
            Grid2.DataContext = listShengchan_BuildingInfo;
            Grid22.DataContext = listShengchan_StructInfo;
            Grid3.DataContext = listShengchan_PointInfo;

            ClearData();

            Document doc = Application.DocumentManager.MdiActiveDocument;
            AutoCAD.AcadDocument acDoc = (AutoCAD.AcadDocument)doc.GetAcadDocument();

            // GetAcadDocument yields the COM document; the cast to AcadDocument gives access to
            // the active layout's plot style table names. These fill the combo that Button_output
            // later copies into CommonDeal.m_StyleSheet.
            string[] strArr = acDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = strArr;
            ComboStyleSheet.Text = "monochrome.ctb";
            KeyDown += SignatureWindow_KeyDown;
            SizeChanged += MainWindow_Resize;
        }
        /// <summary>
        /// Sets the three status labels to red 未提取 and empties the four bound collections.
        /// sProjectName is refreshed from the box at every reset.
        /// </summary>
        private void ClearData()
        {
            Color c = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(c);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(c);
            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(c);

            sProjectName = projectName.Text;
            listShengchan_MainInfo.Clear();
            listShengchan_BuildingInfo.Clear();
            listShengchan_StructInfo.Clear();
            listShengchan_PointInfo.Clear();
        }
        /// <summary>
        /// Stretches the four stack panels to the window width on every size change; when the
        /// window is maximized, a fixed 1940 overrides that width.
        /// </summary>
        private void MainWindow_Resize(object sender, System.EventArgs e)
        {
            stack1.Width = Width;
            stack2.Width = Width;
            stack22.Width = Width;
            stack3.Width = Width;
            if (WindowState == System.Windows.WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
                stack22.Width = 1940;
                stack3.Width = 1940;
            }
        }
        /// <summary>
        /// Queues the LISP expression (command ^C) on the active document after the window closes.
        /// SendStringToExecute runs it when AutoCAD is idle, with activation on and echo on.
        /// </summary>
        private void Window_Closed(object sender, System.EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Only Escape is handled: it closes the window, and other keys pass through untouched.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)//检测键盘事件
        {
            bool bEscape = e.Key == Key.Escape;

            if (bEscape == true)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }
        /// <summary>
        /// 首先根据文字找到表格，然后在范围里找到最大的建筑物
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strListContent">"名称" "建筑物名称"</param>
        /// <param name="sTextLayer"></param>
        /// <param name="sPLineLayer"></param>
        /// <returns>第一个名称第二个高度</returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // For each header string, finds that header cell nearest the strTable text and builds
            // the column's area from the border below it and the side lines around it. It then
            // reads the column's PUB_TAB texts from top to bottom. The header 名称 fills the name
            // list; any other header fills the height list. Example: heights 12.5, 30, 8 with
            // names A, B, C return B and 30, so both columns must list their cells in the same row
            // order.
            List<string> listAreaContent = new List<string>();
            List<string> listAreaHeightContent = new List<string>();
            foreach(string strContent in strListContent)//  "名称" "建筑物名称"
            {
                DBText pTextTable = GetTargerText(sTextLayer, strTable, strContent);
                if (pTextTable == null)
                    return new List<string>();
                // Type 1 returns the nearest crossing lines above and below the header; index 1,
                // the one below, is the column's top border.
                List<Curve> listcRV_Left = GetNearrestLine(sPLineLayer, pTextTable, 1);
                // Type 2 returns the nearest crossing lines at or right of and at or left of the
                // header. Their start points fix the two upper corners on the border line, and
                // their end points close the polygon at the bottom.
                List<Curve> listcRV_Right = GetNearrestLine(sPLineLayer, pTextTable, 2);
                if (listcRV_Left[1] == null || listcRV_Right[0] == null || listcRV_Right[1] == null)
                    return new List<string>();
                // Projecting the side lines' start points onto the border line with extension off
                // keeps both upper corners within that line's own extent.
                Point3d ptLeftUp = listcRV_Left[1].GetClosestPointTo(listcRV_Right[0].StartPoint, false);//只是x方向需要扩充，因此直接利用左右线为上线和下线(在行很高的情况下不太适用)
                Point3d ptRightUp = listcRV_Left[1].GetClosestPointTo(listcRV_Right[1].StartPoint, false);
                Point3dCollection prtAdd = new Point3dCollection() { ptLeftUp, ptRightUp, listcRV_Right[1].EndPoint, listcRV_Right[0].EndPoint };
                // The polygon drives a window selection, so only texts lying wholly inside it
                // count. Sorting by Y descending lists the cells from the top row down.
                if (strContent == "名称")
                    listAreaContent = GetTextInEdge("PUB_TAB", prtAdd, "Y");
                else
                    listAreaHeightContent = GetTextInEdge("PUB_TAB", prtAdd, "Y");
            }
         

            // A copy is sorted so that listAreaHeightContent keeps its row order for the index
            // lookup below. double.Parse uses the current culture and throws on a cell that is not
            // a number.
            List<string> List_area_Height = new List<string>(listAreaHeightContent);
            List_area_Height.Sort((a, b) =>
            {

                return double.Parse(b).CompareTo(double.Parse(a));
            });

            // IndexOf returns the first row holding the top value, so a tie resolves to the upper
            // row.
            int iIndex = listAreaHeightContent.IndexOf(List_area_Height[0]);
            List<string> listName = new List<string>() { listAreaContent[iIndex], listAreaHeightContent[iIndex] };
            return listName;
        }
        /// <summary>
        /// 根据表格文字获取其后的单元格内容
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strContent"></param>
        /// <param name="sTextLayer"></param>
        /// <param name="sPLineLayer"></param>
        /// <returns></returns>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Finds the strContent cell nearest the strTable text, then the nearest crossing lines
            // above and below it. It reads the PUB_TAB texts in that row band from left to right
            // and returns the text after strContent. The result is an empty string when the label
            // is not found, or when nothing follows it in the band.
            DBText pText = GetTargerText(sTextLayer,strTable, strContent);  //它缺少一个上框线，因此无法按首字符检索，直接检索目标文本
            if (pText == null)
                return "";
            List<Curve> listcRV_Right = GetNearrestLine(sPLineLayer, pText, 1); //右面的曲线（按首个字符查找）
            // Taking the upper line start to end and then the lower line end to start keeps the
            // polygon from crossing itself when both lines run the same way.
            Point3dCollection prtAdd = new Point3dCollection() { listcRV_Right[0].StartPoint, listcRV_Right[0].EndPoint, listcRV_Right[1].EndPoint, listcRV_Right[1].StartPoint };
            List<string> listAreaContent = GetTextInEdge("PUB_TAB", prtAdd, "X");

            return GetNextString(listAreaContent, strContent);  
        }
        /// <summary>
        /// 获取某段文字
        /// </summary>
        /// <param name="sTextLayer"></param>
        /// <param name="sOriginalText"></param>
        /// <param name="sTargerText"></param>
        /// <returns></returns>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every TEXT entity in the drawing. An exact match of sOriginalText is the
            // anchor; if several match, the last one met wins. Exact matches of sTargerText are
            // the candidates, and the candidate nearest the anchor's insertion point is returned.
            // Null when either is missing. Because the distance test uses <=, a later candidate at
            // equal distance replaces an earlier one.
            List<DBText> listText = new List<DBText>();
            DBText textSelect = null;
            DBText textSelectResult = null;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] filList = new TypedValue[] { new TypedValue((int)DxfCode.Start, "TEXT") };
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult psr = ed.SelectAll(filter);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    // ObjectId.GetObject reads through the database's top transaction, so a
                    // transaction must be open while this runs.
                    DBObject ent = ids[i].GetObject(OpenMode.ForRead);
                    if (ent == null)
                        continue;
                    DBText text = (DBText)ent;
                    if (text.TextString == sOriginalText)
                        textSelect = text;
                    else if (text.TextString == sTargerText)
                        listText.Add(text);
                }
            }
            if (listText.Count == 0 || textSelect == null)
                return null;

            double dblValue = listText[0].Position.DistanceTo(textSelect.Position);
            foreach (DBText Single in listText)
            {
                if (Single.Position.DistanceTo(textSelect.Position) <= dblValue)
                {
                    textSelectResult = Single;
                    dblValue = Single.Position.DistanceTo(textSelect.Position);
                }
            }

            return textSelectResult;
        }
        /// <summary>
        /// 获取目标文本附近的线段
        /// </summary>
        /// <param name="sPLineLayer">线段图层</param>
        /// <param name="pText"></param>
        /// <param name="iType">左(1)右(2)</param>
        /// <returns></returns>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Keeps LINE and LWPOLYLINE entities on sPLineLayer that span the text's insertion
            // point on one axis, and tracks the nearest one on each side by start point. Type 1
            // keeps curves spanning the text X and returns [nearest with start Y at or above,
            // nearest with start Y at or below]. Type 2 keeps curves spanning the text Y and
            // returns [nearest with start X at or right, nearest with start X at or left]. A slot
            // is null when no curve qualifies.
            Curve curveAlignLeft = null;  // 左侧最近的一条线
            Curve curveAlignRight = null;  // 右侧最近的一条线
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // The filter reads as (LWPOLYLINE and layer) or (LINE and layer); both entity types
            // derive from Curve, which the cast below relies on.
            TypedValue[] filList = new TypedValue[] { new TypedValue((int)DxfCode.Operator, "<or"),
            new TypedValue((int)DxfCode.Operator, "<and"), new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), new TypedValue((int)DxfCode.LayerName, sPLineLayer), new TypedValue((int)DxfCode.Operator, "and>"),
            new TypedValue((int)DxfCode.Operator, "<and"), new TypedValue((int)DxfCode.Start, "LINE"), new TypedValue((int)DxfCode.LayerName, sPLineLayer), new TypedValue((int)DxfCode.Operator, "and>"),
            new TypedValue((int)DxfCode.Operator, "or>")};
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult psr = ed.SelectAll(filter);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        Entity ent = (Entity)tr.GetObject(ids[i], OpenMode.ForRead, true);
                        if (ent == null)
                            continue;
                        Curve curveAlign = (Curve)ent;
                    if (iType == 1)//根据首点高度左右过滤线段
                        {
                            // Skips curves lying wholly left or wholly right of the text X; a
                            // curve with an endpoint exactly at the text X is kept.
                            if (curveAlign.StartPoint.X < pText.Position.X && curveAlign.EndPoint.X < pText.Position.X|| 
                                (curveAlign.StartPoint.X > pText.Position.X && curveAlign.EndPoint.X > pText.Position.X))
                                continue;
                            // The first qualifying curve on each side seeds that slot so the
                            // distance test has a reference. After that, a curve replaces the slot
                            // when its offset is no larger, so ties go to the later curve.
                            // Example: text Y 100, then curves starting at Y 110 and 104, leave
                            // slot 0 at the 104 curve.
                            if (curveAlignLeft == null && curveAlign.StartPoint.Y >= pText.Position.Y)
                                curveAlignLeft = curveAlign;
                            if (curveAlignRight == null && curveAlign.StartPoint.Y <= pText.Position.Y)
                                curveAlignRight = curveAlign;

                            if (curveAlign.StartPoint.Y >= pText.Position.Y && curveAlign.StartPoint.Y - pText.Position.Y <= curveAlignLeft.StartPoint.Y - pText.Position.Y) //从左侧线段得来
                                curveAlignLeft = curveAlign;

                            else if (curveAlign.StartPoint.Y <= pText.Position.Y && pText.Position.Y - curveAlign.StartPoint.Y <= pText.Position.Y - curveAlignRight.StartPoint.Y)
                                curveAlignRight = curveAlign;
                        }
                        else if (iType == 2) //按照宽度过滤
                        {
                            // Same span test on Y for type 2: curves wholly above or wholly below
                            // the text are dropped.
                            if (curveAlign.StartPoint.Y < pText.Position.Y && curveAlign.EndPoint.Y < pText.Position.Y ||
                             (curveAlign.StartPoint.Y > pText.Position.Y && curveAlign.EndPoint.Y > pText.Position.Y))
                                continue;
                            if (curveAlignLeft == null && curveAlign.StartPoint.X >= pText.Position.X)
                                curveAlignLeft = curveAlign;
                            if (curveAlignRight == null && curveAlign.StartPoint.X <= pText.Position.X)
                                curveAlignRight = curveAlign;

                            // A curve starting exactly at the text X meets both conditions. The
                            // else-if lets it update only slot 0, although the null checks above
                            // can still seed slot 1 with it.
                            if (curveAlign.StartPoint.X >= pText.Position.X && curveAlign.StartPoint.X - pText.Position.X <= curveAlignLeft.StartPoint.X - pText.Position.X) //从左侧线段得来
                                curveAlignLeft = curveAlign;

                            else if (curveAlign.StartPoint.X <= pText.Position.X && pText.Position.X - curveAlign.StartPoint.X <= pText.Position.X - curveAlignRight.StartPoint.X)
                                curveAlignRight = curveAlign;
                        }
                    }
                }
            }
            return new List<Curve>() { curveAlignLeft, curveAlignRight };
        }
        /// <summary>
        /// 将框线上的文本提取出来
        /// </summary>
        /// <param name="sTextLayer"></param>
        /// <param name="ptsCrossing"></param>
        /// <param name="strSortBy"></param>
        /// <returns></returns>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Window-polygon selection of TEXT on sTextLayer inside ptsCrossing, returned as
            // strings. "X" sorts left to right and "Y" top to bottom; any other value keeps
            // selection order. Editor window selections see only what is visible in the current
            // view. The list is empty when the selection fails or finds nothing.
            List<string> sTextResult = new List<string>();
            List<DBText> listDBText = new List<DBText>();
            TypedValue[] tvs = new TypedValue[] { new TypedValue((int)DxfCode.Start, "TEXT"), new TypedValue((int)DxfCode.LayerName, sTextLayer), };
            SelectionFilter sf = new SelectionFilter(tvs);
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr1 = ed.SelectWindowPolygon(ptsCrossing, sf);  
            if (psr1.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr1.Value.GetObjectIds();
                for (int j = 0; j < ids.Length; j++)
                {
                    DBObject ent = ids[j].GetObject(OpenMode.ForRead);
                    if (ent == null)
                        continue;
                    DBText text = (DBText)ent;
                    listDBText.Add(text);
                }
            }
            if (strSortBy == "X")
            {
                listDBText.Sort((a, b) =>
                {
                    return a.Position.X.CompareTo(b.Position.X); 
                });
            }
            else if (strSortBy == "Y")
            {
                listDBText.Sort((a, b) =>
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                });//从大到小排列
            }
            foreach (DBText text in listDBText)
            {
                sTextResult.Add(text.TextString);
            }
            return sTextResult;
        }
        /// <summary>
        /// Returns the entry after the first occurrence of strText. Example: [长度, 12.0, 宽度] with 长度
        /// gives 12.0, while 宽度 or a missing string gives an empty string.
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int iIndex = listTextString.IndexOf(strText);
            if (iIndex > -1 && iIndex != listTextString.Count - 1)
            {
                return listTextString[iIndex + 1];
            }
            return string.Empty;
        }

        #region 02采集建筑物及构筑物信息
        /// <summary>
        /// Reads the 建筑物一览表 table. The title is on PUB_TEXT; headers, cells and the horizontal
        /// border lines are on PUB_TAB, all within the current layout. The serial numbers under 序号
        /// define the rows and the data band. Each of the ten headers defines a column range, and
        /// every row becomes one CNamesInfo in listShengchan_BuildingInfo. A missing title, header
        /// or column range returns before any row is added.
        /// </summary>
        public void Collect_Grid2Info()
        {
            string strTextLayer = "PUB_TEXT";
            string strPlineLayer = "PUB_TAB";

            // PUB_TEXT supplies the title and the labels used for row locations; PUB_TAB supplies
            // header and cell texts.
            List<DBText> listDBText22 = CommonDeal.GetTextCommonByWindow(strTextLayer, LayoutManager.Current.CurrentLayout);
            List<DBText> listDBText2 = CommonDeal.GetTextCommonByWindow(strPlineLayer, LayoutManager.Current.CurrentLayout);

            List<DBText> listDBText222 = CommonDeal.GetTextCommonByWindow(strTextLayer, LayoutManager.Current.CurrentLayout);
            string sLineLayer = "PUB_TAB";

           
            List<XDBBoundLine> listXDBBoundLine = new List<XDBBoundLine>();
            List<Polyline> listpl = CommonDeal.GetPlines(false, sLineLayer, LayoutManager.Current.CurrentLayout);
            List<Line> listline = CommonDeal.GetLineCommon(sLineLayer, LayoutManager.Current.CurrentLayout);
            List<XDBBoundLine> listLineBound = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlineBound = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listline, listLineBound);
            CommonDeal.TransPLine2XDBBoundLine(listpl, listPlineBound);
            listXDBBoundLine.Clear();
            // Only horizontal lines and polyline segments are kept; this list is what
            // GetLeftRightRange receives to bound each column.
            foreach( XDBBoundLine temp in listLineBound)
            {
                if (MathKit.IsLineHorizal(temp) == true)
                {
                    listXDBBoundLine.Add(temp);
                }
            }
            foreach(XDBBoundLine temp in listPlineBound)
            {
                if(MathKit.IsLineHorizal(temp) == true)
                {
                    listXDBBoundLine.Add(temp);
                }
            }

            //  获取第二张表中的信息
            DBText textTitle2 = listDBText22.Find(s => s.TextString.Equals("建筑物一览表"));
            if (textTitle2 == null)
                return;

            double dLeftX = 0.0;
            double dRightX = 0.0;
            double dUpY = 0.0;
            double dDownY = 0.0;
            // 找到第一行：
            DBText textNum = GetNearTextByName(textTitle2, listDBText2, "序号");
            if (textNum == null)
                return;
            List<DBText> listTextTemp = GetInteractText(textNum, listDBText2);
            if (listTextTemp.Count == 0)
                return;
            // The data band runs from 1 unit below the header's bottom to 2 units below the last
            // number's bottom. Example: header bottom 500 and last number bottom 420 give rows
            // between 499 and 418.
            dUpY = textNum.Bounds.Value.MinPoint.Y - 1.0;
            dDownY = listTextTemp.Last().Bounds.Value.MinPoint.Y - 2.0;

            DBText textName = GetNearTextByName(textTitle2, listDBText2, "名称");
            if (textName == null)
                return;
            // 根据指定序号装配多个表格需要的对象数据（复杂）
            List<DBText> listTextName = new List<DBText>();
            // Every column repeats one pattern. The header nearest the title is found,
            // GetLeftRightRange sets dLeftX and dRightX from the horizontal lines with 25000.0
            // passed as its limit, and CollectTextInRange fills the column's list with PUB_TAB
            // texts inside that range and the shared band.
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textName, ref dLeftX, ref dRightX, 25000.0) == false)
                return;
            List<DBText> listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextName);

            // Headers match by Contains on space-stripped text, so 长 also matches longer labels;
            // the one nearest the title wins.
            DBText textLength = GetNearTextByName(textTitle2, listDBText2, "长");
            if (textLength == null)
                return;
            List<DBText> listTextLength = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textLength, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextLength);


            //宽度
            DBText textWidth = GetNearTextByName(textTitle2, listDBText2, "宽");
            if (textWidth == null)
                return;
            List<DBText> listTextWidth = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textWidth, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextWidth);

            //占地面积
            DBText textUseArea = GetNearTextByName(textTitle2, listDBText2, "占地面积");
            if (textUseArea == null)
                return;
            List<DBText> listTextUseArea = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textUseArea, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextUseArea);

            //建筑面积（地上）
            DBText textBuildAreaTop = GetNearTextByName(textTitle2, listDBText2, "建筑面积（地上）");
            if (textBuildAreaTop == null)
                return;
            List<DBText> listTextBuildAreaTop = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textBuildAreaTop, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextBuildAreaTop);


            //建筑面积（地下）
            DBText textBuildAreaDown = GetNearTextByName(textTitle2, listDBText2, "建筑面积（地下）");
            if (textBuildAreaDown == null)
                return;
            List<DBText> listTextBuildAreaDown = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textBuildAreaDown, ref dLeftX, ref dRightX, 25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextBuildAreaDown);

            //建筑层数
            DBText textBuildLayer = GetNearTextByName(textTitle2, listDBText2, "建筑层数");
            if (textBuildLayer == null)
                return;
            List<DBText> listTextBuildLayer = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textBuildLayer, ref dLeftX, ref dRightX, 25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextBuildLayer);

            //建筑高度
            DBText textBuildHeight = GetNearTextByName(textTitle2, listDBText2, "建筑高度");
            if (textBuildHeight == null)
                return;
            List<DBText> listTextBuildHeight = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textBuildHeight, ref dLeftX, ref dRightX, 25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextBuildHeight);

            //室内外高差
            DBText textHeightTop_Bottom = GetNearTextByName(textTitle2, listDBText2, "室内外高差");
            if (textHeightTop_Bottom == null)
                return;
            List<DBText> listTextHeightTop_Bottom = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textHeightTop_Bottom, ref dLeftX, ref dRightX, 25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextHeightTop_Bottom);

            //备注必须卡死右边界
            DBText textRemarkBuild = GetNearTextByName(textTitle2, listDBText2, "备注", true, textTitle2.Position.Y, dDownY);
            if (textRemarkBuild == null)
                return;
            List<DBText> listTextRemarkBuild = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textRemarkBuild, ref dLeftX, ref dRightX, 25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextRemarkBuild);


            // 根据序号确定"最小包围边界"（多个序号就有多个边界）
            List<double> listX = new List<double>();
            List<double> listY = new List<double>();
            List<DBText> listTextNum = new List<DBText>();
            foreach (DBText single in listTextTemp)
                listTextNum.Add(single);
           
            // Builds one row per serial number, with a row band reaching 0.8 text heights beyond
            // the number's bounds. Example: bounds Y 100 to 103 give 97.6 to 105.4, and each
            // column contributes the cell Collect_CellInfo finds in that band.
            foreach (DBText single in listTextNum)
            {
                Point3d ptMin = single.Bounds.Value.MinPoint;
                Point3d ptMax = single.Bounds.Value.MaxPoint;

                double dHeight = ptMax.Y - ptMin.Y;
                double dAreaTop = ptMin.Y - dHeight * 0.8;
                double dAreaBottom = ptMax.Y + dHeight * 0.8;
                Point3d ptCell = ptMin;

                // ptCell starts at the number's lower-left corner. A PUB_TEXT label containing the
                // row name replaces it, and the 长 lookup then receives it by ref and may change it
                // again before it becomes ptlocation.
                String sName = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextName);
                DBText text = listDBText22.Find(s => s.TextString.Contains(sName));
                if (text!= null)
                {
                    ptCell = text.Position;
                }
                String sLength = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextLength, ref ptCell);
                // name1 to name10 follow header order: 名称, 长, 宽, 占地面积, 建筑面积（地上）, 建筑面积（地下）, 建筑层数,
                // 建筑高度, 室内外高差, 备注.
                listShengchan_BuildingInfo.Add(new CNamesInfo() { index = (listShengchan_BuildingInfo.Count + 1).ToString(), name1 = sName,
                    name2 = sLength,
                    name3 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextWidth),
                    name4 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextUseArea),
                    name5 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextBuildAreaTop),
                    name6 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextBuildAreaDown),
                    name7 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextBuildLayer),
                    name8 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextBuildHeight),
                    name9 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextHeightTop_Bottom),
                    name10 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextRemarkBuild),
                    ptlocation = MathKit.Trans2XYZPoint(ptCell),
                });
            }
        }

        #endregion

        #region 03采集构筑物信息
        /// <summary>
        /// Same procedure as Collect_Grid2Info, applied to the 构筑物一览表 table. Its columns 名称, 长, 宽,
        /// 数量, 构筑物高度, 建筑面积 and 备注 go into name1 to name7 of listShengchan_StructInfo. Rows are
        /// paired by the same 0.8-height band around each serial number. A missing title, header or
        /// column range returns before any row is added.
        /// </summary>
        public void Collect_Grid22Info()
        {
            string strTextLayer = "PUB_TEXT";
            string strPlineLayer = "PUB_TAB";
            List<DBText> listDBText22 = CommonDeal.GetTextCommonByWindow(strTextLayer, LayoutManager.Current.CurrentLayout);
            List<DBText> listDBText2 = CommonDeal.GetTextCommonByWindow(strPlineLayer, LayoutManager.Current.CurrentLayout);

            List<DBText> listDBText222 = CommonDeal.GetTextCommonByWindow(strTextLayer, LayoutManager.Current.CurrentLayout);  // " 构筑物一览表"与“建筑物一览表”应该在相同图层
            string sLineLayer = "PUB_TAB";

           
            List<XDBBoundLine> listXDBBoundLine = new List<XDBBoundLine>();
            List<Polyline> listpl = CommonDeal.GetPlines(false, sLineLayer, LayoutManager.Current.CurrentLayout);
            List<Line> listline = CommonDeal.GetLineCommon(sLineLayer, LayoutManager.Current.CurrentLayout);
            List<XDBBoundLine> listLineBound = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlineBound = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listline, listLineBound);
            CommonDeal.TransPLine2XDBBoundLine(listpl, listPlineBound);
            listXDBBoundLine.Clear();
            foreach (XDBBoundLine temp in listLineBound)
            {
                if (MathKit.IsLineHorizal(temp) == true)
                {
                    listXDBBoundLine.Add(temp);
                }
            }
            foreach (XDBBoundLine temp in listPlineBound)
            {
                if (MathKit.IsLineHorizal(temp) == true)
                {
                    listXDBBoundLine.Add(temp);
                }
            }

            // The title must equal 构筑物一览表 exactly among the PUB_TEXT texts, while headers below it
            // match by Contains among the PUB_TAB texts.
            DBText textTitle22 = listDBText22.Find(s => s.TextString.Equals("构筑物一览表"));
            if (textTitle22 == null)
                return;

            double dLeftX = 0.0;
            double dRightX = 0.0;
            double dUpY = 0.0;
            double dDownY = 0.0;

            DBText textNum = GetNearTextByName(textTitle22, listDBText2, "序号");
            if (textNum == null)
                return;
            List<DBText> listTextTemp = GetInteractText(textNum, listDBText2);
            if (listTextTemp.Count == 0)
                return;

            // Same data band as the building list: 1 unit under the 序号 header down to 2 units
            // under the last number.
            dUpY = textNum.Bounds.Value.MinPoint.Y - 1.0;
            dDownY = listTextTemp.Last().Bounds.Value.MinPoint.Y - 2.0;

            // 找到要读的项目并且计算x范围
            DBText textName = GetNearTextByName(textTitle22, listDBText2, "名称");
            if (textName == null)
                return;
            List<DBText> listTextName = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textName, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            List<DBText> listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextName);


           //长度
           DBText textLength = GetNearTextByName(textTitle22, listDBText2, "长");
            if (textLength == null)
                return;
            List<DBText> listTextLength = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textLength, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextLength);


            //宽度
            DBText textWidth = GetNearTextByName(textTitle22, listDBText2, "宽");
            if (textWidth == null)
                return;
            List<DBText> listTextWidth = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textWidth, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextWidth);

            DBText textNumber = GetNearTextByName(textTitle22, listDBText2, "数量");
            if (textNumber == null)
                return;
            List<DBText> listTextNumber = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textNumber, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextNumber);

            //构筑物高度
            DBText textBuildAreaDown = GetNearTextByName(textTitle22, listDBText2, "构筑物高度");
            if (textBuildAreaDown == null)
                return;
            List<DBText> listTextBuildAreaDown = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textBuildAreaDown, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextBuildAreaDown);

            //建筑面积
            DBText textBuildArea = GetNearTextByName(textTitle22, listDBText2, "建筑面积");
            if (textBuildArea == null)
                return;
            List<DBText> listTextBuildArea = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textBuildArea, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextBuildArea);

            //备注必须卡死右边界
            DBText textRemarkStruct = GetNearTextByName(textTitle22, listDBText2, "备注", true, textTitle22.Position.Y, dDownY);
            if (textRemarkStruct == null)
                return;
            List<DBText> listTextRemarkStruct = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textRemarkStruct, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextRemarkStruct);


            //根据序号确定关键范围，非常推荐
            List<double> listX = new List<double>();
            List<double> listY = new List<double>();
            List<DBText> listTextNum = new List<DBText>();
            foreach (DBText single in listTextTemp)
                listTextNum.Add(single);
           
            foreach (DBText single in listTextNum)
            {
                Point3d ptMin = single.Bounds.Value.MinPoint;
                Point3d ptMax = single.Bounds.Value.MaxPoint;

                double dHeight = ptMax.Y - ptMin.Y;
                double dAreaTop = ptMin.Y - dHeight * 0.8;
                double dAreaBottom = ptMax.Y + dHeight * 0.8;
                Point3d ptCell = ptMin;
                String sName = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextName);
                DBText text = listDBText22.Find(s => s.TextString.Contains(sName));
                if (text != null)
                    ptCell = text.Position;

                // The 长 column is read with ptCell by ref here as well; its text becomes name2 and
                // the possibly updated ptCell becomes ptlocation.
                String sUseArea = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextLength, ref ptCell);

                listShengchan_StructInfo.Add(new CNamesInfo()
                {
                    index = (listShengchan_StructInfo.Count + 1).ToString(),
                    name1 = sName,
                    name2 = sUseArea,
                    name3 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextWidth),
                    name4 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextNumber),
                    name5 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextBuildAreaDown),
                    name6 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextBuildArea),
                    name7 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextRemarkStruct),
                    ptlocation = MathKit.Trans2XYZPoint(ptCell),
                });
            }
        }
        #endregion

        #region 01采集主要技术指标信息
        /// <summary>
        /// Reads the 生产生活房屋指标表 table; its 项目, 数量, 比例 and 备注 columns go into name1 to name4 of
        /// listShengchan_MainInfo. Afterwards every row is stamped with the same two corner points.
        /// Unlike the list tables, 备注 has no Y window here, and ptCell starts at the default origin
        /// rather than at the serial number.
        /// </summary>
        public void Collect_Grid1Info()
        {
            string strTextLayer = "PUB_TEXT";
            string strPlineLayer = "PUB_TAB";
            List<DBText> listDBText22 = CommonDeal.GetTextCommonByWindow(strTextLayer, LayoutManager.Current.CurrentLayout);
            List<DBText> listDBText2 = CommonDeal.GetTextCommonByWindow(strPlineLayer, LayoutManager.Current.CurrentLayout);

            string sLineLayer = "PUB_TAB";

          
            List<XDBBoundLine> listXDBBoundLine = new List<XDBBoundLine>();

            
             List<Polyline> listpl = CommonDeal.GetPlines(false, sLineLayer, LayoutManager.Current.CurrentLayout);
            List<Line> listline = CommonDeal.GetLineCommon(sLineLayer, LayoutManager.Current.CurrentLayout);
            List<XDBBoundLine> listLineBound = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlineBound = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listline, listLineBound);
            CommonDeal.TransPLine2XDBBoundLine(listpl, listPlineBound);
            listXDBBoundLine.Clear();
            foreach (XDBBoundLine temp in listLineBound)
            {
                if (MathKit.IsLineHorizal(temp) == true)
                {
                    listXDBBoundLine.Add(temp);
                }
            }
            foreach (XDBBoundLine temp in listPlineBound)
            {
                if (MathKit.IsLineHorizal(temp) == true)
                {
                    listXDBBoundLine.Add(temp);
                }
            }


            DBText textTitle2 = listDBText22.Find(s => s.TextString.Equals("生产生活房屋指标表"));
            if (textTitle2 == null)
                return;

            double dLeftX = 0.0;
            double dRightX = 0.0;
            double dUpY = 0.0;
            double dDownY = 0.0;
            // 找到第一行：
            DBText textNum = GetNearTextByName(textTitle2, listDBText2, "序号");
            if (textNum == null)
                return;
            List<DBText> listTextTemp = GetInteractText(textNum, listDBText2);
            if (listTextTemp.Count == 0)
                return;
            dUpY = textNum.Bounds.Value.MinPoint.Y - 1.0;
            dDownY = listTextTemp.Last().Bounds.Value.MinPoint.Y - 2.0;

            DBText textName = GetNearTextByName(textTitle2, listDBText2, "项目");
            if (textName == null)
                return;
            // 根据指定序号装配多个表格需要的对象数据（复杂）
            List<DBText> listTextName = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textName, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            List<DBText> listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextName);

            DBText textNumber = GetNearTextByName(textTitle2, listDBText2, "数量");
            if (textNumber == null)
                return;
            List<DBText> listTextNumber = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textNumber, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextNumber);


            //比例
            DBText textBuildRatio = GetNearTextByName(textTitle2, listDBText2, "比例");
            if (textBuildRatio == null)
                return;
            List<DBText> listTextBuildRatio = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textBuildRatio, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextBuildRatio);

            //备注
            DBText textRemarkBuild = GetNearTextByName(textTitle2, listDBText2, "备注");
            if (textRemarkBuild == null)
                return;
            List<DBText> listTextRemarkBuild = new List<DBText>();
            if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textRemarkBuild, ref dLeftX, ref dRightX,25000.0) == false)
                return;
            listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listTextRemarkBuild);


            List<double> listX = new List<double>();
            List<double> listY = new List<double>();
            // 根据序号确定"最小包围边界"（多个序号就有多个边界）

            List<DBText> listTextNum = new List<DBText>();
            foreach (DBText single in listTextTemp)
                listTextNum.Add(single);
         
            foreach (DBText single in listTextNum)
            {
                Point3d ptMin = single.Bounds.Value.MinPoint;
                Point3d ptMax = single.Bounds.Value.MaxPoint;

                double dHeight = ptMax.Y - ptMin.Y;
                double dAreaTop = ptMin.Y - dHeight * 0.8;
                double dAreaBottom = ptMax.Y + dHeight * 0.8;


                String sName = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextName);
                // ptCell stays at (0,0,0) unless the 数量 lookup sets it through ref.
                Point3d ptCell = new Point3d();
                String sNumber = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextNumber, ref ptCell);
                listShengchan_MainInfo.Add(new CNamesInfo()
                {
                    index = (listShengchan_MainInfo.Count + 1).ToString(),
                    name1 = sName,
                    name2 = sNumber,
                    name3 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextBuildRatio),
                    name4 = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listTextRemarkBuild),
                });
                // Both the serial number's position and the 数量 cell position feed the extents.
                // Example: X values 100, 180, 105, 182 and Y values 300, 300, 290, 290 give a
                // lower-left corner of (100, 290) and an upper-right corner of (182, 300).
                listX.Add(single.Position.X);
                listX.Add(ptCell.X);
                listY.Add(single.Position.Y);
                listY.Add(ptCell.Y);
            }
            listX.Sort();
            listY.Sort();

            if(listX.Count >0 && listY.Count>0)   //根据表格范围计算四个坐标，这样比首行数据精确的多
            {
                Point3d ptCenter = new Point3d((listX.First() + listX.Last()) *0.5, (listY.First() + listY.Last()) * 0.5,0.0);
                Point3d ptLeftDown = new Point3d(listX.First(), listY.First(),0.0);
                Point3d ptRightUp = new Point3d(listX.Last(), listY.Last(),0.0);
                // All rows get the same corners, because the corners describe the whole table
                // rather than a single row.
                foreach (CNamesInfo single in listShengchan_MainInfo)
                {
                    single.ptLeftDown = MathKit.Trans2XYZPoint(ptLeftDown);
                    single.ptRightUp = MathKit.Trans2XYZPoint(ptRightUp);
                }
            }
        }

        #endregion
        #region 采集CAD专业控制点坐标
        /// <summary>
        /// Reads the coordinate tables under the PUB_TEXT title containing 结构外轮廓坐标表; their headers,
        /// cells and border lines are on layer 0. Each 点号 header below the title starts a
        /// sub-table, and the sub-tables are visited left to right. In each one, the point number,
        /// 坐标X and 坐标Y cells are paired row by row into CPointInfo entries appended to
        /// listShengchan_PointInfo. Texts here come from GetTextCommon with an empty second
        /// argument, not from the layout window.
        /// </summary>
        public void Collect_ControlPoint()
        {

            string strTextLayer = "PUB_TEXT";
            string strPlineLayer = "0";
            List<DBText> listDBText22 = CommonDeal.GetTextCommon(strTextLayer, "");
            List<DBText> listDBText2 = CommonDeal.GetTextCommon(strPlineLayer, "");

            string sLineLayer = "0";
            List<XDBBoundLine> listXDBBoundLine = new List<XDBBoundLine>(); //所有横线的边界线
            List<Line> listLine = CommonDeal.GetLineCommonByWindow(sLineLayer,LayoutManager.Current.CurrentLayout);
            List<Polyline> listPolyLineAll = CommonDeal.GetPlines(true,sLineLayer, LayoutManager.Current.CurrentLayout);

            List<XDBBoundLine> listLineBound = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlineBound = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, listLineBound);
            CommonDeal.TransPLine2XDBBoundLine(listPolyLineAll, listPlineBound);
            foreach(XDBBoundLine temp in listLineBound)
            {
                if(MathKit.IsLineHorizal(temp))
                {
                    listXDBBoundLine.Add(temp);
                }
            }
            foreach (XDBBoundLine temp in listPlineBound)
            {
                if (MathKit.IsLineHorizal(temp))
                {
                    listXDBBoundLine.Add(temp);
                }
            }

            double dLeftX = 0.0;
            double dRightX = 0.0;
            double dUpY = 0.0;
            double dDownY = 0.0;
            DBText textTitle = listDBText22.Find(s => s.TextString.Contains("结构外轮廓坐标表"));
            if (textTitle == null)
                return;

            // Every layer-0 text below the title that contains 点号 counts as a sub-table header;
            // sorting by X makes the output follow the tables from left to right.
            List<DBText> listPtNumToDel = listDBText2.FindAll(s => (s.Position.Y < textTitle.Position.Y && s.TextString.Contains("点号")));
            if (listPtNumToDel == null)
                return;


            listPtNumToDel.Sort((t1, t2) => t1.Position.X.CompareTo(t2.Position.X));

            // 遍历序号:进入重要的循环 
            foreach (DBText single in listPtNumToDel)
            {
                Point3d ptMax = single.Bounds.Value.MaxPoint;
                // The 坐标X and 坐标Y headers are looked up from the 点号 header's upper-right corner.
                // If either is missing, only this sub-table is skipped. By contrast, an empty
                // number column or a failed range below ends the whole method, dropping the
                // sub-tables to its right.
                DBText textTemp = CommonDeal.GetNearTextByPoint(ptMax, listDBText2, "坐标X", -1.0, false, -1.0, true);
                if (textTemp == null)
                    continue;
                DBText textYPos = CommonDeal.GetNearTextByPoint(ptMax, listDBText2, "坐标Y", -1.0, false, -1.0, true);
                if (textYPos == null)
                    continue;

                // This is CommonDeal's GetInteractText, not the method of the same name in this
                // class.
                List<DBText> listNum = CommonDeal.GetInteractText(single, listDBText2);
                if (listNum.Count == 0)
                    return;
                dUpY = single.Bounds.Value.MinPoint.Y - 1.0;
                // Here the band bottom is 1 unit below the last number, against 2 units in the
                // list tables.
                dDownY = listNum.Last().Bounds.Value.MinPoint.Y - 1.0; //减下来一个单位

                List<DBText> listXPos= new List<DBText>();
                if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textTemp, ref dLeftX, ref dRightX, 25000.0) == false)
                    return;
                List<DBText> listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listXPos);



                List<DBText> listYPos = new List<DBText>();
                if (CommonDeal.GetLeftRightRange(listXDBBoundLine, textYPos, ref dLeftX, ref dRightX, 25000.0) == false)
                    return;
                listTextNew = CommonDeal.CollectTextInRange(dLeftX, dRightX, dUpY, dDownY, listDBText2, listYPos);


               List<string> listNumString = new List<string>();
                List<CPointInfo> listInfo = new List<CPointInfo>();
                List<DBText> listNum2 = new List<DBText>();
                foreach (DBText single1 in listNum)
                {
                    listNum2.Add(single1);
                }
                // Rows use a band of only 0.2 text heights around each number. Example: bounds 50
                // to 52.5 give 49.5 to 53.0, narrower than the 0.8 used for the list tables.
                foreach (DBText number in listNum2)
                {
                    Point3d ptMinNum = number.Bounds.Value.MinPoint;
                    Point3d ptMaxNum = number.Bounds.Value.MaxPoint;
                    double dHeight = ptMaxNum.Y - ptMinNum.Y;
                    double dAreaTop = ptMinNum.Y - dHeight * 0.2;
                    double dAreaBottom = ptMaxNum.Y + dHeight * 0.2;
             
                    
          
                    Point3d ptCell = new Point3d();
                    String sName = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listNum);
                    String sNameX = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listXPos);
                    String sNameY = CommonDeal.Collect_CellInfo(dAreaTop, dAreaBottom, listYPos);
                    try
                    {
                        ptCell = new Point3d(Convert.ToDouble(sNameY), Convert.ToDouble(sNameX), 0.0);
                    }
                    catch (Exception ex)
                    {
                        dHeight = 0;
                    }
             
                    listInfo.Add(new CPointInfo()
                    {
                        Num = sName,
                        XPos = sNameX,
                        YPos = sNameY,
                        location = MathKit.Trans2XYZPoint(ptCell),

                    });
                }
                foreach (CPointInfo single1 in listInfo)
                {
                    listShengchan_PointInfo.Add(single1);
                }
            }
            #endregion
        }

        /// <summary>
        /// Finds the texts stacked below textNum in its column by sweeping a probe downward one
        /// step at a time. A text matches when its bounds diagonal crosses the probe; failing that,
        /// it matches when it crosses a horizontal line at the probe's lower end. At most one text
        /// is taken per step. Matches come back top to bottom and are removed from listTextPos,
        /// which is the caller's list.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos,double dblLeft = 0.0, double dblRight = 0.0)
        {
            Point3d ptMin = textNum.Bounds.Value.MinPoint;;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;

            // The step is 1.2 text heights; for example, a header 3 units tall moves the probe 3.6
            // units per pass.
            double dYHeight = (ptMax.Y - ptMin.Y) * 1.2;
            // ptMin becomes the upper-left corner and ptMax the lower-right corner, widened by
            // dblLeft and dblRight, so the probe runs diagonally across the header's box.
            ptMax = new Point3d(ptMax.X + dblRight, ptMin.Y, 0);
            ptMin = new Point3d(ptMin.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);   //比自身要高

            Point3d ptMid = MathKit.GetMidPoint3d(ptMin, ptMax);

            List<DBText> listReturn = new List<DBText>();
            int iRepeatNum = 0;
            for (int i = 1; i < 10000; ++i)  //主要针对序号在某列总为首行的情况
            {
                ptMin -= Vector3d.YAxis * dYHeight;
                ptMax -= Vector3d.YAxis * dYHeight; //Y相差一个文字高度相当于扫出一条线；

                XDBBoundLine lineTemp = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin, ptMax);

                // iRepeatNum counts consecutive steps without a match and is reset by every match.
                ++iRepeatNum; //所谓的重复次数只是作为文本之间缺口的标记。
                int iFindNum = 0; //只要有一个能交，那么缺口就至少有一；

                foreach (DBText item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;
                    Point3d ptMin1 = item.Bounds.Value.MinPoint;
                    Point3d ptMax1 = item.Bounds.Value.MaxPoint;
                    ptMin1 = new Point3d(ptMin1.X, ptMin1.Y, 0.0);
                    ptMax1 = new Point3d(ptMax1.X, ptMax1.Y, 0.0);
                    XDBBoundLine lineTemp1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin1, ptMax1);
                    XDBXYZ ptTemp = new XDBXYZ();
                    bool blnIsCross = CGeo.linelineInterPoint(lineTemp, lineTemp1,ptTemp);
                    if (blnIsCross == true)
                    {
                        if (listReturn.Where(x => x.Handle == item.Handle).FirstOrDefault() == null)
                        {
                            listReturn.Add(item);
                            iFindNum++;
                            iRepeatNum = 0;
                            // Removing the match keeps it from being found again in a later step,
                            // and the caller's list loses it too.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;  //每次循环只能匹配一个，找一个就跳转吧；不然可能会找到两个，浪费时间
                        }
                    }
                    else
                    {
                        // Fallback probe: a horizontal line across the probe's width at its lower
                        // Y, which can catch texts the diagonal misses.
                        Point3d ptMin2 = new Point3d(ptMin.X, ptMax.Y, 0.0);
                        Point3d ptMax2 = new Point3d(ptMax.X, ptMax.Y, 0.0); //第二根线，绕到线段上面；
                        XDBBoundLine lineTemp2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin2, ptMax2);
                        blnIsCross = CGeo.linelineInterPoint(lineTemp2, lineTemp1, ptTemp);
                        if (blnIsCross == true)
                        {
                            if (listReturn.Where(x => x.Handle == item.Handle).FirstOrDefault() == null)
                            {
                                listReturn.Add(item);
                                iFindNum++;
                                iRepeatNum = 0;
                                listTextPos.RemoveAll(s => s.Handle == item.Handle);
                                break;
                            }
                        }
                    }
                }
                // Four empty steps in a row end the sweep. Example: with a 3.6 step, a gap of 14.4
                // units below the last number stops it. Without such a gap the loop stops after
                // 9999 steps.
                if (iFindNum == 0 && iRepeatNum == 4)
                {
                     break; //正常情况下的退出
                }
            }
            return listReturn; 
        }

        /// <summary>
        /// 目前无法根据文字窗口过滤（因此只能放在某个范围内查找文字）
        /// </summary>
        /// <param name="listTextPos"></param>
        /// <param name="sTextName"></param>
        /// <returns></returns>
        public DBText GetNearTextByName(DBText textTile,List<DBText> listTextPos, string sTextName, bool blnCheckUpDown = false,double dYUp = -1.0, double dYDown = -1.0)
        {
            // Considers texts whose trimmed, space-free string contains sTextName and whose
            // insertion Y is not above the bottom of the title's bounds. With blnCheckUpDown set,
            // the Y must also lie between dYDown and dYUp. Among these, it returns the text whose
            // insertion point is nearest the title's insertion point.
            Point3d ptSource = textTile.Position;
            Point3d ptMin = textTile.Bounds.Value.MinPoint;
            Point3d ptMax = textTile.Bounds.Value.MaxPoint;

            int iIndex = 0;
            double dblReturn = 999999999.0;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string sText = listTextPos[i].TextString;
                sText = sText.Trim();
                sText = sText.Replace(" ", "");   //找到文本最近的文本，执行此操作
                if (sText.Contains(sTextName) == false)
                    continue;
                if (listTextPos[i].Position.Y > ptMin.Y)  //必须在标题下方
                    continue;
                if (blnCheckUpDown == true)
                {
                    if (listTextPos[i].Position.Y > dYUp)
                        continue;
                    if (listTextPos[i].Position.Y < dYDown)
                        continue;
                }
                double dblDis = listTextPos[i].Position.DistanceTo(ptSource);
                if (dblDis < dblReturn)
                {
                    dblReturn = dblDis;
                    iIndex = i;
                }
            }
            // dblReturn stays at the 999999999 sentinel when nothing qualifies; the 999999 test
            // also rejects a match farther than that from the title.
            if (dblReturn > 999999.0)
                return null;
            return listTextPos[iIndex];
        }

        /// <summary>
        /// 获取用地红线（可能有误）
        /// </summary>
        private void GetRedLineInfo()
        {
            // Collects the vertices of the first closed LWPOLYLINE on layer 用地红线 into
            // listShengchan_RedLineInfo, adding a point at the middle of each arc segment. Open
            // polylines are skipped, and the loop stops after the first closed one. XPos and YPos
            // are the polyline's own 2D coordinates formatted with en-US, so the decimal separator
            // is a period; location holds the viewport-mapped point.
            listShengchan_RedLineInfo.Clear(); //获取用地红线

            TypedValue[] filList = new TypedValue[] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), new TypedValue((int)DxfCode.LayerName, "用地红线"), };
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            CultureInfo info = new CultureInfo("en-US");

            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult psr = ed.SelectAll(filter);

            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();

                // status1 turns green as soon as any polyline exists on the layer, before the
                // closed test runs.
                if(ids.Length >0)
                {
                    status1.Text = "提取成功";
                    Color c = Color.FromRgb(0, 255, 0);
               
                    status1.Foreground = new SolidColorBrush(c);
                }

                for (int i = 0; i < ids.Length; i++)
                {

                    // The GetObject call relies on the transaction Button_Click has open.
                    Polyline pline = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                    if (pline.Closed == false)
                        continue;
                    int iVetexTotalNum = pline.NumberOfVertices;
                        
                    for (int m = 0; m < iVetexTotalNum; m++)
                    {
                        Point2d ptNow = pline.GetPoint2dAt(m);
                        Point2d ptTemp = CommonDeal.TransMovePointbyViewPort_2d(m_vp, ptNow);
                        // Vertex entries are numbered m + 1 and keep one decimal.
                        listShengchan_RedLineInfo.Add(new CPointInfo()
                        {
                            Num = (m + 1).ToString(),
                            XPos = ptNow.X.ToString("f1", info),
                            YPos = ptNow.Y.ToString("f1", info),
                            location = MathKit.Trans2XYZPoint(ptTemp),

                        });  //获取顶点
                        SegmentType type = pline.GetSegmentType(m);
                        if (type == SegmentType.Arc)
                        {
                            CircularArc2d arc = pline.GetArcSegment2dAt(m);
                            Point2d ptRefStart = pline.GetPoint2dAt(m);  //圆弧中间再生成一个顶点
                            // (m + 1) % count wraps the last segment back to vertex 0, which is
                            // the closing segment of a closed polyline.
                            Point2d ptRefEnd = pline.GetPoint2dAt((m + 1) % iVetexTotalNum);
                            Point2d ptTempMid1 = CommonDeal.CalculatePolylineArcMidpoint(arc, ptRefStart, ptRefEnd);

                            //求真实的ptMid
                            ptTemp = CommonDeal.TransMovePointbyViewPort_2d(m_vp, ptTempMid1);
                            // Arc midpoints take their number from the running list count and keep
                            // three decimals.
                            listShengchan_RedLineInfo.Add(new CPointInfo()
                            {
                                Num = (listShengchan_RedLineInfo.Count + 1).ToString(),
                                XPos = ptTempMid1.X.ToString("f3", info),
                                YPos = ptTempMid1.Y.ToString("f3", info),
                                location = MathKit.Trans2XYZPoint(ptTemp),

                            });  //获取顶点
                        }
                    }
                    break;
                }
            }
            Document doc1 = Application.DocumentManager.MdiActiveDocument;
            if (listShengchan_RedLineInfo.Count > 0)
            {
                doc1.Editor.WriteMessage("找到用地红线了");
            }
        }
        /// <summary>
        /// Hides the window so the user can pick in the drawing. If CommonDeal.GetEntityByWindow
        /// returns false, the window comes back with the data already cleared.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
         
            ClearData();
          

            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (CommonDeal.GetEntityByWindow() == false)
            {
                this.Show();
                return;
            }

            #region 作为结构化文档改为保存地图文件
            // Exports layer 规划审查_用地红线 to 登图文件.dwg in the e_BigwayShengchan export folder. An
            // exception is only written to the command line, and extraction continues.
            try
            {
                string sPath = "登图文件.dwg";
                sPath = OutputBdbManager.GetExportFolder(BdbProfessionType.e_BigwayShengchan) + sPath;
                CommonDeal.ExportEntityByLayer("规划审查_用地红线", sPath);
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage("捕捉到导出登图的异常：" + ex.Message + "\n");
            }
           

            #endregion

            #region //根据结果绘图
      
            this.Show();
            // All collectors run inside one transaction, so their GetObject calls have a top
            // transaction to read through. Each collector rereads the drawing on its own and fills
            // its own collection.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                Collect_Grid1Info();
                Collect_Grid2Info();
                Collect_Grid22Info();
                Collect_ControlPoint();
                GetRedLineInfo();
                tr.Commit();
            }
            // A status label turns green only when its collection received rows.
            Color c2 = Color.FromRgb(0, 255, 0);
            if (listShengchan_MainInfo.Count>0)
            {
                status1.Text = "提取成功";

                status1.Foreground = new SolidColorBrush(c2);
            }
            if (listShengchan_BuildingInfo.Count > 0)
            {
                status2.Text = "提取成功";
               
                status2.Foreground = new SolidColorBrush(c2);
            }
            if(listShengchan_StructInfo.Count > 0)
            {
                status22.Text = "提取成功";
             
                status22.Foreground = new SolidColorBrush(c2);
         
            }
            if(listShengchan_PointInfo.Count >0)
            {
                status3.Text = "提取成功";

                status3.Foreground = new SolidColorBrush(c2);
            }
            #endregion
        }

        /// <summary>
        /// Checks the project name, the three table collections and the selected plot style, in
        /// that order, and stops at the first failure with a warning.
        /// </summary>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示",
                                 MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if(IsHaveNullDatas())
                return;
            // The combo's SelectedItem, not its text, decides the style; with nothing selected,
            // the export stops.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem != null ? ComboStyleSheet.SelectedItem.ToString() : string.Empty;
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示",
                                 MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            #region 生产生活用房导出
            // Replaces OutputBdbManager.m_totalData with a new TotalData, which
            // InitDataInfo_Shengchan fills before the project name is stamped on it. The
            // self-check window then shows modally, and the e_BigwayShengchan export runs only if
            // that window reports IsExport.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_Shengchan();
            TotalData data = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            
            {
                RedactionManager.UI.CheckTable.SelfCheck_ShengChan window = RedactionManager.UI.CheckTable.SelfCheck_ShengChan.GetInstance(data, true);
                window.WindowState = WindowState.Normal;
                window.ShowDialog();
                if (window.IsExport)
                {
                    OutputBdbManager.exportbdbByType(BdbProfessionType.e_BigwayShengchan, true,"","",CommonDeal.m_StyleSheet);
                }
            }
            #endregion
        }
    }
}
