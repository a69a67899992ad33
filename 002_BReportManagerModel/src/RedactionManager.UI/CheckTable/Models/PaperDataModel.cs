/*
 * Pairs a BaseInfo header with an observable list of CheckInfo issues. Only replacing the list
 * raises PropertyChanged.
 */
using System.Collections.ObjectModel;

namespace RedactionManager.UI.CheckTable.Models
{
    public class PaperDataModel: ModelBase
    {
        /// <summary>
        /// baseinfo is a plain auto-property that starts null and does not notify when set.
        /// </summary>
        public BaseInfo baseinfo { get; set; }
        private ObservableCollection<CheckInfo> _CheckInfoList = new ObservableCollection<CheckInfo>();

        public ObservableCollection<CheckInfo> CheckInfoList
        {
            get { return _CheckInfoList; }
            set { _CheckInfoList = value; NotifyPropertyChanged("CheckInfoList"); }
        }
    }
}
