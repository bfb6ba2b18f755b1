/*
 * Data object for a vip payment with nullable decimal amounts, nullable long St and Et values, and
 * lists of PostVipPay and PostVipQk.
 */
using System.Collections.Generic;

namespace ValriRa.vip.model
{
    public class PostVipPay
    {
        public string Id { get; set; }
        public string VipId { get; set; }
        public string DocumentType { get; set; }
        public string PayModes { get; set; }
        public decimal? PayMoney { get; set; }
        public decimal? MlMoney { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nests the same type, so one object can carry several payment entries.
        /// </summary>
        public List<PostVipPay> UserPayList { get; set; }
        public List<PostVipQk> VipQkList { get; set; }
        public long? St { get; set; }
        public long? Et { get; set; }
    }
}
