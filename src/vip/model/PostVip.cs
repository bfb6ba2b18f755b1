/*
 * Plain data object for a vip: id, name, phones, tag, address and description, all as strings.
 */
namespace ValriRa.vip.model
{
    public class PostVip
    {
        public string Id { get; set; }
        public string VipName { get; set; }
        public string MobilePhone { get; set; }
        public string Telephone { get; set; }
        public string Tag { get; set; }
        public string Address { get; set; }
        public string Description { get; set; }
    }
}
