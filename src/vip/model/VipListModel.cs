/*
 * Holds the customer list window's search keyword and its totals as bindable properties. Each
 * setter stores the value and then raises OnPropertyChanged with the property's own name, so bound
 * controls refresh. The balance total Czye is kept as text, while Ysqk is a decimal.
 */
using ValriRa.common.model;

namespace ValriRa.vip.model
{
    /// <summary>
    /// 客户列表窗口的视图模型：搜索词与合计
    /// </summary>
    public class VipListModel : NotifyPropertyChangedModel
    {
        private string _keyword;
        private long _vipCount;
        private string _czye;
        private decimal _ysqk;

        public string Keyword
        {
            get { return _keyword; }
            set
            {
                _keyword = value;
                // The string passed here must match the property name exactly, or bound controls
                // miss the change, so a rename has to update both.
                OnPropertyChanged("Keyword");
            }
        }

        public long VipCount
        {
            get { return _vipCount; }
            set
            {
                _vipCount = value;
                OnPropertyChanged("VipCount");
            }
        }

        /// <summary>
        /// 充值余额合计
        /// </summary>
        public string Czye
        {
            get { return _czye; }
            set
            {
                _czye = value;
                OnPropertyChanged("Czye");
            }
        }

        /// <summary>
        /// 应收欠款合计
        /// </summary>
        public decimal Ysqk
        {
            get { return _ysqk; }
            set
            {
                _ysqk = value;
                OnPropertyChanged("Ysqk");
            }
        }
    }
}
