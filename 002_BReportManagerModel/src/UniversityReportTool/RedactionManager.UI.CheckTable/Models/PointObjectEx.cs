/*
 * Mutable holder of float x/y coordinates, their string forms and a RectFEx, all as public fields.
 * rectf starts non-null and the strings start empty.
 */
using System.Windows;

namespace RedactionManager.UI.CheckTable.Models
{
    public class PointObjectEx
    {
        public float x;
        public float y;
        public RectFEx rectf = new RectFEx();
        public string str_X = "";
        public string str_Y = "";
    }
}
