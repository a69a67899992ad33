/*
 * Generic named list that pairs a Name with a List<T> in Items. The list starts empty, so items
 * can be added without assigning a list first.
 */
using System;
using System.Collections.Generic;

namespace ReportManager.Model.Menu
{
    [Serializable]
    public class ReflectionListItem<T>
    {
        string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        List<T> chlids = new List<T>();

        public List<T> Items
        {
            get { return chlids; }
            set { chlids = value; }
        }
    }
}
