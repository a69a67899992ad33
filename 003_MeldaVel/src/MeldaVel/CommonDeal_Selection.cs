/*
 * Gathers plot-window input and entities from the active AutoCAD document. GetEntityByWindow and
 * GetPlotWindow ask the user for a point and an opposite corner and sort them into lower-left and
 * upper-right corners. GetEntityByWindow and setPlotWindowToPrint pass a plot window and a fixed
 * scale to OutputBdbManager.SetPlotInfo, first mapping the corners through a view matrix when the
 * model-space view is twisted or its target is away from the origin. GetEntityByWindow also stores
 * its corners in the static fields m_pLeftDown and m_ptRightUp, which the window-based getters
 * read, so it has to run before them. The other getters build a DXF selection filter on entity
 * type, layer and sometimes layout, run SelectAll or SelectWindow, and cast the matches into typed
 * lists.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using MeldaVel.interactive.input;


namespace MeldaVel
{
    partial class CommonDeal
    {
        /// <summary>
        /// Returns false if the user cancels either prompt, leaving m_pLeftDown, m_ptRightUp and
        /// the plot settings unchanged; returns true once both corners are stored and SetPlotInfo
        /// has been called.
        /// </summary>
        public static bool GetEntityByWindow() 
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            // The flag is reset first so that a transform enabled by an earlier call does not
            // carry over when the current layout or view no longer needs it.
            TransModelSpacePoint.IsNeedTrans = false;
            Autodesk.AutoCAD.EditorInput.PromptPointOptions options1 = new Autodesk.AutoCAD.EditorInput.PromptPointOptions("\n 请选择一个点 ");
            Autodesk.AutoCAD.EditorInput.PromptPointResult dlcResult = ed.GetPoint(options1);
            if (dlcResult.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                return false;
            
            Autodesk.AutoCAD.Geometry.Point3d pt1 = dlcResult.Value;

            // Giving pt1 as the base point makes the editor draw a rubber-band rectangle from the
            // first pick, so the two points are opposite corners of one rectangle.
            Autodesk.AutoCAD.EditorInput.PromptCornerOptions options2 = new Autodesk.AutoCAD.EditorInput.PromptCornerOptions("\n 请选择对角点 ", pt1);
            Autodesk.AutoCAD.EditorInput.PromptPointResult plcResult = ed.GetCorner(options2);
            if (plcResult.Status != PromptStatus.OK)
                return false;
            Autodesk.AutoCAD.Geometry.Point3d pt2 = plcResult.Value;

           

            Autodesk.AutoCAD.Geometry.Scale3d sc;
            // String.Contains is a case-sensitive substring test on the current layout name; in
            // any layout whose name lacks "Model" the transform stays off and the picked
            // coordinates are used as they are.
            if (Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout.Contains("Model"))
            {
                ViewTableRecord vtr = ed.GetCurrentView();
                var dcsToWcs = WCS2DCS(vtr);
                // The transform is switched on only when the view is twisted by more than 0.001 or
                // its target lies more than 0.1 drawing units from the origin; both tests read the
                // same ViewTableRecord from GetCurrentView.
                if (vtr.ViewTwist > 0.001 || vtr.Target.DistanceTo(Point3d.Origin) > 0.1)
                {
                    TransModelSpacePoint.IsNeedTrans = true;
                    // The matrix returned by WCS2DCS is kept in static state on
                    // TransModelSpacePoint, so code that reads it later sees the matrix from the
                    // most recent call that switched the transform on.
                    TransModelSpacePoint.mtModel = dcsToWcs;
                }
            }

            // The same uniform scale of 0.5 is passed to SetPlotInfo in both branches below and in
            // setPlotWindowToPrint.
            sc = new Scale3d(0.5);

            // Sorts the two picks into lower-left and upper-right corners whatever the drag
            // direction, and drops Z. For example, picks (100, 20) and (40, 80) give (40, 20) and
            // (100, 80). These stored corners stay untransformed even when the plot window below
            // is transformed, so the window-based getters select with the picked coordinates.
            m_pLeftDown = new Point3d(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), 0.0);
            m_ptRightUp = new Point3d(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y), 0.0);
            if (TransModelSpacePoint.IsNeedTrans)
            {
                // A transform with a twist can rotate the rectangle, so after mapping both picks
                // the corners are sorted again with min and max rather than keeping the earlier
                // order.
                pt1 = pt1.TransformBy(TransModelSpacePoint.mtModel);
                pt2 = pt2.TransformBy(TransModelSpacePoint.mtModel);
                var p1 = new Point3d(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), 0.0);
                var p2 = new Point3d(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y), 0.0);
                OutputBdbManager.SetPlotInfo(p1, p2, sc);
            }
            else
                OutputBdbManager.SetPlotInfo(m_pLeftDown, m_ptRightUp, sc);
            return true;
        }

        /// <summary>
        /// Repeats the view check of GetEntityByWindow but takes its corners from a stored
        /// CPlotWindow instead of prompting, and leaves m_pLeftDown and m_ptRightUp untouched. It
        /// returns true on every path.
        /// </summary>
        public static bool setPlotWindowToPrint(CPlotWindow plw)
        {
            TransModelSpacePoint.IsNeedTrans = false;
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;

            Autodesk.AutoCAD.Geometry.Scale3d sc;
            if (Autodesk.AutoCAD.DatabaseServices.LayoutManager.Current.CurrentLayout.Contains("Model"))
            {
                ViewTableRecord vtr = ed.GetCurrentView();
                var dcsToWcs = WCS2DCS(vtr);
                if (vtr.ViewTwist > 0.001 || vtr.Target.DistanceTo(Point3d.Origin) > 0.1)
                {
                    TransModelSpacePoint.IsNeedTrans = true;
                    TransModelSpacePoint.mtModel = dcsToWcs;
                }
            }

            sc = new Scale3d(0.5);
            // When the transform is on, only the two stored corners are mapped, then sorted again
            // because a rotation may swap which one is lower-left; otherwise the stored corners go
            // through MathKit.Trans2Point3d and on to SetPlotInfo unchanged.
            if (TransModelSpacePoint.IsNeedTrans)
            {
                // Z is set to zero before transforming, so the matrix acts on points in the XY
                // plane.
                Point3d p1 = new Point3d(plw.m_plotLeftDown.X, plw.m_plotLeftDown.Y, 0);
                Point3d p2 = new Point3d(plw.m_plotRightUp.X, plw.m_plotRightUp.Y, 0);

                p1 = p1.TransformBy(TransModelSpacePoint.mtModel);
                p2 = p2.TransformBy(TransModelSpacePoint.mtModel);
                Point3d pa = new Point3d(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y), 0.0);
                Point3d pb = new Point3d(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y), 0.0);
                OutputBdbManager.SetPlotInfo(pa, pb, sc);
            }
            else
                OutputBdbManager.SetPlotInfo(MathKit.Trans2Point3d(plw.m_plotLeftDown), MathKit.Trans2Point3d(plw.m_plotRightUp), sc);
            return true;
        }
        /// <summary>
        /// Fills plw with the sorted corners of a rectangle the user picks, without touching the
        /// plot settings or the shared window fields, so the result can later be passed to
        /// setPlotWindowToPrint. If either prompt is cancelled it returns false and leaves plw as
        /// it was.
        /// </summary>
        public static bool GetPlotWindow(ref CPlotWindow plw)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.EditorInput.Editor ed = doc.Editor;
            // This method only clears the flag and never sets it, so after it runs no view
            // transform is pending until GetEntityByWindow or setPlotWindowToPrint checks the view
            // again.
            TransModelSpacePoint.IsNeedTrans = false;
            Autodesk.AutoCAD.EditorInput.PromptPointOptions options1 = new Autodesk.AutoCAD.EditorInput.PromptPointOptions("\n 请选择一个点 ");
            Autodesk.AutoCAD.EditorInput.PromptPointResult dlcResult = ed.GetPoint(options1);
            if (dlcResult.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                return false;
            Autodesk.AutoCAD.Geometry.Point3d pt1 = dlcResult.Value;

            Autodesk.AutoCAD.EditorInput.PromptCornerOptions options2 = new Autodesk.AutoCAD.EditorInput.PromptCornerOptions("\n 请选择对角点 ", pt1);
            Autodesk.AutoCAD.EditorInput.PromptPointResult plcResult = ed.GetCorner(options2);
            if (plcResult.Status != PromptStatus.OK)
                return false;
            Autodesk.AutoCAD.Geometry.Point3d pt2 = plcResult.Value;
            // Taking min and max on each axis gives the same stored window whichever corner the
            // user picks first.
            plw.m_plotLeftDown = new XYZPoint(Math.Min(pt1.X, pt2.X), Math.Min(pt1.Y, pt2.Y), 0.0);
            plw.m_plotRightUp = new XYZPoint(Math.Max(pt1.X, pt2.X), Math.Max(pt1.Y, pt2.Y), 0.0);
            return true;

        }

        /// <summary>
        /// 设置出图窗口，和比例
        /// </summary>
        public static bool SetPlotInfoOfModelSpace()
        {
            return true;
        }



        public static string GetStringFromat(string ss, string sFormat1 = "f1")
        {

            CultureInfo culture = new CultureInfo("en-US");
            try
            {
                double cc = Convert.ToDouble(ss);
                string bb = cc.ToString(sFormat1, culture);
                return bb;
            }
            catch (Exception )
            {
                 
            }
            return "";
          

        }

        /// <summary>
        /// 获取图纸上的要素
        /// </summary>
        public static List<DBText> GetTextCommon(string sTextLayer, string sLayoutName = "") {
            // Selects single-line TEXT entities on the given layer across the whole drawing with
            // SelectAll; a layout condition is added only when sLayoutName is non-empty, so an
            // empty name leaves the layout unrestricted.
            List<DBText> xlst = new List<DBText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[2] 
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "TEXT"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sTextLayer) 
            };
            // The three-item array keeps the type and layer conditions and adds the layout, and
            // all conditions in the filter must match together.
            if (sLayoutName.Length > 0)
            {
                acTypValAr = new TypedValue[3]
                {
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "TEXT"),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sTextLayer),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayoutName, sLayoutName)
                };
            }
             
            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            // SelectAll does not prompt; when the status is not OK, for example because nothing
            // matches, the method returns an empty list rather than null.
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectAll(selectionFilter);


            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                for (int i = 0; i < objIdsArray.Length; i++)
                {

                    // Each id is opened for read with ObjectId.GetObject, and the TEXT condition
                    // in the filter is what lets the cast to DBText succeed.
                    var pDBObj = objIdsArray[i].GetObject(OpenMode.ForRead);
                    if (pDBObj == null) continue;
                    DBText mtext = (DBText)pDBObj;
                    if (mtext == null)
                    {
                        continue;
                    }
                    // Only text that reports Bounds is kept, so text with no computable extents is
                    // left out of the result.
                    if (mtext.Bounds != null)
                    {
                        xlst.Add(mtext);
                    }
                }
            }
            return xlst;
        }


        /// <summary>
        /// Uses the same filter pattern as GetTextCommon with the ACAD_TABLE type, so the matches
        /// are Table objects; they are opened for read inside one transaction that is committed
        /// after the loop.
        /// </summary>
        public static List<Table> GetDBTable(string sTextLayer, string sLayoutName = "")
        {
            List<Table> xlst = new List<Table>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] acTypValAr = new TypedValue[2] 
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "ACAD_TABLE"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sTextLayer) 
            };
            if (sLayoutName.Length > 0)
            {
                acTypValAr = new TypedValue[3]
                {
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "ACAD_TABLE"),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sTextLayer),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayoutName, sLayoutName)
                };
            }

            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectAll(selectionFilter);


            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {

                    ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                    for (int i = 0; i < objIdsArray.Length; i++)
                    {

                        Table mtext = (Table)acTrans.GetObject(objIdsArray[i], OpenMode.ForRead);
                        if (mtext == null)
                        {
                            continue;
                        }
                        xlst.Add(mtext);

                    }
                    acTrans.Commit();
                }
            }
            return xlst;
        }

        /// <summary>
        /// 获取范围内的图纸上的要素
        /// </summary>
        public static List<DBText> GetTextCommonByWindow(string sTextTitle, string sLayoutName = "") {
            // Window version of GetTextCommon: SelectWindow over m_pLeftDown and m_ptRightUp
            // returns only text lying fully inside the rectangle last stored by GetEntityByWindow.
            // The parameter sTextTitle is used as the layer name in the filter.
            List<DBText> xlst = new List<DBText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[2] 
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "TEXT"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sTextTitle) 
            };
            if (sLayoutName.Length > 0)
            {
                acTypValAr = new TypedValue[3]
                {
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "TEXT"),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sTextTitle),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayoutName, sLayoutName)
                };
            }

            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectWindow(m_pLeftDown, m_ptRightUp, selectionFilter);


            // A status other than OK, including when no matching text lies inside the window,
            // gives an empty list.
            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                for (int i = 0; i < objIdsArray.Length; i++)
                {

                    var pDBObj = objIdsArray[i].GetObject(OpenMode.ForRead);
                    if (pDBObj == null) continue;
                    DBText mtext = (DBText)pDBObj;
                    if (mtext == null)
                    {
                        continue;
                    }
                    // Same Bounds rule as GetTextCommon: text without extents is not added.
                    if (mtext.Bounds != null)
                    {
                        xlst.Add(mtext);
                    }
                
                }
            }
            return xlst;
        }

        /// <summary>
        /// Returns LINE entities on sLayerName that lie fully inside the stored window from
        /// m_pLeftDown and m_ptRightUp; unlike GetLineCommon, it does not look at whether their
        /// layers are off or frozen.
        /// </summary>
        public static List<Line> GetLineCommonByWindow(string sLayerName, string sLayoutName = "")
        {
            List<Line> xlst = new List<Line>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[2] 
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LINE"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sLayerName) 
            };
            if (sLayoutName.Length > 0)
            {
                acTypValAr = new TypedValue[3]
                {
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LINE"),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sLayerName),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayoutName, sLayoutName)
                };
            }

            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectWindow(m_pLeftDown, m_ptRightUp, selectionFilter);


            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                for (int i = 0; i < objIdsArray.Length; i++)
                {

                    var pDBObj = objIdsArray[i].GetObject(OpenMode.ForRead);
                    if (pDBObj == null) continue;
                    Line mline = (Line)pDBObj;
                    xlst.Add(mline);
                }
            }
            return xlst;
        }

        /// <summary>
        /// Reports whether any entity of any type sits on sLayerName anywhere in the drawing, since
        /// the filter holds only a layer condition; a status other than OK gives false.
        /// </summary>
        public static bool isHaveEntity(string sLayerName)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[1] 
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sLayerName) 
            };
            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectAll(selectionFilter);
            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                if(objIdsArray.Length != 0)
                {
                    return true;
                }
            }
            return false;

        }

        // 获取整个图纸中该图层上的直线，并过滤掉所在图层关闭或冻结的直线
        public static List<Line> GetLineCommon(string sLayerName, string sLayoutName = "")
        {
            List<Line> xlst = new List<Line>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // Holds layer names already found to be off or frozen, so later lines on those layers
            // are skipped without another layer-table lookup; visible layers are not cached and
            // are looked up again for each line.
            var lstLayerOffOn = new List<string>();
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[2] 
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LINE"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sLayerName) 
            };
            if (sLayoutName.Length > 0)
            {
                acTypValAr = new TypedValue[3]
                {
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LINE"),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sLayerName),
                    new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayoutName, sLayoutName)
                };
            }

            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectAll(selectionFilter);


            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // The layer table is opened once per call, and each line's layer record is
                    // fetched from it by name. The layer condition in a selection filter can match
                    // more than one layer, so visibility is checked line by line.
                    LayerTable acLyrTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead);
                    ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                    for (int i = 0; i < objIdsArray.Length; i++)
                    {

                        var pDBObj = objIdsArray[i].GetObject(OpenMode.ForRead);
                        if (pDBObj == null) continue;
                        Line mline = (Line)pDBObj;

                        if (lstLayerOffOn.Contains(mline.Layer))
                        {
                            continue;
                        }

                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = (LayerTableRecord)acTrans.GetObject(acLyrTbl[mline.Layer], OpenMode.ForRead);

                        // Either state alone excludes the line. For example, if layers A (on) and
                        // B (frozen) both match, lines on A are kept, and the first line found on
                        // B adds B to the skip list so later B lines are dropped at the check
                        // above.
                        if (acLyrTblRec.IsFrozen || acLyrTblRec.IsOff)
                        {
                            lstLayerOffOn.Add(mline.Layer);
                            continue;
                        }

                        xlst.Add(mline);

                    }
                    acTrans.Commit();
                }
            }
            return xlst;
        }

        /// <summary>
        /// sText is used as the layer name, not as text content: the method selects TEXT on that
        /// layer inside the stored window and keeps only entries whose string contains a plus sign.
        /// </summary>
        public static List<DBText> GetTextHaveAddSymbol(string sText)
        {
            List<DBText> xlst = new List<DBText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] acTypValAr = new TypedValue[2] 
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "TEXT"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sText) 
            };

            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectWindow(m_pLeftDown, m_ptRightUp, selectionFilter);


            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                for (int i = 0; i < objIdsArray.Length; i++)
                {

                    var pDBObj = objIdsArray[i].GetObject(OpenMode.ForRead);
                    if (pDBObj == null) continue;
                    DBText ptext = (DBText)pDBObj;
                    // String.Contains with a string argument compares ordinally, so only the ASCII
                    // plus character matches.
                    if (ptext.TextString.Contains("+"))
                    {
                        // A text whose insertion point lies within 0.1 units of one already kept
                        // counts as a duplicate, and the first in selection order wins. For
                        // example, '+' texts at (10, 5) and (10.05, 5) give one entry.
                        var hh = xlst.Find(tt => tt.Position.DistanceTo(ptext.Position) < 0.1);
                        if (hh == null)
                            xlst.Add(ptext);
                    }
                }
            }
            return xlst;
        }

        /// <summary>
        /// Returns the ids of every entity of any type on sLayer in model space as a new
        /// ObjectIdCollection; it returns null rather than an empty collection when the status is
        /// not OK, so callers have to check for null.
        /// </summary>
        public static ObjectIdCollection GetObjectIdCollection(string sLayer)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] tvs = new TypedValue[2] 
            {
                 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sLayer),
                 new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayoutName, "MODEL") 
            };

            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(tvs);

            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectAll(selectionFilter);
            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                var blkids = psr1.Value.GetObjectIds();


                return new ObjectIdCollection(psr1.Value.GetObjectIds());
            }
            else { return null; }
        }

        /// <summary>
        /// 获取多段文字
        /// </summary>
        public static List<MText> GetMText(string sText, string sLayoutName = "")
        {
            // Window-based MTEXT getter: selects multiline text on layer sText inside m_pLeftDown
            // and m_ptRightUp. The filter holds only type and layer, so sLayoutName does not
            // change the result.
            List<MText> xlst = new List<MText>();
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[2]
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "MTEXT"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sText)
            };

            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectWindow(m_pLeftDown, m_ptRightUp, selectionFilter);


            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                for (int i = 0; i < objIdsArray.Length; i++)
                {

                    var pDBObj = objIdsArray[i].GetObject(OpenMode.ForRead);
                    if (pDBObj == null) continue;
                    MText mtext = (MText)pDBObj;
                    xlst.Add(mtext);

                }
            }
            return xlst;
        }


        /// <summary>
        /// 获取图纸全部范围的多段文字
        /// </summary>
        public static List<MText> GetMTextCommon(string sText, string sLayoutName = "")
        {
            // Whole-drawing counterpart of GetMText using SelectAll, so it does not depend on an
            // earlier window pick; as in GetMText, the filter carries only type and layer and
            // sLayoutName is not applied.
            List<MText> xlst = new List<MText>();
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[2]
            {
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "MTEXT"),
                new TypedValue((int)Autodesk.AutoCAD.DatabaseServices.DxfCode.LayerName, sText)
            };
            
            Autodesk.AutoCAD.EditorInput.SelectionFilter selectionFilter = new Autodesk.AutoCAD.EditorInput.SelectionFilter(acTypValAr);
            Autodesk.AutoCAD.EditorInput.PromptSelectionResult psr1 = ed.SelectAll(selectionFilter);


            if (psr1.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
            {
                ObjectId[] objIdsArray = psr1.Value.GetObjectIds();
                for (int i = 0; i < objIdsArray.Length; i++)
                {

                    var pDBObj = objIdsArray[i].GetObject(OpenMode.ForRead);
                    if (pDBObj == null) continue;
                    MText mtext = (MText)pDBObj;
                    xlst.Add(mtext);
                  

                }
            }
            return xlst;
        }

    }
}
