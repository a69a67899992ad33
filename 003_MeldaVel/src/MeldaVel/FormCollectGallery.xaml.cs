/*
 * A WPF window that reads geometry and text from the active AutoCAD drawing by entity type and
 * layer-name pattern, and shows the results in three grids bound to static collections.
 * Button_Click clears those collections and then, inside one transaction, reads the standard
 * section size, samples cover depth along the profile, lists every section outline, reads the
 * centre line and gathers label texts. Focusing a row in the section grid calls GetPipesInSection,
 * which refills the pipe grid with the circles whose centres lie inside that section's bounding
 * box. The public nearest-match helpers pair labels or blocks with geometry by plain distance to a
 * polyline's chord midpoint or to a given point.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


using MeldaVel.interactive.input;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using MeldaVel.AppConfig;
using Autodesk.AutoCAD.ApplicationServices;
using System.Linq;
using ReportManager.Model;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Input;
using System.Globalization;
using GeolibAdapter;

namespace MeldaVel
{
    /// <summary>
    /// FormCollectGallery.xaml 的交互逻辑
    /// </summary>
    public partial class FormCollectGallery : Window
    {
        //断面内的管道
        public static ObservableCollection<CFactoryInfo> listPipesInSection = new ObservableCollection<CFactoryInfo>();


        //横断面标准分布
        public static ObservableCollection<CSectionInfo> listSectionInfo = new ObservableCollection<CSectionInfo>();


        //纵断上的覆土深度分布
        public static ObservableCollection<CSoilInfo> listSoilInfo = new ObservableCollection<CSoilInfo>();
        /// <summary>
        /// Filled by Button_Click with every TEXT entity on layers matching its label pattern; the
        /// objects are opened during that click's transaction.
        /// </summary>
        List<Autodesk.AutoCAD.DatabaseServices.DBText> listTextInCircle = new List<DBText>();

        /// <summary>
        /// Endpoint tolerance in drawing units for GetTwoPline: two ends closer than 2.1 count as
        /// connected.
        /// </summary>
        double dblDistTol = 2.1;
        public FormCollectGallery()
        {
            InitializeComponent();

            // The grids bind to static collections, so every instance of this window shares the
            // same data, and clearing a collection empties its grid everywhere.
            GridGallery.DataContext = listSectionInfo;


            DG1.DataContext = listPipesInSection;//管                        
            GridZongduan.DataContext = listSoilInfo;//纵断            
            xscale.Text = "1";
            // GetDepthInfo divides drawing distances by the yscale value, so with the default 10 a
            // measured gap of 40 units is shown as a depth of 4.
            yscale.Text = "10";

            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            
        }

        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window from anywhere it has keyboard focus.
            if (e.Key == Key.Escape)
            {
                if (this != null)
                {
                 
                    this.Close();
                }
            }
        }
     
        /// <summary>
        /// Lists the circles on pipe layers whose centres fall strictly inside the section's
        /// bounding box, replacing the pipe grid's contents; secInfo.ptMin and ptMax come from
        /// GetAllSection.
        /// </summary>
        private void GetPipesInSection(CSectionInfo secInfo)
        {
            TypedValue[] filList = new TypedValue[2] {
            new TypedValue((int)DxfCode.Start, "CIRCLE") ,new TypedValue((int)DxfCode.LayerName, "*管道*,*水管*")

            };
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

          
            double xmin = secInfo.ptMin.X;
            double xmax = secInfo.ptMax.X;
            double ymin = secInfo.ptMin.Y;
            double ymax = secInfo.ptMax.Y;

          
            var filter = new SelectionFilter(filList);
            var selRes = ed.SelectAll(filter);
            // Clearing here makes each call a replacement, so when Item_GotFocus calls this for
            // several sections with the same name, only the last one's pipes remain.
            listPipesInSection.Clear();
            if (selRes.Status == PromptStatus.OK)
            {
                var selSet = selRes.Value;
                var selIds = selSet.GetObjectIds();
                // This is the count of every matching circle in the drawing, taken before the
                // inside-the-section test.
                AllNums.Text = selIds.Length.ToString();
                Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;//获取当前活动文档
                Database db = doc.Database;//获取当前数据库

                // The transaction gives the GetObject calls below a top transaction to open the
                // circles in; nothing is modified.
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < selIds.Length; i++)
                    {
                        Circle circle = (Circle)selIds[i].GetObject(OpenMode.ForRead);
                        Point3d ptCircleMin = circle.Bounds.Value.MinPoint;
                        Point3d ptCircleMax = circle.Bounds.Value.MaxPoint;

                        Point3d ptCenter = circle.Center;

                        // Strict comparisons: with a section box from (0,0) to (10,5), a circle
                        // centred at (3,2) is kept, but one centred at (10,2) on the edge is not.
                        if (ptCenter.X > xmin && ptCenter.X < xmax && ptCenter.Y > ymin && ptCenter.Y < ymax)
                        {
                            string sradius = (circle.Radius * 2).ToString();
                            string sr = circle.Layer;
                            double blockMinX = ptCircleMin.X;
                            double blockMaxX = ptCircleMax.X;
                            double blockMinY = ptCircleMin.Y;
                            double blockMaxY = ptCircleMax.Y;

                            // One row per circle with count "1"; the diameter is twice the radius,
                            // so a radius of 0.5 gives "1".
                            listPipesInSection.Add(new CFactoryInfo() { Name = sr, Diameter = sradius, ValueNumber = "1" });

                        }
                    }
                    tr.Commit();
                }
            }
        }

     

        /// <summary>
        /// Row focus handler: reads the first column's text of the focused row as a section name
        /// and loads the pipes of each section with that name; cells that are not TextBlocks are
        /// ignored.
        /// </summary>
        private void Item_GotFocus(object sender, RoutedEventArgs e)
        {
            //得到选中的行//

            DataGridRow theRow = (DataGridRow)sender;

            //得到对应的列的值，其中，0代表第一列，1代表第二列//

            FrameworkElement element = this.GridGallery.Columns[0].GetCellContent(theRow);

            if (element != null)
            {
                TextBlock txtbox = element as TextBlock;
                if (txtbox == null) return;

              

                string valueInfo = txtbox.Text;
                listPipesInSection.Clear();
                foreach (CSectionInfo secInfo in listSectionInfo)
                {
                    if (secInfo.Name == valueInfo)
                    {
                        GetPipesInSection(secInfo);
                    }
                }




            }

        }

        /// <summary>
        /// Returns whatever count text was last written to AllNums: the section polyline count from
        /// GetAllSection or the total pipe circle count from GetPipesInSection.
        /// </summary>
        public string getProjectName()
        {
            return AllNums.Text;
        }

        //得到指定图层上的文字
        public List<DBText>GetText(string sText)
        {
            // Returns every TEXT entity on layers matching the wildcard pattern sText, or an empty
            // list if none match; ObjectId.GetObject needs a transaction already open by the
            // caller.
            List<DBText> vTxts=new List<DBText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;//获取当前活动文档
            Database db = doc.Database;//获取当前数据库
            //选择文字
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            //设置需要被筛选出来实体类型

            TypedValue[] filList = new TypedValue[2]
            {
             new TypedValue((int)DxfCode.Start, "TEXT"),
             new TypedValue((int)DxfCode.LayerName, sText)
            };
            //创建选择过滤器对象

            SelectionFilter filter = new SelectionFilter(filList);//创建过滤器
         
            //筛选符合条件的对象 
            PromptSelectionResult selRes = ed.SelectAll(filter);
            if (selRes.Status == PromptStatus.OK)
            {
                SelectionSet selSet = selRes.Value;//把选择集合存的东西取出来放进去
                ObjectId[] idArray = selSet.GetObjectIds();//创建对象集合
                for (int i = 0; i < idArray.Length; i++)
                {
                    DBObject dbfeature = (DBObject)idArray[i].GetObject(OpenMode.ForRead);
                    if (dbfeature == null) continue;
                    DBText acblkRef = (DBText)dbfeature;
                    vTxts.Add(acblkRef);  
                }

            }

             return vTxts;
        }

        /// <summary>
        /// Same as GetText but for block references (INSERT entities) on layers matching
        /// sBlockLayer; the caller must also have a transaction open.
        /// </summary>
        public List<BlockReference> GetBlockList(string sBlockLayer)
        {
            List<BlockReference> vTxts = new List<BlockReference>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;//获取当前活动文档
            Database db = doc.Database;//获取当前数据库
            //选择块
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            //设置需要被筛选出来实体类型

            TypedValue[] filList = new TypedValue[2]
            {
             new TypedValue((int)DxfCode.Start, "INSERT"),
             new TypedValue((int)DxfCode.LayerName, sBlockLayer)
            };
            //创建选择过滤器对象

            SelectionFilter filter = new SelectionFilter(filList);//创建过滤器

            //筛选符合条件的对象 
            PromptSelectionResult selRes = ed.SelectAll(filter);
            if (selRes.Status == PromptStatus.OK)
            {
                SelectionSet selSet = selRes.Value;//把选择集合存的东西取出来放进去
                ObjectId[] idArray = selSet.GetObjectIds();//创建对象集合
                for (int i = 0; i < idArray.Length; i++)
                {
                    DBObject dbfeature = (DBObject)idArray[i].GetObject(OpenMode.ForRead);
                    if (dbfeature == null) continue;
                    BlockReference acblkRef = (BlockReference)dbfeature;
                    vTxts.Add(acblkRef);
                }

            }

            return vTxts;
        }



        //在几何图形的基础上，查找文字进行匹配
        public bool GetNearrestMText(Polyline pline, List<MText> listText, out string sTextDiameter, out string sTextLength)
        {
            // Picks the MText containing "d=" whose location is nearest the midpoint of the
            // straight chord from the polyline's start to its end, not the midpoint along its
            // path.
            sTextDiameter = "";
            sTextLength = "";

            //中点
            Point3d midPt = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z)); ;
                       
            int nIndex = 0;
            double dblMinDist = 999999999;
          
            for (int i = 0; i < listText.Count; i++)
            {
                // Lowercasing lets "D=" match too, and makes both output strings lowercase.
                string sTextInfo = listText[i].Text.ToLower();
                if (!sTextInfo.Contains("d="))
                {
                    continue;
                }
                double dblDist = listText[i].Location.DistanceTo(midPt);
                if (dblDist< dblMinDist)
                {
                    dblMinDist = dblDist;
                    nIndex = i;

                    // A text such as "d=300 l=50" splits into "d=300" and "l=50", which become
                    // diameter and length.
                    string[] sep = {" "};
                    string []lstInfo=sTextInfo.Split(sep, StringSplitOptions.RemoveEmptyEntries);
                    // A nearer text that does not split into exactly two parts still wins the
                    // distance test but leaves the outputs holding the previous candidate's
                    // values.
                    if (lstInfo.Length == 2)
                    {
                        sTextDiameter = lstInfo[0];
                        sTextLength =lstInfo[1];
                    }
                }
            }
            // The distance starts at 999999999, so false means no text contained "d=" or the
            // nearest one was over 999999 units away.
            if (dblMinDist > 999999) return false;
            return true;
        }


        //在几何图形的基础上，查找文字进行匹配
        public bool GetNearrestLengthText(Polyline pline, List<DBText> listText, out string sText)
        {
            // Returns the whole string of the DBText containing "L=" nearest the chord midpoint of
            // the polyline; the match is case-sensitive.
            sText = "";            

            //中点
            Point3d midPt = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z)); ;

            int nIndex = 0;
            double dblMinDist = 999999999;

            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].TextString.Contains("L="))
                {
                    continue;
                }
                double dblDist = listText[i].Position.DistanceTo(midPt);
                if (dblDist < dblMinDist)
                {
                    dblMinDist = dblDist;
                    nIndex = i;                   
                    sText = listText[i].TextString;                   
                }
            }
            if (dblMinDist > 999999) return false;
            return true;
        }

        //在几何图形的基础上，查找最近的井
        public bool GetNearrestDistBlock(Point3d pt, List<BlockReference> listText, out double dblDist )
        {
            // Gives the distance from pt to the nearest block reference whose name contains "井";
            // on false, dblDist stays 0.
            dblDist = 0;

            int nIndex = 0;
            double dblMinDist = 999999999;

            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("井"))
                {
                    continue;
                }

                double dbl1 = listText[i].Position.DistanceTo(pt);

                if (dbl1<dblMinDist)
                {
                    dblMinDist = dbl1;
                    nIndex = i;                  
                }
            }
            if (dblMinDist > 999999) return false;

            dblDist = dblMinDist; 
            return true;
        }



        /// <summary>
        /// Finds polylines with exactly one neighbour touching either of their ends within
        /// dblDistTol, that is, the two ends of a chain, and returns them in l1 and l2.
        /// </summary>
        public bool GetTwoPline(List<Polyline> listPlines, ref Polyline l1, ref Polyline l2)
        {
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline p1 = listPlines[i];
                //查找该线段 不与其他任意一端相连的
                Point3d startPt = p1.StartPoint;
                Point3d endPt = p1.EndPoint;
                int nCount = 0;
                foreach (var p2 in listPlines)
                {
                    // Ids are compared so that a polyline is never counted as its own neighbour.
                    if (p1.Id == p2.Id) continue;
                   
                    //排除所有和它相连接的
                    double dblDist = endPt.DistanceTo(p2.StartPoint);
                    double dblDist2 = endPt.DistanceTo(p2.EndPoint);
                    // After one end matches, continue skips the start-end test, so a neighbour
                    // touching both ends of p1 is counted once.
                    if (dblDist < dblDistTol || dblDist2 < dblDistTol)
                    {
                        nCount++;
                        continue;
                    }
                    dblDist = startPt.DistanceTo(p2.StartPoint);
                    dblDist2 = startPt.DistanceTo(p2.EndPoint);
                    if (dblDist < dblDistTol || dblDist2 < dblDistTol)
                    {
                        nCount++;
                        continue;
                    }
                }
                // In a chain A-B-C, A and C each have one neighbour and are picked, while B has
                // two and is not; l1 is filled only if it was null on entry, and any later match
                // overwrites l2.
                if (nCount == 1)
                {
                    if (l1 == null)
                    {
                        l1 = p1;
                    }
                    else
                    {
                        l2 = p1;
                    }
                }

            }
            return true;
        }

        public bool GetEndpointFromPline(double dblAngle, Polyline l1,Polyline l2)
        {            
            return true;
        }
        //在几何图形的基础上，查找箭头方向
        public bool GetNearrestArrowBlock(Point3d pt, List<BlockReference> listText, out double dblAngle)
        {
            // Returns the Rotation, in radians, of the nearest block reference whose name contains
            // "箭头"; the angle stays 0 when false is returned.
            dblAngle = 0;

            double dblMinDist = 999999999;

            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("箭头"))
                {
                    continue;
                }

                double dbl1 = listText[i].Position.DistanceTo(pt);
                               
                if (dbl1 < dblMinDist)
                {
                    dblMinDist = dbl1;                    
                    dblAngle = listText[i].Rotation;                    
                }
            }
            if (dblMinDist > 999999) return false;
            return true;
        }

        /// <summary>
        /// Writes the bounding-box width and height of the matching outline polylines into the
        /// standard-size fields; with several matches, the last one read wins.
        /// </summary>
        private void GetStandareSectionInfo()
        {
            //确定横断面标准尺寸
            TypedValue[] fil_sec = new TypedValue[2] {
            new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,new TypedValue((int)DxfCode.LayerName, "*结构外型")
        };
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var filter = new SelectionFilter(fil_sec);//创建过滤器
            var selRes = ed.SelectAll(filter);
            if (selRes.Status == PromptStatus.OK)
            {
                var selSet = selRes.Value;//把选择集合存的东西取出来放进去
                var selIds = selSet.GetObjectIds();//创建对象集合
                for (int i = 0; i < selIds.Length; i++)
                {
                    Polyline pline1 = (Polyline)selIds[i].GetObject(OpenMode.ForRead);
                    Point3d PtMin = pline1.Bounds.Value.MinPoint;
                    Point3d PtMax = pline1.Bounds.Value.MaxPoint;                   
                    StandardWid.Text = (PtMax.X - PtMin.X).ToString();
                    StandardHeight.Text = (PtMax.Y - PtMin.Y).ToString();
                    
                }

            }
        }

        /// <summary>
        /// Samples the topmost ground profile every 0.1 units along its length, measures the
        /// vertical gap down to the single design line at each sample, scales it by yscale and
        /// appends one row per sample to listSoilInfo, then marks the deepest and shallowest rows.
        /// </summary>
        private void GetDepthInfo()
        {
            //获取纵断设计线
            TypedValue[] fil_secPline = new TypedValue[2] {
            new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,new TypedValue((int)DxfCode.LayerName, "纵断_设计线")
        };
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Polyline pline1 = null;
            var filter = new SelectionFilter(fil_secPline);//创建过滤器
            var selRes = ed.SelectAll(filter);
            if (selRes.Status == PromptStatus.OK)
            {
                var selSet = selRes.Value;//把选择集合存的东西取出来放进去
                var selIds = selSet.GetObjectIds();//创建对象集合
                // The design line must be unique; none or several matches end the method without
                // adding rows.
                if (selIds.Length != 1)
                {
                    return;
                }

                pline1 = (Polyline)selIds[0].GetObject(OpenMode.ForRead);

            }
            if (pline1 == null) return;
            int nPoitnsCounts = pline1.NumberOfVertices;

            //选择最上面一条地面线
            TypedValue[] fil_ground = new TypedValue[2] {
            new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,new TypedValue((int)DxfCode.LayerName, "*综合管廊纵断")
            };
            CultureInfo cultureInformation = new CultureInfo("en-US");
            Polyline plineMax = null;
            filter = new SelectionFilter(fil_ground);
             selRes = ed.SelectAll(filter);
      
            if (selRes.Status == PromptStatus.OK)
            {
                var selSet = selRes.Value;//把选择集合存的东西取出来放进去
                ObjectId[] idArray = selSet.GetObjectIds();
              
                for (int i = 0; i < idArray.Length; i++)
                {
                    Polyline st = (Polyline)idArray[i].GetObject(OpenMode.ForRead);
                    if (plineMax == null)
                    {
                        plineMax = st;
                    }
                    else
                    {
                        //找出起点最大的
                        if (plineMax.StartPoint.Y < st.StartPoint.Y)
                        {
                            plineMax = st;
                        }
                    }
                }
            }

            if (plineMax == null) return;

            double dblDist0 = 0.1;

            double dblMaxLen = plineMax.Length;

            double xScale = Convert.ToDouble(yscale.Text);//对应的移动比例 
            // Samples fall at 0, 0.1, 0.2 and so on while the distance does not exceed the length:
            // a length of 0.25 gives three samples, since the fourth would need 0.3.
            for (int i = 0; ;)
            {
                double dblDist2 = dblMaxLen - i * dblDist0;
                if (dblDist2 < 0)
                {
                    break;
                }

                Point3d pt2 = plineMax.GetPointAtDist(i*dblDist0);
                // i is incremented here, so the row index stored below is i - 1, the sample's
                // position in the list.
                i++;

                //取得垂足点
                Point3dCollection pts2 = new Point3dCollection();
                // If no design segment covers the sample's X, the depth stays at this default of
                // 1.
                double dbl = 1;
                for (int j = 0; j < nPoitnsCounts - 1; j++)
                {
                    LineSegment3d line3D = pline1.GetLineSegmentAt(j);

                    // A segment matches only if its start is at or left of the sample X and its
                    // end at or right of it, within 0.01.
                    if (MathKit.Greaterthan_Or_Equal(pt2.X, line3D.StartPoint.X, 0.01) && MathKit.Lessthan_Or_Equal(pt2.X, line3D.EndPoint.X, 0.01))
                    {
                        //取交点                        
                        XDBBoundLine line1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(line3D.StartPoint,
                                                                                                        line3D.EndPoint);
                        // A vertical line from the sample point, 10 units long along +Y, is
                        // intersected with the design segment.
                        XDBBoundLine line2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt2,
                                                                                                        pt2 + 10 * Vector3d.YAxis);

                        XDBXYZ pt3 = new XDBXYZ();
                        bool bInter = CGeo.getInterPoint(line1, line2, pt3);
                        if (bInter)
                        {
                            Point3d ptNew = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(pt3);
                             // For example, a sample at Y 100 meeting the design line at Y 60
                             // gives 40 / 10 = 4 with yscale 10.
                             dbl = pt2.DistanceTo(ptNew) / xScale;
                            break;
                        }
                        else
                        {
                            //点到线段的距离
                            double dblDist = MathKit.GetDisFromPointToLine(line3D.StartPoint, line3D.EndPoint, pt2);
                            if (dblDist > 0.01)
                            {
                                dbl = dblDist / xScale;
                                break;
                            }

                        }
                    }
                }
                listSoilInfo.Add(new CSoilInfo() { index = (i - 1), xinfo = pt2.X.ToString("f1", cultureInformation), depth = dbl.ToString("f3", cultureInformation) });
            }

            //获取最大埋深，和最小埋深点
            var maxDepth = listSoilInfo.Max(t => Convert.ToDouble(t.depth, cultureInformation));
            // On ties, FirstOrDefault picks the earliest sample with that depth.
            CSoilInfo foo = listSoilInfo.Where(x => Convert.ToDouble(x.depth, cultureInformation) == maxDepth).FirstOrDefault();
            // Indexing by foo.index works only because index equals list position, which holds
            // because Button_Click clears listSoilInfo before this runs.
            listSoilInfo[foo.index].status = "我是最大覆土深度";


            var minDepth = listSoilInfo.Min(t => Convert.ToDouble(t.depth, cultureInformation));
            CSoilInfo foo2 = listSoilInfo.Where(x => Convert.ToDouble(x.depth, cultureInformation) == minDepth).FirstOrDefault();
            listSoilInfo[foo2.index].status = "我是最小覆土深度";

        }


        /// <summary>
        /// Shows the length, start point and end point of the centre-line polylines; with several
        /// matches, the last one read wins.
        /// </summary>
        private void GetFixCenterInfo()
        {
            //获取综合管廊中线信息
            TypedValue[] filterList = new TypedValue[2] {
            new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,new TypedValue((int)DxfCode.LayerName, "*综合管廊中线")
            };
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
           
            CultureInfo cultureInformation = new CultureInfo("en-US");
           
            var filter = new SelectionFilter(filterList);
            var selRes = ed.SelectAll(filter);

            if (selRes.Status == PromptStatus.OK)
            {
                var selSet = selRes.Value;//把选择集合存的东西取出来放进去
                ObjectId[] idArray = selSet.GetObjectIds();

                for (int i = 0; i < idArray.Length; i++)
                {
                    Polyline st = (Polyline)idArray[i].GetObject(OpenMode.ForRead);
                    Point3d PtMin = st.Bounds.Value.MinPoint;
                    Point3d PtMax = st.Bounds.Value.MaxPoint;

                    fixLength.Text = st.Length.ToString();

                    // Point3d is formatted with one decimal per coordinate, using "." as the
                    // decimal separator.
                    fixStart.Text = st.StartPoint.ToString("f1", cultureInformation);
                    fixEnd.Text = st.EndPoint.ToString("f1", cultureInformation);
                }
            }
        }


      

        /// <summary>
        /// Adds one section row per outline polyline, named by its layer, with bounding-box size
        /// and corners; several outlines on one layer produce rows with the same name.
        /// </summary>
        private void GetAllSection()
        {
            //确定横断面种类
            TypedValue[] fil_sec = new TypedValue[2] {
            new TypedValue((int)DxfCode.Start, "LWPOLYLINE") ,new TypedValue((int)DxfCode.LayerName, "*舱")
        };
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var filter = new SelectionFilter(fil_sec);//创建过滤器
            var selRes = ed.SelectAll(filter);
            if (selRes.Status == PromptStatus.OK)
            {
                var selSet = selRes.Value;//把选择集合存的东西取出来放进去
                var selIds = selSet.GetObjectIds();//创建对象集合
                 AllNums.Text = selIds.Length.ToString();
                for (int i = 0; i < selIds.Length; i++)
                {
                    Polyline pline1 = (Polyline)selIds[i].GetObject(OpenMode.ForRead);
                    Point3d PtMin = pline1.Bounds.Value.MinPoint;
                    Point3d PtMax = pline1.Bounds.Value.MaxPoint;

                    // ptMin and ptMax are the corners GetPipesInSection later uses as its
                    // inclusion box.
                    listSectionInfo.Add(new CSectionInfo() { Name = pline1.Layer, Width = (PtMax.X - PtMin.X).ToString(), Height = (PtMax.Y - PtMin.Y).ToString(), ptMin = MathKit.Trans2XYZPoint(PtMin), ptMax = MathKit.Trans2XYZPoint(PtMax) });
                }
            }
        }


        /// <summary>
        /// Reads layer settings from configuration by key 1, 2 and 3, clears the three grids and
        /// rebuilds them from the drawing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
          

            

            string sProject ="污水主管";

            string sPlanLayerName, sBlockLayerName, sProFileBlockLayerName;

            List<LayerConfigEntity> ListLayerCofig = AppConfigLayerTools.GetLayerEntitys();
            var loop1 = from c in ListLayerCofig
                        where c.key == 1
                        select c;
            // Key 1 supplies both a layer name and the project type, replacing the initial project
            // value.
            sPlanLayerName = loop1.FirstOrDefault().name;
            sProject = loop1.FirstOrDefault().LineType;

            loop1 = from c in ListLayerCofig
                    where c.key == 2
                    select c;
            sBlockLayerName = loop1.FirstOrDefault().name;

            loop1 = from c in ListLayerCofig
                    where c.key == 3
                    select c;
            sProFileBlockLayerName = loop1.FirstOrDefault().name;

            
            // Clearing first is needed: GetDepthInfo stores row indexes starting at 0 and then
            // uses them as list positions.
            listPipesInSection.Clear();
            listSectionInfo.Clear();
            listSoilInfo.Clear();

            CultureInfo cultureInformation = new CultureInfo("en-US");
           
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;//获取当前活动文档
            Database db = doc.Database;//获取当前数据库
            // One transaction wraps every helper call, because their ObjectId.GetObject calls open
            // objects through the top transaction; only reads take place.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //获取横断面的标准尺寸              
                GetStandareSectionInfo();
                //获取纵断覆土深度信息
                GetDepthInfo();
                //那到所有的横断面
                GetAllSection();

                GetFixCenterInfo();

                listTextInCircle=GetText("*综合管廊标注");

                tr.Commit();
            }
         
        }

        /// <summary>
        /// When the window closes, sends a command string to the active document for execution,
        /// activating that document and echoing the command.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;//获取当前活动文档          
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
    }
}
