/*
 * Maps a customer row of the local t_vip table, including balance, credit and purchase totals, and
 * adds an unmapped list index plus a debt string derived from the balance.
 */
using System;
using ValriRa.common.annotation;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.vip.model
{
    /// <summary>
    /// 客户（会员），本地表t_vip
    /// </summary>
    [ByTable(Table = "t_vip")]
    public class Vip : EnableEntityBaseModel
    {
        /// <summary>
        /// Backing field so setting VipName raises a change notification, which the other
        /// properties do not.
        /// </summary>
        private string _vipName;

        [ByTable(Column = "id", PrimaryKey = true)]
        public string Id { get; set; }

        [ByTable(Column = "px")]
        public int? Px { get; set; }

        [ByTable(Column = "vip_code")]
        public string VipCode { get; set; }

        [ByTable(Column = "vip_name")]
        public string VipName
        {
            get { return _vipName; }
            set
            {
                _vipName = value;
                OnPropertyChanged("VipName");
            }
        }

        [ByTable(Column = "pinyin")]
        public string Pinyin { get; set; }

        [ByTable(Column = "mobile_phone")]
        public string MobilePhone { get; set; }

        /// <summary>
        /// 账户余额，负数表示客户欠款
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

        /// <summary>
        /// 是否允许赊账 1允许
        /// </summary>
        [ByTable(Column = "allow_credit")]
        public int? AllowCredit { get; set; }

        [ByTable(Column = "max_credit")]
        public decimal? MaxCredit { get; set; }

        [ByTable(Column = "last_bought_time")]
        public DateTime? LastBoughtTime { get; set; }

        [ByTable(Column = "last_balance_time")]
        public DateTime? LastBalanceTime { get; set; }

        [ByTable(Column = "last_balance_clear_time")]
        public DateTime? LastBalanceClearTime { get; set; }

        [ByTable(Column = "total_bought_money")]
        public decimal? TotalBoughtMoney { get; set; }

        [ByTable(Column = "total_bought_times")]
        public int? TotalBoughtTimes { get; set; }

        /// <summary>
        /// 列表中的序号
        /// </summary>
        public long Index { get; set; }

        /// <summary>
        /// 应收欠款：账户余额取反，欠款显示为正数
        /// </summary>
        public string Ysqk
        {
            // Negates the balance before formatting: -120.5 becomes 120.5 with two decimals, and a
            // null balance shows as zero.
            get { return MathCalculateUtil.RoundAsStringWithDecimalExactly(-AccountBalance.GetValueOrDefault(), 2); }
        }
    }
}
