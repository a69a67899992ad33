/*
 * Builds and runs a self-check window for railway design data. The private constructor is reached
 * through GetInstance. It feeds seventeen sections of TotalData into their DataGrids and writes
 * each section's total and wrong counts into one shared CheckCount, which is bound to the count
 * area; sections with no rows are collapsed. Status-image clicks toggle a row's State between "1"
 * and "0" and move the matching wrong count by one, while position-image clicks hand the row to
 * SelfCheckTools.ZoomToItem. Title-bar, maximize and size-change handlers emulate maximize and
 * restore by sizing the window to the screen's working area or to 5/6 of it, and export renders
 * elements to PNG streams that SelfCheckTools joins into a PDF.
 */
using MeldaVel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Drawing.Imaging;
using System.IO;
using Path = System.IO.Path;
using System.Drawing.Printing;
using System.Windows.Media.Effects;

namespace RedactionManager.UI.CheckTable
{
    /// <summary>
    /// SelfCheck_Railway.xaml 的交互逻辑
    /// </summary>
    public partial class SelfCheck_Railway : Window
    {
        /// <summary>
        /// Holds the window most recently built by GetInstance. Each GetInstance call replaces it
        /// with a brand-new window, and the static CloseWindow closes it and sets it back to null.
        /// </summary>
        private static SelfCheck_Railway Instance;

