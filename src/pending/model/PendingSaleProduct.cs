/*
 * Holds one product line of a pending sale, annotated with ByTable so that the class names the
 * table t_pending_sale_product and each annotated property names a column, with Id as the primary
 * key. The product and supplier name, spec and code columns are flagged IgnoreAdd and
 * IgnoreUpdate, while BasketFlag, ExtraFlag and SupplierRole carry no column attribute at all. The
 * read-only properties at the end derive display text from the stored values: weight and count
 * strings, a supplier, batch and car label, and a breakdown of extra, peel and basket charges.
 * IsHs and IsDel classify the supply batch by SupplyBatchState.
 */
using ValriRa.common.annotation;

namespace ValriRa.pending.model
{
    [ByTable(Table = "t_pending_sale_product")]
    public class PendingSaleProduct
    {
        private string id;
        private int? px;
        private string saleId;
        private string productId;
        private string productTemplateId;
        private string supplierId;
        private string supplyBatchId;
        private string supplyBatchCode;
        private int? supplyBatchState;
        private string supplyCarNo;
        private decimal? productCount;
        private int? saleMode;
        private int? supplyMode;
        private decimal? productWeight;
        private decimal? productPrice;
        private decimal? saleMoney;
        private int? extraCount;
        private decimal? extraPrice;
        private decimal? extraMoney;
        private int? peelFlag;
        private int? basketFlag;
        private int? extraFlag;
        private int? peelCount;
        private decimal? unitPeelWeight;
        private decimal? peelWeight;
        private int? basketCount;
        private decimal? basketPrice;
        private decimal? basketMoney;
        private byte? state;
        private string productName;
        private string productPackageName;
        private string productSpec;
        private string productCode;
        private string supplierName;


        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get => id; set => id = value; }

        [ByTable(Column = "px")]
        public int? Px { get => px; set => px = value; }

        [ByTable(Column = "sale_id")]
        public string SaleId { get => saleId; set => saleId = value; }

        [ByTable(Column = "product_id")]
        public string ProductId { get => productId; set => productId = value; }

        [ByTable(Column = "product_template_id")]
        public string ProductTemplateId { get => productTemplateId; set => productTemplateId = value; }

        [ByTable(Column = "supplier_id")]
        public string SupplierId { get => supplierId; set => supplierId = value; }

        [ByTable(Column = "supply_batch_id")]
        public string SupplyBatchId { get => supplyBatchId; set => supplyBatchId = value; }

        [ByTable(Column = "supply_batch_code")]
        public string SupplyBatchCode { get => supplyBatchCode; set => supplyBatchCode = value; }

        [ByTable(Column = "supply_batch_state")]
        public int? SupplyBatchState { get => supplyBatchState; set => supplyBatchState = value; }

        [ByTable(Column = "supply_car_no")]
        public string SupplyCarNo { get => supplyCarNo; set => supplyCarNo = value; }

        [ByTable(Column = "product_count")]
        public decimal? ProductCount { get => productCount; set => productCount = value; }

        [ByTable(Column = "sale_mode")]
        public int? SaleMode { get => saleMode; set => saleMode = value; }

        [ByTable(Column = "supply_mode")]
        public int? SupplyMode { get => supplyMode; set => supplyMode = value; }

        [ByTable(Column = "product_weight")]
        public decimal? ProductWeight { get => productWeight; set => productWeight = value; }

        [ByTable(Column = "product_price")]
        public decimal? ProductPrice { get => productPrice; set => productPrice = value; }

        [ByTable(Column = "sale_money")]
        public decimal? SaleMoney { get => saleMoney; set => saleMoney = value; }

        [ByTable(Column = "extra_count")]
        public int? ExtraCount { get => extraCount; set => extraCount = value; }

        [ByTable(Column = "extra_price")]
        public decimal? ExtraPrice { get => extraPrice; set => extraPrice = value; }

        [ByTable(Column = "extra_money")]
        public decimal? ExtraMoney { get => extraMoney; set => extraMoney = value; }

        [ByTable(Column = "peel_flag")]
        public int? PeelFlag { get => peelFlag; set => peelFlag = value; }

        /// <summary>
        /// Unlike the properties around them, these two flags have no ByTable column attribute, and
        /// nothing in this class reads them.
        /// </summary>
        public int? BasketFlag { get => basketFlag; set => basketFlag = value; }
        public int? ExtraFlag { get => extraFlag; set => extraFlag = value; }

        [ByTable(Column = "peel_count")]
        public int? PeelCount { get => peelCount; set => peelCount = value; }

        [ByTable(Column = "unit_peel_weight")]
        public decimal? UnitPeelWeight { get => unitPeelWeight; set => unitPeelWeight = value; }

        [ByTable(Column = "peel_weight")]
        public decimal? PeelWeight { get => peelWeight; set => peelWeight = value; }

        [ByTable(Column = "basket_count")]
        public int? BasketCount { get => basketCount; set => basketCount = value; }

        [ByTable(Column = "basket_price")]
        public decimal? BasketPrice { get => basketPrice; set => basketPrice = value; }

        [ByTable(Column = "basket_money")]
        public decimal? BasketMoney { get => basketMoney; set => basketMoney = value; }

        [ByTable(Column = "state")]
        public byte? State { get => state; set => state = value; }



