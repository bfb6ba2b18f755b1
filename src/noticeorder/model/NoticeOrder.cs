/*
 * Maps a notice order to t_notice_order through ByTable attributes: each mapped property names its
 * column, and Id is the primary key. VipCode, VipName and VipMobilePhone are read from queries but
 * skipped on insert and update. DocumentType and ProductList have no ByTable attribute, so they
 * are not tied to any column of this table, and the detail lines are carried only on the object.
 */
using System.Collections.Generic;
using ValriRa.common.annotation;
using ValriRa.common.model;

namespace ValriRa.noticeorder.model
{
    /// <summary>
    /// 客户的通知单（预订单），本地表t_notice_order，明细在t_notice_order_detail
    /// </summary>
    [ByTable(Table = "t_notice_order")]
    public class NoticeOrder : BaseModel
    {
        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        [ByTable(Column = "order_code")]
        public string OrderCode { get; set; }

        [ByTable(Column = "vip_id")]
        public string VipId { get; set; }

        /// <summary>
        /// 下单来源（DeviceEnum的code）
        /// </summary>
        [ByTable(Column = "device")]
        public string Device { get; set; }

        [ByTable(Column = "nick_name")]
        public string NickName { get; set; }

        [ByTable(Column = "alias_name")]
        public string AliasName { get; set; }

        /// <summary>
        /// 状态 2待处理
        /// </summary>
        [ByTable(Column = "state")]
        public byte? State { get; set; }

        [ByTable(Column = "product_count")]
        public decimal? ProductCount { get; set; }

        [ByTable(Column = "product_weight")]
        public decimal? ProductWeight { get; set; }

        [ByTable(Column = "address")]
        public string Address { get; set; }

        /// <summary>
        /// 以下三项查询时联表t_vip得出
        /// </summary>
        [ByTable(Column = "vip_code", IgnoreAdd = true, IgnoreUpdate = true)]
        public string VipCode { get; set; }

        [ByTable(Column = "vip_name", IgnoreAdd = true, IgnoreUpdate = true)]
        public string VipName { get; set; }

        [ByTable(Column = "mobile_phone", IgnoreAdd = true, IgnoreUpdate = true)]
        public string VipMobilePhone { get; set; }

        public string DocumentType { get; set; }

        public List<NoticeOrderDetail> ProductList { get; set; }
    }
}
