/*
 * Holds a total and an error count, both as text, for each check category, grouped in nested
 * regions by check family. The ...AllCount properties are plain auto-properties that only store
 * what callers assign. Each ...WrongCount setter writes into a private property and then calls the
 * inherited NotifyPropertyChanged with its own name, so among the totals and error counts only the
 * error counts announce changes. Nothing here parses, sums or cross-checks a pair, and every
 * property reads as null until it is first assigned.
 */
using RedactionManager.UI.CheckTable.Models;

namespace MeldaVel
{
    /// <summary>
    /// 检查结果统计
    /// </summary>
    public class CheckCount : ModelBase
    {
        #region 管线
        /// <summary>
        /// A read-only property with no backing storage and no setter. It returns the same literal
        /// on every read and never calls NotifyPropertyChanged.
        /// </summary>
        public  string ttt
        {
            // The literal is rebuilt on every call and there is nothing to assign, so this value
            // cannot be changed from outside the class.
            get { return "111"; }
        }
        #region 管线检查
        /// <summary>
        /// 管线数量
        /// </summary>
        public string pipeAllCount { get; set; }
        /// <summary>
        /// The private backing is a property rather than a field. Behaviour is the same either way:
        /// the public wrapper below is the only member that reads or writes it.
        /// </summary>
        private string _pipeWrongCount { get; set; }
        /// <summary>
        /// 管线错误个数
        /// </summary>
        public string pipeWrongCount
        {
            get
            {
                // The getter has no side effects and returns the last stored value, or null if
                // nothing was stored.
                return _pipeWrongCount;
            }
            set
            {
                // The value is stored before the notification call. Any read of pipeWrongCount
                // made from within NotifyPropertyChanged therefore already returns the new text.
                _pipeWrongCount = value;
                // The name is passed as a literal string equal to the property name. Renaming the
                // property without editing this literal makes the two differ. There is no equality
                // check, so assigning "3" twice calls NotifyPropertyChanged twice.
                NotifyPropertyChanged("pipeWrongCount");
            }
        }
        #endregion
        #region 井位检查
        /// <summary>
        /// The wells total follows the same rule as pipeAllCount: it only stores and returns, with
        /// no notification.
        /// </summary>
        public string wellAllCount { get; set; }
        private string _wellWrongCount { get; set; }
        /// <summary>
        /// This follows the same store-then-notify pattern as pipeWrongCount, passing the literal
        /// "wellWrongCount".
        /// </summary>
        public string wellWrongCount
        {
            get
            {
                return _wellWrongCount;
            }
            set
            {
                _wellWrongCount = value;
                NotifyPropertyChanged("wellWrongCount");
            }
        }
        #endregion
        #region 管线设计测检查

        /// <summary>
        /// A total with no matching ...WrongCount property, so it is one of the few entries that
        /// does not come as a pair. Like the other totals, it raises no notification.
        /// </summary>
        public string PipeDesignInfoAllCount { get; set; }
        #region 管线埋深检查
        /// <summary>
        /// The depth total is independent of the other totals. Nothing sums the nested check totals
        /// into PipeDesignInfoAllCount.
        /// </summary>
        public string PipelineDepthAllCount { get; set; }
        private string _PipelineDepthWrongCount { get; set; }
        /// <summary>
        /// The setter writes _PipelineDepthWrongCount first, then notifies under the literal
        /// "PipelineDepthWrongCount". The letter case of that literal matches the property exactly.
        /// </summary>
        public string PipelineDepthWrongCount
        {
            get
            {
                return _PipelineDepthWrongCount;
            }
            set
            {
                _PipelineDepthWrongCount = value;
                NotifyPropertyChanged("PipelineDepthWrongCount");
            }
        }
        #endregion

        #region 穿越结构物管线覆土厚度检查
        /// <summary>
        /// This pair is separate from CrossPipeDepthAllCount and CrossPipeDepthWrongCount further
        /// down. Their region titles read the same, but assigning one pair leaves the other
        /// untouched.
        /// </summary>
        public string CrossPipelineDepthAllCount { get; set; }
        private string _CrossPipelineDepthWrongCount { get; set; }
        /// <summary>
        /// Assigning "5" stores "5" in _CrossPipelineDepthWrongCount and notifies
        /// "CrossPipelineDepthWrongCount". CrossPipeDepthWrongCount keeps its own value.
        /// </summary>
        public string CrossPipelineDepthWrongCount
        {
            get
            {
                return _CrossPipelineDepthWrongCount;
            }
            set
            {
                _CrossPipelineDepthWrongCount = value;
                NotifyPropertyChanged("CrossPipelineDepthWrongCount");
            }
        }
        #endregion

        #region 管线统计
        /// <summary>
        /// The statistics total is a plain stored string with no notification.
        /// </summary>
        public string PipeStatisticsAllCount { get; set; }
        private string _PipeStatisticsWrongCount { get; set; }
        /// <summary>
        /// The setter stores into _PipeStatisticsWrongCount, then passes "PipeStatisticsWrongCount"
        /// to NotifyPropertyChanged. No value comparison is made first.
        /// </summary>
        public string PipeStatisticsWrongCount
        {
            get
            {
                return _PipeStatisticsWrongCount;
            }
            set
            {
                _PipeStatisticsWrongCount = value;
                NotifyPropertyChanged("PipeStatisticsWrongCount");
            }
        }
        #endregion

