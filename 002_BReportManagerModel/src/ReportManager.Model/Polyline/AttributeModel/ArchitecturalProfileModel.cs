using ReportManager.Model.BDBModel;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;

namespace ReportManager.Model.Polyline.AttributeModel
{
    /// <summary>
    /// 建筑地上分层信息模型
    /// </summary>
    public class ArchitecturalProfileModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            // The value is a constant of the class, not instance state, so every
            // ArchitecturalProfileModel reports the same extension type however it was built or
            // loaded.
            get
            {
                // Reports Balcony, the same value BalconyModel returns; code that must tell the
                // two apart has to use ExtendChildName or the runtime type.
                return EntityTypeDefinitionModel.ExtendTypeEnum.Balcony;
            }

            // Empty setter: any assignment, from the base class or from deserialization, is
            // dropped and the getter keeps returning the constant.
            protected set
            {
            }
        }

        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "ArchitecturalProfile"; } }

        /// <summary>
        /// 层号范围
        /// </summary>
        [DataMember]
        public string LayerNumberRange { get; set; }

        /// <summary>
        /// 尺寸标注种类
        /// </summary>
        [DataMember]
        public string DimensionMarkingTypes { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// 层高
        /// </summary>
        [DataMember]
        public string StoreyHeight { get; set; }

        /// <summary>
        /// 使用功能
        /// </summary>
        [DataMember]
        public string UsageFunction { get; set; }

        /// <summary>
        /// 实体面积
        /// </summary>
        [DataMember]
        public string PhysicalArea { get; set; }

        /// <summary>
        /// 容积量系数
        /// </summary>
        [DataMember]
        public string VolumeCapacityCoefficient { get; set; }

        /// <summary>
        /// 图层名称
        /// </summary>
        [DataMember]
        public string LayerName { get; set; }

        /// <summary>
        /// 耐火等级
        /// </summary>
        [DataMember]
        public string RefractoryGrade { get; set; }

        /// <summary>
        /// 是否为天井式
        /// </summary>
        [DataMember]
        public bool? IsCourtyardDwellings { get; set; }

        /// <summary>
        /// 计算系数
        /// </summary>
        [DataMember]
        public string CalculatingCoefficient { get; set; } = "行政/科研办公";

        /// <summary>
        /// 标注的点集合-按面积排序
        /// </summary>
        [DataMember]
        public List<List<Point>> BedroomWindow { get; set; } = new List<List<Point>>();



    }
}
