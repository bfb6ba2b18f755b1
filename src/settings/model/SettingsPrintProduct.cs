/*
 * Describes one product line to print, with its display values kept as preformatted strings.
 * Count, weight, price, real money and the count-with-weight text raise change notifications
 * through the inherited OnPropertyChanged. SaleMode, the code, names, spec and the border flag are
 * plain auto-properties that raise nothing, so changing them after binding does not refresh a
 * view. IsWeightSale and ProductUnit are computed on each read.
 */
using ValriRa.common.model;
using ValriRa.tenant.model;

namespace ValriRa.settings.model
{
    public class SettingsPrintProduct : NotifyPropertyChangedModel
    {
        private string _productCount;

        private string _productWeight;

        private string _productPrice;

        private string _realMoney;

        private string _productCountWithWeight;
        
        public int? SaleMode { get; set; }

        public string ProductCode { get; set; }

        public bool ShowHalfBorder { get; set; }

        /// <summary>
        /// True only when SaleMode is exactly 1. A null SaleMode is not equal to 1, so it gives
        /// false.
        /// </summary>
        public bool IsWeightSale => SaleMode == 1;

        public string ProductCount
        {
            get => _productCount;
            set
            {
                _productCount = value;
                OnPropertyChanged();
            }
        }

        public string ProductWeight
        {
            get => _productWeight;
            set
            {
                _productWeight = value;
                OnPropertyChanged();
            }
        }

        public string ProductPrice
        {
            get => _productPrice;
            set
            {
                _productPrice = value;
                OnPropertyChanged();
            }
        }

        public string RealMoney
        {
            get => _realMoney;
            set
            {
                _realMoney = value;
                OnPropertyChanged();
            }
        }

        public string ProductCountWithWeight
        {
            get => _productCountWithWeight;
            set
            {
                _productCountWithWeight = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Reads the unit from TenantConfig on every get instead of storing it. It reflects the
        /// tenant setting at read time and raises no notification when that setting changes.
        /// </summary>
        public string ProductUnit => TenantConfig.GetProductWeightUnit();
        
        public string ProductName { get; set; }

        public string ProductPackageName { get; set; }

        public string ProductSpec { get; set; }
    }
}
