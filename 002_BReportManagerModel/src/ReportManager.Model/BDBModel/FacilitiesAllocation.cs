/*
 * Groups a named list of FacilitiesAllocationModel rows; the list stays null until it is assigned.
 */
using System.Collections.Generic;

namespace ReportManager.Model.BDBModel
{
    public class FacilitiesAllocation
    {
        public string Name { get; set; }
        /// <summary>
        /// 配建列表
        /// </summary>
        public List<FacilitiesAllocationModel> FacilitiesAllocationList { get; set; }


    }
}
