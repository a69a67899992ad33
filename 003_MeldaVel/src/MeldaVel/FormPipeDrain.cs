/*
 * Collects drain-pipe data from the active drawing and turns it into report rows held in three
 * public lists. dealDrainWater runs dealDrainWater_Common once for each of two fixed layer sets.
 * That method builds main-pipe groups from leader text and polylines, lets dealSingle_new add
 * per-segment and per-group rows, assigns branch annotations to groups for GetZhiGuan, and has
 * CollectDesignInfo add road-distance rows. m_vp must be set first, because it filters entities
 * and maps points into the layout. The lists only grow, except that dealDrainWater finally
 * rebuilds listMainPipesInfo_Merge as totals per pipe name, type and diameter.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Internal;
using MeldaVel.interactive.input;
using ReportManager.Model;
using System.Linq;
using System.Text.RegularExpressions;

namespace MeldaVel
{
    public class FormPipeDrain
    {
        /// <summary>
        /// Every number written into a report string is formatted with this en-US culture, so the
        /// decimal separator is always a dot whatever the machine locale is; for example, 12.5
        /// formatted with "f1" gives "12.5".
        /// </summary>
        System.Globalization.CultureInfo cultures = new System.Globalization.CultureInfo("en-US");

        public string sProjectName;
        /// <summary>
        /// Gets one row per main-pipe segment (from dealSingle_new) and one row per branch
        /// annotation (from GetZhiGuan). Num is the list count plus one at the moment of insertion,
        /// so numbering runs on across both layer sets processed by dealDrainWater.
        /// </summary>
        public List<CPipeInfo> listMainPipesInfo = new List<CPipeInfo>();
        /// <summary>
        /// Filled only by CollectDesignInfo; in these rows Length holds a comma-joined list of
        /// dimension values rather than a single number.
        /// </summary>
        public List<CPipeInfo> listDesignInfo = new List<CPipeInfo>();

        /// <summary>
        /// Receives one summary row per main-pipe group and per branch set during processing;
        /// dealDrainWater clears it and refills it with aggregated totals once both layer sets are
        /// done.
        /// </summary>
        public List<CPipeInfo> listMainPipesInfo_Merge = new List<CPipeInfo>();

        /// <summary>
        /// Endpoint-touching tolerance used by GetTwoPline: two polylines count as linked when an
        /// end of one lies closer than 2.1 drawing units to an end of the other.
        /// </summary>
        private double dblDistTol=2.1;

        /// <summary>
        /// Read throughout this class to filter entities by the viewport window and to map model
        /// points to layout coordinates; nothing in this class assigns it, so callers set it before
        /// running dealDrainWater.
        /// </summary>
        public Viewport m_vp = null;

        public FormPipeDrain()
        {
            listMainPipesInfo.Clear();
            listDesignInfo.Clear();
            listMainPipesInfo_Merge.Clear();
        }


        /// <summary>
        /// Searches LWPOLYLINE and LINE entities on the given layer within the window between
        /// CommonDeal.m_pLeftDown and CommonDeal.m_ptRightUp. Returns the two curves nearest to the
        /// text on either side, along the axis picked by iType: 1 compares Y among curves crossing
        /// the text's vertical, 2 compares X among curves crossing its horizontal.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve lineLeft = null;
            Curve lineRight = null;

            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // DXF filter: -4 entries are grouping operators, 0 is the entity type and 8 the layer,
            // so the selection is (LWPOLYLINE on the layer) or (LINE on the layer).
            TypedValue[] filterlist = new TypedValue[10] { new TypedValue(-4, "<or"),
                                            new TypedValue(-4, "<and"),
                                            new TypedValue(0, "LWPOLYLINE"),
                                            new TypedValue(8, sPLineLayer),
                                            new TypedValue(-4, "and>"),
                                            new TypedValue(-4, "<and"),
                                            new TypedValue(0, "LINE"),
                                            new TypedValue(8, sPLineLayer),
                                            new TypedValue(-4, "and>"),
                                            new TypedValue(-4, "or>")
            };
            SelectionFilter filter = new SelectionFilter(filterlist);

            PromptSelectionResult psr = ed.SelectWindow(CommonDeal.m_pLeftDown,CommonDeal.m_ptRightUp, filter);


            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;

            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] arrayIDsAll = psr.Value.GetObjectIds();

                using (Transaction ts = db.TransactionManager.StartTransaction())
                {
                    for (int j = 0; j < arrayIDsAll.Length; j++)
                    {
                        // The third argument opens erased objects as well, so erased curves still
                        // found in the selection would also be examined.
                        Entity et = (Entity)ts.GetObject(arrayIDsAll[j], OpenMode.ForRead, true);
                        if (et == null)
                            continue;

                        Curve curve = (Curve)et;

                        if (iType == 1)
                        {
                            // Keeps only curves whose two endpoints straddle the text's X (or
                            // touch it). Example: text at X=10 skips a curve from X=2 to X=8 but
                            // keeps one from X=5 to X=15.
                            if (curve.StartPoint.X < pText.Position.X && curve.EndPoint.X < pText.Position.X || curve.StartPoint.X > pText.Position.X && curve.EndPoint.X > pText.Position.X)
                                continue;
                            // The first qualifying curve on each side seeds the result, so the
                            // distance comparison below always has a curve to compare against.
                            if (lineLeft == null && curve.StartPoint.Y >= pText.Position.Y)
                                lineLeft = curve;
                            if (lineRight == null && curve.StartPoint.Y <= pText.Position.Y)
                                lineRight = curve;

                            // Only the start point's Y is compared, not where the curve crosses
                            // the text's X. Example: text Y=50, current lineLeft starts at Y=60,
                            // new curve starts at Y=55; 5 <= 10, so the new curve replaces it.
                            // Because the test is <=, a later curve at an equal distance wins.
                            if (curve.StartPoint.Y >= pText.Position.Y && curve.StartPoint.Y - pText.Position.Y <= lineLeft.StartPoint.Y - pText.Position.Y)
                            {
                                lineLeft = curve;
                            }
                            else if (curve.StartPoint.Y <= pText.Position.Y && pText.Position.Y - curve.StartPoint.Y <= pText.Position.Y - lineRight.StartPoint.Y)
                            {
                                lineRight = curve;
                            }
                        }

                        if (iType == 2)
                        {
                            // Mirror of the iType 1 case with the axes swapped: keeps curves that
                            // straddle the text's Y, then picks by start-point X, with lineLeft on
                            // the larger-X side.
                            if (curve.StartPoint.Y < pText.Position.Y && curve.EndPoint.Y < pText.Position.Y || curve.StartPoint.Y > pText.Position.Y && curve.EndPoint.Y > pText.Position.Y)
                                continue;
                            if (lineLeft == null && curve.StartPoint.X >= pText.Position.X)
                                lineLeft = curve;
                            if (lineRight == null && curve.StartPoint.X <= pText.Position.X)
                                lineRight = curve;

                            // Same tie rule as above: a later curve at an equal X distance
                            // replaces the earlier one.
                            if (curve.StartPoint.X >= pText.Position.X && curve.StartPoint.X - pText.Position.X <= lineLeft.StartPoint.X - pText.Position.X)
                            {
                                lineLeft = curve;
                            }
                            else if (curve.StartPoint.X <= pText.Position.X && pText.Position.X - curve.StartPoint.X <= pText.Position.X - lineRight.StartPoint.X)
                            {
                                lineRight = curve;
                            }
                        }
                    }
                }
            }
            // The list always has two entries, left first and right second; either is null when no
            // curve qualified on that side or the selection failed.
            List<Curve> listCurve = new List<Curve>() { lineLeft, lineRight };
            return listCurve;
        }

        /// <summary>
        /// Returns the strings of TEXT entities on the given layer inside the polygon ptsCrossing.
        /// strSortBy "X" orders them left to right and "Y" top to bottom; any other value keeps the
        /// selection order.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing,string strSortBy="X")
        {
            List<string> lstStrings = new List<string>();
            List<DBText> lstPlines = new List<DBText>();

            TypedValue[] filterlist = new TypedValue[2] { new TypedValue(0, "TEXT"),
                                            new TypedValue(8, sTextLayer)
            };
            SelectionFilter filter = new SelectionFilter(filterlist);
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // SelectWindowPolygon takes only entities lying fully inside the polygon, not those
            // that merely cross it.
            PromptSelectionResult psr = ed.SelectWindowPolygon(ptsCrossing, filter);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] arrayIDsAll = psr.Value.GetObjectIds();

                for (int j = 0; j < arrayIDsAll.Length; j++)
                {
                    // ObjectId.GetObject opens the object through the database's top transaction,
                    // so a transaction must already be open when this method is called.
                    DBObject dbo = arrayIDsAll[j].GetObject(OpenMode.ForRead);

                    if (dbo == null)
                        continue;

                    DBText text = (DBText)dbo;
                    lstPlines.Add(text);
                }
            }

            // "X" sorts by ascending insertion X; "Y" compares b to a, giving descending Y, so the
            // topmost text comes first.
            if (strSortBy == "X")
            {
                lstPlines.Sort((DBText a, DBText b) =>
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                lstPlines.Sort((DBText a, DBText b) =>
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }

            foreach (DBText text in lstPlines)
            {
                lstStrings.Add(text.TextString);
            }
            return lstStrings;
        }

        /// <summary>
        /// Returns the entry right after the first exact match of strText. Example: for ["A","B"],
        /// "A" gives "B", while "B" (the last entry) or "C" (absent) gives an empty string.
        /// </summary>
        public string GetNextString(List<string> listTextString,string strText)
        {
            int iIndx=listTextString.IndexOf( strText);
            if(iIndx>-1&&iIndx!=listTextString.Count - 1)
            {
                return listTextString[iIndx + 1];
            }
            return string.Empty;
        }


        /// <summary>
        /// Looks for the "l=" label nearest to the polyline's midpoint and splits it into diameter
        /// and length tokens. Returns false only when no text contains "l=" (or the nearest one is
        /// more than 999999 units away).
        /// </summary>
        private bool GetNearrestMText(Polyline pline, List<CTextInfo> listText,out string sTextDiameter,out string sTextLength)
        {
            sTextDiameter = "";
            sTextLength = "";
            // This is the midpoint of the chord between the start and end points, so for a bent
            // polyline it may not lie on the polyline itself.
            Point3d ptMidle = new Point3d( 0.5*(pline.StartPoint.X+pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z));
            int idx = 0;
            double dblDist = 999999999;
            for (int i=0;i < listText.Count;i++)
            {
                // The text is lowercased before the test, so "L=" matches too and the returned
                // tokens are lowercase; for example, "D=300 L=25.5" gives "d=300" and "l=25.5".
                string strTempText = listText[i].TextString.ToLower();
                if (!strTempText.Contains("l="))
                    continue;
                double dblDist1 = listText[i].Position.DistanceTo(ptMidle);
                if (dblDist1 < dblDist)
                {
                    dblDist = dblDist1;
                    idx = i;

                    string[] separators = { " " };
                    var arrStrings = strTempText.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                    // Outputs are updated only when the nearer text splits into exactly two
                    // space-separated tokens; if it does not, the outputs keep the values of an
                    // earlier, farther text, or stay empty.
                    if(arrStrings.Length==2)
                    {
                        sTextDiameter = arrStrings[0];
                        sTextLength = arrStrings[1];

                        sTextLength = CommonDeal.GetBeforeNumberText(sTextLength);
                    }
                }
            }

            // dblDist still holds its 999999999 starting value only if no candidate was found, so
            // the test against 999999 detects that case.
            if (dblDist > 999999)
                return false;

            return true;
        }


        // 获取线段附近的长度标注
        public bool GetNearrestLengthText(Polyline pline, List<DBText> listText, out string sText)
        {
            // Unlike GetNearrestMText, the "L=" test here is case-sensitive and the whole text of
            // the nearest match is returned unsplit.
            sText = "";
            Point3d ptMidle = new Point3d(0.5 * (pline.StartPoint.X + pline.EndPoint.X), 0.5 * (pline.StartPoint.Y + pline.EndPoint.Y), 0.5 * (pline.StartPoint.Z + pline.EndPoint.Z)); 
            int idx = 0;
            double dblDist = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].TextString.Contains("L="))
                    continue;
                double dblDist1 = listText[i].Position.DistanceTo(ptMidle);
                if (dblDist1 < dblDist)
                {
                    dblDist = dblDist1;
                    idx = i;
                    sText = listText[i].TextString;
                }
            }

            if (dblDist > 999999)
                return false;

            return true;
        }

        // 查找最近的井距离
        public bool GetNearrestDistBlock(Point3d pt, List<BlockReference> listText, ref BlockReference blkFind, out double dblDist)
        {
            // Considers only blocks whose name contains "井". blkFind is written only on success,
            // so on failure it keeps whatever the caller passed in, while dblDist becomes 0.
            dblDist = 0;
            int idx = 0;
            double dblDist1 = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("井"))
                    continue;
                double dblDist2 = listText[i].Position.DistanceTo(pt);
                if (dblDist2 < dblDist1)
                {
                    dblDist1 = dblDist2;
                    idx = i;
                }
            }

            if (dblDist1 > 999999)
                return false;

            dblDist = dblDist1;
            blkFind = listText[idx];
            return true;
        }



        public bool GetNearrestDistPLinePoint(Point3d pt, List<Polyline> listText, ref Point3d ptOut)
        {
            // Checks both ends of every polyline against pt and writes the closest end found into
            // ptOut. ptOut keeps its input value when the list is empty, and the method then
            // returns false.
            int idx = 0;
            double dblDist1 = 999999999;
            for (int i = 0; i <listText.Count; i++)
            {
                // A start point and an end point at equal distance resolve to the start point,
                // because the end-point test needs a strictly smaller distance.
                double dblDist2 = listText[i].StartPoint.DistanceTo(pt);
                if (dblDist2 < dblDist1)
                {
                    dblDist1 = dblDist2;
                    idx = i;
                    ptOut = listText[i].StartPoint;
                }

                dblDist2 = listText[i].EndPoint.DistanceTo(pt);
                if (dblDist2 < dblDist1)
                {
                    dblDist1 = dblDist2;
                    idx = i;

                    ptOut = listText[i].EndPoint;
                }
            }

            if (dblDist1 > 999999)
                return false;

            return true;
        }

        /// <summary>
        /// Two polylines are near when any of their four endpoint pairings lies closer than 3.2
        /// units. Example: l1 ends at (10,0) and l2 starts at (12,0), a distance of 2, so the
        /// result is true.
        /// </summary>
        public bool IsNear(Polyline l1, Polyline l2)
        {
            double dblTol = 3.2;
            if (l1.StartPoint.DistanceTo(l2.StartPoint) < dblTol)
            {
                return true;
            }
            else if (l1.StartPoint.DistanceTo(l2.EndPoint) < dblTol)
            {
                return true;
            }
            else if (l1.EndPoint.DistanceTo(l2.StartPoint) < dblTol)
            {
                return true;
            }
            else if (l1.EndPoint.DistanceTo(l2.EndPoint) < dblTol)
            {
                return true;
            }
            return false;
        }

        public bool IsInGroupNear(Polyline l1, List<Polyline> arrs)
        {
            // True as soon as l1 is near any member of the group; an empty group never matches.
            foreach (var pline in arrs)
            {
                if (IsNear(l1, pline))
                {
                    return true;
                }
            }

            return false;
        }

        // 判断起点是不是在里面
        public bool IsEqualStartPointInGroup(Polyline l1, List<Polyline> arrs)
        {
            // Matches on the X coordinate of the start points only, passing 0.01 to
            // MathKit.IsEqual; Y is not compared, so polylines starting at the same X but at
            // different heights fall into one group.
            foreach (var pline in arrs)
            {
                if (MathKit.IsEqual(pline.StartPoint.X, l1.StartPoint.X,0.01) )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves polylines from listPlines into groups of endpoint-touching pieces, calling itself
        /// until listPlines is empty. Each pass appends every polyline that IsNear a member of an
        /// existing group; if a pass attaches nothing, the last polyline it examined (index 0)
        /// starts a new group. Each call removes at least one polyline, so the recursion ends. A
        /// polyline touching two groups joins only the first.
        /// </summary>
        public bool GroupAllPline(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool bFind = false;
            Polyline firstNode=null;
            // Walking backwards lets Remove take out the current element without shifting the
            // indices still to be visited.
            for (int i= listPlines.Count - 1; i >= 0; i--)
            {
                firstNode = listPlines[i];
                foreach (var node in groupedPlines)
                {
                    if (IsInGroupNear(firstNode, node))
                    {
                        node.Add(firstNode);
                        listPlines.Remove(firstNode);
                        bFind = true;
                        break;
                    }
                }
            }

            // Example: with no groups yet, nothing attaches, so listPlines[0] seeds the first
            // group, and the recursive call then attaches its neighbours.
            if (!bFind)
            {
                List<Polyline> tempNode = new List<Polyline>();
                tempNode.Add(firstNode);
                groupedPlines.Add(tempNode);
                listPlines.Remove(firstNode);
                if (listPlines.Count > 0)
                {
                    GroupAllPline(ref listPlines, ref groupedPlines);
                }
            }
            // Another pass is needed because a polyline skipped earlier in this pass may touch a
            // piece that joined a group later in the same pass.
            if (listPlines.Count > 0)
            {
                GroupAllPline(ref listPlines, ref groupedPlines);
            }
            return true;
        }

        /// <summary>
        /// Collects chain ends: a polyline qualifies when exactly one other polyline has an
        /// endpoint within dblDistTol of one of its own ends. The first end found goes to l1; every
        /// later one overwrites l2. It always returns true, so callers check l1 and l2 for null.
        /// </summary>
        public bool GetTwoPline(List<Polyline> listPlines, ref Polyline l1, ref Polyline l2)
        {
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline p1 = listPlines[i];
                Point3d ptStart = p1.StartPoint;
                Point3d ptEnd = p1.EndPoint;

                int iLinkCount = 0;
                foreach (Polyline p2 in listPlines)
                {
                    if (p2.Id == p1.Id)
                        continue;
                    double dblDist = ptEnd.DistanceTo(p2.StartPoint);
                    double dblDist1 = ptEnd.DistanceTo(p2.EndPoint);

                    // Each continue makes sure a neighbour is counted once even if both of its
                    // ends are close.
                    if (dblDist < dblDistTol || dblDist1 < dblDistTol)
                    {
                        iLinkCount++;
                        continue;
                    }

                    dblDist = ptStart.DistanceTo(p2.StartPoint);
                    dblDist1 = ptStart.DistanceTo(p2.EndPoint);
                    if (dblDist < dblDistTol || dblDist1 < dblDistTol)
                    {
                        iLinkCount++;
                        continue;
                    }
                }
                // Example: in a chain A–B–C, A and C each touch one neighbour and are kept, while
                // B touches two and is skipped.
                if(iLinkCount==1)
                {
                    if(l1==null)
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

        public bool GetEndpointFromPline(double dblAngle,Polyline l1, Polyline l2)
        {
            return true;
        }

        /// <summary>
        /// Returns the Rotation (in radians) of the nearest block whose name contains "箭头".
        /// dblAngle stays 0 and the result is false when no such block exists.
        /// </summary>
        public bool GetNearrestArrowBlock(Point3d pt, List<BlockReference> listText, out double dblAngle)
        {
            dblAngle = 0;
            double dblDist1 = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                if (!listText[i].Name.Contains("箭头"))
                    continue;
                double dblDist2 = listText[i].Position.DistanceTo(pt);
                if (dblDist2 < dblDist1)
                {
                    dblDist1 = dblDist2;
                    dblAngle = listText[i].Rotation;
                }
            }

            if (dblDist1 > 999999)
                return false;

            return true;
        }

        /// <summary>
        /// Finds the block nearest to pt and, if it lies within dblRadius plus a 0.1 margin,
        /// removes it from the shared list and returns true, so each block can match only one point
        /// across repeated calls. Example: radius 1, nearest at 1.05 gives true and removes it; at
        /// 1.2 it gives false.
        /// </summary>
        public bool IsHaveBlock(Point3d pt, ref List<BlockReference> listText,double dblRadius)
        {
            int idx = -1;
            double dblDist1 = 999999999;
            for (int i = 0; i < listText.Count; i++)
            {
                double dblDist2 = listText[i].Position.DistanceTo(pt);
                if (dblDist2 < dblDist1)
                {
                    dblDist1 = dblDist2;
                    idx = i;
                }
            }

            // With an empty list idx stays -1, but the distance keeps its 999999999 starting
            // value, so this branch is skipped for any realistic radius.
            if(dblDist1 < dblRadius+0.1)
            {
                listText.RemoveAt(idx);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects lightweight polylines on the layer whose linetype is either the given one or
        /// ByLayer, inside the CommonDeal window. Returns null when the selection fails or finds
        /// nothing.
        /// </summary>
        private List<Polyline> GetListPlines(string sPLineLayer,string sPLineLinetype,Database db)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // Filter structure: and( and(type LWPOLYLINE, layer), or(group 6 linetype =
            // sPLineLinetype, linetype = ByLayer) ).
            TypedValue[] filterlist = new TypedValue[10] { new TypedValue(-4, "<and"),
                                            new TypedValue(-4, "<and"),
                                            new TypedValue(0, "LWPOLYLINE"),
                                            new TypedValue(8, sPLineLayer),
                                            new TypedValue(-4, "and>"),
                                            new TypedValue(-4, "<or"),
                                            new TypedValue(6, sPLineLinetype),
                                            new TypedValue(6, "ByLayer"),
                                            new TypedValue(-4, "or>"),
                                            new TypedValue(-4, "and>")
            };
            SelectionFilter filter = new SelectionFilter(filterlist);

            PromptSelectionResult psr = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);
            if (psr.Status != PromptStatus.OK)
                return null;
            ObjectId[] arrayIDsAll = psr.Value.GetObjectIds();
            List<Polyline> arrs = new List<Polyline>();
            for (int i=0;i< arrayIDsAll.Length;i++)
            {
                // Opens through the top transaction, as in GetTextInEdge, so the caller must have
                // one open.
                Polyline acDim1 = (Polyline)arrayIDsAll[i].GetObject(OpenMode.ForRead);
                arrs.Add(acDim1);
            }

            return arrs;
        }

        /// <summary>
        /// Finds a leader polyline with an end within 0.1 of ptStart and reads the text nearest to
        /// that leader's other end. The first leader that matches decides the result; false when
        /// there are no texts or no leader touches ptStart.
        /// </summary>
        private bool FindPipeName(List<Polyline> listLeaderPline, List<DBText> listLeaderText, Point3d ptStart, out string sName)
        {
            sName = "";

            if(listLeaderText.Count==0)
                return false;

            // Both orientations are tested, so a leader drawn from the text toward the pipe also
            // counts.
            foreach(Polyline pline in listLeaderPline)
            {
                if (pline.StartPoint.DistanceTo(ptStart) < 0.1)
                {
                    return FindNearText(listLeaderText, pline.EndPoint, out sName);
                }
                if(pline.EndPoint.DistanceTo(ptStart) < 0.1)
                {
                    return FindNearText(listLeaderText, pline.StartPoint, out sName);
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the text nearest to ptStart; when it has exactly two space-separated tokens only
        /// the second is kept, so "W1 A12" would give "A12". It returns true even for an empty
        /// list, leaving sName empty.
        /// </summary>
        private bool FindNearText(List<DBText> listLeaderText, Point3d ptStart, out string sName)
        {
            sName = "";

            string[] separators = { " " };
            double dblDist = -1;
            foreach(DBText text in listLeaderText)
            {
                double dblTemp = ptStart.DistanceTo(text.Position);
                // dblDist starts at -1 as a not-yet-set marker, so the first text always seeds the
                // result, even at distance zero.
                if (dblDist < 0)
                {
                    sName = text.TextString;
                    dblDist = dblTemp;
                }
                if(dblTemp<dblDist)
                {
                    sName = text.TextString;
                    dblDist = dblTemp;
                }
            }
            // Texts with one token or more than two tokens are returned whole.
            var arrStrings = sName.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (arrStrings.Length == 2)
            {
                sName = arrStrings[1];
            }
            return true;
        }

        /// <summary>
        /// Returns the gap between two polylines. If pFirst's start is nearer to pLast's start than
        /// pFirst's end is, the start and end of both polylines are swapped before measuring.
        /// Example: pFirst (0,0)-(10,0) and pLast (12,0)-(20,0) are not swapped, giving 2 from
        /// (10,0) to (12,0).
        /// </summary>
        private double GetEndPointDist(Polyline pFirst, Polyline pLast)
        {
            Point3d ptStartFirst = pFirst.StartPoint;
            Point3d ptEndFirst = pFirst.EndPoint;
            Point3d ptStartLast = pLast.StartPoint;
            Point3d ptEndLast = pLast.EndPoint;
            // Example of the swap: pFirst (10,0)-(0,0) and pLast (12,0)-(20,0); 2 < 12, so both
            // are swapped and the result is the distance from (10,0) to (20,0), which is 10.
            if (ptStartFirst.DistanceTo(ptStartLast) < ptEndFirst.DistanceTo(ptStartLast))
            {
                ptStartFirst = pFirst.EndPoint;
                ptEndFirst = pFirst.StartPoint;
                ptStartLast = pLast.EndPoint;
                ptEndLast = pLast.StartPoint;
            }
            double dblDist = ptEndFirst.DistanceTo(ptStartLast);
            return dblDist;
        }

        /// <summary>
        /// Reads a diameter from the first viewport-visible text that begins with "DN".
        /// sTextDiameter is changed only when such a text exists; an empty input list returns at
        /// once.
        /// </summary>
        private void GetDiameter(CPipeGroupInfo info,List<DBText> listLeaderText, ref string sTextDiameter)
        {
            if (listLeaderText.Count == 0)
                return;
            List<Polyline> listMainPipeColect = info.listMainPipeColect;
            double dblTol = 0;
            double dblDist_Min = 0;

            listLeaderText = CommonDeal.GetDBTextByVPortWindow(listLeaderText, m_vp);
            // IndexOf must be exactly 0, so a text with leading spaces before "DN" is not matched,
            // even though it is trimmed afterwards.
            DBText findNode = listLeaderText.Find(tt => tt.TextString.IndexOf("DN") == 0);

            if(findNode!=null)
            {
                string sTemp = findNode.TextString;
                sTemp = sTemp.Trim();
                sTemp = sTemp.Replace("DN", "");
                // Every run of non-digits is removed, not just the prefix: "DN300" gives "300",
                // while "DN 2x150" gives "2150".
                sTextDiameter = Regex.Replace(sTemp, "[^0-9]+", "");
            }
        }

        // 获取管段的信息并且组装起来
        private void GetLengthAll_PipeGroupInfo(List<CTextInfo> listDimText, List<Polyline> listMainPipeDimPolyLine, ref CPipeGroupInfo info)
        {
            // For each segment of the group, tries to read a diameter and length label, first
            // through a leader line and then by nearest "l=" text. It then stores parallel
            // per-segment lists plus their sum in info.
            List<Polyline> listMainPipeColect = info.listMainPipeColect;
            double dblTol = 0;
            List<double> dblLength = new List<double>();
            List<string> listTextDatas = new List<string>();
            string sTextDiameter = "";
            string sTextLength;
            double dblTemp = 0;

            for (int j = 0; j < listMainPipeColect.Count; j++)
            {
                bool bFind = false;
                dblTemp = 0;
                Polyline pline = listMainPipeColect[j];

                // 直接获取中点，然后查找离这个中点最近的字符串
                Point3d ptOut = new Point3d();
                // First route: follow a dimension leader from this segment to a point and take the
                // text near that point. Each token loses its first two characters, so "D=300
                // L=12.5" gives diameter "300" and length 12.5.
                if (CommonDeal.GetNearTextByLeaderLine(pline, listMainPipeDimPolyLine, ref ptOut))
                {
                    CTextInfo text = new CTextInfo();
                    if (CommonDeal.GetNearTextByPoint(ptOut, listDimText, ref text))
                    {
                        string[] separators = { " " };
                        // Only a label with exactly two space-separated tokens is used; anything
                        // else falls through to the nearest-text search below.
                        var arrStrings= text.TextString.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        if (arrStrings.Length == 2)
                        {
                            sTextDiameter = arrStrings[0];
                            sTextLength = arrStrings[1];
                            sTextDiameter = sTextDiameter.Substring(2);
                            sTextLength = sTextLength.Substring(2);
                            dblTemp = System.Convert.ToDouble(sTextLength);
                            bFind = true;
                        }
                    }
                }

                // Fallback route: GetNearrestMText resets both outputs to empty, so a segment
                // without any label ends up with an empty diameter and length 0.
                if (!bFind)
                {
                    if (GetNearrestMText(pline, listDimText, out sTextDiameter, out sTextLength) && sTextDiameter != "")
                    {
                        // The tokens from GetNearrestMText are lowercase ("d=300"), and
                        // Substring(2) removes the "d=" prefix. The "=" split then changes the
                        // value only when the remainder still holds an "=" between two non-empty
                        // parts, keeping the trimmed part after it.
                        sTextDiameter = sTextDiameter.Substring(2);
                        string[] separators = { "=" };
                        var arrs= sTextDiameter.Split(separators, StringSplitOptions.RemoveEmptyEntries);
                        if(arrs.Length==2)
                        {
                            sTextDiameter = arrs[1];
                            sTextDiameter = sTextDiameter.Trim();
                        }

                        sTextLength = sTextLength.Substring(2);
                        dblTemp = System.Convert.ToDouble(sTextLength);
                    }
                }
                // An entry is added for every segment, found or not, so index j in these lists
                // always matches index j in listMainPipeColect, which dealSingle_new relies on.
                listTextDatas.Add(sTextDiameter);
                dblLength.Add(dblTemp);
                dblTol += dblTemp;
            }
            // Example: segments labelled 12.5 and 7.5 plus one unlabelled segment give lengths
            // [12.5, 7.5, 0] and dLengthAll 20.
            info.dLengthAll = dblTol;
            info.listPlineLength = dblLength;
            info.listPlineDiameter = listTextDatas;

        }

        /// <summary>
        /// Records one main-pipe group: computes the segment data first, then adds one summary row
        /// to listMainPipesInfo_Merge and one row per segment to listMainPipesInfo.
        /// </summary>
        private void dealSingle_new(CPipeGroupInfo info, List<CTextInfo> listLeaderText, List<Polyline> listMainPipeDimPolyLine)
        {
            List<Polyline> listMainPipeColect = info.listMainPipeColect;
            GetLengthAll_PipeGroupInfo(listLeaderText, listMainPipeDimPolyLine, ref info);
            double dblLength = info.dLengthAll;

            Point3d ptStart, ptEnd;
            ptStart = info.ptStart;
            ptEnd = info.ptEnd;
            string sPipeName = info.sPipeName;
            // Rows built here carry the type label 干管; dealDrainWater later groups totals by this
            // label together with pipe name and diameter.
            string sPipeTypeName = "干管";
            string sProfessional = info.Professional;

            // StartPos and EndPos are converted through m_vp into layout coordinates, while
            // DisplayPos is built from the untransformed model points passed through
            // TransModelSpacePoint.tran2dcs.
            Point3d pt1 = CommonDeal.TransToLayout_3d(m_vp, ptStart);
            Point3d pt2 = CommonDeal.TransToLayout_3d(m_vp, ptEnd);

            // The summary row uses "f0" for positions and the literal "DDD" as Diameter. When run
            // through dealDrainWater, this list is cleared and rebuilt afterwards, so these rows
            // do not reach its final result.
            listMainPipesInfo_Merge.Add(new CPipeInfo
            {
                Num = (listMainPipesInfo_Merge.Count + 1).ToString(),
                PipeName = sPipeName,
                Professional = sProfessional,
                PipeTypeName = sPipeTypeName,
                StartPos = pt1.ToString("f0", cultures),
                EndPos = pt2.ToString("f0", cultures),
                Length = dblLength.ToString("f1", cultures),
                Diameter = "DDD",
                DisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(ptStart), TransModelSpacePoint.tran2dcs(ptEnd))
            });

            // Indexing into listPlineLength and listPlineDiameter depends on
            // GetLengthAll_PipeGroupInfo having filled them in the same order as
            // listMainPipeColect, which the call at the top of this method ensures.
            for (int j = 0; j < listMainPipeColect.Count; j++)
            {
                Polyline pline = listMainPipeColect[j];

                Point3d ptFromp = CommonDeal.TransToLayout_3d(m_vp, pline.StartPoint);
                Point3d ptEndp = CommonDeal.TransToLayout_3d(m_vp, pline.EndPoint);

                listMainPipesInfo.Add(new CPipeInfo
                {
                    Num = (listMainPipesInfo.Count + 1).ToString(),
                    PipeName = sPipeName,
                    Professional = sProfessional,
                    PipeTypeName = sPipeTypeName,
                    DisplayPos = MathKit.GetPoint2dString(TransModelSpacePoint.tran2dcs(pline.StartPoint), TransModelSpacePoint.tran2dcs(pline.EndPoint)),
                    StartPos = ptFromp.ToString("f1", cultures),
                    EndPos = ptEndp.ToString("f1", cultures),
                    Length = info.listPlineLength[j].ToString("f1", cultures),
                    Diameter = info.listPlineDiameter[j]
                });
            }
        }

        /// <summary>
        /// Despite the name, returns a string. After trimming, a text of exactly two
        /// space-separated tokens yields token idx minus its first two characters; for example,
        /// "D=300 L=12.5" with idx 1 gives "12.5". Any other text is returned trimmed but otherwise
        /// unchanged.
        /// </summary>
        string GetDoubleFromString(string sTextString,int idx)
        {
            string sString = sTextString;
            sString = sString.Trim();
            string[] separators = { " " };

            var arrStrings = sString.Split(separators, StringSplitOptions.RemoveEmptyEntries);

            // With exactly two tokens, idx must be 0 or 1; GetZhiGuan passes only those values.
            if (arrStrings.Length == 2)
            {
                sString = arrStrings[idx];
                sString = sString.Substring(2);
            }
            return sString;
        }

        /// <summary>
        /// Adds one 支管 row per branch annotation of a main pipe to listMainPipesInfo, then one
        /// summary row with the summed length to listMainPipesInfo_Merge. Start and end positions
        /// are both the annotation's insertion point.
        /// </summary>
        private bool GetZhiGuan(string sMainPipeName, string sProfessional,List<CZhiguanInfo> listZhiguanInfo)
        {
            Point3d ptFrom= new Point3d();
            Point3d ptEnd= new Point3d();
            double dblTemp = 0;
            foreach (CZhiguanInfo zhiguanInfo in listZhiguanInfo)
            {
                CTextInfo text = zhiguanInfo.txtInfo;
                // A null text ends the method at once with false; rows already added stay, and no
                // summary row is written.
                if (text == null)
                    return false;
                // Only two-token labels are used, which is the only shape GetDoubleFromString
                // splits into diameter and length.
                if (text.TextString.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries).Length != 2)
                    continue;

                ptFrom = text.Position;
                ptEnd = text.Position;

                listMainPipesInfo.Add(new CPipeInfo
                {
                    Num = (listMainPipesInfo.Count + 1).ToString(),
                    PipeName = sMainPipeName,
                    Professional = sProfessional,
                    PipeTypeName = "支管",
                    DisplayPos= MathKit.GetPoint2dString( TransModelSpacePoint.tran2dcs(ptFrom), TransModelSpacePoint.tran2dcs(ptEnd)),
                    StartPos = ptFrom.ToString("f1",cultures),
                    EndPos = ptEnd.ToString("f1", cultures),
                    Diameter = GetDoubleFromString(text.TextString,0),
                    Length = GetDoubleFromString(text.TextString, 1)
                });
                // The length is parsed back from the row just added, so a non-numeric second token
                // throws here and ends the collection through the catch in dealDrainWater.
                double dblDist=System.Convert.ToDouble(listMainPipesInfo.Last().Length);
                dblTemp += dblDist;
            }

            // This summary row is added even when no annotation qualified; it then has length 0.0
            // and positions from the default Point3d (0,0,0). Its Diameter is taken from the last
            // row currently in listMainPipesInfo.
            listMainPipesInfo_Merge.Add(new CPipeInfo
            {
                Num = (listMainPipesInfo_Merge.Count + 1).ToString(),
                PipeName = sMainPipeName,
                Professional = sProfessional,
                PipeTypeName = "支管",
                StartPos = ptFrom.ToString("f1",cultures),
                EndPos = ptEnd.ToString("f1", cultures),
                Length = dblTemp.ToString("f1", cultures),
                Diameter = listMainPipesInfo.Last().Diameter
            });
            return true;
        }

        public bool GroupAllPlineByDepth(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            // Same recursive grouping as GroupAllPline, but a polyline joins a group when its
            // start X equals, within 0.01, the start X of any member (IsEqualStartPointInGroup)
            // instead of when an endpoint touches one.
            bool bFind = false;
            Polyline firstNode = null;
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                firstNode = listPlines[i];
                foreach (var node in groupedPlines)
                {
                    if (IsEqualStartPointInGroup(firstNode, node))
                    {
                        node.Add(firstNode);
                        listPlines.Remove(firstNode);
                        bFind = true;
                        break;
                    }
                }
            }

            if (!bFind)
            {
                List<Polyline> tempNode = new List<Polyline>();
                tempNode.Add(firstNode);
                groupedPlines.Add(tempNode);
                listPlines.Remove(firstNode);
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
        /// Makes two passes, one for each dimension layer. Each aligned dimension goes to the road
        /// group whose pipes lie nearest either of its extension-line points. Each group that
        /// received dimensions then adds a listDesignInfo row whose Length lists their
        /// measurements.
        /// </summary>
        private void CollectDesignInfo(Database db, List<CPipeGroupInfo> listRoadInfo)
        {
            List<AlignedDimension> lstDimensions = new List<AlignedDimension>();
            CommonDeal.GetAlignedDimensions("规划审查_与道路中心线距离", db, lstDimensions, m_vp, false);

            // 按照X的排序  以管段为基础来处理
            lstDimensions.Sort((AlignedDimension x, AlignedDimension y) =>
            {
                // The negated comparison sorts by dimension-line X descending, so values inside
                // each row appear right to left.
                return -x.DimLinePoint.X.CompareTo(y.DimLinePoint.X);
            });

            foreach (AlignedDimension dim in lstDimensions)
            {
                // Both extension-line points are tried against every road, and a road wins
                // whenever either point gives a smaller distance than the best so far.
                double dblDistMinRoad = 999999999999;
                CPipeGroupInfo bel = null;

                // 首先确定距离最近的道路
                foreach (var road in listRoadInfo)
                {
                    double dblDist = 10000;
                    CommonDeal.GetNearDistToPipes(road.listMainPipeColect, dim.XLine1Point, ref dblDist);
                    if (dblDist < dblDistMinRoad)
                    {
                        dblDistMinRoad = dblDist;
                        bel = road;
                    }

                    CommonDeal.GetNearDistToPipes(road.listMainPipeColect, dim.XLine2Point, ref dblDist);
                    if (dblDist < dblDistMinRoad)
                    {
                        dblDistMinRoad = dblDist;
                        bel = road;
                    }
                }

                // Every dimension goes to exactly one group, so the same measurement never appears
                // in two rows.
                bel.listDim2CenterLineInfo.Add(dim);
            }

            string sDimValue = "";
            foreach (CPipeGroupInfo node in listRoadInfo)
            {
                sDimValue = "";
                foreach (AlignedDimension dim in node.listDim2CenterLineInfo)
                {
                    string sTemp = dim.Measurement.ToString("f1", cultures);
                    sDimValue = sDimValue + sTemp + ",";
                }

                // Groups without dimensions are skipped; otherwise the trailing comma is cut.
                // Example: measurements 12.34 and 8 give "12.3,8.0," and then "12.3,8.0".
                if (sDimValue.Length > 1)
                {
                    sDimValue = sDimValue.Substring(0, sDimValue.Length - 1);
                }
                else
                    continue;
                listDesignInfo.Add(new CPipeInfo { Num = (listDesignInfo.Count + 1).ToString(), PipeName = node.sPipeName, Professional = "与道路中心线距离", Length = sDimValue });
            }

            // 第二部分搜集
            lstDimensions = new List<AlignedDimension>();
            // Second pass: the same assignment and formatting for the other dimension layer,
            // filling listDim2RedLineInfo and a differently labelled listDesignInfo row.
            CommonDeal.GetAlignedDimensions("规划审查_与道路红线距离", db, lstDimensions, m_vp, false);

            // 按照X的排序  以管段为基础来处理
            lstDimensions.Sort((AlignedDimension x, AlignedDimension y) =>
            {
                return -x.DimLinePoint.X.CompareTo(y.DimLinePoint.X);
            });

            foreach (AlignedDimension dim in lstDimensions)
            {
                double dblDistMinRoad = 999999999999;
                CPipeGroupInfo bel = null;

                // 首先确定距离最近的道路
                foreach (var road in listRoadInfo)
                {
                    double dblDist = 10000;
                    CommonDeal.GetNearDistToPipes(road.listMainPipeColect, dim.XLine1Point, ref dblDist);
                    if (dblDist < dblDistMinRoad)
                    {
                        dblDistMinRoad = dblDist;
                        bel = road;
                    }

                    CommonDeal.GetNearDistToPipes(road.listMainPipeColect, dim.XLine2Point, ref dblDist);
                    if (dblDist < dblDistMinRoad)
                    {
                        dblDistMinRoad = dblDist;
                        bel = road;
                    }
                }

                bel.listDim2RedLineInfo.Add(dim);
            }

            foreach (CPipeGroupInfo node in listRoadInfo)
            {
                sDimValue = "";
                foreach (AlignedDimension dim in node.listDim2RedLineInfo)
                {
                    string sTemp = dim.Measurement.ToString("f1", cultures);
                    sDimValue = sDimValue + sTemp + ",";
                }

                if (sDimValue.Length > 1)
                {
                    sDimValue = sDimValue.Substring(0, sDimValue.Length - 1);
                }
                else
                    continue;
                listDesignInfo.Add(new CPipeInfo { Num = (listDesignInfo.Count + 1).ToString(), PipeName = node.sPipeName, Professional = "与道路红线距离", Length = sDimValue });
            }
        }

        /// <summary>
        /// Processes one pipe system in this order: leader polylines, lines and texts; main-pipe
        /// groups with their segments; branch polylines and their annotations; and finally the
        /// design dimensions. Returns early without adding anything when the leader polylines or
        /// lines come back null.
        /// </summary>
        public void dealDrainWater_Common(Database db,List<Polyline> listMainPlines,string sLeaderLayer, string sZhiguanLayer, string sZhiguanDimLayer)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            // The result is filtered through m_vp, so only leaders inside the viewport window take
            // part in the label lookups that follow.
            List<Polyline> listMainPipeDimPolyLine = CommonDeal.GetPlines(false,sLeaderLayer);
            if (listMainPipeDimPolyLine == null)
                return;
            listMainPipeDimPolyLine = CommonDeal.GetPolylineByVPortWindow(listMainPipeDimPolyLine, m_vp);

            // 获取引线
            List<Line> listMainPipeDimLine = CommonDeal.GetLineCommon(sLeaderLayer);

            if (listMainPipeDimLine == null)
                return;

            // 获取所有的文字信息 包括文字和多行文字
            List<MText> listLeaderMText = CommonDeal.GetMText(sLeaderLayer);
            // MText and DBText on the leader layer are merged into one CTextInfo list, so both
            // text kinds are searched together from here on.
            List<CTextInfo> listLeaderText = CommonDeal.Trans2TextList(listLeaderMText);

            // 获取所有的文字信息 包括文字和多行文字
            List<DBText> listLeaderDBText = CommonDeal.GetTextCommon(sLeaderLayer);
            List<CTextInfo> listLeaderText1 = CommonDeal.Trans2TextList(listLeaderDBText);

            listLeaderText.AddRange(listLeaderText1);

            List<List<Polyline>> groupedPlines = new List<List<Polyline> >();
            List<CPipeGroupInfo> listMainPipeNameInfo = new List<CPipeGroupInfo>();
            // Main-pipe groups are derived from the leader texts; a group exists only if its name
            // label is present on the leader layer.
            CommonDeal.GetCPipeGroupInfo(listLeaderText, ref listMainPipeNameInfo);

            // Sorting by name fixes the order in which groups add rows, and with it their Num
            // values. string.CompareTo compares by the current culture.
            listMainPipeNameInfo.Sort((CPipeGroupInfo x, CPipeGroupInfo y) =>
            {
                return x.sPipeName.CompareTo(y.sPipeName);
            });

            if (listMainPipeNameInfo.Count == 0)
            {
                acDoc.Editor.WriteMessage("\n 通过图层【{0}】没有搜集到相关干管信息。\n", sLeaderLayer);
            }
            else
            {
                // Start and end data is attached to each group first, because GroupPipesByRode
                // below works from that data to pick the group's segments.
                CommonDeal.GetStaEndInfo_CPipeGroupInfo(listMainPipeDimLine, listMainPipeDimPolyLine, ref listMainPipeNameInfo);

                foreach (CPipeGroupInfo node in listMainPipeNameInfo)
                {
                    List<Polyline> listMainPlinesTemp = new List<Polyline>();
                    // listMainPlines is passed by ref, so the call may change the list that later
                    // groups are matched against.
                    CommonDeal.GroupPipesByRode(ref listMainPlines, node, ref listMainPlinesTemp);
                    // An empty result only prints a message; the group is still processed and
                    // yields a summary row with length 0.0 and no segment rows.
                    if (listMainPlinesTemp.Count == 0)
                    {
                        acDoc.Editor.WriteMessage("通过始末点无法获得两者之间的管段，请确认构件类型或者图层是否正确！\n");
                    }
                    node.listMainPipeColect = listMainPlinesTemp;
                    dealSingle_new(node, listLeaderText, listMainPipeDimPolyLine);                  
                }

                // 搜集支管信息

                // 获取所有的文字信息 包括文字和多行文字
                List<MText> listMText = CommonDeal.GetMText(sZhiguanDimLayer);
                // Branch labels are also gathered from both MText and DBText on the
                // branch-dimension layer.
                List<CTextInfo> listText = CommonDeal.Trans2TextList(listMText);

                List<DBText> listDBText = CommonDeal.GetTextCommon(sZhiguanDimLayer);
                List<CTextInfo> listText1= CommonDeal.Trans2TextList(listDBText);
                listText.AddRange(listText1);

                List<CTextInfo> listZhiguan = new List<CTextInfo>();
                if (listText.Count>0)
                {
                    listText = CommonDeal.GetDBTextByVPortWindow(listText, m_vp);
                    // A branch label must contain both "d=" and "l=" in any letter case; for
                    // example, "D=300 L=12.5" qualifies.
                    listZhiguan = listText.FindAll(tt => tt.TextString.ToLower().Contains("d=") && tt.TextString.ToLower().Contains("l="));
                }

                // 2.获取支管信息
                List<Polyline> listBlocksAll = CommonDeal.GetPlines(false,sZhiguanDimLayer);
                // A null result ends the method here, so branch rows and design rows are skipped,
                // while main-pipe rows already added stay.
                if (listBlocksAll == null)
                    return;
                listBlocksAll = CommonDeal.GetPolylineByVPortWindow(listBlocksAll, m_vp);

                List<Polyline> listZhiguanPline = CommonDeal.GetPlines(false,sZhiguanLayer);
                if (listZhiguanPline != null&& listZhiguanPline.Count>0)
                {
                    listZhiguanPline = CommonDeal.GetPolylineByVPortWindow(listZhiguanPline, m_vp);
                    // groupedPlines starts empty for each call, so grouping begins from scratch
                    // for every layer set.
                    GroupAllPline(ref listZhiguanPline, ref groupedPlines);     // 全部分组

                    // 搜索支管的最近干管
                    foreach (List<Polyline> plines in groupedPlines)
                    {
                        // Each branch group is attached to the single main-pipe group that
                        // GetNearDist_ZhiguanPlineToRoad reports as nearest.
                        double dblDistMinRoad = 999999999999;
                        CPipeGroupInfo bel = null;

                        // 首先确定距离最近的道路
                        foreach (var road in listMainPipeNameInfo)
                        {
                            double dblDist = 10000;
                            CommonDeal.GetNearDist_ZhiguanPlineToRoad(road, plines, ref dblDist);
                            if (dblDist < dblDistMinRoad)
                            {
                                dblDistMinRoad = dblDist;
                                bel = road;
                            }
                        }

                        foreach(CTextInfo textInfo in listZhiguan)
                        {
                            // 标注只归离它最近的一组支管
                            double dblDistText = 0;
                            // Distance from this label to the current branch group, compared next
                            // against every other group.
                            CommonDeal.GetNearDistToPipes(plines, textInfo.Position, ref dblDistText);
                            // Exists uses a strict comparison, so a label at exactly equal
                            // distance from two groups is attached to both.
                            if (groupedPlines.Exists(other => { double dblDistOther = 0; CommonDeal.GetNearDistToPipes(other, textInfo.Position, ref dblDistOther); return dblDistOther < dblDistText; }))
                                continue;
                           CZhiguanInfo zhiguanInfo = new CZhiguanInfo();
                            zhiguanInfo.listColect = plines;
                            zhiguanInfo.txtInfo = textInfo;
                            bel.listZhiguanInfo.Add(zhiguanInfo);
                        }
                    }
                }

                // listMainPipesInfo accumulates across layer sets, so rows from an earlier set
                // also satisfy this test.
                if (listMainPipesInfo.Count > 0)
                {
                    foreach (CPipeGroupInfo node in listMainPipeNameInfo)
                        GetZhiGuan(node.sPipeName, node.Professional, node.listZhiguanInfo);
                }

                // Design dimensions are assigned using the segment lists set on each group above,
                // so this call must come after the group loop.
                CollectDesignInfo(db, listMainPipeNameInfo);
            }
        }

        /// <summary>
        /// Entry point: runs dealDrainWater_Common for two fixed sets of main-pipe, leader, branch
        /// and branch-label layers. It then replaces listMainPipesInfo_Merge with totals per pipe
        /// name, type and diameter. Any exception stops the run and prints its message, leaving the
        /// lists as they were when it was thrown.
        /// </summary>
        public  void dealDrainWater(Database db)
        {
            try
            {
                // 设计污水干管
                string layerGH = "规划审查_设计污水干管";
                // A null result skips this layer set entirely; the other set is still processed.
                List<Polyline> listMainPlines = CommonDeal.GetPlines(false,layerGH);
                if (listMainPlines != null)
                {
                    listMainPlines = CommonDeal.GetPolylineByVPortWindow(listMainPlines, m_vp);
                    // 1.规划审查_污水干管标注
                    string sLeaderLayer = "规划审查_污水干管标注";
                    string sZhiguanLayer = "规划审查_设计污水支管";
                    string sZhiguanDimLayer = "规划审查_污水支管标注";

                    dealDrainWater_Common(db,listMainPlines, sLeaderLayer, sZhiguanLayer, sZhiguanDimLayer);
                }

                // Second layer set, handled exactly like the first; its rows are appended after
                // the first set's rows.
                layerGH = "规划审查_设计雨水干管";
                listMainPlines = CommonDeal.GetPlines(false ,layerGH);
                if (listMainPlines != null)
                {
                    listMainPlines = CommonDeal.GetPolylineByVPortWindow(listMainPlines, m_vp);

                    // 1.获取引出图层的干管标注
                    string sLeaderLayer = "规划审查_雨水干管标注";
                    string sZhiguanLayer = "规划审查_设计雨水支管";
                    string sZhiguanDimLayer = "规划审查_雨水支管标注";

                    dealDrainWater_Common(db, listMainPlines, sLeaderLayer, sZhiguanLayer, sZhiguanDimLayer);
                }

                // 计算每个类型的长度
                List<CAllPipeInfo> listAllType = new List<CAllPipeInfo>();

                // Aggregates the detailed rows. Example: two rows with the same name, type 干管 and
                // diameter "300", lengths "10.0" and "5.5", become one entry of 15.5.
                foreach(CPipeInfo node in listMainPipesInfo)
                {
                    // Diameter is compared as text, so "300" and "300.0" count as different
                    // diameters.
                    CAllPipeInfo findNode = listAllType.Find(tt => tt.sRoadName == node.PipeName && tt.sType == node.PipeTypeName && tt.sDiameter == node.Diameter);
                    if(findNode!=null)
                    {
                        double dblTemp = System.Convert.ToDouble(node.Length);
                        findNode.dLengthAll += dblTemp;
                    }
                    else
                    {
                        listAllType.Add(new CAllPipeInfo
                        {
                            sRoadName= node.PipeName,
                            sType=node.PipeTypeName,
                            sDiameter=node.Diameter,
                              dLengthAll = System.Convert. ToDouble( node.Length)
                        });
                    }
                }

                // 顺序组成文件

                listMainPipesInfo_Merge.Clear();

                // The merge list was just cleared, so the per-group rows from dealSingle_new and
                // GetZhiGuan are replaced by one row per aggregated key, in order of first
                // appearance, with empty positions.
                foreach (CAllPipeInfo node in listAllType)
                {
                    listMainPipesInfo_Merge.Add(new CPipeInfo
                    {
                        Num = (listMainPipesInfo_Merge.Count + 1).ToString(),
                        PipeName = node.sRoadName,
                        Professional = "",
                        PipeTypeName = node.sType,
                        StartPos = "",
                        EndPos = "",
                        Length = node.dLengthAll.ToString("f1", cultures),
                        Diameter = node.sDiameter,
                        DisplayPos = ""
                    });
                }
            }
            catch (System.Exception ex)
            {
                // Only the message is shown; the rows gathered before the exception remain in the
                // three lists.
                Document acDoc = Application.DocumentManager.MdiActiveDocument;
                acDoc.Editor.WriteMessage("\n排水管的搜集逻辑捕捉到异常：");
                acDoc.Editor.WriteMessage(ex.Message);
                acDoc.Editor.WriteMessage("\n");
            }
        }
    }

}
