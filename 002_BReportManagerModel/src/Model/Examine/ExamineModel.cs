/*
 * Wraps a list of models of some BaseModel type together with a Succeed flag. The flag starts true
 * until a caller sets it.
 */
using System.Collections.Generic;

namespace ReportManager.Model.Examine
{
    /// <summary>
    /// 审核模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ExamineModel<T> where T : BaseModel
    {
        bool succeed = true;
        public List<T> models = new List<T>();

        /// <summary>
        /// 检查结果值
        /// </summary>
        public bool Succeed { get => succeed; set => succeed = value; }
    }
}
