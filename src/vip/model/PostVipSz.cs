/*
 * Data object linking a vip id to lists of PostVipSzItem entries and PostPay payments, plus a
 * description.
 */
using System.Collections.Generic;
using ValriRa.pay.model;

namespace ValriRa.vip.model
{
    public class PostVipSz
    {
        public string Id { get; set; }
        public string VipId { get; set; }
        public List<PostVipSzItem> VipSzItemList { get; set; }
        public List<PostPay> PayList { get; set; }
        public string Description { get; set; }
    }
}
