/*
 * Collects pipe data from the active AutoCAD drawing into two static observable collections that
 * the window's two grids display. The button handler clears both collections and first handles
 * branch pipes: it groups touching polylines on a configured layer and adds one total row per
 * group. It then handles main pipes: for each connected group it finds the two end segments,
 * orients the run from a nearby arrow block's rotation, and reads diameter and length for each
 * segment from the nearest "d=" MText. It adds one row per segment plus a total row, and prints a
 * count of aligned dimensions matched to the group. Finally, polylines on a fixed profile layer
 * are grouped by start X and sampled every 0.1 units against ground polylines, giving one
 * max/min/mean depth row per group.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Globalization;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using MeldaVel.interactive.input;
using MeldaVel.AppConfig;
using CurveModelHelperTrans;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace MeldaVel
{
    /// <summary>
    /// FormCollectPipe.xaml 的交互逻辑
    /// </summary>
    public partial class FormCollectPipe : Window
    {
        /// <summary>
        /// Static, so every instance of the window shares these rows and they outlive the window
        /// until Button_Click clears them. Rows are appended by dealcommomWater and dealSingle. Row
        /// names use list.Count + 1, so numbering runs on across all groups in one collection pass.
        /// </summary>
        public static ObservableCollection<CPipeInfo> list = new ObservableCollection<CPipeInfo>();
        /// <summary>
        /// One row per depth group, appended by dealEveryPipeLineDepth and bound to the second
        /// grid.
        /// </summary>
        public static ObservableCollection<CPipeDepthInfo> listCPipeDepthInfo = new ObservableCollection<CPipeDepthInfo>();
        /// <summary>
        /// Connection tolerance used only by GetTwoPline: two endpoints closer than 2.1 count as
        /// joined. IsNear keeps its own 2.2 tolerance, so grouping and end detection can disagree
        /// for gaps between 2.1 and 2.2.
        /// </summary>
        private double dblDistTol = 2.1;

        public FormCollectPipe()
        {
            this.InitializeComponent();

            // Because the grids bind to the static collections, a newly opened window already
            // shows rows from an earlier run until the button is pressed again.
            DG1.DataContext = list;
            DG2.DataContext = listCPipeDepthInfo;
            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
        }

        void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) //按下ESC键
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }

        public string getProjectName()
        {
            return "示例设计单位";
        }

        /// <summary>
        /// Selects every MTEXT on layer sText in the whole drawing through SelectAll with a
        /// type-and-layer filter. Each entity is opened for read through ObjectId.GetObject, which
        /// uses the database's top transaction, so a transaction must already be open when this is
        /// called. When nothing matches, the selection status is not OK and the list comes back
        /// empty.
        /// </summary>
        public List<MText> GetMText(string sText)
        {
            List<MText> listCompress = new List<MText>();
            Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acadDb = acadDoc.Database;
            var acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var acTypValAr = new TypedValue[2] {
                                                  new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "MTEXT"),
                                                  new TypedValue((int)DxfCode.LayerName, sText)
                                              };

            var acSelFtr = new SelectionFilter(acTypValAr);
            var acSSPrompt = acEd.SelectAll(acSelFtr);
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                var VAxIds = acSSPrompt.Value.GetObjectIds();
                for (int j = 0; j < VAxIds.Length; j++)
                {
                    var curEnt = VAxIds[j].GetObject(OpenMode.ForRead);
                    if (curEnt == null)
                        continue;

                    // The DXF type filter admits only MTEXT, so this cast matches the selection.
                    MText obj = (MText)curEnt;

                    listCompress.Add(obj);
                }
            }

            return listCompress;
        }


        /// <summary>
        /// Same selection as GetMText, but for single-line TEXT entities (DBText) on layer sText.
        /// It needs an open top transaction for the same reason.
        /// </summary>
        public List<DBText> GetText(string sText)
        {
            List<DBText> listCompress = new List<DBText>();
            Document acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acadDb = acadDoc.Database;
            var acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            var acTypValAr = new TypedValue[2] {
                                                  new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "TEXT"),
                                                  new TypedValue((int)DxfCode.LayerName, sText)
                                              };

            var acSelFtr = new SelectionFilter(acTypValAr);
            var acSSPrompt = acEd.SelectAll(acSelFtr);
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                var VAxIds = acSSPrompt.Value.GetObjectIds();
                for (int j = 0; j < VAxIds.Length; j++)
                {
                    var curEnt = VAxIds[j].GetObject(OpenMode.ForRead);
                    if (curEnt == null)
                        continue;

                    DBText obj = (DBText)curEnt;

                    listCompress.Add(obj);
                }
            }

            return listCompress;
        }


        /// <summary>
        /// Finds the "d=" label nearest to the segment and splits it into diameter and length
        /// tokens. Distance is measured from the label's Location to the midpoint of the chord
        /// between the polyline's start and end points, not to a point on its path. Only texts
        /// whose lower-cased content contains "d=" are candidates. For example, "D=400 L=35.5"
        /// becomes "d=400 l=35.5" and yields "d=400" and "l=35.5", so both outputs are lower-case
        /// and keep their prefixes.
        /// </summary>
        public bool GetNearrestMText(Polyline pline, List<MText> listText, out string sTextDiameter, out string sTextLength)
        {
            sTextDiameter = "";
            sTextLength = "";
            Point3d pt = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));
            int nIdx = 0;
            double dblDistMin = 999999999;

            for (int i = 0; i < listText.Count; i++)
            {
                string ptxt = listText[i].Text.ToLower();
                if (!ptxt.Contains("d="))
                    continue;

                double dblDist = listText[i].Location.DistanceTo(pt);
                if (dblDist < dblDistMin)
                {
                    dblDistMin = dblDist;
                    nIdx = i;
                    // The outputs are only overwritten when the nearest-so-far label splits into
                    // exactly two space-separated tokens. If the closest label has one or three
                    // tokens, the outputs keep the values of an earlier, farther candidate, or
                    // stay empty.
                    string[] arrs = ptxt.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                    if (arrs.Length == 2)
                    {
                        sTextDiameter = arrs[0];
                        sTextLength = arrs[1];
                    }
                }
            }

            // dblDistMin keeps its 999999999 start value only when no "d=" text was seen, so the
            // lower 999999 threshold means "not found". Any real distance below that threshold
            // counts as a hit.
            if (dblDistMin > 999999)
                return false;

            return true;
        }


        /// <summary>
        /// Returns the whole TextString of the nearest DBText containing "L=", measured from its
        /// Position to the chord midpoint. The match is case-sensitive, unlike the MText search.
        /// The result is false only when no such text exists, and sText is then empty.
        /// </summary>
        public bool GetNearrestLengthText(Polyline pline, List<DBText> listText, out string sText)
        {
            sText = "";
            Point3d pt = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));
            int nIdx = 0;
            double dblDistMin = 999999999;

            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].TextString.Contains("L="))
                    continue;

                double dblDist = listText[i].Position.DistanceTo(pt);
                if (dblDist < dblDistMin)
                {
                    dblDistMin = dblDist;
                    nIdx = i;
                    sText = listText[i].TextString;
                }
            }
            if (dblDistMin > 999999)
                return false;

            return true;
        }


        /// <summary>
        /// Looks only at block references whose Name contains "井" and returns the one whose
        /// insertion point is nearest to pt, together with that distance. When no name matches,
        /// dblDist stays 0 and blkFind is left as passed in. dealcommomWater relies on the 0 so
        /// that a missing block adds nothing to a segment's length.
        /// </summary>
        public bool GetNearrestDistBlock(Point3d pt, List<BlockReference> listText, ref BlockReference blkFind, out double dblDist)
        {
            dblDist = 0;
            int nIdx = 0;
            double dblDistMin = 999999999;

            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("井"))
                    continue;

                double dblDistCur = listText[i].Position.DistanceTo(pt);
                if (dblDistCur < dblDistMin)
                {
                    dblDistMin = dblDistCur;
                    nIdx = i;
                }
            }

            if (dblDistMin > 999999)
                return false;

            dblDist = dblDistMin;

            blkFind = listText[nIdx];

            return true;
        }

        /// <summary>
        /// Tests both the start and the end point of every polyline and writes the single closest
        /// endpoint to ptOut. Ties keep the earlier candidate because the comparison is strict, and
        /// a start point wins over the end point of the same polyline. With an empty list, ptOut is
        /// not touched and the result is false.
        /// </summary>
        public bool GetNearrestDistPLinePoint(Point3d pt, List<Polyline> listText, ref Point3d ptOut)
        {
            int nIdx = 0;
            double dblDistMin = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                double dblDistCur = listText[i].StartPoint.DistanceTo(pt);
                if (dblDistCur < dblDistMin)
                {
                    dblDistMin = dblDistCur;
                    nIdx = i;
                    ptOut = listText[i].StartPoint;
                }
                dblDistCur = listText[i].EndPoint.DistanceTo(pt);
                if (dblDistCur < dblDistMin)
                {
                    dblDistMin = dblDistCur;
                    nIdx = i;
                    ptOut = listText[i].EndPoint;
                }
            }

            if (dblDistMin > 999999)
                return false;

            return true;
        }


        /// <summary>
        /// Two polylines touch when any of the four endpoint pairs is closer than 2.2. For example,
        /// l1 ending at (10,0) and l2 starting at (11.5,0) are 1.5 apart, so the result is true.
        /// Interior vertices are never tested.
        /// </summary>
        public bool IsNear(Polyline l1, Polyline l2)
        {
            double dblTol = 2.2;
            if (l1.StartPoint.DistanceTo(l2.StartPoint) < dblTol)
                return true;
            if (l1.StartPoint.DistanceTo(l2.EndPoint) < dblTol)
                return true;

            if (l1.EndPoint.DistanceTo(l2.StartPoint) < dblTol)
                return true;
            if (l1.EndPoint.DistanceTo(l2.EndPoint) < dblTol)
                return true;

            return false;
        }

        /// <summary>
        /// True when l1 touches at least one member of the group; an empty group gives false.
        /// </summary>
        public bool IsInGroupNear(Polyline l1, List<Polyline> arrs)
        {
            foreach(Polyline l2 in arrs)
            {
                if (IsNear(l1, l2))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only the X of the start points is compared, within 0.01, and Y is ignored. Profile
        /// polylines that begin at the same station but at different heights therefore fall into
        /// one group. This is the membership test for GroupAllPlineByDepth.
        /// </summary>
        public bool IsEqualStartPointInGroup(Polyline l1, List<Polyline> arrs)
        {
            foreach (Polyline l2 in arrs)
            {
                if (MathKit.IsEqual(l2.StartPoint.X, l1.StartPoint.X, 0.01))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Splits listPlines into connected groups and empties listPlines as it goes. Each pass
        /// appends any polyline that touches an existing group. If a pass attaches nothing, the
        /// last polyline examined (index 0) seeds a new group. The method then recurses while
        /// polylines remain. Example: a chain [A,B,C] with no groups: pass 1 seeds [A]; the next
        /// pass attaches B; the next attaches C. The result is one group, [A,B,C].
        /// </summary>
        public bool GroupAllPline(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool bFound = false;
            Polyline line = null;
            // Iterating from the end keeps the remaining indices valid after Remove deletes the
            // current element.
            for (int j = listPlines.Count - 1; j >= 0; j--)
            {
                line = listPlines[j];

                foreach (List<Polyline> arrs in groupedPlines)
                {
                    if (IsInGroupNear(line, arrs))
                    {
                        arrs.Add(line);
                        listPlines.Remove(line);

                        bFound = true;
                        break;
                    }
                }
            }
            // Nothing in this pass touched an existing group, so a new group is started from the
            // polyline examined last.
            if (!bFound)
            {
                List<Polyline> arrsLast = new List<Polyline>();
                arrsLast.Add(line);
                groupedPlines.Add(arrsLast);
                listPlines.Remove(line);

                if (listPlines.Count > 0)
                {
                    GroupAllPline(ref listPlines, ref groupedPlines);
                }
            }

            // When the seed branch's own recursion has run, the list is already empty and this
            // second call is skipped. It matters only after a pass that attached something but
            // left polylines that were not yet reachable.
            if (listPlines.Count > 0)
            {
                GroupAllPline(ref listPlines, ref groupedPlines);
            }

            return true;
        }

        /// <summary>
        /// Finds the two ends of a connected run. For each polyline it counts the other polylines
        /// that touch either of its endpoints within dblDistTol, and the continue statements count
        /// each neighbour once. A polyline with exactly one neighbour is an end. The first end
        /// found goes to l1 and every later one overwrites l2. Example: chain A-B-C gives counts 1,
        /// 2, 1, so l1 = A and l2 = C. A lone polyline has count 0, so both stay null.
        /// </summary>
        public bool GetTwoPline(List<Polyline> listPlines, ref Polyline l1, ref Polyline l2)
        {
            //寻找始点处的PLINE        
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline lb = listPlines[i];
                Point3d pt1 = lb.StartPoint;
                Point3d pt2 = lb.EndPoint;

                int nCnt = 0;
                //判断pt1是否有没有接壤的其它管段
                foreach (Polyline lp in listPlines)
                {
                    if (lp.Id == lb.Id)
                        continue;

                    //从末点来判断
                    //一对匹配
                    double dbls = pt2.DistanceTo(lp.StartPoint);
                    double dble = pt2.DistanceTo(lp.EndPoint);
                    if (dbls < dblDistTol || dble < dblDistTol)
                    {
                        nCnt++;
                        continue;
                    }

                    //从始点来判断
                    dbls = pt1.DistanceTo(lp.StartPoint);
                    dble = pt1.DistanceTo(lp.EndPoint);
                    if (dbls < dblDistTol || dble < dblDistTol)
                    {
                        nCnt++;
                        continue;
                    }
                }
                if (nCnt == 1)
                {
                    if (l1 == null)
                    {
                        l1 = lb;
                    }
                    else
                    {
                        l2 = lb;
                    }
                }
            }
            return true;
        }

        public bool GetEndpointFromPline(double dblAngle, Polyline l1, Polyline l2)
        {
            return true;
        }

        /// <summary>
        /// Returns the Rotation of the nearest block whose Name contains "箭头", measured from its
        /// insertion point. BlockReference.Rotation is in radians. When no arrow block exists the
        /// angle stays 0, and the only caller ignores the return value, so 0 is then used as the
        /// arrow direction.
        /// </summary>
        public bool GetNearrestArrowBlock(Point3d pt, List<BlockReference> listText, out double dblAngle)
        {
            dblAngle = 0;
            double dblDistMin = 999999999;

            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("箭头"))
                    continue;

                double dblDist = listText[i].Position.DistanceTo(pt);
                if (dblDist < dblDistMin)
                {
                    dblDistMin = dblDist;
                    dblAngle = listText[i].Rotation;
                }
            }

            if (dblDistMin > 999999)
                return false;

            return true;
        }

        /// <summary>
        /// True when any block in the list, whatever its name, has its insertion point within 1.5
        /// of pt. An empty list gives false.
        /// </summary>
        public bool IsHaveBlock(Point3d pt, List<BlockReference> listText)
        {
            double dblDistMin = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                double dblDistCur = listText[i].Position.DistanceTo(pt);
                if (dblDistCur < dblDistMin)
                {
                    dblDistMin = dblDistCur;
                }
            }

            if (dblDistMin > 1.5)
                return false;

            return true;
        }


        /// <summary>
        /// Handles the branch pipes. Configuration key 6 gives the pipe layer and linetype, key 8
        /// the label text layer, and key 7 the block layer. Matching polylines are grouped by
        /// connectivity. Each group gets the labels lying near its endpoints and is summarised by
        /// dealSingle. Each FirstOrDefault result is dereferenced directly, so all three keys must
        /// be present in the configuration.
        /// </summary>
        private void dealSupportWater(List<LayerConfigEntity> layerEntitys, Database acadDb)
        {
            LayerConfigEntity layerEntity = layerEntitys.FirstOrDefault(o => o.key == 6);     //支线管的层名字
            string sLayerSUpportPipe = layerEntity.name;
            string sLayerSupportLine = layerEntity.LineType;

            layerEntity = layerEntitys.FirstOrDefault(o => o.key == 8);//标注层
            string sLayerMType = layerEntity.name;

            layerEntity = layerEntitys.FirstOrDefault(o => o.key == 7);//管道井点定位层
            string sLayerMJing = layerEntity.name;

            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US");

            //
            // 获得连接线类型的PLine
            //
            var acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // Group code -4 carries the filter's logical operators and group code 6 is the
            // linetype name. An entity must be an LWPOLYLINE on the branch layer and must use
            // either the configured linetype or ByLayer. Polylines with any other explicit
            // linetype are skipped.
            var acTypValAr = new TypedValue[] {
                                                  new TypedValue(-4, "<and"),
                                                  new TypedValue(-4, "<and"),
                                                  new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"),
                                                  new TypedValue((int)DxfCode.LayerName, sLayerSUpportPipe),
                                                  new TypedValue(-4, "and>"),
                                                  new TypedValue(-4, "<or"),//连续线
                                                  new TypedValue(6, sLayerSupportLine),
                                                  new TypedValue(6, "ByLayer"),
                                                  new TypedValue(-4, "or>"),
                                                  new TypedValue(-4, "and>")

                                              };
            var acSelFtrNext = new SelectionFilter(acTypValAr);
            var acSSPromptNext = acEd.SelectAll(acSelFtrNext);
            if (acSSPromptNext.Status != PromptStatus.OK)
                return;

            ObjectId[] ids = acSSPromptNext.Value.GetObjectIds();
            // The transaction makes GetObject work inside GetText and the loop below. Nothing is
            // modified, so disposing it without Commit is enough.
            using (Transaction myT = acadDb.TransactionManager.StartTransaction())
            {

                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                List<BlockReference> listCompress = CommonDeal.GetBlockList(sLayerMJing);
                List<DBText> listText = GetText(sLayerMType);
                // Without any label text on the annotation layer, no branch rows are produced at
                // all.
                if (listText.Count == 0)
                    return;

                List<Polyline> listPlines = new List<Polyline>();
                for (int i = 0; i < ids.Length; i++)
                {
                    // The LWPOLYLINE filter guarantees every selected entity is a Polyline.
                    Polyline acEnt = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                    listPlines.Add(acEnt);
                }

                List<List<Polyline>> groupedPlines = new List<List<Polyline>>();
                GroupAllPline(ref listPlines, ref groupedPlines);

                foreach (List<Polyline> larrs in groupedPlines)
                {
                    List<DBText> listTextGrp = new List<DBText>();
                    GetNearTextFromPLine(larrs, listText, ref listTextGrp);
                    dealSingle(larrs, listTextGrp, listCompress);
                }
            }
        }

        /// <summary>
        /// Builds the rows for one connected group of main pipes. It picks the two end segments and
        /// uses the arrow rotation to decide which end is upstream. Each segment's labelled length
        /// is checked against its measured length plus well offsets, and a row is appended per
        /// segment. A total row follows, with the run's start and end snapped to the well blocks.
        /// sName, from config key 1, prefixes the row names and labels the dimension count.
        /// </summary>
        private void dealcommomWater(List<LayerConfigEntity> layerEntitys, Database acadDb, List<Polyline> listPlines, List<MText> listText, List<BlockReference> listBlockReference, List<BlockReference> listBlockArrow)
        {
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US");
            //获取层
            string sName = "污水主管";
            LayerConfigEntity layerEntity = layerEntitys.FirstOrDefault(o => o.key == 1);
            sName = layerEntity.name;
            string sLineType = layerEntity.LineType;

            layerEntity = layerEntitys.FirstOrDefault(o => o.key == 2);
            string sLayerText = layerEntity.name;

            layerEntity = layerEntitys.FirstOrDefault(o => o.key == 3);
            string sLayer = layerEntity.name;


            Polyline l1 = null;
            Polyline l2 = null;
            GetTwoPline(listPlines, ref l1, ref l2);

            //--------------简单处理, 求箭头角度-------
            double dblAngle = 0;
            // A group with fewer than two end segments, such as a single segment or a closed loop,
            // produces no rows.
            if (l1 == null || l2 == null)
                return;
            // The arrow searched for is the one nearest the chord midpoint of the first end
            // segment.
            GetNearrestArrowBlock(MathKit.GetMidPoint3d(l1.StartPoint, l1.EndPoint), listBlockArrow, out dblAngle);

            Document acDocCureent = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Point3d ptStart = new Point3d();
            Point3d ptEnd = new Point3d();
            //方向处理
            Vector3d v1 = (l1.EndPoint - l1.StartPoint).GetNormal();
            // GetAngleTo returns an unsigned angle between 0 and π, while a block rotation ranges
            // over a full turn. The test therefore also accepts 2π − ang1. Example: l1 pointing
            // along −Y gives ang1 = π/2, and an arrow rotated 3π/2 matches through 2π − π/2.
            double ang1 = v1.GetAngleTo(Vector3d.XAxis);
            double ang2 = Vector3d.XAxis.GetAngleTo(v1);

            if (MathKit.IsEqual(ang1, dblAngle) || MathKit.IsEqual(System.Math.PI * 2 - ang1, dblAngle))
            {
                acDocCureent.Editor.WriteMessage("从始点到末点是管道的行进方向");

                // v2 is the direction from l2's start to l1's end. Example: l1 runs (20,0)→(30,0)
                // and l2 runs (0,0)→(10,0). Then v2 = (1,0), which equals v1, so the run goes from
                // (0,0) to (30,0). Otherwise it is taken from l1's start to l2's end.
                Vector3d v2 = (l1.EndPoint - l2.StartPoint).GetNormal();

                if (MathKit.IsEqual(v1.X, v2.X, 0.01) && MathKit.IsEqual(v1.Y, v2.Y, 0.01))
                {
                    ptStart = l2.StartPoint;
                    ptEnd = l1.EndPoint;
                }
                else
                {
                    ptStart = l1.StartPoint;
                    ptEnd = l2.EndPoint;
                }
            }
            else
            {
                // Same geometric test as above, but the start and end are swapped because the flow
                // runs against l1's vertex order.
                acDocCureent.Editor.WriteMessage("从末点到始点是管道的行进方向");

                Vector3d v2 = (l1.EndPoint - l2.StartPoint).GetNormal();
                if (MathKit.IsEqual(v1.X, v2.X, 0.01) && MathKit.IsEqual(v1.Y, v2.Y, 0.01))
                {
                    ptEnd = l2.StartPoint;
                    ptStart = l1.EndPoint;
                }
                else
                {
                    ptEnd = l1.StartPoint;
                    ptStart = l2.EndPoint;
                }
            }

            double dblSum = 0;
            // sText lives outside the loop, so the total row below takes the diameter read for the
            // last segment.
            string sText = "";
            foreach (Polyline lb in listPlines)
            {
                double dblLenNeed = 0, dblLenDiameterH = 0, dblLenDiameterE = 0;
                string sValue;
                // The length check guards Substring(2), which strips the "d=" and "l=" prefixes.
                // For example, "d=400" and "l=35.5" become "400" and 35.5. When no usable label is
                // found, dblLenNeed stays 0.
                if (GetNearrestMText(lb, listText, out sText, out sValue) && sText.Length >= 2 && sValue.Length >= 2)
                {
                    sText = sText.Substring(2);
                    sValue = sValue.Substring(2);
                    dblLenNeed = Convert.ToDouble(sValue);
                }

                BlockReference bRef = null;
                // The distance from each segment end to its nearest well block is added to the
                // measured length. If the run's start or end sits on this segment end (within
                // 0.1), it is moved onto that block's insertion point.
                if (GetNearrestDistBlock(lb.StartPoint, listBlockReference, ref bRef, out dblLenDiameterH))
                {
                    if (ptStart.DistanceTo(lb.StartPoint) < 0.1)
                    {
                        ptStart = bRef.Position;
                    }
                    if (ptEnd.DistanceTo(lb.StartPoint) < 0.1)
                    {
                        ptEnd = bRef.Position;
                    }
                }
                if (GetNearrestDistBlock(lb.EndPoint, listBlockReference, ref bRef, out dblLenDiameterE))
                {
                    if (ptStart.DistanceTo(lb.EndPoint) < 0.1)
                    {
                        ptStart = bRef.Position;
                    }
                    if (ptEnd.DistanceTo(lb.EndPoint) < 0.1)
                    {
                        ptEnd = bRef.Position;
                    }
                }

                // Example: a polyline of length 34.0 with wells 0.8 and 0.9 from its ends gives
                // 35.7. Against a label of 35.5 the difference is 0.2, which is within 0.3, so no
                // message is printed. A segment without a label is compared with 0 and is always
                // reported.
                double dblL123 = lb.Length + dblLenDiameterH + dblLenDiameterE;
                if (!MathKit.IsEqual(dblL123, dblLenNeed, 0.3))
                {
                    Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                    acEd.WriteMessage("\n 真实长度为:({0},实际长度为{1})\n", dblL123, dblLenNeed);
                }
                //计算
                list.Add(new CPipeInfo()
                {
                    PipeName = sName + (list.Count + 1).ToString(),
                    StartPos = lb.StartPoint.ToString("f3", provider),
                    EndPos = lb.EndPoint.ToString("f1", provider),
                    Length = dblLenNeed.ToString("f1", provider),
                    Diameter = sText
                });
                // The total sums the labelled lengths, not the measured ones.
                dblSum += dblLenNeed;
            }

            list.Add(new CPipeInfo()
            {
                PipeName = "合计" + sName + (list.Count + 1).ToString(),
                StartPos = ptStart.ToString("f3", provider),
                EndPos = ptEnd.ToString("f1", provider),
                Length = dblSum.ToString("f1", provider),
                Diameter = sText
            });

            dealCenterLineDim(sName, acadDb, listPlines);
        }


        /// <summary>
        /// Adds each text whose Position lies within 10 units of any endpoint of any polyline in
        /// the group. The break stops a text from being added twice in one call. A text near two
        /// groups still lands in both groups' lists, because each group gets its own call.
        /// </summary>
        private void GetNearTextFromPLine(List<Polyline> listPlines, List<DBText> listText, ref List<DBText> listTextNear)
        {
            foreach (DBText b in listText)
            {
                foreach (Polyline l in listPlines)
                {
                    if (b.Position.DistanceTo(l.StartPoint) < 10)
                    {
                        listTextNear.Add(b);
                        break;
                    }
                    else if (b.Position.DistanceTo(l.EndPoint) < 10)
                    {
                        listTextNear.Add(b);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Summarises one branch group as a single total row. The labels, sorted by their strings,
        /// supply the run's first and last positions, which are then snapped to the nearest
        /// polyline endpoints. The length is each polyline's length plus 1 for every end that has
        /// any block within 1.5. Example: a 12.0 polyline with blocks at both ends contributes
        /// 14.0. The diameter is fixed at "400".
        /// </summary>
        private void dealSingle(List<Polyline> listPlines, List<DBText> listText, List<BlockReference> listBlockReference)
        {
            Document acDocCureent = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (listText.Count == 0)
            {
                return;
            }
            // The sort is in place and changes the caller's list. The first and last entries after
            // sorting become the run's endpoints.
            listText.Sort((x, y) => x.TextString.CompareTo(y.TextString));

            Point3d ptStart = listText[0].Position;
            Point3d ptEnd = listText.Last().Position;


            double dblSum = 0;
            foreach (Polyline l in listPlines)
            {
                double dblCnt = 0;
                if (IsHaveBlock(l.StartPoint, listBlockReference))
                {
                    dblCnt += 1;
                }
                if (IsHaveBlock(l.EndPoint, listBlockReference))
                {
                    dblCnt += 1;
                }


                dblSum += l.Length + dblCnt;
            }

            Point3d ptDistStartPline = new Point3d();
            Point3d ptDistEndPline = new Point3d();
            // The label positions are replaced by the closest polyline endpoints, so the row
            // reports points on the pipe itself.
            GetNearrestDistPLinePoint(ptStart, listPlines, ref ptDistStartPline);
            GetNearrestDistPLinePoint(ptEnd, listPlines, ref ptDistEndPline);

            CultureInfo provider = new System.Globalization.CultureInfo("en-US");
            string sDiameter = "400";
            //计算
            list.Add(new CPipeInfo()
            {
                PipeName = "合计给水管" + (list.Count + 1).ToString(),
                StartPos = ptDistStartPline.ToString("f3", provider),
                EndPos = ptDistEndPline.ToString("f1", provider),
                Length = dblSum.ToString("f1", provider),
                Diameter = sDiameter
            });


            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acadDb = acDoc.Database;

            // The literal "给水管" is used only in the printed dimension count.
            dealCenterLineDim("给水管", acadDb, listPlines);
        }

        /// <summary>
        /// Counts aligned dimensions on layer "0" that sit on the group's polylines; the only
        /// output is a message. A dimension matches a polyline when XLine1Point or XLine2Point lies
        /// within 0.5 of MathKit.GetFootOfPerpendicular(XLine1Point, start, end), which is taken
        /// against the chord from start to end. A matched dimension is removed, so it is counted
        /// for one polyline at most.
        /// </summary>
        private void dealCenterLineDim(string sPLineLayer, Database acadDb, List<Polyline> listPlines)
        {
            CultureInfo provider = new System.Globalization.CultureInfo("en-US");

            var acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var acTypValAr = new TypedValue[] {
                                                  new TypedValue((int)DxfCode.Start, "DIMENSION"),
                                                  new TypedValue((int)DxfCode.LayerName, "0"),
                                              };
            var acSelFtrNext = new SelectionFilter(acTypValAr);
            var acSSPromptNext = acEd.SelectAll(acSelFtrNext);
            if (acSSPromptNext.Status != PromptStatus.OK)
                return;

            ObjectId[] ids = acSSPromptNext.Value.GetObjectIds();
            using (Transaction myT = acadDb.TransactionManager.StartTransaction())
            {

                Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                List<AlignedDimension> listCenterLineDIMs = new List<AlignedDimension>();
                for (int i = 0; i < ids.Length; i++)
                {
                    // The as-cast drops every dimension type other than AlignedDimension, such as
                    // rotated or radial dimensions.
                    AlignedDimension acEnt = myT.GetObject(ids[i], OpenMode.ForRead) as AlignedDimension;
                    if (acEnt == null)
                        continue;

                    listCenterLineDIMs.Add(acEnt);
                }

                List<List<AlignedDimension>> listDIMGrp = new List<List<AlignedDimension>>();

                int nCommDimCnt = 0;
                foreach (Polyline l in listPlines)
                {
                    foreach (AlignedDimension disDim in listCenterLineDIMs)
                    {
                        //判断是否相等
                        Point3d pt = MathKit.GetFootOfPerpendicular(disDim.XLine1Point, l.StartPoint, l.EndPoint);
                        if (disDim.XLine1Point.DistanceTo(pt) < 0.5 ||
                                disDim.XLine2Point.DistanceTo(pt) < 0.5)
                        {
                            nCommDimCnt++;
                            // Removing from the list being enumerated would make the next MoveNext
                            // throw, so the break that follows is required.
                            listCenterLineDIMs.Remove(disDim);
                            break;
                        }

                    }
                }

                Editor acEdResult = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                acEdResult.WriteMessage("\n {0}关联的对齐标注，数量为{1})\n", sPLineLayer, nCommDimCnt);
            }
        }

        /// <summary>
        /// Same pass-and-recurse grouping as GroupAllPline, and it also empties listPlines.
        /// Membership here is a start point X equal to some member's start X within 0.01, not
        /// endpoint contact.
        /// </summary>
        public bool GroupAllPlineByDepth(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool bFound = false;
            Polyline line = null;
            for (int j = listPlines.Count - 1; j >= 0; j--)
            {
                line = listPlines[j];

                foreach (List<Polyline> arrs in groupedPlines)
                {
                    if (IsEqualStartPointInGroup(line, arrs))
                    {
                        arrs.Add(line);
                        listPlines.Remove(line);

                        bFound = true;
                        break;
                    }
                }
            }
            if (!bFound)
            {
                List<Polyline> arrsLast = new List<Polyline>();
                arrsLast.Add(line);
                groupedPlines.Add(arrsLast);
                listPlines.Remove(line);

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
        /// Computes cover depth for the profile pipes. Ground lines come from layer "设计地面线". Pipes
        /// come from layer "污水纵断主管" with linetype Continuous or ByLayer. Pipes are grouped by start
        /// X, and each group is passed on with a 1-based index. It opens no transaction of its own,
        /// so its GetObject calls depend on the transaction Button_Click holds open around it.
        /// </summary>
        private void GetDepthInfo()
        {
            //处理设计地面线的问题。
            var acTypValArGround = new TypedValue[2] {
                                                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"),
                                                new TypedValue((int)DxfCode.LayerName, "设计地面线")
                                            };
            var acEdGround = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Polyline l1Ground = null;
            List<Polyline> listPlineDesignGround = new List<Polyline>();

            var acSelFtrGround = new SelectionFilter(acTypValArGround);
            var acSSPromptGround = acEdGround.SelectAll(acSelFtrGround);
            if (acSSPromptGround.Status == PromptStatus.OK)
            {
                var idsGround = acSSPromptGround.Value.GetObjectIds();
                for (int i = 0; i < idsGround.Length; i++)
                {
                    l1Ground = (Polyline)idsGround[i].GetObject(OpenMode.ForRead);
                    listPlineDesignGround.Add(l1Ground);
                }
            }

            //获得所有污水主管管道
            //
            // 获得连接线类型的PLine
            //            
            string sLayerSUpportPipe = "污水纵断主管";
            string sLayerSupportLine = "Continuous";


            // DxfCode.LinetypeName has the value 6, the same group code the other filters write as
            // a literal.
            var acTypValAr = new TypedValue[] {
                                                  new TypedValue(-4, "<and"),
                                                  new TypedValue(-4, "<and"),
                                                  new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"),
                                                  new TypedValue((int)DxfCode.LayerName, sLayerSUpportPipe),
                                                  new TypedValue(-4, "and>"),
                                                  new TypedValue(-4, "<or"),
                                                  new TypedValue((int)DxfCode.LinetypeName, sLayerSupportLine),
                                                  new TypedValue(6, "ByLayer"),
                                                  new TypedValue(-4, "or>"),
                                                  new TypedValue(-4, "and>")
                                              };
            CultureInfo provider = new System.Globalization.CultureInfo("en-US");

            var acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var acSelFtrNext = new SelectionFilter(acTypValAr);
            var acSSPromptNext = acEd.SelectAll(acSelFtrNext);
            if (acSSPromptNext.Status != PromptStatus.OK)
                return;

            ObjectId[] ids = acSSPromptNext.Value.GetObjectIds();

            List<Polyline> listPlines = new List<Polyline>();
            for (int i = 0; i < ids.Length; i++)
            {
                Polyline acEnt = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                listPlines.Add(acEnt);
            }
            List<List<Polyline>> listPolines = new List<List<Polyline>>();

            GroupAllPlineByDepth(ref listPlines, ref listPolines);
            if (listPolines.Count == 0)
                return;

            int nCnt = 0;
            foreach (List<Polyline> l in listPolines)
            {
                nCnt++;//获得PLINE的在覆土中的位置
                dealEveryPipeLineDepth(nCnt, listPlineDesignGround, l);
            }
        }

        /// <summary>
        /// For one group, takes the polyline whose start point has the greatest Y and samples it
        /// every 0.1 units along its length. For each sample it finds a ground segment spanning the
        /// sample's X and measures the vertical gap, divided by the scale typed in yscale. Example:
        /// with yscale 10, a drawn gap of 25 gives a depth of 2.5. The highest, lowest and mean
        /// depths become one row.
        /// </summary>
        private void dealEveryPipeLineDepth(int idxGrp, List<Polyline> listPlineRef, List<Polyline> ids)
        {
            //求最上侧
            Polyline pUp = null;
            foreach (Polyline l in ids)
            {
                if (pUp == null)
                {
                    pUp = l;
                    continue;
                }
                // Ties on start Y keep the earlier polyline.
                if (pUp.StartPoint.Y < l.StartPoint.Y)
                {
                    pUp = l;
                }
            }
            if (pUp == null)
                return;

            double dbl = 0.1;
            double dblLenth = pUp.Length;
            double dblYScale = System.Convert.ToDouble(yscale.Text);

            int cnt = 0;
            List<CSoilInfo> listSoilInfo = new List<CSoilInfo>();
            System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US");

            double dblSumg = 0;
            while (true)
            {
                // Samples run from 0 up to the full length. Example: a length of 0.25 gives
                // samples at 0, 0.1 and 0.2, then stops when 0.25 − 0.3 is negative. Even a
                // zero-length polyline yields one sample, so the First calls further down always
                // have a row to work with.
                double dblDist = dblLenth - cnt * dbl;
                if (dblDist < 0)
                    break;

                Point3d pt = pUp.GetPointAtDist(cnt * dbl);
                cnt++;

                Point3dCollection ptsIntersect = new Point3dCollection();
                double dblYDepth = -1;

                //判断当前点，落在那个区间段。
                foreach (Polyline l in listPlineRef)
                {
                    int nCnt = (int)l.NumberOfVertices;
                    // Only the NumberOfVertices − 1 open segments are visited. The X test further
                    // down only matches segments whose start X is not greater than their end X.
                    for (int i = 0; i < nCnt - 1; i++)
                    {
                        var ln = l.GetLineSegmentAt(i);
                        if (MathKit.Greaterthan_Or_Equal(pt.X, ln.StartPoint.X, 0.01) && MathKit.Lessthan_Or_Equal(pt.X, ln.EndPoint.X, 0.01))
                        {
                            GeolibAdapter.XDBBoundLine l1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ln.StartPoint, ln.EndPoint);
                            // The probe is a bounded segment running 10 units straight up from the
                            // sample. The first branch therefore only finds ground lying above the
                            // pipe within that reach.
                            GeolibAdapter.XDBBoundLine l2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt, pt + 10.0 * Vector3d.YAxis);
                            GeolibAdapter.XDBXYZ ptOut = new GeolibAdapter.XDBXYZ();
                            bool bRet = GeolibAdapter.CGeo.getInterPoint(l1, l2, ptOut);
                            if (bRet)
                            {
                                Point3d ptIn = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(ptOut);

                                dblYDepth = pt.DistanceTo(ptIn) / dblYScale;
                                break;
                            }
                            else
                            {
                                //有些直线ln是倾斜的，需要计算
                                double dblDist2 = MathKit.GetDisFromPointToLine(ln.StartPoint, ln.EndPoint, pt);
                                if (dblDist2 > 0.01)
                                {
                                    dblYDepth = dblDist2 / dblYScale;
                                    break;
                                }
                            }
                        }
                    }

                    // The search stops at the first ground polyline that gives a positive depth. A
                    // sample that matches nothing keeps −1, and that −1 is stored and added into
                    // the sum used for the mean.
                    if (dblYDepth > 0)
                        break;
                }

                listSoilInfo.Add(new CSoilInfo()
                {
                    index = (cnt - 1),
                    xinfo = pt.X.ToString("f1", provider),
                    depth = dblYDepth.ToString("f3", provider),
                });

                dblSumg += dblYDepth;
            }

            //求最大的
            string vmax = listSoilInfo.OrderByDescending(t => Convert.ToDouble(t.depth, provider)).First().depth;
            CSoilInfo cur = listSoilInfo.Where(x => x.depth == vmax).FirstOrDefault();
            // index was set to the sample's position in listSoilInfo, so indexing by it reaches
            // the same row that was found.
            listSoilInfo[cur.index].status = "我是最大覆土深度";

            string vmin = listSoilInfo.OrderBy(t => Convert.ToDouble(t.depth, provider)).First().depth;
            CSoilInfo min = listSoilInfo.Where(x => x.depth == vmin).FirstOrDefault();
            listSoilInfo[min.index].status = "我是最小覆土深度";


            // The X of the minimum-depth sample goes into StartPos and the X of the maximum goes
            // into EndPos. The mean divides the sum by cnt, the number of samples.
            listCPipeDepthInfo.Add(
            new CPipeDepthInfo()
                {
                    PipeName = idxGrp,
                    EndPos = listSoilInfo[cur.index].xinfo, depthMax = listSoilInfo[cur.index].depth,
                    StartPos = listSoilInfo[min.index].xinfo, depthMin = listSoilInfo[min.index].depth,
                    depthCommon = (dblSumg / cnt).ToString("f3", provider)
                });

        }


        /// <summary>
        /// 收集数据
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            //根据别名得到层信息
            string sName = "污水主管";
            // Configuration key 1 gives the main pipe layer and linetype, key 2 the label layer,
            // and key 3 the arrow block layer. Each FirstOrDefault result is dereferenced
            // directly, so these keys must exist.
            List<LayerConfigEntity> layerEntitys = AppConfigLayerTools.GetLayerEntitys();
            LayerConfigEntity layerEntity = layerEntitys.FirstOrDefault(o => o.key == 1);

            sName = layerEntity.name;
            string sLineType = layerEntity.LineType;

            layerEntity = layerEntitys.FirstOrDefault(o => o.key == 2);
            string sLayerText = layerEntity.name;

            layerEntity = layerEntitys.FirstOrDefault(o => o.key == 3);
            string sLayer = layerEntity.name;

            // Both grids are emptied before any processing, so each click shows only the current
            // drawing's results.
            list.Clear();
            listCPipeDepthInfo.Clear();

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acadDb = acDoc.Database;

            // Branch pipes are processed first, under their own transaction and before the
            // document lock below is taken.
            dealSupportWater(layerEntitys, acadDb);


            //处理主管
            var acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var acTypValAr = new TypedValue[] {
                                                  new TypedValue(-4, "<and"),
                                                  new TypedValue(-4, "<and"),
                                                  new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE"),
                                                  new TypedValue((int)DxfCode.LayerName, sName),
                                                  new TypedValue(-4, "and>"),
                                                  new TypedValue(-4, "<or"),
                                                  new TypedValue(6, sLineType),
                                                  new TypedValue(6, "ByLayer"),
                                                  new TypedValue(-4, "or>"),
                                                  new TypedValue(-4, "and>")

                                              };
            var acSelFtrNext = new SelectionFilter(acTypValAr);
            var acSSPromptNext = acEd.SelectAll(acSelFtrNext);
            // If no main pipes match, the method returns here, so the branch rows stay but no main
            // or depth rows are produced.
            if (acSSPromptNext.Status != PromptStatus.OK)
                return;

            ObjectId[] ids = acSSPromptNext.Value.GetObjectIds();

            // The lock is needed because this runs from a window event rather than a command. The
            // transaction is what lets every ObjectId.GetObject call reached from here, including
            // those in GetDepthInfo, find a top transaction.
            using (Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            using (Transaction myT = acadDb.TransactionManager.StartTransaction())
            {
                List<MText> listCompress = GetMText(sLayerText);
                List<BlockReference> listArrow = CommonDeal.GetBlockList(sLayer);

                // The well blocks are collected from the label layer (key 2), the same layer the
                // MText labels come from.
                List<BlockReference> listJingWell = CommonDeal.GetBlockList(sLayerText);


                List<Polyline> listPlines = new List<Polyline>();
                for (int i = 0; i < ids.Length; i++)
                {
                    Polyline acEnt = (Polyline)ids[i].GetObject(OpenMode.ForRead);
                    listPlines.Add(acEnt);
                }

                List<List<Polyline>> groupedPlines = new List<List<Polyline>>();
                GroupAllPline(ref listPlines, ref groupedPlines);

                foreach (List<Polyline> larrs in groupedPlines)
                {
                    dealcommomWater(layerEntitys, acadDb, larrs, listCompress, listJingWell, listArrow);
                }

                GetDepthInfo();

                // Commit ends the transaction; the entities were only opened for read.
                myT.Commit();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Queues a LISP expression to the active document's command line, with activate set to
            // true, wrapUpInactiveDoc set to false and echoCommand set to true.
            acDoc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
    }
}