        private TotalData m_TotalData;
        /// <summary>
        /// Shared counter object. Every Get method below writes its section's AllCount and
        /// WrongCount here, the status-click handlers parse and rewrite the WrongCount values, and
        /// the constructor binds it to allTable. Counts are kept as decimal strings, so each update
        /// goes through Int32.Parse and ToString.
        /// </summary>
        CheckCount m_CheckState = new CheckCount();//异常个数
        /// <summary>
        /// Optional callback that is invoked with (null, null) by the close-button handler and by
        /// Window_Closed, in each case only when it is not null.
        /// </summary>
        public Action<object,EventArgs> ChangeCommandStatus;
        /// <summary>
        /// Mouse position inside Title recorded by Title_MouseDown. Title_MouseMove compares the
        /// current position against it, so a press without movement does not resize or drag the
        /// window.
        /// </summary>
        private Point Location;
        /// <summary>
        /// Set to true only by Button_Click_2, and only after its DialogResult assignment succeeds.
        /// </summary>
        public bool IsExport = false;
        private bool isSearing;
        private string showPart = "";
        /// <summary>
        /// 获取窗口实例
        /// </summary>
        public static SelfCheck_Railway GetInstance(TotalData totalData, bool isImplement=true)
        {
            // Always constructs a fresh window. The rectangle handed to Screen.FromRectangle is
            // built from the new window's Left, Top, Width and Height before it is shown, and
            // WinForms returns the screen that contains most of that rectangle.
            Instance = new SelfCheck_Railway(totalData, isImplement);
            System.Windows.Forms.Screen result = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Instance.Left, (int)Instance.Top), new System.Drawing.Size((int)Instance.Width, (int)Instance.Height)));
            // Uses integer arithmetic on the working area. A 1920 by 1040 working area gives
            // 1920*5/6 = 1600 wide and 1040*5/6 = 866 high, which is the same 5/6 restored size
            // that MaxWindow and Title_MouseMove use.
            Instance.Width = result.WorkingArea.Width * 5 / 6;
            Instance.Height = result.WorkingArea.Height * 5 / 6;
            return Instance;
        }

        public static void CloseWindow()
        {
            // The null check makes repeated calls harmless, and clearing Instance afterwards lets
            // the next GetInstance start from nothing.
            if (Instance != null)
            {
                Instance.Close();
                Instance = null;
            }
        }
        /// <summary>
        /// Private, so windows are created through GetInstance. It fills every section's grid and
        /// counters from totalData, then binds the header and count areas.
        /// </summary>
        private SelfCheck_Railway(TotalData totalData,bool isImplement=true)
        {
            // Any exception in the steps below is swallowed. Every step after the failing one is
            // skipped, including both DataContext assignments at the end.
            try
            {
                // Lets a modeless WPF window opened from a Windows Forms host receive keyboard
                // input.
                System.Windows.Forms.Integration.ElementHost.EnableModelessKeyboardInterop(this);
                InitializeComponent();
                
                // Each call handles one section on its own. It either binds its grid and sets its
                // two counters in m_CheckState, or, when its list is null or empty, collapses the
                // section's border and leaves that section's counters unset.
                GetStationMainInfo(totalData, ref m_CheckState);
                GetStationMainPointInfo(totalData, ref m_CheckState);
                GetStationMainDesignInfo(totalData, ref m_CheckState);
                GetStationAttatchInfo(totalData, ref m_CheckState);
                GetUnderStationAttatch_BuildingInfo(totalData, ref m_CheckState);
                GetStationAttatchPointInfo(totalData, ref m_CheckState);
                GetStationAttatchDesignInfo(totalData, ref m_CheckState);
                GetUnderRange_MainInfo(totalData, ref m_CheckState);
                GetUnderRange_OutsidePointInfo(totalData, ref m_CheckState);
                GetUnderRange_ControlPointInfo(totalData, ref m_CheckState);
                GetlistRailCar_MainInfo(totalData, ref m_CheckState);
                GetlistRailCar_HouseInfo(totalData, ref m_CheckState);
                GetlistRailCar_RedPointInfo(totalData, ref m_CheckState);
                GetlistRailCar_DesignInfo(totalData, ref m_CheckState);
                GetlistGroundStation_MainInfo(totalData, ref m_CheckState);
                GetGroundStation_PointInfo(totalData, ref m_CheckState);
                GetlistGroundStation_DesignInfo(totalData, ref m_CheckState);
                // Header data built from the project name and the export time in totalData, then
                // bound to baseinfogrid.
                BaseInfo baseInfo = new BaseInfo();
                baseInfo.ProjectName = totalData.sProjectName;
                baseInfo.DeclareDate = totalData.ExportBDBTime;

                baseinfogrid.DataContext = baseInfo;
                // Bound only after every section has written its counters.
                allTable.DataContext = m_CheckState;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 获取站点/接收井主体信息矩形框信息区间信息表
        /// </summary>
        private void GetStationMainInfo(TotalData totalData, ref CheckCount check)
        {
            // A null list and an empty list both hide the section. Otherwise every row's State and
            // StateChange are reset to "1" before binding, so the wrong count can start at "0" and
            // agree with the rows. For example, with 4 rows AllCount becomes "4" and WrongCount
            // "0".
            if (totalData.listUnderStationMain_MainInfo != null && totalData.listUnderStationMain_MainInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderStationMain_MainInfo.Count; i++)
                {
                    // "1" is the unflagged state. Image_MouseDown_CheckState_StationMain flips it
                    // to "0" and raises StationMainInfoWrongCount by one.
                    totalData.listUnderStationMain_MainInfo[i].State = "1";
                    totalData.listUnderStationMain_MainInfo[i].StateChange = "1";
                }

                // The grid is bound to the totalData list itself, so state changes made by the
                // click handlers land on the same row objects that totalData holds.
                grid_StationMainInfo.ItemsSource = totalData.listUnderStationMain_MainInfo;
                check.StationMainInfoAllCount = totalData.listUnderStationMain_MainInfo.Count.ToString();
                check.StationMainInfoWrongCount = "0";
            }
            else
            {
                StationMainInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取站点/接收井主体控制图纸退让管线区域
        /// </summary>
        private void GetStationMainPointInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same reset, bind and count sequence as GetStationMainInfo, for the point
            // rows. Image_MouseDown_CheckState_StationMainPoint keeps
            // StationMainPointInfoWrongCount in step with these rows.
            if (totalData.listUnderStationMain_PointInfo != null && totalData.listUnderStationMain_PointInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderStationMain_PointInfo.Count; i++)
                {
                    totalData.listUnderStationMain_PointInfo[i].State = "1";
                    totalData.listUnderStationMain_PointInfo[i].StateChange = "1";
                }
                grid_StationMainPointInfo.ItemsSource = totalData.listUnderStationMain_PointInfo;
                check.StationMainPointInfoAllCount = totalData.listUnderStationMain_PointInfo.Count.ToString();
                check.StationMainPointInfoWrongCount = "0";
            }
            else
            {
                StationMainPointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取站点/接收井主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        private void GetStationMainDesignInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same pattern for the design rows. A null or empty list collapses
            // StationMainDesignInfoPanelBorder and leaves both design counters unset.
            if (totalData.listUnderStationMain_DesignInfo != null && totalData.listUnderStationMain_DesignInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderStationMain_DesignInfo.Count; i++)
                {
                    totalData.listUnderStationMain_DesignInfo[i].State = "1";
                    totalData.listUnderStationMain_DesignInfo[i].StateChange = "1";
                }
                grid_StationMainDesignInfo.ItemsSource = totalData.listUnderStationMain_DesignInfo;
                check.StationMainDesignInfoAllCount = totalData.listUnderStationMain_DesignInfo.Count.ToString();
                check.StationMainDesignInfoWrongCount = "0";
            }
            else
            {
                StationMainDesignInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 获取站点附属建筑物/接收井附属主体信息基本信息表
        /// </summary>
        private void GetStationAttatchInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same pattern for the attached-building base rows, which
            // Image_MouseDown_CheckState_StationAttatch later toggles through
            // StationAttatchInfoWrongCount.
            if (totalData.listUnderStationAttatch_MainInfo != null && totalData.listUnderStationAttatch_MainInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderStationAttatch_MainInfo.Count; i++)
                {
                    totalData.listUnderStationAttatch_MainInfo[i].State = "1";
                    totalData.listUnderStationAttatch_MainInfo[i].StateChange = "1";
                }
                grid_StationAttatchInfo.ItemsSource = totalData.listUnderStationAttatch_MainInfo;
                check.StationAttatchInfoAllCount = totalData.listUnderStationAttatch_MainInfo.Count.ToString();
                check.StationAttatchInfoWrongCount = "0";
            }
            else
            {
                StationAttatchInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取站点附属建筑物/接收井附属主体信息接驳建筑信息表
        /// </summary>
        private void GetUnderStationAttatch_BuildingInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same pattern for the connecting-building rows, with the counters going
            // to UnderStationAttatch_BuildingInfoAllCount and
            // UnderStationAttatch_BuildingInfoWrongCount.
            if (totalData.listUnderStationAttatch_BuildingInfo != null && totalData.listUnderStationAttatch_BuildingInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderStationAttatch_BuildingInfo.Count; i++)
                {
                    totalData.listUnderStationAttatch_BuildingInfo[i].State = "1";
                    totalData.listUnderStationAttatch_BuildingInfo[i].StateChange = "1";
                }
                grid_UnderStationAttatch_BuildingInfo.ItemsSource = totalData.listUnderStationAttatch_BuildingInfo;
                check.UnderStationAttatch_BuildingInfoAllCount = totalData.listUnderStationAttatch_BuildingInfo.Count.ToString();
                check.UnderStationAttatch_BuildingInfoWrongCount = "0";
            }
            else
            {
                UnderStationAttatch_BuildingInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取站点附属建筑物/接收井附属主体控制图纸退让管线区域
        /// </summary>
        private void GetStationAttatchPointInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same pattern for the attached-building point rows, paired with
            // Image_MouseDown_CheckState_StationAttatchPoint.
            if (totalData.listUnderStationAttatch_PointInfo != null && totalData.listUnderStationAttatch_PointInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderStationAttatch_PointInfo.Count; i++)
                {
                    totalData.listUnderStationAttatch_PointInfo[i].State = "1";
                    totalData.listUnderStationAttatch_PointInfo[i].StateChange = "1";
                }
                grid_StationAttatchPointInfo.ItemsSource = totalData.listUnderStationAttatch_PointInfo;
                check.StationAttatchPointInfoAllCount = totalData.listUnderStationAttatch_PointInfo.Count.ToString();
                check.StationAttatchPointInfoWrongCount = "0";
            }
            else
            {
                StationAttatchPointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取站点附属建筑物/接收井附属主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        private void GetStationAttatchDesignInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same pattern for the attached-building design rows, paired with
            // Image_MouseDown_CheckState_StationAttatchDesign.
            if (totalData.listUnderStationAttatch_DesignInfo != null && totalData.listUnderStationAttatch_DesignInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderStationAttatch_DesignInfo.Count; i++)
                {
                    totalData.listUnderStationAttatch_DesignInfo[i].State = "1";
                    totalData.listUnderStationAttatch_DesignInfo[i].StateChange = "1";
                }
                grid_StationAttatchDesignInfo.ItemsSource = totalData.listUnderStationAttatch_DesignInfo;
                check.StationAttatchDesignInfoAllCount = totalData.listUnderStationAttatch_DesignInfo.Count.ToString();
                check.StationAttatchDesignInfoWrongCount = "0";
            }
            else
            {
                StationAttatchDesignInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取区间矩形信息参数表个数
        /// </summary>
        private void GetUnderRange_MainInfo(TotalData totalData, ref CheckCount check)
        {
            // Unlike the other sections, the source rows are reshaped instead of bound directly.
            // Each item yields one summary row (name1, name2) and five detail rows built from
            // name3 through name7, with indexes 1 to 5. The counters count detail rows, so 2
            // source items give 2 summary rows, 10 detail rows, AllCount "10" and WrongCount "0".
            if (totalData.listUnderRange_MainInfo != null && totalData.listUnderRange_MainInfo.Count > 0)
            {
                List<CCoutInfo> listsummaryCInfos = new List<CCoutInfo>();
                List<CCoutInfo> listCInfos = new List<CCoutInfo>();
                foreach (var item in totalData.listUnderRange_MainInfo)
                {
                    CCoutInfo summaryInfoItem = new CCoutInfo();
                    // Every summary row gets index 1, and summary rows get no State or
                    // StateChange.
                    summaryInfoItem.index = 1;
                    summaryInfoItem.name = item.name1;
                    summaryInfoItem.content = item.name2;
                    listsummaryCInfos.Add(summaryInfoItem);

                    // Only detail rows carry State "1", because these are the CCoutInfo objects
                    // that Image_MouseDown_CheckState_UnderRange_MainInfo toggles.
                    CCoutInfo cInfoItem1 = new CCoutInfo();
                    cInfoItem1.index = 1;
                    cInfoItem1.name = "区间长度";
                    cInfoItem1.content = item.name3;
                    cInfoItem1.State = "1";
                    cInfoItem1.StateChange = "1";
                    listCInfos.Add(cInfoItem1);
                    //工法
                    CCoutInfo cInfoItem2 = new CCoutInfo();
                    cInfoItem2.index = 2;
                    cInfoItem2.name = "工法";
                    cInfoItem2.content = item.name4;
                    cInfoItem2.State = "1";
                    cInfoItem2.StateChange = "1";
                    listCInfos.Add(cInfoItem2);
                    //断面尺寸
                    CCoutInfo cInfoItem3 = new CCoutInfo();
                    cInfoItem3.index = 3;
                    cInfoItem3.name = "断面尺寸";
                    cInfoItem3.content = item.name5;
                    cInfoItem3.State = "1";
                    cInfoItem3.StateChange = "1";
                    listCInfos.Add(cInfoItem3);
                    //断面结构形式
                    CCoutInfo cInfoItem4 = new CCoutInfo();
                    cInfoItem4.index = 4;
                    cInfoItem4.name = "断面结构形式";
                    cInfoItem4.content = item.name6;
                    cInfoItem4.State = "1";
                    cInfoItem4.StateChange = "1";
                    listCInfos.Add(cInfoItem4);
                    //备注
                    CCoutInfo cInfoItem5 = new CCoutInfo();
                    cInfoItem5.index = 5;
                    cInfoItem5.name = "备注";
                    cInfoItem5.content = item.name7;
                    cInfoItem5.State = "1";
                    cInfoItem5.StateChange = "1";
                    listCInfos.Add(cInfoItem5);
                }
                // The two grids are filled from separate lists. Summary row n, counting from 1,
                // corresponds to detail rows 5n-4 through 5n.
                grid_summary_UnderRange_MainInfo.ItemsSource = listsummaryCInfos;
                grid_UnderRange_MainInfo.ItemsSource = listCInfos;
                check.UnderRange_MainInfoAllCount = listCInfos.Count.ToString();
                check.UnderRange_MainInfoWrongCount = "0";
            }
            else
            {
                UnderRange_MainInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取区间矩形信息控制图纸退让管线区域
        /// </summary>
        private void GetUnderRange_OutsidePointInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same reset, bind and count pattern. The matching click handler reads
            // each bound row as a CPointInfo.
            if (totalData.listUnderRange_OutsidePointInfo != null && totalData.listUnderRange_OutsidePointInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderRange_OutsidePointInfo.Count; i++)
                {
                    totalData.listUnderRange_OutsidePointInfo[i].State = "1";
                    totalData.listUnderRange_OutsidePointInfo[i].StateChange = "1";
                }
                grid_UnderRange_OutsidePointInfo.ItemsSource = totalData.listUnderRange_OutsidePointInfo;
                check.UnderRange_OutsidePointInfoAllCount = totalData.listUnderRange_OutsidePointInfo.Count.ToString();
                check.UnderRange_OutsidePointInfoWrongCount = "0";
            }
            else
            {
                UnderRange_OutsidePointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 区间矩形信息基坑安全控制点信息
        /// </summary>
        private void GetUnderRange_ControlPointInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same pattern for the control-point rows, which
            // Image_MouseDown_CheckState_UnderRange_ControlPointInfo also reads as CPointInfo.
            if (totalData.listUnderRange_ControlPointInfo != null && totalData.listUnderRange_ControlPointInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listUnderRange_ControlPointInfo.Count; i++)
                {
                    totalData.listUnderRange_ControlPointInfo[i].State = "1";
                    totalData.listUnderRange_ControlPointInfo[i].StateChange = "1";
                }
                grid_UnderRange_ControlPointInfo.ItemsSource = totalData.listUnderRange_ControlPointInfo;
                check.UnderRange_ControlPointInfoAllCount = totalData.listUnderRange_ControlPointInfo.Count.ToString();
                check.UnderRange_ControlPointInfoWrongCount = "0";
            }
            else
            {
                UnderRange_ControlPointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 规划列车矩形信息线路走向、规模及车辆段位置
        /// </summary>
        private void GetlistRailCar_MainInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same reset, bind and count pattern for the line-direction rows, with the
            // counters going to listRailCar_MainInfoAllCount and listRailCar_MainInfoWrongCount.
            if (totalData.listRailCar_MainInfo != null && totalData.listRailCar_MainInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listRailCar_MainInfo.Count; i++)
                {
                    totalData.listRailCar_MainInfo[i].State = "1";
                    totalData.listRailCar_MainInfo[i].StateChange = "1";
                }
                grid_listRailCar_MainInfo.ItemsSource = totalData.listRailCar_MainInfo;
                check.listRailCar_MainInfoAllCount = totalData.listRailCar_MainInfo.Count.ToString();
                check.listRailCar_MainInfoWrongCount = "0";
            }
            else
            {
                listRailCar_MainInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 规划列车矩形信息控制图纸退让管线
        /// </summary>
        private void GetlistRailCar_HouseInfo(TotalData totalData, ref CheckCount check)
        {
            // The rows are bound to grid_RailCarHouse, and Image_MouseDown_CheckState_RailCarHouse
            // reads them as CRoadInfo.
            if (totalData.listRailCar_HouseInfo != null && totalData.listRailCar_HouseInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listRailCar_HouseInfo.Count; i++)
                {
                    totalData.listRailCar_HouseInfo[i].State = "1";
                    totalData.listRailCar_HouseInfo[i].StateChange = "1";
                }
                grid_RailCarHouse.ItemsSource = totalData.listRailCar_HouseInfo;
                check.RailCarHouseAllCount = totalData.listRailCar_HouseInfo.Count.ToString();
                check.RailCarHouseWrongCount = "0";
            }
            else
            {
                RailCarHousePanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 规划列车矩形信息线路走向、规模及车辆段位置关键控制点坐标
        /// </summary>
        private void GetlistRailCar_RedPointInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same pattern for the key control-point rows, which
            // Image_MouseDown_CheckState_listRailCar_RedPoint reads as CPointInfo.
            if (totalData.listRailCar_RedPointInfo != null && totalData.listRailCar_RedPointInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listRailCar_RedPointInfo.Count; i++)
                {
                    totalData.listRailCar_RedPointInfo[i].State = "1";
                    totalData.listRailCar_RedPointInfo[i].StateChange = "1";
                }
                grid_listRailCar_RedPointInfo.ItemsSource = totalData.listRailCar_RedPointInfo;
                check.listRailCar_RedPointInfoAllCount = totalData.listRailCar_RedPointInfo.Count.ToString();
                check.listRailCar_RedPointInfoWrongCount = "0";
            }
            else
            {
                listRailCar_RedPointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取规划列车矩形信息线路主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        private void GetlistRailCar_DesignInfo(TotalData totalData, ref CheckCount check)
        {
            // Follows the same pattern for the line design rows, which
            // Image_MouseDown_CheckState_listRailCar_Design reads as CCoutInfo.
            if (totalData.listRailCar_DesignInfo != null && totalData.listRailCar_DesignInfo.Count > 0)
            {
                for (int i = 0; i < totalData.listRailCar_DesignInfo.Count; i++)
                {
                    totalData.listRailCar_DesignInfo[i].State = "1";
                    totalData.listRailCar_DesignInfo[i].StateChange = "1";
                }
                grid_listRailCar_DesignInfo.ItemsSource = totalData.listRailCar_DesignInfo;
                check.listRailCar_DesignInfoAllCount = totalData.listRailCar_DesignInfo.Count.ToString();
                check.listRailCar_DesignInfoWrongCount = "0";
            }
            else
            {
                listRailCar_DesignInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取规划车站矩形信息车站规模、相对位置及与区间线路位置关系
        /// </summary>
        private void GetlistGroundStation_MainInfo(TotalData totalData, ref CheckCount check)
        {
            // Unlike the sections above, the three GroundStation methods bind their lists without
            // resetting State or StateChange. Rows keep whatever state they already carry, while
            // WrongCount still starts at "0".
            if (totalData.listGroundStation_MainInfo != null && totalData.listGroundStation_MainInfo.Count > 0)
            {
                grid_GroundStation_MainInfo.ItemsSource = totalData.listGroundStation_MainInfo;
                check.GroundStation_MainInfoAllCount = totalData.listGroundStation_MainInfo.Count.ToString();
                check.GroundStation_MainInfoWrongCount = "0";
            }
            else
            {
                GroundStation_MainInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 规划车站矩形信息控制图纸退让管线
        /// </summary>
        private void GetGroundStation_PointInfo(TotalData totalData, ref CheckCount check)
        {
            // Binds without a state reset, exactly like GetlistGroundStation_MainInfo. A null or
            // empty list collapses GroundStation_PointInfoPanelBorder.
            if (totalData.listGroundStation_PointInfo != null && totalData.listGroundStation_PointInfo.Count > 0)
            {
                grid_GroundStation_PointInfo.ItemsSource = totalData.listGroundStation_PointInfo;
                check.GroundStation_PointInfoAllCount = totalData.listGroundStation_PointInfo.Count.ToString();
                check.GroundStation_PointInfoWrongCount = "0";
            }
            else
            {
                GroundStation_PointInfoPanelBorder.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 获取规划车站矩形信息车站主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        private void GetlistGroundStation_DesignInfo(TotalData totalData, ref CheckCount check)
        {
            // Binds without a state reset. A null or empty list collapses
            // GroundStation_DesignInfoPanelBorder and leaves its counters unset.
            if (totalData.listGroundStation_DesignInfo != null && totalData.listGroundStation_DesignInfo.Count > 0)
            {
                grid_GroundStation_DesignInfo.ItemsSource = totalData.listGroundStation_DesignInfo;
                check.GroundStation_DesignInfoAllCount = totalData.listGroundStation_DesignInfo.Count.ToString();
                check.GroundStation_DesignInfoWrongCount = "0";
            }
            else
            {
                GroundStation_DesignInfoPanelBorder.Visibility = Visibility.Collapsed;
            }

        }

        #region
        /// <summary>
        /// 状态站点/接收井主体信息矩形框信息区间信息表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_CheckState_StationMain(object sender, MouseButtonEventArgs e)
        {
            // Requires the clicked Image's Tag to be a CCoutInfo row; any other Tag makes the
            // as-cast yield null, and the State read then throws. State "1" flips to "0" and adds
            // one to StationMainInfoWrongCount. Any other value, including "0" or null, flips to
            // "1" and subtracts one. With WrongCount "2", flagging a row gives "3", and clicking
            // it again returns "2".
            CCoutInfo tmpCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                // Int32.Parse needs the counter to hold digits, which GetStationMainInfo sets
                // whenever the section has rows.
                m_CheckState.StationMainInfoWrongCount = (Int32.Parse(m_CheckState.StationMainInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.StationMainInfoWrongCount = (Int32.Parse(m_CheckState.StationMainInfoWrongCount) - 1).ToString();
            }
        }
        /// <summary>
        /// 状态站点/接收井主体控制图纸退让管线区域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_CheckState_StationMainPoint(object sender, MouseButtonEventArgs e)
        {
            // Applies the same two-way toggle to the main point rows, adjusting
            // StationMainPointInfoWrongCount.
            CCoutInfo tmpCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.StationMainPointInfoWrongCount = (Int32.Parse(m_CheckState.StationMainPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.StationMainPointInfoWrongCount = (Int32.Parse(m_CheckState.StationMainPointInfoWrongCount) - 1).ToString();
            }
        }
        /// <summary>
        /// 获取站点/接收井主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_StationMainDesign(object sender, MouseButtonEventArgs e)
        {
            // Applies the same toggle to the main design rows. The Tag must be a CCoutInfo.
            CCoutInfo tmpCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.StationMainDesignInfoWrongCount = (Int32.Parse(m_CheckState.StationMainDesignInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.StationMainDesignInfoWrongCount = (Int32.Parse(m_CheckState.StationMainDesignInfoWrongCount) - 1).ToString();
            }
        }
        /// <summary>
        /// 获取站点附属建筑物/接收井附属主体信息基本信息表
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_StationAttatch(object sender, MouseButtonEventArgs e)
        {
            // Applies the same toggle to the attached base rows, adjusting
            // StationAttatchInfoWrongCount.
            CCoutInfo tmpCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.StationAttatchInfoWrongCount = (Int32.Parse(m_CheckState.StationAttatchInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.StationAttatchInfoWrongCount = (Int32.Parse(m_CheckState.StationAttatchInfoWrongCount) - 1).ToString();
            }
        }
        /// <summary>
        /// 获取站点附属建筑物/接收井附属主体控制图纸退让管线区域
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_StationAttatchPoint(object sender, MouseButtonEventArgs e)
        {
            // Applies the same toggle to the attached point rows, adjusting
            // StationAttatchPointInfoWrongCount.
            CCoutInfo tmpCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.StationAttatchPointInfoWrongCount = (Int32.Parse(m_CheckState.StationAttatchPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.StationAttatchPointInfoWrongCount = (Int32.Parse(m_CheckState.StationAttatchPointInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// 获取站点附属建筑物/接收井附属主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_StationAttatchDesign(object sender, MouseButtonEventArgs e)
        {
            // Applies the same toggle to the attached design rows, adjusting
            // StationAttatchDesignInfoWrongCount.
            CCoutInfo tmpCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.StationAttatchDesignInfoWrongCount = (Int32.Parse(m_CheckState.StationAttatchDesignInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.StationAttatchDesignInfoWrongCount = (Int32.Parse(m_CheckState.StationAttatchDesignInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// 获取区间矩形信息参数表(个数)
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_UnderRange_MainInfo(object sender, MouseButtonEventArgs e)
        {
            // Toggles one of the five-per-item detail rows built by GetUnderRange_MainInfo. The
            // count it changes therefore counts detail rows, not source items.
            CCoutInfo tmpCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.UnderRange_MainInfoWrongCount = (Int32.Parse(m_CheckState.UnderRange_MainInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.UnderRange_MainInfoWrongCount = (Int32.Parse(m_CheckState.UnderRange_MainInfoWrongCount) - 1).ToString();
            }
        }
        /// <summary>
        /// 获取区间矩形信息控制图纸退让管线区域
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_UnderRange_OutsidePointInfo(object sender, MouseButtonEventArgs e)
        {
            // Works like the CCoutInfo handlers, except the Tag must be a CPointInfo.
            CPointInfo tmpCoutInfo = (sender as Image).Tag as CPointInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.UnderRange_OutsidePointInfoWrongCount = (Int32.Parse(m_CheckState.UnderRange_OutsidePointInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.UnderRange_OutsidePointInfoWrongCount = (Int32.Parse(m_CheckState.UnderRange_OutsidePointInfoWrongCount) - 1).ToString();
            }
        }
        /// <summary>
        /// 获取区间矩形信息基坑安全控制点信息
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_UnderRange_ControlPointInfo(object sender, MouseButtonEventArgs e)
        {
            // Applies the same CPointInfo toggle to the control-point rows, adjusting
            // UnderRange_ControlPointInfoWrongCount.
            CPointInfo tmpCoutInfo = (sender as Image).Tag as CPointInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.UnderRange_ControlPointInfoWrongCount = (Int32.Parse(m_CheckState.UnderRange_ControlPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.UnderRange_ControlPointInfoWrongCount = (Int32.Parse(m_CheckState.UnderRange_ControlPointInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// 规划列车矩形信息控制图纸退让管线
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_RailCarHouse(object sender, MouseButtonEventArgs e)
        {
            // Applies the same toggle for rows typed as CRoadInfo, adjusting
            // RailCarHouseWrongCount.
            CRoadInfo tmpCoutInfo = (sender as Image).Tag as CRoadInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.RailCarHouseWrongCount = (Int32.Parse(m_CheckState.RailCarHouseWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.RailCarHouseWrongCount = (Int32.Parse(m_CheckState.RailCarHouseWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// 规划列车矩形信息线路走向、规模及车辆段位置关键控制点坐标
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_listRailCar_RedPoint(object sender, MouseButtonEventArgs e)
        {
            // Applies the same CPointInfo toggle to the key control-point rows, adjusting
            // listRailCar_RedPointInfoWrongCount.
            CPointInfo tmpCoutInfo = (sender as Image).Tag as CPointInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.listRailCar_RedPointInfoWrongCount = (Int32.Parse(m_CheckState.listRailCar_RedPointInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.listRailCar_RedPointInfoWrongCount = (Int32.Parse(m_CheckState.listRailCar_RedPointInfoWrongCount) - 1).ToString();
            }
        }

        /// <summary>
        /// 获取规划列车矩形信息线路主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_listRailCar_Design(object sender, MouseButtonEventArgs e)
        {
            // Applies the same CCoutInfo toggle to the line design rows, adjusting
            // listRailCar_DesignInfoWrongCount.
            CCoutInfo tmpCoutInfo = (sender as Image).Tag as CCoutInfo;
            if (tmpCoutInfo.State == "1")
            {
                tmpCoutInfo.State = "0";
                m_CheckState.listRailCar_DesignInfoWrongCount = (Int32.Parse(m_CheckState.listRailCar_DesignInfoWrongCount) + 1).ToString();
            }
            else
            {
                tmpCoutInfo.State = "1";
                m_CheckState.listRailCar_DesignInfoWrongCount = (Int32.Parse(m_CheckState.listRailCar_DesignInfoWrongCount) - 1).ToString();
            }
        }
        /// <summary>
        /// 获取规划列车矩形信息线路走向、规模及车辆段位置
        /// </summary>
        /// <param name="sender"></param>
        private void Image_MouseDown_CheckState_listRailCar_MainInfo(object sender, MouseButtonEventArgs e)
        {


        }

        #endregion

        #region 定位

        /// <summary>
        /// 定位站点/接收井主体信息(矩形框信息)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_Position_StationMain(object sender, MouseButtonEventArgs e)
        {
            // The hard cast throws if sender is not a FrameworkElement. Its Tag, the row bound to
            // the clicked image, is passed unchanged to SelfCheckTools.ZoomToItem.
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        /// <summary>
        /// 站点/接收井主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_Position_StationMainDesign(object sender, MouseButtonEventArgs e)
        {
            // Forwards the clicked element's Tag to ZoomToItem in the same way as the other
            // position handlers.
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        /// <summary>
        /// 站点/接收井主体控制图纸退让管线区域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_Position_StationMainPoint(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        /// <summary>
        /// 站点附属建筑物
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_Position_StationAttatchDesign(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
     
        /// <summary>
        /// 控制图纸退让管线区域
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_Position_UnderRange_OutsidePointInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        /// <summary>
        /// 基坑安全控制点信息（矩形框）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_Position_UnderRange_ControlPointInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }
        /// <summary>
        /// 区间矩形信息主体建筑物（构筑物）设计指标和荷载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDown_Position_UnderRange_DesignInfo(object sender, MouseButtonEventArgs e)
        {
            SelfCheckTools.ZoomToItem(((FrameworkElement)sender).Tag);
        }

        #endregion

        private void UnderRange_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Reaches each grid's ScrollViewer as the first child of its first visual child. This
            // relies on the grids' templates having that shape and on both grids already being in
            // the visual tree.
            ScrollViewer summaryScroll = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_summary_UnderRange_MainInfo, 0), 0) as ScrollViewer;
            // Turning off CanContentScroll makes the summary grid scroll by pixels, so
            // ScrollToVerticalOffset is given a pixel value.
            summaryScroll.CanContentScroll = false;
            ScrollViewer mainScroll = VisualTreeHelper.GetChild(VisualTreeHelper.GetChild(grid_UnderRange_MainInfo, 0), 0) as ScrollViewer;
            // Multiplies the main grid's offset by 35, so an offset of 3 scrolls the summary grid
            // to 105. Only the vertical position is copied, and only from the main grid to the
            // summary grid.
            summaryScroll.ScrollToVerticalOffset(mainScroll.VerticalOffset * 35);
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void SelfCheck_Railway_Closed()
        {
           
        }
        /// <summary>
        /// 更改皮肤
        /// </summary>
        private void SkinManager_ChangeSkin()
        {

        }

        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles every Grid under the nearest StackPanel ancestor of the clicked DockPanel.
            CollapseStackPanel(sender);
        }

        private void StackPanel_MouseDown_jfpt(object sender, MouseButtonEventArgs e)
        {
            // The DockPanel's Tag must hold the StackPanel to show or hide; a Tag of any other
            // kind leaves tst null, and the next step throws.
            StackPanel tst = (sender as DockPanel).Tag as StackPanel;
            tst.Visibility = tst.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }
        private void CollapseStackPanel(object sender)
        {
            // Each Grid that Controls.GetChildObjects returns is flipped on its own, so grids that
            // were already collapsed become visible while visible ones collapse.
            DependencyObject dependencyObject = Controls.FindParent<StackPanel>(sender as DockPanel);
            ObservableCollection<Grid> initToolBarWeChatUserSp = new ObservableCollection<Grid>();
            Controls.GetChildObjects<Grid>(dependencyObject, typeof(Grid)).ForEach((x) =>
            {
                initToolBarWeChatUserSp.Add(x);
            });
            foreach (var border in initToolBarWeChatUserSp)
            {
              
                border.Visibility = border.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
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
        /// 基础信息对比数据获取
        /// </summary>
        public void BaseInfoDataGetAndCheck()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {

            }));
        }


        /// <summary>
        /// 管线
        /// </summary>
        private void GetPipeList(TotalData totalData)
        {
            foreach (var item in totalData.listPipes)
            {
            }
        }
        /// <summary>
        ///图纸路段控制点信息
        /// </summary>
        private void GetJianZhuJianJuList()
        {
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
       
        }
        #region 窗口右上角的关闭 模态 最小化按钮动作实现
        /// <summary>
        /// 窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            // Closes the window before the callback runs, then passes null for both callback
            // arguments.
            Close();
            if(ChangeCommandStatus!=null)
            {
                ChangeCommandStatus(null, null);
            }
           
        }
        /// <summary>
        /// 窗口最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MinWindow(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 窗口最大化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MaxWindow(object sender, RoutedEventArgs e)
        {
            // Maximizing is emulated by sizing the window to the screen's working area instead of
            // setting WindowState, so the taskbar area stays uncovered. A window whose size
            // already equals the working area is treated as maximized and gets restored.
            System.Windows.Forms.Screen result = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)Width, (int)Height)));
            if (result.WorkingArea.Width == Width && result.WorkingArea.Height == Height)
            {
                // Restoring centres a 5/6-size window with a 1/12 margin on each side. On a 1920
                // by 1040 working area at (0,0), that gives Left 160, Top 86, Width 1600 and
                // Height 866.
                this.Left = result.WorkingArea.Location.X + result.WorkingArea.Width / 12;
                this.Top = result.WorkingArea.Location.Y + result.WorkingArea.Height / 12;
                Width = result.WorkingArea.Width * 5 / 6;
                Height = result.WorkingArea.Height * 5 / 6;

                // btnMax_zdh is the template shown in the restored state and btnMax the one shown
                // in the maximized state. Title_MouseMove and Window_SizeChanged use the same
                // pairing.
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;

            }
            else
            {
                this.Left = result.WorkingArea.Location.X;
                this.Top = result.WorkingArea.Location.Y;
                Width = result.WorkingArea.Width;
                Height = result.WorkingArea.Height;
                max.Template = this.Resources["btnMax"] as ControlTemplate;
            }
        }
        #endregion
        /// <summary>
        /// 标题栏按住左键拖动时，还原窗口大小并拖动窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
            //当前窗体所在的工作区域
            System.Windows.Forms.Screen result = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)Width, (int)Height)));
            // DragMove throws unless the left button is down, which is why the pressed check is
            // required. The position check keeps a plain click or double-click from resizing. Each
            // qualifying move resizes the window to 5/6 of the working area without changing Left
            // or Top, then starts the drag.
            if (e.GetPosition(Title) != Location && e.LeftButton == MouseButtonState.Pressed)
            {
                Width = result.WorkingArea.Width * 5 / 6;
                Height = result.WorkingArea.Height * 5 / 6;
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
                // DragMove returns only after the mouse button is released.
                DragMove();//这个是内建方法,处理窗口拖动
            }
        }
        /// <summary>
        /// 标题栏按下时记录位置，双击时最大化或还原窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Recorded before the double-click check so that Title_MouseMove has a reference
                // point. Exceptions raised here are swallowed.
                Location = e.GetPosition(Title);
                // A second click within the system double-click time toggles between the
                // working-area size and the 5/6 size through MaxWindow.
                if (e.ClickCount >= 2)
                {
                    MaxWindow(sender, e);
                }
            }
            catch (Exception ee)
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
        /// 鼠标移出文字部分使用到的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            // Every inline is cast to Run. TextBlock_MouseEnter fills the block with Runs only; a
            // non-Run inline would make the cast yield null and the colour assignment throw. The
            // reset colour is grey (85, 85, 85).
            TextBlock textBlock = sender as TextBlock;
            if (textBlock.Inlines != null)
            {
                foreach (var item in textBlock.Inlines)
                {
                    (item as Run).Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(85, 85, 85));
                }
            }

        }
        /// <summary>
        /// 鼠标移入文字部分使用到的事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // Rebuilds the block's text as separate Runs so that each segment can carry its own
            // click handler. The separator is ',' if the text contains one, otherwise '、',
            // otherwise a space. Only one kind of separator is used, so 'a,b、c' splits into 'a'
            // and 'b、c'.
            TextBlock tb = sender as TextBlock;
            if (!string.IsNullOrEmpty(tb.Text))
            {
                char splitStr = ' ';
                if (tb.Text.Contains(","))
                {
                    splitStr = ',';
                }
                else if (tb.Text.Contains("、"))
                {
                    splitStr = '、';
                }
                // Empty segments are kept. For example, 'A,,B' gives 'A', '' and 'B', and the
                // empty one produces an empty Run that is followed by its separator, so the
                // rebuilt text still matches the original.
                List<string> vs = tb.Text.Split(splitStr).ToList();
                string str = tb.Text;
                tb.Inlines.Clear();
                // cur tracks how far into str the rebuilt Runs have reached.
                int cur = 0;
                foreach (var s in vs)
                {
                    int index;
                    // Searching from cur makes a repeated segment match its own occurrence instead
                    // of an earlier one. A segment that is not found is skipped.
                    if ((index = str.IndexOf(s, cur)) == -1)
                    {
                        continue;
                    }
                    // The Run text is cut at cur using the segment's length. This equals the
                    // segment because consecutive segments are separated by exactly one separator
                    // character.
                    Run rn = new Run
                    {
                        Text = str.Substring(cur, s.Length),
                    };
                    rn.PreviewMouseLeftButtonDown += Rn_MouseLeftButtonDown;
                    cur = index + s.Length;
                    tb.Inlines.Add(rn);
                    // Every segment except the last is followed by a separator Run tagged "n". For
                    // "A,B,C" the sequence is: Run 'A' (cur 1), ',' (cur 2), 'B' (cur 3), ',' (cur
                    // 4), 'C' (cur 5). Since 5 is not less than the length 5, no trailing
                    // separator is added.
                    if (str.Length > cur)
                    {
                        Run rn1 = new Run
                        {
                            Text = str.Substring(cur, splitStr.ToString().Length),
                        };
                        // Steps past the single separator character.
                        cur++;
                        rn1.Tag = "n";
                        tb.Inlines.Add(rn1);
                    }
                }
            }
        }


        private void Rn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// 窗体关闭触发该事件 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private new void Window_Closed(object sender, EventArgs e)
        {
            // Returns early when no callback is set. Otherwise it notifies the callback with null
            // arguments, as the close-button handler does.
            if(ChangeCommandStatus==null)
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
            // Climbs three Grid ancestors from the clicked Border, then collects the Borders that
            // Controls.GetChildObjects returns under the outermost of those grids.
            DependencyObject dependencyObject = Controls.FindParent<Grid>(Controls.FindParent<Grid>(Controls.FindParent<Grid>(sender as Border)));
            ObservableCollection<Border> initToolBarWeChatUserSp = new ObservableCollection<Border>();
            Controls.GetChildObjects<Border>(dependencyObject, typeof(Border)).ForEach((x) =>
            {
                initToolBarWeChatUserSp.Add(x);
            });
            foreach (var border in initToolBarWeChatUserSp)
            {
                // All collected Borders are first given a fully transparent background (alpha 0).
                // The clicked Border is one of them, so it is highlighted with semi-transparent
                // grey only afterwards; running these two steps in the opposite order would wipe
                // the highlight.
                border.Background = new System.Windows.Media.SolidColorBrush(new Color { R = 255, G = 255, B = 255, A = 0 });
            }
            (sender as Border).Background = new System.Windows.Media.SolidColorBrush(new Color { R = 235, G = 235, B = 235, A = 128 });
            var Tagstr = (sender as Border).Tag;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Save dialog that offers PDF first. AddExtension with DefaultExt appends .pdf when
            // the typed name has no extension, and RestoreDirectory puts the process's current
            // directory back after the dialog closes.
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "pdf files(*.pdf)|*.pdf|All files(*.*)|*.*",
                FileName = "建设工程设计方案审查报告",
                DefaultExt = "pdf",
                AddExtension = true,
                RestoreDirectory = true,
            };

            if (sfd.ShowDialog() == true)
            {
            }
        }
        /// <summary>
        /// 导出按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and throws
            // InvalidOperationException for a window shown any other way. In that case the
            // IsExport assignment below is never reached.
            DialogResult = true;
            IsExport = true;
        }
        /// <summary>
        /// 根据容器保存为PDF
        /// </summary>
        public bool SaveFrameworkElementToPDF(List<FrameworkElement> uis, string output_file, string flag)
        {
            // Renders each element to a PNG kept in memory. Only when flag equals
            // "SelfCheck_Railway" is the list passed to Image2PDFEx; any other flag renders the
            // images but writes nothing and still returns true.
            try
            {
                // A Graphics for the desktop (window handle zero) supplies the screen DPI used to
                // size and tag the bitmaps.
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                {
                    float dpiX = g.DpiX;
                    float dpiY = g.DpiY;

                    List<MemoryStream> mss = new List<MemoryStream>();
                    foreach (var ui in uis)
                    {
                        // Elements with no laid-out size, such as collapsed ones, are skipped. The
                        // PDF therefore gets one image per rendered element, in list order.
                        if (ui.ActualWidth > 0 && ui.ActualHeight > 0)
                        {
                            PngBitmapEncoder pngBitmapEncoder = new PngBitmapEncoder();
                            MemoryStream ms = new MemoryStream();
                            // WPF sizes are in 96-DPI units, so the pixel size is scaled by
                            // dpi/96. At 120 DPI an 800 by 600 element becomes a 1000 by 750
                            // bitmap, with fractions truncated toward zero.
                            RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap((int)((dpiX / 96.0) * ui.ActualWidth),
                            (int)((dpiY / 96.0) * ui.ActualHeight), dpiX, dpiY, PixelFormats.Pbgra32);

                            renderTargetBitmap.Render(ui);
                            pngBitmapEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                            pngBitmapEncoder.Save(ms);
                            mss.Add(ms);
                        }
                    }
                    if (flag == "SelfCheck_Railway")
                    {
                        Image2PDFEx(mss, output_file);
                    }
                }
                GC.Collect();
                return true;
            }
            catch (Exception)
            {
                // Only exceptions from rendering and encoding reach this message and the false
                // result. Image2PDFEx catches its own failures and shows the same message, and in
                // that case this method still returns true.
                System.Windows.Forms.MessageBox.Show("导出失败！","消息");
                return false;
            }
        }
        /// <summary>
        /// 将多个内存文件合并到pdf中
        /// </summary>
        /// <param name="mss"></param>
        /// <param name="output_file"></param>
        public void Image2PDFEx(List<MemoryStream> mss, string output_file)
        {
            try
            {
                // Hands the PDF assembly to SelfCheckTools, passing the list of PNG streams
                // exactly as it received it.
                SelfCheckTools.Image2PDFEx(mss, output_file);
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("导出失败！", "消息");
            }

        }
        /// <summary>
        /// 将字符转换成IntPtr
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public IntPtr BytesToIntptr(byte[] bytes)
        {
            // Allocates unmanaged memory of the array's length and copies the bytes into it. The
            // returned pointer belongs to the caller, who must release it with
            // Marshal.FreeHGlobal. A null array throws at bytes.Length.
            int size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }
    

   

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Attaches to the element named scroll a wheel handler that reads the element under
            // the mouse without marking the event handled, so scrolling proceeds normally.
            UseTheScrollViewerScrolling(scroll);
        }
        /// <summary>
        /// 调用父控件的ScrollViewer的滚动条功能
        /// </summary>
        /// <param name="fElement"></param>
        public void UseTheScrollViewerScrolling(FrameworkElement fElement)
        {
            fElement.PreviewMouseWheel += (sender, e) =>
            {
                try
                {
                    var v = Mouse.DirectlyOver;
                    string ss = (v as UIElement)?.ToString();
                }
                catch (Exception ee)
                {
                }
            };
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
  
            if ((sender as Label).Tag == null)
            {
                return;
            }
          
        }
        /// <summary>
        /// 监听窗口大小变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs after every size change. Any size that differs from the working area gets the
            // restored-state button template, and a window larger than the working area in either
            // direction is set back to WindowState.Normal.
            System.Windows.Forms.Screen result = System.Windows.Forms.Screen.FromRectangle(new System.Drawing.Rectangle(new System.Drawing.Point((int)Left, (int)Top), new System.Drawing.Size((int)Width, (int)Height)));
            if (RenderSize.Width != result.WorkingArea.Width || RenderSize.Height != result.WorkingArea.Height)
            {
                max.Template = this.Resources["btnMax_zdh"] as ControlTemplate;
            }
            if (ActualHeight > result.WorkingArea.Height || ActualWidth > result.WorkingArea.Width)
            {
                WindowState = WindowState.Normal;
            }
        }

        /// <summary>
        /// Gives the hovered Grid an opaque red background (alpha 255, red 255, green 0, blue 0).
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Grid).Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes a PreviewMouseWheel handler that raises a fresh MouseWheel event on the
            // grid itself, unless the element under the mouse is a TextBox.
            DataGrid dataGrid = sender as DataGrid;
            var v = dataGrid.DataContext;
            //当Mouse点击位置不是TextBox区域两次触发DataGrid的滚动条，把TextBox区域的滚动条关闭，
            //使滚动条只靠DataGrid触发
            dataGrid.PreviewMouseWheel += (s, routedEventArgs) =>
            {
                //当光标在TextBox区域下不触发DataGrid事件，使TextBox可以定位显示
                var vv = Mouse.DirectlyOver;
                // Mouse.DirectlyOver may be a non-UIElement such as a Run; that gives null, and
                // the wheel is not forwarded. A TextBox's ToString begins with its type name,
                // which is what the Contains check relies on.
                string ss = (vv as UIElement)?.ToString();
                if (!string.IsNullOrEmpty(ss) && !ss.Contains("TextBox"))
                {
                    // The new event copies the device, timestamp and delta of the original, and
                    // its Source is set to the grid.
                    MouseWheelEventArgs eventargs = new MouseWheelEventArgs(routedEventArgs.MouseDevice, routedEventArgs.Timestamp, routedEventArgs.Delta);
                    eventargs.RoutedEvent = MouseWheelEvent;
                    eventargs.Source = sender;
                    dataGrid.RaiseEvent(eventargs);
                }
            };
        }
        private void DataGrid1_Loaded(object sender, RoutedEventArgs e)
        {
            var v = ((sender as DataGrid).DataContext);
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
        /// 使用该方法进行转发，使TextBox的滚动条转到ScrollViewer的滚动条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void textBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // At the top (offset 0) the wheel is consumed and the text is nudged down by 0.1. At
            // the bottom, or when the vertical bar is disabled or hidden, it is consumed and
            // nudged up by 0.1; otherwise it is left unhandled. So the first wheel at the top
            // moves the box off offset 0, and the next wheel takes the unhandled path unless the
            // box is also at its bottom.
            TextBox textBox = sender as TextBox;
            // Checked before GetScroll, so a box at offset 0 whose bar is disabled or hidden takes
            // this branch.
            if (textBox.VerticalOffset == 0)
            {
                textBox.ScrollToVerticalOffset(textBox.VerticalOffset + 0.1);
                e.Handled = true;
                return;
            }
            else if (GetScroll(textBox))
            {
                textBox.ScrollToVerticalOffset(textBox.VerticalOffset - 0.1);
                e.Handled = true;
                return;
            }
            else
            {
                e.Handled = false;
            }
        }
        /// <summary>
        /// Returns true when the box is scrolled exactly to its bottom, or whenever its vertical
        /// scrollbar is disabled or hidden. For example, offset 40, viewport 60 and extent 100 give
        /// 40 + 60 = 100, so true. An offset of 0 never counts as the bottom, even when all the
        /// text fits.
        /// </summary>
        private bool GetScroll<T>(T t) where T : TextBox
        {
            var offSet = t.VerticalOffset;
            var Height = t.ViewportHeight;
            var ExtentHeight = t.ExtentHeight;
            bool scrollHeight = (offSet != 0) && ((offSet + Height) == ExtentHeight);
            if (t.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled || t.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden)
            {
                scrollHeight = true;
            }
            return scrollHeight;
        }
    }
}