        #region 管线高程埋深校验
        /// <summary>
        /// The total uses the Vertical name while its region title is about elevation and depth.
        /// The code links it only to PipeVerticalStatisticsWrongCount by naming.
        /// </summary>
        public string PipeVerticalStatisticsAllCount { get; set; }
        private string _PipeVerticalStatisticsWrongCount { get; set; }
        /// <summary>
        /// This follows the same store-then-notify order as the other error counts in this class.
        /// </summary>
        public string PipeVerticalStatisticsWrongCount
        {
            get
            {
                return _PipeVerticalStatisticsWrongCount;
            }
            set
            {
                _PipeVerticalStatisticsWrongCount = value;
                NotifyPropertyChanged("PipeVerticalStatisticsWrongCount");
            }
        }
        #endregion
        #endregion

        #region 房屋信息表数据校验
        /// <summary>
        /// This name carries the listFactory_ prefix. The similarly named
        /// listRangeAttatch_BuildingInfoAllCount and BuildingInfoAllCount are separate properties
        /// with separate values.
        /// </summary>
        public string listFactory_BuildingInfoAllCount { get; set; }
        private string _listFactory_BuildingInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies with the full prefixed name "listFactory_BuildingInfoWrongCount", so the
        /// literal must keep the prefix and underscore.
        /// </summary>
        public string listFactory_BuildingInfoWrongCount
        {
            get
            {
                return _listFactory_BuildingInfoWrongCount;
            }
            set
            {
                _listFactory_BuildingInfoWrongCount = value;
                NotifyPropertyChanged("listFactory_BuildingInfoWrongCount");
            }
        }
        #endregion

        #endregion

        #region 专属检查

        #region 场地检查
        #region 专属合法性检查
        /// <summary>
        /// Start of the dedicated-check groups. Each pair here works like the ones above: the total
        /// is stored silently and the error count notifies.
        /// </summary>
        public string LandRedlineAllCount { get; set; }
        private string _LandRedlineWrongCount { get; set; }
        /// <summary>
        /// The value is stored as given, so an empty string and null are both kept without change
        /// before "LandRedlineWrongCount" is notified.
        /// </summary>
        public string LandRedlineWrongCount
        {
            get
            {
                return _LandRedlineWrongCount;
            }
            set
            {
                _LandRedlineWrongCount = value;
                NotifyPropertyChanged("LandRedlineWrongCount");
            }
        }
        #endregion

        #region 场地设计面设计标高
        /// <summary>
        /// The site level total is a plain stored string.
        /// </summary>
        public string SiteLevelAllCount { get; set; }
        private string _SiteLevelWrongCount { get; set; }
        /// <summary>
        /// Writes _SiteLevelWrongCount, then notifies "SiteLevelWrongCount".
        /// </summary>
        public string SiteLevelWrongCount
        {
            get
            {
                return _SiteLevelWrongCount;
            }
            set
            {
                _SiteLevelWrongCount = value;
                NotifyPropertyChanged("SiteLevelWrongCount");
            }
        }
        #endregion

        #region 场区范围限制面合法性检查

        /// <summary>
        /// The factory area total has no notification. A change to it after an error count has been
        /// set produces no notification of its own.
        /// </summary>
        public string FactoryAreaAllCount { get; set; }
        private string _FactoryAreaWrongCount { get; set; }
        /// <summary>
        /// This follows the same store-then-notify sequence, passing the literal
        /// "FactoryAreaWrongCount".
        /// </summary>
        public string FactoryAreaWrongCount
        {
            get
            {
                return _FactoryAreaWrongCount;
            }
            set
            {
                _FactoryAreaWrongCount = value;
                NotifyPropertyChanged("FactoryAreaWrongCount");
            }
        }
        #endregion

        #region 沟塧洞合法性检查
        /// <summary>
        /// The Cabin total is stored without notification.
        /// </summary>
        public string CabinAllCount { get; set; }
        private string _CabinWrongCount { get; set; }
        /// <summary>
        /// Notifies under "CabinWrongCount" on every assignment, even when the value is unchanged.
        /// </summary>
        public string CabinWrongCount
        {
            get
            {
                return _CabinWrongCount;
            }
            set
            {
                _CabinWrongCount = value;
                NotifyPropertyChanged("CabinWrongCount");
            }
        }
        #endregion
        #endregion

        #region 管廊检查
        #region 管廊内部管线检查
        /// <summary>
        /// First pair of the gallery group. It is independent of pipeAllCount even though both
        /// count pipes.
        /// </summary>
        public string PipeInGalleryAllCount { get; set; }
        private string _PipeInGalleryWrongCount { get; set; }
        /// <summary>
        /// Stores into _PipeInGalleryWrongCount, then notifies "PipeInGalleryWrongCount".
        /// </summary>
        public string PipeInGalleryWrongCount
        {
            get
            {
                return _PipeInGalleryWrongCount;
            }
            set
            {
                _PipeInGalleryWrongCount = value;
                NotifyPropertyChanged("PipeInGalleryWrongCount");
            }
        }
        #endregion

        #region 管廊地面高程读取检查
        /// <summary>
        /// The earthing total is stored only.
        /// </summary>
        public string PipeGalleryEarthingAllCount { get; set; }
        private string _PipeGalleryEarthingWrongCount { get; set; }
        /// <summary>
        /// The name passed to NotifyPropertyChanged is "PipeGalleryEarthingWrongCount", which
        /// matches this property.
        /// </summary>
        public string PipeGalleryEarthingWrongCount
        {
            get
            {
                return _PipeGalleryEarthingWrongCount;
            }
            set
            {
                _PipeGalleryEarthingWrongCount = value;
                NotifyPropertyChanged("PipeGalleryEarthingWrongCount");
            }
        }
        #endregion

