/*
 * Holds the data gathered from a drawing: project text fields, a check message, an export
 * timestamp and many typed lists of table rows, one group of lists per drawing or facility kind.
 * The row classes below share the two status strings of CBase and store cell values mostly as
 * strings, some with XYZPoint anchors for a location or box corners. Lists declared with an
 * initializer start empty, but the five lists Init rebuilds start null, so Init has to run before
 * rows are added to those five.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Windows.Annotations;
using ReportManager;
using System.Xml.Serialization;

namespace MeldaVel
{
    public class TotalData
    {
        /// <summary>
        /// Stamps ExportBDBTime with the current time as text in the current culture's default
        /// format. It then swaps in new empty lists for the bridge and road tables, so calling it
        /// again discards rows already collected there.
        /// </summary>
        public void Init()
        {
            DateTime dateTime = DateTime.Now;
            dateTime = dateTime.ToLocalTime();
            ExportBDBTime = dateTime.ToString();

            listBriageBaseInfo= new List<CCoutInfo>();
            listBriageMemoInfo= new List<CCoutInfo>();
            listRoadBaseInfo= new List<CRoadInfo>();
            listRoadAttatchInfo= new List<CRoadInfo>();
            listRoadArchiInfo= new List<CRoadInfo>();
        }
        
        /// <summary>
        /// These text fields have no initializer and stay null until assigned.
        /// </summary>
        public string sCheckInfo { get; set; }
        public string sProjectName { get; set; }
        public string ExportBDBTime { get; set; }
        public string DwgContent { get; set; }
        public string DataContent { get; set; }
        /// <summary>
        /// The three river lists have no initializer and Init does not touch them, so they are null
        /// until a caller assigns them.
        /// </summary>
        public List<CRoadInfo> listRiver_grid1 { get; set; }
        public List<CRoadInfo> listRiver_grid2 { get; set; }
        public List<CRiverDistInfo> listRiver_grid3 { get; set; }


        /// <summary>
        /// These two bridge lists and the three road lists below start null and get their lists
        /// only from Init.
        /// </summary>
        public List<CCoutInfo> listBriageBaseInfo { get; set; }
        public List<CCoutInfo> listBriageMemoInfo { get; set; }

        public List<CRoadInfo> listRoadBaseInfo { get; set; }
        public List<CRoadInfo> listRoadAttatchInfo { get; set; }
        public List<CRoadInfo> listRoadArchiInfo { get; set; }
        /// <summary>
        /// No initializer, so the signature content is null until set.
        /// </summary>
        public SignatureModel SignatureContent { get; set; }
        /// <summary>
        /// Every list from here on is created by its property initializer, so a new TotalData can
        /// take rows in these without Init.
        /// </summary>
        public List<CPipeInfo> listPipes { get; set; } = new List<CPipeInfo>();
        public List<CPipeInfo> listPipeDesignInfo { get; set; } = new List<CPipeInfo>();
        

        public List<CPipeInfo> listPipesInfo_Merge { get; set; } = new List<CPipeInfo>();
        public List<CWellInfo> listCheckWell { get; set; } = new List<CWellInfo>();
        public List<CPlotWindow> listPlotWindow { get; set; } = new List<CPlotWindow>();
        /// <summary>
        /// The _Zhuanghao and _Inter lists hold CSoilInfo rows, while the _Merge list holds
        /// single-column CCoutInfo rows, so the merged list is not the same type as the other two.
        /// </summary>
        public List<CSoilInfo> listPipeVerticle_Zhuanghao { get; set; } = new List<CSoilInfo>();
        public List<CSoilInfo> listPipeVerticle_Inter { get; set; } = new List<CSoilInfo>();
        public List<CCoutInfo> listPipeVerticle_Merge { get; set; } = new List<CCoutInfo>();
        public List<CNamesInfo> listFactory_BuildingInfo { get; set; } = new List<CNamesInfo> ();
        public List<CNamesInfo> listFactory_JingjiInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listFactory_RedLineInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listFactory_DesignInfo { get; set; } = new List<CCoutInfo>();
        public List<CCoutInfo> listGalPlanInfo { get; set; } = new List<CCoutInfo>();
         
        public List<CSectionInfo> listSectionInfo { get; set; } =  new List<CSectionInfo>();

        /// <summary>
        /// Same three-list split as the pipe vertical data above: two CSoilInfo lists and one
        /// CCoutInfo _Merge list.
        /// </summary>
        public List<CSoilInfo> listGarVerticle_Zhuanghao { get; set; } = new List<CSoilInfo>();
        public List<CSoilInfo> listGarVerticle_Inter { get; set; } = new List<CSoilInfo>();
        public List<CCoutInfo> listGarVerticle_Merge { get; set; } = new List<CCoutInfo>();

        /// <summary>
        /// Same three road tables as listRoadBaseInfo and its partners, but created here by
        /// initializers instead of by Init.
        /// </summary>
        public List<CRoadInfo> listHighRoadBaseInfo { get; set; } = new List<CRoadInfo>();
        public List<CRoadInfo> listHighRoadAttatchInfo { get; set; } = new List<CRoadInfo>();
        public List<CRoadInfo> listHighRoadArchiInfo { get; set; } = new List<CRoadInfo>();

        /// <summary>
        /// Most groups from here on pair a main table of CCoutInfo, CRoadInfo or CNamesInfo rows
        /// with a CPointInfo list, and many add a CCoutInfo design or control list.
        /// </summary>
        public List<CCoutInfo> listUnderStationMain_MainInfo { get; set; } = new List<CCoutInfo>();
        public List<CPointInfo> listUnderStationMain_PointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listUnderStationMain_DesignInfo { get; set; } = new List<CCoutInfo>();

        public List<CCoutInfo> listUnderStationAttatch_MainInfo { get; set; } = new List<CCoutInfo>();
        /// <summary>
        /// The Attatch groups add a building table of CRoadInfo rows between the main and point
        /// lists.
        /// </summary>
        public List<CRoadInfo> listUnderStationAttatch_BuildingInfo { get; set; } = new List<CRoadInfo>();
        public List<CPointInfo> listUnderStationAttatch_PointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listUnderStationAttatch_DesignInfo { get; set; } = new List<CCoutInfo>();


        public List<CCoutInfo> listGroundStation_MainInfo { get; set; } = new List<CCoutInfo>();
        public List<CPointInfo> listGroundStation_PointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listGroundStation_DesignInfo { get; set; } = new List<CCoutInfo>();


        public List<CCoutInfo> listRangeAttatch_MainInfo { get; set; } = new List<CCoutInfo>();
        public List<CRoadInfo> listRangeAttatch_BuildingInfo { get; set; } = new List<CRoadInfo>();
        public List<CPointInfo> listRangeAttatch_PointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listRangeAttatch_DesignInfo { get; set; } = new List<CCoutInfo>();

        public List<CRoadInfo> listUnderRange_MainInfo { get; set; } = new List<CRoadInfo>();
        public List<CPointInfo> listUnderRange_OutsidePointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listUnderRange_ControlPointInfo { get; set; } = new List<CCoutInfo>();

        public List<CRoadInfo> listGaojia_MainInfo { get; set; } = new List<CRoadInfo>();
        public List<CPointInfo> listGaojia_OutsidePointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listGaojia_ControlPointInfo { get; set; } = new List<CCoutInfo>();

        /// <summary>
        /// The RailSub groups hold only CCoutInfo rows and have no point list.
        /// </summary>
        public List<CCoutInfo> listRailSubAll_MainInfo { get; set; } = new List<CCoutInfo>();
        public List<CCoutInfo> listRailSubAll_ControlPointInfo { get; set; } = new List<CCoutInfo>();
        public List<CCoutInfo> listRailSubV_MainInfo { get; set; } = new List<CCoutInfo>();
        public List<CCoutInfo> listRailSubV_ControlPointInfo { get; set; } = new List<CCoutInfo>();

        public List<CNamesInfo> listRoadBase_MainInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listRoadBase_ControlPointInfo { get; set; } = new List<CPointInfo>();
        public List<CNamesInfo> listRoadBaseV_MainInfo { get; set; } = new List<CNamesInfo>();
        public List<CNamesInfo> listRoadBaseV_DealInfo { get; set; } = new List<CNamesInfo>();
        public List<CCoutInfo> listRailCar_MainInfo { get; set; } = new List<CCoutInfo>();
        public List<CRoadInfo> listRailCar_HouseInfo { get; set; } = new List<CRoadInfo>();
        public List<CPointInfo> listRailCar_RedPointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listRailCar_DesignInfo { get; set; } = new List<CCoutInfo>();
        /// <summary>
        /// The Zhanfang, Shengchan and Changzhan groups keep their main, building and struct tables
        /// as CNamesInfo rows. Shengchan has two CPointInfo lists and no design list.
        /// </summary>
        public List<CNamesInfo> listZhanfang_MainInfo { get; set; } = new List<CNamesInfo>();
        public List<CNamesInfo> listZhanfang_BuildingInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listZhanfang_PointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listZhanfang_DesignInfo { get; set; } = new List<CCoutInfo>();
        public List<CNamesInfo> listShengchan_MainInfo { get; set; } = new List<CNamesInfo>();
        public List<CNamesInfo> listShengchan_BuildingInfo { get; set; } = new List<CNamesInfo>();
        public List<CNamesInfo> listShengchan_StructInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listShengchan_PointInfo { get; set; } = new List<CPointInfo>();
        public List<CPointInfo> listShengchan_RedLineInfo { get; set; } = new List<CPointInfo>();
        public List<CNamesInfo> listChangzhan_MainInfo { get; set; } = new List<CNamesInfo>();
        public List<CNamesInfo> listChangzhan_BuildingInfo { get; set; } = new List<CNamesInfo>();
        public List<CNamesInfo> listChangzhan_StructInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listChangzhan_PointInfo { get; set; } = new List<CPointInfo>();
        public List<CCoutInfo> listChangzhan_DesignInfo { get; set; } = new List<CCoutInfo>();


        /// <summary>
        /// Each Many group ends with exactly one CPointInfo boundary list beside its CNamesInfo
        /// tables.
        /// </summary>
        public List<CNamesInfo> listManyStationTechnologylInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listManyStationBoundaryInfo { get; set; } = new List<CPointInfo>();

        public List<CNamesInfo> listManyRangeStructInfo { get; set; } = new List<CNamesInfo>();
        public List<CNamesInfo> listManyRangeTechnologylInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listManyRangeBoundaryInfo { get; set; } = new List<CPointInfo>();

        public List<CNamesInfo> listManyCarTechnologylInfo { get; set; } = new List<CNamesInfo>();
        public List<CNamesInfo> listManyCarHouseInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listManyCarBoundaryInfo { get; set; } = new List<CPointInfo>();

        public List<CNamesInfo> listManyAttatchTechnologylInfo { get; set; } = new List<CNamesInfo>();
        public List<CPointInfo> listManyAttatchBoundaryInfo { get; set; } = new List<CPointInfo>();


    }





    public class CBase
    {

        /// <summary>
        /// StateChange has no default and stays null, while State starts as "1" for every row type
        /// derived from CBase.
        /// </summary>
        public string StateChange { get; set; }
        public string State { get; set; } = "1";
    }

    //点位信息
    public class CPointInfo : CBase
    {
        public string Num { get; set; } //序号
        public string Name { get; set; } //名称
        /// <summary>
        /// Coordinates are kept as text beside location, and nothing here keeps XPos/YPos and
        /// location in step.
        /// </summary>
        public string XPos { get; set; } //X坐标
        public string YPos { get; set; } //Y坐标
        public XYZPoint location { get; set; }
    }
    //河道主要控制点表 
    public class CRiverDistInfo : CBase
    {
        public string Num { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Length is numeric while strWidth is text, so the width is not constrained to a number.
        /// </summary>
        public double Length { get; set; }
        public string strWidth { get; set; }
        public XYZPoint location { get; set; }
    }
    //》》》》》》》》》》》》》各种用到的表格信息
    //单列
    public class CCoutInfo : CBase
    {
        public int index { get; set; } //序号
        public string name { get; set; }
        /// <summary>
        /// CCoutGroupInfo has a field of the same name, fatherName, beside its listChild of
        /// CCoutInfo rows.
        /// </summary>
        public string fatherName { get; set; }
        public string content { get; set; }
        public XYZPoint location { get; set; }
        /// <summary>
        /// These are the named corners of the row's box, and rowHeight is stored on its own rather
        /// than derived from them.
        /// </summary>
        public XYZPoint ptLeftDown { get; set; }
        public XYZPoint ptRightUp { get; set; }
        public double rowHeight { get; set; }
    }

    /// <summary>
    /// 管道设计埋深信息
    /// 管道名称 起点 终点 最小埋深 最大埋深 一般埋深
    /// </summary>
    public class CPipeDepthInfo : CBase
    {
        /// <summary>
        /// PipeName is an int while the positions and depths are strings, so depths must be parsed
        /// before any arithmetic.
        /// </summary>
        public int PipeName { get; set; }
        public string StartPos { get; set; }
        public string EndPos { get; set; }
        public string depthMin { get; set; }
        public string depthMax { get; set; }
        public string depthCommon { get; set; }
    }
    /// <summary>
    /// 管道纵横断面道路横断面地面高程 设计高程 覆土厚度
    /// </summary>
    public class CPipeRoadDepthsInfo : CBase
    {
        public int index { get; set; }
        public string name { get; set; }
        /// <summary>
        /// Holds CCoutInfo rows for one named entry. It has no initializer, so it is null until
        /// assigned.
        /// </summary>
        public List<CCoutInfo> depInfo { get; set; }
    }
    public class CCoutGroupInfo : CBase
    {
        /// <summary>
        /// Unlike the other row classes, this one uses public fields with defaults: group number 1,
        /// an empty parent name and an empty child list. A new instance is therefore ready to take
        /// children.
        /// </summary>
        public int indexGrp=1;//序号、组号
        public string fatherName="";
        public List<CCoutInfo> listChild = new List<CCoutInfo>();
    }
    /// <summary>
    /// 附带文字实体的单列信息
    /// </summary>
    public class CCoutInfoDb : CCoutInfo
    {
        /// <summary>
        /// Keeps a reference to a DBText next to the row fields inherited from CCoutInfo.
        /// </summary>
        public DBText DBTextEntity { get; set; }
    }
    public class CManyCols : CBase
    {
        /// <summary>
        /// A three-column row with an integer index and string cells.
        /// </summary>
        public int index { get; set; }
        public string col1 { get; set; }
        public string col2 { get; set; }
        public string col3 { get; set; }
    }
    public class CRoadInfo : CBase
    {
        /// <summary>
        /// A wide row of up to 24 string cells plus an index kept as text; cells that are not set
        /// stay null.
        /// </summary>
        public string index { get; set; } //序号
        public string name1 { get; set; }
        public string name2 { get; set; }
        public string name3 { get; set; }
        public string name4 { get; set; }
        public string name5 { get; set; }
        public string name6 { get; set; }
        public string name7 { get; set; }
        public string name8 { get; set; }
        public string name9 { get; set; }
        public string name10 { get; set; }
        public string name11 { get; set; }
        public string name12 { get; set; }
        public string name13 { get; set; }
        public string name14 { get; set; }
        public string name15 { get; set; }
        public string name16 { get; set; }
        public string name17 { get; set; }
        public string name18 { get; set; }
        public string name19 { get; set; }
        public string name20 { get; set; }
        public string name21 { get; set; }
        public string name22 { get; set; }
        public string name23 { get; set; }
        public string name24 { get; set; }
        /// <summary>
        /// ptlocation is an anchor separate from the two corner points, and none of the three is
        /// initialized.
        /// </summary>
        public XYZPoint ptlocation { get; set; }
        public XYZPoint ptLeftDown { get; set; }
        public XYZPoint ptRightUp { get; set; }
    }
    public class CNamesInfo : CBase
    {
        /// <summary>
        /// Same shape as CRoadInfo but with 20 cells, again with a string index and three
        /// uninitialized XYZPoint anchors.
        /// </summary>
        public string index { get; set; }
        public string name1 { get; set; }
        public string name2 { get; set; }
        public string name3 { get; set; }
        public string name4 { get; set; }
        public string name5 { get; set; }
        public string name6 { get; set; }
        public string name7 { get; set; }
        public string name8 { get; set; }
        public string name9 { get; set; }
        public string name10 { get; set; }
        public string name11 { get; set; }
        public string name12 { get; set; }
        public string name13 { get; set; }
        public string name14 { get; set; }
        public string name15 { get; set; }
        public string name16 { get; set; }
        public string name17 { get; set; }
        public string name18 { get; set; }
        public string name19 { get; set; }
        public string name20 { get; set; }
        public XYZPoint ptlocation { get; set; }
        public XYZPoint ptLeftDown { get; set; }
        public XYZPoint ptRightUp { get; set; }
    }
   
    //项目信息
    public class CProjectInfo:CBase
    {
        //专业类型
        public BdbProfessionType BdbType { get; set; } 
        /// <summary>
        /// Each text field defaults to an empty string rather than null, so readers get an empty
        /// value for anything not filled in.
        /// </summary>
        public string ProjectName { get; set; } = "";
        public string JsUnit { get; set; } = "";
        public string SgUnit { get; set; } = "";
        public string KcUnit { get; set; } = "";
        public string Designer { get; set; } = "";
        public string TelNum { get; set; } = "";
        public string Address { get; set; } = "";
        /// <summary>
        /// The highlight layer defaults to a fixed layer name, while the control layer starts
        /// empty.
        /// </summary>
        public string HighLightLayer { get; set; } = "用地红线";
        public string ControlLayer { get; set; } = "";
        /// <summary>
        /// Both version fields start with the same value.
        /// </summary>
        public string CADPlugVersion { get; set; } = "1.0.0.36";
        public string BdbVersion { get; set; } = "1.0.0.36";
        /// <summary>
        /// Six free comment slots, each empty by default.
        /// </summary>
        public string Comment1 { get; set; } = "";
        public string Comment2 { get; set; } = "";
        public string Comment3 { get; set; } = "";
        public string Comment4 { get; set; } = "";
        public string Comment5 { get; set; } = "";
        public string Comment6 { get; set; } = "";
        
    }
    //管线工程
    //管道信息
    public class CPipeInfo : CBase
    {
        /// <summary>
        /// Every pipe field is a string, Length and Diameter included, so numeric use needs parsing
        /// first.
        /// </summary>
        public string Num { get; set; } //序号
        public string PipeName { get; set; } //管道名称
        public string Professional { get; set; } //专业
        public string PipeTypeName { get; set; } //管道类型
        public string DisplayPos { get; set; } //显示位置
        public string StartPos { get; set; } //起点
        public string EndPos { get; set; } //终点
        public string Length { get; set; } //长度
        public string Diameter { get; set; } //管径
    }
    // 竣工管线高程点信息
    public class CHeightInfo : CBase
    {
        /// <summary>
        /// Height is kept as text together with X and Y, and location holds the point form.
        /// </summary>
        public string Num { get; set; }
        public string XPos { get; set; }
        public string YPos { get; set; }
        public string Height { get; set; }
        public XYZPoint location { get; set; }
    }

    //管线工程检查井
    public class CWellInfo : CBase
    {
        /// <summary>
        /// Well rows carry coordinates as text and have no XYZPoint, unlike CPointInfo and
        /// CHeightInfo.
        /// </summary>
        public string Num { get; set; }
        public string XPos { get; set; }
        public string YPos { get; set; }
        public string Type { get; set; }
    }
    //工厂信息
    public class CFactoryInfo : CBase
    {
        /// <summary>
        /// Diameter and ValueNumber are stored as strings, not numbers.
        /// </summary>
        public string Num { get; set; }
        public string Name { get; set; }
        public string Diameter { get; set; }
        public string ValueNumber { get; set; }
    }
    //用于管线、高架
    public class CSoilInfo : CBase
    {
        /// <summary>
        /// index is an int here, while CRoadInfo and CNamesInfo keep their index as a string.
        /// </summary>
        public int index { get; set; } //序号
        public string RoadName { get; set; }
        public string type { get; set; } //土壤属性 名称
        public string stubInfo { get; set; }
        public string Diameter { get; set; }
        public string xinfo { get; set; }
        public string depth { get; set; } //施工深度
        public string status { get; set; } //状态
    }


    
}
