/*
 * Extension model of the BuildingBase kind that serializes a Plan or Retain type plus descriptive
 * building values as strings. Names generated through BaseModel use the prefix returned by
 * ExtendChildName. Only members marked DataMember are written, and buidCodes is not one of them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    [DataContract]
    public class BuildingBaseModel : BaseModel
    {
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType { get { return EntityTypeDefinitionModel.ExtendTypeEnum.BuildingBase; } protected set { } }

        /// <summary>
        /// Generated names for this model therefore begin with "Balcony", for example
        /// "Balcony0042".
        /// </summary>
        protected override string ExtendChildName { get { return "Balcony"; } }
        public enum BuildBaseType
        {
            Plan,
            Retain
        }

        /// <summary>
        /// This field has no initializer, so a new model is Plan, the enum's zero value.
        /// </summary>
        BuildBaseType buidType;

        [DataMember]
        public BuildBaseType BuidType { get => buidType; set => buidType = value; }
        /// <summary>
        /// Layer counts, heights and altitude are all strings, so any arithmetic on them needs
        /// parsing first.
        /// </summary>
        [DataMember]
        public string BuildingNumber { get; set; }
        [DataMember]
        public string ArchitecturalNature { get; set; }
        [DataMember]
        public string OvergroundLayers { get; set; }
        /// <summary>
        /// The DataMember attribute split over two lines still applies to UndergroundLayers.
        /// </summary>
        [DataMember
            ]
        public string UndergroundLayers { get; set; }
        [DataMember]
        public string OvergroundHighly { get; set; }
        [DataMember]
        public string UndergroundHighly { get; set; }
        [DataMember]
        public string Altitude { get; set; }
        [DataMember]
        public string Remarks { get; set; }
        [DataMember]
        public string Extend { get; set; }
        [DataMember]
        public string MtxtId { get; set; }
        /// <summary>
        /// This public list starts empty but is not serialized. After DataContractSerializer
        /// rebuilds an object, the initializer has not run and the list is null.
        /// </summary>
        public List<String> buidCodes = new List<String>();

    }
}
