/*
 * Attribute model for greening land, with extend type None and CAD key GreeningLand. It holds a
 * label name and three string figures for public green space, other green space and hard ground.
 * None of them is parsed or totalled here; each stays null until set.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 绿化用地
    /// </summary>
    public class GreeningLandModel : BaseModel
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

            // Empty setter, so ExtendType cannot be reassigned and always returns None.
            protected set
            {
            }
        }

        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "GreeningLand"; } }

        /// <summary>
        /// 标注名称
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// 公共绿地
        /// </summary>
        [DataMember]
        public string PublicGreenSpace { get; set; }

        /// <summary>
        /// 其他绿地     
        /// </summary>
        [DataMember]
        public string OtherGreenSpaces { get; set; }

        /// <summary>
        /// 硬地
        /// </summary>
        [DataMember]
        public string HardGround { get; set; }
    }
}
