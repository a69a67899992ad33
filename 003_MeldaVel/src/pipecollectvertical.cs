/*
 * Computes how deep the designed pipes lie in a profile drawing and fills three WPF grids with the
 * results. A run starts in Button_Click, which hides the window while the user picks an area and
 * then calls GetDepthInfo inside a transaction. GetDepthInfo selects the design pipe polylines,
 * groups them per road with GroupRoads and hands each road to GetDepthInfo_Single. That method
 * measures the vertical gap from the topmost pipe of each group to the reference surface
 * polylines, at the pipe vertices and at evenly spaced samples. Crossing-pipe sections drawn as
 * ellipses or closed rectangles are then measured against the design pipes. Rows go into static
 * observable collections, and per-road minimum, maximum and average rows are merged across
 * repeated runs through m_mapInfoPre and m_mapCounInfoLengthPre.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using Microsoft.Win32;
using MeldaVel.interactive.input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace MeldaVel
{
    /// <summary>
    /// Interaction logic for FormPipeCollectVertical.xaml
    /// </summary>
    public partial class FormPipeCollectVertical : Window
    {
        /// <summary>
        /// Binds the three grids to the static collections only after ClearData has emptied them,
        /// so a reopened window starts without rows. The plot style names come from the active
        /// layout through the COM document, and "monochrome.ctb" is preset as the combo text.
        /// </summary>
        public FormPipeCollectVertical()
        {
            InitializeComponent();
            this.projectName.Text = "";

            ClearData();

            this.Grid1.DataContext = listZhuanghaoInfo;
            this.Grid2.DataContext = listInterDepth;
            this.Grid3.DataContext = listDumy;
            AutoCAD.AcadDocument acadDoc = (AutoCAD.AcadDocument)document.GetAcadDocument();
            string[] paperSize = acadDoc.ActiveLayout.GetPlotStyleTableNames();
            this.ComboStyleSheet.ItemsSource = paperSize;
            this.ComboStyleSheet.Text = "monochrome.ctb";
            // Escape closes the window, and resizing keeps the three stack panels as wide as the
            // window.
            KeyDown += SignatureWindow_KeyDown;
            this.SizeChanged += new SizeChangedEventHandler(MainWindow_Resize);
        }
        /// <summary>
        /// Stretches the three stack panels to the window width. When the window is maximized a
        /// fixed width of 1940 is used instead, because a WPF window's Width keeps its restored
        /// size while maximized.
        /// </summary>
        private void MainWindow_Resize(Object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;
            if (this.WindowState == WindowState.Maximized)
            {
                stack1.Width = stack2.Width = stack3.Width = 1940;
            }
        }
        public static ObservableCollection<CFactoryInfo> listPipesInSection = new ObservableCollection<CFactoryInfo>();
        public static ObservableCollection<CSoilInfo> listSoilInfo = new ObservableCollection<CSoilInfo>();
        public static ObservableCollection<CPipeDepthInfo> listCPipeDepthInfo = new ObservableCollection<CPipeDepthInfo>();
        /// <summary>
        /// Stub rows, one per pipe vertex whose vertical meets a reference surface, bound to Grid1.
        /// GetDepthInfo also reads them back to continue stub numbering, and LoopCalcByZhuangInfo
        /// reads them to skip stubs that would repeat. Being static, the rows outlive a window
        /// instance until ClearData runs.
        /// </summary>
        public static ObservableCollection<CSoilInfo> listZhuanghaoInfo = new ObservableCollection<CSoilInfo>();
        /// <summary>
        /// Crossing-pipe rows appended by calcInterInfo_new, bound to Grid2.
        /// </summary>
        public static ObservableCollection<CSoilInfo> listInterDepth = new ObservableCollection<CSoilInfo>();
        /// <summary>
        /// Per-road statistics rows, bound to Grid3, added three at a time in the order minimum,
        /// maximum, average. GetDepthInfo_Single relies on that order to find a road's earlier
        /// minimum and maximum rows at the average row's index minus 2 and minus 1.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listDumy = new ObservableCollection<CCoutInfo>();
        public static string sProjectName;

        /// <summary>
        /// Fixed en-US culture, so every depth and stub string is written with a period as decimal
        /// separator whatever the system locale.
        /// </summary>
        CultureInfo cultures = new CultureInfo("en-US");
        /// <summary>
        /// Design pipe polylines of the latest run. It is set in GetDepthInfo before
        /// GetInterPipeInfo runs, because calcInterInfo_new measures crossings against these pipes.
        /// </summary>
        List<Polyline> m_allLines = null;
        /// <summary>
        /// Road groups of the first run after a reset. When it is empty the next run counts as a
        /// first run: the stub direction is decided and the pick window is stored. Its lists are
        /// later emptied by grouping, so only its count is read.
        /// </summary>
        Dictionary<string, List<Polyline>> m_mapInfoPre = new Dictionary<string, List<Polyline>>();
        /// <summary>
        /// Holds at most one entry: the index of the most recently created average row, mapped to
        /// the number of samples behind it. It is used to weight the average when the same road is
        /// calculated again.
        /// </summary>
        Dictionary<int, double> m_mapCounInfoLengthPre = new Dictionary<int, double>();

        /// <summary>
        /// Stub direction decided on a first run. GetDepthInfo reuses it on later runs so that
        /// appended stubs keep the same direction.
        /// </summary>
        bool m_blnAddModTmp = true;
        /// <summary>
        /// Active document as it was when the window was built. The editor messages and the
        /// selection in GetDepthInfo go through it even if another drawing becomes active later.
        /// </summary>
        Autodesk.AutoCAD.ApplicationServices.Document document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        /// <summary>
        /// Corners of the first run's pick window. Later runs plot the union of this window and the
        /// new one.
        /// </summary>
        Point3d m_pLeftDownLast = new Point3d();
        Point3d m_ptRightUpLast = new Point3d();
        /// <summary>
        /// Turns the three status labels back to red and empties the three grid collections and
        /// both run maps, so the next Button_Click is treated as a first run again.
        /// </summary>
        private void ClearData()
        {
            Color color = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(color);

            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(color);

            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(color);
            listZhuanghaoInfo.Clear();
            listInterDepth.Clear();
            listDumy.Clear();
            m_mapInfoPre.Clear();
            m_mapCounInfoLengthPre.Clear();
        }
        /// <summary>
        /// When the window closes, queues a ^C through the AutoCAD command line so that any prompt
        /// still active in the drawing is cancelled.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape is handled. Every other key passes through unchanged.
            bool hitEscape = (e.Key == Key.Escape);
            if (hitEscape)
            {
                if (null != this)
                {
                    Close();
                }
            }
        }
        /// <summary>
        /// Returns the LWPOLYLINE entities that lie fully inside CommonDeal's pick window on the
        /// given layer pattern and use the given linetype or ByLayer. It returns null when the
        /// selection does not succeed, which includes the case where nothing matches.
        /// </summary>
        private List<Polyline> GetListPlines(string sPLineLayer, string sPLineLinetype)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] allPlineTypedValue =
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
              new TypedValue((int)DxfCode.Operator, "and>"),

            };

            SelectionFilter filAllPLine = new SelectionFilter(allPlineTypedValue);

            PromptSelectionResult psAllPLineInOutput = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filAllPLine);
            if (psAllPLineInOutput.Status != PromptStatus.OK)
            {
                return null;
            }
            // GetObject needs an open transaction, which Button_Click provides around
            // GetDepthInfo.
            ObjectId[] allPlineId = psAllPLineInOutput.Value.GetObjectIds();
            List<Polyline> listPlineRef = new List<Polyline>();
            for (int i = 0; i < allPlineId.Length; i++)
            {
                Polyline pline = allPlineId[i].GetObject(OpenMode.ForRead) as Polyline;
                listPlineRef.Add(pline);
            }
            return listPlineRef;
        }
        /// <summary>
        /// Finds the first segment of plineRef whose X range contains ptNow.X, intersects it with a
        /// vertical line through ptNow and returns the gap divided by the Y scale. Example: a gap
        /// of 3 units with yscale 2 returns 1.5. It returns -1 when no segment spans that X or no
        /// intersection is found.
        /// </summary>
        private double CallZhuangDepth(Point3d ptNow, Autodesk.AutoCAD.DatabaseServices.Polyline plineRef)
        {
            int iLen = plineRef.NumberOfVertices;
            double dblYScale = Convert.ToDouble(yscale.Text);
            double dblDepth = 1;
            // Segments 0 to n-2 are visited for a polyline with n vertices.
            for (int i = 0; i < iLen - 1; i++)
            {
                LineSegment3d l3d = plineRef.GetLineSegmentAt(i);
                double stX = Math.Min(l3d.StartPoint.X, l3d.EndPoint.X);
                double endX = Math.Max(l3d.StartPoint.X, l3d.EndPoint.X);
                if (MathKit.Greaterthan_Or_Equal(ptNow.X, stX) && MathKit.Lessthan_Or_Equal(ptNow.X, endX))
                {
                    XDBBoundLine pref = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(l3d.StartPoint, l3d.EndPoint);
                    // The vertical is defined by ptNow and a point 10 units above it.
                    XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptNow, ptNow + 10 * Vector3d.YAxis);
                    XDBXYZ delPoint = new XDBXYZ();
                    //求两线交点
                    bool blnHaveInters = CGeo.getInterPoint(pref, line, delPoint);
                    if (blnHaveInters)
                    {
                        Point3d ptInter = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(delPoint);
                        return dblDepth = ptNow.DistanceTo(ptInter) / dblYScale;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// 循环计算 (同一路段上的多条收集线)
        /// </summary>

        private void LoopCalcByZhuangInfo(CStubCalcInfo stubCalc, string strRoadInfo, List<Polyline> listUppers, List<Polyline> listRefs, List<Polyline> listRefsSecond, ref List<CSoilInfoHaveDouble> listSoilInfo)
        {
            // Does nothing without upper pipes. Otherwise it adds one stub row and one depth
            // sample for each vertex whose vertical meets a surface line. The first reference set
            // is tried first, and the second set is used only when the first has no hit.
            if (listUppers.Count == 0) return;
            double dblYScale = Convert.ToDouble(yscale.Text);
            List<XDBBoundLine> listLines2 = new List<XDBBoundLine>();
            List<XDBBoundLine> listLines = new List<XDBBoundLine>();
            // Both reference sets are converted to bound lines once here, so the vertex loop below
            // only has to intersect.
            CommonDeal.TransPLine2XDBBoundLine(listRefs, listLines, true);
            CommonDeal.TransPLine2XDBBoundLine(listRefsSecond, listLines2, true);

            XDBXYZ delPoint = new XDBXYZ();

            // The stub direction is decided only on a first run. On later runs GetDepthInfo copies
            // it from m_blnAddModTmp.
            if (m_mapInfoPre.Count == 0)
            {
                bool blnAddMod = true; //记录收集线是否是从小到大
                // When stubs do not start negative and the road name holds either keyword, the
                // flag turns false if the chosen pipe's left end lies higher than its right end.
                // The chosen pipe is the last upper pipe when the first one runs right to left,
                // otherwise the first. Example: a first pipe from (0,5) to (10,3) starts on the
                // left, and 5 > 3 gives false.
                if (!stubCalc.m_IsStartMinus)
                {
                    if (strRoadInfo.Contains("雨水") || strRoadInfo.Contains("污水"))
                    {
                        bool blnLeftToRight = listUppers.First().StartPoint.X > listUppers.First().EndPoint.X;
                        Polyline udpperLeft = listUppers.First();
                        if (blnLeftToRight)
                        {
                            udpperLeft = listUppers.Last();
                            if (udpperLeft.EndPoint.Y > udpperLeft.StartPoint.Y)
                                blnAddMod = false;
                        }
                        else
                        {
                            if (udpperLeft.StartPoint.Y > udpperLeft.EndPoint.Y)
                                blnAddMod = false;
                        }
                    }
                    // The flag is stored only in this branch. With a negative start,
                    // m_blnAddModTmp keeps its earlier value.
                    m_blnAddModTmp = blnAddMod;
                }
                stubCalc.m_blnAddMod = blnAddMod;
            }


            double dblStartX = stubCalc.dStartX;
            // Stub texts already in the grid, so that a vertex repeating a stub from this run or
            // an earlier run is skipped.
            List<string> listStubInfo = new List<string>();
            foreach (var l1 in listZhuanghaoInfo)
            {
                listStubInfo.Add(l1.stubInfo);
            }
            foreach (var l1 in listUppers)
            {
                // For a pipe drawn right to left (start X greater than end X) the vertices are
                // read from last to first, so every pipe is visited in increasing X.
                bool blnLeftToRight = l1.StartPoint.X > l1.EndPoint.X;
                int iLen1 = l1.NumberOfVertices;
                for (int j = 0; j < iLen1; j++)
                {
                    int iRealCount = j;
                    if (blnLeftToRight) iRealCount = iLen1 - j - 1;

                    Point3d ptNow = l1.GetPoint3dAt(iRealCount);
                    XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptNow, ptNow + 10 * Vector3d.YAxis);
                    // delPoint is shared by both searches. After a hit it holds the intersection
                    // with the first matching bound line, taken from listLines or, failing that,
                    // from listLines2.
                    bool blnHaveInters = false;
                    foreach (var l5 in listLines)
                    {
                        //求两线交点
                        bool blnHaveInters1 = CGeo.getInterPoint(l5, line, delPoint);
                        if (!blnHaveInters1)
                        {
                            continue;
                        }
                        blnHaveInters = true;
                        break;
                    }
                    if (!blnHaveInters)
                    {
                        //第二层
                        foreach (var l5 in listLines2)
                        {
                            //求两线交点
                            bool blnHaveInters1 = CGeo.getInterPoint(l5, line, delPoint);
                            if (!blnHaveInters1)
                            {
                                continue;
                            }
                            blnHaveInters = true;
                            break;
                        }
                    }
                    if (blnHaveInters)
                    {
                        Point3d ptInter = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(delPoint);
                        // The drawing gap is multiplied by the Y scale and divided by 1000.
                        // Example: a gap of 25 units with yscale 100 gives 25 * 100 / 1000 = 2.5,
                        // stored as "2.500".
                        double dblRealDepth = ptNow.DistanceTo(ptInter) * dblYScale / 1000.0;

                        // The stub is computed from the X offset to the start X set in
                        // GetDepthInfo, using the f0 and f1 formats.
                        string strStubInfo = stubCalc.GetNewStub(ptNow.X - dblStartX, "f0", "f1");
                        // A repeated stub is skipped for both lists, so a vertex shared by two
                        // touching pipes yields one row.
                        if (listStubInfo.Contains(strStubInfo))
                        {
                            continue;
                        }
                        else
                        {
                            listStubInfo.Add(strStubInfo);
                        }
                        // The index follows the grid count, so numbering continues across roads
                        // and across runs.
                        listZhuanghaoInfo.Add(new CSoilInfo()
                        {
                            index = listZhuanghaoInfo.Count + 1,
                            stubInfo = strStubInfo,
                            depth = dblRealDepth.ToString("f3", cultures),
                            RoadName = strRoadInfo
                        }
                        );
                        listSoilInfo.Add(new CSoilInfoHaveDouble()
                        {
                            index = listSoilInfo.Count + 1,
                            xinfo = ptNow.X.ToString("f1", cultures),
                            depth = dblRealDepth.ToString("f3", cultures),
                            dblDepth = dblRealDepth
                        }
                        );
                    }
                }
            }
        }
        /// <summary>
        /// Collects the MText on the layer pattern inside the pick window whose contents contain a
        /// plus sign. Of texts whose insertion points lie within 0.1 units of each other, only the
        /// first is kept. Returns an empty list when the selection fails.
        /// </summary>
        public List<MText> GetMTextOfStub(string sText)
        {
            List<MText> listMText = new List<MText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] typeValue =
{
              new TypedValue((int)DxfCode.Start, "MTEXT"),
              new TypedValue((int)DxfCode.LayerName, sText),
            };

            SelectionFilter filAllPLine = new SelectionFilter(typeValue);

            PromptSelectionResult ps = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filAllPLine);
            if (ps.Status == PromptStatus.OK)
            {
                ObjectId[] aObjId = ps.Value.GetObjectIds();
                for (int i = 0; i < aObjId.Length; i++)
                {
                    DBObject obj = aObjId[i].GetObject(OpenMode.ForRead);
                    if (obj == null) continue;
                    // The cast relies on the MTEXT filter; an object of another type here would
                    // throw.
                    MText pText = (MText)obj;
                    if (!pText.Contents.Contains("+")) continue;
                    MText pMtextFind = listMText.Find(tt => tt.Location.DistanceTo(pText.Location) < 0.1);
                    if (pMtextFind == null)
                        listMText.Add(pText);
                }
            }
            return listMText;
        }

        /// <summary>
        /// Applies the same filter and the same null rule as GetListPlines, but for LINE entities.
        /// </summary>
        private List<Line> GetListLines(string sPLineLayer, string sPLineLinetype, Database db)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] allPlineTypedValue =
{
              new TypedValue((int)DxfCode.Operator, "<and"),
              new TypedValue((int)DxfCode.Operator, "<and"),
              new TypedValue((int)DxfCode.Start, "LINE"),
              new TypedValue((int)DxfCode.LayerName, sPLineLayer),
              new TypedValue((int)DxfCode.Operator, "and>"),
              new TypedValue((int)DxfCode.Operator, "<or"),
              new TypedValue((int)DxfCode.LinetypeName, sPLineLinetype),
              new TypedValue((int)DxfCode.LinetypeName, "ByLayer"),
              new TypedValue((int)DxfCode.Operator, "or>"),
              new TypedValue((int)DxfCode.Operator, "and>"),

            };

            SelectionFilter filAllPLine = new SelectionFilter(allPlineTypedValue);

            PromptSelectionResult psAllPLineInOutput = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filAllPLine);
            if (psAllPLineInOutput.Status != PromptStatus.OK)
            {
                return null;
            }
            ObjectId[] allPlineId = psAllPLineInOutput.Value.GetObjectIds();
            List<Line> listPlineRef = new List<Line>();
            for (int i = 0; i < allPlineId.Length; i++)
            {
                Line pline = allPlineId[i].GetObject(OpenMode.ForRead) as Line;
                listPlineRef.Add(pline);
            }
            return listPlineRef;
        }
        /// <summary>
        /// Works like GetMTextOfStub but keeps every MText containing a plus sign, including texts
        /// at the same position.
        /// </summary>
        public List<MText> GetMText(string sText)
        {
            List<MText> listMText = new List<MText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] typeValue =
{
              new TypedValue((int)DxfCode.Start, "MTEXT"),
              new TypedValue((int)DxfCode.LayerName, sText),
            };

            SelectionFilter filAllPLine = new SelectionFilter(typeValue);

            PromptSelectionResult ps = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filAllPLine);
            if (ps.Status == PromptStatus.OK)
            {
                ObjectId[] aObjId = ps.Value.GetObjectIds();
                for (int i = 0; i < aObjId.Length; i++)
                {
                    DBObject obj = aObjId[i].GetObject(OpenMode.ForRead);
                    if (obj == null) continue;
                    MText pText = (MText)obj;
                    if (!pText.Contents.Contains("+")) continue;
                    listMText.Add(pText);
                }
            }
            return listMText;
        }
        /// <summary>
        /// Returns the ellipses inside the pick window on any layer matching the crossing-pipe
        /// pattern, or null when the selection fails.
        /// </summary>
        private List<Ellipse> GetListEllipse()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] allPlineTypedValue =
{
              new TypedValue((int)DxfCode.Start, "ELLIPSE"),
              new TypedValue((int)DxfCode.LayerName, "规划审查_交叉管线_*"),
            };

            SelectionFilter filAllPLine = new SelectionFilter(allPlineTypedValue);

            PromptSelectionResult psAllPLineInOutput = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filAllPLine);
            if (psAllPLineInOutput.Status != PromptStatus.OK)
            {
                return null;
            }
            ObjectId[] allPlineId = psAllPLineInOutput.Value.GetObjectIds();
            List<Ellipse> listPlineRef = new List<Ellipse>();
            for (int i = 0; i < allPlineId.Length; i++)
            {
                Ellipse pline = allPlineId[i].GetObject(OpenMode.ForRead) as Ellipse;
                listPlineRef.Add(pline);
            }
            return listPlineRef;
        }

        private bool calcInterInfo_old(double dblDiameter, Point3d ptTextPos, MText sText, int iFlag)
        {
            //记录交叉管线点信息
            CultureInfo cultures = new CultureInfo("en-US");
            Polyline plineRef = null;
            double dblYScale = Convert.ToDouble(yscale.Text);
            int iLen = plineRef.NumberOfVertices;
            for (int i = 0; i < iLen - 1; i++)
            {
                LineSegment3d l3d = plineRef.GetLineSegmentAt(i);
                double stX = Math.Min(l3d.StartPoint.X, l3d.EndPoint.X);
                double endX = Math.Max(l3d.StartPoint.X, l3d.EndPoint.X);
                if (MathKit.Greaterthan_Or_Equal(ptTextPos.X, stX) && MathKit.Lessthan_Or_Equal(ptTextPos.X, endX))
                {
                    XDBBoundLine pref = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(l3d.StartPoint, l3d.EndPoint);
                    XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptTextPos, ptTextPos + 10 * Vector3d.YAxis);
                    XDBXYZ delPoint = new XDBXYZ();
                    //求两线交点
                    bool blnHaveInters = CGeo.getInterPoint(pref, line, delPoint);
                    if (blnHaveInters)
                    {
                        Point3d ptInter = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(delPoint);
                        double dblDepth = ptInter.DistanceTo(ptTextPos);


                        listInterDepth.Add(new CSoilInfo()
                        {
                            index = listInterDepth.Count + 1,
                            type = "给水",
                            stubInfo = sText.Contents,
                            Diameter = dblDiameter.ToString("f1", cultures),
                            depth = ((dblDepth / dblYScale)).ToString("f3", cultures)
                        });
                        break;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Adds to listAllInter every intersection of the vertical through ptTextPos with any
        /// segment, of any polyline, whose X range covers that X. The list is then sorted by
        /// ascending Y, so First is the lowest hit and Last the highest. Points already in the list
        /// are sorted together with the new ones. The bool is false on every path, so callers read
        /// the list instead.
        /// </summary>
        public bool GetAllInterByXLine(Point3d ptTextPos, List<Polyline> allLines, ref List<Point3d> listAllInter)
        {
            if (allLines.Count == 0) return false;
            //循环计算
            //先找出与 输入点为x，无穷大的线的交点 过滤掉不相关线
            //保存交点的点位置
            foreach (var plineRef in allLines)
            {
                int iLen = plineRef.NumberOfVertices;
                for (int i = 0; i < iLen - 1; i++)
                {
                    LineSegment3d l3d = plineRef.GetLineSegmentAt(i);
                    double stX = Math.Min(l3d.StartPoint.X, l3d.EndPoint.X);
                    double endX = Math.Max(l3d.StartPoint.X, l3d.EndPoint.X);
                    if (MathKit.Greaterthan_Or_Equal(ptTextPos.X, stX) && MathKit.Lessthan_Or_Equal(ptTextPos.X, endX))
                    {
                        XDBBoundLine pref = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(l3d.StartPoint, l3d.EndPoint);
                        XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptTextPos, ptTextPos + 10 * Vector3d.YAxis);
                        XDBXYZ delPoint = new XDBXYZ();
                        //求两线交点
                        bool blnHaveInters = CGeo.getInterPoint(pref, line, delPoint);
                        if (blnHaveInters)
                        {
                            Point3d ptInter = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(delPoint);
                            listAllInter.Add(ptInter);

                        }
                    }
                }
            }
            // Ascending Y order is what lets calcInterInfo_new pick the nearest hit below or above
            // a section.
            listAllInter.Sort((t1, t2) => t1.Y.CompareTo(t2.Y));
            return false;
        }


        /// <summary>
        /// 根据路段名称查找所属记录
        /// </summary>
        /// <param name="pLine"></param>
        /// <param name="mapInfoNew"></param>
        /// <returns></returns>
        private string GetRoadName(Polyline pLine, Dictionary<string, List<Polyline>> mapInfoNew)
        {
            // Reverse lookup by reference: returns the road key whose list holds this exact
            // polyline object. It returns an empty string when no list holds it or when pLine is
            // null.
            foreach (var v1 in mapInfoNew)
            {
                foreach (var v2 in v1.Value)
                {
                    if (v2 == pLine)
                    {
                        return v1.Key;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// 计算交叉的管线高度信息
        /// </summary>
        /// <param name="infoData"></param>
        /// <param name="mapInfoNew"></param>
        /// <returns></returns>
        private bool calcInterInfo_new(CInterEntityInfo infoData, Dictionary<string, List<Polyline>> mapInfoNew)
        {
            // Returns false and adds no row when CommonDeal.GetInterByXLine finds no design pipe
            // hit for the section's top point. Otherwise it appends one row to listInterDepth with
            // the type, stub, size, vertical clearance and road of the crossing section.
            string sType1 = infoData.sType;
            string strStubInfo = infoData.sStub;
            Point3d ptPipeUpper = infoData.ptUpper;
            Point3d ptPipeLower = infoData.ptLower;

            Point3d ptInterTmp = new Point3d();
            Point3d ptInterTmpSecond = new Point3d();
            Polyline pLineOfUpper = null;
            if (!CommonDeal.GetInterByXLine(ptPipeUpper, m_allLines, ref ptInterTmp, ref pLineOfUpper)) return false;
            Point3d ptNearest = ptPipeUpper;
            List<Point3d> listAllInter = new List<Point3d>();
            GetAllInterByXLine(ptPipeUpper, m_allLines, ref listAllInter);
            // If the found hit lies above the section's top, the clearance runs from the top point
            // to the lowest hit. Otherwise it runs from the bottom point to the highest hit.
            // Example: a top at Y 10 with hits at Y 12 and 15 measures to Y 12, a gap of 2 units.
            if (ptInterTmp.Y > ptPipeUpper.Y)
            {
                if (listAllInter.Count > 0)
                {
                    ptInterTmpSecond = listAllInter.First();
                }
            }
            else
            {
                if (listAllInter.Count > 0)
                {
                    ptInterTmpSecond = listAllInter.Last();
                }
                ptNearest = ptPipeLower;
            }
            double dblYScale = Convert.ToDouble(yscale.Text);
            double dblXScale = Convert.ToDouble(xscale.Text);
            string strDiameter = "";
            // An ellipse's size becomes one diameter scaled by yscale. A rectangle's size becomes
            // its width scaled by xscale and its height scaled by yscale, joined by X. Example:
            // 0.8 by 0.6 with both scales 1000 gives "800.0X600.0".
            if (infoData.IsEllipse) strDiameter = (infoData.dblDiameter * dblYScale).ToString("f1", cultures);
            else
            {
                string strWidth = (infoData.dblWidth * dblXScale).ToString("f1", cultures);
                string strHeight = (infoData.dblHeight * dblYScale).ToString("f1", cultures);
                strDiameter = string.Format("{0}X{1}", strWidth, strHeight);
            }
            // The clearance is converted with the same yscale / 1000 rule as the stub depths.
            double dblInterDepth = ptInterTmpSecond.DistanceTo(ptNearest);
            listInterDepth.Add(new CSoilInfo()
            {
                index = listInterDepth.Count + 1,
                type = sType1,
                stubInfo = strStubInfo,
                Diameter = strDiameter,
                depth = (dblInterDepth * dblYScale / 1000.0).ToString("f3", cultures),
                RoadName = GetRoadName(pLineOfUpper, mapInfoNew)
            });
            return true;
        }
        /// <summary>
        /// Returns the first MText whose insertion point is closer than 1 unit to pt, so list order
        /// decides between several nearby texts.
        /// </summary>
        private bool findNearMtext(Point3d pt, List<MText> mtexts, out MText sText)
        {
            sText = null;
            foreach (var v in mtexts)
            {
                if (pt.DistanceTo(v.Location) < 1)
                {
                    sText = v;
                    return true;
                }
            }
            return false;
        }
        private void dealEveryPipeLineDepth(int idxGrp, List<Polyline> listPlineRef, Polyline plineUpperPipe, ref List<CSoilInfoHaveDouble> listSoilInfo, ref double dblDepthAll)
        {
            // Samples the upper pipe at fixed distances along its length. For each sample it
            // measures the depth to the first reference segment spanning the sample's X, appends a
            // sample to listSoilInfo and adds the depth to dblDepthAll. Samples where no depth is
            // found are skipped.
            if (plineUpperPipe == null) return;
            // The step is the X scale divided by 10000. Example: xscale 1000 gives a step of 0.1,
            // so a pipe 10 units long is sampled at 0, 0.1, 0.2 and so on, for as long as the
            // remaining length stays non-negative.
            double dblX = Convert.ToDouble(xscale.Text) / 10000;
            double dblLength = plineUpperPipe.Length;
            bool blnLeftToRight = plineUpperPipe.StartPoint.X > plineUpperPipe.EndPoint.X;
            double dblYScale = Convert.ToDouble(yscale.Text);
            int i = 0;
            CultureInfo cultures = new CultureInfo("en-US");
            while (true)
            {
                double dblLeft = dblLength - i * dblX;
                if (dblLeft < 0) return;
                double directorAdd = i * dblX;
                // For a pipe drawn right to left the distance is taken from the far end, so the
                // samples still advance in increasing X.
                if (blnLeftToRight) directorAdd = dblLeft;
                Point3d ptCalc = plineUpperPipe.GetPointAtDist(directorAdd);
                // i is advanced before any continue below, so a skipped sample cannot stall the
                // loop. For the same reason the stored index is i - 1.
                i++;
                Point3dCollection iterCollection = new Point3dCollection();
                double depthNow = -1;
                foreach (var pDownerPipe in listPlineRef)
                {
                    int iLen = pDownerPipe.NumberOfVertices;
                    for (int j = 0; j < iLen - 1; j++)
                    {
                        LineSegment3d l3dOld = pDownerPipe.GetLineSegmentAt(j);
                        double stX = Math.Min(l3dOld.StartPoint.X, l3dOld.EndPoint.X);
                        double endX = Math.Max(l3dOld.StartPoint.X, l3dOld.EndPoint.X);
                        if (MathKit.Greaterthan_Or_Equal(ptCalc.X, stX) && MathKit.Lessthan_Or_Equal(ptCalc.X, endX))
                        {
                            XDBBoundLine pref = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(l3dOld.StartPoint, l3dOld.EndPoint);
                            XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptCalc, ptCalc + 10 * Vector3d.YAxis);
                            XDBXYZ delPoint = new XDBXYZ();
                            //求两线交点
                            bool blnHaveInters = CGeo.getInterPoint(pref, line, delPoint);
                            if (blnHaveInters)
                            {
                                Point3d ptInter = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(delPoint);
                                depthNow = ptCalc.DistanceTo(ptInter) * dblYScale / 1000.0;
                                // This break leaves only the segment loop. The check after the
                                // loop stops the search over the remaining reference polylines
                                // once a positive depth is set.
                                break;
                            }
                            else
                            {
                                // Without an intersection, MathKit's point-to-line distance is
                                // used instead, but only when it exceeds 0.01.
                                double dblDis = MathKit.GetDisFromPointToLine(l3dOld.StartPoint, l3dOld.EndPoint, ptCalc);
                                if (dblDis > 0.01)
                                {
                                    depthNow = dblDis * dblYScale / 1000.0;
                                    break;
                                }
                            }
                        }
                    }
                    if (depthNow > 0)
                    {
                        break;
                    }
                }
                // A sample with no depth adds nothing to the list or to the sum.
                if (depthNow < 0) continue;
                listSoilInfo.Add(new CSoilInfoHaveDouble()
                {
                    index = i - 1,
                    xinfo = ptCalc.X.ToString("f1", cultures),
                    depth = (depthNow).ToString("f3", cultures),
                    dblDepth = depthNow
                });
                dblDepthAll += depthNow;
            }
        }
        /// <summary>
        /// True when any polyline in the group starts at an X equal to l1's start X under
        /// MathKit.IsEqual; Y plays no part.
        /// </summary>
        public bool IsEqualStartPointInGroup(Polyline l1, List<Polyline> arrs)
        {
            foreach (var arr in arrs)
            {
                if (MathKit.IsEqual(arr.StartPoint.X, l1.StartPoint.X))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Moves every polyline out of listPlines into groups of polylines sharing a start X,
        /// leaving the caller's list empty. Each pass walks the list from the end and moves the
        /// items that match an existing group. If nothing matched in a pass, the item at index 0
        /// (the last one examined) opens a new group. The method recurses until the list is empty.
        /// </summary>
        public bool GroupAllPlineByDepth(ref List<Polyline> listPlines, ref List<List<Polyline>> m_groupedPlines)
        {
            bool bHasFind = false;
            Polyline pFind = null;
            // Walking backwards keeps Remove from shifting the indices that are still to be
            // visited.
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                pFind = listPlines[i];
                //遍历groud顺序组，按照startpoint对管线进行分组
                foreach (List<Polyline> group in m_groupedPlines)
                {
                    if (IsEqualStartPointInGroup(pFind, group))
                    {
                        group.Add(pFind);
                        listPlines.Remove(pFind);
                        bHasFind = true;
                        break;
                    }
                }
            }
            // pFind now holds the item at index 0, the last one checked.
            if (!bHasFind)
            {
                List<Polyline> tmpGroup = new List<Polyline>();
                tmpGroup.Add(pFind);
                m_groupedPlines.Add(tmpGroup);
                listPlines.Remove(pFind);
                if (listPlines.Count > 0)
                {
                    GroupAllPlineByDepth(ref listPlines, ref m_groupedPlines);
                }
            }
            if (listPlines.Count > 0)
            {
                GroupAllPlineByDepth(ref listPlines, ref m_groupedPlines);
            }


            return true;
        }


        /// <summary>
        /// 扫描干管信息(找线+插入点)
        /// </summary>
        private void GetInterPipeInfo_old()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            //获取圆的列表
            List<Ellipse> listElli = GetListEllipse();
            if (listElli == null) return;
            //获取线的列表，
            List<Line> listLines = GetListLines("规划审查_现况地面线", "Continuous", db);
            if (listLines == null) return;
            //获取文字的列表
            List<MText> listMText = GetMText("*");
            if (listMText == null) return;
            //循环所有圆 获取y最大的点和最小的点
            foreach (var ellipse in listElli)
            {
                Point3d ptMin;
                Point3d ptMax;
                Point3d pt1 = ellipse.Center + ellipse.MajorAxis;
                Point3d pt2 = ellipse.Center - ellipse.MajorAxis;
                if (pt1.Y > pt2.Y)
                {
                    ptMin = pt1;
                    ptMax = pt2;
                }
                else
                {
                    ptMin = pt2;
                    ptMax = pt1;
                }
                //找离点最近的文字，找到一个就行
                MText pMtextFind = null;
                double diameter = 2 * ellipse.MajorRadius;
                foreach (var line in listLines)
                {
                    //找线的另一端的点 读取点的文字
                    if (line.StartPoint.DistanceTo(ptMin) < 0.1)
                    {
                        if (findNearMtext(line.EndPoint, listMText, out pMtextFind)) break;
                    }
                    if (line.EndPoint.DistanceTo(ptMin) < 0.1)
                    {
                        if (findNearMtext(line.StartPoint, listMText, out pMtextFind)) break;
                    }
                    if (line.StartPoint.DistanceTo(ptMax) < 0.1)
                    {
                        if (findNearMtext(line.EndPoint, listMText, out pMtextFind)) break;
                    }
                    if (line.EndPoint.DistanceTo(ptMax) < 0.1)
                    {
                        if (findNearMtext(line.EndPoint, listMText, out pMtextFind)) break;
                    }
                }
            }
        }


        /// <summary>
        /// 扫描干管信息(找线+插入点)
        /// </summary>
        private void GetInterPipeInfo(CStubCalcInfo stubCalc, Dictionary<string, List<Polyline>> mapInfoNew)
        {
            List<BlockReference> listBlockInsert = CommonDeal.GetBlockList("规划审查_交叉管线_*");

            // Both shape collectors append to one list, which is ordered by section middle X so
            // that the rows in listInterDepth follow the profile from left to right.
            List<CInterEntityInfo> arrInterEntityInfo = new List<CInterEntityInfo>();
            //处理两种形状
            GetInterPipeInfo_Ellipse(stubCalc, ref arrInterEntityInfo);
            GetInterPipeInfo_Rect(stubCalc, ref arrInterEntityInfo);
            if (arrInterEntityInfo.Count == 0) return;
            //排序输出
            arrInterEntityInfo.Sort((t1, t2) => t1.ptMid.X.CompareTo(t2.ptMid.X));
            foreach (var optSet in arrInterEntityInfo)
            {
                calcInterInfo_new(optSet, mapInfoNew);
            }
        }

        private void GetInterPipeInfo_Ellipse(CStubCalcInfo stubCalc, ref List<CInterEntityInfo> arrInterEntityInfo)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            //获取圆的列表
            List<Ellipse> listElli = GetListEllipse();
            // Nothing is added when the ellipse selection fails.
            if (listElli == null) return;
            //先排序输出
            listElli.Sort((t1, t2) => t1.Center.X.CompareTo(t2.Center.X));
            //循环所有圆 获取y最大的点和最小的点
            foreach (var ellipse in listElli)
            {
                Point3d ptMin;
                Point3d ptMax;
                // The ends of the major axis serve as the section's top and bottom: ptMin takes
                // the end with the larger Y and becomes ptUpper, and ptMax takes the other. This
                // yields top and bottom only when the major axis is vertical.
                Point3d pt1 = ellipse.Center + ellipse.MajorAxis;
                Point3d pt2 = ellipse.Center - ellipse.MajorAxis;
                if (pt1.Y > pt2.Y)
                {
                    ptMin = pt1;
                    ptMax = pt2;
                }
                else
                {
                    ptMin = pt2;
                    ptMax = pt1;
                }
                // The pipe type is found by removing the prefix from the layer name and matching
                // two keywords, with the third type as default. A layer that splits into exactly
                // three parts on underscores uses its third part instead. Example: a layer A_B_C
                // gives C.
                string sPipeType = ellipse.Layer;
                sPipeType = sPipeType.Replace("规划审查_规划", "");
                if (sPipeType.Contains("雨水")) sPipeType = "雨水";
                else if (sPipeType.Contains("污水")) sPipeType = "污水";
                else sPipeType = "给水";
                string[] arSpit = { "_" };
                var ar2 = ellipse.Layer.Split(arSpit, StringSplitOptions.RemoveEmptyEntries);
                if (ar2.Length == 3)
                {
                    sPipeType = ar2[2];
                }
                // The stub comes from the centre X relative to the start X set in GetDepthInfo.
                string strStubInfo = stubCalc.GetNewStub(ellipse.Center.X - stubCalc.dStartX, "f0", "f1");
                Point3d ptMid = MathKit.GetMidPoint3d(pt1, pt2);
                CInterEntityInfo pInfo = new CInterEntityInfo();
                pInfo.IsEllipse = true;
                // The diameter is twice the major radius in drawing units; calcInterInfo_new
                // applies the scale.
                pInfo.dblDiameter = 2 * ellipse.MajorRadius;
                pInfo.ptMid = ellipse.Center;
                pInfo.sStub = strStubInfo;
                pInfo.sType = sPipeType;
                pInfo.ptUpper = ptMin;
                pInfo.ptLower = ptMax;
                arrInterEntityInfo.Add(pInfo);
            }
        }
        private void GetInterPipeInfo_Rect(CStubCalcInfo stubCalc, ref List<CInterEntityInfo> arrInterEntityInfo)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            //获取矩形的列表
            List<Polyline> listPlines = CommonDeal.GetPlines(true, "规划审查_交叉管线_*", "MODEL", "");
            // Polylines on the crossing-pipe layers; open ones are skipped below.
            if (listPlines == null) return;
            //先排序输出
            listPlines.Sort((t1, t2) => t1.StartPoint.X.CompareTo(t2.StartPoint.X));
            foreach (var plinePreview in listPlines)
            {
                if (!plinePreview.Closed) continue;
                //对角线求出答案
                Point3d ptStart = plinePreview.Bounds.Value.MinPoint;
                Point3d ptEnd = plinePreview.Bounds.Value.MaxPoint;
                Point3d ptMid = MathKit.GetMidPoint3d(ptEnd, ptStart);
                Point3d ptMin = new Point3d(ptMid.X, ptEnd.Y, 0);
                Point3d ptMax = new Point3d(ptMid.X, ptStart.Y, 0);
                string sPipeType = plinePreview.Layer;
                sPipeType = sPipeType.Replace("规划审查_规划", "");
                if (sPipeType.Contains("雨水")) sPipeType = "雨水";
                else if (sPipeType.Contains("污水")) sPipeType = "污水";
                else sPipeType = "给水";
                string[] arSpit = { "_" };
                var ar2 = plinePreview.Layer.Split(arSpit, StringSplitOptions.RemoveEmptyEntries);
                if (ar2.Length == 3)
                {
                    sPipeType = ar2[2];
                }
                string strStubInfo = stubCalc.GetNewStub(ptMid.X - stubCalc.dStartX, "f0", "f1");
                CInterEntityInfo pInfo = new CInterEntityInfo();
                pInfo.IsEllipse = false;
                pInfo.ptMid = ptMid;
                pInfo.dblWidth = ptEnd.X - ptStart.X;
                pInfo.dblHeight= ptEnd.Y - ptStart.Y;
                pInfo.sStub = strStubInfo;
                pInfo.sType = sPipeType;
                pInfo.ptUpper = ptMin;
                pInfo.ptLower = ptMax;
                arrInterEntityInfo.Add(pInfo);
            }
        }
        /// <summary>
        /// Groups the polylines by layer, then keys each group by the third underscore-separated
        /// part of its layer name. A layer that does not split into exactly three parts aborts with
        /// a message and false, leaving any entries already added in mapInfoNew. Layers must differ
        /// in their third part, since Dictionary.Add rejects a repeated key.
        /// </summary>
        private bool GroupRoads(List<Polyline> listPlines, ref Dictionary<string, List<Polyline>> mapInfoNew)
        {
            //按照图层划分即可 图层应该是唯一的
            Dictionary<string, List<Polyline>> pRoadMapInfo = new Dictionary<string, List<Polyline>>();
            foreach (var pLine in listPlines)
            {
                if (pRoadMapInfo.ContainsKey(pLine.Layer))
                {
                    pRoadMapInfo[pLine.Layer].Add(pLine);
                }
                else
                {
                    pRoadMapInfo.Add(pLine.Layer, new List<Polyline>());
                    pRoadMapInfo[pLine.Layer].Add(pLine);
                }
            }
            //图层需要特殊分割 规划审查_道路_XXXXX
            string[] arSpit = { "_" };
            foreach (var plineInfo in pRoadMapInfo)
            {
                var ar2 = plineInfo.Key.Split(arSpit, StringSplitOptions.RemoveEmptyEntries);
                if (ar2.Length != 3)
                {
                    document.Editor.WriteMessage("路段图层名称格式不正确，请重新选择！");
                    return false;
                }
                string sRoadName = ar2[2];
                mapInfoNew.Add(sRoadName, plineInfo.Value);
            }
            return true;
        }
        /// <summary>
        /// 局部读取信息(找线+读数值)
        /// </summary>
        private void GetDepthInfo()
        {
            // Selects the design pipe polylines in the pick window, resolves the reference
            // surfaces and the starting stub, then runs the per-road depth calculation and the
            // crossing-pipe measurement. It must run inside a transaction, because every entity is
            // opened with GetObject.
            Editor ed = document.Editor;
            string strLayerInfo = "规划审查_设计干管_*";
            string stryLine = "Continuous";
            TypedValue[] allPlineTypedValue =
{
              new TypedValue((int)DxfCode.Operator, "<and"),
              new TypedValue((int)DxfCode.Operator, "<and"),
              new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
              new TypedValue((int)DxfCode.LayerName, strLayerInfo),
              new TypedValue((int)DxfCode.Operator, "and>"),
              new TypedValue((int)DxfCode.Operator, "<or"),
              new TypedValue((int)DxfCode.LinetypeName, stryLine),
              new TypedValue((int)DxfCode.LinetypeName, "ByLayer"),
              new TypedValue((int)DxfCode.Operator, "or>"),
              new TypedValue((int)DxfCode.Operator, "and>"),
            };

            SelectionFilter filAllPLine = new SelectionFilter(allPlineTypedValue);

            PromptSelectionResult psAllPLineInOutput = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filAllPLine);
            // Without pipe polylines, a message is written and the grids stay untouched.
            if (psAllPLineInOutput.Status != PromptStatus.OK)
            {
                document.Editor.WriteMessage("通过图层【规划审查_设计干管_ *】未筛查到多段线！");
                return;
            }
            ObjectId[] allPlineId = psAllPLineInOutput.Value.GetObjectIds();
            CStubCalcInfo stubCalc = new CStubCalcInfo();
            List<Polyline> listPlines = new List<Polyline>();

            for (int i = 0; i < allPlineId.Length; i++)
            {
                Polyline pline = allPlineId[i].GetObject(OpenMode.ForRead) as Polyline;
                listPlines.Add(pline);
            }
            string strInfo = string.Format("规划审查_收集干管的数量为{0}个\n", listPlines.Count);
            document.Editor.WriteMessage(strInfo);
            // The first surface layer is preferred. When it has polylines, the second layer
            // becomes the fallback set. Otherwise the second layer becomes the main set and no
            // fallback is used.
            List<Polyline> listPlineRef = CommonDeal.GetPlines(true, "规划审查_设计路面线", "MODEL", "");
            List<Polyline> listPlineRef2 = new List<Polyline>();
            if (listPlineRef.Count == 0)
            {
                listPlineRef = CommonDeal.GetPlines(true, "规划审查_现况地面线", "MODEL", "");
            }
            else
            {
                listPlineRef2 = CommonDeal.GetPlines(true, "规划审查_现况地面线", "MODEL", "");
            }
            if (listPlineRef.Count == 0)
            {
                ed.WriteMessage("通过图层【规划审查_设计路面线or规划审查_现况地面线】未筛查到多段线！");
                return;
            }
            //找到最左边的起点
            foreach (var l1 in listPlines)
            {
                if (l1.StartPoint.X < stubCalc.dStartX) stubCalc.dStartX = l1.StartPoint.X;
                if (l1.EndPoint.X < stubCalc.dStartX) stubCalc.dStartX = l1.EndPoint.X;
            }

            //按照路段分组
            Dictionary<string, List<Polyline>> mapInfoNew = new Dictionary<string, List<Polyline>>();
            if (!GroupRoads(listPlines, ref mapInfoNew)) return;
            if (mapInfoNew.Count == 0) return;

            // The starting stub is "0+0" by default. If the grid already holds rows for the first
            // road (matched with Contains), the last of their stubs is used. A text on the pipe
            // layer containing + or - overrides both.
            string sLastName = "0+0";
            string sRoadNameTextInfo = mapInfoNew.First().Key;
            List<CSoilInfo> listTotal = listZhuanghaoInfo.ToList();
            //因为字母前缀问题
            List<CSoilInfo> listTotalSectoin = listTotal.FindAll(tt => tt.RoadName.Contains(sRoadNameTextInfo));
            if (listTotalSectoin.Count > 0)
            {
                sLastName = listTotalSectoin.Last().stubInfo;
            }
            //获取初始桩号信息（可编辑，双击会卡顿）
            List<DBText> listDBTexts = CommonDeal.GetTextCommonByWindow(strLayerInfo, "");

            if (listDBTexts.Count > 0)
            {
                if (listDBTexts.First().TextString.Contains("+") || listDBTexts.First().TextString.Contains("-"))
                    sLastName = listDBTexts.First().TextString;
            }
            // If the first LINE found on the pipe layer is vertical, its start X becomes the stub
            // origin.
            List<Line> listLines = CommonDeal.GetLineCommonByWindow(strLayerInfo, "");
            if (listLines.Count > 0)
            {
                double dblGlobalX = 0;
                if (getLineStartInfo(listLines.First(), ref dblGlobalX))
                {
                    stubCalc.dStartX = dblGlobalX;
                }
            }

            // InitStartStub has to follow every change to the origin and the stub name, since it
            // receives the final stub text together with the X scale.
            stubCalc.InitStartStub(sLastName, Convert.ToDouble(xscale.Text));

            // Later runs reuse the first run's direction instead of deciding it again.
            if (m_mapInfoPre.Count > 0)
            {
                stubCalc.m_blnAddMod = m_blnAddModTmp;
            }
            Dictionary<string, List<Polyline>> mapInfoTotal = new Dictionary<string, List<Polyline>>();
            //分路段计算信息
            foreach (var v1 in mapInfoNew)
            {
                string sLayerName = v1.Key;
                if (mapInfoTotal.ContainsKey(sLayerName))
                {
                    mapInfoTotal[sLayerName].AddRange(v1.Value);
                }
                else
                {
                    // A copy is stored before GetDepthInfo_Single runs, because grouping empties
                    // the road's list while GetRoadName later needs the full lists.
                    mapInfoTotal[sLayerName] = new List<Polyline>(v1.Value);
                }
                GetDepthInfo_Single(stubCalc, listPlineRef, listPlineRef2, v1.Value, sLayerName);
            }
            //输出交叉管线信息

            m_allLines = new List<Polyline>();
            // This has to be set before GetInterPipeInfo, which measures crossings against these
            // pipes.
            m_allLines.AddRange(listPlines);
            GetInterPipeInfo(stubCalc, mapInfoTotal);

            // Only the first run's groups are kept, and their presence is what marks later runs as
            // additions.
            if (m_mapInfoPre.Count == 0)
            {
                m_mapInfoPre = mapInfoNew;
            }
        }
        /// <summary>
        /// Succeeds only for a line whose start and end X are equal according to MathKit.IsSameX,
        /// returning that X.
        /// </summary>
        private bool getLineStartInfo(Line lineStub, ref double dblX)
        {
            XDBBoundLine pref = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(lineStub.StartPoint, lineStub.EndPoint);
            if(!MathKit.IsSameX(pref)) return false;
            dblX = pref.startPoint.x;
            return true;
        }
        /// <summary>
        /// 单种管线分割计算
        /// </summary>
        private void GetDepthInfo_Single(CStubCalcInfo stubCalc, List<Polyline> listPlineRef, List<Polyline> listPlineRef2, List<Polyline> listPlines, string strRoadInfo)
        {
            // Builds the stub rows, the depth samples and the three statistics rows for one road.
            // listPlines is consumed by grouping, and only the topmost pipe of each group is
            // measured.
            CCoutInfo findPre = null;
            //获取管线深度数据信息
            Editor ed = document.Editor;
            //过滤出每个组对应的最上面的管线
            List<List<Polyline>> allPlinesGroup = new List<List<Polyline>>();
            GroupAllPlineByDepth(ref listPlines, ref allPlinesGroup);

            if (allPlinesGroup.Count == 0) return;

            List<Polyline> listUpperPipes = new List<Polyline>();
            CCoutInfo oldInfo = null;
            CCoutInfo newInfo = null;
            double dblOldLength = -1;
            int i = 0;
            foreach (System.Collections.Generic.List<Autodesk.AutoCAD.DatabaseServices.Polyline> group1 in allPlinesGroup)
            {
                i++;
                // Each group contributes the pipe with the highest start Y, and i ends as the
                // number of groups.
                GetUpperPipe(group1, ref listUpperPipes);
            }
            List<CSoilInfoHaveDouble> listSoilInfo = new List<CSoilInfoHaveDouble>();
            double dblDepthAll = 0;
            // Sorting by start X lets LoopCalcByZhuangInfo see the pipes left to right, which its
            // direction check depends on.
            listUpperPipes.Sort((p1, p2) => p1.StartPoint.X.CompareTo(p2.StartPoint.X));
            LoopCalcByZhuangInfo(stubCalc, strRoadInfo, listUpperPipes, listPlineRef, listPlineRef2, ref listSoilInfo);

            foreach (var l1 in listUpperPipes)
            {
                double dblDepth = 0;
                // Sampled depths use only the first reference set, and dblDepth receives this
                // pipe's sum.
                dealEveryPipeLineDepth(i, listPlineRef, l1, ref listSoilInfo, ref dblDepth);
                dblDepthAll += dblDepth;
            }
            // With no samples, no statistics rows are written for this road.
            if (listSoilInfo.Count == 0)
            {
            }
            else
            {
                List<CCoutInfo> listTotal = listDumy.ToList();
                //查看同一车道是否有新的数据信息
                if (m_mapCounInfoLengthPre.Count > 0)
                {
                    findPre = listTotal.Find(s => s.fatherName.Equals(strRoadInfo) && s.name == "平均管线深度");
                    if (findPre != null)
                    {
                        if (m_mapCounInfoLengthPre.ContainsKey(findPre.index))
                        {
                            dblOldLength = m_mapCounInfoLengthPre[findPre.index];
                            oldInfo = listTotal.Find(s => s.index == findPre.index - 2);
                            newInfo = listTotal.Find(s => s.index == findPre.index - 1);
                        }
                    }
                }
                // After the ascending sort by depth, the first sample is the minimum and the last
                // the maximum.
                listSoilInfo.Sort((aa, bb) => aa.dblDepth.CompareTo(bb.dblDepth));

                CSoilInfoHaveDouble minData = listSoilInfo.First();
                minData.status = "我是最小覆土深度";
                CCoutInfo miniInfo = new CCoutInfo()
                {
                    index = listDumy.Count + 1,
                    name = "最小管线深度",
                    content = minData.depth,
                    fatherName = strRoadInfo
                };
                // With earlier rows, the earlier minimum row takes the smaller of both values and
                // no row is added. Otherwise dblOldLength is still -1 and the new row is appended.
                updateCCoutInfoMinMax(false, ref oldInfo, miniInfo, dblOldLength, dblDepthAll);
                if (dblOldLength < 0) listDumy.Add(miniInfo);

                CSoilInfoHaveDouble maxData = listSoilInfo.Last();
                maxData.status = "我是最大管线深度";
                miniInfo = new CCoutInfo()
                {
                    index = listDumy.Count + 1,
                    name = "最大管线深度",
                    content = maxData.depth,
                    fatherName = strRoadInfo
                };
                updateCCoutInfoMinMax(true, ref newInfo, miniInfo, dblOldLength, dblDepthAll);
                if (dblOldLength < 0) listDumy.Add(miniInfo);

                // A plain mean over this run's samples, counting vertex depths and sampled depths
                // together.
                double dblDepthAvilable = listSoilInfo.Sum(s => s.dblDepth) / listSoilInfo.Count;
                miniInfo = new CCoutInfo()
                {
                    index = listDumy.Count + 1,
                    name = "平均管线深度",
                    content = dblDepthAvilable.ToString("f3", cultures),
                    fatherName = strRoadInfo
                };
                // The earlier average is replaced by the mean of both runs, weighted by their
                // sample counts.
                updateCCoutInfo(ref findPre, miniInfo, dblOldLength, listSoilInfo.Count);
                if (dblOldLength < 0) listDumy.Add(miniInfo);
                else
                {
                    // listDumy is refilled from listTotal, which holds the same row objects that
                    // were just updated, so the grid shows the merged values.
                    listDumy.Clear();
                    listTotal.ForEach(p => listDumy.Add(p));
                }
                //index就用index代替吧
                if (m_mapCounInfoLengthPre.Count == 0)
                {
                    m_mapCounInfoLengthPre.Add(listDumy.Last().index, listSoilInfo.Count);
                }
                else
                {
                    findPre = listTotal.ToList().Find(s => s.fatherName.Equals(strRoadInfo));
                    if (findPre == null)
                    {
                        m_mapCounInfoLengthPre.Clear();
                        m_mapCounInfoLengthPre.Add(listDumy.Last().index, listSoilInfo.Count);
                    }
                }
            }
        }
        /// <summary>
        /// Writes into old the minimum of its content and newData's content, or the maximum when
        /// blnMax is set, both parsed as numbers. Does nothing without an earlier row. Example: old
        /// "1.200" and new "0.950" give "0.950" for the minimum.
        /// </summary>
        private void updateCCoutInfoMinMax(bool blnMax, ref CCoutInfo old, CCoutInfo newData, double dblOldLength, double dblNewLength)
        {
            if (old == null) return;
            double dblOldDepth = Convert.ToDouble(old.content);
            double dblNewDepth = Convert.ToDouble(newData.content);
            double dblVal = Math.Min(dblOldDepth, dblNewDepth);
            if (blnMax) dblVal = Math.Max(dblOldDepth, dblNewDepth);
            old.content = dblVal.ToString("f3", cultures);
        }
        /// <summary>
        /// Replaces old's content with the mean weighted by sample counts. Example: an earlier
        /// 1.500 over 40 samples and a new 2.000 over 10 give 1.5*40/50 + 2.0*10/50 = 1.600.
        /// </summary>
        private void updateCCoutInfo(ref CCoutInfo old, CCoutInfo newData, double dblOldLength, double dblNewLength)
        {
            if (old == null) return;
            double dblOldDepth = Convert.ToDouble(old.content);
            double dblNewDepth = Convert.ToDouble(newData.content);
            double dblDelOld = dblOldDepth * dblOldLength / (dblNewLength + dblOldLength);
            double dblDelNew = dblNewDepth * dblNewLength / (dblNewLength + dblOldLength);
            double dblVal = dblDelOld + dblDelNew;
            old.content = dblVal.ToString("f3", cultures);
        }

        /// <summary>
        /// Adds the polyline with the highest start Y. On ties the earlier one stays, and an empty
        /// group adds nothing.
        /// </summary>
        private void GetUpperPipe(List<Polyline> ids, ref List<Polyline> listUppers)
        {
            Polyline pWithMaxY = null;

            foreach (var l1 in ids)
            {
                if (pWithMaxY == null)
                {
                    pWithMaxY = l1;
                }
                else
                {
                    if (pWithMaxY.StartPoint.Y < l1.StartPoint.Y)
                    {
                        pWithMaxY = l1;
                    }
                }
            }
            if (pWithMaxY == null) return;
            listUppers.Add(pWithMaxY);
        }

        /// <summary>
        /// 求交点
        /// </summary>
        /// <param name="ptTextPos"></param>
        /// <param name="dblLength"></param>
        /// <returns></returns>
        private Point3d GetRealStubPosByInterLines(Point3d ptTextPos, double dblLength)
        {
            XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptTextPos, ptTextPos + dblLength * Vector3d.XAxis);
            XDBXYZ delPoint = new XDBXYZ();
            return ptTextPos;
        }
        #region CRUD操作
        /// <summary>
        /// Hides the window while CommonDeal.GetEntityByWindow lets the user pick the area in the
        /// drawing. If that fails, the window comes back and nothing is calculated.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            Autodesk.AutoCAD.ApplicationServices.Document doc = document;
            Database db = doc.Database;
            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }

            this.Show();
            document.Editor.WriteMessage("\n开始计算中...\n");

            Editor ed = document.Editor;
            // A first run stores the pick window. Later runs widen the plot area to the union of
            // the stored and new windows, transform it to display coordinates when the model view
            // is twisted or its target is away from the origin, and pass it to OutputBdbManager
            // with a scale of 0.5.
            if (m_mapInfoPre.Count == 0)
            {
                m_pLeftDownLast = new Point3d(CommonDeal.m_pLeftDown.X, CommonDeal.m_pLeftDown.Y, 0);
                m_ptRightUpLast = new Point3d(CommonDeal.m_ptRightUp.X, CommonDeal.m_ptRightUp.Y, 0);
            }
            else
            {
                Point3d ptStart = new Point3d(Math.Min(CommonDeal.m_pLeftDown.X, m_pLeftDownLast.X), Math.Min(CommonDeal.m_pLeftDown.Y, m_pLeftDownLast.Y), 0);
                Point3d ptEnd = new Point3d(Math.Max(CommonDeal.m_ptRightUp.X, m_ptRightUpLast.X), Math.Max(CommonDeal.m_ptRightUp.Y, m_ptRightUpLast.Y), 0);
                if (LayoutManager.Current.CurrentLayout.Contains("Model"))
                {
                    ViewTableRecord view = ed.GetCurrentView();
                    Matrix3d wcsToDcs = CommonDeal.WCS2DCS(view);
                    if (view.ViewTwist > 0.001 || view.Target.DistanceTo(Point3d.Origin) > 0.1)
                    {
                        TransModelSpacePoint.IsNeedTrans = true;
                        TransModelSpacePoint.mtModel = wcsToDcs;
                        ptStart = ptStart.TransformBy(TransModelSpacePoint.mtModel);
                        ptEnd = ptEnd.TransformBy(TransModelSpacePoint.mtModel);
                    }
                }
                Scale3d scale = new Scale3d(0.5);
                OutputBdbManager.SetPlotInfo(ptStart, ptEnd, scale);
            }

            // The GetObject calls inside GetDepthInfo need this transaction. An exception is
            // reported on the command line, and the transaction is still committed, so rows added
            // before the exception stay in the grids.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                try
                {
                    //读取信息
                    GetDepthInfo(); //干管自设变量
                }
                catch (System.Exception ex)
                {
                    document.Editor.WriteMessage("\n捕捉到异常：");
                    document.Editor.WriteMessage(ex.Message);
                }
                trans.Commit();
            }
            document.Editor.WriteMessage("\n计算完毕...\n");
            //修改显示
            Color color = Color.FromRgb(0, 255, 0);
            // A label turns green only when its collection holds rows; the others keep their
            // current text.
            if (listZhuanghaoInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color);
            }
            if (listInterDepth.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color);
            }
            if (listDumy.Count > 0)
            {
                status3.Text = "统计成功";
                status3.Foreground = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Export requires a project name and a selected plot style. The file name is the project
        /// name plus a fixed suffix, and the suffix is also passed on its own.
        /// </summary>
        private void Button_Output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            string sName1 = "_纵断.bdb";
            OutputBdbManager.exportbdbByType(BdbProfessionType.e_Pipe_V, false, sProjectName + sName1, sName1, CommonDeal.m_StyleSheet);
        }
        private void Button_Reset(object sender, RoutedEventArgs e)
        {
            // Wipes all grid rows and both run maps, so the next calculation starts fresh.
            ClearData();
        }
        #endregion

        /// <summary>
        /// One crossing section. ptUpper is its top point and ptLower its bottom point, and ptMid
        /// orders the sections. Ellipses fill dblDiameter while rectangles fill dblWidth and
        /// dblHeight, all in drawing units.
        /// </summary>
        private class CInterEntityInfo
        {
            public bool IsEllipse { get; set; } = true;
            public double dblDiameter { get; set; } = 0;
            public double dblWidth { get; set; } = 0;
            public double dblHeight { get; set; } = 0;
            public Point3d ptMid { get; set; }
            public Point3d ptUpper { get; set; }
            public Point3d ptLower { get; set; }
            public string sType { get; set; }
            public string sStub { get; set; }
        }

        public void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }

}
