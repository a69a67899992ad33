/*
 * Extension methods on Database that append new entities to model space. Each call runs in its own
 * transaction: it opens the block table for read and the model space record for write, appends the
 * entities, registers them with the transaction and commits. The AddLine overloads build a Line
 * and pass it to the single-entity Add. The polar overload first converts its angle from degrees
 * to radians through BaseTool.dgree2Angle.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;

namespace MeldaVel
{
    public static class AddEntity2ModelSpaceTool
    {
        /// <summary>
        ///数据库加入实体 
        /// </summary>
        /// <param name="db"></param>
        /// <param name="entity"></param>
        public static ObjectId Add(this Database db, Entity entity)
        {
            ObjectId id = ObjectId.Null;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable table = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord model = trans.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                id = model.AppendEntity(entity);
                // AddNewlyCreatedDBObject must follow AppendEntity so that the transaction takes
                // charge of the new object; if Commit is not reached, disposing the transaction at
                // the end of the using block aborts it and the append is rolled back.
                trans.AddNewlyCreatedDBObject(entity, true);
                trans.Commit();
            }
            return id;
        }

        public static ObjectId[] Add(this Database db, params Entity[] entities)
        {
            // One transaction covers every entity, so the returned ids line up by index with the
            // input array; an empty array gives an empty id array.
            ObjectId[] arr = new ObjectId[entities.Length];
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable table = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord model = trans.GetObject(table[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                for (int i = 0; i < entities.Length; i++)
                {
                    Entity entity = entities[i];
                    arr[i] = model.AppendEntity(entity);
                    trans.AddNewlyCreatedDBObject(entity, true);
                }
                trans.Commit();
            }
            return arr;
        }

        /// <summary>
        /// 添加直线
        /// </summary>
        /// <param name="db"></param>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <returns></returns>
        public static ObjectId AddLine(this Database db, Point3d startPoint, Point3d endPoint)
        {
            Line line = new Line(startPoint, endPoint);
            return db.Add(line);
        }

        public static ObjectId AddLine(this Database db, Point3d startPoint, double length, double degree)
        {
            double angle = BaseTool.dgree2Angle(degree);
            double x = startPoint.X + length * Math.Cos(angle);
            double y = startPoint.Y + length * Math.Sin(angle);
            // The end point is placed at Z 0 whatever the start Z is; for example, start (0,0,0),
            // length 10 and degree 90 give an end of about (0,10,0).
            Point3d endPoint = new Point3d(x, y, 0);
            Line line = new Line(startPoint, endPoint);
            return db.Add(line);
        }
    }
}
