/*
 * A product template row of t_product_template, mapped column by column through ByTable
 * attributes. It has a package name that is only read through a join, an image URL that is not
 * mapped, and a text filter for picking templates.
 */
using ValriRa.common.annotation;
using ValriRa.common.model;

namespace ValriRa.product.model
{
    /// <summary>
    /// 商品模板（进货时可选的商品），本地表t_product_template
    /// </summary>
    [ByTable(Table = "t_product_template")]
    public class ProductTemplate : EnableEntityBaseModel
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        [ByTable(Column = "px")]
        public int? Px { get; set; }

        [ByTable(Column = "product_type_id")]
        public string ProductTypeId { get; set; }

        [ByTable(Column = "product_code")]
        public string ProductCode { get; set; }

        [ByTable(Column = "product_name")]
        public string ProductName { get; set; }

        [ByTable(Column = "product_package_id")]
        public string ProductPackageId { get; set; }

        /// <summary>
        /// 包装名称，查询时联表得出
        /// </summary>
        [ByTable(Column = "product_package_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductPackageName { get; set; }

        /// <summary>
        /// PackageWeight is kept as text, as are ShelfLife and the address fields, so no number
        /// parsing happens in this model.
        /// </summary>
        [ByTable(Column = "package_weight")]
        public string PackageWeight { get; set; }

        [ByTable(Column = "first_address")]
        public string FirstAddress { get; set; }

        [ByTable(Column = "second_address")]
        public string SecondAddress { get; set; }

        [ByTable(Column = "produce_address")]
        public string ProduceAddress { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        [ByTable(Column = "product_spec")]
        public string ProductSpec { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        [ByTable(Column = "product_model")]
        public string ProductModel { get; set; }

        [ByTable(Column = "shelf_life")]
        public string ShelfLife { get; set; }

        [ByTable(Column = "pinyin")]
        public string Pinyin { get; set; }

        [ByTable(Column = "image_name")]
        public string ImageName { get; set; }

        /// <summary>
        /// 供货方式 1按重量 2按件（ProductSupplyMode）
        /// </summary>
        [ByTable(Column = "supply_mode")]
        public int? SupplyMode { get; set; }

        /// <summary>
        /// 图片下载地址（不入库）
        /// </summary>
        public string ImageUrl { get; set; }

        /// <summary>
        /// Matches when the key is empty or whitespace, or when the product name or pinyin contains
        /// it, ignoring case; a null name or pinyin simply does not match. For example, the key
        /// "Ab" matches the pinyin "xiabai" because both sides are lowered before Contains.
        /// </summary>
        public bool Like(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return true;
            // A hit in either field is enough; ToLower uses the current culture.
            if ((ProductName != null && ProductName.ToLower().Contains(key.ToLower())) || (Pinyin != null && Pinyin.ToLower().Contains(key.ToLower())))
                return true;

            return false;
        }
    }
}
