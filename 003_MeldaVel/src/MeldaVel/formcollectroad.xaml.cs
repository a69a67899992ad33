/*
 * Collects road and pipe data from the active AutoCAD drawing and shows it in this window.
 * Button_Click opens a transaction and then runs three scans: chainage and coordinate labels fill
 * the text boxes, one centerline polyline gives the road length, and two red-line polylines are
 * reported on the command line. Each scan uses Editor.SelectAll with a filter on entity type and
 * layer, then opens the hits through ObjectId.GetObject, which uses the transaction Button_Click
 * started. The other helpers find the label, manhole or arrow nearest to a polyline, group
 * polylines, and find the two ends of a chain of segments. dealcommomWater chains these helpers to
 * add one row per pipe, plus a total row, to the static list bound to DG1.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using MeldaVel.AppConfig;
using MeldaVel.interactive.input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MeldaVel
{
    /// <summary>
    /// FormCollectRoad 的交互逻辑
    /// </summary>
    public partial class FormCollectRoad : Window
    {
        /// <summary>
        /// Static, so every instance of the window shares it; bound to DG1 in the constructor,
        /// cleared at the start of Button_Click and filled by dealcommomWater.
        /// </summary>
        public static ObservableCollection<CPipeInfo> list = new ObservableCollection<CPipeInfo>();
        public FormCollectRoad()
        {
            InitializeComponent();
            DG1.DataContext = list;
            this.KeyDown += SignatureWindow_KeyDown;
        }
        public static ObservableCollection<CPipeDepthInfo> listCPipeDepthInfo = new ObservableCollection<CPipeDepthInfo>();
        /// <summary>
        /// Distance below which GetTwoPline counts two segment endpoints as touching; the test is
        /// strict, so endpoints 2.0 apart touch and endpoints 2.1 apart do not.
        /// </summary>
        double dblDistTol = 2.1;
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape && this != null)
            {
                this.Close();
            }
        }

        /// <summary>
        /// 获取起终点标注
        /// </summary>
        public void GetText(string sText)
        {

            List<DBText> listDBText = new List<DBText>();
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor acCadEditor = Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] acTypValAr = new TypedValue[2];
            // The filter admits only single-line TEXT entities on the layer named by sText, which
            // is why the loop below can cast each hit to DBText.
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sText), 1);

            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            // SelectAll searches the whole drawing without prompting the user; when nothing
            // matches, the status is not OK, listDBText stays empty and the method returns with
            // the boxes unchanged.
            PromptSelectionResult resSelect = acCadEditor.SelectAll(acSelFtr);

            if (resSelect.Status == PromptStatus.OK)
            {
                ObjectId[] selectIds = resSelect.Value.GetObjectIds();
                for (int cnt = 0; cnt < selectIds.Length; cnt++)
                {
                    // GetObject without a transaction argument works through the top transaction,
                    // so callers must already have one open, as Button_Click does.
                    DBObject entity = (selectIds[cnt].GetObject(OpenMode.ForRead));
                    if (entity == null)
                        continue;

                    DBText text = (DBText)entity;
                    listDBText.Add(text);
                }
            }


            if (listDBText.Count == 0)
            {
                return;
            }



            List<string> listStr = new List<string>();
            List<Point3d> listNumPoint = new List<Point3d>();
            List<string> listStrX = new List<string>();
            List<Point3d> listNumPointX = new List<Point3d>();
            List<string> listStrY = new List<string>();
            List<Point3d> listNumPointY = new List<Point3d>();
            // The three checks are independent, so one string containing several of the letters K,
            // X and Y can be added to more than one list.
            foreach (var t in listDBText)
            {
                if (t.TextString.Contains("K"))
                {

                    // Keeps the text from the last 'K' onward, but only when that 'K' is at index
                    // 2 or later; for example "起点K0+000" gives "K0+000", while "K0+000" alone is
                    // skipped.
                    int last = t.TextString.LastIndexOf('K');
                    if (last > 1)
                    {
                        listStr.Add(t.TextString.Substring(last));
                        listNumPoint.Add(t.Position);

                    }
                }
                if (t.TextString.Contains("X"))
                {

                    // Keeps the text after the last '=', but only when '=' is at index 2 or later;
                    // for example "起点X=3456.789" gives "3456.789". The label's insertion point is
                    // kept at the same index as the value.
                    int last = t.TextString.LastIndexOf('=');
                    if (last > 1)
                    {
                        listStrX.Add(t.TextString.Substring(last + 1));
                        listNumPointX.Add(t.Position);

                    }
                }
                if (t.TextString.Contains("Y"))
                {

                    int last = t.TextString.LastIndexOf('=');
                    if (last > 1)
                    {
                        listStrY.Add(t.TextString.Substring(last + 1));
                        listNumPointY.Add(t.Position);

                    }
                }
            }

            // Exactly two chainage labels are needed; with any other count, none of the boxes
            // below are filled.
            if (listStr.Count == 2)
            {
                // The character after 'K' decides which label is the start: "K0+..." goes to
                // width1 and the other label to width2.
                if (listStr[0][1] == '0')
                {
                    width1.Text = listStr[0];
                    width2.Text = listStr[1];
                    if (listStrX.Count == 2)
                    {
                        // The coordinate pair whose X label lies nearer to the start chainage
                        // label becomes the start point. For example, d1 = 5 and d2 = 800 give
                        // X[0],Y[0] as the start. The i-th X and i-th Y labels are assumed to
                        // belong to the same point.
                        double d1 = listNumPointX[0].DistanceTo(listNumPoint[0]);
                        double d2 = listNumPointX[1].DistanceTo(listNumPoint[0]);
                        if (d1 < d2)
                        {
                            ptcenterstart.Text = listStrX[0] + "," + listStrY[0];
                            ptcenterend.Text = listStrX[1] + "," + listStrY[1];
                        }
                        else
                        {
                            ptcenterstart.Text = listStrX[1] + "," + listStrY[1];
                            ptcenterend.Text = listStrX[0] + "," + listStrY[0];
                        }
                    }

                }
                else
                {
                    // Mirror of the branch above, used when the second chainage label is the
                    // start; distances are measured to that label's position, listNumPoint[1].
                    width1.Text = listStr[1];
                    width2.Text = listStr[0];
                    if (listStrX.Count == 2)
                    {
                        double d1 = listNumPointX[0].DistanceTo(listNumPoint[1]);
                        double d2 = listNumPointX[1].DistanceTo(listNumPoint[1]);
                        if (d1 < d2)
                        {
                            ptcenterstart.Text = listStrX[0] + "," + listStrY[0];
                            ptcenterend.Text = listStrX[1] + "," + listStrY[1];
                        }
                        else
                        {
                            ptcenterstart.Text = listStrX[1] + "," + listStrY[1];
                            ptcenterend.Text = listStrX[0] + "," + listStrY[0];
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取检查井块列表
        /// </summary>
        public List<BlockReference> GetBlockList(string sBlockLayer)
        {
            // Collects every block reference (INSERT) on the layer; the result is empty when
            // nothing matches.
            List<BlockReference> rtnblks = new List<BlockReference>();

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor acCadEditor = Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] acTypValAr = new TypedValue[2];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sBlockLayer), 1);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            PromptSelectionResult res = acCadEditor.SelectAll(acSelFtr);

            // If the prompt status is OK, objects were selected. 
            if (res.Status == PromptStatus.OK)
            {
                ObjectId[] selectIds = res.Value.GetObjectIds();
                for (int cnt = 0; cnt < selectIds.Length; cnt++)
                {
                    DBObject entity = (selectIds[cnt].GetObject(OpenMode.ForRead));
                    if (entity == null)
                        continue;

                    BlockReference blkRef = (BlockReference)entity;
                    rtnblks.Add(blkRef);
                }
            }
            return rtnblks;
        }


        /// <summary>
        /// 获取中心线的长度
        /// </summary>
        public void GetCenterLineInfo(string sLayer)
        {




            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor acCadEditor = Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] acTypValAr = new TypedValue[2];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sLayer), 1);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            PromptSelectionResult res = acCadEditor.SelectAll(acSelFtr);

            // If the prompt status is OK, objects were selected. 
            if (res.Status != PromptStatus.OK)
                return;
            ObjectId[] selectIds = res.Value.GetObjectIds();
            List<Polyline> list = new List<Polyline>();
            for (int cnt = 0; cnt < selectIds.Length; cnt++)
            {
                Polyline entity = (Polyline)(selectIds[cnt].GetObject(OpenMode.ForRead));
                list.Add(entity);
            }
            // The length is shown only when exactly one polyline is on the layer. The en-US
            // culture forces a dot as the decimal separator, so 1234.56 is shown as "1234.6m".
            if (list.Count != 1)
            {
                return;
            }

            CultureInfo objCult = new CultureInfo("en-US");
            Polyline entity1 = list[0];
            roadLength.Text = entity1.Length.ToString("f1", objCult) + "m";
        }



        /// <summary>
        /// 获取红线的长度
        /// </summary>
        public void GetRedLineInfo(string sLayer)
        {




            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            Editor acCadEditor = Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] acTypValAr = new TypedValue[2];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sLayer), 1);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            PromptSelectionResult res = acCadEditor.SelectAll(acSelFtr);

            // If the prompt status is OK, objects were selected. 
            if (res.Status != PromptStatus.OK)
                return;
            ObjectId[] selectIds = res.Value.GetObjectIds();
            List<Polyline> list = new List<Polyline>();
            for (int cnt = 0; cnt < selectIds.Length; cnt++)
            {
                Polyline entity = (Polyline)(selectIds[cnt].GetObject(OpenMode.ForRead));
                list.Add(entity);
            }
            // Exactly two polylines are required; with any other count nothing is printed.
            if (list.Count != 2)
            {
                return;
            }


            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            ed.WriteMessage("\n 合计{0}条道路红线：\n", list.Count);
            int num = 1;
            foreach (var item in list)
            {
                // Prints each polyline's running number, its length and its start point on the
                // command line.
                ed.WriteMessage("\n 红线{0}长度为{1}m， 起点坐标({2})\n", num, item.Length, item.StartPoint.ToString());
                num++;
            }
        }

        /// <summary>
        /// 根据平行线中点获取管径文本
        /// </summary>
        public bool GetNearrestMText(Polyline pline, List<MText> listText, out string sTextDiameter, out string sTextLength)
        {
            sTextDiameter = "";
            sTextLength = "";

            // Uses the midpoint of the straight line between the polyline's start and end points,
            // not the midpoint along its path.
            Point3d ptMid = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));


            // This large value works as a "not found" marker: if no candidate beats it, the test
            // at the end returns false.
            double dblLenMin = 999999999.0;
            for (int i = 0; i < listText.Count; i++)
            {
                // Lower-casing lets "D=" and "d=" both match; as a result, the diameter and length
                // strings are returned in lower case.
                string sText = listText[i].Text.ToLower();
                if (sText.Contains("d="))
                {
                    double diff = listText[i].Location.DistanceTo(ptMid);
                    if (diff < dblLenMin)
                    {
                        dblLenMin = diff;
                        string strSplitSign = " ";
                        string[] strSplits = { strSplitSign };
                        // A label such as "d=300 l=45.2" splits into "d=300" and "l=45.2".
                        // dblLenMin is updated even when the split does not give exactly two
                        // parts, so the outputs may then keep an earlier, farther label's values
                        // or stay empty.
                        string[] result = sText.Split(strSplits, StringSplitOptions.RemoveEmptyEntries);
                        if (result.Length == 2)
                        {
                            sTextDiameter = result[0];
                            sTextLength = result[1];
                        }

                    }
                }
            }
            // Returns false only when no text contains "d=" or every such text is more than 999999
            // units away.
            if (dblLenMin > 999999)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 根据平行线中点获取长度文本
        /// </summary>
        public bool GetNearrestLengthText(Polyline pline, List<DBText> listText, out string sText)
        {
            sText = "";
            Point3d ptMid = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));


            double dblLenMin = 999999999.0;
            for (int i = 0; i < listText.Count; i++)
            {
                // Matching here is case-sensitive on "L=", and the whole string of the nearest
                // match is returned unsplit.
                if (listText[i].TextString.Contains("L="))
                {
                    double diff = listText[i].Position.DistanceTo(ptMid);
                    if (diff < dblLenMin)
                    {
                        dblLenMin = diff;
                        sText = listText[i].TextString;


                    }
                }
            }
            if (dblLenMin > 999999)
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// 根据一个点获取距离最近的井
        /// </summary>
        public bool GetNearrestDistBlock(Point3d pt, List<BlockReference> listText, ref BlockReference blkFind, out double dblDist)
        {
            dblDist = 0;
            int index = 0;
            double dblLenMin = 999999999.0;
            for (int i = 0; i < listText.Count; i++)
            {
                // Only blocks whose name contains this character are candidates; index starts at
                // 0, so blkFind is assigned only after the found check below.
                if (listText[i].Name.Contains("井"))
                {
                    double diff = listText[i].Position.DistanceTo(pt);
                    if (diff < dblLenMin)
                    {
                        dblLenMin = diff;
                        index = i;
                    }
                }
            }
            if (dblLenMin > 999999)
            {
                return false;
            }
            // blkFind and dblDist are set only on success; on failure, blkFind keeps whatever the
            // caller passed in.
            dblDist = dblLenMin;
            blkFind = listText[index];
            return true;
        }


        /// <summary>
        /// 根据一个点获取和polyline上距离最近的点
        /// </summary>
        public bool GetNearrestDistPLinePoint(Point3d pt, List<Polyline> listText, ref Point3d ptOut)
        {
            double dblLenMin = 999999999.0;
            for (int i = 0; i < listText.Count; i++)
            {
                // Only the start and end points of each polyline are compared, never its interior
                // vertices; ptOut stays unchanged when the list is empty.
                double diff = listText[i].StartPoint.DistanceTo(pt);
                if (diff < dblLenMin)
                {
                    dblLenMin = diff;
                    ptOut = listText[i].StartPoint;
                }
                diff = listText[i].EndPoint.DistanceTo(pt);
                if (diff < dblLenMin)
                {
                    dblLenMin = diff;
                    ptOut = listText[i].EndPoint;
                }
            }
            if (dblLenMin > 999999)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 检查是否有两个polyline是相近的
        /// </summary>
        public bool IsNear(Polyline l1, Polyline l2)
        {
            // Two polylines count as near when any pair of their endpoints is closer than 2.2, a
            // slightly wider tolerance than dblDistTol.
            double near_tol = 2.2;
            if (l1.StartPoint.DistanceTo(l2.StartPoint) < near_tol)
            {
                return true;
            }
            if (l1.StartPoint.DistanceTo(l2.EndPoint) < near_tol)
            {
                return true;
            }
            if (l1.EndPoint.DistanceTo(l2.StartPoint) < near_tol)
            {
                return true;
            }
            if (l1.EndPoint.DistanceTo(l2.EndPoint) < near_tol)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查polyline是否和组中某个polyline相近
        /// </summary>
        public bool IsInGroupNear(Polyline l1, List<Polyline> arrs)
        {
            foreach (Polyline pl in arrs)
            {
                if (IsNear(l1, pl))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// 检查组中是否有起点X坐标相同的polyline
        /// </summary>
        public bool IsEqualStartPointInGroup(Polyline l1, List<Polyline> arrs)
        {
            foreach (Polyline pl in arrs)
            {
                // Only the X coordinates of the start points are compared, with a 0.01 tolerance;
                // Y is ignored.
                if (MathKit.IsEqual(pl.StartPoint.X, l1.StartPoint.X, 0.01))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据管进行分组，插入井的时候是以线的起点或者终点插入的，那么肯定在同一个组中
        /// </summary>
        public bool GroupAllPline(ref List<Polyline> listPlines,ref List<List<Polyline>> groupedPlines)
        {

            bool bFound = false;
            Polyline pllFind = null;
            // The loop runs backwards so that removing the current item does not shift the items
            // still to be visited. Each polyline near an existing group joins the first such
            // group.
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                pllFind = listPlines[i];
                foreach (var item in groupedPlines)
                {
                    if (IsInGroupNear(pllFind, item))
                    {
                        item.Add(pllFind);
                        listPlines.Remove(pllFind);
                        bFound = true;
                        break;
                    }
                }
            }
            //没有找到
            if (!bFound)
            {
                List<Polyline> temp = new List<Polyline>();
                temp.Add(pllFind);
                groupedPlines.Add(temp);
                listPlines.Remove(pllFind);

                if (listPlines.Count > 0)
                {
                    GroupAllPline(ref listPlines, ref groupedPlines);
                }
            }
            // The method recurses until listPlines is empty, so each pass moves at least one
            // polyline and the recursion depth grows with the number of polylines.
            if (listPlines.Count > 0)
                GroupAllPline(ref listPlines, ref groupedPlines);
            return true;
        }

        /// <summary>
        /// 根据分组的管进行选择两个出来作为路径
        /// </summary>
        public bool GetTwoPline(List<Polyline> listPlines,ref Polyline l1,ref Polyline l2)
        {

            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline pl = listPlines[i];
                Point3d ptNext = pl.StartPoint;
                Point3d ptNextEnd = pl.EndPoint;
                int nNearNum = 0;
                // Counts the other polylines touching pl at either end. The continue after a hit
                // stops one neighbour from being counted twice when both of pl's ends touch it.
                foreach (var item in listPlines)
                {
                    if (item.Id == pl.Id)
                        continue;

                    var diff1 = ptNextEnd.DistanceTo(item.StartPoint);
                    var diff = ptNextEnd.DistanceTo(item.EndPoint);
                    if (diff1 < dblDistTol || diff < dblDistTol)
                    {
                        nNearNum++;
                        continue;
                    }
                    var diff2 = ptNext.DistanceTo(item.StartPoint);
                    diff = ptNext.DistanceTo(item.EndPoint);
                    if (diff2 < dblDistTol || diff < dblDistTol)
                    {
                        nNearNum++;
                        continue;
                    }
                }
                // A segment with exactly one neighbour is an end of the chain. For a chain A-B-C,
                // A and C each have one neighbour and B has two, so l1 = A and l2 = C. With more
                // than two such segments, l2 ends up as the last one found.
                if (nNearNum == 1)
                {
                    if (l1 == null)
                        l1 = pl;
                    else
                        l2 = pl;
                }
            }
            return true;
        }


        /// <summary>
        /// 根据角度判断路的两个端点，确定起点
        /// </summary>
        public bool GetEndpointFromPline(double dblAngle, Polyline l1,Polyline l2)
        { 

            return true;
        }


        /// <summary>
        /// 根据一个点获取最近的箭头块位置
        /// </summary>
        public bool GetNearrestArrowBlock(Point3d pt, List<BlockReference> listText,out double dblAngle)
        {
            dblAngle = 0;
            double dblLenMin = 999999999.0;
            for (int i = 0; i < listText.Count; i++)
            {
                // Only blocks whose name contains this text are considered. dblAngle is the
                // nearest one's Rotation, in radians, and stays 0 when none is found.
                if (listText[i].Name.Contains("箭头"))
                {
                    double diff = listText[i].Position.DistanceTo(pt);
                    if (diff < dblLenMin)
                    {
                        dblLenMin = diff;
                        dblAngle = listText[i].Rotation;
                    }
                }
            }
            if (dblLenMin > 999999)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 根据一个点获取最近的块
        /// </summary>
        public bool IsHaveBlock(Point3d pt, List<BlockReference> listText)
        {
            double dblLenMin = 999999999.0;
            for (int i = 0; i < listText.Count; i++)
            {
                double diff = listText[i].Position.DistanceTo(pt);
                if (diff < dblLenMin)
                {
                    dblLenMin = diff;
                }
            }
            // Reports whether any block's insertion point is within 1.5 units of pt; an empty list
            // gives false.
            if (dblLenMin > 1.5)
            {
                return false;
            }
            return true;
        }

        private void dealcommomWater(List<LayerConfigEntity> layerEntitys, Database db,List<Polyline> listPlines,
            List<MText> listText, List<BlockReference> listBlockReference, List<BlockReference> listBlockArrow)
        {
            CultureInfo objCult = new CultureInfo("en-US");





            string sPublicLayerName = "污水主管";
            // Layer settings come from the configuration entries with keys 1, 2 and 3;
            // FirstOrDefault gives null when a key is missing.
            LayerConfigEntity layerEntityStayWater = layerEntitys.FirstOrDefault(o => o.key == 1);
            sPublicLayerName = layerEntityStayWater.name;
            string sLineType = layerEntityStayWater.LineType;


            string sMPipeLayerName = layerEntitys.FirstOrDefault(o => o.key == 2).name;

            string sMHBlockLayerName = layerEntitys.FirstOrDefault(o => o.key == 3).name;

            Polyline pline_start = null;
            Polyline pline_end = null;
            // Finds the two end segments of the pipe chain; without both of them no rows are
            // added.
            GetTwoPline(listPlines, ref pline_start, ref pline_end);

            double dblAngle = 0;
            if (pline_start == null || pline_end == null)
            {

                return;
            }

            // The arrow block nearest to the first end segment's midpoint gives the flow direction
            // as a rotation angle.
            GetNearrestArrowBlock(MathKit.GetMidPoint3d(pline_start.StartPoint, pline_start.EndPoint), listBlockArrow, out dblAngle);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Point3d ptStart = new Point3d();
            Point3d ptEnd = new Point3d();
            Vector3d ptSE = (pline_start.EndPoint - pline_start.StartPoint).GetNormal();

          
             // GetAngleTo gives an unsigned angle in [0, π], while a block's rotation can run up
             // to 2π, so the arrow is also compared with 2π − angle1. For example, a segment
             // pointing straight down gives angle1 = π/2 and matches an arrow rotated 3π/2.
             double angle1 = ptSE.GetAngleTo(Vector3d.XAxis);
              
            double angle2 = Vector3d.XAxis.GetAngleTo(ptSE);


            if ((MathKit.IsEqual(angle1, dblAngle)) || MathKit.IsEqual(2 * Math.PI - angle1, dblAngle)  )
            {
                doc.Editor.WriteMessage("从始点到末点是管道的行进方向");
                // Compares pline_start's direction with the vector from pline_end's start point to
                // pline_start's end point. When the two match within 0.01 per component, the inner
                // endpoints of this pair become the chain ends; otherwise the outer endpoints do.
                Vector3d en = (pline_start.EndPoint - pline_end.StartPoint).GetNormal();
                if (MathKit.IsEqual(ptSE.X, en.X, 0.01) && MathKit.IsEqual(ptSE.Y, en.Y, 0.01))
                {
                    ptEnd = pline_start.EndPoint;
                    ptStart = pline_end.StartPoint;
                }
                else
                {
                    ptEnd = pline_end.EndPoint;
                    ptStart = pline_start.StartPoint;
                }
            }
            else
            {
                doc.Editor.WriteMessage("从末点到始点是管道的行进方向");
                Vector3d en = (pline_start.EndPoint - pline_end.StartPoint).GetNormal();
                if (MathKit.IsEqual(ptSE.X, en.X, 0.01) && MathKit.IsEqual(ptSE.Y, en.Y, 0.01))
                {
                    ptStart = pline_start.EndPoint;
                    ptEnd = pline_end.StartPoint;
                }
                else
                {
                    ptStart = pline_end.EndPoint;
                    ptEnd = pline_start.StartPoint;
                }
            }
            double totalLen = 0;
            string sDiameter = "";

            foreach (Polyline entity in listPlines)
            {
                double leng = 0;
                double dblDist = 0;
                double dblDist2 = 0;
                if (GetNearrestMText(entity, listText, out sDiameter, out string sLength) && sDiameter.Length >= 2 && sLength.Length >= 2)
                {
                    sDiameter = sDiameter.Substring(2);
                    sLength = sLength.Substring(2);
                    leng = System.Convert.ToDouble(sLength);
                }

                // When a chain end lies on this pipe's start or end point (within 0.1), it moves
                // to the nearest manhole's insertion point, so the total row runs from manhole to
                // manhole.
                BlockReference blkFind = null;
                if (GetNearrestDistBlock(entity.StartPoint, listBlockReference, ref blkFind, out dblDist))
                {

                    if (ptStart.DistanceTo(entity.StartPoint) < 0.1)
                    {
                        ptStart = blkFind.Position;
                    }
                    if (ptEnd.DistanceTo(entity.StartPoint) < 0.1)
                    {
                        ptEnd = blkFind.Position;
                    }
                }
                if (GetNearrestDistBlock(entity.EndPoint, listBlockReference, ref blkFind, out dblDist2))
                {
                    if (ptStart.DistanceTo(entity.EndPoint) < 0.1)
                    {
                        ptStart = blkFind.Position;
                    }
                    if (ptEnd.DistanceTo(entity.EndPoint) < 0.1)
                    {
                        ptEnd = blkFind.Position;
                    }
                }

                // Adds the gaps from both pipe ends to their nearest manholes. For example, 44.0 +
                // 0.6 + 0.5 = 45.1 against a label of 45.2 is within 0.3, so nothing is logged.
                double real_len = entity.Length + dblDist + dblDist2;
                if (!MathKit.IsEqual(real_len, leng, 0.3))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n 真实长度为:({0},实际长度为{1})\n", real_len, leng);
                }
                // The row name is the layer name plus a running index based on the list's current
                // count. The start point is written with three decimals and the end point with
                // one.
                list.Add(new CPipeInfo()
                {
                    PipeName = sPublicLayerName + (list.Count + 1).ToString(),
                    StartPos = entity.StartPoint.ToString("f3", objCult),
                    EndPos = entity.EndPoint.ToString("f1", objCult),
                    Length = leng.ToString("f1", objCult),
                    Diameter = sDiameter
                });
                totalLen += leng;
            }
            // The total row sums the labelled lengths, not the drawn ones; its Diameter is that of
            // the last pipe processed.
            list.Add(new CPipeInfo()
            {
                PipeName = "合计" + sPublicLayerName + (list.Count + 1).ToString(),
                StartPos = ptStart.ToString("f3", objCult),
                EndPos = ptEnd.ToString("f1", objCult),
                Length = totalLen.ToString("f1", objCult),
                Diameter = sDiameter
            });
        }


        /// <summary>
        /// 获取靠近管线端点的文本
        /// </summary>
        void GetNearTextFromPLine(List<Polyline> listPlines, List<DBText> listText, ref List<DBText> listTextNear)
        {
            //计算dbtext和polyline端点的距离
            foreach (DBText l in listText)
            {

                foreach (Polyline p in listPlines)
                {
                    // The break adds each text at most once, even when it lies within 10 units of
                    // several polyline endpoints; matches are appended to the caller's existing
                    // list.
                    if (l.Position.DistanceTo(p.StartPoint) < 10)
                    {
                        listTextNear.Add(l);
                        break;
                    }
                    if (l.Position.DistanceTo(p.EndPoint) < 10)
                    {
                        listTextNear.Add(l);
                        break;
                    }
                }
            }
        }


        private void GetRiverWidth(Transaction transaction, string sPLineLayer, Database db)
        {
            CultureInfo objCult = new CultureInfo("en-US");

            TypedValue[] acTypValAr = new TypedValue[2];
            // Selects dimensions on a fixed layer; the sPLineLayer parameter takes no part in the
            // filter.
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "DIMENSION"), 0);

            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, "平面图标注"), 1);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            Editor acCadEditor = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult res = acCadEditor.SelectAll(acSelFtr);

            // If the prompt status is OK, objects were selected. 
            if (res.Status != PromptStatus.OK)
            {
                return;
            }
            ObjectId[] selectIds = res.Value.GetObjectIds();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            List<AlignedDimension> listAllPLine = new List<AlignedDimension>();
            for (int cnt = 0; cnt < selectIds.Length; cnt++)
            {
                // The "as" cast keeps only aligned dimensions and skips any other dimension type.
                AlignedDimension entity = transaction.GetObject(selectIds[cnt], OpenMode.ForRead) as AlignedDimension;
                if (entity == null)
                    continue;

                listAllPLine.Add(entity);


            }
            // Exactly two aligned dimensions are needed. The one whose text contains "~" goes to
            // width1 and the other to width2, the same boxes GetText fills.
            if (listAllPLine.Count != 2)
            {
                return;
            }
            List<List<AlignedDimension>> listPlines = new List<List<AlignedDimension>>();

            if (listAllPLine[0].DimensionText.Contains("~"))
            {
                width1.Text = listAllPLine[0].DimensionText;
                width2.Text = listAllPLine[1].DimensionText;
            }
            else
            {
                width1.Text = listAllPLine[1].DimensionText;
                width2.Text = listAllPLine[0].DimensionText;
            }

        }

        /// <summary>
        /// 根据管的起点X坐标进行分组
        /// </summary>
        public bool GroupAllPlineByDepth(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {

            bool bFound = false;
            Polyline pllFind = null;
            // Same backward pass, seeding and recursion as GroupAllPline, but the grouping test is
            // an equal start X, which puts vertically stacked segments in one group.
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                pllFind = listPlines[i];
                foreach (var item in groupedPlines)
                {
                    if (IsEqualStartPointInGroup(pllFind, item))
                    {
                        item.Add(pllFind);
                        listPlines.Remove(pllFind);
                        bFound = true;
                        break;
                    }
                }
            }
            //没有找到
            if (!bFound)
            {
                List<Polyline> temp = new List<Polyline>();
                temp.Add(pllFind);
                groupedPlines.Add(temp);
                listPlines.Remove(pllFind);

                if (listPlines.Count > 0)
                {
                    GroupAllPlineByDepth(ref listPlines, ref groupedPlines);
                }
            }
            if (listPlines.Count > 0)
                GroupAllPlineByDepth(ref listPlines, ref groupedPlines);
            return true;
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {

        
            List<LayerConfigEntity> layerEntitys = AppConfigLayerTools.GetLayerEntitys();

            LayerConfigEntity layerEntityStayWater = layerEntitys.FirstOrDefault(o => o.key == 1);
            string sPublicLayerName = layerEntityStayWater.name;
            string sLineType = layerEntityStayWater.LineType;


            string sMPipeLayerName = layerEntitys.FirstOrDefault(o => o.key == 2).name;

            string sMHBlockLayerName = layerEntitys.FirstOrDefault(o => o.key == 3).name;


            // Clears the rows of the previous run from the shared static list before the drawing
            // is scanned again.
            list.Clear();
            // The open transaction is what the GetObject calls inside the three scans rely on; it
            // only reads, and the commit just ends it.
            using (Transaction transaction = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // Runs in this order: chainage and coordinate labels, then the centerline length,
                // then the red-line report.
                GetText("起终点标注");
                GetCenterLineInfo("道路中线");
                GetRedLineInfo("规划审查红线");

                transaction.Commit();
            }

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Sends a LISP "(command ^C)" expression to the drawing's command line to cancel any
            // command still running. The three flags activate the document, leave inactive
            // documents untouched, and echo the string.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.SendStringToExecute("(command ^C)\n", true, false, true);
        }
    }
}
