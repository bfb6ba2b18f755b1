/*
 * Data object carrying only a string Id.
 */
namespace ValriRa.vip.model
{
    public class PostVipQk
    {
        public string Id { get; set; }
    }
}
