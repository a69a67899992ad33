/*
 * Shows a self-check report window for the range-attachment data in a TotalData. It binds four
 * lists (main, building, point and design info) to their own data grids and keeps per-section
 * total and wrong counts in a CheckCount that the summary table binds to. GetInstance builds a new
 * window on each call, stores it in the static Instance and sizes it to five-sixths of the working
 * area of its screen; CloseWindow closes and clears that instance. Clicking a row's state image
 * flips the item's State between "1" and "0" and moves that section's wrong count by one.
 * Title-bar handlers drag and maximize the window, and SaveFrameworkElementToPDF renders elements
 * to PNG streams for SelfCheckTools.Image2PDFEx.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MeldaVel;

namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// 成果自检查报告
    /// </summary>
    public partial class SelfCheck_RangeAttatch : Window
    {
        /// <summary>
        /// Holds the window last built by GetInstance; CloseWindow reads and clears it, and each
        /// GetInstance call overwrites it.
        /// </summary>
        static SelfCheck_RangeAttatch Instance = null;
        private TotalData m_TotalData;

        /// <summary>
        /// 委托
        /// </summary>
        public Action<object, EventArgs> ChangeCommandStatus;

        /// <summary>
        /// Title-bar position recorded in Title_MouseDown; Title_MouseMove compares against it to
        /// decide that a drag has started.
        /// </summary>
        private System.Windows.Point Location;

        /// <summary>
        /// 控件是否正在闪烁
        /// </summary>
        private bool isSearing;

        /// <summary>
        /// 获取自检查报告窗体
        /// </summary>
        /// <returns></returns>
        public static SelfCheck_RangeAttatch GetInstance(TotalData totalData, bool isImplement = true)
        {
            // The constructor fills the grids and counts before any sizing happens here.
            Instance = new SelfCheck_RangeAttatch(totalData, isImplement);
            // Screen.FromRectangle returns the monitor that holds the largest part of the window's
            // current bounds, so the size below follows that monitor's working area.
            var targetScreen = System.Windows.Forms.Screen.FromRectangle(
                         new System.Drawing.Rectangle(new System.Drawing.Point((int)Instance.Left, (int)Instance.Top),
                                        new System.Drawing.Size((int)Instance.Width, (int)Instance.Height)));
            // Integer arithmetic on the working area, e.g. a 1920x1040 area gives 1920*5/6 = 1600
            // wide and 1040*5/6 = 866 high.
            Instance.Width = targetScreen.WorkingArea.Width * 5 / 6;
            Instance.Height = targetScreen.WorkingArea.Height * 5 / 6;

            return Instance;
        }

        /// <summary>
        /// 关闭自检查报告窗体
        /// </summary>
        /// <returns></returns>
        public static void CloseWindow()
        {
            // Calling this again after a close finds Instance null and does nothing.
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
        }

        /// <summary>
        /// 统计数据
        /// </summary>
        CheckCount m_CheckState = new CheckCount();

        /// <summary>
        /// 导出窗口标记
        /// </summary>
        public bool IsExport = false;

        /// <summary>
        /// 标记位置属性
        /// </summary>
        string showPart = "";

        /// <summary>
        /// 获取自检查报告窗体
        /// </summary>
        private SelfCheck_RangeAttatch(TotalData totalData, bool isImplement = true)
        {
            // Any exception while loading is caught and dropped, so the window can still open with
            // some grids unbound and some counts unset.
            try
            {
                // Lets this WPF window receive keyboard input when it is shown modelessly from a
                // Windows Forms message loop.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);

                InitializeComponent();

                // These loaders touch named controls, so they must run after InitializeComponent;
                // they also fill m_CheckState before it becomes the table's DataContext below.
                GetMainInfo(totalData, ref m_CheckState);
                GetBuildingInfo(totalData, ref m_CheckState);
                GetPointInfo(totalData, ref m_CheckState);
                GetDesignInfo(totalData, ref m_CheckState);

                BaseInfo m_BaseInfo = new BaseInfo();
                m_BaseInfo.ProjectName = totalData.sProjectName;
                m_BaseInfo.DeclareDate = totalData.ExportBDBTime;
                // Header area binds to a BaseInfo holding only the project name and the export
                // time from totalData.
                baseinfogrid.DataContext = m_BaseInfo;
                allTable.DataContext = m_CheckState;
            }
            catch (Exception)
            {

            }
        }

        #region 数据

        /// <summary>
        /// A non-empty list is bound to its grid, its size becomes the total count and the wrong
        /// count starts at "0"; a null or empty list collapses the section border and leaves both
        /// counts untouched. Counts are kept as strings, and the click handlers parse the wrong
        /// count with int.Parse.
        /// </summary>
        private void GetMainInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listRangeAttatch_MainInfo != null && totalData.listRangeAttatch_MainInfo.Count > 0)
            {
                grid_MainInfo.ItemsSource = totalData.listRangeAttatch_MainInfo;
                check.listRangeAttatch_MainInfoAllCount = totalData.listRangeAttatch_MainInfo.Count.ToString();
                check.listRangeAttatch_MainInfoWrongCount = "0";
            }
            else
                RangeAttatchInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same pattern as GetMainInfo for the building list, its grid, its counts and its border.
        /// </summary>
        private void GetBuildingInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listRangeAttatch_BuildingInfo != null && totalData.listRangeAttatch_BuildingInfo.Count > 0)
            {
                grid_BuildingInfo.ItemsSource = totalData.listRangeAttatch_BuildingInfo;
                check.listRangeAttatch_BuildingInfoAllCount = totalData.listRangeAttatch_BuildingInfo.Count.ToString();
                check.listRangeAttatch_BuildingInfoWrongCount = "0";
            }
            else
                               BuildingInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same pattern as GetMainInfo for the point list and its border.
        /// </summary>
        private void GetPointInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listRangeAttatch_PointInfo != null && totalData.listRangeAttatch_PointInfo.Count > 0)
            {
                grid_PointInfo.ItemsSource = totalData.listRangeAttatch_PointInfo;
                check.listRangeAttatch_PointInfoAllCount = totalData.listRangeAttatch_PointInfo.Count.ToString();
                check.listRangeAttatch_PointInfoWrongCount = "0";
            }
            else
                RangeAttatchPointInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same pattern as GetMainInfo for the design list and its border.
        /// </summary>
        private void GetDesignInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listRangeAttatch_DesignInfo != null && totalData.listRangeAttatch_DesignInfo.Count > 0)
            {
                grid_DesignInfo.ItemsSource = totalData.listRangeAttatch_DesignInfo;
                check.listRangeAttatch_DesignInfoAllCount = totalData.listRangeAttatch_DesignInfo.Count.ToString();
                check.listRangeAttatch_DesignInfoWrongCount = "0";
            }
            else
                RangeAttatchDesignInfoPanelBorder.Visibility = Visibility.Collapsed;
        }



        #endregion

        #region 点击状态
        /// <summary>
        /// State "1" marks an item as passing and "0" as wrong. Example: with the wrong count at
        /// "0", clicking an item in state "1" sets it to "0" and the count to "1"; clicking again
        /// sets it back to "1" and the count to "0". The image's Tag must carry a CCoutInfo.
        /// </summary>
        private void Image_MouseDown_CheckState_RangeAttatch(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                m_CheckState.listRangeAttatch_MainInfoWrongCount = (int.Parse(m_CheckState.listRangeAttatch_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                cCoutInfo.State = "1";
                m_CheckState.listRangeAttatch_MainInfoWrongCount = (int.Parse(m_CheckState.listRangeAttatch_MainInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// Same toggle for the building section, but the image's Tag must carry a CRoadInfo.
        /// </summary>
        private void Image_MouseDown_CheckState_BuildingInfo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CRoadInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as CRoadInfo;
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                m_CheckState.listRangeAttatch_BuildingInfoWrongCount = (int.Parse(m_CheckState.listRangeAttatch_BuildingInfoWrongCount) + 1).ToString();
            }
            else
            {
                cCoutInfo.State = "1";
                m_CheckState.listRangeAttatch_BuildingInfoWrongCount = (int.Parse(m_CheckState.listRangeAttatch_BuildingInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// Same toggle for the point section, with a CCoutInfo in the Tag.
        /// </summary>
        private void Image_MouseDown_CheckState_RangeAttatchPoint(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                m_CheckState.listRangeAttatch_PointInfoWrongCount = (int.Parse(m_CheckState.listRangeAttatch_PointInfoWrongCount) + 1).ToString();
            }
            else
            {
                cCoutInfo.State = "1";
                m_CheckState.listRangeAttatch_PointInfoWrongCount = (int.Parse(m_CheckState.listRangeAttatch_PointInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// Same toggle for the design section, with a CRoadInfo in the Tag.
        /// </summary>
        private void Image_MouseDown_CheckState_RangeAttatchDesign(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CRoadInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as CRoadInfo;
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                m_CheckState.listRangeAttatch_DesignInfoWrongCount = (int.Parse(m_CheckState.listRangeAttatch_DesignInfoWrongCount) + 1).ToString();
            }
            else
            {
                cCoutInfo.State = "1";
                m_CheckState.listRangeAttatch_DesignInfoWrongCount = (int.Parse(m_CheckState.listRangeAttatch_DesignInfoWrongCount) - 1).ToString();
            }
        }

        #endregion

        #region 定位
        /// <summary>
        /// The clicked element's Tag holds the data item and is passed unchanged to
        /// SelfCheckTools.ZoomToItem.
        /// </summary>
        private void Image_MouseDown_Position_PointInfo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        private void Image_MouseDown_Position_DesignInfo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        #endregion

        #region 窗体控制
        /// <summary>
        /// 关闭自检查报告
        /// </summary>
        private void SelfCheck_RangeAttatch_Closed()
        {

        }

        private void SkinManager_ChangeSkin() { }

        #region StackPanel_MouseDown 折叠

        /// <summary>
        /// Header clicks that collapse a whole section go through CollapseStackPanel.
        /// </summary>
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CollapseStackPanel(sender);
        }

        /// <summary>
        /// The clicked DockPanel's Tag must hold the StackPanel to show or hide; each click flips
        /// it between Visible and Collapsed.
        /// </summary>
        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e)
        {
            StackPanel stackPanel = (sender as System.Windows.Controls.DockPanel).Tag as StackPanel;
            stackPanel.Visibility = stackPanel.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// 折叠StackPanel
        /// </summary>
        /// <param name="sender"></param>
        private void CollapseStackPanel(object sender)
        {
            // Controls.FindParent is called on the clicked DockPanel to get a StackPanel root.
            // Every Grid that Controls.GetChildObjects returns for that root is flipped on its
            // own, so a visible Grid becomes collapsed and a collapsed one becomes visible.
            var root = Controls.FindParent<StackPanel>(sender as System.Windows.Controls.DockPanel);
            ObservableCollection<System.Windows.Controls.Grid> initToolBarWeChatUserSp = new ObservableCollection<System.Windows.Controls.Grid>();
            Controls.GetChildObjects<Grid>(root, typeof(Grid)).ForEach(delegate (Grid x) { initToolBarWeChatUserSp.Add(x); });
            foreach (var st in initToolBarWeChatUserSp)
            {
                st.Visibility = st.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }

        #endregion

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {
                // Message reads that the position data is invalid and locating is not possible.
                System.Windows.Forms.MessageBox.Show("位置数据有问题，无法定位。", "消息");
            }
        }
        /// <summary>
        /// 处理数据获取和检测结果界面
        /// </summary>
        public void BaseInfoDataGetAndCheck()
        {
            this.Dispatcher.Invoke(() =>
            {
            });
        }

        #endregion
        #region 通用方法
        /// <summary>
        /// 关闭按钮点击，隐藏面板
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Closes first, then tells the owner through ChangeCommandStatus, passing null for
            // both arguments.
            Close();
            // Copying the delegate to a local keeps the null check and the call working on the
            // same value.
            Action<object, EventArgs> action = ChangeCommandStatus;
            if (action != null)
            {
                action(null, null);
            } 

        }

        private void MinWindow(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Toggles between filling the screen's working area and a centred five-sixths size,
        /// swapping the max button's template to match. Sizing to WorkingArea instead of setting
        /// WindowState leaves the taskbar area uncovered.
        /// </summary>
        private void MaxWindow(object sender, RoutedEventArgs e)
        {
            var targetScreen = System.Windows.Forms.Screen.FromRectangle(
                            new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top),
                                           new System.Drawing.Size((int)this.Width, (int)this.Height)));
            // Only an exact match with the working area, as left by the else branch, counts as
            // maximized; any other size takes the maximize path.
            if (targetScreen.WorkingArea.Width == this.Width && targetScreen.WorkingArea.Height == this.Height)
            {
                // A twelfth of the area on each side centres the window horizontally. Example: a
                // 1920x1040 area at (0,0) gives Left 160, Top 86, Width 1600, Height 866.
                this.Left = targetScreen.WorkingArea.Location.X + targetScreen.WorkingArea.Width / 12;
                this.Top = targetScreen.WorkingArea.Location.Y + targetScreen.WorkingArea.Height / 12;
                this.Width = targetScreen.WorkingArea.Width * 5 / 6;
                this.Height = targetScreen.WorkingArea.Height * 5 / 6;
                this.max.Template = (ControlTemplate)this.Resources["btnMax_zdh"];
            }
            else
            {
                this.Left = targetScreen.WorkingArea.Location.X;
                this.Top = targetScreen.WorkingArea.Location.Y;
                this.Width = targetScreen.WorkingArea.Width;
                this.Height = targetScreen.WorkingArea.Height;
                this.max.Template = (ControlTemplate)this.Resources["btnMax"];

            }
        }

        /// <summary>
        /// Dragging the title bar with the left button pressed first shrinks the window to
        /// five-sixths of its screen's working area, then hands off to DragMove.
        /// </summary>
        private void Title_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if ((e.GetPosition(Title) != Location) &&
                e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                //鼠标左键已经按下并且鼠标当前位置与鼠标按下的位置不同 
                var targetScreen = System.Windows.Forms.Screen.FromRectangle(
                            new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top),
                                           new System.Drawing.Size((int)this.Width, (int)this.Height)));
                this.Width = targetScreen.WorkingArea.Width * 5 / 6;
                this.Height = targetScreen.WorkingArea.Height * 5 / 6;
                // Shows the maximize template, since the window is no longer filling its screen.
                this.max.Template = (ControlTemplate)this.Resources["btnMax_zdh"];
                base.DragMove();
            }
        }

        #endregion

        /// <summary>
        /// Records where the press landed so Title_MouseMove can tell a drag from a click; a double
        /// click toggles maximize via MaxWindow.
        /// </summary>
        private void Title_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Location = e.GetPosition(Title);
                if (e.ClickCount >= 2)
                {
                    this.MaxWindow(sender, e);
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
        /// Resets every inline of the TextBlock to a dark gray. The cast to Run expects the inlines
        /// to be the Runs that TextBlock_MouseEnter builds.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock item = sender as TextBlock;
            if (item.Inlines != null)
            {
                foreach (var lab in item.Inlines)
                {
                    ((lab as Run).Foreground) = new SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
                }
            }

        }

        /// <summary>
        /// Splits the TextBlock's text into clickable Runs, one per piece, with separator Runs
        /// between them. The separator is ',' if present, else '、', else a space.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock tb = sender as TextBlock;
            if (!string.IsNullOrEmpty(tb.Text))
            {
                char tchar = ' ';
                if (tb.Text.Contains(","))
                    tchar = ',';
                else if (tb.Text.Contains("、"))
                    tchar = '、';
                var array = tb.Text.Split(tchar).ToList();

                // The text is saved first because clearing Inlines also empties tb.Text.
                var old_text = tb.Text;
                tb.Inlines.Clear();
                int cout = 0;
                foreach (var arr in array)
                {
                    int index;
                    // Example with "A,B": the pieces are "A" and "B". "A" is found at 0, becomes a
                    // Run and moves cout to 1; the text is longer than 1, so a separator Run ","
                    // is added and cout becomes 2. "B" is found at 2 and becomes a Run, ending at
                    // 3, the text length, so no separator follows it.
                    if ((index = old_text.IndexOf(arr, cout)) != -1)
                    {
                        Run run = new Run() { Text = old_text.Substring(cout, arr.Length) };
                        run.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(Rn_MouseLeftButtonDown);
                        cout = index + arr.Length;
                        tb.Inlines.Add(run);
                        if (old_text.Length > cout)
                        {
                            // The separator is one character, so advancing cout by 1 steps past
                            // it.
                            Run rn = new Run() { Text = old_text.Substring(cout, tchar.ToString().Length) };
                            cout = cout + 1;
                            // Separator Runs are tagged "n" to tell them apart from the text
                            // pieces, which get the click handler.
                            rn.Tag = "n";
                            tb.Inlines.Add(rn);

                        }
                    }
                }
            }
        }

        private void Rn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }


        /// <summary>
        /// When the window has closed, the owner is notified through ChangeCommandStatus with null
        /// arguments, if a handler was set.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            Action<object, EventArgs> action = ChangeCommandStatus;
            if (action == null) return;
            {
                action(null, null);
            }

        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// 高亮选中的项
        /// </summary>
        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Climbs three Grid levels from the clicked Border to reach a root whose Borders form
            // the selectable list.
            var root = Controls.FindParent<Grid>(Controls.FindParent<Grid>(Controls.FindParent<Grid>(sender as Border)));
            ObservableCollection<Border> borders = new ObservableCollection<Border>();
            Controls.GetChildObjects<Border>(root, typeof(Border)).ForEach(delegate (Border x) { borders.Add(x); });
            // All Borders are cleared to fully transparent white before the clicked one is
            // highlighted. The clicked Border is among them, so this order is needed for the
            // highlight to stay.
            foreach (var border in borders)
            {
                border.Background = new SolidColorBrush(new System.Windows.Media.Color() { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as Border).Background = new SolidColorBrush(new System.Windows.Media.Color() { R = 235, G = 235, B = 235, A = 128 });
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Offers a PDF file type with a fixed default file name; RestoreDirectory restores the
            // working directory after the dialog closes.
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog() { Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*", FileName = "建设工程设计方案审查报告", DefaultExt = "pdf", AddExtension = true, RestoreDirectory = true };
            if (saveFileDialog.ShowDialog() == true)
            {
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true; IsExport lets the caller tell this path from other closes.
            DialogResult = true;
            IsExport = true;
        }

        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="uis">要导出的控件</param>
        /// <param name="output_file">导出文件名</param>
        /// <param name="flag">导出类型</param>
        public bool SaveFrameworkElementToPDF(List<FrameworkElement> uis, string output_file, string flag)
        {
            // Returns true when rendering finishes, even if the flag does not match and no PDF is
            // written. Any exception shows an "export failed" message and returns false.
            try
            {
                // A Graphics on the desktop handle gives the screen DPI used to scale each bitmap.
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    var dpix = graphics.DpiX;
                    var dpiy = graphics.DpiY;
                    List<MemoryStream> mss = new List<MemoryStream>();
                    // Elements with zero actual width or height, such as collapsed or never
                    // laid-out ones, are skipped and add no page.
                    foreach (var element in uis)
                    {
                        //UI控件能不为空
                        if (element.ActualWidth > 0 && element.ActualHeight > 0)
                        {
                            //保存为PNG
                            PngBitmapEncoder png = new PngBitmapEncoder();

                            // Each PNG goes into its own MemoryStream, kept in mss in element
                            // order for the PDF step.
                            MemoryStream ms = new MemoryStream();
                            //将xaml描绘为位图
                            RenderTargetBitmap renderTarget = new RenderTargetBitmap((int)(dpix / 96.0 * element.ActualWidth),
                                                                                    (int)(dpiy / 96.0 * element.ActualHeight),
                                                                                    dpix, dpiy, PixelFormats.Pbgra32);

                            // Bitmap size is the WPF size scaled by dpi/96; e.g. at 144 DPI an
                            // 800-unit-wide element becomes 1200 pixels wide. The bitmap DPI
                            // matches, so the element keeps its layout size.
                            renderTarget.Render(element);

                            //将位图加入到png
                            png.Frames.Add(BitmapFrame.Create(renderTarget));

                            png.Save(ms);
                            mss.Add(ms);
                        }
                    }
                    // Only this flag value turns the collected streams into a PDF.
                    if (flag == "SelfCheck_RangeAttatch")
                    {
                        Image2PDFEx(mss, output_file);
                    }
                }
                GC.Collect();
                return true;
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
                return false;
            }
        }

        public void Image2PDFEx(List<MemoryStream> mss, string output_file)
        {
            // Forwards the PNG streams and target path to SelfCheckTools.Image2PDFEx.
            SelfCheckTools.Image2PDFEx(mss, output_file);
        }

        /// <summary>
        /// Copies the bytes into unmanaged memory from Marshal.AllocHGlobal. The caller owns the
        /// returned pointer and must release it with Marshal.FreeHGlobal.
        /// </summary>
        public IntPtr BytesToIntptr(byte[] bytes)
        {
            //获取字节长度
            int size = bytes.Length;

            //分配内存空间
            IntPtr buffer = Marshal.AllocHGlobal(size);

            //将图像字节拷贝到内存空间
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        /// <summary>
        /// Same State toggle as the sections above, applied to BriageBaseWrongCount.
        /// </summary>
        private void Image_MouseDown_CheckState_BriageBase(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                m_CheckState.BriageBaseWrongCount = (int.Parse(m_CheckState.BriageBaseWrongCount) + 1).ToString();
            }
            else
            {
                cCoutInfo.State = "1";
                m_CheckState.BriageBaseWrongCount = (int.Parse(m_CheckState.BriageBaseWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// Same State toggle, applied to BriageMemoWrongCount.
        /// </summary>
        private void Image_MouseDown_CheckState_BriageMemo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as CCoutInfo;
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                m_CheckState.BriageMemoWrongCount = (int.Parse(m_CheckState.BriageMemoWrongCount) + 1).ToString();
            }
            else
            {
                cCoutInfo.State = "1";
                m_CheckState.BriageMemoWrongCount = (int.Parse(m_CheckState.BriageMemoWrongCount) - 1).ToString();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Attaches the wheel hook to the named scroll control once the window is loaded.
            UseTheScrollViewerScrolling(scroll);
        }

        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            // The handler reads the element under the mouse but does not set Handled, so wheel
            // scrolling goes on as usual.
            fElement.PreviewMouseWheel += new MouseWheelEventHandler(delegate (object sender, MouseWheelEventArgs e)
            {
                try
                {
                    var scollViewer = (object)Mouse.DirectlyOver as UIElement;
                    string name = scollViewer != null ? scollViewer.ToString() : null;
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
        /// Any size other than exactly the working area shows the maximize template. A window
        /// larger than the working area is put back to the Normal state.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var targetScreen = System.Windows.Forms.Screen.FromRectangle(
                                 new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top),
                                                new System.Drawing.Size((int)this.Width, (int)this.Height)));
            if (this.RenderSize.Width != targetScreen.WorkingArea.Width || this.RenderSize.Height != targetScreen.WorkingArea.Height)
            {
                this.max.Template = (ControlTemplate)this.Resources["btnMax_zdh"];
            }
            if (this.ActualHeight > targetScreen.WorkingArea.Height || this.ActualWidth > targetScreen.WorkingArea.Width)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        #region 阵列序号

        /// <summary>
        /// Hovering a grid paints it opaque red.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Grid).Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        #endregion

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
           
        }

        /// <summary>
        /// Hooks wheel handling so the DataGrid's ancestors get wheel input too.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            object dataContext = dataGrid.DataContext;
            dataGrid.PreviewMouseWheel += (s, routedEventArgs) => {
                UIElement scollViewer = Mouse.DirectlyOver as UIElement;
                string name = scollViewer != null ? scollViewer.ToString() : null;
                // Wheel input over a TextBox is left alone, because an element's ToString starts
                // with its type name, so a TextBox keeps its own scrolling.
                if (!string.IsNullOrEmpty(name) && !name.Contains("TextBox"))
                {
                    // Re-raises the wheel as a bubbling MouseWheel event starting at the DataGrid,
                    // so its ancestors receive it. The original preview event is not marked
                    // handled.
                    MouseWheelEventArgs mouseWheelEventArgs = new MouseWheelEventArgs(routedEventArgs.MouseDevice, routedEventArgs.Timestamp, routedEventArgs.Delta);
                    mouseWheelEventArgs.RoutedEvent = UIElement.MouseWheelEvent;
                    mouseWheelEventArgs.Source = sender;
                    dataGrid.RaiseEvent(mouseWheelEventArgs);
                }
            };
        }

        private void DataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            object dataContext = dataGrid.DataContext;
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
        /// At the top (offset 0) the box is nudged down by 0.1 and the wheel is consumed. At the
        /// bottom, or when its scrollbar is disabled or hidden, it is nudged up by 0.1 and
        /// consumed. Otherwise the event passes on.
        /// </summary>
        private void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            TextBox t = sender as TextBox;
            if (t.VerticalOffset == 0)
            {
                t.ScrollToVerticalOffset(t.VerticalOffset + 0.1);
                e.Handled = true;
            }
            else if (GetScroll(t))
            {
                t.ScrollToVerticalOffset(t.VerticalOffset - 0.1);
                e.Handled = true;
            }
            else
                e.Handled = false;
        }

        /// <summary>
        /// Returns true when the box is scrolled away from the top and offset plus viewport equals
        /// the extent exactly, e.g. 200 + 100 == 300. It also returns true whenever the vertical
        /// scrollbar is disabled or hidden.
        /// </summary>
        private bool GetScroll<T>(T t) where T : TextBox
        {
            double scrollValue = t.VerticalOffset;
            double viewvalue = t.ViewportHeight;
            double extvalue = t.ExtentHeight;
            bool isButton = scrollValue != 0 && scrollValue + viewvalue == extvalue;

            if (t.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || t.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                isButton = true;
            }

            return isButton;
        }

    }
}