        #region 穿越结构物管线覆土厚度检查
        /// <summary>
        /// This pair is distinct from CrossPipelineDepthAllCount and CrossPipelineDepthWrongCount
        /// above. The code never copies values between the two pairs.
        /// </summary>
        public string CrossPipeDepthAllCount { get; set; }
        private string _CrossPipeDepthWrongCount { get; set; }
        /// <summary>
        /// The setter notifies "CrossPipeDepthWrongCount", not the Pipeline-named counterpart.
        /// </summary>
        public string CrossPipeDepthWrongCount
        {
            get
            {
                return _CrossPipeDepthWrongCount;
            }
            set
            {
                _CrossPipeDepthWrongCount = value;
                NotifyPropertyChanged("CrossPipeDepthWrongCount");
            }
        }
        #endregion

        #region 管廊标准段面检查
        /// <summary>
        /// The standard section total is a plain auto-property.
        /// </summary>
        public string PipeGalleryStandardSectionAllCount { get; set; }
        private string _PipeGalleryStandardSectionWrongCount { get; set; }
        /// <summary>
        /// Stores first, then notifies "PipeGalleryStandardSectionWrongCount".
        /// </summary>
        public string PipeGalleryStandardSectionWrongCount
        {
            get
            {
                return _PipeGalleryStandardSectionWrongCount;
            }
            set
            {
                _PipeGalleryStandardSectionWrongCount = value;
                NotifyPropertyChanged("PipeGalleryStandardSectionWrongCount");
            }
        }
        #endregion
        #endregion

        #region 河底穿越检查
        #region 水文信息表检查
        /// <summary>
        /// First pair of the river group. RiverBase, RiverDesign, RiverH and RiverStakeNum each
        /// hold their own total and error count.
        /// </summary>
        public string RiverBaseAllCount { get; set; }
        private string _RiverBaseWrongCount { get; set; }
        /// <summary>
        /// Assigning "0" stores the text "0". Nothing treats it as a number or as a cleared state,
        /// and "RiverBaseWrongCount" is still notified.
        /// </summary>
        public string RiverBaseWrongCount
        {
            get
            {
                return _RiverBaseWrongCount;
            }
            set
            {
                _RiverBaseWrongCount = value;
                NotifyPropertyChanged("RiverBaseWrongCount");
            }
        }
        #endregion

        #region 设计信息表
        /// <summary>
        /// The design total for the river group, stored only.
        /// </summary>
        public string RiverDesignAllCount { get; set; }
        private string _RiverDesignWrongCount { get; set; }
        /// <summary>
        /// Notifies "RiverDesignWrongCount" after storing.
        /// </summary>
        public string RiverDesignWrongCount
        {
            get
            {
                return _RiverDesignWrongCount;
            }
            set
            {
                _RiverDesignWrongCount = value;
                NotifyPropertyChanged("RiverDesignWrongCount");
            }
        }
        #endregion

        #region 入土点出土点高程信息表
        /// <summary>
        /// The RiverH total is kept as its name stands and is stored without notification.
        /// </summary>
        public string RiverHAllCount { get; set; }
        private string _RiverHWrongCount { get; set; }
        /// <summary>
        /// The store-then-notify order matches the other error counts, using the literal
        /// "RiverHWrongCount".
        /// </summary>
        public string RiverHWrongCount
        {
            get
            {
                return _RiverHWrongCount;
            }
            set
            {
                _RiverHWrongCount = value;
                NotifyPropertyChanged("RiverHWrongCount");
            }
        }
        #endregion

        #region 桩号信息表
        /// <summary>
        /// The stake number total is a plain stored string.
        /// </summary>
        public string RiverStakeNumAllCount { get; set; }
        private string _RiverStakeNumWrongCount { get; set; }
        /// <summary>
        /// Writes _RiverStakeNumWrongCount, then notifies "RiverStakeNumWrongCount".
        /// </summary>
        public string RiverStakeNumWrongCount
        {
            get
            {
                return _RiverStakeNumWrongCount;
            }
            set
            {
                _RiverStakeNumWrongCount = value;
                NotifyPropertyChanged("RiverStakeNumWrongCount");
            }
        }
        #endregion
        #endregion

        #region 跨桥埋地穿越检查

        #region 水文信息表检查
        /// <summary>
        /// The Briage name is spelled this way throughout the pair. Code that reaches these
        /// properties by name must use the same spelling.
        /// </summary>
        public string BriageBaseAllCount { get; set; }
        private string _BriageBaseWrongCount { get; set; }
        /// <summary>
        /// Notifies "BriageBaseWrongCount", spelled exactly like the property.
        /// </summary>
        public string BriageBaseWrongCount
        {
            get
            {
                return _BriageBaseWrongCount;
            }
            set
            {
                _BriageBaseWrongCount = value;
                NotifyPropertyChanged("BriageBaseWrongCount");
            }
        }
        #endregion

        #region 备注信息表
        /// <summary>
        /// The memo total is stored only.
        /// </summary>
        public string BriageMemoAllCount { get; set; }
        private string _BriageMemoWrongCount { get; set; }
        /// <summary>
        /// Stores into _BriageMemoWrongCount, then notifies "BriageMemoWrongCount".
        /// </summary>
        public string BriageMemoWrongCount
        {
            get
            {
                return _BriageMemoWrongCount;
            }
            set
            {
                _BriageMemoWrongCount = value;
                NotifyPropertyChanged("BriageMemoWrongCount");
            }
        }
        #endregion

        #endregion

        #region 路边穿越场内穿越检查

