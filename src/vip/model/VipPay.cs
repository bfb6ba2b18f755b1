/*
 * Carries one customer payment document as the server returns it, plus Index and Selected for use
 * in a list view and two read-only display texts. Only Selected raises change notification, so a
 * checkbox bound to it stays in step; the other properties are plain auto-properties.
 * PayMoneyAsString formats the amount with 2 decimals through MathCalculateUtil.
 */
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.vip.model
{
    /// <summary>
    /// 客户收款单：结算HYJS、先打结算HYXDJS、退款HYTK、充值等（及作废FJ）
    /// </summary>
    public class VipPay : OrderBaseModel
    {
        private bool _selected;

        public string Id { get; set; }

        public string PayCode { get; set; }

        public string VipId { get; set; }

        public string VipCode { get; set; }

        /// <summary>
        /// When the server leaves VipName or VipMobilePhone null on a posted payment, DoPostPay in
        /// VipOrderWindow fills them from its customer before printing.
        /// </summary>
        public string VipName { get; set; }

        public string VipMobilePhone { get; set; }

        public string EmployeeName { get; set; }

        /// <summary>
        /// 付款方式code
        /// </summary>
        public string PayModes { get; set; }

        public decimal? PayMoney { get; set; }

        /// <summary>
        /// 优惠（抹零）金额
        /// </summary>
        public decimal? MlMoney { get; set; }

        /// <summary>
        /// 状态 0已作废
        /// </summary>
        public byte? State { get; set; }

        public int Index { get; set; }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged("Selected");
            }
        }

        public string PayMoneyAsString
        {
            // A null PayMoney is formatted as 0.
            get { return MathCalculateUtil.RoundAsStringWithDecimalExactly(PayMoney.GetValueOrDefault(), 2); }
        }

        /// <summary>
        /// 付款方式名称，未知的code原样显示
        /// </summary>
        public string PayModesAsString
        {
            get
            {
                return PayModeEnum.NameOf(PayModes);
            }
        }
    }
}
