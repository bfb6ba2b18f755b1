/*
 * Holds the state of the sales cart screen for data binding: the cart lines, the selected
 * customer's labels, and the count, weight and money totals shown to the user. Reset walks
 * ObservedCartProducts to renumber the lines and rebuild every total and label. It calls ResetVip
 * first so the customer label reflects whether the cart is empty, and callers run Reset after
 * changing the collection. Setting Vip runs ResetVip on its own. ClearVisibility and
 * PendingOrderCount together decide PendingOrderVisibility, so the pending-order button shows only
 * while the clear button is hidden.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.tenant.model;
using ValriRa.vip.model;

namespace ValriRa.sale.model
{
    /// <summary>
    /// Setters raise change notifications by property name through the base class. Most skip the
    /// notification when the value is unchanged, but Spzl and VipIconVisibility always raise it.
    /// </summary>
    public class SaleCartModel : NotifyPropertyChangedModel
    {
        /// <summary>
        /// 当前商品数量、重量，即【选中商品的数量以及重量】
        /// </summary>
        public const string HJ = "数量:";

        /// <summary>
        /// 默认选择客户，导致此值的原因如下：
        /// 1.没有选中客户
        /// 2.选中的客户被删除时
        /// </summary>
        public const string XZHY = "选择客户";

        /// <summary>
        /// 欠款
        /// </summary>
        public const string YSQK = "欠款:";

        /// <summary>
        /// 【所有】商品的【合计】金额
        /// </summary>
        public const string SPZL = "合计:";

        private decimal _totalMoney;
        private long _pendingOrderCount;
        //销售界面清空按钮的显隐性
        private Visibility _clearVisibility = Visibility.Collapsed;
        //销售界面挂单功能的显隐性
        private Visibility _pendingOrderVisibility = Visibility.Collapsed;
        //销售界面左上角“选择客户”的自定义人头图标的显隐性
        private Visibility _vipIconVisibility = Visibility.Visible;
        //销售购物车中当前商品的数量以及重量信息，如：”数量:1件/84斤“
        private string _productCountAndWeight ="数量:0";
        /// <summary>
        /// Starts equal to XZHY, so the default Visible icon matches the VipName setter's rule.
        /// </summary>
        private string _vipName = "选择客户";
        private string _vipAccountBalanceAsString = "";
        private string _spzl = "合计:0";
        private Vip _vip;

        /// <summary>
        /// 监视一个购物车中的CartProduct列表,对于此列表的Add,Remove,Clear
        /// 等操作会自动进行关联到界面UI,且可实现商品的分页显示(必须使用Paginator
        /// 类来包裹此列表),如对此列表直接赋值时,则对此列表的UI相关操作无效,直接调
        /// Object层通过add方法一个一个添加,然后在调用原UI控件上的DataContext.Load()
        /// 方法，如刷新UI商品购物车显示方法：complexCartProductListControl.DataContext.Load()
        /// </summary>
        public readonly ObservableCollection<CartProduct> ObservedCartProducts = new ObservableCollection<CartProduct>();
        /// <summary>
        /// Keyed by product id. Reset and ResetVip read only ObservedCartProducts, so nothing in
        /// this class keeps this dictionary in step with the collection.
        /// </summary>
        public readonly Dictionary<string, CartProduct> ObservedCartProductByProductId = new Dictionary<string, CartProduct>();

        /// <summary>
        /// 重置当前销售中关联的客户
        /// </summary>
        public void ResetVip ()
        {
            // Without a customer, a non-empty cart is labelled as a temporary customer, and an
            // empty cart falls back to the XZHY prompt with its icon.
            if (Vip == null)
            {
                VipAccountBalanceAsString = "";
                if (ObservedCartProducts.Count > 0)
                {
                    VipName = "临时客户";
                    // The icon is set explicitly because the VipName setter returns early when the
                    // name is unchanged and would then leave the icon as it was.
                    VipIconVisibility = Visibility.Collapsed;
                }
                else
                {
                    VipName = XZHY;
                    VipIconVisibility = Visibility.Visible;
                }
            }
            else
            {
                VipName = _vip.VipName;
                VipIconVisibility = Visibility.Collapsed;
                // The balance label is YSQK joined by string concatenation with the customer's
                // Ysqk value.
                VipAccountBalanceAsString = YSQK + _vip.Ysqk;
            }

        }

        public void Reset ()
        {
            // Runs first because ResetVip's choice of the temporary-customer label depends on
            // whether the cart has lines.
            ResetVip();
            //此函数会作为基本事件，不要放：HttpIndicator.start();
            if (ObservedCartProducts.Count > 0)
            {
                ClearVisibility = Visibility.Visible;
                decimal totalMoney = 0;
                decimal totalCount = 0;
                decimal totalWeight = 0;
                decimal totalBasketMoney = 0;
                decimal totalExtraMoney = 0;
                // Line numbers are 1-based and reassigned on every Reset, so removed lines leave
                // no gaps.
                int index = 1;
                foreach (CartProduct cp in ObservedCartProducts)
                {
                    //默认编号每次加1
                    cp.Index = index;
                    //需要先编号后加1,否则会跳过第1个
                    index++;
                    totalCount = totalCount + cp.Count;
                    totalWeight = totalWeight + cp.Weight;
                    totalMoney = totalMoney + cp.TotalMoney;
                    // Basket money counts only for lines with EnableBasket set, while extra money
                    // counts for every line.
                    if (cp.EnableBasket)
                    {
                        totalBasketMoney = totalBasketMoney + cp.BasketMoney;
                    }
                    totalExtraMoney = totalExtraMoney + cp.ExtraMoney;
                }
                string mergeProductCountAndWeightStr = "";
                // Suppose two lines have counts 2 and 1 and weights 0 and 84. The totals are 3 and
                // 84, so the label becomes HJ plus "3件/84" and the weight unit. With a count of 0
                // and a weight of 5, it is just "5" plus the unit.
                if (totalCount != 0)
                {
                    mergeProductCountAndWeightStr += MathCalculateUtil.ToString(totalCount, "0.####");
                }
                // The string is non-empty here exactly when the count was nonzero, so the piece
                // suffix only ever follows a count.
                if (!string.IsNullOrWhiteSpace(mergeProductCountAndWeightStr))
                {
                    mergeProductCountAndWeightStr += "件";
                }
                //只有重量不为0时才显示重量，有数量时用“/”分隔
                if (totalWeight != 0)
                {
                    if (string.IsNullOrWhiteSpace(mergeProductCountAndWeightStr))
                    {
                        mergeProductCountAndWeightStr = mergeProductCountAndWeightStr + MathCalculateUtil.ToString(totalWeight, "0.####") + TenantConfig.GetProductWeightUnit();
                    }
                    else
                    {
                        mergeProductCountAndWeightStr = mergeProductCountAndWeightStr + "/" + MathCalculateUtil.ToString(totalWeight, "0.####") + TenantConfig.GetProductWeightUnit();
                    }
                }
                // If both count and weight sum to zero, only the HJ prefix is shown.
                ProductCountAndWeight = HJ + mergeProductCountAndWeightStr;

                // These breakdown totals, and ProductCount and ProductWeight, are only assigned
                // when the cart has lines. The empty branch below leaves them at their previous
                // values.
                TotalProductMoney = totalMoney;
                TotalExtraMoney = totalExtraMoney;
                TotalBasketMoney = totalBasketMoney;
                // The grand total adds product, basket and extra money and rounds to two decimals.
                // For example, 12.3 + 2 + 0.5 gives 14.8.
                TotalMoney = MathCalculateUtil.Round(totalMoney + totalBasketMoney + totalExtraMoney, 2);

                ProductCount = totalCount;
                ProductWeight = totalWeight;
            }
            else
            {
                ClearVisibility = Visibility.Collapsed;
                // The empty-cart label shows both a zero count and a zero weight, followed by the
                // tenant's weight unit.
                ProductCountAndWeight = "数量:0件/0"+TenantConfig.GetProductWeightUnit();
                TotalMoney = 0;
            }
            // Spzl counts cart lines, not pieces, so three lines of any quantity give the SPZL
            // prefix plus 3.
            Spzl = SPZL + ObservedCartProducts.Count;
        }

        /// <summary>
        /// Assigning a customer, or null to clear it, immediately refreshes the name, icon and
        /// balance labels. No change notification is raised for Vip itself.
        /// </summary>
        public Vip Vip
        {
            get
            {
                return _vip;
            }
            set
            {
                _vip = value;
                ResetVip();
            }
        }

        public long PendingOrderCount
        {
            get
            {
                return _pendingOrderCount;
            }
            set
            {
                _pendingOrderCount = value;
                // The pending-order button appears only when there are pending orders and the
                // clear button is hidden. The ClearVisibility setter recomputes the same rule.
                if (value > 0 && ClearVisibility == Visibility.Collapsed)
                {
                    PendingOrderVisibility = Visibility.Visible;
                }
                else
                {
                    PendingOrderVisibility = Visibility.Collapsed;
                }
                OnPropertyChanged("PendingOrderCount");
            }
        }

        public Visibility VipIconVisibility
        {
            get
            {
                return _vipIconVisibility;
            }
            set
            {
                _vipIconVisibility = value;
                OnPropertyChanged("VipIconVisibility");
            }
        }

        public Visibility ClearVisibility
        {
            get
            {
                return _clearVisibility;
            }
            set
            {
                // Returns before recomputing PendingOrderVisibility, which is why the
                // PendingOrderCount setter applies the rule itself.
                if (_clearVisibility == value) return;
                _clearVisibility = value;

                if (PendingOrderCount > 0 && value == Visibility.Collapsed)
                {
                    PendingOrderVisibility = Visibility.Visible;
                }
                else
                {
                    PendingOrderVisibility = Visibility.Collapsed;
                }

                OnPropertyChanged("ClearVisibility");
            }
        }

        public Visibility PendingOrderVisibility
        {
            get
            {
                return _pendingOrderVisibility;
            }
            set
            {
                if (_pendingOrderVisibility == value) return;
                _pendingOrderVisibility = value;
                OnPropertyChanged("PendingOrderVisibility");
            }
        }

        public string ProductCountAndWeight
        {
            get
            {
                return _productCountAndWeight;
            }
            set
            {
                if (_productCountAndWeight == value) return;
                _productCountAndWeight = value;
                OnPropertyChanged("ProductCountAndWeight");
            }
        }

        public string Spzl
        {
            get
            {
                return _spzl;
            }
            set
            {
                _spzl = value;
                OnPropertyChanged("Spzl");
            }
        }

        public string VipName
        {
            get
            {
                return _vipName;
            }
            set
            {
                if (_vipName == value) return;
                _vipName = value;
                // The icon shows only while the name equals the XZHY prompt.
                if (VipName == XZHY)
                {
                    VipIconVisibility = Visibility.Visible;
                }
                else
                {
                    VipIconVisibility = Visibility.Collapsed;
                }
                OnPropertyChanged("VipName");
            }
        }

        public string VipAccountBalanceAsString
        {
            get
            {
                return _vipAccountBalanceAsString;
            }
            set
            {
                if (_vipAccountBalanceAsString == value) return;
                _vipAccountBalanceAsString = value;
                OnPropertyChanged("VipAccountBalanceAsString");
            }
        }

        /// <summary>
        /// 【所有】商品的【合计】金额
        /// </summary>
        public decimal TotalMoney
        {
            get
            {
                return _totalMoney;
            }
            set
            {
                if (_totalMoney == value) return;
                _totalMoney = value;
                OnPropertyChanged("TotalMoney");
            }
        }

        /// <summary>
        /// 【所有】商品的【商品】金额
        /// </summary>
        public decimal TotalProductMoney { get; private set; }

        /// <summary>
        /// 【所有】商品的【加收】金额
        /// </summary>
        public decimal TotalExtraMoney { get; private set; }

        /// <summary>
        /// 【所有】商品的【框】金额
        /// </summary>
        public decimal TotalBasketMoney { get; private set; }

        /// <summary>
        /// 被选商品的数量
        /// </summary>
        public decimal ProductCount { get; private set; }

        /// <summary>
        /// 被选商品的重量
        /// </summary>
        public decimal ProductWeight { get; private set; }
    }
}
