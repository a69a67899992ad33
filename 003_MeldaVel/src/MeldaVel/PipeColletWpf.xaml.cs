/*
 * A WPF window hosted in AutoCAD that lists compartment outlines drawn in the active drawing and
 * the circular pipe sections lying inside a chosen one. The button handler fills the static
 * listSectionInfo collection from closed polylines on compartment layers. Focusing a row in
 * GridGallery looks up the sections with that name and refills the static listPipesInSection
 * collection with the circles whose centres fall inside the section's bounding box. Both
 * collections are static, so every instance of the window binds to and clears the same data.
 */
namespace MeldaVel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;


    using Autodesk.AutoCAD.ApplicationServices.Core;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;

    using AcadApp = Autodesk.AutoCAD.ApplicationServices;
    using MeldaVel.interactive.input;

    /// <summary>
    /// PipeColletWpf.xaml 的交互逻辑
    /// </summary>
    public partial class PipeColletWpf : Window
    {
        #region 全局变量区
        //分舱内管线信息
        public static ObservableCollection<CFactoryInfo> listPipesInSection = new ObservableCollection<CFactoryInfo>();
        private struct PropertyStructMain
        {
            public string name { get; set; }
            public string Category { get; set; }
            public string value { get; set; }
        }

        private struct PropertyStruct
        {
            public string name { get; set; }
            public string Category { get; set; }

            public string value { get; set; }
        }

        /// <summary>
        /// Filled by GetAllSection and read back by Item_GotFocus, which matches a row's text
        /// against each entry's Name.
        /// </summary>
        public static ObservableCollection<CSectionInfo> listSectionInfo = new ObservableCollection<CSectionInfo>();

        #endregion

        /// <summary>
        /// Binds the two grids to the shared static collections, so anything added to them shows up
        /// in the grids without further code here.
        /// </summary>
        public PipeColletWpf()
        {
            this.InitializeComponent();

            //分舱列表显示
            this.GridGallery.DataContext = listSectionInfo;
            this.DG2.DataContext = listPipesInSection;
            //热键设置
            this.KeyDown += SignatureWindow_KeyDown;
        }
        /// <summary>
        /// 窗体关闭
        /// </summary> 
        private void Window_Closed(object sender, EventArgs e)
        {
            // Queues the text to the active document's command line with activate true,
            // wrapUpInactiveDoc false and echo true, so it runs once AutoCAD is ready for input
            // after the window has closed.
            AcadApp.Document docs = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            docs.SendStringToExecute("(command ^C)\n", true, false, true);
        }
        /// <summary>
        /// 热键设置
        /// </summary>
        private void SignatureWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (this != null)
                    this.Close();
            }
        }

        /// <summary>
        /// 获取所有分舱数据
        /// </summary>
        private void GetAllSection()
        {
            // Cleared first so that pressing the button again replaces the list instead of
            // appending duplicate sections.
            listSectionInfo.Clear();
            // Layer patterns use AutoCAD wildcards, so "*舱" matches every layer whose name ends in
            // 舱.
            TypedValue[] value = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start,"LWPOLYLINE"),//只捕捉多段线
                new TypedValue((int)DxfCode.LayerName, "*舱")
            };
            Editor ed = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // A fixed en-US culture makes Width and Height always use '.' as the decimal point,
            // whatever the machine's regional settings.
            CultureInfo culture = new CultureInfo("en-US");
            SelectionFilter filter = new SelectionFilter(value);
            PromptSelectionResult psr = ed.SelectAll(filter);
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] idArray = psr.Value.GetObjectIds();
                // The green status text is set only when something was found, and nothing resets
                // it when a later search finds none.
                if(idArray.Length != 0)
                {
                    status1.Text = "提取成功";
                    Color color = Color.FromRgb(0, 255, 0);
                    status1.Foreground = new SolidColorBrush(color);
                }
                for (int i = 0; i < idArray.Length; i++)
                {
                    Polyline ln;
                    // ObjectId.GetObject needs an open top transaction; Button_Click opens one
                    // around this call, so calling this method outside a transaction would fail.
                    ln = (Polyline)idArray[i].GetObject(OpenMode.ForRead);
                    Point3d min = ln.Bounds.Value.MinPoint;
                    Point3d max = ln.Bounds.Value.MaxPoint;
                    // Num is 1-based in selection order, and the bounding box is kept for
                    // GetPipesInSection; for example, min (0,0) and max (1200,800) give Width
                    // "1200.0" and Height "800.0".
                    listSectionInfo.Add(new CSectionInfo()
                    {
                        Num = (i + 1).ToString(),
                        Name = ln.Layer,
                        Width = (max.X - min.X).ToString("f1", culture),
                        Height = (max.Y - min.Y).ToString("f1", culture),
                        ptMin = min.Trans2XYZPoint(),
                        ptMax = max.Trans2XYZPoint()
                    });

                }
            }
        }

        /// <summary>
        /// 获得分舱内的所有管线
        /// </summary>
        /// <param name="secInfo"></param>
        private void GetPipesInSection(CSectionInfo secInfo)
        {
            // The comma gives two alternative layer patterns, so any layer whose name contains 管道
            // or 水管 qualifies.
            TypedValue[] value = new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start,"CIRCLE"),//只捕捉园
                new TypedValue((int)DxfCode.LayerName, "*管道*,*水管*")
            };
            Editor ed = AcadApp.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            double xmin = secInfo.ptMin.X;
            double xmax = secInfo.ptMax.X;

            double ymin = secInfo.ptMin.Y;
            double ymax = secInfo.ptMax.Y;

            SelectionFilter filter = new SelectionFilter(value);
            PromptSelectionResult psr = ed.SelectAll(filter);
            // Cleared before the status check, so a failed or empty selection leaves the pipe grid
            // empty rather than stale.
            listPipesInSection.Clear();
            
            if (psr.Status == PromptStatus.OK)
            {
                ObjectId[] idArray = psr.Value.GetObjectIds();
                AcadApp.Document docs = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = docs.Database;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    int ss = 0;
                    for (int i = 0; i < idArray.Length; i++)
                    {
                        Circle cir = (Circle)idArray[i].GetObject(OpenMode.ForRead);
                        Point3d min = cir.Bounds.Value.MinPoint;
                        Point3d max = cir.Bounds.Value.MaxPoint;
                        var pt = cir.Center;
                        // The test is strict and uses only the centre: for a section
                        // (0,0)–(10,10), a circle centred at (5,5) is kept even if it sticks out,
                        // while one centred exactly at (0,5) is dropped.
                        if (pt.X > xmin && pt.X < xmax && pt.Y > ymin && pt.Y < ymax)
                        {
                            ss++;
                            // The diameter is formatted with the current culture, unlike the
                            // section sizes, and ValueNumber is always "1", so each circle counts
                            // as one pipe.
                            var valueNumber = cir.Radius * 2;
                            var blkName = cir.Layer;

                            var ptminX = min.X;
                            var ptmaxX = max.X;

                            var ptminY = min.Y;
                            var ptmaxY = max.Y;
                            // Num counts only the circles kept, so kept pipes are numbered 1, 2,
                            // 3… with no gaps for the circles that were skipped.
                            listPipesInSection.Add(new CFactoryInfo()
                            {
                                Num = ss.ToString(),
                                Name = blkName,
                                Diameter = $"{valueNumber}",
                                ValueNumber = "1"
                            });
                        }

                    }
                    tr.Commit();
                }


            }
        }
        /// <summary>
        /// 选择行
        /// </summary>
        private void Item_GotFocus(object sender, RoutedEventArgs e)
        {
            // The handler is attached to grid rows, so the sender is cast to DataGridRow; column 1
            // holds the section name shown by the grid.
            DataGridRow item = (DataGridRow)sender;
            FrameworkElement element = GridGallery.Columns[1].GetCellContent(item);
            if(element!= null)
            {
                // Rows whose name cell is not a TextBlock are ignored, which leaves both the pipe
                // list and status2 unchanged.
                if (!(element as TextBlock is TextBlock tbk))
                    return;
                
                string sectionName = tbk.Text;

                listPipesInSection.Clear();

                // The status turns green before the search runs, even if no section matches or no
                // pipes are found.
                status2.Text = "提取成功";
                Color color = Color.FromRgb(0, 255, 0);
                status2.Foreground = new SolidColorBrush(color);
                // GetPipesInSection clears the pipe list on each call, so when several sections
                // share a name only the pipes of the last match remain.
                foreach (var p in listSectionInfo)
                {
                    if(p.Name == sectionName)
                    {
                        GetPipesInSection(p);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a first point, then a corner rubber-banded from it, and selects the entities
        /// lying wholly inside that window; each is opened for read, with erased objects allowed by
        /// the third GetObject argument, and gathered in a local collection.
        /// </summary>
        private void GetEntityByWindow()
        {
            AcadApp.Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            TypedValue[] acTypValAr = new TypedValue[] {
                new TypedValue((int)DxfCode.Operator, "<OR"),
                new TypedValue((int)DxfCode.Start, "CIRCLE"),
                new TypedValue((int)DxfCode.Start, "LINE"),
                new TypedValue((int)DxfCode.Operator, "OR>")
            };
            SelectionFilter filter = new SelectionFilter(acTypValAr);

            // 创建一个指定第一个选择点的选项对象
            PromptPointOptions ptOpts1 =
              new PromptPointOptions("\n 请选择一个点 ");
            PromptPointResult result1 = ed.GetPoint(ptOpts1);
            Point3d pickedPt1 = result1.Value;

            // 创建并指定PromptCornerOptions对象 
            // 对象的BasePoint和UseBasePointProperty设置为使用 
            PromptCornerOptions ptOpts2 =
              new PromptCornerOptions("\n 请选择对角点 ", pickedPt1);
            // 设置选择框的另一个角点 
            PromptPointResult result2 = ed.GetCorner(ptOpts2);
            Point3d pickedPt2 = result2.Value;
            // 设置选择框 
            PromptSelectionResult result3 =
              ed.SelectWindow(pickedPt1, pickedPt2);

            DBObjectCollection Coll = new DBObjectCollection();

            if (result3.Status == PromptStatus.OK)
            {
                // 获得选择集中的实体 
                using (Transaction tr =
                  db.TransactionManager.StartTransaction())
                {
                    SelectionSet acSSet = result3.Value;
                    foreach (ObjectId id in acSSet.GetObjectIds())
                    {
                        // An explicit transaction is used here because this method does not run
                        // inside the one opened by Button_Click.
                        Entity ent = (Entity)tr.GetObject(id, OpenMode.ForRead, true);
                        if (ent != null)
                        {
                            Coll.Add(ent);
                        }

                    }

                    tr.Commit();
                }
            }

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //打开文档
            AcadApp.Document doc = AcadApp.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // This transaction only supplies the top transaction that ObjectId.GetObject in
            // GetAllSection relies on; nothing is modified, so the commit just ends it.
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                
                GetAllSection();
                transaction.Commit();

            }
        }
    }
}
