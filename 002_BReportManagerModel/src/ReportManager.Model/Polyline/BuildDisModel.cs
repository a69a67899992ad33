/*
 * Extension model of the BuildDistance kind that serializes a design distance and a calculated
 * distance. Its IsEquals property compares the two doubles exactly, with no tolerance, so 12.0
 * against 12.0000001 gives false. IsEquals is not a DataMember, so it is recomputed on each read
 * rather than stored.
 */
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    [DataContract]
    public class BuildDisModel:BaseModel
    {
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType { get { return EntityTypeDefinitionModel.ExtendTypeEnum.BuildDistance; } protected set { } }

        /// <summary>
        /// Generated names for this model start with "BuildDistance", for example
        /// "BuildDistance0042".
        /// </summary>
        protected override string ExtendChildName { get { return "BuildDistance"; } }

        /// <summary>
        /// 设计间距
        /// </summary>
        [DataMember]
        public double DesignDistance
        {
            get; set;
        }
        /// <summary>
        /// 计算间距
        /// </summary>
        [DataMember]
        public double CaculateDistance { get; set; }

        /// <summary>
        /// 设计间距与计算间距是否一致
        /// </summary>
        public bool IsEquals { get { return DesignDistance == CaculateDistance; } }
    }
}
