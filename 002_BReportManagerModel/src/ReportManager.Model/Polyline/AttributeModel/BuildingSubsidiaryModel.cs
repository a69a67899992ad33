using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 建筑附属设施
    /// </summary>
    public class BuildingSubsidiaryModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            // Computed from a constant on every read; nothing is stored, so there is no
            // per-instance value to save or restore.
            get
            {
                // Same Balcony value as BalconyModel; use the "BuildingSubsidiary" key or the type
                // to tell them apart.
                return EntityTypeDefinitionModel.ExtendTypeEnum.Balcony;
            }

            // Writes are ignored, which keeps the getter's constant authoritative.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "BuildingSubsidiary"; } }

        /// <summary>
        /// 层号范围
        /// </summary>
        [DataMember]
        public string LayerNumberRange { get; set; }

        /// <summary>
        /// 层高
        /// </summary>
        [DataMember]
        public string StoreyHeight { get; set; }

        /// <summary>
        /// 实体面积
        /// </summary>
        [DataMember]
        public string PhysicalArea { get; set; }

        /// <summary>
        /// 图层名称
        /// </summary>
        [DataMember]
        public string LayerName { get; set; }

        /// <summary>
        /// 栋号/编号
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// 是否为天井式
        /// </summary>
        [DataMember]
        public bool IsCourtyardDwellings { get; set; }

        /// <summary>
        /// 基础高差
        /// </summary>
        [DataMember]
        public string BaseHeight { get; set; }
    }
}
