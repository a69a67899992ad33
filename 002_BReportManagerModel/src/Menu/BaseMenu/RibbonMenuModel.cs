/*
 * Top of the ribbon menu tree. It extends BaseMenuModel with an RbId string and a PanelList of
 * RibbonPanelModel panels that starts empty; each panel in turn holds RibbonItemModel entries.
 */
using System;
using System.Collections.Generic;

namespace ReportManager.Model.Menu
{
    [Serializable]
    public class RibbonMenuModel : BaseMenuModel
    {
        string rbId;

        public string RbId
        {
            get { return rbId; }
            set { rbId = value; }
        }
        List<RibbonPanelModel> panelList = new List<RibbonPanelModel>();

        /// <summary>
        /// 菜单集合
        /// </summary>
        public List<RibbonPanelModel> PanelList
        {
            get { return panelList; }
            set { panelList = value; }
        }
    }
}
