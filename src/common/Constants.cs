/*
 * Holds shared values for the app: service endpoints, string flags, limits on money, weight, price
 * and counts, payment-mode names with short codes, prompt texts, date and time format patterns,
 * and result codes that server replies are compared against. Every member except ModifyColor is a
 * const, and const values are copied into calling code when it compiles, so code that uses a
 * changed value must be rebuilt to see it.
 */
using System.Windows.Media;

namespace ValriRa.common
{
    /// <summary>
    /// No access modifier is given, so the class is internal and visible only inside its own
    /// assembly.
    /// </summary>
    class Constants
    {
        //app前缀
        public const string CompanyUrl = "https://www.vendor.example";
        public const string BeUrl = "https://app.vendor.example";
        public const string UpgradeUrl = "https://admin.vendor.example/api/platform/upgrade/latest";
        public const string ReferrerUrl = "https://admin.vendor.example/api/platform/users/referrers";

        public const string TryAccount = "TRIAL_ACCOUNT";
        public const string TryPassword = "TRIAL_PASSWORD";

        public const string FONT = "宋体";

        //下载指定数据条数
        public const string QueryStat = "Lcyg-Query-Stat";//单据状态
        public const string QueryCount = "Lcyg-Query-Count";//单据数量
        public const string RequestItems = "Lcyg-Request-Items";//要查询的患者机构信息集
        /// <summary>
        /// The flags are strings, not numbers, so "1" and "0" must be compared as text; VALID
        /// shares YES's value.
        /// </summary>
        public const string YES = "1";
        public const string NO = "0";
        public const string VALID = "1";

        //通用名称
        public const decimal MaxPayMoney = 9999999.99m;//最大交易金额
        public const decimal MaxSaleWeight = 99999.9m;//二磅秤最大称重数量
        public const decimal MaxPrice = 9999.99m;//最大单价
        public const string MONEY_SYMBOL = "￥";
        /// <summary>
        /// Unlike the consts, this is a writable static brush that is built when the class is first
        /// initialised, and WPF lets an unfrozen brush be used only on the thread that created it.
        /// </summary>
        public static SolidColorBrush ModifyColor = new SolidColorBrush(Color.FromRgb(58, 102, 211));//修改后商品的颜色
        public const string VIP_PRICE = "客户价";
        public const string INVENTORY = "库存";

        public const string IMAGE_BASE_PATH = "Resources/images/";
        public const string IMAGE_WXACODE_PATH = "Resources/wxacode/";

        //会员相关
        public const string NON_VIP_WITH_CODE = "临时客户(0000)";
        public const string NON_VIP = "临时客户";
        public const string NON_VIP_MOBILE_PHONE = "00123456789";
        public const string SELECT_VIP = "选择客户";
        public const string DEFAULT_CODE = "0000";

        //付款方式
        public const string PAY_MODE_XJ = "现金";
        public const string PAY_MODE_SZ = "赊账";
        public const string PAY_MODE_WZF = "微支付";
        public const string PAY_MODE_ZFB = "支付宝";
        public const string PAY_MODE_YLK = "银联卡";
        public const string PAY_MODE_YE = "充值卡";
        public const string PAY_MODE_ZH = "组合支付";
        public const string PAY_MODE_BACK_SALE = "返回收银";

        /// <summary>
        /// Each code pairs with the display name of the same suffix above; PAY_MODE_ZH and
        /// PAY_MODE_BACK_SALE have no code.
        /// </summary>
        public const string PAY_MODE_XJ_CODE = "XJ";
        public const string PAY_MODE_SZ_CODE = "SZ";
        public const string PAY_MODE_WZF_CODE = "WZF";
        public const string PAY_MODE_ZFB_CODE = "ZFB";
        public const string PAY_MODE_YLK_CODE = "YLK";
        public const string PAY_MODE_YE_CODE = "YE";

        //弹出框名称
        public const string SYSTEM_ALERT_TITLE = "系统提示";

