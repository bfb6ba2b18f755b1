/*
 * One product line of an inventory document, mapped to table t_inventory_product. It records the
 * stock count before and after counting, the change and its money. Product code, name and cost
 * price are marked IgnoreAdd and IgnoreUpdate, so they are read for display only. Unit has no
 * column: it is derived from SupplyMode the first time it is read and then kept in _unit.
 */
using ValriRa.common.annotation;
using ValriRa.print.model;
using ValriRa.tenant.model;

namespace ValriRa.inventory.model
{
    [ByTable(Table = "t_inventory_product")]
    public class InventoryItem
    {
        /// <summary>
        /// 唯一编码
        /// </summary>
        private string _id;

        /// <summary>
        /// 序号（位置）(从1开始)
        /// </summary>
        private int? _px;
        /// <summary>
        /// 盘点单ID
        /// </summary>
        private string _inventoryId;
        /// <summary>
        /// 商品ID
        /// </summary>
        private string _productId;

        /// <summary>
        /// 盘点前数量
        /// </summary>
        private decimal? _inventoryBefore;
        /// <summary>
        /// 盘点后数量
        /// </summary>
        private decimal? _inventoryAfter;
        /// <summary>
        /// 变动数量，负数的话表示亏损
        /// </summary>
        private decimal? _changedCount;
        /// <summary>
        /// Backs InventoryMoney, the line's money value, which is nullable like the header total.
        /// </summary>
        private decimal? _inventoryMoney;
        /// <summary>
        /// 货号
        /// </summary>
        private string _productCode;
        /// <summary>
        /// 名称
        /// </summary>
        private string _productName;
        private string _supplyBatchCode;
        /// <summary>
        /// Backs ProductCostPrice, which is excluded from inserts and updates.
        /// </summary>
        private decimal? productCostPrice;
        private int? _supplyMode;
        /// <summary>
        /// Unit cache; null means not yet derived, or derived to null.
        /// </summary>
        private string _unit = null;

        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id
        {
            get {
                return _id;
            }
            set {
                _id = value;
            }
        }


        /// <summary>
        /// The position on the document, counted from 1 per the field comment; it is nullable, and
        /// nothing here checks the range.
        /// </summary>
        [ByTable(Column = "px")]
        public int? Px
        {
            get {
                return _px;
            }
            set {
                _px = value;
            }
        }

        [ByTable(Column = "inventory_id")]
        public string InventoryId
        {
            get {
                return _inventoryId;
            }
            set {
                _inventoryId = value;
            }
        }


        [ByTable(Column = "product_id")]
        public string ProductId
        {
            get {
                return _productId;
            }
            set {
                _productId = value;
            }
        }

        /// <summary>
        /// InventoryBefore, InventoryAfter and ChangedCount are stored as given; nothing in this
        /// class computes one from the others, so callers must keep them consistent.
        /// </summary>
        [ByTable(Column = "inventory_before")]
        public decimal? InventoryBefore
        {
            get {
                return _inventoryBefore;
            }
            set {
                _inventoryBefore = value;
            }
        }

        [ByTable(Column = "inventory_after")]
        public decimal? InventoryAfter
        {
            get {
                return _inventoryAfter;
            }
            set {
                _inventoryAfter = value;
            }
        }

        [ByTable(Column = "changed_count")]
        public decimal? ChangedCount
        {
            get {
                return _changedCount;
            }
            set {
                _changedCount = value;
            }
        }

        [ByTable(Column = "inventory_money")]
        public decimal? InventoryMoney
        {
            get {
                return _inventoryMoney;
            }
            set {
                _inventoryMoney = value;
            }
        }

        /// <summary>
        /// ProductCode and ProductName are filled when reading and never written back to this
        /// table.
        /// </summary>
        [ByTable(Column = "product_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductCode {
            get {
                return _productCode;
            }
            set {
                _productCode = value;
            }
        }

        [ByTable(Column = "product_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string ProductName {
            get {
                return _productName;
            }
            set {
                _productName = value;
            }
        }

        /// <summary>
        /// Written on add and update, unlike the product display fields.
        /// </summary>
        [ByTable(Column = "supply_batch_code")]
        public string SupplyBatchCode
        {
            get {
                return _supplyBatchCode;
            }
            set {
                _supplyBatchCode = value;
            }
        }

        [ByTable(Column = "product_cost_price", IgnoreAdd = true, IgnoreUpdate = true)]
        public decimal? ProductCostPrice
        {
            get {
                return productCostPrice;
            }
            set {
                productCostPrice = value;
            }
        }

        /// <summary>
        /// Drives Unit: 2 gives "件", 1 gives the tenant's weight unit, and any other value,
        /// including null, gives no unit.
        /// </summary>
        [ByTable(Column = "supply_mode")]
        public int? SupplyMode
        {
            get {
                return _supplyMode;
            }
            set {
                _supplyMode = value;
            }
        }

        /// <summary>
        /// Get-only and cached. For example, with SupplyMode 2 the first read stores "件"; if
        /// SupplyMode later becomes 1, Unit still returns "件". For a mode other than 1 or 2 nothing
        /// is cached, so every read re-checks and returns null.
        /// </summary>
        public string Unit
        {
            get {
                if (_unit != null) {
                    return _unit;
                }
                if (SupplyMode == 2) {
                    _unit = "件";
                }
                else if(SupplyMode == 1){
                    // If the tenant's weight unit comes back null, nothing is cached and the next
                    // read asks again.
                    _unit = TenantConfig.GetProductWeightUnit();
                }
                return _unit;
            }
        }
    }
}
