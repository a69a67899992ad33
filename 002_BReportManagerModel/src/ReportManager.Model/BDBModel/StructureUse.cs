/*
 * Declares BuildLandUse, a named list of BuildLandUseModel rows, null until it is assigned.
 */
using System.Collections.Generic;

namespace ReportManager.Model.BDBModel
{
    public class BuildLandUse
    {
        public string Name { get; set; }
        /// <summary>
        /// 用地列表
        /// </summary>
        public List<BuildLandUseModel> BuildLandUseList { get; set; }


    }
}
