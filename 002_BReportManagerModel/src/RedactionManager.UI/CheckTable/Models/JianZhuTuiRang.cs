/*
 * Holds a check-table row built like the other ModelBase rows, except that XH is an int and
 * SJ_Size is a double. Only StateChange, CheckSuggest and DesignAdvice raise PropertyChanged.
 */
using System;

namespace RedactionManager.UI.CheckTable.Models
{
    public class JianZhuTuiRang: ModelBase
    {
        public string Type { get; set; }
        public int XH { get; set; }
        public string NR { get; set; }
        /// <summary>
        /// GH_Size is a string while SJ_Size is a double, so comparing them needs GH_Size parsed.
        /// An SJ_Size that is never set reads 0.
        /// </summary>
        public string GH_Size { get; set; }
        public string GH_Unit { get; set; }
        public double SJ_Size { get; set; }
        public string SJ_Unit { get; set; }
        public string State { get; set; }

        /// <summary>
        /// StateChange starts as the text "0", CheckSuggest as null and DesignAdvice as "".
        /// </summary>
        private string _StateChange = "0";
        public string StateChange
        {
            get { return _StateChange; }
            set { _StateChange = value; NotifyPropertyChanged("StateChange"); }
        }


        public PointObjectEx PdfPoint { get; set; }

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
        private string _DesignAdvice = "";

        public string DesignAdvice
        {
            get { return _DesignAdvice; }
            set { _DesignAdvice = value; NotifyPropertyChanged("DesignAdvice"); }
        }
    }
}
