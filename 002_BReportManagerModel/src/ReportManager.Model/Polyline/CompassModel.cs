/*
 * Extension model of the Compass kind with a "Compass" name prefix that serializes a single
 * double, Rad, alongside the BaseModel members.
 */
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    [DataContract]
    public class CompassModel : BaseModel
    {
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType { get { return EntityTypeDefinitionModel.ExtendTypeEnum.Compass; } protected set { } }

        protected override string ExtendChildName { get { return "Compass"; } }
        [DataMember]
        public double Rad { get; set; }

    }
}