        //弹出内容
        public const string CANNOT_ZERO = "{0}不能为0！";
        public const string CONFIRM_REJECT_ORDER = "确定作废该单据吗？";
        public const string REJECT_ORDER_OK = "作废成功！";
        public const string JS_OK = "结算成功！";
        public const string CZ_OK = "充值成功！";
        public const string YF_OK = "预付成功！";
        public const string TK_OK = "退款成功！";

        /// <summary>
        /// The Unix epoch, written in the same layout as DATE_TIME_FORMAT.
        /// </summary>
        public const string NULL_DATE = "1970-01-01 00:00:00";

        //时间日期显示格式
        public const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";
        public const string DATE_FORMAT = "yyyy-MM-dd";
        public const string DATE_FORMAT_WITHOUT_YEAR = "MM-dd";
        public const string DATE_TIME_FORMAT_WITHOUT_YEAR = "MM-dd HH:mm:ss";
        public const string DATE_TIME_FORMAT_WITHOUT_YEAR_SECOND = "MM-dd HH:mm";
        public const string DATE_TIME_FORMAT_WITHOUT_SECOND = "yyyy-MM-dd HH:mm";
        public const string DATE_TIME_FORMAT_WITHOUT_DATE = "HH:mm:ss";

        /**
         * Token超时/失效业务流水号
         */
        public const string TokenTimeoutFlag = "login.000000";

        /**
         * 租户登录失败业务流水号（租户未找到、租户未启用）
         */
        public const string TenantLoginFailedFlag = "login.000003";


        /**
         * 请求超时
         */
        public const string RequestTimeoutFlag = "RequestTimeout";

        /**
        * 设备ID前缀
        */
        public const string DevicePrefix = "P@";

        /// <summary>
        /// These count limits are ints, while the money, weight and price limits above are
        /// decimals.
        /// </summary>
        public const int MaxSaleCount = 99999;
        public const int MaxSupplyCount = 999999;

        /**
         * 上报失败，门店挂起标识
         */
        public const string SyncOutError = "sync.000000";

        /**
        * 批量上报门店状态异常
        */
        public const string SyncBatchOutStateError = "sync_batch.000001";

        /**
         * 上报失败，门店状态异常标识
         */
        public const string SyncOutStateError = "sync.000001";

        /**
         * 上报失败，门店失败次数大于10次标识
         */
        public const string SyncOutRetryError = "sync.000002";

        /**
         * 上报失败，请联系客服处理
         */
        public const string CustomizedSyncOutError = "sync.9999999";

        /**
         * 数据已存在业务流水号
         */
        public const string DataExistError = "data.000001";

        /**
         * 单据已被退货
         */
        public const string DocumentHasBeenRejectedError = "document.000001";

        // Result Map Others key
        public const string ResultOthersStateKey = "state";

        /// <summary>
        /// Both versions are strings, so comparing them as text would put "100" before "99".
        /// </summary>
        public const string InnerVersion = "100";

        public const string SoftwareVersion = "1.0.0";

        /// <summary>
        /// The tenant type is the string "9", not a number.
        /// </summary>
        public const string TenantType = "9";

        /// <summary>
        /// The values are camelCase key names.
        /// </summary>
        public const string ACCOUNT_BALANCE = "accountBalance";
        public const string TIME_ACCOUNT_BALANCE = "timeAccountBalance";
        public const string REJECTED_TIME = "rejectedTime";

        public const string LoginQrCodeExpiredCode = "client_login.000001";
        public const string LoginQrCodeNotLoginCode = "client_login.100001";

        public const string SessionTimeoutCode = "session.000000";

        public const string AccountClearCode = "account_clear.000001";

        /// <summary>
        /// The \r\n splits this message onto two lines when it is shown.
        /// </summary>
        public const string NoDataError = "缺少返回信息\r\n请联系管理员！";
        public const string AccountClearMsg = "账户已清空  请重新登录！";



        /**
        * 默认分页数
        */
        public const int DefaultPageSize = 20;
    }
}
