/*
 * Gathers a BaseInfo header, one observable collection for each row model and a CheckCount. No
 * member here raises PropertyChanged, so reassigning a list or the counts after binding does not
 * refresh the view. Changes inside a collection are still reported by that collection.
 */
using System.Collections.ObjectModel;

namespace RedactionManager.UI.CheckTable.Models
{
    public class TableDataModel: ModelBase
    {
        /// <summary>
        /// The counts object is created up front, so CheckCount is non-null by default, while
        /// baseInfo and every list start null until assigned.
        /// </summary>
        private CheckCount _checkCount = new CheckCount();

        public BaseInfo baseInfo { get; set; }
        public ObservableCollection<YongDiZuoBiao> YongDiZuoBiaoList { get; set; }
        public ObservableCollection<JianZhuTuiRang> JianZhuTuiRangList { get; set; }
        public ObservableCollection<JianZhuJianJu> JianZhuJianJuList { get; set; }

        public ObservableCollection<ChuRuKou> ChuRuKouList { get; set; }

        public ObservableCollection<YongDiGuiHua> YongDiGuiHuaList { get; set; }
        public ObservableCollection<JianSheGuiHua> JianSheGuiHuaList { get; set; }
        public ObservableCollection<LvHuaHuanJing> LvHuaHuanJingList { get; set; }
        public ObservableCollection<JiaoTongGuiHua> JiaoTongGuiHuaList { get; set; }

        public ObservableCollection<JuFuPeiTao> JuFuPeiTaoList { get; set; }


        public CheckCount CheckCount
        {
            get { return _checkCount; }
            set { _checkCount = value; }
        }
    }
}
