/*
 * Attribute model for motor-vehicle traffic land, fixed to extend type None and CAD key
 * RoadDefinition. It keeps only a label name and the chosen combo-box text. Both are strings
 * stored without checks, so null or empty text passes through unchanged.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 机动车交通用地
    /// </summary>
    public class RoadDefinitionModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.None;
            }

            // Ignores assignments, so ExtendType stays None.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "RoadDefinition"; } }

        /// <summary>
        /// 标注名称
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// 用地性质/容积量系数指标
        /// </summary>
        [DataMember]
        public string ComboBoxText { get; set; }
    }
}
