/*
 * Extension methods on an AutoCAD Database that append new entities to model space and return
 * their ObjectIds. Both Add overloads open the block table for read and the model-space record for
 * write, append the entities, register them with the transaction and commit. The AddLine helpers
 * build a Line and pass it through the single-entity Add. The polar AddLine first converts degrees
 * to radians with BaseTool.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Gcode
{
    public static class AddEntity2ModelSpaceTool2
    {
        /// <summary>
        /// 给工程中添加一个图形实体（Entity），然后返回值为ObjectId
        /// </summary>
        public static ObjectId Add(this Database db, Entity entity)
        {
            ObjectId entityId = ObjectId.Null;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blkTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                entityId = modelSpace.AppendEntity(entity);
                // Passing true hands the new entity to the transaction, so the commit adds it to
                // the database along with the model-space change.
                trans.AddNewlyCreatedDBObject(entity, true);
                trans.Commit();
            }
            return entityId;
        }

        /// <summary>
        /// 给工程中添加一堆图形实体（Entity）
        /// </summary>
        public static ObjectId[] Add(this Database db, params Entity[] entities)
        {
            // entityIds[i] is the id of entities[i], keeping the input order. An empty argument
            // list commits a transaction that changes nothing and returns an empty array.
            ObjectId[] entityIds = new ObjectId[entities.Length];
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable blkTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                for (int i = 0; i < entities.Length; i++)
                {
                    var entity = entities[i];

                    // Every entity shares one transaction, so the commit on the next line adds
                    // them all together.
                    entityIds[i] = modelSpace.AppendEntity(entity);
                    trans.AddNewlyCreatedDBObject(entity, true);
                }
                trans.Commit();
            }
            return entityIds;
        }

        /// <summary>
        /// 通过起点和终点添加一根直线
        /// </summary>
        public static ObjectId AddLine(this Database db, Point3d startPoint, Point3d endPoint)
        {
            Entity line = new Line(startPoint, endPoint);
            return db.Add(line);
        }

        /// <summary>
        /// 通过起点，长度和角度添加一根直线
        /// </summary>
        public static ObjectId AddLine(this Database db, Point3d startPoint, double length, double degree)
        {
            // Cos and Sin expect radians, so degree is converted first: 60 becomes about 1.0472.
            double angle = degree.dgree2Angle();
            double x = startPoint.X + length * System.Math.Cos(angle);
            double y = startPoint.Y + length * System.Math.Sin(angle);
            // Z is set to 0 instead of being taken from startPoint. For example, start (50,50,0),
            // length 50 and 60° give the end point (75, 93.30, 0).
            Point3d endPoint = new Point3d(x, y, 0);

            Entity line = new Line(startPoint, endPoint);
            return db.Add(line);
        }
    }
}
