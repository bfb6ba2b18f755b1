/*
 * Holds one deposit document for crates and builds the strings shown for it in lists and cards.
 * The count and money totals add the issued and returned figures, taking missing values as zero.
 * OrderTitle and DocumentTypeAsString read CreatedTime and DocumentType from the base classes.
 * ZFFS and ZFFSWithoutMoney derive a payment description from PayList when it has entries,
 * otherwise from the comma-separated PayModes string, and cache the first non-blank result in
 * their own backing fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ValriRa.common.byenum;
using ValriRa.common.model;
using ValriRa.common.utils;

namespace ValriRa.basket.model
{
    /// <summary>
    /// 收押金模型
    /// </summary>
    public class Basket : OrderBaseModel
    {
        /// <summary>
        /// 主表id
        /// </summary>

        public String Id { get; set; }

        /// <summary>
        /// 销售表Id
        /// </summary>
        public String SaleId { get; set; }

        /// <summary>
        /// 会员id
        /// </summary>
        public String VipId { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public String VipName { get; set; }

        /// <summary>
        /// 会员编码
        /// </summary>
        public String VipCode { get; set; }

        /// <summary>
        /// 会员电话
        /// </summary>
        public String VipMobilePhone { get; set; }

        /// <summary>
        /// 收押金人的姓名
        /// 存储的名字是错误的，需要根据EmployeeCode在员工表里查找真名
        /// </summary>
        public String EmployeeName { get; set; }

        /// <summary>
        /// 收押金人的员工code
        /// </summary>
        public String EmployeeCode { get; set; }

        /// <summary>
        /// 付款方式 多个用逗号隔开 建议该字段废弃 改用以下pay对象
        /// </summary>
        public String PayModes { get; set; }

        /// <summary>
        /// 押金编码
        /// </summary>
        public String BasketCode { get; set; }

        /// <summary>
        /// 筐的个数
        /// </summary>
        public int? BasketCount { get; set; }

        /// <summary>
        /// 押金的金额
        /// </summary>
        public decimal? BasketMoney { get; set; }

        /// <summary>
        /// 筐子归还的个数
        /// </summary>
        public int? BasketInCount { get; set; }

        /// <summary>
        /// 筐子归还金额
        /// </summary>
        public decimal? BasketInMoney { get; set; }

        /// <summary>
        /// A null count is taken as zero, so the sum is never null: BasketCount 5 with
        /// BasketInCount null gives 5, and 5 with 3 gives 8.
        /// </summary>
        public int? TotalCount { get { return BasketCount.GetValueOrDefault() + BasketInCount.GetValueOrDefault(); } }

        /// <summary>
        /// Same rule as TotalCount applied to money: BasketMoney 20 with BasketInMoney null gives
        /// 20.
        /// </summary>
        public decimal? TotalMoney { get { return BasketMoney.GetValueOrDefault() + BasketInMoney.GetValueOrDefault(); } }

        /// <summary>
        /// 收取的金额
        /// </summary>
        public decimal? ReceivedMoney { get; set; }

        /// <summary>
        /// 状态，0删除，1正常
        /// </summary>
        public int? State { get; set; }

        public List<BasketItem> BasketItemList { get; set; }

        /// <summary>
        /// 结算的时候 会有多个付款方式
        /// </summary>
        public List<pay.model.Pay> PayList { get; set; }

        public string OrderTitle
        {
            // A null CreatedTime formats as DateTime.MinValue, giving a title such as "01-01
            // 00:00:00" followed by three spaces and the code.
            get { return CreatedTime.GetValueOrDefault().ToString("MM-dd HH:mm:ss") + "   " + BasketCode; }
        }

        /// <summary>
        /// 页面上显示的时候
        /// </summary>
        public String DocumentTypeAsString
        {
            // SY and XSSY read as collecting a deposit, TY and XTTY as refunding one; any other or
            // null type shows an empty string.
            get
            {
                // XSSY XTTY
                if (DocumentType == "SY" || DocumentType == "XSSY")
                {
                    return "收押金";
                }
                else if (DocumentType == "TY" || DocumentType == "XTTY")
                {
                    return "退押金";
                }
                else return "";
            }
        }

        public ObservableCollection<BasketItem> ObservedBasketItemList { get; set; }

        /// <summary>
        /// Cache for ZFFS; once it holds non-blank text the getter returns it, so later changes to
        /// PayList or PayModes are not reflected on this instance.
        /// </summary>
        private string _zffs;

        /// <summary>
        /// 支付方式 用于显示在界面上 格式会有所不同
        /// </summary>
        public string ZFFS
        {
            get
            {
                // An empty result is never stored, so an instance with no payment data recomputes
                // on each read.
                if (!String.IsNullOrWhiteSpace(_zffs))
                    return _zffs;
                if (PayList != null && PayList.Count > 0)
                {
                    // A single entry shows just its mode name, without an amount, even when that
                    // mode is YH.
                    if (PayList.Count == 1)
                    {
                        String result = PayModeEnum.NameOf(PayList[0].PayMode);
                        _zffs = result;
                        return result;
                    }
                    // Only the first two entries are read; any further entries are ignored.
                    // When one of the two is YH, only the other mode's name is shown, with no
                    // amount.
                    if (PayList[0].PayMode == "YH")
                    {
                        String result = PayModeEnum.NameOf(PayList[1].PayMode);
                        _zffs = result;
                        return result;
                    }
                    if (PayList[1].PayMode == "YH")
                    {
                        String result = PayModeEnum.NameOf(PayList[0].PayMode);
                        _zffs = result;
                        return result;
                    }
                    // Both amounts are taken as absolute values, so negative amounts show as
                    // positive. Example: entries A with -30 and B with 20 give NameOf(A) and 30
                    // rounded with 2, a plus sign, then NameOf(B) and 20 rounded with 2.
                    return _zffs = PayModeEnum.NameOf(PayList[0].PayMode) + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(PayList[0].Money.GetValueOrDefault()), 2) + "+" + PayModeEnum.NameOf(PayList[1].PayMode) + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(PayList[1].Money.GetValueOrDefault()), 2);
                }
                else
                {
                    // Fallback used when PayList is null or empty.
                    if (!String.IsNullOrWhiteSpace(PayModes))
                    {
                        String modes = PayModes;
                        // A comma at index 0, as in ",A", fails this test, and the whole string
                        // goes to NameOf as one mode.
                        if (modes.IndexOf(',') > 0)
                        {
                            String[] xx = modes.Split(',');
                            String result = "";
                            foreach (String x in xx)
                            {
                                // YH codes are dropped from the joined names: "A,YH,B" becomes
                                // NameOf(A) and NameOf(B) joined by a plus sign.
                                if (x == "YH")
                                {
                                    continue;
                                }
                                result += PayModeEnum.NameOf(x) + "+";
                            }
                            // If every code was YH, as in "YH,YH", nothing is left and the getter
                            // falls through to return an empty string without caching it.
                            if (result.Length > 0)
                            {
                                // Removes the trailing plus sign added after the last name.
                                result = result.Substring(0, result.Length - 1);
                                _zffs = result;
                                return result;
                            }
                        }
                        else
                        {
                            String result = PayModeEnum.NameOf(modes);
                            _zffs = result;
                            return result;
                        }
                    }
                    return "";
                }
            }
        }

        /// <summary>
        /// Separate cache for ZFFSWithoutMoney, filled and reused by the same rule as _zffs.
        /// </summary>
        private string _zffsWithoutMoney;

        /// <summary>
        /// Follows the ZFFS rules step for step but joins two PayList entries as names only, for
        /// example NameOf(A)+"+"+NameOf(B), without amounts.
        /// </summary>
        public String ZFFSWithoutMoney
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(_zffsWithoutMoney))
                    return _zffsWithoutMoney;
                if (PayList != null && PayList.Count > 0)
                {
                    if (PayList.Count == 1)
                    {
                        String result = PayModeEnum.NameOf(PayList[0].PayMode);
                        _zffsWithoutMoney = result;
                        return result;
                    }

                    if (PayList[0].PayMode == "YH")
                    {
                        String result = PayModeEnum.NameOf(PayList[1].PayMode);
                        _zffsWithoutMoney = result;
                        return result;
                    }
                    if (PayList[1].PayMode == "YH")
                    {
                        String result = PayModeEnum.NameOf(PayList[0].PayMode);
                        _zffsWithoutMoney = result;
                        return result;
                    }
                    return _zffsWithoutMoney = PayModeEnum.NameOf(PayList[0].PayMode) + "+" + PayModeEnum.NameOf(PayList[1].PayMode);
                }
                else
                {
                    if (!String.IsNullOrWhiteSpace(PayModes))
                    {
                        String modes = PayModes;
                        if (modes.IndexOf(',') > 0)
                        {
                            String[] xx = modes.Split(',');
                            String result = "";
                            foreach (String x in xx)
                            {
                                if (x == "YH")
                                {
                                    continue;
                                }
                                result += PayModeEnum.NameOf(x) + "+";
                            }
                            if (result.Length > 0)
                            {
                                result = result.Substring(0, result.Length - 1);
                                _zffsWithoutMoney = result;
                                return result;
                            }
                        }
                        else
                        {
                            String result = PayModeEnum.NameOf(modes);
                            _zffsWithoutMoney = result;
                            return result;
                        }
                    }
                    return "";
                }
            }
        }
    }
}
