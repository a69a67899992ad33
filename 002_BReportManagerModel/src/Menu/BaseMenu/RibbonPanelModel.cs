/*
 * One ribbon panel, with a title and an ItemList of RibbonItemModel buttons. The list starts empty
 * and sits between RibbonMenuModel.PanelList and the items' own lists.
 */
using System;
using System.Collections.Generic;

namespace ReportManager.Model.Menu
{
    [Serializable]
    public class RibbonPanelModel
    {
        string titel;

        public string Titel
        {
            get { return titel; }
            set { titel = value; }
        }
        List<RibbonItemModel> btnList = new List<RibbonItemModel>();

        /// <summary>
        /// 按钮集合
        /// </summary>
        public List<RibbonItemModel> ItemList
        {
            get { return btnList; }
            set { btnList = value; }
        }
    }
}
