/*
 * Attribute model for an inner courtyard outline, fixed to extend type None and CAD key
 * InnerCourtyard. It carries a label name, two floor-number bounds and remarks as plain strings.
 * Nothing validates them, so empty or reversed ranges are stored as given.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 内天井标注
    /// </summary>
    public class InnerCourtyardModel : BaseModel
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

            // The setter ignores its value, keeping ExtendType at None.
            protected set
            {
            }
        }

        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "InnerCourtyard"; } }

        /// <summary>
        /// 标注名称
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// 层号范围一
        /// </summary>
        [DataMember]
        public string LayerNumberRangeA { get; set; }

        /// <summary>
        /// 层号范围二
        /// </summary>
        [DataMember]
        public string LayerNumberRangeB { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Remarks { get; set; }
    }
}
