using System.Collections.Generic;

namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// Annotation records grouped by kind: entrances, plot coordinates, dimensions, north arrows
    /// and radius labels. Every list stays null until assigned.
    /// </summary>
    public class MarkupClassData
    {
        /// <summary>
        /// 出入口标志
        /// </summary>
        public List<MarkupClassDataModel> EntryAndExitMarkings { get; set; }
        /// <summary>
        /// 规划地块坐标取值
        /// </summary>
        public List<MarkupClassDataModel> PlanningLandCoordinates { get; set; }
        /// <summary>
        /// 标尺
        /// </summary>
        public List<MarkupClassDataModel> DimensionMark { get; set; }
        /// <summary>
        /// 指北针
        /// </summary>
        public List<MarkupClassDataModel> Compass { get; set; }
        /// <summary>
        /// 半径标注
        /// </summary>
        public List<MarkupClassDataModel> RadiusMarking { get; set; }


    }
}
