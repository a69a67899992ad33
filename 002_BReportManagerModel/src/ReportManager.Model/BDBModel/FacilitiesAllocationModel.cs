namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// One row of the public-service facility allocation table. Every quota, population and area is
    /// stored as a string, and no unit or number format is enforced. Any arithmetic has to parse
    /// the text first and must handle empty or non-numeric values.
    /// </summary>
    public class FacilitiesAllocationModel
    {
        /// <summary>
        /// 类别
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// 配建要求(千人)级别
        /// </summary>
        public string Hierarchy { get; set; }

        /// <summary>
        /// 级别人口
        /// </summary>
        public string ResidentialProject { get; set; }

        /// <summary>
        /// 规划人口
        /// </summary>
        public string BuiltUpAreaThousandsOfPeople { get; set; }

        /// <summary>
        /// 用地面积
        /// </summary>
        public string LandAreaThousandsOfPeople { get; set; }
        /// <summary>
        /// 级别级配
        /// </summary>
        public string BuiltUpAreaScale { get; set; }
        /// <summary>
        /// 土地级配
        /// </summary>
        public string LandAreaScale { get; set; }
        /// <summary>
        /// R12-3大类
        /// </summary>
        public string ScaleOfService { get; set; }
        /// <summary>
        /// R12-3微类
        /// </summary>
        public string BuiltUpAreaUp { get; set; }
        /// <summary>
        /// 分地上额度
        /// </summary>
        public string BuiltUpAreaDown { get; set; }
        /// <summary>
        /// 分地下额度
        /// </summary>
        public string BuiltUpAreaAll { get; set; }
        /// <summary>
        /// 分用地要求
        /// </summary>
        public string DesignLandArea { get; set; }
        /// <summary>
        /// 公服类设计
        /// </summary>
        public string PresentPosition { get; set; }
    }
}
