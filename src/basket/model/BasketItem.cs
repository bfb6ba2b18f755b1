/*
 * A plain data row of a basket document: product, signed count, unit price and money, all
 * nullable, plus a display index.
 */
namespace ValriRa.basket.model
{
    /// <summary>
    /// 押筐单（或销售单）中的一行筐子：个数为正是收筐（押出），为负是退筐
    /// </summary>
    public class BasketItem
    {
        public string ProductId { get; set; }

        public int? BasketCount { get; set; }

        public decimal? BasketPrice { get; set; }

        public decimal? BasketMoney { get; set; }

        /// <summary>
        /// 列表中显示的序号
        /// </summary>
        public int Index2 { get; set; }
    }
}
