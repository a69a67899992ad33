using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 规划建设用地范围
    /// </summary>
    public class PlanningLandModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            // A constant of the class; nothing is stored per instance, so nothing can be restored
            // from saved data.
            get
            {
                // Returns Balcony, the same value as BalconyModel; the "PlanningLand" key or the
                // type tells them apart.
                return EntityTypeDefinitionModel.ExtendTypeEnum.Balcony;
            }

            // Any assignment is silently dropped.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "PlanningLand"; } }

        /// <summary>
        /// 地块编号
        /// </summary>
        [DataMember]
        public string PlotNumber { get; set; }

        /// <summary>
        /// 用地性质
        /// </summary>
        [DataMember]
        public string NatureOfLandUse { get; set; }

        /// <summary>
        /// 实体面积
        /// </summary>
        [DataMember]
        public string PhysicalArea { get; set; }

        /// <summary>
        /// 比例
        /// </summary>
        [DataMember]
        public string Proportion { get; set; }

        /// <summary>
        /// 地权类型
        /// </summary>
        [DataMember]
        public string ReadClass { get; set; }

        /// <summary>
        /// 征转政策
        /// </summary>
        [DataMember]
        public string TypesOfConscription { get; set; }

    }
}
