/*
 * Marker model for basement floor information that adds no fields of its own. It reports the
 * Balcony extend type and the BasementBasementProfile CAD key.
 */
using ReportManager.Model.BDBModel;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 地下层信息
    /// </summary>
    public class BasementBasementProfileModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.Balcony;
            }

            // Empty setter: assignments are ignored and the getter's value stands.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "BasementBasementProfile"; } }
    }
}
