/*
 * Extension model that reports the Balcony kind, uses "Balcony" as its name prefix and serializes
 * two choices: the balcony type and the calculation type.
 */
using System;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.DatabaseServices;

namespace ReportManager.Model.Polyline
{
    [DataContract]
    public class BalconyViewModel : BaseModel
    {
        /// <summary>
        /// This field is separate from the private field in BaseModel; BaseModel.Id neither reads
        /// nor writes it.
        /// </summary>
        private ObjectId id;
        [DataMember]
        public BalconyType BalType
        {
            get => balType;
            set => balType = value;
        }
        [DataMember]
        public CalculateType CalType
        {
            get => calType;
            set => calType = value;
        }
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType { get { return EntityTypeDefinitionModel.ExtendTypeEnum.Balcony; } protected set { } }

        protected override string ExtendChildName { get { return "Balcony"; } }

        /// <summary>
        /// Defaults are Close and Full. Both enums start at 1, so these initializers keep a new
        /// model off the unnamed value 0.
        /// </summary>
        BalconyType balType = BalconyType.Close;

        CalculateType calType = CalculateType.Full;
        public enum BalconyType
        {
            /// <summary>
            /// 封闭类（设有玻璃构件）
            /// </summary>
            Close = 1,
            /// <summary>
            /// 封闭类（设有实体墙）
            /// </summary>
            CloseHalf = 2
        }

        public enum CalculateType
        {
            Full = 1,
            Half = 2
        }

    }
}
