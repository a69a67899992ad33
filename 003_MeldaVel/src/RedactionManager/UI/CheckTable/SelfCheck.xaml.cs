/*
 * Shows a project's check results in a custom-chrome WPF window, one DataGrid section per kind of
 * data held in a TotalData object. The private constructor runs a fixed series of Get…Info steps;
 * most bind a grid to one TotalData list and write its count into a shared CheckCount as strings,
 * or collapse the section when the list is null or empty, and CheckCount then becomes allTable's
 * DataContext. GetInstance is the way in: it builds a new window and sizes it from the screen's
 * working area. Title-bar handlers drag, restore and fill the window by hand. ExportPDF renders
 * the visible panels to PNG streams at screen DPI and passes them to SelfCheckTools.Image2PDFEx to
 * write the PDF.
 */
using MeldaVel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Screen = System.Windows.Forms.Screen;

namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// SelfCheck.xaml 的交互逻辑
    /// </summary>
    public partial class SelfCheck : Window
    {
        /// <summary>
        /// Last window built by GetInstance; each call overwrites it, and the static CloseWindow
        /// closes whatever it points to and then clears it.
        /// </summary>
        private static SelfCheck Instance;

        private TotalData m_TotalData;

        /// <summary>
        /// Called with a null sender and null args from Window_Closed and from the close-button
        /// handler, so the owner can update its command state when this window goes away.
        /// </summary>
        public Action<object, EventArgs> ChangeCommandStatus;

        /// <summary>
        /// Builds a new window on every call; the constructor has already filled every grid, so the
        /// caller only needs to show the result.
        /// </summary>
        public static SelfCheck GetInstance(TotalData totalData, bool isImplement = true)
        {
            Instance = new SelfCheck(totalData, isImplement);

            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Instance.Left, (int)Instance.Top), new System.Drawing.Size((int)Instance.Width, (int)Instance.Height)));
            // The screen is the one holding the window's rectangle as it stands just after
            // construction; the sizes use integer arithmetic, e.g. a 1920x1040 working area gives
            // 1920*5/6 = 1600 by 1040*5/6 = 866.
            Instance.Width = screen.WorkingArea.Width * 5 / 6;
            Instance.Height = screen.WorkingArea.Height * 5 / 6;
            return Instance;
        }
        /// <summary>
        /// Does nothing when no window is stored; otherwise closes it and drops the reference, so
        /// the next GetInstance starts from a new window.
        /// </summary>
        public static void CloseWindow()
        {
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
            
        }
        /// <summary>
        /// Receives the string counts written by every Get…Info step, then becomes allTable's
        /// DataContext at the end of the constructor.
        /// </summary>
        private CheckCount m_CheckState = new CheckCount();
        /// <summary>
        /// 判断是否导出
        /// </summary>
        public bool IsExport = false;
        private string showPart = "";
        private SelfCheck(TotalData totalData, bool isImplement = true)
        {
            // An exception in any step ends the whole block, so later sections keep their XAML
            // defaults and base info is not bound; the catch shows nothing and the window is still
            // returned.
            try
            {
                
                // Lets the WPF window get keyboard input when it is shown modelessly from a
                // Windows Forms message loop.
                ElementHost.EnableModelessKeyboardInterop(this);

                // Has to run before the Get…Info calls, because they reach the named grids and
                // panels that it creates.
                InitializeComponent();

                /***管段***/
                GetPipeInfo(totalData, ref m_CheckState);
                /***井室***/
                GetWellInfo(totalData, ref m_CheckState);
                /***工程设计***/
                GetPipeDesignInfo(totalData, ref m_CheckState);
                /***管线定线***/
                GetPipelineDepthInfo(totalData, ref m_CheckState);
                /***相交管线定线***/
                GetCrossPipelineDepthInfo(totalData, ref m_CheckState);
                /***管线统计***/
                GetPipeStatisticsInfo(totalData, ref m_CheckState);
                /***管线竖向统计***/
                GetPipeVerticalStatisticsInfo(totalData, ref m_CheckState);
                /***房屋信息***/
                GetFactory_BuildingInfo(totalData, ref m_CheckState);
                /***用地红线***/
                GetLandRedlineInfo(totalData, ref m_CheckState);
                /***经济指标表***/
                GetFactory_JingjiInfo(totalData, ref m_CheckState);
                /***设计年限***/
                GetFactory_DesignInfo(totalData, ref m_CheckState);
                /***舱室***/
                GetCabinInfo(totalData, ref m_CheckState);
                /***综合管廊 标准断面***/
                GetPipeGalleryStandardSectionInfo(totalData, ref m_CheckState);
                /***综合管廊 舱内管线信息***/
                GetPipeInGalleryInfo(totalData, ref m_CheckState);
                /***综合管廊 管沟接地***/
                GetPipeGalleryEarthingInfo(totalData, ref m_CheckState);
                /***综合管廊 管相交埋深***/
                GetCrossPipeDepthInfo(totalData, ref m_CheckState);
                /***综河道 设计基洪水位***/
                GetRiverBaseInfo(totalData, ref m_CheckState);
                /***河道水利 设计洪水位***/
                GetRiverBuildInfo(totalData, ref m_CheckState);
                /***河道水利 设计基洪水位***/
                GetRiverHInfo(totalData, ref m_CheckState);
                BaseInfo bs = new BaseInfo();
                bs.ProjectName = totalData.sProjectName;
                bs.DeclareDate = totalData.ExportBDBTime;
                this.baseinfogrid.DataContext = bs;
                // Set only after every step has written its counts, so the bindings read filled
                // values on their first evaluation.
                allTable.DataContext = m_CheckState;
            }
            catch (Exception ) { }
        }

        /// <summary>
        /// 更新管段统计信息
        /// </summary>
        /// <param name="totalData"></param>
        private void GetPipeInfo(TotalData totalData, ref CheckCount check)
        {
            // This pattern repeats in most steps below: a non-null, non-empty list goes to the
            // grid, its Count goes into the total field, and the wrong field is set to "0"; e.g.
            // 12 pipes give "12" and "0". Null and empty lists are treated the same way.
            if (totalData.listPipesInfo_Merge != null && totalData.listPipesInfo_Merge.Count > 0)
            {
                this.grid_PipeInfo.ItemsSource = totalData.listPipesInfo_Merge;
                check.pipeAllCount = totalData.listPipesInfo_Merge.Count.ToString();
                check.pipeWrongCount = "0";
            }
            else
            {
                // Only the border is collapsed. ExportPDF tests pipePanel's own Visibility, which
                // stays unchanged here; panels that never get a layout size are dropped by the
                // size test in SaveFrameworkElementToPDF.
                this.pipePanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 更新井室统计
        /// </summary>
        /// <param name="totalData"></param>
        private void GetWellInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listCheckWell != null && totalData.listCheckWell.Count > 0)
            {
                this.grid_well.ItemsSource = totalData.listCheckWell;
                check.wellAllCount = totalData.listCheckWell.Count.ToString();
                check.wellWrongCount = "0";
            }
            else
            {
                this.wellPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 文档说明统计
        /// </summary>
        /// <param name="check"></param>
        /// <param name="totalData"></param>
        private void GetPipeDesignInfo(TotalData totalData, ref CheckCount check)
        {
            // Unlike its neighbours, this step sets only the total count, so PipeDesignInfo's
            // wrong count keeps whatever value CheckCount starts with.
            if (totalData.listPipeDesignInfo != null && totalData.listPipeDesignInfo.Count > 0)
            {
                this.grid_PipeDesignInfo.ItemsSource = totalData.listPipeDesignInfo;
                check.PipeDesignInfoAllCount = totalData.listPipeDesignInfo.Count.ToString();
            }
            else
            {
                this.PipeDesignInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Binds listPipeVerticle_Zhuanghao to the pipeline-depth grid using the same non-empty
        /// pattern.
        /// </summary>
        private void GetPipelineDepthInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listPipeVerticle_Zhuanghao != null && totalData.listPipeVerticle_Zhuanghao.Count > 0)
            {
                this.grid_PipelineDepth.ItemsSource = totalData.listPipeVerticle_Zhuanghao;
                check.PipelineDepthAllCount = totalData.listPipeVerticle_Zhuanghao.Count.ToString();
                check.PipelineDepthWrongCount = "0";
            }
            else
            {
                this.PipelineDepthPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Binds listPipeVerticle_Inter to the crossing-depth grid.
        /// </summary>
        private void GetCrossPipelineDepthInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listPipeVerticle_Inter != null && totalData.listPipeVerticle_Inter.Count > 0)
            {
                this.grid_CrossPipelineDepth.ItemsSource = totalData.listPipeVerticle_Inter;
                check.CrossPipelineDepthAllCount = totalData.listPipeVerticle_Inter.Count.ToString();
                check.CrossPipelineDepthWrongCount = "0";
            }
            else
            {
                // This step collapses the panel itself rather than a border, so ExportPDF's
                // Visibility test does see the hidden state and leaves the panel out.
                this.CrossPipelineDepthPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Binds listPipeVerticle_Merge; like the crossing-depth step, it collapses the panel
        /// itself when there is no data.
        /// </summary>
        private void GetPipeStatisticsInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listPipeVerticle_Merge != null && totalData.listPipeVerticle_Merge.Count > 0)
            {
                this.grid_PipeStatistics.ItemsSource = totalData.listPipeVerticle_Merge;
                check.PipeStatisticsAllCount = totalData.listPipeVerticle_Merge.Count.ToString();
                check.PipeStatisticsWrongCount = "0";
            }
            else
            {
                this.PipeStatisticsPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Binds listGarVerticle_Merge to the vertical-statistics grid and collapses that panel
        /// itself when the list is empty.
        /// </summary>
        private void GetPipeVerticalStatisticsInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listGarVerticle_Merge != null && totalData.listGarVerticle_Merge.Count > 0)
            {
                this.grid_PipeVerticalStatistics.ItemsSource = totalData.listGarVerticle_Merge;
                check.PipeVerticalStatisticsAllCount = totalData.listGarVerticle_Merge.Count.ToString();
                check.PipeVerticalStatisticsWrongCount = "0";
            }
            else
            {
                this.PipeVerticalStatisticsPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 房屋信息
        /// </summary>
        /// <param name="check"></param>
        /// <param name="totalData"></param>
        private void GetFactory_BuildingInfo(TotalData totalData, ref CheckCount check)
        {
            // Binds the building list in its source order, with the usual total and "0" wrong
            // count.
            if (totalData.listFactory_BuildingInfo != null && totalData.listFactory_BuildingInfo.Count > 0)
            {
                this.grid_BuildingInfo.ItemsSource = totalData.listFactory_BuildingInfo;
                check.listFactory_BuildingInfoAllCount = totalData.listFactory_BuildingInfo.Count.ToString();
                check.listFactory_BuildingInfoWrongCount = "0";
            }
            else
            {
                this.Factory_BuildingInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 用地红线
        /// </summary>
        /// <param name="check"></param>
        /// <param name="totalData"></param>
        private void GetLandRedlineInfo(TotalData totalData, ref CheckCount check)
        {
            // Binds the red-line list the same way.
            if (totalData.listFactory_RedLineInfo != null && totalData.listFactory_RedLineInfo.Count > 0)
            {
                this.grid_LandRedline.ItemsSource = totalData.listFactory_RedLineInfo;
                check.LandRedlineAllCount = totalData.listFactory_RedLineInfo.Count.ToString();
                check.LandRedlineWrongCount = "0";
            }
            else
            {
                this.LandRedlinePanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 经纪指标统计
        /// </summary>
        /// <param name="check"></param>
        /// <param name="totalData"></param>
        private void GetFactory_JingjiInfo(TotalData totalData, ref CheckCount check)
        {
            List<string> nameList = new List<string>() {
                "总建筑面积","地上建筑面积","地下建筑面积","用地总面积",
                "建设用地面积","代征绿地面积","代征道路面积","容积率",
                "绿地率","建筑密度","构筑物占地面积","地上机动车停车位",
                "地下机动车停车位"
            };
            List<CNamesInfo> listN = new List<CNamesInfo>();
            // The grid is bound straight to listFactory_JingjiInfo, so its rows and their order
            // are exactly those of the source list.
            if (totalData.listFactory_JingjiInfo != null && totalData.listFactory_JingjiInfo.Count > 0)
            {
                this.grid_SiteLevel.ItemsSource = totalData.listFactory_JingjiInfo;
                check.SiteLevelAllCount = totalData.listFactory_JingjiInfo.Count.ToString();
                check.SiteLevelWrongCount = "0";
            }
            else
            {
                this.SiteLevelPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 更新设计信息
        /// </summary>
        /// <param name="check"></param>
        /// <param name="totalData"></param>
        private void GetFactory_DesignInfo(TotalData totalData, ref CheckCount check)
        {
            // Unlike the other steps, it builds a fixed set of rows: one per name in nameList, in
            // that order, whatever the source list holds.
            List<string> nameList = new List<string>() {
                "建设规模","设计抗震设防烈度","建构筑物设计使用年限","安全等级"
            };
            List<CCoutInfo> listN = new List<CCoutInfo>();
            if (totalData.listFactory_DesignInfo != null && totalData.listFactory_DesignInfo.Count > 0)
            {
                // Works on a copy, so the Remove below leaves totalData's own list untouched.
                List<CCoutInfo> rest = totalData.listFactory_DesignInfo.ToList();
                foreach (string name in nameList)
                {
                    // Find returns the first entry whose name matches exactly; later entries with
                    // the same name are never shown.
                    CCoutInfo c = rest.Find(x => x.name == name);
                    // A name with no entry gets a blank placeholder row with State "0", which the
                    // wrong count below includes.
                    if (c == null)
                    {
                        c = new CCoutInfo();
                        c.name = name;
                        c.content = "";
                        c.State = "0";
                    }
                    else
                    {
                        // The matched entry is taken out of the copy; entries whose names are
                        // outside nameList stay in rest and are not displayed.
                        rest.Remove(c);
                    }
                    // Gives a 1-based row number from the name's position. A matched CCoutInfo is
                    // the same object held in totalData, so this index is written into the source
                    // entry too.
                    c.index = nameList.IndexOf(name) + 1;
                    listN.Add(c);
                }
                this.grid_FactoryArea.ItemsSource = listN;
                // The total is the size of the source list, not the row count, which is always
                // four. E.g. a source of three entries that match two names gives a total of "3"
                // but four rows.
                check.FactoryAreaAllCount = totalData.listFactory_DesignInfo.Count.ToString();
                // Counts rows with State "0", whether placeholders or matched entries; e.g. two
                // placeholders plus one matched entry at State "0" gives "3".
                check.FactoryAreaWrongCount = listN.Count(x => x.State == "0").ToString();
            }
            else
            {
                this.FactoryAreaPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 舱位
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetCabinInfo(TotalData totalData, ref CheckCount check)
        {
            // Binds listSectionInfo, one row per section, to the cabin grid.
            if (totalData.listSectionInfo != null && totalData.listSectionInfo.Count > 0)
            {
                this.grid_Cabin.ItemsSource = totalData.listSectionInfo;
                check.CabinAllCount = totalData.listSectionInfo.Count.ToString();
                check.CabinWrongCount = "0";
            }
            else
            {
                this.CabinPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 管廊内的标准断面
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetPipeGalleryStandardSectionInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listGalPlanInfo != null && totalData.listGalPlanInfo.Count > 0)
            {
                this.grid_PipeGalleryStandardSection.ItemsSource = totalData.listGalPlanInfo;
                check.PipeGalleryStandardSectionAllCount = totalData.listGalPlanInfo.Count.ToString();
                check.PipeGalleryStandardSectionWrongCount = "0";
            }
            else
            {
                this.PipeGalleryStandardSectionPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 管舱内的管线
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetPipeInGalleryInfo(TotalData totalData, ref CheckCount check)
        {
            // Uses the same listSectionInfo as GetCabinInfo but shows the pipes inside the
            // sections instead of the sections.
            if (totalData.listSectionInfo != null && totalData.listSectionInfo.Count > 0)
            {
                List<CPipeInfoInsideSection> list = new List<CPipeInfoInsideSection>();
                foreach (CSectionInfo item in totalData.listSectionInfo)
                {
                    // Flattens in section order, e.g. sections holding 2 and 3 pipes give 5 rows.
                    // A null listPipes makes AddRange throw, which ends the constructor's
                    // remaining steps.
                    list.AddRange(item.listPipes);
                }

                this.grid_PipeInGallery.ItemsSource = list;
                // The total counts pipes, not sections; sections that hold no pipes still leave
                // the panel visible, with "0".
                check.PipeInGalleryAllCount = list.Count.ToString();
                check.PipeInGalleryWrongCount = "0";
            }
            else
            {
                this.PipeInGalleryPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 综合管廊接地点
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetPipeGalleryEarthingInfo(TotalData totalData, ref CheckCount check)
        {
            // Binds listGarVerticle_Zhuanghao to the gallery earthing grid.
            if (totalData.listGarVerticle_Zhuanghao != null && totalData.listGarVerticle_Zhuanghao.Count > 0)
            {
                this.grid_PipeGalleryEarthing.ItemsSource = totalData.listGarVerticle_Zhuanghao;
                check.PipeGalleryEarthingAllCount = totalData.listGarVerticle_Zhuanghao.Count.ToString();
                check.PipeGalleryEarthingWrongCount = "0";
            }
            else
            {
                this.PipeGalleryEarthingPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 综合管廊交叉点
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetCrossPipeDepthInfo(TotalData totalData, ref CheckCount check)
        {
            // Binds listGarVerticle_Inter to the gallery crossing-depth grid.
            if (totalData.listGarVerticle_Inter != null && totalData.listGarVerticle_Inter.Count > 0)
            {
                this.grid_CrossPipeDepth.ItemsSource = totalData.listGarVerticle_Inter;
                check.CrossPipeDepthAllCount = totalData.listGarVerticle_Inter.Count.ToString();
                check.CrossPipeDepthWrongCount = "0";
            }
            else
            {
                this.CrossPipeDepthPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设计基洪水位
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetRiverBaseInfo(TotalData totalData, ref CheckCount check)
        {
            // The three river steps bind listRiver_grid1, 2 and 3 to their own grids with the same
            // non-empty pattern.
            if (totalData.listRiver_grid1 != null && totalData.listRiver_grid1.Count > 0)
            {
                this.grid_RiverBase.ItemsSource = totalData.listRiver_grid1;
                check.RiverBaseAllCount = totalData.listRiver_grid1.Count.ToString();
                check.RiverBaseWrongCount = "0";
            }
            else
            {
                this.RiverBasePanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设计洪水位
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetRiverBuildInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listRiver_grid2 != null && totalData.listRiver_grid2.Count > 0)
            {
                this.grid_RiverDesign.ItemsSource = totalData.listRiver_grid2;
                check.RiverDesignAllCount = totalData.listRiver_grid2.Count.ToString();
                check.RiverDesignWrongCount = "0";
            }
            else
            {
                this.RiverDesignPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 设计基洪水位
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetRiverHInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listRiver_grid3 != null && totalData.listRiver_grid3.Count > 0)
            {
                this.grid_RiverH.ItemsSource = totalData.listRiver_grid3;
                check.RiverHAllCount = totalData.listRiver_grid3.Count.ToString();
                check.RiverHWrongCount = "0";
            }
            else
            {
                this.RiverHPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void

   MainWindow_Closed()
        {

        }


        private void SkinManager_ChangeSkin()
        {

        }

        /// <summary>
        /// Header click that shows or hides the Grids under the enclosing StackPanel.
        /// </summary>
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.CollapseStackPanel(sender);
        }

        /// <summary>
        /// The clicked DockPanel's Tag must hold the StackPanel to toggle; any other sender or Tag
        /// throws when Visibility is read.
        /// </summary>
        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e)
        {
            StackPanel sp = (sender as DockPanel).Tag as StackPanel;
            sp.Visibility = sp.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Finds the nearest StackPanel above the clicked DockPanel and flips the Visibility of the
        /// Grids that Controls.GetChildObjects returns for it.
        /// </summary>
        private void CollapseStackPanel(object sender)
        {
            DependencyObject dpd = Controls.FindParent<StackPanel>(((sender as DockPanel)));
            ObservableCollection<Grid> initToolBarWeChatUserSp = new ObservableCollection<Grid>();
            // The Grids are collected into a separate collection first and toggled afterwards.
            Controls.GetChildObjects<Grid>(dpd, typeof(Grid)).ForEach(x =>
            {
                initToolBarWeChatUserSp.Add(x);
            });
            foreach (Grid item in initToolBarWeChatUserSp)
            {
                // Only Visible becomes Collapsed; a Grid that is Hidden or Collapsed becomes
                // Visible.
                item.Visibility = item.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("位置数据有问题，无法定位。", "消息");
            }
        }

        /// <summary>
        /// 获取各个面板的数据，向 
        /// </summary>
        public void BaseInfoDataGetAndCheck()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }

        private void GetPipeList(TotalData totalData)
        {
            foreach (CPipeInfo pipeInfo in totalData.listPipes)
            {

            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Close-button handler. Unlike the static CloseWindow, it leaves Instance set, and it
        /// fires ChangeCommandStatus after Close returns.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
            if (ChangeCommandStatus != null)
            {
                ChangeCommandStatus(null, null);
            }
        }
        private void MinWindow(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Toggles between two sizes by setting Left, Top, Width and Height itself rather than
        /// using WindowState.Maximized, and swaps the button template to match the new state.
        /// </summary>
        private void MaxWindow(object sender, RoutedEventArgs e)
        {
            Screen screen = Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
            // Exact comparison: the window counts as filled only if its Width and Height equal the
            // working area's pixel size exactly.
            if (screen.WorkingArea.Width == this.Width && screen.WorkingArea.Height == this.Height)
            {
                bool myb = true;
                // Restores to a centred 5/6 box; for a 1920x1040 area at the origin this gives
                // Left 160, Top 86, Width 1600 and Height 866.
                this.Left = screen.WorkingArea.Location.X + screen.WorkingArea.Width / 12;
                this.Top = screen.WorkingArea.Location.Y + screen.WorkingArea.Height / 12;
                this.Width = screen.WorkingArea.Width * 5 /6;
                this.Height = screen.WorkingArea.Height * 5 / 6;
                this.max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            }
            else
            {
                // Fills the working area, so the taskbar stays uncovered.
                this.Left = screen.WorkingArea.Location.X;
                this.Top = screen.WorkingArea.Location.Y;
                this.Width = screen.WorkingArea.Width;
                this.Height = screen.WorkingArea.Height;
                this.max.Template = this.Resources["btnMax"] as ControlTemplate;
            }

        }
        /// <summary>
        /// Point inside Title where the last mouse press happened; Title_MouseMove uses it to begin
        /// a drag only once the pointer has moved away from it.
        /// </summary>
        private System.Windows.Point Location;
        /// <summary>
        /// Dragging the title first shrinks the window to 80% by 5/6 of its working area, e.g. 1536
        /// by 866 for 1920x1040, and then hands the move to DragMove.
        /// </summary>
        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove throws unless the left button is down, so this test is what makes the call
            // below valid.
            if (e.GetPosition(Title) != Location && e.LeftButton == MouseButtonState.Pressed)
            {
                bool myb = true;
                Screen screen = Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
                this.Width = screen.WorkingArea.Width * 0.8;
                this.Height = screen.WorkingArea.Height * 5 / 6;

                this.max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;

                this.DragMove();
            }
        }

        /// <summary>
        /// Stores the press point for Title_MouseMove; a double click (ClickCount 2 or more)
        /// toggles the size through MaxWindow. Exceptions are swallowed.
        /// </summary>
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Location = e.GetPosition(this.Title);
                if (e.ClickCount >= 2)
                {
                    this.MaxWindow(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }

        private bool isSearing = false;

        /// <summary>
        /// 当前页面显示的部分
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            
            TextBlock l = sender as TextBlock;
            if (l.Inlines != null)
            {
                // Resets every inline to dark gray (85,85,85); an inline that is not a Run makes
                // the cast yield null and throws.
                foreach (Inline item in l.Inlines)
                {
                    ((item as Run)).Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
                }
            }
                
                
           
        }

        /// <summary>
        /// Rebuilds the TextBlock's content as one clickable Run per list item, with separator Runs
        /// between them, each time the mouse enters.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock l = sender as TextBlock;
            if (!string.IsNullOrEmpty(l.Text))
            {
                // The separator is a comma if present, otherwise '、', otherwise a space.
                char c = ' ';
                if (l.Text.Contains(","))
                {
                    c = ',';
                }
                else if (l.Text.Contains("、"))
                {
                    c = '、';
                }
                // E.g. "A,B,C" splits into A, B and C, and the loop below rebuilds A "," B "," C,
                // with no separator after the last item.
                List<string> info = l.Text.Split(c).ToList<string>();
                // Captured before Inlines.Clear, since clearing the inlines also empties Text.
                string text1 = l.Text;
                l.Inlines.Clear();
                int i = 0;
                foreach (string item in info)
                {
                    int index = -1;
                    // The search starts at i, the end of the previous separator, so repeated items
                    // match in order; an empty item from "A,,B" matches at i and yields an empty
                    // Run.
                    if ((index = text1.IndexOf(item, i)) != -1)
                    {
                        Run tb = new Run() { Text = text1.Substring(i, item.Length) };
                        
                        tb.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Rn_MouseLeftButtonDown);
                        i = index + item.Length ;
                       
                        l.Inlines.Add(tb);
                        // A separator Run is added only when text remains after the item, so the
                        // last item has none.
                        if (text1.Length > i)
                        {
                            Run tbOther = new Run() { Text = text1.Substring(i, c.ToString().Length) };
                            i++;
                            // Marks the separator Run with the Tag "n" so it can be told apart
                            // from the item Runs.
                            tbOther.Tag = "n";
                            l.Inlines.Add(tbOther);
                        }
                    }
                }

                

            }
        }

        private void Rn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Raises ChangeCommandStatus when the window has closed, whichever way it was closed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (ChangeCommandStatus != null)
            {
                ChangeCommandStatus(null, null);
            }
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }
        /// <summary>
        /// Single-selection highlight: clears every Border below the third Grid ancestor of the
        /// clicked Border, then shades the clicked one.
        /// </summary>
        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dpd = Controls.FindParent<Grid>(Controls.FindParent<Grid>(Controls.FindParent<Grid>( (sender as Border))));
            ObservableCollection<Border> initToolBarWeChatUserSp = new ObservableCollection<Border>();
            Controls.GetChildObjects<Border>(dpd, typeof(Border)).ForEach(x =>
            {
                initToolBarWeChatUserSp.Add(x);
            });
            foreach (Border item in initToolBarWeChatUserSp)
            {
                // The alpha of 0 makes these backgrounds fully transparent, while the clicked
                // Border below gets light gray at alpha 128.
                item.Background = new SolidColorBrush(new Color { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as Border).Background = new SolidColorBrush(new Color { R = 235, G = 235, B = 235, A = 128 });
            object o = (sender as Border).Tag;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = @"pdf files(*.pdf)|*.pdf|All files(*.*)|*.*";
            dialog.FileName = "建设工程设计方案审查报告";
            dialog.DefaultExt = "pdf";
            dialog.AddExtension = true;
            dialog.RestoreDirectory = true;
            bool? isSave = dialog.ShowDialog();
            bool save = true;
            if (isSave == save)
            {

            }
        }

        /// <summary>
        /// Setting DialogResult works only for a window opened with ShowDialog and closes it;
        /// IsExport then tells the caller an export was requested.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.IsExport = true;
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = @"pdf files(*.pdf)|*.pdf|All files(*.*)|*.*";
            dialog.FileName = "建设工程设计方案审查报告";
            dialog.DefaultExt = "pdf";
            dialog.AddExtension = true;
            dialog.RestoreDirectory = true;
            bool? isSave = dialog.ShowDialog();
            bool save = true;
            if (isSave == save)
            {
                List<FrameworkElement> elements = new List<FrameworkElement>();
                elements.Add(txjcPanel);
                // Only txjcPanel is rendered into this PDF.
                SaveFrameworkElementToPDF(elements, dialog.FileName, "SelfCheck");
            }
        }


        /// <summary>
        /// 导出PDF
        /// </summary>
        public void ExportPDF()
        {

            //更改管段表格高度是为了打印所有数据
            this.grid_PipeInfo.MaxHeight = 10000;
            //更改井室表格高度是为了打印所有数据
            this.grid_well.MaxHeight = 10000;

            //打开文件对话框
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = @"pdf files(*.pdf)|*.pdf|All files(*.*)|*.*";
            dialog.FileName = "建设工程设计方案审查报告";
            dialog.DefaultExt = "pdf";
            dialog.AddExtension = true;
            dialog.RestoreDirectory = true;
            // ShowDialog returns a nullable bool; only an explicit true goes on to export.
            bool? isSave = dialog.ShowDialog();
            bool save = true;
            if (isSave == save)
            {
                List<FrameworkElement> elements = new List<FrameworkElement>();
                // baseInfoPanel and txjcPanel are always added; the other panels are added only
                // when their own Visibility is Visible.
                elements.Add(baseInfoPanel);
                elements.Add(txjcPanel);
                if (pipePanel.Visibility == Visibility.Visible)
                    elements.Add(pipePanel);
                if (wellPanel.Visibility == Visibility.Visible)
                    elements.Add(wellPanel);
                if (PipeDesignInfoPanel.Visibility == Visibility.Visible)
                    elements.Add(PipeDesignInfoPanel);
                if (PipelineDepthPanel.Visibility == Visibility.Visible)
                    elements.Add(PipelineDepthPanel);
                if (CrossPipelineDepthPanel.Visibility == Visibility.Visible)
                    elements.Add(CrossPipelineDepthPanel);
                if (PipeStatisticsPanel.Visibility == Visibility.Visible)
                    elements.Add(PipeStatisticsPanel);
                if (Factory_BuildingInfoPanel.Visibility == Visibility.Visible)
                    elements.Add(Factory_BuildingInfoPanel);
                if (LandRedlinePanel.Visibility == Visibility.Visible)
                    elements.Add(LandRedlinePanel);
                if (SiteLevelPanel.Visibility == Visibility.Visible)
                    elements.Add(SiteLevelPanel);
                if (FactoryAreaPanel.Visibility == Visibility.Visible)
                    elements.Add(FactoryAreaPanel);
                if (PipeGalleryStandardSectionPanel.Visibility == Visibility.Visible)
                    elements.Add(PipeGalleryStandardSectionPanel);
                if (CabinPanel.Visibility == Visibility.Visible)
                    elements.Add(CabinPanel);
                if (PipeInGalleryPanel.Visibility == Visibility.Visible)
                    elements.Add(PipeInGalleryPanel);
                if (PipeGalleryEarthingPanel.Visibility == Visibility.Visible)
                    elements.Add(PipeGalleryEarthingPanel);
                if (CrossPipeDepthPanel.Visibility == Visibility.Visible)
                    elements.Add(CrossPipeDepthPanel);
                if (PipeVerticalStatisticsPanel.Visibility == Visibility.Visible)
                    elements.Add(PipeVerticalStatisticsPanel);
                if (RiverBasePanel.Visibility == Visibility.Visible)
                    elements.Add(RiverBasePanel);
                if (RiverDesignPanel.Visibility == Visibility.Visible)
                    elements.Add(RiverDesignPanel);
                if (RiverHPanel.Visibility == Visibility.Visible)
                    elements.Add(RiverHPanel);

                // The list is reversed before rendering, so the streams reach Image2PDFEx with
                // RiverHPanel first and baseInfoPanel last.
                elements.Reverse();

                SaveFrameworkElementToPDF(elements, dialog.FileName, "SelfCheck");
            }
            // Restores the 800 cap whether the user saved or cancelled.
            this.grid_PipeInfo.MaxHeight = 800;
            this.grid_well.MaxHeight = 800;
        }

        /// <summary>
        /// 将Xaml控件资源导出为图片 PDF
        /// </summary>
        /// <param name="uis">控件列表</param>
        /// <param name="output_file">导出路径</param>
        public bool SaveFrameworkElementToPDF(List<FrameworkElement> uis, string output_file, string flag)
        {
            // Returns false only when rendering throws. Image2PDFEx catches its own errors, so a
            // failed write shows its message there and this method still returns true.
            bool issave = true;
            try
            {
                // A Graphics object for the whole screen (null window handle) is used only to read
                // the current DPI.
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    float dpiX = graphics.DpiX;
                    float dpiY = graphics.DpiY;
                    System.Collections.Generic.List<MemoryStream> mss = new System.Collections.Generic.List<MemoryStream>();
                    foreach (System.Windows.FrameworkElement ui in uis)
                    {
                        // Skips elements with no layout size, such as panels inside a collapsed
                        // border, because a zero-size bitmap cannot be created.
                        if (ui.ActualWidth > 0 && ui.ActualHeight > 0)
                        {
                            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
                            MemoryStream ms = new MemoryStream();
                            // Converts DIPs to device pixels with truncation, e.g. an 800x600
                            // panel at 120 DPI becomes 1000x750. Rendering at the same DPI keeps
                            // the image at its on-screen scale.
                            RenderTargetBitmap bmp = new RenderTargetBitmap((int)(dpiX / 96.0 * ui.ActualWidth), (int)(dpiY / 96.0 * ui.ActualHeight), dpiX, dpiY, System.Windows.Media.PixelFormats.Pbgra32);
                            bmp.Render(ui);
                            pngEncoder.Frames.Add(BitmapFrame.Create(bmp));
                            pngEncoder.Save(ms);
                            // The streams stay open, each with its Position left at the end of the
                            // PNG data written by Save.
                            mss.Add(ms);
                        }
                    }
                    // Any other flag renders the images but writes no file, and the method still
                    // returns true.
                    if (flag == "SelfCheck")
                    {
                        Image2PDFEx(mss, output_file);
                    }

                }

                GC.Collect();
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
                issave = false;
            }


            return issave;
        }

        /// <summary>
        /// 导出PDF 
        /// </summary>
        /// <param name="mss"></param>
        /// <param name="output_file"></param>
        public void Image2PDFEx(List<MemoryStream> mss, string output_file)
        {
            try
            {
                // Any exception from the PDF writer is shown as a message and not rethrown.
                SelfCheckTools.Image2PDFEx(mss, output_file);
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
            }
        }

        /// <summary>
        /// Copies the array into unmanaged memory from AllocHGlobal; the caller owns the returned
        /// pointer and must free it with Marshal.FreeHGlobal. A null array throws on Length.
        /// </summary>
        public IntPtr BytesToIntptr(byte[] bytes)
        {
            int size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.UseTheScrollViewerScrolling(this.scroll);
        }

        /// <summary>
        /// The handler only reads the element under the mouse; it never sets Handled, so wheel
        /// scrolling goes on as normal.
        /// </summary>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += (sender, e) =>
            {
                try
                {
                    string s = (Mouse.DirectlyOver as UIElement)?.ToString();
                }
                catch (Exception ex)
                {
                }

            };
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as Label).Tag != null)
            {

            }

        }

        /// <summary>
        /// Keeps the max button and window state consistent with any size change, including one
        /// made by dragging.
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Screen screen = Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
            // Any size other than the exact working area counts as the restored state, so the
            // restore-state template is shown.
            if (this.RenderSize.Width != screen.WorkingArea.Width || this.RenderSize.Height != screen.WorkingArea.Height)
            {
                this.max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            }
            // A window larger than its screen's working area is put back to Normal state.
            if (this.ActualHeight > screen.WorkingArea.Height || this.ActualWidth > screen.WorkingArea.Width)
            {
                this.WindowState = WindowState.Normal;
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Grid).Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Adds a wheel handler that re-raises the wheel on the DataGrid itself unless a TextBox is
        /// under the mouse.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            object o = dataGrid.DataContext;
            
            dataGrid.PreviewMouseWheel += (s, routedEventArgs) =>
            {
                // The TextBox test is a substring match on the hovered element's ToString text.
                string str = (Mouse.DirectlyOver as UIElement)?.ToString();
                if (!string.IsNullOrEmpty(str) && !str.Contains("TextBox"))
                {
                    // The new MouseWheel event copies the device, timestamp and delta and bubbles
                    // from the DataGrid upward. The original preview event is not marked handled,
                    // so it also keeps routing.
                    var t = new MouseWheelEventArgs(routedEventArgs.MouseDevice, routedEventArgs.Timestamp,
                        routedEventArgs.Delta);
                    t.RoutedEvent = MouseWheelEvent;
                    t.Source = sender;
                    dataGrid.RaiseEvent(t);
                }
            };

        }

        private void DataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            object o = (sender as DataGrid).DataContext;
           
        }

        private void UniformGrid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }

        private void grid_jczb_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

        private void grid_jtgh_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }

        /// <summary>
        /// Delta is never read, so both wheel directions take the same path.
        /// </summary>
        private void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            System.Windows.Controls.TextBox tb = sender as System.Windows.Controls.TextBox;
            if (tb.VerticalOffset==0)//第一行时，滚动到第二行视图处，向上滚到第一行。
            {
                tb.ScrollToVerticalOffset(tb.VerticalOffset + 0.1);
                e.Handled = true;//阻止区域终止滚动。
            }
            else
            {
                // At the bottom, or when the scrollbar is disabled or hidden, the box is nudged up
                // by 0.1 and the event is consumed; otherwise it is left unhandled so default
                // scrolling applies.
                if (GetScroll(tb))
                {
                    tb.ScrollToVerticalOffset(tb.VerticalOffset - 0.1);
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
                    
            }
        }

        /// <summary>
        /// 获取滚动条是否到底部
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <returns>如果滚到底，则返回true，否则返回false</returns>
        private bool GetScroll<T>(T t) where T : System.Windows.Controls.TextBox
        {
            // Offset, viewport and extent are all in the TextBox's own scroll units.
            double oldVerticalSliderPosition = t.VerticalOffset;
            double VerticalSliderLength = t.ViewportHeight;
            double ParentScrollHeight = t.ExtentHeight;
            bool r = false;
            // Exact double comparison: e.g. offset 40, viewport 60 and extent 100 gives true,
            // while an offset of 0 never counts as the bottom here.
            if (oldVerticalSliderPosition != 0 && oldVerticalSliderPosition + VerticalSliderLength == ParentScrollHeight)
            {
                r = true;
            }

            // A disabled or hidden vertical scrollbar gives true at any offset.
            if (t.VerticalScrollBarVisibility==ScrollBarVisibility.Disabled|| t.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                r = true;
            }
            return r;
        }


    }

  
}
