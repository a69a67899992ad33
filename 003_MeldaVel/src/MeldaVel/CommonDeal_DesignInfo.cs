/*
 * Reads a numbered design table drawn in the current AutoCAD layout into a caller-owned collection
 * of CCoutInfo rows. It finds a title text, then the 序号, 名称 and 内容 header texts near it. In the
 * grid routes, the grid lines closest to the 序号 header set the vertical limits for the cell text
 * and the probe reach used to bound each column. Each 序号 cell text then yields one row: a Y band
 * around it selects the name and content text from the other two columns, and the row is appended
 * with an index that continues the collection's count. After a table is read, every entry in the
 * collection gets the corner points spanned by the number texts (the older route also includes
 * content points). The three range helpers at the end probe a horizontal segment through a text
 * point and keep the nearest crossing on each side, giving a column's left and right limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using MeldaVel.interactive.input;

namespace MeldaVel
{
    partial class CommonDeal
    {

        /// <summary>
        /// Collects grid lines on sLineLayer and texts matched by sTextPos itself; returns without
        /// adding anything as soon as the title, a header, the grid or a column bound cannot be
        /// found.
        /// </summary>
        public static void Collect_DesignInfo(string sLineLayer, string sTextPos, string sTextKey, ref System.Collections.ObjectModel.ObservableCollection<CCoutInfo> listDesignInfo)
        {
            //优化方式：根据标题栏定位，寻找【序号】【名称】【内容】三行文字
            List<DBText> listTextTitle = GetTextCommonByWindow(sTextPos, LayoutManager.Current.CurrentLayout);
            // One text list serves both the title lookup and the cell lookup, so the title,
            // headers and cells must all be matched by sTextPos.
            List<DBText> listText = listTextTitle;
            // Exact string match; if several texts match, the first one found is used.
            DBText textTitle = listTextTitle.Find(s => s.TextString.Equals(sTextKey));
            if (textTitle == null) return;

            // The 序号 header found here picks the nearest grid, and its bottom edge later sets the
            // top of the cell band.
            DBText textNumber = GetNearTextByName(textTitle, listText, "序号");
            if (textNumber == null) return;

            //1.收集序号
            double dbKeyHeight = 0.0;
            double dLeftX = 0, dRightX = 0, textHeight = 0, textWd = 0;

            // The title's insertion Y is a cut height: only lines lying wholly below it are kept,
            // so lines above the title are ignored.
            textHeight = textTitle.Position.Y;

            //获取线段集 
            List<Line> listLines = GetLineCommon(sLineLayer, LayoutManager.Current.CurrentLayout);
            List<Polyline> listPLines = GetPlines(false, sLineLayer, LayoutManager.Current.CurrentLayout);

            List<XDBBoundLine> listXDBLine = new List<XDBBoundLine>();
            List<XDBBoundLine> listXDBLineByPline = new List<XDBBoundLine>();
            TransLine2XDBBoundLine(listLines, listXDBLine);
            TransPLine2XDBBoundLine(listPLines, listXDBLineByPline);

            List<List<XDBBoundLine>> lin2GroupLine = null;
            List<XDBBoundLine> ListRemovedLine = new List<XDBBoundLine>();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            doc.Editor.WriteMessage(string.Format("原始线段总数量为【{0}】。\n", listXDBLine.Count+listXDBLineByPline.Count));
            // ListRemovedLine receives the lines that are kept; a line with either endpoint at or
            // above the title Y is dropped. Example: with the title at Y=500, a segment from
            // (0,480) to (200,480) is kept, but one from (0,480) to (0,520) is not.
            foreach (var s in listXDBLine)
            {
                if (s.startPoint.y < textHeight && s.endPoint.y < textHeight)
                {
                    ListRemovedLine.Add(s);
                }
            }

            // Polyline segments pass the same test into the same list, so lines and polylines are
            // grouped together.
            foreach (var s in listXDBLineByPline)
            {
                if (s.startPoint.y < textHeight && s.endPoint.y < textHeight)
                {
                    ListRemovedLine.Add(s);
                }
            }
            // The second number reported is the count of lines kept below the title, not the count
            // dropped.
            doc.Editor.WriteMessage(string.Format("通过高度[{0}]，剔除优化后线段总数量为【{1}】。\n", textHeight, ListRemovedLine.Count));
            if (ListRemovedLine.Count==0)
            {
                doc.Editor.WriteMessage("设计标准表没有格子线!\n");
                return;
            }

            // Groups are formed from the kept lines, then pruned by RemoveSmallGroups with a
            // threshold of 3; if no group is left, nothing is collected.
            lin2GroupLine = LineGrouping.GroupLines(ListRemovedLine);

            LineGrouping.RemoveSmallGroups(ref lin2GroupLine, 3);
            
            if (lin2GroupLine.Count == 0)
            {
                return;
            }

            //获取距离序号文字最近的网格
            List<XDBBoundLine> nearestGroup = LineGrouping.FindNearestGroup(textNumber.Position, lin2GroupLine);

            //获取网格底部高度
            Pair<double, double> pair = new Pair<double, double>(dbKeyHeight, textHeight);
            // The pair built on the line above is replaced. First becomes dbKeyHeight, passed to
            // CollectTextInRange as the other Y limit of the cell band, and Second is only held
            // until textHeight is reset below.
            pair = LineGrouping.GetMinMaxFromGroup(nearestGroup);
            dbKeyHeight = pair.First;
            textHeight = pair.Second;

            //获取网格横向范围
            Pair<double, double> pair1 = new Pair<double, double>(dLeftX, textHeight);
            // textWd, the width of the chosen grid, is used as the probe reach for the column and
            // row searches. Example: a grid from X=100 to X=400 gives textWd=300.
            pair1 = LineGrouping.GetMinMaxXFromGroup(nearestGroup);
            dLeftX = pair1.First;
            double dRigtX = pair1.Second;
            textWd = dRigtX - dLeftX;
            List<XDBBoundLine> horizalLine = new List<XDBBoundLine>();
            List<XDBBoundLine> vecticalLine = new List<XDBBoundLine>();
            // Lines in the chosen grid are sorted into horizontal and vertical lines, and lines
            // that are neither are ignored. Horizontal lines go to the column search and vertical
            // lines to the row search.
            foreach (var s in nearestGroup)
            {
                if (MathKit.IsLineHorizal(s))
                {
                    horizalLine.Add(s);
                    continue;
                }

                if (MathKit.IsLine222Vertical(s))
                {
                    vecticalLine.Add(s);
                    continue;
                }
            }

            // The upper limit of the cell band is set 1 unit below the 序号 header's bounds, which
            // keeps the header text out of the collected cells.
            textHeight = textNumber.Bounds.Value.MinPoint.Y - 1;
          
            {
                //获取纵向文字方向的跨度
                Point3d pntMin = textNumber.Bounds.Value.MinPoint;
                Point3d pntMax = textNumber.Bounds.Value.MaxPoint;
                double diffDis = pntMax.X - pntMin.X;

                // This lookup uses the same arguments as textNumber, so it finds the same header.
                DBText textNumberKey = GetNearTextByName(textTitle, listText, "序号");
                if (textNumberKey == null) return;

                double diffDis1 = textNumberKey.Position.X - textNumber.Position.X - (pntMax.X - pntMin.X);
                double diffDis2 = pntMax.X - pntMin.X;

                //统计文本对象
                List<DBText> listTextNumbers = new List<DBText>();
                // Each column gets its X limits from the ranges around its header and then gathers
                // the texts between those limits and between textHeight and dbKeyHeight. A failed
                // bound or missing header ends the whole call before any row is added. dLeftX and
                // dRigtX are overwritten for each column.
                if (!GetLeftRightRange(horizalLine, textNumberKey, ref dLeftX, ref dRigtX, textWd)) return;
                CollectTextInRange(dLeftX, dRigtX, textHeight, dbKeyHeight, listText, listTextNumbers);

                DBText textNameKey = GetNearTextByName(textTitle, listText, "名称");
                if (textNameKey == null) return;


                List<DBText> listTextNames = new List<DBText>();
                if (!GetLeftRightRange(horizalLine, textNameKey, ref dLeftX, ref dRigtX, textWd)) return;
                CollectTextInRange(dLeftX, dRigtX, textHeight, dbKeyHeight, listText, listTextNames);

                DBText textContentKey = GetNearTextByName(textTitle, listText, "内容");
                if (textContentKey == null) return;


                List<DBText> listTextContents = new List<DBText>();
                if (!GetLeftRightRange(horizalLine, textContentKey, ref dLeftX, ref dRigtX, textWd)) return;
                CollectTextInRange(dLeftX, dRigtX, textHeight, dbKeyHeight, listText, listTextContents);



                List<double> listX = new List<double>(); List<double> listY = new List<double>();
                // Each 序号 cell gives one row. Its Y band starts as the text's bounds widened by
                // 0.8 of its height on each side, and GetUpDownRange may then adjust it from the
                // vertical lines. Rows where that call fails are skipped. Example: bounds Y 100 to
                // 103.5 give a height of 3.5, dTopp=97.2 and dBootomm=106.8.
                foreach (var s in listTextNumbers)
                {
                    Point3d pntMinn = s.Bounds.Value.MinPoint;
                    Point3d pntMaxx = s.Bounds.Value.MaxPoint;
                    double widthh = pntMaxx.Y - pntMinn.Y;
                    double dTopp = pntMinn.Y - widthh * 0.8;
                    double dBootomm = pntMaxx.Y + widthh * 0.8;
                    if (!GetUpDownRange(vecticalLine, s, ref dBootomm, ref dTopp, textWd))
                    {
                        continue;
                    }
                    // index follows the collection's current count, so appending to a non-empty
                    // collection continues its numbering; name and content are the 名称 and 内容 texts
                    // inside the row band.
                    listDesignInfo.Add(new CCoutInfo()
                    {
                        index = listDesignInfo.Count+1,
                        name = Collect_CellInfo(dTopp, dBootomm, listTextNames),
                        content = Collect_CellInfo(dTopp, dBootomm, listTextContents)
                    });
                    listX.Add(s.Position.X);
                    listY.Add(s.Position.Y);
                }
                // After sorting, the first and last values give the smallest and largest insertion
                // X and Y of the accepted number texts, which form the table's corner points.
                listX.Sort(); listY.Sort();
                if (listX.Count > 0 && listY.Count > 0)
                {
                    Point3d ptTableCenter = new Point3d((listX.First() + listX.Last()) * 0.5, (listY.First() + listY.Last()) * 0.5, 0);
                    Point3d ptTableLeftDown = new Point3d(listX.First(), listY.First(), 0);
                    Point3d ptTableRightUp = new Point3d(listX.Last(), listY.Last(), 0);
                    // Every entry in the collection gets these corners, including entries that
                    // were added before this call.
                    foreach (var s in listDesignInfo)
                    {
                        s.ptLeftDown = ptTableLeftDown.Trans2XYZPoint();
                        s.ptRightUp = ptTableRightUp.Trans2XYZPoint();
                    }
                }
            }
        }
        /// <summary>
        /// Same reading as Collect_DesignInfo, but the grid groups come from the caller and the
        /// texts are fetched with the filter "*", so no layer filtering or line cut by the title
        /// height happens here.
        /// </summary>
        public static void Collect_DesignInfoByGroupLine(List<List<XDBBoundLine>> groupedLines,  string sTextKey, ref System.Collections.ObjectModel.ObservableCollection<CCoutInfo> listDesignInfo)
        {
            List<DBText> listText = GetTextCommonByWindow("*", LayoutManager.Current.CurrentLayout);
            DBText textTitle = listText.Find(s => s.TextString.Equals(sTextKey));
            if (textTitle == null) return;

            DBText textNumber = GetNearTextByName(textTitle, listText, "序号");
            if (textNumber == null) return;

            double dLeftX = 0, dRightX = 0, textHeight = 0, textWd = 0;

            double dbKeyHeight = 0.0;
            //获取距离序号文字最近的网格
            List<XDBBoundLine> nearestGroup = LineGrouping.FindNearestGroup(textNumber.Position, groupedLines);
            //获取网格底部高度

            Pair<double, double> pair = new Pair<double, double>(dbKeyHeight, textHeight);
            // As above, First becomes the lower band limit and Second is overwritten from the 序号
            // header a few lines on.
            pair = LineGrouping.GetMinMaxFromGroup(nearestGroup);
            dbKeyHeight = pair.First;
            textHeight = pair.Second;


            //获取网格横向范围
            Pair<double, double> pair1 = new Pair<double, double>(dLeftX, textHeight);
            pair1 = LineGrouping.GetMinMaxXFromGroup(nearestGroup);
            dLeftX = pair1.First;
            double dRigtX = pair1.Second;
            textWd = dRigtX - dLeftX;


            List<XDBBoundLine> horizalLine = new List<XDBBoundLine>();
            List<XDBBoundLine> vecticalLine = new List<XDBBoundLine>();
            foreach (var s in nearestGroup)
            {
                if (MathKit.IsLineHorizal(s))
                {
                    horizalLine.Add(s);
                    continue;
                }

                if (MathKit.IsLine222Vertical(s))
                {
                    vecticalLine.Add(s);
                    continue;
                }
            }

            // Cell text must lie below the 序号 header's bounds by at least 1 unit.
            textHeight = textNumber.Bounds.Value.MinPoint.Y - 1;
            {
                //获取纵向文字方向的跨度
                Point3d pntMin = textNumber.Bounds.Value.MinPoint;
                Point3d pntMax = textNumber.Bounds.Value.MaxPoint;
                double diffDis = pntMax.X - pntMin.X;

                DBText textNumberKey = GetNearTextByName(textTitle, listText, "序号");
                if (textNumberKey == null) return;

                double diffDis1 = textNumberKey.Position.X - textNumber.Position.X - (pntMax.X - pntMin.X);
                double diffDis2 = pntMax.X - pntMin.X;

                //统计文本对象
                List<DBText> listTextNumbers = new List<DBText>();
                // Columns 序号, 名称 and 内容 are bounded in turn from the horizontal lines, with the
                // grid width as reach; any failure returns before rows are built.
                if (!GetLeftRightRange(horizalLine, textNumberKey, ref dLeftX, ref dRigtX, textWd)) return;
                CollectTextInRange(dLeftX, dRigtX, textHeight, dbKeyHeight, listText, listTextNumbers);

                DBText textNameKey = GetNearTextByName(textTitle, listText, "名称");
                if (textNameKey == null) return;


                List<DBText> listTextNames = new List<DBText>();
                if (!GetLeftRightRange(horizalLine, textNameKey, ref dLeftX, ref dRigtX, textWd)) return;
                CollectTextInRange(dLeftX, dRigtX, textHeight, dbKeyHeight, listText, listTextNames);

                DBText textContentKey = GetNearTextByName(textTitle, listText, "内容");
                if (textContentKey == null) return;


                List<DBText> listTextContents = new List<DBText>();
                if (!GetLeftRightRange(horizalLine, textContentKey, ref dLeftX, ref dRigtX, textWd)) return;
                CollectTextInRange(dLeftX, dRigtX, textHeight, dbKeyHeight, listText, listTextContents);

                List<double> listX = new List<double>(); List<double> listY = new List<double>();
                // Row bands are built as in Collect_DesignInfo, with a 0.8 height margin and an
                // adjustment from the vertical lines; number texts whose band cannot be fixed add
                // no row.
                foreach (var s in listTextNumbers)
                {
                    Point3d pntMinn = s.Bounds.Value.MinPoint;
                    Point3d pntMaxx = s.Bounds.Value.MaxPoint;
                    double widthh = pntMaxx.Y - pntMinn.Y;
                    double dTopp = pntMinn.Y - widthh * 0.8;
                    double dBootomm = pntMaxx.Y + widthh * 0.8;
                    if (!GetUpDownRange(vecticalLine, s, ref dBootomm, ref dTopp, textWd))
                    {
                        continue;
                    }

                    // Indexes continue from whatever the collection already holds.
                    listDesignInfo.Add(new CCoutInfo()
                    {
                        index = listDesignInfo.Count +1,
                        name = Collect_CellInfo(dTopp, dBootomm, listTextNames),
                        content = Collect_CellInfo(dTopp, dBootomm, listTextContents)
                    });
                    listX.Add(s.Position.X);
                    listY.Add(s.Position.Y);
                }

                listX.Sort(); listY.Sort();
                if (listX.Count > 0 && listY.Count > 0)
                {
                    Point3d ptTableCenter = new Point3d((listX.First() + listX.Last()) * 0.5, (listY.First() + listY.Last()) * 0.5, 0);
                    Point3d ptTableLeftDown = new Point3d(listX.First(), listY.First(), 0);
                    Point3d ptTableRightUp = new Point3d(listX.Last(), listY.Last(), 0);
                    foreach (var s in listDesignInfo)
                    {
                        s.ptLeftDown = ptTableLeftDown.Trans2XYZPoint();
                        s.ptRightUp = ptTableRightUp.Trans2XYZPoint();
                    }
                }
            }
        }

        /// <summary>
        /// Route that uses no grid lines: the title is sought among sTextTitle texts, headers and
        /// cells among sTextPos texts, and each column's cells come from GetInteractText on its
        /// header with a range of 0.
        /// </summary>
        public static void Collect_DesignInfoold(string sTextTitle, string sTextPos, string sTextKey, ref System.Collections.ObjectModel.ObservableCollection<CCoutInfo> listDesignInfo)
        {
            //优化方式：根据标题栏定位，寻找【序号】【名称】【内容】三行文字
            List<DBText> listTextTitle = GetTextCommonByWindow(sTextTitle, LayoutManager.Current.CurrentLayout);
            List<DBText> listText = GetTextCommonByWindow(sTextPos, LayoutManager.Current.CurrentLayout);
            DBText textTitle = listTextTitle.Find(s => s.TextString.Equals(sTextKey));
            if (textTitle == null) return;

            DBText textNumber = GetNearTextByName(textTitle, listText, "序号");
            if (textNumber == null) return;

            //1.收集序号
            double dLeftXRang = 0;
            // With no number cells nothing is added; a missing 名称 or 内容 header also returns before
            // any row is built.
            List<DBText> listTextsNumber = GetInteractText(textNumber, listText, dLeftXRang);
            if (listTextsNumber.Count == 0) return;

            DBText textName = GetNearTextByName(textTitle, listText, "名称");
            if (textName == null) return;

            DBText textContent = GetNearTextByName(textTitle, listText, "内容");
            if (textContent == null) return;

            List<DBText> listTextNames = GetInteractText(textName, listText, dLeftXRang);
            List<DBText> listTextContents = GetInteractText(textContent, listText, dLeftXRang);

            List<double> listX = new List<double>(); List<double> listY = new List<double>();
            foreach (var s in listTextsNumber)
            {
                Point3d pntMin = s.Bounds.Value.MinPoint;
                Point3d pntMax = s.Bounds.Value.MaxPoint;
                double width = pntMax.Y - pntMin.Y;
                // The band here is the text's Y extent widened by only 0.2 of its height on each
                // side, with no adjustment from lines. Example: bounds 100 to 103.5 give 99.3 to
                // 104.2.
                double dTop = pntMin.Y - width * 0.2;
                double dBootom = pntMax.Y + width * 0.2;
                string strName = Collect_CellInfo(dTop, dBootom, listTextNames);
                Point3d leftPt = new Point3d();
                // The content lookup also fills leftPt, which starts at the origin. That point
                // joins the number position in the corner lists, so the table corners cover both
                // the number and content columns.
                string strContent = Collect_CellInfo(dTop, dBootom, listTextContents, ref leftPt);
                listDesignInfo.Add(new CCoutInfo()
                {
                    index = listDesignInfo.Count + 1,
                    name = strName,
                    content = strContent
                });
                listX.Add(s.Position.X);listX.Add(leftPt.X);
                listY.Add(s.Position.Y);listY.Add(leftPt.Y);
            }
            listX.Sort(); listY.Sort();
            if (listX.Count > 0 && listY.Count > 0)
            {
                Point3d ptTableCenter = new Point3d((listX.First() + listX.Last()) * 0.5, (listY.First() + listY.Last()) * 0.5, 0);
                Point3d ptTableLeftDown = new Point3d(listX.First(), listY.First(), 0);
                Point3d ptTableRightUp = new Point3d(listX.Last(), listY.Last(), 0);
                foreach (var s in listDesignInfo)
                {
                    s.ptLeftDown = ptTableLeftDown.Trans2XYZPoint();
                    s.ptRightUp = ptTableRightUp.Trans2XYZPoint();
                }
            }
        }

        
        /// <summary>
        /// 以文字对象为中心线分别向左向右移动dblLength距离
        /// </summary>
        /// <param name="textBase">文字对象</param>
        public static bool GetLeftRightRange(List<Line> listLines, DBText textBase, ref double dLeftX, ref double dRightX, double dblLength = 100)
        {
            // dLeftX and dRightX start at 1000 and -1000, and the distance trackers start at
            // 999999, so any real crossing replaces them. The caller's values are overwritten even
            // when false is returned.
            dLeftX = 1000; dRightX = -1000;
            double dblMin = 999999, dblMax = 999999;
            Point3d ptCenter = textBase.Position;
            // The probe runs dblLength to each side along X from the text's insertion point, not
            // from the centre of its bounds.
            Point3d leftPt = ptCenter - Vector3d.XAxis * dblLength;
            Point3d rightPt = ptCenter + Vector3d.XAxis * dblLength;
            XDBBoundLine lineBase = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(leftPt, rightPt);
            foreach (var s in listLines)
            {
                XDBBoundLine line = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(s.StartPoint, s.EndPoint);
                XDBXYZ pt = new XDBXYZ();
                // A crossing with X strictly less than the centre counts as left, and any other
                // crossing, including one exactly at the centre, counts as right. On each side
                // only the nearest crossing is kept. Example: centre X=50 and dblLength=100 with
                // vertical lines at X=20, 40 and 70 gives dLeftX=40 and dRightX=70.
                bool b = CGeo.linelineInterPoint(line, lineBase, pt);
                if (b)
                {
                    if (pt.x < ptCenter.X)
                    {
                        if (Math.Abs(pt.x - ptCenter.X) < dblMin)
                        {
                            dLeftX = pt.x; dblMin = Math.Abs(pt.x - ptCenter.X);
                        }
                    }
                    else
                    {
                        if (Math.Abs(pt.x - ptCenter.X) < dblMax)
                        {
                            dRightX = pt.x; dblMax = Math.Abs(pt.x - ptCenter.X);
                        }
                    }
                }
            }
            // True only when both sides found a crossing and the right limit lies past the left
            // one.
            if (dblMin < 999999 && dblMax < 999999 && dRightX > dLeftX)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same nearest-crossing search as GetLeftRightRange, but it takes XDBBoundLine boundaries
        /// directly and a bare centre point, so no per-line conversion is needed.
        /// </summary>
        public static bool GetLeftRightRange_MyDbText(
          List<XDBBoundLine> listLines, Point3d ptTextPosition, ref double dLeftX, ref double dRightX, double dblLength = 100)
        {
            dLeftX = 1000; dRightX = -1000;
            double dblMin = 999999, dblMax = 999999;
            Point3d ptCenter = ptTextPosition;
            Point3d leftPt = ptCenter - Vector3d.XAxis * dblLength;
            Point3d rightPt = ptCenter + Vector3d.XAxis * dblLength;
            XDBBoundLine lineBase = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(leftPt, rightPt);
            foreach (var s in listLines)
            {
                XDBXYZ pt = new XDBXYZ();
                bool b = CGeo.linelineInterPoint(s, lineBase, pt);
                if (b)
                {
                    if (pt.x < ptCenter.X)
                    {
                        if (Math.Abs(pt.x - ptCenter.X) < dblMin)
                        {
                            dLeftX = pt.x; dblMin = Math.Abs(pt.x - ptCenter.X);
                        }
                    }
                    else
                    {
                        if (Math.Abs(pt.x - ptCenter.X) < dblMax)
                        {
                            dRightX = pt.x; dblMax = Math.Abs(pt.x - ptCenter.X);
                        }
                    }
                }
            }
            if (dblMin < 999999 && dblMax < 999999 && dRightX > dLeftX)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same search, centred on the MText's Location, which is its insertion point rather than
        /// the centre of its text box.
        /// </summary>
        public static bool GetMText3LeftRightRange(List<XDBBoundLine> listLines, MText textBase, ref double dLeftX, ref double dRightX, double dblLength = 100)
        {
            dLeftX = 1000; dRightX = -1000;
            double dblMin = 999999, dblMax = 999999;
            Point3d ptCenter = textBase.Location;
            Point3d leftPt = ptCenter - Vector3d.XAxis * dblLength;
            Point3d rightPt = ptCenter + Vector3d.XAxis * dblLength;
            XDBBoundLine lineBase = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(leftPt, rightPt);
            foreach (var s in listLines)
            {
                XDBXYZ pt = new XDBXYZ();
                bool b = CGeo.linelineInterPoint(s, lineBase, pt);
                if (b)
                {
                    if (pt.x < ptCenter.X)
                    {
                        if (Math.Abs(pt.x - ptCenter.X) < dblMin)
                        {
                            dLeftX = pt.x; dblMin = Math.Abs(pt.x - ptCenter.X);
                        }
                    }
                    else
                    {
                        if (Math.Abs(pt.x - ptCenter.X) < dblMax)
                        {
                            dRightX = pt.x; dblMax = Math.Abs(pt.x - ptCenter.X);
                        }
                    }
                }
            }
            if (dblMin < 999999 && dblMax < 999999 && dRightX > dLeftX)
            {
                return true;
            }
            return false;
        }

    }
}
