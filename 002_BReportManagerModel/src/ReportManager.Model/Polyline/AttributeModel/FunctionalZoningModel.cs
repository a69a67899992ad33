using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 功能分区-机动车停车场
    /// </summary>
    public class FunctionalZoningModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            // A constant, so every instance agrees and the extension type is never held per
            // object.
            get
            {
                // None, shared with most other attribute models in this folder.
                return EntityTypeDefinitionModel.ExtendTypeEnum.None;
            }

            // Any value written here, including by deserialization or base-class code, is dropped.
            protected set
            {
            }
        }

        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "FunctionalZoning"; } }

        /// <summary>
        /// 标注名称
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// 层号
        /// </summary>
        [DataMember]
        public string LayerNumber { get; set; }

        /// <summary>
        /// 建筑性质指标
        /// </summary>
        [DataMember]
        public string ArchitecturalNatureIndex { get; set; }

        /// <summary>
        /// 楼层内容
        /// </summary>
        [DataMember]
        public string FloorContent { get; set; }

        /// <summary>
        /// 层高
        /// </summary>
        [DataMember]
        public string FloorHeight { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remarks { get; set; }
    }
}
