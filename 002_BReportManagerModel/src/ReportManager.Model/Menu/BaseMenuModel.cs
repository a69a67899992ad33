/*
 * Abstract base giving menu entries a name and a title that XmlSerializer writes under the element
 * names set in their attributes.
 */
using System;
using System.Xml.Serialization;

namespace ReportManager.Model.Menu
{
    /// <summary>
    /// 主菜单模型
    /// </summary>
    [Serializable]
    public abstract class BaseMenuModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        [XmlElement("名称")]
        public string Name { get=>name; set=>name=value; }
        /// <summary>
        /// Starts as empty, not null, so the name element is still written when no name is set.
        /// </summary>
        private string name = "";

        private string titel;
        /// <summary>
        /// 标题
        /// </summary>
        [XmlElement("标题")]
        public string Titel { get => titel; set => titel = value; }
    }
}
