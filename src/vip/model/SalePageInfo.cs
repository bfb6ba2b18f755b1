/*
 * Holds the figures a sale page binds to: money amounts, stock count and weight as text, how many
 * rows are selected and what they owe, and two flags for a summary panel. Each notifying setter
 * stores the value and then raises the inherited OnPropertyChanged with the property's literal
 * name, with no equality check, so every assignment triggers a refresh. No property is derived
 * from another, so callers must keep related amounts consistent themselves. SelectedSaleCount and
 * SelectedSaleWeight are plain auto-properties that raise no notification, so a bound view will
 * not see their changes on its own.
 */
using ValriRa.common;
using ValriRa.tenant.model;

namespace ValriRa.vip.model
{
    /// <summary>
    /// 销售页面信息
    /// </summary>
    public class SalePageInfo : ByPage
    {
        #region 字段
        /// <summary>
        /// Backing fields for SelectedCount and SelectedQkMoney, whose setters use the
        /// base-qualified call to the same inherited OnPropertyChanged the other setters use.
        /// </summary>
        private int _selectedCount;
        private decimal _selectedQkMoney;
        #endregion

        #region 属性
        /// <summary>
        /// Evaluated on every read, not cached, so it follows the tenant setting at the time of
        /// the call.
        /// </summary>
        public string ExtraName => TenantConfig.GetExtraName();
    
        private decimal _totalMoney;//总金额(含手续费)
        private decimal _productMoney;//商品金额
        private string _productCountAsString;//库存商品件数
        private string _productWeightAsString;//库存商品重量
        /// <summary>
        /// Both summary flags start false, so the summary is hidden and closed until a caller sets
        /// them.
        /// </summary>
        private bool _showSummary = false;

        private bool _isSummaryOpen = false;
        public bool ShowSummary { get => _showSummary;
            set {
                _showSummary = value;
                OnPropertyChanged("ShowSummary");
            } }

        public bool IsSummaryOpen { get => _isSummaryOpen;
            set {
                _isSummaryOpen = value;
                OnPropertyChanged("IsSummaryOpen");
            }
        }

        /// <summary>
        /// Count and weight are kept as text that the caller formats; nothing here parses them or
        /// links them to the Selected figures below.
        /// </summary>
        public string ProductCountAsString { get => _productCountAsString; 
            set {
                _productCountAsString = value;
                OnPropertyChanged("ProductCountAsString");
            } }
        public string ProductWeightAsString { get => _productWeightAsString; 
            set{
                _productWeightAsString = value;
                OnPropertyChanged("ProductWeightAsString");
            } }

        /// <summary>
        /// 商品金额(各项之和)
        /// </summary>
        public decimal ProductMoney
        {
            get => _productMoney;
            set
            {
                // Stored as given; this class never adds up item amounts, so the caller must
                // supply the sum.
                _productMoney = value;
                OnPropertyChanged("ProductMoney");
            }
        }

        /// <summary>
        /// 合计rmb
        /// </summary>
        public decimal TotalMoney
        {
            get => _totalMoney;
            set
            {
                // Not computed from ProductMoney and ExtraMoney; setting either of those leaves
                // TotalMoney unchanged until it is assigned too.
                _totalMoney = value;
                OnPropertyChanged("TotalMoney");
            }
        }

        /// <summary>
        /// 附加费
        /// </summary>
        private decimal _extraMoney;
        public decimal ExtraMoney
        {
            get => _extraMoney;
            set
            {
                _extraMoney = value;
                OnPropertyChanged("ExtraMoney");
            }
        }

        /// <summary>
        /// 找零支出
        /// </summary>
        private decimal _zcMoney;
        public decimal ZcMoney
        {
            get => _zcMoney;
            set
            {
                _zcMoney = value;
                OnPropertyChanged("ZcMoney");
            }
        }

        /// <summary>
        /// 欠款金额
        /// </summary>
        private decimal _qkMoney;
        public decimal QkMoney
        {
            get => _qkMoney;
            set
            {
                // Independent of SelectedQkMoney; changing the selection does not alter this
                // total.
                _qkMoney = value;
                OnPropertyChanged("QkMoney");
            }
        }

        /// <summary>
        /// 实收rmb
        /// </summary>
        private string _syInfo;
        /// <summary>
        /// SyInfo and TyInfo are strings rather than decimals, so they carry text to display and
        /// take part in no arithmetic here.
        /// </summary>
        public string SyInfo
        {
            get => _syInfo;
            set
            {
                _syInfo = value;
                OnPropertyChanged("SyInfo");
            }
        }

        /// <summary>
        /// 后续rmb
        /// </summary>
        private string _tyInfo;
        public string TyInfo
        {
            get => _tyInfo;
            set
            {
                _tyInfo = value;
                OnPropertyChanged("TyInfo");
            }
        }

        /// <summary>
        /// 选中了几条商品
        /// </summary>
        public int SelectedCount
        {
            get => _selectedCount;
            set
            {
                _selectedCount = value;
                base.OnPropertyChanged("SelectedCount");
            }

        }

        /// <summary>
        /// 选中了欠款多少
        /// </summary>
        public decimal SelectedQkMoney
        {
            get => _selectedQkMoney;
            set
            {
                _selectedQkMoney = value;
                base.OnPropertyChanged("SelectedQkMoney");
            }
        }

        /// <summary>
        /// 选中了商品商品的销售件数
        /// </summary>
        public decimal SelectedSaleCount { get; set; }

        /// <summary>
        /// 选中了商品商品的销售重量
        /// </summary>
        public decimal SelectedSaleWeight { get; set; }
        #endregion

        /// <summary>
        /// Stored as set; nothing in this class recomputes it from the other amounts.
        /// </summary>
        private decimal _payMoney;
        /// <summary>
        /// 支出rmb（再计算比较稳妥）
        /// </summary>
        public decimal PayMoney
        {
            get => _payMoney;
            set
            {
                _payMoney = value;
                OnPropertyChanged("PayMoney");
            }
        }

        /// <summary>
        /// Kept separate from PayMoney; assigning one never updates the other.
        /// </summary>
        private decimal _payDiscountMoney;
        /// <summary>
        /// 折扣需支付金额
        /// </summary>
        public decimal PayDiscountMoney
        {
            get => _payDiscountMoney;
            set
            {
                _payDiscountMoney = value;
                OnPropertyChanged("PayDiscountMoney");
            }
        }
    }
}
