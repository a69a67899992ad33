/*
 * Data contract for overall indicators, with extend type and CAD key GeneralLayout. It serializes
 * a building code and a total height, both as strings.
 */
using ReportManager.Model.BDBModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 总指标模型
    /// </summary>
    [DataContract]
    public class GeneralLayoutModel : BaseModel 
    {
        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.GeneralLayout;
            }

            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "GeneralLayout"; } }

        private string buidCode;
        [DataMember]
        public string BuidCode { get => buidCode; set => buidCode = value; }

        /// <summary>
        /// Backs TotalHeight; it stays null until set.
        /// </summary>
        private string totalHight;

        [DataMember]
        public string TotalHeight { get => totalHight; set => totalHight = value; }

        /// <summary>
        /// A public field without DataMember, so DataContractSerializer leaves it out. Layered
        /// planes added here exist only in memory and start from an empty list.
        /// </summary>
        public List<LayeredPlaneModel> cpList = new List<LayeredPlaneModel>();
    }
}
