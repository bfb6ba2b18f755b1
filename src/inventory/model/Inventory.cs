/*
 * The header of an inventory (盘点) document, mapped to table t_inventory through ByTable attributes
 * on properties that simply read and write backing fields. The supplier name, code and phone
 * columns carry IgnoreAdd and IgnoreUpdate, so they are filled when reading but excluded from
 * inserts and updates. IsHz and ProductList carry no column attribute. The line items live in
 * ProductList as InventoryItem objects, each pointing back through its InventoryId.
 */
using System.Collections.Generic;
using ValriRa.common.annotation;
using ValriRa.common.model;

namespace ValriRa.inventory.model
{
    /// <summary>
    /// Extends OrderBaseModel, so the base class's members come along with the ones declared here.
    /// </summary>
    [ByTable(Table = "t_inventory")]
    public class Inventory : OrderBaseModel
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        private string _id;
        /// <summary>
        /// 单据编码
        /// </summary>
        private string _inventoryCode;
        /// <summary>
        /// 供应商ID
        /// </summary>
        private string _supplierId;
        /// <summary>
        /// 供应商名称
        /// </summary>
        private string _supplierName;
        /// <summary>
        /// 供应商编码
        /// </summary>
        private string _supplierCode;
        /// <summary>
        /// 供应商手机号
        /// </summary>
        private string _supplierMobilePhone;
        /// <summary>
        /// Backs IsHz; it has no column mapping.
        /// </summary>
        private bool _isHz;

        /// <summary>
        /// The document's line items. The list is not created here, so it stays null until a caller
        /// assigns one.
        /// </summary>
        private List<InventoryItem> _productList;
        /// <summary>
        /// 盘点金额
        /// </summary>
        private decimal? _inventoryMoney;
        /// <summary>
        /// 制单人/复盘人名称
        /// </summary>
        private string employeeName;
        /// <summary>
        /// Backs EmployeeCode, which is mapped to employee_code and, unlike the supplier fields, is
        /// written on add and update.
        /// </summary>
        private string employeeCode;
        /// <summary>
        /// 唯一标识
        /// </summary>
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id {
            get {
                return _id;
            }
            set {
                _id = value;
            }
        }


        [ByTable(Column = "inventory_code")]
        public string InventoryCode {
            get {
                return _inventoryCode;
            }
            set {
                _inventoryCode = value;
            }
        }

        [ByTable(Column = "supplier_id")]
        public string SupplierId {
            get {
                return _supplierId;
            }
            set {
                _supplierId = value;
            }
        }

        /// <summary>
        /// Read-only from the table's point of view: IgnoreAdd and IgnoreUpdate keep it out of
        /// inserts and updates. SupplierCode and SupplierMobilePhone below follow the same rule.
        /// </summary>
        [ByTable(Column = "supplier_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplierName {
            get {
                return _supplierName;
            }
            set {
                _supplierName = value;
            }
        }

        [ByTable(Column = "supplier_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplierCode {
            get {
                return _supplierCode;
            }
            set {
                _supplierCode = value;
            }
        }

        [ByTable(Column = "supplier_mobile_phone", IgnoreAdd = true, IgnoreUpdate = true)]
        public string SupplierMobilePhone {
            get {
                return _supplierMobilePhone;
            }
            set {
                _supplierMobilePhone = value;
            }
        }

        public bool IsHz {
            get {
                return _isHz;
            }
            set {
                _isHz = value;
            }
        }
        public List<InventoryItem> ProductList
        {
            get {
                return _productList;
            }
            set {
                _productList = value;
            }
        }
        /// <summary>
        /// Nullable, so an unset total stays null rather than being stored as 0.
        /// </summary>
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
        /// Holds the maker or re-checker name (see the field comment) and is included in both
        /// inserts and updates.
        /// </summary>
        [ByTable(Column = "employee_name")]
        public string EmployeeName
        {
            get {
                return employeeName;
            }
            set {
                employeeName = value;
            }
        }

        [ByTable(Column = "employee_code")]
        public string EmployeeCode
        {
            get {
                return employeeCode;
            }
            set {
                employeeCode = value;
            }
        }
    }
}
