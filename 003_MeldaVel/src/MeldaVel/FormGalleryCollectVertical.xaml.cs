/*
 * Reads a pipe-gallery longitudinal section from the active AutoCAD drawing and fills three bound
 * tables: cover depth at each stub text, depth of each crossing pipe, and cover statistics.
 * Button_Click has the user pick a window, opens one transaction, collects the stub texts sorted
 * by X and the gallery top and bottom polylines, then runs GetDepthInfo and GetInterPipeInfo.
 * GetDepthInfo samples each top polyline against the design road line, computes the statistics and
 * calls CallZhuangInfo for the per-stub rows. GetInterPipeInfo turns each crossing ellipse into
 * one row through calcInterInfo_new. The tables are static ObservableCollections shared with
 * Button_Output, which checks them and exports.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.BoundaryRepresentation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using AutoCAD;
using GeolibAdapter;
using System.Collections.ObjectModel;
using CurveModelHelperTrans;
using System.Linq;
using MeldaVel.interactive.input;

namespace MeldaVel
{
    /// <summary>
    /// FormGalleryCollectVertical.xaml 的交互逻辑
    /// </summary>
    public partial class FormGalleryCollectVertical : Window
    {
        public static ObservableCollection<CFactoryInfo> listPipesInSection = new ObservableCollection<CFactoryInfo>();

        /// <summary>
        /// One row per 0.1-unit sample along the gallery top lines, with the sample's X and its
        /// depth text; GetDepthInfo takes the minimum and maximum cover from it. Only GetDepthInfo
        /// clears it, not ClearData.
        /// </summary>
        public static ObservableCollection<CSoilInfo> m_listSoilInfo = new ObservableCollection<CSoilInfo> ();
        /// <summary>
        /// Per-stub cover rows built by CallZhuangInfo; bound to GridGallery in the constructor and
        /// required non-empty by IsHaveNullDatas.
        /// </summary>
        public static ObservableCollection<CSoilInfo> listZhuanghaoInfo = new ObservableCollection<CSoilInfo>();
        /// <summary>
        /// Crossing-pipe rows (type, interpolated stub, diameter, depth) filled by
        /// calcInterInfo_new or calcInterInfo; bound to Grid2.
        /// </summary>
        public static ObservableCollection<CSoilInfo> listInterDepth = new ObservableCollection<CSoilInfo>();
        /// <summary>
        /// Exactly three rows after a full GetDepthInfo run: minimum, maximum and average cover;
        /// bound to GridGallery3.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listCoutInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Taken from the projectName box on both Calculate and Export; Button_Output builds the
        /// export file name from it.
        /// </summary>
        public static string sProjectName;

        /// <summary>
        /// Empties the three tables that IsHaveNullDatas checks; m_listSoilInfo and the static
        /// state of other instances stay as they are.
        /// </summary>
        private void ClearData()
        {
            listZhuanghaoInfo.Clear();
            listInterDepth.Clear();
            listCoutInfo.Clear();
        }

        /// <summary>
        /// Returns true and shows a warning when any one of the three tables is empty, which makes
        /// Button_Output stop before exporting.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listZhuanghaoInfo.Count == 0 || listInterDepth.Count == 0 || listCoutInfo.Count == 0)
            {
                MessageBox.Show("【管廊覆土】、【交叉管线埋深】、【统计数据】这三个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fixed en-US culture so numbers are written with '.' as the decimal separator;
        /// GetDepthInfo parses the depth strings back with the same culture, so the round trip
        /// matches.
        /// </summary>
        private System.Globalization.CultureInfo cultures = new System.Globalization.CultureInfo("en-US");
        /// <summary>
        /// Gallery top and bottom polylines from the last Calculate run; Button_Click requires both
        /// lists to have the same count, and calcInterInfo_new and calcInterInfo read them later.
        /// </summary>
        private List<Polyline> m_allLines_Upper = null;
        private List<Polyline> m_allLines_Lower = null;
        /// <summary>
        /// Stub texts of the form "number+number", sorted by X ascending in Button_Click; the
        /// bracket search in calcInterInfo_new depends on that order.
        /// </summary>
        private List<DBText> listTextStub = new List<DBText>();

        /// <summary>
        /// Resets the project name and the three tables, binds each grid to its static collection,
        /// fills the plot-style list and hooks the Esc and resize handlers.
        /// </summary>
        public FormGalleryCollectVertical()
        {
            InitializeComponent();
            projectName.Text = "";
            ClearData();
            GridGallery.DataContext = listZhuanghaoInfo;
            Grid2.DataContext = listInterDepth;
            GridGallery3.DataContext = listCoutInfo;

            // The plot style table names come from the COM document's active layout, so the combo
            // lists what the current drawing offers.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AcadDocument _docCom = (AcadDocument)doc.GetAcadDocument();
            string[] styleTableNames = _docCom.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = styleTableNames;
            // Only a default text; Button_Output reads SelectedItem, not Text, when it picks the
            // style sheet.
            ComboStyleSheet.Text = "monochrome.ctb";
            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += MainWindow_Resize;
        }

        /// <summary>
        /// Keeps the three stack panels as wide as the window on each size change.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;

            // While maximized the panels get a fixed width of 1940 instead of the window's Width.
            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                stack1.Width = 1940.0;
                stack2.Width = 1940.0;
                stack3.Width = 1940.0;
            }
        }

        /// <summary>
        /// On close, sends a cancel to the AutoCAD command line so that no command started from
        /// this window stays active.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Document m_curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            m_curDoc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Esc closes the window, which raises Window_Closed and its command-line cancel.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            bool isEsc = (e.Key == Key.Escape);
            if (isEsc)
            {
                if (null != this)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Selects LWPOLYLINEs whose layer matches sPLineLayer and whose linetype is sPLineLinetype
        /// or ByLayer; the nested &lt;and/&lt;or groups give (type AND layer) AND (linetype OR
        /// ByLayer). Both strings accept selection wildcards, so "*" matches any linetype.
        /// </summary>
        private List<Polyline> GetListPlines(string sPLineLayer, string sPLineLinetype)
        {
            Document m_curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = m_curDoc.Editor;

            TypedValue[] filList = new TypedValue[]
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"<and"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"<and"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"and>"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"<or"),
                new TypedValue((int)DxfCode.LinetypeName, sPLineLinetype),
                new TypedValue((int)DxfCode.LinetypeName, "ByLayer"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"or>"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"and>")
            };
            SelectionFilter filter = new SelectionFilter(filList);
            // Uses the window corners kept in CommonDeal, so it is only called after
            // CommonDeal.GetEntityByWindow has succeeded; only objects entirely inside the window
            // are picked.
            PromptSelectionResult psr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            // Returns null rather than an empty list when the selection fails, for example when
            // nothing matches; Button_Click treats null as a failure.
            if (psr.Status != PromptStatus.OK)
            {
                return null;
            }

            ObjectId[] idArray = psr.Value.GetObjectIds();

            List<Polyline> polyLines = new List<Polyline>();
            for (int i = 0; i < idArray.Length; i++)
            {
                // GetObject opens through the top transaction, so this must run inside
                // Button_Click's transaction; the cast holds because the filter only admits
                // LWPOLYLINE.
                Polyline polyLine = (Polyline)idArray[i].GetObject(OpenMode.ForRead);
                polyLines.Add(polyLine);
            }

            return polyLines;
        }

        /// <summary>
        /// Walks plineUpper in 0.1-unit steps and, for each sample, measures the vertical distance
        /// down or up to plineRef at the same X, scaled by the Y scale. Each sample adds one row to
        /// m_listSoilInfo, and samples with a true intersection also add their value to
        /// listDoubleDepth for the average.
        /// </summary>
        private void GetSinglePline_DepthInfo(Polyline plineUpper, Polyline plineRef, ref List<double> listDoubleDepth)
        {
            // 找到plineRef上离散的点的x坐标位置
            //  找到 x = plineUpper 的线段 然后两条线求交
            int iNumberVertex = plineRef.NumberOfVertices;
            // Sample count follows from the length: for a length of 0.25 the distances 0, 0.1 and
            // 0.2 are used, and at j = 3 the remainder is -0.05, which stops the loop, giving 3
            // samples.
            double dblDisStep = 0.1;        // 离散步长

            double dblLength = plineUpper.Length;

            // Drawing distances are divided by this value; for example, 2.5 units with yscale 10
            // gives 0.25. Text that is not a number throws here.
            double dblScale = System.Convert.ToDouble(yscale.Text);

            // No end condition in the header: the loop ends only through the negative-remainder
            // check below.
            for (int j = 0; ; j++)
            {
                double dblLengthRemain = dblLength - j * dblDisStep;

                if (dblLengthRemain < 0)
                {
                    break;
                }

                // 取规划管廊顶线的离散点
                Point3d ptNow = plineUpper.GetPointAtDist(j * dblDisStep);

                Point3dCollection pts = new Point3dCollection();
                // Stays 1 when no segment of plineRef covers this X, so that sample is stored with
                // depth "1.000".
                double distance = 1;

                // Segments are tested in vertex order and accepted when the sample X lies between
                // the segment's start X and end X with a 0.01 tolerance; the comparison puts start
                // X on the low side, so the vertex direction of plineRef matters.
                for (int i = 0; i < iNumberVertex - 1; i++)
                {
                    LineSegment3d line3d = plineRef.GetLineSegmentAt(i);
                    if (MathKit.Greaterthan_Or_Equal(ptNow.X, line3d.StartPoint.X, 0.01) && MathKit.Lessthan_Or_Equal(ptNow.X, line3d.EndPoint.X, 0.01))
                    {
                        XDBBoundLine boundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(line3d.StartPoint, line3d.EndPoint);
                        // A vertical probe 10 units up along Y from the sample; its intersection
                        // with the segment is the point directly above or below the sample.
                        XDBBoundLine ptNewLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptNow, ptNow + 10.0 * Vector3d.YAxis);
                        XDBXYZ ptNow1 = new XDBXYZ();
                        bool bInter = CGeo.getInterPoint(boundLine, ptNewLine, ptNow1);
                        if (bInter == true)
                        {
                            Point3d pt = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(ptNow1);
                            // The intersection distance over the scale: a point 3.2 units away
                            // with yscale 10 stores 0.32.
                            distance = ptNow.DistanceTo(pt) / dblScale;

                            // Only this branch feeds listDoubleDepth, so the average in
                            // GetDepthInfo counts intersected samples only, while min and max in
                            // GetDepthInfo also include fallback and default values.
                            listDoubleDepth.Add(distance);

                            break;
                        }
                        else
                        {
                            // 当x在两点之间 但是不相交的时候 转化为求点到直线的距离
                            double valu1 = MathKit.GetDisFromPointToLine(line3d.StartPoint, line3d.EndPoint, ptNow);
                            // The point-to-line distance is used only above 0.01; a smaller value
                            // moves on to the next segment. This value goes into the row but not
                            // into listDoubleDepth.
                            if (valu1 > 0.01)
                            {
                                distance = valu1 / dblScale;
                                break;
                            }
                        }
                    }
                }

                // 加入列表
                m_listSoilInfo.Add(new CSoilInfo { index = j, xinfo = ptNow.X.ToString("f1", cultures), depth = distance.ToString("f3", cultures) });
            }
        }

        /// <summary>
        /// Rebuilds the sample rows and the statistics from the given gallery top lines, then
        /// rebuilds the per-stub rows through CallZhuangInfo.
        /// </summary>
        private void GetDepthInfo(List<Polyline> allLines)
        {
            m_listSoilInfo.Clear();
            listCoutInfo.Clear();

            // 根据平面交点 x坐标位置，找到originline的深度
            List<Polyline> originLine = CommonDeal.GetPlines(true, "规划审查_设计路面线", LayoutManager.Current.CurrentLayout, "");
            // The reference line is the design road line; when none is found the method returns
            // before CallZhuangInfo, so listZhuanghaoInfo keeps what it held and listCoutInfo
            // stays empty.
            if (originLine == null)
            {
                return;
            }

            // Only the first road polyline is used as the reference; an empty list makes First
            // throw, which Button_Click's catch reports.
            Polyline firstLine = originLine.First();
            int iNumberVertex = firstLine.NumberOfVertices;

            // 管廊覆土信息
            List<double> listDoubleDepth = new List<double>();

            // Samples from every top polyline go into the same m_listSoilInfo, so the statistics
            // cover all gallery segments together.
            foreach (Polyline line in allLines)
            {
                GetSinglePline_DepthInfo(line, firstLine, ref listDoubleDepth);
            }

            // 取深度最小值及其所在的id
            double vmin = m_listSoilInfo.Min(t => System.Convert.ToDouble(t.depth, cultures));
            // The minimum is taken from the depth strings rounded to 3 decimals, and the first row
            // equal to it is used; Min throws on an empty m_listSoilInfo.
            CSoilInfo hehe = m_listSoilInfo.Where(x => System.Convert.ToDouble(x.depth, cultures) == vmin).FirstOrDefault();
            listCoutInfo.Add(new CCoutInfo { index = 1, name = "最小覆土深度", content = hehe.depth});

            // 取最大值
            double vmax = m_listSoilInfo.Max(t => System.Convert.ToDouble(t.depth, cultures));
            // Same as the minimum: the first row whose rounded depth equals the maximum supplies
            // the text.
            CSoilInfo hehe2 = m_listSoilInfo.Where(x => System.Convert.ToDouble(x.depth, cultures) == vmax).FirstOrDefault();
            listCoutInfo.Add(new CCoutInfo { index = 2, name = "最大覆土深度", content = hehe2.depth });

            // 取平均值
            double dblVal = 0.0;
            // Sum for the mean of listDoubleDepth; with no intersected samples the division gives
            // 0/0, which formats as NaN.
            foreach (double val in listDoubleDepth)
            {
                dblVal += val;
            }
            listCoutInfo.Add(new CCoutInfo { index = 3, name = "平均覆土深度", content = (dblVal / listDoubleDepth.Count).ToString("f3", cultures) });

            // 桩号
            CallZhuangInfo(allLines, firstLine);
        }

        /// <summary>
        /// 求单个桩号的
        /// </summary>
        private double CallZhuangDepth(Point3d ptNow, Polyline plineRef)
        {
            // Same segment search and vertical probe as GetSinglePline_DepthInfo for one point,
            // but without the point-to-line fallback; it returns at the first intersection.
            int iNumberVertex = plineRef.NumberOfVertices;
            double dblScale = System.Convert.ToDouble(yscale.Text);

            double distance = 1;
 
            for (int i = 0; i < iNumberVertex - 1; i++)
            {
                LineSegment3d line3d = plineRef.GetLineSegmentAt(i);
                if (MathKit.Greaterthan_Or_Equal(ptNow.X, line3d.StartPoint.X, 0.01) && MathKit.Lessthan_Or_Equal(ptNow.X, line3d.EndPoint.X, 0.01))
                {
                    XDBBoundLine boundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(line3d.StartPoint, line3d.EndPoint);
                    XDBBoundLine ptNewLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptNow, ptNow + 10.0 * Vector3d.YAxis);
                    XDBXYZ ptNow1 = new XDBXYZ();
                    bool bInter = CGeo.getInterPoint(boundLine, ptNewLine, ptNow1);
                    if (bInter == true)
                    {
                        Point3d pt = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(ptNow1);
                        distance = ptNow.DistanceTo(pt) / dblScale;
                        return distance;
                    }
                }
            }

            // No covering segment or no intersection gives -1, which CallZhuangInfo writes as
            // "-1.000".
            return -1;
        }

        /// <summary>
        /// For each stub text in X order, finds the point on the gallery top lines below or above
        /// it and measures that point's cover against plineRef.
        /// </summary>
        private void CallZhuangInfo(List<Polyline> allLines, Polyline plineRef)
        {
            listZhuanghaoInfo.Clear();

            foreach (DBText text in listTextStub)
            {
                Point3d ptNow = text.Position;

                // 取下面的交点
                Point3d ptInter;
                ptInter = new Point3d();
                // Stubs with no point found on allLines are skipped and give no row.
                if (!CommonDeal.GetInterByXLine(ptNow, allLines, ref ptInter))
                {
                    continue;
                }

                // The row index is Count + 1, so the numbering stays continuous when stubs are
                // skipped.
                double valueDepth = CallZhuangDepth(ptInter, plineRef);

                // 覆土入列表
                listZhuanghaoInfo.Add(new CSoilInfo { index = listZhuanghaoInfo.Count + 1, stubInfo = text.TextString, depth = valueDepth.ToString("f3", cultures) });
            }
        }

        /// <summary>
        /// Collects TEXT entities on layers matching sText inside the picked window whose string
        /// splits at '+' into exactly two numbers, dropping texts that sit within 0.1 of one
        /// already kept.
        /// </summary>
        public List<DBText> GetText(string sText)
        {
            List<DBText> foundList = new List<DBText>();

            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = curDoc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] filList = new TypedValue[2]
            {
                            new TypedValue((int)DxfCode.Start,"TEXT"),
                            new TypedValue((int)DxfCode.LayerName, sText)
            };

            SelectionFilter filter = new SelectionFilter(filList);

            PromptSelectionResult psr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);
            if (psr.Status == PromptStatus.OK)
            {
                // 文本是否规范
                ObjectId[] allTextIds = psr.Value.GetObjectIds();
 
                string[] strSplitChar = new string[] { "+" };
                for (int i = 0; i < allTextIds.Length; i++)
                {
                    DBObject dbObj = allTextIds[i].GetObject(OpenMode.ForRead, false);
                    if (dbObj == null)
                    {
                        continue;
                    }

                    DBText thisText = (DBText)dbObj;
                    if (thisText.TextString.Contains("+") == true)
                    {
                        string[] lists = thisText.TextString.Split(strSplitChar, StringSplitOptions.RemoveEmptyEntries);
                        if (lists.Length == 2)
                        {
                            try
                            {
                                double inumber1 = System.Convert.ToDouble(lists[0]);
                                double inumber2 = System.Convert.ToDouble(lists[1]);

                                // 查重
                                DBText dp = foundList.Find(delegate (DBText tt) { return tt.Position.DistanceTo(thisText.Position) < 0.1; });
                                // Duplicate check by position: the first text at a location wins,
                                // in selection order.
                                if (dp == null) foundList.Add(thisText);
                            }
                            catch (Exception)
                            { }
                        }
                    }
                }
            }

            return foundList;
        }

        /// <summary>
        /// Same selection pattern as GetListPlines but for LINE entities, again null on a failed
        /// selection.
        /// </summary>
        private List<Autodesk.AutoCAD.DatabaseServices.Line> GetListLines(string sPLineLayer, string sPLineLinetype, Database db)
        {
            Document m_curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = m_curDoc.Editor;

            TypedValue[] filList = new TypedValue[]
            {
               new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"<and"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"<and"),
                new TypedValue((int)DxfCode.Start, "LINE"),
                new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"and>"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"<or"),
                new TypedValue((int)DxfCode.LinetypeName, sPLineLinetype),
                new TypedValue((int)DxfCode.LinetypeName, "ByLayer"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"or>"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Operator,"and>")
            };
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult psr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            if (psr.Status != PromptStatus.OK)
            {
                return null;
            }

            ObjectId[] idArray = psr.Value.GetObjectIds();

            List<Autodesk.AutoCAD.DatabaseServices.Line> polyLines = new List<Autodesk.AutoCAD.DatabaseServices.Line>();
            for (int i = 0; i < idArray.Length; i++)
            {
                Autodesk.AutoCAD.DatabaseServices.Line polyLine = (Autodesk.AutoCAD.DatabaseServices.Line)idArray[i].GetObject(OpenMode.ForRead);
                polyLines.Add(polyLine);
            }

            return polyLines;
        }


        /// <summary>
        /// Collects MTEXT on layers matching sText inside the window, keeping only those whose raw
        /// Contents contain '+'; unlike GetText, nothing is parsed.
        /// </summary>
        public List<MText> GetMText(string sText)
        {
            List<MText> foundList = new List<MText>();

            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = curDoc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] filList = new TypedValue[2]
            {
                            new TypedValue((int)DxfCode.Start,"MTEXT"),
                            new TypedValue((int)DxfCode.LayerName, sText)
            };

            SelectionFilter filter = new SelectionFilter(filList);

            PromptSelectionResult psr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);
            if (psr.Status == PromptStatus.OK)
            {
                // 文本是否规范
                ObjectId[] allTextIds = psr.Value.GetObjectIds();

                for (int i = 0; i < allTextIds.Length; i++)
                {
                    DBObject dbObj = allTextIds[i].GetObject(OpenMode.ForRead, false);
                    if (dbObj == null)
                    {
                        continue;
                    }

                    MText thisText = (MText)dbObj;
                    if (thisText.Contents.Contains("+") == true)
                    {
                        foundList.Add(thisText);
                    }
                }
            }

            return foundList;
        }

        /// <summary>
        /// Selects ellipses in the window on any layer whose name contains 管, the wildcard matching
        /// text on both sides.
        /// </summary>
        private List<Autodesk.AutoCAD.DatabaseServices.Ellipse> GetListEllipse()
        {
            Document m_curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = m_curDoc.Editor;

            TypedValue[] filList = new TypedValue[]
            {
                // only ellipse can choose
                new TypedValue((int)DxfCode.Start, "ELLIPSE"),
                new TypedValue((int)DxfCode.LayerName, "*管*")
            };
            SelectionFilter filter = new SelectionFilter(filList);
            PromptSelectionResult psr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            if (psr.Status != PromptStatus.OK)
            {
                return null;
            }

            ObjectId[] idArray = psr.Value.GetObjectIds();

            List<Autodesk.AutoCAD.DatabaseServices.Ellipse> polyLines = new List<Autodesk.AutoCAD.DatabaseServices.Ellipse>();
            for (int i = 0; i < idArray.Length; i++)
            {
                Autodesk.AutoCAD.DatabaseServices.Ellipse polyLine = (Autodesk.AutoCAD.DatabaseServices.Ellipse)idArray[i].GetObject(OpenMode.ForRead);
                polyLines.Add(polyLine);
            }

            return polyLines;
        }

        /// <summary>
        /// Builds one crossing row for the pipe drawn between ptUpper and ptLower: interpolates its
        /// stub value from the neighbouring stub texts and measures the vertical distance from the
        /// pipe to the gallery. Returns false when a needed gallery point is not found.
        /// </summary>
        private bool calcInterInfo_new(string sType, double dblDiameter, Point3d ptUpper, Point3d ptLower)
        {
            Point3d ptInter;
            ptInter = new Point3d();
            // First finds the point on the gallery top lines at ptUpper's X; without it no row is
            // written.
            if (!CommonDeal.GetInterByXLine(ptUpper, m_allLines_Upper, ref ptInter))
                return false;

            List<Polyline> allLines = null;
            Point3d ptNow = ptUpper;
            // If that top-line point lies above the pipe's upper end, the distance is taken from
            // ptUpper to the bottom lines; otherwise from ptLower to the top lines.
            if (ptInter.Y > ptUpper.Y)
            {
                allLines = m_allLines_Lower;
            }
            else
            {
                allLines = m_allLines_Upper;
                ptNow = ptLower;
            }

            double dblScale = System.Convert.ToDouble(yscale.Text);

            // The diameter is multiplied by the Y scale, while the depth below is divided by it.
            dblDiameter *= dblScale;

            //////////////////////////////////////////////////////////////

            string listurl = "";           // 桩号

            // 查找最近的文本
            int ifindValuePos_Stub = 0;

            // Finds the first stub whose X exceeds ptUpper.X; listTextStub must be sorted by X for
            // this to be the right neighbour.
            for (ifindValuePos_Stub = 0; ifindValuePos_Stub < listTextStub.Count; ifindValuePos_Stub++)
            {
                if (ptUpper.X < listTextStub[ifindValuePos_Stub].Position.X)
                {
                    break;
                }
            }

            // A stub value is produced only when the point lies strictly between two stubs; left
            // of the first or right of the last leaves listurl empty.
            if (ifindValuePos_Stub >= 1 && ifindValuePos_Stub < listTextStub.Count)
            {
                // 找到了
                string numStart1 = "";
                string subString1 = listTextStub[ifindValuePos_Stub - 1].TextString;
                Point3d pt1 = listTextStub[ifindValuePos_Stub - 1].Position;
                pt1 = new Point3d(pt1.X, 0, 0);

                Point3d ptTemp = new Point3d(ptNow.X, 0, 0);         // 待插值的点

                Point3d pt2 = listTextStub[ifindValuePos_Stub].Position;
                pt2 = new Point3d(pt2.X, 0, 0);

                // The prefix before '+' comes from the left stub only; the right stub keeps just
                // its part after '+'.
                int ivlaue1 = subString1.IndexOf("+");
                if (ivlaue1 > 0)
                {
                    numStart1 = subString1.Substring(0, ivlaue1);
                    subString1 = subString1.Substring(ivlaue1 + 1);
                }

                string subString2 = listTextStub[ifindValuePos_Stub].TextString;
                ivlaue1 = subString2.IndexOf("+");
                if (ivlaue1 > 0)
                {
                    subString2 = subString2.Substring(ivlaue1 + 1);
                }

                // A part after '+' that is not a number throws here and ends the whole
                // GetInterPipeInfo pass in Button_Click's catch.
                double dValue1 = System.Convert.ToDouble(subString1);
                double dValue2 = System.Convert.ToDouble(subString2);

                // Linear interpolation along X by distance weights: stubs "1+200" at X=100 and
                // "1+220" at X=120 with the point at X=105 give (5*220 + 15*200) / 20 = 205, so
                // the result is "1+205".
                double dblPercentageMm = (ptTemp.DistanceTo(pt1) * dValue2 + ptTemp.DistanceTo(pt2) * dValue1) / (ptTemp.DistanceTo(pt1) + ptTemp.DistanceTo(pt2));

                listurl = (dblPercentageMm).ToString("f0", cultures);

                // 拼结果
                listurl = string.Format("{0}+{1}", numStart1, listurl);
            }

            //////////////////////////////////////////////////////////////

            // 求与下面或者上面的交点
            Point3d ptInter2;
            ptInter2 = new Point3d();
            // Second lookup on the chosen set of lines from ptNow; its distance to ptNow, divided
            // by the scale, becomes the row's depth, formatted with one decimal.
            if (!CommonDeal.GetInterByXLine(ptNow, allLines, ref ptInter2))
            {
                return false;
            }

            // 交线距离+地面线距离
            double dblDis = ptInter2.DistanceTo(ptNow);

            // 入列表 交叉管线类型
            listInterDepth.Add(new CSoilInfo { index = listInterDepth.Count + 1, type = sType, stubInfo = listurl, Diameter = dblDiameter.ToString("f1", cultures), depth = (dblDis / dblScale).ToString("f1", cultures) });
            return true;
        }

        /// <summary>
        /// Older variant that measures from ptTextPos straight to one gallery top line, chosen by
        /// iFlag, and labels the row with the MText contents and a fixed type.
        /// </summary>
        private bool calcInterInfo(double dblDiameter, Point3d ptTextPos, MText sText, int iFlag)
        {
            System.Globalization.CultureInfo format = new System.Globalization.CultureInfo("en-US");

            // 查找离空间文本最近的下面的线
            Polyline allLines = null;
            // iFlag 0 keeps the top line with the highest start Y; any other value keeps the
            // lowest one.
            if (iFlag == 0)
            {
                foreach (Polyline line in m_allLines_Upper)
                {
                    if (allLines == null)
                    {
                        allLines = line;
                    }
                    else
                    {
                        if (allLines.StartPoint.Y < line.StartPoint.Y)
                        {
                            allLines = line;
                        }
                    }
                }
            }
            else
            {
                // Both branches scan m_allLines_Upper; with an empty list allLines stays null and
                // NumberOfVertices below throws.
                foreach (Polyline line in m_allLines_Upper)
                {
                    if (allLines == null)
                    {
                        allLines = line;
                    }
                    else
                    {
                        if (allLines.StartPoint.Y > line.StartPoint.Y)
                        {
                            allLines = line;
                        }
                    }
                }
            }

            // 求交点
            double dblScale = System.Convert.ToDouble(yscale.Text);

            // 求与下面或者上面的交点
            // 找到X位置处，线的信息
            int iNumberVertex = allLines.NumberOfVertices;

            // Same X-range segment test and vertical probe as the depth sampling; the first
            // intersection adds one row and stops the scan.
            for (int i = 0; i < iNumberVertex - 1; i++)
            {
                LineSegment3d line3d = allLines.GetLineSegmentAt(i);
                if (MathKit.Greaterthan_Or_Equal(ptTextPos.X, line3d.StartPoint.X, 0.01) && MathKit.Lessthan_Or_Equal(ptTextPos.X, line3d.EndPoint.X, 0.01))
                {
                    XDBBoundLine boundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(line3d.StartPoint, line3d.EndPoint);
                    XDBBoundLine ptNewLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptTextPos, ptTextPos + 10.0 * Vector3d.YAxis);
                    XDBXYZ ptNow1 = new XDBXYZ();
                    bool bInter = CGeo.getInterPoint(boundLine, ptNewLine, ptNow1);
                    if (bInter == true)
                    {
                        Point3d pt1 = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(ptNow1);
                        double dblDis = pt1.DistanceTo(ptTextPos);
                        // 入列表 交叉管线类型
                        listInterDepth.Add(new CSoilInfo { index = listInterDepth.Count + 1, type = "给水", stubInfo = sText.Contents, Diameter = dblDiameter.ToString("f1", format), depth = (dblDis / dblScale).ToString("f1", format) });
                        break;
                    }
                }
            }

            // Returns true whether or not a row was added.
            return true;
        }

        /// <summary>
        /// Returns the first MText, in list order, whose Location lies within 1 unit of pt.
        /// </summary>
        private bool findNearMtext(Point3d pt, List<MText> mtexts, out MText sText)
        {
            sText = null;
            foreach (MText model in mtexts)
            {
                if (pt.DistanceTo(model.Location) < 1)
                {
                    sText = model;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Older extraction that links each ellipse to an MText through a LINE on the 现况地面线 layer
        /// that touches one end of its major axis, then calls calcInterInfo.
        /// </summary>
        private void GetInterPipeInfo_old()
        {
            listInterDepth.Clear();

            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = curDoc.Database;

            // 取所有的椭圆，所有直线，所有的文字
            List<Autodesk.AutoCAD.DatabaseServices.Ellipse> allElliples = GetListEllipse();
            // Each selection step returning null ends the pass with listInterDepth already
            // cleared.
            if (allElliples == null)
                return;
            // 从左往右 排序
            allElliples.Sort(delegate (Autodesk.AutoCAD.DatabaseServices.Ellipse t1, Autodesk.AutoCAD.DatabaseServices.Ellipse t2)
            {
                return t1.Center.X.CompareTo(t2.Center.X);
            });

            // 取图层是 现况地面线 并且线型为Continuous的，去掉线型为dash的（给排水设施）
            List<Autodesk.AutoCAD.DatabaseServices.Line> allLines = GetListLines("现况地面线", "Continuous", database);
            if (allLines == null)
                return;

            // 取所有文字
            List<MText> allmTexts = GetMText("*");
            if (allmTexts == null)
                return;

            // 遍历椭圆
            foreach (Autodesk.AutoCAD.DatabaseServices.Ellipse model in allElliples)
            {
                // The two ends of the major axis; the one with the larger Y is treated as the
                // pipe's top.
                Point3d pt1 = model.Center + model.MajorAxis;
                Point3d pt2 = model.Center - model.MajorAxis;
                Point3d ptUpper, ptLower;

                if (pt1.Y > pt2.Y)
                {
                    ptUpper = pt1;
                    ptLower = pt2;
                }
                else
                {
                    ptUpper = pt2;
                    ptLower = pt1;
                }

                // 1.与椭圆相交的直线，取得另个端点
                MText targetMtext = null;
                // The diameter is the full major axis length; the inner loop stops at the first
                // line whose far end has a nearby MText.
                double dblDiameter = 2.0 * model.MajorRadius;

                // 遍历直线
                foreach (Autodesk.AutoCAD.DatabaseServices.Line line in allLines)
                {
                    // 上端点
                    if (line.StartPoint.DistanceTo(ptUpper) < 0.1)
                    {
                        // 找到空间文本
                        if (findNearMtext(line.EndPoint, allmTexts, out targetMtext) == true)
                        {
                            // 计算交点 + 深度
                            calcInterInfo(dblDiameter, ptLower, targetMtext, 0);

                            break;
                        }
                    }

                    if (line.EndPoint.DistanceTo(ptUpper) < 0.1)
                    {
                        // 找到空间文本
                        if (findNearMtext(line.StartPoint, allmTexts, out targetMtext) == true)
                        {
                            // 取深度信息
                            calcInterInfo(dblDiameter, ptLower, targetMtext, 0);

                            break;
                        }
                    }

                    if (line.StartPoint.DistanceTo(ptLower) < 0.1)
                    {
                        // 找到空间文本
                        if (findNearMtext(line.EndPoint, allmTexts, out targetMtext) == true)
                        {
                            // 取深度信息
                            calcInterInfo(dblDiameter, ptUpper, targetMtext, 1);

                            break;
                        }
                    }

                    if (line.EndPoint.DistanceTo(ptLower) < 0.1)
                    {
                        // 找到空间文本
                        if (findNearMtext(line.EndPoint, allmTexts, out targetMtext) == true)
                        {
                            // 取深度信息
                            calcInterInfo(dblDiameter, ptUpper, targetMtext, 1);

                            break;
                        }
                    }
                }
            }

            // This variant sets status2 itself when any row was found.
            if (listInterDepth.Count > 0)
            {
                status2.Text = "提取成功";
                Color color = Color.FromRgb(0, 255, 0);
                status2.Foreground = new SolidColorBrush(color);
            }
        }

        /// <summary>
        /// Current extraction: each crossing ellipse, sorted left to right, becomes one row through
        /// calcInterInfo_new, with the pipe type taken from its layer name.
        /// </summary>
        private void GetInterPipeInfo()
        {
            listInterDepth.Clear();

            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = curDoc.Database;

            List<Autodesk.AutoCAD.DatabaseServices.Ellipse> allElliples = GetListEllipse();
            if (allElliples == null)
                return;

            // 从左往右 排序
            allElliples.Sort(delegate (Autodesk.AutoCAD.DatabaseServices.Ellipse t1, Autodesk.AutoCAD.DatabaseServices.Ellipse t2)
            {
                // Left-to-right order makes the row numbers follow X along the section.
                return t1.Center.X.CompareTo(t2.Center.X);
            });

            // 遍历椭圆
            foreach (Autodesk.AutoCAD.DatabaseServices.Ellipse model in allElliples)
            {
                // Upper and lower ends of the major axis, ordered by Y, as calcInterInfo_new
                // expects.
                Point3d pt1 = model.Center + model.MajorAxis;
                Point3d pt2 = model.Center - model.MajorAxis;
                Point3d ptUpper, ptLower;

                if (pt1.Y > pt2.Y)
                {
                    ptUpper = pt1;
                    ptLower = pt2;
                }
                else
                {
                    ptUpper = pt2;
                    ptLower = pt1;
                }

                double dblDiameter = 2.0 * model.MajorRadius;

                string sLayer = model.Layer;
                // Layer "规划审查_交叉管线_给水" gives "给水"; "规划审查_交叉管线" alone gives an empty string, then
                // "交叉管线"; a layer like "X管Y" contains neither text and keeps its full name.
                string sType = sLayer.Replace("规划审查_交叉管线_", "");

                if (sType == sLayer)
                {
                    sType = sLayer.Replace("规划审查_交叉管线", "");
                    if (sType == "")
                        sType = "交叉管线";
                }

                // A false result just means no row for this ellipse; the loop continues.
                calcInterInfo_new(sType, dblDiameter, ptUpper, ptLower);
            }
        }

        /// <summary>
        /// Calculate: resets the status labels to red, lets the user pick a window, then extracts
        /// everything inside one transaction and turns the labels green for the tables that got
        /// rows.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)        // 计算
        {
            // The window is hidden during the drawing pick and shown again whether or not the pick
            // succeeds.
            Hide();
            sProjectName = projectName.Text;

            // 更新状态栏
            Color color = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(color);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(color);
            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(color);

            Document curDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = curDoc.Database;

            // A failed pick returns before any table is touched, so the previous results stay
            // visible.
            if (CommonDeal.GetEntityByWindow() == false)
            {
                Show();
                return;
            }
            Show();

            curDoc.Editor.WriteMessage("\n开始计算中...\n");

            // All GetObject calls in the helpers rely on this being the top transaction.
            using (Transaction trans = database.TransactionManager.StartTransaction())
            {
                // Stub texts are collected and sorted before the gallery lines because both
                // CallZhuangInfo and calcInterInfo_new read listTextStub.
                listTextStub = GetText("*");
                listTextStub.Sort(delegate (DBText t1, DBText t2)
                {
                    return t1.Position.X.CompareTo(t2.Position.X);
                });

                if(m_allLines_Upper!=null)
                    m_allLines_Upper.Clear();
                m_allLines_Upper = GetListPlines("规划审查_管廊顶线", "*");

                if(m_allLines_Lower!=null)
                    m_allLines_Lower.Clear();
                m_allLines_Lower = GetListPlines("规划审查_管廊底线", "*");

                // Top and bottom line lists must both exist and have equal counts; otherwise the
                // transaction is committed unchanged and nothing is computed.
                if (m_allLines_Upper == null || m_allLines_Lower == null || m_allLines_Upper.Count != m_allLines_Lower.Count)
                {
                    curDoc.Editor.WriteMessage("管廊顶线和底线的数量不一致，无法计算");
                    trans.Commit();
                    return;
                }

                // An exception in GetDepthInfo also skips GetInterPipeInfo; the message goes to
                // the command line and the tables keep whatever was added before it.
                try
                {
                    GetDepthInfo(m_allLines_Upper);

                    GetInterPipeInfo();
                }
                catch (System.Exception ex)
                {
                    curDoc.Editor.WriteMessage("\n捕捉到异常：");
                    curDoc.Editor.WriteMessage(ex.Message);
                }
  
                trans.Commit();

                // 更新状态栏
                color = Color.FromRgb(0, 255, 0);
                // status1 and status3 both depend on listZhuanghaoInfo only, not on listCoutInfo.
                if (listZhuanghaoInfo.Count > 0)
                {
                    status1.Text = "提取成功";
                    status1.Foreground = new SolidColorBrush(color);
                    status3.Text = "统计成功";
                    status3.Foreground = new SolidColorBrush(color);
                }

                if (listInterDepth.Count > 0)
                {
                    status2.Text = "提取成功";
                    status2.Foreground = new SolidColorBrush(color);
                }
            }
        }

        /// <summary>
        /// Export: needs a project name, all three tables filled and a plot style selected, then
        /// writes the vertical-section file through OutputBdbManager.
        /// </summary>
        private void Button_Output(object sender, RoutedEventArgs e)   //导出
        {
            sProjectName = projectName.Text;
            // The name is read again here, so edits after Calculate are used.
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            if (this.IsHaveNullDatas())
                return;

            // The chosen style is stored in the shared CommonDeal field as well as passed to the
            // exporter; no selection gives an empty string and stops the export.
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            string fileSuffix = "_纵断.bdb";
            // The file name is the project name plus the suffix, for example "A" gives "A_纵断.bdb".
            OutputBdbManager.exportbdbByType(BdbProfessionType.e_Gallery_V, false, sProjectName + fileSuffix, fileSuffix, CommonDeal.m_StyleSheet);
            return;
        }
    }
}
