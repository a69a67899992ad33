/*
 * Collects lightweight and old-style polylines and paper-space viewports through selection
 * filters, either across the whole drawing or inside the static window that CommonDeal_Blocks.cs
 * defines. It maps model-space points into paper space from a viewport's view parameters and
 * computes arc midpoints. Table cells are read from text, either by a Y band or by a nearest-text
 * search below a header. The band collectors that return one string remove the matched text from
 * the caller's list, so repeated calls over successive rows return each text only once. The header
 * searches return null and print a message when nothing qualifies.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeldaVel
{
    partial class CommonDeal
    {
        /// <summary>
        /// Builds one of three filters: LWPOLYLINE on the layer; the same plus a layout name; or,
        /// when a linetype is given, LWPOLYLINE on the layer AND (that linetype OR ByLayer), with
        /// the layout name appended at top level, where entries are implicitly joined by AND. It
        /// then selects in the window or in the whole drawing. Polylines on frozen or off layers
        /// are dropped. Null layout or linetype arguments throw on .Length, so empty strings must
        /// be passed to skip those filters.
        /// </summary>
        public static List<Polyline> GetPlines(bool blnByWindow, string sPLineLayer, string sLayoutName = "", string sPLineLinetype = "")
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // 设置过滤条件
            // LWPLINE
            // 8：图层名

            // 设置过滤条件
            TypedValue[] acTypValAr = new TypedValue[]
                 { 
                    new TypedValue ((int)DxfCode.Start,  "LWPOLYLINE"), 
                    new TypedValue ((int)DxfCode.LayerName,sPLineLayer)
                 };
            // 在空间中 410 图层名
            if (sLayoutName.Length > 0)
            {
                acTypValAr = new TypedValue[]
                 {
                    new TypedValue ((int)DxfCode.Start,  "LWPOLYLINE"),
                    new TypedValue ((int)DxfCode.LayerName,sPLineLayer),
                    // 布局过滤
                    new TypedValue((int)DxfCode.LayoutName,sLayoutName)
                 };
            }
            // 有指定多段线的线型 6：线型名
            if (sPLineLinetype.Length > 0)
            {
                acTypValAr = new TypedValue[] {                         
                         new TypedValue((int) DxfCode.Operator, "<and"),
                         new TypedValue((int) DxfCode.Operator, "<and"),
                         new TypedValue ((int)DxfCode.Start,  "LWPOLYLINE"), 
                         new TypedValue ((int)DxfCode.LayerName, sPLineLayer),
                         new TypedValue( (int)DxfCode.Operator, "and>"),
                         new TypedValue( (int)DxfCode.Operator, "<or"),
                         new TypedValue( (int)DxfCode.LinetypeName, sPLineLinetype),
                         new TypedValue( (int)DxfCode.LinetypeName, "ByLayer"),
                         new TypedValue( (int)DxfCode.Operator, "or>"),
                         new TypedValue( (int)DxfCode.Operator, "and>")
             };
                if (sLayoutName.Length > 0)
                    acTypValAr = acTypValAr.Concat(new[] { new TypedValue((int)DxfCode.LayoutName, sLayoutName) }).ToArray();
            }

            SelectionFilter sf = new SelectionFilter(acTypValAr);

            PromptSelectionResult psr;

            if (blnByWindow)
            {
                // 框选一个窗口
                psr = ed.SelectWindow(m_pLeftDown, m_ptRightUp, sf);
            }
            else
            {
                psr = ed.SelectAll(sf);
            }

            List<Polyline> listPLine = new List<Polyline>();

            // 判断是否成功 
            if (psr.Status != PromptStatus.OK)
                return listPLine;

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // 已经冻结的图层
            List<string> listFronzenLayer = new List<string>();

            // The polylines are opened through ObjectId.GetObject while tr is the top transaction,
            // and the list is returned after it commits.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // 图层表
                var tableLayer = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);

                ObjectId[] objectIds = psr.Value.GetObjectIds();

                for (int i = 0; i < objectIds.Length; i++)
                {
                    Polyline item = (Polyline)objectIds[i].GetObject(OpenMode.ForRead);

                    // 图层被冻结
                    if (listFronzenLayer.Contains(item.Layer))
                        continue;

                    LayerTableRecord layerTableRecord = (LayerTableRecord)tr.GetObject(tableLayer[item.Layer], OpenMode.ForRead);

                    // 如果图层被冻结或关闭
                    if (layerTableRecord.IsFrozen || layerTableRecord.IsOff)
                    {
                        // Only frozen or off layers are cached, so later polylines on those layers
                        // are skipped without another layer-table lookup; visible layers are
                        // looked up for every polyline.
                        listFronzenLayer.Add(item.Layer);
                    }
                    else
                        listPLine.Add(item);

                }
                tr.Commit();
            }


            return listPLine;
        }


        /// <summary>
        /// POLYLINE selects old-style polylines, and the cast below keeps only those that are
        /// Polyline2d. When the layout name is empty, Take(2) drops the layout entry so the filter
        /// matches on type and layer only. The window or whole-drawing choice works as in
        /// GetPlines.
        /// </summary>
        public static List<Polyline2d> GetNomalPolyline(bool blnByWindow, string sPLineLayer, string sLayoutName = "", string sPLineLinetype = "")
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // 设置过滤条件
            // POLYLINE
            // 8：图层名
            TypedValue[] acTypValAr = new TypedValue[]
                 { 
                    new TypedValue ((int)DxfCode.Start,  "POLYLINE"), 
                    new TypedValue ((int)DxfCode.LayerName,sPLineLayer),
                    // 布局过滤
                    new TypedValue((int)DxfCode.LayoutName,sLayoutName)
                 };
            if (sLayoutName.Length == 0)
                acTypValAr = acTypValAr.Take(2).ToArray();

            SelectionFilter sf = new SelectionFilter(acTypValAr);

            PromptSelectionResult psr;

            if (blnByWindow)
            {
                // 框选一个窗口
                psr = ed.SelectWindow(m_pLeftDown, m_ptRightUp, sf);
            }
            else
            {
                psr = ed.SelectAll(sf);
            }

            List<Polyline2d> listPLine = new List<Polyline2d>();

            // 判断是否成功 
            if (psr.Status != PromptStatus.OK)
                return listPLine;

            ObjectId[] objectIds = psr.Value.GetObjectIds();

            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < objectIds.Length; i++)
                {
                    Polyline2d item = tr.GetObject(objectIds[i], OpenMode.ForRead) as Polyline2d;
                    if (item != null)
                        listPLine.Add(item);
                }
                tr.Commit();
            }

            return listPLine;
        }

        /// <summary>
        /// Window-selects viewports and returns a clone of the widest one. It returns null when the
        /// selection fails or any selected id is not a viewport. Negating CompareTo sorts by
        /// descending width; widths 100, 300 and 200 give the 300 one.
        /// </summary>
        public static Viewport GetViewPortOfBigArea(Database db)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // 设置过滤条件
            TypedValue[] acTypValAr = new TypedValue[]
                 {
                    new TypedValue ((int)DxfCode.Start,  "VIEWPORT"),
                 };
            SelectionFilter sf = new SelectionFilter(acTypValAr);
            PromptSelectionResult psr = ed.SelectWindow(m_pLeftDown, m_ptRightUp, sf);

            // 判断是否成功 
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objectIds = psr.Value.GetObjectIds();

                using (var tr = db.TransactionManager.StartTransaction())
                {
                    {
                        List<Viewport> list = new List<Viewport>();

                        for (int i = 0; i < objectIds.Length; i++)
                        {
                            var item = objectIds[i];

                            if (!item.ObjectClass.DxfName.ToUpper().Equals("VIEWPORT"))
                                return null;

                            var obj = tr.GetObject(item, OpenMode.ForRead) as Viewport;
                            list.Add((Viewport)obj.Clone());
                        }
                        tr.Commit();
                        list.Sort((x, y) => -x.Width.CompareTo(y.Width));

                        return list.First();
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Returns a clone of the first viewport in selection order, or null when the selection
        /// fails or the first id is not a viewport.
        /// </summary>
        public static Viewport GetViewPort(Database db)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // 设置过滤条件
            TypedValue[] acTypValAr = new TypedValue[]
                 {
                    new TypedValue ((int)DxfCode.Start,  "VIEWPORT"),
                 };
            SelectionFilter sf = new SelectionFilter(acTypValAr);
            PromptSelectionResult psr = ed.SelectWindow(m_pLeftDown, m_ptRightUp, sf);

            // 判断是否成功 
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] objectIds = psr.Value.GetObjectIds();

                // 选第一个视口
                foreach (var item in objectIds)
                {
                    if (!item.ObjectClass.DxfName.ToUpper().Equals("VIEWPORT"))
                        return null;

                    using (var tr = db.TransactionManager.StartTransaction())
                    {
                        var obj = tr.GetObject(item, OpenMode.ForRead) as Viewport;
                        tr.Commit();

                        return (Viewport)obj.Clone();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// 把输入点转为视口外的点
        /// </summary>
        public static Point3d TransToLayout_3d(Viewport pViewport, Point3d ptModelSpace)
        {
            // Builds a model-to-paper matrix. PlaneToWorld of the view direction, moved to the
            // view target and rotated by minus the twist, maps view coordinates to world, and its
            // inverse maps world to view. A shift from ViewCenter to CenterPoint, followed by
            // scaling by Height/ViewHeight about CenterPoint, maps view to paper. In plan view
            // with no twist and the target at the origin, ViewCenter (50,50), CenterPoint
            // (200,150), Height 100 and ViewHeight 200 map (70,50) to (220,150) and then to
            // (210,150).
            if (pViewport == null)
                return ptModelSpace;

            Viewport pVp = pViewport;

            Point3d ptCenter = pVp.CenterPoint;
            Vector3d VV = pVp.ViewDirection;
            Point2d pnt2d = pVp.ViewCenter;
            Point3d VT = pVp.ViewTarget;
            double fTwist = pVp.TwistAngle;
            double fheight = pVp.ViewHeight;
            double fwidth = (pVp.ViewHeight) * (pVp.Width / pVp.Height);

            Matrix3d mtxPNT2VC = Matrix3d.PlaneToWorld(VV);
            mtxPNT2VC = mtxPNT2VC.PreMultiplyBy(Matrix3d.Displacement(VT - Point3d.Origin));
            Matrix3d mtxWD2PNT = mtxPNT2VC.PreMultiplyBy(Matrix3d.Rotation(-fTwist, VV, VT));

            mtxPNT2VC = Matrix3d.Displacement(ptCenter - new Point3d(pnt2d.X, pnt2d.Y, 0.0));
            Matrix3d mtxVC2PS = mtxPNT2VC.PreMultiplyBy(Matrix3d.Scaling(pVp.Height / pVp.ViewHeight, ptCenter));
            Matrix3d mtxWD2VC = mtxWD2PNT.Inverse();
            Matrix3d mtxWD2PS = mtxWD2VC.PreMultiplyBy(mtxVC2PS);

            Point3d ptMovenRemoveNonZ = new Point3d(ptModelSpace.X, ptModelSpace.Y, ptModelSpace.Z);
            ptMovenRemoveNonZ = ptMovenRemoveNonZ.TransformBy(mtxWD2PS);
            // Z is dropped so the result lies on the paper-space plane.
            ptMovenRemoveNonZ = new Point3d(ptMovenRemoveNonZ.X, ptMovenRemoveNonZ.Y, 0);

            return ptMovenRemoveNonZ;
        }

        /// <summary>
        /// 把输入点转为视口外的点
        /// </summary>
        public static Point2d TransMovePointbyViewPort_2d(Viewport pViewport, Point2d ptModelSpace)
        {
            // Applies the same matrix chain as TransToLayout_3d to the 2D point lifted to Z = 0
            // and returns X and Y of the paper-space result. A null viewport returns the point
            // unchanged.
            if (pViewport == null)
                return ptModelSpace;

            Point3d ptCenter3d = pViewport.CenterPoint;
            Point2d ptCenter = new Point2d(ptCenter3d.X, ptCenter3d.Y);
            Point2d ptViewCenter = pViewport.ViewCenter;

            Vector2d vecMove = ptViewCenter - ptCenter;
            Point2d ptPosFinal = ptModelSpace - vecMove;

            Viewport pVp = pViewport;

            Point3d ptCenter3d2 = pVp.CenterPoint;
            Vector3d VV = pVp.ViewDirection;
            Point2d pnt2d = pVp.ViewCenter;
            Point3d VT = pVp.ViewTarget;
            double fTwist = pVp.TwistAngle;
            double fheight = pVp.ViewHeight;
            double fwidth = (pVp.ViewHeight) * (pVp.Width / pVp.Height);

            Matrix3d mtxPNT2VC = Matrix3d.PlaneToWorld(VV);
            mtxPNT2VC = mtxPNT2VC.PreMultiplyBy(Matrix3d.Displacement(VT - Point3d.Origin));
            Matrix3d mtxWD2PNT = mtxPNT2VC.PreMultiplyBy(Matrix3d.Rotation(-fTwist, VV, VT));

            mtxPNT2VC = Matrix3d.Displacement(ptCenter3d2 - new Point3d(pnt2d.X, pnt2d.Y, 0.0));
            Matrix3d mtxVC2PS = mtxPNT2VC.PreMultiplyBy(Matrix3d.Scaling(pVp.Height / pVp.ViewHeight, ptCenter3d2));
            Matrix3d mtxWD2VC = mtxWD2PNT.Inverse();
            Matrix3d mtxWD2PS = mtxWD2VC.PreMultiplyBy(mtxVC2PS);

            Point3d ptMovenRemoveNonZ = new Point3d(ptModelSpace.X, ptModelSpace.Y, 0);
            ptMovenRemoveNonZ = ptMovenRemoveNonZ.TransformBy(mtxWD2PS);

            return new Point2d(ptMovenRemoveNonZ.X, ptMovenRemoveNonZ.Y);
        }

        /// <summary>
        /// 计算中心点
        /// </summary>
        /// <param name="circArc"></param>
        /// <param name="arcStartPt"></param>
        /// <param name="arcEndPt"></param>
        /// <returns></returns>
        public static Point2d CalculatePolylineArcMidpoint(CircularArc2d circArc, Point2d arcStartPt, Point2d arcEndPt)
        {
            // 计算起点和终点的角度（相对于圆弧中心点）
            Vector2d startVec = arcStartPt - circArc.Center;
            // Both end angles are measured from the arc center. One angle is then raised by a full
            // turn so that the sweep runs in the arc's direction without crossing zero, and the
            // average of the two is the midpoint angle.
            Vector2d endVec = arcEndPt - circArc.Center;

            double startAngle = startVec.Angle;
            double endAngle = endVec.Angle;

            // 确保角度是按顺序排列的
            if (circArc.IsClockWise)
            {
                // Clockwise arcs need start above end. Start 10° and end 350° become 370° and
                // 350°, whose average of 360° wraps to 0°.
                if (startAngle < endAngle)
                {
                    startAngle += 2 * Math.PI;
                }
            }
            else
            {
                // Counter-clockwise arcs need end above start. Start 350° and end 10° become 350°
                // and 370°, whose average also wraps to 0°.
                if (endAngle < startAngle)
                {
                    endAngle += 2 * Math.PI;
                }
            }

            // 计算中点的角度
            double midAngle = (startAngle + endAngle) / 2.0;
            midAngle %= 2 * Math.PI;
            if (midAngle < 0) midAngle += 2 * Math.PI;

            // 计算中点的坐标
            double midX = circArc.Center.X + circArc.Radius * Math.Cos(midAngle);
            double midY = circArc.Center.Y + circArc.Radius * Math.Sin(midAngle);

            return new Point2d(midX, midY);
        }


        /// <summary>
        /// 查找满足边界条件的文字
        /// </summary>
        /// <param name="dMin"></param>
        /// <param name="dMax"></param>
        /// <param name="listText"></param>
        public static string Collect_CellInfo(double dMin, double dMax, List<DBText> listText)
        {
            // Takes the first text whose bounding-box mid Y lies strictly between dMin and dMax
            // and whose content is not the fixed skip word. It removes that text from the caller's
            // list and returns its string. Returns "" when nothing matches, leaving the list
            // unchanged.
            string str = "";

            int i = 0;

            foreach (var item in listText)
            {
                var ptStart = item.Bounds.Value.MinPoint;
                var ptEnd = item.Bounds.Value.MaxPoint;

                var ptMid = interactive.input.MathKit.GetMidPoint3d(ptStart, ptEnd);

                if (ptMid.Y > dMin && ptMid.Y < dMax)
                {
                    var content = item.TextString;
                    if (content != "其中")
                    {
                        // The method returns right after RemoveAt, so the foreach never advances
                        // over the changed list, which would otherwise throw.
                        listText.RemoveAt(i);
                        return item.TextString;
                    }
                }
                i++;
            }

            return str;
        }

        /// <summary>
        /// Joins every text touching the band, judged by mid Y, insertion Y, bottom Y or top Y,
        /// each followed by a space, in list order. Texts "A" and "B" give "A B ". The list is not
        /// modified, so the same text can appear for several bands.
        /// </summary>
        public static string GetMergeCellInfo(double dMin, double dMax, List<DBText> listText)
        {
            string str = "";

            int i = 0;

            foreach (var item in listText)
            {
                var ptStart = item.Bounds.Value.MinPoint;
                var ptEnd = item.Bounds.Value.MaxPoint;

                var ptMid = interactive.input.MathKit.GetMidPoint3d(ptStart, ptEnd);
                if (
                    (ptMid.Y > dMin && ptMid.Y < dMax)
                    || (item.Position.Y > dMin && item.Position.Y < dMax)
                    || (ptStart.Y > dMin && ptStart.Y < dMax)
                    || (ptEnd.Y > dMin && ptEnd.Y < dMax)
                    )
                {
                    var content = item.TextString;
                    str += content + " ";
                }
                i++;
            }

            return str;
        }
        /// <summary>
        /// 查找满足边界条件的文字
        /// </summary>
        /// <param name="dMin"></param>
        /// <param name="dMax"></param>
        /// <param name="listText"></param>
        public static string Collect_CellInfo_MText(double dMin, double dMax, List<MText> listText)
        {
            // Uses the MText insertion point Y, with no skip word. It removes the first match and
            // returns its raw Contents, so format codes stay in the string; ExtractValidInfo can
            // strip them.
            string str = "";

            int i = 0; ;

            foreach (var item in listText)
            {
                var ptMid = item.Location;
                if (ptMid.Y > dMin && ptMid.Y < dMax)
                {
                    var content = item.Contents;
                    listText.RemoveAt(i);
                    return content;
                }
                i++;
            }

            return str;
        }
        /// <summary>
        /// 查找满足边界条件的文字
        /// </summary>
        /// <param name="dMin"></param>
        /// <param name="dMax"></param>
        /// <param name="listText"></param>
        public static string Collect_CellInfo_CText(double dMin, double dMax, List<CTextInfo> listText)
        {
            // Gathers every item whose position Y lies in the band, orders them top to bottom and
            // concatenates them without separators. Items at Y 10 "ab" and Y 12 "cd" give "cdab".
            // All gathered items are then removed from the caller's list, matched by Handle.
            string str = "";

            int i = 0; ;
            List<CTextInfo> list = new List<CTextInfo>();

            foreach (var item in listText)
            {
                var ptMid = item.Position;
                if (ptMid.Y > dMin && ptMid.Y < dMax)
                {
                    list.Add(item);
                }
                i++;
            }

            //按照Y从大到小排序  文字整合 RSDK-7754【车辆段】-车辆段系统条件 工程项目编辑导致的表格识别异常
            list = list.OrderByDescending(info => info.Position.Y).ToList();
            foreach (var item in list)
            {
                var content = item.TextString;
                str += content;
            }

            var handleSet2 = new HashSet<Handle>(list.Select(t => t.Handle));
            listText.RemoveAll(t => handleSet2.Contains(t.Handle));

            return str;
        }

        /// <summary>
        /// 查找满足边界条件的文字
        /// </summary>
        /// <param name="dMin"></param>
        /// <param name="dMax"></param>
        /// <param name="listText"></param>
        public static string Collect_CellInfo_MyDbText(double dMin, double dMax, List<轨道交通.区间关联.MyDbText> listText)
        {
            // Same rule as the DBText version, but mid Y comes from the stored MinPoint and
            // MaxPoint instead of Bounds.
            string str = "";

            int i = 0;

            foreach (var item in listText)
            {
                var ptStart = item.MinPoint;
                var ptEnd = item.MaxPoint;

                var ptMid = interactive.input.MathKit.GetMidPoint3d(ptStart, ptEnd);

                if (ptMid.Y > dMin && ptMid.Y < dMax)
                {
                    var content = item.TextString;
                    if (content != "其中")
                    {
                        listText.RemoveAt(i);
                        return item.TextString;
                    }
                }
                i++;
            }
            return str;
        }


        /// <summary>
        /// 查找满足边界条件的文字
        /// </summary>
        /// <param name="dMin"></param>
        /// <param name="dMax"></param>
        /// <param name="listText"></param>
        public static string Collect_CellInfo(double dMin, double dMax, List<DBText> listText, ref Point3d ptPos)
        {
            // Like the first Collect_CellInfo but it leaves the list unchanged, has no skip word,
            // and writes the matched text's insertion point into ptPos. On no match, ptPos keeps
            // the caller's value.
            string str = "";

            foreach (var item in listText)
            {
                var ptStart = item.Bounds.Value.MinPoint;
                var ptEnd = item.Bounds.Value.MaxPoint;

                var ptMid = 0.5 * (ptEnd.Y + ptStart.Y);
                if (ptMid > dMin && ptMid < dMax)
                {
                    ptPos = item.Position;

                    return item.TextString;
                }
            }

            return str;
        }


        /// <summary>
        /// Among texts whose content, with spaces removed, contains sTextName (ordinal comparison,
        /// or any text for "*"), returns the one nearest the header's position. Texts whose
        /// position lies above the header's bounding-box bottom are not considered. An empty
        /// sTextName matches every text, because IndexOf of an empty string is 0. Returns null and
        /// prints a message when no candidate qualifies.
        /// </summary>
        public static DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, double dblDist = -1)
        {
            Point3d ptTile = textTile.Position;
            Point3d ptTileBotomLeft = textTile.Bounds.Value.MinPoint;
            Point3d ptTileUpRight = textTile.Bounds.Value.MaxPoint;

            int iIndex = 0;
            double dblDistMin = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                // 定位文字实体 有些文字实体 会带有空格
                var strn = listTextPos[i].TextString.Trim();
                strn = strn.Replace(" ", "");
                int strIndex = strn.IndexOf(sTextName, StringComparison.Ordinal);
                if (sTextName != "*" && strIndex == -1)
                    continue;

                // 文字在表头的上方，不计算
                // 实体将不只判断Position 判断 也判断左下（已修改判断条件 可按情况说明）
                if (listTextPos[i].Position.Y > ptTileBotomLeft.Y)
                    continue;
                var dist = listTextPos[i].Position.DistanceTo(ptTile);
                if (dist < dblDistMin)
                {
                    // 如果有 dblDist 则判断 dblDist的值
                    if (dblDist > 0_000)
                    {
                        // 文字实体在Y的负半轴则指定输出
                        if (ptTileBotomLeft.Y - listTextPos[i].Position.Y > dblDist)
                            continue;
                    }
                    dblDistMin = dist;
                    iIndex = i;
                }
            }
            if (dblDistMin > 999999)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage("无法查找定位到对应文字实体：" + "参照文字实体为" + textTile.TextString + "，关键字为" + sTextName + "。" + "\n");
                return null;
            }
            return listTextPos[iIndex];
        }

        /// <summary>
        /// Same search as GetNearTextByName on CTextInfo items, using their stored MinPoint as the
        /// header bottom and their Position for distances.
        /// </summary>
        public static CTextInfo GetNearTextByName_TransedText(CTextInfo textTile, List<CTextInfo> listTextPos, string sTextName, double dblDist = -1)
        {
            Point3d ptTile = textTile.Position;
            Point3d ptTileBotomLeft = textTile.MinPoint;
            Point3d ptTileUpRight = textTile.MaxPoint;

            int iIndex = 0;
            double dblDistMin = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                // 定位文字实体 有些文字实体 会带有空格
                var strn = listTextPos[i].TextString.Trim();
                strn = strn.Replace(" ", "");
                int strIndex = strn.IndexOf(sTextName, StringComparison.Ordinal);
                if (sTextName != "*" && strIndex == -1)
                    continue;

                // 文字在表头的上方，不计算
                // 实体将不只判断Position 判断 也判断左下（已修改判断条件 可按情况说明）
                if (listTextPos[i].Position.Y > ptTileBotomLeft.Y)
                    continue;
                var dist = listTextPos[i].Position.DistanceTo(ptTile);
                if (dist < dblDistMin)
                {
                    // 如果有 dblDist 则判断 dblDist的值
                    if (dblDist > 0_000)
                    {
                        // 文字实体在Y的负半轴则指定输出
                        if (ptTileBotomLeft.Y - listTextPos[i].Position.Y > dblDist)
                            continue;
                    }
                    dblDistMin = dist;
                    iIndex = i;
                }
            }
            if (dblDistMin > 999999)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage("无法查找定位到对应文字实体：" + "参照文字实体为" + textTile.TextString + "，关键字为" + sTextName + "。" + "\n");
                return null;
            }
            return listTextPos[iIndex];
        }

        public static double GetDistOfTwoText(DBText t1, DBText t2)
        {
            return t1.Position.DistanceTo(t2.Position);
        }

        public static double GetDistOfTwoText(CTextInfo t1, CTextInfo t2)
        {
            return t1.Position.DistanceTo(t2.Position);
        }

        /// <summary>
        /// Bounding-box width along X; Bounds.Value throws for a text without extents.
        /// </summary>
        public static double GetTextXLength(DBText item)
        {
            var ptStart = item.Bounds.Value.MinPoint;
            var ptEnd = item.Bounds.Value.MaxPoint;
            var dblength = ptEnd.X - ptStart.X;
            return dblength;
        }

        public static double GetTextXLength(CTextInfo item)
        {
            var ptStart = item.MinPoint;
            var ptEnd = item.MaxPoint;
            var dblength = ptEnd.X - ptStart.X;
            return dblength;
        }

        /// <summary>
        /// Bounding-box height along Y, with the same Bounds requirement as GetTextXLength.
        /// </summary>
        public static double GetTextYLength(DBText item)
        {
            var ptStart = item.Bounds.Value.MinPoint;
            var ptEnd = item.Bounds.Value.MaxPoint;
            var dblength = ptEnd.Y - ptStart.Y;
            return dblength;
        }

        /// <summary>
        /// 通过已知位置和文字名字去找文字
        /// </summary>
        /// <param name="textTilePosition"></param>
        /// <param name="listTextPos"></param>
        /// <param name="sTextName"></param>
        /// <returns></returns>
        public static DBText GetNearTextByPoint(Point3d textTilePosition, List<DBText> listTextPos, string sTextName, double dblDist = -1,
            bool blnJudgeXPos = false, double dXPos = -1, bool blnContains = true)
        {
            // Search starts from a bare point rather than a header text. With blnContains false,
            // the space-stripped content must equal sTextName exactly. Texts above the point are
            // excluded, while texts level with it are allowed. With blnJudgeXPos, texts left of
            // dXPos are skipped. The dblDist depth limit is measured from the point itself. The
            // failure message includes the point's coordinates.
            Point3d ptTile = textTilePosition;

            int iIndex = 0;
            double dblDistMin = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string tempTxt = listTextPos[i].TextString.Trim().Replace(" ", "");
                if (blnContains)
                {
                    int strIndex = tempTxt.IndexOf(sTextName, StringComparison.Ordinal);
                    if (sTextName != "*" && strIndex == -1)
                        continue;
                }
                else
                {
                    if (sTextName != "*" && tempTxt != sTextName)
                        continue;
                }

                // 文字在表头的上方，不计算
                if (listTextPos[i].Position.Y > ptTile.Y)
                    continue;
                if (blnJudgeXPos)
                {
                    if (listTextPos[i].Position.X < dXPos)
                        continue;
                }
                var dist = listTextPos[i].Position.DistanceTo(ptTile);
                if (dist < dblDistMin)
                {
                    // 如果有 dblDist 则判断 dblDist的值
                    if (dblDist > 0_000)
                    {
                        // 文字实体在Y的负半轴则指定输出
                        if (ptTile.Y - listTextPos[i].Position.Y > dblDist)
                            continue;
                    }

                    dblDistMin = dist;
                    iIndex = i;
                }
            }
            if (dblDistMin > 999999)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                doc.Editor.WriteMessage(string.Format("通过坐标【{0},{1}】，无法查找到表头文字【{2}】！\n", ptTile.X, ptTile.Y, sTextName));
                return null;
            }
            return listTextPos[iIndex];
        }


        /// <summary>
        /// 找最近的文字实体
        /// </summary>
        /// <param name="textTilePosition"></param>
        /// <param name="listTextPos"></param>
        /// <returns></returns>
        public static DBText GetNearTextByDist(Point3d textTilePosition, List<DBText> listTextPos)
        {
            // Nearest text by insertion point, with no content or direction filter. An empty list
            // leaves the minimum at its start value and returns null.
            int iIndex = 0;
            double dblDistMin = 999999999;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                var dist = listTextPos[i].Position.DistanceTo(textTilePosition);
                if (dist < dblDistMin)
                {
                    dblDistMin = dist;
                    iIndex = i;
                }
            }
            if (dblDistMin > 999999)
            {
                return null;
            }
            return listTextPos[iIndex];
        }
    }
}
