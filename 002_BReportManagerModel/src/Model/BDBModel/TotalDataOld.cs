namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// 窗口和显示器的坐标区域
    /// </summary>
    public class WindowAreaPoint
    {
        /// <summary>
        /// Both coordinates are 0 until set.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// 搜索导出的数据类型
    /// </summary>
    public class TotalDataOld
    {
        /// <summary>
        /// All reference properties are null until assigned. ExportTime is a plain string, so no
        /// date format is enforced here.
        /// </summary>
        public TabularData Tabular { get; set; }

        public MarkupClassData MarkupClass { get; set; }

        public ContourClassData ContourClass { get; set; }

        /// <summary>
        /// 导出的用户信息
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// 导出的机器号
        /// </summary>
        public string MacheName { get; set; }

        /// <summary>
        /// 导出日期
        /// </summary>
        public string ExportTime { get; set; }

        /// <summary>
        /// AutoCAD版本
        /// </summary>
        public string AutoCadVersion { get; set; }
    }
}
