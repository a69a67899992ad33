namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// One planning plot row. Proportion is text with no enforced format, so summing plot shares
    /// needs parsing and a rule for empty values.
    /// </summary>
    public class PlanningLandModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 地块名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 地块名称
        /// </summary>
        public string Name1 { get; set; }
        /// <summary>
        /// 地块编号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 出让单位
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// 占比
        /// </summary>
        public string Proportion { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }
    }
}
