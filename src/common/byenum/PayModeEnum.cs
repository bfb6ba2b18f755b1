using System;
using System.Collections.Generic;
using ValriRa.common.utils;
using ValriRa.pay.model;

namespace ValriRa.common.byenum
{
    /// <summary>
    /// 付款方式: the pay-mode codes of Constants with their names. YH (优惠) is the discount line that
    /// payment lists carry beside the real pay mode. The private constructor keeps the static
    /// instances the only ones.
    /// </summary>
    public class PayModeEnum
    {
        private static readonly Dictionary<string, PayModeEnum> ByCode = new Dictionary<string, PayModeEnum>();

        private PayModeEnum(string code, string name)
        {
            Code = code;
            Name = name;
            ByCode[code] = this;
        }

        public string Code { get; }
        public string Name { get; }

        public static readonly PayModeEnum XJ = new PayModeEnum(Constants.PAY_MODE_XJ_CODE, Constants.PAY_MODE_XJ);
        public static readonly PayModeEnum SZ = new PayModeEnum(Constants.PAY_MODE_SZ_CODE, Constants.PAY_MODE_SZ);
        public static readonly PayModeEnum WZF = new PayModeEnum(Constants.PAY_MODE_WZF_CODE, Constants.PAY_MODE_WZF);
        public static readonly PayModeEnum ZFB = new PayModeEnum(Constants.PAY_MODE_ZFB_CODE, Constants.PAY_MODE_ZFB);
        public static readonly PayModeEnum YLK = new PayModeEnum(Constants.PAY_MODE_YLK_CODE, Constants.PAY_MODE_YLK);
        public static readonly PayModeEnum YE = new PayModeEnum(Constants.PAY_MODE_YE_CODE, Constants.PAY_MODE_YE);
        public static readonly PayModeEnum YH = new PayModeEnum("YH", "优惠");

        /// <summary>
        /// The instance of a code, or null for a null or unknown code (a combined "XJ,WZF" too).
        /// </summary>
        public static PayModeEnum FromCode(string code)
        {
            if (code == null) return null;
            PayModeEnum payMode;
            return ByCode.TryGetValue(code, out payMode) ? payMode : null;
        }

        /// <summary>
        /// The name of a code, or the code as stored where it is unknown.
        /// </summary>
        public static string NameOf(string code)
        {
            PayModeEnum payMode = FromCode(code);
            return payMode == null ? code : payMode.Name;
        }

        /// <summary>
        /// 支付方式 for showing and printing, by the rule of SupplierDz.ZFFS: one pay line by its name;
        /// two by name and amount ("现金100.00+赊账50.00"), or by the other name alone beside a YH
        /// line; without pay lines the names of the codes in payModes, YH left out.
        /// </summary>
        public static string Describe(List<Pay> payList, string payModes)
        {
            if (payList != null && payList.Count > 0)
            {
                if (payList.Count == 1)
                    return NameOf(payList[0].PayMode);
                if (payList[0].PayMode == "YH")
                    return NameOf(payList[1].PayMode);
                if (payList[1].PayMode == "YH")
                    return NameOf(payList[0].PayMode);
                return NameOf(payList[0].PayMode) + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(payList[0].Money.GetValueOrDefault()), 2)
                    + "+" + NameOf(payList[1].PayMode) + MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(payList[1].Money.GetValueOrDefault()), 2);
            }
            if (String.IsNullOrWhiteSpace(payModes))
                return "";
            if (payModes.IndexOf(',') > 0)
            {
                String result = "";
                foreach (String x in payModes.Split(','))
                {
                    if (x == "YH")
                        continue;
                    result += NameOf(x) + "+";
                }
                return result.Length > 0 ? result.Substring(0, result.Length - 1) : "";
            }
            return NameOf(payModes);
        }

        public override string ToString()
        {
            return Code;
        }
    }
}
