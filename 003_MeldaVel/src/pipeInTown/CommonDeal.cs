/*
 * Collects and locates pipe and cable annotation geometry in an AutoCAD drawing. The
 * *ByVPortWindow filters keep only entities whose reference point, mapped into layout space by
 * TransToLayout_3d, falls inside a viewport's bounds. GetAlignedDimensions selects dimensions on
 * one layer, either inside the window held in m_pLeftDown and m_ptRightUp or across the whole
 * drawing. Label texts are split into pipe names and gathered by AddToPipeGroup into
 * CPipeGroupInfo groups, which fills each group's start and end text. The GetStaEndInfo* methods
 * then match those texts to the nearest line by midpoint and follow touching lines or polylines to
 * set each group's geometric start and end points, while the GetInterByXLine* methods find the
 * first polyline segment that a vertical line or a given segment meets.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using MeldaVel.interactive.input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace MeldaVel
{
    partial class CommonDeal
    {
        /// <summary>
        /// 筛选起点位于视口窗口内的多段线，并按布局中的 X 坐标排序（没有视口时原样返回）
        /// </summary>
        public static List<Polyline> GetPolylineByVPortWindow(List<Polyline> listPoly, Viewport vp)
        {
            // With no viewport, the caller's own list instance comes back unsorted; otherwise a
            // new list is built. vp.Bounds.Value requires the viewport to report bounds, because
            // reading Value of an empty nullable throws InvalidOperationException.
            if (vp == null) return listPoly;
            List<Polyline> listLeave = new List<Polyline>();
            Point3d ptBndMin = vp.Bounds.Value.MinPoint, ptBndMax = vp.Bounds.Value.MaxPoint;

            List<CPlineInLayerForSort> cplinesTemp = new List<CPlineInLayerForSort>();
            foreach (Polyline p in listPoly)
            {
                // Only the first vertex decides membership. A polyline that starts outside the
                // window is dropped even if the rest of it crosses the window, and one that starts
                // inside is kept even if it leaves.
                Point3d ptNet = p.GetPoint3dAt(0);

                Point3d ptLayout = TransToLayout_3d(vp, ptNet);

                // The test is inclusive, so a point exactly on the window edge is kept. With
                // bounds (0,0)-(100,50), a layout point (100,20) stays and (100.01,20) is skipped.
                if (ptLayout.X < ptBndMin.X || ptLayout.X > ptBndMax.X || ptLayout.Y < ptBndMin.Y || ptLayout.Y > ptBndMax.Y)
                {
                    continue;
                }

                // Each kept polyline is paired with its transformed point, so the sort below can
                // order by layout X without transforming again.
                CPlineInLayerForSort plineTemp = new CPlineInLayerForSort();
                plineTemp.pline = p;
                plineTemp.ptLayoutTrans = ptLayout;

                cplinesTemp.Add(plineTemp);
            }
            // Orders the polylines left to right on the layout sheet. List.Sort is not stable, so
            // polylines with equal layout X may come out in either order.
            cplinesTemp.Sort((d1, d2) => { return d1.ptLayoutTrans.X.CompareTo(d2.ptLayoutTrans.X); });

            cplinesTemp.ForEach(dd => listLeave.Add(dd.pline));
            return listLeave;
        }


        /// <summary>
        /// 筛选位置在视口窗口内的多行文字（没有视口时原样返回）
        /// </summary>
        public static List<MText> GetMTextByVPortWindow(List<MText> listPoly, Viewport vp)
        {
            // Applies the same inclusive window test to MText.Location. Input order is kept,
            // nothing is sorted, and a null viewport returns the input list itself.
            if (vp == null) return listPoly;
            List<MText> listLeave = new List<MText>();
            Point3d ptBndMin = vp.Bounds.Value.MinPoint, ptBndMax = vp.Bounds.Value.MaxPoint;

            foreach (MText t in listPoly)
            {
                Point3d ptNet = t.Location;

                Point3d ptLayout = TransToLayout_3d(vp, ptNet);

                if (ptLayout.X < ptBndMin.X || ptLayout.X > ptBndMax.X || ptLayout.Y < ptBndMin.Y || ptLayout.Y > ptBndMax.Y)
                {
                    continue;
                }

                listLeave.Add(t);
            }
            return listLeave;
        }

        /// <summary>
        /// Applies the same window test to single-line text, using DBText.Position as the point.
        /// Input order is kept, and a null viewport returns the input list itself.
        /// </summary>
        public static List<DBText> GetDBTextByVPortWindow(List<DBText> listPoly, Viewport vp)
        {
            if (vp == null) return listPoly;
            List<DBText> listLeave = new List<DBText>();
            Point3d ptBndMin = vp.Bounds.Value.MinPoint, ptBndMax = vp.Bounds.Value.MaxPoint;

            foreach (DBText t in listPoly)
            {
                Point3d ptNet = t.Position;

                Point3d ptLayout = TransToLayout_3d(vp, ptNet);

                if (ptLayout.X < ptBndMin.X || ptLayout.X > ptBndMax.X || ptLayout.Y < ptBndMin.Y || ptLayout.Y > ptBndMax.Y)
                {
                    continue;
                }

                listLeave.Add(t);
            }
            return listLeave;
        }



        /// <summary>
        /// This overload is chosen when the texts are already wrapped as CTextInfo, and it tests
        /// CTextInfo.Position the same way.
        /// </summary>
        public static List<CTextInfo> GetDBTextByVPortWindow(List<CTextInfo> listPoly, Viewport vp)
        {
            if (vp == null) return listPoly;
            List<CTextInfo> listLeave = new List<CTextInfo>();
            Point3d ptBndMin = vp.Bounds.Value.MinPoint, ptBndMax = vp.Bounds.Value.MaxPoint;

            foreach (CTextInfo t in listPoly)
            {
                Point3d ptNet = t.Position;

                Point3d ptLayout = TransToLayout_3d(vp, ptNet);

                if (ptLayout.X < ptBndMin.X || ptLayout.X > ptBndMax.X || ptLayout.Y < ptBndMin.Y || ptLayout.Y > ptBndMax.Y)
                {
                    continue;
                }

                listLeave.Add(t);
            }
            return listLeave;
        }


        /// <summary>
        /// Walks the segments of each polyline in list order and returns on the first one that a
        /// vertical line through ptTextPos meets, writing the point to ptTrans2. When false is
        /// returned, including for an empty list, ptTrans2 is left untouched.
        /// </summary>
        public static bool GetInterByXLine(Point3d ptTextPos, List<Polyline> allLines, ref Point3d ptTrans2)
        {
            if (allLines.Count == 0) return false;
            foreach (var pl in allLines)
            {
                // Only NumberOfVertices - 1 segments are visited, so the closing segment of a
                // closed polyline is not tested.
                for (int iLine = 0; iLine < pl.NumberOfVertices - 1; iLine++)
                {

                    LineSegment3d lineSegment3D = pl.GetLineSegmentAt(iLine);
                    double startXLine = Math.Min(lineSegment3D.StartPoint.X, lineSegment3D.EndPoint.X);
                    double endXLine = Math.Max(lineSegment3D.StartPoint.X, lineSegment3D.EndPoint.X);

                    // As a cheap pre-check, a segment is considered only when the text X falls
                    // within the segment's X span, with 0.01 passed to the MathKit comparisons.
                    // For a segment from X=20 to X=5 the span is [5,20], so a text at X=12 passes
                    // and one at X=25 is skipped.
                    bool bHasIn = MathKit.Greaterthan_Or_Equal(ptTextPos.X, startXLine, 0.01) && MathKit.Lessthan_Or_Equal(ptTextPos.X, endXLine, 0.01);
                    if (!bHasIn)
                    {
                        continue;
                    }

                    XDBBoundLine plineLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(lineSegment3D.StartPoint, lineSegment3D.EndPoint);
                    // The second line runs from the text position to a point 10 units up along Y,
                    // which gives CGeo a vertical direction through the text.
                    GeolibAdapter.XDBBoundLine rayLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptTextPos, ptTextPos + 10 * Vector3d.YAxis);
                    GeolibAdapter.XDBXYZ iPt = new XDBXYZ();
                    bool bRes = CGeo.getInterPoint(plineLine, rayLine, iPt);
                    if (bRes)
                    {
                        ptTrans2 = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(iPt);
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Works like GetInterByXLine, but the second line is the given segment ptStart-ptEnd
        /// instead of a vertical through one point, and the span tolerance passed is 0.1.
        /// </summary>
        public static bool GetInterByXLine2(Point3d ptStart, Point3d ptEnd, List<Polyline> allLines, ref Point3d ptTrans2)
        {
            if (allLines.Count == 0) return false;
            foreach (var pl in allLines)
            {
                for (int iLine = 0; iLine < pl.NumberOfVertices - 1; iLine++)
                {

                    LineSegment3d lineSegment3D = pl.GetLineSegmentAt(iLine);
                    double startXLine = Math.Min(lineSegment3D.StartPoint.X, lineSegment3D.EndPoint.X);
                    double endXLine = Math.Max(lineSegment3D.StartPoint.X, lineSegment3D.EndPoint.X);

                    // Because && binds tighter than ||, a segment qualifies when either ptStart's
                    // X or ptEnd's X lies within its X span. A query segment that fully straddles
                    // the polyline segment, with neither end inside the span, is skipped.
                    bool bHasIn = MathKit.Greaterthan_Or_Equal(ptStart.X, startXLine, 0.1) && MathKit.Lessthan_Or_Equal(ptStart.X, endXLine, 0.1)
                        || MathKit.Greaterthan_Or_Equal(ptEnd.X, startXLine, 0.1) && MathKit.Lessthan_Or_Equal(ptEnd.X, endXLine, 0.1);
                    if (!bHasIn)
                    {
                        continue;
                    }

                    XDBBoundLine plineLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(lineSegment3D.StartPoint, lineSegment3D.EndPoint);
                    GeolibAdapter.XDBBoundLine rayLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptStart, ptEnd);
                    GeolibAdapter.XDBXYZ iPt = new XDBXYZ();
                    bool bRes = CGeo.getInterPoint(plineLine, rayLine, iPt);
                    if (bRes)
                    {
                        ptTrans2 = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(iPt);
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Tests every segment of every polyline against ptStart-ptEnd with no X-span pre-filter,
        /// using CGeo.linelineInterPoint instead of getInterPoint. It reports both the point and
        /// the polyline that gave the first hit, and leaves both refs unchanged when nothing is
        /// found.
        /// </summary>
        public static bool GetInterByXLineForTrolleyWire(Point3d ptStart, Point3d ptEnd, List<Polyline> allLines, ref Point3d ptTrans2,ref Polyline findPoly)
        {
            if (allLines.Count == 0) return false;
            foreach (var pl in allLines)
            {
                for (int iLine = 0; iLine < pl.NumberOfVertices - 1; iLine++)
                {

                    LineSegment3d lineSegment3D = pl.GetLineSegmentAt(iLine);
                    double startXLine = Math.Min(lineSegment3D.StartPoint.X, lineSegment3D.EndPoint.X);
                    double endXLine = Math.Max(lineSegment3D.StartPoint.X, lineSegment3D.EndPoint.X);
              
                    XDBBoundLine plineLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(lineSegment3D.StartPoint, lineSegment3D.EndPoint);
                    GeolibAdapter.XDBBoundLine rayLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptStart, ptEnd);
                    GeolibAdapter.XDBXYZ iPt = new XDBXYZ();
                    bool bRes = CGeo.linelineInterPoint(plineLine, rayLine, iPt);
                    if (bRes)
                    {
                        ptTrans2 = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(iPt);
                        findPoly = pl;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the same search as the three-argument GetInterByXLine, with the same 0.01 span
        /// check and vertical line. It also returns through findPoly the polyline that held the hit
        /// segment.
        /// </summary>
        public static bool GetInterByXLine(Point3d ptTextPos, List<Polyline> allLines, ref Point3d ptTrans2,ref Polyline findPoly)
        {
            if (allLines.Count == 0) return false;
            foreach (var pl in allLines)
            {
                for(int iLine = 0;iLine<pl.NumberOfVertices-1;iLine++)
                {
                  
                    LineSegment3d lineSegment3D = pl.GetLineSegmentAt(iLine);
                    double startXLine = Math.Min(lineSegment3D.StartPoint.X, lineSegment3D.EndPoint.X);
                    double endXLine = Math.Max(lineSegment3D.StartPoint.X, lineSegment3D.EndPoint.X);

                    bool bHasIn = MathKit.Greaterthan_Or_Equal(ptTextPos.X, startXLine,0.01) && MathKit.Lessthan_Or_Equal(ptTextPos.X, endXLine,0.01);
                    if (!bHasIn)
                    {
                        continue;
                    }

                    XDBBoundLine plineLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(lineSegment3D.StartPoint, lineSegment3D.EndPoint);
                    GeolibAdapter.XDBBoundLine rayLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptTextPos, ptTextPos + 10 * Vector3d.YAxis);
                    GeolibAdapter.XDBXYZ iPt = new XDBXYZ();
                    bool bRes = CGeo.getInterPoint(plineLine,rayLine, iPt);
                    if (bRes)
                    {
                        ptTrans2 = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(iPt);
                        findPoly = pl;
                        return true;
                    }
                }
            }
            return false;
        }

        //检索干管标注组，高压母线组
        public static bool GetAlignedDimensions(string sLayer, Database db, List<AlignedDimension> listDims, Viewport vp = null, bool blnNeedWindowFilter = true)
        {
            // Results are appended to listDims, which is not cleared first. The method returns
            // true even when no AlignedDimension is added, and false only when the selection
            // status is not OK, in which case listDims is untouched.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            //1、筛选所有指定图层上的标注
            TypedValue[] tvs = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "DIMENSION"), new TypedValue((int)DxfCode.LayerName, sLayer)
            };
            // The filter matches entity type DIMENSION on the exact layer name, so every dimension
            // subtype is selected here and narrowed to AlignedDimension below.
            SelectionFilter sf = new SelectionFilter(tvs);
            PromptSelectionResult psr;
            if (blnNeedWindowFilter)
            {
                // The window corners come from the class fields m_pLeftDown and m_ptRightUp, so
                // they must be set before this path is used.
                psr = ed.SelectWindow(m_pLeftDown, m_ptRightUp, sf);
            }
            else
            {
                // SelectAll searches the whole drawing without any window, and the optional
                // viewport test below then narrows the result.
                psr = ed.SelectAll(sf);
            }
            if (psr.Status != PromptStatus.OK)
            {
                return false;
            }
            ObjectId[] ids = psr.Value.GetObjectIds();

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                var doc = Application.DocumentManager.MdiActiveDocument;

                for (int i = 0; i < ids.Length; i++)
                {
                    var obj = ids[i].GetObject(OpenMode.ForRead);
                    if (obj == null) continue;

                    // Dimensions of any other kind fail the cast and are skipped.
                    var dim = trans.GetObject(ids[i], OpenMode.ForRead) as AlignedDimension;
                    if (dim == null) continue;

                    // The viewport test runs only on the SelectAll path. On the window path the
                    // selection window already limits the set, and vp is ignored.
                    if (!blnNeedWindowFilter && vp!=null)
                    {
                        // The dimension line point is mapped to layout space and tested
                        // inclusively against the viewport bounds, as in the other window filters.
                        var ptLayout = dim.DimLinePoint;
                        
                        Point3d ptBndMin = vp.Bounds.Value.MinPoint, ptBndMax = vp.Bounds.Value.MaxPoint;
                        Point3d ptFind = TransToLayout_3d(vp, ptLayout);
                        
                        if (ptFind.X < ptBndMin.X || ptFind.X > ptBndMax.X || ptFind.Y < ptBndMin.Y || ptFind.Y > ptBndMax.Y)
                        {
                            continue;
                        }
                    }
                    listDims.Add(dim);
                }
                trans.Commit();
            }
            return true;
        }

        //根据文字内容分隔，找出 管道名称信息
        public static bool SplitPipeNameInfo(string stext,ref string sRodeName)
        {
            // Splits on spaces with empty entries removed and accepts exactly two tokens only. The
            // second token, with the markers 设计起点 and 设计终点 removed, becomes the name. For example,
            // "污水 A路设计起点" gives ["污水", "A路设计起点"] and sRodeName "A路". A text with one or three
            // tokens returns false and leaves sRodeName unchanged.
            string[] seprArr = new string[] { " " };
            string[] seprated = stext.Split(seprArr, StringSplitOptions.RemoveEmptyEntries);

            if (seprated.Length == 2)
            {
                string roadTemp = seprated[1];
                roadTemp = roadTemp.Trim();
                roadTemp = roadTemp.Replace("设计起点", "");

                sRodeName = roadTemp.Replace("设计终点", "");
                return true;
            }
            else return false;
        }


        //把专业，道路名称的文字 加入道路组
        public static bool AddToPipeGroup(bool isStartDim,CTextInfo tt, ref List<CPipeGroupInfo> groupedInfo)
        {
            // The discipline defaults to 给水. Because 污水 is checked before 雨水, a text that holds
            // both words becomes 污水管.
            string sRodeName = "";
            string sProfessional = "给水";
            if (tt.TextString.Contains("污水")) sProfessional = "污水管";
            else if (tt.TextString.Contains("雨水")) sProfessional = "雨水管";

            // Texts that do not split into exactly two words are rejected before any group is
            // touched.
            bool bResSplit = SplitPipeNameInfo(tt.TextString,ref sRodeName);
            if (!bResSplit) return false;
            //群组
            CPipeGroupInfo groupFind = groupedInfo.Find(pp => pp.sPipeName == sRodeName);
            // Groups are keyed by pipe name. A second text for the same name and end overwrites
            // the earlier txtStart or txtEnd, and later texts do not update the discipline of an
            // existing group.
            if (groupFind != null)
            {
                //找到组别，增加属性； 
                if (isStartDim) groupFind.txtStart = tt;
                else groupFind.txtEnd = tt;
            }
            else
            {
                // A new group takes its discipline from this text, and Last() is the entry just
                // added.
                groupedInfo.Add(new CPipeGroupInfo { sPipeName = sRodeName, Professional = sProfessional });
                //新增加了一个分组
                if (isStartDim) groupedInfo.Last().txtStart = tt;
                else groupedInfo.Last().txtEnd = tt;
            }

            return true;
        }

        //根据 单段道路 找到另端存在的polyline线，根据线去延伸
        public static bool GetNearOtherPoint(Line findSingleine, List<Polyline> listPipeDimPolyLine,ref Point3d ptUpdate)
        {
            // Checks the four endpoint pairings of the line against each polyline in list order,
            // within a distance of 0.5. On the first match it writes the polyline's opposite end
            // to ptUpdate. Example: a line starting at (0,0) and a polyline from (0.3,0) to (50,0)
            // give a start-to-start distance of 0.3, so ptUpdate becomes (50,0). The method always
            // returns true, and with no match ptUpdate keeps its incoming value.
            Point3d ptSingleS = findSingleine.StartPoint;
            Point3d ptSingleE = findSingleine.EndPoint;

            foreach (var p in listPipeDimPolyLine)
            {
                Point3d ptPolyS = p.StartPoint;
                Point3d ptPolyE = p.EndPoint;
                double dis;
                dis = ptSingleS.DistanceTo(ptPolyS);
                if(dis<0.5)
                {
                    ptUpdate = ptPolyE;
                    break;
                }
                dis = ptSingleS.DistanceTo(ptPolyE);
                if (dis < 0.5)
                {
                    ptUpdate = ptPolyS;
                    break;
                }

                dis = ptSingleE.DistanceTo(ptPolyS);
                if (dis < 0.5)
                {
                    ptUpdate = ptPolyE;
                    break;
                }
                dis = ptSingleE.DistanceTo(ptPolyE);
                if (dis < 0.5)
                {
                    ptUpdate = ptPolyS;
                    break;
                }
            }
            return true;   
        }

        /// <summary>
        /// Uses the same matching as GetNearOtherPoint over CLineInfo lists. If the line itself is
        /// still in the list, it matches its own start at distance 0 and returns its own end, which
        /// is why GetStaEndInfoSingle2 removes it first.
        /// </summary>
        public static bool GetNearOtherPoint2(CLineInfo findSingleine, List<CLineInfo> listPipeDimPolyLine, ref Point3d ptUpdate)
        {
            Point3d ptSingleS = findSingleine.StartPoint;
            Point3d ptSingleE = findSingleine.EndPoint;

            foreach (var p in listPipeDimPolyLine)
            {
                Point3d ptPolyS = p.StartPoint;
                Point3d ptPolyE = p.EndPoint;
                double dis;
                dis = ptSingleS.DistanceTo(ptPolyS);
                if (dis < 0.5)
                {
                    ptUpdate = ptPolyE;
                    break;
                }
                dis = ptSingleS.DistanceTo(ptPolyE);
                if (dis < 0.5)
                {
                    ptUpdate = ptPolyS;
                    break;
                }

                dis = ptSingleE.DistanceTo(ptPolyS);
                if (dis < 0.5)
                {
                    ptUpdate = ptPolyE;
                    break;
                }
                dis = ptSingleE.DistanceTo(ptPolyE);
                if (dis < 0.5)
                {
                    ptUpdate = ptPolyS;
                    break;
                }
            }
            return true;
        }

        /// <summary>
        /// Picks the end of the line farther from ptTextPos. Example: with S at (0,0), E at (10,0)
        /// and the text at (1,1), disS ≈ 1.41 and disE ≈ 9.06, so ptUpdate = E. Equal distances
        /// pick S, and the method always returns true.
        /// </summary>
        public static bool GetNearOtherPointByTextPos(Point3d ptTextPos,CLineInfo findSingleine, ref Point3d ptUpdate)
        {
            Point3d ptSingleS = findSingleine.StartPoint;
            Point3d ptSingleE = findSingleine.EndPoint;

            double disS = ptSingleS.DistanceTo(ptTextPos);
            double disE = ptSingleE.DistanceTo(ptTextPos);
            if (disS < disE)
                ptUpdate = ptSingleE;
            else
                ptUpdate = ptSingleS;
            return true;
        }

        //匹配一条干管的始末
        public static bool GetStaEndInfoSingle(List<Line> listPipeDimLine,List<Polyline> listPipeDimPolyLine, ref CPipeGroupInfo info)
        {
            // Finds the line whose midpoint is nearest the start text, then follows a touching
            // polyline to its far end to get info.ptStart; it repeats this with the end text to
            // get info.ptEnd. The same line may be chosen for both ends. listPipeDimLine must not
            // be empty, because otherwise index stays -1 and the indexer throws
            // ArgumentOutOfRangeException. If no polyline touches the chosen line, the point stays
            // at the origin set here.
            Point3d ptEnd,ptEndText;
            ptEnd = new Point3d();
            ptEndText = new Point3d();
            double disMin = 999999999;
            // The reference point for the start text is the midpoint of its MinPoint and MaxPoint.
            Point3d ptMinS =info.txtStart.MinPoint,ptMinE= info.txtStart.MaxPoint,ptStart=MathKit.GetMidPoint3d(ptMinS,ptMinE);
            int index = -1,fIdx = -1;

            Line findSingleine = null;
           

            foreach(var l in listPipeDimLine)
            {
                fIdx++;
                ptMinS = l.StartPoint;
                ptMinE = l.EndPoint;
                Point3d ptTemp = MathKit.GetMidPoint3d(ptMinS, ptMinE);
                var dis = ptTemp.DistanceTo(ptStart);
                if(dis<disMin)
                {
                    disMin = dis;
                    index = fIdx;
                }
            }

            findSingleine = listPipeDimLine[index];

            GetNearOtherPoint(findSingleine, listPipeDimPolyLine, ref ptEnd);
            info.ptStart = ptEnd;   //取到几何 起始端点


            disMin = 999999999;
            ptMinS = info.txtEnd.MinPoint; ptMinE = info.txtEnd.MaxPoint; ptStart = MathKit.GetMidPoint3d(ptMinS, ptMinE);
            // Only fIdx is reset here. index still holds the start match until a line midpoint
            // closer than the reset seed of 999999999 overwrites it.
            fIdx = -1;
            foreach (var l in listPipeDimLine)
            {
                fIdx++;
                ptMinS = l.StartPoint;
                ptMinE = l.EndPoint;
                Point3d ptTemp = MathKit.GetMidPoint3d(ptMinS, ptMinE);
                var dis = ptTemp.DistanceTo(ptStart);
                if (dis < disMin)
                {
                    disMin = dis;
                    index = fIdx;
                }
            }

            findSingleine = listPipeDimLine[index];
            GetNearOtherPoint(findSingleine, listPipeDimPolyLine, ref ptEndText);
            info.ptEnd = ptEndText;   //取到几何 终止端点

            return true;
        }


        //匹配一条干管的始末
        public static bool GetStaEndInfoSingle2(List<CLineInfo> listPipeDimLine,  ref CPipeGroupInfo info)
        {
            // This CLineInfo variant consumes the lines it uses. Each chosen line is removed from
            // the caller's list, so a start and an end never share a line, and later calls on the
            // same list see fewer lines. An empty list on entry makes the indexer throw, since
            // index stays -1.
            Point3d ptEnd, ptEndText;
            ptEnd = new Point3d();
            ptEndText = new Point3d();
            double disMin = 999999999;
            Point3d ptMinS = info.txtStart.MinPoint, ptMinE = info.txtStart.MaxPoint, ptStart = MathKit.GetMidPoint3d(ptMinS, ptMinE);
            int index = -1, fIdx = -1;

            CLineInfo findSingleine = null;


            foreach (var l in listPipeDimLine)
            {
                fIdx++;
                ptMinS = l.StartPoint;
                ptMinE = l.EndPoint;
                Point3d ptTemp = MathKit.GetMidPoint3d(ptMinS, ptMinE);
                var dis = ptTemp.DistanceTo(ptStart);
                if (dis < disMin)
                {
                    disMin = dis;
                    index = fIdx;
                }
            }

            findSingleine = listPipeDimLine[index];
            // Removing the line before the search keeps it from matching itself in
            // GetNearOtherPoint2.
            listPipeDimLine.Remove(findSingleine);

            // A "line" entry is followed to the far end of a touching entry. Any other type falls
            // back to the end of the chosen entry that is farther from the start text.
            if (findSingleine.type == "line")
            {
                GetNearOtherPoint2(findSingleine, listPipeDimLine, ref ptEnd);
            }
            else
            {
                GetNearOtherPointByTextPos(MathKit.GetMidPoint3d(info.txtStart.MinPoint, info.txtStart.MaxPoint),findSingleine, ref ptEnd);
            }
            info.ptStart = ptEnd;   //取到几何 起始端点
            // When the start match used up the last line, false is returned and info.ptEnd is left
            // as it was, although info.ptStart has already been set.
            if (listPipeDimLine.Count == 0) return false;


            disMin = 999999999;
            ptMinS = info.txtEnd.MinPoint; ptMinE = info.txtEnd.MaxPoint; ptStart = MathKit.GetMidPoint3d(ptMinS, ptMinE);
            fIdx = -1;
            foreach (var l in listPipeDimLine)
            {
                fIdx++;
                ptMinS = l.StartPoint;
                ptMinE = l.EndPoint;
                Point3d ptTemp = MathKit.GetMidPoint3d(ptMinS, ptMinE);
                var dis = ptTemp.DistanceTo(ptStart);
                if (dis < disMin)
                {
                    disMin = dis;
                    index = fIdx;
                }
            }

            findSingleine = listPipeDimLine[index];
            listPipeDimLine.Remove(findSingleine);

            // The end side first tries touching polylines on the design-main layer. GetTextEndPos
            // returns the shared point itself rather than the far end, and the far-end-from-text
            // rule applies only when no polyline end lies within 0.1.
            if (findSingleine.type == "line")
            {
                GetNearOtherPoint2(findSingleine, listPipeDimLine, ref ptEndText);
            }
            else
            {
                //去另一段干管查询
                bool blnFound = false;
                string sBufferName = "规划审查_设计干管";
                // Reads polylines through GetPlines with the layer name above and "MODEL". A null
                // result goes straight to the text-based fallback.
                var listTemp = GetPlines(false, sBufferName, "MODEL", "");
                if (listTemp != null)
                {
                    blnFound = GetTextEndPos(listTemp, findSingleine, ref ptEndText);
                }
                if(!blnFound)
                {
                    GetNearOtherPointByTextPos(MathKit.GetMidPoint3d(info.txtEnd.MinPoint, info.txtEnd.MaxPoint), findSingleine, ref ptEndText);

                }
            }
            info.ptEnd = ptEndText;   //取到几何 终止端点

            return true;
        }



        //主电缆层找出对应起终点
        public static bool GetStaEndInfoForTrolleyWire(List<Polyline> listPipeDimPolyLine, List<CTextInfo> listLeaderText,  ref List<CPipeGroupTrolleyWireInfo> info)
        {
            //转化为 lineinfo
            List<CLineInfo> listBufferInfo = new List<CLineInfo>();
            // Matches groups to polylines greedily and one to one. Each polyline is reduced to its
            // start and end points, with Z passed through MathKit.SetZ0, and each group in info
            // takes the remaining entry with the nearest midpoint, in list order, so earlier
            // groups win contested lines. Intermediate vertices play no part. There must be at
            // least as many polylines as groups, or index stays -1 and the indexer throws.
            foreach(var p in listPipeDimPolyLine)
            {
                CLineInfo line = new CLineInfo { StartPoint = MathKit.SetZ0(p.StartPoint), EndPoint = MathKit.SetZ0(p.EndPoint) };
                listBufferInfo.Add(line);
            }

            for (int i = 0; i < info.Count; i++)
            {
                double disMin = 999999999;
                Point3d ptMinS; Point3d ptMinE;

                Point3d ptStart = MathKit.GetMidPoint3d(info[i].txtStart.MinPoint, info[i].txtStart.MaxPoint);

                int index = -1, fIdx = -1;

                CLineInfo findSingleine = null;
                foreach (var l in listBufferInfo)
                {
                    fIdx++;
                    ptMinS = l.StartPoint;
                    ptMinE = l.EndPoint;
                    Point3d ptTemp = MathKit.GetMidPoint3d(ptMinS, ptMinE);
                    var dis = ptTemp.DistanceTo(ptStart);
                    if (dis < disMin)
                    {
                        disMin = dis;
                        index = fIdx;
                    }
                }

                findSingleine = listBufferInfo[index];

                // The group's ends are copied from the matched entry in its stored direction, with
                // no check of which end lies near which text.
                info[i].ptStart = findSingleine.StartPoint;
                info[i].ptEnd = findSingleine.EndPoint;
                // Removing the entry stops a later group from taking the same polyline.
                listBufferInfo.Remove(findSingleine);
            }

            return true;
        }

        //根据开始位置，找到 边 另一端的位置
        public static bool GetTextEndPos(List<Polyline> listPipeLine, CLineInfo findSingleine,  ref Point3d ptEnd)
        {
            // Returns the polyline endpoint that lies within 0.1 of either end of findSingleine,
            // checking start-start, start-end, end-start and end-end for each polyline in order.
            // Unlike GetNearOtherPoint, it gives back the touching point itself, in the polyline's
            // own coordinates. Example: a line end at (10,0.05) and a polyline start at (10,0) are
            // 0.05 apart, so ptEnd = (10,0). When nothing touches, it returns false and leaves
            // ptEnd unchanged.
            Point3d ptSingleS = findSingleine.StartPoint;
            Point3d ptSingleE = findSingleine.EndPoint;

            foreach (var p in listPipeLine )
            {
                Point3d ptPolyS = p.StartPoint;
                Point3d ptPolyE = p.EndPoint;
                double dis;
                dis = ptSingleS.DistanceTo(ptPolyS);
                if (dis < 0.1)
                {
                    ptEnd = ptPolyS;
                    return true;
                }
                dis = ptSingleS.DistanceTo(ptPolyE);
                if (dis < 0.1)
                {
                    ptEnd = ptPolyE;
                    return true;
                }

                dis = ptSingleE.DistanceTo(ptPolyS);
                if (dis < 0.1)
                {
                    ptEnd = ptPolyS;
                    return true;
                }
                dis = ptSingleE.DistanceTo(ptPolyE);
                if (dis < 0.1)
                {
                    ptEnd = ptPolyE;
                    return true;
                }
            }
            return false;
        }
    }
}
