/*
 * Carries supplier payment fields, with nested PostSupplierPay entries in UserPayList and
 * PostSupplierQk references in SupplierQkList. Amounts are nullable so that an unset value stays
 * distinct from zero.
 */
using System.Collections.Generic;

namespace ValriRa.supply.model
{
    public class PostSupplierPay
    {
        public string Id { get; set; }
        public string SupplierId { get; set; }
        public string DocumentType { get; set; }
        public string PayModes { get; set; }
        public decimal? PayMoney { get; set; }
        public decimal? MlMoney { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Same type nested, so one instance can carry several payment entries.
        /// </summary>
        public List<PostSupplierPay> UserPayList { get; set; }
        public List<PostSupplierQk> SupplierQkList { get; set; }
        public long? St { get; set; }
        public long? Et { get; set; }
    }
}
