/*
 * Defines the kinds of extension model tied to AutoCAD objects and the serializable base class for
 * them. GetExtendTypeText maps a kind to its Chinese display label. GetExtendTypeModel creates an
 * empty model object for the kinds that have one. BaseModel carries an AutoCAD ObjectId, a
 * generated extension name and a building number, while each subclass fixes ExtendType and
 * supplies the name prefix through ExtendChildName.
 */
using System;
using System.Runtime.Serialization;
using Autodesk.AutoCAD.DatabaseServices;

namespace ReportManager.Model
{
    public static class EntityTypeDefinitionModel
    {
        /// <summary>
        /// Values are explicit and run from 0 to 23 without gaps. None is 0, so an unset kind reads
        /// None.
        /// </summary>
        public enum ExtendTypeEnum
        {
            None = 0,
            Balcony = 1,
            BuildingBase = 2,
            CheckLayer = 3,
            CoordinateMarking = 4,
            DivideLayout = 5,
            EditProjectinfo = 6,
            EntryAndExit = 7,
            GeneralLayout = 8,
            LiveEconomicIndicators = 9,
            Greenland = 10,
            LiveMonomerBuilding = 11,
            LivePlanningLandUseIndex = 12,
            LivePublicService = 13,
            ParkingSpace = 14,
            PubEconomicIndicators = 15,
            PubMonomerBuilding = 16,
            PubPlanningLandUseIndex = 17,
            RedLine = 18,
            Road = 19,
            Compass = 20,
            RadiusLabel = 21,
            BuildDistance = 22,
            BuildingConcession = 23
        }
        /// <summary>
        /// Returns the label for a kind through a switch. Every member except None has a label.
        /// None, or an integer cast to the enum outside 1 to 23, falls to default and returns an
        /// empty string, never null. For example, Road gives "道路用线" and None gives "".
        /// </summary>
        public static string GetExtendTypeText(this ExtendTypeEnum ete)
        {
            var temp = "";
            switch (ete)
            {
                case ExtendTypeEnum.Balcony:
                    temp = "阳台";
                    break;
                case ExtendTypeEnum.BuildingBase:
                    temp = "建筑基底";
                    break;
                case ExtendTypeEnum.CheckLayer:
                    temp = "图层检测";
                    break;
                case ExtendTypeEnum.CoordinateMarking:
                    temp = "坐标标注";
                    break;
                case ExtendTypeEnum.DivideLayout:
                    temp = "分层平面";
                    break;
                case ExtendTypeEnum.EditProjectinfo:
                    temp = "项目信息";
                    break;
                case ExtendTypeEnum.EntryAndExit:
                    temp = "出入口";
                    break;
                case ExtendTypeEnum.GeneralLayout:
                    temp = "总平面";
                    break;
                case ExtendTypeEnum.Greenland:
                    temp = "绿地";
                    break;
                case ExtendTypeEnum.LiveEconomicIndicators:
                    temp = "经济指标(居住)";
                    break;
                case ExtendTypeEnum.LiveMonomerBuilding:
                    temp = "单体建筑(居住)";
                    break;
                case ExtendTypeEnum.LivePlanningLandUseIndex:
                    temp = "规划用地坐标(居住)";
                    break;
                case ExtendTypeEnum.LivePublicService:
                    temp = "公共配套服务表(居住)";
                    break;
                case ExtendTypeEnum.ParkingSpace:
                    temp = "停车位";
                    break;
                case ExtendTypeEnum.PubEconomicIndicators:
                    temp = "经济指标表(非居住)";
                    break;
                case ExtendTypeEnum.PubMonomerBuilding:
                    temp = "单体建筑（非居住）";
                    break;
                case ExtendTypeEnum.PubPlanningLandUseIndex:
                    temp = "单体建筑明细表";
                    break;
                case ExtendTypeEnum.RedLine:
                    temp = "红线";
                    break;
                case ExtendTypeEnum.Road:
                    temp = "道路用线";
                    break;
                case ExtendTypeEnum.Compass:
                    temp = "指北针";
                    break;
                case ExtendTypeEnum.RadiusLabel:
                    temp = "半径坐标";
                    break;
                case ExtendTypeEnum.BuildDistance:
                    temp = "建筑间距";
                    break;
                case ExtendTypeEnum.BuildingConcession:
                    temp = "建筑退让";
                    break;
                default:
                    break;
            }
            return temp;
        }
        /// <summary>
        /// Builds a fresh, default-initialized model for ten kinds: Balcony, BuildingBase,
        /// CoordinateMarking, DivideLayout, EntryAndExit, GeneralLayout, Greenland, RedLine, Road
        /// and Compass. Every other kind, including None, BuildDistance and the table kinds,
        /// returns null, so callers must check for null before casting the object result. T cannot
        /// be inferred from the argument, so each call must name it explicitly.
        /// </summary>
        public static object GetExtendTypeModel<T>(this ExtendTypeEnum ete)
        {
            object temp = null;
            switch (ete)
            {
                case ExtendTypeEnum.Balcony:
              temp=      new Polyline.BalconyViewModel();
                    break;
                case ExtendTypeEnum.BuildingBase:
                                   temp=  new Polyline.BuildingBaseModel();
                    break;
                case ExtendTypeEnum.CheckLayer:
                    break;
                case ExtendTypeEnum.CoordinateMarking:
                    temp =new Polyline.CoordinateModel();
                    break;
                case ExtendTypeEnum.DivideLayout:
                                         temp = new Polyline.LayeredPlaneModel();
                    break;
                case ExtendTypeEnum.EditProjectinfo:
                    break;
                case ExtendTypeEnum.EntryAndExit:
                       temp =  new Polyline.EntranceAndExitModel();
                    break;
                case ExtendTypeEnum.GeneralLayout:
                   
                     temp =    new Polyline.GeneralLayoutModel();
                    break;
                case ExtendTypeEnum.Greenland:
                                     temp = new Polyline.GreenLandModel();
                    break;
                case ExtendTypeEnum.LiveEconomicIndicators:
                    break;
                case ExtendTypeEnum.LiveMonomerBuilding:
                    break;
                case ExtendTypeEnum.LivePlanningLandUseIndex:
                    break;
                case ExtendTypeEnum.LivePublicService:
                    break;
                case ExtendTypeEnum.ParkingSpace:
                    break;
                case ExtendTypeEnum.PubEconomicIndicators:
                    break;
                case ExtendTypeEnum.PubMonomerBuilding:
                    break;
                case ExtendTypeEnum.PubPlanningLandUseIndex:
                    break;
                case ExtendTypeEnum.RedLine:
                    temp =new Polyline.RedLineModel();
                    break;
                case ExtendTypeEnum.Road:
                   temp=   new Polyline.RoadModel();
                    break;
                case ExtendTypeEnum.Compass:
                   temp=   new Polyline.CompassModel();
                    break;
                default:
                    break;
            }
            return temp;
        }
    }

