/*
 * Shows a WPF review window in which a user checks the multi-railway records held in a TotalData.
 * Each section's DataGrid is fed one of its lists, and the per-section totals and wrong-counts are
 * kept as strings in a CheckCount bound to the summary table. The window is built through
 * GetInstance, whose private constructor runs the section loaders in order and collapses any
 * section with no data. Clicking a row's state image flips that item's State between "1" and "0"
 * and moves the matching wrong-count by one, while position images pass the row's Tag to
 * SelfCheckTools.ZoomToItem. The remaining handlers drive title-bar dragging, maximise and
 * restore, panel folding, mouse-wheel routing and rendering of elements to PNG streams for PDF
 * export.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Resources;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;
using Microsoft.Win32;
using System.IO;
using MeldaVel;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.IO.Compression;
using System.ComponentModel;
using ReportManager;
using System.Windows.Media.TextFormatting;
using System.Windows.Forms.Integration;
using Autodesk.AutoCAD.ApplicationServices;
using Image = System.Windows.Controls.Image;
using Color = System.Windows.Media.Color;

namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// SelfCheck_ManyRailway.xaml 的交互逻辑
    /// </summary>
    public partial class SelfCheck_ManyRailway : Window
    {
        /// <summary>
        /// Holds the window from the most recent GetInstance call; CloseWindow closes and clears
        /// only that one.
        /// </summary>
        static SelfCheck_ManyRailway Instance = null;
        /// <summary>
        /// Each call builds a fresh window and overwrites Instance without closing an earlier one,
        /// then sizes it against the screen its current bounds fall on.
        /// </summary>
        public static SelfCheck_ManyRailway GetInstance(TotalData totalData,bool isImplement = true)
        {
            Instance = new SelfCheck_ManyRailway(totalData, isImplement);
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Instance.Left, (int)Instance.Top), new System.Drawing.Size((int)Instance.Width, (int)Instance.Height)));
            // The sizing uses integer arithmetic on the working area: a 1920×1040 working area
            // gives 9600/6 = 1600 wide and 5200/6 = 866 high.
            Instance.Width = screen.WorkingArea.Width * 5 / 6;
            Instance.Height = screen.WorkingArea.Height * 5 / 6;
            return Instance;
        }
        public static void CloseWindow()
        {
            // Does nothing when no window is stored, and clearing the reference after Close makes
            // a second call do nothing as well.
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
        }
        TotalData m_TotalData;
        /// <summary>
        /// Invoked with null arguments when the window closes through the close button handler or
        /// Window_Closed, so the owner can refresh its command state; it may be left null.
        /// </summary>
        public Action<object, EventArgs> ChangeCommandStatus;

        /// <summary>
        /// Shared by all loaders and all CheckState click handlers. Every count in it is a decimal
        /// string that the handlers parse, adjust by one and write back, and it is the DataContext
        /// of allTable.
        /// </summary>
        CheckCount m_CheckState = new CheckCount();
        /// <summary>
        /// Set only by Button_Click_2 together with DialogResult, so code that showed the window
        /// can tell an export request from a plain close.
        /// </summary>
        public bool IsExport = false;
        private string showPart = "";
        private SelfCheck_ManyRailway(TotalData totalData, bool isImplement = true)
        {
            try
            {
                // Lets the WPF window receive keyboard input when it is shown modeless from a
                // Windows Forms message loop; it has to run before the window is shown.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);
                InitializeComponent();
                // The loaders run in this order, and each either binds a grid and writes its total
                // with a wrong-count of "0", or collapses that section's border. They all write
                // into m_CheckState through the same reference.
                GetStationMainInfo(totalData, ref m_CheckState);
                GetStationMainPointInfo(totalData, ref m_CheckState);
                GetManyRangeStructInfo(totalData, ref m_CheckState);
                GetManyRangeTechnologylInfo(totalData, ref m_CheckState);
                GetManyCarTechnologyInfo(totalData, ref m_CheckState);
                GetManyCarHouseInfo(totalData, ref m_CheckState);
                GetManyAttatchTechnologyInfo(totalData, ref m_CheckState);

                // Project name and export time reach baseinfogrid through a separate BaseInfo
                // object, kept apart from the counts.
                BaseInfo baseDataInfo = new BaseInfo();
                baseDataInfo.ProjectName = totalData.sProjectName;
                baseDataInfo.DeclareDate = totalData.ExportBDBTime;
                this.baseinfogrid.DataContext = baseDataInfo;
                // Bound last, after every loader has filled the counts, so the summary table reads
                // complete values on its first binding.
                this.allTable.DataContext = m_CheckState;
            }
            catch (Exception e)
            {

            }
        }
        #region 读取数据

        /// <summary>
        /// 读取车场主要技术信息
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetStationMainInfo(TotalData totalData, ref CheckCount check)
        {
            // A null or empty list hides the whole section rather than showing an empty grid;
            // otherwise the list instance itself becomes the ItemsSource.
            if (totalData.listManyStationTechnologylInfo != null && totalData.listManyStationTechnologylInfo.Count > 0)
            {
                grid_StationMainInfo.ItemsSource = totalData.listManyStationTechnologylInfo;
                // Counts are stored as text, and the wrong-count starts at "0".
                check.StationMainInfoAllCount = totalData.listManyStationTechnologylInfo.Count.ToString();
                check.StationMainInfoWrongCount = "0";
            }
            else 
                this.StationMainInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 获取车场主要技术点信息
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetStationMainPointInfo(TotalData totalData, ref CheckCount check)
        {
            // Uses the first non-empty list among the station, range, car and attach boundary
            // lists, so only one of them is shown. Example: an empty station boundary list and a
            // range boundary list with 3 items give the range list as ItemsSource and an AllCount
            // of "3"; the car and attach lists are then not looked at.
            if (totalData.listManyStationBoundaryInfo != null && totalData.listManyStationBoundaryInfo.Count > 0)
            {
                grid_StationMainPointInfo.ItemsSource = totalData.listManyStationBoundaryInfo;
                check.StationMainPointInfoAllCount = totalData.listManyStationBoundaryInfo.Count.ToString();
                check.StationMainPointInfoWrongCount = "0";
            }
            else if (totalData.listManyRangeBoundaryInfo != null && totalData.listManyRangeBoundaryInfo.Count > 0)
            {
                grid_StationMainPointInfo.ItemsSource = totalData.listManyRangeBoundaryInfo;
                check.StationMainPointInfoAllCount = totalData.listManyRangeBoundaryInfo.Count.ToString();
                check.StationMainPointInfoWrongCount = "0";
            }
            else if (totalData.listManyCarBoundaryInfo != null && totalData.listManyCarBoundaryInfo.Count > 0)
            {
                grid_StationMainPointInfo.ItemsSource = totalData.listManyCarBoundaryInfo;
                check.StationMainPointInfoAllCount = totalData.listManyCarBoundaryInfo.Count.ToString();
                check.StationMainPointInfoWrongCount = "0";
            }
            else if (totalData.listManyAttatchBoundaryInfo != null && totalData.listManyAttatchBoundaryInfo.Count > 0)
            {
                grid_StationMainPointInfo.ItemsSource = totalData.listManyAttatchBoundaryInfo;
                check.StationMainPointInfoAllCount = totalData.listManyAttatchBoundaryInfo.Count.ToString();
                check.StationMainPointInfoWrongCount = "0";
            }
            else
                this.StationMainPointInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        private void GetManyRangeStructInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listManyRangeStructInfo != null && totalData.listManyRangeStructInfo.Count > 0)
            {
                grid_ManyRangeStructInfo.ItemsSource = totalData.listManyRangeStructInfo;
                // The range structure list fills the StationMainDesignInfo counters, the pair that
                // Image_MouseDown_CheckState_StationMainDesign adjusts.
                check.StationMainDesignInfoAllCount = totalData.listManyRangeStructInfo.Count.ToString();
                check.StationMainDesignInfoWrongCount = "0";
            }
            else
                this.ManyRangeStructInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 获取车站附属主要技术信息
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetManyRangeTechnologylInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listManyRangeTechnologylInfo != null && totalData.listManyRangeTechnologylInfo.Count > 0)
            {
                grid_ManyRangeTechnologyInfo.ItemsSource = totalData.listManyRangeTechnologylInfo;
                // Range technology rows are counted under StationAttatchInfo, the pair changed by
                // Image_MouseDown_CheckState_StationAttatch.
                check.StationAttatchInfoAllCount = totalData.listManyRangeTechnologylInfo.Count.ToString();
                check.StationAttatchInfoWrongCount = "0";
            }
            else
                this.ManyRangeTechnologyInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 获取车站附属技术点信息
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetManyCarTechnologyInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listManyCarTechnologylInfo != null && totalData.listManyCarTechnologylInfo.Count > 0)
            {
                grid_ManyCarTechnologyInfo.ItemsSource = totalData.listManyCarTechnologylInfo;
                // Car technology rows are counted under StationAttatchPointInfo, the pair changed
                // by Image_MouseDown_CheckState_StationAttatchPoint.
                check.StationAttatchPointInfoAllCount = totalData.listManyCarTechnologylInfo.Count.ToString();
                check.StationAttatchPointInfoWrongCount = "0";
            }
            else
                this.ManyCarTechnologyInfoPanelBorder.Visibility = Visibility.Collapsed;
        }
        private void GetManyCarHouseInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listManyCarHouseInfo != null && totalData.listManyCarHouseInfo.Count > 0)
            {
                grid_ManyCarHouseInfo.ItemsSource = totalData.listManyCarHouseInfo;
                // Car house rows are counted under StationAttatchDesignInfo, adjusted by
                // Image_MouseDown_CheckState_StationAttatchDesign.
                check.StationAttatchDesignInfoAllCount = totalData.listManyCarHouseInfo.Count.ToString();
                check.StationAttatchDesignInfoWrongCount = "0";
            }
            else
                this.ManyCarHouseInfoPanelBorder.Visibility = Visibility.Collapsed;



        }
        private void GetManyAttatchTechnologyInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listManyAttatchTechnologylInfo != null && totalData.listManyAttatchTechnologylInfo.Count > 0)
            {
                grid_ManyAttatchTechnologyInfo.ItemsSource = totalData.listManyAttatchTechnologylInfo;
                // Attach technology rows are counted under UnderRange_OutsidePointInfo, adjusted
                // by Image_MouseDown_CheckState_UnderRange_OutsidePointInfo.
                check.UnderRange_OutsidePointInfoAllCount = totalData.listManyAttatchTechnologylInfo.Count.ToString();
                check.UnderRange_OutsidePointInfoWrongCount = "0";
            }
            else
                this.ManyAttatchTechnologyInfoPanelBorder.Visibility = Visibility.Collapsed;
        }
        #endregion
        #region 判断对错
        /// <summary>
        /// Every CheckState handler follows this pattern. The clicked Image carries its row item in
        /// Tag; a State of "1" becomes "0" and adds one to the section's wrong-count, and any other
        /// State becomes "1" and subtracts one. Example: with WrongCount "0", clicking a row in
        /// state "1" gives WrongCount "1", and clicking it again returns it to "0".
        /// </summary>
        private void Image_MouseDown_CheckState_StationMain(object sender, MouseButtonEventArgs e)
        {
            // The Tag must hold a CCoutInfo, since the as cast gives null for any other type.
            var checkInfo = (sender as Image).Tag as CCoutInfo;
            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                // The count is parsed from its string form, so it must still hold a whole number
                // when the user clicks.
                this.m_CheckState.StationMainInfoWrongCount = (int.Parse(this.m_CheckState.StationMainInfoWrongCount) + 1).ToString();
            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.StationMainInfoWrongCount = (int.Parse(this.m_CheckState.StationMainInfoWrongCount) - 1).ToString();
            }

        }
        /// <summary>
        /// Adjusts the StationMainPointInfo wrong-count, the section whose grid shows whichever
        /// boundary list GetStationMainPointInfo picked.
        /// </summary>
        private void Image_MouseDown_CheckState_StationMainPoint(object sender, MouseButtonEventArgs e)
        {
            var checkInfo = (sender as Image).Tag as CCoutInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.StationMainPointInfoWrongCount = (int.Parse(this.m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();

            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.StationMainPointInfoWrongCount = (int.Parse(this.m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();
            }


        }
        /// <summary>
        /// Adjusts StationMainDesignInfoWrongCount, the counter that GetManyRangeStructInfo fills.
        /// </summary>
        private void Image_MouseDown_CheckState_StationMainDesign(object sender, MouseButtonEventArgs e)
        {
            var checkInfo = (sender as Image).Tag as CCoutInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.StationMainDesignInfoWrongCount = (int.Parse(this.m_CheckState.StationMainDesignInfoWrongCount) + 1).ToString();

            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.StationMainDesignInfoWrongCount = (int.Parse(this.m_CheckState.StationMainDesignInfoWrongCount) - 1).ToString();
            }

        }
        /// <summary>
        /// Adjusts StationAttatchInfoWrongCount, the counter that GetManyRangeTechnologylInfo
        /// fills.
        /// </summary>
        private void Image_MouseDown_CheckState_StationAttatch(object sender, MouseButtonEventArgs e)
        {
            var checkInfo = (sender as Image).Tag as CCoutInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.StationAttatchInfoWrongCount = (int.Parse(this.m_CheckState.StationAttatchInfoWrongCount) + 1).ToString();

            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.StationAttatchInfoWrongCount = (int.Parse(this.m_CheckState.StationAttatchInfoWrongCount) - 1).ToString();
            }

        }
        /// <summary>
        /// Adjusts StationAttatchPointInfoWrongCount, filled by GetManyCarTechnologyInfo.
        /// </summary>
        private void Image_MouseDown_CheckState_StationAttatchPoint(object sender, MouseButtonEventArgs e)
        {

            var checkInfo = (sender as Image).Tag as CCoutInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.StationAttatchPointInfoWrongCount = (int.Parse(this.m_CheckState.StationAttatchPointInfoWrongCount) + 1).ToString();

            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.StationAttatchPointInfoWrongCount = (int.Parse(this.m_CheckState.StationAttatchPointInfoWrongCount) - 1).ToString();
            }

        }
        /// <summary>
        /// Adjusts StationAttatchDesignInfoWrongCount, filled by GetManyCarHouseInfo.
        /// </summary>
        private void Image_MouseDown_CheckState_StationAttatchDesign(object sender, MouseButtonEventArgs e)
        {
            var checkInfo = (sender as Image).Tag as CCoutInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.StationAttatchDesignInfoWrongCount = (int.Parse(this.m_CheckState.StationAttatchDesignInfoWrongCount) + 1).ToString();

            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.StationAttatchDesignInfoWrongCount = (int.Parse(this.m_CheckState.StationAttatchDesignInfoWrongCount) - 1).ToString();
            }

        }
        /// <summary>
        /// Adjusts UnderRange_MainInfoWrongCount, which no loader here sets, so its starting value
        /// comes from CheckCount itself.
        /// </summary>
        private void Image_MouseDown_CheckState_UnderRange_MainInfo(object sender, MouseButtonEventArgs e)
        {
            var checkInfo = (sender as Image).Tag as CCoutInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.UnderRange_MainInfoWrongCount = (int.Parse(this.m_CheckState.UnderRange_MainInfoWrongCount) + 1).ToString();

            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.UnderRange_MainInfoWrongCount = (int.Parse(this.m_CheckState.UnderRange_MainInfoWrongCount) - 1).ToString();
            }

        }
        private void Image_MouseDown_CheckState_UnderRange_OutsidePointInfo(object sender, MouseButtonEventArgs e)
        {
            // This handler expects a CPointInfo in Tag rather than a CCoutInfo. The counter it
            // adjusts is the one GetManyAttatchTechnologyInfo fills.
            var checkInfo = (sender as Image).Tag as CPointInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.UnderRange_OutsidePointInfoWrongCount = (int.Parse(this.m_CheckState.UnderRange_OutsidePointInfoWrongCount) + 1).ToString();
            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.UnderRange_OutsidePointInfoWrongCount = (int.Parse(this.m_CheckState.UnderRange_OutsidePointInfoWrongCount) - 1).ToString();
            }

        }
        private void Image_MouseDown_CheckState_RailCarHouse(object sender, MouseButtonEventArgs e)
        {
            // Expects a CRoadInfo in Tag and adjusts RailCarHouseWrongCount, which no loader here
            // sets.
            var checkInfo = (sender as Image).Tag as CRoadInfo;
            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.RailCarHouseWrongCount = (int.Parse(this.m_CheckState.RailCarHouseWrongCount) + 1).ToString();

            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.RailCarHouseWrongCount = (int.Parse(this.m_CheckState.RailCarHouseWrongCount) - 1).ToString();
            }

        }
        private void Image_MouseDown_CheckState_listRailCar_RedPoint(object sender, MouseButtonEventArgs e)
        {
            // Expects a CPointInfo in Tag; listRailCar_RedPointInfoWrongCount is not set by any
            // loader here.
            var checkInfo = (sender as Image).Tag as CPointInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.listRailCar_RedPointInfoWrongCount = (int.Parse(this.m_CheckState.listRailCar_RedPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.listRailCar_RedPointInfoWrongCount = (int.Parse(this.m_CheckState.listRailCar_RedPointInfoWrongCount) - 1).ToString();
            }

        }
        private void Image_MouseDown_CheckState_listRailCar_Design(object sender, MouseButtonEventArgs e)
        {

            // Expects a CCoutInfo in Tag; listRailCar_DesignInfoWrongCount is not set by any
            // loader here.
            var checkInfo = (sender as Image).Tag as CCoutInfo;

            if (checkInfo.State == "1")
            {
                checkInfo.State = "0";
                this.m_CheckState.listRailCar_DesignInfoWrongCount = (int.Parse(this.m_CheckState.listRailCar_DesignInfoWrongCount) + 1).ToString();

            }
            else
            {
                checkInfo.State = "1";
                this.m_CheckState.listRailCar_DesignInfoWrongCount = (int.Parse(this.m_CheckState.listRailCar_DesignInfoWrongCount) - 1).ToString();
            }

        }
        /// <summary>
        /// Each Position handler passes the clicked element's Tag straight to
        /// SelfCheckTools.ZoomToItem. The cast to FrameworkElement accepts any element type, unlike
        /// the Image casts above.
        /// </summary>
        private void Image_MouseDown_Position_StationMain(object sender, MouseButtonEventArgs e)
        {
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
        private void Image_MouseDown_Position_UnderRange_OutsidePointInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        private void Image_MouseDown_Position_UnderRange_DesignInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        #endregion



        private void SelfCheck_ManyRailway_Closed()
        {
        }

        private void SkinManager_ChangeSkin()
        {

        }
        #region 界面方法
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Folding is delegated so that the same logic serves every section header.
            CollapseStackPanel(sender);
        }
        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e)
        {
            // The header DockPanel's Tag holds the StackPanel to fold. The panel flips between
            // Visible and Collapsed, and a Hidden panel is made Visible.
            var sp = (sender as DockPanel).Tag as StackPanel;
            sp.Visibility = sp.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// 折叠动作
        /// </summary>
        /// <param name="sender"></param>
        private void CollapseStackPanel(object sender)
        {
            // Starts from the clicked header DockPanel, climbs to its enclosing StackPanel and
            // flips every Grid that Controls.GetChildObjects returns under it. Each grid is
            // flipped on its own, so a grid already collapsed opens while its visible siblings
            // close.
            var baseInfo = sender as DockPanel;
            var stackpanel = Controls.FindParent<StackPanel>(baseInfo);

            ObservableCollection<Grid> initToolBarWeChatUserSp = new ObservableCollection<Grid>();

            var childobj = Controls.GetChildObjects<Grid>(stackpanel, typeof(Grid));
            childobj.ForEach(x => initToolBarWeChatUserSp.Add(x));
            foreach (var obj in initToolBarWeChatUserSp)
            {
                // Anything not Visible, including Hidden, becomes Visible.
                obj.Visibility = obj.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }
        #endregion
        #region 标记定位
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
        public void BaseInfoDataGetAndCheck()
        {

            this.Dispatcher.Invoke(new Action(() =>
            {
            }));
        }




        private void GetPipeList(TotalData totalData)
        {

            foreach (var item in totalData.listPipes)
            {


            }



        }
        private void GetJianZhuJianJuList()
        {


        }


        #endregion
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {


        }



        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Close runs first, and only then is the owner told through ChangeCommandStatus with
            // null arguments.
            this.Close();
            if (ChangeCommandStatus != null)
            {
                ChangeCommandStatus(null, null);
            }
        }

        private void MinWindow(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void MaxWindow(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
            // Exact equality with the working area means the window is currently filling it, so
            // this call restores; any other size fills the working area. WPF sizes are compared
            // here with the screen's integer pixel sizes.
            if (screen.WorkingArea.Width == this.Width && screen.WorkingArea.Height == this.Height)
            {
                var canMax = true;
                if (canMax)
                {
                    // Restores to a centred box: a one-twelfth margin on each side plus five
                    // sixths of the width. For a 1920-wide working area at X=0, Left is 160 and
                    // Width is 1600, leaving 160 on the right.
                    this.Left = screen.WorkingArea.Location.X + screen.WorkingArea.Width / 12;
                    this.Top = screen.WorkingArea.Location.Y + screen.WorkingArea.Height / 12;
                    this.Width = screen.WorkingArea.Width * 5 / 6;
                    this.Height = screen.WorkingArea.Height * 5 / 6;
                    // btnMax_zdh is the template used while the window does not fill the working
                    // area; btnMax is used while it does.
                    max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
                }

            }
            else
            {
                // Fills the working area instead of setting WindowState.Maximized, so the area
                // outside the working area stays uncovered and the equality test above can detect
                // this state next time.
                this.Left = screen.WorkingArea.Location.X;
                this.Top = screen.WorkingArea.Location.Y;
                this.Width = screen.WorkingArea.Width;
                this.Height = screen.WorkingArea.Height;
                max.Template = this.Resources["btnMax"] as ControlTemplate;
            }
        }

        /// <summary>
        /// Pointer position within Title at the last press, set by Title_MouseDown; Title_MouseMove
        /// starts a drag only once the pointer has moved away from it.
        /// </summary>
        private System.Windows.Point Location;
        private bool isSearing;
        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.GetPosition(Title) != Location)
            {
                // DragMove throws unless the left button is down, hence this check.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var canMax = true;
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));

                    // Before dragging, the window shrinks to 80% width and five sixths height,
                    // e.g. 1536×866 on a 1920×1040 working area. That width never equals the
                    // working area, so a later MaxWindow call takes the fill branch.
                    this.Width = screen.WorkingArea.Width * 0.8;
                    this.Height = screen.WorkingArea.Height * 5 / 6;
                    max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
                    this.DragMove();
                }
            }


        }
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The press point is recorded before the double-click test so that a following
                // move can compare against it.
                Location = e.GetPosition(Title);
                if (e.ClickCount >= 2)
                {
                    // A double click on the title toggles between filling the working area and the
                    // centred size.
                    MaxWindow(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Resets every inline of the TextBlock to grey 85,85,85. Each inline is cast to Run, so
        /// the TextBlock is expected to hold only Runs, as TextBlock_MouseEnter builds them.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {

            var text = sender as TextBlock;

            if (text.Inlines != null)
            {

                foreach (var run in text.Inlines)
                {


                    ((run as object) as Run).Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));

                }
            }

        }
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            var text = sender as TextBlock;
            // Rebuilds the text as clickable Runs, one per item, with separator Runs between them.
            // The separator is a comma if one is present, else 、, else a space.
            if (!string.IsNullOrEmpty(text.Text))
            {
                char split=' ';
                if (text.Text.Contains(","))
                {
                    split=',';
                }else if (text.Text.Contains("、"))
                {
                    split='、';
                }
                List<string>  tbls = text.Text.Split(split).ToList();
               
                string str = text.Text;
                text.Inlines.Clear();
                int index = 0;
                foreach (string tbl in tbls)
                {
                    int n;
                    // Trace for "A,B": "A" is found at 0, giving Run "A" and index 1. Since 3 > 1,
                    // the separator Run "," is added and index becomes 2. "B" is found at 2,
                    // giving Run "B" and index 3, and no separator follows because 3 is not
                    // greater than 3.
                    if ((n = str.IndexOf(tbl, index)) != -1)
                    {
                        Run br = new Run { Text = str.Substring(index, tbl.Length) };
                        // Only item Runs get the click handler; separator Runs are told apart by
                        // Tag "n".
                        br.PreviewMouseLeftButtonDown += Rn_MouseLeftButtonDown;
                        index = n + tbl.Length;
                        text.Inlines.Add(br);
                        if (str.Length > index)
                        {
                            // split.ToString().Length is always 1, so exactly one separator
                            // character is taken and index advances by one to match.
                            Run br1 = new Run { Text = str.Substring(index, split.ToString().Length) };
                            ++index;
                            br1.Tag = "n";
                            text.Inlines.Add(br1);
                        }
                    }
                }
            }

        }

        private void Rn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void Window_Closed(object sender, EventArgs e)
        {

            // Does nothing when no listener is attached; otherwise it tells the owner that the
            // window has closed.
            if (ChangeCommandStatus == null)
            {
                return;
            }
            ChangeCommandStatus(null, null);
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

        }

        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            //保持选中状态，固使用此操作
            var para = Controls.FindParent<Grid>(Controls.FindParent<Grid>(Controls.FindParent<Grid>(sender as Border)));
            // para is the third Grid ancestor of the clicked Border. Every Border that
            // Controls.GetChildObjects finds under it is cleared first, and only then is the
            // clicked one highlighted, so only the clicked Border ends up shaded.
            ObservableCollection<Border> initToolBarWeChatUserSp = new ObservableCollection<Border>();
            var childobj = Controls.GetChildObjects<Border>(para, typeof(Border));
            childobj.ForEach(x => initToolBarWeChatUserSp.Add(x));
            foreach (var item in initToolBarWeChatUserSp)
            {
                // White with alpha 0 is fully transparent. The highlight below is light grey 235
                // at alpha 128, about half opaque.
                item.Background = new SolidColorBrush(new System.Windows.Media.Color { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as Border).Background = new SolidColorBrush(new System.Windows.Media.Color { R = 235, G = 235, B = 235, A = 128 });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With AddExtension and DefaultExt set, a name typed without an extension gets .pdf
            // appended. RestoreDirectory puts the process working directory back after the dialog
            // closes.
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*", FileName = "建设工程设计方案审查报告", DefaultExt = "pdf", AddExtension = true, RestoreDirectory = true };
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so only an explicit true counts as a chosen
            // file.
            if (result == true)
            {

            }

        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true. On a window not shown as a dialog it throws InvalidOperationException,
            // and the next line is then not reached.
            this.DialogResult = true;
            IsExport = true;
        }



        /// <summary>
        /// Renders each laid-out element to a PNG at the screen's DPI and hands the streams to
        /// Image2PDFEx, but only when flag equals the name of this class; with any other flag the
        /// images are rendered and then dropped. Returns true unless an exception reaches the
        /// catch, which shows a message and returns false.
        /// </summary>
        public bool SaveFrameworkElementToPDF(List<System.Windows.FrameworkElement> uis, string output_file,string flag)
        {
            bool result = false;

            try
            {
                //计算屏幕分辨率的缩放比
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    // A Graphics created from a zero window handle reads the desktop DPI, so the
                    // elements are rendered at device resolution rather than on WPF's 96-unit
                    // basis.
                    float dpiX = graphics.DpiX;
                    float dpiY = graphics.DpiY;

                    List<MemoryStream> ms = new List<MemoryStream>();
                    foreach (var ui in uis)
                    {
                        // Elements with zero size, such as collapsed or not yet laid-out ones, are
                        // skipped so that RenderTargetBitmap is never given zero dimensions.
                        if (ui.ActualWidth > 0 && ui.ActualHeight > 0)
                        {
                            var memoryStreamImg = new MemoryStream();
                            var png = new System.Windows.Media.Imaging.PngBitmapEncoder();
                            // The pixel size scales the element's device-independent size by
                            // dpi/96: an 800×600 element at 144 DPI becomes a 1200×900 bitmap, and
                            // the int cast truncates fractions.
                            var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap((int)(dpiX / 96.0 * ui.ActualWidth), (int)(dpiY / 96.0 * ui.ActualHeight), dpiX, dpiY, System.Windows.Media.PixelFormats.Pbgra32);
                            rtb.Render(ui);
                            png.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                            png.Save(memoryStreamImg);
                            ms.Add(memoryStreamImg);
                        }
                    }

                    if (flag == nameof(SelfCheck_ManyRailway))
                    {
                        this.Image2PDFEx(ms, output_file);
                    }
                    
                }

                // Forces a collection once the full-resolution bitmaps, which can be large, are
                // out of use.
                GC.Collect();

                result = true;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
                result = false;
            }

            return result;
        }



        public void Image2PDFEx(List<MemoryStream> mss, string output_file)
        {
            try
            {
                // Any exception from SelfCheckTools.Image2PDFEx is shown as a message here and not
                // rethrown, so callers see a normal return.
                SelfCheckTools.Image2PDFEx(mss, output_file);
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
            }
        }




        /// <summary>
        /// Copies the array into newly allocated unmanaged memory and returns its address. The
        /// caller owns that block and must release it with Marshal.FreeHGlobal.
        /// </summary>
        public IntPtr BytesToIntptr(byte[] bytes)
        {
            int size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        #region textbox滚动
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Hooks the wheel handler onto the named scroll element once the window has loaded.
            this.UseTheScrollViewerScrolling(scroll);
        }
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // PreviewMouseWheel tunnels, so this handler sees every wheel tick over fElement
            // before any child does, and it leaves e.Handled untouched.
            fElement.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                try
                {

                    var uie = Mouse.DirectlyOver as UIElement;
                    var s = uie?.ToString();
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
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
            // Any size other than exactly the working area shows the btnMax_zdh template, keeping
            // the button in step with sizes set by dragging or by code.
            if (this.RenderSize.Width != screen.WorkingArea.Width || this.RenderSize.Height != screen.WorkingArea.Height)
            {
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            }

            // If the window grows beyond the working area, it is put back into Normal state.
            if (this.ActualHeight > screen.WorkingArea.Height || this.ActualWidth > screen.WorkingArea.Width)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }
        #endregion

        /// <summary>
        /// Paints the entered grid opaque red (alpha 255).
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Grid).Background = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Attached when each DataGrid loads, so every grid gets its own handler.
            var yc = sender as DataGrid;
            var context = yc.DataContext;
            yc.PreviewMouseWheel += (s, routedEventArgs) =>
            {
                //以下代码让隧道数据表数据触发父容器滚动
                var uie = Mouse.DirectlyOver as UIElement;
                var s1 = uie?.ToString();
                // Unless the element under the pointer has a ToString containing TextBox, a fresh
                // MouseWheel event is raised on the DataGrid. It bubbles from the grid upward, so
                // ancestor scroll containers receive the wheel. The preview event itself is not
                // marked handled.
                if (!string.IsNullOrEmpty(s1) && !s1.Contains("TextBox"))
                {
                    // The new arguments copy device, timestamp and delta from the original tick.
                    var eventArgs = new MouseWheelEventArgs(routedEventArgs.MouseDevice, routedEventArgs.Timestamp, routedEventArgs.Delta);
                    eventArgs.RoutedEvent = MouseWheelEvent;
                    eventArgs.Source = sender;
                    yc.RaiseEvent(eventArgs);
                }
                //以上代码让隧道数据表数据触发父容器滚动
            };
        }

        private void DataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            var yc = sender as DataGrid;
            var context = yc.DataContext;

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

        private void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var yUD = sender as TextBox;
            // At the top, the wheel is consumed and the offset is nudged down by 0.1 whatever the
            // wheel direction. This moves the box off 0, so the next tick takes the other branch.
            if (yUD.VerticalOffset == 0)
            {
                yUD.ScrollToVerticalOffset(yUD.VerticalOffset + 0.1);
                e.Handled = true;
            }
            else
            {
                // When GetScroll reports the bottom, or a hidden or disabled scrollbar, the wheel
                // is consumed and the offset is nudged up by 0.1. Handling the preview event also
                // marks the bubbling wheel event handled, so parents do not scroll. Otherwise the
                // event is left unhandled and the TextBox scrolls as usual.
                var scroll = GetScroll(yUD);
                if (scroll)
                {
                    yUD.ScrollToVerticalOffset(yUD.VerticalOffset - 0.1);
                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
        }
        /// <summary>
        /// Returns true when the box sits exactly at the bottom: a non-zero offset whose sum with
        /// the viewport equals the extent, e.g. 200 + 100 = 300; at offset 150 it returns false. A
        /// Disabled or Hidden vertical scrollbar makes it true whatever the offset.
        /// </summary>
        private bool GetScroll<T>(T t) where T : TextBox
        {
            double verticalOffset = t.VerticalOffset;//获取垂直偏移值
            double viewportHeight = t.ViewportHeight;//获取可视区高度
            double extentHeight = t.ExtentHeight;//获取整个内容高度
            bool result = verticalOffset != 0 && verticalOffset + viewportHeight == extentHeight;
            if (t.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || t.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                result = true;
            }
            return result;
        }

       

    }
}
