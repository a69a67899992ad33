namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// One row of the single-building table. Areas, floor counts and heights are strings. The total
    /// area is not computed from its parts here, so TotalBuildingArea only matches GroundFloorArea
    /// plus UndergroundBuildingArea if whoever fills the row keeps them consistent.
    /// </summary>
    public class MonomerBuildingModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 建筑性质
        /// </summary>
        public string ArchitecturalNature { get; set; }
        /// <summary>
        /// 总建筑面积
        /// </summary>
        public string TotalBuildingArea { get; set; }
        /// <summary>
        /// 地上建筑面积
        /// </summary>
        public string GroundFloorArea { get; set; }
        /// <summary>
        /// 地下建筑面积
        /// </summary>
        public string UndergroundBuildingArea { get; set; }
        /// <summary>
        /// 地上层数
        /// </summary>
        public string FloorNumber { get; set; }
        /// <summary>
        /// 地下层数
        /// </summary>
        public string UndergroundLayer { get; set; }
        /// <summary>
        /// 地上建筑高度
        /// </summary>
        public string BuildingHeightUp { get; set; }
        /// <summary>
        /// 地下建筑高度
        /// </summary>
        public string BuildingHeightDown { get; set; }
        /// <summary>
        /// 总住宅套数
        /// </summary>
        public string ResidenceNumber { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }
}
