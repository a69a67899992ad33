/*
 * Collects table and note data from the active AutoCAD drawing into four static observable lists,
 * then hands them to an export step. The window binds those lists to four grids. The collect
 * button hides the window and lets CommonDeal pick entities by window. It then writes the
 * boundary-layer entities to a DWG file and runs the four collectors inside one transaction. Each
 * table collector finds a title text, locates the header cells under it, and walks down the
 * serial-number column with GetInteractText to find the rows. It reads each column within the
 * left/right range given by the horizontal table lines. The export button checks the project name,
 * the first three lists and the plot style, then opens a modal self-check window before
 * OutputBdbManager exports.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Controls;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using MeldaVel.interactive.input;
using GeolibAdapter;

namespace MeldaVel
{
    /// <summary>
    /// FormZhanfang.xaml 的交互逻辑
    /// </summary>
    public partial class FormZhanfang : System.Windows.Window
    {
        /// <summary>
        /// The lists are static, so the data outlives any one window instance. Every instance
        /// shares it, and the constructor's call to ClearData wipes it each time the window opens.
        /// Each list is the DataContext of one grid. Collectors number new rows as Count + 1, so
        /// the lists must be cleared before a collect pass.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listZhanfang_MainInfo = new ObservableCollection<CNamesInfo>();
        public static ObservableCollection<CNamesInfo> listZhanfang_BuildingInfo = new ObservableCollection<CNamesInfo>();
        public static ObservableCollection<CPointInfo> listZhanfang_PointInfo = new ObservableCollection<CPointInfo>();
        public static ObservableCollection<CCoutInfo> listZhanfang_DesignInfo = new ObservableCollection<CCoutInfo>();
        /// <summary>
        /// Filled from the projectName text box by both the collect and the export buttons. It
        /// holds whatever was typed at the last click.
        /// </summary>
        public static string sProjectName;

        /// <summary>
        /// Returns true, after showing a warning box, when the indicator, building or point list is
        /// empty. The design-info list is not checked, so an export can go ahead with no design
        /// rows.
        /// </summary>
        private bool IsHaveNullDatas()
        {
            if (listZhanfang_MainInfo.Count == 0 ||
                listZhanfang_BuildingInfo.Count == 0 ||
                listZhanfang_PointInfo.Count == 0)
            {
                System.Windows.MessageBox.Show("【站房指标表】、【建筑物一览表】、【坐标点】这三个表必须都有数据才可以导出！", "提示",
                                               MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return true;
            }

            return false;
        }

        private Viewport m_vp = null;
        /// <summary>
        /// Binding must happen after InitializeComponent creates the grids. ClearData runs next, so
        /// opening a new window discards rows collected by an earlier one. The plot style names
        /// come from the active layout through the COM document, so an active document is required.
        /// Button_output reads ComboStyleSheet.SelectedItem, not the Text set here.
        /// </summary>
        public FormZhanfang()
        {
            this.InitializeComponent();

            Grid1.DataContext = listZhanfang_MainInfo;
            Grid2.DataContext = listZhanfang_BuildingInfo;
            Grid3.DataContext = listZhanfang_PointInfo;
            Grid4.DataContext = listZhanfang_DesignInfo;
            ClearData();

            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            AutoCAD.AcadDocument acadDoc = (AutoCAD.AcadDocument)doc.GetAcadDocument();
            string[] styleList = acadDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = styleList;
            ComboStyleSheet.Text = "monochrome.ctb";

            this.KeyDown += new KeyEventHandler(SignatureWindow_KeyDown);
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(MainWindow_Resize);
        }

        /// <summary>
        /// Resets all four status labels to red "未提取" and empties every shared list. Button_Click
        /// calls it before collecting, so row numbers restart at 1 and no stale rows stay mixed
        /// with new ones.
        /// </summary>
        private void ClearData()
        {
            System.Windows.Media.Color redColor = System.Windows.Media.Color.FromRgb(255, 0, 0);

            status1.Text = "未提取";
            status1.Foreground = new System.Windows.Media.SolidColorBrush(redColor);

            status2.Text = "未提取";
            status2.Foreground = new System.Windows.Media.SolidColorBrush(redColor);

            status3.Text = "未提取";
            status3.Foreground = new System.Windows.Media.SolidColorBrush(redColor);

            status4.Text = "未提取";
            status4.Foreground = new System.Windows.Media.SolidColorBrush(redColor);

            listZhanfang_MainInfo.Clear();
            listZhanfang_BuildingInfo.Clear();
            listZhanfang_PointInfo.Clear();
            listZhanfang_DesignInfo.Clear();
        }

        /// <summary>
        /// The three stacks follow the window width on every resize. When the window is maximized
        /// they are set to a fixed width of 1940 instead.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            stack3.Width = this.Width;

            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                stack1.Width = 1940.0;
                stack2.Width = 1940.0;
                stack3.Width = 1940.0;
            }
        }

        /// <summary>
        /// Queues the LISP expression "(command ^C)" on the active document's command line, with
        /// echo on, once the window has closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            acDoc.SendStringToExecute("(command ^C)\n", true, false, true);
        }


        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Escape is the only key handled, and it closes the window. Closing raises Window_Closed,
        /// which sends the command string above.
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            bool rs = e.Key == Key.Escape;
            if (rs)
            {
                if (!Object.ReferenceEquals(this, null))
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// 获取行列位置相交最大面积的文字
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strContent"></param>
        /// <returns></returns>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // For each header word in strListContent, this finds that word's text nearest to the
            // strTable text. It then builds a column polygon from the nearest lines below and
            // beside it and reads that column's texts top to bottom. The "名称" column gives the
            // names, and any other item gives the areas; if there are several, the last one wins.
            // Names and areas are matched by their index in these top-to-bottom lists.
            List<string> _listBuildingName = new List<string>();
            List<string> _listArea = new List<string>();

            foreach (var item in strListContent)
            {
                DBText pText = GetTargerText(sTextLayer, strTable, item);
                // If any header text is missing, the method returns an empty list at once, even
                // when earlier items were already read.
                if (pText == null)
                    return new List<string>();

                List<Curve> PLineNearX = GetNearrestLine(sPLineLayer, pText, 1);
                List<Curve> PLineNearY = GetNearrestLine(sPLineLayer, pText, 2);

                // PLineNearX[1] is the nearest line below the header text, and PLineNearY holds
                // the nearest lines to its right [0] and left [1]. The polygon runs from the lower
                // line's points closest to each vertical line's start to the two vertical end
                // points, so it spans the column below the header.
                Point3d p1 = PLineNearX[1].GetClosestPointTo(PLineNearY[0].StartPoint, false);
                Point3d p2 = PLineNearX[1].GetClosestPointTo(PLineNearY[1].StartPoint, false);
                Point3dCollection ptsCrossing = new Point3dCollection()
                {
                    p1, p2, PLineNearY[1].EndPoint, PLineNearY[0].EndPoint
                };

                if (item == "名称")
                    _listBuildingName = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
                else
                    _listArea = GetTextInEdge("PUB_TAB", ptsCrossing, "Y");
            }

            // The sort works on a copy so _listArea keeps row order. Example: areas "120",
            // "350.5", "80" sort to "350.5", "120", "80". IndexOf("350.5") is 1, so the method
            // returns names[1] with "350.5". With equal maxima, IndexOf gives the first row.
            // double.Parse throws on any non-numeric cell, and an empty area list makes
            // _listSortArea[0] throw.
            List<string> _listSortArea = new List<string>(_listArea);
            _listSortArea.Sort(delegate (string a, string b)
            {
                return double.Parse(b).CompareTo(double.Parse(a));
            });

            int _index = _listArea.IndexOf(_listSortArea[0]);

            List<string> resultReturn = new List<string>()
            {
                _listBuildingName[_index], _listArea[_index]
            };

            return resultReturn;
        }

        /// <summary>
        /// 获取行的下一格内容
        /// </summary>
        /// <param name="strTable"></param>
        /// <param name="strContent"></param>
        /// <returns></returns>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer,string sPLineLayer)
        {
            // Returns the cell to the right of strContent in the same table row, or "" when the
            // text is not found. The polygon joins the start and end of the nearest line above the
            // text with the end and start of the nearest line below it. The row band therefore
            // reaches only as far as those two lines. Its texts on "PUB_TAB" are sorted left to
            // right, and GetNextString picks the one after strContent.
            DBText pText = GetTargerText(sTextLayer, strTable, strContent);
            if (pText == null)
                return "";

            List<Curve> PLineNearX = GetNearrestLine(sPLineLayer, pText, 1);
            Point3dCollection ptsCrossing = new Point3dCollection()
            {
                PLineNearX[0].StartPoint, PLineNearX[0].EndPoint, PLineNearX[1].EndPoint, PLineNearX[1].StartPoint
            };

            List<string> _listArea = GetTextInEdge("PUB_TAB", ptsCrossing, "X");
            return GetNextString(_listArea, strContent);
        }

        /// <summary>
        /// 获取目标文字，设定文字左边为原始文字，则会返回最近的距离最小的原始文字、距离最小的目标文字前提下最近的那个目标文字
        /// </summary>
        /// <param name="sTextLayer">原始文字所在层</param>
        /// <param name="sOriginalText">原始文字</param>
        /// <param name="sTargerText">目标文字</param>
        /// <returns></returns>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every TEXT entity in the drawing. The filter has only the entity type, so
            // sTextLayer does not narrow the search. Texts equal to sOriginalText overwrite one
            // another, so the last one returned by SelectAll is the anchor. All texts equal to
            // sTargerText become candidates.
            List<DBText> _listTargeText = new List<DBText>();
            DBText pOriginalText = null;
            DBText pTargerText = null;

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; //得到当前图形
            Database acCurDb = acDoc.Database; //得到当前图形的数据库
            Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            TypedValue[] fValues = new TypedValue[1];
            fValues[0] = new TypedValue((int)DxfCode.Start, "TEXT");
            SelectionFilter fSpatial = new SelectionFilter(fValues);
            PromptSelectionResult acSSPrompt = acEd.SelectAll(fSpatial);

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = acSSPrompt.Value.GetObjectIds();
                foreach (ObjectId objId in objIds)
                {
                    // ObjectId.GetObject with no transaction argument opens through the database's
                    // top transaction, so a transaction must already be started when this runs.
                    DBObject obj = (DBObject)objId.GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }

                    DBText pText = (DBText)obj;
                    if (pText.TextString == sOriginalText)
                        pOriginalText = pText;
                    else if (pText.TextString == sTargerText)
                        _listTargeText.Add(pText);
                }
            }

            // Returns null unless both the anchor and at least one target exist.
            if (_listTargeText.Count == 0 || pOriginalText == null)
                return null;

            // Distances are measured between insertion points (Position), not bounding boxes. The
            // seed is the first candidate's distance, and the test skips only larger distances. So
            // when two candidates tie, the later one wins, and the first candidate is always
            // chosen when it is the nearest.
            double minDis = _listTargeText[0].Position.DistanceTo(pOriginalText.Position);

            foreach (DBText item in _listTargeText)
            {
                if (item.Position.DistanceTo(pOriginalText.Position) > minDis)
                    continue;

                pTargerText = item;
                minDis = item.Position.DistanceTo(pOriginalText.Position);
            }

            return pTargerText;
        }

        /// <summary>
        /// 根据文字坐标找到横/竖方向最近的线段
        /// </summary>
        /// <param name="sPLineLayer">线所在层</param>
        /// <param name="pText">文字</param>
        /// <param name="iType">1 横，2 竖</param>
        /// <returns></returns>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Returns two curves from layer sPLineLayer, LINE or LWPOLYLINE. For iType 1 they are
            // the nearest curve above [0] and below [1] the text. For iType 2 they are the nearest
            // curve right [0] and left [1]. Only each curve's StartPoint is measured, so a
            // polyline's other vertices are ignored. Either entry is null when no curve qualifies
            // on that side, and any other iType leaves both null.
            Curve lineMin1 = null;
            Curve lineMin2 = null;

            Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // The filter reads as (LWPOLYLINE on the layer) OR (LINE on the layer), using nested
            // and/or operators.
            TypedValue[] fValues = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Operator, "<or"),
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                new TypedValue((int)DxfCode.Operator, "and>"),
                new TypedValue((int)DxfCode.Operator, "<and"),
                new TypedValue((int)DxfCode.Start, "LINE"),
                new TypedValue((int)DxfCode.LayerName, sPLineLayer),
                new TypedValue((int)DxfCode.Operator, "and>"),
                new TypedValue((int)DxfCode.Operator, "or>")
            };

            SelectionFilter fSpatial = new SelectionFilter(fValues);
            PromptSelectionResult acSSPrompt = acEd.SelectAll(fSpatial);

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; //得到当前图形
            Database acCurDb = acDoc.Database; //得到当前图形的数据库

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = acSSPrompt.Value.GetObjectIds();

                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objId in objIds)
                    {
                        Curve entity = (Curve)trans.GetObject(objId, OpenMode.ForRead, true);
                        if (entity == null)
                            continue;

                        if (iType == 1)       // 横
                        {
                            // For the horizontal search, a curve counts only if its endpoints
                            // straddle the text's X; curves entirely left or right of the text are
                            // skipped. A curve ending exactly at the text's X is kept.
                            if (entity.StartPoint.X < pText.Position.X && entity.EndPoint.X < pText.Position.X ||
                                entity.StartPoint.X > pText.Position.X && entity.EndPoint.X > pText.Position.X)
                            {
                                continue;
                            }

                            // The first qualifying curve on each side seeds the minimum. This also
                            // ensures lineMin1 or lineMin2 is non-null before the distance
                            // comparisons below read it.
                            if (lineMin1 == null && entity.StartPoint.Y >= pText.Position.Y)
                                lineMin1 = entity;
                            if (lineMin2 == null && entity.StartPoint.Y <= pText.Position.Y)
                                lineMin2 = entity;

                            // The tests use <=, so a later curve at the same distance replaces the
                            // earlier one. Because of the else, a curve whose StartPoint.Y equals
                            // the text's Y only updates the upper slot.
                            if ((entity.StartPoint.Y >= pText.Position.Y) &&
                                 (entity.StartPoint.Y - pText.Position.Y <= lineMin1.StartPoint.Y - pText.Position.Y))
                            {
                                lineMin1 = entity;
                            }
                            else if ((entity.StartPoint.Y <= pText.Position.Y) &&
                                      (pText.Position.Y - entity.StartPoint.Y <= pText.Position.Y - lineMin2.StartPoint.Y))
                            {
                                lineMin2 = entity;
                            }
                        }
                        else if (iType == 2)   //  竖
                        {
                            // The vertical search mirrors the horizontal one. A curve must
                            // straddle the text's Y, slot 0 takes curves at or right of the text
                            // X, and slot 1 takes curves at or left of it.
                            if (entity.StartPoint.Y < pText.Position.Y && entity.EndPoint.Y < pText.Position.Y ||
                               entity.StartPoint.Y > pText.Position.Y && entity.EndPoint.Y > pText.Position.Y)
                            {
                                continue;
                            }

                            if (lineMin1 == null && entity.StartPoint.X >= pText.Position.X)
                                lineMin1 = entity;
                            if (lineMin2 == null && entity.StartPoint.X <= pText.Position.X)
                                lineMin2 = entity;

                            if ((entity.StartPoint.X >= pText.Position.X) &&
                                 (entity.StartPoint.X - pText.Position.X <= lineMin1.StartPoint.X - pText.Position.X))
                            {
                                lineMin1 = entity;
                            }
                            else if ((entity.StartPoint.X <= pText.Position.X) &&
                                      (pText.Position.X - entity.StartPoint.X <= pText.Position.X - lineMin2.StartPoint.X))
                            {
                                lineMin2 = entity;
                            }
                        }
                    }
                }
            }

            return new List<Curve>() { lineMin1, lineMin2 };
        }

        /// <summary>
        /// 获取边界内指定图层文字
        /// </summary>
        /// <param name="sTextLayer"></param>
        /// <param name="ptsCrossing"></param>
        /// <param name="strSortBy">排序方式,X/Y</param>
        /// <returns></returns>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Selects TEXT on sTextLayer fully inside the polygon and returns their strings in
            // sorted order. "X" sorts left to right, "Y" sorts top to bottom, and any other value
            // keeps selection order. Editor window selection only sees what is visible in the
            // current view, so texts off screen are missed.
            List<string> result = new List<string>();
            List<DBText> _listText = new List<DBText>();

            TypedValue[] fValues = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextLayer)
            };
            SelectionFilter fSpatial = new SelectionFilter(fValues);
            Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult acSSPrompt = acEd.SelectWindowPolygon(ptsCrossing, fSpatial);
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                ObjectId[] objIds = acSSPrompt.Value.GetObjectIds();
                foreach (ObjectId objId in objIds)
                {
                    DBObject obj = (DBObject)objId.GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }

                    DBText pText = (DBText)obj;

                    _listText.Add(pText);
                }
            }

            // 排序
            if (strSortBy == "X")
            {
                _listText.Sort(delegate (DBText a, DBText b)
                {
                    return a.Position.X.CompareTo(b.Position.X);
                });
            }
            else if (strSortBy == "Y")
            {
                _listText.Sort(delegate (DBText a, DBText b)
                {
                    return b.Position.Y.CompareTo(a.Position.Y);
                });
            }

            foreach (DBText item in _listText)
            {
                result.Add(item.TextString);
            }

            return result;
        }

        /// <summary>
        /// 获取目标字符串的下一格
        /// </summary>
        /// <param name="listTextString">排序好的字符串</param>
        /// <param name="strText"></param>
        /// <returns></returns>
        public string GetNextString(List<string> listTextString, string strText)
        {
            // IndexOf finds the first exact match only. Example: ["名称", "办公楼", "200"] with "名称"
            // returns "办公楼". A missing text or the last element returns string.Empty.
            int _index = listTextString.IndexOf(strText);

            if (_index > -1 && _index < listTextString.Count - 1)
            {
                string _result = listTextString[_index + 1];
                return _result;
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Fills the building list from the table titled exactly "建筑物一览表" on layer "PUB_TAB". Table
        /// lines are the horizontal LINE and polyline segments on that layer, and
        /// CommonDeal.GetLeftRightRange uses them to get each column's X range. Any missing header
        /// or range makes the method return before any row is added, so the list is either filled
        /// in one pass or left empty.
        /// </summary>
        public void Collect_Grid2Info()
        {
            string sTEXTLAYER = "PUB_TAB";
            string sPLINELAYER = "PUB_TAB";

            // listTexts and listTextsXrefs are two separate lists read from the same layer.
            // GetInteractText removes the serial-number texts from listTextsXrefs, and listTexts
            // stays whole for the building-name lookup below.
            List<DBText> listTexts = CommonDeal.GetTextCommonByWindow(sTEXTLAYER, LayoutManager.Current.CurrentLayout);
            List<DBText> listTextsXrefs = CommonDeal.GetTextCommonByWindow(sPLINELAYER, LayoutManager.Current.CurrentLayout);
            List<DBText> listTablePLineXrefs = CommonDeal.GetTextCommonByWindow("PUB_TEXT", LayoutManager.Current.CurrentLayout);

            string sLineLayerTable = sPLINELAYER;
            List<XDBBoundLine> listXDBLineTable = new List<XDBBoundLine>();

            List<Line> _listLineTable = CommonDeal.GetLineCommon(sLineLayerTable, LayoutManager.Current.CurrentLayout);
            List<Polyline> _listPolygonTable = CommonDeal.GetPlines(false, sLineLayerTable, LayoutManager.Current.CurrentLayout);
            List<XDBBoundLine> _listLineXDBTableByLine = new List<XDBBoundLine>();
            List<XDBBoundLine> _listLineXDBTableByPline = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(_listLineTable, _listLineXDBTableByLine, null);
            CommonDeal.TransPLine2XDBBoundLine(_listPolygonTable, _listLineXDBTableByPline, true, null);

            listXDBLineTable.Clear();
            foreach (var item in _listLineXDBTableByLine)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listXDBLineTable.Add(item);
                }
            }
            foreach (var item in _listLineXDBTableByPline)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listXDBLineTable.Add(item);
                }
            }

            DBText textTitle = listTexts.Find(s => s.TextString.Equals("建筑物一览表"));
            if (textTitle == null)
                return;

            //通过查找“序号”、“名称”和各分项指标的合并单元格来取得相应文本。
            double dLeft = 0.0;
            double dRight = 0.0;
            double dYPosTop = 0.0;
            double dYPosBottom = 0.0;

            // 序号对应的3个相关位置信息
            DBText textNo = GetNearTextByName(textTitle, listTextsXrefs, "序号");
            if (textNo == null)
                return;

            // Walks down from the "序号" header and returns the serial-number cells top to bottom.
            // It also removes them from listTextsXrefs, so the column lookups below never see
            // them.
            List<DBText> listNext = GetInteractText(textNo, listTextsXrefs, 0, 0);
            if (listNext.Count == 0)
                return;

            // The vertical data window runs from 1 unit below the "序号" header's bottom to 2 units
            // below the last serial number's bottom. Every column is clipped to this window.
            dYPosTop = textNo.Bounds.Value.MinPoint.Y - 1;
            dYPosBottom = listNext.Last().Bounds.Value.MinPoint.Y - 2;

            // 名称
            DBText textName = GetNearTextByName(textTitle, listTextsXrefs, "名称");
            if (textName == null)
                return;
            Point3d ptMinNo = textNo.Bounds.Value.MinPoint;
            Point3d ptMaxNo = textNo.Bounds.Value.MaxPoint;

            List<DBText> listTextPosXrefs = new List<DBText>();
            // dLeft and dRight are overwritten for each header, so each CollectTextInRange call
            // uses only the range just computed for its own column.
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textName, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextPosXrefs);

            DBText textLength = GetNearTextByName(textTitle, listTextsXrefs, "长（米）");
            if (textLength == null)
                return;
            List<DBText> listTextLengthXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textLength, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextLengthXrefs);

            DBText textWidth = GetNearTextByName(textTitle, listTextsXrefs, "宽（米）");
            if (textWidth == null)
                return;
            List<DBText> listTextWidthXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textWidth, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextWidthXrefs);

            DBText textFloorArea = GetNearTextByName(textTitle, listTextsXrefs, "占地面积");
            if (textFloorArea == null)
                return;
            List<DBText> listTextFloorAreaXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textFloorArea, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextFloorAreaXrefs);

            DBText textBuildingAboveArea = GetNearTextByName(textTitle, listTextsXrefs, "建筑面积（地上）");
            if (textBuildingAboveArea == null)
                return;
            List<DBText> listTextBuildingAboveAreaXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textBuildingAboveArea, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextBuildingAboveAreaXrefs);

            DBText textBuildingBelowArea = GetNearTextByName(textTitle, listTextsXrefs, "建筑面积（地下）");
            if (textBuildingBelowArea == null)
                return;
            List<DBText> listTextBuildingBelowAreaXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textBuildingBelowArea, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextBuildingBelowAreaXrefs);

            DBText textHeight = GetNearTextByName(textTitle, listTextsXrefs, "出地面高度");
            if (textHeight == null)
                return;
            List<DBText> listTextHeightXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textHeight, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextHeightXrefs);

            DBText textAboveSubHeight = GetNearTextByName(textTitle, listTextsXrefs, "地下深度");
            if (textAboveSubHeight == null)
                return;
            List<DBText> listTextAboveSubHeightXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textAboveSubHeight, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextAboveSubHeightXrefs);

            // "备注" is limited to texts between the title's Y and the data bottom. This keeps it
            // from matching a "备注" found elsewhere below the table.
            DBText textRemark = GetNearTextByName(textTitle, listTextsXrefs, "备注", true, textTitle.Position.Y, dYPosBottom);
            if (textRemark == null)
                return;
            List<DBText> listTextRemarkXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textRemark, ref dLeft, ref dRight, 25000.0))
            {
                return;
            }

            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextsXrefs, listTextRemarkXrefs);

            List<double> listALLXValue = new List<double>();
            List<double> listAllYValue = new List<double>();

            List<DBText> listDBTextNum = new List<DBText>();
            foreach (var item in listNext)
                listDBTextNum.Add(item);

            foreach (var item in listDBTextNum)
            {
                // Each row band is the serial text's height h extended by 0.8h above and below.
                // Example: a bounding box from Y 100 to 103.5 gives h 3.5 and a band from 97.2 to
                // 106.3. Cells whose text falls in that band belong to the row.
                Point3d ptMin = item.Bounds.Value.MinPoint;
                Point3d ptMax = item.Bounds.Value.MaxPoint;
                double _VecHalfLowHeight = ptMax.Y - ptMin.Y;
                double dYPosBottomRow = ptMin.Y - _VecHalfLowHeight * 0.8;
                double dYPosTopRow = ptMax.Y + _VecHalfLowHeight * 0.8;

                Point3d _CellPosNo = ptMin;
                string sName = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextPosXrefs);

                // The location is the first text in listTexts whose string contains the collected
                // name. An empty name matches any text, because every string contains the empty
                // string.
                DBText buildingName=listTexts.Find(s => s.TextString.Contains(sName));
                if (buildingName != null)
                {
                    _CellPosNo = buildingName.Position;
                }

                // _CellPosNo is passed by ref to the length-column lookup, and its value after
                // that call becomes the row's ptlocation.
                string sOther = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextLengthXrefs, ref _CellPosNo);

                CNamesInfo newInfo = new CNamesInfo()
                {
                    index = (listZhanfang_BuildingInfo.Count + 1).ToString(),
                    name1 = sName,
                    name2 = sOther,
                    name3 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextWidthXrefs),
                    name4 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextFloorAreaXrefs),
                    name5 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextBuildingAboveAreaXrefs),
                    name6 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextBuildingBelowAreaXrefs),
                    name7 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextHeightXrefs),
                    name8 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextAboveSubHeightXrefs),
                    name9 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextRemarkXrefs),
                    ptlocation = MathKit.Trans2XYZPoint(_CellPosNo)
                };

                listZhanfang_BuildingInfo.Add(newInfo);
            }
        }

        /// <summary>
        /// 采集数据到输出窗口
        /// </summary>
        public void Collect_Grid1Info()
        {
            // Fills the indicator list from the table titled exactly "经济技术指标表", using the same
            // header, column-range and row-band steps as Collect_Grid2Info. The columns here are
            // "指标名称", "数量", "比例" and "备注". It also gives every indicator row the same bounding
            // corners, taken from the serial-number positions and the quantity-cell positions.
            string sTEXTLAYER = "PUB_TAB";
            string sPLINELAYER = "PUB_TAB";

            List<DBText> listTexts = CommonDeal.GetTextCommonByWindow(sTEXTLAYER, LayoutManager.Current.CurrentLayout);
            List<DBText> listTextPLine = CommonDeal.GetTextCommonByWindow(sPLINELAYER, LayoutManager.Current.CurrentLayout);

            string sLineLayerTable = sPLINELAYER;
            List<XDBBoundLine> listXDBLineTable = new List<XDBBoundLine>();

            List<Line> _listLineTable = CommonDeal.GetLineCommon(sLineLayerTable, LayoutManager.Current.CurrentLayout);
            List<Polyline> _listPolyLineTable = CommonDeal.GetPlines(false, sLineLayerTable, LayoutManager.Current.CurrentLayout);
            List<XDBBoundLine> _listLineXDBTableByLine = new List<XDBBoundLine>();
            List<XDBBoundLine> _listLineXDBTableByPline = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(_listLineTable, _listLineXDBTableByLine, null);
            CommonDeal.TransPLine2XDBBoundLine(_listPolyLineTable, _listLineXDBTableByPline, true, null);

            listXDBLineTable.Clear();
            foreach (var item in _listLineXDBTableByLine)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listXDBLineTable.Add(item);
                }
            }
            foreach (var item in _listLineXDBTableByPline)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listXDBLineTable.Add(item);
                }
            }

            DBText textTitle = listTexts.Find(s => s.TextString.Equals("经济技术指标表"));
            if (textTitle == null)
                return;

            //通过查找“序号”、“名称”和各分项指标的合并单元格来取得相应文本。
            double dLeft = 0.0;
            double dRight = 0.0;
            double dYPosTop = 0.0;
            double dYPosBottom = 0.0;

            // 序号对应的3个相关位置信息
            DBText textNo = GetNearTextByName(textTitle, listTextPLine, "序号");
            if (textNo == null)
                return;
            // GetInteractText removes the serial-number texts it finds from listTextPLine, so
            // later column lookups on that list skip them.
            List<DBText> listNext = GetInteractText(textNo, listTextPLine, 0, 0);
            if (listNext.Count == 0)
            {
                return;
            }

            dYPosTop = textNo.Bounds.Value.MinPoint.Y - 1;
            dYPosBottom = listNext.Last().Bounds.Value.MinPoint.Y - 2;

            // 指标名称
            DBText textName = GetNearTextByName(textTitle, listTextPLine, "指标名称");
            if (textName == null)
                return;
            Point3d ptMinNo = textNo.Bounds.Value.MinPoint;
            Point3d ptMaxNo = textNo.Bounds.Value.MaxPoint;

            List<DBText> listTextPosXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textName, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextPLine, listTextPosXrefs);

            // 数量
            DBText textCount = GetNearTextByName(textTitle, listTextPLine, "数量");
            if (textCount == null)
                return;
            List<DBText> listTextCountXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textCount, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextPLine, listTextCountXrefs);

            // 比例
            DBText textProportion = GetNearTextByName(textTitle, listTextPLine, "比例");
            if (textProportion == null)
                return;
            List<DBText> listTextProportionXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textProportion, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextPLine, listTextProportionXrefs);

            // 备注
            DBText textRemark = GetNearTextByName(textTitle, listTextPLine, "备注");
            if (textRemark == null)
                return;
            List<DBText> listTextRemarkXrefs = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLineTable, textRemark, ref dLeft, ref dRight, 25000.0))
                return;
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, listTextPLine, listTextRemarkXrefs);

            List<double> listALLXValue = new List<double>();
            List<double> listAllYValue = new List<double>();

            List<DBText> listDBTextNum = new List<DBText>();
            foreach (var item in listNext)
                listDBTextNum.Add(item);

            foreach (var item in listDBTextNum)
            {
                Point3d ptMin = item.Bounds.Value.MinPoint;
                Point3d ptMax = item.Bounds.Value.MaxPoint;
                double _VecHalfLowHeight = ptMax.Y - ptMin.Y;
                double dYPosBottomRow = ptMin.Y - _VecHalfLowHeight * 0.8;
                double dYPosTopRow = ptMax.Y + _VecHalfLowHeight * 0.8;

                string sType = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextPosXrefs);
                // _CellPos starts at the origin and is passed by ref to the quantity lookup.
                // Whatever value it holds afterwards is added to the corner lists. If the lookup
                // leaves it unchanged, the origin takes part in the min/max.
                Point3d _CellPos = new Point3d();
                string sValue = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextCountXrefs, ref _CellPos);

                CNamesInfo newInfo = new CNamesInfo()
                {
                    index = (listZhanfang_MainInfo.Count + 1).ToString(),
                    name1 = sType,
                    name2 = sValue,
                    name3 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextProportionXrefs),
                    name4 = CommonDeal.Collect_CellInfo(dYPosBottomRow, dYPosTopRow, listTextRemarkXrefs)
                };

                listZhanfang_MainInfo.Add(newInfo);

                listALLXValue.Add(item.Position.X);
                listALLXValue.Add(_CellPos.X);

                listAllYValue.Add(item.Position.Y);
                listAllYValue.Add(_CellPos.Y);
            }

            // After sorting, the first and last values are the minimum and maximum. Example: X
            // values 10, 80, 15, 95 give a left edge of 10 and a right edge of 95. The same corner
            // pair is written to every entry in listZhanfang_MainInfo.
            listALLXValue.Sort();
            listAllYValue.Sort();
            if (listALLXValue.Count > 0 && listAllYValue.Count > 0)
            {
                Point3d _ptCenter = new Point3d(0.5 * (listALLXValue.First() + listALLXValue.Last()), 0.5 * (listAllYValue.First() + listAllYValue.Last()), 0);
                Point3d _ptLeftDowm = new Point3d(listALLXValue.First(), listAllYValue.First(), 0);
                Point3d _ptRightUp = new Point3d(listALLXValue.Last(), listAllYValue.Last(), 0);

                foreach (CNamesInfo item in listZhanfang_MainInfo)
                {
                    item.ptLeftDown = MathKit.Trans2XYZPoint(_ptLeftDowm);
                    item.ptRightUp = MathKit.Trans2XYZPoint(_ptRightUp);
                }
            }
        }

        /// <summary>
        /// Finds the first text on any layer containing "坐标表" and passes it to GetTextPoints, which
        /// fills the point list. If no such text exists, a message goes to the command line and
        /// nothing is added. GetTextPoints' result is ignored, so a count mismatch there only shows
        /// as an empty list.
        /// </summary>
        public void Collect_ControlPoint()
        {
            string sTEXTLAYER = "*";
            string sPLINELAYER = "0";
            List<DBText> listTexts = CommonDeal.GetTextCommon(sTEXTLAYER, "");
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            List<XDBBoundLine> listXDBLine = new List<XDBBoundLine>();

            List<Line> _listLine = CommonDeal.GetLineCommonByWindow(sPLINELAYER, LayoutManager.Current.CurrentLayout);
            List<Polyline> _listPolyLine = CommonDeal.GetPlines(true, sPLINELAYER, LayoutManager.Current.CurrentLayout);
            List<XDBBoundLine> _listLineXDBByLine = new List<XDBBoundLine>();
            List<XDBBoundLine> _listLineXDBByPline = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(_listLine, _listLineXDBByLine, null);
            CommonDeal.TransPLine2XDBBoundLine(_listPolyLine, _listLineXDBByPline, true, null);

            foreach (var item in _listLineXDBByLine)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listXDBLine.Add(item);
                }
            }
            foreach (var item in _listLineXDBByPline)
            {
                if (MathKit.IsLineHorizal(item))
                {
                    listXDBLine.Add(item);
                }
            }

            double dLeft = 0.0;
            double dRight = 0.0;
            double dYPosTop = 0.0;
            double dYPosBottom = 0.0;

            DBText textTitle = listTexts.Find(s => s.TextString.Contains("坐标表"));
            if (textTitle == null)
            {
                doc.Editor.WriteMessage("搜集异常：搜集【坐标表】，没有【坐标表】文字构件！\n");
                return;
            }

            // Title下方的所有点
            GetTextPoints(textTitle);
        }


        /// <summary>
        /// Walks downward from textNum in steps of 1.2 times its height, testing one line at each
        /// step. The line is the diagonal of the shifted box, from the upper-left to the
        /// lower-right corner, widened by dblLeft and dblRight. A candidate is hit when that
        /// diagonal, or the box's bottom edge, crosses the diagonal of the candidate's bounding
        /// box. Results come back top to bottom, and callers take Last() as the bottom row.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0.0, double dblRight = 0.0)
        {
            Point3d ptMin = textNum.Bounds.Value.MinPoint;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;
            double transVecHeight = (ptMax.Y - ptMin.Y) * 1.2;

            // 左右范围
            ptMax = new Point3d(ptMax.X + dblRight, ptMin.Y, 0);
            ptMin = new Point3d(ptMin.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d ptMid = MathKit.GetMidPoint3d(ptMin, ptMax);

            List<DBText> listPosition = new List<DBText>();
            int insertionCount = 0;
            int tryCount = 1;
            // insertionCount counts steps since the last hit. It is incremented each step and
            // reset to 0 on a hit, so the walk stops at the fourth empty step in a row. Example:
            // hits at steps 1 and 4 continue, and with no hit at steps 5 to 8 the loop ends at
            // step 8. Up to three empty steps between rows are tolerated, and the step limit caps
            // the walk at 9999 steps.
            for (; tryCount < 10000; tryCount++)
            {
                ptMin = ptMin - Vector3d.YAxis * transVecHeight;
                ptMax = ptMax - Vector3d.YAxis * transVecHeight;
                // Each box is reduced to a single line between its two corners, so the test checks
                // line against line, not area overlap.
                XDBBoundLine checkLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin, ptMax);

                insertionCount++;
                int interactedCount = 0;
                foreach (var item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                        continue;

                    Point3d _ptMin = item.Bounds.Value.MinPoint;
                    Point3d _ptMax = item.Bounds.Value.MaxPoint;
                    _ptMin = new Point3d(_ptMin.X, _ptMin.Y, 0);
                    _ptMax = new Point3d(_ptMax.X, _ptMax.Y, 0);

                    XDBBoundLine xbox = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(_ptMin, _ptMax);

                    XDBXYZ ptResult = new XDBXYZ();
                    bool isInteract = CGeo.linelineInterPoint(checkLine, xbox, ptResult);
                    if (isInteract)
                    {
                        DBText r = listPosition.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (r == null)
                        {
                            listPosition.Add(item);
                            interactedCount++;
                            insertionCount = 0;

                            // The hit is removed from the caller's list, so the caller's list
                            // changes. The break is required: it ends the foreach right after
                            // RemoveAll, before the changed list is enumerated again. It also
                            // means at most one text is collected per step.
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // 横
                        Point3d lp = new Point3d(ptMin.X, ptMax.Y, 0);
                        // The fallback test uses the horizontal line along the shifted box's lower
                        // edge. It catches texts whose diagonals happen to miss the check
                        // diagonal.
                        Point3d rp = new Point3d(ptMax.X, ptMax.Y, 0);
                        XDBBoundLine h_checkLine = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(lp, rp);
                        isInteract = CGeo.linelineInterPoint(h_checkLine, xbox, ptResult);
                        if (isInteract)
                        {
                            DBText r = listPosition.Where(x => x.Handle == item.Handle).FirstOrDefault();
                            if (r == null)
                            {
                                listPosition.Add(item);
                                interactedCount++;
                                insertionCount = 0;

                                listTextPos.RemoveAll(s => s.Handle == item.Handle);
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }
                }
                if (interactedCount == 0 && insertionCount == 4)
                {
                    break;
                }
            }


            return listPosition;
        }


        /// <summary>
        /// Matching uses Contains after trimming and removing spaces, so "名 称" matches "名称". Only
        /// texts whose insertion Y is at or below the bottom of the title's bounding box count.
        /// When blnCheckUpDown is set, Y must also lie between dYDown and dYUp. The match nearest
        /// the title's insertion point wins, and an earlier match keeps a tie.
        /// </summary>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnCheckUpDown = false, double dYUp = -1, double dYDown = -1)
        {
            Point3d _pt = textTile.Position;
            Point3d _ptMin = textTile.Bounds.Value.MinPoint;
            Point3d _ptMax = textTile.Bounds.Value.MaxPoint;

            int nearIndex = 0;
            double nearDistance = 999999999.0;
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string _sContent = listTextPos[i].TextString;
                _sContent = _sContent.Trim();
                _sContent = _sContent.Replace(" ", "");

                if (!_sContent.Contains(sTextName))
                    continue;

                if (listTextPos[i].Position.Y > _ptMin.Y)
                    continue;

                if (blnCheckUpDown)
                {
                    if (listTextPos[i].Position.Y > dYUp)
                        continue;
                    if (listTextPos[i].Position.Y < dYDown)
                        continue;
                }

                double _dis = listTextPos[i].Position.DistanceTo(_pt);
                if (_dis < nearDistance)
                {
                    nearDistance = _dis;
                    nearIndex = i;
                }
            }

            // nearDistance keeps its 999999999 start value when nothing matches, so this returns
            // null. A match farther than 999999 units away is treated the same way.
            if (nearDistance > 999999.0)
                return null;
            return listTextPos[nearIndex];
        }


        /// <summary>
        /// 采集设计说明数据到DataGrid上
        /// </summary>
        public void Collect_DesignInfo()
        {
            // Reads three design values: seismic intensity, engineering design grade and design
            // service life. It searches single-line texts first, then multiline texts on every
            // layer. A single-line hit stores the whole trimmed text with its position. An MText
            // hit stores only the part after the keyword and no location. A value found in neither
            // source is skipped, so index values count only the rows added.
            string sTEXTLAYER = "*";
            List<DBText> listTexts = CommonDeal.GetTextCommon(sTEXTLAYER, "");
            List<MText> listMTexts = CommonDeal.GetMText(sTEXTLAYER, "");
          
            List<string> listTextString = new List<string>();
            foreach (MText mt in listMTexts)
                listTextString.Add(mt.Text);

            DBText txt = listTexts.Find(tt => { return tt.TextString.Contains("抗震设防烈度"); });
            if (txt != null)
            {
                string str = txt.TextString;
                str = str.Trim();
                listZhanfang_DesignInfo.Add(new CCoutInfo
                {
                    index = listZhanfang_DesignInfo.Count + 1,
                    name = "设计抗震设防烈度",
                    content = str,
                    State = str != "" ? "1" : "0",
                    location = MathKit.Trans2XYZPoint(txt.Position)
                });
            }
            else
            {
                // MText.Text is the text with formatting codes removed. The first MText containing
                // the phrase is used, and "。" is removed before the cut.
                string str2 = listTextString.Find(tt =>
                {
                    return tt.Contains("设计抗震设防烈度");
                });

                if (str2 != null)
                {
                    string str = str2;
                    str = str.Trim();
                    str = str.Replace("。", "");
                    // The cut starts two characters after the first "为" in the whole string.
                    // Example: "…设计抗震设防烈度为：7度" becomes "7度". If "为" is the second-to-last
                    // character, the result is "" and State is "0".
                    int iIndex = str.IndexOf("为");
                    if (iIndex > 0 && iIndex < str.Length - 1)
                    {
                        str = str.Substring(iIndex + 2);
                        listZhanfang_DesignInfo.Add(new CCoutInfo
                        {
                            index = listZhanfang_DesignInfo.Count + 1,
                            name = "设计抗震设防烈度",
                            content = str,
                            State = str != "" ? "1" : "0"
                        });
                    }
                }
            }

            txt = listTexts.Find(tt => { return tt.TextString.Contains("建筑工程设计等级为"); });
            if (txt != null)
            {
                string str = txt.TextString;
                str = str.Trim();
                listZhanfang_DesignInfo.Add(new CCoutInfo
                {
                    index = listZhanfang_DesignInfo.Count + 1,
                    name = "建筑工程设计等级",
                    content = str,
                    State = str != "" ? "1" : "0",
                    location = MathKit.Trans2XYZPoint(txt.Position)
                });
            }
            else
            {
                string str2 = listTextString.Find(tt =>
                {
                    return tt.Contains("建筑工程设计等级为");
                });

                if (str2 != null)
                {
                    string str = str2;
                    str = str.Trim();
                    str = str.Replace("。", "");
                    // The first "等" is taken as the start of "等级为", and the three characters from
                    // it are skipped. Example: "建筑工程设计等级为一级" becomes "一级". An earlier "等"
                    // elsewhere in the string would move the cut.
                    int iIndex = str.IndexOf("等");
                    if (iIndex > 0 && iIndex < str.Length - 3)
                    {
                        str = str.Substring(iIndex + 3);
                        listZhanfang_DesignInfo.Add(new CCoutInfo
                        {
                            index = listZhanfang_DesignInfo.Count + 1,
                            name = "建筑工程设计等级",
                            content = str,
                            State = str != "" ? "1" : "0"
                        });
                    }
                }
            }

            txt = listTexts.Find(tt => { return tt.TextString.Contains("建筑物设计使用年限为"); });
            if (txt != null)
            {
                string str = txt.TextString;
                str = str.Trim();
                listZhanfang_DesignInfo.Add(new CCoutInfo
                {
                    index = listZhanfang_DesignInfo.Count + 1,
                    name = "建筑物设计使用年限",
                    content = str,
                    State = str != "" ? "1" : "0",
                    location = MathKit.Trans2XYZPoint(txt.Position)
                });
            }
            else
            {
                string str2 = listTextString.Find(tt =>
                {
                    return tt.Contains("建筑物设计使用年限为");
                });

                if (str2 != null)
                {
                    string str = str2;
                    str = str.Trim();
                    str = str.Replace("。", "");
                    // The cut skips "限为". Example: "建筑物设计使用年限为50年" becomes "50年". The guard needs
                    // at least one character after the skipped pair.
                    int iIndex = str.IndexOf("限");
                    if (iIndex > 0 && iIndex < str.Length - 2)
                    {
                        str = str.Substring(iIndex + 2);
                        listZhanfang_DesignInfo.Add(new CCoutInfo
                        {
                            index = listZhanfang_DesignInfo.Count + 1,
                            name = "建筑物设计使用年限",
                            content = str,
                            State = str != "" ? "1" : "0"
                        });
                    }
                }
            }
        }
        /// <summary>
        /// Pairs a candidate frame polyline with its bounding-box centre, so the candidates can be
        /// sorted by that centre's height.
        /// </summary>
        private class CPLlineSort
        {
            public Point3d ptUpper;
            
            public Polyline pline = null;
        }
        /// <summary>
        /// Finds the coordinate table under textTitle, reads its point-number, "X=" and "Y=" texts,
        /// and pairs them by reading order. The points are appended to listZhanfang_PointInfo. It
        /// returns false without adding anything when no frame qualifies or the three counts
        /// differ.
        /// </summary>
        public bool GetTextPoints(DBText textTitle)
        {
            List<Polyline> plines = CommonDeal.GetPlines(true, "*", LayoutManager.Current.CurrentLayout);
            List<CPLlineSort> _listPLines = new List<CPLlineSort>();
            foreach (Polyline item in plines)
            {
                // 控制点表框
                Point3d _ptMin = item.Bounds.Value.MinPoint;
                Point3d _ptMax = item.Bounds.Value.MaxPoint;
                Point3d _ptMid = MathKit.GetMidPoint3d(_ptMin, _ptMax);
                Point3d _ptUpdateMid = new Point3d(0.5 * (_ptMin.X + _ptMax.X), _ptMid.Y, 0);
                // A polyline is a candidate when the title's X lies strictly inside its bounding
                // box and the title is above the box's centre. Boxes with zero width or height are
                // skipped.
                if (textTitle.Position.X > _ptMin.X && textTitle.Position.X < _ptMax.X
                    && textTitle.Position.Y > _ptUpdateMid.Y)
                {
                    // 矩形
                    if (MathKit.IsEqual(_ptMin.X, _ptMax.X) || MathKit.IsEqual(_ptMin.Y, _ptMax.Y))
                    {
                        continue;
                    }

                    _listPLines.Add(new CPLlineSort()
                    {
                        pline = item,
                        ptUpper = _ptUpdateMid
                    });
                }

            }
            if (_listPLines.Count == 0)
                return false;
            // Sorting by centre Y, highest first, picks the candidate whose centre is highest of
            // all. Its bounding box becomes the window for reading texts.
            _listPLines.Sort(delegate (CPLlineSort t1, CPLlineSort t2)
            {
                return (t2.ptUpper.Y).CompareTo(t1.ptUpper.Y);
            });

            // 得到文字范围
            Point3d _pt1 = _listPLines.First().pline.Bounds.Value.MinPoint;
            Point3d _pt2 = _listPLines.First().pline.Bounds.Value.MaxPoint;
            double dLeft = _pt1.X;
            double dRight = _pt2.X;
            double dYPosTop = _pt2.Y;
            double dYPosBottom = _pt1.Y;

            // 得到数据
            string sTextPlineLayer = "*";
            List<DBText> _listTextCommon = CommonDeal.GetTextCommon(sTextPlineLayer, "");

            List<DBText> listTextByWindow = new List<DBText>();
            CommonDeal.CollectTextInRange(dLeft, dRight, dYPosTop, dYPosBottom, _listTextCommon, listTextByWindow);

            // 排序 X在前，Y在后
            List<DBText> sortListNumX = new List<DBText>();
            List<DBText> sortListNumY = new List<DBText>();
            List<DBText> sortListNum = new List<DBText>();
            // Classification is by content and in this order, so a text containing both "X=" and
            // "Y=" counts as X. The title is dropped, and every other text in the window counts as
            // a point number.
            foreach (DBText item in listTextByWindow)
            {
                Point3d ptMin = item.Bounds.Value.MinPoint;
                Point3d ptMax = item.Bounds.Value.MaxPoint;
                Point3d ptMid = MathKit.GetMidPoint3d(ptMin, ptMax);
                Point3d ptUpdateMid = new Point3d(ptMid.X, 0.5 * (ptMin.Y + ptMax.Y), 0);

                string sContent = item.TextString;
                if (sContent.Contains("X="))
                {
                    sortListNumX.Add(item);
                }
                else if (sContent.Contains("Y="))
                {
                    sortListNumY.Add(item);
                }
                else if (sContent.Contains("坐标表"))
                {
                    continue;
                }
                else
                {
                    sortListNum.Add(item);
                }
            }

            // All three lists use the same reading order: rows top to bottom, and left to right
            // within a row whose Y values are equal within MathKit.IsEqual. This order is what
            // lines up the i-th number with the i-th X and Y.
            sortListNumX.Sort(delegate (DBText d1, DBText d2)
            {
                return (MathKit.IsEqual(d1.Position.Y, d2.Position.Y)) ? d1.Position.X.CompareTo(d2.Position.X) : d2.Position.Y.CompareTo(d1.Position.Y);
            });
            sortListNumY.Sort(delegate (DBText d1, DBText d2)
            {
                return (MathKit.IsEqual(d1.Position.Y, d2.Position.Y)) ? d1.Position.X.CompareTo(d2.Position.X) : d2.Position.Y.CompareTo(d1.Position.Y);
            });

            sortListNum.Sort(delegate (DBText d1, DBText d2)
            {
                return (MathKit.IsEqual(d1.Position.Y, d2.Position.Y)) ? d1.Position.X.CompareTo(d2.Position.X) : d2.Position.Y.CompareTo(d1.Position.Y);
            });

            List<CPointInfo> result = new List<CPointInfo>();

            Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument; //得到当前图形
            // Pairing by index needs the three counts to match. Otherwise the method returns false
            // before adding any point.
            if (sortListNum.Count != sortListNumX.Count)
            {
                acDoc.Editor.WriteMessage("搜集坐标的数量不一致(X:%d个)！\n", sortListNumX.Count);
                return false;
            }
            if (sortListNum.Count != sortListNumY.Count)
            {
                acDoc.Editor.WriteMessage("搜集坐标的数量不一致(Y:%d个)！\n", sortListNumY.Count);
                return false;
            }
            int _ClacuIndex = 0;
            foreach (DBText textNumY in sortListNum)
            {
                Point3d _ptResult = new Point3d();

                // Substring(2) drops the first two characters. Every text here contains "X=" or
                // "Y=", so it is at least two characters long.
                string textX = sortListNumX[_ClacuIndex].TextString;
                textX = textX.Substring(2);

                string textY = sortListNumY[_ClacuIndex].TextString;
                textY = textY.Substring(2);
                try
                {
                    // Drawing X is built from the Y value and drawing Y from the X value, each
                    // times 1000. Example: X=3512.345 and Y=512.100 give the point (512100,
                    // 3512345, 0). A value that fails to convert leaves the point at the origin,
                    // and the row is still added with its raw strings.
                    Point3d _PtCalcu = new Point3d(1000.0 * Convert.ToDouble(textY), 1000.0 * Convert.ToDouble(textX), 0);
                    _ptResult = _PtCalcu;
                }
                catch (Exception)
                {
                }
                
                result.Add(new CPointInfo()
                {
                    Num = textNumY.TextString,
                    XPos = textX,
                    YPos = textY,
                    location = MathKit.Trans2XYZPoint(_ptResult)
                });

                _ClacuIndex++;
            }

            // Rows are copied to the bound list only after the whole table has been read.
            foreach (var item in result)
            {
                listZhanfang_PointInfo.Add(item);
            }

            return true;
        }

        #region 事件响应函数
        // 采集
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden so the user can pick entities in the drawing. ClearData runs
            // before anything is collected, so the status labels and the Count + 1 numbering start
            // fresh. If CommonDeal.GetEntityByWindow returns false, the window comes back and
            // nothing is collected.
            this.Hide();
            ClearData();

            sProjectName = projectName.Text;  

            Autodesk.AutoCAD.ApplicationServices.Document doc =
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            if (!CommonDeal.GetEntityByWindow())
            {
                this.Show();
                return;
            }

            // 导出登图
            try
            {
                // The entities on the "规划审查_用地红线" layer are written to a DWG file in the export
                // folder. A failure is only written to the command line, and collection still goes
                // ahead.
                string fileName = "登图文件.dwg";
                fileName = OutputBdbManager.GetExportFolder(BdbProfessionType.e_BigwayZhanfang) + fileName;
                CommonDeal.ExportEntityByLayer("规划审查_用地红线", fileName);
            }
            catch (Exception ex)
            {
                doc.Editor.WriteMessage("捕捉到导出登图的异常：" + ex.Message + "\n");
            }

            // 建筑物一览表、控制点表
            this.Show();
            // All four collectors run inside one transaction on the active database, which is
            // committed afterwards. Exceptions from the collectors are not caught here.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Collect_Grid1Info();
                Collect_Grid2Info();
                Collect_ControlPoint();
                Collect_DesignInfo();

                trans.Commit();
            }

            // 提取成功
            System.Windows.Media.Color greenColor = System.Windows.Media.Color.FromRgb(0, 255, 0);
            // A label turns green only when its list has rows. Any list left empty keeps the red
            // text that ClearData set.
            if (listZhanfang_MainInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new System.Windows.Media.SolidColorBrush(greenColor);
            }
            if (listZhanfang_BuildingInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new System.Windows.Media.SolidColorBrush(greenColor);
            }

            if (listZhanfang_PointInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new System.Windows.Media.SolidColorBrush(greenColor);
            }
            if (listZhanfang_DesignInfo.Count > 0)
            {
                status4.Text = "提取成功";
                status4.Foreground = new System.Windows.Media.SolidColorBrush(greenColor);
            }
        }

        // 导出
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Checks run in order: a project name, then non-empty indicator, building and point
            // lists, then a selected plot style. Each failure shows a message and stops. The style
            // name goes into CommonDeal.m_StyleSheet and is passed on to the export call.
            sProjectName = projectName.Text;

            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示",
                                               MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            if (IsHaveNullDatas())
                return;

            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem == null ? "" : ComboStyleSheet.SelectedItem.ToString();
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                System.Windows.MessageBox.Show("未选择打印样式，无法导出！", "提示",
                              MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A fresh TotalData replaces the previous one, InitDataInfo_Zhanfang runs, and the
            // project name is set after that call. The self-check window is modal, and the export
            // runs only if it reports IsExport as true.
            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_Zhanfang();

            TotalData _totalData = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            RedactionManager.UI.CheckTable.SelfCheck_ZhanFang _checkTable = RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.GetInstance(_totalData, true);

            _checkTable.WindowState = WindowState.Normal;
            _checkTable.ShowDialog();

            if (_checkTable.IsExport)
            {
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_BigwayZhanfang, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
        #endregion
    }
}