        #region 穿越点水文信息表
        /// <summary>
        /// Road group pairs are independent of the HighRoad pairs below, even where the region
        /// titles repeat.
        /// </summary>
        public string RoadBaseAllCount { get; set; }
        private string _RoadBaseWrongCount { get; set; }
        /// <summary>
        /// Notifies "RoadBaseWrongCount". RoadBase_MainInfoWrongCount, further down, is a separate
        /// property.
        /// </summary>
        public string RoadBaseWrongCount
        {
            get
            {
                return _RoadBaseWrongCount;
            }
            set
            {
                _RoadBaseWrongCount = value;
                NotifyPropertyChanged("RoadBaseWrongCount");
            }
        }
        #endregion

        #region 设计信息表
        /// <summary>
        /// The Attatch spelling is part of the name, and the literal in the setter below uses the
        /// same spelling.
        /// </summary>
        public string RoadAttatchAllCount { get; set; }
        private string _RoadAttatchWrongCount { get; set; }
        /// <summary>
        /// Stores, then notifies "RoadAttatchWrongCount".
        /// </summary>
        public string RoadAttatchWrongCount
        {
            get
            {
                return _RoadAttatchWrongCount;
            }
            set
            {
                _RoadAttatchWrongCount = value;
                NotifyPropertyChanged("RoadAttatchWrongCount");
            }
        }
        #endregion

        #region 非开挖施工风险等级统计表
        /// <summary>
        /// The Archi total is stored without notification.
        /// </summary>
        public string RoadArchiAllCount { get; set; }
        private string _RoadArchiWrongCount { get; set; }
        /// <summary>
        /// Follows the same pattern with the literal "RoadArchiWrongCount".
        /// </summary>
        public string RoadArchiWrongCount
        {
            get
            {
                return _RoadArchiWrongCount;
            }
            set
            {
                _RoadArchiWrongCount = value;
                NotifyPropertyChanged("RoadArchiWrongCount");
            }
        }
        #endregion

        #endregion

        #region 高速公路穿越检查
        #region 穿越点水文信息表
        /// <summary>
        /// The HighRoad totals mirror the Road ones by name only. Nothing copies or compares values
        /// between them.
        /// </summary>
        public string HighRoadBaseAllCount { get; set; }
        private string _HighRoadBaseWrongCount { get; set; }
        /// <summary>
        /// Stores into _HighRoadBaseWrongCount, then notifies "HighRoadBaseWrongCount".
        /// </summary>
        public string HighRoadBaseWrongCount
        {
            get
            {
                return _HighRoadBaseWrongCount;
            }
            set
            {
                _HighRoadBaseWrongCount = value;
                NotifyPropertyChanged("HighRoadBaseWrongCount");
            }
        }
        #endregion

        #region 设计信息表
        /// <summary>
        /// A plain stored string for this design table.
        /// </summary>
        public string HighRoadAttatchAllCount { get; set; }
        private string _HighRoadAttatchWrongCount { get; set; }
        /// <summary>
        /// Notifies "HighRoadAttatchWrongCount" after the store.
        /// </summary>
        public string HighRoadAttatchWrongCount
        {
            get
            {
                return _HighRoadAttatchWrongCount;
            }
            set
            {
                _HighRoadAttatchWrongCount = value;
                NotifyPropertyChanged("HighRoadAttatchWrongCount");
            }
        }
        #endregion

        #region 非开挖施工风险等级统计表
        /// <summary>
        /// The HighRoadArchi total is stored only.
        /// </summary>
        public string HighRoadArchiAllCount { get; set; }
        private string _HighRoadArchiWrongCount { get; set; }
        /// <summary>
        /// The same store-then-notify sequence, with the literal "HighRoadArchiWrongCount".
        /// </summary>
        public string HighRoadArchiWrongCount
        {
            get
            {
                return _HighRoadArchiWrongCount;
            }
            set
            {
                _HighRoadArchiWrongCount = value;
                NotifyPropertyChanged("HighRoadArchiWrongCount");
            }
        }
        #endregion

        #endregion

        #region 下穿铁路检查

        #region 主穿越点信息表
        /// <summary>
        /// First pair of the rail group. StationMainInfo and MainInfo are separate properties
        /// despite the shared suffix.
        /// </summary>
        public string StationMainInfoAllCount { get; set; }
        private string _StationMainInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "StationMainInfoWrongCount" after storing.
        /// </summary>
        public string StationMainInfoWrongCount
        {
            get
            {
                return _StationMainInfoWrongCount;
            }
            set
            {
                _StationMainInfoWrongCount = value;
                NotifyPropertyChanged("StationMainInfoWrongCount");
            }
        }
        #endregion

        #region 铁路范围信息表
        /// <summary>
        /// MainInfoAllCount has no prefix, so it does not share a value with any of the prefixed
        /// ...MainInfoAllCount properties.
        /// </summary>
        public string MainInfoAllCount { get; set; }
        private string _MainInfoWrongCount { get; set; }
        /// <summary>
        /// Stores into _MainInfoWrongCount, then notifies "MainInfoWrongCount".
        /// </summary>
        public string MainInfoWrongCount
        {
            get
            {
                return _MainInfoWrongCount;
            }
            set
            {
                _MainInfoWrongCount = value;
                NotifyPropertyChanged("MainInfoWrongCount");
            }
        }
        #endregion

