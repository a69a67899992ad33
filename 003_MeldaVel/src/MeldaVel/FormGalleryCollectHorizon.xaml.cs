/*
 * A WPF window hosted in AutoCAD that builds gallery cross-section tables. Polylines on layers
 * matching "*舱" become section rows. Circles on layers matching "规划审查*管*" whose centres fall
 * strictly inside a section's bounding box are grouped by layer and diameter into pipe rows. Both
 * tables live in static ObservableCollections bound to the two DataGrids; they are cleared on
 * construction and before each extraction. Focusing a section row refills the pipe grid from that
 * section's own list. Export checks the project name, both tables and the plot style, then passes
 * everything to OutputBdbManager with a "_横断.bdb" suffix.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using MeldaVel.interactive.input;
using System.Globalization;

namespace MeldaVel
{
    public partial class FormGalleryCollectHorizon : Window
    {
        /// <summary>
        /// Static, so every instance of the form shares it; each entry also keeps its own pipe list
        /// for later display.
        /// </summary>
        public static ObservableCollection<CSectionInfo> listSectionInfo = new ObservableCollection<CSectionInfo>();
        /// <summary>
        /// Holds either the pipes of every section after extraction or only one section's pipes
        /// after a section row gets focus.
        /// </summary>
        public static ObservableCollection<CPipeInfoInsideSection> m_listPipesInSection = new ObservableCollection<CPipeInfoInsideSection>();
        public static string sProjectName;

        // 清除
        private void ClearData()
        {
            listSectionInfo.Clear();
            m_listPipesInSection.Clear();
        }

        // 是否有空数据
        private bool IsHaveNullDatas()
        {
            // Export stops when either table is empty, so both grids must have rows; the warning
            // is shown before returning true.
            if (listSectionInfo.Count == 0 || m_listPipesInSection.Count == 0)
            {
                MessageBox.Show("【舱室信息】、【入廊管线信息】这两个表必须都有数据才可以导出！",
                   "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return true;
            }
            return false;
        }
        public FormGalleryCollectHorizon()
        {
            InitializeComponent();

            // 绑定数据源
            this.GridGallery.DataContext = listSectionInfo;
            // The grids bind to the static collections themselves, so the code clears them in
            // place rather than replacing them, which keeps the bindings alive.
            this.GridGallery2.DataContext = m_listPipesInSection;

            projectName.Text = "";

            ClearData();

            // 打印样式表
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Plot style table names come from the ActiveX layout object, so the COM document is
            // fetched; the combo lists them with monochrome.ctb preset by text.
            AutoCAD.AcadDocument acadDoc = (AutoCAD.AcadDocument)doc.GetAcadDocument();
            string[] cNames = acadDoc.ActiveLayout.GetPlotStyleTableNames();
            ComboStyleSheet.ItemsSource = cNames;
            // 默认打印样式为 monochrome.ctb
            ComboStyleSheet.Text = "monochrome.ctb";

            //Escape 退出窗口
            this.KeyDown += new KeyEventHandler(this.SignatureWindow_KeyDown);
            // Escape closes the window, and resizing keeps both stack panels as wide as the
            // window.
            this.SizeChanged += new System.Windows.SizeChangedEventHandler(this.MainWindow_Resize);
        }

        private void MainWindow_Resize(object sender, System.EventArgs e)
        {
            stack1.Width = this.Width;
            stack2.Width = this.Width;
            if(WindowState == WindowState.Maximized)
            {
                // A fixed width is used when maximized, because Width keeps the restored size
                // while the window is maximized.
                stack1.Width = 1940;
                stack2.Width = 1940;
            }
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // Queues a command string to the active document's command line when the form closes.
            doc.SendStringToExecute("(command ^C)\n", true, false, true);
        }
        private void PrintType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            bool isClose = e.Key == Key.Escape;

            if (isClose)
            {
                if (this != null)
                {
                    this.Close();
                }
            }
        }


        // 获取全部舱室
        private void GetAllSection()
        {
            // 图层名字指定是 "*舱"
            List<Polyline> listPLS = CommonDeal.GetPlines(true, "*舱", "MODEL", "");
            // A null result leaves both tables and the status labels untouched.
            if (listPLS == null) return;

            List<CPipeInfoInsideSection> listAllPipe = new List<CPipeInfoInsideSection>();
            // en-US formatting with "f1" gives a dot decimal and one place, e.g. bounds
            // (0,0)-(3.24,2.8) give Width "3.2" and Height "2.8".
            CultureInfo CNculture = new CultureInfo("en-US");
            foreach (Polyline pls in listPLS)
            {
                Point3d ptMin = pls.Bounds.Value.MinPoint;
                Point3d ptMax = pls.Bounds.Value.MaxPoint;
                // Num is the 1-based position, e.g. the third section gets "3"; it also prefixes
                // that section's pipe numbers.
                listSectionInfo.Add(new CSectionInfo
                {
                    Num = (listSectionInfo.Count + 1).ToString(),
                    Name = pls.Layer,
                    Width = (ptMax.X - ptMin.X).ToString("f1", CNculture),
                    Height = (ptMax.Y - ptMin.Y).ToString("f1", CNculture),
                    ptMin = MathKit.Trans2XYZPoint(ptMin),
                    ptMax = MathKit.Trans2XYZPoint(ptMax),
                });

               
                /***************输出当前舱室内所有管线**************/
                List<CPipeInfoInsideSection> pipeInfo = new List<CPipeInfoInsideSection>();
                // Must follow the Add, since Last() is the section just added; the pipes are
                // stored on the section so Item_GotFocus can show them later.
                GetPipesInSection(listSectionInfo.Last(), ref pipeInfo);
                listSectionInfo.Last().listPipes = pipeInfo;
                listAllPipe.AddRange(pipeInfo);

            }
            // 输出全部管线
            listAllPipe.ForEach(p => m_listPipesInSection.Add(p));

            System.Windows.Media.Color color;
            color = System.Windows.Media.Color.FromRgb(0, 255, 0);
            // 更新提取状态
            if (listSectionInfo.Count > 0)
            {
                status1.Text = "提取成功";
                status1.Foreground = new SolidColorBrush(color);
            }
            if (m_listPipesInSection.Count > 0)
            {
                status2.Text = "提取成功";
                status2.Foreground = new SolidColorBrush(color);
            }
        }

        // 获取舱室内部管线
        private void GetPipesInSection(CSectionInfo secInfo, ref List<CPipeInfoInsideSection> listPipes)
        {
            //筛选依据条件
            TypedValue[] tvs = new TypedValue[] { 
                    new TypedValue((int)DxfCode.Start, "CIRCLE") ,
                    new TypedValue((int)DxfCode.LayerName, "规划审查*管*") ,
	        };
            // The filter keeps only circles on layers matching "规划审查*管*".
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            // 获取舱室的X最值
            double dMinX = secInfo.ptMin.X, dMaxX = secInfo.ptMax.X;
            double dMinY = secInfo.ptMin.Y, dMaxY = secInfo.ptMax.Y;

            //创建查询条件
            SelectionFilter filter = new SelectionFilter(tvs);

            //选取整个范围内所有的圆
            PromptSelectionResult res = ed.SelectWindow(CommonDeal.m_pLeftDown, CommonDeal.m_ptRightUp, filter);
            // The same selection window is queried once per section and then narrowed by centre
            // test; a non-OK status leaves the section's list empty.
            if (res.Status == PromptStatus.OK)
            {
                ObjectId[] lineId = res.Value.GetObjectIds();
                Document mydoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database db = mydoc.Database;

                using (Transaction ts = db.TransactionManager.StartTransaction())//开启事务
                {
                    int index = 0;
                    for (int i = 0; i < lineId.Length; i++)
                    {
                        // GetObject opens the circle through the top transaction, which is the one
                        // started just above.
                        Circle ent = lineId[i].GetObject(OpenMode.ForRead) as Circle;

                        Extents3d geo = ent.Bounds.Value;
                        Point3d MinP = geo.MinPoint;
                        Point3d MaxP = geo.MaxPoint;
                        Point3d m_centerPt = ent.Center;


                        // 是否在范围内
                        if (m_centerPt.X > dMinX && m_centerPt.X < dMaxX && 
                            m_centerPt.Y > dMinY && m_centerPt.Y < dMaxY)
                        { }
                        else { continue; }


                        // The diameter is kept as an unrounded string from the current culture, so
                        // diameters that differ by any amount form separate pipe types.
                        string sDiameter = (ent.Radius*2).ToString();
                        string sName = ent.Layer;

                        // 统计不同管线，规小一样才可以统一起来
                        CPipeInfoInsideSection thePipe = listPipes.ToList().Find(s =>
                        {
                            if (( s.Name == sName) && (s.Diameter == sDiameter))
                                return true;
                            return false;
                        });
                        if (thePipe != null)// 数量增加
                        {
                            (thePipe.ValueNumber)++;
                            continue;
                        }
                        else// 加入新的
                        {
                            // The number is the 1-based position in this section's list, so the
                            // next distinct pipe becomes "2_2".
                            index = listPipes.Count + 1;
                            listPipes.Add(new CPipeInfoInsideSection
                            {
                                Num = secInfo.Num + "_" + index.ToString(),
                                Name = sName,
                                Diameter = sDiameter,
                                ValueNumber = 1,
                            });
                            continue;
                        }

                    }

                    // The transaction only reads, and committing it ends it normally.
                    ts.Commit();//提交事务

                }

            }
        }

        // 舱室DataGrid选中行获取数据
        private void Item_GotFocus(object sender, RoutedEventArgs e)
        {
            var item = (DataGridRow)sender;
            // Column 1 shows the section name, which is the layer, so when several sections share
            // a layer the first match's pipes are shown.
            FrameworkElement content = GridGallery.Columns[1].GetCellContent(item);
            if (content != null)
            {
                var textBlock = content as TextBlock;
                if (textBlock == null) return;

                System.Windows.Media.Color color;
                string sName = textBlock.Text;
                // The grid is cleared and the label set red before the search, so with no match
                // the pipe grid stays empty and reads "未提取".
                m_listPipesInSection.Clear();
                color = System.Windows.Media.Color.FromRgb(255, 0, 0);
                status2.Text = "未提取";
                status2.Foreground = new SolidColorBrush(color);

                foreach (CSectionInfo secInfo in listSectionInfo)
                {
                    if (secInfo.Name == sName)
                    {
                        secInfo.listPipes.ForEach(p => m_listPipesInSection.Add(p));

                        status2.Text = "提取成功";
                        color = System.Windows.Media.Color.FromRgb(0, 255, 0);
                        status2.Foreground = new SolidColorBrush(color);
                        break;
                    }
                }
            }

        }

        // 按钮事件交互-------------------------------
        // 1、快速提取
        private void Button_Click(object sender, RoutedEventArgs e) // 事件按钮链接的函数// 模型提取
        {
            // The form is hidden while the user picks in the drawing and shown again whether or
            // not the pick succeeds.
            Hide();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Clearing before the pick means a cancelled pick leaves both grids empty.
            ClearData();
            bool b = CommonDeal.GetEntityByWindow();
            if (b == false)
            {
                Show();
                return;
            }
            Show();
            // GetAllSection runs under this transaction, so the transaction started in
            // GetPipesInSection nests inside it.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                GetAllSection();

                trans.Commit();
            }
            
        }

        // 2、输出按钮
        private void Button_output(object sender, RoutedEventArgs e)
        {
            // Only an empty name is rejected; whitespace passes.
            sProjectName = projectName.Text;
            // 先判断是否有填写项目名称、判断列表是否有数据
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("未输入项目名称，无法导出！",
                   "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if(IsHaveNullDatas())   return;

            // 选择输出格式
            CommonDeal.m_StyleSheet = ComboStyleSheet.SelectedItem?.ToString() ?? "";
            if (CommonDeal.m_StyleSheet.Length == 0)
            {
                MessageBox.Show("未选择打印样式，无法导出！",
                   "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string sSuffix = "_横断.bdb";
            // The file name is the project name plus the suffix, e.g. "ProjA" becomes
            // "ProjA_横断.bdb"; the chosen style is also kept in CommonDeal.m_StyleSheet.
            OutputBdbManager.exportbdbByType(BdbProfessionType.e_Gallery_H, false, sProjectName + sSuffix, sSuffix, CommonDeal.m_StyleSheet);
        }

    }
}
