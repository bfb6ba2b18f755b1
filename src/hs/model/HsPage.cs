/*
 * Holds the summary figures shown alongside a paged listing: money totals, profit, selection
 * tallies, and supply and sale counts and weights. Every setter stores its value and then calls
 * the inherited OnPropertyChanged with the property's name, so bound views refresh. The count and
 * weight setters also notify the matching text property, which is computed on each read from those
 * two numbers and holds no state of its own.
 */
using log4net;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.tenant.model;

namespace ValriRa.hs.model
{
    public class HsPage : ByPage
    {
        #region 总的应收金额（包含零售和批发的）
        /// <summary>
        /// This backing field and the next three sit apart from their public properties further
        /// down, which read and write them directly.
        /// </summary>
        decimal _saleMoney;
        #endregion

        #region 代销金额
        decimal _dxMoney;
        #endregion

        #region 赊账金额
        decimal _szMoney;
        #endregion

        #region 合计金额
        decimal _hsMoney;
        #endregion

        /// <summary>
        /// Plain holders that callers set directly; nothing in this class derives them from other
        /// fields.
        /// </summary>
        int _selectedCount;
        public int SelectedCount
        {
            get { return _selectedCount; }
            set
            {
                _selectedCount = value;
                OnPropertyChanged("SelectedCount");
            }
        }

        decimal _selectedQkMoney;
        public decimal SelectedQkMoney
        {
            get { return _selectedQkMoney; }
            set
            {
                _selectedQkMoney = value;
                OnPropertyChanged("SelectedQkMoney");
            }
        }

        decimal _yjMoney;
        public decimal YjMoney
        {
            get { return _yjMoney; }
            set
            {
                _yjMoney = value;
                OnPropertyChanged("YjMoney");
            }
        }

        #region 总进货的件数或重量
        decimal _supplyCount;
        public decimal SupplyCount
        {
            get { return _supplyCount; }
            set
            {
                _supplyCount = value;
                // The text property below reads this value but has no setter of its own, so
                // without this second notification a bound label would keep showing the old text.
                OnPropertyChanged("SupplyCount");
                OnPropertyChanged("TotalSupplyCountOrWeightAsString");
            }
        }

        decimal _supplyWeight;
        public decimal SupplyWeight
        {
            get { return _supplyWeight; }
            set
            {
                _supplyWeight = value;
                // Raised for the same reason as in SupplyCount: the combined supply text depends
                // on both count and weight.
                OnPropertyChanged("SupplyWeight");
                OnPropertyChanged("TotalSupplyCountOrWeightAsString");
            }
        }
        #endregion

        #region 总销售的件数或重量
        decimal _saleCount;
        public decimal SaleCount
        {
            get { return _saleCount; }
            set
            {
                _saleCount = value;
                OnPropertyChanged("SaleCount");
                OnPropertyChanged("TotalSaleCountOrWeightAsString");
            }
        }

        decimal _saleWeight;
        public decimal SaleWeight
        {
            get { return _saleWeight; }
            set
            {
                _saleWeight = value;
                // Keeps the combined sale text in step when only the weight changes.
                OnPropertyChanged("SaleWeight");
                OnPropertyChanged("TotalSaleCountOrWeightAsString");
            }
        }
        #endregion

        public decimal SaleMoney
        {
            get { return _saleMoney; }
            set
            {
                _saleMoney = value;
                OnPropertyChanged("SaleMoney");
            }
        }

        decimal _profit;
        public decimal Profit
        {
            get { return _profit; }
            set
            {
                _profit = value;
                OnPropertyChanged("Profit");
            }
        }

        public decimal DxMoney
        {
            get { return _dxMoney; }
            set
            {
                _dxMoney = value;
                OnPropertyChanged("DxMoney");
            }
        }

        public decimal SzMoney
        {
            get { return _szMoney; }
            set
            {
                _szMoney = value;
                OnPropertyChanged("SzMoney");
            }
        }

        public decimal HsMoney
        {
            get { return _hsMoney; }
            set
            {
                _hsMoney = value;
                OnPropertyChanged("HsMoney");
            }
        }

        /// <summary>
        /// Builds the text from whichever parts are non-zero, each formatted with the pattern
        /// 0.####. For example, SaleCount 3 and SaleWeight 0 gives "3件"; count 0 and weight 2.5
        /// gives "2.5" followed by the tenant's weight unit; both non-zero gives "3件/2.5" plus the
        /// unit; both zero gives an empty string.
        /// </summary>
        public string TotalSaleCountOrWeightAsString
        {
            get
            {
                string result = string.Empty;
                if (this.SaleCount != 0)
                {
                    result += MathCalculateUtil.ToString(this.SaleCount, "0.####") + "件";
                }
                if (this.SaleWeight != 0)
                {
                    // The slash is added only when a count part is already present, so a
                    // weight-only result never starts with a separator.
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        result += "/";
                    }
                    // The unit is fetched from TenantConfig on every read rather than cached here,
                    // so the text always uses the unit current at that moment.
                    result += MathCalculateUtil.ToString(this.SaleWeight, "0.####") + TenantConfig.GetProductWeightUnit();
                }
                return result;
            }
        }
        /// <summary>
        /// Same composition as the sale text, applied to the supply count and weight.
        /// </summary>
        public string TotalSupplyCountOrWeightAsString
        {
            get
            {
                string result = string.Empty;
                if (this.SupplyCount != 0)
                {
                    result += MathCalculateUtil.ToString(this.SupplyCount, "0.####") + "件";
                }
                if (this.SupplyWeight != 0)
                {
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        result += "/";
                    }
                    result += MathCalculateUtil.ToString(this.SupplyWeight, "0.####") + TenantConfig.GetProductWeightUnit();
                }
                return result;
            }
        }
    }
}
