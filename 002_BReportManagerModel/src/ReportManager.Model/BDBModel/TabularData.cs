/*
 * Gathers all table groups into one object, with one list per table kind. MonomerBuildingLive and
 * BuildingLive share the MonomerBuilding type, and BuildLandUseLive and ConstructorUseLand share
 * BuildLandUse, so the property tells those tables apart, not the type. Every list here starts
 * empty, so callers can add groups at once, but each group's inner row list stays null until it is
 * set.
 */
using System.Collections.Generic;

namespace ReportManager.Model.BDBModel
{
    public class TabularData
    {
        /// <summary>
        /// 规划地块表-活体
        /// </summary>
        public List<PlanningLand> PlanningLandLive { get; set; } = new List<PlanningLand>();
        /// <summary>
        /// 单体建筑表-活体
        /// </summary>
        public List<MonomerBuilding> MonomerBuildingLive { get; set; } = new List<MonomerBuilding>();
        /// <summary>
        /// 单体建筑表-纸质
        /// </summary>
        public List<MonomerBuilding> BuildingLive { get; set; } = new List<MonomerBuilding>();
        /// <summary>
        /// 建构筑物用地表-主体
        /// </summary>
        public List<BuildLandUse> BuildLandUseLive { get; set; } = new List<BuildLandUse>();
        /// <summary>
        /// 公共服务设施配建表
        /// </summary>
        public List<FacilitiesAllocation> FacilitiesAllocation { get; set; } = new List<FacilitiesAllocation>();
        /// <summary>
        /// 建构筑物用地表-其他
        /// </summary>
        public List<BuildLandUse> ConstructorUseLand { get; set; } = new List<BuildLandUse>();
        /// <summary>
        /// 自定义表格
        /// </summary>
        public List<CustomTable> CustomeList { get; set; } = new List<CustomTable>();

    }
}
