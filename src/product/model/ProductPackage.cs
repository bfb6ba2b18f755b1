/*
 * Maps one packaging kind, such as box or bag, to a row of t_product_package by its id and display
 * name.
 */
using ValriRa.common.annotation;
using ValriRa.common.model;

namespace ValriRa.product.model
{
    /// <summary>
    /// 商品包装（箱、件、袋…），本地表t_product_package
    /// </summary>
    [ByTable(Table = "t_product_package")]
    public class ProductPackage : EnableEntityBaseModel
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        [ByTable(Column = "product_package_name")]
        public string ProductPackageName { get; set; }
    }
}