        /// <summary>
        /// These four descriptive columns, and SupplierName below, are flagged IgnoreAdd and
        /// IgnoreUpdate, so a change to them on this object is meant to be left out of insert and
        /// update writes.
        /// </summary>
        [ByTable(Column = "product_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductName { get => productName; set => productName = value; }

        [ByTable(Column = "product_package_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductPackageName { get => productPackageName; set => productPackageName = value; }

        [ByTable(Column = "product_spec", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductSpec { get => productSpec; set => productSpec = value; }

        [ByTable(Column = "product_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductCode { get => productCode; set => productCode = value; }

        /// <summary>
        /// Returns ProductPrice as is, so it is null whenever ProductPrice is null.
        /// </summary>
        public decimal? PriceAfterDiscount {
            get {
                return ProductPrice;
            }
        }

        [ByTable(Column = "supplier_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplierName { get => supplierName; set => supplierName = value; }

        /// <summary>
        /// A null weight and a zero weight both give the single backslash placeholder. Any other
        /// value goes to MathCalculateUtil.ToString with the format 0.####.
        /// </summary>
        public string ProductWeightAsString {
            get {
                if (ProductWeight.GetValueOrDefault() == 0m) {
                    return "\\";
                }
                return common.utils.MathCalculateUtil.ToString(ProductWeight.GetValueOrDefault(), "0.####");
            }
        }
        /// <summary>
        /// Follows the same rule as ProductWeightAsString: a null or zero count gives the backslash
        /// placeholder, and any other count is formatted with 0.####.
        /// </summary>
        public string ProductCountAsString {
            get {
                if (ProductCount.GetValueOrDefault() == 0m) {
                    return "\\";
                }
                return common.utils.MathCalculateUtil.ToString(ProductCount.GetValueOrDefault(), "0.####");
            }
        }

        /// <summary>
        /// Compared with ProductSupplyTypeEnum.Provider_Supplier to decide whether the supplier
        /// name prefixes the batch label. Like the two flags above, it has no column attribute.
        /// </summary>
        private int? supplierRole;

        public int? SupplierRole { get => supplierRole; set => supplierRole = value; }
        /// <summary>
        /// Starts from SupplyBatchCode and prepends the supplier name only when the name is not
        /// blank and SupplierRole is Provider_Supplier. It then appends a slash and the car number
        /// when that is not blank. Example: name ABCDEF, code B01, car X9 gives ABCDB01/X9. With a
        /// null code and no prefix, the result is just /X9, and it is null when no part applies.
        /// </summary>
        public string SupplierNameSupplyBatchCodeSupplyCarNo {
            get {
                string result = this.SupplyBatchCode;
                if (!string.IsNullOrWhiteSpace(this.SupplierName) && this.SupplierRole == (int)common.enums.ProductSupplyTypeEnum.Provider_Supplier) {
                    // Names longer than four characters are cut to their first four UTF-16
                    // characters, so a name of exactly four is used whole.
                    if (this.SupplierName.Length > 4) {
                        result = this.SupplierName.Substring(0, 4) + result;
                    } else {
                        result = this.SupplierName + result;
                    }
                }
                if (!string.IsNullOrWhiteSpace(this.SupplyCarNo)) {
                    result += "/" + this.SupplyCarNo;
                }
                return result;
            }
        }


        /// <summary>
        /// Concatenates up to three segments, each added only when its count is nonzero. A null
        /// count counts as zero, so the result is an empty string when all three are zero or null.
        /// </summary>
        public string BasketAndPeelInfo {
            get {
                string result = "";
                if (this.ExtraCount.GetValueOrDefault() != 0) {
                    // The extra-charge label is fetched only when ExtraCount is nonzero.
                    result += tenant.model.TenantConfig.GetExtraName() + ":" + this.ExtraCount.GetValueOrDefault() + "×" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(this.ExtraPrice.GetValueOrDefault(), 2) + "=" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(this.ExtraMoney.GetValueOrDefault(), 2);
                }
                // Gross weight is shown as PeelWeight plus ProductWeight, which treats
                // ProductWeight as the net weight. The tare product is printed from the stored
                // PeelCount, UnitPeelWeight and PeelWeight rather than recomputed. Example:
                // PeelWeight 2, ProductWeight 18, PeelCount 4 and UnitPeelWeight 0.5 give a gross
                // of 20 and a tare of 4×0.5=2.
                if (this.PeelCount.GetValueOrDefault() != 0) {
                    result += " 毛重:" + common.utils.MathCalculateUtil.ToString(this.PeelWeight.GetValueOrDefault() + this.ProductWeight.GetValueOrDefault(), "0.####") + " 皮重:" + this.PeelCount.GetValueOrDefault() + "×" + common.utils.MathCalculateUtil.ToString(this.UnitPeelWeight.GetValueOrDefault(), "0.####") + "=" + common.utils.MathCalculateUtil.ToString(this.PeelWeight.GetValueOrDefault(), "0.####");
                }
                // The basket segment starts with two spaces, whereas the peel segment starts with
                // one. Price and money are rounded to two decimals by the helper, so a stored 3
                // baskets at 10 with money 30 appear as 3×10=30 at two decimals.
                if (this.BasketCount.GetValueOrDefault() != 0) {
                    result += "  押筐:" + this.BasketCount.GetValueOrDefault() + "×" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(this.BasketPrice.GetValueOrDefault(), 2) + "=" + common.utils.MathCalculateUtil.RoundAsStringWithDecimalExactly(this.BasketMoney.GetValueOrDefault(), 2);
                }
                return result;
            }
        }

        /// <summary>
        /// A null SupplyBatchState compares unequal under lifted comparison, so IsHs is false when
        /// the state is unset.
        /// </summary>
        public bool IsHs { get { return this.SupplyBatchState == (int)common.enums.SupplyBatchStateEnum.Finished; } }
        /// <summary>
        /// True only for the Invalid or Del batch states. A null state yields false.
        /// </summary>
        public bool IsDel { get { return this.SupplyBatchState != null && (this.SupplyBatchState == (int)common.enums.SupplyBatchStateEnum.Invalid || this.SupplyBatchState == (int)common.enums.SupplyBatchStateEnum.Del); } }
    }
}
