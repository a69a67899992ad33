/*
 * Holds a check-table row whose Type, XH, NR, GH and SJ sizes and units, MapSurfaceData, State,
 * Question and ErrorPrompt are plain strings that raise no notifications. Only DesignAdvice,
 * StateChange and CheckSuggest call NotifyPropertyChanged, so only those three refresh a bound
 * view when changed later.
 */
using System;

namespace RedactionManager.UI.CheckTable.Models
{
    public class JianZhuJianJu: ModelBase
    {
        public string Type { get; set; }
        public string XH { get; set; }
        public string NR { get; set; }
        /// <summary>
        /// Sizes are kept as strings, so comparing GH_Size with SJ_Size numerically needs parsing
        /// first.
        /// </summary>
        public string GH_Size { get; set; }
        public string GH_Unit { get; set; }
        public string SJ_Size { get; set; }
        public string SJ_Unit { get; set; }
        public string MapSurfaceData { get; set; }
        public string State { get; set; }
        public string Question { get; set; }
        private string _designAdvice = "";
        public string DesignAdvice
        {
            get { return _designAdvice; }
            set { _designAdvice = value; NotifyPropertyChanged("DesignAdvice"); }
        }
        public string ErrorPrompt { get; set; }
        /// <summary>
        /// StateChange starts as "0", DesignAdvice as "" and CheckSuggest as null.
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
    }
}
