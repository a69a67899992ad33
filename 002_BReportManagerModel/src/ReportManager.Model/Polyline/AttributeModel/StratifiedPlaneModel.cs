using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 分层平面
    /// </summary>
    public class StratifiedPlaneModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            // Fixed by the class; there is no backing field, so base-class or deserializer writes
            // cannot change it.
            get
            {
                // None, shared with most attribute models; the "StratifiedPlane" key and the type
                // are what distinguish it.
                return EntityTypeDefinitionModel.ExtendTypeEnum.None;
            }

            // Assignments compile but have no effect.
            protected set
            {
            }
        }

        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "StratifiedPlane"; } }

        /// <summary>
        /// 栋号/编号
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// 层号范围-开始
        /// </summary>
        [DataMember]
        public string LayerNumberRangeA { get; set; }

        /// <summary>
        /// 层号范围-结束
        /// </summary>
        [DataMember]
        public string LayerNumberRangeB { get; set; }

        /// <summary>
        /// 使用功能
        /// </summary>
        [DataMember]
        public string UsageFunction { get; set; }

        /// <summary>
        /// 层高
        /// </summary>
        [DataMember]
        public string StoreyHeight { get; set; }

        /// <summary>
        /// 使用功能指标分类
        /// </summary>
        [DataMember]
        public string UsageFunctionIndex { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remarks { get; set; }
    }
}
