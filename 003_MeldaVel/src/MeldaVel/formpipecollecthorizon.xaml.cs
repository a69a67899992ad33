using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using MeldaVel.interactive.input;
using System.IO;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Globalization;
using System.Windows.Media.Imaging;
using MeldaVel.AppConfig;
using GeolibAdapter;
using CurveModelHelperTrans;

namespace MeldaVel
{
    /// <summary>
    /// FormPipeCollectHorizon.xaml 的交互逻辑
    /// </summary>
    public partial class FormPipeCollectHorizon : Window
    {
        /// <summary>
        /// Every number written into a grid row uses this culture, so decimals always use a period
        /// and no thousands separators appear, whatever the machine's regional settings are.
        /// </summary>
        CultureInfo cultures = new CultureInfo("en-US");
        List<AlignedDimension> m_listDims = new List<AlignedDimension>();
        /// <summary>
        /// GetTwoPline uses this endpoint tolerance in drawing units: two polyline ends closer than
        /// 2.1 count as joined when the code looks for the ends of a pipe chain.
        /// </summary>
        double dblDistTol = 2.1;
        /// <summary>
        /// Pipe groups built by dealSupportWater, one per trunk label, each holding its polylines,
        /// start and end points, branch info and dimension lists. It is replaced with a new list at
        /// the start of each dealSupportWater run and is read later by updateMergeInfo and
        /// IsHavePipeStartPoint.
        /// </summary>
        List<CPipeGroupInfo> groupedInfo = new List<CPipeGroupInfo>();
        /// <summary>
        /// Layout viewport used to map model points into paper coordinates and to filter entities
        /// to the visible viewport window. Button_Click sets it to null when the current layout is
        /// Model, and every TransToLayout_3d and ...ByVPortWindow call receives that value.
        /// </summary>
        Viewport m_vp = null;
        //打印范围
        public static List<CPlotWindow> m_listPlotWindow = new List<CPlotWindow>();
        //管线统计
        public static ObservableCollection<CPipeInfo> listMainPipesInfo = new ObservableCollection<CPipeInfo>();
        //设计信息
        public static ObservableCollection<CPipeInfo> listDesignInfo = new ObservableCollection<CPipeInfo>();
        //管线统计合并
        public static ObservableCollection<CPipeInfo> listMainPipesInfo_Merge = new ObservableCollection<CPipeInfo>();
        /// <summary>
        /// Plain working list for the merged per-pipe and per-diameter totals. Extraction code adds
        /// to it and adds lengths into its rows. Button_Click then renumbers it, runs
        /// updateMergeInfo on it and copies it into the observable listMainPipesInfo_Merge, which
        /// the grid shows. Being static, it is emptied only by ClearData.
        /// </summary>
        public static List<CPipeInfo> listMainPipesInfo_Merge2 = new List<CPipeInfo>();
        //检查井信息
        public static ObservableCollection<CWellInfo> listWellInfo = new ObservableCollection<CWellInfo>();

        /// <summary>
        /// Project name taken from the projectName text box both when extracting and when
        /// exporting. Button_Output refuses to export when it is empty and builds the bdb and PDF
        /// file names from it.
        /// </summary>
        public static string sProjectName;

        //覆土相关信息
        public static ObservableCollection<CPipeDepthInfo> listCPipeDepthInfo = new ObservableCollection<CPipeDepthInfo>();
        
        /// <summary>
        /// The collections are static and outlive any single window, so each new window empties
        /// them before binding them to the grids; listMainPipesInfo_Merge2 is left to ClearData,
        /// which runs at the start of every extraction.
        /// </summary>
        public FormPipeCollectHorizon()
        {
            InitializeComponent();
            projectName.Text = "";
            listMainPipesInfo.Clear();
            listDesignInfo.Clear();
            listWellInfo.Clear();
            listCPipeDepthInfo.Clear();
            listMainPipesInfo_Merge.Clear();
            Grid1.DataContext = listMainPipesInfo;
            Grid2.DataContext = listDesignInfo;
            Grid3.DataContext = listMainPipesInfo_Merge;

            Document acDoc = acadApp.DocumentManager.MdiActiveDocument;
            // GetAcadDocument returns the COM document object. The cast to the interop
            // AcadDocument gives access to the active layout's plot style table names, which fill
            // the style combo box.
            AutoCAD.AcadDocument doc = (AutoCAD.AcadDocument)acDoc.GetAcadDocument();
            string[] arr = doc.ActiveLayout.GetPlotStyleTableNames();

            ComboStyleSheet.ItemsSource = arr;
            // Setting Text preselects monochrome.ctb when that table is in the list. Button_Output
            // reads SelectedItem and stops with a warning if no style is selected.
            ComboStyleSheet.Text = "monochrome.ctb";
            this.KeyDown += new System.Windows.Input.KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(MainWindow_Resize);
        }

        /// <summary>
        /// Both stack panels follow the window width. When maximized they are pinned to 1940,
        /// because Width still holds the restored size in that state.
        /// </summary>
        void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            stack3.Width = this.Width;
            if (this.WindowState == WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack3.Width = 1940;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc = acadApp.DocumentManager.MdiActiveDocument;
            // Queues the AutoLISP expression (command ^C) on the active document, so any command
            // still running in AutoCAD is cancelled once the window closes.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        /// <summary>
        /// Escape closes the window, which also triggers the cancel string sent in Window_Closed.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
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
        /// Returns the first TEXT on layer sTextLayer inside the selection rectangle whose string
        /// contains sText, in selection-set order. It returns null when nothing matches or the
        /// selection fails. ObjectId.GetObject opens through the database's top transaction, so the
        /// caller must have one open.
        /// </summary>
        public DBText GetTextContain(string sTextLayer, string sText)
        {
            List<DBText> listDBTextOut = new List<DBText>();

            //获取屏幕所有的DBText
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] FilterList = new TypedValue[]
            {
               new TypedValue((int)DxfCode.Start, "TEXT"),
               new TypedValue((int)DxfCode.LayerName, sTextLayer)
            };

            SelectionFilter filter = new SelectionFilter(FilterList);
            // Editor.SelectWindow picks only entities lying wholly inside the rectangle in the
            // current view, so text outside the window set by the user is never searched.
            PromptSelectionResult pr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            if (pr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pr.Value.GetObjectIds();

                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = null;

                    // 因为我们没有写入的代码，所以
                    // 我们打开必要的只读方式
                    obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    // 需要经过用户选择的对象的类型检查和转换
                    DBText oText = (DBText)obj;
                    if (oText.TextString.Contains(sText))
                        return oText;
                }
            }
            return null;
        }

        /// <summary>
        /// 分割字符串
        /// </summary>
        /// <param name="pText"></param>
        /// <returns></returns>
        public Dictionary< string, string> SplitText(DBText pText)
        {
            Dictionary<string, string> pDic = new Dictionary<string, string>();

            string strText = pText.TextString;
            List<string> arrFileds = new List<string>() { "结构安全等级", "使用年限", "抗震设防分类","抗震设防烈度" };

            foreach (string s in arrFileds)
            {
                if (strText.Contains(s))
                {
                    int idx1 = strText.IndexOf(s);
                    int idx2 = idx1 + s.Length;
                    // The search starts at the label's own index, which is safe because no label
                    // contains the separator; a value can be empty when a comma immediately
                    // follows its label.
                    int idx3 = strText.IndexOf("，", idx1);
                    if (idx3 < 0)
                        idx3 = strText.IndexOf(".", idx1);
                    if (idx3 < 0)
                        idx3 = strText.Length;
                    string sValue = strText.Substring(idx2, idx3-idx2);
                    pDic.Add(s, sValue);
                }
            }
            return pDic;
        }

        /// <summary>
        /// 获取最高层数
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="sTextLayer"></param>
        /// <param name="sTextLayer"></param>
        /// <returns></returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {


            List<string> listXString = new List<string>();
            List<string> listCString = new List<string>();

            foreach (string sContent in strListContent)
            {
                // GetTargerText can return null when the header or title is missing, and the
                // lookups that follow assume a text was found.
                DBText pText = GetTargerText(sTextLayer, strTable, sContent);
                //两条相邻的线
                List<Curve> near1 = GetNearrestLine(sPLineLayer, pText, 1);
                List<Curve> near2 = GetNearrestLine(sPLineLayer, pText, 2);
                // Projects the starts of the right and left side lines onto the lower horizontal
                // line. With the side lines' end points, these form a four-corner polygon covering
                // the column between the side lines below the header.
                Point3d pt1 = near1[1].GetClosestPointTo(near2[0].StartPoint, false);
                Point3d pt2 = near1[1].GetClosestPointTo(near2[1].StartPoint, false);


                Point3dCollection points1 = new Point3dCollection(new Point3d[] { pt1, pt2, near2[1].EndPoint, near2[0].EndPoint });
                if (sContent == "名称")
                    listXString = GetTextInEdge("PUB_TAB", points1, "Y");
                else
                    listCString = GetTextInEdge("PUB_TAB", points1, "Y");
            }
            List<String> listSort = new List<string>(listCString);
            // Sorts a copy of the values in descending numeric order. double.Parse uses the
            // current culture and throws on a non-numeric cell. For values ["3","12","7"], the
            // sorted copy is ["12","7","3"].
            listSort.Sort(delegate(string a, string b)
            {
                return double.Parse(b).CompareTo(double.Parse(a));
                
            });

