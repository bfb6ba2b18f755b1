/*
 * Extends a product row of a balance document with its consignment fee and display strings. Each
 * string treats null values as 0 and picks count or weight from the product's supply-mode flags.
 * CountWithWeight joins both quantities with the tenant's weight unit.
 */
using ValriRa.common.utils;
using ValriRa.product.model;
using ValriRa.tenant.model;

namespace ValriRa.supply.model
{
    /// <summary>
    /// 核算/下架单中的一个商品：上架与销售的数量、金额及代销费
    /// </summary>
    public class SupplyBalanceProduct : Product
    {
        /// <summary>
        /// 单位代销费
        /// </summary>
        public decimal? UnitDxFee { get; set; }

        /// <summary>
        /// 代销费
        /// </summary>
        public decimal? DxMoney { get; set; }

        /// <summary>
        /// 上架数量：按件供货取件数，按重量供货取重量
        /// </summary>
        public string SupplyCountOrWeight
        {
            get
            {
                // The package flag is checked first; with neither flag set the cell stays empty.
                if (IsSupplyByPackage.GetValueOrDefault())
                    return MathCalculateUtil.ToString(SupplyCount.GetValueOrDefault(), "0.####");
                if (IsSupplyByWeight.GetValueOrDefault())
                    return MathCalculateUtil.ToString(SupplyWeight.GetValueOrDefault(), "0.####");
                return "";
            }
        }

        /// <summary>
        /// 销差：上架减去销售（同一单位）
        /// </summary>
        public string Gap
        {
            get
            {
                // Example: supplied 10 packages and sold 7 gives "3". Selling more than was
                // supplied gives a negative gap.
                if (IsSupplyByPackage.GetValueOrDefault())
                    return MathCalculateUtil.ToString(SupplyCount.GetValueOrDefault() - SaleCount.GetValueOrDefault(), "0.####");
                if (IsSupplyByWeight.GetValueOrDefault())
                    return MathCalculateUtil.ToString(SupplyWeight.GetValueOrDefault() - SaleWeight.GetValueOrDefault(), "0.####");
                return "";
            }
        }

        public string SupplyCountWithWeightAsString
        {
            get { return CountWithWeight(SupplyCount.GetValueOrDefault(), SupplyWeight.GetValueOrDefault()); }
        }

        public string SaleCountWithWeightAsString
        {
            get { return CountWithWeight(SaleCount.GetValueOrDefault(), SaleWeight.GetValueOrDefault()); }
        }

        /// <summary>
        /// 均价：销售实收除以销售数量（按件供货用件数，按重量供货用重量），无法计算时为"\"
        /// </summary>
        public string AveragePriceAsString
        {
            get
            {
                // Unlike the two strings above, the weight flag is checked first, and a product
                // with neither flag divides by the sale count.
                decimal quantity = IsSupplyByWeight.GetValueOrDefault() ? SaleWeight.GetValueOrDefault() : SaleCount.GetValueOrDefault();
                // A zero quantity is caught before dividing, so no DivideByZeroException occurs;
                // zero sales money also gives the backslash.
                if (quantity == 0 || SaleRealMoney.GetValueOrDefault() == 0)
                    return "\\";
                // Example: 150 over 4 is 37.5, rounded to two places for display.
                return MathCalculateUtil.RoundAsStringWithDecimalExactly(SaleRealMoney.GetValueOrDefault() / quantity, 2);
            }
        }

        /// <summary>
        /// "N件/W"加重量单位，为0的部分不显示（同HsPage）
        /// </summary>
        private static string CountWithWeight(decimal count, decimal weight)
        {
            // Example: 3 and 12.5 give "3件/12.5" followed by the unit, while 0 and 0 give an empty
            // string.
            string result = string.Empty;
            if (count != 0)
            {
                result += MathCalculateUtil.ToString(count, "0.####") + "件";
            }
            if (weight != 0)
            {
                // The slash is added only when a count was written before it.
                if (!string.IsNullOrWhiteSpace(result))
                {
                    result += "/";
                }
                result += MathCalculateUtil.ToString(weight, "0.####") + TenantConfig.GetProductWeightUnit();
            }
            return result;
        }
    }
}
