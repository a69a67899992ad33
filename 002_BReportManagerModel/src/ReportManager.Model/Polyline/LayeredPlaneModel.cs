/*
 * Data contract for a layered plane, with extend type and CAD key DivideLayout. It stores a
 * number, a floor, a type, a layer range, an area, a layer height and a show-area flag. NumCode is
 * derived by joining number and floor with a dash, so Num "3" and Code "5" give "3-5". NumCode has
 * no DataMember, so it is not serialized.
 */
using ReportManager.Model.BDBModel;
using System;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    /// 分层平面模型
    /// </summary>
    [DataContract]
    public class LayeredPlaneModel : BaseModel
    {
        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.DivideLayout;
            }

            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "DivideLayout"; } }


        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public string Num { get; set; }

        /// <summary>
        /// 编号和楼层拼接字段
        /// </summary>
        public string NumCode { get { return Num + "-" + Code; } }

        /// <summary>
        /// 楼层
        /// </summary>
        [DataMember]
        public string Code { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        public LayeredPlaneTypeEnum Type { get; set; }

        /// <summary>
        /// 层范围
        /// </summary>
        [DataMember]
        public string LayerRange { get; set; }

        /// <summary>
        /// 面积
        /// </summary>
        [DataMember]
        public double Area { get; set; }

        /// <summary>
        /// A float, while Area is a double, so the layer height keeps only about seven significant
        /// digits.
        /// </summary>
        [DataMember]
        public float LayerHeight { get; set; }

        /// <summary>
        /// Defaults to true for new objects. DataContractSerializer does not run field initializers
        /// when deserializing, so data lacking Enable comes back false.
        /// </summary>
        private bool enable = true;
        /// <summary>
        /// 是否显示面积
        /// </summary>
        [DataMember]
        public bool Enable { get=>enable; set=>enable=value; }
        
    }
}
