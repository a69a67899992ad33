/*
 * Reads tables drawn as text and lines in the active AutoCAD drawing and turns them into rows for
 * three WPF grids: an indicator table, a building area table, and boundary points. Button_Click
 * hides the window for a window selection and picks the current layout's viewport, which is null
 * in model space. It then runs Collect_Grid1Info, Collect_Grid2Info and GetRedLineInfo inside one
 * transaction, and each appends to a static ObservableCollection bound to a grid. Table parsing
 * finds a title text, then the nearest header texts below it, then the rows under a header column.
 * It bounds each column's X range with horizontal lines and matches cells to rows by Y bands.
 * Button_output starts the export through OutputBdbManager once a self-check dialog confirms it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using GeolibAdapter;
using MeldaVel.interactive.input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using RedactionManager.UI.CheckTable;
using System.Windows.Media;
using System.Windows.Controls;
using CSharp = Microsoft.CSharp;

namespace MeldaVel
{
    /// <summary>
    /// FormManyCar.xaml 的交互逻辑
    /// </summary>
    public partial class FormManyCar : Window
    {
        /// <summary>
        /// Rows of the indicator table built by Collect_Grid1Info. The field is static, so every
        /// FormManyCar instance shares this one collection. Grid1 stays bound to it because the
        /// collection is cleared in place rather than replaced.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listTechnologylInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// Rows of the building area table built by Collect_Grid2Info, shown in Grid2: name, two
        /// area values, structure, height and floor count.
        /// </summary>
        public static ObservableCollection<CNamesInfo> listCarHouseInfo = new ObservableCollection<CNamesInfo>();
        /// <summary>
        /// Boundary points shown in Grid3, filled by GetRedLineInfo from polylines and by
        /// GetPostionInfo from coordinate tables. Num is the 1-based count at the moment each point
        /// is inserted.
        /// </summary>
        public static ObservableCollection<CPointInfo> listBoundaryInfo = new ObservableCollection<CPointInfo>();
        /// <summary>
        /// Project name copied from the text box by Button_output before export. Because it is
        /// static, it stays set after the window closes.
        /// </summary>
        public static string sProjectName;
        /// <summary>
        /// Design basis rows appended by Collect_DesignInfo. ClearData does not empty this list, so
        /// its rows survive later extractions.
        /// </summary>
        public static ObservableCollection<CCoutInfo> listFactory_DesignInfo = new ObservableCollection<CCoutInfo>();

        /// <summary>
        /// Empties the three grid-bound collections in place, so the DataContext bindings made in
        /// the constructor keep pointing at the same instances. listFactory_DesignInfo is left as
        /// it is.
        /// </summary>
        private void ClearData()
        {
            listTechnologylInfo.Clear();
            listCarHouseInfo.Clear();
            listBoundaryInfo.Clear();
        }
        /// <summary>
        /// Viewport used to map model coordinates into the current layout. Button_Click sets it
        /// when a paper layout is current and sets it to null in model space; GetRedLineInfo and
        /// GetPostionInfo branch on null.
        /// </summary>
        Viewport m_vp = null;
        /// <summary>
        /// Binds each grid to its static collection and then clears the collections, so opening a
        /// new window discards rows left by an earlier extraction.
        /// </summary>
        public FormManyCar()
        {
            InitializeComponent();
            Grid1.DataContext = listTechnologylInfo;
            Grid2.DataContext = listCarHouseInfo;
            Grid3.DataContext = listBoundaryInfo;
            projectName.Text = "";
            ClearData();

            this.KeyDown += SignatureWindow_KeyDown;
            this.SizeChanged += MainWindow_Resize;
        }

        /// <summary>
        /// Keeps the three panels as wide as the window. While the window is maximized the fixed
        /// width 1940 is used, because Window.Width keeps the restored width in that state.
        /// </summary>
        private void MainWindow_Resize(object sender, EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            //这两句用来展示“国土永久用地信息."
            stack3.Width = this.Width;

            if (this.WindowState == System.Windows.WindowState.Maximized)
            {
                stack1.Width = 1940;
                stack2.Width = 1940;
                stack3.Width = 1940;
            }
        }

        /// <summary>
        /// Queues a command-line string to the active document after the window closes.
        /// SendStringToExecute runs it once the editor is idle, with echo enabled.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }

        #region 键盘事件
        /// <summary>
        /// Only Escape is handled and it closes the window; other keys pass through untouched.
        /// </summary>
        void SignatureWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            bool bIsEscape = e.Key == Key.Escape;
            if (bIsEscape)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }
        #endregion

        /// <param name="strTable">表名文字</param>
        /// <param name="strListContent">名称和高度</param>
        /// <param name="sTextLayer">设置文字层</param>
        /// <param name="sPLineLayer">设置线层</param>
        public List<string> GetHeightestBuilding(string strTable, List<string> strListContent, string sTextLayer, string sPLineLayer)
        {
            // Returns [name, height] for the row with the largest height, or an empty list when a
            // label, line or cell is missing. For each label in strListContent it finds the label
            // nearest the title, then the lines around it, then reads the column between them top
            // to bottom. The label "名称" fills the name list and any other label fills the height
            // list, so a later non-name label replaces an earlier one.
            List<string> _listName = new List<string>();
            List<string> _listHeight = new List<string>();
            foreach (string strContent in strListContent)
            {
                DBText textTarget = GetTargerText(sTextLayer, strTable, strContent);
                if (textTarget == null) return new List<string>();
                // Index 0 is the line above (type 1) or to the right (type 2); index 1 is the line
                // below or to the left.
                List<Curve> _listLeftPline = GetNearrestLine(sPLineLayer, textTarget, 1);
                List<Curve> _listRightPline = GetNearrestLine(sPLineLayer, textTarget, 2);
                if (_listLeftPline[1] == null || _listRightPline[0] == null || _listRightPline[1] == null) return new List<string>();

                // The polygon's first two corners lie on the line below the label: they are the
                // points closest to the start points of the right and left lines. The last two
                // corners are the end points of the left and right lines.
                Point3d _ptDown = _listLeftPline[1].GetClosestPointTo(_listRightPline[0].StartPoint, false);
                Point3d _ptUp = _listLeftPline[1].GetClosestPointTo(_listRightPline[1].StartPoint, false);
                Point3dCollection _ptCollection = new Point3dCollection()
                                                                                                    {
                                                                                                        _ptDown , _ptUp  ,_listRightPline[1].EndPoint,  _listRightPline[0].EndPoint
                                                                                                    };
                // Both lists are read sorted by Y descending, so index i in each list is the i-th
                // row from the top and names pair with heights by position.
                if (strContent == "名称")
                {
                    _listName = GetTextInEdge("PUB_TAB", _ptCollection, "Y");
                }
                else
                {
                    _listHeight = GetTextInEdge("PUB_TAB", _ptCollection, "Y");
                }
            }
            List<string> _listSortHeight = new List<string>(_listHeight);
            if (_listSortHeight.Count == 0) return new List<string>();
            // A copy is sorted by numeric value, largest first, while the original keeps row order
            // so the winner's index maps back to its name. Example: heights ["12","30.5","8"] with
            // names ["A","B","C"] put "30.5" first, IndexOf gives 1, and the result is
            // ["B","30.5"]. With equal strings, IndexOf returns the first row.
            _listSortHeight.Sort((a, b) => { return MathKit.ToDoubleOrMin(b).CompareTo(MathKit.ToDoubleOrMin(a)); });
            int _iIndex = _listHeight.IndexOf(_listSortHeight[0]);
            // Stops when fewer names than heights were read, which would otherwise index past the
            // end of _listName.
            if (_iIndex >= _listName.Count) return new List<string>();
            List<string> _listReturn = new List<string>() { _listName[_iIndex], _listHeight[_iIndex] };
            return _listReturn;
        }

        /// <summary>
        /// 输出建筑面积
        /// </summary>
        /// <param name="strTable">表名文字</param>
        /// <param name="strContent">要输出的内容</param>
        /// <param name="sTextLayer">文字层</param>
        /// <param name="sPLineLayer">线层</param>
        public string GetBuildingArea(string strTable, string strContent, string sTextLayer, string sPLineLayer)
        {
            // Reads the value to the right of a label in a table row. It finds the matching label
            // nearest the title, bounds it by the lines above and below (type 1), and uses the
            // band between them as a polygon. The texts inside are sorted left to right and the
            // one after the label is returned. Example: a row "建筑面积 | 1200 | m2" with label "建筑面积"
            // returns "1200"; a missing label gives "".
            DBText target = GetTargerText(sTextLayer, strTable, strContent);
            if (target == null) return "";
            List<Curve> _listPline = GetNearrestLine(sPLineLayer, target, 1);
            // Corners run start to end along the upper line, then end to start along the lower
            // line. When both lines are drawn in the same direction, the polygon does not cross
            // itself.
            Point3dCollection _ptCollection = new Point3dCollection() { _listPline[0].StartPoint, _listPline[0].EndPoint, _listPline[1].EndPoint, _listPline[1].StartPoint };
            List<string> _strList = GetTextInEdge("PUB_TAB", _ptCollection, "X");
            return GetNextString(_strList, strContent);
        }

        /// <summary>
        /// 在所有单行文字中，找到离表名文字最近的目标文字
        /// </summary>
        /// <param name="sTextLayer">文字层</param>
        /// <param name="sOriginalText">表名文字</param>
        /// <param name="sTargerText">目标文字</param>
        public DBText GetTargerText(string sTextLayer, string sOriginalText, string sTargerText)
        {
            // Scans every single-line TEXT entity on every layer and remembers the last one equal
            // to sOriginalText while collecting all that equal sTargerText. It returns the
            // collected text whose insertion point is nearest the title, or null when either is
            // absent. ObjectId.GetObject needs an active top transaction, so callers must start
            // one first.
            List<DBText> _listTarget = new List<DBText>();
            DBText _textOriginal = null;
            DBText _textNearest = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            TypedValue[] _values = new TypedValue[] { new TypedValue((int)DxfCode.Start, "TEXT") };
            SelectionFilter filter = new SelectionFilter(_values);
            PromptSelectionResult psr = ed.SelectAll(filter);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    DBText text = (DBText)obj;
                    if (text.TextString == sOriginalText)
                    {
                        _textOriginal = text;
                    }
                    else if (text.TextString == sTargerText)
                    {
                        _listTarget.Add(text);
                    }
                }
            }
            if (_listTarget.Count == 0 || _textOriginal == null) return null;

            double _dblMin = _listTarget[0].Position.DistanceTo(_textOriginal.Position);
            foreach (DBText text in _listTarget)
            {
                // Because of <=, among equally distant candidates the last one in selection order
                // wins. The first candidate's distance seeds the minimum, so a nearest text is
                // always chosen once the list is non-empty.
                if (text.Position.DistanceTo(_textOriginal.Position) <= _dblMin)
                {
                    _textNearest = text;
                    _dblMin = text.Position.DistanceTo(_textOriginal.Position);
                }
            }
            return _textNearest;
        }

        /// <summary>
        /// 找到文字两侧最近的线
        /// </summary>
        /// <param name="sPLineLayer">线层</param>
        /// <param name="pText">文字</param>
        /// <param name="iType">1：文字上下两侧的线；2：文字左右两侧的线</param>
        public List<Curve> GetNearrestLine(string sPLineLayer, DBText pText, int iType)
        {
            // Finds the nearest line or lightweight polyline on sPLineLayer on each side of the
            // text. For type 1 it keeps curves whose X span covers the text's X and compares them
            // by StartPoint.Y; for type 2 it keeps curves whose Y span covers the text's Y and
            // compares them by StartPoint.X. The result is [greater, less]: above/below for type
            // 1, right/left for type 2, with null for a side that has no curve or for any other
            // iType.
            Curve _curveGreater = null;
            Curve _curveLess = null;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The filter means (LWPOLYLINE on the layer) or (LINE on the layer). Each pair of
            // conditions is wrapped in its own <and ... and> group so that <or combines the two
            // whole conditions.
            TypedValue[] _values = new TypedValue[]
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
            SelectionFilter filter = new SelectionFilter(_values);
            PromptSelectionResult psr = ed.SelectAll(filter);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                using (Transaction tran = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in ids)
                    {
                        Entity ent = (Entity)tran.GetObject(id, OpenMode.ForRead, true);
                        if (ent == null)
                        {
                            continue;
                        }
                        Curve curve = (Curve)ent;
                        // Only the two endpoints are read, so a polyline with several vertices is
                        // judged as the straight span between its start and end points.
                        if (iType == 1)
                        {
                            //线不跨过文字所在的X时跳过
                            if ((curve.StartPoint.X < pText.Position.X && curve.EndPoint.X < pText.Position.X) ||
                                (curve.StartPoint.X > pText.Position.X && curve.EndPoint.X > pText.Position.X))
                            {
                                continue;
                            }
                            // The first qualifying curve on a side seeds that side so the distance
                            // test has something to compare against; a curve starting exactly at
                            // the text's coordinate can seed both sides. Example: with text at
                            // Y=50 and curves starting at Y=58, 53 and 44, the line above ends as
                            // 53 and the line below as 44.
                            if (_curveGreater == null && curve.StartPoint.Y >= pText.Position.Y) _curveGreater = curve;
                            if (_curveLess == null && curve.StartPoint.Y <= pText.Position.Y) _curveLess = curve;
                            if (curve.StartPoint.Y >= pText.Position.Y && curve.StartPoint.Y - pText.Position.Y <= _curveGreater.StartPoint.Y - pText.Position.Y)
                            {
                                _curveGreater = curve;
                            }
                            else if (curve.StartPoint.Y <= pText.Position.Y && pText.Position.Y - curve.StartPoint.Y <= pText.Position.Y - _curveLess.StartPoint.Y)
                            {
                                _curveLess = curve;
                            }
                        }
                        else if (iType == 2)
                        {
                            //线不跨过文字所在的Y时跳过
                            if ((curve.StartPoint.Y < pText.Position.Y && curve.EndPoint.Y < pText.Position.Y) ||
                                (curve.StartPoint.Y > pText.Position.Y && curve.EndPoint.Y > pText.Position.Y))
                            {
                                continue;
                            }
                            if (_curveGreater == null && curve.StartPoint.X >= pText.Position.X) _curveGreater = curve;
                            if (_curveLess == null && curve.StartPoint.X <= pText.Position.X) _curveLess = curve;
                            if (curve.StartPoint.X >= pText.Position.X && curve.StartPoint.X - pText.Position.X <= _curveGreater.StartPoint.X - pText.Position.X)
                            {
                                _curveGreater = curve;
                            }
                            else if (curve.StartPoint.X <= pText.Position.X && pText.Position.X - curve.StartPoint.X <= pText.Position.X - _curveLess.StartPoint.X)
                            {
                                _curveLess = curve;
                            }
                        }
                    }
                    // Clones are taken before the transaction is disposed. They are copies outside
                    // the database, so the caller can still read their points afterwards.
                    _curveGreater = _curveGreater == null ? null : (Curve)_curveGreater.Clone();
                    _curveLess = _curveLess == null ? null : (Curve)_curveLess.Clone();
                }
            }
            return new List<Curve>() { _curveGreater, _curveLess };
        }

        /// <summary>
        /// 得到多边形范围内的文字，并按X或Y排序
        /// </summary>
        /// <param name="sTextLayer">文字层</param>
        /// <param name="ptsCrossing">范围</param>
        /// <param name="strSortBy">排序方式</param>
        public List<string> GetTextInEdge(string sTextLayer, Point3dCollection ptsCrossing, string strSortBy = "X")
        {
            // Selects TEXT on sTextLayer that lies entirely inside the polygon; this is a window
            // polygon selection, not a crossing one. It returns the strings sorted left to right
            // for "X", top to bottom for "Y", and in selection order for any other value. Editor
            // window selections only see entities visible in the current view. Objects are opened
            // with ObjectId.GetObject, which needs an active transaction.
            List<string> _listString = new List<string>();
            List<DBText> _listText = new List<DBText>();
            TypedValue[] _values = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "TEXT"),
                new TypedValue((int)DxfCode.LayerName, sTextLayer)
            };
            SelectionFilter filter = new SelectionFilter(_values);
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptSelectionResult psr = ed.SelectWindowPolygon(ptsCrossing, filter);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] ids = psr.Value.GetObjectIds();
                foreach (ObjectId id in ids)
                {
                    DBObject obj = id.GetObject(OpenMode.ForRead);
                    if (obj == null)
                    {
                        continue;
                    }
                    _listText.Add((DBText)obj);
                }
            }
            if (strSortBy == "X")
            {
                _listText.Sort((x, y) => { return x.Position.X.CompareTo(y.Position.X); });
            }
            else if (strSortBy == "Y")
            {
                _listText.Sort((x, y) => { return y.Position.Y.CompareTo(x.Position.Y); });
            }
            foreach (DBText text in _listText)
            {
                _listString.Add(text.TextString);
            }
            return _listString;
        }

        /// <summary>
        /// 得到下一个信息
        /// </summary>
        public string GetNextString(List<string> listTextString, string strText)
        {
            // Returns the element after the first occurrence of strText, or an empty string when
            // strText is absent or last. Example: for ["面积","1200","m2"], "面积" gives "1200" and
            // "m2" gives "".
            int _index = listTextString.IndexOf(strText);
            if (_index > -1 && _index < listTextString.Count - 1)
            {
                return listTextString[_index + 1];
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns "1" as soon as any of name2 through name13 differs from the empty string,
        /// otherwise "0". A null field is not equal to "", so it counts as filled. The ref
        /// parameter is only read.
        /// </summary>
        private string IsOk(ref CNamesInfo info)
        {
            string OK = "0";
            if (info.name2 != "") return "1";
            if (info.name2 != "") return "1";
            if (info.name3 != "") return "1";
            if (info.name4 != "") return "1";
            if (info.name5 != "") return "1";
            if (info.name6 != "") return "1";
            if (info.name7 != "") return "1";
            if (info.name8 != "") return "1";
            if (info.name9 != "") return "1";
            if (info.name10 != "") return "1";
            if (info.name11 != "") return "1";
            if (info.name12 != "") return "1";
            if (info.name13 != "") return "1";

            return OK;
        }

        /// <summary>
        /// Searches the texts of the current layout's window selection for four design-basis
        /// phrases and appends one row per phrase found. Each row is numbered from the current
        /// count and takes the first text containing the phrase. The list is never cleared here, so
        /// each call adds to earlier rows.
        /// </summary>
        public void Collect_DesignInfo()
        {
            string curstyle = "*";
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(curstyle, LayoutManager.Current.CurrentLayout);

            //设计依据有改动，分为5部分 建设规模，设计使用年限，类别，抗震等级,安全等级
            DBText text = listText.Find(tt => tt.TextString.Contains("建设规模") && tt.TextString.Length > 4);
            // The scale entry keeps the whole text. Length > 4 rejects a text holding only the
            // four-character label itself.
            if (text != null)
            {
                string content = text.TextString;
                listFactory_DesignInfo.Add(new CCoutInfo() { index = listFactory_DesignInfo.Count + 1, name = "建设规模", content = content, State = content != "" ? "1" : "0" });
            }
            text = listText.Find(tt => tt.TextString.Contains("设计抗震设防烈度"));
            if (text != null)
            {
                string content = text.TextString;
                content = content.Trim();
                content = content.Replace("。", "");
                // The value starts two characters after the first '度', skipping the one character
                // that follows it. Example: "设计抗震设防烈度：7度" (11 characters) finds '度' at 7 and
                // yields "7度". A text ending right after the colon yields "" and State "0".
                int index = content.IndexOf('度');
                if (index > 0 && index <= content.Length - 2)
                {
                    content = content.Substring(index + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo() { index = listFactory_DesignInfo.Count + 1, name = "设计抗震设防烈度", content = content, State = content != "" ? "1" : "0" });
                }
            }
            text = listText.Find(tt => tt.TextString.Contains("使用年限"));
            if (text != null)
            {
                string content = text.TextString;
                content = content.Trim();
                content = content.Replace("。", "");
                // The same cut is made after the first '限', but this guard requires at least two
                // characters after it. Example: "设计使用年限：50年" has '限' at 5 and length 10, and
                // yields "50年".
                int index = content.IndexOf('限');
                if (index > 0 && index <= content.Length - 3)
                {
                    content = content.Substring(index + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo() { index = listFactory_DesignInfo.Count + 1, name = "建构筑物设计使用年限", content = content, State = content != "" ? "1" : "0" });
                }
            }
            text = listText.Find(tt => tt.TextString.Contains("安全等级"));
            if (text != null)
            {
                string content = text.TextString;
                content = content.Trim();
                content = content.Replace("。", "");
                // The first '级' lies inside the label itself. Example: "安全等级：二级" finds it at 3
                // with length 7 and yields "二级".
                int index = content.IndexOf('级');
                if (index > 0 && index <= content.Length - 3)
                {
                    content = content.Substring(index + 2);
                    listFactory_DesignInfo.Add(new CCoutInfo() { index = listFactory_DesignInfo.Count + 1, name = "安全等级", content = content, State = content != "" ? "1" : "0" });
                }
            }
        }

        /// <summary>
        /// Parses the table titled "主要经济技术指标表". The "项目" header below the title gives the row
        /// labels, and the "指标", "单位" and "备注" headers give three value columns. Each row label
        /// produces one row in listTechnologylInfo. Any missing header, empty row list or failed
        /// column range returns before a row is added.
        /// </summary>
        public void Collect_Grid1Info()
        {
            string curstyle = "*";
            string sLayoutName = LayoutManager.Current.CurrentLayout;
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(curstyle, sLayoutName);

            //寻找指带所有横线
            DBText CheckText = listText.Find(s => s.TextString.Contains("主要经济技术指标表"));
            if (CheckText == null) return;

            List<XDBBoundLine> listXDBLines = new List<XDBBoundLine>();

            // Lines and polylines are reduced to their horizontal pieces. GetLeftRightRange uses
            // those pieces to bound each column's X range.
            List<Line> listLine = CommonDeal.GetLineCommonByWindow(curstyle, sLayoutName);
            List<Polyline> listPline = CommonDeal.GetPlines(true, curstyle, sLayoutName);

            List<XDBBoundLine> list1 = new List<XDBBoundLine>();
            List<XDBBoundLine> list2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, list1, null);
            CommonDeal.TransPLine2XDBBoundLine(listPline, list2, true, null);
            foreach (var c in list1)
            {
                if (c.IsLineHorizal())
                {
                    listXDBLines.Add(c);
                }
            }
            foreach (var c in list2)
            {
                if (c.IsLineHorizal())
                {
                    listXDBLines.Add(c);
                }
            }

            DBText textRow1ConutGuids = GetNearTextByName(CheckText, listText, "项目", false);
            if (textRow1ConutGuids == null)
                return;

            //这是拿到交点下方的文字
            List<DBText> listRow1ConutLines = CommonDeal.GetInteractText(textRow1ConutGuids, listText);
            if (listRow1ConutLines.Count == 0)
                return;

            //*************************************
            //识别完最下面的一行交点下方文字，确定了客运量这些文字的范围
            double XMin = 0;
            double XMax = 0;
            double YMax = 0;
            double YMin = 0;
            // The value area runs from 1 unit below the header's bottom edge down to 2 units below
            // the bottom of the last row label returned. Every column below is collected within
            // this same Y band.
            YMax = textRow1ConutGuids.Bounds.Value.MinPoint.Y - 1;
            YMin = listRow1ConutLines.Last().Bounds.Value.MinPoint.Y - 2;

            Point3d ptMin = textRow1ConutGuids.Bounds.Value.MinPoint;
            Point3d ptMax = textRow1ConutGuids.Bounds.Value.MaxPoint;
            // The header's width sets how far each column search may reach: 20, 5 and 10 times
            // this width for the three columns.
            double dblWidth = ptMax.X - ptMin.X;
            //**************************************

            //现在找到“指标 指标标记范围后”
            DBText textZhibiao = GetNearTextByName(CheckText, listText, "指标", false);
            if (textZhibiao == null) return;
            List<DBText> listZhibiao = new List<DBText>();
            // Each GetLeftRightRange call overwrites the shared XMin and XMax, so each
            // CollectTextInRange must run right after its own range lookup.
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textZhibiao, ref XMin, ref XMax, dblWidth * 20)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listZhibiao);

            ///现在找到合计后的所有文字
            DBText textDanWei = CommonDeal.GetNearTextByPoint(CheckText.Position, listText, "单位");
            if (textDanWei == null) return;
            List<DBText> listDanWei = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textDanWei, ref XMin, ref XMax, dblWidth * 5)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listDanWei);

            ///现在找到合计后的所有文字
            DBText textBeiZhu = CommonDeal.GetNearTextByPoint(CheckText.Position, listText, "备注");
            if (textBeiZhu == null) return;
            List<DBText> listBeiZhu = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textBeiZhu, ref XMin, ref XMax, dblWidth * 10)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listBeiZhu);


            //做最后的识别
            //然后和里面的车公里进行信息匹配

            List<double> listX = new List<double>();
            List<double> listY = new List<double>();

            //然后遍历所有
            foreach (DBText text in listRow1ConutLines)
            {
                //指标的B
                Point3d ptBeiZhuMin = new Point3d();
                ptMin = text.Bounds.Value.MinPoint;
                ptMax = text.Bounds.Value.MaxPoint;
                // Each row matches cells that fall in a band widened by 20% of the label's height
                // on both sides. Example: label bounds from Y 100 to 103.5 (height 3.5) give a
                // band from 99.3 to 104.2.
                double dblHeight = ptMax.Y - ptMin.Y;
                double dblMinHeight = ptMin.Y - dblHeight * 0.2;
                double dblMaxHeight = ptMax.Y + dblHeight * 0.2;
                string strZhibiao = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listZhibiao, ref ptBeiZhuMin);
                // %%% is the AutoCAD text control code for a percent sign, so it is turned into a
                // literal %.
                strZhibiao = strZhibiao.Replace("%%%", "%");

                string strDanwei = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listDanWei);
                // A unit containing "2" or "m" is normalised to "m2" only on a row whose label
                // contains "面积"; other rows keep the text as read.
                if (strDanwei.Contains("2") || strDanwei.Contains("m"))
                {
                    if (text.TextString.Contains("面积"))
                        strDanwei = "m2";
                }
                if (strDanwei.Contains("%%%"))
                {
                    strDanwei = "%";
                }

                string strBeiZhu = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listBeiZhu);


                listTechnologylInfo.Add(new CNamesInfo()
                {
                    index = (listTechnologylInfo.Count + 1).ToString(),
                    name1 = text.TextString,
                    name2 = strZhibiao,
                    name3 = strDanwei,
                    name4 = strBeiZhu,
                    State = strZhibiao != "" ? "1" : "0"
                });

                // The label's position and the indicator cell's corner are gathered for all rows.
                // Sorting each axis afterwards puts its minimum first and its maximum last, giving
                // one shared bounding rectangle.
                listX.Add(text.Position.X);
                listX.Add(ptBeiZhuMin.X);

                listY.Add(text.Position.Y);
                listY.Add(ptBeiZhuMin.Y);
            }
            listX.Sort();
            listY.Sort();
            if (listX.Count > 0 && listY.Count > 0)
            {
                Point3d ptMinLayout = new Point3d(listX.First(), listY.First(), 0);
                Point3d ptMaxLayout = new Point3d(listX.Last(), listY.Last(), 0);
                // Every row receives the same two corners, converted by Trans2XYZPoint.
                foreach (var info in listTechnologylInfo)
                {
                    info.ptLeftDown = ptMinLayout.Trans2XYZPoint();
                    info.ptRightUp = ptMaxLayout.Trans2XYZPoint();
                }
            }
        }

        /// <summary>
        /// Looks for a total row ("合计") below the numbered rows. Texts in the given X range are
        /// collected from dYUp down to three text heights below dYDown. The first one containing
        /// "合计" is passed back through the ref parameter with true; otherwise it returns false.
        /// </summary>
        private bool GetHejiText(double dTextHeight, double dLeftX, double dRightX, double dYUp, double dYDown, List<DBText> listTextPos, ref DBText hejiTextInRange)
        {
            List<DBText> _listRowHeadText = new List<DBText>();
            CommonDeal.CollectTextInRange(dLeftX, dRightX, dYUp, dYDown - 3 * dTextHeight, listTextPos, _listRowHeadText);
            if (_listRowHeadText.Count == 0) return false;
            foreach (var c in _listRowHeadText)
            {
                if (c.TextString.Contains("合计"))
                {
                    hejiTextInRange = c;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Parses the table titled "主要房屋面积表" into listCarHouseInfo, following the same steps as
        /// Collect_Grid1Info. The rows are the numeric texts under the "序号" header, plus a "合计" row
        /// when one is found. Six columns are read for each row: "房屋名称", "建筑面积", "占地面积", "结构形式",
        /// "建筑高度" and "层数".
        /// </summary>
        public void Collect_Grid2Info()
        {
            string curstyle = "*";
            string sLayoutName = LayoutManager.Current.CurrentLayout;
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(curstyle, sLayoutName);

            //寻找指带所有横线
            DBText CheckText = listText.Find(s => s.TextString.Contains("主要房屋面积表"));
            if (CheckText == null) return;

            List<XDBBoundLine> listXDBLines = new List<XDBBoundLine>();

            List<Line> listLine = CommonDeal.GetLineCommonByWindow(curstyle, sLayoutName);
            List<Polyline> listPline = CommonDeal.GetPlines(true, curstyle, sLayoutName);

            List<XDBBoundLine> list1 = new List<XDBBoundLine>();
            List<XDBBoundLine> list2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, list1, null);
            CommonDeal.TransPLine2XDBBoundLine(listPline, list2, true, null);
            foreach (var c in list1)
            {
                if (c.IsLineHorizal())
                {
                    listXDBLines.Add(c);
                }
            }
            foreach (var c in list2)
            {
                if (c.IsLineHorizal())
                {
                    listXDBLines.Add(c);
                }
            }

            DBText textRow1ConutGuids = GetNearTextByName(CheckText, listText, "序号", false);
            if (textRow1ConutGuids == null)
                return;

            List<DBText> listXuhao = new List<DBText>();
            List<DBText> listRow1ConutLines = CommonDeal.GetInteractText(textRow1ConutGuids, listText);
            if (listRow1ConutLines.Count == 0)
                return;
            foreach (var c in listRow1ConutLines)
            {
                try
                {
                    double dblValue = Convert.ToDouble(c.TextString);
                    listXuhao.Add(c);
                }
                catch (Exception)
                {
                    continue;
                }
            }

            //*************************************
            //识别完最下面的一行交点下方文字，确定了客运量这些文字的范围
            double XMin = 0;
            double XMax = 0;
            double YMax = 0;
            double YMin = 0;
            YMax = textRow1ConutGuids.Bounds.Value.MinPoint.Y - 1;
            if (listXuhao.Count == 0) return;
            // The band ends 2 units below the last numeric row, and it is widened further if a
            // total row is found.
            YMin = listXuhao.Last().Bounds.Value.MinPoint.Y - 2;
            double dblHeight = textRow1ConutGuids.Bounds.Value.MaxPoint.Y - textRow1ConutGuids.Bounds.Value.MinPoint.Y;
            Point3d ptMin = textRow1ConutGuids.Bounds.Value.MinPoint;
            Point3d ptMax = textRow1ConutGuids.Bounds.Value.MaxPoint;
            double dblWidth = ptMax.X - ptMin.X;
            //**************************************

            ///现在找到合计后的所有文字
            DBText textName = GetNearTextByName(CheckText, listText, "房屋名称", false);
            if (textName == null) return;
            List<DBText> listName = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textName, ref XMin, ref XMax, dblWidth * 20)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listName);
            // The total row is searched in the name column's X range, which is what XMin and XMax
            // hold at this point, starting 1 unit below the last name text. When it is found, the
            // band is pushed one header height below it. The total text is added as both a row key
            // and a name cell, so it is read like any other row.
            DBText heji = null;
            double dblYMax = listName.Last().Bounds.Value.MinPoint.Y - 1;
            if (GetHejiText(dblHeight, XMin, XMax, dblYMax, YMin, listText, ref heji))
            {
                YMin = heji.Bounds.Value.MinPoint.Y - dblHeight;
                listXuhao.Add(heji);
                listName.Add(heji);
            }



            //现在找到“指标 指标标记范围后”
            DBText textJianzhu = CommonDeal.GetNearTextByPoint(CheckText.Position, listText, "建筑面积");
            if (textJianzhu == null) return;
            List<DBText> listZhibiao = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textJianzhu, ref XMin, ref XMax, dblWidth * 5)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listZhibiao);

            ///现在找到合计后的所有文字
            DBText textDanWei = CommonDeal.GetNearTextByPoint(CheckText.Position, listText, "占地面积");
            if (textDanWei == null) return;
            List<DBText> listDanWei = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textDanWei, ref XMin, ref XMax, dblWidth * 10)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listDanWei);

            ///现在找到合计后的所有文字
            DBText textJiegou = CommonDeal.GetNearTextByPoint(CheckText.Position, listText, "结构形式");
            if (textJiegou == null) return;
            List<DBText> listJieGou = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textJiegou, ref XMin, ref XMax, dblWidth * 10)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listJieGou);

            ///现在找到合计后的所有文字
            DBText textHeight = CommonDeal.GetNearTextByPoint(CheckText.Position, listText, "建筑高度");
            if (textHeight == null) return;
            List<DBText> listHeight = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textHeight, ref XMin, ref XMax, dblWidth * 10)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listHeight);

            ///现在找到合计后的所有文字
            DBText textCeng = CommonDeal.GetNearTextByPoint(CheckText.Position, listText, "层数");
            if (textCeng == null) return;
            List<DBText> listCeng = new List<DBText>();
            if (!CommonDeal.GetLeftRightRange(listXDBLines, textCeng, ref XMin, ref XMax, dblWidth * 10)) return;
            CommonDeal.CollectTextInRange(XMin, XMax, YMax, YMin, listText, listCeng);


            //做最后的识别
            //然后和里面的车公里进行信息匹配

            List<double> listX = new List<double>();
            List<double> listY = new List<double>();

            //然后遍历所有
            foreach (DBText text in listXuhao)
            {
                //指标的B
                Point3d ptZhibiaomin = new Point3d();
                // Each row uses a band of 20% of its own text height above and below. The name
                // cell's corner comes back through ptZhibiaomin for the bounding rectangle.
                ptMin = text.Bounds.Value.MinPoint;
                ptMax = text.Bounds.Value.MaxPoint;
                dblHeight = ptMax.Y - ptMin.Y;
                double dblMinHeight = ptMin.Y - dblHeight * 0.2;
                double dblMaxHeight = ptMax.Y + dblHeight * 0.2;
                string strName = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listName, ref ptZhibiaomin);
                string strZhibiao = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listZhibiao);
                string strDanwei = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listDanWei);

                string strJiegou = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listJieGou);
                string strHeight = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listHeight);
                string strCeng = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listCeng);

                // A row counts as filled when a name was found for it.
                listCarHouseInfo.Add(new CNamesInfo()
                {
                    index = (listCarHouseInfo.Count + 1).ToString(),
                    name1 = strName,
                    name2 = strZhibiao,
                    name3 = strDanwei,
                    name4 = strJiegou,
                    name5 = strHeight,
                    name6 = strCeng,

                    State = strName != "" ? "1" : "0"
                });
                listX.Add(text.Position.X);
                listX.Add(ptZhibiaomin.X);

                listY.Add(text.Position.Y);
                listY.Add(ptZhibiaomin.Y);
            }
            listX.Sort();
            listY.Sort();
            if (listX.Count > 0 && listY.Count > 0)
            {
                Point3d ptMinLayout = new Point3d(listX.First(), listY.First(), 0);
                Point3d ptMaxLayout = new Point3d(listX.Last(), listY.Last(), 0);
                foreach (var info in listCarHouseInfo)
                {
                    info.ptLeftDown = ptMinLayout.Trans2XYZPoint();
                    info.ptRightUp = ptMaxLayout.Trans2XYZPoint();
                }
            }


        }

        /// <summary>
        /// 布局中，体现“国土永久用地信息”的4个表格的提取
        /// </summary>
        public void GetPostionInfo()
        {
            // Reads boundary coordinates from tables whose titles match one of three exact strings
            // in the "200比例" text set; headers and cells come from the "00附属报规坐标" set. For each
            // title, rows come from the "序号" column, group names from MText in the "名称" column,
            // and values from the X and Y coordinate columns. Each row becomes a CPointInfo whose
            // location is mapped through m_vp. A missing header skips only that title, but a
            // failed column range ends the whole method.
            string curstyle = "200比例";
            string stdstyle = "00附属报规坐标";
            //布局
            string curLayoutName = LayoutManager.Current.CurrentLayout;
            // Without a viewport, the helper calls receive an empty layout name instead of the
            // current layout.
            if (m_vp == null)
                curLayoutName = ""; //模型
            List<DBText> listText = CommonDeal.GetTextCommonByWindow(curstyle, curLayoutName);
            List<DBText> StdText = CommonDeal.GetTextCommonByWindow(stdstyle, curLayoutName);
            List<MText> listMText = CommonDeal.GetMText(stdstyle);
            // MText is ordered top to bottom, so group names are consumed in the same order as the
            // row segments below.
            listMText.Sort((x,y) =>    {return -x.Location.Y.CompareTo(y.Location.Y);   });

            List<XDBBoundLine> listXDBLines = new List<XDBBoundLine>();
            List<Line> listLine = CommonDeal.GetLineCommonByWindow(stdstyle, curLayoutName);
            List<Polyline> listPline = CommonDeal.GetPlines(true, stdstyle, curLayoutName);

            List<XDBBoundLine> list1 = new List<XDBBoundLine>();
            List<XDBBoundLine> list2 = new List<XDBBoundLine>();
            CommonDeal.TransLine2XDBBoundLine(listLine, list1, null);
            CommonDeal.TransPLine2XDBBoundLine(listPline, list2, true, null);
            foreach (var c in list1)
            {
                if (c.IsLineHorizal())
                {
                    listXDBLines.Add(c);
                }
            }
            foreach (var c in list2)
            {
                if (c.IsLineHorizal())
                {
                    listXDBLines.Add(c);
                }
            }



            // tableIndex supplies a fallback group name when no MText is left, and it keeps
            // counting across all titles.
            int tableIndex = 1;
            //寻找指带所有横线
            foreach (var txt in listText)
            {
                if (txt.TextString != "地下附属建筑控制点坐标表" &&
                    txt.TextString != "地上附属建筑控制点坐标表" &&
                    txt.TextString != "地面永久占地范围控制点坐标表")
                    continue;
                DBText textNameMin = GetNearTextByName(txt, StdText, "名称", false);
                if (textNameMin == null)
                {
                    continue;
                }
                //按照xuhao列的位置，做横向的限制
                DBText textHead = GetNearTextByName(txt, StdText, "序号", false);
                if (textHead == null)
                {
                    continue;
                }

                Point3d ptMin = textHead.Bounds.Value.MinPoint;
                Point3d ptMax = textHead.Bounds.Value.MaxPoint;
                double dblWidth = ptMax.X - ptMin.X;
                // Ten times the "序号" header's width is the search reach for each column's X range.
                dblWidth *= 10;


                // This call removes the row texts it finds from StdText, so later lookups in
                // StdText no longer see them.
                List<DBText> listRow1ConutLines = GetInteractText(textHead, StdText);
                //主要根据这个数据来做最后的识别
                if (listRow1ConutLines == null ||listRow1ConutLines.Count==0)
                {
                    continue;
                }
                // The negated comparison sorts by Y descending, so the top row comes first and
                // Last() is the bottom row.
                listRow1ConutLines.Sort((x, y) => { return -x.Position.Y.CompareTo(y.Position.Y); });
                //*************************************
                //识别完最下面的一行交点下方文字，确定了客运量这些文字的范围
                double XMin = 0;
                double XMax = 0;
                double YUp = textHead.Bounds.Value.MinPoint.Y - 0.5;
                // The Y band starts half a unit below the header and ends one unit below the
                // bottom row's insertion point.
                double YDown = listRow1ConutLines.Last().Position.Y - 1;//一般序列文字的最左下方text和最下方的text的Y的距离应该适当

                if (!CommonDeal.GetLeftRightRange(listXDBLines, textNameMin, ref XMin, ref XMax, dblWidth)) return;

                List<MText> lisRes = new List<MText>();
                CommonDeal.CollectMTextInRange(XMin, XMax, YUp, YDown, listMText, lisRes);
                //X坐标
                DBText textXpos = GetNearTextByName(txt, StdText, "X坐标", false);
                if (textXpos == null)
                {
                    continue;
                }
                //找到 X坐标 Y坐标之间的信息
                List<DBText> listXpos = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listXDBLines, textXpos, ref XMin, ref XMax, dblWidth)) return;
                CommonDeal.CollectTextInRange(XMin, XMax, YUp, YDown, StdText, listXpos);




                //现在找到“指标 指标标记范围后”
                DBText textYpos = GetNearTextByName(txt, StdText, "Y坐标", false);
                if (textYpos == null)
                {
                    continue;
                }
                List<DBText> listYpos = new List<DBText>();
                if (!CommonDeal.GetLeftRightRange(listXDBLines, textYpos, ref XMin, ref XMax, dblWidth)) return;
                CommonDeal.CollectTextInRange(XMin, XMax, YUp, YDown, StdText, listYpos);


                // A table is skipped when its X and Y columns hold different numbers of cells.
                if (listXpos.Count != listYpos.Count)
                {
                    continue;
                }

             

               
                // Repeated "序号" header texts inside the column split it into sub-tables, and iFlag
                // ends as the index of the last one. When the only such text is at index 0, or
                // there is none, the whole column is read as one group.
                int iFlag = -1;
                List<double> listY = new List<double>();
                List<int> listNum = new List<int>();
                for (int i = 0; i < listRow1ConutLines.Count; i++)
                {
                    if (listRow1ConutLines[i].TextString.Contains("序号"))
                    {
                        iFlag = i;
                        listNum.Add(i);
                        listY.Add(listRow1ConutLines[i].Position.Y);
                    }
                }
                if (iFlag > 0)//当前的表中有序号
                {
                    // Example: rows [1, 2, 3, 序号, 1, 2] give listNum [3]. Rows 0 to 2 form the
                    // first group and j moves to 4. Rows 4 and 5 form the trailing group read
                    // after this loop, and tableIndex advances twice.
                    int j = 0;
                    string strNumber = "";
                    for (int i = 0; i < listNum.Count; i++)
                    {
                        double dblur = listY[i];
                        int curpos = listNum[i];
                        strNumber = tableIndex.ToString();
                        if (lisRes != null && lisRes.Count > 0)
                        {
                            // The next MText in the name column names this group. Its \P paragraph
                            // breaks are removed and the MText is consumed.
                            strNumber = lisRes.First().Contents;
                            strNumber = strNumber.Trim();
                            strNumber = strNumber.Replace("\\P", "");
                            lisRes.RemoveAt(0);
                        }

                        for (int k = j; k < curpos; k++)
                        {
                            DBText textNum = listRow1ConutLines[k];

                            //地下管线点,根据高度来确定一行信息
                            ptMin = textNum.Bounds.Value.MinPoint;
                            ptMax = textNum.Bounds.Value.MaxPoint;
                            double dblHeight = ptMax.Y - ptMin.Y;
                            // Coordinate cells match a wider band, 80% of the row text's height on
                            // each side. Example: a height of 2.5 extends the band 2 units beyond
                            // each edge.
                            double dblMinHeight = ptMin.Y - dblHeight * 0.8;
                            double dblMaxHeight = ptMax.Y + dblHeight * 0.8;
                            string strX = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listXpos);
                            string strY = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listYpos);
                            Point3d ptOut = new Point3d();
                            // If parsing or the transform throws, the point stays at the origin,
                            // but the raw strings are still recorded.
                            try
                            {
                                Point3d _wallpt = new Point3d(Convert.ToDouble(strX), Convert.ToDouble(strY), 0);
                                ptOut = CommonDeal.TransToLayout_3d(m_vp, _wallpt);
                            }
                            catch (Exception)
                            {

                                dblHeight = 0;
                            }
                            listBoundaryInfo.Add(new CPointInfo()
                            {
                                Num = (listBoundaryInfo.Count + 1).ToString(),
                                Name = strNumber,
                                XPos = strX,
                                YPos = strY,
                                location = ptOut.Trans2XYZPoint()

                            });
                        }

                        tableIndex++;

                        j = curpos + 1;
                    }

                    // Rows after the last repeated header form one more group with its own name.
                    strNumber = tableIndex.ToString();
                    if (lisRes != null && lisRes.Count > 0)
                    {
                        strNumber = lisRes.First().Contents;
                        strNumber = strNumber.Trim();
                        strNumber = strNumber.Replace("\\P", "");
                        lisRes.RemoveAt(0);
                    }

                    for (int k = j; k < listRow1ConutLines.Count; k++)
                    {
                        if (k >= listRow1ConutLines.Count)
                        {
                            continue;
                        }
                        DBText textNum = listRow1ConutLines[k];

                        //地下管线点,根据高度来确定一行信息
                        ptMin = textNum.Bounds.Value.MinPoint;
                        ptMax = textNum.Bounds.Value.MaxPoint;
                        double dblHeight = ptMax.Y - ptMin.Y;
                        double dblMinHeight = ptMin.Y - dblHeight * 0.8;
                        double dblMaxHeight = ptMax.Y + dblHeight * 0.8;
                        string strX = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listXpos);
                        string strY = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listYpos);
                        Point3d ptOut = new Point3d();
                        try
                        {
                            Point3d _wallpt = new Point3d(Convert.ToDouble(strX), Convert.ToDouble(strY), 0);
                            ptOut = CommonDeal.TransToLayout_3d(m_vp, _wallpt);

                        }
                        catch (Exception)
                        {

                            dblHeight = 0;
                        }
                        listBoundaryInfo.Add(new CPointInfo()
                        {
                            Num = (listBoundaryInfo.Count + 1).ToString(),
                            Name = strNumber,
                            XPos = strX,
                            YPos = strY,
                            location = ptOut.Trans2XYZPoint()


                        });

                    }
                    tableIndex++;

                }
                else//当前只有一个表
                {

                    // Without sub-tables, every row of the column goes into a single group.
                    string strNumber = tableIndex.ToString();
                    if (lisRes != null && lisRes.Count > 0)
                    {
                        strNumber = lisRes.First().Contents;
                        strNumber = strNumber.Trim();
                        strNumber = strNumber.Replace("\\P", "");
                        lisRes.RemoveAt(0);
                    }
                    for (int k = 0; k < listRow1ConutLines.Count; k++)
                    {

                        if (k >= listRow1ConutLines.Count)
                        {
                            continue;
                        }

                        DBText textNum = listRow1ConutLines[k];

                        //地下管线点,根据高度来确定一行信息
                        ptMin = textNum.Bounds.Value.MinPoint;
                        ptMax = textNum.Bounds.Value.MaxPoint;
                        double dblHeight = ptMax.Y - ptMin.Y;
                        double dblMinHeight = ptMin.Y - dblHeight * 0.8;
                        double dblMaxHeight = ptMax.Y + dblHeight * 0.8;
                        string strX = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listXpos);
                        string strY = CommonDeal.Collect_CellInfo(dblMinHeight, dblMaxHeight, listYpos);
                        Point3d ptOut = new Point3d();
                        try
                        {
                            Point3d _wallpt = new Point3d(Convert.ToDouble(strX), Convert.ToDouble(strY), 0);
                            ptOut = CommonDeal.TransToLayout_3d(m_vp, _wallpt);

                        }
                        catch (Exception)
                        {

                            dblHeight = 0;
                        }
                        listBoundaryInfo.Add(new CPointInfo()
                        {
                            Name = strNumber,
                            Num = (listBoundaryInfo.Count + 1).ToString(),
                            XPos = strX,
                            YPos = strY,
                            location = ptOut.Trans2XYZPoint()


                        });

                    }
                    tableIndex++;

                }
            }

        }


        /// <summary>
        /// Collects the texts stacked under a header by sweeping a probe downward in steps of 1.2
        /// times the header's height. The probe is the header box's top-left to bottom-right
        /// diagonal, widened by dblLeft and dblRight, plus a horizontal segment at the diagonal's
        /// lower end. A text counts when its own bounding-box diagonal intersects either part. At
        /// most one text is taken per step, and the found texts are removed from the caller's
        /// listTextPos.
        /// </summary>
        public List<DBText> GetInteractText(DBText textNum, List<DBText> listTextPos, double dblLeft = 0, double dblRight = 0)
        {

            Point3d ptMin = textNum.Bounds.Value.MinPoint;
            Point3d ptMax = textNum.Bounds.Value.MaxPoint;
            // Example: a header 2.5 units high gives a step of 3, so the probe visits bands 3, 6,
            // 9 and so on below the header.
            double _dblHeigh = (ptMax.Y - ptMin.Y) * 1.2;
            ptMax = new Point3d(ptMax.X + dblRight, ptMin.Y, 0);
            ptMin = new Point3d(ptMin.X - dblLeft, textNum.Bounds.Value.MaxPoint.Y, 0);
            Point3d headMid = ptMin.GetMidPoint3d(ptMax);

            List<DBText> list = new List<DBText>();
            int num = 0;
            int count = 1;
            XDBBoundLine asl1;
            int _iNum = 0;
            Point3d _lineMinPoint;
            Point3d _lineMaxPoint;
            XDBBoundLine asl2;
            XDBXYZ p;
            bool ret;
            DBText hasText;
            XDBBoundLine asl3;
            Point3d _lefpt;
            Point3d _rightpt;
            DBText hasText2;
            while (count < 10000)
            {
                ptMin -= Vector3d.YAxis * _dblHeigh;
                ptMax -= Vector3d.YAxis * _dblHeigh;
                asl1 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(ptMin, ptMax);

                num++;
                _iNum = 0;
                foreach (var item in listTextPos)
                {
                    if (textNum.Handle == item.Handle)
                    {
                        continue;
                    }
                    _lineMinPoint = item.Bounds.Value.MinPoint;
                    _lineMaxPoint = item.Bounds.Value.MaxPoint;
                    // Both corners are flattened to Z = 0 to match the probe points.
                    _lineMinPoint = new Point3d(_lineMinPoint.X, _lineMinPoint.Y, 0);
                    _lineMaxPoint = new Point3d(_lineMaxPoint.X, _lineMaxPoint.Y, 0);
                    asl2 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(_lineMinPoint, _lineMaxPoint);
                    p = new XDBXYZ();
                    ret = CGeo.linelineInterPoint(asl1, asl2, p);
                    if (ret)
                    {
                        hasText = list.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (hasText == null)
                        {
                            list.Add(item);
                            _iNum++;
                            // A hit resets the empty-step counter. The item is removed from
                            // listTextPos while it is being enumerated, which the foreach
                            // tolerates only because the loop breaks right after.
                            num = 0;
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                        continue;
                    }
                    _lefpt = new Point3d(ptMin.X, ptMax.Y, 0);
                    _rightpt = new Point3d(ptMax.X, ptMax.Y, 0);
                    asl3 = CurveModelHelperTrans.CurveModelTransHelper.trans2XDBLine(_lefpt, _rightpt);
                    ret = CGeo.linelineInterPoint(asl3, asl2, p);
                    if (ret)
                    {
                        hasText2 = list.Where(x => x.Handle == item.Handle).FirstOrDefault();
                        if (hasText2 == null)
                        {
                            list.Add(item);
                            _iNum++;
                            num = 0;
                            listTextPos.RemoveAll(s => s.Handle == item.Handle);
                            break;
                        }
                    }
                }
                // num counts steps since the last hit, so four empty steps in a row end the sweep;
                // 10000 steps is the hard limit.
                if (_iNum == 0 && num == 4)
                {
                    break;
                }
                count++;
            }
            return list;
        }

        /// <summary>
        /// 找到满足条件的文字
        /// </summary>
        /// <param name="textTile">表名文字</param>
        /// <param name="listTextPos">所有文字</param>
        /// <param name="sTextName">要找的文字内容</param>
        /// <param name="blnDelete">找到后是否从列表中删除</param>
        public DBText GetNearTextByName(DBText textTile, List<DBText> listTextPos, string sTextName, bool blnDelete = false)
        {
            //切线的中点 可能是不是最佳办法 因为切线 连接了两个格子

            Point3d ptTile = textTile.Position;
            // Returns the text containing sTextName, after trimming and removing spaces, whose
            // insertion point is nearest the centre of the title's bounding box. The title's own
            // insertion point is replaced by that centre. blnDelete removes the found text from
            // the list.
            Point3d ptMin = textTile.Bounds.Value.MinPoint;
            Point3d ptMax = textTile.Bounds.Value.MaxPoint;
            //解决数字的问题
            ptTile = ptMin.GetMidPoint3d(ptMax);

            int iIndex = 0;
            double dblMin = 999999999;
            //垂直距离计算
            for (int i = 0; i < listTextPos.Count; i++)
            {
                string _strText = listTextPos[i].TextString;
                _strText = _strText.Trim();
                _strText = _strText.Replace(" ", "");
                if (!_strText.Contains(sTextName))
                {
                    continue;
                }
                // Candidates whose insertion point is above the title's bottom edge are excluded,
                // so a header must sit level with or below the title's base.
                if (listTextPos[i].Position.Y > ptMin.Y)// 如果当前的文本在头文字的上方，则不被选择
                {
                    continue;
                }
                
                double dblValue = listTextPos[i].Position.DistanceTo(ptTile);
                if (dblValue < dblMin)
                {
                    dblMin = dblValue;
                    iIndex = i;
                }
            }
            // Returns null when dblMin still holds its initial 999999999 because no candidate
            // matched; a real match farther than 999999 units also returns null.
            if (dblMin > 999999)
                return null;
            DBText findText = listTextPos[iIndex];
            if (blnDelete)
                listTextPos.RemoveAt(iIndex);
            return findText;

        }


        /// <summary>
        /// 视口在布局中时，有一个红线
        /// </summary>
        private void GetRedLineInfo()
        {
            //看看模型空间中有没有红线
            List<Polyline> listPline = new List<Polyline>();
            // Lists the vertices of polylines on layer "规划审查_永久占地" as boundary points, one group
            // per polyline. In a paper layout the polylines come from model space and pass through
            // GetPolylineByVPortWindow with m_vp; if polylines exist but no viewport was found, a
            // message is written and nothing is added. In model space the polylines are taken
            // directly.
            if (!LayoutManager.Current.CurrentLayout.Contains("Model"))//当前是在布局中
            {
                //这边还是几乎定死了这个红线的图层
                listPline = CommonDeal.GetPlines(false, "规划审查_永久占地", "MODEL");
                if (listPline.Count > 0 && m_vp == null)//如果模型空间有红线，但是当前的布局信息不匹配
                {
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    doc.Editor.WriteMessage("在布局空间中，无法搜集用地信息，因为没有框选到视口，导致无法计算坐标点\n");

                    return;
                }
                listPline = CommonDeal.GetPolylineByVPortWindow(listPline, m_vp);
            }
            else
            {
                listPline = CommonDeal.GetPlines(true, "规划审查_永久占地", "MODEL");
            }
            // en-US with "f1" gives one decimal and a dot separator whatever the user's culture.
            // Example: (1234.56, 789.04) is listed as "1234.6" and "789.0".
            CultureInfo cul = new CultureInfo("en-US");
            int iIndex = 0;

            //将模型空间的点转换道布局中去
            foreach (var pl in listPline)
            {
                // iIndex numbers the polylines from 1, giving group names such as 分组1 and 分组2.
                iIndex++;
                for (int i = 0, count = pl.NumberOfVertices; i < count; i++)
                {
                    // XPos and YPos keep the model coordinates, while location holds the point
                    // mapped through the viewport into the layout.
                    Point2d ptPos = pl.GetPoint2dAt(i);
                    Point2d ptDest = CommonDeal.TransMovePointbyViewPort_2d(m_vp, ptPos);
                    listBoundaryInfo.Add(new CPointInfo()
                    {
                        Num = (listBoundaryInfo.Count + 1).ToString(),
                        Name = "分组" + iIndex.ToString(),
                        XPos = ptPos.X.ToString("f1", cul),
                        YPos = ptPos.Y.ToString("f1", cul),
                        location = ptDest.Trans2XYZPoint()
                    });
                    SegmentType segType = pl.GetSegmentType(i);
                    // An arc segment adds an extra point at its midpoint, right after its start
                    // vertex. (i + 1) % count wraps the last vertex's segment back to vertex 0,
                    // which covers the closing segment of a closed polyline.
                    if (segType == SegmentType.Arc)
                    {
                        //算弧线的中点信息
                        var _curArc = pl.GetArcSegment2dAt(i);
                        Point2d _ptArcStart = pl.GetPoint2dAt(i);
                        Point2d _ptArcEnd = pl.GetPoint2dAt((i + 1) % count);
                        Point2d _ptMid = CommonDeal.CalculatePolylineArcMidpoint(_curArc, _ptArcStart, _ptArcEnd);
                        ptDest = CommonDeal.TransMovePointbyViewPort_2d(m_vp, _ptMid);
                        listBoundaryInfo.Add(new CPointInfo()
                        {
                            Num = (listBoundaryInfo.Count + 1).ToString(),
                            Name = "分组" + iIndex.ToString(),
                            XPos = _ptMid.X.ToString("f1", cul),
                            YPos = _ptMid.Y.ToString("f1", cul),
                            location = ptDest.Trans2XYZPoint()
                        });

                    }
                }
            }



        }


        #region 按钮
        /// <summary>
        /// 界面按钮功能
        /// </summary>
        void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hides the window while the user picks objects and resets data and status labels. The
            // window is shown again whether or not the pick succeeded, and an unsuccessful pick
            // ends here.
            Hide();
            ClearData();
            Color cl = Color.FromRgb(255, 0, 0);
            status1.Text = "未提取";
            status1.Foreground = new SolidColorBrush(cl);
            status2.Text = "未提取";
            status2.Foreground = new SolidColorBrush(cl);
            status3.Text = "未提取";
            status3.Foreground = new SolidColorBrush(cl);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            #region 提取数据


            //1将所有的信息放在Listview显示
            //将信息返回给bdb
            if (CommonDeal.GetEntityByWindow() == false)
            {
                Show();
                return;
            }
            Show();

            // A layout whose name does not contain "Model" is treated as paper space and its
            // viewport is looked up. Otherwise m_vp is cleared so model coordinates are used as
            // they are.
            if (!LayoutManager.Current.CurrentLayout.Contains("Model"))//当前是在布局中
            {
                m_vp = CommonDeal.GetViewPort(db);
            }
            else
            {
                m_vp = null;
            }
            // All three collectors run inside one transaction, which is committed even after an
            // exception. They share one try block, so an exception in one skips the ones after it,
            // while rows already added stay.
            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                try
                {
                    Collect_Grid1Info();//技术经济指标
                    Collect_Grid2Info();//车站房屋面积校对表
                    GetRedLineInfo();//国土红线框
                }
                catch (Exception er)
                {
                    doc.Editor.WriteMessage("\n捕捉到异常：");
                    doc.Editor.WriteMessage(er.Message);
                }
                tran.Commit();
            }

            //更新状态标签
            cl = Color.FromRgb(0, 255, 0);
            // Each status turns green only when its collection received rows; empty ones stay red
            // as reset above.
            if (listTechnologylInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(cl);
            }
            if (listCarHouseInfo.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(cl);
            }
            if (listBoundaryInfo.Count > 0)
            {
                status3.Text = "提取成功";
                status3.Foreground = new SolidColorBrush(cl);
            }

            #endregion
        }

        /// <summary>
        /// Export needs a non-empty project name. TotalData is recreated and initialised for this
        /// export type, the name is set after initialisation, and the self-check dialog runs
        /// modally. exportbdbByType runs only when the dialog reports IsExport.
        /// </summary>
        void Button_output(object sender, RoutedEventArgs e)
        {
            sProjectName = projectName.Text;
            if (sProjectName.Length == 0)
            {
                System.Windows.MessageBox.Show("未输入项目名称，无法导出！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            OutputBdbManager.m_totalData = new TotalData();
            OutputBdbManager.InitDataInfo_ManyCar();
            TotalData td = OutputBdbManager.m_totalData;
            OutputBdbManager.m_totalData.sProjectName = sProjectName;
            SelfCheck_ManyRailway quotiety = SelfCheck_ManyRailway.GetInstance(td);
            quotiety.WindowState = WindowState.Normal;
            quotiety.ShowDialog();
            if (quotiety.IsExport)
            {
                OutputBdbManager.exportbdbByType(BdbProfessionType.e_RailwayManyCar, true, "", "", CommonDeal.m_StyleSheet);
            }
        }
        #endregion
    }
}
