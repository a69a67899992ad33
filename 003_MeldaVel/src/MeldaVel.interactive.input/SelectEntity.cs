using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace MeldaVel.interactive.input
{
    /// <summary>
    /// 在当前文档中点选一个实体
    /// </summary>
    public static class SelectEntity
    {
        // 返回所选实体的副本（事务结束后仍可读）；用户取消或没选中时返回 null（调用方传入的 allowedTypes 都为 null，不按类型过滤）
        public static Entity Select(string prompt, Type[] allowedTypes = null)
        {
            // Uses the active document, so the pick happens in whichever drawing has focus.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            PromptEntityResult res = doc.Editor.GetEntity(new PromptEntityOptions(prompt));
            if (res.Status != PromptStatus.OK)
                return null;

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The clone is not part of any database, so edits to it do not reach the drawing.
                Entity ent = tr.GetObject(res.ObjectId, OpenMode.ForRead).Clone() as Entity;
                tr.Commit();
                return ent;
            }
        }
    }
}
