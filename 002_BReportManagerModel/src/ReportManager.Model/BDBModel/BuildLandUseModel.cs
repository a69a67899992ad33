namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// One row of the building land-use table. Every field, including SerialNumber, is a string, so
    /// sorting by it is textual: "10" comes before "9".
    /// </summary>
    public class BuildLandUseModel
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name1 { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name2 { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name3 { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 出让单位
        /// </summary>
        public string Company { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

    }
}
