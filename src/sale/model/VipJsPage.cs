/*
 * Adds three totals to the ByPage paging model: amount, paid amount and gross-margin amount. Each
 * setter stores the value and raises OnPropertyChanged with its property's name, so bound views
 * refresh.
 */
using ValriRa.common;

namespace ValriRa.sale.model
{
    public class VipJsPage : ByPage
    {
        //金额
        private decimal _totalMoney;
        public decimal TotalMoney
        {
            get { return _totalMoney; }
            // Notification fires on every set, even when the value is unchanged.
            set
            {
                _totalMoney = value;
                OnPropertyChanged(nameof(TotalMoney));
            }
        }
        
        //实付金额
        private decimal _totalPaidMoney;
        public decimal TotalPaidMoney
        {
            get { return _totalPaidMoney; }
            set
            {
                _totalPaidMoney = value;
                OnPropertyChanged(nameof(TotalPaidMoney));
            }
        }
        
        //毛利金额
        private decimal _totalMlMoney;
        public decimal TotalMlMoney
        {
            get { return _totalMlMoney; }
            set
            {
                _totalMlMoney = value;
                OnPropertyChanged(nameof(TotalMlMoney));
            }
        }
    }
}
