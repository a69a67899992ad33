/*
 * Describes one entry of a floating menu as an XML-serializable tree node. Each node carries a
 * title, the assembly, the fully qualified class name, the method name and an optional argument
 * string, plus nested child entries in ChildList. XmlSerializer writes each public property under
 * the Chinese element name given in its attribute, so changing an attribute changes the stored
 * file format. Flags default to not expanded, not a button and enabled, both on a new node and
 * when the XML omits them.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace ReportManager.Model.Menu
{
    [Serializable]
    public class FloatMenuItemModel
    {
        /// <summary>
        /// These initial values hold whenever deserialization finds no matching element. A node
        /// without the enable element stays enabled, and one without the expand or button element
        /// stays off.
        /// </summary>
        bool isShow = false;
        bool isButton = false;
        bool isEnable = true;
        /// <summary>
        /// Starts empty so children can be added at once. The setter accepts null, so code reading
        /// ChildList after an assignment cannot rely on it being non-null.
        /// </summary>
        ObservableCollection<FloatMenuItemModel> childList = new ObservableCollection<FloatMenuItemModel>();

        /// <summary>
        /// Backs the Titel property; the field and property names differ.
        /// </summary>
        string name;

        /// <summary>
        /// Backs ClassName, which holds the namespace-qualified class name.
        /// </summary>
        string controlName;
        string funName;
        string assemblyName;
        string proName;

        /// <summary>
        /// 标题
        /// </summary>
        [XmlElement("标题")]
        public string Titel
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 程序集
        /// </summary>
        [XmlElement("程序集")]
        public string AssemblyName
        {
            get { return assemblyName; }
            set { assemblyName = value; }
        }

        /// <summary>
        /// 类名，包括命名空间
        /// </summary>
        [XmlElement("命名空间及类名")]
        public string ClassName
        {
            get { return controlName; }
            set { controlName = value; }
        }
        /// <summary>
        /// 方法名
        /// </summary>
        [XmlElement("方法")]
        public string FunctionName
        {
            get { return funName; }
            set { funName = value; }
        }
        /// <summary>
        /// 参数(如果有的话)
        /// </summary>
        [XmlElement("参数")]
        public string ProName
        {
            get { return proName; }
            set { proName = value; }
        }

        /// <summary>
        /// 子菜单集合
        /// </summary>
        [XmlArray("子菜单集合")]
        [XmlArrayItem("子菜单")]
        public ObservableCollection<FloatMenuItemModel> ChildList
        {
            get { return childList; }
            set { childList = value; }
        }


        /// <summary>
        /// 是否为可以展开的菜单
        /// </summary>
        [XmlElement("是否展开")]
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; }
        }
        [XmlElement("是否为事件按钮")]
        public bool IsButton
        {
            get { return isButton; }
            set { isButton = value; }
        }
        [XmlElement("是否启用")]
        public bool IsEnable
        {
            get { return isEnable; }
            set { isEnable = value; }
        }

        /// <summary>
        /// 预留状态属性
        /// </summary>
        [XmlElement("状态")]
        public bool State
        {
            // State, FunctionID and PopupSignState are auto-properties. They read false, 0 and
            // null when absent from the XML.
            get;set;
        }
        /// <summary>
        /// 预留功能属性
        /// </summary>
        [XmlElement("功能")]
        public int FunctionID
        {
            get; set;
        }
        /// <summary>
        /// 预留弹窗属性
        /// </summary>
        [XmlElement("弹出框标志")]
        public string PopupSignState
        {
            get; set;
        }
    }
}
