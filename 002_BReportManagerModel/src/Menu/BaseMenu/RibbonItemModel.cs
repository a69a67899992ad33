/*
 * One ribbon item: a title, an ItemType string and a Propertys list of
 * ReflectionItem<RibbonChildItemModel> entries that link it to its sub-items. The list is
 * initially empty, and items of this type fill RibbonPanelModel.ItemList.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ReportManager.Model.Menu
{
    [Serializable]
    public class RibbonItemModel
    {
        string itemType;
        string titel;

        public string Titel
        {
            get { return titel; }
            set { titel = value; }
        }

        List<ReflectionItem<RibbonChildItemModel>> btnList = new List<ReflectionItem<RibbonChildItemModel>>();

        public List<ReflectionItem<RibbonChildItemModel>> Propertys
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
