/*
 * Static view helpers for the active AutoCAD drawing: relative, window and extents zoom through
 * the COM application object, zooming to one or several entities while selecting them,
 * highlighting an entity, resetting the UCS to world, and a private view-table zoom. Both
 * ZoomObject overloads call CancelHighlight first and then refill the shared static
 * HighlightEntityList, so the list carries the last zoom target from one call to the next. The
 * ZoomObject methods catch every exception, so a failed zoom does nothing visible. Most methods go
 * through the current or MDI-active document and need an open drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using ReportManager;
using AcadApplication = Autodesk.AutoCAD.Interop.AcadApplication;

namespace ReportManager.Model.DataProcessing
{
    public static class ZoomDAL
    {
        /// <summary>
        /// Fetched once, when the class is first used, and shared by all the COM zoom calls. Only
        /// ZoomWindow checks it for null.
        /// </summary>
        static AcadApplication acadApplication = (AcadApplication)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication;


        #region 缩放
        /// <summary>
        /// 按相对比例缩放视图
        /// </summary>
        /// <param name="ed">编辑器类</param>
        /// <param name="scale">缩放比例</param>
        public static void ZoomScaled(this Editor ed, double scale)
        {
            // The ed parameter only makes this an Editor extension; the zoom itself runs through
            // COM. With the relative scale type, 2 doubles the current magnification and 0.5
            // halves it.
            acadApplication.ZoomScaled(scale, Autodesk.AutoCAD.Interop.Common.AcZoomScaleType.acZoomScaledRelative);

        }

        /// <summary>
        /// 按窗口缩放视图
        /// </summary>
        /// <param name="ed">编辑器类</param>
        /// <param name="pt1">窗口角点</param>
        /// <param name="pt2">窗口对角点</param>
        public static void ZoomWindow(this Editor ed, Point3d pt1, Point3d pt2)
        {
            // COM ZoomWindow takes plain double arrays in x, y, z order, so each Point3d is copied
            // into a three-element array.
            double[] point1 = new[] { pt1.X, pt1.Y, pt1.Z };
            double[] point2 = new[] { pt2.X, pt2.Y, pt2.Z };

            if (acadApplication != null)
            {
                acadApplication.ZoomWindow(point1, point2);
            }
        }


        /// <summary>
        /// 缩放到图形范围
        /// </summary>
        /// <param name="ed">编辑器类</param>
        public static void ZoomExtens(this Editor ed)
        {
            // Zooms to the drawing extents through COM; ed is not used beyond the extension
            // syntax.
            acadApplication.ZoomExtents();
        }

        /// <summary>
        /// 缩放到某个对象
        /// </summary>
        /// <param name="objectId">对象Id</param>
        public static void ZoomObject(ObjectId objectId)
        {
            try
            {
                // Unhighlights the previous target before this call replaces the shared list.
                CancelHighlight();
                var ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.CurrentDocument.Editor;
                var db = ed.Document.Database;
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    var ent = trans.GetObject(objectId, OpenMode.ForRead) as Entity;
                    if (ent == null)
                    {
                        // An id that opens as something other than an Entity makes the cast null.
                        // The method then returns without zooming or changing the selection.
                        return;
                    }
                    Extents3d ext3d = ent.GeometricExtents;

                    // Padding is four times the entity's size. For extents (0,0)-(10,10), ex = ey
                    // = 40, and the corners become (-40,40) and (50,-30). The window stays centred
                    // on (5,5) and spans 90 units in X but 70 in Y, because the Y offsets are
                    // applied in the opposite direction. A zero-size extent makes both corners
                    // coincide.
                    double ex = 4 * (ext3d.MaxPoint.X - ext3d.MinPoint.X);
                    double ey = 4 * (ext3d.MaxPoint.Y - ext3d.MinPoint.Y);

                    // 右上坐标
                    Point3d ptUR = new Point3d(ext3d.MaxPoint.X + ex, ext3d.MaxPoint.Y - ey, 0);

                    // 左下坐标
                    Point3d ptLL = new Point3d(ext3d.MinPoint.X - ex, ext3d.MinPoint.Y + ey, 0);

                    ed.ZoomWindow(ptLL, ptUR);

                    ObjectId[] obj = new[] { ent.ObjectId };
                    // Makes the entity the pick-first selection, which shows it as selected. It is
                    // also recorded in HighlightEntityList so the next CancelHighlight can
                    // unhighlight it.
                    ed.SetImpliedSelection(SelectionSet.FromObjectIds(obj));
                    HighlightEntityList = new List<Entity>();
                    HighlightEntityList.Add(ent);
                    trans.Commit();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Shared across calls: written by the ZoomObject overloads, read and cleared by
        /// CancelHighlight, with null meaning nothing is tracked. The stored entities come from
        /// transactions that have already ended, so CancelHighlight only reads their ObjectId and
        /// reopens each one.
        /// </summary>
        public static List<Entity> HighlightEntityList { get; set; }

        public static void CancelHighlight()
        {
            if (HighlightEntityList != null)
            {
                foreach (var item in HighlightEntityList)
                {
                    // Null or erased ids are skipped, so entities deleted since the zoom are
                    // ignored. Each remaining one is opened in its own transaction on its own
                    // database.
                    if (!item.ObjectId.IsErased 
                        && !item.ObjectId.IsNull)
                    {
                        using (var trans = item.ObjectId.Database.TransactionManager.StartTransaction())
                        {
                            var ent = trans.GetObject(item.ObjectId, OpenMode.ForRead) as Entity;
                            if (ent != null)
                                ent.Unhighlight();
                            trans.Commit();
                        }
                    }
                }
                // Set to null after the loop, so a second call in a row does nothing.
                HighlightEntityList = null;
            }
        }

        public static void ZoomObject(List<ObjectId> objectIdList)
        {
            try
            {
                CancelHighlight();
                var ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.CurrentDocument.Editor;
                var db = ed.Document.Database;
                using (var trans = db.TransactionManager.StartTransaction())
                {
                    // These lists collect the max and min corner of each usable entity; their
                    // overall max and min give one box around all of them.
                    List<Point3d> ptUR = new List<Point3d>();
                    List<Point3d> ptLL = new List<Point3d>();

                    // Stays false when the list is empty or every id is null or erased. In that
                    // case no zoom or selection happens, but HighlightEntityList has still been
                    // replaced by an empty list.
                    bool zoomSucceed = false;

                    HighlightEntityList = new List<Entity>();
                    foreach (ObjectId item in objectIdList)
                    {
                        if (!item.IsNull && !item.IsErased)
                        {
                            var ent = trans.GetObject(item, OpenMode.ForRead) as Entity;
                            HighlightEntityList.Add(ent);
                            Extents3d ext3d = ent.GeometricExtents;

                            // 右上坐标
                            ptUR.Add(ext3d.MaxPoint);

                            // 左下坐标
                            ptLL.Add(ext3d.MinPoint);
                            zoomSucceed = true;
                        }
                        else
                        {
                            continue;
                        }
                    }


                    if (zoomSucceed)
                    {


                        double pMaxX, pMaxY, pMinX, pMinY;


                        // Both branches compute the same bounding box, so one id and several ids
                        // lead to the same steps.
                        if (objectIdList.Count == 1)
                        {
                            pMaxX = ptUR.Max(x => x.X);
                            pMaxY = ptUR.Max(y => y.Y);
                            pMinX = ptLL.Min(x => x.X);
                            pMinY = ptLL.Min(y => y.Y);
                        }
                        else
                        {
                            pMaxX = ptUR.Max(x => x.X);
                            pMaxY = ptUR.Max(y => y.Y);
                            pMinX = ptLL.Min(x => x.X);
                            pMinY = ptLL.Min(y => y.Y);
                        }

                        // Applies the single-object padding to the combined box. For entities
                        // spanning (0,0)-(10,5) and (20,0)-(30,5), the box is (0,0)-(30,5), with
                        // ex = 120 and ey = 20. The corners become (-120,20) and (150,-15).
                        double ex = 4 * (pMaxX - pMinX);
                        double ey = 4 * (pMaxY - pMinY);

                        // 右上坐标
                        Point3d ptURmax = new Point3d(pMaxX + ex, pMaxY - ey, 0);

                        // 左下坐标
                        Point3d ptLLmin = new Point3d(pMinX - ex, pMinY + ey, 0);

                        ed.ZoomWindow(ptLLmin, ptURmax);

                        // Built from the tracked entities, so the selection matches what
                        // CancelHighlight will later unhighlight.
                        ObjectId[] objs = HighlightEntityList.Select(e => e.ObjectId).ToArray();
                        ed.SetImpliedSelection(SelectionSet.FromObjectIds(objs));
                    }
                    // Runs whether or not a zoom happened.
                    trans.Commit();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 高亮显示某个对象
        /// </summary>
        /// <param name="oid">对象Id</param>
        public static void UnZoomObjeict(this ObjectId oid)
        {
            // Highlights the entity and regenerates the display without zooming. The entity is not
            // added to HighlightEntityList, so CancelHighlight will not unhighlight it.
            var ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.CurrentDocument.Editor;
            var db = ed.Document.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ent = tr.GetObject(oid, OpenMode.ForRead) as Entity;
                if (ent == null)
                {
                    // Returns before highlighting when the id is not an Entity; the using block
                    // still disposes the transaction.
                    return;
                }

                ent.Highlight();

                ed.Regen();
                tr.Commit();
            }
        }

        /// <summary>
        /// 图元回归转换到世界坐标系统
        /// </summary>
        public static void SetUCS2WCS()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // The identity matrix makes the UCS equal to the world system, and Regen redraws so
            // the display reflects it.
            doc.Editor.CurrentUserCoordinateSystem = Matrix3d.Identity;
            doc.Editor.Regen();
        }

        /// <summary>
        /// 缩放到指定的区域内
        /// </summary>
        /// <param name="pMin">开始点</param>
        /// <param name="pMax">结束点</param>
        /// <param name="pCenter">中心点</param>
        /// <param name="dFactor">缩放系数</param>
        private static void Zoom(Point3d pMin, Point3d pMax, Point3d pCenter, double dFactor)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwg = doc.Database;

            // CVPORT gives the current viewport number. In paper space, 1 means the paper-space
            // viewport itself and anything else a floating model viewport.
            int nCurVport = Convert.ToInt32(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("CVPORT"));

            // The corners fall back to drawing extents only when both pMin and pMax equal the
            // origin. Model-space Extmin/Extmax are used in tiled mode or an active floating
            // viewport, and paper-space Pextmin/Pextmax when viewport 1 is current. If only one
            // corner is the origin, both are kept as given.
            if (dwg.TileMode == true)
            {
                if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
                {
                    pMin = dwg.Extmin;
                    pMax = dwg.Extmax;
                }
            }
            else
            {
                if (nCurVport == 1)
                {
                    if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
                    {
                        pMin = dwg.Pextmin;
                        pMax = dwg.Pextmax;
                    }
                }
                else
                {
                    if (pMin.Equals(new Point3d()) && pMax.Equals(new Point3d()))
                    {
                        pMin = dwg.Extmin;
                        pMax = dwg.Extmax;
                    }
                }
            }

            using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = dwg.TransactionManager.StartTransaction())
            {
                using (ViewTableRecord view = doc.Editor.GetCurrentView())
                {
                    Extents3d eExtents;

                    //将模型坐标变换为视口坐标
                    Matrix3d matWCS2DCS;
                    // The product maps display coordinates to world using the view direction,
                    // target and twist. Its inverse, taken below, moves world points into the
                    // display system that CenterPoint, Width and Height use.
                    matWCS2DCS = Matrix3d.PlaneToWorld(view.ViewDirection);
                    matWCS2DCS = Matrix3d.Displacement(view.Target - Point3d.Origin) * matWCS2DCS;
                    matWCS2DCS = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * matWCS2DCS;

                    //若指定了中心点，按中心点和指定的宽度，高度设置视口大小
                    if (pCenter.DistanceTo(Point3d.Origin) != 0)
                    {
                        pMin = new Point3d(pCenter.X - (view.Width / 2), pCenter.Y - (view.Height / 2), 0);
                        pMax = new Point3d((view.Width / 2) + pCenter.X, (view.Height / 2) + pCenter.Y, 0);
                    }
                    //计算图形范围，并存储到 eExtents
                    using (Line line = new Line(pMin, pMax))
                    {
                        eExtents = new Extents3d(line.Bounds.Value.MinPoint, line.Bounds.Value.MaxPoint);
                    }

                    double dViewRatio;
                    double width;
                    double height;
                    Point2d newCenter;
                    //计算视图比例
                    dViewRatio = (view.Width / view.Height);
                    // Inverted once here and reused for the extents and, when dFactor is 0, for
                    // the centre.
                    matWCS2DCS = matWCS2DCS.Inverse();
                    eExtents.TransformBy(matWCS2DCS);

                    //如果指定了中心点，重新计算一个合适的比例和视口尺寸，以便在缩放后能够显示出用户指定的中心点
                    if (pCenter.DistanceTo(Point3d.Origin) != 0)
                    {
                        // With a centre, the size stays that of the current view. The centre is
                        // moved into display coordinates only when dFactor is 0; otherwise it
                        // keeps its world values.
                        width = view.Width;
                        height = view.Height;

                        if (dFactor == 0)
                        {
                            pCenter = pCenter.TransformBy(matWCS2DCS);
                        }

                        newCenter = new Point2d(pCenter.X, pCenter.Y);
                    }
                    //如果没有指定中心点，按图形的实际尺寸调整图形，求出缩放之后的位置
                    else
                    {
                        // Without a centre, size and centre come from the transformed box. Display
                        // extents (0,0)-(40,10) give width 40, height 10 and centre (20,5).
                        width = eExtents.MaxPoint.X - eExtents.MinPoint.X;
                        height = eExtents.MaxPoint.Y - eExtents.MinPoint.Y;
                        newCenter = new Point2d(((eExtents.MaxPoint.X + eExtents.MinPoint.X) * 0.5), ((eExtents.MaxPoint.Y + eExtents.MinPoint.Y) * 0.5));
                    }

                    //判断宽度和高度最合适的值，保证图形可以显示在绘图区中
                    if (width > (height * dViewRatio)) height = width / dViewRatio;

                    //设置视口大小
                    if (dFactor != 0)
                    {
                        // Size changes only for a non-zero dFactor. A factor of 1 fits the box
                        // exactly and 2 shows twice its extent in each direction; with 0, only the
                        // centre moves.
                        view.Height = height * dFactor;
                        view.Width = width * dFactor;
                    }
                    // The centre is in display coordinates. The edited record changes nothing on
                    // screen until SetCurrentView is called with it.
                    view.CenterPoint = newCenter;

                    //设置指定的视口为当前视口
                    doc.Editor.SetCurrentView(view);
                }
                trans.Commit();
            }
        }
        #endregion


    }
}
