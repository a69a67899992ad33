/*
 * Holds a check-table row with XH, NR, Ruler, GH, SJ, their units and a State as plain strings
 * that do not notify. StateChange, CheckSuggest and DesignAdvice raise PropertyChanged, so only
 * those refresh a bound view when edited.
 */
namespace RedactionManager.UI.CheckTable.Models
{
    public class LvHuaHuanJing: ModelBase
    {
        public string XH { get; set; }
        public string NR { get; set; }
        public string Ruler { get; set; }
        public string GH { get; set; }
        public string GH_Unit { get; set; }
        public string SJ { get; set; }
        public string SJ_Unit { get; set; }
        public string State { get; set; }
        /// <summary>
        /// StateChange starts as the text "0", CheckSuggest as null and DesignAdvice as an empty
        /// string.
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
        private string _designAdvice = "";

        public string DesignAdvice
        {
            get { return _designAdvice; }
            set { _designAdvice = value; NotifyPropertyChanged("DesignAdvice"); }
        }


        public PointObjectEx PdfPoint { get; set; }
    }
}
