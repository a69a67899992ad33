namespace RedactionManager.UI.CheckTable.Models
{
    /// <summary>
    /// Encapsulation矩形
    /// </summary>
    public struct RectFEx
    {
        /// <summary>
        /// 左
        /// </summary>
        public float left;

        /// <summary>
        /// 下
        /// </summary>
        public float bottom;

        /// <summary>
        /// 右
        /// </summary>
        public float right;

        /// <summary>
        /// 上
        /// </summary>
        public float top;
    }
}
