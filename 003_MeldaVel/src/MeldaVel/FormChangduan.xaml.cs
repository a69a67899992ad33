/*
 * Collects tables from the active AutoCAD drawing into static observable collections that back the
 * window's data grids, then passes them to an export step. Button_Click clears the collections and
 * exports one layer to a separate DWG. Inside a single transaction it then runs the collectors for
 * the indicator table, the building and structure lists, the coordinate table and the design
 * notes. Each table collector finds a title text, finds column headers near it, walks down the
 * serial-number column with GetInteractText to find the rows, and reads each row's cells inside a
 * Y band around that row. Button_output checks that a project name, the three required tables and
 * a plot style are present, shows a self-check dialog, and exports only when that dialog reports
 * IsExport. The collections are static, so every window instance shares the same data until
 * ClearData empties it.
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
using Autodesk.AutoCAD.Internal;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.AutoCAD.PlottingServices;
using GeolibAdapter;
using MeldaVel.interactive.input;
namespace MeldaVel
{
    /// <summary>
    /// FormChangduan.xaml 的交互逻辑
    /// </summary>
    public partial class FormChangduan : Window
    {
        /// <summary>
        /// Rows of the indicator table. The constructor binds this to Grid1, and Collect_Grid1Info
        /// appends to it and stamps every row with the table's extent corners.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listChangzhan_MainInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// Rows of the building list, bound to Grid2 and appended by Collect_Grid2Info; each row's
        /// index is the collection count plus one at the time it is added.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listChangzhan_BuildingInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// Rows of the structure list, bound to Grid22 and appended by Collect_Grid22Info, which
        /// keeps each row's own serial text from the drawing as the index.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listChangzhan_StructInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// Coordinate rows bound to Grid3. GetTextPoints and Collect_ControlPoint2 only append to
        /// it and only ClearData empties it, so collecting again without clearing adds to the rows
        /// already there.
        /// </summary>
        public static ObservableCollection<CPointInfo> listChangzhan_PointInfo = new ObservableCollection<CPointInfo>();
        /// <summary>
        /// Vertices of the site red line. This list is not bound to a grid here and ClearData does
        /// not empty it; GetRedLineInfo clears it itself each time it runs.
        /// </summary>
        public static ObservableCollection<CPointInfo> listChangzhan_RedLineInfo = new ObservableCollection<CPointInfo>();
        //20231121 设计说明
        public static ObservableCollection<CCoutInfo> listChangzhan_DesignInfo = new ObservableCollection<CCoutInfo>();
        
        /// <summary>
        /// Project name copied from the projectName text box by both buttons. Button_output refuses
        /// to export while it is empty and writes it into the export data.
        /// </summary>
        public static string sProjectName;
        /// <summary>
        /// Viewport passed to CommonDeal.TransMovePointbyViewPort_2d when red-line vertices are
        /// mapped to their display locations.
        /// </summary>
        private Viewport m_vp = null;
        /// <summary>
        /// Binds each grid to its static collection, then empties the collections, fills the plot
        /// style combo from the active layout, and hooks the Esc and resize handlers. Rows appended
        /// later appear in the grids through the collections' change notifications.
        /// </summary>
        public FormChangduan()
        {
            InitializeComponent();

            //页面控件和后台数据绑定
            Grid1.DataContext = listChangzhan_MainInfo;
            Grid2.DataContext = listChangzhan_BuildingInfo;
            Grid22.DataContext = listChangzhan_StructInfo;
            Grid3.DataContext = listChangzhan_PointInfo;
            Grid5.DataContext = listChangzhan_DesignInfo;
            // The collections are static, so this discards anything an earlier window instance
            // collected; the red-line list is left as it is.
            ClearData();

            //获取当前图框下，的所有打印样式
            AutoCAD.AcadDocument thisDrawing = (AutoCAD.AcadDocument)Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.GetAcadDocument();
            // GetAcadDocument returns the COM document object, and its active layout supplies the
            // names of the plot style tables, which become the combo's items.
            string[] plotStyleSheets = thisDrawing.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = plotStyleSheets;
            // Preselects a style by its text. Button_output reads SelectedItem, not Text, and
            // refuses to export when SelectedItem is null.
            ComboStyleSheet.Text = "monochrome.ctb";

            // Esc closes the window through SignatureWindow_KeyDown; SizeChanged keeps the four
            // stack panels matched to the window width.
            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);
        }

        /// <summary>
        /// 清空数据，重新采集
        /// </summary>
        private void ClearData()
        {
            // Empties the grid-bound collections in place rather than replacing them, so the
            // DataContext bindings set in the constructor stay attached to the same objects.
            listChangzhan_MainInfo.Clear();
            listChangzhan_BuildingInfo.Clear();
            listChangzhan_StructInfo.Clear();
            listChangzhan_PointInfo.Clear();
            listChangzhan_DesignInfo.Clear();
        }

        /// <summary>
        /// 判断3个核心表格是否有空表的情况
        /// </summary>
        /// <returns></returns>
        private bool IsHaveNullDatas()
        {
            // Only the indicator, building and structure tables are required; empty coordinate or
            // design tables do not block export. The method returns true after warning the user,
            // and that makes Button_output stop.
            if (listChangzhan_MainInfo.Count == 0 || listChangzhan_BuildingInfo.Count == 0 || listChangzhan_StructInfo.Count == 0)
            {
                System.Windows.MessageBox.Show("【场段指标表】、【建筑物一览表】、【构筑物一览表】这三个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 禁发UI窗口布局自动拉伸
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            // Each stack panel follows the window's Width on every size change.
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack22.Width = this.Width;
            stack3.Width = this.Width;

            // While the window is maximized, the panels get a fixed width of 1940 in place of the
            // window's Width.
            if (this.WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
                stack22.Width = 1940;
                stack3.Width = 1940;
            }
        }

        /// <summary>
        /// 当UI关闭时调起此方法
        /// 提取重置CAD的命令因子
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // When the window closes, the LISP expression (command ^C) is queued to the active
            // document's command line with echo on. SendStringToExecute runs it asynchronously,
            // not inside this handler.
            var doc = Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Closes the window on Esc; all other keys pass through.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 根据指定的cad文字内容,获取周围的闭合多段线图形名称
        /// 返回区域内数值最高的一项及其对应的名称
        /// </summary>
        /// <param name="strTable">参照文字内容</param>
        /// <param name="strListContent">要获取的文字内容</param>
        /// <param name="sTextLayer">文字所在图层</param>
        /// <param name="sPLineLayer">多段线所在图层</param>
        /// <returns>返回数值最高的名称及数值</returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // For every label in strListContent, finds the copy of that label nearest the strTable
            // text and boxes it between the nearest curves below it and to its left and right. The
            // PUB_TAB texts inside that box are read top to bottom. The label 名称 fills
            // listResult1, and any other label overwrites listResult2, so the last non-name label
            // wins. The result pairs the largest numeric value in listResult2 with the name at the
            // same row index.
            List<string> listResult1 = new List<string>();
            List<string> listResult2 = new List<string>();

            foreach (string s in strListContent)
            {
                DBText targerText1 = GetTargerText(sTextLayer, strTable, s);
                // A label that cannot be found, or (next check) a side with no bounding curve,
                // ends the method with an empty list instead of a partial result.
                if (targerText1 == null) return new List<string>();
                List<Curve> listLine1 = GetNearrestLine(sPLineLayer, targerText1, 1);//图元下侧一条线段+上侧一条线段
                List<Curve> listLine2 = GetNearrestLine(sPLineLayer, targerText1, 2);//图元左侧一条线段+右侧一条线段
                if (listLine1.Contains(null) || listLine2.Contains(null)) return new List<string>();

                // listLine1[1] is the nearest curve below the label, and listLine2[0] and [1] are
                // the nearest curves to its right and left. Projecting the side curves' start
                // points onto the lower curve gives the two bottom corners; the side curves' end
                // points give the other two corners of the window polygon.
                Point3d point_1 = listLine1[1].GetClosestPointTo(listLine2[0].StartPoint, false);
                Point3d point_2 = listLine1[1].GetClosestPointTo(listLine2[1].StartPoint, false);
                Point3dCollection checkPoints = new Point3dCollection(new Point3d[]{
                    point_1, point_2,listLine2[1].EndPoint,listLine2[0].EndPoint});
                //收到建筑体位置的信息
                if (s == "名称") listResult1 = GetTextInEdge("PUB_TAB", checkPoints, "Y");
                else listResult2 = GetTextInEdge("PUB_TAB", checkPoints, "Y");
            }
            List<string> listResult3 = new List<string>(listResult2);
            // Sorts a copy in descending numeric order so that listResult2 keeps its row order;
            // double.Parse throws if any collected cell is not a number. Example: listResult2 =
            // ["12.5", "30", "8"] sorts to ["30", "12.5", "8"], IndexOf gives 1, and the result is
            // [listResult1[1], "30"].
            listResult3.Sort((a, b) => { return double.Parse(b).CompareTo(double.Parse(a)); });
            // IndexOf returns the first row holding that string, so equal maxima resolve to the
            // upper row. Names and values are matched only by their position after the Y sort.
            int i = listResult2.IndexOf(listResult3[0]);
            List<string> listResult4 = new List<string> { listResult1[i], listResult2[i] };
            return listResult4;
        }

        /// <summary>
        /// 获取建筑体的面积
        /// 根据strContent的文字,获取周围的闭合多段线图形面积
        /// </summary>
        /// <param name="strTable">参照文字内容</param> <param name="strContent">图元中包含的文字内容</param> <param name="sPLineLayer">多段线所在图层</param>
        /// <returns></returns>
        /// 
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Finds the strContent label nearest strTable and takes the nearest curves above and
            // below it; GetNearrestLine with type 1 returns them as [above, below]. Their
            // endpoints form a four-corner window, the PUB_TAB texts inside it are read left to
            // right, and the text immediately after strContent is returned. The result is an empty
            // string when the label is missing or nothing follows it.
            DBText buildingText = GetTargerText(sTextLayer, strTable, strContent);//找到XX平面尺寸
            if (buildingText == null) return "";

            List<Curve> listLine = GetNearrestLine(sPLineLayer, buildingText, 1);//图元下侧一条线段+上侧一条线段
            // The corners run along the upper curve from start to end and back along the lower
            // curve from end to start. When both curves are drawn in the same direction, this
            // order keeps the polygon from crossing itself.
            Point3dCollection checkPoints = new Point3dCollection(new Point3d[]{
                    listLine[0].StartPoint,
                    listLine[0].EndPoint,
                    listLine[1].EndPoint,
                    listLine[1].StartPoint});
            // The text layer here is fixed to PUB_TAB; sTextLayer only takes part in the label
            // lookup above.
            List<string> strTextlist = GetTextInEdge("PUB_TAB", checkPoints, "X"); //收到建筑体位置的信息
            return GetNextString(strTextlist, strContent);
        }
        #region 下面几个GetNearTextByName开头，都是获取最近文字构件的方法集合

        /// <summary>
        /// 对文字位置进行筛查，获取目标文字的Text类型
        /// </summary>
        /// <param name="sTextLayer">文字层</param>
        /// <param name="sOriginalText">附近文字</param>
        /// <param name="sTargerText">目标文字</param>
        /// <returns></returns>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every TEXT entity in the drawing for the reference string and the target
            // string, then returns the target copy whose insertion point is closest to the
            // reference. Only exact TextString matches count. If several texts equal
            // sOriginalText, the last one scanned becomes the reference; if sOriginalText equals
            // sTargerText, every match goes to the reference and the method returns null.
            List<DBText> textList = new List<DBText>();
            DBText textOriginal = null;
            DBText textTarger = null;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            //构造筛选集,获取符合条件的线
            TypedValue[] tvs = new TypedValue[1]
                {
                        new TypedValue((int)DxfCode.Start, "TEXT")
                   };

            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult rs = ed.SelectAll(sf);
            if (rs.Status == PromptStatus.OK)
            {
                ObjectId[] ids = rs.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    // ObjectId.GetObject opens through the top transaction, so a transaction must
                    // already be active when this runs.
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null) continue;
                    // The selection filter admits only TEXT entities, so the cast to DBText holds.
                    DBText pText = (DBText)obj;

                    if (pText.TextString == sOriginalText) textOriginal = pText;//目标文字
                    else if (pText.TextString == sTargerText) textList.Add(pText);
                }
            }

            // Null comes back when there is no reference text or no target candidate.
            if (textList.Count == 0 || textOriginal == null) return null;
            double dMinDist = textList[0].Position.DistanceTo(textOriginal.Position);
            foreach(DBText item in textList)
            {
                // The comparison uses <=, so among equally distant targets the last one in the
                // list wins.
                if(item.Position.DistanceTo(textOriginal.Position)<= dMinDist)
                {
                    textTarger = item;
                    dMinDist = item.Position.DistanceTo(textOriginal.Position);
                }
            }

            return textTarger;
        }

        /// <summary>
        /// 根据Cad文字获取周围多段线
        /// </summary>
        /// <param name="sPLineLayer">多段线所在图层</param>
        /// <param name="pText">获取的文字</param>
        /// <param name="iType">方向，1：X轴方向；2：Y轴方向</param>
        /// <returns></returns>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Returns a two-element list of the nearest LINE or LWPOLYLINE curves on sPLineLayer
            // around the text's insertion point; an element is null when no curve qualifies on
            // that side. Type 1 keeps curves whose X span covers the text and returns [nearest
            // above, nearest below] by start-point Y. Type 2 keeps curves whose Y span covers the
            // text and returns [nearest right, nearest left] by start-point X. Any other iType
            // returns [null, null].
            Curve pLine1 = null;
            Curve pLine2 = null;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            //构造筛选集,获取符合条件的线
            TypedValue[] tvs = new TypedValue[]
                {
                        new TypedValue((int)DxfCode.Operator,"<or"),
                        new TypedValue((int)DxfCode.Operator,"<and"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                        new TypedValue((int)DxfCode.Operator,"and>"),
                        new TypedValue((int)DxfCode.Operator,"<and"),
                        new TypedValue((int)DxfCode.Start, "LINE"),
                        new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                        new TypedValue((int)DxfCode.Operator,"and>"),
                        new TypedValue((int)DxfCode.Operator,"or>")
                   };

            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult rs = ed.SelectAll(sf);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (rs.Status == PromptStatus.OK)
            {
                ObjectId[] ids = rs.Value.GetObjectIds();
                // Nothing is modified, so the transaction is disposed without Commit.
                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Both filtered types derive from Curve, so the cast is valid. Only
                        // StartPoint and EndPoint are examined, so a polyline's intermediate
                        // vertices play no part.
                        Entity ent = (Entity)ts.GetObject(ids[i], OpenMode.ForRead, true);
                        if (ent == null) continue;
                        Curve pLine = (Curve)ent;

                        if (iType == 1)
                        {
                            //确定x轴区间范围
                            if ((pLine.StartPoint.X < pText.Position.X && pLine.EndPoint.X < pText.Position.X) || (pLine.StartPoint.X > pText.Position.X && pLine.EndPoint.X > pText.Position.X)) continue;

                            // The first qualifying curve on each side seeds the running best, so
                            // the distance comparison below always has a curve to compare against.
                            if (pLine1 == null && pLine.StartPoint.Y >= pText.Position.Y) pLine1 = pLine;//确定上边界值
                            if (pLine2 == null && pLine.StartPoint.Y <= pText.Position.Y) pLine2 = pLine;//确定下边界值

                            // Distance is measured from the start point only, and <= lets a later
                            // curve at the same distance replace the current one. Example: with
                            // the text at Y=100 and candidates starting at Y=120 and Y=105, pLine1
                            // ends at the Y=105 curve.
                            if (pLine.StartPoint.Y >= pText.Position.Y && pLine.StartPoint.Y - pText.Position.Y <= pLine1.StartPoint.Y - pText.Position.Y) pLine1 = pLine;
                            else if (pLine.StartPoint.Y <= pText.Position.Y && pText.Position.Y - pLine.StartPoint.Y <= (pText.Position.Y - pLine2.StartPoint.Y)) pLine2 = pLine;
                        }
                        else if (iType == 2)
                        {
                            //确定y轴区间范围
                            if ((pLine.StartPoint.Y < pText.Position.Y && pLine.EndPoint.Y < pText.Position.Y) || (pLine.StartPoint.Y > pText.Position.Y && pLine.EndPoint.Y > pText.Position.Y)) continue;

                            if (pLine1 == null && pLine.StartPoint.X >= pText.Position.X) pLine1 = pLine;//确定右边界值
                            if (pLine2 == null && pLine.StartPoint.X <= pText.Position.X) pLine2 = pLine;//确定左边界值

                            if (pLine.StartPoint.X >= pText.Position.X && pLine.StartPoint.X - pText.Position.X <= pLine1.StartPoint.X - pText.Position.X) pLine1 = pLine;
                            else if (pLine.StartPoint.X <= pText.Position.X && pText.Position.X - pLine.StartPoint.X <= (pText.Position.X - pLine2.StartPoint.X)) pLine2 = pLine;
                        }
                    }
                }
            }
            return new List<Curve>() { pLine1, pLine2 };
        }

        /// <summary>
        /// 获取空间区域内的指定图层的文字信息
        /// </summary>
        /// <param name="sTextLayer">文字层</param>
        /// <param name="ptsCrossing">区域边界点</param>
        /// <param name="strSortBy">根据xy坐标排序</param>
        /// <returns></returns>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Selects TEXT entities on sTextLayer that lie wholly inside the polygon and returns
            // their strings. They are ordered left to right for "X", top to bottom for "Y", and in
            // selection order for any other value. An empty or failed selection gives an empty
            // list.
            List<string> listText = new List<string>();
            List<DBText> sortedTexts = new List<DBText>();
            TypedValue[] tvs = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "TEXT"), new TypedValue((int)DxfCode.LayerName, sTextLayer) };
            SelectionFilter sf = new SelectionFilter(tvs);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            //如果使用交叉选择模式的话,erasePolyline内部的图元也会被选进去
            //使用框选模式的话,erasePolyline内的图元会被排除在外
            PromptSelectionResult rs = ed.SelectWindowPolygon(ptsCrossing, sf);

            if (rs.Status == PromptStatus.OK)
            {
                ObjectId[] ids = rs.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    // GetObject goes through the top transaction, so callers must run inside one.
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null) continue;
                    DBText pText = (DBText)obj;
                    sortedTexts.Add(pText);
                }
            }
            if (strSortBy == "X")
            {
                sortedTexts.Sort((DBText a, DBText b) =>
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                sortedTexts.Sort((DBText a, DBText b) =>
                {
                    // Comparing b before a gives descending Y, so the topmost text comes first.
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }

            foreach (DBText item in sortedTexts)
            {
                listText.Add(item.TextString);
            }
            return listText;
        }

        /// <summary>
        /// 获取字符串集合listTextString中，元素strText的下一个元素
        /// </summary>
        /// <param name="listTextString">字符串集合</param>
        /// <param name="strText">要寻找下一个元素的那个元素</param>
        /// <returns></returns>
        public string GetNextString(List<string> listTextString, string strText)
        {
            // Uses the first occurrence of strText. Example: ["长", "12.0", "宽"] with "长" returns
            // "12.0"; with "宽", which is last, or with a string that is not in the list, it
            // returns string.Empty.
            int iIndex = listTextString.IndexOf(strText);
            if (iIndex > -1 && iIndex < listTextString.Count - 1)
            {
                return listTextString[iIndex + 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// 查找建筑一览表信息
        /// </summary>
        public void Collect_Grid2Info()
        {
            //主要的文字
            string sTextLayer = "PUB_TAB";
            //画红线面积多边形
            string sPLineLayer = "PUB_TAB";
            //搜集到的外围图集
            List<DBText> listIndexHelper = CommonDeal.GetTextCommonByWindow(sTextLayer, LayoutManager.Current.CurrentLayout);
            //原始数据表格对接
            List<DBText> listOrigTable = CommonDeal.GetTextCommonByWindow(sPLineLayer, LayoutManager.Current.CurrentLayout);
            //其他辅助信息
            List<DBText> listOtherExtra = CommonDeal.GetTextCommonByWindow("PUB_TEXT", LayoutManager.Current.CurrentLayout);

            //准备私图边界
            string strLayerName = "PUB_TAB";
            // Reads the building list. The title text 建筑物一览表 anchors the table, the 序号 header to
            // its lower left anchors the row scan, and each column header found below the title
            // gets an X range from the horizontal PUB_TAB boundaries. Every row found under 序号 is
            // then read column by column inside a Y band around its serial text, and one
            // CNamesInfo is appended per row. A missing header or a failed column range returns
            // early, and rows are added only after every column has been prepared.
            List<XDBBoundLine> listBounds = new List<XDBBoundLine>();
            //1. 转换为Line边界数组，并且仅保留水平线
            List<Line> listLines = CommonDeal.GetLineCommon(strLayerName, LayoutManager.Current.CurrentLayout);
            List<Polyline> listPlines = CommonDeal.GetPlines(false, strLayerName, LayoutManager.Current.CurrentLayout);
            //转换到2个XDBBoundLine类型集合中
            List<XDBBoundLine> listLinesNew = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlinesNew = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLines, listLinesNew);
            CommonDeal.TransPLine2XDBBoundLine(listPlines, listPlinesNew);
            // Only bounds for which MathKit.IsLineHorizal is true are kept, and GetLeftRightRange
            // receives this same list for every column.
            listBounds.Clear();
            foreach (XDBBoundLine bound in listLinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }
            foreach (XDBBoundLine bound in listPlinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }
            //获取标题作为main title的名称
            DBText textTitle = listIndexHelper.Find(s => s.TextString.Equals("建筑物一览表"));
            if (textTitle == null) return;
            //任何计算首先已经拿到了 left和right, up一定是这个大表第一行元素。 down是这个表最后一行的开始
            double tleft = 0.0;
            double tright = 0.0;
            double tup = 0.0;
            double tdown = 0.0;
            //1. 获取需要做自动关联的文字数据，这里做了一次切换，这样就可以通过文字位置正确获取对应边界
            DBText textNum = GetNearTextByName_LeftYNear(textTitle, listOrigTable, "序号");
            if (textNum == null)
            { 
                return;
            }
            //需要做操作的文字数组定位到这里搞定了。
            List<DBText> textListKid = GetInteractText(textNum,listOrigTable);
            if (textListKid.Count == 0)
            {
                return;
            }
            // The row region runs from 1 unit below the bottom of the 序号 header down to 2 units
            // below the bottom of the last row text; GetInteractText returns that text last
            // because it scans top to bottom. Example: a header bottom at 500 and a last-row
            // bottom at 430 give tup 499 and tdown 428.
            tup = textNum.Bounds.Value.MinPoint.Y-1;
            tdown = textListKid.Last().Bounds.Value.MinPoint.Y-2;

            //1.1 获取所有的name列表数据
            DBText textPropName = GetNearTextByName(textTitle, listOrigTable, "建筑名称");
            if (textPropName == null)
            {
                return;
            }
            //prop name找到了，在这里做一次精确赋值，避免datagrid里头存在比较好奇怪的问号显示，这里头本身的数值都是问号了
            Point3d ptMin = textNum.Bounds.Value.MinPoint;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;
            List<DBText> listInsideName = new List<DBText>();
            // tleft and tright are shared by all columns and overwritten by each GetLeftRightRange
            // call, so each CollectTextInRange call uses the range of the header just looked up.
            // The same 25000 is passed for every column.
            if (!CommonDeal.GetLeftRightRange(listBounds, textPropName, ref tleft,ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideName);

            //1.2 获取长度度 数据
            DBText textPropLength=GetNearTextByName(textTitle, listOrigTable, "长（米）");
            if (textPropLength == null)
            {
                return;
            }
            //定位边界
            List<DBText> listInsideLength = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textPropLength, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideLength);

            //1.3 获取宽度 数据
            DBText textPropWidth = GetNearTextByName(textTitle, listOrigTable, "宽（米）");
            if (textPropWidth == null)
            {
                return;
            }
            List<DBText> listInsideWidth = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textPropWidth, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideWidth);

            //1.4 需要获取占地面积 数据
            DBText textAreaOcc = GetNearTextByName(textTitle, listOrigTable, "占地面积");
            if (textAreaOcc == null)
            {
                return;
            }
            List<DBText> listInsideAreaOccup = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textAreaOcc, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideAreaOccup);

            //1.5 需要获取地上建面积 数据
            DBText textAreaGround = GetNearTextByName(textTitle, listOrigTable, "建筑面积（地上）");
            if (textAreaGround == null)
            {
                return;
            }
            List<DBText>listInsideGround = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textAreaGround, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideGround);

            //1.6 需要获取地下建面积 数据
            DBText textAreaUnderGround = GetNearTextByName(textTitle, listOrigTable, "建筑面积（地下）");
            if (textAreaUnderGround == null)
            {
                return;
            }
            List<DBText> listInsideUnderGround = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textAreaUnderGround, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideUnderGround);

            //1.7 需要获取出地面高度数据
            DBText textHUp = GetNearTextByName(textTitle, listOrigTable, "出地面高度");
            if (textHUp == null)
            {
                return;
            }
            List<DBText> listInsideHUp = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textHUp, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideHUp);

            //1.8 地下深度数据
            DBText textHDown = GetNearTextByName(textTitle, listOrigTable, "地下深度");
            if (textHDown == null)
            {
                return;
            }
            List<DBText> listInsideHDown = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textHDown, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideHDown);

            //1.9 备注 数据
            DBText textReportName = GetNearTextByName(textTitle, listOrigTable, "备注",true,textTitle.Position.Y,tdown);
            // The 备注 header is searched only between tdown and the title's Y, so a 备注 text lying
            // lower in the drawing is not taken for this table.
            if (textReportName == null)
            {
                return;
            }
            List<DBText> listInsideReportName = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textReportName, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideReportName);

            //2. 以上获取了自动关联表格的开始结束的X和Y轴位置，需要获取自动关联数据
            List<double> listAllXPoints = new List<double>();
            List<double> listAllYPoints = new List<double>();

            List<DBText> listOrder = new List<DBText>();
            // listOrder is a copy of textListKid, so the rows are processed in the top-to-bottom
            // order in which GetInteractText found them.
            foreach (DBText pp in textListKid)
                listOrder.Add(pp);
            foreach (DBText p in listOrder)
            {
                ptMin = p.Bounds.Value.MinPoint;
                ptMax = p.Bounds.Value.MaxPoint;
                double leftrightwidth = ptMax.Y - ptMin.Y;
                // The row band reaches 0.8 of the serial text's height above and below it.
                // Example: a text from Y=100 to Y=103.5 (height 3.5) gives tl=97.2 and tr=106.3,
                // and cell texts that Collect_CellInfo places in that span belong to this row.
                double tl = ptMin.Y - leftrightwidth * 0.8;
                double tr = ptMax.Y + leftrightwidth * 0.8;

                //2.1 需要修改变动的地方都从这户开始
                Point3d ptInsert = ptMin;
                //新版默认取值，总名称是在靠前面这级别的，但是得 考虑其他的 总名称类型里头的数值
                string sName = CommonDeal.Collect_CellInfo(tl, tr, listInsideName);
                // The first PUB_TAB text containing the row name supplies the location. If sName
                // is empty, Contains("") is true for every string, so the first text in
                // listIndexHelper is used.
                DBText textMaster = listIndexHelper.Find(s => s.TextString.Contains(sName));
                if (textMaster != null)
                {
                    ptInsert = textMaster.Position;
                }
                // ptInsert is passed by reference to the length lookup, so the stored location is
                // whatever that call leaves in it.
                string sLength = CommonDeal.Collect_CellInfo(tl, tr, listInsideLength, ref ptInsert);
                string sWidth = CommonDeal.Collect_CellInfo(tl, tr, listInsideWidth);
                string sAreaOc = CommonDeal.Collect_CellInfo(tl, tr, listInsideAreaOccup);
                string sAge = CommonDeal.Collect_CellInfo(tl, tr, listInsideGround);
                string sAgeAdd = CommonDeal.Collect_CellInfo(tl, tr, listInsideUnderGround);
                string sHMax1 = CommonDeal.Collect_CellInfo(tl, tr, listInsideHUp);
                string sHMin1 = CommonDeal.Collect_CellInfo(tl, tr, listInsideHDown);
                string sDescr = CommonDeal.Collect_CellInfo(tl, tr, listInsideReportName);
                // The index is the collection count plus one, not the drawing's serial text, and
                // ptlocation is ptInsert converted by MathKit.Trans2XYZPoint.
                listChangzhan_BuildingInfo.Add(new CNamesInfo
                {
                    index = (listChangzhan_BuildingInfo.Count + 1).ToString(),
                    name1 =sName,
                    name2 = sLength,
                    name3 = sWidth,
                    name4 = sAreaOc,
                    name5 = sAge,
                    name6 = sAgeAdd,
                    name7 = sHMax1,
                    name8 = sHMin1,
                    name9 = sDescr,
                    ptlocation=MathKit.Trans2XYZPoint(ptInsert)
                });
            }
        }

        /// <summary>
        /// 查找构筑物一览表信息
        /// </summary>
        public void Collect_Grid22Info()
        {
            //主要的文字
            string sTextLayer = "PUB_TAB";
            //画红线面积多边形
            string sPLineLayer = "PUB_TAB";
            //搜集到的外围图集
            List<DBText> listIndexHelper = CommonDeal.GetTextCommonByWindow(sTextLayer, LayoutManager.Current.CurrentLayout);
            //原始数据表格对接
            List<DBText> listOrigTable = CommonDeal.GetTextCommonByWindow(sPLineLayer, LayoutManager.Current.CurrentLayout);
            //其他辅助信息
            List<DBText> listOtherExtra = CommonDeal.GetTextCommonByWindow("PUB_TEXT", LayoutManager.Current.CurrentLayout);
            //准备私图边界
            string strLayerName = "PUB_TAB";
            // Reads the structure list with the same scan as the building list, keyed on the title
            // 构筑物一览表. Its headers are 名称, 长, 宽, 占地面积, 出地面高度 and 备注, so each row has six value
            // columns. Headers match by Contains, so the one-character keys 长 and 宽 accept any
            // header text below the title that contains them, and the one nearest the title's
            // insertion point is used.
            List<XDBBoundLine> listBounds = new List<XDBBoundLine>();
            //1. 转换为Line边界数组，并且仅保留水平线
            List<Line> listLines = CommonDeal.GetLineCommon(strLayerName, LayoutManager.Current.CurrentLayout);
            List<Polyline> listPlines = CommonDeal.GetPlines(false, strLayerName, LayoutManager.Current.CurrentLayout);
            //转换到2个XDBBoundLine类型集合中
            List<XDBBoundLine> listLinesNew = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlinesNew = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLines, listLinesNew);
            CommonDeal.TransPLine2XDBBoundLine(listPlines, listPlinesNew);
            listBounds.Clear();
            foreach (XDBBoundLine bound in listLinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }
            foreach (XDBBoundLine bound in listPlinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }
            //获取标题作为main title的名称
            DBText textTitle = listIndexHelper.Find(s => s.TextString.Equals("构筑物一览表"));
            if (textTitle == null) return;
            //任何计算首先已经拿到了 left和right, up一定是这个大表第一行元素。 down是这个表最后一行的开始
            double tleft = 0.0;
            double tright = 0.0;
            double tup = 0.0;
            double tdown = 0.0;
            //1. 获取需要做自动关联的文字数据，这里做了一次切换，这样就可以通过文字位置正确获取对应边界
            DBText textNum = GetNearTextByName_LeftYNear(textTitle, listOrigTable, "序号");
            if (textNum == null)
            {
                return;
            }
            //需要做操作的文字数组定位到这里搞定了。
            List<DBText> textListKid = GetInteractText(textNum,listOrigTable);
            if (textListKid.Count == 0)
            {
                return;
            }
            // tup and tdown use the same 1-unit and 2-unit offsets as the building list.
            tup = textNum.Bounds.Value.MinPoint.Y-1;
            tdown = textListKid.Last().Bounds.Value.MinPoint.Y-2;

            //1.1 获取所有的name列表数据
            DBText textPropName = GetNearTextByName(textTitle, listOrigTable, "名称");
            // Any PUB_TAB text below the title that contains 名称 qualifies here; the one closest to
            // the title's insertion point is used.
            if (textPropName == null)
            {
                return;
            }
            //prop name找到了，在这里做一次精确赋值，避免datagrid里头存在比较好奇怪的问号显示，这里头本身的数值都是问号了
            Point3d ptMin = textNum.Bounds.Value.MinPoint;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;
            List<DBText> listInsideName = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textPropName, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideName);

            //1.2 获取长度度 数据
            DBText textPropLength = GetNearTextByName(textTitle, listOrigTable, "长");
            if (textPropLength == null)
            {
                return;
            }
            //定位边界
            List<DBText> listInsideLength = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textPropLength, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideLength);

            //1.3 获取宽度 数据
            DBText textPropWidth = GetNearTextByName(textTitle, listOrigTable, "宽");
            if (textPropWidth == null)
            {
                return;
            }
            List<DBText> listInsideWidth = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textPropWidth, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideWidth);

            //1.4 需要获取占地面积 数据
            DBText textAreaOcc = GetNearTextByName(textTitle, listOrigTable, "占地面积");
            if (textAreaOcc == null)
            {
                return;
            }
            List<DBText> listInsideAreaOccup = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textAreaOcc, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideAreaOccup);

            //1.7 需要获取出地面高度数据
            DBText textHUp = GetNearTextByName(textTitle, listOrigTable, "出地面高度");
            if (textHUp == null)
            {
                return;
            }
            List<DBText> listInsideHUp = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textHUp, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideHUp);

            //1.9 备注 数据
            DBText textReportName = GetNearTextByName(textTitle, listOrigTable, "备注", true, textTitle.Position.Y, tdown);
            // As in the building list, 备注 is limited to the band between tdown and the title's Y.
            if (textReportName == null)
            {
                return;
            }
            List<DBText> listInsideReportName = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textReportName, ref tleft, ref tright, 25000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideReportName);

            //2. 以上获取了自动关联表格的开始结束的X和Y轴位置，需要获取自动关联数据
            List<double> listAllXPoints = new List<double>();
            List<double> listAllYPoints = new List<double>();

            List<DBText> listOrder = new List<DBText>();
            foreach (DBText pp in textListKid)
                listOrder.Add(pp);
            foreach (DBText p in listOrder)
            {
                ptMin = p.Bounds.Value.MinPoint;
                ptMax = p.Bounds.Value.MaxPoint;
                double leftrightwidth = ptMax.Y - ptMin.Y;
                double tl = ptMin.Y - leftrightwidth * 0.8;
                double tr = ptMax.Y + leftrightwidth * 0.8;

                //2.1 需要修改变动的地方都从这户开始
                Point3d ptInsert = ptMin;
                //新版默认取值，总名称是在靠前面这级别的，但是得 考虑其他的 总名称类型里头的数值
                string sName = CommonDeal.Collect_CellInfo(tl, tr, listInsideName);
                DBText textMaster = listIndexHelper.Find(s => s.TextString.Contains(sName));
                if (textMaster != null)
                {
                    ptInsert = textMaster.Position;
                }
                string sLength = CommonDeal.Collect_CellInfo(tl, tr, listInsideLength, ref ptInsert);
                string sWidth = CommonDeal.Collect_CellInfo(tl, tr, listInsideWidth);
                string sAreaOc = CommonDeal.Collect_CellInfo(tl, tr, listInsideAreaOccup);
                string sHMax1 = CommonDeal.Collect_CellInfo(tl, tr, listInsideHUp);
                string sDescr = CommonDeal.Collect_CellInfo(tl, tr, listInsideReportName);
                // Unlike the building list, the index is the row's own serial text p.TextString,
                // so the numbering in the drawing is carried into the grid as it stands.
                listChangzhan_StructInfo.Add(new CNamesInfo
                {
                    index =p.TextString,
                    name1 = sName, name2 = sLength, name3 = sWidth, name4 = sAreaOc, name5 = sHMax1, name6 = sDescr,
                    ptlocation = MathKit.Trans2XYZPoint(ptInsert)
                });
            }
        }

        /// <summary>
        /// 查找场段指标表
        /// </summary>
        public void Collect_Grid1Info()
        {
            //主要的文字
            string sTextLayer = "PUB_TEXT";
            //画红线面积多边形
            string sPLineLayer = "PUB_TAB";
            //搜集到的外围图集
            List<DBText> listIndexHelper = CommonDeal.GetTextCommonByWindow(sTextLayer, LayoutManager.Current.CurrentLayout);
            //原始数据表格对接
            List<DBText> listOrigTable = CommonDeal.GetTextCommonByWindow(sPLineLayer, LayoutManager.Current.CurrentLayout);
            //准备私图边界
            string strLayerName = "PUB_TAB";
            // Reads the indicator table. The title 场段指标表 is looked up among PUB_TEXT texts, while
            // headers and cells come from PUB_TAB; the headers 序号, 指标名称, 数量, 比例 and 备注 are all
            // found by plain distance to the title. Each row becomes a CNamesInfo with four
            // values. After all rows are read, the smallest and largest X and Y of the serial
            // texts and of the quantity-cell points are written into every row as the lower-left
            // and upper-right corners.
            List<XDBBoundLine> listBounds = new List<XDBBoundLine>();
            //1. 转换为Line边界数组，并且仅保留水平线
            List<Line> listLines = CommonDeal.GetLineCommon(strLayerName, LayoutManager.Current.CurrentLayout);
            List<Polyline> listPlines = CommonDeal.GetPlines(false, strLayerName, LayoutManager.Current.CurrentLayout);
            //转换到2个XDBBoundLine类型集合中
            List<XDBBoundLine> listLinesNew = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlinesNew = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLines, listLinesNew);
            CommonDeal.TransPLine2XDBBoundLine(listPlines, listPlinesNew);
            listBounds.Clear();
            foreach (XDBBoundLine bound in listLinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }
            foreach (XDBBoundLine bound in listPlinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }
            //获取标题作为main title的名称
            DBText textTitle = listIndexHelper.Find(s => s.TextString.Equals("场段指标表"));
            if (textTitle == null) return;
            //任何计算首先已经拿到了 left和right, up一定是这个大表第一行元素。 down是这个表最后一行的开始
            double tleft = 0.0;
            double tright = 0.0;
            double tup = 0.0;
            double tdown = 0.0;
            //1. 获取需要做自动关联的文字数据，这里做了一次切换，这样就可以通过文字位置正确获取对应边界
            DBText textNum = GetNearTextByName(textTitle, listOrigTable, "序号");
            if (textNum == null)
            {
                return;
            }
            //需要做操作的文字数组定位到这里搞定了。
            List<DBText> textListKid = GetInteractText(textNum,listOrigTable);
            if (textListKid.Count == 0)
            {
                return;
            }

            //获取序号的下边界线，作为最上边界，再获取数量最后1个
            tup = textNum.Bounds.Value.MinPoint.Y-1;
            tdown = textListKid.Last().Bounds.Value.MinPoint.Y-2;

            //1.1 获取所有的name列表数据
            DBText textPropName = GetNearTextByName(textTitle, listOrigTable, "指标名称");
            if (textPropName == null)
            {
                return;
            }
            //prop name找到了，在这里做一次精确赋值，避免datagrid里头存在比较好奇怪的问号显示，这里头本身的数值都是问号了
            Point3d ptMin = textNum.Bounds.Value.MinPoint;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;
            List<DBText> listInsideName = new List<DBText>();
            // This table passes 35000 to GetLeftRightRange for every column, where the two list
            // tables pass 25000.
            if (!CommonDeal.GetLeftRightRange(listBounds, textPropName, ref tleft,ref tright, 35000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideName);

            //1.1 获取所有num列表数据
            DBText textPropNum = GetNearTextByName(textTitle, listOrigTable, "数量");
            if (textPropNum == null)
            {
                return;
            }
            //定位边界
            List<DBText> listInsideNum = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textPropNum, ref tleft, ref tright, 35000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideNum);

            //1.1 获取比例列表数据
            DBText textExtent = GetNearTextByName(textTitle, listOrigTable, "比例");
            if (textExtent == null)
            {
                return;
            }
            List<DBText> listInsideExtent = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, textExtent, ref tleft, ref tright, 35000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideExtent);

            //1.4 需要获取备注的数据
            DBText tLevel = GetNearTextByName(textTitle, listOrigTable, "备注");
            if (tLevel == null)
            {
                return;
            }
            List<DBText> listInsideLevel = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listBounds, tLevel, ref tleft, ref tright, 35000))
            {
                return;
            }
            CommonDeal.CollectTextInRange(tleft, tright, tup, tdown, listOrigTable, listInsideLevel);

            //2. 以上获取了自动关联表格的开始结束的X和Y轴位置，需要获取自动关联数据
            List<double> listAllXPoints = new List<double>();
            List<double> listAllYPoints = new List<double>();

            List<DBText> listOrder = new List<DBText>();
            foreach (DBText pp in textListKid)
                listOrder.Add(pp);

            foreach (DBText p in listOrder)
            {
                ptMin = p.Bounds.Value.MinPoint;
                ptMax = p.Bounds.Value.MaxPoint;
                double leftrightwidth = ptMax.Y - ptMin.Y;
                double tl = ptMin.Y - leftrightwidth * 0.8;
                double tr = ptMax.Y + leftrightwidth * 0.8;

                //2.1 需要修改变动的地方都从这户开始
                Point3d ptInsert = new Point3d();
                //新版默认取值，总名称是在靠前面这级别的，但是得 考虑其他的 总名称类型里头的数值
                string sName = CommonDeal.Collect_CellInfo(tl, tr, listInsideName);
                // ptInsert starts at the origin and is passed by reference to the 数量 lookup; if
                // that call leaves it unchanged, (0,0) enters the extent lists below.
                string sNum = CommonDeal.Collect_CellInfo(tl, tr, listInsideNum, ref ptInsert);
                string sExtent = CommonDeal.Collect_CellInfo(tl, tr, listInsideExtent);
                string sLevel = CommonDeal.Collect_CellInfo(tl, tr, listInsideLevel);
                listChangzhan_MainInfo.Add(new CNamesInfo
                {
                    index = (listChangzhan_MainInfo.Count+1).ToString(),
                    name1 = sName,
                    name2 = sNum,
                    name3 = sExtent,
                    name4 = sLevel
                });
                // Each row adds two X values and two Y values: the serial text's insertion point
                // and ptInsert. Example: serial X values of 100 and 100 with ptInsert X values of
                // 180 and 182 give X extents from 100 to 182.
                listAllXPoints.Add(p.Position.X);
                listAllXPoints.Add(ptInsert.X);

                listAllYPoints.Add(p.Position.Y);
                listAllYPoints.Add(ptInsert.Y);
            }
            // After sorting, First() is the minimum and Last() the maximum on each axis.
            listAllXPoints.Sort();
            listAllYPoints.Sort();

            //3. 需要定位自动关联区域
            if (listAllXPoints.Count > 0 && listAllYPoints.Count > 0)
            {
                Point3d ptCenter = new Point3d(0.5 * (listAllXPoints.First() + listAllXPoints.Last()), 0.5 * (listAllYPoints.First() + listAllYPoints.Last()), 0);
                Point3d ptLeftDown = new Point3d(listAllXPoints.First(), listAllYPoints.First(), 0);
                Point3d ptRightUp = new Point3d(listAllXPoints.Last(), listAllYPoints.Last(), 0);

                // Every row in the collection gets the same two corners, including rows from an
                // earlier run that are still there.
                foreach (CNamesInfo f in listChangzhan_MainInfo)
                {
                    f.ptLeftDown = MathKit.Trans2XYZPoint(ptLeftDown);
                    f.ptRightUp = MathKit.Trans2XYZPoint(ptRightUp);
                }
            }
        }

        /// <summary>
        /// 搜索线图中指定区域的文字信息
        /// </summary>
        /// <param name="textTitle"></param>
        /// <param name="listInsideTextTitle"></param>
        /// <returns></returns>
        public bool GetTextPoints(DBText textTitle, List<DBText> listInsideTextTitle)
        {
            //根据网格线图的名称，来搜集边界区域
            List<Polyline> listBoundLines = CommonDeal.GetPlines(true, "*", LayoutManager.Current.CurrentLayout);
            //搜集的结果
            List<CPLlineSort> listResult = new List<CPLlineSort>();

            // Finds the polyline directly below textTitle whose X range contains it, takes every
            // text inside that polyline's bounds, and pairs the texts containing X= and Y= with
            // the remaining point names by reading order. A candidate polyline must lie wholly
            // below the title, have an area of at least 1.0, and contain one of
            // listInsideTextTitle according to CommonDeal.IsInRangeOfPLine; the one with the
            // highest top edge wins. Returns false when no polyline qualifies or the three counts
            // differ; otherwise one CPointInfo per name is appended to listChangzhan_PointInfo.
            foreach (Polyline pBound1 in listBoundLines)
            {
                Point3d point1Min = pBound1.Bounds.Value.MinPoint;
                Point3d point1Max = pBound1.Bounds.Value.MaxPoint;
                Point3d point1Mid = MathKit.GetMidPoint3d(point1Min, point1Max);

                // The comparisons are strict: the title's X must lie inside the polyline's X span,
                // and the title's Y must be above its top edge.
                if ((textTitle.Position.X > point1Min.X && textTitle.Position.X < point1Max.X) && textTitle.Position.Y > point1Max.Y)
                {
                    if (pBound1.Area < 1.0)
                    {
                        continue;
                    }
                    DBText textFind = null;
                    if (!CommonDeal.IsInRangeOfPLine(listInsideTextTitle, pBound1, ref textFind))
                    {
                        continue;
                    }

                    string sTIte = textFind.TextString;
                    Point3d ptTitle = textFind.Position;
                    //计算坐标点，需要左右和上下4个坐标值
                    listResult.Add(new CPLlineSort { pline = pBound1, textFind = textFind, ptUpper = point1Max });
                }
            }
            if (listResult.Count == 0) return false;
            // Sorting by descending top Y puts first the polyline nearest below the title.
            listResult.Sort(delegate (CPLlineSort t1, CPLlineSort t2) { return t2.ptUpper.Y.CompareTo(t1.ptUpper.Y); });

            //获取四个边界值
            Point3d point2Min = listResult.First().pline.Bounds.Value.MinPoint;
            Point3d point2Max = listResult.First().pline.Bounds.Value.MaxPoint;
            double leftx = point2Min.X;
            double rightx = point2Max.X;
            double upy = point2Max.Y;
            double downy = point2Min.Y;
            //保险起见，4个范围通过pLine扩展一下
            string strPat = "*";
            // Texts from every layer are considered, and only those inside the chosen polyline's
            // bounding box are kept.
            List<DBText> tInsideAll = CommonDeal.GetTextCommon(strPat);
            //在边界范围内的经典数据，搜集所有相关的坐标点集合
            List<DBText> listInsideAll = new List<DBText>();
            CommonDeal.CollectTextInRange(leftx, rightx, upy, downy, tInsideAll, listInsideAll);

            //搜集X,Y坐标
            List<DBText> listInsideTextTitleX = new List<DBText>();
            List<DBText> listInsideTextTitleY = new List<DBText>();
            List<DBText> listInsideTextTitleValue = new List<DBText>();
            foreach (DBText p in listInsideAll)
            {
                Point3d ptMin = p.Bounds.Value.MinPoint;
                Point3d ptMax = p.Bounds.Value.MaxPoint;
                Point3d ptCenter = MathKit.GetMidPoint3d(ptMin, ptMax);
                Point3d ptInsert = new Point3d(ptCenter.X, 0.5 * (ptMin.Y + ptMax.Y), 0);//用于后面判断当前的数据属性类型，是x还是y坐标

                string sInsertText = p.TextString;
                // X= is tested first, so a text containing both markers counts as an X value.
                // Texts containing 坐标表 are dropped, and everything else is treated as a point
                // name.
                if (sInsertText.Contains("X="))
                {
                    listInsideTextTitleX.Add(p);
                }
                else if (sInsertText.Contains("Y="))
                {
                    listInsideTextTitleY.Add(p);
                }
                else
                {
                    if (sInsertText.Contains("坐标表"))
                    {
                        continue;
                    }
                    listInsideTextTitleValue.Add(p);
                }
            }
            //核对辅助数据个数
            listInsideTextTitleX.Sort(delegate (DBText d1, DBText d2)
            {
                // All three lists share one reading order: higher Y first, then left to right when
                // MathKit.IsEqual treats the Y values as equal. This lines up the kth name with
                // the kth X value and the kth Y value.
                return (MathKit.IsEqual(d1.Position.Y, d2.Position.Y)) ? d1.Position.X.CompareTo(d2.Position.X) : d2.Position.Y.CompareTo(d1.Position.Y);
            });
            listInsideTextTitleY.Sort(delegate (DBText d1, DBText d2)
            {
                return (MathKit.IsEqual(d1.Position.Y, d2.Position.Y)) ? d1.Position.X.CompareTo(d2.Position.X) : d2.Position.Y.CompareTo(d1.Position.Y);
            });
            listInsideTextTitleValue.Sort(delegate (DBText d1, DBText d2)
            {
                return (MathKit.IsEqual(d1.Position.Y, d2.Position.Y)) ? d1.Position.X.CompareTo(d2.Position.X) : d2.Position.Y.CompareTo(d1.Position.Y);
            });

            //正式定位为本次数据
            List<CPointInfo> listAllPorint = new List<CPointInfo>();
            Document adoc = Application.DocumentManager.MdiActiveDocument;
            // Pairing is by index only, so any mismatch in counts returns false before anything is
            // appended.
            if (listInsideTextTitleValue.Count != listInsideTextTitleX.Count)
            {
                adoc.Editor.WriteMessage("搜集坐标的数量不一致(X:%d个)！\n", listInsideTextTitleX.Count);
                return false;
            }
            if (listInsideTextTitleValue.Count != listInsideTextTitleY.Count)
            {
                adoc.Editor.WriteMessage("搜集坐标的数量不一致(Y:%d个)！\n", listInsideTextTitleY.Count);
                return false;
            }
            int iK = 0;
            foreach (DBText pDBText in listInsideTextTitleValue)
            {
                Point3d ptNew = new Point3d();
                string sx = listInsideTextTitleX[iK].TextString;
                // Substring(2) drops the first two characters, which removes the marker when the
                // text begins with X= or Y=.
                sx = sx.Substring(2);
                string sy = listInsideTextTitleY[iK].TextString;
                sy = sy.Substring(2);
                try
                {
                    // The Y text becomes the drawing X and the X text the drawing Y, each
                    // multiplied by 1000. Example: "X=3.5" and "Y=12.25" give (12250, 3500, 0). If
                    // either value fails to parse, the exception is swallowed and the point stays
                    // at the origin.
                    ptNew = new Point3d(1000 * Convert.ToDouble(sy), 1000 * Convert.ToDouble(sx), 0);
                }
                catch (Exception)
                {

                }
                // The grid keeps the stripped strings as written, not the scaled numbers.
                listAllPorint.Add(new CPointInfo
                {
                    Num = pDBText.TextString,
                    XPos = sx,
                    YPos = sy,
                    location = MathKit.Trans2XYZPoint(ptNew)
                });
                iK++;
            }
            foreach (CPointInfo o in listAllPorint)
            {
                listChangzhan_PointInfo.Add(o);
            }
            return true;
        }

        /// <summary>
        /// 搜集控制点的坐标
        /// </summary>
        public void Collect_ControlPoint()
        {
            //主要的文字
            string sTextLayer = "*";
            //画红线面积多边形
            string sPLineLayer = "0";

            //搜集到的外围图集
            List<DBText> listIndexHelper = CommonDeal.GetTextCommon(sTextLayer);
            //原始数据表格
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            //准备私图边界
            List<XDBBoundLine> listBounds = new List<XDBBoundLine>();
            //1. 转换为Line边界数组，并且仅保留水平线
            List<Line> listLines = CommonDeal.GetLineCommonByWindow(sPLineLayer, LayoutManager.Current.CurrentLayout);
            // Looks up the text that is exactly 坐标表 among texts from all layers, along with the
            // texts that contain 控制点坐标 and are longer than six characters. Both are passed to
            // GetTextPoints, which does the actual reading and appending.
            List<Polyline> listPlines = CommonDeal.GetPlines(true, sPLineLayer, LayoutManager.Current.CurrentLayout);
            //转换到2个XDBBoundLine类型集合中
            List<XDBBoundLine> listLinesNew = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlinesNew = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLines, listLinesNew);
            CommonDeal.TransPLine2XDBBoundLine(listPlines, listPlinesNew);
            foreach (XDBBoundLine bound in listLinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }
            foreach (XDBBoundLine bound in listPlinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }

            double dleft = 0;
            double dright = 0;
            double dup = 0;
            double ddown = 0;
            // Only an exact match counts as the title; a text with other characters around 坐标表 is
            // not taken.
            DBText textTitle = listIndexHelper.Find(s => s.TextString == "坐标表");
            if (textTitle == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【坐标表】，没有【坐标表】文字构件！\n");
                return;
            }
            //含义控制点坐标的文字数组
            List<DBText> holdValueCandidate = listIndexHelper.FindAll(s => s.TextString.Contains("控制点坐标")&&s.TextString.Length>6);
            if (textTitle == null)
            {
                doc.Editor.WriteMessage("搜集异常：没有含【控制点坐标】文字构件！\n");
                return;
            }
            // The boolean result is discarded; success shows only as rows added to
            // listChangzhan_PointInfo.
            GetTextPoints(textTitle, holdValueCandidate);
        }

        /// <summary>
        /// 搜集控制点的坐标
        /// </summary>
        public void Collect_ControlPoint2()
        {
            //主要的文字
            string sTextLayer = "PUB_TEXT";
            //画红线面积多边形
            string sPLineLayer = "0";
            //搜集到的外围图集
            List<DBText> listIndexHelper = CommonDeal.GetTextCommon(sTextLayer);
            //原始数据表格
            List<DBText> listOrigTable = CommonDeal.GetTextCommon(sPLineLayer);
            //准备私图边界
            List<XDBBoundLine> listBounds = new List<XDBBoundLine>();
            //1. 转换为Line边界数组，并且仅保留水平线
            List<Line> listLines = CommonDeal.GetLineCommonByWindow(sPLineLayer, LayoutManager.Current.CurrentLayout);
            // Reads outline coordinate tables under the PUB_TEXT title containing 结构外轮廓坐标表. Each
            // layer-0 text below the title that contains 点号 starts one table. For each table, the
            // nearest 坐标X and 坐标Y headers give the column X ranges, CommonDeal.GetInteractText
            // gives the rows, and every row yields a CPointInfo built from the unscaled X and Y
            // cell values.
            List<Polyline> listPlines = CommonDeal.GetPlines(true, sPLineLayer, LayoutManager.Current.CurrentLayout);
            //转换到2个XDBBoundLine类型集合中
            List<XDBBoundLine> listLinesNew = new List<XDBBoundLine>();
            List<XDBBoundLine> listPlinesNew = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLines, listLinesNew);
            CommonDeal.TransPLine2XDBBoundLine(listPlines, listPlinesNew);
            foreach (XDBBoundLine bound in listLinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }
            foreach (XDBBoundLine bound in listPlinesNew)
            {
                if (MathKit.IsLineHorizal(bound))
                {
                    listBounds.Add(bound);
                }
            }

            double dleft = 0;
            double dright = 0;
            double dup = 0;
            double ddown = 0;

            DBText textTitle = listIndexHelper.Find(s => s.TextString.Contains("结构外轮廓坐标表"));
            if (textTitle == null) return;
            //搜集结构外轮廓坐标表的开始
            //搜集结构外轮廓坐标表的结束
            List<DBText> holdValueCandidate = listOrigTable.FindAll(s => s.Position.Y < textTitle.Position.Y&&s.TextString.Contains("点号"));
            if (holdValueCandidate == null) return;

            // Tables are processed from left to right, by the X of their 点号 header.
            holdValueCandidate.Sort((t1, t2) => t1.Position.X.CompareTo(t2.Position.X));
            foreach (DBText p in holdValueCandidate)
            {
                //每个点号迭代关联对应坐标数值
                Point3d ptPointMax = p.Bounds.Value.MaxPoint;
                // A table whose 坐标X or 坐标Y header is not found is skipped. A missing row list or
                // column range further down ends the whole method instead, and the remaining
                // tables are not read.
                DBText textX = CommonDeal.GetNearTextByPoint(ptPointMax, listOrigTable, "坐标X", -1, false, -1, true);
                if (textX == null)
                {
                    continue;
                }
                DBText textY = CommonDeal.GetNearTextByPoint(ptPointMax, listOrigTable, "坐标Y", -1, false, -1, true);
                if (textY == null)
                {
                    continue;
                }
                //搜集基础文本行，这些图块构件可能是多个构件
                //获取交互行的迭代规则
                List<DBText> tListAllRows = CommonDeal.GetInteractText(p, listOrigTable);
                if (tListAllRows.Count == 0) return;
                // Unlike the indicator and list tables, the lower limit here sits 1 unit below the
                // bottom of the last row text.
                double dup1 = p.Bounds.Value.MinPoint.Y - 1;
                double ddown1 = tListAllRows.Last().Bounds.Value.MinPoint.Y - 1;
                //搜集坐标列边界
                List<DBText> listInsideTextTitleX = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listBounds, textX, ref dleft,ref dright, 35000))
                {
                    return;
                }
                // dleft and dright are reused for the Y column, so the X column's range is applied
                // here before the next GetLeftRightRange call overwrites it.
                CommonDeal.CollectTextInRange(dleft, dright, dup1, ddown1, listOrigTable, listInsideTextTitleX);

                List<DBText> listInsideTextTitleY = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listBounds, textY, ref dleft, ref dright, 35000))
                {
                    return;
                }
                CommonDeal.CollectTextInRange(dleft, dright, dup1, ddown1, listOrigTable, listInsideTextTitleY);

                //正式定位为本次数据
                List<string> listString = new List<string>();
                List<CPointInfo> listAllPorint = new List<CPointInfo>();
                List<DBText> listOrder = new List<DBText>();
                foreach (DBText pp in tListAllRows) listOrder.Add(pp);
                foreach (DBText pText in listOrder)
                {
                    Point3d ptMin = pText.Bounds.Value.MinPoint;
                    Point3d ptMax = pText.Bounds.Value.MaxPoint;
                    double leftrightwidth = ptMax.Y - ptMin.Y;
                    // This band is narrower than in the list tables: 0.2 of the text height on
                    // each side. Example: a height of 3.5 gives 0.7 above and below.
                    double tl = ptMin.Y - leftrightwidth * 0.2;
                    double tr = ptMax.Y + leftrightwidth * 0.2;

                    //默认坐标点
                    Point3d ptInsert = new Point3d();
                    // The point number comes from the row texts themselves, matched with the same
                    // band.
                    string sNumName = CommonDeal.Collect_CellInfo(tl, tr, tListAllRows);
                    string sxtext = CommonDeal.Collect_CellInfo(tl, tr, listInsideTextTitleX);
                    string sytext = CommonDeal.Collect_CellInfo(tl, tr, listInsideTextTitleY);
                    try
                    {
                        // No factor of 1000 is applied here; the Y cell becomes the drawing X and
                        // the X cell the drawing Y. A parse failure leaves ptInsert at the origin,
                        // and the row is still added.
                        Point3d ptXY = new Point3d(Convert.ToDouble(sytext), Convert.ToDouble(sxtext), 0);
                        ptInsert = ptXY;
                    }
                    catch (Exception)
                    {
                        leftrightwidth = 0;
                    }
                    listAllPorint.Add(new CPointInfo
                    {
                        Num = sNumName,
                        XPos = sxtext,
                        YPos = sytext,
                        location = MathKit.Trans2XYZPoint(ptInsert)
                    });
                }
                // Each table's rows are appended to the shared collection once that table has been
                // read.
                foreach (CPointInfo o in listAllPorint)
                {
                    listChangzhan_PointInfo.Add(o);
                }
            }
        }

        /// <summary>
        /// X轴右侧DBtext搜素的交互模式
        /// </summary>
        /// <param name="textNum"></param>
        /// <param name="listTextPos"></param>
        /// <param name="dblLeft"></param>
        /// <param name="dblRight"></param>
        /// <returns></returns>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight = 0)
        {
            ///xy扩大范围，默认让本行延长一个Y系数
            Point3d pt1 = textNum.Bounds.Value.MinPoint;
            // Walks down from textNum in steps of 1.2 times its height and collects the texts in
            // listTextPos that sit below it in the same column, returning them top to bottom. The
            // probe is the diagonal of textNum's box, widened by dblLeft and dblRight and shifted
            // down one step per iteration. A text is taken when the diagonal of its own box meets
            // the probe, or meets the horizontal line at the probe's lower end. At most one text
            // is taken per step, and the walk stops after four steps in a row find nothing.
            Point3d pt2 = textNum.Bounds.Value.MaxPoint;
            double dY = (pt2.Y - pt1.Y) * 1.2;
            // pt1 becomes the top-left and pt2 the bottom-right corner, so the segment between
            // them is the box diagonal. Example: a box from (10,100) to (30,104) gives dY 4.8 and
            // a first probe from (10,99.2) to (30,95.2).
            pt2 = new Point3d(pt2.X + dblRight, pt1.Y, 0);
            pt1 = new Point3d(pt1.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d ptCent = MathKit.GetMidPoint3d(pt1, pt2);

            //股界线
            List<DBText> listEntsFind = new List<DBText>();
            int iCorssNo = 0;
            int iIndex = 0;
            for (int iRow = 1; iRow < 10000; iRow++)
            {
                //是否已经到尽头了
                pt1 -= Vector3d.YAxis * dY;
                pt2 -= Vector3d.YAxis * dY;
                //但是检查结束的方式可能不一致
                XDBBoundLine linePort = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt1, pt2);
                iIndex++;
                iCorssNo = 0;
                foreach (DBText pText in listTextPos)
                {
                    //判断和textNum是否是一个对象
                    if (textNum.Handle == pText.Handle) continue;

                    //判断这条直线低于了本行(类似于textNum)的坐标，那么对应迭代方式是否已经走完
                    Point3d ptMin = pText.Bounds.Value.MinPoint;
                    Point3d ptMax = pText.Bounds.Value.MaxPoint;
                    // Z is set to 0 so the intersection test works in plan.
                    ptMin=new Point3d(ptMin.X, ptMin.Y, 0);
                    ptMax=new Point3d(ptMax.X, ptMax.Y, 0);
                    
                    XDBBoundLine lineKidBound = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin, ptMax);
                    XDBXYZ ptLocKid = new XDBXYZ();
                    
                    //这一行文字根本无法和特定的区域相交
                    bool bInter = CGeo.linelineInterPoint(linePort, lineKidBound, ptLocKid);
                    // A hit is accepted only if the text is not already collected. Once it is
                    // added, the rest of this step is skipped, so the next text can only be found
                    // at a lower step.
                    if (bInter == true)
                    {
                        DBText findEntity = listEntsFind.Where(x => x.Handle == pText.Handle).FirstOrDefault();
                        if (findEntity == null)
                        {
                            //找到了，每次归零，一直循环迭代，直到边界不相交
                            listEntsFind.Add(pText);
                            iCorssNo += 1;
                            iIndex = 0;
                            // The removal changes the caller's list, so later lookups on that list
                            // no longer see the collected row texts.
                            listTextPos.RemoveAll(s => s.Handle == pText.Handle);
                            break;
                        }
                    }
                    else
                    {
                        //搜集本行和下一个区域是否有相交关系
                        //不一致的情况下，搜集另外一个文字范围，本行最下方和下方一条行之间的文字
                        Point3d ptBomMin = new Point3d(pt1.X, pt2.Y, 0);
                        // The fallback probe is horizontal at the lower end of the diagonal and
                        // spans the same X range, so a box that misses the diagonal can still be
                        // caught.
                        Point3d ptBomMax = new Point3d(pt2.X, pt2.Y, 0);
                        XDBBoundLine lineBom = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptBomMin, ptBomMax);
                        //已经和下一个区域相交了
                        if (CGeo.linelineInterPoint(lineBom, lineKidBound, ptLocKid))
                        {
                            DBText findEntity = listEntsFind.Where(x => x.Handle == pText.Handle).FirstOrDefault();
                            if (findEntity == null)
                            {
                                //找到了，每次归零，一直循环迭代，直到边界不相交
                                listEntsFind.Add(pText);
                                iCorssNo += 1;
                                iIndex = 0;
                                listTextPos.RemoveAll(s => s.Handle == pText.Handle);
                                break;
                            }
                        }
                    }
                }
                // iIndex counts the steps since the last find and is reset to 0 on each find.
                // Example: with dY 4.8, the walk ends 19.2 units of Y below the probe that last
                // found a row, or after 9999 steps at most.
                if (iCorssNo == 0 && iIndex == 4) break;
            }
            return listEntsFind;
        }

        /// <summary>
        /// 根据指定的名称查找标题左下方、Y方向最近的文字
        /// </summary>
        /// <param name="textTile">标题文字构件</param>
        /// <param name="listTextPos">文字构建集合</param>
        /// <param name="sTextName">要查找的文字内容</param>
        /// <param name="blnCheckUpDown">是否在垂直方向上判断阈值</param>
        /// <param name="dYUp">上限阈值</param>
        /// <param name="dYDown">下限阈值</param>
        /// <returns></returns>
        public DBText GetNearTextByName_LeftYNear(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnCheckUpDown = false, double dYUp = -1, double dYDown = -1)
        {
            // Returns the text whose trimmed, space-free content contains sTextName, whose
            // insertion point is neither above the title's bottom nor right of the title's left
            // edge, and whose Y is closest to the title's bottom. With blnCheckUpDown set, a
            // candidate must also satisfy dYDown <= Y <= dYUp. Returns null when nothing
            // qualifies; ties keep the earliest text in list order.
            DBText findText = null;
            Point3d pt = textTile.Position;
            Point3d ptMin = textTile.Bounds.Value.MinPoint;
            Point3d ptMax = textTile.Bounds.Value.MaxPoint;
            int fIndex = 0;

            
            // Sentinel distance: if no candidate replaces it, the check after the loop returns
            // null. A real candidate more than 999999 away in Y is rejected by the same check.
            double dDistMinContent = 9.99999999e+8;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string strContent = listTextPos[i].TextString;
                //确保标题没有多余的空格字符
                strContent = strContent.Trim();
                strContent = strContent.Replace(" ", "");
                //找到满足条件的目标
                if (!strContent.Contains(sTextName))
                {
                    continue;
                }
                //Y坐标超过了标题的min值，不计算绑定
                if (listTextPos[i].Position.Y > ptMin.Y)continue;
                //X轴坐标在值右侧不计算绑定
                if (listTextPos[i].Position.X > ptMin.X) continue;
                //上下限制计算控制
                if (blnCheckUpDown)
                {
                    if (listTextPos[i].Position.Y > dYUp) continue;
                    if (listTextPos[i].Position.Y < dYDown) continue;
                }
                // Only vertical distance counts, so a candidate far to the left beats a nearer one
                // that sits lower.
                double dDistZ = Math.Abs(listTextPos[i].Position.Y - ptMin.Y);
                if (dDistZ < dDistMinContent)
                {
                    dDistMinContent = dDistZ;
                    fIndex = i;
                }
            }
            if (dDistMinContent > 999999)
                return null;
            return listTextPos[fIndex];
        }

        /// <summary>
        /// 根据指定的文字获取标题下方距离最近的文字目标
        /// </summary>
        /// <param name="textTile">标题文字构件</param>
        /// <param name="listTextPos">文字构建集合</param>
        /// <param name="sTextName">要查找的文字内容</param>
        /// <param name="blnCheckUpDown">是否在垂直方向上判断阈值</param>
        /// <param name="dYUp">上限阈值</param>
        /// <param name="dYDown">下限阈值</param>
        /// <returns></returns>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnCheckUpDown = false, double dYUp = -1, double dYDown = -1)
        {
            // Uses the same matching and optional Y band as GetNearTextByName_LeftYNear, but with
            // no horizontal limit. It chooses the candidate with the smallest 3D distance to the
            // title's insertion point. Example: with the title at (0,0) and 备注 texts at (40,-10)
            // and (-5,-30), the distances are about 41.2 and 30.4, so the second text is returned.
            DBText findText = null;
            Point3d pt = textTile.Position;
            Point3d ptMin = textTile.Bounds.Value.MinPoint;
            Point3d ptMax = textTile.Bounds.Value.MaxPoint;
            int fIndex = 0;

            double dDistMinHeight = 9.99999999e+8;
            double dDistMinContent = 9.99999999e+8;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string strContent = listTextPos[i].TextString;
                //确保标题没有多余的空格字符
                strContent = strContent.Trim();
                // Spaces are stripped from the candidate texts only; sTextName is compared as
                // given, so a key that contains a space never matches.
                strContent = strContent.Replace(" ", "");
                //找到满足条件的目标
                if (!strContent.Contains(sTextName))
                {
                    continue;
                }
                //Y坐标超过了标题的min值，不计算绑定
                if (listTextPos[i].Position.Y > ptMin.Y)continue;
                if (blnCheckUpDown)
                {
                    if (listTextPos[i].Position.Y > dYUp) continue;
                    if (listTextPos[i].Position.Y < dYDown) continue;
                }
                //需要获取Y坐标是下面有数值表，自然值的Y较小
                //X轴阈值不需要设计
                double dDist = listTextPos[i].Position.DistanceTo(pt);
                if (dDist < dDistMinContent)
                {
                    dDistMinContent = dDist;
                    fIndex = i;
                }
            }
            if (dDistMinContent > 999999)
                return null;
            return listTextPos[fIndex];
        }

        /// <summary>
        /// 场段的红线范围
        /// </summary>
        private void GetRedLineInfo()
        {
            // Selects LWPOLYLINE entities on layer 用地红线, takes the first closed one, and lists its
            // vertices in order, inserting an extra row at the midpoint of each arc segment.
            // Vertex coordinates are written with one decimal and arc midpoints with three, using
            // en-US formatting so the decimal separator is a dot. status1 turns green whenever any
            // polyline is selected, even if none of them is closed.
            listChangzhan_RedLineInfo.Clear();
            //以红色线来取值数值
            TypedValue[] tvs = new TypedValue[2] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), new TypedValue((int)DxfCode.LayerName, "用地红线") };
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            CultureInfo style = new CultureInfo("en-US");
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult rs = ed.SelectAll(sf);
            if (rs.Status == PromptStatus.OK)
            {
                ObjectId[] ids = rs.Value.GetObjectIds();
                if (ids.Length > 0)
                {
                    // status1 is the same label that Button_Click uses for the indicator table.
                    status1.Text = "提取成功";
                    Color col = Color.FromRgb(0, 255, 0);
                    status1.Foreground = new SolidColorBrush(col);
                }
                for (int i = 0; i < ids.Length; i++)
                {
                    Polyline pLine = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                    //找到了封闭的多段线
                    if (!pLine.Closed) continue; 

                    //获取顶点数量
                    int nCount = pLine.NumberOfVertices;
                    // Vertex rows are numbered j+1 whatever arc rows came before them, while arc
                    // rows take the collection count plus one.
                    for (int j = 0; j < nCount; j++)
                    {
                        //直线坐标
                        Point2d ptLine = pLine.GetPoint2dAt(j);
                        // ptCurrent is only the mapped location; the X and Y strings keep the
                        // drawing coordinates.
                        Point2d ptCurrent = CommonDeal.TransMovePointbyViewPort_2d(m_vp, ptLine);
                        listChangzhan_RedLineInfo.Add(new CPointInfo
                        {
                            Num = (j+1).ToString(),
                            XPos = ptLine.X.ToString("f1", style),
                            YPos = ptLine.Y.ToString("f1", style),
                            location = MathKit.Trans2XYZPoint(ptCurrent)
                            
                        });

                        //判断是否是弧度
                        SegmentType bulgeInfo = pLine.GetSegmentType(j);
                        if (bulgeInfo == SegmentType.Arc)
                        {
                            CircularArc2d arcSeg= pLine.GetArcSegment2dAt(j);
                            Point2d startPoint = pLine.GetPoint2dAt(j);
                            // The modulo makes the last segment of the closed polyline end at
                            // vertex 0. Example: with 5 vertices, segment 4 runs from vertex 4 to
                            // vertex 0.
                            Point2d endPoint = pLine.GetPoint2dAt((j + 1) % nCount);
                            Point2d midPoint = CommonDeal.CalculatePolylineArcMidpoint(arcSeg, startPoint, endPoint);
                            ptCurrent = CommonDeal.TransMovePointbyViewPort_2d(m_vp, midPoint);
                            listChangzhan_RedLineInfo.Add(new CPointInfo
                            {
                                Num = (listChangzhan_RedLineInfo.Count + 1).ToString(),
                                XPos = midPoint.X.ToString("f3", style),
                                YPos = midPoint.Y.ToString("f3", style),
                                location = MathKit.Trans2XYZPoint(ptCurrent)
                                
                            });
                        }
                    }
                    //只管用地红线，找到了就结束
                    break;
                }
            }
            //输出内容到命令行，用于统计图纸 数量 等图形报表统计
            var doc = Application.DocumentManager.MdiActiveDocument;
            // Writes to the command line only when at least one row was produced.
            if(listChangzhan_RedLineInfo.Count>0)
            {
                doc.Editor.WriteMessage("找到用地红线了");
            }
        }

        /// <summary>
        /// 搜集需要审查的结果表
        /// </summary>
        public void Collect_DesignInfo()
        {
            //1. 需要单独控制的部分
            string strPat = "*";
            // Fills the design table with up to three entries: seismic intensity, safety grade and
            // design service life. Each entry is taken first from a single-line text containing a
            // key phrase, stored whole with its location. Failing that, it comes from the first
            // MText whose plain text contains the phrase; only the part after a marker character
            // is kept, and no location is set. State is "0" for empty content and "1" otherwise; a
            // single-line text found by its key phrase is never empty, so that branch always gives
            // "1".
            List<DBText> listAllInsideText = CommonDeal.GetTextCommon(strPat);
            List<MText> listAllInsideMText = CommonDeal.GetMText(strPat);
            List<string> listAllInsideTextFullText = new List<string>();
            // MText.Text returns the content without formatting codes, and the Contains checks
            // below search that plain text.
            foreach (MText mt in listAllInsideMText) listAllInsideTextFullText.Add(mt.Text);

            //新增需求：随意判等于于需求此类的文字2个
            ///1.1 抗震烈度：“抗震设防烈度” 参考设计标准
            DBText textTarget= listAllInsideText.Find(tt => tt.TextString.Contains("抗震设防烈度"));
            if(textTarget!=null)
            {
                string sCheckValue = textTarget.TextString;
                sCheckValue = sCheckValue.Trim();
                listChangzhan_DesignInfo.Add(new CCoutInfo { index = listChangzhan_DesignInfo.Count + 1, name = "抗震设防烈度", content = sCheckValue, State = (sCheckValue == "") ? "0" : "1", location = MathKit.Trans2XYZPoint(textTarget.Position) });
            }else{
                string textlineCandidate = listAllInsideTextFullText.Find(tt => tt.Contains("抗震设防烈度为"));
                if(textlineCandidate!=null)
                {
                    string sLineFind = textlineCandidate;
                    sLineFind = sLineFind.Trim();
                    sLineFind = sLineFind.Replace("。", "");
                    //抗震设计烈度的索引
                    int iIndex = sLineFind.IndexOf("为");
                    if (iIndex > 0 && iIndex < sLineFind.Length - 1)
                    {
                        sLineFind = sLineFind.Substring(iIndex + 2);
                        listChangzhan_DesignInfo.Add(new CCoutInfo { index = listChangzhan_DesignInfo.Count + 1, name = "抗震设防烈度", content = sLineFind, State = (sLineFind == "") ? "0" : "1" });
                    }
                }
            }

            ///2.1 建筑工程考虑等级：“建筑安全等级为” 参考设计标准
            textTarget = listAllInsideText.Find(tt => tt.TextString.Contains("建筑安全等级为"));
            if (textTarget != null)
            {
                string sCheckValue = textTarget.TextString;
                // This branch stores the text untrimmed, and the entry is named 建筑工程设计等级 although
                // the search key is 建筑安全等级为.
                listChangzhan_DesignInfo.Add(new CCoutInfo { index = listChangzhan_DesignInfo.Count + 1, name = "建筑工程设计等级", content = sCheckValue, State = (sCheckValue == "") ? "0" : "1", location = MathKit.Trans2XYZPoint(textTarget.Position) });
            }
            else
            {
                string textlineCandidate = listAllInsideTextFullText.Find(tt => tt.Contains("建筑安全等级为"));
                if (textlineCandidate != null)
                {
                    string sLineFind = textlineCandidate;
                    sLineFind = sLineFind.Trim();
                    sLineFind = sLineFind.Replace("。", "");
                    //安全等级的索引
                    int iIndex = sLineFind.IndexOf("等");
                    if (iIndex > 0 && iIndex < sLineFind.Length - 3)
                    {
                        sLineFind = sLineFind.Substring(iIndex + 3);
                        listChangzhan_DesignInfo.Add(new CCoutInfo { index = listChangzhan_DesignInfo.Count + 1, name = "建筑工程设计等级", content = sLineFind, State = (sLineFind == "") ? "0" : "1" });
                    }
                }
            }

            //3. 建筑使用寿命：“建筑物设计使用年限” 参考设计标准
            textTarget = listAllInsideText.Find(tt => tt.TextString.Contains("建筑物设计使用年限为"));
            if (textTarget != null)
            {
                string sCheckValue = textTarget.TextString;
                sCheckValue = sCheckValue.Trim();
                listChangzhan_DesignInfo.Add(new CCoutInfo { index = listChangzhan_DesignInfo.Count + 1, name = "建筑物设计使用年限", content = sCheckValue, State = (sCheckValue == "") ? "0" : "1", location = MathKit.Trans2XYZPoint(textTarget.Position) });
            }else{
                string textlineCandidate = listAllInsideTextFullText.Find(tt => tt.Contains("建筑物设计使用年限为"));
                if(textlineCandidate!=null)
                {
                    string sLineFind = textlineCandidate;
                    sLineFind = sLineFind.Trim();
                    sLineFind = sLineFind.Replace("。", "");
                    //使用年限的索引
                    int iIndex = sLineFind.IndexOf("限");
                    if (iIndex > 0 && iIndex < sLineFind.Length - 2)
                    {
                        // Example: in "建筑物设计使用年限为50年", 限 is at index 8, and Substring(10) skips 限
                        // and 为 to give "50年"; the bound iIndex < Length - 2 guarantees a
                        // non-empty result.
                        sLineFind = sLineFind.Substring(iIndex + 2);
                        listChangzhan_DesignInfo.Add(new CCoutInfo { index = listChangzhan_DesignInfo.Count + 1, name = "建筑物设计使用年限", content = sLineFind, State = (sLineFind == "") ? "0" : "1" });
                    }
                }
            }
        }

        /// <summary>
        /// Hides the window, empties all collections and resets the status labels to red 未提取, then
        /// runs CommonDeal.GetEntityByWindow; if that returns false, the window is shown again and
        /// nothing is collected. Otherwise it tries the red-line layer export, runs the five
        /// collectors in a fixed order inside one transaction, and turns each status label green
        /// when its collection has rows.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            ClearData();
            Color col = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(col);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(col);
            status22.Text = "未提取";
            status22.Foreground = new SolidColorBrush(col);
            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(col);
            status5.Text = "未提取";
            status5.Foreground = new SolidColorBrush(col);

            // The project name is captured before collection; Button_output reads it again before
            // exporting.
            sProjectName = projectName.Text;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            
            //1. 1.获取横帅所在的 field信息
            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }
            
            // An export failure is written to the command line, and collection continues.
            try
            {
                string strFileName = "登图文件.dwg";
                // The file name is appended directly to the export folder returned for
                // BdbProfessionType.e_BigwayChangzhan.
                strFileName = OutputBdbManager.GetExportFolder(BdbProfessionType.e_BigwayChangzhan) + strFileName;
                CommonDeal.ExportEntityByLayer("规划审查_用地红线", strFileName);
            }
            catch (System.Exception ee)
            {
                doc.Editor.WriteMessage("捕捉到导出登图的异常：" + ee.Message + "\n");
            }
            
            this.Show();//把窗口在4个基础文本规则收集完毕之前显示出来            
            // All five collectors share this one transaction, which is committed only after the
            // last one returns. If a collector throws, Commit is skipped and the using block
            // disposes the transaction uncommitted.
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                Collect_Grid1Info();
                Collect_Grid2Info();
                Collect_Grid22Info();
                Collect_ControlPoint();
                Collect_DesignInfo();
                ts.Commit();
            }
            col = Color.FromRgb(0, 255, 0);
            // Each label shows only whether its collection is non-empty: status1 covers the
            // indicator table, status3 the coordinate table and status5 the design notes.
            if (listChangzhan_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(col);
            }
            if (listChangzhan_BuildingInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(col);
            }
            if (listChangzhan_StructInfo.Count > 0)
            {
                status22.Text = "提取成功";
                status22.Foreground = new SolidColorBrush(col);
            }
            if (listChangzhan_PointInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(col);
            }
            if (listChangzhan_DesignInfo.Count > 0)
            {
                status5.Text = "提取成功";
                status5.Foreground = new SolidColorBrush(col);
            }
        }

        /// <summary>
        /// Export requires, in this order, a project name, rows in the three core tables and a
        /// selected plot style; each failed check shows a warning and returns. A new TotalData is
        /// then set up, the modal self-check window is shown, and the export runs only if that
        /// window's IsExport is set once it closes.
        /// </summary>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (this.IsHaveNullDatas()) return;
            // A null SelectedItem becomes an empty string, which the next check treats as no style
            // chosen; the choice is stored in CommonDeal.m_StyleSheet for the export call.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? string.Empty : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // m_totalData is replaced with a new TotalData before InitDataInfo_Changzhan runs, and
            // totalData is read from it after that call.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_Changzhan();//初始化生成定稿图、报审图、方案的数据结构体
            TotalData totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            // GetInstance receives the export data and true; ShowDialog blocks until the
            // self-check window closes.
            RedactionManager.UI.CheckTable.SelfCheck_ChangDuan ZiJian = RedactionManager.UI.CheckTable.SelfCheck_ChangDuan.GetInstance(totalData, true);
            ZiJian.WindowState = WindowState.Normal;
            ZiJian.ShowDialog();
            if(ZiJian.IsExport)
            {
                //导出都是方案流程
                OutputBdbManager.exportbdbByType(
                        BdbProfessionType.e_BigwayChangzhan,
                        true,
                        string.Empty,
                        string.Empty,
                        CommonDeal.m_StyleSheet
                        );
            }
        }

        #endregion

        /// <summary>
        /// Holds a candidate polyline for GetTextPoints, together with the text found inside it and
        /// its bounding-box maximum; the Y of that maximum orders the candidates.
        /// </summary>
        private class CPLlineSort
        {
            public DBText textFind;
            public Point3d ptUpper;
            public Polyline pline = null;
        }
    }
}
