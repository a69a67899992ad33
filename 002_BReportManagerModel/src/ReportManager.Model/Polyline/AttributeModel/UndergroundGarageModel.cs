using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 地下车库范围内
    /// </summary>
    public class UndergroundGarageModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            // Returns a constant on every read; no per-instance value exists to serialize or
            // restore.
            get
            {
                // None, like most attribute models; only the type and the "UndergroundGarage" key
                // tell it apart.
                return EntityTypeDefinitionModel.ExtendTypeEnum.None;
            }

            // Empty body: writes from the base class or a deserializer are silently ignored, so
            // ExtendType remains None.
            protected set
            {
            }
        }

        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "UndergroundGarage"; } }

        /// <summary>
        /// 栋号/编号
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// 建筑性质指标
        /// </summary>
        [DataMember]
        public string ArchitecturalNatureText { get; set; }

        /// <summary>
        /// 地上层数
        /// </summary>
        [DataMember]
        public string OvergroundLayers { get; set; }

        /// <summary>
        /// 地下层数
        /// </summary>
        [DataMember]
        public string UndergroundLayers { get; set; }

        /// <summary>
        /// 地上层高
        /// </summary>
        [DataMember]
        public string OvergroundHighly { get; set; }

        /// <summary>
        /// 地下层高
        /// </summary>
        [DataMember]
        public string UndergroundHighly { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remarks { get; set; }
    }
}
