/*
 * Maps a consignor or supplier row of t_supplier through ByTable column attributes, with id as the
 * primary key. Among the members declared here, only SupplierName raises a property change, so
 * bound views refresh after a rename. HiddenProductCount is marked to be left out of inserts and
 * updates, so it only carries a value that was read.
 */
using System;
using ValriRa.common.annotation;
using ValriRa.common.model;

namespace ValriRa.supply.model
{
    /// <summary>
    /// 货主/供商，本地表t_supplier
    /// </summary>
    [ByTable(Table = "t_supplier")]
    public class Supplier : EnableEntityBaseModel
    {
        /// <summary>
        /// Backing field of SupplierName, needed so the setter can raise the change.
        /// </summary>
        private string _supplierName;

        /// <summary>
        /// The key is a string, not a number.
        /// </summary>
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        [ByTable(Column = "px")]
        public int? Px { get; set; }

        /// <summary>
        /// 1货主 2供商 （SupplierRoleEnum）
        /// </summary>
        [ByTable(Column = "supplier_role")]
        public int? SupplierRole { get; set; }

        [ByTable(Column = "supplier_code")]
        public string SupplierCode { get; set; }

        [ByTable(Column = "supplier_name")]
        public string SupplierName
        {
            get { return _supplierName; }
            set
            {
                // The change is raised on every set, even when the name stays the same.
                _supplierName = value;
                OnPropertyChanged("SupplierName");
            }
        }

        [ByTable(Column = "pinyin")]
        public string Pinyin { get; set; }

        [ByTable(Column = "mobile_phone")]
        public string MobilePhone { get; set; }

        /// <summary>
        /// Nullable, so a supplier read without a balance has null here rather than 0.
        /// </summary>
        [ByTable(Column = "account_balance")]
        public decimal? AccountBalance { get; set; }

        [ByTable(Column = "tag")]
        public string Tag { get; set; }

        [ByTable(Column = "wechat")]
        public string Wechat { get; set; }

        [ByTable(Column = "qq")]
        public string Qq { get; set; }

        [ByTable(Column = "address")]
        public string Address { get; set; }

        [ByTable(Column = "email")]
        public string Email { get; set; }

        [ByTable(Column = "telephone")]
        public string Telephone { get; set; }

        [ByTable(Column = "last_supplied_time")]
        public DateTime? LastSuppliedTime { get; set; }

        [ByTable(Column = "last_balance_clear_time")]
        public DateTime? LastBalanceClearTime { get; set; }

        [ByTable(Column = "total_supplied_times")]
        public int? TotalSuppliedTimes { get; set; }

        [ByTable(Column = "total_supplied_money")]
        public decimal? TotalSuppliedMoney { get; set; }

        /// <summary>
        /// 隐藏（下架）商品数量，查询时统计得出
        /// </summary>
        [ByTable(Column = "hidden_product_count", IgnoreAdd = true, IgnoreUpdate = true)]
        public int? HiddenProductCount { get; set; }
    }
}
