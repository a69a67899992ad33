/*
 * Builds a check-table window over a TotalData object and keeps its pass/fail counts current.
 * GetInstance creates the window and sizes it to five sixths of the screen's work area. The
 * constructor then fills three grid sections from listGaojia_MainInfo, listGaojia_OutsidePointInfo
 * and listGaojia_ControlPointInfo, and hides any section whose list is null or empty. Each fill
 * writes total and wrong counts into the shared CheckCount m_CheckState, which backs allTable.
 * Icon handlers flip an item's State between "1" and "0" and adjust the matching wrong count. The
 * other handlers run the custom title bar, panel folding, wheel routing, and rendering elements to
 * PNG streams for a PDF.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Drawing;
using MessageBox = System.Windows.MessageBox;
using Window = System.Windows.Window;
using UserControl = System.Windows.Controls.UserControl;
using ComboBox = System.Windows.Controls.ComboBox;
using Form = System.Windows.Forms.Form;
using TextBox = System.Windows.Controls.TextBox;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;
using Color = System.Windows.Media.Color;
using Rectangle = System.Drawing.Rectangle;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using DataGrid = System.Windows.Controls.DataGrid;
using MeldaVel;

namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// SelfCheck.xaml 的交互逻辑
    /// </summary>
    public partial class SelfCheck_Gaojia : Window
    {
        /// <summary>
        /// Holds the window most recently built by GetInstance, so the static CloseWindow can reach
        /// it; each GetInstance call replaces it.
        /// </summary>
        private static SelfCheck_Gaojia Instance;

        private TotalData m_TotalData;
        /// <summary>
        /// Shared counter object: the fill methods write the initial totals and wrong counts, the
        /// check-state handlers change the wrong counts on every click, and allTable displays it
        /// through its DataContext.
        /// </summary>
        private CheckCount m_CheckState = new CheckCount();
        /// <summary>
        /// Invoked with null sender and null args by both the close button handler and
        /// Window_Closed, so subscribers learn the window has gone away.
        /// </summary>
        public Action<object, EventArgs> ChangeCommandStatus;//关闭事件

        //窗体尺寸坐标参数
        private Point Location;
        private bool isSearing = false;
        /// <summary>
        /// Set to true together with DialogResult by Button_Click_2, letting the caller tell after
        /// ShowDialog returns that an export was requested.
        /// </summary>
        public bool IsExport = false;
        private string showPart = "";

        #region 窗体加载
        /// <summary>
        /// Always builds a new window rather than reusing the stored one, stores it in Instance,
        /// then resizes it against the screen it overlaps before returning it unshown.
        /// </summary>
        public static SelfCheck_Gaojia GetInstance(TotalData totalData, bool isImplement = true)
        {
            Instance = new SelfCheck_Gaojia(totalData, isImplement);
            // Screen.FromRectangle picks the screen holding the largest part of the window's
            // current bounds, and its WorkingArea excludes the taskbar.
            Screen s = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new System.Drawing.Point((int)Instance.Left, (int)Instance.Top),
             new System.Drawing.Size((int)Instance.Width, (int)Instance.Height)));

            // Integer arithmetic multiplies before dividing: a work area of 1920 by 1040 gives
            // 1920*5/6 = 1600 wide and 5200/6 = 866 high.
            Instance.Width = s.WorkingArea.Width * 5 / 6;
            Instance.Height = s.WorkingArea.Height * 5 / 6;
            return Instance;
        }

        /// <summary> 关闭窗体 </summary>
        public static void CloseWindow()
        {
            // Closes and forgets the stored window; a second call does nothing because Instance is
            // then null.
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
        }

        /// <summary>
        /// Private so windows come only from GetInstance; any exception during setup is caught
        /// below, leaving the window with whatever sections were filled before it.
        /// </summary>
        private SelfCheck_Gaojia(TotalData totalData, bool isImplement = true)
        {
            try
            {
                // Lets this WPF window receive keyboard input correctly when it is shown
                // modelessly from a Windows Forms message loop.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);

                // Must run before the fill methods, because they set ItemsSource and Visibility on
                // named elements that only exist after InitializeComponent.
                InitializeComponent();

                // The three fill methods each write their own counter pair into m_CheckState and
                // hide their own panel when their list is empty, so their order among themselves
                // does not matter.
                GetGaojia_MainInfo(totalData, ref m_CheckState);
                GetGaojia_OutsidePointInfo(totalData, ref m_CheckState);
                GetGaojia_ControlPointInfo(totalData, ref m_CheckState);

                BaseInfo baseInfo = new BaseInfo();
                baseInfo.ProjectName = totalData.sProjectName;//项目名称
                baseInfo.DeclareDate = totalData.ExportBDBTime;//申报日期

                // The header grid binds to a separate BaseInfo object holding only the project
                // name and declaration date.
                this.baseinfogrid.DataContext = baseInfo;

                // Assigned after all counters are filled, so the bindings read the finished totals
                // on their first pass.
                this.allTable.DataContext = m_CheckState;
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region 各专业数据填充
        //高架桥主桥
        private void GetGaojia_MainInfo(TotalData totalData, ref CheckCount check)
        {
            // The section is built only for a non-empty list; otherwise its panel is collapsed and
            // its two counters in CheckCount are left unset.
            if (totalData.listGaojia_MainInfo != null && totalData.listGaojia_MainInfo.Count > 0)
            {
                
                List<CCoutInfo> ListData1 = new List<CCoutInfo>();
                List<CCoutInfo> ListData2 = new List<CCoutInfo>();

                // Each route yields one summary row in ListData1 and six detail rows in ListData2,
                // so two routes give 2 summary rows and 12 detail rows.
                foreach (CRoadInfo route in totalData.listGaojia_MainInfo)
                {
                    CCoutInfo CListInfo;
                    CListInfo = new CCoutInfo();
                    // Every summary row gets index 1, while the detail rows are numbered 1 to 6
                    // within each route.
                    CListInfo.index = 1;
                    CListInfo.name = route.name1;
                    CListInfo.content = route.name2;
                    ListData1.Add(CListInfo);
                    
                    CListInfo = new CCoutInfo();
                    CListInfo.index = 1;
                    CListInfo.name = "区间长度";
                    CListInfo.content = route.name3;
                    // A detail row passes ("1") when its source field has text and fails ("0")
                    // when it is null or empty; the other five rows below follow the same rule.
                    CListInfo.State = string.IsNullOrEmpty(route.name3) ? "0" : "1";
                    CListInfo.StateChange = "1";//人工不可切换
                    ListData2.Add(CListInfo);
                    
                    CListInfo = new CCoutInfo();
                    CListInfo.index = 2;
                    CListInfo.name = "工法";
                    CListInfo.content = route.name4;
                    CListInfo.State = string.IsNullOrEmpty(route.name4) ? "0" : "1";
                    CListInfo.StateChange = "1";//人工不可切换
                    ListData2.Add(CListInfo);

                    CListInfo = new CCoutInfo();
                    CListInfo.index = 3;
                    CListInfo.name = "断面尺寸";
                    CListInfo.content = route.name5;
                    CListInfo.State = string.IsNullOrEmpty(route.name5) ? "0" : "1";
                    CListInfo.StateChange = "1";//人工不可切换
                    ListData2.Add(CListInfo);

                    CListInfo = new CCoutInfo();
                    CListInfo.index = 4;
                    CListInfo.name = "断面结构形式";
                    CListInfo.content = route.name6;
                    CListInfo.State = string.IsNullOrEmpty(route.name6) ? "0" : "1";
                    CListInfo.StateChange = "1";//人工不可切换
                    ListData2.Add(CListInfo);
                    
                    CListInfo = new CCoutInfo();
                    CListInfo.index = 5;
                    CListInfo.name = "最大坡度";
                    CListInfo.content = route.name7;
                    CListInfo.State = string.IsNullOrEmpty(route.name7) ? "0" : "1";
                    CListInfo.StateChange = "1";//人工不可切换
                    ListData2.Add(CListInfo);
                    
                     CListInfo = new CCoutInfo();
                    CListInfo.index = 6;
                    CListInfo.name = "最小坡度";
                    CListInfo.content = route.name8;
                    CListInfo.State = string.IsNullOrEmpty(route.name8) ? "0" : "1";
                    CListInfo.StateChange = "1";//人工不可切换
                    ListData2.Add(CListInfo);
                }

                

                // Summary and detail grids get separate lists; Gaojia_ScrollChanged later keeps
                // their vertical positions linked.
                grid_summary_Gaojia_MainInfo.ItemsSource = ListData1;
                grid_Gaojia_MainInfo.ItemsSource = ListData2;

                // Counts are stored as strings. For example, with 2 routes where one lacks name4
                // and name7, the total is "12" and the wrong count is "2".
                check.Gaojia_MainInfoAllCount = ListData2.Count.ToString();
                check.Gaojia_MainInfoWrongCount = ListData2.Count(x => x.State == "0").ToString();
            }
            else
            {
                // An absent list hides the whole bordered panel, not just the grid.
                this.Gaojia_MainInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        //高架桥主桥外部占线控制点
        private void GetGaojia_OutsidePointInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listGaojia_OutsidePointInfo != null && totalData.listGaojia_OutsidePointInfo.Count > 0)
            {
                // The list itself is bound directly, so State changes made by the icon handler
                // land on the TotalData items.
                this.grid_Gaojia_OutsidePointInfo.ItemsSource = totalData.listGaojia_OutsidePointInfo;

                check.Gaojia_OutsidePointInfoAllCount = totalData.listGaojia_OutsidePointInfo.Count.ToString();
                // The wrong count starts at "0" whatever the items' State values are; only later
                // clicks move it.
                check.Gaojia_OutsidePointInfoWrongCount = "0";
            }
            else
            {
                this.Gaojia_OutsidePointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        //高架桥主桥控制点
        private void GetGaojia_ControlPointInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listGaojia_ControlPointInfo != null && totalData.listGaojia_ControlPointInfo.Count > 0)
            {
                // Bound like the outside points: the list goes straight to the grid, and the wrong
                // count starts at "0".
                this.grid_Gaojia_ControlPointInfo.ItemsSource = totalData.listGaojia_ControlPointInfo;

                check.Gaojia_ControlPointInfoAllCount = totalData.listGaojia_ControlPointInfo.Count.ToString();
                check.Gaojia_ControlPointInfoWrongCount = "0";
            }
            else
            {
                this.Gaojia_ControlPointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        #endregion

        #region 定位和检查状态更改
        /// <summary>
        /// 引出线检查off图片更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_CheckState_StationMain(object sender, MouseButtonEventArgs e)
        {
            // Toggle pattern shared by every check-state handler: the clicked icon's Tag holds the
            // row item. A "1" item becomes "0" and its wrong count rises by one. Any other State
            // becomes "1" and the count falls by one. Starting at "2", a click on a passing item
            // gives "3" and a second click restores "2". int.Parse requires the counter to already
            // hold an integer string.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) - 1).ToString();
            }
        }

        private void Image_MouseDown_CheckState_StationMainPoint(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, applied to StationMainPointInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();
            }
        }

        private void Image_MouseDown_CheckState_StationMainDesign(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, applied to StationMainDesignInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.StationMainDesignInfoWrongCount = (int.Parse(m_CheckState.StationMainDesignInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.StationMainDesignInfoWrongCount = (int.Parse(m_CheckState.StationMainDesignInfoWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_StationAttatch(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, applied to StationAttatchInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.StationAttatchInfoWrongCount = (int.Parse(m_CheckState.StationAttatchInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.StationAttatchInfoWrongCount = (int.Parse(m_CheckState.StationAttatchInfoWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_StationAttatchPoint(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, applied to StationAttatchPointInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.StationAttatchPointInfoWrongCount = (int.Parse(m_CheckState.StationAttatchPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.StationAttatchPointInfoWrongCount = (int.Parse(m_CheckState.StationAttatchPointInfoWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_StationAttatchDesign(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, applied to StationAttatchDesignInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.StationAttatchDesignInfoWrongCount = (int.Parse(m_CheckState.StationAttatchDesignInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.StationAttatchDesignInfoWrongCount = (int.Parse(m_CheckState.StationAttatchDesignInfoWrongCount) - 1).ToString();
            }
        }

        private void Image_MouseDown_CheckState_Gaojia_MainInfo(object sender, MouseButtonEventArgs e)
        {
            // Toggles the detail rows built by GetGaojia_MainInfo, whose wrong count that method
            // set to the number of empty fields.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.Gaojia_MainInfoWrongCount = (int.Parse(m_CheckState.Gaojia_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.Gaojia_MainInfoWrongCount = (int.Parse(m_CheckState.Gaojia_MainInfoWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_Gaojia_OutsidePointInfo(object sender, MouseButtonEventArgs e)
        {
            // The Tag here is expected to be a CPointInfo, so this handler works on rows of the
            // outside point grid.
            CPointInfo temp = (sender as System.Windows.Controls.Image).Tag as CPointInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.Gaojia_OutsidePointInfoWrongCount = (int.Parse(m_CheckState.Gaojia_OutsidePointInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.Gaojia_OutsidePointInfoWrongCount = (int.Parse(m_CheckState.Gaojia_OutsidePointInfoWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_Gaojia_ControlPointInfo(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, reading the Tag as CCoutInfo and adjusting the control point wrong
            // count.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.Gaojia_ControlPointInfoWrongCount = (int.Parse(m_CheckState.Gaojia_ControlPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.Gaojia_ControlPointInfoWrongCount = (int.Parse(m_CheckState.Gaojia_ControlPointInfoWrongCount) - 1).ToString();
            }
        }

        private void Image_MouseDown_CheckState_RailCarHouse(object sender, MouseButtonEventArgs e)
        {
            // The Tag here is expected to be a CRoadInfo; the toggle otherwise matches the others.
            CRoadInfo temp = (sender as System.Windows.Controls.Image).Tag as CRoadInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.RailCarHouseWrongCount = (int.Parse(m_CheckState.RailCarHouseWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.RailCarHouseWrongCount = (int.Parse(m_CheckState.RailCarHouseWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_listRailCar_RedPoint(object sender, MouseButtonEventArgs e)
        {
            // Same toggle on a CPointInfo Tag, applied to listRailCar_RedPointInfoWrongCount.
            CPointInfo temp = (sender as System.Windows.Controls.Image).Tag as CPointInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.listRailCar_RedPointInfoWrongCount = (int.Parse(m_CheckState.listRailCar_RedPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.listRailCar_RedPointInfoWrongCount = (int.Parse(m_CheckState.listRailCar_RedPointInfoWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_listRailCar_Design(object sender, MouseButtonEventArgs e)
        {
            // Same toggle on a CCoutInfo Tag, applied to listRailCar_DesignInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.listRailCar_DesignInfoWrongCount = (int.Parse(m_CheckState.listRailCar_DesignInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.listRailCar_DesignInfoWrongCount = (int.Parse(m_CheckState.listRailCar_DesignInfoWrongCount) - 1).ToString();
            }
        }

        private void Image_MouseDown_Position_StationMain(object sender, MouseButtonEventArgs e)
        {
            // Each position handler passes the row object bound to the clicked element's Tag to
            // SelfCheckTools.ZoomToItem.
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        private void Image_MouseDown_Position_StationMainDesign(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        private void Image_MouseDown_Position_StationMainPoint(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        private void Image_MouseDown_Position_StationAttatchDesign(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        private void Image_MouseDown_Position_Gaojia_OutsidePointInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        private void Image_MouseDown_Position_Gaojia_DesignInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        #endregion

        #region 窗体事件

        /// <summary>
        /// 下部datagrid的滚动事件
        /// </summary>
        private void Gaojia_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The DataGrid template's first visual child contains the ScrollViewer as its own
            // first child; this path depends on that template layout.
            ScrollViewer scrollbar1 =
                VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_summary_Gaojia_MainInfo, 0), 0) as ScrollViewer;
            // Switching the summary grid to pixel scrolling makes its offsets physical units
            // instead of whole items.
            scrollbar1.CanContentScroll = false;
            ScrollViewer scrollbar2 = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_Gaojia_MainInfo, 0), 0) as ScrollViewer; // 数据网格滚动条这样获得  
            // The detail grid's offset is scaled by 35: a detail offset of 2 moves the summary
            // grid to 70, and an offset of 6 (one route's six rows) moves it to 210.
            scrollbar1.ScrollToVerticalOffset(scrollbar2.VerticalOffset * 35); // 滚到垂直偏移量  
        }
        private void SelfCheck_Gaojia_Closed()
        {
        }
        private void SkinManager_ChangeSkin()
        {

        }
        /// <summary>
        /// 折叠展开信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CollapseStackPanel(sender);
        }
        #region
        //鉴定中心中各面板的折叠事件
        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e)
        {
            // The clicked DockPanel's Tag names the StackPanel to show or hide, so each header
            // folds exactly the panel assigned to it in markup.
            StackPanel temp = (sender as System.Windows.Controls.DockPanel).Tag as StackPanel;
            temp.Visibility = temp.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
        /// <summary>
        /// 折叠展开信息界面
        /// </summary>
        /// <param name="sender"></param>
        private void CollapseStackPanel(object sender)
        {
            // Climbs from the clicked DockPanel to its enclosing StackPanel, then gathers the Grid
            // elements found under it through Controls.GetChildObjects.
            DependencyObject doj = Controls.FindParent<StackPanel>(sender as DockPanel);
            var initToolBarWeChatUserSp = new ObservableCollection<Grid>();
            Controls.GetChildObjects<Grid>(doj, typeof(Grid)).ForEach(x =>
            {
                initToolBarWeChatUserSp.Add(x);
            });
            foreach (Grid item in initToolBarWeChatUserSp)
            {
                // Each Grid flips on its own, so grids that start in different states stay
                // opposite to each other after a click.
                item.Visibility = item.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        #endregion
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("位置数据有问题，无法定位。", "消息");
            }
        }
        #endregion
        #region 数据内容的获取以及检查（主要进行总计显示）
        public void BaseInfoDataGetAndCheck()
        {
            Dispatcher.Invoke(new Action(() =>
            {
            }));

        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 窗体关闭
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Closes first, then notifies subscribers with null sender and args.
            Close();
            Action<object, EventArgs> handler = this.ChangeCommandStatus;
            if (handler != null)
            {
                handler(null, null);
            }
        }
        /// <summary>
        /// 窗体最小化
        /// </summary>
        private void MinWindow(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 窗体最大化
        /// </summary>
        private void MaxWindow(object sender, RoutedEventArgs e)
        {
            // Measures against the screen the window mostly covers, so on several monitors it
            // maximizes on the current one.
            Screen s = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new System.Drawing.Point((int)Left, (int)Top),
                new System.Drawing.Size((int)this.Width, (int)this.Height)));
            // The doubles are compared exactly with the integer work area, which holds after the
            // else branch below set them to it; a match means the window is maximized, so it is
            // restored.
            if (s.WorkingArea.Width == this.Width && s.WorkingArea.Height == this.Height)
            {
                // Restoring centers the 5/6 window: on a 1920 by 1080 work area starting at 0,0,
                // Left = 160, Top = 90, Width = 1600, Height = 900.
                this.Left = s.WorkingArea.Location.X + s.WorkingArea.Width / 12;
                this.Top = s.WorkingArea.Location.Y + s.WorkingArea.Height / 12;
                this.Width = s.WorkingArea.Width * 5 / 6;
                this.Height = s.WorkingArea.Height * 5 / 6;
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;

            }
            else
            {
                this.Left = s.WorkingArea.Location.X;
                this.Top = s.WorkingArea.Location.Y;
                this.Width = s.WorkingArea.Width;
                this.Height = s.WorkingArea.Height;
                // The maximized state shows the btnMax template, while the restored branch above
                // shows btnMax_zdh.
                max.Template = this.Resources["btnMax"] as ControlTemplate;

            }

        }
        #endregion

        #region 拖动窗体以及折叠/展开页面
        /// <summary>
        /// 拖动标题栏时还原窗体大小并拖动窗体
        /// </summary>
        private void Title_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Fires only when the pointer has moved from the press point stored by Title_MouseDown
            // while the left button is held. The window first drops to the 5/6 size, then dragging
            // starts.
            if (e.GetPosition(Title) != Location && e.LeftButton == MouseButtonState.Pressed)
            {
                Screen s = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new System.Drawing.Point((int)Left, (int)Top),
                   new System.Drawing.Size((int)this.Width, (int)this.Height)));
                this.Width = s.WorkingArea.Width * 5 / 6;
                this.Height = s.WorkingArea.Height * 5 / 6;
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;

                // DragMove needs the left button down, which the condition above guarantees; it
                // returns once the button is released.
                this.DragMove();
            }
        }
        /// <summary>
        /// 点击标题栏
        /// </summary>
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stores the press point in Title's coordinates; Title_MouseMove compares against
                // it to tell a drag from a plain click.
                this.Location = e.GetPosition(Title);
                // A double click on the title bar toggles maximize through the same method as the
                // button.
                if (e.ClickCount >= 2)
                {
                    MaxWindow(sender, e);
                }
            }
            catch (Exception ex)
            {
            }
        }
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
        #endregion

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
        private void Label_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Undoes any coloring of the word runs built by TextBlock_MouseEnter by painting every
            // inline gray (85,85,85); each inline is cast to Run.
            TextBlock textBlock = sender as TextBlock;
            if (textBlock.Inlines != null)
            {
                foreach (var inline in textBlock.Inlines)
                {
                    (inline as System.Windows.Documents.Run).Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
                }
            }
        }

        /// <summary>
        /// 文字鼠标移入，拆分文字并添加点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Rebuilds the TextBlock as one Run per word plus a Run per separator, so each word
            // can take its own click handler.
            TextBlock text = sender as TextBlock;
            if (!string.IsNullOrEmpty(text.Text))
            {
                // The separator is chosen once for the whole text: a comma if any is present, else
                // the Chinese enumeration comma, else a space.
                char split = ' ';
                if (text.Text.Contains(","))
                {
                    split = ',';
                }
                else if (text.Text.Contains("、"))
                {
                    split = '、';
                }
                List<string> name = text.Text.Split(split).ToList();

                string oldText = text.Text;
                // The original string is copied before Inlines is cleared, because clearing the
                // inlines empties Text.
                text.Inlines.Clear();
                int index = 0;
                foreach (string str in name)
                {
                    int start;
                    if ((start = oldText.IndexOf(str, index)) != -1)
                    {
                        // The word is taken starting at index, the end of the previous separator.
                        // For "A,B": "A" is found at 0, giving run "A" and index 1. Then "B" is
                        // found at 2, after the separator run, giving run "B" and index 3.
                        Run run = new Run { Text = oldText.Substring(index, str.Length) };
                        run.PreviewMouseLeftButtonDown += Rn_MouseLeftButtonDown;
                        index = start + str.Length;
                        text.Inlines.Add(run);

                        if (oldText.Length > index)
                        {
                            // A one-character separator run tagged "n" goes between words; it is
                            // added only while text remains, so "A,B" gets no trailing separator.
                            Run runSpace = new Run { Text = oldText.Substring(index, split.ToString().Length) };
                            index += 1;
                            runSpace.Tag = "n";
                            text.Inlines.Add(runSpace);
                        }
                    }
                }
            }
        }

        void Rn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #region 窗体关闭和最小化处理
        private void Window_Closed(object sender, EventArgs e)
        {
            // Raises the same notification as the close button when the window has closed,
            // returning early when nobody subscribed.
            Action<object, EventArgs> handler = ChangeCommandStatus;
            if (handler == null)
            { return; }
            handler(null, null);
        }
        #endregion

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }
        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Climbs three Grid ancestors from the clicked Border to reach the container whose
            // Border descendants form one selectable group.
            DependencyObject doj = Controls.FindParent<Grid>(Controls.FindParent<Grid>(Controls.FindParent<Grid>(sender as Border)));
            var initToolBarWeChatUserSp = new ObservableCollection<Border>();
            Controls.GetChildObjects<Border>(doj, typeof(Border)).ForEach(x =>
            {
                initToolBarWeChatUserSp.Add(x);
            });

            foreach (Border item in initToolBarWeChatUserSp)
            {
                // Every Border in the group is cleared to fully transparent (alpha 0), then the
                // clicked one gets a half-opaque light gray (alpha 128), so one selection shows at
                // a time.
                item.Background = new SolidColorBrush(new Color() { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as Border).Background = new SolidColorBrush(new Color() { R = 235, G = 235, B = 235, A = 128 });
            object test = (sender as Border).Tag;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Prepares a save dialog defaulting to a .pdf file with a fixed report file name;
            // AddExtension appends .pdf when the user types a name without one.
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*",
                FileName = "建设工程设计方案审查报告",
                DefaultExt = "pdf",
                AddExtension = true,  //添加扩展名
                RestoreDirectory = true //记忆上次打开的文件夹位置
            };

            sfd.ShowDialog();
        }

        #region 报告生成

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult works only when the window was opened with ShowDialog; it
            // closes the window, and ShowDialog then returns true.
            DialogResult = true;
            IsExport = true;

        }

        /// <summary>
        /// 保存界面报告PDF
        /// </summary>
        /// <param name="uis">生成区域，只有区域内的界面才会被光栅化</param>
        /// <param name="output_file">PDF文件输出路径</param>
        /// <returns>是否执行成功</returns>
        public bool SaveFrameworkElementToPDF(List<System.Windows.FrameworkElement> uis, string output_file, string flag)
        {
            try
            {

                //DPI转换系数
                var dpiX = 300f;
                // Both DPI values start at 300 and are replaced below by the desktop's actual DPI.
                var dpiY = 300f;

                // Graphics.FromHwnd with IntPtr.Zero reads the desktop's device context, giving
                // the screen's DPI; the using block releases it right away.
                using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    dpiX = gr.DpiX;
                    dpiY = gr.DpiY;
                }

                //生成文件数据流
                List<System.IO.MemoryStream> mss = new List<System.IO.MemoryStream>();
                foreach (System.Windows.FrameworkElement fe in uis)
                {
                    // Elements with zero width or height, such as collapsed panels, are skipped
                    // and produce no page.
                    if (fe.ActualWidth > 0 && fe.ActualHeight > 0)
                    {
                        System.IO.MemoryStream ms = new System.IO.MemoryStream();

                        System.Windows.Media.Imaging.PngBitmapEncoder pngBitmapEncoder1 = new System.Windows.Media.Imaging.PngBitmapEncoder();
                        // The bitmap size scales device-independent units by DPI/96: an element
                        // 800 units wide at 144 DPI renders 1200 pixels wide, keeping the image
                        // sharp on high-DPI screens.
                        System.Windows.Media.Imaging.RenderTargetBitmap rtb = new System.Windows.Media.Imaging.RenderTargetBitmap((int)(dpiX / 96.0 * fe.ActualWidth), (int)(dpiY / 96.0 * fe.ActualHeight), dpiX, dpiY, System.Windows.Media.PixelFormats.Pbgra32);
                        rtb.Render(fe);


                        pngBitmapEncoder1.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                        // Each element becomes one PNG-encoded stream, in the order of uis, and
                        // that order becomes the page order handed to Image2PDFEx.
                        pngBitmapEncoder1.Save(ms);

                        mss.Add(ms);
                    }

                }
                // Only the "SelfCheck_Gaojia" flag writes a PDF; for any other flag the images are
                // rendered and true is still returned.
                if (flag == "SelfCheck_Gaojia")
                {
                    Image2PDFEx(mss, output_file);
                }

                // Forces a collection to reclaim the large render bitmaps right away.
                GC.Collect();//销毁图片

                return true;
            }
            catch (Exception)
            {
                // Any failure in rendering or writing shows a message box and returns false
                // instead of throwing.
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
                return false;
            }

        }
        public void Image2PDFEx(List<System.IO.MemoryStream> mss, string output_file)
        {
            // Delegates the PNG-stream-to-PDF conversion to SelfCheckTools.
            SelfCheckTools.Image2PDFEx(mss, output_file);
        }
        public IntPtr BytesToIntptr(byte[] bytes)
        {
            // Copies the bytes into newly allocated unmanaged memory; the caller owns the returned
            // pointer and must release it with Marshal.FreeHGlobal.
            int size = bytes.Length;
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }
        #endregion
        //地铁车站检查状态
        private void Image_MouseDown_CheckState_StationMainInfo(object sender, MouseButtonEventArgs e)
        {
            // Same toggle as Image_MouseDown_CheckState_StationMain, applied to the same
            // StationMainInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_StationMainPointInfo(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, applied to StationMainPointInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_listRailCar_MainInfo(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, applied to listRailCar_MainInfoWrongCount.
            CCoutInfo temp = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (temp.State == "1")
            {
                temp.State = "0";
                m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(m_CheckState.listRailCar_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                temp.State = "1";
                m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(m_CheckState.listRailCar_MainInfoWrongCount) - 1).ToString();
            }
        }



        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The wheel hook is attached once the window has loaded, when the named scroll element
            // exists.
            UseTheScrollViewerScrolling(this.scroll);
        }
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // Adds a PreviewMouseWheel handler that reads the element under the mouse and formats
            // it as a string; any exception stays inside the handler.
            fElement.PreviewMouseWheel += (sender, e) =>
            {
                try
                {
                    var focusObje = System.Windows.Input.Mouse.DirectlyOver as UIElement;
                    var fId = focusObje + "";
                }
                catch (Exception)
                {
                }
            };
        }
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as System.Windows.Controls.Label).Tag != null)
            {
            }

        }
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Compares the rendered size with the work area of the screen the window mostly
            // covers.
            Screen s = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new System.Drawing.Point((int)Left, (int)Top),
                new System.Drawing.Size((int)this.Width, (int)this.Height)));
            // Any size other than the full work area shows the btnMax_zdh template.
            if (!((RenderSize.Width == s.WorkingArea.Width && RenderSize.Height == s.WorkingArea.Height)))
            {
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            }
            // A window larger than the work area is set back to Normal state.
            if (ActualHeight > s.WorkingArea.Height || ActualWidth > s.WorkingArea.Width)
            {
                WindowState = WindowState.Normal;
            }
        }
        /// <summary>
        /// 选中时，band的颜色与未选中颜色不同。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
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
        #region 处理DataGrid中滚轮与当前页面滚动的问题

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Forwards wheel turns from each DataGrid to the page around it, so scrolling over a
            // grid can still move the outer view.
            DataGrid dataGrid = sender as DataGrid;
            var addd = dataGrid.DataContext;
            dataGrid.PreviewMouseWheel += new MouseWheelEventHandler((s, routedEventArgs) =>
            {
                UIElement a = Mouse.DirectlyOver as UIElement;
                string strSouce = a != null ? a.ToString() : null;
                // Wheel turns over an element whose type name contains "TextBox" are not
                // forwarded, so text boxes inside the grid scroll on their own.
                if (!string.IsNullOrEmpty(strSouce) && !strSouce.Contains("TextBox"))
                {
                    {
                        // A new MouseWheel event is raised on the DataGrid itself, so it bubbles
                        // from the grid upward and skips the grid's inner ScrollViewer. The
                        // original preview event is not marked handled.
                        var a1 = new MouseWheelEventArgs(routedEventArgs.MouseDevice, routedEventArgs.Timestamp, routedEventArgs.Delta);
                        a1.RoutedEvent = Grid.MouseWheelEvent;
                        a1.Source = sender;
                        dataGrid.RaiseEvent(a1);
                    }
                }
            });
        }
        private void DataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            var addDd = (sender as DataGrid).DataContext;
        }
        #endregion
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
        private void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Keeps a TextBox's offset just off its top and bottom edges, consuming the wheel
            // there; in between, the event passes on.
            TextBox text = sender as TextBox;
            // At the very top the offset moves down by 0.1 and the event is consumed, whatever the
            // wheel direction.
            if (text.VerticalOffset == 0)
            {
                text.ScrollToVerticalOffset(text.VerticalOffset + 0.1);
                e.Handled = true;
            }
            else if (GetScroll(text))
            {
                // At the bottom, or with the scrollbar disabled or hidden, the offset moves up by
                // 0.1 and the event is consumed.
                text.ScrollToVerticalOffset(text.VerticalOffset - 0.1);
                e.Handled = true;
            }
            else
            {
                // In the middle of the text the event is left unhandled, so the TextBox scrolls as
                // usual.
                e.Handled = false;
            }
        }

        private bool GetScroll<T>(T t) where T : TextBox
        {
            // Reports whether the box is at its bottom edge or cannot show a vertical scrollbar.
            double VerticalOffset = t.VerticalOffset;
            double ViewportHeight = t.ViewportHeight;
            double ExtentHeight = t.ExtentHeight;
            // Exact equality marks the bottom: an offset of 40, a viewport of 60 and an extent of
            // 100 gives true, while an offset of 0 never counts.
            bool isTrue = VerticalOffset != 0 && VerticalOffset + ViewportHeight == ExtentHeight;
            // A disabled or hidden vertical scrollbar forces true regardless of the offsets.
            if (t.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled ||
                t.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Hidden)
            {
                isTrue = true;
            }

            return isTrue;
        }
    }

}
