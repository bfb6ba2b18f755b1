/*
 * Carries one product line of a supply, with nullable mode, count, price and weight so that unset
 * values stay distinct from zero.
 */
namespace ValriRa.supply.model
{
    public class PostSupplyProduct
    {
        public string Id { get; set; }
        public string ProductTemplateId { get; set; }
        public int? SupplyMode { get; set; }
        public decimal? SupplyCount { get; set; }
        public decimal? SupplyPrice { get; set; }
        public decimal? SupplyWeight { get; set; }
    }
}
