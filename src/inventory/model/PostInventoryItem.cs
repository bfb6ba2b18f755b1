/*
 * Holds one product's id with its stock before and after counting.
 */
namespace ValriRa.inventory.model
{
    public class PostInventoryItem
    {  

        public string ProductId { get; set; }
        public decimal? InventoryBefore { get; set; }

        public decimal? InventoryAfter { get; set; }


    }
}