        #region 铁路附属物信息表
        /// <summary>
        /// The unprefixed BuildingInfo total, separate from the listFactory_, listRangeAttatch_ and
        /// UnderStationAttatch_ variants.
        /// </summary>
        public string BuildingInfoAllCount { get; set; }
        private string _BuildingInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies the literal "BuildingInfoWrongCount".
        /// </summary>
        public string BuildingInfoWrongCount
        {
            get
            {
                return _BuildingInfoWrongCount;
            }
            set
            {
                _BuildingInfoWrongCount = value;
                NotifyPropertyChanged("BuildingInfoWrongCount");
            }
        }
        #endregion

        #region 桥梁涵洞信息表
        /// <summary>
        /// The StructInfo total is a plain stored string.
        /// </summary>
        public string StructInfoAllCount { get; set; }
        private string _StructInfoWrongCount { get; set; }
        /// <summary>
        /// The store-then-notify order applies, with the literal "StructInfoWrongCount".
        /// </summary>
        public string StructInfoWrongCount
        {
            get
            {
                return _StructInfoWrongCount;
            }
            set
            {
                _StructInfoWrongCount = value;
                NotifyPropertyChanged("StructInfoWrongCount");
            }
        }
        #endregion

        #region 坐标点数据表
        /// <summary>
        /// The unprefixed PointInfo total. The GroundStation_, StationAttatch and listRangeAttatch_
        /// point totals are separate properties.
        /// </summary>
        public string PointInfoAllCount { get; set; }
        private string _PointInfoWrongCount { get; set; }
        /// <summary>
        /// Stores into _PointInfoWrongCount, then notifies "PointInfoWrongCount".
        /// </summary>
        public string PointInfoWrongCount
        {
            get
            {
                return _PointInfoWrongCount;
            }
            set
            {
                _PointInfoWrongCount = value;
                NotifyPropertyChanged("PointInfoWrongCount");
            }
        }
        #endregion

        #region 设计成果数据表
        /// <summary>
        /// The unprefixed DesignInfo total, independent of every prefixed DesignInfo total in this
        /// class.
        /// </summary>
        public string DesignInfoAllCount { get; set; }
        private string _DesignInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "DesignInfoWrongCount" after storing.
        /// </summary>
        public string DesignInfoWrongCount
        {
            get
            {
                return _DesignInfoWrongCount;
            }
            set
            {
                _DesignInfoWrongCount = value;
                NotifyPropertyChanged("DesignInfoWrongCount");
            }
        }
        #endregion

        #endregion

        #region 铁路桥下穿越
        #region 主穿越点信息表
        /// <summary>
        /// The StationMainPointInfo total is stored only.
        /// </summary>
        public string StationMainPointInfoAllCount { get; set; }
        private string _StationMainPointInfoWrongCount { get; set; }
        /// <summary>
        /// Stores first, then notifies "StationMainPointInfoWrongCount".
        /// </summary>
        public string StationMainPointInfoWrongCount
        {
            get
            {
                return _StationMainPointInfoWrongCount;
            }
            set
            {
                _StationMainPointInfoWrongCount = value;
                NotifyPropertyChanged("StationMainPointInfoWrongCount");
            }
        }
        #endregion

        #region 设计成果数据表
        /// <summary>
        /// The StationMainDesignInfo total is a plain auto-property.
        /// </summary>
        public string StationMainDesignInfoAllCount { get; set; }
        private string _StationMainDesignInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies the literal "StationMainDesignInfoWrongCount".
        /// </summary>
        public string StationMainDesignInfoWrongCount
        {
            get
            {
                return _StationMainDesignInfoWrongCount;
            }
            set
            {
                _StationMainDesignInfoWrongCount = value;
                NotifyPropertyChanged("StationMainDesignInfoWrongCount");
            }
        }
        #endregion
        #endregion

        #region 铁路桥附属设施下穿越
        #region 主穿越点信息表
        /// <summary>
        /// First pair of the StationAttatch set. All four pairs in this region are stored and
        /// notified separately.
        /// </summary>
        public string StationAttatchInfoAllCount { get; set; }
        private string _StationAttatchInfoWrongCount { get; set; }
        /// <summary>
        /// Stores into _StationAttatchInfoWrongCount, then notifies "StationAttatchInfoWrongCount".
        /// </summary>
        public string StationAttatchInfoWrongCount
        {
            get
            {
                return _StationAttatchInfoWrongCount;
            }
            set
            {
                _StationAttatchInfoWrongCount = value;
                NotifyPropertyChanged("StationAttatchInfoWrongCount");
            }
        }
        #endregion

        #region 铁路桥下附属设施信息表
        /// <summary>
        /// The prefixed building total, distinct from the unprefixed BuildingInfoAllCount.
        /// </summary>
        public string UnderStationAttatch_BuildingInfoAllCount { get; set; }
        private string _UnderStationAttatch_BuildingInfoWrongCount { get; set; }
        /// <summary>
        /// The literal keeps the UnderStationAttatch_ prefix and underscore exactly, matching the
        /// property name.
        /// </summary>
        public string UnderStationAttatch_BuildingInfoWrongCount
        {
            get
            {
                return _UnderStationAttatch_BuildingInfoWrongCount;
            }
            set
            {
                _UnderStationAttatch_BuildingInfoWrongCount = value;
                NotifyPropertyChanged("UnderStationAttatch_BuildingInfoWrongCount");
            }
        }
        #endregion

        #region 坐标点数据表
        /// <summary>
        /// The StationAttatchPointInfo total is stored only.
        /// </summary>
        public string StationAttatchPointInfoAllCount { get; set; }
        private string _StationAttatchPointInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "StationAttatchPointInfoWrongCount" after storing.
        /// </summary>
        public string StationAttatchPointInfoWrongCount
        {
            get
            {
                return _StationAttatchPointInfoWrongCount;
            }
            set
            {
                _StationAttatchPointInfoWrongCount = value;
                NotifyPropertyChanged("StationAttatchPointInfoWrongCount");
            }
        }
        #endregion

