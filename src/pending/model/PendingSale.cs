/*
 * Held sale as read from the server: the header, its product lines and totals, all nullable.
 * ShowPeelOrBasketOrExtra treats null counts as zero.
 */
using System.Collections.Generic;
using ValriRa.common.model;

namespace ValriRa.pending.model
{
    /// <summary>
    /// 挂单（GD及作废GDFJ），只从服务器取，不存本地
    /// </summary>
    public class PendingSale : OrderBaseModel
    {
        public string Id { get; set; }

        public string SaleCode { get; set; }

        public string VipId { get; set; }

        public string VipName { get; set; }

        public string VipMobilePhone { get; set; }

        public string EmployeeName { get; set; }

        /// <summary>
        /// 状态 0已作废
        /// </summary>
        public byte? State { get; set; }

        public List<PendingSaleProduct> ProductList { get; set; }

        public decimal? ProductCount { get; set; }

        public decimal? ProductWeight { get; set; }

        public decimal? SaleMoney { get; set; }

        public int? ExtraCount { get; set; }

        public decimal? ExtraMoney { get; set; }

        public int? PeelCount { get; set; }

        public decimal? PeelWeight { get; set; }

        public int? BasketCount { get; set; }

        public decimal? BasketMoney { get; set; }

        /// <summary>
        /// 有皮重、筐或附加费时为true
        /// </summary>
        public bool ShowPeelOrBasketOrExtra
        {
            get
            {
                // Only the counts decide; PeelWeight, BasketMoney and ExtraMoney are not read. For
                // example, PeelCount null, BasketCount 0 and ExtraCount 2 gives true, and all null
                // gives false.
                return PeelCount.GetValueOrDefault() != 0 || BasketCount.GetValueOrDefault() != 0
                    || ExtraCount.GetValueOrDefault() != 0;
            }
        }
    }
}
