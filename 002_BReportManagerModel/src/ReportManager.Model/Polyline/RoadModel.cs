/*
 * Data contract for a road, with extend type and CAD key Road. Its only data is whether the road
 * is a community road or a city road.
 */
using ReportManager.Model.BDBModel;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 道路模型
    /// </summary>
    [DataContract]
    public class RoadModel : BaseModel
    {

        /// <summary>
        /// 道路类型
        /// </summary>
        public enum RoadTypeEnum
        {
            /// <summary>
            /// 小区道路
            /// </summary>
            Community = 1,

            /// <summary>
            /// 城市道路
            /// </summary>
            City = 2
        }
        /// <summary>
        /// 道路类型
        /// </summary>
        [DataMember]
        public RoadTypeEnum RoadType { get => roadType; set => roadType = value; }
        /// <summary>
        /// Starts at Community because the enum has no 0 member. Deserialized data without RoadType
        /// skips this initializer and yields 0, which matches neither named value.
        /// </summary>
        private RoadTypeEnum roadType = RoadTypeEnum.Community;
        
        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.Road;
            }

            // Ignores assignments, so ExtendType always reads Road.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "Road"; } }
    }
}
