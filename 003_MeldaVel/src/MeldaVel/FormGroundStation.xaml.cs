/*
 * Extracts ground and elevated station data from the active AutoCAD drawing into three static
 * observable collections, which are bound to this window's grids, and then passes them to a
 * check-and-export step. Button_Click hides the window while CommonDeal.GetEntityByWindow runs,
 * exports one layer to a DWG file and looks up a viewport once per window instance. It then runs
 * the collectors inside one transaction. Collect_Grid1Info stores grouped table lines in
 * g_groupedLines, and Collect_ControlPoint later reads them through GetPostionInfo_Common, so that
 * call order must hold. Tables are located by key text, and their columns and rows are then
 * bounded by nearby lines and text boxes.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using MeldaVel.interactive.input;
using System.Collections.ObjectModel;
using System.Windows.Media;
using GeolibAdapter;
using System.Linq;

namespace MeldaVel
{
    /// <summary>
    /// FormGroundStation.xaml 的交互逻辑
    /// </summary>
    public partial class FormGroundStation : Window
    {
        //存储三个表格数据
        public static ObservableCollection<CCoutInfo> listGroundStation_MainInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Static, so the rows outlive a closed window and every instance binds to the same three
        /// collections. Point rows go in this list, indicator rows in the first list and design
        /// basis rows in the last.
        /// </summary>
        public static ObservableCollection<CPointInfo> listGroundStation_PointInfo = new ObservableCollection<CPointInfo>();
        public static ObservableCollection<CCoutInfo> listGroundStation_DesignInfo = new ObservableCollection<CCoutInfo>();

        /// <summary>
        /// Refreshed from the projectName box on both extraction and export; export refuses an
        /// empty value.
        /// </summary>
        public static string sProjectName = "";

        /// <summary>
        /// Clears in place instead of creating new collections, so the grids bound in the
        /// constructor keep showing these same instances.
        /// </summary>
        private void ClearData()
        {
            listGroundStation_MainInfo.Clear();
            listGroundStation_PointInfo.Clear();
            listGroundStation_DesignInfo.Clear();
        }

        /// <summary>
        /// Returns true, after warning the user, when the main list or the point list is empty; an
        /// empty design list does not block export.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listGroundStation_MainInfo.Count == 0 || listGroundStation_PointInfo.Count == 0)
            {
                System.Windows.MessageBox.Show("【主要技术参数指标表】、【控制坐标点】这两个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Line groups built by Collect_Grid1Info. GetPostionInfo_Common picks from them the group
        /// nearest each coordinate table title, so this must be filled before the control points
        /// are read.
        /// </summary>
        private List<List<XDBBoundLine>>  g_groupedLines = new List<List<XDBBoundLine>>();
        /// <summary>
        /// Viewport used to map model-space positions to the layout. It is fetched lazily in
        /// Button_Click and reused by later runs of the same window. GetRedLineInfo checks it for
        /// null before working in a layout.
        /// </summary>
        private Viewport m_vp = null;

        public FormGroundStation()
        {
            //初始化界面资源
            InitializeComponent();

            Grid1.DataContext = listGroundStation_MainInfo;
            Grid2.DataContext = listGroundStation_PointInfo;
            Grid3.DataContext = listGroundStation_DesignInfo;
            // Because the lists are static, rows left by an earlier window instance would show in
            // the new grids; clearing right after binding starts the form empty.
            ClearData();

            //设置打印样式表的选项
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The COM document is used here only to read the plot style table names of the active
            // layout for the style combo box.
            AutoCAD.AcadDocument acDoc = (AutoCAD.AcadDocument)doc.GetAcadDocument();

            //设置打印样式表的选项  
            string[] styleSheetNames = acDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = styleSheetNames;
            // Preselects a default style name; Button_output reads SelectedItem rather than Text
            // when it takes the style.
            ComboStyleSheet.Text = "monochrome.ctb";

            //关闭窗体增加监听  
            KeyDown += new System.Windows.Input.KeyEventHandler(SignatureWindow_KeyDown);
            //最大化、小化事件  
            SizeChanged += MainWindow_Resize;
        }


        /// <summary>
        /// Keeps the three panels as wide as the window. When maximized, Window.Width still reports
        /// the restored size, so the panels get a fixed 1940 instead.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {

            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;

            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
                stack3.Width = 1940;
            }
        }

        //关闭窗体发送取消取点命令  
        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // SendStringToExecute queues the string on the drawing's command line, so it runs
            // after this close handler has returned.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
           
        }

        //实现快捷键ESC关闭窗体  
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Escape closes the window; other keys are ignored here.
            if (e.Key == System.Windows.Input.Key.Escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }


        /// <summary>
        /// 获取最高建筑名
        /// </summary>
        /// <param name="sPLineLayer">建筑框线图层</param>
        /// <param name="sTextLayer">建筑名图层</param>
        /// <returns>第一个是最高建筑名，第二个是对应高度</returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // Reads a two-column table. For each header word in strListContent it finds the header
            // text nearest the strTable title, bounds the column below it by lines on sPLineLayer,
            // and reads the cell texts from top to bottom. It returns the name and height of the
            // row with the largest height.
            List<string> listBuildingData1 = new List<string>();//建筑名称列数据
            List<string> listBuildingData2 = new List<string>();//建筑高度列数据

            foreach (string sContent in strListContent)
            {
                // Returns an empty list as soon as one header cannot be found, so callers must
                // test Count before indexing.
                DBText pfText = GetTargerText(sTextLayer, strTable, sContent);
                if (pfText == null) return new List<string>();
                // Type 1 returns the horizontal line above the header (index 0) and below it
                // (index 1). Type 2 returns the vertical line to its right (index 0) and to its
                // left (index 1). A null entry from either search makes the next lines throw.
                List<Curve> listRightLines = GetNearrestLine(sPLineLayer, pfText, 1);
                List<Curve> listBottomLines = GetNearrestLine(sPLineLayer, pfText, 2);

                // Projects the start points of the right and left column lines onto the line under
                // the header to get the column's top corners. The other corners are each vertical
                // line's EndPoint, so the polygon covers the cells only when those lines run from
                // top to bottom.
                Point3d ptX_bt_l = listRightLines[1].GetClosestPointTo(listBottomLines[0].StartPoint, false);
                Point3d ptX_bt_r = listRightLines[1].GetClosestPointTo(listBottomLines[1].StartPoint, false);
                Point3dCollection pts = new Point3dCollection(new Point3d[] { ptX_bt_l, ptX_bt_r, listBottomLines[1].EndPoint, listBottomLines[0].EndPoint });

                // Both columns are read from layer PUB_TAB, not from sTextLayer, and both are
                // sorted by Y, so index i in each list refers to the same table row.
                if (sContent == "名称")
                {
                    //获取文本
                    listBuildingData1 = GetTextInEdge("PUB_TAB", pts, "Y");//这些已经按行排序号了
                }
                else
                {
                    listBuildingData2 = GetTextInEdge("PUB_TAB", pts, "Y");
                }
            }

            // Sorts a copy in descending numeric order and maps its first value back with IndexOf,
            // which leaves the original row order intact. Example: heights ["12.5","30","18"] sort
            // to ["30","18","12.5"], IndexOf("30") is 1, and the result is [names[1], "30"]. Ties
            // return the first matching row, and a non-numeric cell makes double.Parse throw.
            List<string> listD = new List<string>(listBuildingData2);
            listD.Sort((a, b) =>
            {
                return double.Parse(b).CompareTo(double.Parse(a));
            });
            int iPos = listBuildingData2.IndexOf(listD[0]);
            // Requires the name column to have at least as many rows as the height column.
            List<string> list = new List<string> { listBuildingData1[iPos], listBuildingData2[iPos] };
            return list;
        }



        /// <summary>
        /// 从 图表 建筑名 对应的 列中获取 关键字对应行的值
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            //获取关键文字
            DBText pfText = GetTargerText(sTextLayer, strTable, strContent);

            // Finds the strContent text nearest the strTable title and takes the horizontal lines
            // just above and below it. It reads the texts between those lines from left to right
            // and returns the cell that follows strContent. The result is an empty string when the
            // title, the key or either line is missing.
            if (pfText == null) return "";

            //最临近的线
            List<Curve> listNearLines = GetNearrestLine(sPLineLayer, pfText, 1);
            // The row polygon runs start to end along the upper line and back end to start along
            // the lower line. It is therefore a rectangle only when both lines are drawn in the
            // same direction. Example: the row ["Area","1234"] read by X gives "1234" for the key
            // "Area".
            if (listNearLines[0] == null || listNearLines[1] == null) return "";

            //获取关键文字所在的区域
            Point3dCollection pts = new Point3dCollection(new Point3d[]{listNearLines[0].StartPoint,listNearLines[0].EndPoint,
          listNearLines[1].EndPoint,listNearLines[1].StartPoint});

            //获取列数据
            List<string> listDatas = GetTextInEdge("PUB_TAB", pts, "X");

            //获取 关键文字 所在的数值
            return GetNextString(listDatas, strContent);
        }

        /// <summary>
        /// 获取距原始文字最近的具体文字
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every TEXT entity in the drawing; sTextLayer takes no part in the filter. An
            // exact match of sOriginalText becomes the anchor, and exact matches of sTargerText
            // become candidates. The candidate whose insertion point is nearest the anchor is
            // returned, or null when the anchor or all candidates are absent.
            List<DBText> textDatas = new List<DBText>();
            DBText pOriginalText = null;
            DBText pTargerText = null;//具体要查找的文本
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[]
            {
              new TypedValue((int)DxfCode.Start, "TEXT")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            //全部选择
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    var dbobj = ids[i].GetObject(OpenMode.ForRead);
                    if (dbobj == null)
                    {
                        continue;
                    }
                    DBText dt = (DBText)dbobj;
                    // If several texts equal sOriginalText, the last one visited becomes the
                    // anchor. A text equal to both strings only counts as the anchor.
                    if (dt.TextString == sOriginalText)
                        pOriginalText = dt;
                    else if (dt.TextString == sTargerText)
                        textDatas.Add(dt);
                }
            }
            if (textDatas.Count == 0 || pOriginalText == null)
                return null;

            double dis = textDatas[0].Position.DistanceTo(pOriginalText.Position);
            foreach (var pText in textDatas)
            {
                // The <= test lets a later candidate at equal distance replace an earlier one, so
                // ties go to the last candidate visited.
                if (pText.Position.DistanceTo(pOriginalText.Position) <= dis)
                {
                    pTargerText = pText;
                    dis = pText.Position.DistanceTo(pOriginalText.Position);
                }
            }
            return pTargerText;
        }

        /// <summary>
        /// 获取最近的两条线
        /// </summary>
        /// <param name="iType">1：找y坐标最近的两条线2：找X坐标最近的两条线</param>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Returns two curves chosen from the LINE and LWPOLYLINE entities on sPLineLayer;
            // either entry is null when nothing qualifies or the selection fails. Type 1 keeps
            // curves whose X span covers the text's insertion point. It picks the nearest one at
            // or above the text (index 0) and at or below it (index 1), judged only by
            // StartPoint.Y. Type 2 swaps the roles of X and Y, with index 0 being to the right.
            Curve pCurve1 = null;
            Curve pCurve2 = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The filter reads: (LWPOLYLINE on the layer) OR (LINE on the layer).
            TypedValue[] tvs = new TypedValue[]
            {
                        new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                        new TypedValue((int)DxfCode.LayerName,  sPLineLayer),
                        new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.Operator, "<and"),
                        new TypedValue((int)DxfCode.Start, "LINE"),
                        new TypedValue((int)DxfCode.LayerName,  sPLineLayer),
                        new TypedValue((int)DxfCode.Operator, "and>"),
                        new TypedValue((int)DxfCode.Operator, "or>")
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            //全部选择
            PromptSelectionResult psr = ed.SelectAll(sf);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // The third argument also opens erased objects; the cast to Curve holds
                        // because the filter admits only lines and polylines.
                        var dbobj = tr.GetObject(ids[i], OpenMode.ForRead, true);
                        if (dbobj == null)
                        {
                            continue;
                        }
                        Curve curve = (Curve)dbobj;
                        if (iType == 1)
                        {
                            //跳过不跨越文本x的线
                            if (curve.StartPoint.X < pText.Position.X && curve.EndPoint.X < pText.Position.X
                            || curve.StartPoint.X > pText.Position.X && curve.EndPoint.X > pText.Position.X) continue;
                            // The first qualifying curve on each side seeds that side, so the
                            // distance tests below never compare against a null.
                            if (pCurve1 == null && curve.StartPoint.Y >= pText.Position.Y)
                                pCurve1 = curve;
                            if (pCurve2 == null && curve.StartPoint.Y <= pText.Position.Y)
                                pCurve2 = curve;

                            // Example for type 1 with the text at Y = 100: curves starting at Y
                            // 120, 105, 95 and 80 leave index 0 at 105 and index 1 at 95. Because
                            // of the else, a curve exactly at Y = 100 is only tested as the upper
                            // candidate.
                            if (curve.StartPoint.Y >= pText.Position.Y
                                && curve.StartPoint.Y - pText.Position.Y <= pCurve1.StartPoint.Y - pText.Position.Y)
                            {
                                pCurve1 = curve;
                            }
                            else if (curve.StartPoint.Y <= pText.Position.Y
                                && pText.Position.Y - curve.StartPoint.Y <= pText.Position.Y - pCurve2.StartPoint.Y)
                            {
                                pCurve2 = curve;
                            }
                        }
                        else if (iType == 2)
                        {
                            // Mirrors type 1: skip curves whose Y span misses the text, then keep
                            // the nearest start X to the right and to the left.
                            if (curve.StartPoint.Y < pText.Position.Y && curve.EndPoint.Y < pText.Position.Y
                        || curve.StartPoint.Y > pText.Position.Y && curve.EndPoint.Y > pText.Position.Y) continue;
                            if (pCurve1 == null && curve.StartPoint.X >= pText.Position.X)
                                pCurve1 = curve;
                            if (pCurve2 == null && curve.StartPoint.X <= pText.Position.X)
                                pCurve2 = curve;

                            if (curve.StartPoint.X >= pText.Position.X
                                && curve.StartPoint.X - pText.Position.X <= pCurve1.StartPoint.X - pText.Position.X)
                            {
                                pCurve1 = curve;
                            }
                            else if (curve.StartPoint.X <= pText.Position.X
                                && pText.Position.X - curve.StartPoint.X <= pText.Position.X - pCurve2.StartPoint.X)
                            {
                                pCurve2 = curve;
                            }
                        }
                    }
                    // Clones are returned so that the curves can still be read after the
                    // transaction that opened them is disposed.
                    pCurve1 = pCurve1 == null ? null : (Curve)pCurve1.Clone();
                    pCurve2 = pCurve2 == null ? null : (Curve)pCurve2.Clone();
                }
            }

            return new List<Curve> { pCurve1, pCurve2 };
        }

        /// <summary>
        /// 获取选框内的文字，按坐标排序
        /// </summary>
        /// <param name="ptsCrossing">选框坐标组</param>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Selects TEXT on sTextLayer by window polygon, so only texts lying fully inside the
            // polygon are taken. "X" sorts left to right, "Y" sorts top to bottom, and any other
            // value keeps selection order. Only the strings are returned.
            List<string> list = new List<string>();
            List<DBText> listText = new List<DBText>();
            TypedValue[] tvs = new TypedValue[]
             {
              new TypedValue((int)DxfCode.Start, "TEXT"),
               new TypedValue((int)DxfCode.LayerName, sTextLayer)
             };
            SelectionFilter sf = new SelectionFilter(tvs);
            //多边形窗口选择
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectWindowPolygon(ptsCrossing, sf);

            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    var dbobj = ids[i].GetObject(OpenMode.ForRead);
                    if (dbobj == null)
                    {
                        continue;
                    }
                    DBText dt = (DBText)dbobj;
                    listText.Add(dt);
                }
            }
            if (strSortBy == "X")
            {
                //按X排序
                listText.Sort((a, b) =>
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                //按Y排序
                listText.Sort((a, b) =>
                {
                    // Comparing b before a gives descending Y, so the top row comes first.
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }

            foreach (var item in listText)
            {
                list.Add(item.TextString);
            }

            return list;
        }

        /// <summary>
        /// 获取下一个值
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            // Uses the first occurrence of strText. Example: ["A","B","C"] with "B" gives "C";
            // with "C" (the last item) or an absent text it gives an empty string.
            int i = listTextString.IndexOf(strText);
            if (i > -1 && i < listTextString.Count - 1)
            {
                return listTextString[i + 1];
            }

            return string.Empty;
        }

        /// <summary>
        /// 获取河流宽
        /// </summary>
        private void GetRiverWidth(Transaction transaction, string sPLineLayer, Database db)
        {
            CultureInfo ci = new CultureInfo("en-US");
            //重新选择标注
            TypedValue[] tvs = new TypedValue[]
             {
              new TypedValue((int)DxfCode.Start, "DIMENSION"),
               new TypedValue((int)DxfCode.LayerName, "平面图标注")
             };
            SelectionFilter filter = new SelectionFilter(tvs);

            //执行全部选择
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Takes the DIMENSION entities on layer 平面图标注 and keeps the aligned ones, opened
            // through the caller's transaction. It continues only when exactly two are found.
            PromptSelectionResult res = ed.SelectAll(filter);

            if (res.Status != PromptStatus.OK)
            {
                return;
            }
            ObjectId[] ids = res.Value.GetObjectIds();
            List<AlignedDimension> listADs = new List<AlignedDimension>();
            for (int i = 0; i < ids.Length; i++)
            {
                AlignedDimension lineDim = transaction.GetObject(ids[i], OpenMode.ForRead) as AlignedDimension;
                if (lineDim == null)
                {
                    continue;
                }
                listADs.Add(lineDim);
            }


            if (listADs.Count != 2)
                return;

            // The dimension whose text contains "~" becomes row 1 and the other becomes row 2.
            // When neither or both contain "~", selection order decides. The indexes are fixed at
            // 1 and 2 whatever rows already exist.
            if (listADs[0].DimensionText.Contains("~"))
            {
                listGroundStation_MainInfo.Add(new CCoutInfo
                {
                    index = 1,
                    name = "设计地面及高架车站开口宽",
                    content = listADs[0].DimensionText
                });
                listGroundStation_MainInfo.Add(new CCoutInfo
                {
                    index = 2,
                    name = "设计地面及高架车站底宽",
                    content = listADs[1].DimensionText
                });
            }
            else
            {
                listGroundStation_MainInfo.Add(new CCoutInfo
                {
                    index = 1,
                    name = "设计地面及高架车站开口宽",
                    content = listADs[1].DimensionText
                });
                listGroundStation_MainInfo.Add(new CCoutInfo
                {
                    index = 2,
                    name = "设计地面及高架车站底宽",
                    content = listADs[0].DimensionText
                });
            }
        }

        /// <summary>
        /// 获取轴线上的起止点坐标
        /// </summary>
        public void GetCenterLineInfo(string sBlockLayer)
        {
            // Reports the start and end coordinates of the single polyline on layer 地面及高架车站中线,
            // oriented by attribute texts containing "+" on the blocks of sBlockLayer. It returns
            // without rows unless it finds exactly one polyline and exactly two such texts across
            // all blocks.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[]
             {
                  new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                  new TypedValue((int)DxfCode.LayerName, "地面及高架车站中线")
             };

            SelectionFilter sf = new SelectionFilter(tvs);
            //全部选择
            PromptSelectionResult psr = ed.SelectAll(sf);

            if (psr.Status != PromptStatus.OK)
                return;

            ObjectId[] ids = psr.Value.GetObjectIds();
            List<Polyline> pls = new List<Polyline>();
            for (int i = 0; i < ids.Length; i++)
            {
                // A direct cast is enough because the filter admits only LWPOLYLINE, which opens
                // as Polyline.
                Polyline pl = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                pls.Add(pl);
            }

            if (pls.Count != 1)
                return;

            Polyline Pl = pls[0];
            tvs = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "INSERT"),
                new TypedValue((int)DxfCode.LayerName, sBlockLayer)
            };
            List<BlockReference> brl = new List<BlockReference>();
            List<string> lstrText = new List<string>();
            sf = new SelectionFilter(tvs);
            psr = ed.SelectAll(sf);
            if (psr.Status != PromptStatus.OK)
                return;

            ObjectId[] idBrl = psr.Value.GetObjectIds();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < idBrl.Length; i++)
                {
                    var dbobj = idBrl[i].GetObject(OpenMode.ForRead);
                    if (dbobj == null)
                    {
                        continue;
                    }
                    BlockReference br = (BlockReference)dbobj;
                    int iAtrCount = br.AttributeCollection.Count;
                    foreach (ObjectId Id in br.AttributeCollection)
                    {
                        AttributeReference att = tr.GetObject(Id, OpenMode.ForRead) as AttributeReference;
                        // Every "+" text is collected in block order whatever block it comes from,
                        // so the pairing below takes the first text as brl[0]'s and the second as
                        // brl[1]'s.
                        if (att.TextString.Contains("+"))
                        {
                            lstrText.Add(att.TextString);
                        }
                    }
                    brl.Add(br);
                }
            }
            if (lstrText.Count != 2)
                return;
            CultureInfo ci = new CultureInfo("en-US");
            string strStartPoint;
            string strEndPoint;
            // The block carrying the smaller text, by string comparison, marks the start, and the
            // polyline end nearer to that block becomes the start point. Example: texts "K1+200"
            // and "K1+350" pick brl[0]. If brl[0] sits 300 units from Pl.StartPoint and 2 units
            // from Pl.EndPoint, then EndPoint is reported as the start.
            if (lstrText[0].CompareTo(lstrText[1]) == -1)
            {
                double r1 = brl[0].Position.DistanceTo(Pl.StartPoint);
                double r2 = brl[0].Position.DistanceTo(Pl.EndPoint);
                if (r1 < r2)
                {
                    // Coordinates are written with one decimal under en-US, so the decimal
                    // separator is always a dot.
                    strStartPoint = Pl.StartPoint.ToString("f1", ci);
                    strEndPoint = Pl.EndPoint.ToString("f1", ci);
                }
                else
                {
                    strStartPoint = Pl.EndPoint.ToString("f1", ci);
                    strEndPoint = Pl.StartPoint.ToString("f1", ci);
                }
            }
            else
            {
                double r1 = brl[1].Position.DistanceTo(Pl.StartPoint);
                double r2 = brl[1].Position.DistanceTo(Pl.EndPoint);
                if (r1 < r2)
                {
                    strStartPoint = Pl.StartPoint.ToString("f1", ci);
                    strEndPoint = Pl.EndPoint.ToString("f1", ci);
                }
                else
                {
                    strStartPoint = Pl.EndPoint.ToString("f1", ci);
                    strEndPoint = Pl.StartPoint.ToString("f1", ci);
                }
            }
            listGroundStation_MainInfo.Add(new CCoutInfo
            {
                index = listGroundStation_MainInfo.Count + 1,
                name = "地面及高架车站起始点坐标",
                content = strStartPoint
            });
            listGroundStation_MainInfo.Add(new CCoutInfo
            {
                index = listGroundStation_MainInfo.Count + 1,
                name = "地面及高架车站终止点坐标",
                content = strEndPoint
            });

        }

        /// <summary>
        /// 搜集第四个关联图框中的可输出信息
        /// </summary>
        public void Collect_Grid4Info()
        {
        }

        /// <summary>
        /// 设计依据
        /// </summary>
        public void Collect_DesignInfo() {
            // Delegates to the shared routine with wildcard key and table filters and the design
            // standard table title. The list is passed by ref, so the routine can fill it or
            // reassign it.
            var keyword = "*";
            var strTableName = "*";
            var talbe_name = "设计标准表";
            CommonDeal.Collect_DesignInfo(strTableName, keyword, talbe_name, ref listGroundStation_DesignInfo);

        }

        /// <summary>
        /// 收集车站主要经济指标表
        /// </summary>
        public void Collect_Grid1Info()
        {
            // Reads the station indicator table. It locates the title text, walks down the 序号
            // column to find the numbered rows, then reads each row's 项目 and 描述 cells and appends
            // them as name/content rows that share one bounding box. Lines from the window-based
            // fetch build g_groupedLines, while horizontal lines from the whole current layout
            // bound the columns.
            var sKeyWords = "*";
            List<XDBBoundLine> listAllBoundLines = new List<XDBBoundLine>();

            //直线
            List<Line> lines = CommonDeal.GetLineCommonByWindow(sKeyWords);

            //多段线
            List<Polyline> plines = CommonDeal.GetPlines(true, sKeyWords);
            List<XDBBoundLine> list1 = new List<XDBBoundLine>();
            List<XDBBoundLine> list2 = new List<XDBBoundLine>();
            // Both line kinds are converted to the common XDBBoundLine form so that a single
            // grouping pass handles them.
            CommonDeal.TransLine2XDBBoundLine(lines, list1);
            CommonDeal.TransPLine2XDBBoundLine(plines, list2);

            listAllBoundLines.AddRange(list1);
            listAllBoundLines.AddRange(list2);

            // g_groupedLines is reassigned before any early return below, so GetPostionInfo_Common
            // later sees the groups from this run.
            g_groupedLines = LineGrouping.GroupLines(listAllBoundLines);
            LineGrouping.RemoveSmallGroups(ref g_groupedLines, 3);

            if (g_groupedLines.Count == 0)
                return;

            //所有文字
            string strKeyText1 = "*";
            string strKeyText2 = "*";
            // The same text set is fetched twice into separate lists. GetInteractText removes the
            // texts it finds from listDBTextAll2, while listDBTextAll1 stays whole for the title
            // search.
            List<DBText> listDBTextAll1 = CommonDeal.GetTextCommonByWindow(strKeyText1, LayoutManager.Current.CurrentLayout);
            List<DBText> listDBTextAll2 = CommonDeal.GetTextCommonByWindow(strKeyText2, LayoutManager.Current.CurrentLayout);

            //所有的分割线包含了整个轮廓
            List<XDBBoundLine> listAllBoundLines2 = new List<XDBBoundLine>();
            // These lines come from the whole current layout, not from the window fetch. Only
            // horizontal ones are kept, and GetLeftRightRange uses them to bound columns.
            List<Line> lines2 = CommonDeal.GetLineCommon(sKeyWords, LayoutManager.Current.CurrentLayout);
            List<Polyline> plines2 = CommonDeal.GetPlines(false, sKeyWords, LayoutManager.Current.CurrentLayout);
            List<XDBBoundLine> list12 = new List<XDBBoundLine>();
            List<XDBBoundLine> list22 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(lines2, list12);
            CommonDeal.TransPLine2XDBBoundLine(plines2, list22);

            listAllBoundLines2.Clear();
            foreach (var line12 in list12)
            {
                if (MathKit.IsLineHorizal(line12))
                {
                    listAllBoundLines2.Add(line12);
                }
            }

            foreach (var line22 in list22)
            {
                if (MathKit.IsLineHorizal(line22))
                {
                    listAllBoundLines2.Add(line22);
                }
            }

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            //首先定位到【车站主要经济指标表】关键字位置
            var strKey = "车站主要经济指标表";
            // Matches the title exactly; when it is absent, only a message is written and no rows
            // are added.
            DBText row1 = listDBTextAll1.Find(s => { return s.TextString.Equals(strKey); });
            if (row1 == null)
            {
                doc.Editor.WriteMessage("无法查找定位到表格，关键字为" + strKey + "。\n");
            }
            else
            {
                double range_x_left = 0, range_x_right = 0, range_y_down = 0;
                double range_y_up = 0;

                //定位到列
                string strLey = "序号";
                // The nearest text containing 序号 that lies at or below the title anchors the
                // number column.
                var title_row1 = GetNearTextByName(row1, listDBTextAll2, strLey);
                if (title_row1 == null)
                    return;

                //标题
                //序号
                //1
                //2
                //3

                List<DBText> listText3 = GetInteractText(title_row1, listDBTextAll2);
                // GetInteractText collects the texts stacked under the header and removes them
                // from listDBTextAll2, so later column searches no longer see these numbers. An
                // empty result ends the method.
                if (listText3.Count == 0)
                    return;

                List<DBText> listText35 = new List<DBText>();
                foreach(var item in listText3)
                {
                    try
                    {
                        var t = Convert.ToDouble(item.TextString);
                        listText35.Add(item);
                    }
                    catch (Exception)
                    {
                    }
                   
                }
                if (listText35.Count == 0)
                    return;
                // The table body runs from 1 unit under the header to 2 units under the last
                // number. GetInteractText adds texts while stepping downward, so Last() is the
                // lowest row.
                range_y_up = title_row1.Bounds.Value.MinPoint.Y - 1;
                range_y_down = listText35.Last().Bounds.Value.MinPoint.Y - 2;

                //序号对应的项目列  project
                var title_row2 = GetNearTextByName(row1, listDBTextAll2, "项目");
                if (title_row2 == null)
                    return;
                var ptLeftBottom = title_row1.Bounds.Value.MinPoint;
                var ptRightUp = title_row1.Bounds.Value.MaxPoint;
                // w, the width of the 序号 header, scales the tolerance (w * 50) passed to
                // GetLeftRightRange. That call sets range_x_left and range_x_right for the 项目
                // column, and a false result ends the method.
                var w = ptRightUp.X - ptLeftBottom.X;
                List<DBText> listTitles1 = new List<DBText>();

                if (!CommonDeal.GetLeftRightRange(listAllBoundLines2, title_row2, ref range_x_left, ref range_x_right, w * 50))
                {
                    return;
                }

                //收集拥有行列的文字
                CommonDeal.CollectTextInRange(range_x_left, range_x_right, range_y_up, range_y_down, listDBTextAll2, listTitles1);

                //描述
                var title_row3 = GetNearTextByName(row1, listDBTextAll2, "描述");
                if (title_row3 == null)
                    return;
                List<DBText> listTitles2 = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listAllBoundLines2, title_row3, ref range_x_left, ref range_x_right, w * 50))
                {
                    return;
                }

                // The same x range variables are overwritten for the 描述 column, which reuses the
                // vertical band of the number column.
                CommonDeal.CollectTextInRange(range_x_left, range_x_right, range_y_up, range_y_down, listDBTextAll2, listTitles2);

                List<double> listValueX = new List<double>();
                List<double> listValueY = new List<double>();
                List<DBText> listText4 = new List<DBText>();
                foreach (var item3 in listText35)
                {
                    listText4.Add(item3);
                }
                foreach (var item3 in listText4)
                {
                    var ptLeftBottom3 = item3.Bounds.Value.MinPoint;
                    var ptRightUp3 = item3.Bounds.Value.MaxPoint;
                    var h = ptRightUp3.Y - ptLeftBottom3.Y;
                    // Each row band is the number's box stretched by 0.8 of its height both up and
                    // down. Example: bounds from Y 100 to 103.5 give h = 3.5 and a band from 97.2
                    // to 106.3, which Collect_CellInfo uses to pick the name and content cells.
                    double range_y_down3 = ptLeftBottom3.Y - h * 0.8;
                    double range_y_up3 = ptRightUp3.Y + h * 0.8;

                    // The lower bound is passed first. ptGeo is passed by ref and is then used as
                    // the content cell's point for the extent.
                    string t1 = CommonDeal.Collect_CellInfo(range_y_down3, range_y_up3, listTitles1);
                    Point3d ptGeo = new Point3d();
                    string t2 = CommonDeal.Collect_CellInfo(range_y_down3, range_y_up3, listTitles2, ref ptGeo);
                    // The index set here is provisional; Button_Click renumbers every row
                    // afterwards.
                    listGroundStation_MainInfo.Add(new CCoutInfo
                    {
                        index = listGroundStation_MainInfo.Count + 1,
                        name = t1,
                        content = t2
                    });
                    listValueX.Add(item3.Position.X);
                    listValueX.Add(ptGeo.X);
                    listValueY.Add(item3.Position.Y);
                    listValueY.Add(ptGeo.Y);
                }

                // After sorting, First and Last give the minimum and maximum, so the box encloses
                // every number and content point. Every row in the main list, not only the rows
                // added here, receives this same box.
                listValueX.Sort();
                listValueY.Sort();
                if (listValueX.Count > 0 && listValueY.Count > 0)
                {
                    Point3d ptCenter = new Point3d(0.5 * (listValueX.First() + listValueX.Last()),
                        0.5 * (listValueY.First() + listValueY.Last()),0);
                    Point3d ptLeftDown = new Point3d(listValueX.First(), listValueY.First(),0);
                    ptRightUp = new Point3d(listValueX.Last(), listValueY.Last(),0);
                    foreach (var item in listGroundStation_MainInfo)
                    {
                        item.ptLeftDown= MathKit.Trans2XYZPoint(ptLeftDown);
                        item.ptRightUp = MathKit.Trans2XYZPoint(ptRightUp);
                    }
                }
            }
        }

        /// <summary>
        /// Lists the vertices of the polylines on 规划审查_用地红线 as control points. In a layout the
        /// polylines are read from model space and filtered through m_vp, which must exist; in
        /// model space they come from GetPlines with the first argument true. Each vertex becomes
        /// one row, and each arc segment adds its midpoint as an extra row right after its start
        /// vertex.
        /// </summary>
        private void GetRedLineInfo()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            List<Polyline> lstPls = new List<Polyline>();

            // Any current layout name containing "Model" is treated as model space.
            if (!LayoutManager.Current.CurrentLayout.Contains("Model"))
            {
                lstPls = CommonDeal.GetPlines(false, "规划审查_用地红线", "MODEL");
                if (lstPls.Count > 0 && m_vp == null)
                {
                    doc.Editor.WriteMessage("在布局空间中，无法搜集用地红线，因为没有框选到视口，导致无法计算红线坐标点\n");
                    return;
                }

                lstPls = CommonDeal.GetPolylineByVPortWindow(lstPls, m_vp);
            }
            else
            {
                lstPls = CommonDeal.GetPlines(true, "规划审查_用地红线", "MODEL");
            }

            CultureInfo ci = new CultureInfo("en-US");

            if (lstPls.Count == 0)
            {
                doc.Editor.WriteMessage("在【规划审查_用地红线】图层，未搜集到用地红线\n");
                return;
            }

            foreach (var Pl in lstPls)
            {
                // Example: a closed four-vertex polyline with one arc side yields five rows
                // numbered 1 to 5, with the arc midpoint right after the arc's start vertex.
                int iVertextCount = Pl.NumberOfVertices;
                for (int i = 0; i < iVertextCount; i++)
                {
                    Point2d pt = Pl.GetPoint2dAt(i);
                    // XPos and YPos keep the raw polyline coordinates with three decimals, while
                    // location holds the point mapped through the viewport.
                    Point2d ptDst = CommonDeal.TransMovePointbyViewPort_2d(m_vp, pt);

                    listGroundStation_PointInfo.Add(new CPointInfo
                    {
                        Num = (listGroundStation_PointInfo.Count + 1).ToString(),
                        XPos = pt.X.ToString("f3", ci),
                        YPos = pt.Y.ToString("f3", ci),
                        location = MathKit.Trans2XYZPoint(ptDst)
                    });
                    SegmentType st = Pl.GetSegmentType(i);
                    if (st == SegmentType.Arc)
                    {

                        CircularArc2d arcSeg = Pl.GetArcSegment2dAt(i);
                        Point2d ptStart = Pl.GetPoint2dAt(i);
                        // The modulo wraps the last vertex's segment to vertex 0, which is where a
                        // closing segment ends.
                        Point2d ptEnd = Pl.GetPoint2dAt((i + 1) % iVertextCount);
                        Point2d ptMid = CommonDeal.CalculatePolylineArcMidpoint(arcSeg, ptStart, ptEnd);
                        ptDst = CommonDeal.TransMovePointbyViewPort_2d(m_vp, ptMid);
                        listGroundStation_PointInfo.Add(new CPointInfo
                        {
                            Num = (listGroundStation_PointInfo.Count + 1).ToString(),
                            XPos = ptMid.X.ToString("f3", ci),
                            YPos = ptMid.Y.ToString("f3", ci),
                            location = MathKit.Trans2XYZPoint(ptDst)
                        });
                    }
                }
            }

        }

        //应用通用函数
        public void GetPostionInfo_Common(DBText DBTextGridTitle, List<DBText> listTextAll)
        {
            // Reads one coordinate table whose title is DBTextGridTitle. The line group nearest
            // the title gives the table's box, the 点号 header and the X and Y header texts give
            // three columns, and each point number row yields one point entry. A missing header or
            // column range ends the method without adding rows.
            double range_x_left = 0, range_x_right = 0, range_y_down = 0;
            double range_y_up = 0;
            List<XDBBoundLine> listHLines = new List<XDBBoundLine>();
            List<XDBBoundLine> listVLines = new List<XDBBoundLine>();

            //水平线，竖线
            var groupLines = LineGrouping.FindNearestGroup(DBTextGridTitle.Position, g_groupedLines);

            // The initial Pair values are discarded; First and Second from the group become the
            // bottom and top of the table box.
            var result1 = new Pair<double, double>(range_y_down, range_y_up);
            result1 = LineGrouping.GetMinMaxFromGroup(groupLines);
            range_y_down = result1.First;
            range_y_up = result1.Second;

            //竖线
            var result11 = new Pair<double, double>(range_y_down, range_y_up);
            result11 = LineGrouping.GetMinMaxXFromGroup(groupLines);
            var range_x_left22 = result11.First;
            var range_x_right22 = result11.Second;

            //根据不同的线类型，把相应的图框分开处理
            foreach (var group in groupLines)
            {
                // Lines judged horizontal bound the columns; all other lines are treated as
                // vertical and bound the rows in GetUpDownRange.
                if (MathKit.IsLineHorizal(group))
                    listHLines.Add(group);
                else
                    listVLines.Add(group);
            }

            //单独收集出这个图框中的文字
            List<DBText> listDBTextRangeX = new List<DBText>();
            // Texts inside the table box form the search pool. The Except result replaces only the
            // local parameter, so the caller's list still contains them.
            CommonDeal.CollectTextInRange(range_x_left22, range_x_right22, range_y_up, range_y_down, listTextAll, listDBTextRangeX);
            listTextAll = listTextAll.Except(listDBTextRangeX).ToList();
            // h is the box's width, not a height; it serves as the tolerance for the range
            // searches below.
            double h = range_x_right22 - range_x_left22;

            //点号
            var textTitle1 = GetNearTextByName(DBTextGridTitle, listDBTextRangeX, "点号");
            if (textTitle1 == null)
            {
                return;
            }

            var ptLeftBottom = textTitle1.Bounds.Value.MinPoint;
            var ptRightUp = textTitle1.Bounds.Value.MaxPoint;
            var w = ptRightUp.X - ptLeftBottom.X;
            // The table body starts 10% of the header's width below the header's bottom edge.
            range_y_up = textTitle1.Bounds.Value.MinPoint.Y - w * 0.1;

            if (!CommonDeal.GetLeftRightRange(listHLines, textTitle1, ref range_x_left, ref range_x_right, h))
            {
                return;
            }

            //点号列的文字
            List<DBText> listDBTextRangeXY = new List<DBText>();
            // Collects the point numbers in the 点号 column, ordered with the top row first.
            CommonDeal.CollectTextInRange(range_x_left, range_x_right, range_y_up, range_y_down, listDBTextRangeX, listDBTextRangeXY);
            listDBTextRangeXY.Sort((a, b) =>
            {
                return b.Position.Y.CompareTo(a.Position.Y);
            });

            //X坐标列
            var nearX = CommonDeal.GetNearTextByPoint(DBTextGridTitle.Position, listDBTextRangeX, "X", -1.0, false, -1.0, true);
            // The X header's column range reuses range_x_left and range_x_right, overwriting the
            // values for the 点号 column.
            if (nearX == null)
            {
                return;
            }

            List<DBText> listValueX = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listHLines, nearX, ref range_x_left, ref range_x_right, h))
            {
                return;
            }

            CommonDeal.CollectTextInRange(range_x_left, range_x_right, range_y_up, range_y_down, listDBTextRangeX, listValueX);


            //Y坐标列
            var nearY = CommonDeal.GetNearTextByPoint(DBTextGridTitle.Position, listDBTextRangeX, "Y", -1.0, true, DBTextGridTitle.Position.X, true);
            if (nearY == null)
            {
                return;
            }

            List<DBText> listValueY = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listHLines, nearY, ref range_x_left, ref range_x_right, h))
            {
                return;
            }
            CommonDeal.CollectTextInRange(range_x_left, range_x_right, range_y_up, range_y_down, listDBTextRangeX, listValueY);
            foreach (var item3 in listDBTextRangeXY)
            {
                var ptLeftBottom3 = item3.Bounds.Value.MinPoint;
                var ptRightUp3 = item3.Bounds.Value.MaxPoint;
                var h3 = ptRightUp3.Y - ptLeftBottom3.Y;
                // These names are swapped: range_y_up3 is the lower bound (box bottom minus 0.8
                // height) and range_y_down3 the upper one. Collect_CellInfo therefore still
                // receives the lower bound first, as in Collect_Grid1Info. GetUpDownRange may
                // update both bounds, and a false result skips the row.
                double range_y_up3 = ptLeftBottom3.Y - h3 * 0.8;
                double range_y_down3 = ptRightUp3.Y + h3 * 0.8;

                if (!CommonDeal.GetUpDownRange(listVLines, item3, ref range_y_down3, ref range_y_up3, h))
                    continue;

                //分布查找
                Point3d position = new Point3d();
                string t1 = CommonDeal.Collect_CellInfo(range_y_up3, range_y_down3, listValueX);
                string t2 = CommonDeal.Collect_CellInfo(range_y_up3, range_y_down3, listValueY);
                try{
                    // The Y column value becomes the drawing X and the X column value the drawing
                    // Y before the point is mapped to the layout. If either cell fails to parse,
                    // position stays at the origin, but the row is still added with the raw texts.
                    var pt33 = new Point3d(Convert.ToDouble(t2), Convert.ToDouble(t1),0);
                    position = CommonDeal.TransToLayout_3d(m_vp, pt33);
                }
                catch (Exception)
                {
                }

                // Num is the point number text itself, not a counter.
                listGroundStation_PointInfo.Add(new CPointInfo
                {
                    Num = item3.TextString,
                    XPos = t1,
                    YPos = t2,
                    location = MathKit.Trans2XYZPoint(position)
                });
            }

        }

        /// <summary>
        ///  搜集规划审核控制点坐标
        /// </summary>
        public void Collect_ControlPoint()
        {

            string strKeyWords = "*";
            List<DBText> listTextAll = CommonDeal.GetTextCommonByWindow(strKeyWords, LayoutManager.Current.CurrentLayout);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            // Every text containing 外轮廓拐点坐标表 is treated as a separate table. The titles are
            // removed from the pool first so that none of them is read as a cell of another table.
            List<DBText> listDBTextHeadRegion1 = listTextAll.FindAll(s => { return s.TextString.Contains("外轮廓拐点坐标表"); });
            listTextAll = listTextAll.Except(listDBTextHeadRegion1).ToList();

            foreach (var region1 in listDBTextHeadRegion1)
            {
                GetPostionInfo_Common(region1, listTextAll);
            }

             // Counts all point rows, so rows present before this call also suppress the message.
             if (listGroundStation_PointInfo.Count == 0)
            {
                doc.Editor.WriteMessage("无法查找定位到表格，关键字为外轮廓拐点坐标表。\n");
                return;
            }

        }

        /// <summary>
        /// Walks a probe downward from textNum and collects the texts of listTextPos it hits, at
        /// most one per step, in top-to-bottom order. Found texts are removed from listTextPos, and
        /// the caller sees that removal. The walk stops after four steps in a row without a hit, or
        /// after 10,000 steps. dblLeft and dblRight widen the probe sideways.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight = 0)
        {
            var ptLeftBottom = textNum.Bounds.Value.MinPoint;
            var ptRightUp = textNum.Bounds.Value.MaxPoint;
            // The step is 1.2 times the text height. Example: a header 2.5 units high steps 3
            // units, so 12 units of empty space below the last hit end the search.
            var w = (ptRightUp.Y - ptLeftBottom.Y) * 1.2;
            // The probe is the box diagonal from the top-left to the bottom-right corner, widened
            // sideways, and it is moved down without being resized.
            ptRightUp = new Point3d(ptRightUp.X + dblRight, ptLeftBottom.Y, 0);
            ptLeftBottom = new Point3d(ptLeftBottom.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);

            Point3d ptMid = MathKit.GetMidPoint3d(ptLeftBottom, ptRightUp);

            List<DBText> listVItems = new List<DBText>();

            int count2 = 1;
            int n_not_crossing2 = 0;
            while (count2 < 10000)
            {
                //朝下进位两个单位
                ptLeftBottom -= Vector3d.YAxis * w;
                // Both ends move by w, so the probe keeps its shape.
                ptRightUp -= Vector3d.YAxis * w;
                var rect_bottom2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptLeftBottom, ptRightUp);

                // Counts consecutive steps without a hit; any hit resets it to 0.
                n_not_crossing2++;
                int nCrossingCount = 0;

                //若射线与其中几个文本的定位框存在交点，则认为射线与这几个文本存在交点；
                //遍历所有的线，查看是否与边框存在交点
                foreach (var items1 in listTextPos)
                {
                    // textNum may itself be in the list, and it is never matched against itself.
                    if (textNum.Handle == items1.Handle)
                        continue;

                    var ptLeftBottom1 = items1.Bounds.Value.MinPoint;
                    var ptRightUp1 = items1.Bounds.Value.MaxPoint;

                    ptLeftBottom1 = new Point3d(ptLeftBottom1.X, ptLeftBottom1.Y, 0);
                    ptRightUp1 = new Point3d(ptRightUp1.X, ptRightUp1.Y, 0);

                    // Each candidate is represented by its own bottom-left to top-right diagonal,
                    // and a hit means the probe crosses that diagonal.
                    var rect1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptLeftBottom1, ptRightUp1);
                    XDBXYZ pt = new XDBXYZ();
                    if (CGeo.linelineInterPoint(rect_bottom2, rect1, pt))
                    {
                        var search1 = listVItems.Where(x => x.Handle == items1.Handle);
                        DBText text1 = search1.FirstOrDefault();
                        if (text1 == null)
                        {
                            //累加符合条件的字段
                            listVItems.Add(items1);

                            nCrossingCount++;
                            n_not_crossing2 = 0;

                            //删除自己
                            listTextPos.RemoveAll(s => s.Handle == items1.Handle);
                            // Breaking right after RemoveAll leaves the foreach before its
                            // enumerator would see the modified list. It also limits each step to
                            // one hit.
                            break;
                        }
                    }
                    else
                    {
                        //下边
                        var pt1 = new Point3d(ptLeftBottom.X, ptRightUp.Y,0);
                        // Fallback test: a horizontal segment along the probe's lower edge is
                        // checked against the same diagonal, catching texts the probe diagonal
                        // misses.
                        var pt2 = new Point3d(ptRightUp.X, ptRightUp.Y,0);
                        var rect_bottom3 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt1, pt2);
                        if (CGeo.linelineInterPoint(rect_bottom3, rect1, pt))
                        {
                            var search1 = listVItems.Where(x => x.Handle == items1.Handle);
                            DBText text1 = search1.FirstOrDefault();
                            if (text1 == null)
                            {
                                //累加符合条件的字段
                                listVItems.Add(items1);

                                nCrossingCount++;
                                n_not_crossing2 = 0;

                                //删除自己        
                                listTextPos.RemoveAll(s => s.Handle == items1.Handle);
                                break;
                            }
                        }
                    }
                }

                //经过几个单位的试探后，发现都没有文字框与射线存在交点，则第二行查找无效；
                if (nCrossingCount == 0 && n_not_crossing2 == 4)
                {
                    break;
                }

                count2++;
            }

            return listVItems;
        }
        //根据名字查找最近的一个文本框
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName)
        {
            // Returns the text in listTextPos whose string contains sTextName after trimming and
            // removing spaces. It must also have its insertion point no higher than the bottom of
            // textTile's box, and it must lie nearest to textTile's insertion point. Returns null
            // when nothing qualifies.
            var ptLeftBottom = textTile.Position;

            //查找 
            var ptLeftBottom1 = textTile.Bounds.Value.MinPoint;
            var ptRightUp1 = textTile.Bounds.Value.MaxPoint;

            var iIndex = 0;
            // Sentinel distance: the check below treats any best distance over 999999 as no match,
            // so a candidate farther away than that is also rejected.
            var dbl = 999999999.0;

            for (int i = 0; i < listTextPos.Count; i++)
            {
                var sName = listTextPos[i].TextString;
                sName = sName.Trim();
                sName = sName.Replace(" ", "");

                //找到这一列上最近的一个文本框
                if (!sName.Contains(sTextName))
                    continue;

                if (listTextPos[i].Position.Y > ptLeftBottom1.Y)
                    continue;

                // Example: candidates 5 and 12 units away below the title return the 5-unit one,
                // while a closer candidate above the title's bottom edge is skipped.
                double r = listTextPos[i].Position.DistanceTo(ptLeftBottom);
                if (r < dbl)
                {
                    dbl = r;
                    iIndex = i;
                }
            }

            if (dbl > 999999)
                return null;
            else
                return listTextPos[iIndex];
        }

        /// <summary>
        /// 获取给定图层的文本
        /// </summary>
        public void GetText(string sText)
        {
            // Reads chainage texts on layer sText and appends four rows to the main list: start
            // chainage, end chainage, length and a width of 40. It returns without rows when the
            // layer has no text or when either chainage is absent.
            List<DBText> listText = new List<DBText>();//要查找的数据
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs;

            tvs = new TypedValue[]
            {
              new TypedValue((int)DxfCode.Start, "TEXT"),
              new TypedValue((int)DxfCode.LayerName,  sText)
            };
            SelectionFilter sf = new SelectionFilter(tvs);
            //全部选择
            PromptSelectionResult psr = ed.SelectAll(sf);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    var dbobj = ids[i].GetObject(OpenMode.ForRead);
                    if (dbobj == null)
                    {
                        continue;
                    }
                    DBText dt = (DBText)dbobj;
                    listText.Add(dt);
                }
            }
            if (listText.Count == 0)
                return;

            string strStartPos = "";
            string strEndPos = "";
            List<string> lstStrings = new List<string>();
            List<Point3d> listPos = new List<Point3d>();
            foreach (DBText item in listText)
            {

                if (item.TextString.Contains("K"))
                {
                    // The chainage is the text from its last "K" onward. That K must be at index 2
                    // or later, so texts whose first or second character is K are skipped. Texts
                    // containing 起始 give the start and every other match gives the end, with a
                    // later match overwriting an earlier one.
                    int i1 = item.TextString.LastIndexOf('K');
                    if (i1 > 1)
                    {
                        lstStrings.Add(item.TextString.Substring(i1));
                        listPos.Add(item.Position);
                        if (item.TextString.Contains("起始"))
                        {
                            strStartPos = item.TextString.Substring(i1);
                        }
                        else
                        {
                            strEndPos = item.TextString.Substring(i1);
                        }
                    }

                }

            }

            if (strStartPos.Length == 0 || strEndPos.Length == 0)
                return;

            //计算长度
            double dStart = 0;
            double dEnd = 0;
            var startArray = new String[] { "+" };
            // Drops the leading K and splits at "+" to compute kilometres times 1000 plus metres.
            // Example: "K12+345.6" becomes "12+345.6", which gives 12000 + 345.6 = 12345.6. A
            // value that does not split into exactly two parts stays 0.
            string strStart = strStartPos.Substring(1);

            var strStartArray = strStart.Split(startArray, StringSplitOptions.RemoveEmptyEntries);
            if (strStartArray.Length == 2)
            {
                dStart = 1000 * Convert.ToDouble(strStartArray[0]);
                dStart += Convert.ToDouble(strStartArray[1]);
            }
            string strEnd = strEndPos.Substring(1);
            strStartArray = strEnd.Split(startArray, StringSplitOptions.RemoveEmptyEntries);
            if (strStartArray.Length == 2)
            {
                dEnd = 1000 * Convert.ToDouble(strStartArray[0]);
                dEnd += Convert.ToDouble(strStartArray[1]);
            }

            // The length is end minus start; for example, K1+650 minus K1+200 gives "450", written
            // with default double formatting.
            var str0 = (dEnd - dStart).ToString();
            var str4 = 40.ToString();
            listGroundStation_MainInfo.Add(new CCoutInfo
            {
                index = listGroundStation_MainInfo.Count + 1,
                name = "起点桩号",
                content = strStartPos
            });
            listGroundStation_MainInfo.Add(new CCoutInfo
            {
                index = listGroundStation_MainInfo.Count + 1,
                name = "终点桩号",
                content = strEndPos
            });
            listGroundStation_MainInfo.Add(new CCoutInfo
            {
                index = listGroundStation_MainInfo.Count + 1,
                name = "地面及高架车站全长",
                content = str0
            });
            listGroundStation_MainInfo.Add(new CCoutInfo
            {
                index = listGroundStation_MainInfo.Count + 1,
                name = "地面及高架车站宽度",
                content = str4
            });
        }

        /// <summary>
        /// Pairs labels on layer 规划审查_里程及坐标 in model space with values. Every text containing 里程 or
        /// X is a label, and the nearest other text on the layer is its value. Each pair is
        /// inserted at the top of the main list, with the label's position mapped to the layout
        /// through m_vp.
        /// </summary>
        public void Collect_Licheng(Database db)
        {
            //在图纸空间中，搜集里程比例表，需要记录图纸的原始坐标，因为这些里程需转到布局空间，然后按照坐标转换
            var strKey = "规划审查_里程及坐标";
            List<DBText> listDBTextAll1 = CommonDeal.GetTextCommon(strKey, "MODEL");
            List<DBText> listDBTextAll2B = listDBTextAll1.FindAll(s => { return s.TextString.Contains("里程"); });
            if (listDBTextAll2B == null)
                return;

            // A text containing both 里程 and X is added to the labels twice.
            var listDBTextAll2A = listDBTextAll1.FindAll(s => { return s.TextString.Contains("X"); });
            if(listDBTextAll2A!=null)
            {
                listDBTextAll2B.AddRange(listDBTextAll2A);
            }

            var cou = 0;
            while (true)
            {
                //下一步
                if (listDBTextAll2B.Count == 0)
                    return;

                // Labels are taken from the end of the list. Each handled label and its partner
                // are removed from the pools, so the loop ends once no labels remain.
                var t = listDBTextAll2B.Last();
                DBText text = t;
                double distance = -1;
                foreach (var text1 in listDBTextAll1)
                {
                    if (text1.Handle == t.Handle)
                        continue;

                    var d = text1.Position.DistanceTo(t.Position);
                    if (distance < 0)
                    {
                        distance = d;
                        text = text1;
                    }
                    else
                    {
                        if (d < distance)
                        {
                            distance = d;
                            text = text1;
                        }
                    }
                }

                // No partner means the pool holds no other text. The same label is then retried,
                // so the method returns after 20 such passes.
                if (distance < 0)
                {
                    cou++;
                    if (cou == 20)
                        return;
                    continue;
                }

                var pt = CommonDeal.TransToLayout_3d(m_vp, t.Position);
                //几里程的表来着，然后下一个就是对应的坐标
                if (t.TextString.Contains("X"))
                {
                    // An X label gives one row whose content joins the label and its partner with
                    // a comma; any other label becomes the row name, with the partner as content.
                    // Insert(0) puts later pairs above earlier ones, and index comes from the
                    // count at insertion time.
                    listGroundStation_MainInfo.Insert(0,new CCoutInfo
                    {
                        index = listGroundStation_MainInfo.Count+1,
                        name = "左右线路相交点坐标",
                        content = t.TextString +","+ text.TextString,
                        location = MathKit.Trans2XYZPoint(pt)
                    });
                }
                else
                {
                    listGroundStation_MainInfo.Insert(0, new CCoutInfo
                    {
                        index = listGroundStation_MainInfo.Count + 1,
                        name = t.TextString,
                        content = text.TextString,
                        location =MathKit.Trans2XYZPoint(pt)
                    });
                }

                // The partner leaves the value pool, but if it is also a label it stays in the
                // label list.
                listDBTextAll1.Remove(text);
                listDBTextAll1.Remove(t);
                listDBTextAll2B.Remove(t);
               
            }

        }

        /// <summary>
        /// Finds the first text from the window-based fetch containing 建设位置： and stores everything
        /// after its first full-width colon as a location row. Example: "建设位置：abc" gives "abc".
        /// </summary>
        public void Get_BuildingPosDescritiion()
        {
            var strKey = "*";
            List<DBText> listDbTExt = CommonDeal.GetTextCommonByWindow(strKey, LayoutManager.Current.CurrentLayout);
            var text1 = listDbTExt.Find(tt => tt.TextString.Contains("建设位置："));
            if (text1 == null)
                return;
            var s1 = text1.TextString;
            var index1 = s1.IndexOf("：");
            if (index1 > 0)
            {
                s1 = s1.Substring(index1+1);
                listGroundStation_MainInfo.Add(new CCoutInfo
                {
                    index = listGroundStation_MainInfo.Count+1,
                    name ="建设位置",
                    content = s1
                });
            }
        }

        /// <summary>
        /// Runs a full extraction. It resets the three status labels to red and clears the lists,
        /// then runs the collectors. Each status turns green when its list ends up with rows.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The window stays hidden while GetEntityByWindow runs and is shown again on both
            // outcomes below.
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

            // A false result ends the run with the lists cleared and all statuses red.
            if (!CommonDeal.GetEntityByWindow())
            {
                Show();
                return;
            }
            try
            {
                string  dwgfilename = "登图文件.dwg";
                // The file path is inside the export folder for this profession type. Any
                // exception from the export is only written to the command line, so extraction
                // still runs.
                dwgfilename = OutputBdbManager.GetExportFolder(BdbProfessionType.e_RailwayGroundStation) + dwgfilename;
                CommonDeal.ExportEntityByLayer("规划审查_用地红线", dwgfilename);
            }
            catch (System.Exception exLayer)
            {
                doc.Editor.WriteMessage("\n捕捉到异常：");
                doc.Editor.WriteMessage(exLayer.Message);
            }

            Show();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The viewport is looked up once per window instance; later runs reuse it without
                // a new lookup.
                if (m_vp == null)
                {
                    m_vp = CommonDeal.GetViewPort(db);
                }
               
                // Collect_Grid1Info must run before Collect_ControlPoint because it fills
                // g_groupedLines. All collectors share one transaction, which is committed at the
                // end.
                Collect_Grid1Info();
                Get_BuildingPosDescritiion();
                Collect_ControlPoint();
                Collect_DesignInfo();
                Collect_Grid4Info();
                tr.Commit();
            }
            color = Color.FromRgb(0, 255, 0);
            if (listGroundStation_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color);
                // Rows are renumbered from 1 to n because the collectors set index from the list
                // count at the moment they added each row.
                int i = 1;
                foreach (var item in listGroundStation_MainInfo)
                    item.index = i++;
            }

            if (listGroundStation_PointInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color);
            }
            if (listGroundStation_DesignInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(color);
            }

        }


        /// <summary>
        /// 导出数据
        /// </summary>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Validates in order: the project name, then non-empty main and point lists, then a
            // selected plot style. It stops with a warning at the first failure.
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (IsHaveNullDatas())
                return;

            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A fresh TotalData is assigned before InitDataInfo_GroundStation runs, and that same
            // instance is handed to the check dialog.
            OutputBdbManager.m_totalData = new TotalData();
            //初始化审查表数据
            OutputBdbManager.InitDataInfo_GroundStation();
            TotalData totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            //进入checktable界面，其用于对提取数据进行核查
            var checktb = RedactionManager.UI.CheckTable.SelfCheck_Railway.GetInstance(totalData, true);
            checktb.WindowState = WindowState.Normal;
            // The dialog is modal, and export runs only when it reports IsExport after closing.
            checktb.ShowDialog();
            if (checktb.IsExport)
            {
                //导出专业表格
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_RailwayGroundStation, true, "", "",
                    CommonDeal.m_StyleSheet);
            }


        }

    }
}
