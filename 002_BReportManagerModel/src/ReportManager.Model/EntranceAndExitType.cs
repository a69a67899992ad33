namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 出入口类型
    /// </summary>
    public enum EntranceAndExitTypeEnum
    {
        /// <summary>
        /// 建筑出入口
        /// </summary>
        Building=0,
        /// <summary>
        /// 地下车库出入口
        /// </summary>
        UndergroundGarage ,
        /// <summary>
        /// 地块出入口
        /// </summary>
        Plot ,
        /// <summary>
        /// 地面停车场出入口
        /// </summary>
        OnSiteParking 
    }
}
