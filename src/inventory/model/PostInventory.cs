/*
 * Holds a list of inventory item entries and a free-text description.
 */
using System.Collections.Generic;

namespace ValriRa.inventory.model
{
    public class PostInventory
    {
        public List<PostInventoryItem> ProductList { get; set; }
        public string Description { get; set; }
    }
}
