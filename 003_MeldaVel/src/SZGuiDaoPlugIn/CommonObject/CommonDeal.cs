/*
 * Finds table cells in an AutoCAD drawing by casting short horizontal or vertical probe segments
 * from a text and taking the nearest intersecting lines as its left/right or up/down borders, then
 * gathers the texts that fall inside those borders. The two Trans methods flatten Line and
 * Polyline geometry into XDBBoundLine segments, which is the form every probing method expects in
 * listLines. The Collect methods filter DBText, MText, CTextInfo and MyDbText lists against a
 * rectangle and sort the hits from top to bottom. GetFirstTextByLeftRightRange chains these steps
 * to find the last entry under a heading text and the horizontal line that closes it.
 * GetVPortByPositon separately picks a viewport of the active drawing that contains one of two
 * stored corner points.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;


using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.BoundaryRepresentation;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;

using GeolibAdapter;
using CurveModelHelperTrans;
using System.Windows.Forms;


using MeldaVel.interactive.input;
using System.Text.RegularExpressions;

namespace MeldaVel
{
    partial class CommonDeal
    {
        /// <summary>
        /// 在基准文字的左右边界之间，查找其下方最后一个文字以及与左边线相交的横线
        /// </summary>
        public static bool GetFirstTextByLeftRightRange(List<XDBBoundLine> listLines, List<XDBBoundLine> listHorizalLine, DBText textBase, List<DBText> listTextPos,ref DBText textLast,ref XDBBoundLine lineLast)
        {
            // These start values are replaced by GetLeftRightRange, which resets both before
            // probing.
            double dXLeft = 1000;
            double dXRight = -1000;

            // Bounds.Value throws when the heading has no extents, so textBase must be a text that
            // has bounds.
            Autodesk.AutoCAD.Geometry.Extents3d bounds = textBase.Bounds.Value;
            Point3d ptTextBaseMin = bounds.MinPoint;
            Point3d ptTextBaseMax = bounds.MaxPoint;

            List<DBText> listTextLeft = new List<DBText>();
            List<XDBBoundLine> listLeftXDBBoundLine = new List<XDBBoundLine>();

            // The probe reaches ten text widths each way from the text's centre; for a heading 4
            // units wide the segment runs 40 units left and 40 units right. When this fails,
            // GetLeftRightRange has already written a message to the command line.
            if (!GetLeftRightRange(listLines, textBase, ref dXLeft, ref dXRight, 10 * (ptTextBaseMax.X - ptTextBaseMin.X)))
            {
                return false;
            }

            //查找经过基准文字底部高度的左边线
            XDBBoundLine lineLeftMax = null;
            // Picks a vertical line lying on the left border (both ends within 0.1 of dXLeft in X)
            // whose span strictly contains the heading's bottom Y; either end may be the higher
            // one. If several lines qualify, the last one in listLines wins.
            foreach (XDBBoundLine line in listLines)
            {
                if (System.Math.Abs(line.startPoint.x - dXLeft) < 0.1 && System.Math.Abs(line.endPoint.x - dXLeft) < 0.1
                    && ((ptTextBaseMin.Y > line.startPoint.y && ptTextBaseMin.Y < line.endPoint.y) || (ptTextBaseMin.Y < line.startPoint.y && ptTextBaseMin.Y > line.endPoint.y)))
                {
                    lineLeftMax = line;
                }
            }
            // Without a left border spanning the heading's bottom there is no line to bound the
            // entries, so the search stops here.
            if (lineLeftMax == null)
            {
                return false;
            }

            foreach (DBText item in listTextPos)
            {
                if (item == null)
                {
                    continue;
                }
                // The heading itself is skipped by handle, and texts without extents are skipped
                // before Bounds.Value is read.
                if (textBase.Handle == item.Handle) continue;
                if (!item.Bounds.HasValue) continue;

                Point3d ptMin = item.Bounds.Value.MinPoint;
                Point3d ptMax = item.Bounds.Value.MaxPoint;
                ptMin = new Point3d(ptMin.X, ptMin.Y, 0);
                ptMax = new Point3d(ptMax.X, ptMax.Y, 0);

                // A candidate must sit wholly between the borders and have its top below the
                // heading's bottom. Its bottom must also be above at least one end of the left
                // border line, so texts past that line's lower end are dropped.
                if (ptMin.X > dXLeft && ptMin.X < dXRight && ptMax.X > dXLeft && ptMax.X < dXRight && ptMax.Y < ptTextBaseMin.Y
                    && (ptMin.Y > lineLeftMax.startPoint.y || ptMin.Y > lineLeftMax.endPoint.y))
                {
                    // True only when the whole string is exactly one character in the basic CJK
                    // range; longer strings and mixed text give false.
                    bool blnChinese = Regex.IsMatch(item.TextString, "^[\\u4e00-\\u9fa5]$");
                    // Under a serial-number heading, entries are taken until the first
                    // single-character CJK text, which ends the scan. The order of listTextPos
                    // therefore decides what is kept.
                    if (textBase.TextString.Contains("序号"))
                    {
                        if (!blnChinese)
                            listTextLeft.Add(item);
                        else
                            break;
                    }
                    else if (textBase.TextString.Contains("项目") || textBase.TextString.Contains("名称"))
                    {
                        // Under an item or name heading every candidate is taken, and a total or
                        // summary row is kept as the final entry and ends the scan.
                        if (item.TextString.Contains("总计") || item.TextString.Contains("汇总"))
                        {
                            listTextLeft.Add(item);
                            break;
                        }
                        listTextLeft.Add(item);
                    }
                }
            }

            // Empty when no candidate passed the filters, or when the heading text matched neither
            // keyword branch and so collected nothing.
            if (listTextLeft.Count == 0)
            {
                return false;
            }
            // Sorting by straight-line distance from the heading's insertion point puts the
            // farthest text last, and that one is reported as textLast.
            listTextLeft.Sort((DBText aa, DBText bb) =>
            {
                Point3d ptBase = textBase.Position;
                double da = ptBase.DistanceTo(aa.Position);
                return da.CompareTo(textBase.Position.DistanceTo(bb.Position));
            });

            textLast = listTextLeft[listTextLeft.Count - 1];

            // Keeps horizontal lines that cross the chosen left border and start above a level one
            // text height under textLast's bottom. For example, with textLast's bottom at 20 and a
            // height of 3, lines starting above 17 qualify.
            foreach (XDBBoundLine line in listHorizalLine)
            {
                XDBXYZ outpt = new XDBXYZ();
                if (CGeo.linelineInterPoint(line, lineLeftMax, outpt) && line.startPoint.y > textLast.Bounds.Value.MinPoint.Y - textLast.Height)
                {
                    listLeftXDBBoundLine.Add(line);
                }
            }

            // Orders by the gap between the heading's bottom and each line's start Y, so the
            // highest line comes first and the lowest qualifying line ends up last as lineLast.
            listLeftXDBBoundLine.Sort((XDBBoundLine aa, XDBBoundLine bb) => { return (ptTextBaseMin.Y - aa.startPoint.y).CompareTo(ptTextBaseMin.Y - bb.startPoint.y); });

            if (listLeftXDBBoundLine.Count == 0)
            {
                return false;
            }
            lineLast = listLeftXDBBoundLine[listLeftXDBBoundLine.Count - 1];
            return true;
        }

        /// <summary>
        /// 根据基准文字框左右的线来判定左右边界
        /// </summary>
        /// <param name="listLines"></param>
        /// <param name="textBase"></param>
        /// <param name="dLeftX"></param>
        /// <param name="dRightX"></param>
        public static bool GetLeftRightRange( List<XDBBoundLine> listLines,  DBText textBase, ref double dLeftX, ref double dRightX,double dblLength = 100)
        {
            // These values survive only when a side gets no hit, and in that case the method
            // returns false.
            dLeftX = 1000;
            dRightX = -1000;

            // 999999 marks "nothing found yet" for each side; the success test relies on a smaller
            // distance having replaced it.
            double dblLeftDist = 999999;
            double dblRightDist = 999999;

            Point3d pInsert = textBase.Position;
            Autodesk.AutoCAD.Geometry.Extents3d bounds = textBase.Bounds.Value;
            Point3d ptMin = bounds.MinPoint;
            Point3d ptMax = bounds.MaxPoint;
            // The centre of the text's extents, not its insertion point, is the probe origin, so
            // the result does not depend on the text's alignment point.
            pInsert = MathKit.GetMidPoint3d(ptMin, ptMax);

            Point3d ptLeft = pInsert - Vector3d.XAxis * dblLength;
            Point3d ptRight = pInsert + Vector3d.XAxis * dblLength;

            // The horizontal probe spans dblLength to each side of the centre, so lines farther
            // away than that are never found.
            XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptLeft, ptRight);

            //遍历找附近的直线
            foreach (XDBBoundLine lineTo in listLines)
            {
                GeolibAdapter.XDBXYZ pp = new XDBXYZ();
                // Hits strictly left of the centre compete for the left border, and all others,
                // including one exactly at the centre, compete for the right; the closest hit on
                // each side wins. Example: a centre at X 50 with hits at 30, 45 and 70 gives left
                // 45 and right 70.
                bool b = GeolibAdapter.CGeo.linelineInterPoint(lineTo, line, pp);
                if (b)
                {
                    if (pp.x < pInsert.X)
                    {
                        if (System.Math.Abs(pp.x - pInsert.X) < dblLeftDist)
                        {
                            dLeftX = pp.x;
                            dblLeftDist = System.Math.Abs(pp.x - pInsert.X);
                        }
                    }
                    else
                    {
                        if (System.Math.Abs(pp.x - pInsert.X) < dblRightDist)
                        {
                            dRightX = pp.x;
                            dblRightDist = System.Math.Abs(pp.x - pInsert.X);
                        }
                    }
                }
            }
            // Success needs a hit on both sides and a right border strictly greater than the left.
            if (dblLeftDist < 999999 && dblRightDist < 999999 && dRightX > dLeftX)
            {
                return true;
            }
            else
            {
                Document doc= acApp.DocumentManager.MdiActiveDocument;
                // The message reports the insertion point, which can differ from the probe centre.
                doc.Editor.WriteMessage("无法定位【" + textBase.TextString + "】的左右边线：插入点坐标为" + textBase.Position.ToString() + "。\n");
                return false;
            }
        }

        /// <summary>
        /// 根据基准文字框左右的线来判定左右边界
        /// </summary>
        /// <param name="listLines"></param>
        /// <param name="textBase"></param>
        /// <param name="dLeftX"></param>
        /// <param name="dRightX"></param>
        public static bool GetLeftRightRange_TransedText(List<XDBBoundLine> listLines, CTextInfo textBase, ref double dLeftX, ref double dRightX, double dblLength = 100)
        {
            // Same probe as GetLeftRightRange, but the extents come from the CTextInfo's stored
            // MinPoint and MaxPoint instead of DBText.Bounds.
            dLeftX = 1000;
            dRightX = -1000;

            double dblLeftDist = 999999;
            double dblRightDist = 999999;

            Point3d pInsert = textBase.Position;
            Point3d ptMin = textBase.MinPoint;
            Point3d ptMax = textBase.MaxPoint;
            pInsert = MathKit.GetMidPoint3d(ptMin, ptMax);

            Point3d ptLeft = pInsert - Vector3d.XAxis * dblLength;
            Point3d ptRight = pInsert + Vector3d.XAxis * dblLength;

            XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptLeft, ptRight);

            //遍历找附近的直线
            foreach (XDBBoundLine lineTo in listLines)
            {
                GeolibAdapter.XDBXYZ pp = new XDBXYZ();
                bool b = GeolibAdapter.CGeo.linelineInterPoint(lineTo, line, pp);
                // Left takes hits strictly below the centre X and right takes the rest; the
                // nearest hit on each side wins.
                if (b)
                {
                    if (pp.x < pInsert.X)
                    {
                        if (System.Math.Abs(pp.x - pInsert.X) < dblLeftDist)
                        {
                            dLeftX = pp.x;
                            dblLeftDist = System.Math.Abs(pp.x - pInsert.X);
                        }
                    }
                    else
                    {
                        if (System.Math.Abs(pp.x - pInsert.X) < dblRightDist)
                        {
                            dRightX = pp.x;
                            dblRightDist = System.Math.Abs(pp.x - pInsert.X);
                        }
                    }
                }
            }
            // Both sides must be found and correctly ordered; otherwise a message naming the text
            // goes to the active editor.
            if (dblLeftDist < 999999 && dblRightDist < 999999 && dRightX > dLeftX)
            {
                return true;
            }
            else
            {
                Document doc = acApp.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage("无法定位【" + textBase.TextString + "】的左右边线：插入点坐标为" + textBase.Position.ToString() +"。\n");
                return false;
            }
        }

        /// <summary>
        /// 查找附近上下边界
        /// </summary>
        /// <param name="listLines"></param>
        /// <param name="textBase"></param>
        /// <param name="dUp"></param>
        /// <param name="dDown"></param>
        public static bool GetUpDownRange(List<XDBBoundLine> listLines, DBText textBase, ref double dUp, ref double dDown, double dblLength = 100)
        {
            // Unlike the left/right probe, the vertical probe starts at the insertion point rather
            // than the centre of the extents.
            return GetUpDownRangeByPosition(listLines, textBase.Position, ref dUp, ref dDown, dblLength);
        }

        /// <summary>
        /// 根据指定位置上下的线来判定上下边界
        /// </summary>
        /// <param name="listLines"></param>
        /// <param name="ptTextPosition"></param>
        /// <param name="dUp"></param>
        /// <param name="dDown"></param>
        public static bool GetUpDownRangeByPosition(List<XDBBoundLine> listLines, Point3d ptTextPosition, ref double dUp, ref double dDown, double dblLength = 100)
        {
            // The start values are inverted (up below down), so a side that is never set fails the
            // dDown < dUp test.
            dUp = -1000;
            dDown = 1000;

            double dblUpDist = 999999;
            double dblDownDist = 999999;

            Point3d pDown = ptTextPosition - Vector3d.YAxis * dblLength;
            Point3d ptUp = ptTextPosition + Vector3d.YAxis * dblLength;

            // A vertical segment reaching dblLength above and below the point is intersected with
            // every line.
            XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pDown, ptUp);

            //遍历找附近的直线
            foreach (XDBBoundLine lineTo in listLines)
            {
                GeolibAdapter.XDBXYZ pp = new XDBXYZ();
                bool b = GeolibAdapter.CGeo.linelineInterPoint(lineTo, line, pp);
                if (b)
                {
                    // Hits strictly above the point compete for the upper border, and hits at or
                    // below it for the lower one. Example: a point at Y 100 with hits at 92, 108
                    // and 120 gives up 108 and down 92.
                    if (pp.y > ptTextPosition.Y)
                    {
                        if (System.Math.Abs(pp.y - ptTextPosition.Y) < dblUpDist)
                        {
                            dUp = pp.y;
                            dblUpDist = System.Math.Abs(pp.y - ptTextPosition.Y);
                        }
                    }
                    else
                    {
                        if (System.Math.Abs(pp.y - ptTextPosition.Y) < dblDownDist)
                        {
                            dDown = pp.y;
                            dblDownDist = System.Math.Abs(pp.y - ptTextPosition.Y);
                        }
                    }
                }
            }
            // Fails silently, with no editor message, when either side is missing or the borders
            // are not ordered.
            if (dblUpDist < 999999 && dblDownDist < 999999 && dDown < dUp)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 根据基准文字上下的线来判定上下边界
        /// </summary>
        /// <param name="listLines"></param>
        /// <param name="textBase"></param>
        /// <param name="dUp"></param>
        /// <param name="dDown"></param>
        public static bool GetUpDownRange_transedText(List<XDBBoundLine> listLines, CTextInfo textBase, ref double dUp, ref double dDown, double dblLength = 100)
        {
            // Same vertical probe as GetUpDownRangeByPosition, taken from the CTextInfo's
            // Position.
            dUp = -1000;
            dDown = 1000;

            double dblUpDist = 999999;
            double dblDownDist = 999999;

            Point3d pInsert = textBase.Position;

            Point3d pDown = pInsert - Vector3d.YAxis * dblLength;
            Point3d ptUp = pInsert + Vector3d.YAxis * dblLength;

            XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pDown, ptUp);

            //遍历找附近的直线
            foreach (XDBBoundLine lineTo in listLines)
            {
                GeolibAdapter.XDBXYZ pp = new XDBXYZ();
                bool b = GeolibAdapter.CGeo.linelineInterPoint(lineTo, line, pp);
                if (b)
                {
                    if (pp.y > pInsert.Y)
                    {
                        if (System.Math.Abs(pp.y - pInsert.Y) < dblUpDist)
                        {
                            dUp = pp.y;
                            dblUpDist = System.Math.Abs(pp.y - pInsert.Y);
                        }
                    }
                    else
                    {
                        if (System.Math.Abs(pp.y - pInsert.Y) < dblDownDist)
                        {
                            dDown = pp.y;
                            dblDownDist = System.Math.Abs(pp.y - pInsert.Y);
                        }
                    }
                }
            }
            // Needs hits on both sides, with the lower border below the upper one.
            if (dblUpDist < 999999 && dblDownDist < 999999 && dDown < dUp)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Autodesk.AutoCAD.DatabaseServices.Line集合转成XDBBoundLine集合
        /// </summary>
        /// <param name="listLines"></param>
        /// <param name="listXDBBoundLine"></param>
        public static void TransLine2XDBBoundLine(List<Autodesk.AutoCAD.DatabaseServices.Line> listLines, List<XDBBoundLine> listXDBBoundLine,CMatrix3dInfo mtInfo = null)
        {
            // A null input adds nothing. Results are appended to listXDBBoundLine, which is not
            // cleared first.
            if (listLines == null) return;
            foreach (Autodesk.AutoCAD.DatabaseServices.Line item in listLines)
            {
                // With no transform given, an identity matrix is created on the first line and
                // reused for the rest.
                if (mtInfo == null)
                {
                    mtInfo = new CMatrix3dInfo();
                    mtInfo.mt = Autodesk.AutoCAD.Geometry.Matrix3d.Identity;
                }
                // Both endpoints go through the same matrix, then Z is zeroed so that later
                // intersection tests work in the XY plane.
                XDBBoundLine boundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(item.StartPoint.TransformBy(mtInfo.mt), item.EndPoint.TransformBy(mtInfo.mt));
                boundLine.startPoint.z = 0;
                boundLine.endPoint.z = 0;
                listXDBBoundLine.Add(boundLine);
            }
        }

        /// <summary>
        /// Autodesk.AutoCAD.DatabaseServices.Polyline集合转成XDBBoundLine集合
        /// </summary>
        /// <param name="listLines"></param>
        /// <param name="listXDBBoundLine"></param>
        public static void TransPLine2XDBBoundLine(List<Autodesk.AutoCAD.DatabaseServices.Polyline> listLines, List<XDBBoundLine> listXDBBoundLine,bool blnNeedLast = true, CMatrix3dInfo mtInfo = null)
        {
            if (listLines == null) return;
            // A missing transform means identity, so coordinates pass through unchanged.
            if (mtInfo == null)
            {
                mtInfo = new CMatrix3dInfo();
                mtInfo.mt = Autodesk.AutoCAD.Geometry.Matrix3d.Identity;
            }
            foreach (Autodesk.AutoCAD.DatabaseServices.Polyline item in listLines)
            {
                // Each vertex starts one segment to the next vertex, built as a straight line
                // between the two vertex points.
                int blnCount = item.NumberOfVertices;
                for (int ii = 0; ii < blnCount; ii++)
                {
                    Point3d pStart = item.GetPoint3dAt(ii);
                    int ii1 = ii + 1;
                    // At the last vertex, the closing segment back to vertex 0 is added only when
                    // blnNeedLast is set and there are more than two vertices. A 4-vertex polyline
                    // gives 3 segments plus the closing one; a 2-vertex polyline gives just 1.
                    if (ii1 == blnCount)
                    {
                        ii1 = 0;
                        //添加尾部的线
                        if (blnNeedLast && blnCount> 2)
                        {
                            XDBBoundLine boundLine1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pStart.TransformBy(mtInfo.mt), item.GetPoint3dAt(0).TransformBy(mtInfo.mt));
                            // Z is zeroed here just as it is for plain lines.
                            boundLine1.startPoint.z = 0;
                            boundLine1.endPoint.z = 0;
                            listXDBBoundLine.Add(boundLine1);
                        }
                    }
                    else
                    {
                        Point3d pEnd = item.GetPoint3dAt(ii1);
                        XDBBoundLine boundLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pStart.TransformBy(mtInfo.mt), pEnd.TransformBy(mtInfo.mt));
                        boundLine.startPoint.z = 0;
                        boundLine.endPoint.z = 0;
                        listXDBBoundLine.Add(boundLine);
                    }
                }
            }
        }

        /// <summary>
        /// 查找所有在左右边界之间的文字信息
        /// </summary>
        /// <param name="dXLeft"></param>
        /// <param name="dXRight"></param>
        /// <param name="listTextPos"></param>
        /// <param name="listTextInRange"></param>
        public static List<DBText> CollectTextInRange(double dXLeft, double dXRight,double dYUp, double dYDown, List<Autodesk.AutoCAD.DatabaseServices.DBText> listTextPos, List<Autodesk.AutoCAD.DatabaseServices.DBText> listTextInRange)
        {
            List<Autodesk.AutoCAD.DatabaseServices.DBText> listTextLeft = new List<Autodesk.AutoCAD.DatabaseServices.DBText>();
            // When the caller passes a list, it is cleared and refilled, so its previous contents
            // are lost. A null argument gets a fresh list that is reachable only through the
            // return value.
            if (listTextInRange == null)
                listTextInRange = new List<Autodesk.AutoCAD.DatabaseServices.DBText>();
            else
                listTextInRange.Clear();
            foreach (Autodesk.AutoCAD.DatabaseServices.DBText item in listTextPos)
            {
                // Every text must have extents, since Bounds.Value throws when it has none.
                Autodesk.AutoCAD.Geometry.Extents3d bounds = item.Bounds.Value;
                Point3d ptMin = bounds.MinPoint;
                Point3d ptMax = bounds.MaxPoint;
                Point3d ptInsert = MathKit.GetMidPoint3d(ptMin, ptMax);
                // The centre of the text's extents must lie strictly inside the rectangle; a
                // centre on any edge is rejected.
                if (ptInsert.X > dXLeft && ptInsert.X < dXRight && ptInsert.Y < dYUp && ptInsert.Y > dYDown)
                {
                    listTextInRange.Add(item);
                }
                else
                {
                    listTextLeft.Add(item);
                }
            }
            if (listTextInRange.Count == 0) return listTextInRange;
            // Hits are ordered by insertion-point Y, highest first, so rows read top to bottom.
            // The sort uses the insertion point even though the filter used the centre of the
            // extents.
            listTextInRange.Sort((Autodesk.AutoCAD.DatabaseServices.DBText x, Autodesk.AutoCAD.DatabaseServices.DBText y) =>
            {
                Point3d ptX = x.Position;
                return -ptX.Y.CompareTo(y.Position.Y);
            });
            listTextPos = listTextLeft;
            return listTextInRange;
        }




        /// <summary>
        /// 查找所有在左右边界之间的文字信息
        /// </summary>
        /// <param name="dXLeft"></param>
        /// <param name="dXRight"></param>
        /// <param name="listTextPos"></param>
        public static List<DBText> CollectTextInRange(double dXLeft, double dXRight, double dYUp, double dYDown, List<Autodesk.AutoCAD.DatabaseServices.DBText> listTextPos)
        {
            // Same test and ordering as the overload above, but the result always goes into a new
            // list.
            List<Autodesk.AutoCAD.DatabaseServices.DBText> listTextLeft = new List<Autodesk.AutoCAD.DatabaseServices.DBText>();
            List<Autodesk.AutoCAD.DatabaseServices.DBText> listTextInRange = new List<Autodesk.AutoCAD.DatabaseServices.DBText>();
            foreach (Autodesk.AutoCAD.DatabaseServices.DBText item in listTextPos)
            {
                Point3d ptMin = item.Bounds.Value.MinPoint;
                Point3d ptMax = item.Bounds.Value.MaxPoint;
                Point3d ptInsert = MathKit.GetMidPoint3d(ptMin, ptMax);
                // The test is strict on all four sides; for example, with dXLeft 10 and dXRight
                // 20, a centre at X 10 is outside.
                if (ptInsert.X > dXLeft && ptInsert.X < dXRight && ptInsert.Y < dYUp && ptInsert.Y > dYDown)
                {
                    listTextInRange.Add(item);
                }
                else
                {
                    listTextLeft.Add(item);
                }
            }
            if (listTextInRange.Count == 0) return listTextInRange;
            listTextInRange.Sort((Autodesk.AutoCAD.DatabaseServices.DBText x, Autodesk.AutoCAD.DatabaseServices.DBText y) =>
            {
                Point3d ptX = x.Position;
                return -ptX.Y.CompareTo(y.Position.Y);
            });
            listTextPos = listTextLeft;
            return listTextInRange;
        }

        /// <summary>
        /// 查找所有在左右边界之间的文字信息
        /// </summary>
        /// <param name="dXLeft"></param>
        /// <param name="dXRight"></param>
        /// <param name="listTextPos"></param>
        /// <param name="listTextInRange"></param>
        public static void CollectTextInRange_TransedText(double dXLeft, double dXRight, double dYUp, double dYDown, List<CTextInfo> listTextPos, List<CTextInfo> listTextInRange)
        {
            List<CTextInfo> listTextLeft = new List<CTextInfo>();
            // Results reach the caller through the passed listTextInRange, which is cleared before
            // it is refilled.
            if (listTextInRange == null)
                listTextInRange = new List<CTextInfo>();
            else
                listTextInRange.Clear();
            foreach (CTextInfo item in listTextPos)
            {
                // Extents come from the CTextInfo's stored MinPoint and MaxPoint rather than from
                // a drawing entity.
                Point3d ptMin = item.MinPoint;
                Point3d ptMax = item.MaxPoint;
                Point3d ptInsert = MathKit.GetMidPoint3d(ptMin, ptMax);
                if (ptInsert.X > dXLeft && ptInsert.X < dXRight && ptInsert.Y < dYUp && ptInsert.Y > dYDown)
                {
                    listTextInRange.Add(item);
                }
                else
                {
                    listTextLeft.Add(item);
                }
            }
            if (listTextInRange.Count == 0) return;
            // Sorted top-down by Position Y, like the DBText versions.
            listTextInRange.Sort((CTextInfo x, CTextInfo y) =>
            {
                Point3d ptX = x.Position;
                return -ptX.Y.CompareTo(y.Position.Y);
            });
            listTextPos = listTextLeft;
        }

        /// <summary>
        /// 查找目标图框范围内是否有外部参照的起始点文字标识信息
        /// </summary>
        /// <param name="listTextPos"></param>
        /// <param name="pline"></param>
        /// <param name="textFind"></param>
        /// <returns></returns>
        public static bool IsInRangeOfPLine(List<DBText> listTextPos,Polyline pline, ref DBText textFind)
        {
            // Returns the first text, in list order, whose lower-left extents corner lies strictly
            // inside the polyline's bounding box; the polyline's actual outline is not tested.
            // textFind is left untouched when nothing matches.
            foreach (DBText item in listTextPos)
            {
                Point3d ptMin = item.Bounds.Value.MinPoint;
                Point3d ptMax = item.Bounds.Value.MaxPoint;
                if (IsInRange(ptMin,pline.Bounds.Value.MinPoint,pline.Bounds.Value.MaxPoint))
                {
                    textFind = item;
                    return true;
                }
            }
            return false;
        }
       
        /// <summary>
        /// 查找所有在左右边界之间的文字信息
        /// </summary>
        /// <param name="dXLeft"></param>
        /// <param name="dXRight"></param>
        /// <param name="listTextPos"></param>
        /// <param name="listTextInRange"></param>
        public static void CollectMyDbTextInRange(double dXLeft, double dXRight, double dYUp, double dYDown, List<MeldaVel.轨道交通.区间关联.MyDbText> listTextPos, List<MeldaVel.轨道交通.区间关联.MyDbText> listTextInRange)
        {
            List<MeldaVel.轨道交通.区间关联.MyDbText> listTextLeft = new List<MeldaVel.轨道交通.区间关联.MyDbText>();
            // Uses the same clear-and-refill step, centre-in-rectangle filter and top-down order
            // as CollectTextInRange, applied to MyDbText's stored corner points.
            if (listTextInRange == null)
                listTextInRange = new List<MeldaVel.轨道交通.区间关联.MyDbText>();
            else
                listTextInRange.Clear();
            foreach (MeldaVel.轨道交通.区间关联.MyDbText item in listTextPos)
            {
                Point3d ptMin = item.MinPoint;
                Point3d ptMax = item.MaxPoint;
                Point3d ptInsert = MathKit.GetMidPoint3d(ptMin, ptMax);
                if (ptInsert.X > dXLeft && ptInsert.X < dXRight && ptInsert.Y < dYUp && ptInsert.Y > dYDown)
                {
                    listTextInRange.Add(item);
                }
                else
                {
                    listTextLeft.Add(item);
                }
            }
            if (listTextInRange.Count == 0) return;
            listTextInRange.Sort((MeldaVel.轨道交通.区间关联.MyDbText x, MeldaVel.轨道交通.区间关联.MyDbText y) =>
            {
                Point3d ptX = x.Position;
                return -ptX.Y.CompareTo(y.Position.Y);
            });
            listTextPos = listTextLeft;
        }

        /// <summary>
        /// 查找所有在左右边界之间的MText信息
        /// </summary>
        /// <param name="dXLeft"></param>
        /// <param name="dXRight"></param>
        /// <param name="listTextPos"></param>
        /// <param name="listTextInRange"></param>
        public static void CollectMTextInRange(double dXLeft, double dXRight, double dYUp, double dYDown, List<Autodesk.AutoCAD.DatabaseServices.MText> listTextPos, List<Autodesk.AutoCAD.DatabaseServices.MText> listTextInRange)
        {
            // Matches are appended. Unlike the DBText versions, listTextInRange is not cleared,
            // and the final sort reorders any earlier contents together with the new matches.
            foreach (Autodesk.AutoCAD.DatabaseServices.MText item in listTextPos)
            {
                if (IsMTextIntersectRange(item, dXLeft, dXRight, dYUp, dYDown)) listTextInRange.Add(item);
            }
            if (listTextInRange.Count == 0) return;
            // Ordered by Location Y, highest first.
            listTextInRange.Sort((Autodesk.AutoCAD.DatabaseServices.MText x, Autodesk.AutoCAD.DatabaseServices.MText y) =>
            {
                Point3d ptX = x.Location;
                return -ptX.Y.CompareTo(y.Location.Y);
            });
        }

        /// <summary>
        /// 判断文字的范围是否和指定的范围相交
        /// </summary>
        /// <param name="item"></param>
        /// <param name="dXLeft"></param>
        /// <param name="dXRight"></param>
        /// <param name="dYUp"></param>
        /// <param name="dYDown"></param>
        /// <returns></returns>
        private static bool IsMTextIntersectRange(Autodesk.AutoCAD.DatabaseServices.MText item, double dXLeft, double dXRight, double dYUp, double dYDown)
        {
            // With extents, any overlap counts: the boxes need only share some area, and the text
            // does not have to be fully inside. Example: a text spanning X 5 to 15 overlaps a
            // range from 10 to 30.
            if (item.Bounds.HasValue)
            {
                Point3d ptMin = item.Bounds.Value.MinPoint;
                Point3d ptMax = item.Bounds.Value.MaxPoint;
                return ptMax.X > dXLeft && ptMin.X < dXRight && ptMax.Y > dYDown && ptMin.Y < dYUp;
            }
            else
            {
                // Without extents, the insertion location alone must lie strictly inside the
                // range.
                Point3d ptInsert = item.Location;
                return ptInsert.X > dXLeft && ptInsert.X < dXRight && ptInsert.Y < dYUp && ptInsert.Y > dYDown;
            }
        }
        /// <summary>
        /// 查找所有在左右边界之间的文字信息
        /// </summary>
        /// <param name="dXLeft"></param>
        /// <param name="dXRight"></param>
        /// <param name="listTextPos"></param>
        /// <param name="listTextInRange"></param>
        public static void CollectCTextInRange(double dXLeft, double dXRight, double dYUp, double dYDown, List<CTextInfo> listTextPos, List<CTextInfo> listTextInRange)
        {
            // Uses the insertion Position itself rather than the centre of the extents, and
            // appends to listTextInRange without clearing it.
            List<CTextInfo> listTextLeft = new List<CTextInfo>();
            foreach (CTextInfo item in listTextPos)
            {
                Point3d ptInsert = item.Position;
                if (ptInsert.X > dXLeft && ptInsert.X < dXRight && ptInsert.Y < dYUp && ptInsert.Y > dYDown)
                {
                    listTextInRange.Add(item);
                }
                else
                {
                    listTextLeft.Add(item);
                }
            }
            if (listTextInRange.Count == 0) return;
            listTextInRange.Sort((CTextInfo x, CTextInfo y) =>
            {
                Point3d ptX = x.Position;
                return -ptX.Y.CompareTo(y.Position.Y);
            });
            listTextPos = listTextLeft;
        }

        /// <summary>
        /// 指定的2D点是否在左下、右上角点构成的矩形范围内
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="ptLeftDown"></param>
        /// <param name="ptRightUp"></param>
        /// <returns></returns>
        public static bool IsInRange(Point3d pt, Point3d ptLeftDown,Point3d ptRightUp)
        {
            // Strict comparisons exclude the border, and Z is ignored: (5,5) lies inside
            // (0,0)-(10,10) while (0,5) does not. The corners must be given as lower-left then
            // upper-right, or no point passes.
            if (pt.X > ptLeftDown.X && pt.X < ptRightUp.X && pt.Y < ptRightUp.Y && pt.Y > ptLeftDown.Y)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据记录的左下角和右上角点，从当前图纸的视口中找出包含两点其中之一的视口
        /// </summary>
        /// <returns></returns>
        public static Autodesk.AutoCAD.DatabaseServices.Viewport GetVPortByPositon()
        {
            Autodesk.AutoCAD.EditorInput.Editor acedEditor = Autodesk.AutoCAD.ApplicationServices.
          Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // The filter limits SelectAll to VIEWPORT entities of the active drawing.
            TypedValue[] acTypValAr = new TypedValue[] {
          new TypedValue((int)DxfCode.Start, "VIEWPORT")};
            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            SelectionFilter acSelFtrAll = new SelectionFilter(acTypValAr);
            PromptSelectionResult acSSPromptStatus = acedEditor.SelectAll(acSelFtrAll);

            // Any status other than OK, including an empty selection, leads to null.
            if (acSSPromptStatus.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] aIds = acSSPromptStatus.Value.GetObjectIds();

                using (Transaction objTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    for (int I = 0; I < aIds.Length; I++)
                    {
                        ObjectId aId = aIds[I];

                        if (!aId.ObjectClass.DxfName.ToUpper().Equals("VIEWPORT"))
                            return null;

                        Viewport viewPort = objTrans.GetObject(aId, OpenMode.ForRead) as Viewport;
                        Autodesk.AutoCAD.Geometry.Extents3d bounds = viewPort.Bounds.Value;
                        Point3d ptMin = bounds.MinPoint;
                        Point3d ptMax = bounds.MaxPoint;
                        // The upper-right point m_ptRightUp is tried before the lower-left
                        // m_pLeftDown, and the first viewport in selection order whose extents
                        // strictly contain either point is chosen.
                        if (IsInRange(m_ptRightUp, ptMin, ptMax))
                        {
                            // The transaction is committed and a clone is returned, instead of the
                            // object that was opened for read inside it.
                            objTrans.Commit();
                            return (Viewport)viewPort.Clone();
                        }
                        else if (IsInRange(m_pLeftDown, ptMin, ptMax))
                        {
                            objTrans.Commit();
                            return (Viewport)viewPort.Clone();
                        }
                    }
                    // No viewport matched, so the read-only transaction is closed and null is
                    // returned.
                    objTrans.Commit();
                }
            }
            return null;
        }
    }
}
