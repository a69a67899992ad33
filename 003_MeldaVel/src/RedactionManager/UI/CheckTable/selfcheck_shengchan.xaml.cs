/*
 * Shows a custom-chrome WPF window that lays out four ShengChan record lists from a TotalData
 * object in data grids, next to a summary table of total and wrong counts per group. The private
 * constructor is reached only through GetInstance. It fills each grid, writes the counts into a
 * CheckCount object bound to allTable, and collapses the panel of any group whose list is null or
 * empty. The title-bar handlers, MaxWindow and Window_SizeChanged keep the window either filling
 * the screen's working area or at five sixths of it, and swap the maximize button's template to
 * match. Other mouse handlers toggle panels, highlight borders, split cell text into clickable
 * runs and change wrong counts when a state icon is clicked, while SaveFrameworkElementToPDF
 * renders elements to PNG streams and passes them to SelfCheckTools.
 */
using RedactionManager.UI.CheckTable;
using System;
using System.Linq;
using System.Xml.Serialization;
using MeldaVel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Documents;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using Point = System.Windows.Point;
using System.Windows.Threading;
using ReportManager;

namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// SelfCheck_ShengChan.xaml 的交互逻辑
    /// </summary>
    public partial class SelfCheck_ShengChan : System.Windows.Window
    {
        /// <summary>
        /// Holds the window most recently built by GetInstance; the static CloseWindow closes it
        /// and sets it back to null.
        /// </summary>
        private static SelfCheck_ShengChan Instance;
        TotalData m_TotalData;
        /// <summary>
        /// Summary counts shown through allTable; the constructor fills them and the state-icon
        /// handlers change their wrong counts later.
        /// </summary>
        CheckCount m_CheckState = new CheckCount();
        /// <summary>
        /// Set to true by Button_Click_2 together with DialogResult, so the caller can tell an
        /// export request from a plain close.
        /// </summary>
        public bool IsExport = false;//是否为导出操作
        /// <summary>
        /// Raised with null sender and null args when the window closes, so that the owner can
        /// refresh its command state.
        /// </summary>
        public System.Action<object, EventArgs> ChangeCommandStatus;
        private bool isSearing;


        /// <summary>
        /// Each call builds a new window and overwrites Instance; an earlier window is not closed
        /// here.
        /// </summary>
        public static SelfCheck_ShengChan GetInstance(TotalData totalData, bool isImplement = true)
        {
            Instance = new SelfCheck_ShengChan(totalData, isImplement);
            // Picks the screen holding the new window's current bounds and reads its working area,
            // which excludes the taskbar.
            var workingArea = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Instance.Left, (int)Instance.Top), new System.Drawing.Size((int)Instance.Width, (int)Instance.Height))).WorkingArea;
            // Integer arithmetic: a 1920×1040 working area gives 1600 wide and 866 high, because
            // 5200 / 6 truncates.
            Instance.Width = workingArea.Width * 5 / 6;
            Instance.Height = workingArea.Height * 5 / 6;
            return Instance;
        }

        /// <summary>
        /// A second call does nothing, because Instance is already null after the first one.
        /// </summary>
        public static void CloseWindow()
        {
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
        }
        private string showPart = "";

        /// <summary>
        /// Any exception during setup is swallowed, which leaves the window only partly filled
        /// instead of failing to open.
        /// </summary>
        private SelfCheck_ShengChan(TotalData totalData, bool isImplement = true)
        {
            try
            {
                // Lets keyboard input reach this WPF window when it is shown modeless from a
                // Windows Forms host.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);
                InitializeComponent();

                // InitializeComponent must run first, because these methods write to the named
                // grids and panel borders. m_CheckState goes by ref, so their writes land in the
                // field that allTable is bound to.
                this.GetShengChan_MainInfo(totalData, ref m_CheckState);
                this.GetShengChan_BuildingInfo(totalData, ref m_CheckState);
                this.GetShengChan_StructInfo(totalData, ref m_CheckState);
                this.GetShengChan_PointInfo(totalData, ref m_CheckState);

                // The project name and export time feed the header grid through its own BaseInfo
                // data context.
                BaseInfo baseInfo = new BaseInfo();
                baseInfo.ProjectName = totalData.sProjectName;
                baseInfo.DeclareDate = totalData.ExportBDBTime;
                this.baseinfogrid.DataContext = baseInfo;
                this.allTable.DataContext = m_CheckState;
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Binds the main-info list to its grid and records its size as the total count. For a null
        /// or empty list, the panel is collapsed and both counts are left as they were.
        /// </summary>
        private void GetShengChan_MainInfo(TotalData totalData, ref CheckCount check)
        {

            if (totalData.listShengchan_MainInfo != null && totalData.listShengchan_MainInfo.Count > 0)
            {
                grid_MainInfo.ItemsSource = totalData.listShengchan_MainInfo;
                check.MainInfoAllCount = totalData.listShengchan_MainInfo.Count.ToString();
                #region//基础信息 避免信息错误未检查
                
                // Every shown group starts with a wrong count of "0"; the icon handlers later step
                // such counts up and down from this base.
                check.MainInfoWrongCount = "0";

                #endregion
            }
            else
                MainInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same pattern as GetShengChan_MainInfo, applied to the building list and its panel.
        /// </summary>
        private void GetShengChan_BuildingInfo(TotalData totalData, ref CheckCount check)
        {

            if (totalData.listShengchan_BuildingInfo != null && totalData.listShengchan_BuildingInfo.Count > 0)
            {
                grid_BuildingInfo.ItemsSource = totalData.listShengchan_BuildingInfo;
                check.BuildingInfoAllCount = totalData.listShengchan_BuildingInfo.Count.ToString();
                #region//基础信息 避免信息错误未检查

                check.BuildingInfoWrongCount = "0";
                #endregion
            }
            else
                BuildingInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same pattern as GetShengChan_MainInfo, applied to the struct list and its panel.
        /// </summary>
        private void GetShengChan_StructInfo(TotalData totalData, ref CheckCount check)
        {

            if (totalData.listShengchan_StructInfo != null && totalData.listShengchan_StructInfo.Count > 0)
            {
                grid_StructInfo.ItemsSource = totalData.listShengchan_StructInfo;
                check.StructInfoAllCount = totalData.listShengchan_StructInfo.Count.ToString();
                #region//基础信息 避免信息错误未检查
                
                check.StructInfoWrongCount = "0";

                #endregion
            }
            else
                StructInfoPanelBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Same pattern as GetShengChan_MainInfo, applied to the point list and its panel.
        /// </summary>
        private void GetShengChan_PointInfo(TotalData totalData, ref CheckCount check)
        {

            if (totalData.listShengchan_PointInfo != null && totalData.listShengchan_PointInfo.Count > 0)
            {
                grid_PointInfo.ItemsSource = totalData.listShengchan_PointInfo;
                check.PointInfoAllCount = totalData.listShengchan_PointInfo.Count.ToString();
                #region//基础信息 避免信息错误未检查

                check.PointInfoWrongCount = "0";
                #endregion
            }
            else
                PointInfoPanelBorder.Visibility = Visibility.Collapsed;
        }


        private void ZhanFang_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }


        private void SelfCheck_Gaojia_Closed()
        {
        }


        private void SkinManager_ChangeSkin()
        {
        }
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CollapseStackPanel(sender);
            return;
        }


        /// <summary>
        /// The clicked DockPanel carries the StackPanel it controls in its Tag, and each click
        /// flips that panel between Visible and Collapsed.
        /// </summary>
        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e)
        {

            StackPanel _sp = (sender as DockPanel).Tag as StackPanel;
            _sp.Visibility = _sp.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }



        /// <summary>
        /// Walks up from the clicked DockPanel to its StackPanel and flips the visibility of each
        /// Grid that Controls.GetChildObjects returns for it.
        /// </summary>
        private void CollapseStackPanel(object sender)
        {
            DependencyObject _sp = Controls.FindParent<StackPanel>(sender as DockPanel);
            ObservableCollection<Grid> initToolBarWeChatUserSp = new ObservableCollection<Grid>();
            // The Grids are first copied into a collection and then changed in a second loop.
            Controls.GetChildObjects<Grid>(_sp, typeof(Grid)).ForEach(x => initToolBarWeChatUserSp.Add(x));
            foreach (var item in initToolBarWeChatUserSp)
            {
                item.Visibility = item.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }

        }


        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            {
                try
                {
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("位置数据有问题，无法定位。", "消息");
                }
            }
        }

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
        #region//===================窗口按钮===================
        /// <summary>
        /// Closing raises Closed, and Window_Closed invokes the same ChangeCommandStatus callback
        /// as the next line.
        /// </summary>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            this.Close();
            this.ChangeCommandStatus?.Invoke(null, null);
        }
        private void MinWindow(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        /// <summary>
        /// Toggles between filling the working area and a centered window at five sixths of it. The
        /// first branch runs only when Width and Height exactly equal the working area, which holds
        /// after the else branch has run.
        /// </summary>
        private void MaxWindow(object sender, RoutedEventArgs e)
        {

            var workingArea = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)Width, (int)Height))).WorkingArea;
            if (workingArea.Width == this.Width && workingArea.Height == this.Height)
            {
                bool b = true;
                // One twelfth on each side centers the smaller size: on a 1920-wide area, Left is
                // the area's X plus 160 and Width is 1600.
                this.Left = workingArea.Location.X + workingArea.Width / 12;
                this.Top = workingArea.Location.Y + workingArea.Height / 12;
                this.Width = workingArea.Width * 5 / 6;
                this.Height = workingArea.Height * 5 / 6;
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            }
            else
            {
                // Fills the working area directly instead of using WindowState.Maximized, so the
                // taskbar stays visible.
                this.Left = workingArea.Location.X;
                this.Top = workingArea.Location.Y;
                this.Width = workingArea.Width;
                this.Height = workingArea.Height;
                max.Template = this.Resources["btnMax"] as ControlTemplate;
            }

        }
        /// <summary>
        /// Pointer position inside Title at the last mouse down; Title_MouseMove starts a drag only
        /// once the pointer has moved away from it.
        /// </summary>
        Point Location;
        /// <summary>
        /// Dragging always shrinks the window to five sixths of the working area first, so dragging
        /// a filled window restores it. Left and Top are not changed, so DragMove continues from
        /// where the window already is.
        /// </summary>
        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            //获得窗体当前位置
            if (e.GetPosition(this.Title) != Location)
            {
                //当鼠标左键被按下时移动整个窗体
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    bool b = true;
                    // The left-button check above matters because DragMove throws unless the left
                    // mouse button is down.
                    var workingArea = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)Width, (int)Height))).WorkingArea;
                    this.Width = workingArea.Width * 5 / 6;
                    this.Height = workingArea.Height * 5 / 6;
                    max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
                    //这个动作是托拽窗体的，将移动窗体到鼠标拖动后的坐标
                    this.DragMove();
                }
            }
        }
        /// <summary>
        /// Records where the press happened for the drag check, and treats a double click as the
        /// maximize toggle. Errors from MaxWindow are swallowed here.
        /// </summary>
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Location = e.GetPosition(this.Title);
                if (e.ClickCount >= 2) // 双击
                {
                    MaxWindow(sender, e);
                }
            }
            catch (Exception)
            {

            }
        }
        #endregion
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }



        /// <summary>
        /// Resets every inline of the hovered TextBlock to gray (85, 85, 85), including the
        /// separator runs added by TextBlock_MouseEnter.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            var textblock = sender as TextBlock;
            if (textblock.Inlines != null)
            {
                foreach (var item in textblock.Inlines)
                {
                    (item as Run).Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
                }
            }
        }

        /// <summary>
        /// Rebuilds the text as one Run per item, each wired to Rn_MouseLeftButtonDown, with
        /// separator Runs between them. For "a,b,c" the result is runs a , b , c.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            var textblock = sender as TextBlock;

            if (!string.IsNullOrEmpty(textblock.Text))
            {
                // Commas win over '、', and text with neither is split on spaces.
                char splitChar = ' ';
                if (textblock.Text.Contains(','))
                {
                    splitChar = ',';
                }
                else if (textblock.Text.Contains('、'))
                {
                    splitChar = '、';
                }

                // str keeps the full text, because Inlines.Clear empties textblock.Text as well.
                List<string> strs = textblock.Text.Split(splitChar).ToList();
                var str = textblock.Text;
                textblock.Inlines.Clear();
                int startIndex = 0;
                foreach (var item in strs)
                {
                    int startIndexs;
                    // Search starts at startIndex, so repeated items such as "a,a" map to their
                    // own positions. An empty item, from ",," or a trailing separator, is found at
                    // startIndex and yields an empty Run.
                    if ((startIndexs = str.IndexOf(item, startIndex)) == -1) continue;
                    Run rn = new Run() { Text = str.Substring(startIndex, item.Length) };
                    rn.PreviewMouseLeftButtonDown += Rn_MouseLeftButtonDown;
                    startIndex = startIndexs + item.Length;
                    textblock.Inlines.Add(rn);

                    // A separator Run is added only while text remains after the item. For "a,b,c"
                    // this happens after a and b but not after c.
                    if (str.Length > startIndex)
                    {
                        Run rn1 = new Run() { Text = str.Substring(startIndex, splitChar.ToString().Length) };
                        // Steps over the one-character separator. The Tag "n" marks separator
                        // runs, which get no click handler.
                        startIndex += 1;
                        rn1.Tag = "n";
                        textblock.Inlines.Add(rn1);
                    }
                }
            }
        }

        private void Rn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            //管理命令的状态
            this.ChangeCommandStatus?.Invoke(null, null);
        }

        private void Window_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Climbs three Grid levels from the clicked Border and makes the Borders that
        /// Controls.GetChildObjects returns for that ancestor transparent. It then highlights the
        /// clicked one, so at most one stays marked.
        /// </summary>
        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject _sp = Controls.FindParent<Grid>(Controls.FindParent<Grid>(Controls.FindParent<Grid>(sender as Border)));
            ObservableCollection<Border> initToolBarWeChatUserSp = new ObservableCollection<Border>();
            Controls.GetChildObjects<Border>(_sp, typeof(Border)).ForEach(x => initToolBarWeChatUserSp.Add(x));
            foreach (var item in initToolBarWeChatUserSp)
            {
                // Alpha 0 makes the brush fully transparent whatever its RGB values are; the
                // highlight below uses light gray at half alpha.
                item.Background = new SolidColorBrush(new Color() { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as Border).Background = new SolidColorBrush(new Color() { R = 235, G = 235, B = 235, A = 128 });
            var leixin = (sender as Border).Tag;
        }


        /// <summary>
        /// Offers a PDF save dialog with a default report name.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var saveImageDlg = new Microsoft.Win32.SaveFileDialog();
            saveImageDlg.Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*";
            saveImageDlg.FileName = "建设工程设计方案审查报告";
            saveImageDlg.DefaultExt = "pdf";
            // With DefaultExt set to "pdf", a name typed without an extension gets ".pdf"
            // appended; RestoreDirectory puts the process's current directory back afterwards.
            saveImageDlg.AddExtension = true;
            saveImageDlg.RestoreDirectory = true;
            saveImageDlg.ShowDialog();
        }

        /// <summary>
        /// Setting DialogResult closes the window and works only when it was opened with
        /// ShowDialog; a window shown modeless throws instead.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            IsExport = true;
        }
        /// <summary>
        /// Renders each element to an in-memory PNG at screen DPI and turns the images into a PDF
        /// only for the "SelfCheck_Gaojia" flag. Other flags still return true after rendering, and
        /// any exception shows "导出失败！" and returns false.
        /// </summary>
        public bool SaveFrameworkElementToPDF(List<FrameworkElement> uis, string output_file, string flag)
        {
            try
            {
                //这两个参数为了解决读取各分辨率下的窗体时产生位置偏移的问题
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    // DPI of the desktop device context (handle zero), used to scale WPF's 96-DPI
                    // device-independent units into pixels.
                    float dpiX = g.DpiX;
                    float dpiY = g.DpiY;
                    List<MemoryStream> mss = new List<MemoryStream>();
                    foreach (var it in uis)
                    {
                        // Elements with no layout size, such as collapsed or not yet measured
                        // ones, are skipped, since a zero-pixel bitmap cannot be made.
                        if (it.ActualWidth > 0 && it.ActualHeight > 0)
                        {
                            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                            MemoryStream memoryStream = new MemoryStream();
                            // Pixel size is the logical size times DPI / 96: an 800×600 element at
                            // 144 DPI becomes 1200×900 pixels.
                            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((
                                int)((dpiX / 96.0) * it.ActualWidth),
                                (int)((dpiY / 96.0) * it.ActualHeight),
                                dpiX,
                                dpiY,
                                PixelFormats.Pbgra32);
                            renderTargetBitmap.Render(it);
                            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                            pngBitmapEncoder.Save(memoryStream);
                            mss.Add(memoryStream);
                        }
                    }



                    // Only this exact flag value leads to PDF output; the PNG streams are simply
                    // dropped otherwise.
                    if (flag == "SelfCheck_Gaojia")
                    {
                        Image2PDFEx(mss, output_file);
                    }
                }
                // Forces a collection after the large render bitmaps are no longer referenced.
                GC.Collect();

                return true;
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
                return false;
            }
        }
        /// <summary>
        /// Hands the PNG streams and target path to SelfCheckTools.Image2PDFEx, which does the
        /// actual PDF writing.
        /// </summary>
        public void Image2PDFEx(List<MemoryStream> mss, string output_file)
        {
            SelfCheckTools.Image2PDFEx(mss, output_file);
        }
        /// <summary>
        /// Copies the array into a fresh unmanaged block. The caller owns the returned pointer and
        /// must release it with Marshal.FreeHGlobal.
        /// </summary>
        public IntPtr BytesToIntptr(byte[] bytes)
        {
            int size = bytes.Length;
            // Allocates exactly bytes.Length bytes, so an empty array gives a zero-size block.
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        /// <summary>
        /// The icon's Tag is its CCoutInfo. Clicking flips State between "1" and "0" and moves
        /// StationMainInfoWrongCount in step: "1" to "0" adds one, so "2" becomes "3", and back
        /// subtracts one.
        /// </summary>
        private void Image_MouseDown_CheckState_StationMainInfo(object sender, MouseButtonEventArgs e)
        {
            var cCoutInfo = (sender as Image).Tag as CCoutInfo;
            // The count must hold a whole number, because int.Parse throws on null or non-numeric
            // text; any State other than "1" takes the else branch and becomes "1".
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                this.m_CheckState.StationMainInfoWrongCount = (int.Parse(this.m_CheckState.StationMainInfoWrongCount) + 1).ToString();

            }
            else
            {
                cCoutInfo.State = "1";
                this.m_CheckState.StationMainInfoWrongCount = (int.Parse(this.m_CheckState.StationMainInfoWrongCount) - 1).ToString();

            }
        }

        /// <summary>
        /// Same toggle as the StationMainInfo handler, but it steps StationMainPointInfoWrongCount.
        /// </summary>
        private void Image_MouseDown_CheckState_StationMainPointInfo(object sender, MouseButtonEventArgs e)
        {
            var cCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                this.m_CheckState.StationMainPointInfoWrongCount = (int.Parse(this.m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();

            }
            else
            {
                cCoutInfo.State = "1";
                this.m_CheckState.StationMainPointInfoWrongCount = (int.Parse(this.m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();

            }
        }

        /// <summary>
        /// Same toggle as the StationMainInfo handler, but it steps listRailCar_MainInfoWrongCount.
        /// </summary>
        private void Image_MouseDown_CheckState_listRailCar_MainInfo(object sender, MouseButtonEventArgs e)
        {
            var cCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (cCoutInfo.State == "1")
            {
                cCoutInfo.State = "0";
                this.m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(this.m_CheckState.listRailCar_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                cCoutInfo.State = "1";
                this.m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(this.m_CheckState.listRailCar_MainInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// Attaches the wheel hook to the main ScrollViewer only after loading, when the named
        /// element is ready.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UseTheScrollViewerScrolling(this.scroll);
        }

        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += new MouseWheelEventHandler((s, t) =>
            {
                try
                {
                    var userControl = Mouse.DirectlyOver as UIElement;
                    var hoverControl = userControl?.ToString();
                }
                catch (Exception)
                {
                }
            });
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the maximize button's template and the window state in line with the screen's
        /// working area after every resize.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var workingArea = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)Width, (int)Height))).WorkingArea;
            // Any size other than exactly the working area shows the restore-style template
            // "btnMax_zdh".
            if (RenderSize.Width != workingArea.Width || RenderSize.Height != workingArea.Height)
            {
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            }

            // A window grown past the working area is set back to Normal state, since the custom
            // chrome sizes it by Left, Top, Width and Height.
            if (ActualHeight > workingArea.Height || ActualWidth > workingArea.Width)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Paints the hovered Grid opaque red.
        /// </summary>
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
        /// Passes wheel input on from the DataGrid unless the pointer is over a TextBox, so
        /// scrolling inside a cell's text box stays local.
        /// </summary>
        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = (sender as DataGrid);
            var dataGrids = dataGrid.DataContext;
            dataGrid.PreviewMouseWheel += new MouseWheelEventHandler((s, t) =>
            {
                var userControl = Mouse.DirectlyOver as UIElement;
                var hoverControl = userControl?.ToString();
                // Detection goes by the hovered element's ToString text, so any element whose
                // description contains "TextBox" is left alone.
                if (!string.IsNullOrEmpty(hoverControl) && !hoverControl.Contains("TextBox"))
                {
                    // The copy is raised as the bubbling MouseWheelEvent with the same delta, so
                    // ancestors such as the outer scroll viewer receive it.
                    MouseWheelEventArgs args = new MouseWheelEventArgs(t.MouseDevice, t.Timestamp, t.Delta);
                    args.RoutedEvent = MouseWheelEvent;
                    args.Source = sender;
                    dataGrid.RaiseEvent(args);
                }
            });
        }

        private void DataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = (sender as DataGrid);
            var dataGrids = dataGrid.DataContext;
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
        /// Handles wheel input at the TextBox's edges. At offset 0 it nudges down by 0.1 and marks
        /// the event handled. When GetScroll reports the bottom, or a disabled or hidden scrollbar,
        /// it nudges up by 0.1 and marks it handled; otherwise the event goes on unhandled.
        /// </summary>
        private void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var textBox = sender as TextBox;
            // A box that cannot scroll also stays at offset 0, so it takes this branch before
            // GetScroll is reached.
            if (textBox.VerticalOffset == 0)
            {
                textBox.ScrollToVerticalOffset(textBox.VerticalOffset + 0.1);
                e.Handled = true;
            }
            else if (GetScroll(textBox))
            {
                // Moving 0.1 back from the bottom means the next wheel tick no longer counts as
                // the exact bottom.
                textBox.ScrollToVerticalOffset(textBox.VerticalOffset - 0.1);
                e.Handled = true;
            }
            else e.Handled = false;
        }

        #region//判断当前控件是否有滚动条 没有滚动条返回true
        /// <summary>
        /// Returns true when the box is scrolled to its exact bottom, or when its vertical
        /// scrollbar is Disabled or Hidden.
        /// </summary>
        private bool GetScroll<T>(T t) where T : TextBox
        {
            var VOffset = t.VerticalOffset;
            var VHeight = t.ViewportHeight;
            var eHeight = t.ExtentHeight;
            // Needs a non-zero offset, so a box that fits its content (offset 0) counts as not at
            // the bottom. The equality is exact, so fractional offsets just short of the end give
            // false.
            var isScroll = VOffset != 0 && VOffset + VHeight == eHeight;
            // Disabled or Hidden scrollbars force true whatever the offsets are.
            if (t.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || t.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                isScroll = true;
            }
            return isScroll;
        }
        #endregion
    }

}
