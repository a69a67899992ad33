/*
 * Ribbon sub-item with a title, a free-form ItemType string and a Propertys list of ReflectionItem
 * entries that starts empty. It has no XML attributes, so XmlSerializer would use the property
 * names as element names.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ReportManager.Model.Menu
{
    [Serializable]
    public class RibbonChildItemModel
    {
        string itemType;
        string titel;

        public string Titel
        {
            get { return titel; }
            set { titel = value; }
        }

        List<ReflectionItem> btnList = new List<ReflectionItem>();

        public List<ReflectionItem> Propertys
        {
            get { return btnList; }
            set { btnList = value; }
        }
        public string ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }
    }
}
