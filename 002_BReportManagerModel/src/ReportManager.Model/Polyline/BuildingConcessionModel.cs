/*
 * Data contract for a building setback record, with both the extend type and the CAD key set to
 * BuildingConcession. It stores the radius and other numeric values, red line texts, a formula,
 * conditions, two building names, a correctness flag, a content list and start and end
 * coordinates. Nothing is computed or checked here.
 */
using ReportManager.Model.BDBModel;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// Under DataContract, DataContractSerializer writes only members marked DataMember, so any new
    /// property needs that attribute to be saved.
    /// </summary>
    [DataContract]
    public class BuildingConcessionModel: BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.BuildingConcession;
            }

            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "BuildingConcession"; } }

        /// <summary>
        /// 半径
        /// </summary>
        [DataMember]
        public double Rad { get; set; }


        [DataMember]
        public double ProValue { get; set; }

        [DataMember]
        public double ActualValue { get; set; }

        [DataMember]
        public string RedLineLand{ get; set; }

        [DataMember]
        public string RedLineBuild { get; set; }

        /// <summary>
        /// 计算公式
        /// </summary>
        [DataMember]
        public string Formula { get; set; }

        [DataMember]
        public string ActualConditions { get; set; }

        [DataMember]
        public string DesignScheme { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public double FireControlValue { get; set; }

        /// <summary>
        /// An int, unlike the double values around it, so any fraction is lost when a value is cast
        /// in.
        /// </summary>
        [DataMember]
        public int ArchitecturalConcessionValue { get; set; }

        [DataMember]
        public string BuildingName1 { get; set; }

        [DataMember]
        public string BuildingName2{ get; set; }

        [DataMember]
        public bool IsCorrect { get; set; }

        /// <summary>
        /// No initializer, so the list is null until assigned; callers must create it before
        /// adding.
        /// </summary>
        [DataMember]
        public List<string > ContentList { get; set; }
        /// <summary>
        /// The start and end points are kept as four separate doubles rather than one point object,
        /// so each is a plain number in the serialized data.
        /// </summary>
        [DataMember]
        public double StartingPointX { get; set; }
        [DataMember]
        public double StartingPointY { get; set; }
        [DataMember]
        public double EndPointX { get; set; }
        [DataMember]
        public double EndPointY { get; set; }

        [DataMember]
        public string ConcessionTypr { get; set; }


        [DataMember]
        public string RedLineValue { get; set; }


    }
}
