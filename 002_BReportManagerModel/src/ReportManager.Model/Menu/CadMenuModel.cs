/*
 * Root of the CAD menu XML document. XmlSerializer reads and writes three lists: top menus, ribbon
 * tabs and floating windows. Each list is wrapped in the array and item element names given by its
 * attributes. The lists are plain public properties over private fields, so callers change the
 * menu by editing these lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ReportManager.Model.Menu
{
    /// <summary>
    /// 菜单模型
    /// </summary>
    [Serializable]
    [XmlRoot("CAD菜单")]
    public  class CadMenuModel
    {
        /// <summary>
        /// 顶部菜单集合
        /// </summary>
        [XmlArray("顶部菜单集合")]
        [XmlArrayItem("顶部菜单")]
        public List<TitelMenuModel> TitelList
        {
            get
            {
                return titelList;
            }

            set
            {
                titelList = value;
            }
        }

        /// <summary>
        /// Each list starts empty, so a new menu can be filled with Add at once. The setter stores
        /// whatever it gets, null included.
        /// </summary>
        private List<TitelMenuModel> titelList = new List<TitelMenuModel>();

        /// <summary>
        /// 选项卡集合
        /// </summary>
        [XmlArray("选项卡集合")]
        [XmlArrayItem("选项卡")]
        public List<RibbonMenuModel> RibbionList
        {
            get
            {
                return ribbionList;
            }

            set
            {
                ribbionList = value;
            }
        }
        private List<RibbonMenuModel> ribbionList = new List<RibbonMenuModel>();

        /// <summary>
        /// 悬浮窗体集合
        /// </summary>
        [XmlArray("悬浮窗体集合")]
        [XmlArrayItem("悬浮窗体")]
        public List<FloatMenuModel> FloatList
        {
            get
            {
                return floatList;
            }

            set
            {
                floatList = value;
            }
        }
        private List<FloatMenuModel> floatList = new List<FloatMenuModel>();
    }
}
