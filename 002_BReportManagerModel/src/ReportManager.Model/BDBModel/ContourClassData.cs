using System.Collections.Generic;

namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// Contour records grouped by drawing category, one list per category. None of these lists is
    /// initialized, so each stays null until set. Callers must check for null before iterating. A
    /// category that was never filled shows up as null, while one filled with nothing shows up as
    /// an empty list.
    /// </summary>
    public class ContourClassData
    {
        /// <summary>
        /// 规划总用地
        /// </summary>
        public List<ContourDataModel> PlannedTotalLandUse { get; set; }
        /// <summary>
        /// 建设用地
        /// </summary>
        public List<ContourDataModel> TotalLandForConstruction { get; set; }
        /// <summary>
        /// 道路用地
        /// </summary>
        public List<ContourDataModel> RoadLand { get; set; }
        /// <summary>
        /// 绿化用地
        /// </summary>
        public List<ContourDataModel> GreeningLand { get; set; }
        /// <summary>
        /// 合建平面
        /// </summary>
        public List<ContourDataModel> StratifiedPlane { get; set; }
        /// <summary>
        /// 车库平面
        /// </summary>
        public List<ContourDataModel> GaragePlane { get; set; }
        /// <summary>
        /// 建筑物底板
        /// </summary>
        public List<ContourDataModel> BuildingBasement { get; set; }
        /// <summary>
        /// 阳台
        /// </summary>
        public List<ContourDataModel> Balcony { get; set; }
        /// <summary>
        /// 用地红线
        /// </summary>
        public List<ContourDataModel> RedLineDefinition { get; set; }

        /// <summary>
        /// 窗井
        /// </summary>
        public List<ContourDataModel> WindowShaft { get; set; }
        /// <summary>
        /// 空地
        /// </summary>
        public List<ContourDataModel> EmptySpace { get; set; }
        /// <summary>
        /// 内院
        /// </summary>
        public List<ContourDataModel> InnerCourtyard { get; set; }

        /// <summary>
        /// 半地下室区域
        /// </summary>
        public List<ContourDataModel> HalfArea { get; set; }

    }
}
