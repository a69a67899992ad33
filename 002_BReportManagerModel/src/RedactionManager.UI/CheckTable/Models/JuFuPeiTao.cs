/*
 * Holds one row of a facility check table, made of many string values: Content, the Qr_, Min_,
 * Sj_, YP_ and FA_ values, areas, level and location. Most of the checked values are paired with a
 * string State property. As in the other rows, only DesignAdvice, StateChange and CheckSuggest
 * raise PropertyChanged, and every other member is a plain auto-property.
 */
namespace RedactionManager.UI.CheckTable.Models
{
    public class JuFuPeiTao: ModelBase
    {
        /// <summary>
        /// This enum is nested, so outside code names it JuFuPeiTao.UnitType. Its four members are
        /// numbered from 0, so an unassigned UnitType reads Population.
        /// </summary>
        public enum UnitType
        {
            Population,
            Area,
            OnlyOne,
            Family,
        }

        /// <summary>
        /// These private message texts say that the thousand-person building-area or land-area
        /// indicator is not met, that the minimum-scale building-area or land-area indicator is not
        /// met, or that the facility location is not filled in.
        /// </summary>
        const string thBuidAreaContext = "未满足千人指标中建筑面积指标";
        const string thUseAreaContext = "未满足千人指标中用地面积指标";
        const string minBuidAreaContext = "未满足最小规模中建筑面积指标";
        const string minUseAreaContext = "未满足最小规模中用地面积指标";
        const string seBuidAreaContext = "未填写配套设施位置";
        public string Content { get; set; }
        public string Qr_Build { get; set; }
        public string Qr_Using { get; set; }
        public string Min_Build { get; set; }
        public string Min_Using { get; set; }
        public string ServiceCount { get; set; }
        public string DiShangArea { get; set; }
        public string DiXiaArea { get; set; }
        public string Sj_AllCount { get; set; }
        public string Sj_Using { get; set; }
        public string Sj_Location { get; set; }
        public string State { get; set; }
        public string Level { get; set; }
        public string XH { get; set; }
        /// <summary>
        /// Content, Qr_Build, Qr_Using, Min_Build, Min_Using, ServiceCount, Sj_AllCount, Sj_Using
        /// and Sj_Location each have a matching State property. DiShangArea, DiXiaArea, EarthUp,
        /// EarthDown and the YP_ and FA_ values have none.
        /// </summary>
        public string ContentState { get; set; }
        public string Qr_BuildState { get; set; }
        public string Qr_UsingState { get; set; }
        public string Min_BuildState { get; set; }
        public string Min_UsingState { get; set; }
        public string ServiceCountState { get; set; }
        public string Sj_AllCountState { get; set; }
        public string Sj_UsingState { get; set; }
        public string Sj_LocationState { get; set; }
        public string EarthUp { get; set; }
        public string EarthDown { get; set; }
        public string YP_Build_EarthUp { get; set; }
        public string YP_Build_EarthDown { get; set; }
        public string YP_Build_Using { get; set; }
        public string FA_Build_EarthUp { get; set; }
        public string FA_Build_EarthDown { get; set; }
        public string FA_Build_EarthAll { get; set; }
        public string FA_Build_All { get; set; }
        public string FA_Build_Using { get; set; }
        public string Location { get; set; }


        private string _designAdvice = "";

        public string DesignAdvice
        {
            get { return _designAdvice; }
            set { _designAdvice = value; NotifyPropertyChanged("DesignAdvice"); }
        }

        public PointObjectEx PdfPoint { get; set; }

        /// <summary>
        /// StateChange starts as the text "0", DesignAdvice as "" and CheckSuggest as null.
        /// </summary>
        private string _StateChange = "0";
        public string StateChange
        {
            get { return _StateChange; }
            set { _StateChange = value; NotifyPropertyChanged("StateChange"); }
        }

        private string _checksuggest;
        public string CheckSuggest
        {
            get => _checksuggest;
            set
            {
                _checksuggest = value;
                NotifyPropertyChanged("CheckSuggest");
            }
        }
    }
}
