/*
 * Geometry and text helpers for pipe drawings in AutoCAD: they locate each pipe group's start and
 * end points from its labels and leader polylines, walk connected polylines from start to end to
 * collect a route, match annotation texts to pipes by distance, turn DBText and MText into
 * CTextInfo records, and build view coordinate matrices. Most matching is a nearest-distance
 * search in which a polyline is reduced to its two end vertices or to the straight segment between
 * them. Many methods remove what they pick from the caller's list, so a pool passed through
 * repeated calls is used up and the order of groups decides contested picks. GroupPipesByRode
 * reads the ptStart and ptEnd that GetStaEndInfoSingle_Pline writes, so those points must be
 * filled first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO.Compression;


using Autodesk.AutoCAD;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = System.Exception;

using GeolibAdapter;
using unvell.ReoGrid;
using MeldaVel.interactive.input;
namespace MeldaVel {
    internal partial class CommonDeal {
        /// <summary>
        /// Flattens both entity kinds into CLineInfo records with Z set to 0, marking
        /// polyline-derived records with type "poly", so one combined list can be searched for
        /// every group; GetStaEndInfoSingle2 then works on each group in turn through a local
        /// variable, and true is returned whatever those calls yield.
        /// </summary>
        public static bool GetStaEndInfo_CPipeGroupInfo(List<Line> listPipeDimLine, List<Polyline> listPipeDimPolyLine,
            ref List<CPipeGroupInfo> groupedInfo) {

            List<CLineInfo> listPipeDimLine2 = new List<CLineInfo>();
            foreach (Line tt in listPipeDimLine) {
                CLineInfo ll = new CLineInfo {
                    StartPoint = tt.StartPoint.SetZ0(),
                    EndPoint = tt.EndPoint.SetZ0()
                };
                listPipeDimLine2.Add(ll);
            }

            foreach (Polyline tt in listPipeDimPolyLine) {
                CLineInfo ll = new CLineInfo {
                    type = "poly",
                    StartPoint = tt.StartPoint.SetZ0(),
                    EndPoint = tt.EndPoint.SetZ0()
                };
                listPipeDimLine2.Add(ll);
            }

            for (int i = 0; i < groupedInfo.Count; i++) {
                CPipeGroupInfo info = groupedInfo[i];
                GetStaEndInfoSingle2(listPipeDimLine2, ref info);
            }

            return true;
        }

        /// <summary>
        /// Finds the first polyline in the list that touches either end of findSingleine within 0.5
        /// and writes that polyline's opposite end into ptUpdate; the four checks run in fixed
        /// order (start–start, start–end, end–start, end–end) and the loop stops at the first hit.
        /// Example: findSingleine (0,0)-(5,0) and a polyline (5.2,0)-(5.2,10): the third check
        /// finds 0.2 &lt; 0.5, so ptUpdate becomes (5.2,10). With no hit, ptUpdate keeps its
        /// incoming value; true is always returned.
        /// </summary>
        public static bool GetNearOtherPoint_Pline(Polyline findSingleine, List<Polyline> listPipeDimPolyLine, ref Point3d ptUpdate) {
            Point3d pp1 = findSingleine.StartPoint;
            Point3d pp2 = findSingleine.EndPoint;

            foreach (Polyline ll in listPipeDimPolyLine) {
                Point3d pp3 = ll.StartPoint;
                Point3d pp4 = ll.EndPoint;

                double dist = pp1.DistanceTo(pp3);
                if (dist < 0.5) {
                    ptUpdate = pp4;
                    break;
                }

                dist = pp1.DistanceTo(pp4);
                if (dist < 0.5) {
                    ptUpdate = pp3;
                    break;
                }

                dist = pp2.DistanceTo(pp3);
                if (dist < 0.5) {
                    ptUpdate = pp4;
                    break;
                }

                dist = pp2.DistanceTo(pp4);
                if (dist < 0.5) {
                    ptUpdate = pp3;
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// The polyline whose chord midpoint is nearest the centre of a label's bounding box is
        /// taken as that label's leader and removed from listDimPLine, and the polyline joined to
        /// it supplies its far end through GetNearOtherPoint_Pline. The caller's list shrinks by
        /// one per label. Returns false when the list is empty at either stage, in which case
        /// ptStart may already have been written.
        /// </summary>
        public static bool GetStaEndInfoSingle_Pline(List<Polyline> listDimPLine, ref CPipeGroupInfo info) {
            // If no joined polyline is found, the point stays at the default Point3d, the origin,
            // and that is what gets stored.
            Point3d ptStart = new Point3d();
            Point3d ptEnd = new Point3d();

            // 999999999.0 stands for "no candidate yet"; any real distance below it replaces it.
            double dMin = 999999999.0;
            Point3d p1 = info.txtStart.MinPoint;
            Point3d p2 = info.txtStart.MaxPoint;
            Point3d ptMid = p1.GetMidPoint3d(p2);
            int indexmin = -1;
            int cc = -1;
            Polyline findSingleine = null;
            foreach (Polyline ll in listDimPLine) {
                cc++;
                p1 = ll.StartPoint;
                p2 = ll.EndPoint;
                Point3d ptTest = p1.GetMidPoint3d(p2);

                double dist = ptTest.DistanceTo(ptMid);
                if (dist < dMin) {
                    dMin = dist;
                    indexmin = cc;
                }
            }

            // indexmin stays -1 only when the list is empty.
            if (indexmin < 0) return false;
            findSingleine = listDimPLine[indexmin];
            listDimPLine.RemoveAt(indexmin);

            GetNearOtherPoint_Pline(findSingleine, listDimPLine, ref ptStart);
            info.ptStart = ptStart;

            // The same search repeats for the end label on the already shortened list, so the
            // start leader cannot be picked again as the end leader.
            dMin = 999999999.0;
            p1 = info.txtEnd.MinPoint;
            p2 = info.txtEnd.MaxPoint;
            ptMid = p1.GetMidPoint3d(p2);
            indexmin = -1;
            cc = -1;
            foreach (Polyline ll in listDimPLine) {
                cc++;
                p1 = ll.StartPoint;
                p2 = ll.EndPoint;
                Point3d ptTest = p1.GetMidPoint3d(p2);

                double dist = ptTest.DistanceTo(ptMid);
                if (dist < dMin) {
                    dMin = dist;
                    indexmin = cc;
                }
            }

            if (indexmin < 0) return false;
            findSingleine = listDimPLine[indexmin];
            listDimPLine.RemoveAt(indexmin);

            GetNearOtherPoint_Pline(findSingleine, listDimPLine, ref ptEnd);
            info.ptEnd = ptEnd;

            return true;

        }

        /// <summary>
        /// All groups share one polyline list and each GetStaEndInfoSingle_Pline call removes the
        /// leaders it uses, so group order decides which group gets a contested leader; per-group
        /// failures are ignored and true is always returned.
        /// </summary>
        public static bool GetStaEndPointForRoadPipe(List<Polyline> listPipeDimPolyLine, ref List<CPipeGroupInfo> groupedInfo) {
            for (int i = 0; i < groupedInfo.Count; i++) {
                CPipeGroupInfo info = groupedInfo[i];
                GetStaEndInfoSingle_Pline(listPipeDimPolyLine, ref info);
            }

            return true;
        }

        /// <summary>
        /// Texts containing "设计起点" (design start point) or "设计终点" (design end point) together with
        /// a '+' or '-' go to AddToPipeGroup, with true for a start and false for an end. A text
        /// matching both is treated as a start; all other texts are skipped.
        /// </summary>
        public static bool GetCPipeGroupInfo(List<CTextInfo> listPipeDimText, ref List<CPipeGroupInfo> groupedInfo) {
            foreach (CTextInfo ttt in listPipeDimText) {
                if (ttt.TextString.Contains("设计起点") && (ttt.TextString.Contains("+") || ttt.TextString.Contains("-"))) {
                    AddToPipeGroup(true, ttt, ref groupedInfo);
                } else if (ttt.TextString.Contains("设计终点") && (ttt.TextString.Contains("+") || ttt.TextString.Contains("-"))) {
                    AddToPipeGroup(false, ttt, ref groupedInfo);
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the smaller of the distances from cc to the polyline's two end vertices, not to
        /// the curve itself; e.g. cc (0,0) with ends (3,4) and (6,8) gives 5. The starting value
        /// caps the result at 99999999.0.
        /// </summary>
        public static double GetDistToPoint(Polyline pp, Point3d cc) {
            double dMax = 99999999.0;
            double dist = cc.DistanceTo(pp.StartPoint);
            if (dist < dMax)
                dMax = dist;
            double dist2 = cc.DistanceTo(pp.EndPoint);
            if (dist2 < dMax)
                dMax = dist2;

            return dMax;
        }

        /// <summary>
        /// On equal distances the end point is returned, here and in GetNearPoint alike. Example:
        /// base (0,0), start (1,0), end (10,0) gives (10,0) here and (1,0) from GetNearPoint.
        /// </summary>
        public static Point3d GetFarPoint(Polyline pp, Point3d ptBase) {
            double dist = ptBase.DistanceTo(pp.StartPoint);
            double dist2 = ptBase.DistanceTo(pp.EndPoint);
            if (dist2 < dist)
                return pp.StartPoint;
            else
                return pp.EndPoint;
        }
        public static Point3d GetNearPoint(Polyline pp, Point3d ptBase) {
            double dist = ptBase.DistanceTo(pp.StartPoint);
            double dist2 = ptBase.DistanceTo(pp.EndPoint);
            if (dist2 > dist)
                return pp.StartPoint;
            else
                return pp.EndPoint;
        }
        /// <summary>
        /// Smallest endpoint distance from any point in listColect to pp; an empty list returns the
        /// 99999999.0 starting value.
        /// </summary>
        public static double GetDistToPoints(Polyline pp, List<Point3d> listColect)
        {
            double dMax = 99999999.0;
            foreach (Point3d cc in listColect)
            {
                double dist = cc.DistanceTo(pp.StartPoint);
                if (dist < dMax)
                    dMax = dist;
                double dist2 = cc.DistanceTo(pp.EndPoint);
                if (dist2 < dMax)
                    dMax = dist2;
            }
            return dMax;
        }
        /// <summary>
        /// Picks the polyline whose nearer end vertex is closest to ptBase; the strict comparison
        /// keeps the earlier polyline on ties, so list order matters. findPoly is left unchanged
        /// when the list is empty.
        /// </summary>
        public static bool GetNearestPolyLine(Point3d ptBase, List<Polyline> listAllPipe, ref Polyline findPoly) {
            double dMin = 99999999.0;
            foreach (Polyline pp in listAllPipe) {
                double dist = GetDistToPoint(pp, ptBase);
                if (dist < dMin) {
                    dMin = dist;
                    findPoly = pp;
                }
            }

            return true;
        }

        /// <summary>
        /// Like GetNearestPolyLine, but near-ties lean toward the polyline closer to ptOther: a
        /// candidate whose distance passes IsEqual against the current best with 0.01 replaces it
        /// only if its end distance to ptOther is below dKaibei, the value stored for the current
        /// pick. A strictly nearer candidate still wins through the second test even inside that
        /// tolerance, so the ptOther preference decides only when the new distance is not smaller.
        /// </summary>
        public static bool GetNearestPolyLineSE(Point3d ptOther, Point3d ptBase, List<Polyline> listAllPipe, ref Polyline findPoly) {
            double dMin = 99999999.0;
            double dKaibei = 0.0;
            foreach (Polyline pp in listAllPipe) {
                double dist = GetDistToPoint(pp, ptBase);
                if (dist.IsEqual( dMin,0.01)) {
                    double distOther = GetDistToPoint(pp, ptOther);
                    if (distOther < dKaibei) {
                        dMin = dist;
                        findPoly = pp;
                        dKaibei = GetDistToPoint(pp, ptOther);
                    }
                }
                if (dist < dMin) {
                    dMin = dist;
                    findPoly = pp;
                    dKaibei = GetDistToPoint(pp, ptOther);
                }
            }

            return true;
        }

        /// <summary>
        /// Collects, in order, the polylines forming a route from info.ptStart to info.ptEnd:
        /// pStart and pEnd are the polylines nearest those points, and from the far end of pStart
        /// the loop keeps taking the polyline with an end closest to the current point and stepping
        /// to its far end until it reaches pEnd by Handle. Each polyline added is removed from
        /// listAllPipe. Example: ptStart (0,0), ptEnd (20,0), A (0,0)-(10,0), B (10,0)-(20,0): A is
        /// taken, the base moves to (10,0), B matches pEnd, giving [A, B].
        /// </summary>
        public static bool GroupPipesByRode(ref List<Polyline> listAllPipe,
            CPipeGroupInfo info, ref List<Polyline> listColect) {
            double dd = info.ptStart.DistanceTo(info.ptEnd);

            double dNearMax = 4.0;
            // The sort by distance from ptStart to each StartPoint sets the order in which the
            // nearest-polyline searches meet candidates, and GetNearestPolyLine keeps the first of
            // equal ones.
            listAllPipe.Sort(delegate(Polyline p1, Polyline p2) {
                double dist1 = info.ptStart.DistanceTo(p1.StartPoint);
                double dist2 = info.ptStart.DistanceTo(p2.StartPoint);
                return dist1.CompareTo(dist2);
            });

            List<Point3d> listBaseColect = new List<Point3d>();
            listBaseColect.Add(info.ptStart);

            Polyline pStart = null;
            Polyline pEnd = null;
            GetNearestPolyLineSE(info.ptEnd, info.ptStart, listAllPipe, ref pStart);
            listColect.Add(pStart);

            GetNearestPolyLineSE(info.ptStart, info.ptEnd, listAllPipe, ref pEnd);
            // A one-polyline route: both ends resolve to the same entity, which is already in
            // listColect, so it is only taken out of the pool.
            if (pStart == pEnd) {
                listAllPipe.Remove(pStart);
                listAllPipe.Remove(pEnd);
                return true;
            }

            listAllPipe.Remove(pStart);
            // The walk starts from the end of pStart away from ptStart, so the next search looks
            // beyond the first segment rather than back at it.
            Point3d ptBase = GetFarPoint(pStart, info.ptStart) * 1.0;

            int ss = 0;
            // max is the pool size after pStart is removed; the counter ends the walk after at
            // most max + 1 steps when pEnd is never reached.
            int max = listAllPipe.Count;
            while (true) {
                ss++;
                Polyline findPolyXX = null;
                GetNearestPolyLine(ptBase, listAllPipe, ref findPolyXX);
                listColect.Add(findPolyXX);
                // Entities are compared by Handle; the match is added to listColect before this
                // check, so pEnd ends up last in the route.
                if (findPolyXX.Handle == pEnd.Handle) {
                    break;
                }

                // ptBase moves to the end of the chosen polyline away from the previous base, the
                // end not touching the chain so far.
                ptBase = GetFarPoint(findPolyXX, ptBase) * 1.0;
                listAllPipe.Remove(findPolyXX);

                if (ss > max) {
                    break;
                }
            }

            listAllPipe.Remove(pEnd);
            return true;
        }

        /// <summary>
        /// Delegates the search to GetInterByXLineForTrolleyWire with the group's two points; only
        /// when it reports success is the returned polyline moved from the pool into listColect.
        /// Always returns true.
        /// </summary>
        public static bool GroupPipesByRodeForTrolleyWire(ref List<Polyline> listAllPipe,
            CPipeGroupTrolleyWireInfo info, ref List<Polyline> listColect) {
            Point3d pxx = new Point3d();
            Polyline outLine = null;
            if (GetInterByXLineForTrolleyWire(info.ptStart, info.ptEnd, listAllPipe, ref pxx, ref outLine)) {
                listColect.Add(outLine);
                listAllPipe.Remove(outLine);
            }

            return true;
        }

        /// <summary>
        /// Treats plineBase as a straight segment between its end vertices and looks for a polyline
        /// with an end vertex within 0.5 of it; that polyline's other end goes into ptOther and the
        /// polyline is removed from the list. Returns false when none qualifies.
        /// </summary>
        public static bool GetNearTextByLeaderLine(Polyline plineBase, List<Polyline> listMainPipeDimPolyLine,
            ref Point3d ptOther) {
            XDBBoundLine plBase = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(plineBase.StartPoint,
                plineBase.EndPoint);
            foreach (Polyline pp in listMainPipeDimPolyLine) {
                XDBXYZ srcPt1 = pp.StartPoint.Trans2XDBXYZ();
                XDBXYZ srcPt2 = pp.EndPoint.Trans2XDBXYZ();
                XDBXYZ dstPt = new XDBXYZ();
                // GetNerestDistPt fills dstPt; its z component is what this code compares as the
                // distance to the segment, here and in the methods below.
                bool flag = CGeo.GetNerestDistPt(srcPt1, plBase, dstPt);
                if (flag) {
                    if (dstPt.z < 0.5) {
                        ptOther = pp.EndPoint;
                        // Returning right after Remove keeps the foreach from going on over the
                        // changed list.
                        listMainPipeDimPolyLine.Remove(pp);
                        return true;
                    }
                }

                flag = CGeo.GetNerestDistPt(srcPt2, plBase, dstPt);
                if (flag) {
                    if (dstPt.z < 0.5) {
                        ptOther = pp.StartPoint;
                        listMainPipeDimPolyLine.Remove(pp);
                        return true;
                    }
                }
            }


            return false;
        }

        //查第一个多段线附近的标注文字
        public static bool GetNearTextByPoint333(Polyline pline, List<CTextInfo> listDimText, ref CTextInfo getText) {

            // Measures from the centre of each text's bounding box to the midpoint between the
            // polyline's end vertices; the Position read first is replaced by that centre. Unlike
            // GetNearTextByPoint, no text is filtered out or removed from the list.
            double dMax = 999999999.0;
            Point3d p1 = pline.StartPoint;
            Point3d p2 = pline.EndPoint;
            Point3d ptBase = p1.GetMidPoint3d(p2);
            int index = -1;
            int cc = -1;
            foreach (CTextInfo tfind in listDimText) {
                cc++;

                Point3d ptText = tfind.Position;
                ptText = tfind.MinPoint.GetMidPoint3d(tfind.MaxPoint);
                double dist = ptText.DistanceTo(ptBase);
                if (dist < dMax) {
                    dMax = dist;
                    index = cc;
                }
            }

            if (!(index < 0)) {
                getText = listDimText[index];
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only texts containing both "d=" and "l=" in any letter case count; the nearest by
        /// insertion point is returned and removed from listDimText, so repeated calls hand out
        /// different texts. Returns false when no text qualifies.
        /// </summary>
        public static bool GetNearTextByPoint(Point3d ptBase, List<CTextInfo> listDimText, ref CTextInfo getText) {
            double dMin = 999999999.0;
            int index = -1;
            int cc = -1;
            foreach (CTextInfo tfind in listDimText) {
                cc++;
                if (!(tfind.TextString.ToLower().Contains("d=") && tfind.TextString.ToLower().Contains("l="))) {
                    continue;
                }

                Point3d ptText = tfind.Position;
                double dist = ptText.DistanceTo(ptBase);
                if (dist < dMin) {
                    dMin = dist;
                    index = cc;
                }
            }

            if (!(index < 0)) {
                getText = listDimText[index];
                listDimText.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Over every main pipe segment of the group, picks the text whose position is nearest any
        /// segment, skipping texts containing "起点" (start point) or "终点" (end point). The text
        /// stays in listAllTxt; getText keeps its incoming value if nothing is measured, and true
        /// is always returned.
        /// </summary>
        public static bool GetNearText(CPipeGroupInfo info, ref List<CTextInfo> listAllTxt, ref CTextInfo getText) {
            double dMin = 999999999999.0;
            foreach (Polyline pp in info.listMainPipeColect) {
                XDBBoundLine plBase = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pp.StartPoint,
                    pp.EndPoint);
                foreach (CTextInfo findTT in listAllTxt) {
                    if (findTT.TextString.Contains("起点") || findTT.TextString.Contains("终点")) {
                        continue;
                    }

                    XDBXYZ srcPt1 = findTT.Position.Trans2XDBXYZ();
                    XDBXYZ dstPt = findTT.Position.Trans2XDBXYZ();
                    bool flag = CGeo.GetNerestDistPt(srcPt1, plBase, dstPt);
                    if (flag) {
                        if (dstPt.z < dMin) {
                            dMin = dstPt.z;
                            getText = findTT;
                        }
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// 得到名称编号
        /// </summary>
        public static string GetBeforeNumberText(string ss)
        {
            // Cuts off whatever follows the last ASCII digit, keeping one more character when that
            // character is "孔" or ")". Reversing the string makes index the count of characters
            // after the last digit. Example: "W12孔abc" has 4 characters after "2" and ss[3] is
            // "孔", so "W12孔" is returned; "P3-A" gives index 2 and ss[2] "-", so "P3". A string
            // with no digit (index -1) or ending in a digit (index 0) comes back unchanged.
            string strReturn = ss;
            string aaStr = new string(ss.ToCharArray().Reverse().ToArray());
            int index = -1;
            for (int ii=0;ii< aaStr.Length;ii++)
            {
                string abc = aaStr[ii].ToString();
                if (Regex.IsMatch(abc, "[0-9]"))
                {
                    index = ii;
                    break;
                }
            }
            if (index > 0)
            {
                int nn = ss.Length - index;
                string sss = ss.Substring(nn, 1);
                if (sss == "孔" || sss == ")")
                {
                    strReturn = ss.Substring(0, ss.Length - index+1);
                }
                else
                {
                    strReturn = ss.Substring(0, ss.Length - index);
                }

                return strReturn;
            }
            return strReturn;
        }

        /// <summary>
        /// Picks the text whose position is nearest the segment between pp's end vertices and
        /// removes it from listAllTxt. If no distance is measured, getText keeps the caller's value
        /// and that value is what Remove receives.
        /// </summary>
        public static bool GetNearTextToPolyline(Polyline pp, ref List<CTextInfo> listAllTxt, ref CTextInfo getText) {
            double dMin = 999999999999.0;
            XDBBoundLine plBase = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pp.StartPoint,
                pp.EndPoint);
            foreach (CTextInfo findTT in listAllTxt) {
                XDBXYZ srcPt1 = findTT.Position.Trans2XDBXYZ();
                XDBXYZ dstPt = findTT.Position.Trans2XDBXYZ();
                bool flag = CGeo.GetNerestDistPt(srcPt1, plBase, dstPt);
                if (flag) {
                    if (dstPt.z < dMin) {
                        dMin = dstPt.z;
                        getText = findTT;
                    }
                }
            }

            listAllTxt.Remove(getText);


            return true;
        }

        /// <summary>
        /// dMin is reset before the loop and ends as the shortest distance from tt to any pipe
        /// segment; with an empty list it stays 999999999999.0.
        /// </summary>
        public static bool GetNearDistToPipes(List<Polyline> listPipes, Point3d tt, ref double dMin) {
            dMin = 999999999999.0;
            foreach (Polyline pp in listPipes) {
                XDBBoundLine plBase = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pp.StartPoint,
                    pp.EndPoint);

                XDBXYZ srcPt1 = tt.Trans2XDBXYZ();
                XDBXYZ dstPt = new XDBXYZ();
                bool flag = CGeo.GetNerestDistPt(srcPt1, plBase, dstPt);
                if (flag) {
                    if (dstPt.z < dMin) {
                        dMin = dstPt.z;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Measures a text's insertion point against the group's main pipe segments by way of
        /// GetNearDistToPipes.
        /// </summary>
        public static bool GetNearDist(CPipeGroupInfo info, CTextInfo tt, ref double dMin) {
            dMin = 999999999999.0;
            GetNearDistToPipes(info.listMainPipeColect, tt.Position, ref dMin);
            return true;
        }

        /// <summary>
        /// Smallest distance from any end vertex of listPipes to any main pipe segment of the
        /// group; a fresh dstPt is used for each query.
        /// </summary>
        public static bool GetNearDist_ZhiguanPlineToRoad(CPipeGroupInfo info, List<Polyline> listPipes,
            ref double dMin) {
            dMin = 999999999999.0;
            foreach (Polyline pp in info.listMainPipeColect) {
                XDBBoundLine plBase = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pp.StartPoint,
                    pp.EndPoint);
                foreach (Polyline ttPP in listPipes) {
                    XDBXYZ srcPt1 = ttPP.StartPoint.Trans2XDBXYZ();
                    XDBXYZ dstPt = new XDBXYZ();
                    bool flag = CGeo.GetNerestDistPt(srcPt1, plBase, dstPt);
                    if (flag) {
                        if (dstPt.z < dMin) {
                            dMin = dstPt.z;
                        }
                    }

                    srcPt1 = ttPP.EndPoint.Trans2XDBXYZ();
                    dstPt = new XDBXYZ();
                    flag = CGeo.GetNerestDistPt(srcPt1, plBase, dstPt);
                    if (flag) {
                        if (dstPt.z < dMin) {
                            dMin = dstPt.z;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Gives info.txtInfo the text whose position is nearest any pipe in info.listColect and
        /// removes it from listTT. GetNearDistToPipes returns 999999999999.0 when nothing is
        /// measured, which equals the starting dMin and fails the strict test, so an empty
        /// listColect or listTT leaves txtInfo null.
        /// </summary>
        public static bool DivideZhiText(ref CZhiguanInfo info, ref List<CTextInfo> listTT) {
            CTextInfo getText = null;
            double dMin = 999999999999.0;
            foreach (CTextInfo a1 in listTT) {
                double dddd = 0;
                GetNearDistToPipes(info.listColect, a1.Position, ref dddd);
                if (dddd < dMin) {
                    dMin = dddd;
                    getText = a1;
                }
            }

            info.txtInfo = getText;

            listTT.Remove(getText);
            return true;
        }

        /// <summary>
        /// Texts with no bounds give null, which Trans2TextList drops. Bounds and position are
        /// flattened to Z 0, and the DBText itself is kept in textEntity.
        /// </summary>
        public static CTextInfo Trans2Text(DBText inputData) {
            CTextInfo newinfo;
            if (!inputData.Bounds.HasValue) {
                return null;
            } else {
                newinfo = new CTextInfo();
                newinfo.TextString = inputData.TextString;
                newinfo.Handle = inputData.Handle;
                newinfo.MinPoint = inputData.Bounds.Value.MinPoint.SetZ0();
                newinfo.MaxPoint = inputData.Bounds.Value.MaxPoint.SetZ0();
                newinfo.Position = inputData.Position.SetZ0();
                newinfo.textEntity = inputData;
                return newinfo;

            }
        }

        /// <summary>
        /// Transforms position and both box corners, then rebuilds an axis-aligned box with Z 0,
        /// since after a rotation or mirror the transformed min corner need not be the lowest.
        /// Example: a 180° rotation about the origin maps (0,0)-(2,1) to (0,0) and (-2,-1), giving
        /// min (-2,-1) and max (0,0).
        /// </summary>
        public static void Trans2TextTransformBy(ref CTextInfo inputData, Matrix3d mt) {
            inputData.Position = inputData.Position.TransformBy(mt);
            Point3d ptt1 = inputData.MinPoint.TransformBy(mt);
            Point3d ptt2 = inputData.MaxPoint.TransformBy(mt);

            inputData.MinPoint =
                new Point3d(Math.Min(ptt1.X, ptt2.X), Math.Min(ptt1.Y, ptt2.Y), 0.0);
            inputData.MaxPoint =
                new Point3d(Math.Max(ptt1.X, ptt2.X), Math.Max(ptt1.Y, ptt2.Y), 0.0);
        }

        public static List<CTextInfo> Trans2TextList(List<DBText> alls) {
            List<CTextInfo> listReturn = new List<CTextInfo>();

            foreach (DBText dd in alls) {
                CTextInfo newinfo = Trans2Text(dd);
                if (newinfo != null) {
                    listReturn.Add(newinfo);
                }
            }

            return listReturn;
        }

        /// <summary>
        /// Unlike the DBText overload, a null list yields an empty result, the text comes from
        /// Contents, points keep their Z and textEntity is not set; texts without bounds are
        /// skipped.
        /// </summary>
        public static List<CTextInfo> Trans2TextList(List<MText> alls) {
            List<CTextInfo> listReturn = new List<CTextInfo>();
            if (alls == null) return listReturn;
            foreach (MText dd in alls) {
                if (!dd.Bounds.HasValue) continue;
                CTextInfo newinfo = new CTextInfo();
                newinfo.Handle = dd.Handle;
                newinfo.TextString = dd.Contents;
                newinfo.MinPoint  = dd.Bounds.Value.MinPoint;
                newinfo.MaxPoint = dd.Bounds.Value.MaxPoint;
                newinfo.Position = dd.Location;
                listReturn.Add(newinfo);

            }

            return listReturn;
        }
        /// <summary>
        /// Returns the part before the first ASCII "(", or, when there is none, before the first
        /// full-width "（". RemoveEmptyEntries drops an empty leading piece, so "(A)B" yields "A)B";
        /// a name with no bracket, or just "（", comes back unchanged.
        /// </summary>
        public static string GetPreTrimedName(string sname1) {
            string[] strs = sname1.Split(new string[] {"("}, StringSplitOptions.RemoveEmptyEntries);
            if (!sname1.Contains("(")) {
                string[] strs2 = sname1.Split(new string[] {"（"}, StringSplitOptions.RemoveEmptyEntries);
                if (strs2.Length != 0) sname1 = strs2[0];
            }
            else {
                sname1 = strs[0];
            }

            return sname1;
        }
        /// <summary>
        /// Display-to-world matrix for a view; the product applies right to left: PlaneToWorld for
        /// the view direction, then displacement to the target, then rotation by minus the view
        /// twist about the view direction through the target.
        /// </summary>
        public static Matrix3d DCS2WCS(ViewTableRecord view) {
            return Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) *
                   Matrix3d.Displacement(view.Target - Point3d.Origin) *
                   Matrix3d.PlaneToWorld(view.ViewDirection);
        }

        /// <summary>
        /// 从世界坐标转换到平面坐标 
        /// </summary>
        public static Matrix3d WCS2DCS(ViewTableRecord view) {
            // Inverse of DCS2WCS, built in reverse order: rotate by the twist, shift the target to
            // the origin, then WorldToPlane.
            return Matrix3d.WorldToPlane(view.ViewDirection) *
                   Matrix3d.Displacement(Point3d.Origin - view.Target) *
                   Matrix3d.Rotation(view.ViewTwist, view.ViewDirection, view.Target);
        }
    }

}
