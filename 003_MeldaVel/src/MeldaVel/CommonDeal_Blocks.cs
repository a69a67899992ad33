/*
 * Exports block definitions or layer-filtered entities from the active drawing into new DWG files
 * through Database.Wblock. It checks that layers hold entities, and finds text or block references
 * near a reference. It reads the first line or text out of a block definition, parses
 * control-point coordinates out of text strings, and strips MText format codes. The static window
 * corners m_pLeftDown and m_ptRightUp are shared state with the selection methods of
 * CommonDeal_Cells.cs, so the caller must set them before any window-based viewport or polyline
 * selection. Several methods open objects with ObjectId.GetObject and need a top transaction that
 * the caller has already started.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GeolibAdapter;
using MeldaVel.interactive.input;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;



namespace MeldaVel
{
    internal partial class CommonDeal
    {
        /// <summary>
        /// Lower-left corner of the selection window passed to every SelectWindow call in
        /// CommonDeal; it is set together with m_ptRightUp before selecting viewports or polylines
        /// by window.
        /// </summary>
        public static Point3d m_pLeftDown = new Point3d();
        public static Point3d m_ptRightUp = new Point3d();

        public static string m_StyleSheet = "monochrome.ctb";

        #region   导出xref

        /// <summary>
        /// Looks up the block definition by name and collects the id of every entity inside it.
        /// Wblock copies them into a new database, which is saved at the newest DWG version.
        /// Returns true only when the block exists and Wblock produced a database. A null database,
        /// a blank name or an absent block gives false. Exceptions from Wblock or SaveAs are not
        /// caught here and reach the caller.
        /// </summary>
        public static bool ExportBlock(Database db, string blkName, string blkPathname)
        {
            bool bGet = false;

            if (db == null)
                return false;
            if (string.IsNullOrWhiteSpace(blkName))
                return false;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Open the Block table for read
                BlockTable blkTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);

                // Stays ObjectId.Null when the name is absent, and the IsNull check below then
                // skips the export, so the method returns false.
                ObjectId blkId = ObjectId.Null;

                // Check if block already exists
                if (blkTbl.Has(blkName))
                {
                    blkId = blkTbl[blkName];
                }


                // Check if OK
                if (!blkId.IsNull)
                {
                    // Open the Block table record
                    BlockTableRecord blkTblRec = (BlockTableRecord)
                        trans.GetObject(blkId, OpenMode.ForRead);
                    //创建用来导出的 ObjectIdCollection 集合类
                    // 用 new Point(0,0,0) 作为插入点导出
                    ObjectIdCollection ids = new ObjectIdCollection(blkTblRec.Cast<ObjectId>().ToArray());
                    // The origin is the base point, so the copied entities keep the coordinates
                    // they have inside the block definition.
                    Database blkDb = db.Wblock(ids, Point3d.Origin);
                    // 保存文件 
                    if (blkDb != null)
                    {
                        blkDb.SaveAs(blkPathname, DwgVersion.Newest);
                        bGet = true;
                    }
                }
                // The transaction only read objects; committing closes it without changes.
                trans.Commit();
            }
            return bGet;
        }

        /// <summary>
        /// Returns the block definition id, or ObjectId.Null for a null database, a blank name or a
        /// name missing from the block table. The parameterless ExportBlock uses it as an existence
        /// check.
        /// </summary>
        public static ObjectId GetBlockId(Database db, string blkName)
        {
            ObjectId blkId = ObjectId.Null;
            if (db == null)
                return ObjectId.Null;
            if (string.IsNullOrWhiteSpace(blkName))
                return ObjectId.Null;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Open the Block table for read
                BlockTable blkTbl = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (blkTbl.Has(blkName))
                    blkId = blkTbl[blkName];
                trans.Commit();
            }
            return blkId;
        }


        /// <summary>
        /// Fixed routine that exports one hard-coded block name to a hard-coded output file in the
        /// active drawing. Every failure is raised as an exception and only printed to the command
        /// line, never rethrown.
        /// </summary>
        public static void ExportBlock()
        {

            // Let's get our document, database and editor objects
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;

            // Important: Lock the document for automation
            using (doc.LockDocument())
            {
                try
                {
                    Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;

                    if (doc == null)
                        throw new System.Exception("No MdiActiveDocument");


                    string blkName = "MyBlock";
                    // Checked first so a missing block gets its own message, because ExportBlock
                    // returns false both for a missing block and for a failed Wblock.
                    if (CommonDeal.GetBlockId(db, blkName).IsNull)
                        throw new System.Exception("Block not found: " + blkName);

                    string blkPathname = @"d:\testOutput.dwg";
                    string strPathExport = blkPathname;
                    bool bExport = CommonDeal.ExportBlock(db, blkName, strPathExport);
                    if (!bExport)
                        throw new System.Exception("ExportBlock failed for: " + blkName);
                }
                catch (System.Exception ex)
                {
                    // The catch reports through the editor of the active document, so the error
                    // shows on its command line.
                    Document doc1 = AcadApp.DocumentManager.MdiActiveDocument;
                    doc1.Editor.WriteMessage("\n捕捉到异常：");
                    doc1.Editor.WriteMessage(ex.Message);
                }
            }
        }
        #endregion
        /// <summary>
        /// 导出目前图层里面的构件，然后重新生成一个dwg
        /// </summary>
        /// <param name="strLayerFilter"></param>
        /// <param name="strDwgPathFileName"></param>
        /// <returns></returns>
        public static bool ExportEntityByLayer(string strLayerFilter, string strDwgPathFileName)
        {
            bool bGet = false;
            // Any existing file at the target path is deleted before anything is selected, so it
            // is gone even when the method later returns false.
            if (File.Exists(strDwgPathFileName))
                File.Delete(strDwgPathFileName);

            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            using (doc.LockDocument())
            {
                //*用地红线,*瀹御边界框,*地物,*地类界,边界框,界址点,界址点标注,界线,丘宗线,丘宗号标注,*院落围墙,围墙
                Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The whole filter string goes unchanged to GetObjectIdCollection. Only a null
                    // result counts as nothing found; an empty collection still reaches Wblock.
                    ObjectIdCollection ids = GetObjectIdCollection(strLayerFilter);
                    if (ids == null)
                    {
                        MessageBox.Show("通过图层【" + strLayerFilter + "】，没有过滤筛选到任何构件，无法生成登图！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        trans.Commit();
                        return false;
                    }
                    // The selected entities are copied into a new in-memory database with the
                    // origin as base point, so their coordinates are unchanged in the new file.
                    Database blkDb = db.Wblock(ids, Point3d.Origin);
                    // 保存文件 
                    if (blkDb != null)
                    {
                        // Saved in the AC1800 DWG format rather than the newest one that the block
                        // export uses.
                        blkDb.SaveAs(strDwgPathFileName, DwgVersion.AC1800);
                        bGet = true;
                    }
                    trans.Commit();
                }
            }
            return bGet;
        }


        /// <summary>
        /// Splits the filter on commas and trims each layer name. It checks each name on its own
        /// through GetObjectIdCollection and gathers every name with a null or empty result, then
        /// shows all of them in one message box and returns false. For example, "A, B,,C" checks A,
        /// B and C; if only B is empty, the message lists B.
        /// </summary>
        public static bool IsHaveEntityByLayer(string strLayerFilter)
        {
            string terror = "";
            // A blank or whitespace-only filter returns false without showing any message.
            if (string.IsNullOrWhiteSpace(strLayerFilter))
            {
                terror = "图层过滤条件为空，无法生成登图！";
                return false;
            }

            string[] saParse = new string[] { "," };
            string[] arrTemp = strLayerFilter.Split(saParse, StringSplitOptions.RemoveEmptyEntries);
            List<string> listgetError = new List<string>();
            foreach (string onelayer in arrTemp)
            {
                string onelayerTrim = onelayer.Trim();
                if (string.IsNullOrEmpty(onelayerTrim))
                {
                    continue;
                }
                ObjectIdCollection ids = GetObjectIdCollection(onelayerTrim);
                if (ids == null || ids.Count == 0)
                    listgetError.Add(onelayerTrim);
            }
            if (listgetError.Count > 0)
            {
                terror = "图层【" + string.Join(",", listgetError) + "】里面没有构件，无法生成登图！";
                MessageBox.Show(terror, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }


        #region  计算



        /// <summary>
        /// 找到3256点
        /// </summary>
        /// <param name="strContent"></param>
        /// <param name="textRefBase"></param>
        /// <param name="listTextPos"></param>
        /// <returns></returns>
        public static List<DBText> GetColTitleTextNearBase(string strContent, DBText textRefBase, List<DBText> listTextPos)
        {
            // Finds the nearest text at or below textRefBase whose content contains strContent,
            // with no depth limit, and returns what GetInteractText yields for that text with zero
            // offsets. Returns an empty list when no such text exists.
            List<DBText> listGet = new List<DBText>();

            DBText dbtextFindBase = GetNearTextByName(textRefBase, listTextPos, strContent, -1);
            if (dbtextFindBase == null)  //没找到3256坐标对应行
            {
                return listGet;
            }
            listGet = GetInteractText(dbtextFindBase, listTextPos, 0, 0, null);

            return listGet;
        }


        /// <summary>
        /// 根据附近的dbtext集合，找出离自己最近的dbtext集合
        /// </summary>
        /// <param name="strContent"></param>
        /// <param name="textRefBase"></param>
        /// <param name="listTextPos"></param>
        /// <returns></returns>
        public static List<DBText> GetNearTextByBase(string strContent, DBText textRefBase, List<DBText> listTextPos)
        {
            // Same steps as GetColTitleTextNearBase: nearest text below the reference containing
            // strContent, then GetInteractText on it, or an empty list if nothing matched.
            List<DBText> listGet = new List<DBText>();

            DBText dbtextFindBase = GetNearTextByName(textRefBase, listTextPos, strContent, -1);
            if (dbtextFindBase == null)  //没找到3256坐标对应行
            {
                return listGet;
            }
            listGet = GetInteractText(dbtextFindBase, listTextPos, 0, 0, null);

            return listGet;
        }


        /// <summary>
        /// 获取到bock
        /// </summary>
        /// <param name="sBlockLayer"></param>
        /// <returns></returns>
        public static List<BlockReference> GetBlockList(string sBlockLayer)
        {
            // Selects every INSERT on the given layer across the whole drawing, not only a window.
            // The layer value follows selection-filter matching, so wildcard patterns apply.
            // Objects are opened through ObjectId.GetObject, so the caller must have a top
            // transaction open, and the returned references stay tied to it.
            List<BlockReference> listblock = new List<BlockReference>();

            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] acTypValAr = new TypedValue[2];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sBlockLayer), 1);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            PromptSelectionResult res = ed.SelectAll(acSelFtr);
            if (res.Status == PromptStatus.OK)
            {
                ObjectId[] v = res.Value.GetObjectIds();
                for (int i = 0; i < v.Length; i++)
                {
                    DBObject obj = v[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                        continue;
                    // The INSERT filter makes every selected object a block reference, so a direct
                    // cast is used here.
                    BlockReference ppLine = (BlockReference)obj;//修改实体
                    listblock.Add(ppLine);
                }
            }
            return listblock;
        }

        /// <summary>
        /// 获得离pt最近的块的抬头
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="listText"></param>
        /// <param name="blkInsert"></param>
        /// <returns></returns>
        public static bool GetNearrestDistBlock(Point3d pt, List<BlockReference> listText, ref BlockReference blkInsert)
        {
            // Linear scan for the block reference whose insertion point is nearest pt; it is
            // written into blkInsert. An empty list leaves the distance at the 999000000 start
            // value and returns false. A nearest distance above 999999 also returns false, even
            // though blkInsert has already been assigned.
            int n = 0;
            double dMin1 = 999000000;
            for (int i = 0; i < listText.Count; i++)
            {
                double dDistInsert = listText[i].Position.DistanceTo(pt);
                if (dDistInsert < dMin1)
                {
                    dMin1 = dDistInsert;
                    n = i;
                    blkInsert = listText[i];
                }
            }
            if (dMin1 > 999999)
                return false;


            return true;
        }

        /// <summary>
        /// 从块参照获取到线条segment or polyline
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="pinsert"></param>
        /// <param name="line1"></param>
        /// <returns></returns>
        public static bool GetSegmentOrPLineFromBlockInsert(Transaction transaction, BlockReference pinsert, out XDBBoundLine line1)
        {
            // Walks the entities of the definition that pinsert references, in stored order, and
            // uses the first Line or Polyline found. Its start and end points are moved into world
            // coordinates with the reference's BlockTransform, so insertion point, scale and
            // rotation apply, and are then turned into an XDBBoundLine. For a polyline only the
            // two end points are kept; inner vertices and bulges are dropped. Returns false when
            // the definition has neither.
            line1 = null;
            Document Doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = Doc.Database;
            BlockTable blktable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

            ObjectId objid = pinsert.BlockTableRecord;
            BlockTableRecord record = transaction.GetObject(objid, OpenMode.ForRead) as BlockTableRecord;
            if (record == null)
            {
                return false;
            }
            if (objid.IsNull)
                return false;
            foreach (ObjectId objID_child in record)
            {
                // The third argument also opens erased children, so erased entities in the
                // definition can be picked as well.
                Entity ent = transaction.GetObject(objID_child, OpenMode.ForRead, true) as Entity;
                try
                {
                    Line seg = ent as Line;
                    if (seg != null)
                    {
                        Point3d pt1 = seg.StartPoint.TransformBy(pinsert.BlockTransform);
                        Point3d pt2 = seg.EndPoint.TransformBy(pinsert.BlockTransform);
                        line1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt1, pt2);
                        return true;
                    }

                    Polyline pol = ent as Polyline;
                    if (pol != null)
                    {
                        Point3d pt1 = pol.StartPoint.TransformBy(pinsert.BlockTransform);
                        Point3d pt2 = pol.EndPoint.TransformBy(pinsert.BlockTransform);
                        line1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(pt1, pt2);
                        return true;
                    }
                }
                catch (System.Exception ex)
                {
                    continue;
                }
            }
            return false;
        }

        /// <summary>
        /// 获得块内的 DBText 对象
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="pinsert"></param>
        /// <param name="line1"></param>
        /// <returns></returns>
        public static bool GetDBTextFromBlockInsert(Transaction transaction, BlockReference pinsert, ref DBText line1)
        {
            // Returns through line1 the first DBText found in the referenced block definition, in
            // stored order. Its position stays in block-definition coordinates because no
            // BlockTransform is applied. AttributeDefinition derives from DBText, so an attribute
            // definition can be returned too. When nothing matches, line1 is left as the caller
            // passed it and false is returned.
            Document Doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = Doc.Database;
            BlockTable blktable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

            ObjectId objid = pinsert.BlockTableRecord;
            BlockTableRecord record = transaction.GetObject(objid, OpenMode.ForRead) as BlockTableRecord;
            if (record == null)
            {
                return false;
            }
            if (objid.IsNull)
                return false;

            foreach (ObjectId objID_child in record)
            {
                Entity ent = transaction.GetObject(objID_child, OpenMode.ForRead, true) as Entity;
                try
                {
                    DBText seg = ent as DBText;
                    if (seg == null)
                    {
                        continue;
                    }
                    line1 = seg;
                    return true;
                }
                catch (System.Exception ex)
                {
                    continue;
                }
            }

            return false;
        }
        #endregion


        #region  获得拐点
        /// <summary>
        /// 获得控制点   XY=XXXXXXXXXXX    XX
        /// </summary>
        /// <param name="listText"></param>
        /// <param name="listGet"></param>
        public static void GetControlPoints1(List<DBText> listText, out List<CPointInfo> listGet)
        {
            // Parses texts made of exactly two space-separated tokens, each of which must split on
            // '-' into exactly two parts, and keeps the part after each dash. For "A-100 B-200",
            // XPos is "100" and YPos is "200", while the point is built as (200, 100) before
            // MathKit.Trans2XYZPoint. Texts of any other shape are skipped. A non-numeric value
            // throws a FormatException that ends the whole call.
            listGet = new List<CPointInfo>();
            string[] arrs1 = new string[] { " " };
            string[] arrsb = new string[] { "-" };

            foreach (DBText t in listText)
            {
                string[] arr1 = t.TextString.Split(arrs1, StringSplitOptions.RemoveEmptyEntries);
                if (arr1.Length != 2)
                {
                    continue;
                }
                string[] arrb1 = arr1[0].Split(arrsb, StringSplitOptions.RemoveEmptyEntries);
                if (arrb1.Length != 2)
                {
                    continue;
                }

                string yyy = arrb1[1];

                arrb1 = arr1[1].Split(arrsb, StringSplitOptions.RemoveEmptyEntries);
                if (arrb1.Length != 2)
                {
                    continue;
                }
                string xxx = arrb1[1];

                Point3d location = new Point3d(Convert.ToDouble(xxx), Convert.ToDouble(yyy), 0);
                listGet.Add(new CPointInfo()
                {
                    XPos = yyy,
                    YPos = xxx,
                    location = MathKit.Trans2XYZPoint(location)
                });
            }
        }


        /// <summary>
        /// 模糊查询得到X Y数组
        /// </summary>
        /// <param name="textBase"></param>
        /// <param name="listText"></param>
        /// <param name="dblTol"></param>
        /// <returns></returns>
        public static string GetControlStubInfo(DBText textBase, List<DBText> listText, double dblTol = 20)
        {
            // Any dblTol passed in is replaced by twice the base text height; height 2.5 gives a
            // search radius of 5. Texts containing '+' are ignored. The nearest qualifying text
            // becomes the first part of the result and is removed from the caller's listText. A
            // second search around that text then gives the part written in front, so the result
            // is "second first". If textBase itself is in listText, it is its own nearest match at
            // distance 0.
            string strFinalGet = "";
            dblTol = 2 * textBase.Height;
            List<DBText> dbtFind = listText.FindAll(s => !s.TextString.Contains("+") && MathKit.GetDisFrom2Points(s.Position, textBase.Position) < dblTol);//
            if (dbtFind.Count == 0)
                return strFinalGet;
            dbtFind.Sort((t1, t2) => MathKit.GetDisFrom2Points(t1.Position, textBase.Position).CompareTo(MathKit.GetDisFrom2Points(t2.Position, textBase.Position)));
            string strFind1 = dbtFind.First().TextString;
            DBText newBase = dbtFind.First();
            // Removing the first match from the caller's list keeps the second search from
            // returning it again. It also means the caller's list is shorter after this call.
            listText.Remove(newBase);

            List<DBText> dbtFind2 = listText.FindAll(s => !s.TextString.Contains("+") && MathKit.GetDisFrom2Points(s.Position, newBase.Position) < dblTol);// 
            if (dbtFind2.Count == 0)
                return strFind1;
            dbtFind2.Sort((t1, t2) => MathKit.GetDisFrom2Points(t1.Position, newBase.Position).CompareTo(MathKit.GetDisFrom2Points(t2.Position, newBase.Position)));

            string strFind2 = dbtFind2.First().TextString;
            strFinalGet = strFind2 + " " + strFind1;
            return strFinalGet;
        }
        /// <summary>
        /// 获得控制点   X=XXXXXXXXXXX  Y=XX
        /// </summary>
        /// <param name="listText"></param>
        /// <param name="listGet"></param>
        public static void GetControlPoints2(List<DBText> listText, out List<CPointInfo> listGet)
        {
            // Texts containing "X=" go to one list; other texts containing "Y=" go to the other,
            // so a text holding both counts only as X. Each X text is paired with the nearest Y
            // text within 99999 units, and the values after '=' are parsed. For "X=3000" with
            // "Y=500", XPos is "3000", YPos is "500" and the point is built as (500, 3000). One Y
            // text can be paired with several X texts.
            listGet = new List<CPointInfo>();

            List<DBText> listxx = new List<DBText>();
            List<DBText> listyy = new List<DBText>();
            //先找xx
            foreach (DBText d in listText)
            {
                if (d.TextString.Contains("X="))
                {
                    listxx.Add(d);
                }
                else if (d.TextString.Contains("Y="))
                {
                    listyy.Add(d);
                }
            }
            Action<int, int, string> action = (i1, i2, s) => { Console.WriteLine(string.Format("这里是三个参数的Action委托，参数1的值是：{0}，参数2的值是：{1}，参数3的值是：{2}", i1, i2, s)); };
            DBText textFind = null;
            // The lambda reports its result through the captured textFind, which is why textFind
            // is reset to null before every call below.
            Action<Point3d> findyy = (ptNow) =>
            {
                double dMin1 = 99999;

                foreach (DBText ss in listyy)
                {
                    if (ss.Position.DistanceTo(ptNow) < dMin1)
                    {
                        textFind = ss;
                        dMin1 = ss.Position.DistanceTo(ptNow);
                    }
                }
            };
            string[] arrs1 = new string[] { "=" };
            foreach (DBText t in listxx)
            {
                string[] arr1 = t.TextString.Split(arrs1, StringSplitOptions.RemoveEmptyEntries);
                if (arr1.Length != 2)
                {
                    continue;
                }

                string yyy = arr1[1];
                textFind = null;
                Point3d ptNow = t.Position;
                findyy(ptNow);
                if (textFind == null)
                {
                    continue;
                }
                string[] arr12 = textFind.TextString.Split(arrs1, StringSplitOptions.RemoveEmptyEntries);
                if (arr12.Length != 2)
                {
                    continue;
                }
                string xxx = arr12[1];

                Point3d location = new Point3d(Convert.ToDouble(xxx), Convert.ToDouble(yyy), 0);
                listGet.Add(new CPointInfo()
                {
                    XPos = yyy,
                    YPos = xxx,
                    location = MathKit.Trans2XYZPoint(location)
                });
            }

        }

        #endregion
        #region   界址点



        /// <summary>
        /// 获得大视口
        /// </summary>
        /// <param name="db"></param>
        /// <param name="listVV"></param>
        /// <returns></returns>
        public static bool GetViewPortOfBigArea(Database db, ref List<Viewport> listVV)
        {

            // Window-selects VIEWPORT objects between m_pLeftDown and m_ptRightUp and appends
            // clones of them to listVV. The clones are not database-resident, so they stay usable
            // after the transaction ends. The whole list, including entries that were there before
            // the call, is sorted left to right by CenterPoint.X. A failed selection returns
            // false. A selected id that is not a viewport also returns false, leaving the clones
            // made so far in listVV and ending the transaction without a commit.
            Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[1];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "VIEWPORT"), 0);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            PromptSelectionResult res = ed.SelectWindow(m_pLeftDown, m_ptRightUp, acSelFtr);
            if (res.Status != PromptStatus.OK)
                return false;

            ObjectId[] v = res.Value.GetObjectIds();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                for (int i = 0; i < v.Length; ++i)
                {
                    ObjectId objectId = v[i];
                    if (!objectId.ObjectClass.DxfName.ToUpper().Equals("VIEWPORT"))
                    {
                        return false;
                    }

                    Viewport port = trans.GetObject(objectId, OpenMode.ForRead) as Viewport;
                    listVV.Add((Viewport)port.Clone());
                }
                trans.Commit();
                //图幅视口排个序
                listVV.Sort((x, y) => x.CenterPoint.X.CompareTo(y.CenterPoint.X));
                return true;
            }
        }
        #endregion
        #region 文字

        /// <summary>
        /// 获得文字的宽度
        /// </summary>
        /// <param name="tt"></param>
        /// <returns></returns>
        public static double TextWidth(DBText tt)
        {
            // Width of the text's world-space bounding box along X. Bounds is nullable, and .Value
            // throws when the text has no extents.
            Point3d ptMin = tt.Bounds.Value.MinPoint;
            Point3d ptMax = tt.Bounds.Value.MaxPoint;
            return ptMax.X - ptMin.X;
        }

        /// <summary>
        /// 去掉多行文字的格式代码，得到有效的文字内容
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ExtractValidInfo(string input)
        {
            // Regex alternatives are tried in order at each position. They remove braces, the
            // parameter codes \A \C \F \H \Q \T \W up to their semicolon, a backslash with an
            // uppercase letter followed by more uppercase letters or digits, and any other
            // backslash run that ends in a semicolon. Whitespace is then collapsed and trimmed.
            // For example, "{\H2.5;abc\Pdef}" becomes "abcdef", because \P is removed without a
            // space being put in its place.
            if (string.IsNullOrEmpty(input))
                return string.Empty;
            string strPattern = @"[{}]|\\[ACFHQTW][^;]*;|\\[A-Z][A-Z0-9]*|\\[A-Z](?=\s|$)|\\[^;]*?;";
            string strGet = Regex.Replace(input, strPattern, string.Empty);
            strGet = Regex.Replace(strGet, @"\s+", " ").Trim();
            return strGet;
        }

        #endregion


        private class CPlineInLayerForSort
        {
            public Polyline pline { get; set; }
            public Point3d ptLayoutTrans { get; set; }
        }

        private class CSortForText
        {
            public double dLengthAll { get; set; }
            public DBText txt { get; set; }
        }
    }
}
