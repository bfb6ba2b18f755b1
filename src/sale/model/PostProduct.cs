/*
 * Holds one product's bulk-edit request: its Id, an enable flag, and, for a price change, the sale
 * mode and that mode's price.
 */
namespace ValriRa.sale.model
{
    /// <summary>
    /// 批量修改商品（如重新显示隐藏的商品、设置售价）时提交的内容
    /// </summary>
    public class PostProduct
    {
        public string Id { get; set; }

        public int? EnableFlag { get; set; }

        /// <summary>
        /// 设置售价时：销售方式（1称重 2按件）与该方式的售价
        /// </summary>
        public int? SaleMode { get; set; }

        public decimal? WeightPrice { get; set; }

        public decimal? PackagePrice { get; set; }
    }
}
