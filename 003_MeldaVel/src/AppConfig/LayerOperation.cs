/*
 * Loads layer definitions from an XML file beside the executing assembly into the static
 * configList, and maps between numeric layer keys, LayerdType values and layer names. The static
 * constructor fixes the file path and performs the first load, so configList is populated before
 * any member is used. GetLayerName clears and rebuilds the list on every call. The getLayerdName
 * overloads skip that step and see whatever the last load produced, while getLayerdNameEx reloads
 * first. The list is a public static field shared with AppConfigLayerTools, which hands it out
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace MeldaVel.AppConfig
{
    public class LayerOperation
    {
        private static string xmlPath;
        /// <summary>
        /// One instance serves the whole process; reloads change it in place rather than replacing
        /// it.
        /// </summary>
        public static List<LayerConfigEntity> configList;

        public static Dictionary<string, string> FireGradeDictionary { get; set; } = new Dictionary<string, string>();

        static LayerOperation()
        {
            // Order matters: xmlPath and the list must be set before GetLayerName, which uses
            // both.
            xmlPath = GetXMLPath("AppConfig\\specialLayer.xml");
            configList = new List<LayerConfigEntity>();
            GetLayerName();
        }

        private static string GetConfigPath()
        {
            string basePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            return basePath + "specialLayer.xml";
        }

        /// <summary>
        /// Strips the file name from the assembly location, keeping the trailing separator, then
        /// appends name; e.g. dir\X.dll with "AppConfig\\specialLayer.xml" gives
        /// dir\AppConfig\specialLayer.xml.
        /// </summary>
        private static string GetXMLPath(string name)
        {
            string location = Assembly.GetExecutingAssembly().Location;
            string fileName = Path.GetFileName(location);
            string directory = location.Substring(0, location.Length - fileName.Length);
            return directory + name;
        }

        private static void GetFireGrade()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(GetXMLPath("AppConfig\\FireGrade.xml"));
            XmlNodeList items = doc.SelectNodes("layername//item");
            if (items != null && items.Count != 0)
            {
                foreach (XmlNode node in items)
                {
                    XmlElement element = node as XmlElement;
                    if (element != null)
                    {
                        string key = element.GetAttribute("key");
                        string value = element.GetAttribute("value");
                        FireGradeDictionary.Add(key, value);
                    }
                }
            }
        }

        public static void GetLayerName()
        {
            // The list is cleared before loading, so if Load or a later parse step throws, it is
            // left empty or partly filled.
            configList.Clear();
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlPath);
            // Selects item elements anywhere under a top-level layername element, nested ones
            // included.
            XmlNodeList items = doc.SelectNodes("layername//item");
            if (items != null && items.Count != 0)
            {
                foreach (XmlNode node in items)
                {
                    LayerConfigEntity entity = new LayerConfigEntity();
                    XmlElement element = node as XmlElement;
                    if (element != null)
                    {
                        string key = element.GetAttribute("key");
                        string value = element.GetAttribute("value");
                        entity.name = value;
                        int keyValue = 0;
                        // A missing or non-numeric key attribute leaves the key at 0, which equals
                        // LayerdType.none.
                        int.TryParse(key, out keyValue);
                        entity.key = keyValue;
                        XmlNodeList entityNodes = node.SelectNodes("entity");
                        // Line width, line type and colour are only read when the item has at
                        // least one entity child; otherwise they stay null and EntityEnumType
                        // stays empty.
                        if (entityNodes != null && entityNodes.Count != 0)
                        {
                            List<ReportManager.Model.EntityTypeDefinitionModel.ExtendTypeEnum> enumTypes = new List<ReportManager.Model.EntityTypeDefinitionModel.ExtendTypeEnum>();
                            List<string> types = new List<string>();
                            foreach (XmlNode entityNode in entityNodes)
                            {
                                XmlElement entityElement = entityNode as XmlElement;
                                if (entityElement != null)
                                {
                                    string type = entityElement.GetAttribute("type");
                                    // EntityType keeps every type attribute, empty ones included,
                                    // while only non-empty names go into the enum list, so the two
                                    // lists can differ in length.
                                    types.Add(type);
                                    if (!string.IsNullOrEmpty(type))
                                    {
                                        // Enum.Parse is case-sensitive here and throws on a name
                                        // that is not an ExtendTypeEnum member, which aborts the
                                        // whole load.
                                        var enumType = (ReportManager.Model.EntityTypeDefinitionModel.ExtendTypeEnum)Enum.Parse(typeof(ReportManager.Model.EntityTypeDefinitionModel.ExtendTypeEnum), type);
                                        enumTypes.Add(enumType);
                                    }
                                }
                            }
                            entity.LineWidth = GetSingleNodeInnerText(node, entity, "lineWidth");
                            entity.LineType = GetSingleNodeInnerText(node, entity, "lineType");
                            entity.Color = GetSingleNodeInnerText(node, entity, "color");
                            entity.EntityEnumType = enumTypes;
                            entity.EntityType = types;
                        }
                        configList.Add(entity);
                    }
                }
            }
        }

        private static string GetSingleNodeInnerText(XmlNode node, LayerConfigEntity entity, string nodeName)
        {
            XmlNode child = node.SelectSingleNode(nodeName);
            // An absent child element yields an empty string rather than null.
            return child != null ? child.InnerText : string.Empty;
        }

        /// <summary>
        /// Searches the current list without reloading and returns the first matching name, or an
        /// empty string if none matches.
        /// </summary>
        public static string getLayerdName(int layerdtype)
        {
            string name = string.Empty;
            var config = configList.FirstOrDefault(o => o.key == layerdtype);
            if (config != null)
            {
                name = config.name;
            }
            return name;
        }

        public static string getLayerdNameEx(int layerdtype)
        {
            GetLayerName();
            return getLayerdName(layerdtype);
        }

        /// <summary>
        /// Reverse lookup by exact, case-sensitive name. It returns none when nothing matches and
        /// casts the stored key even if no LayerdType member has that value.
        /// </summary>
        public static LayerdType getLayerdName(string layerdName)
        {
            LayerdType type = LayerdType.none;
            var config = configList.FirstOrDefault(o => o.name == layerdName);
            if (config != null)
            {
                type = (LayerdType)Convert.ToInt32(config.key);
            }
            return type;
        }

        /// <summary>
        /// Several members share a value (for example 7 is used by e_TotalLandForConstruction,
        /// e_TextAnnotation and e_WindowWell), so they compare equal and a key converted back
        /// matches each of them.
        /// </summary>
        public enum LayerdType
        {
            e_Pline = 1,
            e_Text = 2,
            e_Block = 3,
            e_FactoryPline = 4,
            e_FactoryText = 5,
            e_TotalLandUsedForPlanning1 = 6,
            e_TotalLandForConstruction = 7,
            e_RoadLand = 8,
            e_GreeningLand = 9,
            e_ExitIdentifier = 46,
            e_PlanningLandLoordinates = 59,
            e_TextAnnotation = 7,
            e_Dimensioning = 8,
            e_DivideLayout = 9,
            e_Parking = 10,
            e_ResidentialLandBalance = 50,
            e_EconoTechnicalNorms = 51,
            e_CornerPoint = 12,
            e_HomeEconoTechnicalNorms = 52,
            e_Residential = 20,
            e_ResidentialServices = 44,
            e_GeneralLayout = 22,
            e_BuilingBasement = 23,
            e_Balcony = 24,
            e_Compass = 55,
            e_RadiusLabel = 61,
            e_UsedEarthRedLine = 27,
            e_SubrogationOfPublicLand = 28,
            e_DemolitionBoundary = 29,
            e_WindowWell = 7,
            e_OverheadLayer = 10,
            e_InnerPatio = 13,
            e_HalfArea = 6,
            e_FunctionalDivision = 62,
            e_PeripheralProjectionProfile = 63,
            e_LocalPublicBuildingProfile = 64,
            e_BasementBasementProfile = 65,
            e_Canopy = 25,
            e_ExpropriationOfRoadLand = 58,
            e_ExpropriationOfGreeningLand = 59,
            e_ExpropriationOfOtherLand = 60,
            e_BuildingBasementOutline = 66,
            e_Tagging = 75,
            e_MonomerDetail = 47,
            none = 0,
        }
    }
}
