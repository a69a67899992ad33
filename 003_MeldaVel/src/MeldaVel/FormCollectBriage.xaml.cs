/*
 * Runs inside AutoCAD as a WPF window that reads drawing entities by layer and type through
 * Editor.SelectAll filters and turns them into lengths and pipe table rows. The button handler
 * opens a transaction and calls GetText, which parses "K a+b" style labels into metres and fills
 * width1, width2 and alllength. The remaining helpers find the texts or blocks nearest to a point,
 * group polylines by touching ends or by matching start X, and find the two ends of a chain.
 * dealcommomWater combines these helpers to append one CPipeInfo row per polyline, plus a total
 * row, to the static list. Entities opened with ObjectId.GetObject need an open top transaction,
 * so those reads must run inside one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using MeldaVel.interactive.input;
using Autodesk.AutoCAD.Colors;
using MeldaVel.AppConfig;
using System.ComponentModel;

namespace MeldaVel
{
    /// <summary>
    /// FormCollectBriage.xaml 的交互逻辑
    /// </summary> 
    public partial class FormCollectBriage : Window
    {
        /// <summary>
        /// 测试数据
        /// </summary>
        public static ObservableCollection<CPipeInfo> list = new ObservableCollection<CPipeInfo>();
        /// <summary>
        /// Both this collection and list above are static, so every instance of the window shares
        /// the same rows; Button_Click empties list and dealcommomWater appends to it.
        /// </summary>
        public static ObservableCollection<CPipeDepthInfo> listCPipeDepthInfo = new ObservableCollection<CPipeDepthInfo>();

        /// <summary>
        /// End-to-end connection tolerance in drawing units used by GetTwoPline; IsNear uses its
        /// own, slightly wider 2.2.
        /// </summary>
        private double dblDistTol = 2.1;

        public FormCollectBriage()
        {
            InitializeComponent();
            // Escape is handled on the window itself, so it closes the form whichever child
            // control has focus.
            this.KeyDown += SignatureWindow_KeyDown;
        }

        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 获取控制点
        /// </summary>
        /// <param name="sText"></param>
        public void GetText(string sText)
        {
            List<DBText> listText = new List<DBText>();
            var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // Only single-line TEXT entities on layer sText qualify; SelectAll scans the whole
            // drawing without prompting the user.
            TypedValue[] acTypValAr = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start, "TEXT"),
                    new TypedValue((int)DxfCode.LayerName, sText),
                };
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            PromptSelectionResult result = ed.SelectAll(acSelFtr);
            if (result.Status == PromptStatus.OK)
            {
                var lst = result.Value.GetObjectIds();
                foreach (var item in lst)
                {
                    // ObjectId.GetObject uses the database's top transaction, which Button_Click
                    // opens around this call; without one the read fails.
                    var trans = item.GetObject(OpenMode.ForRead);
                    if (trans == null)
                        continue;
                    // The filter admits only TEXT entities, so the direct cast to DBText matches
                    // what the selection returns.
                    var b = (DBText)trans;
                    listText.Add(b);
                }
            }
            if (listText.Count == 0)
                return;
            List<string> stringlist = new List<string>();
            List<Point3d> stringlistPoint = new List<Point3d>();
            foreach (var item in listText)
            {
                if (item.TextString.Contains("K") == true)
                {
                    // nn > 1 needs at least two characters before the last K, so a label that
                    // starts with K is skipped; e.g. "XX K1+250" gives nn = 3 and keeps "K1+250".
                    int nn = item.TextString.LastIndexOf('K');
                    if (nn > 1)
                    {
                        stringlist.Add(item.TextString.Substring(nn));
                        stringlistPoint.Add(item.Position);
                        // A label containing "起始" fills width1 and any other match fills width2;
                        // later matches overwrite earlier ones, so with several labels the last
                        // one in selection order wins.
                        if(item.TextString.Contains("起始"))
                        {
                             width1.Text = item.TextString.Substring(nn);
                        }
                        else
                        {
                            width2.Text = item.TextString.Substring(nn);
                        }
                    }
                }
            }
            if (width1.Text.Length == 0 || width2.Text.Length == 0)
                return;
            double dblStartWidth1 = 0;
            double dblEndWidth1 = 0;
            string[] split = new string[] { "+" };
            // Substring(1) drops the leading K and the rest is split on "+"; the value is 1000 ×
            // first part + second part, e.g. "K1+250.5" → 1000 × 1 + 250.5 = 1250.5. Any other
            // part count leaves the value at 0.
            string text= width1.Text.Substring(1);
            string[] sstrs = text.Split(split, StringSplitOptions.RemoveEmptyEntries);
            if (sstrs.Length == 2)//第一个关键自
            {
                
                dblStartWidth1 = 1000 * Convert.ToDouble(sstrs[0]);
                dblStartWidth1 += Convert.ToDouble(sstrs[1]);
            }
            text = width2.Text.Substring(1);
            sstrs = text.Split(split, StringSplitOptions.RemoveEmptyEntries);
            if (sstrs.Length == 2)//第一个关键自
            {
                dblEndWidth1 = 1000 * Convert.ToDouble(sstrs[0]);
                dblEndWidth1 += Convert.ToDouble(sstrs[1]);
            }
            // The difference of the two parsed values, e.g. K0+100 and K1+250.5 give 1250.5 − 100
            // = 1150.5.
            alllength.Text = (dblEndWidth1 - dblStartWidth1).ToString();
        }
        /// <summary>
        /// Returns every block reference on the layer, read through the current top transaction;
        /// the list is empty when the selection fails or finds nothing.
        /// </summary>
        public List<BlockReference> GetBlockList(string sBlockLayer)
        {
            List<BlockReference> listInsert = new List<BlockReference>();
            var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] acTypValAr = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start, "INSERT"),
                    new TypedValue((int)DxfCode.LayerName, sBlockLayer),
                };
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
            PromptSelectionResult result = ed.SelectAll(acSelFtr);
            if (result.Status == PromptStatus.OK)
            {
                var lst = result.Value.GetObjectIds();
                foreach (var item in lst)
                {
                    var trans = item.GetObject(OpenMode.ForRead);
                    if (trans == null)
                        continue;
                    var insert = (BlockReference)trans;
                    listInsert.Add(insert);
                }
            }
            return listInsert;
        }
        public void GetCenterLineInfo(string sBlockLayer)
        {
             var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
             var db = doc.Database;
             Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

             // The polyline layer is fixed here; the argument only names the layer of the blocks
             // read below.
             TypedValue[] acTypValAr = new TypedValue[]
             {
                 new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                  new TypedValue((int)DxfCode.LayerName, "河道中线"),
             };
             SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);
             PromptSelectionResult result = ed.SelectAll(acSelFtr);
             if (result.Status != PromptStatus.OK)
                  return;
             var lst = result.Value.GetObjectIds();
             List<Polyline> lstplines = new List<Polyline>();
             for (int i = 0; i < lst.Length; i++)
             {
                 Polyline pl = lst[i].GetObject(OpenMode.ForRead) as Polyline;
                 lstplines.Add(pl);
             }
             // Continues only when exactly one polyline sits on that layer; zero or several end
             // the method without work.
             if(lstplines.Count==1)
             {
                Polyline   outpl = lstplines[0];
                 //创建插入块
                 List<BlockReference> listBlockReference = new List<BlockReference>();
                 List<string> listStr = new List<string>();
                 TypedValue[] acTypValAr2 = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start, "INSERT"),
                     new TypedValue((int)DxfCode.LayerName,sBlockLayer),
                };
                 SelectionFilter acSelFtr2 = new SelectionFilter(acTypValAr2);
                 PromptSelectionResult result2 = ed.SelectAll(acSelFtr2);
                 if (result2.Status != PromptStatus.OK)
                     return;
                 var lst2 = result2.Value.GetObjectIds();
                 // This transaction becomes the top transaction for the GetObject calls below; it
                 // is disposed without Commit, which ends it without changes, and nothing is
                 // written.
                 using (Transaction transaction = db.TransactionManager.StartTransaction())
                 {
                     foreach (var item in lst2)
                     {
                         var trans = item.GetObject(OpenMode.ForRead);
                         if (trans == null)
                             continue;
                         var b = (BlockReference)trans;
                         int kk = b.AttributeCollection.Count;
                         foreach (ObjectId id in b.AttributeCollection)
                         {
                             AttributeReference attref =
                              transaction.GetObject(id, OpenMode.ForRead) as
                                    AttributeReference;
                             // Keeps only attribute values containing "+", the same a+b form that
                             // GetText parses.
                             if (attref.TextString.Contains("+")==true)
                             {
                                 listStr.Add(attref.TextString);
                             }
                         }
                         listBlockReference.Add(b);
                     }
                 }
             }
        }

        /// <summary>
        /// 从pline 查找最近的属性块
        /// </summary>
        /// <param name="pline"></param>
        /// <param name="listText"></param>
        /// <returns></returns>
        public bool GetNearrestMText(Polyline pline, List<MText> listText, out string sTextDiameter, out string sTextLength)
        {
            sTextDiameter = "";
            sTextLength = "";
            // Midpoint of the straight chord between the polyline's ends, not a point along a
            // curved path; e.g. ends (0,0) and (10,4) give (5,2).
            Point3d middle = new Point3d((pline.StartPoint.X + pline.EndPoint.X) * 0.5, (pline.StartPoint.Y + pline.EndPoint.Y) * 0.5, (pline.StartPoint.Z + pline.EndPoint.Z) * 0.5);
            int nFind = 0;
            // The sentinel stays above 999999 only when no candidate text exists, which is how the
            // final check reports "not found".
            double dblDist = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                var blk = listText[i];
                // Lowercasing lets "D=" match as well, and the returned tokens are lowercase too.
                string str = blk.Text.ToLower();
                if (str.Contains("d=") == false)
                    continue;
                double dblTmp = blk.Location.DistanceTo(middle);
                if (dblTmp < dblDist)
                {
                    dblDist = dblTmp;
                    nFind = i;
                    string[] split = new string[] { " " };
                    // For each text that is nearer than the previous best, the text is split on
                    // spaces, and the outputs are set only when there are exactly two tokens. For
                    // example, "D=300 L=25.5" yields "d=300" and "l=25.5". When the nearest text
                    // has a different token count, the outputs keep the tokens of the earlier
                    // candidate.
                    string[] sstrs = str.Split(split, StringSplitOptions.RemoveEmptyEntries);
                    if (sstrs.Length == 2)//第一个关键自
                    {
                        sTextDiameter = sstrs[0];
                        sTextLength = sstrs[1];
                    }
                }
            }
            if (dblDist > 999999)
                return false;
            return true;
        }
        public bool GetNearrestLengthText(Polyline pline, List<DBText> listText, out string sText)
        {
            sText = "";
            // Same chord midpoint as GetNearrestMText; matches are DBText containing "L="
            // (case-sensitive) and the whole TextString of the nearest is returned, or "" with
            // false when none matches.
            Point3d middle = new Point3d((pline.StartPoint.X + pline.EndPoint.X) * 0.5, (pline.StartPoint.Y + pline.EndPoint.Y) * 0.5, (pline.StartPoint.Z + pline.EndPoint.Z) * 0.5);
            int nFind = 0;
            double dblDist = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                var blk = listText[i];
                if (listText[i].TextString.Contains("L=") == false)
                    continue;
                double dblTmp = blk.Position.DistanceTo(middle);
                if (dblTmp < dblDist)
                {
                    dblDist = dblTmp;
                    nFind = i;
                    sText = listText[i].TextString;
                }
            }
            if (dblDist > 999999)
                return false;
            return true;
        }
            /// <summary>
        /// 从pline 查找最近的属性块
        /// </summary>
        /// <param name="pline"></param>
        /// <param name="listText"></param>
        /// <returns></returns>
        public bool GetNearrestDistBlock(Point3d pt, List<BlockReference> listText,ref BlockReference blkFind, out double dblDist)
        {
            // Only blocks whose name contains "井" count. On failure blkFind keeps its incoming
            // value and dblDist stays 0. On success dblDist is the distance from pt to that
            // block's insertion point.
            dblDist = 0;
            int nFind = 0;
            double dblMin = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                var blk = listText[i];
                if (listText[i].Name.Contains("井") == false)
                    continue;
                double dblTmp = blk.Position.DistanceTo(pt);
                if (dblTmp < dblMin)
                {
                    dblMin = dblTmp;
                    nFind = i;
                }
            }
            if (dblMin > 999999)
                return false;
            dblDist = dblMin;
            blkFind = listText[nFind];
            return true;
        }
        /// <summary>
        /// 从pline 查找最近的属性块
        /// </summary>
        /// <param name="pline"></param>
        /// <param name="listText"></param>
        /// <returns></returns>
        public bool GetNearrestDistPLinePoint(Point3d pt, List<Polyline> listText, ref Point3d ptOut)
        {
            // Both ends of every polyline are tested and ptOut gets the closest one; e.g. pt (0,0)
            // against a polyline from (3,4) to (10,0) gives distances 5 and 10, so ptOut = (3,4).
            // With an empty list ptOut is untouched and false is returned.
            int nFind = 0;
            double dblMin = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                var blk = listText[i];
                double dblDist = listText[i].StartPoint.DistanceTo(pt);
                if (dblDist < dblMin)
                {
                    dblMin = dblDist;
                    nFind = i;
                    ptOut = listText[i].StartPoint;
                }
                dblDist = listText[i].EndPoint.DistanceTo(pt);
                if (dblDist < dblMin)
                {
                    dblMin = dblDist;
                    nFind = i;
                    ptOut = listText[i].EndPoint;
                }
            }
            if (dblMin > 999999)
                return false;
            return true;
        }
        /// <summary>
        /// 如果多Pline 是相邻的
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="arrs"></param>
        /// <returns></returns>

        public bool IsNear(Polyline l1, Polyline l2)
        {
            // Any of the four end pairings within strictly less than 2.2 counts, so the direction
            // in which either polyline was drawn does not matter.
            double dblMaxDist = 2.2;
            if (l1.StartPoint.DistanceTo(l2.StartPoint) < dblMaxDist)
            {
                return true;
            }
            else if (l1.StartPoint.DistanceTo(l2.EndPoint) < dblMaxDist)
            {
                return true;
            }
            else if (l1.EndPoint.DistanceTo(l2.StartPoint) < dblMaxDist)
            {
                return true;
            }
            else if (l1.EndPoint.DistanceTo(l2.EndPoint) < dblMaxDist)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 如果多Pline 是相邻的
        /// </summary>
        /// <param name="l1"></param>
        /// <param name="arrs"></param>
        /// <returns></returns>
        public bool IsInGroupNear(Polyline l1, List<Polyline> arrs)
        {
            // True on the first member that touches l1; an empty group gives false.
            foreach (var item in arrs)
            {
                if (IsNear(l1,item))
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsEqualStartPointInGroup(Polyline l1, List<Polyline> arrs)
        {
            foreach (var item in arrs)
            {
                // Only the X of the start points is compared, through MathKit.IsEqual with a
                // tolerance argument of 0.01; Y is ignored, so starts (100.004, 5) and (100, 30)
                // fall in the same group.
                if (MathKit.IsEqual(item.StartPoint.X, l1.StartPoint.X, 0.01))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取每组Pline. 方便正确匹配克
        /// </summary>
        /// <param name="listPlines"></param>
        /// <param name="groupedPlines"></param>
        /// <returns></returns>
        public bool GroupAllPline(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool bfound = false;
            Polyline plFind = null;
            // The loop runs backwards because Remove shrinks the list during the loop; going from
            // the end keeps the indices not yet visited valid.
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                plFind = listPlines[i];
                foreach (var item in groupedPlines)
                {
                    // A polyline joins the first group it touches; groups are never merged, so a
                    // polyline that touches two groups bridges nothing.
                    if (IsInGroupNear(plFind,item))
                    {
                        item.Add(plFind);
                        listPlines.Remove(plFind);
                        bfound = true;
                        break;//找到分组
                    }
                }
            }
            // When nothing attached in this pass, plFind is the last one visited, the element at
            // index 0, and it seeds a new group. E.g. [A,B,C] where only B touches C: group [A],
            // then group [B], then C joins B.
            if (!bfound)
            {
                //创建分组
                List<Polyline> arrs = new List<Polyline>();
                arrs.Add(plFind);
                groupedPlines.Add(arrs);
                listPlines.Remove(plFind);
                if (listPlines.Count > 0)
                {
                    GroupAllPline(ref listPlines,ref groupedPlines);
                }
            }
            // Each call removes at least one polyline, so the recursion ends with listPlines empty
            // and each polyline held by exactly one group, provided the starting list was not
            // empty.
            if(listPlines.Count>0)
            {
                GroupAllPline(ref listPlines, ref groupedPlines);
            }
            return true;
        }
        //获取行进方向
        public bool GetTwoPline(List<Polyline> listPlines, ref Polyline l1, ref Polyline l2)
        {
            for (int i = 0; i < listPlines.Count; i++)
            {
                Polyline pline = listPlines[i];
                Point3d startPoint = pline.StartPoint;
                Point3d endPoint = pline.EndPoint;
                // Counts how many other polylines touch this one within dblDistTol; the continue
                // statements make each neighbour count once even if both of its ends are close.
                int nCount = 0;
                foreach (var item in listPlines)
                {
                    if (item.Id == pline.Id)
                        continue;
                    //与当前的中线相连
                    double dblTmp = endPoint.DistanceTo(item.StartPoint);
                    double dblTmp2 = endPoint.DistanceTo(item.EndPoint);
                    // The end point is tested first, and the start point only when the end had no
                    // match.
                    if (dblTmp< dblDistTol || dblTmp2 < dblDistTol)
                    {
                        nCount++;
                        continue;
                    }
                    dblTmp = startPoint.DistanceTo(item.StartPoint);
                    dblTmp2 = startPoint.DistanceTo(item.EndPoint);
                    if (dblTmp < dblDistTol || dblTmp2 < dblDistTol)
                    {
                        nCount++;
                        continue;
                    }
                }
                // Exactly one neighbour marks a chain end: the first such polyline fills l1 when
                // it is null and any later one overwrites l2. For chain A–B–C the counts are 1, 2,
                // 1, so l1 = A and l2 = C; a lone polyline has count 0 and sets neither. The
                // method returns true in every case, so callers check l1 and l2 for null.
                if (nCount == 1)//上游
                {
                    if (l1 ==null)
                    {
                        l1 = pline;
                    }
                    else
                    {
                        l2 = pline;
                    }
                }
            }
            return true;
        }
        //获取角度，计算起终点
        public bool GetEndpointFromPline(double dblAngle, Polyline l1, Polyline l2)
        {
                  return true;
        }
         /// <summary>
        /// 查找最近的箭头块
        /// </summary>
        /// <param name="pline"></param>
        /// <param name="listText"></param>
        /// <returns></returns>
        public bool GetNearrestArrowBlock(Point3d pt, List<BlockReference> listText, out double dblAngle)
        {
            // Only blocks whose name contains "箭头" count; dblAngle receives the Rotation, in
            // radians, of the nearest one and stays 0 with false when there is none.
            dblAngle = 0;
            double dblDist = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                var blk = listText[i];
                if (listText[i].Name.Contains("箭头")==false)
                    continue;
                double dblTmp = blk.Position.DistanceTo(pt);
                if (dblTmp < dblDist)
                {
                    dblDist = dblTmp;
                    dblAngle = blk.Rotation;
              }
            }
            if (dblDist > 999999)
                return false;
            return true;
        }

        /// <summary>
        /// 是否在阴影块附近
        /// </summary>
        /// <param name="pline"></param>
        /// <param name="listText"></param>
        /// <returns></returns>
        public bool IsHaveBlock(Point3d pt, List<BlockReference> listText)
        {
            // Every block counts, whatever its name; true only when the nearest insertion point
            // lies within 1.5 units, and an empty list gives false.
            double dblDist = 999999999.99;
            for (int i = 0; i < listText.Count; i++)
            {
                var blk = listText[i];
                double dblTmp = blk.Position.DistanceTo(pt);
                if (dblTmp < dblDist)
                {
                    dblDist = dblTmp;
                }
            }
            if (dblDist > 1.5)
                return false;
            return true;
        }
        private void dealcommomWater(List<MeldaVel.AppConfig.LayerConfigEntity> layerEntitys, Database db, List<Polyline> listPlines, List<MText> listText, List<BlockReference> listBlockReference, List<BlockReference> listBlockArrow)
        {
            // The en-US culture is used only for output, so the formatted numbers use a period as
            // the decimal separator.
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            //初始化值
            string sLayerName = "污水主管";
            // Configuration entry key 1 supplies the name prefix for every row written below.
            LayerConfigEntity lO = layerEntitys.FirstOrDefault(o => o.key == 1);
            sLayerName = lO.name;  //图纸文档中污水窨井间连管层
            string sLayerNameMaterial = lO.LineType;
            lO = layerEntitys.FirstOrDefault(o => o.key == 2);
            string sLayerHoustName = lO.name;
            lO = layerEntitys.FirstOrDefault(o => o.key == 3);
            string sLayerHoustNumName = lO.name;

            Polyline plone = null;
            Polyline ptwo = null;
            GetTwoPline(listPlines, ref plone, ref ptwo);
            double dblAngleDirction = 0;
            // At least two chain ends are needed to fix the run's start and end; otherwise no rows
            // are written.
            if (plone == null|| ptwo == null)
                return;
            // The arrow block nearest plone's chord midpoint gives the flow angle; with no arrow
            // the angle stays 0.
            GetNearrestArrowBlock(MathKit.GetMidPoint3d(plone.StartPoint,plone.EndPoint), listBlockArrow, out dblAngleDirction);
            var acDoc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Point3d startNodePosition = new Point3d();      //起点井号        
            Point3d endNodePosition = new Point3d();      //终点井号
            Vector3d geVector = (plone.EndPoint - plone.StartPoint).GetNormal();
            // GetAngleTo returns an unsigned angle from 0 to π, while a block rotation runs from 0
            // to 2π, hence the second comparison against 2π − aa1. For example, direction (0,−1)
            // gives aa1 = π/2, and an arrow at 3π/2 matches 2π − π/2.
            double aa1 = geVector.GetAngleTo(Vector3d.XAxis);
            double aa2 = Vector3d.XAxis.GetAngleTo(geVector);

            if (MathKit.IsEqual(aa1, dblAngleDirction) || MathKit.IsEqual(Math.PI*2-aa1, dblAngleDirction))
            {
                //从始点到末点为行进方向
                acDoc1.Editor.WriteMessage("从始点到末点是管道的行进方向");
                // When the unit vector from ptwo's start to plone's end matches plone's direction
                // within 0.01 per component, ptwo's start lies back along plone's line. The run
                // then starts at ptwo's start and ends at plone's end. Otherwise it starts at
                // plone's start and ends at ptwo's end.
                Vector3d geVector2 = (plone.EndPoint - ptwo.StartPoint).GetNormal();
                //首尾相连
                if(MathKit.IsEqual(geVector.X, geVector2.X, 0.01)&& MathKit.IsEqual(geVector.Y, geVector2.Y, 0.01))
                {
                    endNodePosition = plone.EndPoint;//始点到行进点
                    startNodePosition = ptwo.StartPoint;
                }
                else//尾首相连
                {
                    endNodePosition = ptwo.EndPoint;//始点到行进点
                    startNodePosition = plone.StartPoint;
                }
            }
            else
            {
                acDoc1.Editor.WriteMessage("从末点到始点是管道的行进方向");
                // Same test as above, with the roles of start and end swapped because the arrow
                // points against plone's drawn direction.
                Vector3d geVector2 = (plone.EndPoint - ptwo.StartPoint).GetNormal();
                //首尾相连
                if (MathKit.IsEqual(geVector.X, geVector2.X, 0.01) && MathKit.IsEqual(geVector.Y, geVector2.Y, 0.01))
                {
                    startNodePosition = plone.EndPoint;//始点到行进点
                    endNodePosition = ptwo.StartPoint;
                }
                else//尾首相连
                {
                    startNodePosition = ptwo.EndPoint;//始点到行进点
                    endNodePosition = plone.StartPoint;
                }
            }
            double dblSumLength = 0;
            string sTextDiameter = "";
            foreach (var pl in listPlines)
            {
                //一条Pline 起始点之间有块
                double dblDist = 0;
                double dblCurveDist = 0;
                double dblSegemantDist = 0;
                //取最近的文字
                string str;
                // The out argument resets sTextDiameter on every pass, so after the loop it holds
                // the diameter of the last polyline, and the total row uses that value.
                if (GetNearrestMText(pl, listText, out sTextDiameter, out str) && sTextDiameter.Length > 0)
                {
                    // Substring(2) strips the "d=" and "l=" prefixes, e.g. "l=25.5" → 25.5;
                    // without a label dblDist stays 0.
                    sTextDiameter = sTextDiameter.Substring(2);
                    str = str.Substring(2);
                    dblDist = System.Convert.ToDouble(str);
                }
                BlockReference bkStar = null;
                BlockReference bkEnd = null;
                if (GetNearrestDistBlock(pl.StartPoint, listBlockReference, ref bkStar,out dblCurveDist))
                {
                    // When this polyline's start sits within 0.1 of a run node, the node moves to
                    // the nearest well block's insertion point, so the total row reports block
                    // positions.
                    if (startNodePosition.DistanceTo(pl.StartPoint) < 0.1)//pl的始点即为 startNodePosition 时，更新hStartNode startNodePosition为块的重心位置
                    {
                        startNodePosition = bkStar.Position;
                    }
                    if (endNodePosition.DistanceTo(pl.StartPoint) < 0.1)
                    {
                        endNodePosition = bkStar.Position;
                    }
                }
                if (GetNearrestDistBlock(pl.EndPoint, listBlockReference, ref bkEnd,out dblSegemantDist))
                {
                    if (startNodePosition.DistanceTo(pl.EndPoint) < 0.1)
                    {
                        startNodePosition = bkEnd.Position;
                    }
                    if (endNodePosition.DistanceTo(pl.EndPoint) < 0.1)
                    {
                        endNodePosition = bkEnd.Position;
                    }
                }
                // Drawn length plus the gaps to the nearest well blocks at both ends, e.g. 24.0 +
                // 0.8 + 0.7 = 25.5, which is compared with the labelled length using a 0.3
                // tolerance argument. A mismatch is only printed, and the row still records the
                // labelled length.
                double dblRealLength = pl.Length + dblCurveDist + dblSegemantDist;
                if (!MathKit.IsEqual(dblRealLength, dblDist, 0.3))
                {
                    Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
                    ed.WriteMessage("\n 真实长度为:({0},实际长度为{1})\n", dblRealLength, dblDist);
                }
                // Row names carry a 1-based index taken from list.Count, so numbering continues
                // across everything already in the shared list. Start positions use three
                // decimals, while end positions and lengths use one.
                list.Add(new CPipeInfo() { PipeName = sLayerName + (list.Count + 1).ToString(), StartPos = pl.StartPoint.ToString("f3", culture),
                    EndPos = pl.EndPoint.ToString("f1", culture), Length = dblDist.ToString("f1", culture), Diameter = sTextDiameter });
                dblSumLength += dblDist;
            }
            // The total row spans the run's start and end nodes, sums the labelled lengths, and
            // takes the next index in sequence.
            list.Add(new CPipeInfo() { PipeName = "合计" + sLayerName + (list.Count + 1).ToString(), StartPos = startNodePosition.ToString("f3", culture), 
                EndPos = endNodePosition.ToString("f1", culture), Length = dblSumLength.ToString("f1", culture), Diameter = sTextDiameter });
        }
        private void GetNearTextFromPLine(List<Polyline> listPlines, List<DBText> listText, ref List<DBText> listTextNear)
        {
            // Each text within 10 units of any polyline end is appended once, with break
            // preventing duplicates within this call; listTextNear is appended to, not cleared.
            foreach (var item in listText)
            {
                foreach (Polyline pl in listPlines)
                {
                    if (item.Position.DistanceTo(pl.StartPoint) < 10 || item.Position.DistanceTo(pl.EndPoint) < 10)
                    {
                        listTextNear.Add(item);
                        break;
                    }
                }
            }
        }
        private void GetRiverWidth(Transaction transaction, string sPLineLayer, Database db)
        {
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("en-US");
            //获取平面图标注
            TypedValue[] acTypValAr1 = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start , "DIMENSION"),
                    new TypedValue((int)DxfCode.LayerName,  "平面图标注"),
                };
            // Dimensions are read only from this fixed layer, whatever sPLineLayer holds.
            SelectionFilter acSelFtr1 = new SelectionFilter(acTypValAr1);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult result1 = ed.SelectAll(acSelFtr1);
            if (result1.Status != PromptStatus.OK)
                return;
            var lst1 = result1.Value.GetObjectIds();
            var doc1 = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            List<AlignedDimension> listDim = new List<AlignedDimension>();
            
            for (int i = 0; i < lst1.Length; i++)
            {
                // Dimensions of other kinds return null from the as cast and are skipped.
                AlignedDimension dim = (transaction.GetObject(lst1[i], OpenMode.ForRead) as AlignedDimension) ;
                if (dim == null)
                    continue;
                listDim.Add(dim);
            }
            // Exactly two aligned dimensions are required; otherwise width1 and width2 keep their
            // previous text.
            if (listDim.Count != 2)
                return;
            List<List<AlignedDimension>> groupedPlines = new List<List<AlignedDimension>>();
            // Only the first dimension is checked for "~". If it contains one it goes to width1;
            // otherwise the second fills width1 whatever its text.
            if (listDim[0].DimensionText.Contains("~") == true)
            {
                width1.Text = listDim[0].DimensionText;
                width2.Text = listDim[1].DimensionText;
            }
            else
            {
                width1.Text = listDim[1].DimensionText;
                width2.Text = listDim[0].DimensionText;
            }
        }
        /// <summary>
        /// 获取每组Pline. 方便正确匹配克
        /// </summary>
        /// <param name="listPlines"></param>
        /// <param name="groupedPlines"></param>
        /// <returns></returns>
        public bool GroupAllPlineByDepth(ref List<Polyline> listPlines, ref List<List<Polyline>> groupedPlines)
        {
            bool bfound = false;
            Polyline plFind = null;
            // Same recursive grouping as GroupAllPline, with matching start X in place of touching
            // ends as the criterion; the loop runs backwards for the same reason.
            for (int i = listPlines.Count - 1; i >= 0; i--)
            {
                plFind = listPlines[i];
                foreach (var item in groupedPlines)
                {
                    if (IsEqualStartPointInGroup(plFind, item))
                    {
                        item.Add(plFind);
                        listPlines.Remove(plFind);
                        bfound = true;
                        break;//找到分组
                    }
                }
            }
            // With no match in this pass, the element at index 0 seeds a new group, and the
            // recursion repeats until listPlines is empty.
            if (!bfound)
            {
                //创建分组
                List<Polyline> arrs = new List<Polyline>();
                arrs.Add(plFind);
                groupedPlines.Add(arrs);
                listPlines.Remove(plFind);
                if (listPlines.Count > 0)
                {
                    GroupAllPlineByDepth(ref listPlines, ref groupedPlines);
                }
            }
            if (listPlines.Count > 0)
            {
                GroupAllPlineByDepth(ref listPlines, ref groupedPlines);
            }
            return true;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string sLayerName = "污水主管";
            var layerEntitys = AppConfigLayerTools.GetLayerEntitys();
            LayerConfigEntity lO = layerEntitys.FirstOrDefault(o => o.key == 1);
            sLayerName = lO.name;  //图纸文档中污水窨井间连管层
            string sLayerNameMaterial = lO.LineType;
            lO = layerEntitys.FirstOrDefault(o => o.key == 2);
            string sLayerHoustName = lO.name;
            lO = layerEntitys.FirstOrDefault(o => o.key == 3);
            string sLayerHoustNumName = lO.name;
            // Clears the static rows shared by every instance of the window before new values are
            // read.
            list.Clear();
            var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            // GetText opens entities through ObjectId.GetObject, which needs this transaction as
            // the top transaction; committing writes nothing because only reads happen inside.
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                GetText("桩号标注");
                transaction.Commit();
            }
        }

        /// <summary>
        /// 窗口关闭时触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Queues the LISP string on the active document's command line; the flags activate the
            // document, do not wrap up an inactive one, and echo the string.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
    }

}
