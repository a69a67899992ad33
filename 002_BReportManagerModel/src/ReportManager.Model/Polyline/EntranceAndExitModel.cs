/*
 * Data contract for an entrance or exit mark, with extend type and CAD key EntryAndExit. It keeps
 * a name, an entrance type, a radius, a direction string, the sector's start angle and a size
 * value. All are stored as given, with no range checks on radius or angle.
 */
using ReportManager.Model.BDBModel;
using System;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 出入口模型
    /// </summary>
    [DataContract]
    public class EntranceAndExitModel : BaseModel
    {
        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.EntryAndExit;
            }

            // Assignments are ignored, so ExtendType always reads EntryAndExit.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "EntryAndExit"; } }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public EntranceAndExitTypeEnum Type { get; set; }

        /// <summary>
        /// 半径
        /// </summary>
        [DataMember]
        public double Rad { get; set; }

        /// <summary>
        /// 方向
        /// </summary>
        [DataMember]
        public string Direction { get; set; }

        /// <summary>
        /// 扇形的起始角度
        /// </summary>
        [DataMember]
        public double InitialAgle { get; set; }

        /// <summary>
        /// A plain double serialized with the others; no unit or range is enforced.
        /// </summary>
        [DataMember]
        public double InitialSize { get; set; }
    }
}
