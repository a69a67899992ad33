/*
 * Attribute model for a balcony outline. It fixes the extend type to Balcony and the CAD key to
 * BalconyModel. It holds a name, a start and an end floor number and remarks, all as strings, so
 * any text entered is kept as typed and an unset value stays null.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 阳台
    /// </summary>
    public class BalconyModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.Balcony;
            }

            // The setter drops the assigned value, so ExtendType always reads Balcony.
            protected set
            {
            }
        }

        
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "BalconyModel"; } }

        /// <summary>
        /// 名称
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
        /// 备注
        /// </summary>
        [DataMember]
        public string Remarks { get; set; }
    }
}
