/*
 * Reads plan data from the active AutoCAD drawing into the rows of a WPF grid, then exports those
 * rows to a bdb file. Button_Click hides the window and asks CommonDeal for a window selection. It
 * then exports the entities of one layer to a DWG and, inside one transaction, fills the static
 * listGalPlanInfo through CollectZhuhanghao and CollectDimInfo. Button_output checks the project
 * name, that rows exist and that a plot style is chosen, then passes the export to
 * OutputBdbManager. The table-reading helpers work as a chain: they locate a header text, find the
 * lines that bound its cell, and read the texts inside the polygon those lines form.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using CurveModelHelperTrans;
using GeolibAdapter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AutoCAD;
using MeldaVel.interactive.input;

namespace MeldaVel
{
    /// <summary>
    /// FormCollectGalleryPlan.xaml 的交互逻辑
    /// </summary>
    public partial class FormCollectGalleryPlan : Window
    {
        /// <summary>
        /// Static, so its value outlives the window; Button_Click and Button_output both overwrite
        /// it from the projectName text box before use.
        /// </summary>
        public static string sProjectName = null;
        /// <summary>
        /// Static rows shown in Grid1 and shared by every instance of the window; each row's index
        /// is set to Count + 1 when added, so indexes are 1-based and follow insertion order.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listGalPlanInfo = new ObservableCollection<CCoutInfo>();

        private void ClearData()
        {
            listGalPlanInfo.Clear();
        }

        /// <summary>
        /// Returns true after warning the user when no row has been collected, and Button_output
        /// then stops; any non-zero row count passes.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listGalPlanInfo.Count == 0)
            {
                MessageBox.Show("【管廊标准段信息】这个表必须都有数据才可以导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }

            return false;
        }

        //数字参数用美国格式，可以较为稳定的解析
        CultureInfo cultures = new CultureInfo("en-US");

        /// <summary>
        /// Binds the grid to the shared static collection and then empties it, so opening a new
        /// window drops rows left by an earlier one.
        /// </summary>
        public FormCollectGalleryPlan()
        {
            InitializeComponent();

            Grid1.DataContext = listGalPlanInfo;

            projectName.Text = "";
            ClearData();

            Document _doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            AcadDocument m_AcadDocument = (AcadDocument)_doc.GetAcadDocument();
            // The plot style table names of the active layout are read through the COM document
            // object and become the combo's items.
            string[] style_sheet_list = m_AcadDocument.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = style_sheet_list;
            ComboStyleSheet.Text = "monochrome.ctb";

            this.KeyDown += new KeyEventHandler(this.SignatureWindow_KeyDown);

            this.SizeChanged += MainWindow_Resize;
        }

        /// <summary>
        /// Keeps stack1 as wide as the window; while maximized it uses a fixed 1940 instead of
        /// Width.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            if (WindowState == WindowState.Maximized)
            {
                stack1.Width = (double)1940;
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {

            // On close, the string is queued to the active document's command line with echo on;
            // it runs after control returns to AutoCAD, not inside this handler.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)" + "\n", true, false, true);//向命令行发送命令
        }

        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Escape closes the window, which also raises the Closed event handled by Window_Closed.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            bool result = (e.Key == Key.Escape);
            if (result)
            {
                if (this != null)
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// Returns the TEXT entities on layer sText that lie inside the window held by
        /// CommonDeal.m_pLeftDown and CommonDeal.m_ptRightUp. Only strings containing "+" are kept,
        /// and texts closer than 0.1 to one already kept are dropped.
        /// </summary>
        public List<DBText> GetText(string sText)
        {
            List<DBText> listText = new List<DBText>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor edt = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // 设置过滤条件
            TypedValue[] filter_list = new TypedValue[2]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName,sText)
            };
            SelectionFilter filter = new SelectionFilter(filter_list);
            // SelectWindow picks only entities fully inside the rectangle; if the status is not
            // OK, for example because nothing matches, the method returns an empty list.
            PromptSelectionResult selRes = edt.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);

            if (selRes.Status == PromptStatus.OK)
            {
                ObjectId[] idarray = selRes.Value.GetObjectIds();
                for (int i = 0; i < idarray.Length; i++)
                {
                    DBText ptext;
                    // ObjectId.GetObject opens through the current top transaction, so one must
                    // already be open; Button_Click opens it around CollectZhuhanghao, which calls
                    // this method.
                    DBObject obj = idarray[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    ptext = (DBText)obj;
                    if (ptext.TextString.Contains("+"))
                    {
                        // Deduplicates by position: with one label kept at (100,0), a second at
                        // (100.05,0) is 0.05 away and is skipped, while one at (100.2,0) is added.
                        DBText result = listText.Find(tt => tt.Position.DistanceTo(ptext.Position) < 0.1);
                        if (result == null)
                            listText.Add(ptext);
                    }
                }
            }

            return listText;
        }

        /// <summary>
        /// Searches all TEXT entities on layer sTextLayer in the whole drawing and returns the
        /// first, in selection order, whose string contains sText; it returns null when there is no
        /// match or the selection fails.
        /// </summary>
        public DBText GetTextContain(string sTextLayer, string sText)
        {
            List<DBText> listText = new List<DBText>();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor edt = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // 设置过滤条件
            TypedValue[] filter_list = new TypedValue[2]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName,sTextLayer)
            };
            SelectionFilter filter = new SelectionFilter(filter_list);
            PromptSelectionResult selRes = edt.SelectAll(filter);

            if (selRes.Status == PromptStatus.OK)
            {
                ObjectId[] idarray = selRes.Value.GetObjectIds();
                for (int i = 0; i < idarray.Length; i++)
                {
                    DBObject obj = idarray[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    DBText ptext = (DBText)obj;
                    if (ptext.TextString.Contains(sText))
                        return ptext;
                }
            }

            return null;
        }
        // 将获取的多个数据分开
        public Dictionary<string, string> SplitText(DBText pText)
        {
            // Pulls a value for each of four fixed keys out of one text string; keys that are
            // absent are left out of the dictionary, and since the keys are distinct, Add never
            // meets a duplicate.
            Dictionary<string, string> listContent = new Dictionary<string, string>();
            string str = pText.TextString;

            List<string> listKey = new List<string>() { "结构安全等级", "使用年限", "抗震设防分类", "抗震设防烈度" };
            foreach (string sName in listKey)
            {
                if (str.Contains(sName))
                {
                    int iPos1 = str.IndexOf(sName);
                    int iPos2 = iPos1 + sName.Length;
                    // A value runs from the end of the key's first occurrence to the next
                    // full-width comma, or failing that the next ".", or failing both the end of
                    // the string.
                    int iPos3 = str.IndexOf("，", iPos1);
                    if (iPos3 < 0)
                        iPos3 = str.IndexOf(".", iPos1);
                    if (iPos3 < 0)
                        iPos3 = str.Length;
                    // Example: "使用年限50年，抗震设防分类丙类" gives 使用年限 → "50年", ending at the comma, and
                    // 抗震设防分类 → "丙类", ending at the end of the string.
                    string sKey = str.Substring(iPos2, iPos3 - iPos2);

                    listContent.Add(sName, sKey);
                }
            }
            return listContent;
        }
        // 获取最高的楼
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // For each column header in strListContent, finds the header text nearest the table
            // title, then the horizontal lines above and below it (type 1) and the vertical lines
            // to its right and left (type 2). It reads that column's texts from top to bottom. The
            // "名称" column fills the names and any other header fills the heights; the result pairs
            // the largest height with the name at the same row position.
            List<string> listEName = new List<string>();
            List<string> listHeight = new List<string>();
            foreach (string s in strListContent)
            {
                DBText pText = GetTargerText(sTextLayer, strTable, s);
                List<Curve> line1 = GetNearrestLine(sPLineLayer, pText, 1);
                List<Curve> line2 = GetNearrestLine(sPLineLayer, pText, 2);
                // The polygon begins at the points on the lower horizontal line nearest the start
                // points of the right and left vertical lines, then runs to the end points of the
                // left and right vertical lines. It therefore spans the column below the header
                // row, as far as those lines reach.
                Point3d point1 = line1[1].GetClosestPointTo(line2[0].StartPoint, false);
                Point3d point2 = line1[1].GetClosestPointTo(line2[1].StartPoint, false);

                Point3dCollection ptCollection = new Point3dCollection(new Point3d[]
                {
                                        point1,point2,line2[1].EndPoint,line2[0].EndPoint
                });

                if (s == "名称")
                    listEName = GetTextInEdge("PUB_TAB", ptCollection, "Y");
                else
                    listHeight = GetTextInEdge("PUB_TAB", ptCollection, "Y");
            }

            List<string> listNew = new List<string>(listHeight);
            // Sorts a copy of the heights by numeric value in descending order, so the original
            // list keeps the row order it shares with the names; any entry that double.Parse
            // rejects throws here.
            listNew.Sort((a, b) =>
            {
                return double.Parse(b).CompareTo(double.Parse(a));
            });
            // Example: heights ["24.5","36","18"] sort to ["36","24.5","18"]; "36" sits at index 1
            // of the original list, so the result is names[1] and "36".
            int index = listHeight.IndexOf(listNew[0]);
            List<string> res = new List<string>() { listEName[index], listHeight[index] };
            return res;
        }

        /// <summary>
        /// Finds strContent nearest the strTable title and the horizontal lines above and below it.
        /// It then reads the row's PUB_TAB texts from left to right and returns the one right after
        /// strContent. The result is "" when the label is not found, or when nothing follows it.
        /// </summary>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            DBText pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null)
                return "";
            List<Curve> line1 = GetNearrestLine(sPLineLayer, pText, 1);
            // The four corners are the start and end of the upper line, then the end and start of
            // the lower line, so the polygon follows the row between the two lines.
            Point3dCollection ptCollection = new Point3dCollection(new Point3d[]
                                             {
                line1[0].StartPoint,
                line1[0].EndPoint,
                line1[1].EndPoint,
                line1[1].StartPoint
                                             });
            List<string> listText = GetTextInEdge("PUB_TAB", ptCollection, "X");

            return GetNextString(listText, strContent);
        }
        /// <summary>
        /// Scans every TEXT entity in the drawing. An exact match of sOriginalText becomes the
        /// anchor, and the last such match found wins. Exact matches of sTargerText are candidates,
        /// and the candidate closest to the anchor is returned. The result is null if there is no
        /// anchor or no candidate.
        /// </summary>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            List<DBText> listText = new List<DBText>();
            DBText text = null;
            DBText res = null;
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor edt = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            // 设置过滤条件
            TypedValue[] filter_list = new TypedValue[1]
            {
                new TypedValue((int)DxfCode.Start, "TEXT")
            };
            SelectionFilter filter = new SelectionFilter(filter_list);
            PromptSelectionResult selRes = edt.SelectAll(filter);
            if (selRes.Status == PromptStatus.OK)
            {
                ObjectId[] idarray = selRes.Value.GetObjectIds();
                for (int i = 0; i < idarray.Length; i++)
                {
                    DBObject obj = idarray[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    DBText ptext = (DBText)obj;
                    if (ptext.TextString == sOriginalText)
                        text = ptext;
                    else if (ptext.TextString == sTargerText)
                        listText.Add(ptext);
                }
            }

            if (listText.Count == 0 || text == null)
                return null;
            // Starts from the first candidate's distance; because the test is <=, a later
            // candidate at an equal distance replaces an earlier one.
            double minDistance = (double)listText[0].Position.DistanceTo(text.Position);
            foreach (DBText pText in listText)
            {
                if (pText.Position.DistanceTo(text.Position) <= minDistance)
                {
                    res = pText;
                    minDistance = (double)pText.Position.DistanceTo(text.Position);
                }
            }

            return res;
        }
        /// <summary>
        /// Returns two curves near pText from the LINE and LWPOLYLINE entities on sPLineLayer. For
        /// iType 1, index 0 is the closest whose start point is at or above the text and index 1
        /// the closest at or below it. For iType 2, index 0 is the closest at or right of the text
        /// and index 1 at or left of it. Either entry is null when no curve qualifies.
        /// </summary>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            Curve line1 = null;
            Curve line2 = null;

            Editor edt = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // 设置过滤条件
            TypedValue[] filter_list = new TypedValue[] {
                    new TypedValue((int)DxfCode.Operator, "<or"), // 相当于 or 命令
                    new TypedValue((int)DxfCode.Operator, "<and"),
                    new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                    new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                    new TypedValue((int)DxfCode.Operator, "and>"),
                    new TypedValue((int)DxfCode.Operator, "<and"),
                    new TypedValue((int)DxfCode.Start, "LINE"),
                    new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                    new TypedValue((int)DxfCode.Operator, "and>"),
                    new TypedValue((int)DxfCode.Operator, "or>")};

            // The nested operator groups select LWPOLYLINE on the layer OR LINE on the layer; both
            // kinds are then used through their Curve start and end points only.
            SelectionFilter filter = new SelectionFilter(filter_list);
            PromptSelectionResult selRes = edt.SelectAll(filter);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            if (selRes.Status == PromptStatus.OK)
            {
                ObjectId[] idarray = selRes.Value.GetObjectIds();
                // The transaction only reads and is disposed without Commit, which aborts it; no
                // change to the drawing is involved.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    for (int i = 0; i < idarray.Length; i++)
                    {
                        Entity entity = trans.GetObject(idarray[i], OpenMode.ForRead, true) as Entity;
                        if (entity == null)
                        {
                            continue;
                        }
                        Curve line = (Curve)entity;
                        // Type 1 keeps only curves whose X span covers the text's X, i.e. lines
                        // crossing above or below the text. Example: with the text at (50,20), a
                        // line from (0,30) to (100,30) counts and one from (60,30) to (100,30) is
                        // skipped.
                        if (iType == 1)
                        {
                            if (line.StartPoint.X < pText.Position.X && line.EndPoint.X < pText.Position.X
                                || line.StartPoint.X > pText.Position.X && line.EndPoint.X > pText.Position.X)
                                continue;
                            if (line1 == null && line.StartPoint.Y >= pText.Position.Y)
                                line1 = line;
                            if (line2 == null && line.StartPoint.Y <= pText.Position.Y)
                                line2 = line;
                            // A first match is stored before the distance test, so the test
                            // compares it with itself and keeps it. After that, only a start point
                            // at least as close, in Y, replaces the stored line. Since the checks
                            // are <=, a later curve at an equal distance wins.
                            if (line.StartPoint.Y >= pText.Position.Y && line.StartPoint.Y - pText.Position.Y <= line1.StartPoint.Y - pText.Position.Y)
                            {
                                line1 = line;
                            }
                            else if (line.StartPoint.Y <= pText.Position.Y && pText.Position.Y - line.StartPoint.Y <= pText.Position.Y - line2.StartPoint.Y)
                            {
                                line2 = line;
                            }
                        }
                        else if (iType == 2)
                        {
                            // Type 2 mirrors type 1 with the axes swapped: curves whose Y span
                            // covers the text's Y, ranked by the X distance of their start point
                            // to the right and to the left.
                            if (line.StartPoint.Y < pText.Position.Y && line.EndPoint.Y < pText.Position.Y
                                || line.StartPoint.Y > pText.Position.Y && line.EndPoint.Y > pText.Position.Y)
                                continue;
                            if (line1 == null && line.StartPoint.X >= pText.Position.X)
                                line1 = line;
                            if (line2 == null && line.StartPoint.X <= pText.Position.X)
                                line2 = line;
                            if (line.StartPoint.X >= pText.Position.X && line.StartPoint.X - pText.Position.X <= line1.StartPoint.X - pText.Position.X)
                            {
                                line1 = line;
                            }
                            else if (line.StartPoint.X <= pText.Position.X && pText.Position.X - line.StartPoint.X <= pText.Position.X - line2.StartPoint.X)
                            {
                                line2 = line;
                            }
                        }
                    }
                }
            }

            // Callers index [0] and [1] directly, so both lines must be found for the text they
            // pass.
            return new List<Curve>() { line1, line2 };
        }
        /// <summary>
        /// Collects the strings of TEXT entities on sTextLayer that lie wholly inside the polygon
        /// ptsCrossing. Any strSortBy other than "X" or "Y" keeps selection order.
        /// </summary>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            List<string> listContent = new List<string>();

            List<DBText> listText = new List<DBText>();
            TypedValue[] filter_list = new TypedValue[2]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextLayer)
            };
            SelectionFilter filter = new SelectionFilter(filter_list);

            Editor edt = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            // SelectWindowPolygon takes only entities fully inside the polygon, so a text touching
            // a boundary line is left out.
            PromptSelectionResult selRes = edt.SelectWindowPolygon(ptsCrossing, filter);
            if (selRes.Status == PromptStatus.OK)
            {
                ObjectId[] idarray = selRes.Value.GetObjectIds();
                for (int i = 0; i < idarray.Length; i++)
                {
                    DBObject obj = idarray[i].GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    DBText ptext = (DBText)obj;
                    listText.Add(ptext);
                }
            }

            // "X" orders left to right for reading a row; "Y" orders from the highest Y down for
            // reading a column from top to bottom.
            if (strSortBy == "X")
            {
                listText.Sort((a, b) =>
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                listText.Sort((a, b) =>
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }

            foreach (DBText pText in listText)
            {
                listContent.Add(pText.TextString);
            }

            return listContent;
        }
        /// <summary>
        /// Returns the string right after the first exact match of strText. Example:
        /// ["面积","1200","m2"] with "面积" gives "1200", while a match in the last slot or no match
        /// gives "".
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            int index = listTextString.IndexOf(strText);
            if (index > -1 && index < listTextString.Count - 1)
            {
                return listTextString[index + 1];
            }
            return string.Empty;
        }


        /// <summary>
        /// Both viewport transform helpers read this field's properties directly, so it must refer
        /// to a viewport before either is called.
        /// </summary>
        Viewport m_vp = null;
        //投影到ViewPort,规划没用到
        private Point2d TransMovePointbyViewPort_2d(Point2d ptModelSpace)
        {
            //模型空间  视口一 观察中...  
            // 规划审查局确认的移动方法:
            //规划的局部坐标目标位置 - PlaneTo2dPosPoint + 平移向量 = 目标坐标点的和
            //目标位置 - 平移向量 = 目标点的差     
            //PlaneTo2dPosPoint = 视口一.CentePoint = 0,0                    
            //视心观察方向====== 模型空间的视口一.ViewCenter再Z方向上+ 1            
            Point3d pt = m_vp.CenterPoint;
            // Maps a model-space point to paper space through m_vp, using only X and Y with Z
            // taken as 0; the matrix steps below are the same as in TransMovePointbyViewPort.
            Point2d ppp = new Point2d(pt.X, pt.Y);
            Point2d vp2Center = m_vp.ViewCenter;
            Vector2d disMoveVec = vp2Center - ppp;
            Point2d ptShow = ptModelSpace - disMoveVec;

            Viewport acaVwprt = m_vp; //得到传入的多视口
            Point3d v_p;  //CenterPoint Gets and sets the center point of this Viewport as a Point3d.
            Vector3d v_cp; //ViewDirection : Gets and sets the direction of view for this Viewport. It is a Vector3d.
            Point2d v_cp1; //ViewCenter : Gets and sets the center for this Viewport as a Point2d.
            Point3d v_cp2; //ViewTarget Gets and sets the target point for this Viewport as a Point3d.
            double v_p1; //TwistAngle  Gets and sets the twist angle for this Viewport in radians.
            double v_p2; //ViewHeight   Gets and sets the height of the view to be  displayed in this Viewport.
            double v_p3; //Width

            Matrix3d mtx_wc_2_mspace, mtx_wc_2_pspace, mtx_trans;  //  matVwTran 最好命名成这样.

            v_p = acaVwprt.CenterPoint;
            v_cp = acaVwprt.ViewDirection;
            v_cp1 = acaVwprt.ViewCenter;
            v_cp2 = acaVwprt.ViewTarget;
            v_p1 = acaVwprt.TwistAngle;
            v_p2 = acaVwprt.ViewHeight;
            v_p3 = acaVwprt.ViewHeight * acaVwprt.Width / acaVwprt.Height;

            //如下代码参考了AutoCAD帮助
            //变换操作应该从下向上读: 
            //1. 将视点目标旋转到模型空间Z轴 
            mtx_wc_2_pspace = Matrix3d.PlaneToWorld(v_cp);
            // Together with the next line, this builds the DCS-to-WCS matrix: plane of the view
            // direction, then moved to the view target, then rotated by the negative twist about
            // the view direction through the target.
            mtx_wc_2_pspace = mtx_wc_2_pspace.PreMultiplyBy(Matrix3d.Displacement(v_cp2 - Point3d.Origin));
            mtx_wc_2_pspace = mtx_wc_2_pspace.PreMultiplyBy(Matrix3d.Rotation(-v_p1, v_cp, v_cp2));
            //2. 将视窗中心移到原点   
            mtx_wc_2_mspace = Matrix3d.Displacement(v_p - new Point3d(v_cp1.X, v_cp1.Y, 0));
            //3. 规格化（似乎只是将图像沿z轴方向转换）   
            mtx_wc_2_mspace = mtx_wc_2_mspace.PreMultiplyBy(Matrix3d.Scaling(acaVwprt.Height / acaVwprt.ViewHeight, v_p));
            // Inverting the DCS-to-WCS matrix takes a model point into view coordinates. The next
            // step first moves the view center onto CenterPoint and then scales about CenterPoint
            // by Height / ViewHeight. Example: a viewport 100 units high showing 1000 model units
            // scales by 0.1.
            mtx_trans = mtx_wc_2_pspace.Inverse();
            mtx_trans = mtx_trans.PreMultiplyBy(mtx_wc_2_mspace);

            Point3d ptForMatrix = new Point3d(ptModelSpace.X, ptModelSpace.Y, 0);
            ptForMatrix = ptForMatrix.TransformBy(mtx_trans);

            return new Point2d(ptForMatrix.X, ptForMatrix.Y);
        }

        /// <summary>
        /// Same transform as the 2d version, but the full Point3d, including Z, is passed through
        /// the matrix and returned.
        /// </summary>
        private Point3d TransMovePointbyViewPort(Point3d ptModelSpace)
        {
            Viewport acaVwprt = m_vp;
            //模型空间  视口一 观察中...  
            // 规划审查局确认的移动方法:
            //规划的局部坐标目标位置 - PlaneTo2dPosPoint + 平移向量 = 目标坐标点的和
            //目标位置 - 平移向量 = 目标点的差     
            //PlaneTo2dPosPoint = 视口一.CentePoint = 0,0                    
            //视心观察方向====== 模型空间的视口一.ViewCenter再Z方向上+ 1            
            Point3d pt = acaVwprt.CenterPoint;
            Point2d ptViewCenter = acaVwprt.ViewCenter;
            Point3d pt3dViewCenter = new Point3d(ptViewCenter.X, ptViewCenter.Y, 0);
            Vector3d disMoveVec = pt3dViewCenter - pt;
            Point3d ptShow = ptModelSpace - disMoveVec;

            Viewport vp = acaVwprt; //得到传入的多视口

            Vector3d v_cp; //ViewDirection : Gets and sets the direction of view for this Viewport. It is a Vector3d.
            Point2d v_cp1; //ViewCenter : Gets and sets the center for this Viewport as a Point2d.
            Point3d v_cp2; //ViewTarget Gets and sets the target point for this Viewport as a Point3d.
            double v_p1; //TwistAngle  Gets and sets the twist angle for this Viewport in radians.
            double v_p2; //ViewHeight   Gets and sets the height of the view to be  displayed in this Viewport.
            double v_p3; //Width

            Matrix3d mtx_wc_2_mspace, mtx_wc_2_pspace, mtx_trans;

            pt = vp.CenterPoint;
            v_cp = vp.ViewDirection;
            v_cp1 = vp.ViewCenter;
            v_cp2 = vp.ViewTarget;
            v_p1 = vp.TwistAngle;
            v_p2 = vp.ViewHeight;
            v_p3 = vp.ViewHeight * vp.Width / vp.Height;

            //如下代码参考了AutoCAD帮助
            //变换操作应该从下向上读: 
            //1. 将视点目标旋转到模型空间Z轴 
            mtx_wc_2_pspace = Matrix3d.PlaneToWorld(v_cp);
            mtx_wc_2_pspace = mtx_wc_2_pspace.PreMultiplyBy(Matrix3d.Displacement(v_cp2 - Point3d.Origin));
            mtx_wc_2_pspace = mtx_wc_2_pspace.PreMultiplyBy(Matrix3d.Rotation(-v_p1, v_cp, v_cp2));
            //2. 将视窗中心移到原点   
            mtx_wc_2_mspace = Matrix3d.Displacement(pt - new Point3d(v_cp1.X, v_cp1.Y, 0));
            //3. 规格化（似乎只是将图像沿z轴方向转换）   
            mtx_wc_2_mspace = mtx_wc_2_mspace.PreMultiplyBy(Matrix3d.Scaling(vp.Height / vp.ViewHeight, pt));
            // The order matters: WCS to DCS first (the inverse), then the view-to-paper step
            // pre-multiplied, so the view-to-paper step applies last.
            mtx_trans = mtx_wc_2_pspace.Inverse();
            mtx_trans = mtx_trans.PreMultiplyBy(mtx_wc_2_mspace);

            ptModelSpace = ptModelSpace.TransformBy(mtx_trans);

            return ptModelSpace;
        }
        /// <summary>
        /// Returns the distance from ptNow to the polyline directly above it, measured along +Y,
        /// divided by a unit length of 1.0. The result is -1.0 when no segment yields an
        /// intersection.
        /// </summary>
        private double CallZhuangDepth(Point3d ptNow, Polyline plineRef)
        {
            int numVerts = plineRef.NumberOfVertices;
            double dUnitlen = 1.0;
            double dResult = 1.0;
            for (int nVert = 0; nVert < numVerts - 1; nVert++)
            {
                LineSegment3d segline = plineRef.GetLineSegmentAt(nVert);
                // A segment is tried only when ptNow.X lies between its start X and end X within
                // 0.01; this test needs start X ≤ end X, so segments drawn right to left do not
                // match.
                if (MathKit.Greaterthan_Or_Equal(ptNow.X, segline.StartPoint.X, 0.01) && MathKit.Lessthan_Or_Equal(ptNow.X, segline.EndPoint.X, 0.01))
                {
                    XDBBoundLine resultPline1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(segline.StartPoint, segline.EndPoint);
                    // The probe runs 10 units from ptNow along +Y; the first segment for which
                    // getInterPoint reports an intersection ends the search.
                    XDBBoundLine resultPline2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptNow, ptNow + 10 * Vector3d.YAxis);
                    XDBXYZ ptCrossText = new XDBXYZ();
                    bool isIn = GeolibAdapter.CGeo.getInterPoint(resultPline1, resultPline2, ptCrossText);

                    if (isIn)
                    {
                        Point3d pt3dEnd = CurveModelHelperTrans.CurveModelTransHelper.trans2Point3d(ptCrossText);
                        return dResult = ptNow.DistanceTo(pt3dEnd) / dUnitlen;
                    }
                }
            }
            return -1.0;
        }

        /// <summary>
        /// Adds up to three rows: first and last station labels, then start and end coordinates and
        /// the length of the first polyline on the side-line layer. It adds nothing when fewer than
        /// two labels are found.
        /// </summary>
        private void CollectZhuhanghao()
        {
            //所有桩号
            List<DBText> listZhuanghao = new List<DBText>();
            // GetText opens objects with ObjectId.GetObject, so this must run inside the
            // transaction opened by Button_Click.
            listZhuanghao = GetText("规划审查_桩号标注");
            if (listZhuanghao.Count < 2)
            {
                return;
            }

            // Sorting by X makes the leftmost label the start station and the rightmost the end
            // station.
            listZhuanghao.Sort((x, y) =>
            {
                return x.Position.X.CompareTo(y.Position.X);
            });

            string sName = "";
            // Example: labels "A+000" at x=10 and "A+500" at x=510 give "A+000 , A+500".
            sName = string.Format("{0} , {1}", listZhuanghao.First().TextString, listZhuanghao.Last().TextString);
            listGalPlanInfo.Add(new CCoutInfo() { index = listGalPlanInfo.Count + 1, name = "起终点桩号", content = sName });

            
            string sCoordinate = "";
            // Only the first returned polyline is used because of the break below; a null result
            // adds no coordinate or length rows.
            List<Polyline> listResults = CommonDeal.GetPlines(true, "规划审查_管廊定侧线", "", "");
            if (listResults != null)
            {
                foreach(Polyline pline in listResults)//管廊定侧线
                {
                    Point3d startPt1 = pline.StartPoint;
                    Point3d endPt1 = pline.EndPoint;
                    string sStartPt1 = startPt1.ToString("f1", cultures);
                    string sEndPt1 = endPt1.ToString("f1", cultures);

                    //查看桩号是否从小到大，进行相应的坐标输出
                    double len1 = startPt1.DistanceTo(listZhuanghao.First().Position);
                    // Orientation: if the polyline's start point is closer to the first label than
                    // to the last, start is written first; otherwise the end point is. Example:
                    // distances 5 and 800 keep start first.
                    double len2 = startPt1.DistanceTo(listZhuanghao.Last().Position);
                    if (len1 < len2)
                    {
                        sCoordinate = string.Format("{0}  {1}", sStartPt1, sEndPt1);
                    }
                    else
                    {
                        sCoordinate = string.Format("{0}  {1}", sEndPt1, sStartPt1);
                    }
                    
                    listGalPlanInfo.Add(new CCoutInfo() { index = listGalPlanInfo.Count + 1, name = "起终点坐标", content = sCoordinate });
                    // Point3d.ToString and Length are formatted with "f1" in the en-US culture, so
                    // the values carry one decimal and use "." as the separator.
                    listGalPlanInfo.Add(new CCoutInfo() { index = listGalPlanInfo.Count + 1, name = "管廊定侧线长度", content = pline.Length.ToString("f1", cultures) });
                    break;
                }
            }
        }

        //管廊定侧线相对于道路中线垂距标注
        private void CollectDimInfo(Database db)
        {
            // Adds one row listing the measurements of the aligned dimensions on "规划审查_距离标注",
            // comma-separated; it adds no row when there are none.
            List<AlignedDimension> listHuizhuangLine = new List<AlignedDimension>();
            CommonDeal.GetAlignedDimensions("规划审查_距离标注", db, listHuizhuangLine, null, true);
            if (listHuizhuangLine.Count == 0)
                return;

            listHuizhuangLine.Sort((x, y) =>
            {
                // The negated comparison orders by DimLinePoint.X from largest to smallest, i.e.
                // right to left.
                return -x.DimLinePoint.X.CompareTo(y.DimLinePoint.X);
            });

            string strGllxdd = "";
            foreach (AlignedDimension AlignDim in listHuizhuangLine)
            {
                // Example: 8.0 at X=100 and 12.34 at X=50 give "8.0,12.3" once the trailing comma
                // is cut off below.
                string strTemp1 = AlignDim.Measurement.ToString("f1", cultures);
                strGllxdd = strGllxdd + strTemp1 + ",";
            }
            if (strGllxdd.Length > 1)
            {
                strGllxdd = strGllxdd.Substring(0, strGllxdd.Length - 1);
            }
            listGalPlanInfo.Add(new CCoutInfo() { index = listGalPlanInfo.Count + 1, name = "管廊定侧线相对于道路中心线距离", content = strGllxdd });
        }

        /// <summary>
        /// Hides the window so the user can select in the drawing, and shows it again if
        /// CommonDeal.GetEntityByWindow returns false. The rows are cleared and refilled on every
        /// run, and the status turns green only when at least one row results.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Hide();
            sProjectName = projectName.Text;
            listGalPlanInfo.Clear();//每次清空重写添加

            Color clr = Color.FromRgb(255, 0, 0);//红色
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(clr);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            if (!CommonDeal.GetEntityByWindow())
            {
                Show();
                return;
            }

            bool isHuiZhuang = false;
            //导出登图数据
            try
            {
                // The DWG goes into the gallery-plan export folder; a failure is only written to
                // the command line and does not stop the collection below.
                string sPath = "登图文件.dwg";
                sPath = OutputBdbManager.GetExportFolder(BdbProfessionType.e_Gallery_Plan) + sPath;
                CommonDeal.ExportEntityByLayer("规划审查_管廊定侧线", sPath);
            }
            catch (System.Exception ex)
            {
                doc.Editor.WriteMessage("\n导出登图捕捉到异常：");
                doc.Editor.WriteMessage(ex.Message);
            }
            Show();
            // The transaction is what lets the collection methods open objects with
            // ObjectId.GetObject; they only read, and the commit closes it.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                CollectZhuhanghao();
                CollectDimInfo(db);
                trans.Commit();
            }

            if (listGalPlanInfo.Count > 0)
            {
                status1.Text = "提取成功";
                clr = Color.FromRgb(0, 255, 0);//绿色
                status1.Foreground = new SolidColorBrush(clr);
            }
        }

        /// <summary>
        /// Export needs, in this order, a non-empty project name, at least one collected row and a
        /// selected plot style; each failed check shows a warning and exports nothing.
        /// </summary>
        private void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                if (IsHaveNullDatas())
                    return;
                // Uses the combo's selected item, not its typed text; with nothing selected the
                // style is "" and the next check stops the export.
                CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem?.ToString() ?? "";
                if (CommonDeal.m_StyleSheet.Length == 0)
                {
                    MessageBox.Show("未选择打印样式，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    string sProjectType = @"_平面.bdb";
                    // The file name is the project name plus "_平面.bdb", and the chosen plot style
                    // is passed along through CommonDeal.m_StyleSheet.
                    OutputBdbManager.exportbdbByType(BdbProfessionType.e_Gallery_Plan, false, sProjectName + sProjectType, sProjectType, CommonDeal.m_StyleSheet);
                }
            }
        }

        private struct BuildingHeight
        {
            private string strName;
            private double dHeight;
        }
    }
}
