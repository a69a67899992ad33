/*
 * Describes one issue found during a check: a sequence number, a type, text, two suggestion
 * strings, a RectFEx value, an image, a list of related files and a label color. Through
 * ModelBase, the suggestion, image, related-file list and color setters raise PropertyChanged. XH,
 * QuestionType, QuestionContent and rectf are plain auto-properties, so changing them after
 * binding leaves the view showing old values.
 */
using System.Collections.ObjectModel;

namespace RedactionManager.UI.CheckTable.Models
{
    public class CheckInfo : ModelBase
    {
        public int XH { get; set; }
        public string QuestionType { get; set; }
        public string QuestionContent { get; set; }
        /// <summary>
        /// Both suggestion fields start as null, so code that reads them must allow for null until
        /// a value is assigned.
        /// </summary>
        private string _CheckSuggest = null;

        public string CheckSuggest
        {
            get => _CheckSuggest;
            set { _CheckSuggest = value; NotifyPropertyChanged("CheckSuggest"); }
        }

        private string _CheckTableSuggest = null;

        public string CheckTableSuggest
        {
            get { return _CheckTableSuggest; }
            set { _CheckTableSuggest = value; NotifyPropertyChanged("CheckTableSuggest"); }
        }

        /// <summary>
        /// This type is nested, so outside code names it CheckInfo.RelevantInformationModel. It has
        /// no change notification, so editing FileName or FilePath on an item already in the list
        /// does not refresh the view.
        /// </summary>
        public class RelevantInformationModel
        {
            public string FileName { get; set; }
            public string FilePath { get; set; }
        }

        public RectFEx rectf { get; set; }

        private System.Windows.Media.ImageSource _questionLocation;

        public System.Windows.Media.ImageSource QuestionLocation
        {
            get => _questionLocation;
            set { _questionLocation = value; NotifyPropertyChanged("QuestionLocation"); }
        }
        /// <summary>
        /// The list starts empty and non-null. The setter swaps in a whole new collection and
        /// notifies, while adding to or removing from the current collection is reported by the
        /// collection itself.
        /// </summary>
        private ObservableCollection<RelevantInformationModel> _RelevantInformationList = new ObservableCollection<RelevantInformationModel>();
        public ObservableCollection<RelevantInformationModel> RelevantInformationList
        {
            get { return _RelevantInformationList; }
            set { _RelevantInformationList = value; NotifyPropertyChanged("RelevantInformationList"); }
        }
        /// <summary>
        /// The label color is held as a color-name string and starts as "White".
        /// </summary>
        private string lableBackColor = "White";

        public string LableBackColor
        {
            get => lableBackColor;
            set { lableBackColor = value; NotifyPropertyChanged("LableBackColor"); }
        }
    }
}