            // IndexOf returns the first position of the largest value in the unsorted column, so
            // with duplicates the upper row wins. In the example above it gives 1, and the result
            // is names[1] with "12".
            int idxMax = listCString.IndexOf(listSort[0]);
            List<string> arrObj = new List<string>() { listXString[idxMax], listCString[idxMax] };
            return arrObj;
        }
     
        /// <summary>
        /// 获取建筑面积
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="targerText"></param>
        /// <param name="sTextLayer"></param>
        /// <param name="sPLineLayer"></param>
        /// <returns></returns>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            DBText pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null)
                return "";
            //两条相邻的线
            List<Curve> near1 = GetNearrestLine(sPLineLayer, pText, 1);
            // The vertices run along the upper line and back along the lower one, so the polygon
            // does not cross itself when both lines are drawn in the same direction.
            Point3dCollection points1 = new Point3dCollection(new Point3d[] { near1[0].StartPoint, near1[0].EndPoint, near1[1].EndPoint, near1[1].StartPoint });
            List<string> arrStr = GetTextInEdge("PUB_TAB", points1);
            return GetNextString(arrStr, strContent);
        }

        /// <summary>
        /// 根据文字获取文字块
        /// </summary>
        /// <param name="sTextLayer"></param>
        /// <param name="sOriginalText"></param>
        /// <param name="sTargerText"></param>
        /// <returns></returns>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> listDBTextOut = new List<DBText>();

            DBText pTextOriginal = null;
            DBText pTextOut = null;

            //获取屏幕所有的DBText
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] FilterList = new TypedValue[]
            {
               new TypedValue((int)DxfCode.Start, "TEXT")
            };

            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            if (pr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pr.Value.GetObjectIds();

                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = null;

                    // 因为我们没有写入的代码，所以
                    // 我们打开必要的只读方式
                    obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    // 需要经过用户选择的对象的类型检查和转换
                    DBText oText = (DBText)obj;
                    if (oText.TextString == sOriginalText)
                        pTextOriginal = oText;
                    else if (oText.TextString == sTargerText)
                        listDBTextOut.Add(oText);
                }
            }
            if (listDBTextOut.Count == 0||pTextOriginal==null)
                return null;
            else
            {

                // Seeds the best distance with the first candidate; because the test below uses
                // <=, the first candidate is always taken, and a later one at the same distance
                // replaces it.
                double DblTemp = listDBTextOut[0].Position.DistanceTo(pTextOriginal.Position);
                foreach (DBText text in listDBTextOut)
                {
                    if (text.Position.DistanceTo(pTextOriginal.Position) <= DblTemp)
                    {
                        pTextOut = text;

                        DblTemp = text.Position.DistanceTo(pTextOriginal.Position);
                    }
                }

                return pTextOut;
            }
        }

        /// <summary>
        /// 找到离文字最近的一条线
        /// </summary>
        /// <param name="pText">文本</param>
        /// <param name="iType">0,上下都可以；1，x轴约束；2，y轴约束</param>
        /// <returns></returns>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {

            Curve csCurveHeightest = null;
            Curve csCurveLowEst = null;

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // Admits LWPOLYLINE or LINE entities, each only on the given layer, through nested
            // <and> groups inside an <or>.
            TypedValue[] FilterList = new TypedValue[]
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

            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            if (pr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pr.Value.GetObjectIds();

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // 因为我们没有写入的代码，所以
                        // 我们打开必要的只读方式
                        Entity acEntTmp;
                        // The third argument also opens erased objects. Both LINE and LWPOLYLINE
                        // derive from Curve, which is why the cast below holds.
                        acEntTmp = (Entity)acTrans.GetObject(ids[i], OpenMode.ForRead, true);

                        if (acEntTmp == null)
                            continue;

                        // 需要经过用户选择的对象的类型检查和转换
                        Curve oEntity = (Curve)acEntTmp;
                        switch (iType)
                        {
                            //y轴双向寻找
                            case 0:
                                break;
                            //y轴约束
                            case 1:
                                // The empty if body leaves only curves that cross the text's X
                                // through to the checks below; a curve whose two ends lie on the
                                // same side continues to the next id. An end exactly at the text's
                                // X counts as crossing.
                                if (!((oEntity.StartPoint.X < pText.Position.X && oEntity.EndPoint.X < pText.Position.X) || (oEntity.StartPoint.X > pText.Position.X && oEntity.EndPoint.X > pText.Position.X)))
                                {
                                }
                                else
                                    continue;
                                // The first qualifying curve on each side seeds that side, so the
                                // distance comparison below always has a reference curve.
                                if (csCurveHeightest == null && oEntity.StartPoint.Y >= pText.Position.Y)
                                    csCurveHeightest = oEntity;
                                if (csCurveLowEst == null && oEntity.StartPoint.Y <= pText.Position.Y)
                                    csCurveLowEst = oEntity;

                                // A start point exactly level with the text counts only as the
                                // high side, because the low-side test is an else branch.
                                if (oEntity.StartPoint.Y >= pText.Position.Y)
                                {
                                    if (oEntity.StartPoint.Y - pText.Position.Y <= csCurveHeightest.StartPoint.Y - pText.Position.Y)
                                    {
                                        csCurveHeightest = oEntity;
                                    }
                                }

                                else if (oEntity.StartPoint.Y <= pText.Position.Y)
                                {
                                    if (pText.Position.Y - oEntity.StartPoint.Y <= pText.Position.Y - csCurveLowEst.StartPoint.Y)
                                    {
                                        csCurveLowEst = oEntity;
                                    }
                                }
                                break;
                            //x轴约束
                            case 2:
                                // Same straddle test as type 1, but along Y, keeping curves that
                                // cross the text's horizontal line so that they can serve as left
                                // and right borders.
                                if (!((oEntity.StartPoint.Y < pText.Position.Y && oEntity.EndPoint.Y < pText.Position.Y) || (oEntity.StartPoint.Y > pText.Position.Y && oEntity.EndPoint.Y > pText.Position.Y)))
                                {
                                }
                                else
                                    continue;
                                if (csCurveHeightest == null && oEntity.StartPoint.X >= pText.Position.X)
                                    csCurveHeightest = oEntity;
                                if (csCurveLowEst == null && oEntity.StartPoint.X <= pText.Position.X)
                                    csCurveLowEst = oEntity;

                                if (oEntity.StartPoint.X >= pText.Position.X)
                                {
                                    if (oEntity.StartPoint.X - pText.Position.X <= csCurveHeightest.StartPoint.X - pText.Position.X)
                                    {
                                        csCurveHeightest = oEntity;
                                    }
                                }

                                else if (oEntity.StartPoint.X <= pText.Position.X)
                                {
                                    if (pText.Position.X - oEntity.StartPoint.X <= pText.Position.X - csCurveLowEst.StartPoint.X)
                                    {
                                        csCurveLowEst = oEntity;
                                    }
                                }
                                break;
                        }
                        
                    }
                }

            }
            return new List<Curve>() { csCurveHeightest, csCurveLowEst };
        }

        /// <summary>
        /// 获取直线内的文字，并且排序
        /// </summary>
        /// <param name="shppc">单个图形</param>
        /// <param name="TextLayer">文字图层</param>
        /// <returns></returns>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> listTextStrings = new List<string>();
            List<DBText> listNames = new List<DBText>();
            TypedValue[] FilterList = new TypedValue[]
            {
               new TypedValue((int)DxfCode.Start, "TEXT"),
               new TypedValue((int)DxfCode.LayerName, sTextLayer)
            };
            SelectionFilter filter = new SelectionFilter(FilterList);
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult acPSR = editor.SelectWindowPolygon(ptsCrossing, filter);
            if (acPSR.Status == PromptStatus.OK)
            {
                ObjectId[] ids = acPSR.Value.GetObjectIds();
                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    // 需要经过用户选择的对象的类型检查和转换
                    DBText objBlock = (DBText)obj;
                    listNames.Add(objBlock);
                }
            }

            if (strSortBy == "X")
            {
                listNames.Sort(delegate(DBText a, DBText b)
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                listNames.Sort(delegate(DBText a, DBText b)
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }

            foreach (DBText dTxt in listNames)
            {
                listTextStrings.Add(dTxt.TextString);
            }
            return listTextStrings;
        }

        /// <summary>
        /// 找到 基于文字介质的最近的下标
        /// </summary>
        /// <param name="listTextString"></param>
        /// <param name="strText"></param>
        /// <returns></returns>
        public string GetNextString(List<string> listTextString, string strText)
        {

            int idx = listTextString.IndexOf(strText);
            if (idx > -1 && idx != listTextString.Count - 1)
            {
                return listTextString[++idx];
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取图层内的块参照
        /// </summary>
        /// <param name="sBlockLayer"></param>
        /// <returns></returns>
        public List<BlockReference> GetBlockList(string sBlockLayer)
        {
            List<BlockReference> listDBText = new List<BlockReference>();

            //获取屏幕所有的DBText
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] FilterList = new TypedValue[]
            {
               new TypedValue((int)DxfCode.Start, "INSERT"),
               new TypedValue((int)DxfCode.LayerName, sBlockLayer)
            };

            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectAll(filter);

            if (pr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pr.Value.GetObjectIds();

                for (int i = 0; i < ids.Length; i++)
                {

                    DBObject obj = null;
                    obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    // 需要经过用户选择的对象的类型检查和转换
                    BlockReference blkRef = (BlockReference)obj;
                    listDBText.Add(blkRef);
                }
            }
            return listDBText;
        }
        /// <summary>
        /// 获取最近的（文字）
        /// </summary>
        /// <param name="rode"></param>
        /// <param name="listMText"></param>
        /// <param name="sTextDiameter"></param>
        /// <param name="sTextLength"></param>
        /// <returns></returns>
        public bool GetNearrestMText(Polyline pline, List<MText> listText,out string sTextDiameter, out string sTextLength )
        {
            sTextDiameter = "";
            sTextLength = "";
            Point3d ptMid = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));
            int idx = 0;
            // Large sentinel distance. The check below treats anything over 999999 as not found,
            // so a text that far away also counts as missing.
            double dblDistTmp = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                string sTxt = listText[i].Text.ToLower();
                if (!sTxt.Contains("d="))
                    continue;
                double dbl = listText[i].Location.DistanceTo(ptMid);
                if (dbl < dblDistTmp)
                {
                    dblDistTmp = dbl;
                    idx = i;

                    string[] arrFileds = sTxt.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrFileds.Length == 2)
                    {
                        sTextDiameter = arrFileds[0];
                        sTextLength = arrFileds[1];
                    }
                }
            }

            if (dblDistTmp > 999999)
                return false;
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 获取最近的（文字）
        /// </summary>
        /// <param name="rode"></param>
        /// <param name="listMText"></param>
        /// <param name="sTextDiameter"></param>
        /// <param name="sTextLength"></param>
        /// <returns></returns>
        public bool GetNearrestLengthText(Polyline pline, List<DBText> listText, out string sText)
        {
            sText = "";
            Point3d ptMid = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));
            int idx = 0;
            double dblDistTmp = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].TextString.Contains("L="))
                    continue;
                double dbl = listText[i].Position.DistanceTo(ptMid);
                if (dbl < dblDistTmp)
                {
                    dblDistTmp = dbl;
                    idx = i;

                    sText = listText[i].TextString;
                }
            }

            if (dblDistTmp > 999999)
                return false;
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 对象集合中找入口准距对象 -- 支管雨水口距离
        /// </summary>
        /// <param name="pt">检索入口点</param>
        /// <param name="listText">集合</param>
        /// <param name="blkFind">获取找到的对象</param>
        /// <param name="dblDist"></param>
        /// <returns></returns>
        public bool GetNearrestDistBlock(Point3d pt, List<BlockReference> listText, ref BlockReference blkFind, out double dblDist)
        {
            dblDist = 0;
            //准距离
            int idx = 0;
            double dblDistTmp = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("井"))
                    continue;
                double dbl = listText[i].Position.DistanceTo(pt);
                if (dbl < dblDistTmp)
                {
                    dblDistTmp = dbl;
                    idx = i;
                }
            }

            if (dblDistTmp > 999999)
                return false;
            else
            {
                dblDist = dblDistTmp;
                blkFind = listText[idx];
                return true;
            }
        }

        /// <summary>
        /// 获取最近的箭头
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="listText"></param>
        /// <param name="dblDist"></param>
        /// <returns></returns>
        public bool GetNearrestDistPLinePoint(Point3d pt, List<Polyline> listText, ref Point3d ptOut)
        {
            //准距离
            int idx = 0;
            double dblDistTmp = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                {
                    double dbl = listText[i].StartPoint.DistanceTo(pt);
                    if (dbl < dblDistTmp)
                    {
                        dblDistTmp = dbl;
                        idx = i;
                        ptOut = listText[i].StartPoint;
                    }
                }
                {
                    double dbl = listText[i].EndPoint.DistanceTo(pt);
                    if (dbl < dblDistTmp)
                    {
                        dblDistTmp = dbl;
                        idx = i;
                        ptOut = listText[i].EndPoint;
                    }
                }
            }

            if (dblDistTmp > 999999)
                return false;
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 判断两个直线是否相邻
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        public bool IsNear(Polyline l1, Polyline l2)
        {
            double Tole = 3.2;
            if (l1.StartPoint.DistanceTo(l2.StartPoint) < Tole)
                return true;
            else if (l1.StartPoint.DistanceTo(l2.EndPoint) < Tole)
                return true;
            else if (l1.EndPoint.DistanceTo(l2.StartPoint) < Tole)
                return true;
            else if (l1.EndPoint.DistanceTo(l2.EndPoint) < Tole)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判断是否有极其近邻的点
        /// </summary>
        /// <param name="l1">多段线</param>
        /// <param name="arrs">分组集合</param>
        /// <returns></returns>
        public bool IsInGroupNear(Polyline l1, List<Polyline> arrs)
        {
            foreach (Polyline v in arrs)
            {
                if (IsNear(l1, v))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 直线起点是否存在干管范围内
        /// </summary>
        /// <param name="l1">直线</param>
        /// <param name="arrs">干管分组集合</param>
        /// <returns></returns>
        public bool IsEqualStartPointInGroup(Polyline l1, List<Polyline> arrs)
        {
            foreach (Polyline v in arrs)
            {
                if (MathKit.IsEqual(v.StartPoint.X, l1.StartPoint.X, 0.01))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// 根据分割线，分组干管
        /// </summary>
        /// <param name="listMainPlines"></param>
        /// <param name="groupedPlines"></param>
        /// <returns></returns>
        public bool DivideSecond(List<Polyline> listMainPlines, ref List<List<Polyline>> groupedPlines)
        {
            List<List<Polyline>> groupedPlinesTemp = new List<List<Polyline>>();
            foreach (List<Polyline> listTemp in groupedPlines)
            {
                Divide2(listMainPlines, listTemp, ref groupedPlinesTemp);
            }
            groupedPlines = groupedPlinesTemp;
            return true;
        }


        /// <summary>
        /// 根据分割线，分组干管
        /// </summary>
        /// <param name="listMainPlines"></param>
        /// <param name="listZhiguan"></param>
        /// <param name="groupedPlines"></param>
        /// <returns></returns>
        public bool Divide2(List<Polyline> listMainPlines, List<Polyline> listZhiguan, ref List<List<Polyline>> groupedPlines)
        {
            //寻找平行于干管的线            
            Point3d ptMid = new Point3d();
            // CommonDeal.GetInterByXLine2 is given the line through the first polyline's ends and
            // the main pipes. When it reports no crossing point the group is passed through
            // unchanged and false is returned.
            if (!(CommonDeal.GetInterByXLine2(listZhiguan.First().StartPoint, listZhiguan.First().EndPoint, listMainPlines, ref ptMid)))
            {
                groupedPlines.Add(listZhiguan);
                return false;
            }
            else
            {
                List<Polyline> listFirstTemp = new List<Polyline>();
                List<Polyline> listSecondTemp = new List<Polyline>();

                Vector3d vector3d = listZhiguan.First().StartPoint - listZhiguan.First().EndPoint;
                Vector2d vector2d = new Vector2d(vector3d.X, vector3d.Y);
                // Rotating by minus the arctangent of the slope turns the first segment's
                // direction onto the X axis about the crossing point. For direction (1,1) the
                // angle is -45°. A vertical segment gives an infinite ratio, whose arctangent is
                // ±90°, so it still aligns.
                double dblAngle = -Math.Atan(vector2d.Y / vector2d.X);
                Matrix3d mat = Matrix3d.Rotation(dblAngle, Vector3d.ZAxis, ptMid);
                Point3d ptMidTran = ptMid.TransformBy(mat);

                foreach (Polyline p in listZhiguan)
                {

                    Point3d sTran = p.StartPoint.TransformBy(mat);
                    Point3d eTran = p.EndPoint.TransformBy(mat);

                    // After rotation, a polyline with either end more than 0.1 left of the
                    // crossing point goes to the first side and all others go to the second, which
                    // splits the branch where it meets the main pipe.
                    if (sTran.X < ptMidTran.X - 0.1 || eTran.X < ptMidTran.X - 0.1)
                    {
                        listFirstTemp.Add(p);
                    }
                    else
                    {
                        listSecondTemp.Add(p);
                    }
                }

                if (listFirstTemp.Count > 0)
                    groupedPlines.Add(listFirstTemp);
                if (listSecondTemp.Count > 0)
                    groupedPlines.Add(listSecondTemp);
                return true;
            }
        }

        /// <summary>
        /// 干管分组
        /// </summary>
        /// <param name="listPlines"></param>
        /// <param name="groupedPlines"></param>
        /// <returns></returns>
        public bool GroupAllPline(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool isFind = false;
            Polyline curTemp = null;
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                curTemp = listPlines[i];
                //逆转遍历，保证能取到所有的元素
                foreach (List<Polyline> listTemp in groupedPlines)
                {
                    if (IsInGroupNear(curTemp, listTemp))
                    {
                        listTemp.Add(curTemp);
                        listPlines.Remove(curTemp);
                        isFind = true;
                        break;
                    }
                }
            }
            // Example: A touches B, C stands apart, and there are no groups yet. The first pass
            // attaches nothing, so A seeds group {A}. The next pass attaches B. The pass after
            // that finds nothing for C, which seeds {C}. The result is {A,B} and {C}.
            if (!isFind)
            {
                List<Polyline> listTemp = new List<Polyline>();
                listTemp.Add(curTemp);
                groupedPlines.Add(listTemp);
                listPlines.Remove(curTemp);

                if (listPlines.Count > 0)
                {
                    GroupAllPline(ref listPlines, ref groupedPlines);
                }
            }
            if (listPlines.Count > 0)
            {
                GroupAllPline(ref listPlines, ref groupedPlines);
            }
            return true;
        }

        /// <summary>
        /// 找到两条干管的首尾
        /// </summary>
        /// <param name="listPlines"></param>
        /// <param name="listPlinesFirst"></param>
        /// <param name="listPlinesLast"></param>
        /// <returns></returns>
        public bool GetTwoPline(List<Polyline> listPlines, ref Polyline l1, ref Polyline l2)
        {

            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline lTemp = listPlines[i];
                Point3d spTemp = lTemp.StartPoint;
                Point3d epTemp = lTemp.EndPoint;
                int iTemp = 0;
                foreach (Polyline pTemp in listPlines)
                {
                    if (pTemp.Id == lTemp.Id)
                        continue;
                    double dblTemp1 = epTemp.DistanceTo(pTemp.StartPoint);
                    double dblTemp2 = epTemp.DistanceTo(pTemp.EndPoint);
                    if (dblTemp1 < dblDistTol || dblTemp2 < dblDistTol)
                    {
                        iTemp++;
                        continue;
                    }
                    dblTemp1 = spTemp.DistanceTo(pTemp.StartPoint);
                    dblTemp2 = spTemp.DistanceTo(pTemp.EndPoint);
                    if (dblTemp1 < dblDistTol || dblTemp2 < dblDistTol)
                    {
                        iTemp++;
                        continue;
                    }
                }
                if (iTemp == 1)
                {
                    if (l1 == null)
                    {
                        l1 = lTemp;
                    }
                    else
                    {
                        l2 = lTemp;
                    }
                }
            }
            return true;
        }
        

        /// <summary>
        /// 获取端点坐标
        /// </summary>
        /// <param name="dblAngle"></param>
        /// <param name="l1"></param>
        /// <param name="l2"></param>
        /// <returns></returns>
        public bool GetEndpointFromPline(double dblAngle, Polyline l1, Polyline l2)
        {
            return true;
        }
        /// <summary>
        /// 获取最近的箭头
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="listText"></param>
        /// <param name="dblDist"></param>
        /// <returns></returns>
        public bool GetNearrestArrowBlock(Point3d pt, List<BlockReference> listText, out double dblAngle)
        {
            dblAngle = 0;
            //准距离
            double dblDistTmp = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("箭头"))
                    continue;
                double dbl = listText[i].Position.DistanceTo(pt);
                if (dbl < dblDistTmp)
                {
                    dblDistTmp = dbl;
                    dblAngle = listText[i].Rotation;
                }
            }

            if (dblDistTmp > 999999)
                return false;
            else
            {             
                return true;
            }
        }

        /// <summary>
        /// 判断点是否是阀件
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="listText"></param>
        /// <param name="dblRadius"></param>
        /// <returns></returns>
        public bool IsHaveBlock(Point3d pt, ref List<BlockReference> listText, double dblRadius)
        {
            int idx = -1;
            double dblDistTmp = 999999999.99;
            //找到最近的距离
            for (int i = 0; i < listText.Count; i++)
            {
                double dbl = listText[i].Position.DistanceTo(pt);
                if (dbl < dblDistTmp)
                {
                    dblDistTmp = dbl;
                    idx = i;
                }
            }
            if (dblDistTmp < dblRadius+0.1)
            {
                listText.RemoveAt(idx);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// 获取多段线的集合
        /// </summary>
        /// <param name="sPLineLayer"></param>
        /// <param name="sPLineLinetype"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        private List<Polyline> GetListPlines(string sPLineLayer, string sPLineLinetype, Database db)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] FilterList = new TypedValue[]
            {
               new TypedValue((int)DxfCode.Operator, "<and"),
               new TypedValue((int)DxfCode.Operator, "<and"),
               new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
               new TypedValue((int)DxfCode.LayerName, sPLineLayer),
               new TypedValue((int)DxfCode.Operator, "and>"),
               new TypedValue((int)DxfCode.Operator, "<or"),
               new TypedValue((int)DxfCode.LinetypeName, sPLineLinetype),
               new TypedValue((int)DxfCode.LinetypeName, "ByLayer"),
               new TypedValue((int)DxfCode.Operator, "or>"),
               new TypedValue((int)DxfCode.Operator, "and>")
            };
            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);
            if (pr.Status != PromptStatus.OK)
            {
                return null;
            }

            ObjectId[] ids = pr.Value.GetObjectIds();

            List<Polyline> arrMainPlines = new List<Polyline>();
            for (int i = 0; i < ids.Length; i++)
            {
                Polyline pline = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                arrMainPlines.Add(pline);
            }
            return arrMainPlines;
        }

       
        /// <summary>
        /// 找到管线名称
        /// </summary>
        /// <param name="listLeaderPline">管线方的线</param>
        /// <param name="listRodeText">管线方的文字</param>
        /// <param name="ptStart">管线方的线起点</param>
        /// <param name="sName"></param>
        /// <returns></returns>
        private bool FindPipeName(List<Polyline> listLeaderPline, List<DBText> listLeaderText, Point3d ptStart, out string sName)
        {
            sName = "";
            //如果没有文本，不获取名称
            if (listLeaderText.Count == 0)
                return false;
            foreach (Polyline p in listLeaderPline)
            {
                if (p.StartPoint.DistanceTo(ptStart) < 0.1)
                {
                    return FindNearText(listLeaderText, p.EndPoint, out sName);
                }
                else if (p.EndPoint.DistanceTo(ptStart) < 0.1)
                {
                    return FindNearText(listLeaderText, p.StartPoint, out sName);
                }
            }
            return false;
        }
        /// <summary>
        /// 找到最近的文字
        /// </summary>
        /// <param name="listRodeText"></param>
        /// <param name="ptStart"></param>
        /// <param name="sName"></param>
        /// <returns></returns>
        private bool FindNearText(List<DBText> listLeaderText, Point3d ptStart, out string sName)
        {
            sName = "";
            string[] arrHit = new string[] { " " };
            double dblTemp = -1;
            foreach (DBText t in listLeaderText)
            {
                double dbl = ptStart.DistanceTo(t.Position);
                //同一管线，但是不同位置
                if (dblTemp < 0)
                {
                    sName = t.TextString;
                    dblTemp = dbl;
                }
                if (dbl < dblTemp)
                {
                    sName = t.TextString;
                    dblTemp = dbl;
                }
            }            
            string[] arrFileds = sName.Split(arrHit, StringSplitOptions.RemoveEmptyEntries);
            if (arrFileds.Length == 2)
            {
                sName = arrFileds[1];
            }
            return true;
        }

        /// <summary>
        /// 获取两端点最近距离
        /// </summary>
        /// <param name="pFirst"></param>
        /// <param name="pLast"></param>
        /// <returns></returns>
        private double GetEndPointDist(Polyline pFirst, Polyline pLast)
        {
            Point3d ptFS = pFirst.StartPoint;
            Point3d ptFE = pFirst.EndPoint;
            Point3d ptSS = pLast.StartPoint;
            Point3d ptSE = pLast.EndPoint;
            double dblSS = ptFS.DistanceTo(ptSS);
            double dblSE = ptFS.DistanceTo(ptSE);
            double dblEE = ptFE.DistanceTo(ptSS);
            double dblES = ptFE.DistanceTo(ptSE);
            double dblTemp = Math.Min(dblSS, dblSE);
            dblTemp = Math.Min(dblTemp, dblEE);
            dblTemp = Math.Min(dblTemp, dblES);
            return dblTemp;
        }

        /// <summary>
        /// 获取端点最大距离-只对俩个线起效果
        /// </summary>
        /// <param name="pFirst"></param>
        /// <param name="pLast"></param>
        /// <returns></returns>
        private double GetEndPointFarDist(Polyline pFirst, Polyline pLast,  ref Point3d ptE1, ref Point3d ptS2 , ref Point3d ptS1, ref Point3d ptE2)
        {
            Point3d ptFS = pFirst.StartPoint;
            Point3d ptFE = pFirst.EndPoint;
            Point3d ptSS = pLast.StartPoint;
            Point3d ptSE = pLast.EndPoint;
            double dblSS = ptFS.DistanceTo(ptSS);
            double dblSE = ptFS.DistanceTo(ptSE);
            double dblEE = ptFE.DistanceTo(ptSS);
            double dblES = ptFE.DistanceTo(ptSE);

            if(dblSS< dblSE)
            {
                ptS2 = ptSS;
                ptE2 = ptSE;
            }
            else
            {
                ptS2 = ptSE;
                ptE2 = ptSS;
            }
             if (dblSS < dblEE)
            {
                ptS1 = ptFE;
                ptE1 = ptFS;
            }
             else
             {
                 ptS1 = ptFS;
                 ptE1 = ptFE;
             }

            double dblTemp = Math.Max(dblSS, dblSE);
            dblTemp = Math.Max(dblTemp, dblEE);
            dblTemp = Math.Max(dblTemp, dblES);
            return dblTemp;
        }
        /// <summary>
        /// 处理单一的管线连接多条管线名称不一致的情况
        /// </summary>
        /// <param name="listPlines"></param>
        /// <param name="listRodeText"></param>
        /// <param name="listRodeTextFirst">管线的文字中</param>
        private void dealSingle(List<Polyline> listPlines, List<Polyline> listLeaderPline, List<DBText> listLeaderText, string sTextDiameter)
        {
            Polyline pFirst = listPlines.First();
            Polyline pLast = listPlines.Last();
            Point3d ptFS = pFirst.StartPoint;
            Point3d ptFE = pFirst.EndPoint;
            Point3d ptSS = pLast.StartPoint;
            Point3d ptSE = pLast.EndPoint;

            // When the first piece's start is nearer the last piece's start than its own end is,
            // both pieces' ends are swapped, which changes which points become the pipe's reported
            // start and end.
            if (ptFS.DistanceTo(ptSS) < ptFE.DistanceTo(ptSS))
            {
                ptFS = pFirst.EndPoint;
                ptFE = pFirst.StartPoint;
                ptSS = pLast.EndPoint;
                ptSE = pLast.StartPoint;
            }

            double dblLength = 0.0;
            double dblLengthZhiGuan = 0.0;
            List<double> arrLength = new List<double>();
            foreach (Polyline p in listPlines)
            {
                double dblTemp = 0.0;
                if (listPlines.IndexOf(p) < listPlines.Count - 1)
                {
                    Polyline pNext = listPlines[listPlines.IndexOf(p) + 1];
                    dblTemp = GetEndPointDist(p, pNext);
                }

                // dblLengthZhiGuan carries the half gap left over from the previous joint into
                // this piece, and half of the next gap is added on its far side.
                double dblFinal = dblLengthZhiGuan + p.Length + dblTemp * 0.5;
                arrLength.Add(dblFinal);
                dblLength += dblFinal;

                dblLengthZhiGuan = 0.5 * dblTemp;
            }
            Point3d ptP1 = ptFS;
            Point3d ptP2 = ptSE;
            string sPipeName = "";
            string sType = "干管";
            string sProfessional = "给水";
            FindPipeName(listLeaderPline,listLeaderText, ptP1, out sPipeName);
            if (sPipeName.Contains("支管"))
                sType = "支管";

            // Names longer than five characters lose their last four characters before they are
            // stored.
            if (sPipeName.Length > 5)
            {
                sPipeName = sPipeName.Substring(0, sPipeName.Length - 4);
            }
            Point3d ptTran1 = CommonDeal.TransToLayout_3d(m_vp, ptP1);
            Point3d ptTran2 = CommonDeal.TransToLayout_3d(m_vp, ptP2);
            listMainPipesInfo_Merge2.Add(new CPipeInfo()
            {
                Num = (listMainPipesInfo_Merge2.Count + 1).ToString(),
                PipeName = sPipeName,
                Professional = sProfessional,
                PipeTypeName = sType,
                StartPos = ptTran1.ToString("f0", cultures),
                EndPos = ptTran2.ToString("f0", cultures),
                Length = dblLength.ToString("f1", cultures),
                Diameter = sTextDiameter,
                DisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(ptP1), TransModelSpacePoint.tran2dcs(ptP2))
            }); ;
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline p = listPlines[i];
                Point3d ptStart = CommonDeal.TransToLayout_3d(m_vp, p.StartPoint);
                Point3d ptEnd = CommonDeal.TransToLayout_3d(m_vp, p.EndPoint);
                listMainPipesInfo.Add(new CPipeInfo()
                {
                    Num = (listMainPipesInfo.Count + 1).ToString(),
                    PipeName = sPipeName,
                    Professional = sProfessional,
                    PipeTypeName = sType,
                    DisplayPos=MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(p.StartPoint), TransModelSpacePoint.tran2dcs(p.EndPoint)),
                    StartPos = ptStart.ToString("f1", cultures),
                    EndPos = ptEnd.ToString("f1", cultures),
                    Length = arrLength[i].ToString("f1", cultures),
                    Diameter = sTextDiameter
                });
            }


        }

        /// <summary>
        /// 获取直径
        /// </summary>
        /// <param name="rode"></param>
        /// <param name="listLeaderText"></param>
        /// <param name="sTextDiameter"></param>
        private void GetDiameter(CPipeGroupInfo info, List<DBText> listLeaderText, ref string sTextDiameter)
        {
            if (listLeaderText.Count == 0)
                return;
            List<Polyline> listPlines = info.listMainPipeColect;
            //要么靠近起始
            double dblLength = 0.0;
            //要么冲着终止
            double dblLengthZhiGuan = 0.0;
            //找到可见窗口范围内的文本标注
            foreach (DBText t in listLeaderText)
            { }
            listLeaderText = CommonDeal.GetDBTextByVPortWindow(listLeaderText, m_vp);
            
            //过滤出带"DN"的文字
            DBText txtTmp = listLeaderText.Find(tt => tt.TextString.IndexOf("DN") == 0);

            if (txtTmp != null)
            {
                string sDiameterTmp = txtTmp.TextString;
                sDiameterTmp = sDiameterTmp.Trim();
                sDiameterTmp = sDiameterTmp.Replace("DN", "");
                sTextDiameter = Regex.Replace(sDiameterTmp, @"[^0-9]+", "");
                
            }
        }

        /// <summary>
        /// 给整个干管赋值长度
        /// </summary>
        /// <param name="rX"></param>
        private void GetLengthAll_PipeGroupInfo(ref CPipeGroupInfo info)
        {
            List<Polyline> listPlines = info.listMainPipeColect;
            double dblLength = 0.0;
            //总长
            double dblLengthAll = 0.0;
            double dblLengthZhiGuan = 0.0;
            //紧邻端点的距离
            double dblLengthEnd = 0.0;
            //首尾经过处理
            bool IsFirstGas = true;
            List<double> arrLength = new List<double>();
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline p = listPlines[i];
                double dblTemp = 0.0;
                //需要求出每一段的开始和结束距离
                if (i < listPlines.Count - 1)
                {
                    Polyline pNext = listPlines[i + 1];
                    dblTemp = GetEndPointDist(p, pNext);

                    Point3d p3dT_1 = p.EndPoint;
                    Point3d p3dT_2 = p.StartPoint;
                    Point3d p3dT_3 = pNext.EndPoint;
                    Point3d p3dT_4 = pNext.StartPoint;
                    // The reference arguments come back ordered: p3dT_1 is p's end at the joint
                    // and p3dT_2 its far end, while p3dT_4 is pNext's end at the joint and p3dT_3
                    // its far end.
                    double dblDH = GetEndPointFarDist(p, pNext, ref p3dT_1, ref p3dT_4, ref p3dT_2,ref p3dT_3);

                    //线的距离
                    double disLine = p.Length + dblTemp + pNext.Length;

                    // Within 1 unit, the farthest endpoint spacing equals the two lengths plus the
                    // gap only when the pieces run in a straight line. Example: 10 + 2 + 8 = 20
                    // with a far spacing of 20 gives p a length of 10 + 1, and 1 is carried
                    // forward.
                    if (Math.Abs(disLine - dblDH) < 1)
                    {

                        IsFirstGas = true;
                        dblLength = dblLengthZhiGuan + p.Length + dblTemp * 0.5;
                    }
                    else
                    {
                        //获取平行线
                        double dblPX = p3dT_1.X - p3dT_2.X;
                        double dblPY = p3dT_1.Y - p3dT_2.Y;
                        // Builds a segment from p's joint end, extended outward by p's own
                        // end-to-end vector, and below a segment from pNext's joint end, extended
                        // the other way. Their crossing is the virtual corner of the bend.
                        XDBBoundLine xSource = CurveModelTransHelper.trans2XDBLine(p3dT_1, p3dT_1 + dblPX * Vector3d.XAxis + dblPY * Vector3d.YAxis);


                        double dblPX2 = p3dT_3.X - p3dT_4.X;
                        double dblPY2 = p3dT_3.Y - p3dT_4.Y;
                        XDBBoundLine xSource2 = CurveModelTransHelper.trans2XDBLine(p3dT_4, p3dT_4 - dblPX2 * Vector3d.XAxis - dblPY2 * Vector3d.YAxis);
                        XDBXYZ xyz = new XDBXYZ();
                        // Example: p from (0,0) to (10,0) and pNext from (12,2) to (12,10) meet at
                        // the corner (12,0). p gets 10 + 2, and the 2 from the corner to (12,2) is
                        // carried into pNext.
                        bool isin = CGeo.getInterPoint(xSource, xSource2, xyz);
                        Point3d ptTemp = new Point3d(xyz.x, xyz.y, xyz.z);
                         if (isin)
                         {
                             dblTemp = p3dT_1.DistanceTo(ptTemp);
                             dblLengthEnd = p3dT_4.DistanceTo(ptTemp);
                             dblLength = dblLengthZhiGuan + p.Length + dblTemp;

                             IsFirstGas = false;
                         }
                    }
                }
                if (listPlines.Count == 1)
                {
                    dblLength = p.Length;
                }
                if (i == 0)
                {
                    Point3d pt = CommonDeal.GetNearPoint(p, info.ptStart);
                    double dis = pt.DistanceTo(info.ptStart);
                    dblLength += dis;
                }
                if (i == listPlines.Count - 1)
                {
                    Point3d pt = CommonDeal.GetNearPoint(p, info.ptEnd);
                    double dis = pt.DistanceTo(info.ptEnd);
                    dblLength += dis;
                }

                arrLength.Add(dblLength);
                dblLengthAll += dblLength;
                // Straight joints pass half of the gap to the next piece; bent joints pass the
                // corner-to-next-start distance stored in dblLengthEnd.
                if (IsFirstGas) 
                    dblLengthZhiGuan = 0.5 * dblTemp; 
                else
                    dblLengthZhiGuan = dblLengthEnd;

            }
            info.dLengthAll = dblLengthAll;
            info.listPlineLength = arrLength;
        }

        /// <summary>
        /// 获取架空线路长度
        /// </summary>
        /// <param name="rX"></param>
        private void GetLengthAll_TrolleyWireInfo(ref CPipeGroupTrolleyWireInfo info)
        {
            List<Polyline> listPlines = info.listMainPipeColect;
            double dblLengthAll = 0;
            List<double> arrLength = new List<double>();
            for (int i = 0; i < listPlines.Count; i++)
            {
                arrLength.Add(listPlines[i].Length);
                dblLengthAll += listPlines[i].Length;
            }
            info.dLengthAll = dblLengthAll;
            info.listPlineLength = arrLength;
            info.PlineLength = listPlines[0].Length;
        }

        /// <summary>
        /// Writes one grid row per polyline in the group and adds each polyline's length into a
        /// merged row keyed by diameter, pipe name and pipe type. Lengths come from
        /// GetLengthAll_PipeGroupInfo, and each segment's diameter comes from the leading number of
        /// its nearest leader text.
        /// </summary>
        private void dealSingle_new(CPipeGroupInfo info, List<CTextInfo> listLeaderText, string sTextDiameter)
        {
            bool isMerge = false;            
            if (sTextDiameter == "")
                isMerge = true;
            List<Polyline> listPlines = info.listMainPipeColect;
            GetLengthAll_PipeGroupInfo(ref info);
            double dblLength = info.dLengthAll;
            //要么得到文本的起始点
            Point3d P1 = info.ptStart;
            Point3d P2 = info.ptEnd;
            string sPipeName = info.sPipeName;
            string sType = "干管";
            string sProfessional = "给水";


            Point3d ptTran1 = CommonDeal.TransToLayout_3d(m_vp, P1);
            Point3d ptTran2 = CommonDeal.TransToLayout_3d(m_vp, P2);
            // Display position of the whole pipe as the DCS-transformed start and end points, used
            // on merged rows.
            string strDisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(P1), TransModelSpacePoint.tran2dcs(P2));
            string sTextureName = "";
            foreach (Polyline p in listPlines)
            {
                int iPointNum = p.NumberOfVertices;
                for (int ip = 0; ip < iPointNum; ip++)
                {
                    Point3d ptTemp = p.GetPoint3dAt(ip);
                    string tempNum = MathKit.TransPoint2String(TransModelSpacePoint.tran2dcs(ptTemp));
                    sTextureName = sTextureName + tempNum + ",";
                }
                break;
            }
            bool IsOnlyOne = false;
            if (listPlines.Count == listLeaderText.Count && listPlines.Count > 1)
            {
                isMerge = true;
                IsOnlyOne = true;
            }
            isMerge = true;
            IsOnlyOne = true;
            if (!isMerge)
            {
                listMainPipesInfo_Merge2.Add(new CPipeInfo()
                {
                    Num = (listMainPipesInfo_Merge2.Count + 1).ToString(),
                    PipeName = sPipeName,
                    Professional = sProfessional,
                    PipeTypeName = sType,
                    StartPos = ptTran1.ToString("f0", cultures),
                    EndPos = ptTran2.ToString("f0", cultures),
                    Length = dblLength.ToString("f1", cultures),
                    Diameter = sTextDiameter,
                    DisplayPos = strDisplayPos
                });

            }
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline p = listPlines[i];
                //每一段干管的长度起始点坐标
                Point3d ptStart = CommonDeal.TransToLayout_3d(m_vp, p.StartPoint);
                Point3d ptEnd = CommonDeal.TransToLayout_3d(m_vp, p.EndPoint);
                string strTemp = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(p.StartPoint), TransModelSpacePoint.tran2dcs(p.EndPoint));


                // DisplayPos for a segment row lists every vertex, transformed to DCS and joined
                // with commas, so the grid can locate the whole polyline and not just its two
                // ends.
                int iPointNum = p.NumberOfVertices;
                sTextureName = "";
                for (int ip = 0; ip < iPointNum; ip++)
                {
                    Point3d ptTemp = p.GetPoint3dAt(ip);
                    string tempNum = MathKit.TransPoint2String(TransModelSpacePoint.tran2dcs(ptTemp));
                    sTextureName = sTextureName + tempNum + ",";
                }
                // Drops the comma left after the last vertex.
                strTemp = sTextureName.Substring(0, sTextureName.Length - 1);
                if (isMerge)
                {
                    CTextInfo ctInfo = new CTextInfo();
                    // Looks up the leader text nearest this polyline through
                    // CommonDeal.GetNearTextByPoint333; getDiameter then keeps the number at the
                    // front of that text as the segment's diameter.
                    CommonDeal.GetNearTextByPoint333(p, listLeaderText, ref ctInfo);
                    if (ctInfo != null)
                    {
                        sTextDiameter = ctInfo.TextString;
                        if (IsOnlyOne)
                        {
                            //获取字符串中间的内容
                            sTextDiameter = getDiameter(ctInfo);
                        }
                    }
                }
                listMainPipesInfo.Add(new CPipeInfo()
                {
                    Num = (listMainPipesInfo.Count + 1).ToString().PadLeft(2, '0'),
                    PipeName = sPipeName,
                    Professional = sProfessional,
                    PipeTypeName = sType,
                    DisplayPos = strTemp,
                    StartPos = ptStart.ToString("f1", cultures),
                    EndPos = ptEnd.ToString("f1", cultures),
                    Length = info.listPlineLength[i].ToString("f1", cultures),
                    Diameter = sTextDiameter
                });
                if (isMerge)
                {
                    // Segments sharing diameter, name and type are folded into one merged row by
                    // parsing its Length and adding this segment. For example, 12.0 plus 10.0
                    // becomes "22.0". A new combination starts a row carrying the whole pipe's
                    // start and end.
                    CPipeInfo cTemp = listMainPipesInfo_Merge2.ToList().Find(tt => tt.Diameter == sTextDiameter && tt.PipeName == sPipeName && tt.PipeTypeName == sType);
                    if (cTemp != null)
                    {
                        double dblMerger = Convert.ToDouble(cTemp.Length);
                        cTemp.Length = (dblMerger + info.listPlineLength[i]).ToString("f1", cultures);
                    }
                    else
                        listMainPipesInfo_Merge2.Add(new CPipeInfo()
                        {
                            Num = (listMainPipesInfo_Merge2.Count + 1).ToString(),
                            PipeName = sPipeName,
                            Professional = sProfessional,
                            PipeTypeName = sType,
                            StartPos = ptTran1.ToString("f0", cultures),
                            EndPos = ptTran2.ToString("f0", cultures),
                            Length = info.listPlineLength[i].ToString("f1", cultures),
                            Diameter = sTextDiameter,
                            DisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(P1), TransModelSpacePoint.tran2dcs(P2))
                        });

                }
            }
        }

        /// <summary>
        /// 处理架空线路
        /// </summary>
        /// <param name="info"></param>
        /// <param name="listLeaderText"></param>
        private void dealSingle_newForTrolleyWire(CPipeGroupTrolleyWireInfo info, List<CTextInfo> listLeaderText)
        {
            List<Polyline> listPlines = info.listMainPipeColect;
            GetLengthAll_TrolleyWireInfo(ref info);
            string sPipeName = info.sPipeName;

            string strTemp = "";
            string sTextureName = "";
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline p = listPlines[i];
                //每一段干管的长度起始点坐标
                Point3d ptStart = CommonDeal.TransToLayout_3d(m_vp, p.StartPoint);
                Point3d ptEnd = CommonDeal.TransToLayout_3d(m_vp, p.EndPoint);
                strTemp = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(p.StartPoint), TransModelSpacePoint.tran2dcs(p.EndPoint));


                int iPointNum = p.NumberOfVertices;
                sTextureName = "";
                for (int ip = 0; ip < iPointNum; ip++)
                {
                    Point3d ptTemp = p.GetPoint3dAt(ip);
                    string tempNum = MathKit.TransPoint2String(TransModelSpacePoint.tran2dcs(ptTemp));
                    sTextureName = sTextureName + tempNum + ",";
                }
                strTemp = sTextureName.Substring(0, sTextureName.Length - 1);


                listMainPipesInfo.Add(new CPipeInfo()
                {
                    Num = (listMainPipesInfo.Count + 1).ToString().PadLeft(2, '0'),
                    PipeName = sPipeName,                    
                    PipeTypeName = "架空线路",
                    Length = info.listPlineLength[i].ToString("f2", cultures),
                    DisplayPos = strTemp
                });
            }
        }
        /// <summary>
        /// 汇总架空线路统计
        /// </summary>
        /// <param name="info"></param>
        void dealSumForTrolleyWire(List<CPipeGroupTrolleyWireInfo> info)
        {
            var listTrolleyWire = info.GroupBy(m => new { V = m.sPipeName }).Select(a => { return new { Name = a.Key.V, LengthSum = a.Sum(c => c.PlineLength) }; }).ToList();

            foreach (var fx in listTrolleyWire)
            {
                listMainPipesInfo_Merge2.Add(new CPipeInfo()
                {
                    Num = (listMainPipesInfo_Merge2.Count + 1).ToString(),
                    PipeName = fx.Name,
                    PipeTypeName = "架空线路",
                    Diameter = "",
                    Length = fx.LengthSum.ToString("f2", cultures)
                });
            }
            listMainPipesInfo_Merge2 = listMainPipesInfo_Merge2.OrderBy(item => item.PipeName.Substring(item.PipeName.Length - 3, 1)).ToList();
        }
        /// <summary>
        /// Computes a pipe's length as the sum of its polylines plus 3.0 (twice the 1.5 tolerance)
        /// for each valve block found within 1.6 of an endpoint. Found blocks are removed from the
        /// caller's list. Start and end are the chain ends nearest the first and last stub texts.
        /// The diameter is the fixed "300". It returns at once when there are no stub texts.
        /// </summary>
        private void dealSingle_old(List<Polyline> listLeaderPline, List<DBText> listLeaderText, List<Polyline> listPlines, List<DBText> listTextStub, List<BlockReference> listBlockReference)
        {
            if (listTextStub.Count == 0)
                return;

            Point3d ptStub3d1 = listTextStub[0].Position;
            Point3d ptStub3d2 = listTextStub.Last().Position;

            double Tole = 1.5;
            double dblLength = 0.0;
            //寻找每一条相连干管中，有阀件的长度，然后将相关的干管中的两侧长度加合
            foreach (Polyline p in listPlines)
            {
                double dblTemp = 0.0;
                if (IsHaveBlock(p.StartPoint, ref listBlockReference, Tole))
                {
                    dblTemp += Tole * 2;
                }
                if (IsHaveBlock(p.EndPoint, ref listBlockReference, Tole))
                {
                    dblTemp += Tole * 2;
                }
                dblLength += p.Length + dblTemp;
            }
            Point3d ptP1 = new Point3d();
            Point3d ptP2 = new Point3d();
            GetNearrestDistPLinePoint(ptStub3d1, listPlines, ref ptP1);
            GetNearrestDistPLinePoint(ptStub3d2, listPlines, ref ptP2);

            string sPipeName = "";
            string sType = "干管";
            string sProfessional = "给水";
            FindPipeName(listLeaderPline,listLeaderText, ptP1, out sPipeName);
            if (sPipeName.Contains("支管"))
                sType = "支管";
            if (sPipeName.Length > 5)
            {
                sPipeName = sPipeName.Substring(0, sPipeName.Length - 4);
            }
            string sDiameter = "300";

            // The merged row here keeps model-space coordinates, unlike the segment rows below,
            // which are mapped into the layout through m_vp.
            listMainPipesInfo_Merge2.Add(new CPipeInfo()
            {
                Num = (listMainPipesInfo_Merge2.Count + 1).ToString(),
                PipeName = sPipeName,
                Professional = sProfessional,
                PipeTypeName = sType,
                StartPos = ptP1.ToString("f0", cultures),
                EndPos = ptP2.ToString("f0", cultures),
                Length = dblLength.ToString("f1", cultures),
                Diameter = sDiameter
            });
            foreach (Polyline p in listPlines)
            {
                Point3d ptStart = CommonDeal.TransToLayout_3d(m_vp, p.StartPoint);
                Point3d ptEnd = CommonDeal.TransToLayout_3d(m_vp, p.EndPoint);
                listMainPipesInfo.Add(new CPipeInfo()
                {
                    Num = (listMainPipesInfo.Count + 1).ToString(),
                    PipeName = sPipeName,
                    Professional = sProfessional,
                    PipeTypeName = sType,
                    DisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(p.StartPoint), TransModelSpacePoint.tran2dcs(p.EndPoint)),
                    StartPos = ptStart.ToString("f1", cultures),
                    EndPos = ptEnd.ToString("f1", cultures),
                    Length = p.Length.ToString("f1", cultures),
                    Diameter = sDiameter
                });
            }

            //处理一下中心距离
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            dealCenterLineDim("给水管", db, listPlines);
        }
        /// <summary>
        /// 得到约定的字符信息
        /// </summary>
        /// <param name="sTextString"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        private string GetDoubleFromString(string sTextString, int idx)
        {
            string sDiameter = sTextString;
            sDiameter = sDiameter.Trim();
            sDiameter = sDiameter.Replace("DN", "");
            string[] arrFileds = sDiameter.Split(new string[] { "，" }, StringSplitOptions.RemoveEmptyEntries);
            if (arrFileds.Length == 2)
            {
                sDiameter = arrFileds[idx];
            }
            sDiameter = Regex.Replace(sDiameter, @"[^0-9]+", "");
            return sDiameter;
        }

        /// <summary>
        /// 拆分支管信息
        /// </summary>
        /// <param name="csDiameter"></param>
        /// <param name="csLength"></param>
        /// <param name="DNxxx，V>X.XXm/s，Q=Xm³/h，i=Xm/1000"></param>
        //对于<DN250，L=68.9></DN250>
        private void GetInforFromString(string sTextString, ref string sDiameter, ref string sLength, ref string sType)
        {
            string sDiameter2 = sTextString;
            sDiameter2 = sDiameter2.Trim();
            try
            {

                string[] arrFileds = sDiameter2.Split(new string[] { "，" }, StringSplitOptions.RemoveEmptyEntries);
                if (arrFileds.Length < 2)
                {
                    arrFileds = sDiameter2.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrFileds.Length < 2)
                    {
                        arrFileds = sDiameter2.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    }
                }
                sDiameter2 = arrFileds[0];

                Match m1 = Regex.Match(sDiameter2, @"(\-|\+)?\d+(\.\d+)?");  //匹配整数和小数（包括负数  
                sDiameter = m1.Groups[0].Value;

                sType = "支管";
                // Overwrites the regex value taken just above; the diameter that callers see is
                // whatever GetBeforeNumberText returns.
                sDiameter = CommonDeal.GetBeforeNumberText(sDiameter2);

                sDiameter2 = arrFileds[1];
                Match m2 = Regex.Match(sDiameter2, @"(\-|\+)?\d+(\.\d+)?");  //匹配整数和小数（包括负数  
                sLength = m2.Groups[0].Value;


            }
            catch (System.Exception e)
            {
                Document acDoc1 = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                acDoc1.Editor.WriteMessage("\n拆分支管信息逻辑，捕捉到异常：");
                acDoc1.Editor.WriteMessage(e.Message);
            }
        }
        /// <summary>
        /// 获取支管
        /// </summary>
        /// <param name="sMainPipeName"></param>
        /// <param name="sProfessional"></param>
        /// <param name="listZhiguanInfo"></param>
        /// <returns></returns>
        private bool GetZhiGuan(string sMainPipeName, string sProfessional, List<CZhiguanInfo> listZhiguanInfo)
        {
            Point3d p1 = new Point3d();
            Point3d p2 = new Point3d();
            double dblLengthAll = 0.0;
            foreach (CZhiguanInfo v in listZhiguanInfo)
            {
                if (v.txtInfo == null)
                    continue;
                CTextInfo txtInfo = v.txtInfo;
                p1 = txtInfo.Position;
                p2 = txtInfo.Position;
                string sDiameter = "";
                string sLength = "";
                string sType = "支管";
                GetInforFromString(txtInfo.TextString, ref sDiameter, ref sLength, ref sType);
                if (sLength.Length == 0)
                    continue;
                listMainPipesInfo.Add(new CPipeInfo()
                {
                    Num = (listMainPipesInfo.Count + 1).ToString().PadLeft(2, '0'),
                    PipeName = sMainPipeName,
                    Professional = sProfessional,
                    PipeTypeName = sType,
                    DisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(p1), TransModelSpacePoint.tran2dcs(p2)),
                    StartPos = p1.ToString("f1", cultures),
                    EndPos = p2.ToString("f1", cultures),
                    Diameter = sDiameter,
                    Length = CommonDeal.GetStringFromat(sLength, "f1")
                });
                // Reads back the formatted length just stored, so the running total adds the same
                // rounded value that the grid shows.
                double zhiguanLength = Convert.ToDouble(listMainPipesInfo.Last().Length);
                dblLengthAll += zhiguanLength;


                //支管统计-累计长度
                CPipeInfo cTemp = listMainPipesInfo_Merge2.ToList().Find(tt => tt.Diameter == sDiameter && tt.PipeTypeName == sType);
                if (cTemp != null)
                {
                    double dblMerger = Convert.ToDouble(cTemp.Length);
                    cTemp.Length = (dblMerger + Convert.ToDouble(sLength)).ToString("f1", cultures);
                }
                else
                    listMainPipesInfo_Merge2.Add(new CPipeInfo()
                    {
                        Num = (listMainPipesInfo_Merge2.Count + 1).ToString(),
                        PipeName = sMainPipeName,
                        Professional = sProfessional,
                        PipeTypeName = sType,
                        StartPos = p1.ToString("f1", cultures),
                        EndPos = p2.ToString("f1", cultures),
                        Length = sLength,
                        Diameter = sDiameter
                    });
            }
            if (dblLengthAll < 0.01)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 获取文本里面的前面数字
        /// Ds150稳压加压给水管
        /// </summary>
        /// <returns></returns>
        private string getDiameter(CTextInfo ff2)
        {
            string sDiameter = "";
            if (ff2 != null)
            {
                if (ff2.TextString == null)
                    return sDiameter;
                string sTxt = ff2.TextString;
                sDiameter = CommonDeal.GetBeforeNumberText(sTxt);
            }
            return sDiameter;
        }

        /// <summary>
        /// 加压给水
        /// </summary>
        /// <param name="layerEntitys"></param>
        /// <param name="db"></param>
        private void dealSupportWater(List<LayerConfigEntity> layerEntitys, Database db)
        {
            //定义变量
            Document doc = acadApp.DocumentManager.MdiActiveDocument;

            LayerConfigEntity layer6 = layerEntitys.FirstOrDefault(o => o.key == 6);
            string sPLineLayerMain = layer6.name;
            string sPLineLinetypeMain = layer6.LineType;

            // The layer name read from configuration key 6 is replaced by this fixed layer, so the
            // trunk layer does not follow the configuration.
            sPLineLayerMain = "规划审查_设计干管";
            List<Polyline> listMainPlines = CommonDeal.GetPlines(false, sPLineLayerMain, "MODEL", "");
            if (listMainPlines == null)
            {
                // Each missing input layer stops the method early with a message, leaving the
                // grids with whatever the drain step already added.
                doc.Editor.WriteMessage("给水管的[规划审查_设计干管]搜集不到多段线！\\n");
                return;
            }

            //中线维护的时候，需要图框筛选                       
            listMainPlines = CommonDeal.GetPolylineByVPortWindow(listMainPlines, m_vp);
            string sLineAlignLayer = "规划审查_干管标注";
            List<Polyline> listTextStubPlines = CommonDeal.GetPlines(false, sLineAlignLayer, "MODEL", "");
            if (listTextStubPlines == null)
            {
                doc.Editor.WriteMessage("给水管的[规划审查_干管标注]搜集不到多段线！\\n");
                return;
            }
            listTextStubPlines = CommonDeal.GetPolylineByVPortWindow(listTextStubPlines, m_vp);

            //找到[规划审查_干管标注]的引线
            List<Line> listLeader = CommonDeal.GetLineCommon(sLineAlignLayer, "MODEL");

            if (listLeader == null)
            {
                doc.Editor.WriteMessage("给水管的[规划审查_干管标注]搜集不到直线段！\\n");
                return;
            }

            string sTextDiameter = "300";
            //中线维护的时候，需要图框筛选           
            List<DBText> listLeaderText = CommonDeal.GetTextCommon(sLineAlignLayer, "");
            if (listLeaderText.Count > 0)
            {
                listLeaderText = CommonDeal.GetDBTextByVPortWindow(listLeaderText, m_vp);
            }
            List<CTextInfo> listSource=CommonDeal.Trans2TextList(listLeaderText);
            LayerConfigEntity layerRef = layerEntitys.FirstOrDefault(o => o.key == 8);

            //将管线根据首尾分段
            List<List<Polyline>> groupedPlines = new List<List<Polyline>>();
            groupedInfo = new List<CPipeGroupInfo>();
            // CommonDeal.GetCPipeGroupInfo builds one group per trunk label found in the label
            // texts; an empty result ends the run with a message.
            CommonDeal.GetCPipeGroupInfo(listSource, ref groupedInfo);
            if (groupedInfo.Count == 0)
            {
                doc.Editor.WriteMessage("给水管的分组算法计算失败！\\n");
                return;
            }
            
            //干管进行排序
            this.groupedInfo.Sort(
                delegate(CPipeGroupInfo x, CPipeGroupInfo y)
                {
                    return x.sPipeName.CompareTo(y.sPipeName);
                }
                );
            

            //获取线段的始终坐标
            CommonDeal.GetStaEndInfo_CPipeGroupInfo(listLeader, listTextStubPlines, ref this.groupedInfo);


            List<Polyline> listMainPlinesBak = new List<Polyline>();
            // Keeps an untouched copy of the trunk list, because GroupPipesByRode receives the
            // list by reference and DivideSecond later needs every trunk polyline to split
            // branches against.
            listMainPlines.ForEach(p => listMainPlinesBak.Add(p));
            // Removes the start and end markers from the text pool, so they cannot be picked as a
            // trunk's diameter label.
            listSource.RemoveAll(o => o.TextString.Contains("设计起点") || o.TextString.Contains("设计终点"));
            foreach (CPipeGroupInfo info in this.groupedInfo)
            {
                List<Polyline> lineList = new List<Polyline>();
                CommonDeal.GroupPipesByRode(ref listMainPlines, info, ref lineList);
                info.listMainPipeColect = lineList;
                
                #region 新文本获取直径方式
                CTextInfo pText1 = new CTextInfo();
                CommonDeal.GetNearText(info, ref listSource, ref pText1);

                // When the nearest text has no string the group is skipped entirely and adds no
                // rows. When no text is found the diameter from the previous group (initially
                // "300") is carried into this one.
                if (pText1!=null)
                {
                    if (pText1.TextString == null)
                        continue;
                    sTextDiameter = getDiameter(pText1);
                }
                #endregion

                dealSingle_new(info, listSource, sTextDiameter);
                
            }

            #region 支管处理
            List<DBText> listTextRec = CommonDeal.GetTextCommon("规划审查_支管标注", "");
            List<CTextInfo> listZX = new List<CTextInfo>();
            if (listTextRec.Count > 0)
            {
                listTextRec = CommonDeal.GetDBTextByVPortWindow(listTextRec, m_vp);
                //将Text转换成CTextInfo
                List<CTextInfo> listCTmp = CommonDeal.Trans2TextList(listTextRec);
                // Only branch labels containing both "L" and "=" are kept, since
                // GetInforFromString needs a length part to produce a row.
                listZX = listCTmp.FindAll(tt => tt.TextString.Contains("L") && tt.TextString.Contains("="));
            }

            #region 支管与干管整合
            //因为要将两条支管的线，如果隔的很近，当做一条，所以要来此段
            //主管线再集合--此集合不预先处理，影响支管
            sPLineLayerMain = "规划审查_设计支管";
            List<Polyline> listMainPlines2 = CommonDeal.GetPlines(false, sPLineLayerMain, "MODEL", "");
            if (listMainPlines2 != null && listMainPlines2.Count > 0)
            {
                listMainPlines2 = CommonDeal.GetPolylineByVPortWindow(listMainPlines2, m_vp);

                //仅仅需要分组一次，不需要分组当做多段线，利用后面的分割线进行分割
                GroupAllPline(ref listMainPlines2, ref groupedPlines);
                //从父集合里面将将支管挑选出来
                DivideSecond(listMainPlinesBak, ref groupedPlines);

                //当前支管逐一处理
                foreach (List<Polyline> eachPline in groupedPlines)
                {
                    double dblMin = 9999999999.99;
                    CPipeGroupInfo ttemp = null;
                    // Each branch group goes to the trunk group that
                    // CommonDeal.GetNearDist_ZhiguanPlineToRoad reports as closest. If none beats
                    // the starting minimum, the whole method returns here, before branch rows and
                    // design information are produced.
                    foreach (CPipeGroupInfo v in this.groupedInfo)
                    {
                        //找到最近的边
                        //找到总最近的管线
                        double dobleTemp = 10000;
                        CommonDeal.GetNearDist_ZhiguanPlineToRoad(v, eachPline, ref dobleTemp);
                        if (dobleTemp < dblMin)
                        {
                            dblMin = dobleTemp;
                            ttemp = v;
                        }
                    }
                    if (ttemp == null)
                        return;
                    CZhiguanInfo czg = new CZhiguanInfo();
                    czg.listColect = eachPline;
                    
                    // CommonDeal.DivideZhiText attaches a branch label from listZX to this branch;
                    // GetZhiGuan later skips branches that received none.
                    CommonDeal.DivideZhiText(ref czg, ref listZX);
                    ttemp.listZhiguanInfo.Add(czg);

                }

            }
            //输出支管统计信息
            if (listMainPipesInfo.Count > 0)
            {
                foreach (CPipeGroupInfo info in this.groupedInfo)
                    GetZhiGuan(info.sPipeName, info.Professional, info.listZhiguanInfo);
            }
            //输出设计信息
            CollectDesignInfo(db, this.groupedInfo);

            #endregion
            #endregion
        }


        /// <summary>
        /// 架空线路处理
        /// </summary>
        /// <param name="db"></param>
        private void dealTrolleyWire(Database db)
        {
            //定义变量
            Document doc = acadApp.DocumentManager.MdiActiveDocument;

            string sPLineLayerMain = "规划审查_新建架空线路";
            List<Polyline> listMainPlines = CommonDeal.GetPlines(false, sPLineLayerMain, "MODEL", "");
            if (listMainPlines == null || listMainPlines.Count == 0)
            {
                doc.Editor.WriteMessage("[规划审查_新建架空线路]搜集不到多段线！\\n");
                return;
            }

            //中线维护的时候，需要图框筛选                       
            listMainPlines = CommonDeal.GetPolylineByVPortWindow(listMainPlines, m_vp);
            string sLineAlignLayer = "规划审查_新建架空线路标注";

            //中线维护的时候，需要图框筛选           
            List<DBText> listLeaderText = CommonDeal.GetTextCommon(sLineAlignLayer, "");
            if (listLeaderText.Count > 0)
            {
                listLeaderText = CommonDeal.GetDBTextByVPortWindow(listLeaderText, m_vp);
            }
            List<CTextInfo> listSource = CommonDeal.Trans2TextList(listLeaderText);            

            List<Polyline> listTextStubPlines = CommonDeal.GetPlines(false, sLineAlignLayer, "MODEL", "");
            if (listTextStubPlines == null || listTextStubPlines.Count == 0)
            {
                doc.Editor.WriteMessage("[规划审查_新建架空线路标注]搜集不到多段线！\\n");
                return;
            }
            listTextStubPlines = CommonDeal.GetPolylineByVPortWindow(listTextStubPlines, m_vp);

            //将管线根据首尾分段
            List<CPipeGroupTrolleyWireInfo> groupedPlines = new List<CPipeGroupTrolleyWireInfo>();
            
            List<CTextInfo> listZX2 = new List<CTextInfo>();
            foreach (CTextInfo ctTemp in listSource)
            {
                if (ctTemp.TextString.Contains("本工程新建"))
                {
                    listZX2.Add(ctTemp);
                    groupedPlines.Add(new CPipeGroupTrolleyWireInfo() { sPipeName = ctTemp.TextString, Position = ctTemp.Position, txtStart = ctTemp });
                }
            }

            //获取线段的始终坐标
            CommonDeal.GetStaEndInfoForTrolleyWire(listTextStubPlines, listZX2, ref groupedPlines);

            foreach (CPipeGroupTrolleyWireInfo info in groupedPlines)
            {
                List<Polyline> lineList = new List<Polyline>();
                CommonDeal.GroupPipesByRodeForTrolleyWire(ref listMainPlines, info, ref lineList);
                info.listMainPipeColect = lineList;

                CTextInfo pText1 = new CTextInfo();
                this.dealSingle_newForTrolleyWire(info, listSource);
            }
            //重新排序LIST
            List<CPipeInfo> listTmp = listMainPipesInfo.ToList().OrderBy(item => item.PipeName.Substring(item.PipeName.Length - 3, 1)).ToList();
            listMainPipesInfo.Clear();
            listTmp.ForEach(p => listMainPipesInfo.Add(p));


            #region 新增架空线合计
            //汇总架空线路统计这一块
            dealSumForTrolleyWire(groupedPlines);

            #endregion

            #region 输出设计信息
            CollectDesignInfoForTrolleyWire(db, groupedPlines);

            #endregion
        }
        /// <summary>
        /// Processes one connected group of pipe polylines: it finds the chain's two end pieces,
        /// uses the nearest arrow block to decide the flow direction, names the pipe from a leader,
        /// and writes one row per polyline with its labelled diameter and length. It then adds a
        /// merged row totalling the labelled lengths and reports how many aligned dimensions touch
        /// the pipes.
        /// </summary>
        private void dealcommomWater(List<Polyline> listLeaderPline, List<DBText> listLeaderText, List<LayerConfigEntity> layerEntitys, Database db, List<Polyline> listPlines, List<MText> listText, List<BlockReference> listBlockReference, List<BlockReference> listBlockArrow)
        {
            CultureInfo cultures = new CultureInfo("en-US");

            string sPLineLayerMain = "污水主管";

            LayerConfigEntity layer1 = layerEntitys.FirstOrDefault(o => o.key == 1);
            sPLineLayerMain = layer1.name;
            string sPLineLinetypeMain = layer1.LineType;

            LayerConfigEntity layer2 = layerEntitys.FirstOrDefault(o => o.key == 2);
            string sPLineLayerMark = layer2.name;

            LayerConfigEntity layer3 = layerEntitys.FirstOrDefault(o => o.key == 3);
            string sValveLayerMark = layer3.name;

            #region 对污水进行处理
            Polyline pFirst = null;
            Polyline pLast = null;
            GetTwoPline(listPlines, ref pFirst, ref pLast);
            double dblAngle = 0.0;
            // Without two end pieces the group has no defined start and end, so nothing is written
            // for it.
            if (pFirst == null || pLast == null)
                return;
            //获取箭头的角度
            GetNearrestArrowBlock(MathKit.GetMidPoint3d(pFirst.StartPoint, pFirst.EndPoint), listBlockArrow, out dblAngle);

            //找到两条干管的首尾
            Document acDoc1 = acadApp.DocumentManager.MdiActiveDocument;
            Point3d ptStart = new Point3d();
            Point3d ptEnd = new Point3d();
            Vector3d vector2 = pFirst.EndPoint - pFirst.StartPoint;
            Vector3d vNormal2 = vector2.GetNormal();
            double dblAngle2 = vNormal2.GetAngleTo(Vector3d.XAxis);
            double dblAngle3 = Vector3d.XAxis.GetAngleTo(vNormal2);
            // GetAngleTo returns 0 to π, so a piece pointing below the X axis is matched against
            // the arrow's rotation through 2π minus that angle. When no arrow exists, dblAngle
            // stays 0 and only pieces pointing along +X match.
            if (MathKit.IsEqual(dblAngle2, dblAngle) || MathKit.IsEqual(2 * Math.PI - dblAngle2, dblAngle))
            {
                acDoc1.Editor.WriteMessage("从始点到末点是管道的行进方向");
                //从始点到末点是管道的行进方向
                Vector3d vNormalTemp = (pFirst.EndPoint - pLast.StartPoint).GetNormal();
                // The vector from the last piece's start to the first piece's end is compared with
                // the first piece's direction within 0.01 per component. Together with the arrow
                // test, this decides which chain end is reported as the start and which as the
                // end.
                if (MathKit.IsEqual(vNormal2.X, vNormalTemp.X, 0.01) && MathKit.IsEqual(vNormal2.Y, vNormalTemp.Y, 0.01))
                {
                    ptEnd = pFirst.EndPoint;
                    ptStart = pLast.StartPoint;
                }
                else
                {
                    ptEnd = pLast.EndPoint;
                    ptStart = pFirst.StartPoint;
                }
            }
            else
            {
                acDoc1.Editor.WriteMessage("从末点到始点是管道的行进方向");
                //从末点到始点是管道的行进方向
                Vector3d vNormalTemp = (pFirst.EndPoint - pLast.StartPoint).GetNormal();
                if (MathKit.IsEqual(vNormal2.X, vNormalTemp.X, 0.01) && MathKit.IsEqual(vNormal2.Y, vNormalTemp.Y, 0.01))
                {
                    ptStart = pFirst.EndPoint;
                    ptEnd = pLast.StartPoint;
                }
                else
                {
                    ptStart = pLast.EndPoint;
                    ptEnd = pFirst.StartPoint;
                }
            }

            string sType = "干管";
            string sProfessional = "污水";
            string sPipeName = "";

            FindPipeName(listLeaderPline,listLeaderText, ptStart, out sPipeName);
            if (sPipeName.Contains("支管"))
                sType = "支管";
            if (sPipeName.Length > 5)
            {
                sPipeName = sPipeName.Substring(0, sPipeName.Length - 4);
            }

            #region 获取长度和直径、坡度

            double dblLength = 0.0;
            string sTextDiameter = "400";
            string sText;
            int iTextNum = 0;
            foreach (Polyline p in listPlines)
            {
                double dblX = 0.0;
                double dblLengthTemp = 0.0;
                double dblLengthTemp2 = 0.0;

                //寻找管径
                if (GetNearrestMText(p, listText, out sTextDiameter, out sText) == true && sTextDiameter.Length > 0)
                {
                    sTextDiameter = sTextDiameter.Substring(2);
                    sText = sText.Substring(2);
                    dblX = Convert.ToDouble(sText);
                }

                //寻找是否有检查井符号
                BlockReference blkFind = null;
                // When a well block sits near an end of this piece, and that end is the pipe's
                // current start or end, the reported point moves to the well's insertion point.
                if (GetNearrestDistBlock(p.StartPoint, listBlockReference, ref blkFind, out dblLengthTemp))
                {
                    if (ptStart.DistanceTo(p.StartPoint) < 0.1)
                    {
                        ptStart = blkFind.Position;
                    }
                    if (ptEnd.DistanceTo(p.StartPoint) < 0.1)
                    {
                        ptEnd = blkFind.Position;
                    }
                }
                if (GetNearrestDistBlock(p.EndPoint, listBlockReference, ref blkFind, out dblLengthTemp2))
                {
                    if (ptStart.DistanceTo(p.EndPoint) < 0.1)
                    {
                        ptStart = blkFind.Position;
                    }
                    if (ptEnd.DistanceTo(p.EndPoint) < 0.1)
                    {
                        ptEnd = blkFind.Position;
                    }
                }
                double dblCheck = p.Length + dblLengthTemp + dblLengthTemp2;
                // Adds the distances to both wells onto the drawn length and compares the sum with
                // the labelled length; a difference over 0.3 is only reported on the command line.
                if (!MathKit.IsEqual(dblCheck, dblX, 0.3))
                {
                    Editor ed = acadApp.DocumentManager.MdiActiveDocument.Editor;
                    ed.WriteMessage("\n 真实长度为:({0},实际长度为{1})\n", dblCheck, dblX);
                }
                string sStart = p.StartPoint.ToString("f0", cultures);
                string sEnd = p.EndPoint.ToString("f0", cultures);
                string sTemp = string.Format("{0},{1}", sStart, sEnd);

                iTextNum++;
                listMainPipesInfo.Add(new CPipeInfo()
                {
                    Num = (listMainPipesInfo.Count + 1).ToString(),
                    PipeTypeName = sType,                    
                    PipeName = sPipeName,
                    Professional = sProfessional,
                    DisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(p.StartPoint), TransModelSpacePoint.tran2dcs(p.EndPoint)),
                    StartPos = p.StartPoint.ToString("f1", cultures),
                    EndPos = p.EndPoint.ToString("f1", cultures),
                    Length = dblX.ToString("f1", cultures),
                    Diameter = sTextDiameter
                });
                // The merged length is the sum of labelled lengths, so a piece without a label
                // adds 0. The merged diameter is whatever the last piece's search left, empty when
                // it found no label.
                dblLength += dblX;
            }

            #endregion

            //中间处理一下表格信息

            listMainPipesInfo_Merge2.Add(new CPipeInfo()
            {
                Num = (listMainPipesInfo_Merge2.Count + 1).ToString(),
                PipeName = sPipeName,
                Professional = sProfessional,
                PipeTypeName = sType,
                StartPos = ptStart.ToString("f0", cultures),
                EndPos = ptEnd.ToString("f0", cultures),
                Length = dblLength.ToString("f1", cultures),
                Diameter = sTextDiameter
            });

            #endregion
            //处理一下中心距离
            dealCenterLineDim(sPLineLayerMain, db, listPlines);
        }



        /// <summary>
        /// 将真正的线集合，转换成文本集合
        /// </summary>
        /// <param name="listRodeTextStub"></param>
        /// <param name="listRodeTextStubNear"></param>
        /// <param name="listRodeText"></param>
        /// <param name="listPlines"></param>
        private void GetNearTextFromPLine(List<Polyline> listPlines, List<DBText> listTextStub, ref List<DBText> listTextNear)
        {
            foreach (DBText d in listTextStub)
            {
                foreach (Polyline p in listPlines)
                {
                    if (d.Position.DistanceTo(p.StartPoint) < 10)
                    {
                        listTextNear.Add(d);
                        break;
                    }
                    if (d.Position.DistanceTo(p.EndPoint) < 10)
                    {
                        listTextNear.Add(d);
                        break;
                    }
                }
            }
        }



        /// <summary>
        /// 获取线侧标注中心距离
        /// </summary>
        /// <param name="rX"></param>
        /// <returns></returns>
        private void dealCenterLineDim(string sPLineLayer, Database db, List<Polyline> listPlines)
        {
            Editor ed = acadApp.DocumentManager.MdiActiveDocument.Editor;
            //寻找文本的位置，以此来分别定义上下范围
            TypedValue[] FilterList = new TypedValue[]
            {               
                new TypedValue((int)DxfCode.Start, "DIMENSION"),               
                new TypedValue((int)DxfCode.LayerName, "0")
            };
            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            if (pr.Status != PromptStatus.OK)
            {
                return;
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Document acDoc1 = acadApp.DocumentManager.MdiActiveDocument;
                ObjectId[] ids = pr.Value.GetObjectIds();
                List<AlignedDimension> listAlignedDimensions = new List<AlignedDimension>();

                for (int i = 0; i < ids.Length; i++)
                {
                    AlignedDimension ad = trans.GetObject(ids[i], OpenMode.ForRead) as AlignedDimension;
                    
                    if (ad == null)
                        continue;
                    listAlignedDimensions.Add(ad);

                }
                int idx = 0;
                foreach(Polyline pTmep in listPlines)
                {
                    foreach (AlignedDimension dim in listAlignedDimensions)
                    {
                        Point3d p1 = MathKit.GetFootOfPerpendicular(dim.XLine1Point, pTmep.StartPoint, pTmep.EndPoint);
                        // The foot of the perpendicular from XLine1Point onto the pipe's
                        // start-to-end line lies within 0.5 of an extension point when the
                        // dimension is anchored on that pipe line.
                        if (dim.XLine1Point.DistanceTo(p1) < 0.5 ||  dim.XLine2Point.DistanceTo(p1) <0.5)
                        {
                            idx++;
                            // Removing the matched dimension stops a second polyline from claiming
                            // it. The immediate break leaves the foreach before the altered list
                            // is enumerated again.
                            listAlignedDimensions.Remove(dim);
                            break;
                        }
                    }
                }
                acDoc1 = acadApp.DocumentManager.MdiActiveDocument;
                acDoc1.Editor.WriteMessage("\n {0}关联的对齐标注，数量为{1})\n", sPLineLayer, idx);
            }

        }

        /// <summary>
        /// 根据深度图层进行判断，聚类深度集合
        /// </summary>
        /// <param name="listPlines"></param>
        /// <param name="groupedPlines"></param>
        /// <returns></returns>
        public bool GroupAllPlineByDepth(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool isFind = false;
            Polyline curTemp = null;
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                curTemp = listPlines[i];
                //逆转遍历，保证能取到所有的元素
                foreach (List<Polyline> listTemp in groupedPlines)
                {
                    if (IsEqualStartPointInGroup(curTemp, listTemp))
                    {
                        listTemp.Add(curTemp);
                        listPlines.Remove(curTemp);
                        isFind = true;
                        break;
                    }
                }
            }
            if (!isFind)
            {
                List<Polyline> listTemp = new List<Polyline>();
                listTemp.Add(curTemp);
                groupedPlines.Add(listTemp);
                listPlines.Remove(curTemp);

                if (listPlines.Count > 0)
                {
                    GroupAllPlineByDepth(ref listPlines, ref groupedPlines);
                }
            }
            if (listPlines.Count > 0)
            {
                GroupAllPlineByDepth(ref listPlines, ref groupedPlines);
            }
            return true;
        }

        /// <summary>
        /// 获取覆土深度
        /// </summary>
        /// <param name="ids"></param>
        private void GetDepthInfo()
        {
            TypedValue[] FilterList1 = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, "设计地面线")
            };
            Editor ed = acadApp.DocumentManager.MdiActiveDocument.Editor;

            Polyline ptEarth = null;
            List<Polyline> listPEarth = new List<Polyline>();
            SelectionFilter filter1 = new SelectionFilter(FilterList1);
            PromptSelectionResult pr1 = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter1);
            if (pr1.Status == PromptStatus.OK)
            {
                ObjectId[] ids1 = pr1.Value.GetObjectIds();
                for (int i = 0; i < ids1.Length; i++)
                {
                    ptEarth = (Polyline)ids1[i].GetObject(OpenMode.ForRead);
                    listPEarth.Add(ptEarth);
                }
            }

            string dbText = "污水纵断主管";
            string sLineType = "Continuous";
            TypedValue[] FilterList = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, dbText),
                new TypedValue((int)DxfCode.Operator, "and>"),
                new TypedValue((int)DxfCode.Operator, "<or"),
                new TypedValue((int)DxfCode.LinetypeName, sLineType),
                new TypedValue((int)DxfCode.LinetypeName, "ByLayer"),
                new TypedValue((int)DxfCode.Operator, "or>"),
                new TypedValue((int)DxfCode.Operator, "and>")
            };
            CultureInfo cultures = new CultureInfo("en-US");
            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);
            if (pr.Status != PromptStatus.OK)
            {
                return;
            }

            ObjectId[] ids = pr.Value.GetObjectIds();

            List<Polyline> listPlines = new List<Polyline>();

            for (int i = 0; i < ids.Length; i++)
            {
                Polyline pline = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                listPlines.Add(pline);
            }
            List<List<Polyline>> groupedPlines = new List<List<Polyline>>();
            GroupAllPlineByDepth(ref listPlines, ref groupedPlines);

            if (groupedPlines.Count == 0)
            {
                return;
            }
            int iidx = 0;
            foreach (List<Polyline> listIds in groupedPlines)
            {
                iidx++;
                dealEveryPipeLineDepth(iidx, listPEarth, listIds);
            }
        }
        /// <summary>
        /// 处理每一个管线的深度
        /// </summary>
        /// <param name="listPipelineRef"></param>
        /// <param name="listPipeline"></param>
        private void dealEveryPipeLineDepth(int idxGrp, List<Polyline> listPlineRef, List<Polyline> ids)
        {
            Polyline ptDbText = null;
            foreach (Polyline pTemp in ids)
            {
                if (ptDbText == null)
                {                    
                   ptDbText = pTemp;
                }
                else
                {
                    if (ptDbText.StartPoint.Y < pTemp.StartPoint.Y)
                    {
                        ptDbText = pTemp;
                    }
                }
            }
            if (ptDbText == null)
                return;
            //0.1m一个分段
            double dblStep = 0.1;

            double dblLength = ptDbText.Length;
            double dblFenDuan = 10;
            int i = 0;
            List<CSoilInfo> listLandInfo = new List<CSoilInfo>();
            CultureInfo cultures = new CultureInfo("en-US");
            double dobleAll = 0.0;
            while (true)
            {
                // Samples run from distance 0 up to the full length inclusive, so a length of 1.0
                // yields 11 samples, and i ends as the sample count used for the average.
                double dblTemp2 = dblLength - i * dblStep;
                if (dblTemp2 < 0)
                    break;
                Point3d ptTemp = ptDbText.GetPointAtDist(i * dblStep);

                #region 使用线段求交
                i++;
                //干线创建直线
                Point3dCollection c3dTemp = new Point3dCollection();
                //考虑到每一个干线就站一个竖列，所以不需要中途结束
                double dblMax = -1;

                //每一个管段区间随着x变化还有对偶解释
                foreach (Polyline pTemp7 in listPlineRef)
                {
                    //明显用户还是把管线道路线图层减少到1层比较好，只是一直循环行不行
                    int numTemp = pTemp7.NumberOfVertices;
                    for (int o = 0; o < numTemp - 1; o++)
                    {

                        LineSegment3d t = pTemp7.GetLineSegmentAt(o);
                        // A ground segment is used only when the sample's X lies between its start
                        // and end X within 0.01, which relies on the ground polyline running left
                        // to right.
                        if (MathKit.Greaterthan_Or_Equal(ptTemp.X, t.StartPoint.X, 0.01) && MathKit.Lessthan_Or_Equal(ptTemp.X, t.EndPoint.X, 0.01))
                        {
                            XDBBoundLine xSource = CurveModelTransHelper.trans2XDBLine(t.StartPoint, t.EndPoint);

                            // Builds a vertical segment 10 units up from the sample. Where it
                            // meets the ground segment, the distance divided by 10 is the depth.
                            XDBBoundLine xSource2 = CurveModelTransHelper.trans2XDBLine(ptTemp, ptTemp + dblFenDuan * Vector3d.YAxis);

                            XDBXYZ xyz = new XDBXYZ();
                            //获取干线与辅线交点
                            bool isin = CGeo.getInterPoint(xSource, xSource2, xyz);
                            if (isin)
                            {
                                Point3d ptTemp2 = CurveModelTransHelper.trans2Point3d(xyz);

                                dblMax = ptTemp.DistanceTo(ptTemp2) / dblFenDuan;
                                break;
                            }
                            else
                            {
                                //如果在线段的直接另外计算

                                double dblDist = MathKit.GetDisFromPointToLine(t.StartPoint, t.EndPoint, ptTemp);
                                // When no crossing is reported, the perpendicular distance to the
                                // segment's line is used instead, provided it exceeds 0.01. A
                                // sample with no covering segment keeps -1 and enters the
                                // statistics as -1.000.
                                if (dblDist > 0.01)
                                {
                                    dblMax = dblDist / dblFenDuan;

                                    break;
                                }
                            }
                        }
                        else
                            continue;
                    }
                    if (dblMax > 0)
                        break;
                }
                #endregion
                listLandInfo.Add(new CSoilInfo { index= i-1, xinfo = ptTemp.X.ToString("f1", cultures), depth = dblMax.ToString("f3", cultures) });
                dobleAll += dblMax;
            }
            // The maximum and minimum are found on the formatted three-decimal strings. The first
            // sample whose string equals the extreme provides the X position, and its index
            // selects the entry in the list.
            string vmax = listLandInfo.OrderByDescending(t => double.Parse(t.depth, cultures)).First().depth;
            var max = listLandInfo.Where(x => x.depth == vmax).FirstOrDefault();
            listLandInfo[max.index].status = "我是最大覆土深度";
            string vmin = listLandInfo.OrderBy(t => double.Parse(t.depth, cultures)).First().depth;
            var min = listLandInfo.Where(x => x.depth == vmin).FirstOrDefault();
            listLandInfo[min.index].status = "我是最小覆土深度";

            listCPipeDepthInfo.Add(new CPipeDepthInfo() {PipeName=idxGrp, EndPos = listLandInfo[max.index].xinfo, depthMax = listLandInfo[max.index].depth, StartPos = listLandInfo[min.index].xinfo, depthMin = listLandInfo[min.index].depth, depthCommon=(dobleAll/i).ToString("f3",cultures) });
            
        }
        /// <summary>
        /// 框选文字
        /// </summary>
        /// <param name="sText"></param>
        /// <returns></returns>
        public List<MText> GetMText(string sText)
        {
            List<MText> listDBText = new List<MText>();

            //获取屏幕所有的DBText
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] FilterList = new TypedValue[]
            {
               new TypedValue((int)DxfCode.Start, "MTEXT"),
               new TypedValue((int)DxfCode.LayerName, sText)
            };

            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            if (pr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = pr.Value.GetObjectIds();

                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = null;

                    // 因为我们没有写入的代码，所以
                    // 我们打开必要的只读方式
                    obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    // 需要经过用户选择的对象的类型检查和转换
                    MText objBlock = (MText)obj;
                    listDBText.Add(objBlock);
                }
            }
            return listDBText;
        }


        /// <summary>
        /// 汇总设计信息，作为一个文本信息
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        private void CollectDesignInfo(Database db, List<CPipeGroupInfo> listRoadInfo)
        {
            List<AlignedDimension> listAlignedDimensions = new List<AlignedDimension>();
            //处理中线距离
            CommonDeal.GetAlignedDimensions("规划审查_与道路中心线距离", db, listAlignedDimensions, m_vp, false);           

            listAlignedDimensions.Sort(
            delegate(AlignedDimension x, AlignedDimension y)
            {
              // Negating the comparison sorts from right to left, which fixes the order of the
              // distances joined into each group's text.
              return -x.DimLinePoint.X.CompareTo(y.DimLinePoint.X);
            }
            );
            foreach (AlignedDimension v in listAlignedDimensions)
            {
                //找到标注离两侧距离最近道路，并放入分类
                double dblMin = 9999999999.99;
                CPipeGroupInfo ttemp = null;
                foreach (CPipeGroupInfo p in listRoadInfo)
                {
                    double dobleTemp = 10000;
                    CommonDeal.GetNearDistToPipes(p.listMainPipeColect, v.XLine1Point, ref dobleTemp);
                    if (dobleTemp < dblMin)
                    {
                        dblMin = dobleTemp;
                        ttemp = p;
                    }
                    CommonDeal.GetNearDistToPipes(p.listMainPipeColect, v.XLine2Point, ref dobleTemp);
                    if (dobleTemp < dblMin)
                    {
                        dblMin = dobleTemp;
                        ttemp = p;
                    }

                }
                ttemp.listDim2CenterLineInfo.Add(v);


            }

            string sCenterLine = "";
            foreach (CPipeGroupInfo p in listRoadInfo)
            {
                
                sCenterLine = "";
                foreach (AlignedDimension aD in p.listDim2CenterLineInfo)
                {
                    string sDist = aD.Measurement.ToString("f1", cultures);
                    sCenterLine = sCenterLine + sDist + ",";
                }
                // An empty accumulator means the group has no dimension of this kind, so no design
                // row is added for it.
                if (sCenterLine.Length >1)
                {
                    sCenterLine = sCenterLine.Substring(0, sCenterLine.Length - 1);
                }
                else
                    continue;
                listDesignInfo.Add(new CPipeInfo()
                {
                    Num = (listDesignInfo.Count + 1).ToString(),
                    PipeName = p.sPipeName,
                    Professional = "与道路中心线距离",
                    Length = sCenterLine
                });

            }

            //处理红线距离
            listAlignedDimensions = new List<AlignedDimension>();
            CommonDeal.GetAlignedDimensions("规划审查_与道路红线距离", db, listAlignedDimensions, m_vp, false);
            listAlignedDimensions.Sort(
            delegate(AlignedDimension x, AlignedDimension y)
            {
                return -x.DimLinePoint.X.CompareTo(y.DimLinePoint.X);
            }
            );
            foreach (AlignedDimension v in listAlignedDimensions)
            {
                //找到标注离两侧距离最近道路，并放入分类
                double dblMin = 9999999999.99;
                CPipeGroupInfo ttemp = null;
                foreach (CPipeGroupInfo p in listRoadInfo)
                {
                    double dobleTemp = 10000;
                    CommonDeal.GetNearDistToPipes(p.listMainPipeColect, v.XLine1Point, ref dobleTemp);
                    if (dobleTemp < dblMin)
                    {
                        dblMin = dobleTemp;
                        ttemp = p;
                    }
                    CommonDeal.GetNearDistToPipes(p.listMainPipeColect, v.XLine2Point, ref dobleTemp);
                    if (dobleTemp < dblMin)
                    {
                        dblMin = dobleTemp;
                        ttemp = p;
                    }

                }
                ttemp.listDim2RedLineInfo.Add(v);
                
            }
            foreach (CPipeGroupInfo p in listRoadInfo)
            {
                sCenterLine = "";
                foreach(AlignedDimension aD in p.listDim2RedLineInfo)
                {
                    string sDist = aD.Measurement.ToString("f1" ,cultures);
                    sCenterLine = sCenterLine +sDist+",";
                }
                if (sCenterLine.Length > 1)
                {
                    sCenterLine = sCenterLine.Substring(0,sCenterLine.Length - 1);
                }
                else
                    continue;
                listDesignInfo.Add(new CPipeInfo()
                {
                    Num = (listDesignInfo.Count + 1).ToString(),
                    PipeName = p.sPipeName,
                    Professional = "与道路红线距离",
                    Length = sCenterLine
                });
            }
        }

        /// <summary>
        /// 汇总架空线路设计信息，作为一个文本信息（说实在的和给排水皆有同一套函数）
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        private void CollectDesignInfoForTrolleyWire(Database db, List<CPipeGroupTrolleyWireInfo> listRoadInfo)
        {
            List<AlignedDimension> listAlignedDimensions = new List<AlignedDimension>();
            //处理中线距离
            CommonDeal.GetAlignedDimensions("规划审查_与敏感点距离", db, listAlignedDimensions, m_vp, false);

            listAlignedDimensions.Sort(
            delegate(AlignedDimension x, AlignedDimension y)
            {
                return -x.DimLinePoint.X.CompareTo(y.DimLinePoint.X);
            }
            );

            Point3d pt1st = new Point3d();
            Point3d pt2st = new Point3d();

            foreach (AlignedDimension d in listAlignedDimensions)
            {
                pt1st = d.TextPosition;
                pt2st = d.TextPosition;

                string sDist = d.Measurement.ToString("f0", cultures);
                string strDisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(pt1st), TransModelSpacePoint.tran2dcs(pt2st));               
                listDesignInfo.Add(new CPipeInfo()
                {
                    Num = (listDesignInfo.Count + 1).ToString(),
                    PipeName = "架空线路",
                    Professional = "与敏感点距离",
                    PipeTypeName = "架空线路",
                    Length = sDist,
                    DisplayPos = strDisplayPos
                });
            }            
        }

        /// <summary>
        /// 找到污水检查井位置
        /// </summary>
        private void GetCWellInfo()
        {
            CultureInfo cultures = new CultureInfo("en-US");
            listWellInfo.Clear();
            List<BlockReference> listDBText = new List<BlockReference>();
            //获取屏幕所有的DBText
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] FilterList = new TypedValue[]
            {
               new TypedValue((int)DxfCode.Start, "INSERT"),
               new TypedValue((int)DxfCode.LayerName, "给水节点")
            };

            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectAll(filter);

            if (pr.Status == PromptStatus.OK)
            {
                int iTextNum = 0;
                ObjectId[] ids = pr.Value.GetObjectIds();

                for (int i = 0; i < ids.Length; i++)
                {
                    DBObject obj = null;
                    obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    // 需要经过用户选择的对象的类型检查和转换
                    BlockReference blkRef = (BlockReference)obj;
                    //我们定义的检查井类型
                    if (!blkRef.Name.Contains("井"))
                        continue;

                    iTextNum++;
                    //点位置#WZ1#WZb1#Z1#JH1#SJ1
                    Point3d ptTemp = blkRef.Position;
                    ptTemp = CommonDeal.TransToLayout_3d(m_vp, blkRef.Position);
                    listWellInfo.Add(new CWellInfo()
                    {
                        Num = iTextNum.ToString(), 
                        XPos = ptTemp.X.ToString("f1", cultures), 
                        YPos = ptTemp.Y.ToString("f1", cultures),
                        Type = blkRef.Layer
                    });

                }
            }

        }

        /// <summary>
        /// 处理所有的线，找出主管
        /// </summary>
        private void dealMainPipes(Database db, List<LayerConfigEntity> layerEntitys)
        {
            string sPLineLayerMain = "污水主管";

            LayerConfigEntity layer1 = layerEntitys.FirstOrDefault(o => o.key == 1);
            sPLineLayerMain = layer1.name;
            string sPLineLinetypeMain = layer1.LineType;

            LayerConfigEntity layer2 = layerEntitys.FirstOrDefault(o => o.key == 2);
            string sPLineLayerMark = layer2.name;

            LayerConfigEntity layer3 = layerEntitys.FirstOrDefault(o => o.key == 3);
            string sValveLayerMark = layer3.name;

            Editor ed = acadApp.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] FilterList = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, sPLineLayerMain),
                new TypedValue((int)DxfCode.Operator, "and>"),
                new TypedValue((int)DxfCode.Operator, "<or"),
                new TypedValue((int)DxfCode.LinetypeName, sPLineLinetypeMain),
                new TypedValue((int)DxfCode.LinetypeName, "ByLayer"),
                new TypedValue((int)DxfCode.Operator, "or>"),
                new TypedValue((int)DxfCode.Operator, "and>")
            };
            SelectionFilter filter = new SelectionFilter(FilterList);
            PromptSelectionResult pr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);
            if (pr.Status != PromptStatus.OK)
            {
                return;
            }

            ObjectId[] ids = pr.Value.GetObjectIds();
            //过滤标注
            List<MText> listText = GetMText(sPLineLayerMark);

            List<BlockReference> listBlockReference = GetBlockList(sValveLayerMark);

            //过滤箭头
            List<BlockReference> listBlockReferenceArrow = GetBlockList(sPLineLayerMark);

            List<Polyline> listMainPlines = new List<Polyline>();

            for (int i = 0; i < ids.Length; i++)
            {
                Polyline pline = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                listMainPlines.Add(pline);
            }
            string sLinePLineLayerAlign = "给水管道线侧标注";
            List<Polyline> listTextStubPlines = GetListPlines(sLinePLineLayerAlign, "Continuous",db);              

            List<DBText> listLeader = CommonDeal.GetTextCommon(sLinePLineLayerAlign, "");
            if (listLeader.Count > 0)
            {
            }

            //找到[给水管道线侧标注]内的所有图元

            List<List<Polyline>> groupedPlines = new List<List<Polyline>>();
            GroupAllPline(ref listMainPlines, ref groupedPlines);

            foreach (List<Polyline> v in groupedPlines)
            {

                dealcommomWater(listTextStubPlines, listLeader, layerEntitys, db, v, listText, listBlockReference, listBlockReferenceArrow);
            }
        }
        /// <summary>
        /// Empties the plot windows and every result collection, so a new extraction starts from
        /// blank grids; the window counter text is reset to match.
        /// </summary>
        private void ClearData()
        {
            m_listPlotWindow.Clear();
            TextDisplayWindowNum.Text = string.Format("已经选择{0}个打印范围", m_listPlotWindow.Count);
            listMainPipesInfo.Clear();
            listDesignInfo.Clear();
            listMainPipesInfo_Merge.Clear();
            listMainPipesInfo_Merge2.Clear();
            listCPipeDepthInfo.Clear();
        }
        /// <summary>
        /// Extraction entry point. The window hides so the user can pick in the drawing, and both
        /// status labels turn red. If CommonDeal.GetEntityByWindow reports failure the window
        /// returns and nothing else runs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            Color red = Color.FromRgb(255, 0, 0);
            this.status1.Text = "未提取";
            this.status1.Foreground = new SolidColorBrush(red);
            
            this.status3.Text = "未提取";
            this.status3.Foreground = new SolidColorBrush(red);
            ClearData();
            sProjectName = projectName.Text;
            string sPLineLayerMain = "污水主管";

            List<LayerConfigEntity> layerEntitys = AppConfigLayerTools.GetLayerEntitys();
            LayerConfigEntity layer1 = layerEntitys.FirstOrDefault(o => o.key == 1);
            sPLineLayerMain = layer1.name;
            string sPLineLinetypeMain = layer1.LineType;

            LayerConfigEntity layer2 = layerEntitys.FirstOrDefault(o => o.key == 2);
            string sPLineLayerMark = layer2.name;

            LayerConfigEntity layer3 = layerEntitys.FirstOrDefault(o => o.key == 3);
            string sValveLayerMark = layer3.name;

            Document acDoc1 = acadApp.DocumentManager.MdiActiveDocument;
            Database db = acDoc1.Database;          

            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }

            //导出登图文件
            try
            {
                String file = "登图文件.dwg";
                file = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Pipe_H) + file;
                // Exports the first layer set that has entities: the design trunk layer, then the
                // rain and sewage trunk pair as a comma-separated list, then the overhead-line
                // layer. A failed export is logged and extraction continues.
                if (CommonDeal.isHaveEntity("规划审查_设计干管"))
                {
                    CommonDeal.ExportEntityByLayer("规划审查_设计干管", file);
                }
                else if (CommonDeal.isHaveEntity("规划审查_设计雨水干管,规划审查_设计污水干管"))
                {
                    CommonDeal.ExportEntityByLayer("规划审查_设计雨水干管,规划审查_设计污水干管", file);
                }
                else
                {
                    CommonDeal.ExportEntityByLayer("规划审查_新建架空线路", file);
                }
            }
            catch (System.Exception ex)
            {
                Document acDoc = acadApp.DocumentManager.MdiActiveDocument;
                acDoc.Editor.WriteMessage("\n捕捉到异常：");
                acDoc.Editor.WriteMessage(ex.Message);
            }

            this.Show();
            m_vp = null;
            // In a paper-space layout a viewport is required for coordinate mapping and filtering.
            // Without one the method returns after the window has already been shown again.
            if (LayoutManager.Current.CurrentLayout.Contains("Model") == false)
            {
                m_vp = CommonDeal.GetViewPort(db);
                if (m_vp == null)
                    return;
            }

            #region 给水处理

            // Locking the document lets this button handler open a transaction and read entities
            // through ObjectId.GetObject. The lock is released only after the transaction ends.
            DocumentLock acLckDocTmp = acadApp.DocumentManager.MdiActiveDocument.LockDocument();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // Drawings with overhead lines take only the overhead-line path. Otherwise the
                    // drain form runs first, its rows are appended when it produced main rows, and
                    // dealSupportWater adds the supply results.
                    if (CommonDeal.isHaveEntity("规划审查_新建架空线路"))
                    {
                        //架空线路处理
                        this.dealTrolleyWire(db);
                    }
                    else
                    {
                        //排水处理
                        FormPipeDrain acForm_drain = new FormPipeDrain();
                        acForm_drain.m_vp = m_vp;
                        acForm_drain.dealDrainWater(db);

                        if (acForm_drain.listMainPipesInfo.Count > 0)
                        {
                            acForm_drain.listMainPipesInfo.ForEach(p => listMainPipesInfo.Add(p));
                            acForm_drain.listMainPipesInfo_Merge.ForEach(p => listMainPipesInfo_Merge2.Add(p));
                            acForm_drain.listDesignInfo.ForEach(p => listDesignInfo.Add(p));
                        }
                        //支护及管道桩
                        this.dealSupportWater(layerEntitys, db);
                        
                    }

                    #region 支护及管道桩

                    Color green = Color.FromRgb(0, 255, 0);
                    if (listMainPipesInfo.Count >0)
                    {
                        this.status1.Text = "提取成功";
                        this.status1.Foreground = new SolidColorBrush(green);
                        //中间处理一下表格信息
                        List<CPipeInfo> listDatas = new List<CPipeInfo>(listMainPipesInfo.ToList());
                        // Numbers are rewritten as plain 1, 2, 3…, replacing the padded numbers
                        // some paths assigned, so the grid numbering stays continuous across all
                        // sources.
                        for (int i = 0; i < listDatas.Count; i++)
                            listDatas[i].Num = (i + 1).ToString();
                        if (!CommonDeal.isHaveEntity("规划审查_新建架空线路"))
                        {
                            listMainPipesInfo.Clear();
                            listDatas.ForEach(p => listMainPipesInfo.Add(p));
                        }
                        
                    }
                    #endregion
                    #region 统计
                    //过滤一下listMainPipesInfo_Merge2
                    if (listMainPipesInfo_Merge2.Count >0)
                    {
                        this.status3.Text = "提取成功";
                        this.status3.Foreground = new SolidColorBrush(green);

                        // Merged rows are renumbered before updateMergeInfo runs and are then
                        // copied into the bound collection the grid displays.
                        for (int i = 0; i < listMainPipesInfo_Merge2.Count; i++)
                            listMainPipesInfo_Merge2[i].Num = (i + 1).ToString();
                        listMainPipesInfo_Merge.Clear();                        
                        updateMergeInfo(ref listMainPipesInfo_Merge2);
                        listMainPipesInfo_Merge2.ForEach(p => listMainPipesInfo_Merge.Add(p));
                    }

                    #endregion

                    #region 给排水公共设计要求处理-此处需要判断是否是架空线路改变了表格编号，列名称
                    if (listDesignInfo.Count > 0)
                    {
                        this.status2.Text = "提取成功";
                        this.status2.Foreground = new SolidColorBrush(green);
                        List<CPipeInfo> listDatasTemp2 = new List<CPipeInfo>(listDesignInfo.ToList());
                        // Design rows are ordered by pipe name and renumbered, so all distances
                        // for one pipe sit together.
                        listDatasTemp2.Sort(delegate(CPipeInfo d1, CPipeInfo d2) { return d1.PipeName.CompareTo(d2.PipeName); });
                        for (int i = 0; i < listDatasTemp2.Count; i++)
                            listDatasTemp2[i].Num = (i + 1).ToString();

                        listDesignInfo.Clear();
                        listDatasTemp2.ForEach(p => listDesignInfo.Add(p));
                        
                    }
                    #endregion

                }
                catch (System.Exception ex)
                {
                    Document acDoc = acadApp.DocumentManager.MdiActiveDocument;
                    acDoc.Editor.WriteMessage("\n给水逻辑捕捉到异常：");
                    acDoc.Editor.WriteMessage(ex.Message);
                }
                // The transaction is committed even after a logged exception, so everything added
                // to the grids before the failure is kept.
                transaction.Commit();
            }

            acLckDocTmp.Dispose();

            #endregion

        }

        /// <summary>
        /// Returns the first of exactly two space-separated tokens, trimmed, so "A B" gives "A".
        /// Otherwise it returns false and leaves sRodeName as it was; callers pre-fill it with the
        /// whole text so that text becomes the fallback.
        /// </summary>
        public bool SplitStubInfo(string stext,ref string sRodeName)
        {
            string[] sArr = stext.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (sArr.Length == 2)
            {
                string s1 = sArr[0];
                sRodeName = s1.Trim();
                return true;
            }
            return false;
        }
        /// <summary>
        /// 根据始终桩号信息修改长度
        /// </summary>
        /// <param name="listDatas"></param>
        private void updateMergeInfo(ref List<CPipeInfo> listDatas)
        {
            List<string> vList = new List<string>();
            foreach (CPipeInfo info in listDatas)
            {
                if (vList.Contains(info.PipeName))
                    continue;
                else
                    vList.Add(info.PipeName);
            }
            foreach (string sName in vList)
            {
                List<CPipeInfo> listResult = listDatas.FindAll(tt => tt.PipeName == sName && tt.PipeTypeName == "干管");
                if (listResult.Count == 1)
                {
                    CPipeGroupInfo gTmp = this.groupedInfo.Find(s => s.sPipeName == sName);
                    if (gTmp == null)
                    {
                        continue;
                    }
                    string starStubText1 = gTmp.txtStart.TextString;
                    SplitStubInfo(gTmp.txtStart.TextString, ref starStubText1);
                    string endStubText1 = gTmp.txtEnd.TextString;
                    SplitStubInfo(gTmp.txtEnd.TextString, ref endStubText1);

                    try
                    {
                        listResult.Last().Length = CStubCalcInfo.GetLength(starStubText1, endStubText1, "f1");
                    }
                    catch(System.Exception ex)
                    {
                        Document acDoc1 = acadApp.DocumentManager.MdiActiveDocument;
                        acDoc1.Editor.WriteMessage("\n通过始末桩号计算捕捉到异常：");
                        acDoc1.Editor.WriteMessage(ex.Message);
                    }

                }
            }
        }

        /// <summary>
        /// Hides the window while CreateTable.Create draws the merged statistics in the drawing, or
        /// shows a message when there are no rows, and brings the window back afterwards.
        /// </summary>
        private void Button_Click_Tabel(object sender, RoutedEventArgs e)
        {
            Hide();
            Document acDoc1 = acadApp.DocumentManager.MdiActiveDocument;
            try
            {
                List<CPipeInfo> listDatasTemp = new List<CPipeInfo>(listMainPipesInfo_Merge.ToList());
                if (listDatasTemp.Count > 0)
                {
                    CreateTable.Create(listDatasTemp);
                }
                else
                {
                    MessageBox.Show("没有数据，无法创建表格！");
                }
            }

            catch (System.Exception ex)
            {
                acDoc1.Editor.WriteMessage("\n捕捉到异常：");
                acDoc1.Editor.WriteMessage(ex.Message);
            }
            Show();
        }

        /// <summary>
        /// 导出bdb
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Output(object sender, RoutedEventArgs e)
        {
            // Export requires a project name and a selected plot style. The extension depends on
            // whether the drawing has overhead lines, and each plot window is named as project
            // name, the "_平面_" part and its 1-based index, with a .pdf extension.
            sProjectName = projectName.Text;
            string strExt = "";
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (CommonDeal.isHaveEntity("规划审查_新建架空线路"))
            {
                strExt = "_架空线.bdb";
            }
            else
            {
                strExt = "_平面.bdb";
            }


            Document doc = acadApp.DocumentManager.MdiActiveDocument;
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
           
            try
            {
                int idx = 1;
                foreach (CPlotWindow plw in m_listPlotWindow)
                {
                    // Since idx advances once per window, m_listPlotWindow[idx - 1] is the current
                    // plw. Each window first collects the trunk start points that fall inside it.
                    IsHavePipeStartPoint(m_listPlotWindow[idx - 1]);
                    plw.strPdfFileName = string.Format("{0}_平面_{1}.pdf", sProjectName, idx++);
                }
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_Pipe_H, false, sProjectName + strExt, strExt, CommonDeal.m_StyleSheet);
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage("\n捕捉到异常：");
                doc.Editor.WriteMessage(ex.Message);
            }
        }
        /// <summary>
        /// 干管起始点，以窗口的方式绘制
        /// 都是偏施法装饰窗口
        /// 现在的新输出
        /// </summary>
        private void IsHavePipeStartPoint(CPlotWindow plw)
        {
            plw.listRoadInfo.Clear();
            foreach (CPipeGroupInfo p in this.groupedInfo)
            {
                bool isIn = CommonDeal.IsInRange(p.ptStart, MathKit.Trans2Point3d(plw.m_plotLeftDown), MathKit.Trans2Point3d(plw.m_plotRightUp));
                if (isIn)
                {
                    CPointInfo pInfo = new CPointInfo();
                    pInfo.Name = p.sPipeName;
                    pInfo.XPos = p.ptStart.X.ToString("f1", cultures);
                    pInfo.YPos = p.ptStart.Y.ToString("f1", cultures);
                    Point3d ptTemp1 = TransModelSpacePoint.tran2dcs(p.ptStart);
                    pInfo.location = MathKit.Trans2XYZPoint(ptTemp1);
                    plw.listRoadInfo.Add(pInfo);
                }
            }

        }
        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 开窗打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_SelectWindow(object sender, RoutedEventArgs e)
        {
            Hide();            
            CPlotWindow plw = new CPlotWindow();
            if (!CommonDeal.GetPlotWindow(ref plw))
            {
                Show();
                return;
            }
            m_listPlotWindow.Add(plw);
            TextDisplayWindowNum.Text = string.Format("已经选择{0}个打印范围", m_listPlotWindow.Count);
            Show();
        }

        /// <summary>
        /// 清空开窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_ClearSelectWindow(object sender, RoutedEventArgs e)
        {
            m_listPlotWindow.Clear();
            TextDisplayWindowNum.Text = string.Format("已经选择{0}个打印范围", m_listPlotWindow.Count);
        }
    }
}
