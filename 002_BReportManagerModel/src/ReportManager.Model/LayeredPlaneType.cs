namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 合建层平面图类型（上下）
    /// </summary>
    public enum LayeredPlaneTypeEnum
    {
        /// <summary>
        /// 建筑以上
        /// </summary>
        UpBuilding=0,
        /// <summary>
        /// 建筑以下
        /// </summary>
        DownBuilding ,
    }
}
