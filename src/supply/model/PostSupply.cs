/*
 * Carries a supply record with nullable amounts, attached PostPay entries and its
 * PostSupplyProduct lines.
 */
using System;
using System.Collections.Generic;
using ValriRa.pay.model;

namespace ValriRa.supply.model
{
    public class PostSupply
    {
        public string Id { get; set; }
        public string SupplyBatchId { get; set; }
        public string SupplierId { get; set; }
        public string DocumentType { get; set; }
        public string CarNo { get; set; }
        /// <summary>
        /// Not nullable, so an unset value is sent as 0.
        /// </summary>
        public int CarMode { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Declared as a public field rather than a property, so code that reads only properties
        /// will not see it.
        /// </summary>
        public DateTime? CreatedTime;
        public byte? Bd { get; set; }
        public decimal? SupplyMoney { get; set; }
        public decimal? RealMoney { get; set; }
        public decimal? MlMoney { get; set; }
        public long? St { get; set; }
        public long? Et { get; set; }

        public List<PostPay> PayList { get; set; }

        public List<PostSupplyProduct> ProductList { get; set; }
    }
}
