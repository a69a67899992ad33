using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 地库面积标注
    /// </summary>
    public class BasementModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            // Computed on every read; there is no backing field for it.
            get
            {
                // None means no dedicated extension type; only the class and its ExtendChildName
                // key set it apart from the other None models.
                return EntityTypeDefinitionModel.ExtendTypeEnum.None;
            }

            // Writes are silently dropped, so ExtendType stays None after any assignment or
            // deserialization.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "FunctionalZoning"; } }

        /// <summary>
        /// 图层名称
        /// </summary>
        [DataMember]
        public string LayerName { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// 用途性质
        /// </summary>
        [DataMember]
        public string NatureOfUsage { get; set; }

        /// <summary>
        /// 实体面积
        /// </summary>
        [DataMember]
        public string PhysicalArea { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remarks { get; set; }
    }
}
