/*
 * Finds drawing texts (DBText, MyDbText or CTextInfo entries) near a reference point or below a
 * reference text. The nearest-text finders trim each string and remove its spaces, keep candidates
 * that contain a keyword ("*" accepts any text) or, in GetFixMatch, equal it exactly, and return
 * the candidate whose insertion point is closest, or null when none qualifies. The GetInteract
 * finders instead move a band, as wide as the reference text plus optional left and right margins,
 * downward step by step. They collect each text whose bounding-box diagonal crosses the band and
 * stop after a few consecutive steps find nothing. These sweep methods remove every collected text
 * from the list passed in, so the caller's list shrinks.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using MeldaVel.interactive.input;
using MeldaVel.轨道交通.区间关联;
using System.Collections.Generic;
using System.Linq;

namespace MeldaVel
{
    internal partial class CommonDeal
    {
        /// <summary>
        /// 未判断y值
        /// </summary>
        public static DBText GetNearTextByPointNoYJudge(Point3d textTilePosition, List<DBText> listTextPos, string sTextName, double dblDist = -1.0)
        {
            // num holds the index of the best candidate and num2 its distance; 999999999 is a
            // sentinel meaning no candidate yet, so the initial index 0 is only returned once num2
            // has been lowered.
            int num = 0;
            double num2 = 999999999.0;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string text = listTextPos[i].TextString;
                text = text.Trim();
                // Only the candidate is stripped of spaces; sTextName is compared as given, so a
                // keyword containing a space cannot match.
                text = text.Replace(" ", "");
                // Passes when sTextName is "*" or the cleaned text contains it, e.g. keyword "AB"
                // matches " A B C" once it is cleaned to "ABC".
                if ((!(sTextName != "*") || text.Contains(sTextName)))
                {
                    double num3 = listTextPos[i].Position.DistanceTo(textTilePosition);
                    if (num3 < num2)
                    {
                        // With a positive dblDist, a closer candidate lying more than dblDist
                        // below the point is skipped, while candidates above it are not limited.
                        // Example: point Y 100 and dblDist 5; a candidate at Y 94 gives 6 > 5 and
                        // is skipped, one at Y 120 gives -20 and is kept. The check runs only for
                        // candidates that would beat the current best.
                        if (dblDist > 0.0)
                        {
                            double num4 = textTilePosition.Y - listTextPos[i].Position.Y;
                            if (num4 > dblDist)
                            {
                                continue;
                            }
                        }
                        num2 = num3;
                        num = i;
                    }
                }
            }
            // A best distance above 999999 counts as not found, the same as no match at all; a
            // message naming the keyword is written to the active document's command line before
            // null is returned.
            if (num2 > 999999.0)
            {
                Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
                editor.WriteMessage("通过【" + sTextName + "】关键字无法查找定位到表头。\n");
                return null;
            }
            return listTextPos[num];
        }

        /// <summary>
        /// Picks the matching text nearest to textTilePosition, but only among texts whose
        /// bounding-box centre lies vertically near dYTol. dYTol acts as a target Y coordinate, not
        /// a tolerance; the allowed window is two of the candidate's own heights on either side of
        /// it.
        /// </summary>
        public static DBText GetNearTextByHeight(Point3d textTilePosition, List<DBText> listTextPos, string sTextName, double dYTol)
        {
            int num = 0;
            double num2 = 999999999.0;
            double num3 = dYTol;
            double num4 = dYTol;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string text = listTextPos[i].TextString;
                double y = listTextPos[i].Position.Y;
                // Bounds is nullable, and Value throws for a text without extents, so every entry
                // needs them.
                Point3d minPoint = listTextPos[i].Bounds.Value.MinPoint;
                Point3d maxPoint = listTextPos[i].Bounds.Value.MaxPoint;
                double num5 = maxPoint.Y - minPoint.Y;
                // Example: with dYTol 100 and a text 2.5 high, the centre of that text must fall
                // between 95 and 105.
                num3 = dYTol - num5 * 2.0;
                num4 = dYTol + num5 * 2.0;
                Point3d midPoint3d = MathKit.GetMidPoint3d(minPoint, maxPoint);
                if (!(midPoint3d.Y < num3) && !(midPoint3d.Y > num4))
                {
                    text = text.Trim();
                    text = text.Replace(" ", "");
                    if ((!(sTextName != "*") || text.Contains(sTextName)))
                    {
                        // Distance is measured from the insertion Position, not from the box
                        // centre used by the Y filter.
                        double num6 = listTextPos[i].Position.DistanceTo(textTilePosition);
                        if (num6 < num2)
                        {
                            num2 = num6;
                            num = i;
                        }
                    }
                }
            }
            // Unlike GetNearTextByPointNoYJudge, a miss writes no message and only returns null.
            if (num2 > 999999.0)
            {
                return null;
            }
            return listTextPos[num];
        }

        /// <param name="textTilePosition">关联图元</param>
        public static MyDbText GetNearMyDbTextByPointNoYJudge(Point3d textTilePosition, List<MyDbText> listTextPos, string sTextName, double dblDist = -1.0)
        {
            // Runs the same search as GetNearTextByPointNoYJudge over MyDbText entries, including
            // the dblDist limit below the point, but a miss returns null without writing to the
            // editor.
            int num = 0;
            double num2 = 999999999.0;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string text = listTextPos[i].TextString;
                text = text.Trim();
                text = text.Replace(" ", "");
                if ((!(sTextName != "*") || text.Contains(sTextName)))
                {
                    double num3 = listTextPos[i].Position.DistanceTo(textTilePosition);
                    if (num3 < num2)
                    {
                        if (dblDist > 0.0)
                        {
                            double num4 = textTilePosition.Y - listTextPos[i].Position.Y;
                            if (num4 > dblDist)
                            {
                                continue;
                            }
                        }
                        num2 = num3;
                        num = i;
                    }
                }
            }
            if (num2 > 999999.0)
            {
                return null;
            }
            return listTextPos[num];
        }

        /// <summary>
        /// Requires the cleaned text to equal sTextName exactly, with no "*" wildcard, and only
        /// considers texts whose insertion X is at or to the right of textTilePosition.X. The
        /// dblDist limit below the point and the 999999 cut-off work as in the other finders.
        /// </summary>
        public static MyDbText GetFixMatch(Point3d textTilePosition, List<MyDbText> listTextPos, string sTextName, double dblDist = -1.0)
        {
            int num = 0;
            double num2 = 999999999.0;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string text = listTextPos[i].TextString;
                text = text.Trim();
                text = text.Replace(" ", "");
                if (!(sTextName != text))
                {
                    // Example: for point X 50, a candidate at X 49.9 is ignored even if it is the
                    // closest, while one at X 50 is kept.
                    if (!(listTextPos[i].Position.X < textTilePosition.X))
                    {
                        double num3 = listTextPos[i].Position.DistanceTo(textTilePosition);
                        if (num3 < num2)
                        {
                            if (dblDist > 0.0)
                            {
                                double num4 = textTilePosition.Y - listTextPos[i].Position.Y;
                                if (num4 > dblDist)
                                {
                                    continue;
                                }
                            }
                            num2 = num3;
                            num = i;
                        }
                    }
                }
            }
            if (num2 > 999999.0)
            {
                return null;
            }
            return listTextPos[num];
        }

        /// <summary>
        /// 根据文字匹配关联文字
        /// </summary>
        public static List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0.0, double dblRight = 0.0, DBText textFirst = null)
        {
            // Bounds.Value is read from textNum, and from textFirst when it is given, so both need
            // extents.
            Point3d minPoint = textNum.Bounds.Value.MinPoint;
            Point3d maxPoint = textNum.Bounds.Value.MaxPoint;
            // The step is the text height by default. With textFirst it is the vertical gap from
            // textFirst's bottom up to textNum's bottom, e.g. bottoms at Y 200 and 192 give a step
            // of 8. A zero step leaves the band in place until the miss limit ends the loop, and a
            // negative one sweeps upward.
            double num = maxPoint.Y - minPoint.Y;
            if (textFirst != null)
            {
                Point3d minPoint2 = textFirst.Bounds.Value.MinPoint;
                num = minPoint.Y - minPoint2.Y;
            }
            // The corners are swapped in Y: minPoint becomes the top-left and maxPoint the
            // bottom-right of the box widened by dblLeft and dblRight. The line between them is
            // the box's falling diagonal, and the pair also gives the band's edges.
            maxPoint = new Point3d(maxPoint.X + dblRight, minPoint.Y, 0.0);
            minPoint = new Point3d(minPoint.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0.0);
            // The band's centre X does not change because the band only moves vertically;
            // candidates are aligned to this centre below.
            Point3d midPoint3d = MathKit.GetMidPoint3d(minPoint, maxPoint);
            List<DBText> list =new List<DBText>();
            // num2 counts consecutive steps without a hit and is reset on each hit; num3 caps the
            // sweep at 9999 steps.
            int num2 = 0;
            int num3 = 1;
            while (num3 < 10000)
            {
                // The band moves down one step before testing, so the first band tested lies one
                // step below textNum, not on textNum itself.
                minPoint -= Vector3d.YAxis * num;
                maxPoint -= Vector3d.YAxis * num;
                XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(minPoint, maxPoint);
                num2++;
                int num4 = 0;
                foreach (DBText r in listTextPos)
                {
                    // The reference text is skipped by handle in case listTextPos contains it too.
                    if (!(textNum.Handle == r.Handle))
                    {
                        Point3d minPoint3 = r.Bounds.Value.MinPoint;
                        Point3d maxPoint2 = r.Bounds.Value.MaxPoint;
                        Point3d midPoint3d2 = MathKit.GetMidPoint3d(minPoint3, maxPoint2);
                        // A candidate that overlaps the band horizontally is slid sideways so its
                        // centre matches the band centre; a candidate wholly outside the band's X
                        // span keeps its position. Example: a band from 90 to 110 has its centre
                        // at 100, so a candidate spanning 92 to 98 (centre 95) moves by 5 to 97 to
                        // 103.
                        if (!(midPoint3d2.X < midPoint3d.X) || !(maxPoint2.X > minPoint.X))
                        {
                            if (midPoint3d2.X > midPoint3d.X && minPoint3.X < maxPoint.X)
                            {
                                double num5 = midPoint3d.X - midPoint3d2.X;
                                minPoint3 = new Point3d(minPoint3.X + num5, minPoint3.Y, 0.0);
                                maxPoint2 = new Point3d(maxPoint2.X + num5, maxPoint2.Y, 0.0);
                            }
                        }
                        else
                        {
                            double num6 = midPoint3d2.X - midPoint3d.X;
                            minPoint3 = new Point3d(minPoint3.X - num6, minPoint3.Y, 0.0);
                            maxPoint2 = new Point3d(maxPoint2.X - num6, maxPoint2.Y, 0.0);
                        }
                        // The candidate's rising diagonal runs from its bottom-left to its
                        // top-right; CGeo.linelineInterPoint reports whether it crosses the band's
                        // falling diagonal.
                        XDBBoundLine xDBBoundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(minPoint3, maxPoint2);
                        XDBXYZ focus = new XDBXYZ();
                        bool flag = CGeo.linelineInterPoint(line, xDBBoundLine, focus);
                        if (flag)
                        {
                            DBText dBText = list.Where((DBText x) => x.Handle == r.Handle).FirstOrDefault();
                            if (null == dBText)
                            {
                                // A hit resets the miss counter and is deleted from the caller's
                                // listTextPos, so later steps and later calls cannot collect it
                                // again. The break is required because the list being enumerated
                                // was just modified, and continuing the foreach would make the
                                // enumerator throw. Each step therefore collects at most one text.
                                list.Add(r);
                                num4++;
                                num2 = 0;
                                listTextPos.RemoveAll((DBText s) => s.Handle == r.Handle);
                                break;
                            }
                        }
                        else
                        {
                            // When the diagonals miss, the candidate diagonal is also tested
                            // against the band's two horizontal edges, so a text straddling either
                            // edge is still caught. maxPoint.Y is the band's lower Y and
                            // minPoint.Y its upper Y.
                            Point3d point3d = new Point3d(minPoint.X, maxPoint.Y, 0.0);
                            Point3d point3d2 = new Point3d(maxPoint.X, maxPoint.Y, 0.0);
                            Point3d point3d3 = new Point3d(minPoint.X, minPoint.Y, 0.0);
                            Point3d point3d4 = new Point3d(maxPoint.X, minPoint.Y, 0.0);
                            XDBBoundLine line2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(point3d, point3d2);
                            XDBBoundLine line3 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(point3d3, point3d4);
                            bool flag2 = CGeo.linelineInterPoint(line2, xDBBoundLine, focus);
                            bool flag3 = CGeo.linelineInterPoint(line3, xDBBoundLine, focus);
                            if (flag2 | flag3)
                            {
                                DBText dBText = list.Where((DBText x) => x.Handle == r.Handle).FirstOrDefault();
                                if (null == dBText)
                                {
                                    list.Add(r);
                                    num4++;
                                    num2 = 0;
                                    listTextPos.RemoveAll((DBText s) => s.Handle == r.Handle);
                                    break;
                                }
                            }
                        }
                    }
                }
                // The sweep ends after three consecutive empty steps. Example: hits at steps 1 and
                // 2 and nothing at steps 3, 4 and 5 stop the sweep after step 5.
                if (num4 == 0 && num2 == 3)
                {
                    break;
                }
                num3++;
            }
            return list;
        }

        /// <summary>
        /// 使用变形后的数据
        /// </summary>
        public static List<CTextInfo> GetInteractText_transedText(CTextInfo textNum, List<CTextInfo> listTextPos, double dblLeft = 0.0, double dblRight = 0.0)
        {
            // Runs the same downward sweep as GetInteractText over CTextInfo boxes, taken from
            // their stored MinPoint and MaxPoint. The step is fixed at 1.2 text heights, e.g. 3.6
            // for a box 3 high, and candidates are not aligned sideways.
            Point3d minPoint = textNum.MinPoint;
            Point3d maxPoint = textNum.MaxPoint;
            double num = (maxPoint.Y - minPoint.Y) * 1.2;
            maxPoint = new Point3d(maxPoint.X + dblRight, minPoint.Y, 0.0);
            minPoint = new Point3d(minPoint.X - dblLeft, textNum.MaxPoint.Y, 0.0);
            Point3d midPoint3d = MathKit.GetMidPoint3d(minPoint, maxPoint);
            List<CTextInfo> list = new List<CTextInfo>();
            int num2 = 0;
            int num3 = 1;
            while (num3 < 10000)
            {
                minPoint -= Vector3d.YAxis * num;
                maxPoint -= Vector3d.YAxis * num;
                XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(minPoint, maxPoint);
                num2++;
                int num4 = 0;
                foreach (CTextInfo r in listTextPos)
                {
                    if (!(textNum.Handle == r.Handle))
                    {
                        Point3d minPoint2 = r.MinPoint;
                        Point3d maxPoint2 = r.MaxPoint;
                        // Z is set to 0 so the candidate diagonal lies in the XY plane like the
                        // band line.
                        minPoint2 = new Point3d(minPoint2.X, minPoint2.Y, 0.0);
                        maxPoint2 = new Point3d(maxPoint2.X, maxPoint2.Y, 0.0);
                        XDBBoundLine line2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(minPoint2, maxPoint2);
                        XDBXYZ focus = new XDBXYZ();
                        if (CGeo.linelineInterPoint(line, line2, focus))
                        {
                            CTextInfo cTextInfo = list.Where((CTextInfo x) => x.Handle == r.Handle).FirstOrDefault();
                            if (null == cTextInfo)
                            {
                                list.Add(r);
                                num4++;
                                num2 = 0;
                                // As in GetInteractText, the hit is removed from the caller's
                                // list, and the loop must break at once because that list is being
                                // enumerated.
                                listTextPos.RemoveAll((CTextInfo s) => s.Handle == r.Handle);
                                break;
                            }
                        }
                        else
                        {
                            // The fallback tests only the band's lower edge (maxPoint.Y is the
                            // lower Y), not both edges as GetInteractText does.
                            Point3d point3d = new Point3d(minPoint.X, maxPoint.Y, 0.0);
                            Point3d point3d2 = new Point3d(maxPoint.X, maxPoint.Y, 0.0);
                            XDBBoundLine line3 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(point3d, point3d2);
                            if (CGeo.linelineInterPoint(line3, line2, focus))
                            {
                                CTextInfo cTextInfo = list.Where((CTextInfo x) => x.Handle == r.Handle).FirstOrDefault();
                                if (null == cTextInfo)
                                {
                                    list.Add(r);
                                    num4++;
                                    num2 = 0;
                                    listTextPos.RemoveAll((CTextInfo s) => s.Handle == r.Handle);
                                    break;
                                }
                            }
                        }
                    }
                }
                // This sweep stops after four consecutive empty steps, one more than
                // GetInteractText allows.
                if (num4 == 0 && num2 == 4)
                {
                    break;
                }
                num3++;
            }
            return list;
        }

        /// <summary>
        /// 根据文字匹配关联文字
        /// </summary>
        public static List<MyDbText> GetInteractMyDbText(MyDbText textNum, List<MyDbText> listTextPos, double dblLeft = 0.0, double dblRight = 0.0)
        {
            // Behaves like GetInteractText_transedText, applied to MyDbText boxes: 1.2-height
            // steps, the diagonal test, the lower-edge fallback and a stop after four empty steps.
            Point3d minPoint = textNum.MinPoint;
            Point3d maxPoint = textNum.MaxPoint;
            double num = (maxPoint.Y - minPoint.Y) * 1.2;
            maxPoint = new Point3d(maxPoint.X + dblRight, minPoint.Y, 0.0);
            minPoint = new Point3d(minPoint.X - dblLeft, textNum.MaxPoint.Y, 0.0);
            Point3d midPoint3d = MathKit.GetMidPoint3d(minPoint, maxPoint);
            List<MyDbText> list = new List<MyDbText>();
            int num2 = 0;
            int num3 = 1;
            while (num3 < 10000)
            {
                minPoint -= Vector3d.YAxis * num;
                maxPoint -= Vector3d.YAxis * num;
                XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(minPoint, maxPoint);
                num2++;
                int num4 = 0;
                foreach (MyDbText r in listTextPos)
                {
                    if (!(textNum.Handle == r.Handle))
                    {
                        Point3d minPoint2 = r.MinPoint;
                        Point3d maxPoint2 = r.MaxPoint;
                        minPoint2 = new Point3d(minPoint2.X, minPoint2.Y, 0.0);
                        maxPoint2 = new Point3d(maxPoint2.X, maxPoint2.Y, 0.0);
                        XDBBoundLine line2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(minPoint2, maxPoint2);
                        XDBXYZ focus = new XDBXYZ();
                        if (CGeo.linelineInterPoint(line, line2, focus))
                        {
                            MyDbText myDbText = list.Where((MyDbText x) => x.Handle == r.Handle).FirstOrDefault();
                            if (null == myDbText)
                            {
                                list.Add(r);
                                num4++;
                                num2 = 0;
                                // Removing the hit changes the caller's list, and the break that
                                // follows keeps the foreach from continuing over the changed list.
                                listTextPos.RemoveAll((MyDbText s) => s.Handle == r.Handle);
                                break;
                            }
                        }
                        else
                        {
                            Point3d point3d = new Point3d(minPoint.X, maxPoint.Y, 0.0);
                            Point3d point3d2 = new Point3d(maxPoint.X, maxPoint.Y, 0.0);
                            XDBBoundLine line3 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(point3d, point3d2);
                            if (CGeo.linelineInterPoint(line3, line2, focus))
                            {
                                MyDbText myDbText = list.Where((MyDbText x) => x.Handle == r.Handle).FirstOrDefault();
                                if (null == myDbText)
                                {
                                    list.Add(r);
                                    num4++;
                                    num2 = 0;
                                    listTextPos.RemoveAll((MyDbText s) => s.Handle == r.Handle);
                                    break;
                                }
                            }
                        }
                    }
                }
                if (num4 == 0 && num2 == 4)
                {
                    break;
                }
                num3++;
            }
            return list;
        }
    }
}
