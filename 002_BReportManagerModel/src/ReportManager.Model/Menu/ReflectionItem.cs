/*
 * Two name/value holders. The generic one adds a list of ReflectionListItem<T> children, so T only
 * passes through to those children. The non-generic one carries just the name and value strings.
 * Both are marked Serializable, so binary serialization takes their private fields.
 */
using System;
using System.Collections.Generic;

namespace ReportManager.Model.Menu
{
    /// <summary>
    /// 反射用模型
    /// </summary>
    [Serializable]
    public class ReflectionItem<T>
    {
        private string name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        private string value;
        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get
            {
                return this.value;
            }

            set
            {
                // The field shares its name with the setter's implicit value parameter, so this.
                // is needed to reach the field. Without it, the parameter would be assigned to
                // itself.
                this.value = value;
            }
        }

        /// <summary>
        /// 子项
        /// </summary>
        public List<ReflectionListItem<T>> Chlids
        {
            get
            {
                return chlids;
            }

            set
            {
                chlids = value;
            }
        }
        /// <summary>
        /// Starts as an empty list, so children can be added without a null check.
        /// </summary>
        private List<ReflectionListItem<T>> chlids = new List<ReflectionListItem<T>>();
    }
    /// <summary>
    /// 反射用模型
    /// </summary>
    [Serializable]
    public class ReflectionItem
    {
        private string name;
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        private string value;
        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }
    }
}
