/*
 * Shows a self-check review window for road and highway data taken from a MeldaVel.TotalData
 * object. The constructor fills up to six sections. Each section turns its records into rows:
 * either a summary list with one row per record plus a detail list with one row per field, or the
 * records themselves. Each section also writes its total and "wrong" counts as strings into one
 * shared CheckCount object, which is bound to the totals table. Clicking a row's state image flips
 * that row between "1" and "0" and moves the matching wrong count by one, so the counts depend on
 * every row starting with the State its loader gave it. The rest of the file handles window sizing
 * and dragging, keeps each summary grid scrolled in step with its detail grid, routes mouse-wheel
 * events, and renders elements to PNG streams that are handed to SelfCheckTools to write a PDF.
 */
using Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace RedactionManager.UI.CheckTable {
    /// <summary>
    /// SelfCheck_Road.xaml 的交互逻辑
    /// </summary>
    public partial class SelfCheck_Road : Window {
        /// <summary>
        /// Holds the window made by the latest GetInstance call so the static CloseWindow can reach
        /// it; each GetInstance call replaces it with a new window.
        /// </summary>
        private static SelfCheck_Road Instance { get; set; }

        private MeldaVel.TotalData m_TotalData;
        /// <summary>
        /// Called with null sender and null args when the window is closed from its own close
        /// button (CloseWindow) and from Window_Closed, so the caller can update its command state.
        /// </summary>
        public Action<object, EventArgs> ChangeCommandStatus;

        /// <summary>
        /// Shared count holder. The six loaders fill it during construction, the constructor binds
        /// it to allTable afterwards, and the click handlers change its wrong counts. Counts are
        /// stored as strings, so every change parses, adds or subtracts one, and formats again; a
        /// value that is not an integer makes int.Parse throw.
        /// </summary>
        private MeldaVel.CheckCount m_CheckState = new MeldaVel.CheckCount();
        /// <summary>
        /// Set to true only by Button_Click_2, together with DialogResult, so code that shows this
        /// window modally can tell after ShowDialog returns that export was requested.
        /// </summary>
        public bool IsExport = false;

        #region 公共
        /// <summary>
        /// Pointer position inside Title, recorded on mouse down; Title_MouseMove starts a drag
        /// only when the pointer has moved away from this point.
        /// </summary>
        Point Location;
        bool isSearing=false;
        /// <summary>
        /// Builds a new window each call, stores it in Instance and sizes it to 5/6 of the working
        /// area of its screen, using integer arithmetic: a 1920×1040 working area gives 1600 × 866
        /// (5200 / 6 truncates).
        /// </summary>
        public static SelfCheck_Road GetInstance(MeldaVel.TotalData totalData, bool isImplement = true) {
            Instance = new SelfCheck_Road(totalData, isImplement);
            // Builds a rectangle from the current position and size, truncated to int, so
            // Screen.FromRectangle can choose the screen that holds the largest part of the
            // window.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(new System.Drawing.Point((int)Instance.Left, (int)Instance.Top),
                    new System.Drawing.Size((int)Instance.Width, (int)Instance.Height));
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(rect);
            Instance.Width = screen.WorkingArea.Width * 5 / 6;
            Instance.Height = screen.WorkingArea.Height * 5 / 6;
            return Instance;
        }
        /// <summary>
        /// Does nothing when no window is stored; otherwise it closes the window and clears the
        /// reference, so a second call is a no-op.
        /// </summary>
        public static void CloseWindow() {
            if (Instance != null) {
                Instance.Close();
                Instance = null;
            }
        }

        private string showPart = "";
        /// <summary>
        /// 构造函数
        /// </summary>
        private SelfCheck_Road(MeldaVel.TotalData totalData, bool isImplement = true) {
            try {

                // Lets this WPF window receive keyboard input when it is opened from a Windows
                // Forms message loop; the call comes before InitializeComponent.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);
                InitializeComponent();

                // The loaders must run before allTable.DataContext is set below, because each one
                // writes its AllCount and WrongCount into m_CheckState. Each loader hides its own
                // panel when its list is null or empty.
                GetRoadBaseInfo(totalData, ref m_CheckState);
                GettRoadAttatchInfo(totalData, ref m_CheckState);
                GettRoadArchiInfo(totalData, ref m_CheckState);

                GetHighRoadBaseInfo(totalData, ref m_CheckState);
                GetHighRoadAttatchInfo(totalData, ref m_CheckState);
                GetHighRoadArchiInfo(totalData, ref m_CheckState);

                // The header shows the project name and the export time from the TotalData.
                MeldaVel.BaseInfo baseInfo = new MeldaVel.BaseInfo();
                baseInfo.ProjectName = totalData.sProjectName;
                baseInfo.DeclareDate = totalData.ExportBDBTime;
                baseinfogrid.DataContext = baseInfo;

                // m_CheckState is bound only after all counts are set, so the table shows the
                // final starting values.
                allTable.DataContext = m_CheckState;
            }
            catch (System.Exception) {
            }
        }

        //获取道路章节信息
        private void GetRoadBaseInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check) {
            // Visibility.Hidden hides the panel but keeps its layout space; a null or empty list
            // leaves this section's counts in m_CheckState untouched.
            if (totalData.listRoadBaseInfo != null && totalData.listRoadBaseInfo.Count > 0) {
                //初始化标题
                
                int titleCout = 1;
                // Returns the labels of the detail rows and, through titleCout (which starts at
                // 1), the number of the first nameN property to read; the value the call leaves in
                // titleCout is used for every record.
                List<string> titleName = Util.GetGridTitleXMLFile("listRoadBaseInfo", ref titleCout);


                List<MeldaVel.CCoutInfo> cCoutInfosSummaryData = new List<MeldaVel.CCoutInfo>();
                List<MeldaVel.CCoutInfo> cCoutInfosListData = new List<MeldaVel.CCoutInfo>();
                foreach (MeldaVel.CRoadInfo item in totalData.listRoadBaseInfo) {
                    // count restarts for every record so each record is read from the same first
                    // property.
                    int count = titleCout;
                    MeldaVel.CCoutInfo cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 1;
                    cCoutInfo.name = item.name1;
                    cCoutInfo.content = item.name2;
                    // A summary row is as tall as its record's detail rows together, at 35 per
                    // detail row: 15 labels give 525. The ScrollChanged handlers use the same 35
                    // to keep the two grids aligned.
                    cCoutInfo.rowHeight = titleName.Count * 35;//设置行的高度
                    cCoutInfosSummaryData.Add(cCoutInfo);
                    for (int i = 0; i < titleName.Count; i++) {
                        cCoutInfo = new MeldaVel.CCoutInfo();
                        cCoutInfo.index = i + 1;
                        cCoutInfo.name = titleName[i];
                        // Reads the property named "name" plus count by reflection and then moves
                        // count on; with titleCout 3, label 0 reads name3, label 1 reads name4 and
                        // so on. A missing property or a null value throws here, and the
                        // constructor's catch ends loading.
                        cCoutInfo.content = item.GetType().GetProperty(string.Format("name{0}", count++)).GetValue(item, null).ToString();
                        // An empty field starts as wrong ("0") and a filled one as right ("1");
                        // the wrong count below counts the "0" rows.
                        cCoutInfo.State = string.IsNullOrEmpty(cCoutInfo.content) ? "0" : "1";
                        cCoutInfo.StateChange = "1";
                        cCoutInfosListData.Add(cCoutInfo);
                    }
                }
                grid_summary_RoadBase.ItemsSource = cCoutInfosSummaryData;
                grid_RoadBase.ItemsSource = cCoutInfosListData;
                // The total is the number of detail rows across all records: 2 records with 15
                // labels give "30".
                check.RoadBaseAllCount = cCoutInfosListData.Count.ToString();
                check.RoadBaseWrongCount = cCoutInfosListData.Count(x => x.State == "0").ToString();
            } else
                RoadBasePanelBorder.Visibility = Visibility.Hidden;
        }
        //获取中小桥、涵洞章节信息
        private void GettRoadAttatchInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check) {
            // Each record gives one summary row (name1 as the name, name2 as the content) and 15
            // detail rows read from name3 to name17 in a fixed order. Here the summary row gets no
            // rowHeight.
            if (totalData.listRoadAttatchInfo != null && totalData.listRoadAttatchInfo.Count > 0) {
                List<MeldaVel.CCoutInfo> cCoutInfosSummaryData = new List<MeldaVel.CCoutInfo>();
                List<MeldaVel.CCoutInfo> cCoutInfosListData = new List<MeldaVel.CCoutInfo>();
                foreach (MeldaVel.CRoadInfo item in totalData.listRoadAttatchInfo) {
                    MeldaVel.CCoutInfo cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 1;
                    cCoutInfo.name = item.name1;
                    cCoutInfo.content = item.name2;
                    cCoutInfosSummaryData.Add(cCoutInfo);

                    // The detail rows follow one pattern: the row with index k takes property
                    // name(k+2), so index 1 reads name3 and index 15 reads name17, and each row is
                    // marked "0" when that property is null or empty.
                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 1;
                    cCoutInfo.name = "结构形式";
                    cCoutInfo.content = item.name3;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name3) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 2;
                    cCoutInfo.name = "面积";
                    cCoutInfo.content = item.name4;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name4) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 3;
                    cCoutInfo.name = "长度";
                    cCoutInfo.content = item.name5;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name5) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 4;
                    cCoutInfo.name = "宽度";
                    cCoutInfo.content = item.name6;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name6) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 5;
                    cCoutInfo.name = "桥下净高";
                    cCoutInfo.content = item.name7;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name7) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 6;
                    cCoutInfo.name = "建筑高度";
                    cCoutInfo.content = item.name8;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name8) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 7;
                    cCoutInfo.name = "主要跨度";
                    cCoutInfo.content = item.name9;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name9) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 8;
                    cCoutInfo.name = "建筑限界-净宽";
                    cCoutInfo.content = item.name10;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name10) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 9;
                    cCoutInfo.name = "建筑限界-净高";
                    cCoutInfo.content = item.name11;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name11) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 10;
                    cCoutInfo.name = "设计抗震设防烈度";
                    cCoutInfo.content = item.name12;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name12) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 11;
                    cCoutInfo.name = "防洪标准";
                    cCoutInfo.content = item.name13;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name13) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 12;
                    cCoutInfo.name = "荷载等级";
                    cCoutInfo.content = item.name14;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name14) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 13;
                    cCoutInfo.name = "结构安全等级";
                    cCoutInfo.content = item.name15;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name15) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 14;
                    cCoutInfo.name = "结构设计使用年限";
                    cCoutInfo.content = item.name16;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name16) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 15;
                    // Last detail field of a record, so N records produce 15N detail rows.
                    cCoutInfo.name = "备注";
                    cCoutInfo.content = item.name17;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name17) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);
                }
                grid_summary_RoadAttatch.ItemsSource = cCoutInfosSummaryData;
                grid_RoadAttatch.ItemsSource = cCoutInfosListData;
                // Example: 2 records with 3 empty fields between them give RoadAttatchAllCount
                // "30" and RoadAttatchWrongCount "3".
                check.RoadAttatchAllCount = cCoutInfosListData.Count.ToString();
                check.RoadAttatchWrongCount = cCoutInfosListData.Count(x => x.State == "0").ToString();
            } else
                RoadAttatchPanelBorder.Visibility = Visibility.Hidden;
        }
        //获取采用技术标准及规范说明
        private void GettRoadArchiInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check) {
            // The TotalData records are bound directly, with no summary/detail split. Every
            // record's State is forced to "1", which changes the caller's objects, so the wrong
            // count always starts at "0" whatever the content.
            if (totalData.listRoadArchiInfo != null && totalData.listRoadArchiInfo.Count > 0) {
                for (int i = 0; i < totalData.listRoadArchiInfo.Count; i++) {
                    totalData.listRoadArchiInfo[i].State = "1";
                    totalData.listRoadArchiInfo[i].StateChange = "1";
                }
                grid_RoadArchi.ItemsSource = totalData.listRoadArchiInfo;

                check.RoadArchiAllCount = totalData.listRoadArchiInfo.Count.ToString();
                check.RoadArchiWrongCount = "0";
            } else
                RoadArchiPanelBorder.Visibility = Visibility.Hidden;
        }
        //道路评审改变状态
        private void Image_MouseDown_CheckState_RoadBase(object sender, MouseButtonEventArgs e) {
            // The clicked Image carries its row object in Tag. "1" becomes "0" and the wrong count
            // rises by one; any other value becomes "1" and the count falls by one. Example: count
            // "2", clicking a "1" row gives State "0" and count "3".
            MeldaVel.CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (cCoutInfo.State == "1") {
                cCoutInfo.State = "0";
                m_CheckState.RoadBaseWrongCount = (int.Parse(m_CheckState.RoadBaseWrongCount) + 1).ToString();
            } else {
                cCoutInfo.State = "1";
                m_CheckState.RoadBaseWrongCount = (int.Parse(m_CheckState.RoadBaseWrongCount) - 1).ToString();
            }
        }
        //道路附属工程改变状态
        private void Image_MouseDown_CheckState_RoadAttatch(object sender, MouseButtonEventArgs e) {
            // Same toggle as for the road base rows, applied to the RoadAttatch wrong count.
            MeldaVel.CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (cCoutInfo.State == "1") {
                cCoutInfo.State = "0";
                m_CheckState.RoadAttatchWrongCount = (int.Parse(m_CheckState.RoadAttatchWrongCount) + 1).ToString();
            } else {
                cCoutInfo.State = "1";
                m_CheckState.RoadAttatchWrongCount = (int.Parse(m_CheckState.RoadAttatchWrongCount) - 1).ToString();
            }
        }
        //道路规范说明改变状态
        private void Image_MouseDown_CheckState_RoadArchi(object sender, MouseButtonEventArgs e) {
            // The Archi grids are bound to CRoadInfo records rather than CCoutInfo rows, so the
            // Tag is cast to CRoadInfo; the toggle rule is the same.
            MeldaVel.CRoadInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CRoadInfo;
            if (cCoutInfo.State == "1") {
                cCoutInfo.State = "0";
                m_CheckState.RoadArchiWrongCount = (int.Parse(m_CheckState.RoadArchiWrongCount) + 1).ToString();
            } else {
                cCoutInfo.State = "1";
                m_CheckState.RoadArchiWrongCount = (int.Parse(m_CheckState.RoadArchiWrongCount) - 1).ToString();
            }
        }

        //获取高速章节信息
        private void GetHighRoadBaseInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check) {
            // Each record gives one summary row from name1/name2 and 17 detail rows read from
            // name3 to name19, each row at index k reading name(k+2) and marked "0" when empty.
            if (totalData.listHighRoadBaseInfo != null && totalData.listHighRoadBaseInfo.Count > 0) {
                //初始化标题
                List<MeldaVel.CCoutInfo> cCoutInfosSummaryData = new List<MeldaVel.CCoutInfo>();
                List<MeldaVel.CCoutInfo> cCoutInfosListData = new List<MeldaVel.CCoutInfo>();
                // All records go into the same two lists, so record order sets the order of both
                // the summary and the detail grids.
                foreach (MeldaVel.CRoadInfo item in totalData.listHighRoadBaseInfo) {

                    MeldaVel.CCoutInfo cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 1;
                    cCoutInfo.name = item.name1;
                    cCoutInfo.content = item.name2;
                    cCoutInfosSummaryData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 1;
                    cCoutInfo.name = "设计速度（km/h）";
                    cCoutInfo.content = item.name3;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name3) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 2;
                    cCoutInfo.name = "道路长度（m）";
                    cCoutInfo.content = item.name4;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name4) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 3;
                    cCoutInfo.name = "道路等级";
                    cCoutInfo.content = item.name5;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name5) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 4;
                    cCoutInfo.name = "车道数";
                    cCoutInfo.content = item.name6;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name6) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 5;
                    cCoutInfo.name = "整体式";
                    cCoutInfo.content = item.name7;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name7) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 6;
                    cCoutInfo.name = "分离式";
                    cCoutInfo.content = item.name8;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name8) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 7;
                    cCoutInfo.name = "左土路肩宽（m）";
                    cCoutInfo.content = item.name9;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name9) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 8;
                    cCoutInfo.name = "左硬路肩宽（m）-整体式";
                    cCoutInfo.content = item.name10;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name10) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 9;
                    cCoutInfo.name = "左硬路肩宽（m）-分离式";
                    cCoutInfo.content = item.name11;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name11) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 10;
                    cCoutInfo.name = "左行车道宽（m）";
                    cCoutInfo.content = item.name12;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name12) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 11;
                    cCoutInfo.name = "中间带宽（m）";
                    cCoutInfo.content = item.name13;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name13) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 12;
                    cCoutInfo.name = "右行车道宽（m）";
                    cCoutInfo.content = item.name14;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name14) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 13;
                    cCoutInfo.name = "右硬路肩宽（m）";
                    cCoutInfo.content = item.name15;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name15) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 14;
                    cCoutInfo.name = "右土路肩宽（m）";
                    cCoutInfo.content = item.name16;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name16) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 15;
                    cCoutInfo.name = "用地（m2）";
                    cCoutInfo.content = item.name17;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name17) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 16;
                    cCoutInfo.name = "立交个数";
                    cCoutInfo.content = item.name18;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name18) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 17;
                    cCoutInfo.name = "备注";
                    cCoutInfo.content = item.name19;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name19) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    // Last of the 17 fields per record; N records give 17N detail rows.
                    cCoutInfosListData.Add(cCoutInfo);
                }
                grid_summary_HighRoadBase.ItemsSource = cCoutInfosSummaryData;
                grid_HighRoadBase.ItemsSource = cCoutInfosListData;
                // Example: 1 record with 2 empty fields gives HighRoadBaseAllCount "17" and
                // HighRoadBaseWrongCount "2".
                check.HighRoadBaseAllCount = cCoutInfosListData.Count.ToString();
                check.HighRoadBaseWrongCount = cCoutInfosListData.Count(x => x.State == "0").ToString();
            } else
                HighRoadBasePanelBorder.Visibility = Visibility.Hidden;
        }
        //获取高桥、隧道章节信息
        private void GetHighRoadAttatchInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check) {
            // Each record gives one summary row from name1/name2 and 12 detail rows read from
            // name3 to name14, marked "0" when empty.
            if (totalData.listHighRoadAttatchInfo != null && totalData.listHighRoadAttatchInfo.Count > 0) {
                //初始化标题
                List<MeldaVel.CCoutInfo> cCoutInfosSummaryData = new List<MeldaVel.CCoutInfo>();
                List<MeldaVel.CCoutInfo> cCoutInfosListData = new List<MeldaVel.CCoutInfo>();
                foreach (MeldaVel.CRoadInfo item in totalData.listHighRoadAttatchInfo) {
                    MeldaVel.CCoutInfo cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 1;
                    cCoutInfo.name = item.name1;
                    cCoutInfo.content = item.name2;
                    cCoutInfosSummaryData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 1;
                    cCoutInfo.name = "长度（m）";
                    cCoutInfo.content = item.name3;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name3) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 2;
                    cCoutInfo.name = "宽度（m）";
                    cCoutInfo.content = item.name4;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name4) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 3;
                    cCoutInfo.name = "桥下净空（m）";
                    cCoutInfo.content = item.name5;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name5) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 4;
                    cCoutInfo.name = "主要跨度（m）";
                    cCoutInfo.content = item.name6;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name6) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 5;
                    cCoutInfo.name = "隧道建筑限界（m）-路面宽";
                    cCoutInfo.content = item.name7;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name7) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 6;
                    cCoutInfo.name = "隧道建筑限界（m）-净空";
                    cCoutInfo.content = item.name8;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name8) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 7;
                    cCoutInfo.name = "设计抗震设防烈度";
                    cCoutInfo.content = item.name9;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name9) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 8;
                    cCoutInfo.name = "防洪标准";
                    cCoutInfo.content = item.name10;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name10) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 9;
                    cCoutInfo.name = "荷载标准";
                    cCoutInfo.content = item.name11;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name11) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 10;
                    cCoutInfo.name = "结构安全等级";
                    cCoutInfo.content = item.name12;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name12) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 11;
                    cCoutInfo.name = "结构设计使用年限";
                    cCoutInfo.content = item.name13;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name13) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);

                    cCoutInfo = new MeldaVel.CCoutInfo();
                    cCoutInfo.index = 12;
                    cCoutInfo.name = "备注";
                    cCoutInfo.content = item.name14;
                    cCoutInfo.State = string.IsNullOrEmpty(item.name14) ? "0" : "1";
                    cCoutInfo.StateChange = "1";
                    cCoutInfosListData.Add(cCoutInfo);
                }
                grid_summary_HighRoadAttatch.ItemsSource = cCoutInfosSummaryData;
                grid_HighRoadAttatch.ItemsSource = cCoutInfosListData;
                check.HighRoadAttatchAllCount = cCoutInfosListData.Count.ToString();
                // Example: 3 records with no empty fields give "36" total and "0" wrong.
                check.HighRoadAttatchWrongCount = cCoutInfosListData.Count(x => x.State == "0").ToString();
            } else
                HighRoadAttatchPanelBorder.Visibility = Visibility.Hidden;
        }
        //获取采用技术标准及规范说明
        private void GetHighRoadArchiInfo(MeldaVel.TotalData totalData, ref MeldaVel.CheckCount check) {
            // Same rule as GettRoadArchiInfo: the records are bound directly, every State is reset
            // to "1", and the wrong count starts at "0".
            if (totalData.listHighRoadArchiInfo != null && totalData.listHighRoadArchiInfo.Count > 0) {
                for (int i = 0; i < totalData.listHighRoadArchiInfo.Count; i++) {
                    totalData.listHighRoadArchiInfo[i].State = "1";
                    totalData.listHighRoadArchiInfo[i].StateChange = "1";
                }
                grid_HighRoadArchi.ItemsSource = totalData.listHighRoadArchiInfo;
                check.HighRoadArchiAllCount = totalData.listHighRoadArchiInfo.Count.ToString();
                check.HighRoadArchiWrongCount = "0";
            } else
                HighRoadArchiPanelBorder.Visibility = Visibility.Hidden;
        }

        //改变状态
        private void Image_MouseDown_CheckState_HighRoadBase(object sender, MouseButtonEventArgs e) {
            // Toggles a highway base row and moves HighRoadBaseWrongCount by one in the matching
            // direction.
            MeldaVel.CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (cCoutInfo.State == "1") {
                cCoutInfo.State = "0";
                m_CheckState.HighRoadBaseWrongCount = (int.Parse(m_CheckState.HighRoadBaseWrongCount) + 1).ToString();
            } else {
                cCoutInfo.State = "1";
                m_CheckState.HighRoadBaseWrongCount = (int.Parse(m_CheckState.HighRoadBaseWrongCount) - 1).ToString();
            }
        }
        //改变状态
        private void Image_MouseDown_CheckState_HighRoadAttatch(object sender, MouseButtonEventArgs e) {
            // Toggles a highway attachment row and moves HighRoadAttatchWrongCount by one in the
            // matching direction.
            MeldaVel.CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (cCoutInfo.State == "1") {
                cCoutInfo.State = "0";
                m_CheckState.HighRoadAttatchWrongCount = (int.Parse(m_CheckState.HighRoadAttatchWrongCount) + 1).ToString();
            } else {
                cCoutInfo.State = "1";
                m_CheckState.HighRoadAttatchWrongCount = (int.Parse(m_CheckState.HighRoadAttatchWrongCount) - 1).ToString();
            }
        }
        //改变状态
        private void Image_MouseDown_CheckState_HighRoadArchi(object sender, MouseButtonEventArgs e) {
            // Toggles a highway Archi record (a CRoadInfo taken from the Tag) and moves
            // HighRoadArchiWrongCount by one.
            MeldaVel.CRoadInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CRoadInfo;
            if (cCoutInfo.State == "1") {
                cCoutInfo.State = "0";
                m_CheckState.HighRoadArchiWrongCount = (int.Parse(m_CheckState.HighRoadArchiWrongCount) + 1).ToString();
            } else {
                cCoutInfo.State = "1";
                m_CheckState.HighRoadArchiWrongCount = (int.Parse(m_CheckState.HighRoadArchiWrongCount) - 1).ToString();
            }
        }

        //关闭事件
        private void MainWindow_Road_Closed() {
        }

        private void SkinManager_ChangeSkin() {
        }
        #endregion

        #region 事件
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e) {
            // Clicking a section header shows or hides the grids under the StackPanel that
            // contains that header.
            CollapseStackPanel(sender);
        }

        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e) {
            // The header DockPanel carries in its Tag the StackPanel it controls; a Visible panel
            // becomes Collapsed, and any other state becomes Visible.
            StackPanel stackPanel = (sender as DockPanel).Tag as StackPanel;
            stackPanel.Visibility = stackPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// 收缩StackPanel内Grid的方法
        /// </summary>
        /// <param name="sender"></param>
        private void CollapseStackPanel(object sender) {
            // Finds the StackPanel that contains the clicked DockPanel and copies the Grids from
            // Controls.GetChildObjects into a separate collection. Each Grid is then toggled on
            // its own: Visible becomes Collapsed, and Collapsed or Hidden becomes Visible, so
            // Grids that started in different states stay out of step.
            var stackPanel = Controls.FindParent<StackPanel>(sender as DockPanel);
            ObservableCollection<Grid> initToolBarWeChatUserSp = new ObservableCollection<Grid>();
            Controls.GetChildObjects<Grid>(stackPanel, typeof(Grid)).ForEach(x => {
                initToolBarWeChatUserSp.Add(x);
            });
            foreach (Grid item in initToolBarWeChatUserSp) {
                item.Visibility = item.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            try {
            } catch (System.Exception) {
                System.Windows.Forms.MessageBox.Show("位置数据有问题，无法定位。", "消息");
            }
        }
        #endregion

        public void BaseInfoDataGetAndCheck() {
            this.Dispatcher.Invoke(() => {
            });
        }

        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {

        }
        private void CloseWindow(object sender, RoutedEventArgs e) {
            // Closes the window first and then tells the caller through ChangeCommandStatus.
            Close();
            ChangeCommandStatus?.Invoke(null, null);
        }

        private void MinWindow(object sender, RoutedEventArgs e) {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Switches between two sizes on the screen that holds most of the window. If the window
        /// exactly fills the working area, it returns to a centred 5/6 size with a 1/12 margin on
        /// each side: for a 1920-wide area, Left = X + 160 and Width = 1600, and 160 + 1600 + 160 =
        /// 1920. Otherwise it fills the working area. The max button template is changed to match
        /// each state.
        /// </summary>
        private void MaxWindow(object sender, RoutedEventArgs e) {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top),
                new System.Drawing.Size((int)this.Width, (int)this.Height));
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(rect);
            // The exact comparison between double and int is true only when the size was set from
            // the same working area values, as the else branch below does.
            if (screen.WorkingArea.Width == this.Width && screen.WorkingArea.Height == this.Height) {
                Left = screen.WorkingArea.Location.X + screen.WorkingArea.Width / 12;
                Top = screen.WorkingArea.Location.Y + screen.WorkingArea.Height / 12;
                this.Width = screen.WorkingArea.Width * 5 / 6;
                this.Height = screen.WorkingArea.Height * 5 / 6;
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            } else {
                Left = screen.WorkingArea.Location.X;
                Top = screen.WorkingArea.Location.Y;
                this.Width = screen.WorkingArea.Width;
                this.Height = screen.WorkingArea.Height;
                max.Template = this.Resources["btnMax"] as ControlTemplate;
            }
        }

        private void Title_MouseMove(object sender, MouseEventArgs e) {
            // Starts a drag only when the left button is held and the pointer has moved from the
            // point recorded in Title_MouseDown, which keeps DragMove from being called without a
            // pressed button.
            if (e.GetPosition(Title) != Location) {
                if (e.LeftButton == MouseButtonState.Pressed) {
                    System.Drawing.Rectangle rect = new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top),
                        new System.Drawing.Size((int)this.Width, (int)this.Height));
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(rect);
                    // Dragging always brings the window back to the 5/6 size and the restore
                    // template first, so a window that fills the screen shrinks as it is moved.
                    this.Width = screen.WorkingArea.Width * 5 / 6;
                    this.Height = screen.WorkingArea.Height * 5 / 6;
                    max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
                    this.DragMove();
                }
            }
        }

        //标题改变坐标
        private void Title_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                // Records the press point for Title_MouseMove; a double click (ClickCount of 2 or
                // more) toggles between filling the working area and the 5/6 size through
                // MaxWindow. Exceptions here are ignored.
                Location = e.GetPosition(this.Title);
                if (e.ClickCount >= 2) {
                    MaxWindow(sender, e);
                }
            } catch (Exception) {
            }
        }

        //滚动
        private void RoadBase_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            //得到第一个dataGridScrollViewer
            ScrollViewer dataGrid1ScrollViewer = (VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_summary_RoadBase, 0), 0)) as ScrollViewer;
            // The summary grid scrolls in pixels (CanContentScroll false), while the detail offset
            // is taken as a number of rows of 35 pixels each. Offset 4 moves the summary grid to
            // 140 pixels, which matches the rowHeight of 35 per detail row set in GetRoadBaseInfo.
            // The ScrollViewer is taken as the first child of the DataGrid's first visual child;
            // with another template the cast gives null.
            dataGrid1ScrollViewer.CanContentScroll = false;
            //得到第二个dataGridScrollViewer
            ScrollViewer dataGrid2ScrollViewer = (VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_RoadBase, 0), 0)) as ScrollViewer;

            //垂直滚动条的，恒为35*第二个data垂直齐偏移
            dataGrid1ScrollViewer.ScrollToVerticalOffset(dataGrid2ScrollViewer.VerticalOffset * 35);
        }

        /// <summary>
        /// Same alignment for the road attachment grids: the summary grid moves to 35 times the
        /// detail grid's vertical offset.
        /// </summary>
        private void RoadAttatch_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            //得到第一个dataGridScrollViewer
            ScrollViewer dataGrid1ScrollViewer = (VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_summary_RoadAttatch, 0), 0)) as ScrollViewer;
            dataGrid1ScrollViewer.CanContentScroll = false;
            //得到第二个dataGridScrollViewer
            ScrollViewer dataGrid2ScrollViewer = (VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_RoadAttatch, 0), 0)) as ScrollViewer;

            //垂直滚动条的，恒为35*第二个data垂直齐偏移
            dataGrid1ScrollViewer.ScrollToVerticalOffset(dataGrid2ScrollViewer.VerticalOffset * 35);
        }

        /// <summary>
        /// Same alignment for the highway base grids, using the same factor of 35.
        /// </summary>
        private void HighRoadBase_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            //得到第一个dataGridScrollViewer
            ScrollViewer dataGrid1ScrollViewer = (VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_summary_HighRoadBase, 0), 0)) as ScrollViewer;
            dataGrid1ScrollViewer.CanContentScroll = false;
            //得到第二个dataGridScrollViewer
            ScrollViewer dataGrid2ScrollViewer = (VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_HighRoadBase, 0), 0)) as ScrollViewer;

            //垂直滚动条的，恒为35*第二个data垂直齐偏移
            dataGrid1ScrollViewer.ScrollToVerticalOffset(dataGrid2ScrollViewer.VerticalOffset * 35);
        }

        /// <summary>
        /// Same alignment for the highway attachment grids, using the same factor of 35.
        /// </summary>
        private void HighRoadAttatch_ScrollChanged(object sender, ScrollChangedEventArgs e) {
            //得到第一个dataGridScrollViewer
            ScrollViewer dataGrid1ScrollViewer = (VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_summary_HighRoadAttatch, 0), 0)) as ScrollViewer;
            dataGrid1ScrollViewer.CanContentScroll = false;
            //得到第二个dataGridScrollViewer
            ScrollViewer dataGrid2ScrollViewer = (VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_HighRoadAttatch, 0), 0)) as ScrollViewer;

            //垂直滚动条的，恒为35*第二个data垂直齐偏移
            dataGrid1ScrollViewer.ScrollToVerticalOffset(dataGrid2ScrollViewer.VerticalOffset * 35);
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
        }

        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e) {
            // Resets every inline of the TextBlock to grey (85, 85, 85) when the pointer leaves.
            // Each inline is cast to Run, as built by TextBlock_MouseEnter.
            TextBlock txt = sender as TextBlock;
            if (txt.Inlines != null) {
                foreach (var item in txt.Inlines) {
                    (item as Run).Foreground = new SolidColorBrush(Color.FromRgb(85, 85, 85));
                }
            }
        }

        /// <summary>
        /// Splits the text into clickable Runs. The separator is ',' if the text has one, otherwise
        /// '、' if present, otherwise a space. Each part becomes a Run with a click handler, and
        /// each separator becomes its own Run tagged "n". Example "A,B,C": the Runs are "A" "," "B"
        /// "," "C", and n moves 0→1→2→3→4→5.
        /// </summary>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e) {
            TextBlock tbox = sender as TextBlock;
            if (!string.IsNullOrEmpty(tbox.Text)) {
                char splitChar = ' ';
                if (tbox.Text.Contains(","))
                    splitChar = ',';
                else if (tbox.Text.Contains("、"))
                    splitChar = '、';
                var className = tbox.Text.Split(new char[] { splitChar }).ToList();
                string content = tbox.Text;
                // After Inlines is cleared, the TextBlock's Text becomes the joined text of the
                // Runs added below, so entering the control again splits the same text again.
                tbox.Inlines.Clear();
                int n = 0;
                foreach (string name in className) {
                    int f = 0;
                    // The search for a part starts at n, the end of the previous separator; a part
                    // not found from there is skipped.
                    if ((f = content.IndexOf(name, n)) == -1) {
                        continue;
                    }
                    // The Run text is taken from position n with the part's length, so it matches
                    // the part when the part starts exactly at n.
                    Run rn = new Run() { Text = content.Substring(n, name.Length) };
                    rn.PreviewMouseLeftButtonDown += Rn_MouseLeftButtonDown;
                    n = f + name.Length;
                    tbox.Inlines.Add(rn);
                    if (content.Length > n) {
                        // A separator Run is added only when text remains after the part, so no
                        // separator follows the last part; its length is one character, so n moves
                        // on by one.
                        Run rn1 = new Run() { Text = content.Substring(n, splitChar.ToString().Length) };
                        n = n + 1;
                        rn1.Tag = "n";
                        tbox.Inlines.Add(rn1);
                    }
                }
            }
        }

        private void Rn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        }

        private void Window_Closed(object sender, EventArgs e) {
            // Tells the caller through ChangeCommandStatus, with null arguments, that the window
            // has closed.
            ChangeCommandStatus?.Invoke(null, null);
        }

        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e) {
        }

        private void JZJUTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Climbs three Grid ancestors from the clicked Border to reach the container whose
            // Borders form one highlight group.
            var borde = Controls.FindParent<Grid>(
                Controls.FindParent<Grid>(
                Controls.FindParent<Grid>(
                (sender as Border))));
            //先置空所有色
            ObservableCollection<Border> initToolBarWeChatUserSp = new ObservableCollection<Border>();
            // First clears every Border in that container to transparent white (alpha 0). Then
            // only the clicked Border gets the half-transparent light grey below, so at most one
            // Border in the group looks selected.
            Controls.GetChildObjects<Border>(borde, typeof(Border)).ForEach(x => {
                initToolBarWeChatUserSp.Add(x);
            });
            foreach (Border item in initToolBarWeChatUserSp) {
                item.Background = new SolidColorBrush(new Color {
                    R = 255,
                    G = 255,
                    B = 255,
                    A = 0
                });
            }
            (sender as Border).Background = new SolidColorBrush(new Color {
                R = 235,
                G = 235,
                B = 235,
                A = 128
            });
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            // Opens a save dialog with "pdf" as the first filter and the default file name. With
            // AddExtension and DefaultExt set, ".pdf" is added when the user types no extension,
            // and RestoreDirectory puts the working directory back after the dialog closes.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*";
            saveFileDialog.FileName = "建设工程设计方案审查报告";
            saveFileDialog.DefaultExt = "pdf";
            saveFileDialog.AddExtension = true;
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.ShowDialog();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e) {
            // Setting DialogResult closes a window opened with ShowDialog (WPF throws if it was
            // shown another way); IsExport is set before control goes back to the caller.
            this.DialogResult = true;
            IsExport = true;
        }

        /// <summary>
        /// Renders each element into a PNG held in memory and, only when flag equals
        /// "SelfCheck_Road", passes the streams to Image2PDFEx; any other flag returns true without
        /// writing a file. Elements with no laid-out size are skipped, so an element that was never
        /// shown adds no page. An exception during rendering shows a message and returns false.
        /// Errors inside Image2PDFEx are handled there with their own message, so they do not
        /// change this return value.
        /// </summary>
        public bool SaveFrameworkElementToPDF(List<FrameworkElement> uis, string output_file, string flag) {
            try {
                // Reads the DPI of the desktop device context so the bitmap matches the screen's
                // pixel density instead of WPF's 96-unit measures.
                using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero)) {
                    var DpiX = g.DpiX;
                    var DpiY = g.DpiY;
                    List<MemoryStream> mss = new List<MemoryStream>();
                    foreach (var ui in uis) {
                        if (ui.ActualWidth <= 0 || ui.ActualHeight <= 0) {
                            continue;
                        }
                        var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                        var memoryStream = new MemoryStream();

                        // Pixel size = DPI / 96 × device-independent size: at 144 DPI an 800×600
                        // element gives a 1200×900 bitmap. Pbgra32 keeps the alpha channel.
                        var renderTargetBitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)(DpiX / 96 * ui.ActualWidth), (int)(DpiY / 96 * ui.ActualHeight), DpiX, DpiY, System.Windows.Media.PixelFormats.Pbgra32);
                        renderTargetBitmap.Render(ui);
                        encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(renderTargetBitmap));
                        // Each stream is left in the list after encoding, in the same order as the
                        // elements, so page order follows the input list.
                        encoder.Save(memoryStream);
                        mss.Add(memoryStream);
                    }

                    if (flag == "SelfCheck_Road") {
                        Image2PDFEx(mss, output_file);
                    }
                }
                GC.Collect();
                return true;
            }
            catch (Exception) {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
                return false;
            }
        }

        public void Image2PDFEx(List<MemoryStream> mss, string output_file) {
            try {
                // Hands the PNG streams and the path to SelfCheckTools; any exception shows the
                // "export failed" message and is not passed on.
                SelfCheckTools.Image2PDFEx(mss, output_file);
            }
            catch (Exception) {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
            }
        }

        /// <summary>
        /// Copies the array into a block of unmanaged memory of the same size from
        /// Marshal.AllocHGlobal. The caller owns the returned pointer and must release it with
        /// Marshal.FreeHGlobal; a null array throws when Length is read.
        /// </summary>
        public IntPtr BytesToIntptr(byte[] bytes) {
            int size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }

        #region 效果图
        //界面点击效果
        private void Image_MouseDown_CheckState_BriageBase(object sender, MouseButtonEventArgs e) {
            // Same toggle pattern as the road handlers, applied to BriageBaseWrongCount. This
            // window's loaders do not set that count, so its starting value must already parse as
            // an integer.
            MeldaVel.CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (cCoutInfo.State == "1") {
                cCoutInfo.State = "0";
                m_CheckState.BriageBaseWrongCount = (int.Parse(m_CheckState.BriageBaseWrongCount) + 1).ToString();
            } else {
                cCoutInfo.State = "1";
                m_CheckState.BriageBaseWrongCount = (int.Parse(m_CheckState.BriageBaseWrongCount) - 1).ToString();
            }
        }
        private void Image_MouseDown_CheckState_BriageMemo(object sender, MouseButtonEventArgs e) {
            // Same toggle pattern, applied to BriageMemoWrongCount, which also has to hold an
            // integer string before the first click.
            MeldaVel.CCoutInfo cCoutInfo = (sender as System.Windows.Controls.Image).Tag as MeldaVel.CCoutInfo;
            if (cCoutInfo.State == "1") {
                cCoutInfo.State = "0";
                m_CheckState.BriageMemoWrongCount = (int.Parse(m_CheckState.BriageMemoWrongCount) + 1).ToString();
            } else {
                cCoutInfo.State = "1";
                m_CheckState.BriageMemoWrongCount = (int.Parse(m_CheckState.BriageMemoWrongCount) - 1).ToString();
            }
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            //滚轮使scrollViewer滚动
            UseTheScrollViewerScrolling(this.scroll);
        }

        public void UseTheScrollViewerScrolling(FrameworkElement fElement) {
            // The handler only looks up the element under the pointer; it never sets Handled, so
            // the wheel event carries on through normal routing.
            fElement.PreviewMouseWheel += new MouseWheelEventHandler(
                (object sender, MouseWheelEventArgs e) => {
                    //鼠标悬停位置下面的可视化元素
                    try {
                        UIElement element = Mouse.DirectlyOver as UIElement;
                        string element1 = element == null ? null : element.ToString();
                    }
                    catch (Exception) {
                    }
                }
            );
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e) {
            if ((sender as Label).Tag != null) {
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Checks the new size against the working area of the screen that holds most of the
            // window.
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)this.Width, (int)this.Height));
            System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromRectangle(rect);
            // When the rendered size differs from the working area in either direction, the max
            // button shows the template used for the not-filled state.
            if (this.RenderSize.Width != screen.WorkingArea.Width || this.RenderSize.Height != screen.WorkingArea.Height) {
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            }

            // If the window is larger than the working area in either direction, WindowState is
            // set back to Normal.
            if (this.ActualHeight > screen.WorkingArea.Height || this.ActualWidth > screen.WorkingArea.Width) {
                this.WindowState = WindowState.Normal;
            }

        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e) {
            (sender as Grid).Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e) {

        }

        private void Button_Click_3(object sender, RoutedEventArgs e) {

        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e) {
            // Sets up wheel forwarding for each DataGrid when it loads. When the pointer is over
            // something whose type name does not contain "TextBox", a new bubbling MouseWheel
            // event with the same device, time and delta is raised from the DataGrid so its
            // ancestors can scroll. Over a TextBox, or when nothing is under the pointer, nothing
            // is forwarded.
            var dataGrid = sender as DataGrid;
            var item = dataGrid.DataContext;
            dataGrid.PreviewMouseWheel += (s, routedEventArgs) => {
                UIElement element = Mouse.DirectlyOver as UIElement;
                string element1 = element == null ? null : element.ToString();
                if (!string.IsNullOrEmpty(element1)) {
                    if (!element1.Contains("TextBox")) {
                        // The new args copy device, timestamp and delta; RoutedEvent must be set
                        // before RaiseEvent, and Source is set to the grid that raised it.
                        MouseWheelEventArgs newEvent = new MouseWheelEventArgs(routedEventArgs.MouseDevice, routedEventArgs.Timestamp, routedEventArgs.Delta);
                        newEvent.RoutedEvent = UIElement.MouseWheelEvent;
                        newEvent.Source = sender;
                        dataGrid.RaiseEvent(newEvent);
                    }
                }
            };
        }

        private void DataGrid1_Loaded(object sender, RoutedEventArgs e) {
            var item = (sender as DataGrid).DataContext;
        }

        private void UniformGrid_Loaded(object sender, RoutedEventArgs e) {
        }

        private void TextBox_SizeChanged(object sender, SizeChangedEventArgs e) {

        }


        private void grid_jczb_ScrollChanged(object sender, ScrollChangedEventArgs e) {
        }

        private void grid_jtgh_ScrollChanged(object sender, ScrollChangedEventArgs e) {
        }

        //一直滚动到顶部或底部才切换外面的滚轮
        private void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e) {
            // Scrolling inside a text box is handled at its edges. At offset 0 the box is nudged
            // down by 0.1 and the event is marked handled, so neither the box nor its ancestors
            // scroll on that turn; the next turn finds 0.1 and passes through normally. At the
            // bottom, or when the scrollbar is Disabled or Hidden, it is nudged up by 0.1 and
            // marked handled. Anywhere else the event continues unchanged.
            var textBox = sender as TextBox;
            // Offset 0 is checked first, so a box at the top with a hidden scrollbar takes this
            // branch and not the GetScroll branch.
            if (textBox.VerticalOffset == 0) {
                textBox.ScrollToVerticalOffset(textBox.VerticalOffset + 0.1);
                e.Handled = true;
            } else if (GetScroll(textBox)) {
                textBox.ScrollToVerticalOffset(textBox.VerticalOffset - 0.1);
                e.Handled = true;
            } else
                e.Handled = false;
        }

        /// <summary>
        /// Returns true when the box is scrolled to the bottom or its vertical scrollbar is
        /// Disabled or Hidden. The bottom test uses exact double equality and requires a nonzero
        /// offset: with extent 300 and viewport 100, offset 200 gives true, while 199.5 or 0 gives
        /// false.
        /// </summary>
        private bool GetScroll<T>(T t) where T : TextBox {
            double VerticalOffset = t.VerticalOffset;
            double ViewportHeight = t.ViewportHeight;
            double ExtentHeight = t.ExtentHeight;
            //已滚动到底部时允许滚动
            bool isExistScroll = VerticalOffset != 0 && VerticalOffset + ViewportHeight == ExtentHeight;
            if (t.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || t.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden) {
                isExistScroll = true;
            }
            return isExistScroll;
        }
    }
}
