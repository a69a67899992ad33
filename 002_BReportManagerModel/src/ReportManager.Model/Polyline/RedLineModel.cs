/*
 * Data contract for a red line, with extend type and CAD key RedLine. Its only data is the kind of
 * red line: a land line or a building control line.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 红线模型
    /// </summary>
    [DataContract]
    public class RedLineModel : BaseModel
    {

        /// <summary>
        /// 红线类型
        /// </summary>
        public enum RedLineTypeEnum
        {
            /// <summary>
            /// 红线
            /// </summary>
            Land= 1,
            /// <summary>
            /// 建筑控制红线
            /// </summary>
            Building = 2,
        }
        /// <summary>
        /// 红线类型
        /// </summary>
        [DataMember]
        public RedLineTypeEnum RedLineType { get => redLineType; set => redLineType = value; }
        /// <summary>
        /// The enum values start at 1, so the default 0 is neither Land nor Building, and the field
        /// therefore starts at Land. DataContractSerializer skips this initializer, so data without
        /// RedLineType deserializes to 0.
        /// </summary>
        private RedLineTypeEnum redLineType = RedLineTypeEnum.Land;

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.RedLine;
            }

            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "RedLine"; } }
    }
}
