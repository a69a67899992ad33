using System;
using System.Linq;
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
        // 返回只读打开的实体；用户取消或没选中时返回 null
        public static Entity Select(string prompt)
        {
            return Select(prompt, null);
        }

        // allowedTypes 不为空时只接受这些类型（含子类）的实体，其他类型提示后重选
        public static Entity Select(string prompt, Type[] allowedTypes)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            while (true)
            {
                PromptEntityResult res = ed.GetEntity(new PromptEntityOptions(prompt));
                if (res.Status != PromptStatus.OK)
                    return null;

                Entity ent;
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    ent = tr.GetObject(res.ObjectId, OpenMode.ForRead) as Entity;
                    tr.Commit();
                }
                if (ent == null)
                    return null;
                if (allowedTypes == null || allowedTypes.Length == 0 || allowedTypes.Any(t => t.IsInstanceOfType(ent)))
                    return ent;

                ed.WriteMessage("\n所选实体类型不符，请重新选择。");
            }
        }
    }
}
