/*
 * Carries one product id with an optional count and price.
 */
namespace ValriRa.basket.model
{
    public class PostBasketItem
    {
        public string ProductId;

        public int? BasketCount;

        public decimal? BasketPrice;
    }
}
