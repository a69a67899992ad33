/*
 * Holds one row of a check table. Only StateChange, DesignAdvice and CheckSuggest raise
 * PropertyChanged through ModelBase. The other string fields and PdfPoint are plain
 * auto-properties, so a bound view does not see later changes to them.
 */
using System;

namespace RedactionManager.UI.CheckTable.Models
{
    public class ChuRuKou: ModelBase
    {
        public string XH { get; set; }
        public string CRKWZ { get; set; }
        public string ArgetPointCategory{get;set;}
        public string DistanceReviewBasis{get;set;}
        public string DesignScheme{get;set;}
        public string Type { get; set; }
        public string GH { get; set; }
        public string SJ { get; set; }
        public string Face { get; set; }
        public string State { get; set; }

        public PointObjectEx PdfPoint { get; set; }
        public string ComparisonType { get; set; } = "";//比较类型
        /// <summary>
        /// StateChange is text, not a number, and starts as "0", so any code testing it must
        /// compare strings.
        /// </summary>
        private string _StateChange = "0";

        public string StateChange
        {
            get { return _StateChange; }
            set { _StateChange = value; NotifyPropertyChanged("StateChange"); }
        }

        private string _designAdvice = "";

        public string DesignAdvice
        {
            get { return _designAdvice; }
            set { _designAdvice = value; NotifyPropertyChanged("DesignAdvice"); }
        }


        /// <summary>
        /// CheckSuggest starts as null while DesignAdvice starts as "", so code that reads both
        /// must handle the two different defaults.
        /// </summary>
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
