using ValriRa.common.model;

namespace ValriRa.hs.model
{
    /// <summary>
    /// 快速添加费用窗口的合计：费用笔数与金额
    /// </summary>
    public class HsSzQuickSummaryModel : NotifyPropertyChangedModel
    {
        private int _count;
        private decimal _totalMoney;

        /// <summary>
        /// Count and TotalMoney are not derived from each other; the caller sets both.
        /// </summary>
        public int Count
        {
            get { return _count; }
            set
            {
                _count = value;
                OnPropertyChanged("Count");
            }
        }

        public decimal TotalMoney
        {
            get { return _totalMoney; }
            set
            {
                _totalMoney = value;
                OnPropertyChanged("TotalMoney");
            }
        }
    }
}
