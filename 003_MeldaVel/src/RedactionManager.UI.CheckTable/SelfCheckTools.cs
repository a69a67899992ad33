/*
 * Shared helpers for the self-check windows. Image2PDFEx turns in-memory table snapshots into one
 * PDF with PdfSharp. ZoomToItem takes the Tag of a clicked locate icon, chooses a window from its
 * two corners or from its single location, and zooms the active AutoCAD editor to that window.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using MeldaVel;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using ReportManager.Model.DataProcessing;

namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// 自检窗口共用的方法：检查表图片导出PDF、点击定位图标在图中定位
    /// </summary>
    public static class SelfCheckTools
    {
        // 只有一个定位点时，向四周扩出的半宽（图形单位）
        public const double PointHalfWidth = 20;

        /// <summary>
        /// 将多个内存图片写入PDF，每张图片一页，页面大小等于图片大小
        /// </summary>
        public static void Image2PDFEx(List<MemoryStream> images, string output_file)
        {
            using (PdfDocument document = new PdfDocument())
            {
                foreach (MemoryStream ms in images)
                {
                    // Rewind each stream, since a caller that has just written the image leaves it
                    // at the end and reading would find no data.
                    ms.Position = 0;
                    // Only the XImage is disposed here; the memory streams stay with the caller.
                    using (XImage image = XImage.FromStream(ms))
                    {
                        PdfPage page = document.AddPage();
                        // PointWidth and PointHeight are the image size in points at its stored
                        // resolution, so the page fits the image with no margin.
                        page.Width = XUnit.FromPoint(image.PointWidth);
                        page.Height = XUnit.FromPoint(image.PointHeight);
                        using (XGraphics gfx = XGraphics.FromPdfPage(page))
                        {
                            gfx.DrawImage(image, 0, 0, image.PointWidth, image.PointHeight);
                        }
                    }
                }
                // An empty list still reaches Save, and PdfSharp refuses to save a document
                // without pages.
                document.Save(output_file);
            }
        }

        /// <summary>
        /// 在图中定位检查表的一行：有左下、右上角点按窗口缩放，只有定位点则以该点扩出一个小窗口
        /// </summary>
        /// <param name="item">定位图标的Tag（CCoutInfo、CPointInfo、CRoadInfo、CNamesInfo）</param>
        public static void ZoomToItem(object item)
        {
            XYZPoint location = null, ptLeftDown = null, ptRightUp = null;
            // Only these four types are matched; any other object or null leaves all three points
            // null, and the method returns without zooming.
            switch (item)
            {
                case CCoutInfo info:
                    location = info.location;
                    ptLeftDown = info.ptLeftDown;
                    ptRightUp = info.ptRightUp;
                    break;
                // CPointInfo has only a location, so it always gets the fixed window of
                // PointHalfWidth around it.
                case CPointInfo info:
                    location = info.location;
                    break;
                case CRoadInfo info:
                    location = info.ptlocation;
                    ptLeftDown = info.ptLeftDown;
                    ptRightUp = info.ptRightUp;
                    break;
                case CNamesInfo info:
                    location = info.ptlocation;
                    ptLeftDown = info.ptLeftDown;
                    ptRightUp = info.ptRightUp;
                    break;
            }

            Point3d p1, p2;
            // The two corners take priority over the location; if only one corner is set, the
            // location is used instead.
            if (ptLeftDown != null && ptRightUp != null)
            {
                // Z is set to 0 on both corners, whatever the stored points hold.
                p1 = new Point3d(ptLeftDown.X, ptLeftDown.Y, 0);
                p2 = new Point3d(ptRightUp.X, ptRightUp.Y, 0);
            }
            else if (location != null)
            {
                p1 = new Point3d(location.X - PointHalfWidth, location.Y - PointHalfWidth, 0);
                p2 = new Point3d(location.X + PointHalfWidth, location.Y + PointHalfWidth, 0);
            }
            else
            {
                return;
            }

            // With no active document nothing is zoomed, even when a window was found.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
            {
                return;
            }
            doc.Editor.ZoomWindow(p1, p2);
        }
    }
}
