/*
 * Title-bar menu node that extends BaseMenuModel with a Macro string, stored under the event-name
 * element. It also has a recursive ChildList of further TitelMenuModel nodes, so a whole menu tree
 * serializes as nested child-menu elements.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ReportManager.Model.Menu
{
    [Serializable]
    public class TitelMenuModel : BaseMenuModel
    {
        #region 属性
        string macro;
        /// <summary>
        /// 菜单执行事件
        /// </summary>
        [XmlElement("事件名称")]
        public string Macro { get { return macro; } set { macro = value; } }

        /// <summary>
        /// Starts empty so any node can take children without a null check.
        /// </summary>
        List<TitelMenuModel> childList = new List<TitelMenuModel>();

        /// <summary>
        /// 子菜单集合
        /// </summary>
        [XmlArray("子菜单集合")]
        [XmlArrayItem("子菜单")]
        public List<TitelMenuModel> ChildList { get { return childList; } set { childList = value; } }



        #endregion 属性
    }
}
