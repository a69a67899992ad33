/*
 * Groups a named list of MonomerBuildingModel rows; the list stays null until it is assigned.
 */
using System.Collections.Generic;

namespace ReportManager.Model.BDBModel
{
    public class MonomerBuilding
    {
        public string Name { get; set; }
        /// <summary>
        /// 单体建筑列表
        /// </summary>
        public List<MonomerBuildingModel> MonomerBuildingList { get; set; }


    }
}
