/*
 * Collects survey data from the active AutoCAD drawing into static observable collections that
 * back the window's two data grids. The button handler clears the collections and opens one
 * transaction. Inside it, GetBlockList pairs "X" and "Y" texts inside certain named block
 * definitions into CPipeInfo rows, and GetPostionInfo reads three-column coordinate tables laid
 * out as single-line text into CPointInfo rows. The remaining helpers work on pipe polylines:
 * nearest-label, nearest-block and nearest-arrow lookups, endpoint-proximity grouping, and a
 * length summary (dealcommomWater) that adds per-segment and total rows to the same pipe
 * collection. Escape closes the window, and closing it queues a command string to the active
 * document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using dbg=Autodesk.AutoCAD.GraphicsSystem;

using Autodesk.AutoCAD.Runtime;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Exception = System.Exception;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using geometry=Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using System.Data;

using GeolibAdapter;
using System.Collections.ObjectModel;

namespace MeldaVel
{
    /// <summary>
    /// Interaction logic for FormCollectRailway.xaml
    /// </summary>
    public partial class FormCollectRailway : Window
    {
        /// <summary>
        /// Static, so every instance of this window shares the rows and the rows outlive the
        /// window; Button_Click clears this and listCPointInfo before refilling, and DG1 shows this
        /// collection.
        /// </summary>
        public static ObservableCollection<CPipeInfo> list = new ObservableCollection<CPipeInfo>();
        /// <summary>
        /// Rows of the coordinate tables read by GetPostionInfo; bound to DG2 in the constructor.
        /// </summary>
        public static ObservableCollection<CPointInfo> listCPointInfo = new ObservableCollection<CPointInfo>();
        public static ObservableCollection<CPipeDepthInfo> listCPipeDepthInfo = new ObservableCollection<CPipeDepthInfo>();
        /// <summary>
        /// Endpoint tolerance used by GetTwoPline; IsNear declares its own local 2.2 instead of
        /// reading this field.
        /// </summary>
        private double dblDistTol = 2.1;
        public FormCollectRailway()
        {
            InitializeComponent();
            // Binding the grids to ObservableCollection instances lets later Add/Clear calls
            // refresh them without rebinding.
            DG1.DataContext = list;
            DG2.DataContext = listCPointInfo;
            this.KeyDown += SignatureWindow_KeyDown;
        }
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key== Key.Escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Selects every block reference in the drawing, keeps those whose name is exactly one of
        /// the listed names, and reads the single-line texts inside each kept block's definition.
        /// Texts containing "X" are paired with the nearest text containing "Y", and each pair
        /// becomes one CPipeInfo row. Objects are opened both through the given transaction and
        /// through ObjectId.GetObject, which uses the database's top transaction, so it must run
        /// inside an open transaction such as the one Button_Click starts.
        /// </summary>
        public void GetBlockList(Transaction transaction, String sBlockLayer)
        {
            List<BlockReference> listB = new List<BlockReference>();
            List<String> sBlackBlockList = new List<string>();
            
            // Exact, case-sensitive names compared with List.Contains below; a block whose name
            // differs by one character is ignored.
            sBlackBlockList.Add("0-材料库");

            sBlackBlockList.Add("0-门卫房");
            sBlackBlockList.Add("0-派出所");
            sBlackBlockList.Add("0-牵引变电所");
            sBlackBlockList.Add("0-咽喉区");
            sBlackBlockList.Add("0-易燃品库");
            sBlackBlockList.Add("0-雨水调蓄池");
            sBlackBlockList.Add("0-综合行政楼");

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // DxfCode.Start "INSERT" matches block references on any layer, so the cast to
            // BlockReference below holds for each selected id.
            TypedValue[] intype = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "INSERT"),
            };

            SelectionFilter filter = new SelectionFilter(intype);

            // SelectAll scans the whole drawing without prompting the user; on any status other
            // than OK nothing is collected and listB stays empty.
            PromptSelectionResult ssPrompt = ed.SelectAll(filter);

            List<String> layers = new List<string>() ;
            if (ssPrompt.Status == PromptStatus.OK)
            {
                ObjectId[] idArray = ssPrompt.Value.GetObjectIds();
                foreach (ObjectId oId in idArray)
                {
                    DBObject obj = oId.GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    BlockReference blkRef = (BlockReference)obj;

                    if (sBlackBlockList.Contains(blkRef.Name))
                    {
                         listB.Add(blkRef);

                    }
                    layers.Add(blkRef.Name);
                }

            }

            foreach (var item in listB)
            {


                BlockTable blockTable = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);
                ObjectId insertId = blockTable[item.BlockName];
                //获取块表记录.

                ObjectId blockObjectId = item.BlockTableRecord;
                // The texts walked below are the entities of the block definition, so their
                // positions are in the block's own coordinates, not transformed by the insertion
                // point, scale or rotation of the reference.
                BlockTableRecord blockTableRecord = (BlockTableRecord)transaction.GetObject(blockObjectId, OpenMode.ForRead);
                if (blockTableRecord == null)
                {
                    continue;
                }
                if (blockObjectId.IsNull)
                    continue;

                List<DBText> listTextNO = new List<DBText>();
                List<DBText> listTextPos = new List<DBText>();
                //获取块表记录的迭代器.
                foreach (ObjectId objectId in blockTableRecord)
                {
                    // The third argument opens erased entities as well, so erased texts in the
                    // definition are also read.
                    Entity ent2 = (Entity)transaction.GetObject(objectId, OpenMode.ForRead, true);
                    try
                    {
                        // AttributeDefinition derives from DBText, so attribute definitions pass
                        // this cast too and are sorted by their TextString like plain text.
                        DBText dbText = ent2 as DBText;
                        if (dbText == null)
                        {
                            continue;
                        }
                        // A text containing both "X" and "Y" goes only to the number list because
                        // of the else-if; the test is case-sensitive, so lowercase letters match
                        // neither list.
                        if (dbText.TextString.Contains("X"))
                        {
                            listTextNO.Add(dbText);

                        }
                        else if (dbText.TextString.Contains("Y"))
                        {
                            listTextPos.Add(dbText);
                        }
                    }
                    catch (Exception ex)
                    {
                        continue;
                    }

                }

                // Unequal counts return from the whole method, not just this block: rows added for
                // earlier blocks remain, and later blocks in listB are not read.
                if (listTextNO.Count != listTextPos.Count)
                    return;
                foreach (var item2 in listTextNO)
                {
                    string pos ="";
                   
                    // Each X text takes the nearest Y text by Position; the same Y text can be
                    // chosen for several X texts, since nothing is removed from listTextPos.
                    GetNearrestPosText(item2.Position, listTextPos, out pos);
                    // PipeName is the block reference name, StartPos the X text and EndPos the
                    // paired Y text, both as they appear in the drawing.
                    CPipeInfo cPipeInfo = new CPipeInfo() { PipeName = item.Name, StartPos = item2.TextString, EndPos = pos};
                    list.Add(cPipeInfo);
                    
                }
            }
        }

        /// <summary>
        /// Finds the MText closest to the midpoint of the straight chord between the polyline's
        /// start and end points (not the middle of its path), considering only texts whose
        /// lowercased plain text contains "d=". For example "D=300 L=25.4" becomes "d=300 l=25.4"
        /// and splits into "d=300" and "l=25.4", which dealcommomWater later trims to "300" and
        /// "25.4".
        /// </summary>
        public bool GetNearrestMText(Polyline pline, List<MText> listText, out string sTextDiameter, out string sTextLength)
        {
            sTextDiameter = "";
            sTextLength = "";
            Point3d midPoint = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y),
                0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));
            int nIndex = 0;
            // Sentinel distance: the method returns false only when no candidate was found or the
            // closest one lies more than 999999 units away.
            double dblDist = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                string sDiameter = listText[i].Text.ToLower();
                if (!sDiameter.Contains("d="))
                    continue;
                double dbl = listText[i].Location.DistanceTo(midPoint);
                if (dbl < dblDist)
                {
                    dblDist = dbl;
                    nIndex = i;
                    // The outputs change only when the new closest text has exactly two
                    // space-separated tokens; otherwise they keep the values of an earlier,
                    // farther candidate, or stay empty.
                    string[] sDelimiters = new string[] { " " };
                    string[] items = sDiameter.Split(sDelimiters,StringSplitOptions.RemoveEmptyEntries);
                    if (items.Length == 2)
                    {
                        sTextDiameter = items[0];
                        sTextLength = items[1];
                    }

                }

            }
            if (dblDist > 999999)
                return false;
            return true;

        }

        /// <summary>
        /// Nearest text to ptMid by insertion Position, with no filtering on content; on an empty
        /// list sText stays "" and the method returns false.
        /// </summary>
        public bool GetNearrestPosText(Point3d ptMid, List<DBText> listText, out string sText)
        {
            sText = "";
            int nIndex = 0;
            double dblDist = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {

                double dbl = listText[i].Position.DistanceTo(ptMid);
                if (dbl < dblDist)
                {
                    dblDist = dbl;
                    nIndex = i;

                    sText =listText[i].TextString;

                }

            }
            if (dblDist > 999999)
                return false;
            return true;

        }

        /// <summary>
        /// Nearest block whose name contains "井", measured from pt to the block's insertion point.
        /// On success both the block (through ref) and its distance are returned; on failure
        /// blkFind keeps the caller's value and dblDist is 0.
        /// </summary>
        public bool GetNearrestDistBlock(Point3d pt, List<BlockReference> listText, ref BlockReference blkFind, out double dblDist)
        {
            dblDist = 0;
            int nIndex = 0;
            double dblDist2 = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("井"))
                    continue;
                double dbl = listText[i].Position.DistanceTo(pt);
                if (dbl < dblDist2)
                {
                    dblDist2 = dbl;
                    nIndex = i;
                }

            }
            if (dblDist2 > 999999)
                return false;
            dblDist = dblDist2;
            blkFind = listText[nIndex];
            return true;

        }

        /// <summary>
        /// Checks both ends of each polyline and writes the single closest endpoint to ptOut; with
        /// an empty list ptOut is left as passed in and false is returned.
        /// </summary>
        public bool GetNearrestDistPLinePoint(Point3d pt, List<Polyline> listText, ref Point3d ptOut)
        {
            int nIndex = 0;
            double dblDist = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {


                double dbl = listText[i].StartPoint.DistanceTo(pt);
                if (dbl < dblDist)
                {
                    dblDist = dbl;
                    nIndex = i;
                    ptOut = listText[i].StartPoint;
                }
                dbl = listText[i].EndPoint.DistanceTo(pt);
                if (dbl < dblDist)
                {
                    dblDist = dbl;
                    nIndex = i;
                    ptOut = listText[i].EndPoint;
                }

            }
            if (dblDist > 999999)
                return false;
            return true;

        }
        /// <summary>
        /// Two polylines touch when any of the four start/end pairings is closer than 2.2 units;
        /// e.g. l1 ending at (10,0) and l2 starting at (11.5,0) are 1.5 apart and count as near.
        /// Interior vertices are not checked.
        /// </summary>
        public bool IsNear(Polyline l1, Polyline l2)
        {
           double  dblDistTol = 2.2;
            if (l1.StartPoint.DistanceTo(l2.StartPoint) < dblDistTol)
            {
                return true;
            }
            else if (l1.StartPoint.DistanceTo(l2.EndPoint) < dblDistTol)
            {
                return true;
            }
            else if (l1.EndPoint.DistanceTo(l2.StartPoint) < dblDistTol)
            {
                return true;
            }
            else if (l1.EndPoint.DistanceTo(l2.EndPoint) < dblDistTol)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True as soon as l1 is near any one member, so a polyline only needs to touch the end of
        /// one polyline in a group to belong to it.
        /// </summary>
        public bool IsInGroupNear(Polyline l1, List<Polyline> arrs)
        {
            foreach (var item in arrs)
            {
                if (IsNear(l1, item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 两个管井的始点和组内的一个始点X坐标相同
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="arrs"></param>
        /// <returns></returns>
        public bool IsEqualStartPointInGroup(Polyline l1, List<Polyline> arrs)
        {
            foreach (var item in arrs)
            {
                // Only the X of the start points is compared, with a tolerance argument of 0.01; Y
                // and the end points play no part.
                if (MeldaVel.interactive.input.MathKit.IsEqual(item.StartPoint.X, l1.StartPoint.X, 0.01))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Splits listPlines into groups of polylines connected end to end (by IsNear) and empties
        /// listPlines as it goes; both lists are changed in place. Each pass appends every polyline
        /// that touches a group to the first such group; if nothing joined in a pass, the polyline
        /// visited last (index 0) starts a new group. Recursion repeats until listPlines is empty.
        /// For A, B, C with only A near C: no groups exist, so A starts [A]; the next pass adds C
        /// to [A, C]; B then starts [B]. Groups that become connected later are not merged.
        /// </summary>
        public bool GroupAllPline(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool bValid = false;
            Polyline l1 = null;
            // Walking backwards means removing the element at i leaves the indices still to be
            // visited unchanged.
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                l1 = listPlines[i];
                foreach (var item in groupedPlines)
                {
                    if (IsInGroupNear(l1, item))
                    {
                        item.Add(l1);
                        listPlines.Remove(l1);
                        bValid = true;
                        break;
                    }

                }
            }
            if (!bValid)
            {
                List<Polyline> arrNew = new List<Polyline>();
                arrNew.Add(l1);
                groupedPlines.Add(arrNew);
                listPlines.Remove(l1);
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
        /// Finds the two ends of a chain: for each polyline it counts the others that have an
        /// endpoint within dblDistTol of its end point or, failing that, of its start point, so
        /// each other polyline counts at most once. Polylines with exactly one neighbour are ends;
        /// the first goes to l1 and every later one overwrites l2. Always returns true, so callers
        /// test l1 and l2 for null instead.
        /// </summary>
        public bool GetTwoPline(List<Polyline> listPlines, ref Polyline l1, ref Polyline l2)
        {
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline pl = listPlines[i];
                Point3d pt = pl.StartPoint;
                Point3d pt2 = pl.EndPoint;
                int nNearCount = 0;
                foreach (var item in listPlines)
                {
                    // Comparing ObjectIds skips the polyline itself but still counts a different
                    // polyline that shares its geometry.
                    if (item.Id == pl.Id)
                        continue;
                    double disTance1 = pt2.DistanceTo(item.StartPoint);
                    double disTance2 = pt2.DistanceTo(item.EndPoint);
                    if (disTance1 < dblDistTol || disTance2 < dblDistTol)
                    {
                        nNearCount++;
                    }
                    else
                    {
                        disTance1 = pt.DistanceTo(item.StartPoint);
                        disTance2 = pt.DistanceTo(item.EndPoint);
                        if (disTance1 < dblDistTol || disTance2 < dblDistTol)
                        {
                            nNearCount++;
                        }
                    }

                }
                if (nNearCount == 1)
                {
                    if (l1 == null)
                    {
                        l1 = pl;
                    }
                    else
                    {
                        l2 = pl;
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
        /// Returns through dblAngle the Rotation, in radians, of the nearest block whose name
        /// contains "箭头"; without such a block the angle stays 0 and false is returned.
        /// </summary>
        public bool GetNearrestArrowBlock(Point3d pt, List<BlockReference> listText, out double dblAngle)
        {
            dblAngle = 0;
            double dblDist = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("箭头"))
                    continue;
               
                double dbl = listText[i].Position.DistanceTo(pt);
                if (dbl < dblDist)
                {
                    dblDist = dbl;
                    dblAngle = listText[i].Rotation;
                }

            }
            if (dblDist > 999999)
                return false;
            return true;

        }
        /// <summary>
        /// True when at least one block insertion point lies within 1.5 units of pt; an empty list
        /// gives false.
        /// </summary>
        public bool IsHaveBlock(Point3d pt, List<BlockReference> listText)
        {
            double dblDist = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {

                double dbl = listText[i].Position.DistanceTo(pt);
                if (dbl < dblDist)
                {
                    dblDist = dbl;
                }
            }
            if (dblDist > 1.5)
                return false;
            return true;
        }

        /// <summary>
        /// Summarises one chain of pipe polylines: adds a CPipeInfo row per polyline with its
        /// labelled diameter and length, then a total row whose ends are the chain's outer points
        /// moved onto nearby well blocks. Expects entries with keys 1, 2 and 3 in layerEntitys; key
        /// 1's name prefixes every row name.
        /// </summary>
        private void dealcommomWater(List<AppConfig.LayerConfigEntity> layerEntitys,Database db, List<Polyline> listPlines, List<MText> listText, List<BlockReference> listBlockReference, List<BlockReference> listBlockArrow)
        {
            var ci =new System.Globalization.CultureInfo("en-US");
            string sTemp = "污水主管";
            string sDrain, sSewer;
            var t = layerEntitys.FirstOrDefault(o => o.key == 1);
            sTemp = t.name;
            string lineColor = t.LineType;
            t = layerEntitys.FirstOrDefault(o => o.key == 2);
            sDrain = t.name;
            t = layerEntitys.FirstOrDefault(o => o.key == 3);
            sSewer = t.name;

            Polyline l1 = null, l2 = null;
            // l1 and l2 are the chain's two end polylines; a closed loop or a lone polyline yields
            // no pair and nothing is added.
            GetTwoPline(listPlines, ref l1, ref l2);
            double dblAngle = 0;
            if (l1 == null || l2 == null)
                return;

            // The arrow nearest the middle of l1 gives the flow direction as a block rotation.
            GetNearrestArrowBlock(MeldaVel.interactive.input.MathKit.GetMidPoint3d(l1.StartPoint, l1.EndPoint), listBlockArrow, out dblAngle);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Point3d pt1, pt2;

            Vector3d loc = (l1.EndPoint - l1.StartPoint).GetNormal();
            // GetAngleTo returns an unsigned angle between 0 and π, so the 2π minus form also
            // matches arrows pointing below the X axis: l1 pointing straight down gives π/2 here,
            // and 2π − π/2 = 3π/2 matches an arrow rotated by 3π/2.
            double dblAngle2 = loc.GetAngleTo(Vector3d.XAxis);
            double dblAngle3 = Vector3d.XAxis.GetAngleTo(loc);
            if (MeldaVel.interactive.input.MathKit.IsEqual(dblAngle2, dblAngle) || MeldaVel.interactive.input.MathKit.IsEqual(2 * Math.PI - dblAngle2, dblAngle))
            {
                doc.Editor.WriteMessage("从始点到末点是管道的行进方向");
                // Direction from l2's start to l1's end; when it points the same way as l1, pt1 is
                // taken from l1's end and pt2 from l2's start, otherwise from l2's end and l1's
                // start.
                Vector3d loc2 = (l1.EndPoint - l2.StartPoint).GetNormal();
                if (MeldaVel.interactive.input.MathKit.IsEqual(loc.X, loc2.X, 0.01) && MeldaVel.interactive.input.MathKit.IsEqual(loc.Y, loc2.Y, 0.01))
                {
                    pt1 = l1.EndPoint;
                    pt2 = l2.StartPoint;
                }
                else
                {
                    pt1 = l2.EndPoint;
                    pt2 = l1.StartPoint;
                }
            }
            else
            {
                doc.Editor.WriteMessage("从末点到始点是管道的行进方向");
                // Same test as the other branch, but the roles of pt1 and pt2 are swapped because
                // the arrow points against l1's start-to-end direction.
                Vector3d loc2 = (l1.EndPoint - l2.StartPoint).GetNormal();
                if (MeldaVel.interactive.input.MathKit.IsEqual(loc.X, loc2.X, 0.01) && MeldaVel.interactive.input.MathKit.IsEqual(loc.Y, loc2.Y, 0.01))
                {
                    pt2 = l1.EndPoint;
                    pt1 = l2.StartPoint;
                }
                else
                {
                    pt2 = l2.EndPoint;
                    pt1 = l1.StartPoint;
                }
            }

            double dblAngleLen = 0;
            string sTextDiameter = "";
            foreach (var item in listPlines)
            {
                string sTextLength = "";
                double dblLen2 = 0;
                if (GetNearrestMText(item, listText, out sTextDiameter, out sTextLength) && sTextDiameter.Length >= 2 && sTextLength.Length >= 2)
                {
                    sTextDiameter = sTextDiameter.Substring(2);
                    string sLen2 = sTextLength.Substring(2);

                    dblLen2 = Convert.ToDouble(sLen2);
                }
                BlockReference blockReference = null;

                double dbldist1 = 0;
                // The nearest well block to each endpoint adds its gap to the length, and an outer
                // point that coincides (within 0.1) with this endpoint moves to the well's
                // insertion point. The same blockReference variable serves both lookups, and the
                // gap is 0 when no well is found.
                if (GetNearrestDistBlock(item.StartPoint, listBlockReference, ref blockReference, out dbldist1))
                {
                    if(pt1.DistanceTo(item.StartPoint)  < 0.1)
                    {
                        pt1 = blockReference.Position;
                    }
                    if (pt2.DistanceTo(item.StartPoint) < 0.1)
                    {
                        pt2 = blockReference.Position;
                    }
                }
                double dbldist2 = 0;
                if (GetNearrestDistBlock(item.EndPoint, listBlockReference, ref blockReference, out dbldist2))
                {
                    if (pt1.DistanceTo(item.EndPoint) < 0.1)
                    {
                        pt1 = blockReference.Position;
                    }

                    if (pt2.DistanceTo(item.EndPoint) < 0.1)
                    {
                        pt2 = blockReference.Position;
                    }
                }
                // Drawn length plus both gaps, e.g. 24.0 + 0.7 + 0.6 = 25.3, is compared through
                // MathKit.IsEqual with 0.3 against the labelled length, and a message is written
                // when they differ.
                double dblTotalLen = item.Length + dbldist1 + dbldist2;
                if (!MeldaVel.interactive.input.MathKit.IsEqual(dblTotalLen, dblLen2, 0.3))
                {
                    doc.Editor.WriteMessage("\n 真实长度为:({0},实际长度为{1})\n", dblTotalLen, dblLen2);
                }
               
                // en-US formatting keeps '.' as the decimal separator in the coordinates and
                // length; StartPos uses three decimals and EndPos one.
                CPipeInfo newEntity = new CPipeInfo() { PipeName = sTemp + (list.Count + 1).ToString(), StartPos = item.StartPoint.ToString("f3", ci), EndPos = item.EndPoint.ToString("f1", ci), Length = dblLen2.ToString("f1", ci), Diameter = sTextDiameter };
                list.Add(newEntity);//这是一个新的对象。 不是同一个对象
                dblAngleLen += dblLen2;
            }

            // The total row runs from pt2 to pt1 and sums the labelled lengths, not the measured
            // ones; its diameter is whichever label the last polyline produced.
            CPipeInfo newEntity2 = new CPipeInfo() { PipeName = "合计" + sTemp + (list.Count + 1).ToString(), StartPos = pt2.ToString("f3", ci), EndPos = pt1.ToString("f1", ci), Length = dblAngleLen.ToString("f1", ci), Diameter = sTextDiameter };
            list.Add(newEntity2);
        }

        /// <summary>
        /// Appends each text lying within 10 units of any polyline endpoint; the break stops at the
        /// first match, so a text is added at most once per call.
        /// </summary>
        private void GetNearTextFromPLine(List<Polyline> listPlines, List<DBText> listText, ref List<DBText> listTextNear)
        {
            foreach (var item in listText)
            {
                foreach (var item2 in listPlines)
                {
                    if (item.Position.DistanceTo(item2.StartPoint) < 10)
                    {
                        listTextNear.Add(item);
                        break;
                    }
                    if (item.Position.DistanceTo(item2.EndPoint) < 10)
                    {
                        listTextNear.Add(item);
                        break;
                    }


                }
            }

        }

        /// <summary>
        /// Same grouping procedure as GroupAllPline, but a polyline joins a group when its start X
        /// matches a member's start X (IsEqualStartPointInGroup) rather than when their ends touch.
        /// </summary>
        public bool GroupAllPlineByDepth(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool bValid = false;
            Polyline l1 = null;
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                l1 = listPlines[i];
                foreach (var item in groupedPlines)
                {
                    if (IsEqualStartPointInGroup(l1, item))
                    {
                        item.Add(l1);
                       
                        listPlines.Remove(l1);
                        bValid = true;
                        break;
                    }

                }
            }
            if (!bValid)
            {
                List<Polyline> arrNew = new List<Polyline>();
                arrNew.Add(l1);
                groupedPlines.Add(arrNew);
                listPlines.Remove(l1);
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
        /// Reads coordinate tables drawn as single-line text. Title texts come from layer "200比例"
        /// and table cells from layer "00附属报规坐标", and only the three listed titles are used. For
        /// each title, the "序号", "X坐标" and "Y坐标" headers below and right of it anchor three columns
        /// collected by GetInteractText. Rows are matched by index after sorting each column top to
        /// bottom. tempIndex numbers table segments across all titles.
        /// </summary>
        public void GetPostionInfo() {
            string templeTitle = "200比例";
            string tableTitle = "00附属报规坐标";
            List<DBText> listTitle =GetText(templeTitle);
            List< DBText> listTextPos = GetText(tableTitle);
            int tempIndex = 1;
            foreach (var item in listTitle)
            {
                if (item.TextString != "地下附属建筑控制点坐标表" &&
                    item.TextString != "地上附属建筑控制点坐标表" &&
                    item.TextString != "地面永久占地范围控制点坐标表"
                     ) continue;

               

                DBText textNum =  GetNearTextByName(item, listTextPos, "序号");

               if(textNum == null) 
                    continue;
                // GetInteractText removes every text it collects from listTextPos, so later
                // columns and later titles cannot reuse those cells.
                List<DBText> ListText1 = GetInteractText(textNum, listTextPos);
                DBText textPosX = GetNearTextByName(item, listTextPos, "X坐标");
                if (textPosX == null)
                    continue;

                List<DBText> ListText2 = GetInteractText(textPosX, listTextPos);
               
                DBText textPosY = GetNearTextByName(item, listTextPos, "Y坐标");

                if (textPosY == null)
                    continue;

                List<DBText> ListText3 = GetInteractText(textPosY, listTextPos);
                // The three columns must have the same number of cells, otherwise this title is
                // skipped, because rows are paired purely by index.
                if (ListText1.Count != ListText3.Count)
                    continue;
                if (ListText2.Count != ListText3.Count)
                    continue;
                // Sorting by Y descending orders cells from the top row down, which lines up the
                // three columns row by row.
                ListText1.Sort((a,b)=> {
                    if (a == null || b == null)
                        return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
                ListText2.Sort((a, b) => {
                    if (a == null || b == null)
                        return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
                ListText3.Sort((a, b) => {
                    if (a == null || b == null)
                        return -1;
                    return b.Position.Y.CompareTo(a.Position.Y);
                });

                int nIndex= -1;
                List<int> listIndex = new List<int>();
                // The header found by GetNearTextByName is excluded by GetInteractText, so any
                // "序号" found here is a repeated header that splits the column into segments.
                for (int i = 0; i < ListText1.Count; i++) {
                    
                    if (ListText1[i].TextString.Contains("序号"))
                    {
                        nIndex = i;
                        listIndex.Add(i);
                    }
                }

               // For column [1, 2, 序号, 3, 4] listIndex is [2]: rows 0 and 1 get Name tempIndex
               // (say 1), the header row is skipped, and rows 3 and 4 get 2, leaving tempIndex at
               // 3. When there is no repeated header, or the only one is the first cell, the else
               // branch adds every row.
               if(nIndex > 0)
                {
                    int nInterIndex = 0;
                    foreach (var itemIndex in listIndex) {
                        for(int k = nInterIndex; k < itemIndex; k++)
                        {
                            CPointInfo cPointInfo = new CPointInfo() { Name = tempIndex.ToString(), Num = ListText1[k].TextString, XPos = ListText2[k].TextString, YPos = ListText3[k].TextString };
                            listCPointInfo.Add(cPointInfo);
                        }
                        tempIndex++;
                        nInterIndex = itemIndex + 1;
                    }
                    for (int k = nInterIndex; k < ListText1.Count; k++)
                    {
                        CPointInfo cPointInfo = new CPointInfo() { Name = tempIndex.ToString(), Num = ListText1[k].TextString, XPos = ListText2[k].TextString, YPos = ListText3[k].TextString };
                        listCPointInfo.Add(cPointInfo);
                    }
                    tempIndex++;
                }
                else
                {
                    for(int k = 0; k < ListText1.Count; k++)
                    {
                        CPointInfo cPointInfo = new CPointInfo() { Name = "aaaaaa", Num = ListText1[k].TextString, XPos = ListText2[k].TextString, YPos = ListText3[k].TextString };
                        listCPointInfo.Add(cPointInfo);
                    }
                    tempIndex++;
                }

             
             
            }

        }

        /// <summary>
        /// Collects the cells of a column under a header. A diagonal segment spanning the header's
        /// bounding box (top-left to bottom-right) is stepped down by 1.2 header heights per step.
        /// Each step adds at most one text whose own box diagonal it crosses, as reported by
        /// CGeo.linelineInterPoint. The search ends after three consecutive steps with no new text,
        /// or after 9999 steps. Found texts are removed from the caller's listTextPos.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos)
        {

            Point3d pt1 = textNum.Bounds.Value.MinPoint;
            Point3d pt2 = textNum.Bounds.Value.MaxPoint;
            // Step height is 1.2 times the header's box height, so cells spaced like the header
            // are met about once per step.
            double dblHight = (pt2.Y - pt1.Y)*1.2;

            pt2 = new Point3d(pt2.X,pt1.Y,0);
            pt1 = new Point3d(pt1.X, textNum.Bounds.Value.MaxPoint.Y, 0);

            Point3d ptMid  = MeldaVel.interactive.input.MathKit.GetMidPoint3d(pt1, pt2);

            
            List<DBText> listResult = new List<DBText>();
            
            int nNotFindCount = 0;
            for (int i=1;i<10000;i++)
            {
                pt1 -= Vector3d.YAxis *dblHight;
                pt2 -= Vector3d.YAxis * dblHight;
                var curve1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt1, pt2);
                nNotFindCount++;
                int nFindCount = 0;
                foreach (var item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;
                    var pt3 = item.Bounds.Value.MinPoint;
                    var pt4 = item.Bounds.Value.MaxPoint;
                    // Z is dropped so texts at different elevations can still cross the search
                    // segment in plan.
                    pt3 = new Point3d(pt3.X, pt3.Y, 0);
                    pt4 = new Point3d(pt4.X, pt4.Y, 0);
                    
                    var curve2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt3, pt4);
                    XDBXYZ pt = new XDBXYZ();
                    bool bSuccess = CGeo.linelineInterPoint(curve1, curve2, pt);
                    if (bSuccess)
                    {
                        DBText iFind = listResult.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if(iFind == null)
                        {
                            listResult.Add(item);
                            nFindCount++;
                            nNotFindCount = 0;
                            // Breaking right after RemoveAll is needed: continuing the foreach
                            // over the List it just modified would throw
                            // InvalidOperationException.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);//一次性删除吧
                            break;
                        }

                    }

                }
                // nNotFindCount grows every step and resets on each find, so this stops after
                // three empty steps in a row.
                if (nFindCount == 0 && nNotFindCount == 3)
                    break;
            }

            return listResult;
        }

        /// <summary>
        /// Nearest text containing sTextName among those whose insertion point is at or right of
        /// the title box's left edge and at or below its bottom edge; distance is measured from the
        /// title's Position. Returns null when there is no candidate.
        /// </summary>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName)
        {



            Point3d pt1 = textTile.Position;
            Point3d pt2 = textTile.Bounds.Value.MinPoint;
            Point3d pt3 = textTile.Bounds.Value.MaxPoint;

            int nIndex = 0;
            double dblDist = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                if (!listTextPos[i].TextString.Contains(sTextName))
                    continue;
                if (listTextPos[i].Position.X < pt2.X)
                    continue;
                if (listTextPos[i].Position.Y > pt2.Y)
                    continue;
                double dbl = listTextPos[i].Position.DistanceTo(pt1);
                if (dbl < dblDist)
                {
                    dblDist = dbl;
                    nIndex = i;
                }

            }
            if (dblDist > 999999)
                return null;
            return listTextPos[nIndex];

        }
        /// <summary>
        /// Returns all single-line TEXT entities on the named layer (MText is not matched); a
        /// layer-name filter value is treated as a wildcard pattern by AutoCAD selection filters.
        /// Objects are opened through the top transaction, so an open transaction is required.
        /// </summary>
        public List<DBText> GetText(string sTextTitle)
        {
            List<DBText> listText = new List<DBText>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] intype = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextTitle),
            };

            SelectionFilter filter = new SelectionFilter(intype);

            PromptSelectionResult ssPrompt = ed.SelectAll(filter);

            if (ssPrompt.Status == PromptStatus.OK)
            {
                ObjectId[] idArray = ssPrompt.Value.GetObjectIds();
                foreach (ObjectId oId in idArray)
                {
                    DBObject obj = oId.GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;

                    DBText blkRef = (DBText)obj;

                    listText.Add(blkRef);
                }

            }

            return listText;
        }

        /// <summary>
        /// Refills both grids: clears the static collections, then runs the block scan and the
        /// table scan inside one transaction, so every ObjectId.GetObject call in them has a top
        /// transaction. Configuration keys 1 to 3 must exist.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string sTemp = "污水主管";
            string sDrain, sSewer;
            List<AppConfig.LayerConfigEntity> layerEntitys =AppConfig.AppConfigLayerTools.GetLayerEntitys();
            var t = layerEntitys.FirstOrDefault(o => o.key == 1);
            sTemp = t.name;
            string lineColor = t.LineType;
            t = layerEntitys.FirstOrDefault(o => o.key == 2);
            sDrain = t.name;
            t = layerEntitys.FirstOrDefault(o => o.key ==3);
            sSewer = t.name;
            list.Clear();
            listCPointInfo.Clear();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                GetBlockList(transaction, "");
                GetPostionInfo();
                // Everything is opened for read, so committing only ends the transaction; disposal
                // by the using block would otherwise abort it.
                transaction.Commit();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Queues the string on the active document's command line with activate true,
            // wrapUpInactiveDoc false and echoCommand true, so it runs once AutoCAD is idle after
            // the window closes.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
    }
}
