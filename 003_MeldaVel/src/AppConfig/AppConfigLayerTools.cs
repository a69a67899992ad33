/*
 * Read-only helpers that look layers up in the shared LayerOperation.configList by numeric key, by
 * entity type, or as a whole list. Some calls reload the list from its XML before searching and
 * others reuse it unless it is empty. Touching LayerOperation runs its static constructor, so the
 * list exists and has been loaded once before any of these helpers run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MeldaVel.AppConfig
{
    public class AppConfigLayerTools
    {
        public static string GetLayerconfigname(LayerOperation.LayerdType layerType)
        {
            // Reloads only when the list is empty, so edits to the XML after the first load are
            // not seen here.
            if (LayerOperation.configList.Count == 0)
                LayerOperation.GetLayerName();
            var config = LayerOperation.configList.FirstOrDefault(o => o.key == (int)layerType);
            return config == null ? string.Empty : config.name;
        }

        public static List<string> GetLayerNames()
        {
            List<string> layerNames = new List<string>();
            LayerOperation.GetLayerName();
            foreach (LayerConfigEntity item in LayerOperation.configList)
            {
                layerNames.Add(item.name);
            }
            return layerNames;
        }

        public static List<LayerConfigEntity> GetLayerEntitys()
        {
            if (LayerOperation.configList.Count == 0)
                LayerOperation.GetLayerName();
            // Returns the shared list itself, and the next GetLayerName call clears and refills
            // this same instance.
            return LayerOperation.configList;
        }

        public static string GetLayerConfigName(ReportManager.Model.EntityTypeDefinitionModel.ExtendTypeEnum type)
        {
            LayerOperation.GetLayerName();
            // Items with no entity children keep an empty EntityEnumType and never match; the
            // first match wins.
            var config = LayerOperation.configList.FirstOrDefault(o => o.EntityEnumType.Contains(type));
            return config == null ? string.Empty : config.name;
        }
    }

    public class LayerConfigEntity
    {
        public int key { get; set; }
        public string name { get; set; }
        public List<string> EntityType { get; set; }

        private List<ReportManager.Model.EntityTypeDefinitionModel.ExtendTypeEnum> entityEnumType = new List<ReportManager.Model.EntityTypeDefinitionModel.ExtendTypeEnum>();

        public List<ReportManager.Model.EntityTypeDefinitionModel.ExtendTypeEnum> EntityEnumType
        {
            get { return entityEnumType; }
            set { entityEnumType = value; }
        }

        public string LineType { get; set; }
        public string LineWidth { get; set; }
        public string Color { get; set; }
    }
}
