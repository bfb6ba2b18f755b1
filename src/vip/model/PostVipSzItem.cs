/*
 * Carries one item's type id and optional decimal amount, each public property passing straight
 * through to a private auto-property.
 */
using System;

namespace ValriRa.vip.model
{
    public class PostVipSzItem
    {
        private string szTypeId { get; set; }
        public string SzTypeId
        {
            get { return szTypeId; }
            set { szTypeId = value; }
        }

        private Nullable<decimal> szMoney { get; set; }
        public Nullable<decimal> SzMoney
        {
            get { return szMoney; }
            set { szMoney = value; }
        }
    }
}
