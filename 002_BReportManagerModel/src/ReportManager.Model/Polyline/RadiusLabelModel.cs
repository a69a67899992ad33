/*
 * Data contract for a radius label, with extend type and CAD key RadiusLabel. Its only data is the
 * label text, serialized as a string that stays null if never set.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 半径标注
    /// </summary>
    [DataContract]
    public class RadiusLabelModel : BaseModel 
    {
        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.RadiusLabel;
            }

            // Empty setter, so ExtendType always reads RadiusLabel.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "RadiusLabel"; } }
        /// <summary>
        /// 标注内容
        /// </summary>
        [DataMember]
        public string TxtMessage { get; set; }
    }
}
