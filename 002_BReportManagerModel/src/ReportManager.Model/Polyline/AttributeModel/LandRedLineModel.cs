/*
 * Attribute model with extend type None and CAD key LandRedLine. It stores a name and a combo-box
 * text, both as strings.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 建筑退距
    /// </summary>
    public class LandRedLineModel : BaseModel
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

            protected set
            {
            }
        }

        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "LandRedLine"; } }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }

        /// <summary>
        /// Stores the selected text itself rather than an index; a null or empty value is kept as
        /// is.
        /// </summary>
        [DataMember]
        public string ComboBoxText { get; set; }
    }
}
