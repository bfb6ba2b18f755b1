/*
 * Carries one document of a customer statement: amounts, pay modes, balance before and after, and
 * the product, basket and fee lines, with two strings for display.
 */
using System;
using System.Collections.Generic;
using ValriRa.basket.model;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.sale.model;

namespace ValriRa.vip.model
{
    /// <summary>
    /// 客户对账单中的一张单据（销售、收款、押筐、支出…）
    /// </summary>
    public class VipDz
    {
        public string Id { get; set; }

        public DateTime? CreatedTime { get; set; }

        public string DocumentType { get; set; }

        public string OrderCode { get; set; }

        public decimal? TotalRealMoney { get; set; }

        /// <summary>
        /// 本单欠款及已还的欠款
        /// </summary>
        public decimal? QkMoney { get; set; }

        public decimal? QkPaidMoney { get; set; }

        public decimal? MlMoney { get; set; }

        public decimal? PayMoney { get; set; }

        public string PayModes { get; set; }

        /// <summary>
        /// 本单前后的账户余额
        /// </summary>
        public decimal? BalanceBefore { get; set; }

        public decimal? BalanceAfter { get; set; }

        public decimal? MinusMoney { get; set; }

        public int? BasketInCount { get; set; }

        public List<SaleProduct> ProductList { get; set; }

        public List<BasketItem> BasketItemList { get; set; }

        public List<VipSzItem> VipSzItemList { get; set; }

        public string PayMoneyAsString
        {
            // A null PayMoney is formatted as zero with two decimals.
            get { return MathCalculateUtil.RoundAsStringWithDecimalExactly(PayMoney.GetValueOrDefault(), 2); }
        }

        /// <summary>
        /// 付款方式名称，未知的code原样显示
        /// </summary>
        public string PayModesAsString
        {
            get
            {
                return PayModeEnum.NameOf(PayModes);
            }
        }
    }
}
