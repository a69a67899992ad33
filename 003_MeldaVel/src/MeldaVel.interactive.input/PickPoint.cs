/*
 * Prompts once for a point in the active drawing and returns it as GetPoint gives it, in current
 * UCS coordinates.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace MeldaVel.interactive.input
{
    /// <summary>
    /// 在当前文档中拾取一个点
    /// </summary>
    public static class PickPoint
    {
        // 用户取消时返回原点
        public static Point3d Pick(string prompt)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult res = ed.GetPoint(new PromptPointOptions(prompt));
            // A real pick at the origin looks the same as a cancel to the caller.
            if (res.Status != PromptStatus.OK)
                return Point3d.Origin;
            return res.Value;
        }
    }
}
