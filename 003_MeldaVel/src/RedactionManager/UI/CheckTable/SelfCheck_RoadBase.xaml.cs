/*
 * Shows road-base self-check results in a borderless window and keeps pass/fail tallies for them.
 * The private constructor binds each non-empty road-base list from TotalData to its DataGrid. It
 * writes that list's total and a zero fail count into one shared CheckCount bound to allTable, and
 * collapses the panel of any empty or null list. Image click handlers flip an item's State between
 * "1" and "0" and move the matching fail count in that CheckCount up or down by one. The remaining
 * handlers run the custom title bar, fold panels, rebuild hovered text as clickable runs and
 * reroute mouse-wheel events; SaveFrameworkElementToPDF renders elements to PNG streams that
 * SelfCheckTools writes as a PDF. Static GetInstance replaces Instance on every call, and static
 * CloseWindow closes and clears it.
 */
namespace RedactionManager.UI.CheckTable
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Microsoft.Win32;
    using Image = System.Windows.Controls.Image;
    
    
    /// <summary>
    /// 路基自检结果面板
    /// </summary>
    public partial class SelfCheck_RoadBase : System.Windows.Window {
        /// <summary>
        /// Each call builds a fresh window and stores it in Instance, so the static CloseWindow
        /// only ever acts on the window from the most recent call.
        /// </summary>
        public static SelfCheck_RoadBase GetInstance(MeldaVel.TotalData totalData, bool isImplement = true)
        {
            Instance = new SelfCheck_RoadBase(totalData, isImplement);
            // Screen.FromRectangle picks the screen that holds the window's current bounds; its
            // WorkingArea excludes the taskbar and is used here in raw pixels, unlike MaxWindow,
            // which converts it to device-independent units first.
            System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new System.Drawing.Point((int)Instance.Left, (int)Instance.Top), new System.Drawing.Size((int)Instance.Width, (int)Instance.Height)));
            // Integer arithmetic multiplies before dividing, e.g. a 1920×1040 working area gives
            // 9600/6 = 1600 wide and 5200/6 = 866 high.
            Instance.Width = s.WorkingArea.Width * 5 / 6;
            Instance.Height = s.WorkingArea.Height * 5 / 6;
            return Instance;
        }

        /// <summary>
        /// 关闭当前实例
        /// </summary>
        public static void CloseWindow()
        {
            // Clearing Instance after Close means a second call finds null and does nothing.
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
        }

        /// <summary>
        /// Holds the window last returned by GetInstance; only the static CloseWindow sets it back
        /// to null.
        /// </summary>
        private static SelfCheck_RoadBase Instance;

        #region 字段

        /// <summary>
        /// 检测统计
        /// </summary>
        private MeldaVel.CheckCount m_CheckState = new MeldaVel.CheckCount();

        private bool isSearing;

        #endregion
        #region 属性

        /// <summary>
        /// Set to true by Button_Click_2 together with DialogResult, so a caller that used
        /// ShowDialog can read it once the dialog returns.
        /// </summary>
        public bool IsExport = false;
        /// <summary>
        /// 本窗口对应的项目数据
        /// </summary>
        private MeldaVel.TotalData m_TotalData;

        /// <summary>
        /// 当前窗口的命令状态改变委托变量，用于控制菜单按钮是否可用
        /// </summary>
        public System.Action<object, EventArgs> ChangeCommandStatus;

        #endregion

        #region 字段
        /// <summary>
        /// 已显示的界面内容,空代表检测报告
        /// </summary>
        private string showPart = "";

        #endregion

        #region 构造函数
        /// <summary>
        /// Private, so windows come only from GetInstance, which also sizes them. The four Get*
        /// helpers fill m_CheckState before it becomes allTable's DataContext.
        /// </summary>
        private SelfCheck_RoadBase(MeldaVel.TotalData totalData, bool isImplement = true)
        {
            try
            {

                // Lets the WPF window receive keyboard input when it is shown modelessly from a
                // Windows Forms host.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);
                // Creates the named grids and panel borders that the Get* helpers below write to,
                // so it has to run before them.
                this.InitializeComponent();
                GetRoadBase_MainInfo(totalData, ref m_CheckState);
                GetRoadBase_OutsidePointInfo(totalData, ref m_CheckState);
                GetRoadBaseV_MainInfo(totalData, ref m_CheckState);
                GetRoadBaseV_DealInfo(totalData, ref m_CheckState);
                

                // Carries the project name and export time from TotalData to the header grid.
                MeldaVel.BaseInfo bs = new MeldaVel.BaseInfo();
                bs.ProjectName = totalData.sProjectName;
                bs.DeclareDate = totalData.ExportBDBTime;

                baseinfogrid.DataContext = bs;
                allTable.DataContext = m_CheckState;
            }
            catch (Exception ex)
            {
            }
        }

        #endregion
        #region 基本信息
        /// <summary>
        /// 数据获取项目基本信息                                                                     
        /// </summary>
        /// <param name="totalData">获得数据</param>
        /// <param name="check">检测数据</param>
        private void GetRoadBase_MainInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check)
        {
          // A list with items becomes the grid's rows, its count is stored as a string and the
          // fail count starts at "0"; e.g. 12 rows give AllCount "12" and WrongCount "0". A null
          // or empty list collapses the panel and leaves both counts unchanged.
          if (totalData.listRoadBase_MainInfo != null && totalData.listRoadBase_MainInfo.Count > 0)
            {
                grid_RoadBase_MainInfo.ItemsSource = totalData.listRoadBase_MainInfo;
                check.RoadBase_MainInfoAllCount = totalData.listRoadBase_MainInfo.Count.ToString();
                check.RoadBase_MainInfoWrongCount = "0";
            }
            else
            {
                RoadBase_MainInfoPanelBorder.Visibility = System.Windows.Visibility.Collapsed;
            }
            
        }

        /// <summary>
        /// The control point list feeds the grid and the counts named OutsidePointInfo; an empty or
        /// null list collapses that panel.
        /// </summary>
        private void GetRoadBase_OutsidePointInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check)
        {
            if (totalData.listRoadBase_ControlPointInfo != null && totalData.listRoadBase_ControlPointInfo.Count > 0)
            {
                grid_RoadBase_OutsidePointInfo.ItemsSource = totalData.listRoadBase_ControlPointInfo;
                check.RoadBase_OutsidePointInfoAllCount = totalData.listRoadBase_ControlPointInfo.Count.ToString();
                check.RoadBase_OutsidePointInfoWrongCount = "0";
            }
            else
            {
                RoadBase_OutsidePointInfoPanelBorder.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Same rule as GetRoadBase_MainInfo, applied to listRoadBaseV_MainInfo and its panel.
        /// </summary>
        private void GetRoadBaseV_MainInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check)
        {
            if (totalData.listRoadBaseV_MainInfo != null && totalData.listRoadBaseV_MainInfo.Count > 0)
            {
                grid_RoadBaseV_MainInfo.ItemsSource = totalData.listRoadBaseV_MainInfo;
                check.RoadBaseV_MainInfoAllCount = totalData.listRoadBaseV_MainInfo.Count.ToString();
                check.RoadBaseV_MainInfoWrongCount = "0";
            }
            else
            {
                RoadBaseV_MainInfoPanelBorder.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Same rule again for listRoadBaseV_DealInfo; a panel collapsed here stays collapsed,
        /// because nothing in this window sets it visible again.
        /// </summary>
        private void GetRoadBaseV_DealInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check)
        {
            if (totalData.listRoadBaseV_DealInfo != null && totalData.listRoadBaseV_DealInfo.Count > 0)
            {
                grid_RoadBaseV_DealInfo.ItemsSource = totalData.listRoadBaseV_DealInfo;
                check.RoadBaseV_DealInfoAllCount = totalData.listRoadBaseV_DealInfo.Count.ToString();
                check.RoadBaseV_DealInfoWrongCount = "0";
            }
            else
            {
                RoadBaseV_DealInfoPanelBorder.Visibility = System.Windows.Visibility.Collapsed;
            }

        }


        #endregion



        #region 站坪主体定位的状态改变事件
        /// <summary>
        /// 站坪主体定位的检测状态改变事件=========
        /// </summary>
        private void Image_MouseDown_CheckState_StationMain(object sender, MouseButtonEventArgs e)
        {
            // The clicked Image's Tag must hold a CCoutInfo; the as-cast yields null for any other
            // Tag and reading State then throws. State "1" is flipped to "0" and the fail count
            // rises; any other State, null included, becomes "1" and the count falls. E.g. count
            // "2" with State "1" becomes "3", and a second click returns it to "2". int.Parse
            // throws unless the stored count is an integer string.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) + 1).ToString();
            }
            else
            {
                ccount.State = "1";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) - 1).ToString();
            }

        }

        /// <summary>
        /// 站坪主体定位测放点的状态改变=========
        /// </summary>
        private void Image_MouseDown_CheckState_StationMainPoint(object sender, MouseButtonEventArgs e)
        {
            // Same toggle as the handler above, tallied in StationMainPointInfoWrongCount.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();

            }
            else
            {
                ccount.State = "1";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();
            }

        }

        /// <summary>
        /// 站坪主体定位设计图的检测状态改变事件=========
        /// </summary>
        private void Image_MouseDown_CheckState_StationMainDesign(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, tallied in StationMainDesignInfoWrongCount.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.StationMainDesignInfoWrongCount = (int.Parse(m_CheckState.StationMainDesignInfoWrongCount) + 1).ToString();

            }
            else
            {
                ccount.State = "1";
                m_CheckState.StationMainDesignInfoWrongCount = (int.Parse(m_CheckState.StationMainDesignInfoWrongCount) - 1).ToString();
            }

        }

        /// <summary>
        /// 站坪附属定位的检测状态改变事件=========
        /// </summary>
        private void Image_MouseDown_CheckState_StationAttatch(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, tallied in StationAttatchInfoWrongCount.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.StationAttatchInfoWrongCount = (int.Parse(m_CheckState.StationAttatchInfoWrongCount) + 1).ToString();
            }
            else
            {
                ccount.State = "1";
                m_CheckState.StationAttatchInfoWrongCount = (int.Parse(m_CheckState.StationAttatchInfoWrongCount) - 1).ToString();
            }

        }

        /// <summary>
        /// 站坪附属定位测放点的状态改变=========
        /// </summary>
        private void Image_MouseDown_CheckState_StationAttatchPoint(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, tallied in StationAttatchPointInfoWrongCount.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.StationAttatchPointInfoWrongCount = (int.Parse(m_CheckState.StationAttatchPointInfoWrongCount) + 1).ToString();

            }
            else
            {
                ccount.State = "1";
                m_CheckState.StationAttatchPointInfoWrongCount = (int.Parse(m_CheckState.StationAttatchPointInfoWrongCount) - 1).ToString();
            }

        }

        /// <summary>
        /// 站坪附属定位设计图的检测状态改变事件=========
        /// </summary>
        private void Image_MouseDown_CheckState_StationAttatchDesign(object sender, MouseButtonEventArgs e)
        {
            // Same toggle, tallied in StationAttatchDesignInfoWrongCount.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.StationAttatchDesignInfoWrongCount = (int.Parse(m_CheckState.StationAttatchDesignInfoWrongCount) + 1).ToString();

            }
            else
            {
                ccount.State = "1";
                m_CheckState.StationAttatchDesignInfoWrongCount = (int.Parse(m_CheckState.StationAttatchDesignInfoWrongCount) - 1).ToString();
            }

        }


        #endregion
        #region 路基定位的状态改变事件
        /// <summary>
        /// 基本定位的检测状态改变事件
        /// </summary>
        private void Image_MouseDown_CheckState_RoadBase_MainInfo(object sender, MouseButtonEventArgs e)
        {
            // GetRoadBase_MainInfo sets this count to "0", so the first click on a passing row
            // makes it "1" and a second click brings it back to "0".
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.RoadBase_MainInfoWrongCount = (int.Parse(m_CheckState.RoadBase_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                ccount.State = "1";
                m_CheckState.RoadBase_MainInfoWrongCount = (int.Parse(m_CheckState.RoadBase_MainInfoWrongCount) - 1).ToString();
            }

        }

        /// <summary>
        /// 路基控制点的状态改变事件
        /// </summary>
        private void Image_MouseDown_CheckState_RoadBase_OutsidePointInfo(object sender, MouseButtonEventArgs e)
        {
            // Here the Tag must be a CPointInfo rather than a CCoutInfo; the flip and the ±1 rule
            // are otherwise the same.
            MeldaVel.CPointInfo ccount = (sender as Image).Tag as MeldaVel.CPointInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.RoadBase_OutsidePointInfoWrongCount = (int.Parse(m_CheckState.RoadBase_OutsidePointInfoWrongCount) + 1).ToString();
            }
            else
            {
                ccount.State = "1";
                m_CheckState.RoadBase_OutsidePointInfoWrongCount = (int.Parse(m_CheckState.RoadBase_OutsidePointInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// 设计图的检测状态改变事件
        /// </summary>
        private void Image_MouseDown_CheckState_RoadBase_DesignInfo(object sender, MouseButtonEventArgs e)
        {
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.RailCarHouseWrongCount = (int.Parse(m_CheckState.RailCarHouseWrongCount) + 1).ToString();
            }
            else
            {
                ccount.State = "1";
                m_CheckState.RailCarHouseWrongCount = (int.Parse(m_CheckState.RailCarHouseWrongCount) - 1).ToString();
            }

        }
        #endregion

        #region 定位
        /// <summary>
        /// 站坪主体定位的定位图片点击事件=========
        /// </summary>
        private void Image_MouseDown_Position_StationMain(object sender, MouseButtonEventArgs e)
        {
            // Passes whatever the clicked element's Tag holds to SelfCheckTools.ZoomToItem; the
            // cast throws if the sender is not a FrameworkElement. The other Position handlers
            // below do exactly the same.
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// 站坪主体定位设计图的定位图片点击事件=========
        /// </summary>
        private void Image_MouseDown_Position_StationMainDesign(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// 站坪主体定位测放点的定位图片点击事件=========
        /// </summary>
        private void Image_MouseDown_Position_StationMainPoint(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// 站坪附属定位设计图的定位图片点击事件=========
        /// </summary>
        private void Image_MouseDown_Position_StationAttatchDesign(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// 基本定位的定位图片点击事件
        /// </summary>
        private void Image_MouseDown_Position_RoadBase_OutsidePointInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// 设计图的定位图片点击事件
        /// </summary>
        private void Image_MouseDown_Position_RoadBase_DesignInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }


        #endregion

        /// <summary>
        /// 窗口关闭======
        /// </summary>
        private void MainWindow_RoadBase_Closed()

        {
        }

        /// <summary>
        /// 更改皮肤【直接更改皮肤样式】====
        /// </summary>
        private void SkinManager_ChangeSkin()

        {
        }

        #region 面板折叠
        /// <summary>
        /// 折叠或展开面板
        /// </summary>
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The clicked header is expected to be a DockPanel; folding is done by
            // CollapseStackPanel.
            CollapseStackPanel(sender);

        }

        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e)
        {
            // The DockPanel's Tag must reference the StackPanel to fold. Only that panel toggles,
            // and Collapsed also removes it from layout, so the content below moves up.
            StackPanel sp = ((sender as DockPanel).Tag as StackPanel);

            sp.Visibility = sp.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

        }

        private void CollapseStackPanel(object sender)
        {
            // Walks up from the header DockPanel to the StackPanel that Controls.FindParent
            // returns, then flips every Grid that Controls.GetChildObjects yields. Each Grid flips
            // on its own, so a Grid already collapsed becomes visible while the visible ones
            // collapse.
            var doj = Controls.FindParent<StackPanel>(sender as DockPanel);
            ObservableCollection<Grid> GroupOfficeWeChat = new ObservableCollection<Grid>();
            Controls.GetChildObjects<Grid>(doj, typeof(Grid)).ForEach(x =>
            {
                GroupOfficeWeChat.Add(x);
            });

            foreach (var db in GroupOfficeWeChat)
            {
                db.Visibility = db.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }

        }


        #endregion




        /// <summary>
        /// 点击定位【逻辑未写】
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("位置数据有问题，无法定位。", "消息");
            }
        }

        /// <summary>
        ///窗口数据变化，整体监测数据变化导致数据变化
        /// </summary>
        /// （暂时解决方法：界面每次展示的时候都检测数据有，无）
        public void BaseInfoDataGetAndCheck()
        {
            //允许主线程访问子线程
            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }

        /// <summary>
        /// 新的窗口关闭的响应，防止数据消失
        /// </summary>
        /// <param name="e">--</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Only forwards to the base class; closing is never cancelled here.
            base.OnClosing(e);
        }

        /// <summary>
        /// 检测数据刷新按钮（检测后刷新按钮，）【暂时废弃】
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }
        #region 窗体刷新页面=============================
        /// <summary>
        /// 关闭窗口======
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // ChangeCommandStatus gets null for both sender and args after Close, and
            // Window_Closed also invokes it, so subscribers should not depend on the arguments.
            this.Close();

            this.ChangeCommandStatus?.Invoke(null, null);
        }

        /// <summary>
        /// 窗口最小化 ======
        /// </summary>
        private void MinWindow(object sender, RoutedEventArgs e)
        {
            // Minimising changes only WindowState; the size set by MaxWindow or GetInstance is
            // kept.
            WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// 窗口最大化======
        /// </summary>
        private void MaxWindow(object sender, RoutedEventArgs e)
        {
            // Toggles between filling the working area and a centred 5/6 size. Both sides of the
            // comparison are in device-independent units because GetWorkingAreaDip converts the
            // pixels. The exact double equality matches only sizes that an earlier fill set. E.g.
            // a 1536×816 area at (0,0) gives Left 128, Top 68 and size 1280×680 on restore.
            var s = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));

            var wa = GetWorkingAreaDip(s);

            //WorkingArea--不包含任务栏，bounds-包含任务栏
            if (wa.Width == this.Width && wa.Height == this.Height)
            {
                //让菜单一直适应界面
                bool m_autoTemplateChanged = true;
                Left = wa.X + wa.Width / 12;
                Top = wa.Y + wa.Height / 12;
                this.Width = wa.Width * 5 / 6;
                this.Height = wa.Height * 5 / 6;
                // The button template follows the state: btnMax_zdh after restoring here, btnMax
                // after filling the screen below.
                max.Template = this.Resources["btnMax_zdh"] as System.Windows.Controls.ControlTemplate;
            }
            else
            {
                Left = wa.X;
                Top = wa.Y;
                this.Width = wa.Width;
                this.Height = wa.Height;
                max.Template = this.Resources["btnMax"] as System.Windows.Controls.ControlTemplate;
            }
        }

        /// <summary>
        /// TransformFromDevice maps device pixels to device-independent units; at 150% scaling, a
        /// 1920×1040 pixel area becomes 1280×693.3. Before the window has a presentation source the
        /// identity matrix is used, so the values stay in pixels.
        /// </summary>
        private Rect GetWorkingAreaDip(System.Windows.Forms.Screen s)
        {
            var source = PresentationSource.FromVisual(this);
            var m = source?.CompositionTarget?.TransformFromDevice ?? System.Windows.Media.Matrix.Identity;
            var tl = m.Transform(new System.Windows.Point(s.WorkingArea.Left, s.WorkingArea.Top));
            var br = m.Transform(new System.Windows.Point(s.WorkingArea.Right, s.WorkingArea.Bottom));
            return new Rect(tl, br);
        }

        /// <summary>
        /// 窗口拖动======
        /// </summary>
        private System.Windows.Point Location;
        /// <summary>
        /// Dragging starts only if the pointer has moved from the spot Title_MouseDown stored, so a
        /// plain click does not resize the window. The left-button check matters because DragMove
        /// throws unless that button is down. The window first shrinks to 5/6 of the raw working
        /// area, which drops a filled window back to the smaller size before the move.
        /// </summary>
        private void Title_MouseMove(object sender, MouseEventArgs e)//标题栏移动
        {
            if (e.GetPosition(Title) != Location)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    //让菜单一直适应界面
                    bool m_autoTemplateChanged = true;
                    var s = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
                    this.Width = s.WorkingArea.Width * 5 / 6;
                    this.Height = s.WorkingArea.Height * 5 / 6;
                    max.Template = this.Resources["btnMax_zdh"] as System.Windows.Controls.ControlTemplate;
                    this.DragMove();
                }
            }
        }

        /// <summary>
        /// 窗口点击======
        /// </summary>
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)//标题栏按下
        {
            // Stores the press point that Title_MouseMove compares against; a double-click
            // (ClickCount of 2 or more) runs the same toggle as the maximise button.
            try
            {
                Location = e.GetPosition(Title);
                if (e.ClickCount >= 2)
                {
                    MaxWindow(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion




        /// <summary>
        /// 未做特殊处理
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

        }

        /// <summary>
        /// 展示，解决了数据变化时序的问题
        ///（界面展示时检测数据的有无）
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// 恢复标题文字颜色
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            // Resets every inline to gray (85,85,85), undoing the runs built by
            // TextBlock_MouseEnter. Each inline must be a Run, or the cast gives null and setting
            // Foreground throws.
            TextBlock tb = sender as TextBlock;
            if (tb.Inlines != null)
            {
                foreach (Inline item in tb.Inlines)
                {
                    (item as Run).Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
                }
            }
        }

        /// <summary>
        /// 数据变化，标题效果
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)//图层的label标签
        {
            // Chooses the separator in order: comma, then '、', then space. Text that holds both a
            // comma and '、' is therefore split only on commas.
            TextBlock tb = sender as TextBlock;
            if (!string.IsNullOrEmpty(tb.Text))
            {
                char FuHao = ' ';
                if (tb.Text.Contains(","))
                {
                    FuHao = ',';
                }
                else if (tb.Text.Contains("、"))
                {
                    FuHao = '、';
                }
                // E.g. "A,B,C" yields items A, B, C. A becomes a Run at 0 and "," follows with
                // IndexSum 2; B is found at 2 and followed by a separator; C ends at 5, the full
                // length, so no separator follows it. Each item Run gets Rn_MouseLeftButtonDown,
                // and each separator Run is tagged "n".
                List<string> nList = tb.Text.Split(FuHao).ToList();

                // The text is copied first because Inlines.Clear empties tb.Text.
                string ss = tb.Text;
                tb.Inlines.Clear();
                int IndexSum = 0;
                foreach (string item in nList)
                {
                    int indexTemp;
                    if ((indexTemp = ss.IndexOf(item, IndexSum)) == -1)
                        continue;
                    // The Run takes its text from IndexSum rather than from the found index. With
                    // empty items, as in "A,,B", the empty string is found at IndexSum and yields
                    // an empty Run followed by the second comma.
                    Run s = new Run() { Text = ss.Substring(IndexSum, item.Length) };
                    s.PreviewMouseLeftButtonDown += Rn_MouseLeftButtonDown;
                    IndexSum = indexTemp + item.Length;
                    tb.Inlines.Add(s);
                    if (ss.Length > IndexSum)
                    {
                        Run ss1 = new Run() { Text = ss.Substring(IndexSum, FuHao.ToString().Length) };
                        // Advancing by one relies on the separator being a single char, which
                        // FuHao always is.
                        IndexSum = IndexSum + 1;
                        ss1.Tag = "n";
                        tb.Inlines.Add(ss1);
                    }
                }
            }
        }
        #region Rn_MouseLeftButtonDown[取消]
        /// <summary>
        /// 点击数据时定位
        /// </summary>
        private void Rn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// 窗口关闭
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.ChangeCommandStatus?.Invoke(null, null);
        }

        /// <summary>
        ///窗口可见性改变
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 选中项高亮
        /// </summary>
        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Climbs three Grid ancestors from the clicked Border and clears every Border under
            // that Grid to transparent. It then gives the sender a half-transparent light gray, so
            // only one Border in the group is highlighted.
            var doj = Controls.FindParent<Grid>(Controls.FindParent<Grid>(Controls.FindParent<Grid>((sender as Border))));
            ObservableCollection<Border> GroupOfficeWeChat = new ObservableCollection<Border>();
            Controls.GetChildObjects<Border>(doj, typeof(Border)).ForEach(x =>
            {
                GroupOfficeWeChat.Add(x);
            });

            foreach (var db in GroupOfficeWeChat)
            {
                db.Background = new SolidColorBrush(new System.Windows.Media.Color { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as Border).Background = new SolidColorBrush(new System.Windows.Media.Color { R = 235, G = 235, B = 235, A = 128 });

            var n = (sender as Border).Tag;
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // PDF is the first filter and the default extension; RestoreDirectory puts the
            // process's current directory back after the dialog closes.
            var s = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*",
                FileName = "建设工程设计方案审查报告",//文件名
                DefaultExt = "pdf",
                AddExtension = true,
                RestoreDirectory = true
            }.ShowDialog();

            bool aa1 = (s ?? false) == true;
        }

        /// <summary>
        /// 测试导出是否可行
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and is only allowed when it was opened with
            // ShowDialog. IsExport is set before ShowDialog returns to its caller.
            DialogResult = true;
            IsExport = true;
        }
        /// <summary>
        /// 导出为PDF，除闭合图的导出其他的界面的导出
        /// </summary>
        /// <param name="uis">导出的UI控件</param>
        /// <param name="output_file">文件</param>
        public bool SaveFrameworkElementToPDF(List<FrameworkElement> uis, string output_file,string flag)
        {
            // Renders each element with a positive actual size to a PNG in memory; elements with
            // zero width or height are skipped. Only the flag "SelfCheck_RoadBase" writes a file,
            // yet other flag values still return true. Any exception shows a message box and
            // returns false.
            bool IsSaveSucceed;
            try
            {
                // A Graphics object for the desktop handle reports the system DPI on each axis.
                using (Graphics Gh = Graphics.FromHwnd(IntPtr.Zero))
                {
                    //获取dpi
                    float dpixnum = Gh.DpiX;
                    float dpiynum = Gh.DpiY;

                    List<MemoryStream> msList = new List<MemoryStream>();

                    //用memoryStream分别缓冲各控件生成的PNG图片
                    foreach (FrameworkElement ui in uis)
                    {
                        if (ui.ActualWidth > 0 && ui.ActualHeight > 0)
                        {
                            var encoder = new PngBitmapEncoder();
                            var ms = new MemoryStream();

                            // The pixel size scales the element's device-independent size by
                            // DPI/96; e.g. at 144 DPI an 800×600 element becomes 1200×900 pixels.
                            // Passing the same DPI keeps the rendering at the element's own size
                            // inside that bitmap.
                            RenderTargetBitmap bmp = new RenderTargetBitmap((int)(dpixnum / 96 * ui.ActualWidth), (int)(dpiynum / 96 * ui.ActualHeight), dpixnum, dpiynum, System.Windows.Media.PixelFormats.Pbgra32);
                            bmp.Render(ui);//在临时位图上的绘制
                            encoder.Frames.Add(BitmapFrame.Create(bmp));
                            encoder.Save(ms);
                            // The streams are not disposed in this method; they stay open when
                            // handed to Image2PDFEx.
                            msList.Add(ms);
                        }
                    }
                    switch (flag)
                    {
                        case "SelfCheck_RoadBase":
                            Image2PDFEx(msList, output_file);
                            break;
                        default:
                            break;
                    }

                }
                GC.Collect();
                IsSaveSucceed = true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
                IsSaveSucceed = false;
            }
            return IsSaveSucceed;
        }


        /// <summary>
        /// 将集合中的图片导出为pdf格式
        /// </summary>
        /// <param name="mss">图片集合</param>
        /// <param name="output_file">文件名</param>
        public void Image2PDFEx(List<MemoryStream> mss, string output_file)
        {
            // Delegates the PDF writing to SelfCheckTools with the same streams and path.
            SelfCheckTools.Image2PDFEx(mss, output_file);
        }


        /// <summary>
        /// byte数组转化成指针
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public IntPtr BytesToIntptr(byte[] bytes)
        {
            // Reading Length throws on a null array. AllocHGlobal returns unmanaged memory that
            // the caller owns and must release with Marshal.FreeHGlobal.
            int size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        private void Image_MouseDown_CheckState_StationMainInfo(object sender, MouseButtonEventArgs e)
        {
            // Same toggle as Image_MouseDown_CheckState_StationMain, acting on the same
            // StationMainInfoWrongCount.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) + 1).ToString();
            }
            else
            {
                ccount.State = "1";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) - 1).ToString();
            }
        }

        private void Image_MouseDown_CheckState_StationMainPointInfo(object sender, MouseButtonEventArgs e)
        {
            // Same toggle as Image_MouseDown_CheckState_StationMainPoint, on the same counter.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                ccount.State = "1";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();
            }

        }


        private void Image_MouseDown_CheckState_listRailCar_MainInfo(object sender, MouseButtonEventArgs e)
        {
            // Same flip and ±1 rule, tallied in listRailCar_MainInfoWrongCount.
            MeldaVel.CCoutInfo ccount = (sender as Image).Tag as MeldaVel.CCoutInfo;
            if (ccount.State == "1")
            {
                ccount.State = "0";
                m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(m_CheckState.listRailCar_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                ccount.State = "1";
                m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(m_CheckState.listRailCar_MainInfoWrongCount) - 1).ToString();
            }

        }






        /// <summary>
        /// 窗口加载完成
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The wheel handler is attached once the window has loaded, so the named ScrollViewer
            // exists by then.
            UseTheScrollViewerScrolling(scroll);
        }
        /// <summary>
        /// 外层ScrollViewer滚动
        /// </summary>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // Every call adds another PreviewMouseWheel handler. The handler only reads the
            // element under the pointer and never sets Handled, so normal wheel scrolling goes on.
            fElement.PreviewMouseWheel += new MouseWheelEventHandler((sender, e) =>
            {
                try
                {
                    var s = Mouse.DirectlyOver as UIElement;

                    var aa = s == null ? null : s.ToString();
                }
                catch (Exception)
                {

                }

            });
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if ((sender as Label).Tag != null)
            {
            }
        }

        /// <summary>
        /// 避免界面变化时，最大化按钮做改变
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var s = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));

            if (this.RenderSize.Width != s.WorkingArea.Width || this.RenderSize.Height != s.WorkingArea.Height)
            {
                max.Template = this.Resources["btnMax_zdh"] as System.Windows.Controls.ControlTemplate;
            }
            if (this.ActualHeight > s.WorkingArea.Height || this.ActualWidth > s.WorkingArea.Width)
            {
                WindowState = System.Windows.WindowState.Normal;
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
        /// DataGrid鼠标滚轮问题
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Each Loaded event adds a handler, and Loaded can fire more than once. Unless the
            // element under the pointer prints as a TextBox, a new MouseWheel event is raised on
            // the DataGrid. That event routes from the DataGrid upward, so its ancestors, such as
            // an outer ScrollViewer, receive the wheel as well.
            var dataGrid = sender as DataGrid;
            var ccount = dataGrid.DataContext;


            dataGrid.PreviewMouseWheel += new MouseWheelEventHandler((s, routedEventArgs) =>
            {
                var aa = Mouse.DirectlyOver as UIElement;
                var asa = aa == null ? null : aa.ToString();
                if (!string.IsNullOrEmpty(asa) && !asa.Contains("TextBox"))
                {

                    MouseWheelEventArgs mouseEvent = new MouseWheelEventArgs(routedEventArgs.MouseDevice, routedEventArgs.Timestamp, routedEventArgs.Delta);
                    mouseEvent.RoutedEvent = DataGrid.MouseWheelEvent;
                    mouseEvent.Source = sender;
                    dataGrid.RaiseEvent(mouseEvent);
                }
            });
        }

        private void DataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            var ff = (sender as DataGrid).DataContext;
        }

        private void UniformGrid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void TextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// 监视数据网格的滚动状态（不做处理）
        /// </summary>
        private void grid_jczb_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }
        private void grid_jtgh_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        /// <summary>
        /// At offset 0 the box nudges down by 0.1 and consumes the event, so the first wheel turn
        /// at the top never reaches a parent. When GetScroll returns true, at the bottom or with
        /// the scrollbar Disabled or Hidden, it nudges up by 0.1 and consumes the event. In every
        /// other case the TextBox scrolls normally.
        /// </summary>
        private void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var a = sender as TextBox;
            if (a.VerticalOffset == 0)
            {
                a.ScrollToVerticalOffset(a.VerticalOffset + 0.1);
                e.Handled = true;
            }
            else if (GetScroll(a))
            {
                a.ScrollToVerticalOffset(a.VerticalOffset - 0.1);
                e.Handled = true;
            }
            else
                e.Handled = false;
        }
        /// <summary>
        /// 1：滚动条可用【未在顶和底重复滚动】   2：不可用【顶，底重复滚动】  3. 不可用【无滚动条】
        /// </summary>
        private bool GetScroll<T>(T t) where T : TextBox
        {
            // Returns true only for a scrolled box whose offset plus viewport exactly equals the
            // extent; e.g. 200 + 100 == 300 marks the bottom. A Disabled or Hidden vertical
            // scrollbar also gives true, whatever the offset.
            var s3 = t.VerticalOffset;//已经滚动的高度---未滚动0，滚动非0
            var s1 = t.ViewportHeight;//当前可视窗口的控件高度---固定值
            var s2 = t.ExtentHeight;//当前包含的(控件)总高度---随滚动条变化。

            bool aa = true;
            if (s3 != 0 && s3 + s1 == s2)
            {
                aa = true;
            }
            else
            {
                aa = false;
            }
            if (t.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || t.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                aa = true;
            }

            return aa;
        }
    }
}
