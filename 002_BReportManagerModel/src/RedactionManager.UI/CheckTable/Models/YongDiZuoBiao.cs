/*
 * Holds a coordinate check row: XH is an int sequence number and the GH and FA X/Y values are
 * strings. Only StateChange, CheckSuggest and DesignAdvice raise PropertyChanged.
 */
namespace RedactionManager.UI.CheckTable.Models
{
    public class YongDiZuoBiao : ModelBase
    {
        public int XH { get; set; }
        public string GH_X { get; set; }
        public string GH_Y { get; set; }
        public string FA_X { get; set; }
        public string FA_Y { get; set; }
        public string State { get; set; }
        private string _StateChange = "0";


        public string StateChange
        {
            get { return _StateChange; }
            set { _StateChange = value; NotifyPropertyChanged("StateChange"); }
        }
        public PointObjectEx PdfPoint { get; set; }

        /// <summary>
        /// Both suggestion fields start as empty strings here, so reading CheckSuggest gives ""
        /// rather than null until null is assigned.
        /// </summary>
        private string _checksuggest = "";
        private string _designAdvice = "";

        public string CheckSuggest
        {
            get => _checksuggest;
            set
            {
                _checksuggest = value;
                NotifyPropertyChanged("CheckSuggest");
            }
        }
        public string DesignAdvice
        {
            get { return _designAdvice; }
            set { _designAdvice = value; NotifyPropertyChanged("DesignAdvice"); }
        }
    }
}
