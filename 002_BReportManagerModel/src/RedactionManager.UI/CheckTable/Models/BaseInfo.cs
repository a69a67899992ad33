/*
 * Holds the project header for a check table and a set of per-category counters. BaseInfo derives
 * from ModelBase, and each of its five setters stores the value and then raises PropertyChanged
 * with the property's name. A bound view therefore refreshes on every assignment, even when the
 * value has not changed. CheckCount is a plain holder that raises no notifications and keeps every
 * count as a string.
 */
namespace RedactionManager.UI.CheckTable.Models
{
    public class BaseInfo: ModelBase
    {
        /// <summary>
        /// All five fields start as empty strings, so a binding reads "" rather than null before
        /// anything is assigned.
        /// </summary>
        private string _DeclareName = "";
        private string _DesignName = "";
        private string _ProjectName = "";
        private string _ProjectLocation = "";
        private string _DeclareDate = "";
        public string DeclareName
        {
            get { return _DeclareName; }
            set { _DeclareName = value; NotifyPropertyChanged("DeclareName"); }
        }
        public string DesignName { get => _DesignName; set { _DesignName = value; NotifyPropertyChanged("DesignName"); } }
        public string ProjectName { get => _ProjectName; set { _ProjectName = value; NotifyPropertyChanged("ProjectName"); } }
        public string ProjectLocation { get => _ProjectLocation; set { _ProjectLocation = value; NotifyPropertyChanged("ProjectLocation"); } }
        public string DeclareDate { get => _DeclareDate; set { _DeclareDate = value; NotifyPropertyChanged("DeclareDate"); } }
    }

    /// <summary>
    /// Each category appears as an AllCount and wrongCount pair with a shared prefix, nine pairs in
    /// all. The values are strings, so any sum or ratio needs parsing first. CheckCount does not
    /// derive from ModelBase, so setting a count after binding does not refresh a view.
    /// </summary>
    public class CheckCount
    {
        public string ydzbAllCount { get; set; }
        public string ydzbwrongCount { get; set; }

        public string jztrAllCount { get; set; }
        public string jztrwrongCount { get; set; }

        public string jzjjAllCount { get; set; }
        public string jzjjwrongCount { get; set; }
        public string crkAllCount { get; set; }
        public string crkwrongCount { get; set; }

        public string ydzhibiaoAllCount { get; set; }
        public string ydzhibiaowrongCount { get; set; }
        public string jjjsAllCount { get; set; }
        public string jjjswrongCount { get; set; }

        public string ldzbAllCount { get; set; }
        public string ldzbwrongCount { get; set; }

        public string tcbwAllCount { get; set; }
        public string tcbwwrongCount { get; set; }


        public string jfptAllCount { get; set; }
        public string jfptwrongCount { get; set; }


    }


}