        #region 设计成果数据表
        /// <summary>
        /// The StationAttatchDesignInfo total is a plain stored string.
        /// </summary>
        public string StationAttatchDesignInfoAllCount { get; set; }
        private string _StationAttatchDesignInfoWrongCount { get; set; }
        /// <summary>
        /// The same store-then-notify sequence, with the literal
        /// "StationAttatchDesignInfoWrongCount".
        /// </summary>
        public string StationAttatchDesignInfoWrongCount
        {
            get
            {
                return _StationAttatchDesignInfoWrongCount;
            }
            set
            {
                _StationAttatchDesignInfoWrongCount = value;
                NotifyPropertyChanged("StationAttatchDesignInfoWrongCount");
            }
        }
        #endregion
        #endregion

        #region 扼流圈检查

        #region 铁路中心线信息表
        /// <summary>
        /// The listRailCar_ pairs are independent of RailCarHouse, which uses no list prefix.
        /// </summary>
        public string listRailCar_MainInfoAllCount { get; set; }
        private string _listRailCar_MainInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "listRailCar_MainInfoWrongCount", starting with a lowercase l like the
        /// property.
        /// </summary>
        public string listRailCar_MainInfoWrongCount
        {
            get
            {
                return _listRailCar_MainInfoWrongCount;
            }
            set
            {
                _listRailCar_MainInfoWrongCount = value;
                NotifyPropertyChanged("listRailCar_MainInfoWrongCount");
            }
        }
        #endregion

        #region 扼流圈测绘限制范围控制点信息表
        /// <summary>
        /// The RedPointInfo total is stored without notification.
        /// </summary>
        public string listRailCar_RedPointInfoAllCount { get; set; }
        private string _listRailCar_RedPointInfoWrongCount { get; set; }
        /// <summary>
        /// Stores, then notifies "listRailCar_RedPointInfoWrongCount".
        /// </summary>
        public string listRailCar_RedPointInfoWrongCount
        {
            get
            {
                return _listRailCar_RedPointInfoWrongCount;
            }
            set
            {
                _listRailCar_RedPointInfoWrongCount = value;
                NotifyPropertyChanged("listRailCar_RedPointInfoWrongCount");
            }
        }
        #endregion

        #region 设计情况信息表
        /// <summary>
        /// The listRailCar_DesignInfo total is a plain auto-property.
        /// </summary>
        public string listRailCar_DesignInfoAllCount { get; set; }
        private string _listRailCar_DesignInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies the literal "listRailCar_DesignInfoWrongCount".
        /// </summary>
        public string listRailCar_DesignInfoWrongCount
        {
            get
            {
                return _listRailCar_DesignInfoWrongCount;
            }
            set
            {
                _listRailCar_DesignInfoWrongCount = value;
                NotifyPropertyChanged("listRailCar_DesignInfoWrongCount");
            }
        }
        #endregion

        #region 扼流圈检查
        /// <summary>
        /// The RailCarHouse total sits in a nested region with the same title as its parent region
        /// and is stored only.
        /// </summary>
        public string RailCarHouseAllCount { get; set; }
        private string _RailCarHouseWrongCount { get; set; }
        /// <summary>
        /// Stores into _RailCarHouseWrongCount, then notifies "RailCarHouseWrongCount".
        /// </summary>
        public string RailCarHouseWrongCount
        {
            get
            {
                return _RailCarHouseWrongCount;
            }
            set
            {
                _RailCarHouseWrongCount = value;
                NotifyPropertyChanged("RailCarHouseWrongCount");
            }
        }
        #endregion

        #endregion

        #region 临时管线穿越检查
        #region 主信息表
        /// <summary>
        /// The UnderRange_ pairs each hold their own values. None of them is derived from another.
        /// </summary>
        public string UnderRange_MainInfoAllCount { get; set; }
        private string _UnderRange_MainInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "UnderRange_MainInfoWrongCount" after storing.
        /// </summary>
        public string UnderRange_MainInfoWrongCount
        {
            get
            {
                return _UnderRange_MainInfoWrongCount;
            }
            set
            {
                _UnderRange_MainInfoWrongCount = value;
                NotifyPropertyChanged("UnderRange_MainInfoWrongCount");
            }
        }
        #endregion

        #region 临时管道限制范围控制点信息表
        /// <summary>
        /// The OutsidePointInfo total for UnderRange_, separate from the Gaojia_ and RoadBase_
        /// variants.
        /// </summary>
        public string UnderRange_OutsidePointInfoAllCount { get; set; }
        private string _UnderRange_OutsidePointInfoWrongCount { get; set; }
        /// <summary>
        /// Follows the store-then-notify order, with the literal
        /// "UnderRange_OutsidePointInfoWrongCount".
        /// </summary>
        public string UnderRange_OutsidePointInfoWrongCount
        {
            get
            {
                return _UnderRange_OutsidePointInfoWrongCount;
            }
            set
            {
                _UnderRange_OutsidePointInfoWrongCount = value;
                NotifyPropertyChanged("UnderRange_OutsidePointInfoWrongCount");
            }
        }
        #endregion

