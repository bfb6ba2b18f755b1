/*
 * Holds one purchase line: the product, how it is supplied, its count, weight, price and money,
 * and how many sale orders already used it. SupplyPriceAsString shows the price with null as 0, at
 * two decimals.
 */
using ValriRa.common.utils;

namespace ValriRa.supply.model
{
    /// <summary>
    /// 进货单中的一个商品
    /// </summary>
    public class SupplyItem
    {
        public string ProductTemplateId { get; set; }

        public string ProductCode { get; set; }

        public string ProductName { get; set; }

        public string ProductPackageName { get; set; }

        public string ProductSpec { get; set; }

        /// <summary>
        /// 供货方式 1按重量 2按件
        /// </summary>
        public int? SupplyMode { get; set; }

        /// <summary>
        /// MakePostSupply sends only one of count or weight, chosen by SupplyMode.
        /// </summary>
        public decimal? SupplyCount { get; set; }

        public decimal? SupplyWeight { get; set; }

        public decimal? SupplyPrice { get; set; }

        public decimal? SupplyMoney { get; set; }

        /// <summary>
        /// 已销售的单据数（修改进货单后保留原值）
        /// </summary>
        public decimal? SaleOrderCount { get; set; }

        public string SupplyPriceAsString
        {
            get { return MathCalculateUtil.RoundAsStringWithDecimalExactly(SupplyPrice.GetValueOrDefault(), 2); }
        }
    }
}
