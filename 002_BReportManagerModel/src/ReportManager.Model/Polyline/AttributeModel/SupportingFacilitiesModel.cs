/*
 * Attribute model for building supporting facilities, with extend type None and CAD key
 * SupportingFacilities. It stores a range and a layer name as strings. Neither value is checked,
 * so any text, empty or null, is kept as given.
 */
using ReportManager.Model.BDBModel;
using System;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 建筑配套设施
    /// </summary>
    public class SupportingFacilitiesModel : BaseModel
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

            // The setter drops assignments, keeping ExtendType at None.
            protected set
            {
            }
        }

        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "SupportingFacilities"; } }
        /// <summary>
        /// 范围
        /// </summary>
        [DataMember]
        public string Range { get; set; }


        /// <summary>
        /// 图层名称
        /// </summary>
        [DataMember]
        public string LayerName { get; set; }
    }

}
