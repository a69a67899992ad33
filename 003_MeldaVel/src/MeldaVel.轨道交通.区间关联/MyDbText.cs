/*
 * A plain data holder filled elsewhere; it keeps no reference to the drawing, so Handle is the
 * link back to the source text entity.
 */
using Autodesk.AutoCAD.Geometry;

namespace MeldaVel.轨道交通.区间关联
{
    /// <summary>
    /// 单行文字的快照：文字内容、字高、布局坐标与模型坐标、范围
    /// </summary>
    public class MyDbText
    {
        public string TextString { get; set; }
        public double Height { get; set; }
        // 转换到布局后的位置
        public Point3d Position { get; set; }
        // 模型空间中的原位置
        public Point3d PositionModel { get; set; }
        public string Handle { get; set; }
        public Point3d MinPoint { get; set; }
        public Point3d MaxPoint { get; set; }
    }
}
