/*
 * Describes one supply batch, mapped to the t_supply_batch table through ByTable attributes on the
 * class and on most properties. Each property whose attribute names a Column lines up with a table
 * column, and Id alone is flagged PrimaryKey. SupplierName, SzList, ProductList and MqttOptType
 * carry no ByTable attribute and hold related or display data alongside the row. Every field is a
 * nullable value or a reference with no initializer, so everything starts out null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using ValriRa.common.annotation;
using ValriRa.product.model;

namespace ValriRa.supply.model
{
    /// <summary>
    /// 供货批次 
    /// </summary>
    [ByTable(Table = "t_supply_batch")]
    public class SupplyBatch
    {
        /// <summary>
        /// The only property flagged PrimaryKey on its ByTable attribute.
        /// </summary>
        private string id;

        /// <summary>
        /// 批次id
        /// </summary>
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get => id; set => id = value; }

        private string batchCode;
        /// <summary>
        /// 批次编码
        /// </summary>
        [ByTable(Column = "batch_code")]
        public string BatchCode { get => batchCode; set => batchCode = value; }


        private string supplyCode;

        /// <summary>
        /// 供应单号
        /// </summary>
        [ByTable(Column = "supply_code")]
        public string SupplyCode { get => supplyCode; set => supplyCode = value; }

        private int? supplierRole;

        /// <summary>
        /// 货主=1
        /// 供应商=2
        /// </summary>
        [ByTable(Column = "supplier_role")]
        public int? SupplierRole { get => supplierRole; set => supplierRole = value; }

        /// <summary>
        /// This property has no ByTable attribute, so unlike SupplierId it has no column mapping of
        /// its own.
        /// </summary>
        private string supplierName;
        /// <summary>
        /// 货主or供应商姓名
        /// </summary>
        public string SupplierName { get => supplierName; set => supplierName = value; }
        private string supplierId;
        /// <summary>
        /// 货主or供应商
        /// </summary>
        [ByTable(Column = "supplier_id")]
        public string SupplierId { get => supplierId; set => supplierId = value; }

        private string carNo;

        /// <summary>
        /// 车号
        /// </summary>
        [ByTable(Column = "car_no")]
        public string CarNo { get => carNo; set => carNo = value; }


        /// <summary>
        /// Nullable, so null means neither encoding mode is set.
        /// </summary>
        private int? carMode;

        /// <summary>
        /// 数字加密=1
        /// 文字加密=2
        /// </summary>
        [ByTable(Column = "car_mode")]
        public int? CarMode { get => carMode; set => carMode = value; }

        /// <summary>
        /// Nullable, so a batch may carry no state at all besides the three documented codes.
        /// </summary>
        private int? state;

        /// <summary>
        /// 0=正常
        /// 1=待完善(待称重)
        /// 2.删除(废弃)
        /// </summary>
        [ByTable(Column = "state")]
        public int? State { get => state; set => state = value; }

        /// <summary>
        /// Held as a nullable byte rather than a bool.
        /// </summary>
        private byte? didData;

        /// <summary>
        /// 数据是否已完善,只有明档再处理数据完善
        /// </summary>
        [ByTable(Column = "did_data")]
        public byte? DidData { get => didData; set => didData = value; }

        /// <summary>
        /// The only column whose ByTable attribute sets both IgnoreAdd and IgnoreUpdate.
        /// </summary>
        private int? hiddenProductCount;

        /// <summary>
        /// 上架商品数量
        /// </summary>
        [ByTable(Column = "hidden_product_count",IgnoreAdd =true,IgnoreUpdate =true)]
        public int? HiddenProductCount { get => hiddenProductCount; set => hiddenProductCount = value; }



        /// <summary>
        /// Stays null until a caller assigns a list, because the field has no initializer.
        /// </summary>
        private List<SupplyBalanceSz> szList;

        /// <summary>
        /// 供商扣款信息
        /// </summary>
        public List<SupplyBalanceSz> SzList { get => szList; set => szList = value; }

        /// <summary>
        /// Also null until assigned, so readers must handle a missing list as well as an empty one.
        /// </summary>
        private List<Product> productList;
        /// <summary>
        /// 商品列表(价格是商品们的最终价格)
        /// </summary>
        public List<Product> ProductList { get => productList; set => productList = value; }


        /// <summary>
        /// This property has no ByTable attribute, so the operation code travels with the object
        /// but has no column mapping.
        /// </summary>
        private int? mqttOptType;

        /// <summary>
        /// 本次操作
        /// 1=新增
        /// 2=修改
        /// 3=删除
        /// </summary>
        public int? MqttOptType { get => mqttOptType; set => mqttOptType = value; }



    }
}
