/*
 * Marker model for a canopy projection area with no fields of its own. Only its None extend type
 * and its Canopy CAD key set it apart.
 */
using ReportManager.Model.BDBModel;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 雨蓬投影范围
    /// </summary>
    public class CanopyModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.None;
            }

            // Ignores assignments, keeping the extend type at None.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "Canopy"; } }
    }
}
