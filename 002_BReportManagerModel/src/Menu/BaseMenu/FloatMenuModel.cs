/*
 * Holds a floating menu window's layout: its dock position, width, height and a list of integer
 * style values. It also holds the top-level FloatMenuItemModel entries and inherits the rest from
 * BaseMenuModel. Each value is written to XML under the Chinese element name in its attribute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ReportManager.Model.Menu
{
    [Serializable]
    public class FloatMenuModel : BaseMenuModel
    {

        /// <summary>
        /// A plain integer; this class maps it to no named positions, and it is 0 when absent.
        /// </summary>
        int dock;
        /// <summary>
        /// 悬浮窗宽度
        /// </summary>
        int width;
        /// <summary>
        /// 悬浮窗高度
        /// </summary>
        int height;
        /// <summary>
        /// 悬浮窗显示样式
        /// </summary>
        List<int> styleList;

        /// <summary>
        /// Backs Items and starts empty. By contrast, styleList stays null until it is set or read
        /// from XML.
        /// </summary>
        ObservableCollection<FloatMenuItemModel> childList = new ObservableCollection<FloatMenuItemModel>();

        /// <summary>
        /// 悬浮窗宽度
        /// </summary>
        [XmlElement("悬浮窗宽度")]
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        /// <summary>
        /// 悬浮窗高度
        /// </summary>
        [XmlElement("悬浮窗高度")]
        public int Height
        {
            get { return height; }
            set { height = value; }
        }
        /// <summary>
        /// 悬浮窗显示样式
        /// </summary>
        [XmlArray("悬浮窗显示样式")]
        [XmlArrayItem("值")]
        public List<int> StyleList
        {
            get { return styleList; }
            set { styleList = value; }
        }

        /// <summary>
        /// 菜单集合
        /// </summary>
        [XmlArray("菜单集合")]
        [XmlArrayItem("子菜单")]
        public ObservableCollection<FloatMenuItemModel> Items
        {
            get { return childList; }
            set { childList = value; }
        }

        /// <summary>
        /// 停靠位置
        /// </summary>
        [XmlElement("停靠位置")]
        public int Dock
        {
            get { return dock; }
            set { dock = value; }
        }
    }
}
