/*
 * Shows a project's station data as up to five sectioned tables in a WPF window and lets the user
 * mark rows and export views. The constructor reads each list from a TotalData, binds it to its
 * DataGrid and writes its row count into a shared CheckCount, collapsing any section whose list is
 * missing or empty. That CheckCount, held in m_CheckState, is the data context of the summary
 * table, and the check-state image handlers later adjust its wrong-count strings as rows are
 * flipped. A custom title bar drives maximize, restore and drag against the working area of the
 * current screen. Other handlers toggle panels, split cell text into runs, pass mouse-wheel
 * scrolling between nested scrollers, and render elements to PNG streams that SelfCheckTools turns
 * into a PDF.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

using MeldaVel;

using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Brush = System.Windows.Media.Brush;
using MessageBox = System.Windows.Forms.MessageBox;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;

namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// SelfCheck_ChangDuan.xaml 的交互逻辑
    /// </summary>
    public partial class SelfCheck_ChangDuan : Window
    {
        /// <summary>
        /// The most recent window built by GetInstance, kept so the static CloseWindow can reach
        /// it.
        /// </summary>
        private static SelfCheck_ChangDuan Instance = null;
        private TotalData m_TotalData;
        /// <summary>
        /// Callback run with two null arguments when the window closes, so the caller can refresh
        /// the state of its command.
        /// </summary>
        public Action<object, EventArgs> ChangeCommandStatus;
        private CheckCount m_CheckState = new CheckCount();//检查信息
        private bool isSearing;
        private string showPart = "";
        /// <summary>
        /// Builds a new window on every call and replaces any earlier Instance. The size is 5/6 of
        /// the working area of the screen under the window's current bounds; on a 1920x1080 working
        /// area that is 1600x900.
        /// </summary>
        public static SelfCheck_ChangDuan GetInstance(TotalData totalData, bool isImplement = true)
        {
            Instance = new SelfCheck_ChangDuan(totalData, isImplement);
            var screen = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new
          System.Drawing.Point((int)Instance.Left, (int)Instance.Top), new Size((int)Instance.Width, (int)Instance.Height)));
            Instance.Width = screen.WorkingArea.Width * 5 / 6;
            Instance.Height = screen.WorkingArea.Height * 5 / 6;
            return Instance;
        }
        public static void CloseWindow()
        {
            // The reference is cleared after closing, so a second call does nothing until
            // GetInstance builds another window.
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
        }
        private SelfCheck_ChangDuan(TotalData totalData, bool isImplement = true)
        {
            try
            {
                // Lets a modeless WPF window receive keyboard input when it is shown from a
                // Windows Forms message loop; this must run before the window is shown.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);
                this.InitializeComponent();
                // Each loader either binds its grid and fills its two counts, or collapses its
                // panel. They are independent, so their order does not matter.
                GetChangDuan_MainInfo(totalData, ref m_CheckState);
                GetChangDuan_BuildingInfo(totalData, ref m_CheckState);
                GetChangDuan_StructInfo(totalData, ref m_CheckState);
                GetChangDuan_PointInfo(totalData, ref m_CheckState);
                GetChangDuan_DesignInfo(totalData, ref m_CheckState);
                BaseInfo baseInfo = new BaseInfo();
                baseInfo.ProjectName = totalData.sProjectName;
                baseInfo.DeclareDate = totalData.ExportBDBTime;
                this.baseinfogrid.DataContext = baseInfo;
                // The data contexts are set after all the loaders have run, so the bindings first
                // read the final counts.
                allTable.DataContext = m_CheckState;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A null or empty list leaves both counts unset and hides the whole section. Otherwise the
        /// count is the row count as a string: 3 rows give MainInfoAllCount "3" and
        /// MainInfoWrongCount "0". The four loaders that follow use the same pattern for their own
        /// lists, grids and panels.
        /// </summary>
        private void GetChangDuan_MainInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listChangzhan_MainInfo != null && totalData.listChangzhan_MainInfo.Count > 0)
            {
                grid_MainInfo.ItemsSource = totalData.listChangzhan_MainInfo;
                check.MainInfoAllCount = totalData.listChangzhan_MainInfo.Count.ToString();
                check.MainInfoWrongCount = "0";
            }
            else
            {
                MainInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void GetChangDuan_BuildingInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listChangzhan_BuildingInfo != null && totalData.listChangzhan_BuildingInfo.Count > 0)
            {
                grid_BuildingInfo.ItemsSource = totalData.listChangzhan_BuildingInfo;
                check.BuildingInfoAllCount = totalData.listChangzhan_BuildingInfo.Count.ToString();
                check.BuildingInfoWrongCount = "0";
            }
            else
            {
                BuildingInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void GetChangDuan_StructInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listChangzhan_StructInfo != null && totalData.listChangzhan_StructInfo.Count > 0)
            {
                grid_StructInfo.ItemsSource = totalData.listChangzhan_StructInfo;
                check.StructInfoAllCount = totalData.listChangzhan_StructInfo.Count.ToString();
                check.StructInfoWrongCount = "0";
            }
            else
            {
                StructInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void GetChangDuan_PointInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listChangzhan_PointInfo != null && totalData.listChangzhan_PointInfo.Count > 0)
            {
                grid_PointInfo.ItemsSource = totalData.listChangzhan_PointInfo;
                check.PointInfoAllCount = totalData.listChangzhan_PointInfo.Count.ToString();
                check.PointInfoWrongCount = "0";
            }
            else
            {
                PointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        private void GetChangDuan_DesignInfo(TotalData totalData, ref CheckCount check)
        {
            if (totalData.listChangzhan_DesignInfo != null && totalData.listChangzhan_DesignInfo.Count > 0)
            {
                grid_DesignInfo.ItemsSource = totalData.listChangzhan_DesignInfo;
                check.DesignInfoAllCount = totalData.listChangzhan_DesignInfo.Count.ToString();
                check.DesignInfoWrongCount = "0";
            }
            else
            {
                DesignInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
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
            // Toggles every Grid found inside the StackPanel that holds the clicked DockPanel.
            CollapseStackPanel(sender);

        }
        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e)
        {
            // The clicked DockPanel's Tag must hold the StackPanel it controls; a missing Tag or a
            // different sender type makes the casts yield null.
            DockPanel dockPanel = sender as DockPanel;
            StackPanel stackPanel = dockPanel.Tag as StackPanel;
            if (stackPanel.Visibility == Visibility.Visible)
            {
                stackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                stackPanel.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 控制显示隐藏
        /// </summary>
        /// <param name="sender"></param>
        private void CollapseStackPanel(object sender)
        {
            // Climbs from the clicked DockPanel to its nearest StackPanel ancestor and then
            // collects the Grids that Controls.GetChildObjects returns beneath it.
            DependencyObject par = Controls.FindParent<StackPanel>(sender as DockPanel);
            ObservableCollection<Grid> initToolBarWeChatUserSp = new ObservableCollection<Grid>();
            Controls.GetChildObjects<Grid>(par, typeof(Grid)).ForEach((x) => { initToolBarWeChatUserSp.Add(x); });
            // Each Grid is flipped on its own, so Grids that start in mixed states stay mixed,
            // each one swapped.
            foreach (var item in initToolBarWeChatUserSp)
            {
                if (item.Visibility == Visibility.Visible)
                {
                    item.Visibility = Visibility.Collapsed;
                }
                else
                {
                    item.Visibility = Visibility.Visible;
                }
            }
        }
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch (System.Exception)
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
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }
       
        private void CloseWindow(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
            if (ChangeCommandStatus == null)
                return;
            ChangeCommandStatus(null, null);
        }
        private void MinWindow(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        #region 窗口标题部分事件
        /// <summary>
        /// Switches between two layouts. If the window already fills the working area exactly, it
        /// returns to a centred 5/6 layout; otherwise it fills the working area. The button
        /// template changes to match.
        /// </summary>
        private void MaxWindow(object sender, RoutedEventArgs e)
        {
        var screen = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new
              System.Drawing.Point((int)Left, (int)Top), new Size((int)Width, (int)Height)));
            if (screen.WorkingArea.Width == Width && screen.WorkingArea.Height == Height)
            {
                // Offsetting by 1/12 of the working area on each side centres the 5/6 window. On a
                // 1920x1080 area at the origin this gives Left 160, Top 90, Width 1600, Height
                // 900.
                Left = screen.WorkingArea.Location.X + screen.WorkingArea.Width / 12;
                Top = screen.WorkingArea.Location.Y + screen.WorkingArea.Height / 12;
                Width = screen.WorkingArea.Width * 5 / 6;
                Height = screen.WorkingArea.Height * 5 / 6;
                max.Template = Resources["btnMax_zdh"] as ControlTemplate;
            }
            else
            {
                // Fills the working area rather than setting WindowState to Maximized, so the
                // window stays clear of the taskbar and keeps its custom title bar.
                Left = screen.WorkingArea.Location.X;
                Top = screen.WorkingArea.Location.Y;
                Width = screen.WorkingArea.Width;
                Height = screen.WorkingArea.Height;
                max.Template = Resources["btnMax"] as ControlTemplate;
            }
        }
        /// <summary>
        /// Mouse-down point relative to Title, recorded by Title_MouseDown and compared in
        /// Title_MouseMove to tell a drag from a plain click.
        /// </summary>
        private Point Location;
        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only once the pointer has moved away from the recorded press point
            // while the left button is still down.
            if (e.GetPosition(Title) != Location && e.LeftButton == MouseButtonState.Pressed) //判断是否在移动控件
            {
                var screen = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new
              System.Drawing.Point((int)Left, (int)Top), new Size((int)Width, (int)Height)));
                // Dragging always brings the window back to the 5/6 size first, so a filled window
                // is restored before it moves.
                Width = screen.WorkingArea.Width * 5 / 6;
                Height = screen.WorkingArea.Height * 5 / 6;
                max.Template = Resources["btnMax_zdh"] as ControlTemplate;
                // DragMove requires the left button to be pressed, which the condition above
                // ensures.
                DragMove();
            }
        }
      
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The press point is recorded before the double-click check, so a later move is
                // measured from this press.
                Location = e.GetPosition(Title);
                if (e.ClickCount >= 2)//有2次单击事件执行该方法  
                {
                    // A second click within the system double-click time toggles between filled
                    // and restored, like a standard title bar.
                    MaxWindow(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        private void ScrollViewer_PreviewMouseWheel(object sender,
               MouseWheelEventArgs e)
        {
        }
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Expects every inline to be a Run, as TextBlock_MouseEnter builds them. Each run is reset
        /// to the gray 85,85,85 foreground.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock tmpText = sender as TextBlock;
            if (tmpText.Inlines != null)
            {
                foreach (var item in tmpText.Inlines)
                {
                    (item as Run).Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));

                }
            }
           
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock tmpText = sender as TextBlock;

            // Rebuilds the text as separate runs, one per item, so each item can take its own
            // click handler.
            if (!string.IsNullOrEmpty(tmpText.Text))
            {
                // Picks the separator in this order: a comma if present, otherwise the enumeration
                // comma 、, otherwise a space.
                char spliStr = ' ';
                if (tmpText.Text.Contains(","))
                {
                    spliStr = ',';
                }
                else if (tmpText.Text.Contains("、"))
                {
                    spliStr = '、';
                }
                List<string> itemSplit = tmpText.Text.Split(spliStr).ToList();
                string copyText = tmpText.Text;
                tmpText.Inlines.Clear();
                int index = 0;
                foreach (string item in itemSplit)
                {
                    int currentIndex = 0;
                    // Searching from index keeps repeated items in order. For "A,B": "A" is found
                    // at 0 and becomes a run, then "," becomes a separator run and index moves to
                    // 2; "B" is found at 2 and becomes a run, and index 3 equals the length, so no
                    // separator run follows it.
                    if ((currentIndex = copyText.IndexOf(item, index)) != -1)
                    {
                        Run run = new Run() { Text = copyText.Substring(index, item.Length) };
                        run.PreviewMouseLeftButtonDown += Rn_MouseLeftButtonDown;
                        index = currentIndex + item.Length;
                        tmpText.Inlines.Add(run);
                        if (copyText.Length > index)
                        {
                            // The separator is a single char, so index advances by exactly 1. The
                            // Tag "n" marks this run as a separator rather than an item.
                            Run run1 = new Run() { Text = copyText.Substring(index, spliStr.ToString().Length) };
                            index = index + 1;
                            run1.Tag = "n";
                            tmpText.Inlines.Add(run1);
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
            if (ChangeCommandStatus == null)
                return;
            ChangeCommandStatus(null, null);
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        #region  工程概况点击事件
        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Climbs three Grid ancestors from the clicked Border to reach the container that
            // holds all the selectable Borders.
            DependencyObject par = Controls.FindParent<Grid>(Controls.FindParent<Grid>(Controls.FindParent<Grid>(sender as Border)));  //sender 的父容器直到找到该类型的父
            ObservableCollection<Border> initToolBarWeChatUserSp = new ObservableCollection<Border>();
            Controls.GetChildObjects<Border>(par, typeof(Border)).ForEach((x) => { initToolBarWeChatUserSp.Add(x); });
            foreach (var item in initToolBarWeChatUserSp)
            {
                // Every Border is first cleared to fully transparent (alpha 0), and then the
                // clicked one is highlighted. This order is needed because the clicked Border is
                // among those being cleared.
                item.Background = new System.Windows.Media.SolidColorBrush(new Color() { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as Border).Background = new System.Windows.Media.SolidColorBrush(new Color() { R = 235, G = 235, B = 235, A = 128 });
            var tmpTag = (sender as Border).Tag;
        }


        #endregion
        #region 导出pdf
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // AddExtension appends .pdf when the typed name has none, and RestoreDirectory
            // restores the process's current directory after the dialog closes.
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*",
                FileName = "建设工程设计方案审查报告",
                DefaultExt = ("pdf"),
                AddExtension = true,
                RestoreDirectory = true
            };
            saveFileDialog.ShowDialog();

        }
        public bool IsExport = false;
        /// <summary>
        /// Setting DialogResult closes a window shown through ShowDialog and throws
        /// InvalidOperationException if the window was shown modelessly. IsExport tells the caller
        /// that export was chosen.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            IsExport = true;
        }
        /// <summary>
        /// Renders each element to a PNG in memory, then passes the streams to the PDF writer.
        /// Elements with zero width or height, such as ones not yet laid out, are skipped. Any
        /// exception shows a message and returns false.
        /// </summary>
        public bool SaveFrameworkElementToPDF(List<FrameworkElement> uis, string output_file, string flag)
        {
            try
            {
                // A Graphics object for the null window handle reports the desktop DPI, which is
                // used for the bitmap size.
                using (var g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                {
                    float dpix = g.DpiX;
                    float dpiy = g.DpiY;
                    List<System.IO.MemoryStream> list = new List<System.IO.MemoryStream>();
                    foreach (var item in uis)
                    {
                        if (item.ActualWidth > 0 && item.ActualHeight > 0)
                        {
                            var renderBitmap =
                             new PngBitmapEncoder();
                            System.IO.MemoryStream EncodingStream = new System.IO.MemoryStream();
                            // Pixel size is the device-independent size scaled by DPI/96. At 144
                            // DPI, a 500x300 element renders to 750x450 pixels.
                            var render = new RenderTargetBitmap((int)(dpix / 96.0 * item.ActualWidth),
                                        (int)(dpiy / 96.0 * item.ActualHeight),
                                        dpix,
                                        dpiy,
                                        PixelFormats.Pbgra32);
                            render.Render(item);
                            renderBitmap.Frames.Add(
                                BitmapFrame.Create(render));
                            renderBitmap.Save(EncodingStream);
                            list.Add(EncodingStream);
                        }
                    }
                    // The PDF is written only when flag equals "SelfCheck_Gaojia". With any other
                    // flag the images are rendered and true is still returned.
                    if (flag == "SelfCheck_Gaojia")
                    {
                        Image2PDFEx(list, output_file);
                    }
                }
                System.GC.Collect();
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show("导出失败！", "消息");
                return false;
            }
        }
        public void Image2PDFEx(List<System.IO.MemoryStream> mss, string output_file)
        {
            SelfCheckTools.Image2PDFEx(mss, output_file);
        }
        /// <summary>
        /// The returned buffer is unmanaged memory from AllocHGlobal; the caller owns it and must
        /// release it with Marshal.FreeHGlobal.
        /// </summary>
        public IntPtr BytesToIntptr(byte[] bytes)
        {
            int size = bytes.Length;
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }
        private void Image_MouseDown_CheckState_StationMainInfo(object sender, MouseButtonEventArgs e)
        {
            // The clicked Image's Tag must be a CCoutInfo. State "1" flips to "0" and raises the
            // wrong count; anything else flips to "1" and lowers it. A count of "2" becomes "3" on
            // the first kind of click.
            CCoutInfo coutInfo = (sender as Image).Tag as CCoutInfo;
            if (coutInfo.State == "1")
            {
                coutInfo.State = "0";
                // The count is kept as a string, so it is parsed and rewritten. A value that is
                // not an integer makes int.Parse throw.
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) + 1).ToString();
            }
            else
            {
                coutInfo.State = "1";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) - 1).ToString();
            }
        }

        private void Image_MouseDown_CheckState_StationMainPointInfo(object sender, MouseButtonEventArgs e)
        {
            // Same toggle as the handler above, applied to StationMainPointInfoWrongCount.
            CCoutInfo coutInfo = (sender as Image).Tag as CCoutInfo;
            if (coutInfo.State == "1")
            {

                coutInfo.State = "0";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                coutInfo.State = "1";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();
            }
        }

        private void Image_MouseDown_CheckState_listRailCar_MainInfo(object sender, MouseButtonEventArgs e)
        {
            // Same toggle as the handler above, applied to listRailCar_MainInfoWrongCount.
            CCoutInfo coutInfo = (sender as Image).Tag as CCoutInfo;
            if (coutInfo.State == "1")
            {

                coutInfo.State = "0";
                m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(m_CheckState.listRailCar_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                coutInfo.State = "1";
                m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(m_CheckState.listRailCar_MainInfoWrongCount) - 1).ToString();
            }
        }
        #endregion


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            UseTheScrollViewerScrolling(scroll);
        }
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                try
                {
                    var tmpVisual = Mouse.DirectlyOver as UIElement;
                    string name = tmpVisual?.ToString();
                }
                catch (Exception)
                {
                }
            };
        }
        #region 控制显示隐藏
        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label label = sender as Label;
            if (label.Tag == null) return;
        }
        #endregion
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var screen = System.Windows.Forms.Screen.FromRectangle(new Rectangle(new
    System.Drawing.Point((int)Left, (int)Top), new Size((int)Width, (int)Height)));
            // Shows the maximize template whenever the rendered size differs from the working
            // area, which matches the restored state that MaxWindow sets.
            if (RenderSize.Width != screen.WorkingArea.Width || RenderSize.Height != screen.WorkingArea.Height)
            {
                max.Template = Resources["btnMax_zdh"] as ControlTemplate;
            }

            // A window larger than the working area is put back to the Normal state.
            if (ActualHeight > screen.WorkingArea.Height || ActualWidth > screen.WorkingArea.Width)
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

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Re-raises wheel input as a bubbling MouseWheel event that starts at the DataGrid, so
            // the DataGrid's ancestors also receive the scroll.
            DataGrid dataGrid = sender as DataGrid;
            var tmpGridText = dataGrid.DataContext;
            dataGrid.PreviewMouseWheel += delegate (object s, MouseWheelEventArgs routedEventArgs)
            {
                var tmpVisual = Mouse.DirectlyOver as UIElement;
                string name = tmpVisual?.ToString();
                // Skipped when the element under the mouse reports a type name containing
                // "TextBox", so text boxes keep their own wheel scrolling.
                if (!string.IsNullOrEmpty(name) && !name.Contains("TextBox"))
                {
                    MouseWheelEventArgs eventArg = new MouseWheelEventArgs(routedEventArgs.MouseDevice,
                                 routedEventArgs.Timestamp, routedEventArgs.Delta);
                    eventArg.RoutedEvent = UIElement.MouseWheelEvent;
                    // The source is the DataGrid that raised Loaded, which receivers will see as
                    // the origin of the forwarded event.
                    eventArg.Source = sender;
                    dataGrid.RaiseEvent(eventArg);
                }
            };
        }

        private void DataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            var tmsss = dataGrid.DataContext;
        }
        

        private void UniformGrid_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #region textBox 宽度
        private void TextBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        #endregion

        #region 线路信息对标检查
        private void grid_jczb_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }
        private void grid_jtgh_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }
        #endregion

        #region 文本扩充
       /// <summary>
       /// At the very top, the box is nudged down by 0.1 and the wheel is consumed. When GetScroll
       /// is true, it is nudged up by 0.1 and consumed. Otherwise the event continues to outer
       /// handlers.
       /// </summary>
       void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var tmpTextBox = sender as TextBox;
            if (tmpTextBox.VerticalOffset == 0)
            {
                tmpTextBox.ScrollToVerticalOffset(tmpTextBox.VerticalOffset + 0.1);
                e.Handled = true;
            }
            else if (GetScroll(tmpTextBox))
            {
                tmpTextBox.ScrollToVerticalOffset(tmpTextBox.VerticalOffset - 0.1);
                e.Handled = true;
            }
            else e.Handled = false;

        }
        /// <summary>
        /// Returns true when the box is scrolled to the bottom. For example, offset 50, viewport
        /// 100 and extent 150 give 50+100=150, so the result is true. It also returns true whenever
        /// the vertical scrollbar is Auto or Hidden, whatever the offset.
        /// </summary>
        bool GetScroll<T>(T t) where T : TextBox
        {
            var offset = t.VerticalOffset;
            var viewport = t.ViewportHeight;
            var extent = t.ExtentHeight;
            // The offset is required to be nonzero, so a box that is already at the top is not
            // also treated as being at the bottom.
            var result = offset != 0 && offset + viewport == extent;
            if (t.VerticalScrollBarVisibility == ScrollBarVisibility.Auto || t.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                result = true;
            }
            return result;
        }
        #endregion
    }


}