        #region 临时管道测绘控制点信息表
        /// <summary>
        /// The ControlPointInfo total for UnderRange_, stored only.
        /// </summary>
        public string UnderRange_ControlPointInfoAllCount { get; set; }
        private string _UnderRange_ControlPointInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "UnderRange_ControlPointInfoWrongCount".
        /// </summary>
        public string UnderRange_ControlPointInfoWrongCount
        {
            get
            {
                return _UnderRange_ControlPointInfoWrongCount;
            }
            set
            {
                _UnderRange_ControlPointInfoWrongCount = value;
                NotifyPropertyChanged("UnderRange_ControlPointInfoWrongCount");
            }
        }
        #endregion
        #endregion

        #region 煤气管穿越检查
        #region 煤气管信息表
        /// <summary>
        /// The listRangeAttatch_ pairs are separate from the Gaojia_ pairs below, even though the
        /// first nested region titles read the same.
        /// </summary>
        public string listRangeAttatch_MainInfoAllCount { get; set; }
        private string _listRangeAttatch_MainInfoWrongCount { get; set; }
        /// <summary>
        /// Stores, then notifies "listRangeAttatch_MainInfoWrongCount".
        /// </summary>
        public string listRangeAttatch_MainInfoWrongCount
        {
            get
            {
                return _listRangeAttatch_MainInfoWrongCount;
            }
            set
            {
                _listRangeAttatch_MainInfoWrongCount = value;
                NotifyPropertyChanged("listRangeAttatch_MainInfoWrongCount");
            }
        }
        #endregion

        #region 房屋信息表
        /// <summary>
        /// A building total with its own value, unrelated to listFactory_BuildingInfoAllCount.
        /// </summary>
        public string listRangeAttatch_BuildingInfoAllCount { get; set; }
        private string _listRangeAttatch_BuildingInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies the literal "listRangeAttatch_BuildingInfoWrongCount".
        /// </summary>
        public string listRangeAttatch_BuildingInfoWrongCount
        {
            get
            {
                return _listRangeAttatch_BuildingInfoWrongCount;
            }
            set
            {
                _listRangeAttatch_BuildingInfoWrongCount = value;
                NotifyPropertyChanged("listRangeAttatch_BuildingInfoWrongCount");
            }
        }
        #endregion 

        #region 坐标点信息表
        /// <summary>
        /// The listRangeAttatch_PointInfo total is stored only.
        /// </summary>
        public string listRangeAttatch_PointInfoAllCount { get; set; }
        private string _listRangeAttatch_PointInfoWrongCount { get; set; }
        /// <summary>
        /// The same store-then-notify sequence as the other error counts.
        /// </summary>
        public string listRangeAttatch_PointInfoWrongCount
        {
            get
            {
                return _listRangeAttatch_PointInfoWrongCount;
            }
            set
            {
                _listRangeAttatch_PointInfoWrongCount = value;
                NotifyPropertyChanged("listRangeAttatch_PointInfoWrongCount");
            }
        }
        #endregion

        #region 设计信息表
        /// <summary>
        /// The listRangeAttatch_DesignInfo total is a plain stored string.
        /// </summary>
        public string listRangeAttatch_DesignInfoAllCount { get; set; }
        private string _listRangeAttatch_DesignInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "listRangeAttatch_DesignInfoWrongCount" after storing.
        /// </summary>
        public string listRangeAttatch_DesignInfoWrongCount
        {
            get
            {
                return _listRangeAttatch_DesignInfoWrongCount;
            }
            set
            {
                _listRangeAttatch_DesignInfoWrongCount = value;
                NotifyPropertyChanged("listRangeAttatch_DesignInfoWrongCount");
            }
        }
        #endregion
        #endregion

        #region 高架线管线穿越检查
        #region 煤气管信息表
        /// <summary>
        /// The Gaojia name is used as it stands. These three pairs are stored and notified
        /// independently.
        /// </summary>
        public string Gaojia_MainInfoAllCount { get; set; }
        private string _Gaojia_MainInfoWrongCount { get; set; }
        /// <summary>
        /// Stores into _Gaojia_MainInfoWrongCount, then notifies "Gaojia_MainInfoWrongCount".
        /// </summary>
        public string Gaojia_MainInfoWrongCount
        {
            get
            {
                return _Gaojia_MainInfoWrongCount;
            }
            set
            {
                _Gaojia_MainInfoWrongCount = value;
                NotifyPropertyChanged("Gaojia_MainInfoWrongCount");
            }
        }
        #endregion

        #region 高架线限制范围控制点信息表
        /// <summary>
        /// The Gaojia_ outside-point total is stored only.
        /// </summary>
        public string Gaojia_OutsidePointInfoAllCount { get; set; }
        private string _Gaojia_OutsidePointInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies the literal "Gaojia_OutsidePointInfoWrongCount".
        /// </summary>
        public string Gaojia_OutsidePointInfoWrongCount
        {
            get
            {
                return _Gaojia_OutsidePointInfoWrongCount;
            }
            set
            {
                _Gaojia_OutsidePointInfoWrongCount = value;
                NotifyPropertyChanged("Gaojia_OutsidePointInfoWrongCount");
            }
        }
        #endregion

        #region 高架线测绘控制点信息表
        /// <summary>
        /// The Gaojia_ control-point total is a plain auto-property.
        /// </summary>
        public string Gaojia_ControlPointInfoAllCount { get; set; }
        private string _Gaojia_ControlPointInfoWrongCount { get; set; }
        /// <summary>
        /// The store-then-notify order applies, with the literal
        /// "Gaojia_ControlPointInfoWrongCount".
        /// </summary>
        public string Gaojia_ControlPointInfoWrongCount
        {
            get
            {
                return _Gaojia_ControlPointInfoWrongCount;
            }
            set
            {
                _Gaojia_ControlPointInfoWrongCount = value;
                NotifyPropertyChanged("Gaojia_ControlPointInfoWrongCount");
            }
        }
        #endregion

