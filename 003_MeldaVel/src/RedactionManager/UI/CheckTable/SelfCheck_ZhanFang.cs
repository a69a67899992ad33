/*
 * Shows a window of self-check tables for station data taken from a TotalData. The constructor
 * binds four lists from that data to four DataGrids, stores each list's size in a CheckCount bound
 * to allTable, and collapses the panel of any list that is null or empty. GetInstance creates the
 * window, keeps it in a static field and sizes it to five sixths of its screen's working area;
 * CloseWindow closes that window and clears the field. A custom title bar handles dragging and the
 * maximize toggle, and clicking a state image flips one item's state and moves a wrong-count in
 * the shared CheckCount up or down. Export turns a list of elements into PNG streams and passes
 * them to SelfCheckTools.Image2PDFEx.
 */
namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// SelfCheck_ZhanFang.xaml 的交互逻辑
    /// </summary>
    public partial class SelfCheck_ZhanFang : System.Windows.Window
    {
        /// <summary>
        /// The window made by the latest GetInstance call, which CloseWindow closes and clears; a
        /// new GetInstance call replaces the reference without closing the window it held before.
        /// </summary>
        private static RedactionManager.UI.CheckTable.SelfCheck_ZhanFang Instance;
        private MeldaVel.TotalData m_TotalData;
        /// <summary>
        /// Called with (null, null) from CloseWindow(object, RoutedEventArgs) and Window_Closed;
        /// both check it for null first, so the window works with no subscriber.
        /// </summary>
        public System.Action<object, System.EventArgs> ChangeCommandStatus;
        /// <summary>
        /// Mouse position relative to Title at the last mouse-down, so Title_MouseMove can tell a
        /// real drag from a press that has not moved.
        /// </summary>
        private System.Windows.Point Location;
        private bool isSearing;
        /// <summary>
        /// Builds a new window and sizes it from the working area of the screen picked for its
        /// current rectangle; the window is returned unshown, so the caller chooses Show or
        /// ShowDialog.
        /// </summary>
        public static RedactionManager.UI.CheckTable.SelfCheck_ZhanFang GetInstance(MeldaVel.TotalData totalData, bool isImplement = true)
        {
            RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance = new RedactionManager.UI.CheckTable.SelfCheck_ZhanFang(totalData, isImplement);
            // Screen.FromRectangle returns the screen that holds the largest part of the
            // rectangle; the double bounds are truncated to int first.
            System.Windows.Forms.Screen vs = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)(RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance.Left), (int)(RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance.Top)), new System.Drawing.Size((int)(RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance.Width), (int)(RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance.Height))));
            // The product comes before the division so the integer result loses as little as it
            // can: a 1920-wide working area gives 1920 * 5 / 6 = 1600, and a height of 1040 gives
            // 5200 / 6 = 866.
            RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance.Width = ((double)(vs.WorkingArea.Width * 5 / 6));
            RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance.Height = ((double)(vs.WorkingArea.Height * 5 / 6));
            return RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance;
        }
        /// <summary>
        /// Does nothing when no window is held; otherwise the window is closed and the field set to
        /// null, so a later call also does nothing.
        /// </summary>
        public static void CloseWindow()
        {
            if ((RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance != null))
            {
                RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance.Close();
                RedactionManager.UI.CheckTable.SelfCheck_ZhanFang.Instance = null;
            }
        }
        /// <summary>
        /// The DataContext of allTable: the Get* methods write total and wrong counts into it, and
        /// the state-image handlers add to or subtract from its Station and listRailCar wrong
        /// counts, kept as numeric strings read back with int.Parse.
        /// </summary>
        private MeldaVel.CheckCount m_CheckState = new MeldaVel.CheckCount();
        private string showPart = "";
        /// <summary>
        /// Set to true together with DialogResult by Button_Click_2, so the code that called
        /// ShowDialog can tell the export button from other ways of closing.
        /// </summary>
        public bool IsExport = false;
        /// <summary>
        /// Private, so GetInstance is the only way to create the window; the work runs in order:
        /// keyboard interop, XAML load, the four table fills, then the bindings.
        /// </summary>
        private SelfCheck_ZhanFang(MeldaVel.TotalData totalData, bool isImplement = true)
        {
            try
            {
                // Lets keyboard input reach this WPF window when it is shown modeless from a
                // Windows Forms host; it has to be called before the window is shown.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);
                // Must run before the Get* calls, because they use the named grids and panel
                // borders that the XAML creates.
                InitializeComponent();
                GetZhanFang_MainInfo(totalData, ref m_CheckState);
                GetZhanFang_BuildingInfo(totalData, ref m_CheckState);
                GetZhanFang_PointInfo(totalData, ref m_CheckState);
                GetZhanFang_DesignInfo(totalData, ref m_CheckState);
                // Project name and export time are copied into their own object so the header grid
                // binds to them and not to the whole TotalData.
                MeldaVel.BaseInfo baseInfo = new MeldaVel.BaseInfo();
                baseInfo.ProjectName = totalData.sProjectName;
                baseInfo.DeclareDate = totalData.ExportBDBTime;
                baseinfogrid.DataContext = baseInfo;
                // Bound after the four fills, so the counts they wrote are in place when the table
                // first reads them.
                allTable.DataContext = m_CheckState;
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// 获取站房的基本信息
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetZhanFang_MainInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check)
        {
            // A null or empty list collapses the whole panel and leaves the CheckCount fields for
            // it as they were; a list of 12 rows gives a total of "12" and a wrong count of "0".
            if (totalData.listZhanfang_MainInfo != null && totalData.listZhanfang_MainInfo.Count > 0)
            {
                // The grid is bound to the TotalData list itself, so rows it shows are the same
                // objects that the data holds.
                grid_MainInfo.ItemsSource = totalData.listZhanfang_MainInfo;
                check.MainInfoAllCount = totalData.listZhanfang_MainInfo.Count.ToString();
                check.MainInfoWrongCount = "0";
            }
            else
                MainInfoPanelBorder.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// 获取建筑元素的统计信息
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetZhanFang_BuildingInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check)
        {
            // Works the same way as GetZhanFang_MainInfo for the building list: a non-empty list
            // fills grid_BuildingInfo and its counts, and an empty or null one collapses
            // BuildingInfoPanelBorder.
            if (totalData.listZhanfang_BuildingInfo != null && totalData.listZhanfang_BuildingInfo.Count > 0)
            {
                grid_BuildingInfo.ItemsSource = totalData.listZhanfang_BuildingInfo;
                check.BuildingInfoAllCount = totalData.listZhanfang_BuildingInfo.Count.ToString();
                check.BuildingInfoWrongCount = "0";
            }
            else
                BuildingInfoPanelBorder.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// 获取坐标统计信息
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetZhanFang_PointInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check)
        {
            // Works the same way for the coordinate list, with grid_PointInfo, the PointInfo
            // counts and PointInfoPanelBorder.
            if (totalData.listZhanfang_PointInfo != null && totalData.listZhanfang_PointInfo.Count > 0)
            {
                grid_PointInfo.ItemsSource = totalData.listZhanfang_PointInfo;
                check.PointInfoAllCount = totalData.listZhanfang_PointInfo.Count.ToString();
                check.PointInfoWrongCount = "0";
            }
            else
                PointInfoPanelBorder.Visibility = System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// 获取编码统计信息
        /// </summary>
        /// <param name="totalData"></param>
        /// <param name="check"></param>
        private void GetZhanFang_DesignInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check)
        {
            // Works the same way for the code list, with grid_DesignInfo, the DesignInfo counts
            // and DesignInfoPanelBorder.
            if (totalData.listZhanfang_DesignInfo != null && totalData.listZhanfang_DesignInfo.Count > 0)
            {
                grid_DesignInfo.ItemsSource = totalData.listZhanfang_DesignInfo;
                check.DesignInfoAllCount = totalData.listZhanfang_DesignInfo.Count.ToString();
                check.DesignInfoWrongCount = "0";
            }
            else
                DesignInfoPanelBorder.Visibility = System.Windows.Visibility.Collapsed;
        }

       
        private void ZhanFang_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
        }
        private void SelfCheck_Gaojia_Closed()
        {

        }

        private void SkinManager_ChangeSkin()
        {
        }
        private void StackPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CollapseStackPanel(sender);
        }
        private void StackPanel_MouseDown_jfpt(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The clicked DockPanel carries the StackPanel to toggle in its Tag; only Visible
            // becomes Collapsed, so a Hidden panel turns Visible.
            var jfpt = (sender as System.Windows.Controls.DockPanel).Tag as System.Windows.Controls.StackPanel;
            jfpt.Visibility = jfpt.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        }
        /// <summary>
        /// 折叠
        /// </summary>
        /// <param name="sender"></param>
        private void CollapseStackPanel(object sender)
        {
            // Uses the StackPanel that Controls.FindParent returns for the clicked header
            // DockPanel, then flips each Grid that Controls.GetChildObjects returns for it.
            var st = RedactionManager.UI.CheckTable.Controls.FindParent<System.Windows.Controls.StackPanel>((sender as System.Windows.Controls.DockPanel));
            // The grids are first copied into their own collection, and the visibility changes run
            // only after that collection is complete.
            System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.Grid> t = new System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.Grid>();
            RedactionManager.UI.CheckTable.Controls.GetChildObjects<System.Windows.Controls.Grid>(st, typeof(System.Windows.Controls.Grid)).ForEach(new System.Action<System.Windows.Controls.Grid>(x =>
            {
                t.Add(x);
            }));
            foreach (System.Windows.Controls.Grid gd in t)
            {
                // Each grid flips on its own, so a mix stays a mix: a visible grid and a collapsed
                // grid swap states and are not made the same.
                gd.Visibility = gd.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
        }
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {

            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("位置数据有问题，无法定位。", "消息");
            }
        }
     
        public void BaseInfoDataGetAndCheck()
        {
            this.Dispatcher.Invoke(new System.Action(delegate ()
            {
            }));
        }
       

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Close runs before the callback, so the subscriber is told after the window has started
        /// to close.
        /// </summary>
        private void CloseWindow(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
            if ((this.ChangeCommandStatus == null))
            {
                return;
            }
            this.ChangeCommandStatus(null, null);
        }
        private void MinWindow(object sender, System.Windows.RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }
        /// <summary>
        /// Toggles between filling the working area and a window of five sixths of it, centered by
        /// a twelfth on each side, and swaps the button template to match.
        /// </summary>
        private void MaxWindow(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.Screen vs = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
            // Exact equality holds only after the other branch set the size straight from the
            // working area, so a window the user resized by hand takes the maximize branch.
            if ((vs.WorkingArea.Width == this.Width) && (vs.WorkingArea.Height == this.Height))
            {
                // With a working area at (0, 0) of 1920 by 1040 this gives Left 160, Top 86, Width
                // 1600 and Height 866, the same margin on both sides.
                this.Left = vs.WorkingArea.Location.X + vs.WorkingArea.Width / 12;
                this.Top = vs.WorkingArea.Location.Y + vs.WorkingArea.Height / 12;
                this.Width = vs.WorkingArea.Width * 5 / 6;
                this.Height = vs.WorkingArea.Height * 5 / 6;
                // "btnMax_zdh" is used while the window is not filling the working area and
                // "btnMax" while it is; the as cast yields null if a key is not in the window
                // resources.
                max.Template = this.Resources["btnMax_zdh"] as System.Windows.Controls.ControlTemplate;
            }
            else
            {
                this.Left = vs.WorkingArea.Location.X;
                this.Top = vs.WorkingArea.Location.Y;
                this.Width = vs.WorkingArea.Width;
                this.Height = vs.WorkingArea.Height;
                max.Template = this.Resources["btnMax"] as System.Windows.Controls.ControlTemplate;
            }
        }
        /// <summary>
        /// Dragging from the title first drops the window to five sixths of the working area, so a
        /// filled window shrinks before it moves.
        /// </summary>
        private void Title_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moving without leaving the mouse-down point does nothing, so a plain click or the
            // start of a double-click does not resize the window.
            if ((e.GetPosition(Title) != Location))
            {
                // DragMove may only be called while the left button is down, and it returns once
                // the button is released.
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    System.Windows.Forms.Screen vs = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
                    this.Width = vs.WorkingArea.Width * 5 / 6;
                    this.Height = vs.WorkingArea.Height * 5 / 6;
                    max.Template = this.Resources["btnMax_zdh"] as System.Windows.Controls.ControlTemplate;
                    this.DragMove();
                }
            }
        }
        /// <summary>
        /// Records where the press landed for Title_MouseMove, and a double-click toggles the size
        /// through MaxWindow.
        /// </summary>
        private void Title_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                Location = e.GetPosition(Title);
                // ClickCount keeps growing on quick repeated clicks, so a triple click has counts
                // 2 and 3 and toggles twice, back to where it began.
                if (e.ClickCount >= 2)
                {
                    MaxWindow(sender, e);
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        private void ScrollViewer_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
        }
        private void Label_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Gives back the gray RGB(85, 85, 85) to each Run that TextBlock_MouseEnter built, once
        /// the mouse leaves the text.
        /// </summary>
        private void Label_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.TextBlock tb = sender as System.Windows.Controls.TextBlock;
            if ((tb.Inlines != null))
            {
                foreach (System.Windows.Documents.Inline inline in tb.Inlines)
                {
                    (inline as System.Windows.Documents.Run).Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
                }
            }
        }
        /// <summary>
        /// Rebuilds the TextBlock content as one Run per item with a separator Run between items,
        /// so each item can take its own click.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Controls.TextBlock label = sender as System.Windows.Controls.TextBlock;
            if (!System.String.IsNullOrEmpty(label.Text))
            {
                // A comma wins over '、', and a space is used when neither is present; text of one
                // item with no delimiter yields a single Run.
                char charToSplit = ' ';
                if (label.Text.Contains(","))
                {
                    charToSplit = ',';
                }
                else if (label.Text.Contains("、"))
                {
                    charToSplit = '、';
                }
                System.Collections.Generic.List<System.String> result = System.Linq.Enumerable.ToList(label.Text.Split(charToSplit));
                // The text is kept before Inlines.Clear, since clearing the inlines also empties
                // Text; the new Runs join back to the same text, so a later mouse-enter splits it
                // the same way.
                System.String sNote = label.Text;
                label.Inlines.Clear();
                System.Int32 startIndex = 0;
                foreach (System.String s in result)
                {
                    System.Int32 index;
                    // For "A,B,C": "A" is found at 0, its Run is added and startIndex becomes 1;
                    // the ',' at 1 is added and startIndex becomes 2; "B" and the next ',' follow;
                    // "C" ends at 5, which is the length, so no separator is added after it.
                    if ((index = sNote.IndexOf(s, startIndex)) != -1)
                    {
                        System.Windows.Documents.Run rn = new System.Windows.Documents.Run() { Text = sNote.Substring(startIndex, s.Length) };
                        // Only item Runs get the click handler; separator Runs take the Tag "n" so
                        // they can be told apart from the items.
                        rn.PreviewMouseLeftButtonDown += Rn_MouseLeftButtonDown;
                        startIndex = index + s.Length;
                        label.Inlines.Add(rn);
                        if (sNote.Length > startIndex)
                        {
                            // The separator is one character long, so startIndex moves past it by
                            // one.
                            System.Windows.Documents.Run run = new System.Windows.Documents.Run() { Text = sNote.Substring(startIndex, charToSplit.ToString().Length) };
                            startIndex++;
                            run.Tag = "n";
                            label.Inlines.Add(run);
                        }
                    }
                }
            }
        }
        private void Rn_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        private void Window_Closed(object sender, System.EventArgs e)
        {
            if ((this.ChangeCommandStatus == null))
            {
                return;
            }
            this.ChangeCommandStatus(null, null);
        }
        private void Window_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Goes three Grid ancestors up from the clicked Border, clears each Border that
        /// Controls.GetChildObjects returns there to transparent, then marks the clicked one with
        /// half-transparent light gray.
        /// </summary>
        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var baseGrid = RedactionManager.UI.CheckTable.Controls.FindParent<System.Windows.Controls.Grid>((RedactionManager.UI.CheckTable.Controls.FindParent<System.Windows.Controls.Grid>((RedactionManager.UI.CheckTable.Controls.FindParent<System.Windows.Controls.Grid>((sender as System.Windows.Controls.Border))))));
            System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.Border> t = new System.Collections.ObjectModel.ObservableCollection<System.Windows.Controls.Border>();
            RedactionManager.UI.CheckTable.Controls.GetChildObjects<System.Windows.Controls.Border>(baseGrid, typeof(System.Windows.Controls.Border)).ForEach(new System.Action<System.Windows.Controls.Border>(x =>
            {
                t.Add(x);
            }));
            foreach (System.Windows.Controls.Border gd in t)
            {
                // The reset runs before the highlight, so the clicked Border ends up highlighted
                // even when it is one of the Borders reset here.
                gd.Background = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color() { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as System.Windows.Controls.Border).Background = new System.Windows.Media.SolidColorBrush(new System.Windows.Media.Color() { R = 235, G = 235, B = 235, A = 128 });
            var a = (sender as System.Windows.Controls.Border).Tag;
        }
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool bTrue = true;

            // With AddExtension and DefaultExt set, a name typed without an extension gets ".pdf";
            // the default file name is a Chinese report title.
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog() { Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*", FileName = "建设工程设计方案审查报告", DefaultExt = "pdf", AddExtension = true, RestoreDirectory = true };

            System.Nullable<System.Boolean> dlgRes = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so a null result counts as false just like
            // Cancel.
            bTrue = dlgRes == true;
        }
        /// <summary>
        /// Setting DialogResult closes the window and makes ShowDialog return true; it throws if
        /// the window was opened with Show.
        /// </summary>
        private void Button_Click_2(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
            IsExport = true;
        }
        /// <summary>
        /// 將各個ui元素以pdf格式導出
        /// </summary>
        /// <param name="uis">necessary parameter,can't be null.have many to one pdf</param>
        /// <param name="output_file">necessary parameter, output file full name</param>
        /// <param name="flag">export type flag</param>
        public bool SaveFrameworkElementToPDF(System.Collections.Generic.List<System.Windows.FrameworkElement> uis, string output_file, string flag)
        {
            bool success;
            try
            {
                // A Graphics made from a null window handle reads the DPI of the whole screen.
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                {
                    float dpiX = g.DpiX;
                    float dpiY = g.DpiY;
                    System.Collections.Generic.List<System.IO.MemoryStream> mss = new System.Collections.Generic.List<System.IO.MemoryStream>();
                    foreach (System.Windows.FrameworkElement ui in uis)
                    {
                        // Elements with no size are skipped, since a render target of zero pixels
                        // cannot be made; elements that are laid out but collapsed have zero size
                        // too and are left out.
                        if (ui.ActualWidth > 0 && ui.ActualHeight > 0)
                        {
                            System.Windows.Media.Imaging.PngBitmapEncoder pngencoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                            System.IO.MemoryStream ms = new System.IO.MemoryStream();
                            // Pixel size is the size in device-independent units scaled by DPI /
                            // 96: at 144 DPI an 800 by 600 element becomes 1200 by 900 pixels.
                            System.Windows.Media.Imaging.RenderTargetBitmap rtb = new System.Windows.Media.Imaging.RenderTargetBitmap((int)(dpiX / 96.0 * ui.ActualWidth), (int)(dpiY / 96.0 * ui.ActualHeight), dpiX, dpiY, System.Windows.Media.PixelFormats.Pbgra32);
                            rtb.Render(ui);
                            pngencoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                            pngencoder.Save(ms);
                            mss.Add(ms);
                        }
                    }
                    // The PDF is written only for this flag; any other flag renders the images,
                    // writes no file and still returns true.
                    if (flag == "SelfCheck_Gaojia")
                    {
                        // The streams keep the order of uis, so that order becomes the page order
                        // handed to SelfCheckTools.
                        Image2PDFEx(mss, output_file);
                    }

                }
                System.GC.Collect();
                success = true;
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
                success = false;
            }
            return success;
        }
        public void Image2PDFEx(System.Collections.Generic.List<System.IO.MemoryStream> mss, string output_file)
        {
            SelfCheckTools.Image2PDFEx(mss, output_file);
        }
        /// <summary>  
        /// Copies a byte array into unmanaged memory  
        /// </summary>  
        /// <param name="bytes"> The byte array to be processed</param>  
        /// <returns></returns>  
        public System.IntPtr BytesToIntptr(byte[] bytes)
        {
            int size = bytes.Length; //Returns array length in bytes  
            System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size); //Assign a block of unmanaged memory  
            System.Runtime.InteropServices.Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        /// <summary>
        /// The clicked image carries its CCoutInfo in Tag: State "1" becomes "0" and the wrong
        /// count goes up by one, and any other State becomes "1" and the count goes down; with a
        /// count of "2", clicking an item in state "1" gives "3".
        /// </summary>
        private void Image_MouseDown_CheckState_StationMainInfo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MeldaVel.CCoutInfo item = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (item.State == "1")
            {
                item.State = "0";
                // int.Parse throws if the count is null or not a number; the Get* methods here set
                // only the MainInfo, BuildingInfo, PointInfo and DesignInfo counts, so this one
                // keeps whatever value CheckCount holds.
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) + 1).ToString();
            }
            else
            {
                item.State = "1";
                m_CheckState.StationMainInfoWrongCount = (int.Parse(m_CheckState.StationMainInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// Follows the same flip-and-count rule as the StationMainInfo handler, on
        /// StationMainPointInfoWrongCount.
        /// </summary>
        private void Image_MouseDown_CheckState_StationMainPointInfo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MeldaVel.CCoutInfo item = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (item.State == "1")
            {
                item.State = "0";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                item.State = "1";
                m_CheckState.StationMainPointInfoWrongCount = (int.Parse(m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// Follows the same flip-and-count rule, on listRailCar_MainInfoWrongCount.
        /// </summary>
        private void Image_MouseDown_CheckState_listRailCar_MainInfo(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            MeldaVel.CCoutInfo item = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (item.State == "1")
            {
                item.State = "0";
                m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(m_CheckState.listRailCar_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                item.State = "1";
                m_CheckState.listRailCar_MainInfoWrongCount = (int.Parse(m_CheckState.listRailCar_MainInfoWrongCount) - 1).ToString();
            }
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            UseTheScrollViewerScrolling(scroll);
        }

        public void UseTheScrollViewerScrolling(System.Windows.FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler((object sender, System.Windows.Input.MouseWheelEventArgs e) =>
            {
                try
                {
                    var selecObj = System.Windows.Input.Mouse.DirectlyOver;
                    string s2 = selecObj as System.Windows.UIElement == null ? null : selecObj.ToString();
                }
                catch (System.Exception ex)
                {
                }
            });
        }

        private void Label_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((sender as System.Windows.Controls.Label).Tag != null)
            {
            }
        }

        /// <summary>
        /// The maximize template is shown whenever the rendered size is not the working area, and a
        /// window larger than the working area is set back to Normal.
        /// </summary>
        private void Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            System.Windows.Forms.Screen vs = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)this.Left, (int)this.Top), new System.Drawing.Size((int)this.Width, (int)this.Height)));
            if (this.RenderSize.Width != vs.WorkingArea.Width || this.RenderSize.Height != vs.WorkingArea.Height)
            {
                max.Template = this.Resources["btnMax_zdh"] as System.Windows.Controls.ControlTemplate;
            }

            if ((this.ActualHeight > vs.WorkingArea.Height || this.ActualWidth > vs.WorkingArea.Width))
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Paints the grid under the mouse an opaque red (alpha 255, red 255).
        /// </summary>
        private void Grid_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as System.Windows.Controls.Grid).Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
        }

        private void Grid_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void Button_Click_3(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Makes the mouse wheel over a DataGrid also act outside it, except when the element under
        /// the mouse is a text box.
        /// </summary>
        private void DataGrid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var grid = sender as System.Windows.Controls.DataGrid;
            object obj = grid.DataContext;
            grid.PreviewMouseWheel += new System.Windows.Input.MouseWheelEventHandler((object s, System.Windows.Input.MouseWheelEventArgs routedEventArgs) =>
            {
                var selecObj = System.Windows.Input.Mouse.DirectlyOver;
                string s2 = selecObj as System.Windows.UIElement == null ? null : selecObj.ToString();
                // A TextBox's ToString starts with its type name, so wheel turns over text boxes
                // are left to textBox_PreviewMouseWheel.
                if (!string.IsNullOrEmpty(s2) && (s2.Contains("TextBox") == false))
                {
                    // A new MouseWheelEvent raised on the grid bubbles from the grid to its
                    // ancestors, such as an outer ScrollViewer; the original event is not marked
                    // handled, so it still reaches the grid as well.
                    var eventArg = new System.Windows.Input.MouseWheelEventArgs(routedEventArgs.MouseDevice, routedEventArgs.Timestamp, routedEventArgs.Delta);
                    eventArg.RoutedEvent = System.Windows.UIElement.MouseWheelEvent;
                    eventArg.Source = sender;
                    grid.RaiseEvent(eventArg);
                }
            });
        }

        private void DataGrid1_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var grid = sender as System.Windows.Controls.DataGrid;
            object obj = grid.DataContext;
        }

        private void UniformGrid_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        private void TextBox_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }
        private void grid_jczb_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
        }

        private void grid_jtgh_ScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
        }

        /// <summary>
        /// At the top (offset 0) the box moves down by 0.1 and takes the event; otherwise, when
        /// GetScroll is true, it moves up by 0.1 and takes the event; in the remaining case the
        /// event passes on.
        /// </summary>
        private void textBox_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            var textbox = sender as System.Windows.Controls.TextBox;
            if (textbox.VerticalOffset == 0)
            {
                textbox.ScrollToVerticalOffset(textbox.VerticalOffset + 0.1);
                e.Handled = true;
            }
            else if (GetScroll(textbox))
            {
                textbox.ScrollToVerticalOffset(textbox.VerticalOffset - 0.1);
                e.Handled = true;
            }
            else
                e.Handled = false;
        }
        /// <summary>
        /// True when the box sits at the bottom with a nonzero offset, for example offset 200 with
        /// viewport 100 and extent 300, or whenever its vertical scroll bar is Auto or Hidden.
        /// </summary>
        private bool GetScroll<T>(T t)
            where T : System.Windows.Controls.TextBox
        {
            double VeticalOffsets = t.VerticalOffset;//垂直偏移

            double ViewportHeights = t.ViewportHeight;//可见区域高度

            double ExtentHeights = t.ExtentHeight; //文本高度

            // The check uses exact floating-point equality, so the offset has to land on the
            // bottom edge exactly.
            bool isCanScroll = VeticalOffsets != 0 && VeticalOffsets + ViewportHeights == ExtentHeights;
            if (t.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Auto ||
                t.VerticalScrollBarVisibility == System.Windows.Controls.ScrollBarVisibility.Hidden)//不存在滚动条
            {
                isCanScroll = true;
            }

            return isCanScroll;
        }
    }
}
