/*
 * Plain settings objects for placing signature content on a plotted drawing. SignatureModel holds
 * plot options as text with preset defaults, a list of window-area corner points and a list of
 * content items.
 */
using System.Collections.Generic;

namespace MeldaVel
{
    /// <summary>
    /// 点位坐标
    /// </summary>
    public class WindowAreaPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// 签章内容显示location区域位置model
    /// </summary>
    public class SignatureContentModel
    {
        public string ImageContent { get; set; }
        public string Key { get; set; }
        /// <summary>
        /// The position is kept as text, unlike WindowAreaPoint, which uses doubles.
        /// </summary>
        public string X { get; set; }
        public string Y { get; set; }
    }

    /// <summary>
    /// 签章设置
    /// </summary>
    public class SignatureModel
    {
        /// <summary>
        /// Every plot option is a string: origin and paper size each hold two comma-separated
        /// values and margins hold four, so whoever reads them must split and parse the text.
        /// </summary>
        public string PlotOrigin { get; set; } = "0.573638197713478,0";
        public string CucstomPrintScale { get; set; } = "516.678248783878";
        public string PlotRotation { get; set; } = "Degrees090";
        public string StdScale { get; set; } = "0.00193544048419637";
        public string StdScaleType { get; set; } = "ScaleToFit";
        public string PlotPaperUnits { get; set; } = "Millimeters";
        public string PlotPapersize { get; set; } = "841,1465";
        public string PlotPaperMargins { get; set; } = "13,13,13,13";
        /// <summary>
        /// Has no initializer, so it is null on a new instance, unlike SignatureContent, which
        /// starts as an empty list.
        /// </summary>
        public List<WindowAreaPoint> WindowArea { get; set; }
        public List<SignatureContentModel> SignatureContent { get; set; } = new List<SignatureContentModel>();
    }
}