    /// <summary>
    /// With DataContract, only members marked DataMember are serialized: ExtendNameSrt, ExtendType
    /// and BuidNo are written, and Id is not.
    /// </summary>
    [DataContract]
    public abstract class BaseModel
    {
        /// <summary>
        /// Because it is not a DataMember, a deserialized model holds a default ObjectId until Id
        /// is set again.
        /// </summary>
        private ObjectId id;
       
        private string extendNameSrt = "@@ExtendName";
        private string buidNo = "";

        public BaseModel()
        {
        }


        public ObjectId Id { get => id; set => id = value; }

        [DataMember(Order = 0, Name = "@@ExtendName")]
        protected string ExtendNameSrt
        {
            get
            {
                // Example: for a CompassModel whose random draw is 42, the name becomes "Compass"
                // + "0042" = "Compass0042". Next(0, 9999) yields 0 to 9998, padded to four digits.
                // Once generated, the name has no '@' and stays fixed. Assigning a value with '@'
                // makes the next read regenerate it, and a null value is returned as null.
                // Serialization reads this getter, so the name is fixed no later than the first
                // serialization.
                if (extendNameSrt != null && extendNameSrt.Contains("@"))
                {
                    var random = new Random();
                    this.extendNameSrt = ExtendChildName + random.Next(0, 9999).ToString().PadLeft(4, '0');
                }

                return extendNameSrt;
            }
            set => extendNameSrt = value;
        }
        [DataMember(Order = 1, Name = "@@ExtendType")]
        public abstract EntityTypeDefinitionModel.ExtendTypeEnum ExtendType { get;  protected set; }
        /// <summary>
        /// Each subclass supplies this prefix, which the ExtendNameSrt getter uses when it
        /// generates a name.
        /// </summary>
        protected abstract string ExtendChildName { get; }



        /// <summary>
        /// 建筑物编号属性，在提资过程中若上下建筑物之间没有空隙直接重合了，尽量使用建筑物编号来区分。
        /// </summary>
        [DataMember(Order = 2)]
        public string BuidNo { get => buidNo; set => buidNo = value; }

    }
}
