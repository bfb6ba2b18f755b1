/*
 * Holds the supplier count, total account balance and search keyword for a supplier list view;
 * each setter stores the value and raises a change notification so bound controls refresh.
 */
using ValriRa.common.model;

namespace ValriRa.supply.model {
    /// <summary>
    /// 供商列表管理视图模型
    /// </summary>
    public class SupplierListModel : NotifyPropertyChangedModel {

        /// <summary>
        /// Every assignment raises a notification, even when the new value equals the old one.
        /// </summary>
        private long _supplierCount;
        public long SupplierCount {
            get { return _supplierCount; }
            set {
                _supplierCount = value;
                OnPropertyChanged("SupplierCount");
            }
        }

        private decimal _totalAccountBalance;

        public decimal TotalAccountBalance {
            get { return _totalAccountBalance; }
            set {
                _totalAccountBalance = value;
                OnPropertyChanged("TotalAccountBalance");
            }
        }
        private string _keyword;

        public string Keyword {
            get { return _keyword; }
            set {
                _keyword = value;
                OnPropertyChanged("Keyword");
            }
        }
    }
}
