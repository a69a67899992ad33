namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 坐标类型
    /// </summary>
    public enum CoordinateTypeEnum
    {
        /// <summary>
        /// 规划地块坐标
        /// </summary>
        Planninglandcoordinates = 0,
        /// <summary>
        /// 其他类型坐标
        /// </summary>
        Othercoordinates,
    }
}
