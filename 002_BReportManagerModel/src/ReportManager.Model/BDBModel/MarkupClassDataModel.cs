using System;

namespace ReportManager.Model.BDBModel
{
    /// <summary>
    /// One annotation entity together with its check result. IsCorrect is the only non-string
    /// member and defaults to false. A newly created record therefore reads as incorrect until a
    /// check sets the flag.
    /// </summary>
    public class MarkupClassDataModel
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 计算公式
        /// </summary>
        public string Formula { get; set; }
        /// <summary>
        /// 实际情况
        /// </summary>
        public string ActualConditions { get; set; }
        /// <summary>
        /// 修改情况
        /// </summary>
        public string DesignScheme { get; set; }
        /// <summary>
        /// 是否正确
        /// </summary>
        public bool IsCorrect { get; set; }
        /// <summary>
        /// X
        /// </summary>
        public string X { get; set; }
        /// <summary>
        /// Y
        /// </summary>
        public string Y { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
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
        /// 文字大小
        /// </summary>
        public string FontSize { get; set; }
        /// <summary>
        /// 旋转角度
        /// </summary>
        public string Rotation { get; set; }
        /// <summary>
        /// 位置
        /// </summary>
        public string Position { get; set; }
        /// <summary>
        /// 图形范围
        /// </summary>
        public string GeometricExtents { get; set; }
        /// <summary>
        /// 实体ID
        /// </summary>
        public string ObjectId { get; set; }
        /// <summary>
        /// Paired with MeasuredValue. Both are text, so compare them after parsing rather than as
        /// strings, since "1.0" and "1" differ as text.
        /// </summary>
        public string CalculatedValue { get; set; }
        public string MeasuredValue { get; set; }
        public string DbText { get; set; }

    }
}
