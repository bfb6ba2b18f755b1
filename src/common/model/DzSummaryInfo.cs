namespace ValriRa.common.model
{
    /// <summary>
    /// 对账单（客户/货主/供商）打印时的汇总信息，由对账窗口填好后交给打印
    /// </summary>
    public class DzSummaryInfo
    {
        /// <summary>
        /// 单据数
        /// </summary>
        public long Count { get; set; }

        /// <summary>
        /// Counts and weights come as ready text, so the print shows them exactly as the
        /// reconciliation window formatted them.
        /// </summary>
        public string ProductCountAsString { get; set; }

        public string ProductWeightAsString { get; set; }

        /// <summary>
        /// 附加费名称
        /// </summary>
        public string ExtraName { get; set; }

        /// <summary>
        /// 收押金、退押金信息
        /// </summary>
        public string SyInfo { get; set; }

        public string TyInfo { get; set; }

        /// <summary>
        /// The amounts are decimal, so sums of cent values stay exact while printing adds them up.
        /// </summary>
        public decimal ProductMoney { get; set; }

        public decimal ExtraMoney { get; set; }

        public decimal ZcMoney { get; set; }

        public decimal QkMoney { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal SaleMoney { get; set; }

        public decimal SzMoney { get; set; }

        public decimal HsMoney { get; set; }

        public decimal DxMoney { get; set; }

        /// <summary>
        /// 累计金额（打印时逐行累加）
        /// </summary>
        public decimal LjMoney { get; set; }
    }
}
