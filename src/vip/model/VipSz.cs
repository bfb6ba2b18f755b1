/*
 * Carries one customer expense document with its item lines and payment lines. VipOrderWindow
 * lists these under vip/szs, shows one in VipZcOrderPage and counts the SZ-mode entries of PayList
 * as money left to settle, unless RejectedTime is set.
 */
using System.Collections.Generic;
using ValriRa.common.byenum;
using ValriRa.common.model;

namespace ValriRa.vip.model
{
    /// <summary>
    /// 客户支出单（HYZC及作废HYZCFJ）
    /// </summary>
    public class VipSz : OrderBaseModel
    {
        public string Id { get; set; }

        public string SzCode { get; set; }

        public string VipId { get; set; }

        public string VipName { get; set; }

        public string VipMobilePhone { get; set; }

        public string EmployeeName { get; set; }

        /// <summary>
        /// 支出名称（多项时为各项名称）
        /// </summary>
        public string SzTypeName { get; set; }

        public decimal? SzMoney { get; set; }

        /// <summary>
        /// 付款方式code
        /// </summary>
        public string PayModes { get; set; }

        public List<VipSzItem> VipSzItemList { get; set; }

        /// <summary>
        /// PayModeAsString reads only the first entry, so a document paid several ways shows the
        /// name of one mode.
        /// </summary>
        public List<pay.model.Pay> PayList { get; set; }

        /// <summary>
        /// 付款方式名称：有PayList时取第一笔，否则取PayModes，未知的code原样显示
        /// </summary>
        public string PayModeAsString
        {
            get
            {
                return PayModeEnum.NameOf(PayList != null && PayList.Count > 0 ? PayList[0].PayMode : PayModes);
            }
        }
    }
}
