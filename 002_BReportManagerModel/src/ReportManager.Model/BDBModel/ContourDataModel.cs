using System.Windows;

namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// Geometry and style of a single drawing entity. Coordinates, angles, counts and widths are
    /// all held as strings and must be parsed before any arithmetic. Only PointArray is typed,
    /// using the WPF System.Windows.Point, and it is null until assigned. Start and end points come
    /// in two pairs, plain and Pdf-prefixed. Nothing here converts between the two pairs, so each
    /// pair must be filled on its own.
    /// </summary>
    public class ContourDataModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 规范类型
        /// </summary>
        public string StandardType { get; set; }
        /// <summary>
        /// 实体总数
        /// </summary>
        public string TotalEntity { get; set; }
        /// <summary>
        /// 颜色(RGBA)
        /// </summary>
        public string Colour { get; set; }
        /// <summary>
        /// 线宽
        /// </summary>
        public string LineWidth { get; set; }
        /// <summary>
        /// 图层颜色
        /// </summary>
        public string LayerColour { get; set; }
        /// <summary>
        /// 起点坐标
        /// </summary>
        public string StartPoint { get; set; }
        /// <summary>
        /// 起点坐标
        /// </summary>
        public string PdfStartPoint { get; set; }
        /// <summary>
        /// 终点坐标
        /// </summary>
        public string EndPoint { get; set; }
        /// <summary>
        /// 终点坐标
        /// </summary>
        public string PdfEndPoint { get; set; }
        /// <summary>
        /// 圆心坐标
        /// </summary>
        public string CenterOfCircle { get; set; }
        /// <summary>
        /// 起始角度
        /// </summary>
        public string StartAngle { get; set; }
        /// <summary>
        /// 终止角度
        /// </summary>
        public string EndAngle { get; set; }
        /// <summary>
        /// 总角度
        /// </summary>
        public string TotalAngle { get; set; }
        /// <summary>
        /// 点位数组
        /// </summary>
        public Point[] PointArray { get; set; }
        /// <summary>
        /// 附加属性1
        /// </summary>
        public string Attribute1 { get; set; }
        /// <summary>
        /// 附加属性2
        /// </summary>
        public string Attribute2 { get; set; }
        /// <summary>
        /// 附加属性3
        /// </summary>
        public string Attribute3 { get; set; }
        /// <summary>
        /// 附加属性4
        /// </summary>
        public string Attribute4 { get; set; }
        /// <summary>
        /// 附加属性5
        /// </summary>
        public string Attribute5 { get; set; }
        /// <summary>
        /// 附加属性6
        /// </summary>
        public string Attribute6 { get; set; }
        /// <summary>
        /// 附加属性7
        /// </summary>
        public string Attribute7 { get; set; }
    }
}
