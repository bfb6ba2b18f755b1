/*
 * Numeric codes for how a product is supplied, matching the SupplyMode values stored on products
 * and templates.
 */
namespace ValriRa.product.model
{
    /// <summary>
    /// 商品的供货方式（与Product.SupplyMode的取值一致）
    /// </summary>
    public enum ProductSupplyMode
    {
        WEIGHT = 1,
        PACKAGE = 2
    }
}
