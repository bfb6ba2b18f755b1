using System.Collections.Generic;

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

        public override string ToString()
        {
            return Code;
        }
    }
}
