/*
 * Groups a named list of PlanningLandModel rows; the list stays null until it is assigned.
 */
using System.Collections.Generic;

namespace ReportManager.Model.BDBModel
{
    public class PlanningLand
    {
        public string Name { get; set; }
        /// <summary>
        /// 规划地块列表
        /// </summary>
        public List<PlanningLandModel> PlanningLandList { get; set; }


    }
}
