/*
 * Holds a sale document as it is sent to and returned by the server: header, customer and staff,
 * goods lines, basket lines, customer expenses, pay lines and their totals. SaleCashier.Settle
 * fills the money and count totals from the lines, so those fields only agree with the lines after
 * that call. HasOthers and ZFFS are read-only views used for display and printing.
 */
using System;
using System.Collections.Generic;
using ValriRa.basket.model;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;
using ValriRa.vip.model;

namespace ValriRa.sale.model
{
    /// <summary>
    /// 销售单（XS/XT及其作废FJ）
    /// </summary>
    public class Sale : OrderBaseModel
    {
        public string Id { get; set; }

        public string SaleCode { get; set; }

        /// <summary>
        /// 由挂单结算而来时的挂单Id
        /// </summary>
        public string PendingSaleId { get; set; }

        public string VipId { get; set; }

        public string VipCode { get; set; }

        public string VipName { get; set; }

        public string VipMobilePhone { get; set; }

        public string SupplierName { get; set; }

        public string SupplierCode { get; set; }

        public string EmployeeName { get; set; }

        public string EmployeeCode { get; set; }

        /// <summary>
        /// 付款方式 多个用逗号隔开，有PayList时以PayList为准
        /// </summary>
        public string PayModes { get; set; }

        public List<SaleProduct> ProductList { get; set; }

        /// <summary>
        /// 收筐（正数）与退筐（负数）
        /// </summary>
        public List<BasketItem> BasketItemList { get; set; }

        /// <summary>
        /// 随单的客户费用
        /// </summary>
        public List<VipSzItem> VipSzItemList { get; set; }

        public List<pay.model.Pay> PayList { get; set; }

        /// <summary>
        /// 商品金额
        /// </summary>
        public decimal? SaleMoney { get; set; }

        /// <summary>
        /// Goods money less the rounding-off (MlMoney), as Settle sets it; on a return both values
        /// are negative.
        /// </summary>
        public decimal? RealMoney { get; set; }

        public decimal? ReceivedMoney { get; set; }

        /// <summary>
        /// 抹零金额
        /// </summary>
        public decimal? MlMoney { get; set; }

        public int? BasketCount { get; set; }

        public decimal? BasketMoney { get; set; }

        public int? BasketInCount { get; set; }

        /// <summary>
        /// Settle stores returned baskets here as negative money, so adding this to the total
        /// lowers what is due; e.g. 2 baskets at 5 give -10.
        /// </summary>
        public decimal? BasketInMoney { get; set; }

        public int? ExtraCount { get; set; }

        public decimal? ExtraMoney { get; set; }

        public int? PeelCount { get; set; }

        public decimal? PeelWeight { get; set; }

        public decimal? VipSzMoney { get; set; }

        public decimal? ProductCount { get; set; }

        public decimal? ProductWeight { get; set; }

        /// <summary>
        /// 总额（商品金额加筐、附加费与费用）
        /// </summary>
        public decimal? TotalSaleMoney { get; set; }

        /// <summary>
        /// TotalSaleMoney less MlMoney: the amount the cashier collects, negative when the sale is
        /// a return.
        /// </summary>
        public decimal? TotalRealMoney { get; set; }

        /// <summary>
        /// 除商品金额外还有筐、附加费或费用时为true，打印时金额显示为总额
        /// </summary>
        public bool HasOthers
        {
            get
            {
                // Missing values count as 0, so a sale with goods money only prints that money
                // rather than the total.
                return BasketMoney.GetValueOrDefault() != 0 || BasketInMoney.GetValueOrDefault() != 0
                    || ExtraMoney.GetValueOrDefault() != 0 || VipSzMoney.GetValueOrDefault() != 0;
            }
        }

        /// <summary>
        /// 支付方式 用于显示与打印，规则同Basket.ZFFS
        /// </summary>
        public string ZFFS
        {
            get { return PayModeEnum.Describe(PayList, PayModes); }
        }
    }
}
