/*
 * Data contract for an orientation coordinate label, with extend type and CAD key
 * CoordinateMarking. It stores a coordinate type, the X and Y values as doubles, and a list of
 * WindowAreaPoint values for PDF coordinates. That list starts empty, so points can be added
 * without a null check.
 */
using ReportManager.Model.BDBModel;
using ReportManager.Model.Polyline.AttributeModel;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ReportManager.Model.Polyline
{
    /// <summary>
    ///方位坐标标注
    /// </summary>
    [DataContract]
    public class CoordinateModel : BaseModel
    {

        ///<summary>
        /// 扩展类型
        /// </summary>
        public override EntityTypeDefinitionModel.ExtendTypeEnum ExtendType
        {
            get
            {
                return EntityTypeDefinitionModel.ExtendTypeEnum.CoordinateMarking;
            }

            // The setter is empty, so ExtendType always reads CoordinateMarking.
            protected set
            {
            }
        }
        /// <summary>
        /// CAD 扩展界别使用的Key值
        /// </summary>
        protected override string ExtendChildName { get { return "CoordinateMarking"; } }

        /// <summary>
        ///类型
        /// </summary>
        [DataMember]
        public CoordinateTypeEnum Type { get; set; }

        /// <summary>
        /// 坐标X
        /// </summary>
        [DataMember]
        public double  X { get; set; }
        /// <summary>
        /// 坐标Y
        /// </summary>
        [DataMember]
        public double Y { get; set; }

        /// <summary>
        /// PDF坐标集
        /// </summary>
        [DataMember]
        public List<WindowAreaPoint> PDFCoordinatePointsList { get; set; } = new List<WindowAreaPoint>();

    }
}
