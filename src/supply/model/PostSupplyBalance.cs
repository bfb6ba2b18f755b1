/*
 * Carries a supply balance record together with per-product fee settings, PostSupplyBalanceSz
 * entries and PostPay entries. SupplyBalanceList lets one instance hold further records of the
 * same shape.
 */
using System;
using System.Collections.Generic;
using ValriRa.pay.model;

namespace ValriRa.supply.model
{
    public class PostSupplyBalance
    {
        public string Id { get; set; }
        public string SupplierId { get; set; }
        public string SupplyBatchId { get; set; }

        public int? HsType { get; set; }
        public string DocumentType { get; set; }
        public decimal? DxMoney { get; set; }
        public decimal? HsMoney { get; set; }
        public string Description { get; set; }
        public byte? Bd { get; set; }
        public DateTime? CreatedTime { get; set; }

        public List<PostSupplyBalanceProduct> ProductList { get; set; }
        public List<PostSupplyBalanceSz> SzList { get; set; }
        public List<PostPay> PayList { get; set; }

        public List<PostSupplyBalance> SupplyBalanceList { get; set; }

        public long? St { get; set; }
        public long? Et { get; set; }
    }

    /// <summary>
    /// Per-product settings with both a unit fee and a unit ratio, each nullable so that either can
    /// be left unset.
    /// </summary>
    public class PostSupplyBalanceProduct
    {
        public string ProductId { get; set; }
        public decimal? UnitDxFee { get; set; }
        public decimal? UnitDxFeeRatio { get; set; }
    }

    /// <summary>
    /// Ties a type Id to pay modes and a nullable amount.
    /// </summary>
    public class PostSupplyBalanceSz
    {
        public string SzTypeId { get; set; }
        public string PayModes { get; set; }
        public decimal? PayMoney { get; set; }
    }
}