        #endregion

        #region 路边跨越检查
        #region 穿越点水文信息表
        /// <summary>
        /// The RoadBase_ pairs differ from RoadBaseAllCount and RoadBaseWrongCount above because of
        /// the underscore suffix.
        /// </summary>
        public string RoadBase_MainInfoAllCount { get; set; }
        private string _RoadBase_MainInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "RoadBase_MainInfoWrongCount" after storing.
        /// </summary>
        public string RoadBase_MainInfoWrongCount
        {
            get
            {
                return _RoadBase_MainInfoWrongCount;
            }
            set
            {
                _RoadBase_MainInfoWrongCount = value;
                NotifyPropertyChanged("RoadBase_MainInfoWrongCount");
            }
        }
        #endregion

        #region 穿越点施工限制范围控制点信息表
        /// <summary>
        /// The RoadBase_ outside-point total is stored without notification.
        /// </summary>
        public string RoadBase_OutsidePointInfoAllCount { get; set; }
        private string _RoadBase_OutsidePointInfoWrongCount { get; set; }
        /// <summary>
        /// Stores first, then notifies "RoadBase_OutsidePointInfoWrongCount".
        /// </summary>
        public string RoadBase_OutsidePointInfoWrongCount
        {
            get
            {
                return _RoadBase_OutsidePointInfoWrongCount;
            }
            set
            {
                _RoadBase_OutsidePointInfoWrongCount = value;
                NotifyPropertyChanged("RoadBase_OutsidePointInfoWrongCount");
            }
        }
        #endregion
        #endregion

        #region 路边纵向跨越检查
        #region 穿越点水文信息表
        /// <summary>
        /// RoadBaseV_ is a separate prefix from RoadBase_, so these values are not shared with the
        /// pair above.
        /// </summary>
        public string RoadBaseV_MainInfoAllCount { get; set; }
        private string _RoadBaseV_MainInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies the literal "RoadBaseV_MainInfoWrongCount".
        /// </summary>
        public string RoadBaseV_MainInfoWrongCount
        {
            get
            {
                return _RoadBaseV_MainInfoWrongCount;
            }
            set
            {
                _RoadBaseV_MainInfoWrongCount = value;
                NotifyPropertyChanged("RoadBaseV_MainInfoWrongCount");
            }
        }
        #endregion

        #region 穿越点处理措施表1
        /// <summary>
        /// The DealInfo total for RoadBaseV_ is stored only.
        /// </summary>
        public string RoadBaseV_DealInfoAllCount { get; set; }
        private string _RoadBaseV_DealInfoWrongCount { get; set; }
        /// <summary>
        /// Stores into _RoadBaseV_DealInfoWrongCount, then notifies "RoadBaseV_DealInfoWrongCount".
        /// </summary>
        public string RoadBaseV_DealInfoWrongCount
        {
            get
            {
                return _RoadBaseV_DealInfoWrongCount;
            }
            set
            {
                _RoadBaseV_DealInfoWrongCount = value;
                NotifyPropertyChanged("RoadBaseV_DealInfoWrongCount");
            }
        }
        #endregion
        #endregion

        #region 地面站限界检查

        #region 主穿越点信息表
        /// <summary>
        /// The GroundStation_ pairs close the class. Like every other pair, each total is silent
        /// and each error count notifies.
        /// </summary>
        public string GroundStation_MainInfoAllCount { get; set; }
        private string _GroundStation_MainInfoWrongCount { get; set; }
        /// <summary>
        /// Notifies "GroundStation_MainInfoWrongCount" after storing.
        /// </summary>
        public string GroundStation_MainInfoWrongCount
        {
            get
            {
                return _GroundStation_MainInfoWrongCount;
            }
            set
            {
                _GroundStation_MainInfoWrongCount = value;
                NotifyPropertyChanged("GroundStation_MainInfoWrongCount");
            }
        }
        #endregion

        #region 坐标点数据表
        /// <summary>
        /// The GroundStation_ point total is a plain stored string.
        /// </summary>
        public string GroundStation_PointInfoAllCount { get; set; }
        private string _GroundStation_PointInfoWrongCount { get; set; }
        /// <summary>
        /// The same store-then-notify sequence, with the literal
        /// "GroundStation_PointInfoWrongCount".
        /// </summary>
        public string GroundStation_PointInfoWrongCount
        {
            get
            {
                return _GroundStation_PointInfoWrongCount;
            }
            set
            {
                _GroundStation_PointInfoWrongCount = value;
                NotifyPropertyChanged("GroundStation_PointInfoWrongCount");
            }
        }
        #endregion

        #region 设计成果数据表
        /// <summary>
        /// The GroundStation_ design total is stored only and reads null until assigned.
        /// </summary>
        public string GroundStation_DesignInfoAllCount { get; set; }
        private string _GroundStation_DesignInfoWrongCount { get; set; }
        /// <summary>
        /// Stores into _GroundStation_DesignInfoWrongCount, then notifies
        /// "GroundStation_DesignInfoWrongCount". This happens on every assignment, including a
        /// repeat of the same value.
        /// </summary>
        public string GroundStation_DesignInfoWrongCount
        {
            get
            {
                return _GroundStation_DesignInfoWrongCount;
            }
            set
            {
                _GroundStation_DesignInfoWrongCount = value;
                NotifyPropertyChanged("GroundStation_DesignInfoWrongCount");
            }
        }
        #endregion

        #endregion
        #endregion
    }
}
