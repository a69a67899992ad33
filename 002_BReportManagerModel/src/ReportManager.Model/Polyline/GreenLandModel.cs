/*
 * Green space label model with extend type and CAD key Greenland. It holds public, other and firm
 * land figures as strings in private backing fields.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 绿化标注模型
    /// </summary>
    public class GreenLandModel : BaseModel 
    {
        
        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.Greenland;
            }

            // Ignores assignments, keeping ExtendType at Greenland.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "Greenland"; } }


        /// <summary>
        /// Each backing field starts null, so an unset figure reads as null rather than empty.
        /// </summary>
        private string publicLand;
        [DataMember]
        public string PublicLand { get => publicLand; set => publicLand = value; }

        private string otherLand;
        [DataMember]
        public string OtherLand { get => otherLand; set => otherLand = value; }

        private string firmLand;
        [DataMember]
        public string FirmLand { get => firmLand; set => firmLand = value; }
    }
}
