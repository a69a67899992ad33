/*
 * Holds a check-table row with XH, NR, Ruler, GH and SJ plus their units and a State as plain
 * strings. DesignAdvice, StateChange and CheckSuggest notify through ModelBase when set.
 */
namespace RedactionManager.UI.CheckTable.Models
{
    public class JiaoTongGuiHua: ModelBase
    {
        public string XH { get; set; }
        public string NR { get; set; }
        public string Ruler { get; set; }
        public string GH { get; set; }
        public string GH_Unit { get; set; }
        public string SJ { get; set; }
        public string SJ_Unit { get; set; }
        public string State { get; set; }
        public string DesignAdvice { get => _DesignAdvice; set { _DesignAdvice = value; NotifyPropertyChanged("DesignAdvice"); } }

        /// <summary>
        /// These backing fields are declared after the properties that use them. Field initializers
        /// still run before any property is read, so DesignAdvice starts as "" and StateChange
        /// starts as "0".
        /// </summary>
        private string _DesignAdvice = "";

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

        public PointObjectEx PdfPoint { get; set; }

        private string _StateChange = "0";
    }
}
