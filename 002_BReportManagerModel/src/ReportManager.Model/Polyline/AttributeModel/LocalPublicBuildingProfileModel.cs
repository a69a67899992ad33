/*
 * Marker model for local public facilities with no data of its own. Only extend type None and the
 * CAD key LocalPublicBuildingProfile define it.
 */
using ReportManager.Model.BDBModel;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 当地公共设施
    /// </summary>
    public class LocalPublicBuildingProfileModel : BaseModel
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

            // Empty setter: the extend type cannot be changed.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "LocalPublicBuildingProfile"; } }
    }
}
