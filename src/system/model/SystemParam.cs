/*
 * Maps the key/value rows of the "t_system_param" table and offers static lookups for application
 * settings. Get and Set pass a key and that table name to ParamCacheUtils. GetConfig instead reads
 * a child element of the root of config.xml in the application's base directory, and it reloads
 * the file on every call. GetUrl and GetUpgradeUrl try the cached parameter first, then
 * config.xml, then a built-in default. GetCompanyUrl skips the cache and checks only config.xml
 * before its default.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ValriRa.common.annotation;
using ValriRa.common.cache;

namespace ValriRa.system.model
{
    /// <summary>
    /// The table name here must match the literal passed to ParamCacheUtils in Get, Set, GetUrl and
    /// GetUpgradeUrl, or lookups would target a different table.
    /// </summary>
    [ByTable(Table = "t_system_param")]
    public class SystemParam
    {
        /// <summary>
        /// These constants are the key strings passed to Get and Set; for the URL lookups below
        /// they are also the element names looked for under the root of config.xml.
        /// </summary>
        public const string InnerVersion = "inner_version";
        public const string WindowBackground = "window_background";
        public const string CurrentEmployeeCode = "employee_code";
        public const string CurrentEmployeeId = "employee_id";
        public const string CurrentLoginTime = "login_time";
        public const string LastRequestTime = "last_request_time";

        public const string TenantPassword = "password";
        public const string DeviceCode = "device_code";
        public const string Mac = "mac";

        public const string Username = "username";
        public const string TenantOpenId = "tenant_open_id";
        public const string LastSyncTime = "last_sync_time";
        public const string LastNoticeTime = "last_notice_time";
        public const string NoticeUrl = "announcement_url";
        public const string NoticeCountUrl = "announcement_count_url";

        public const string CompanyName = "company_name";
        public const string AppName = "app_name";
        public const string Version = "version";
        public const string Address = "address";
        public const string Email = "email";
        public const string Telephone = "telephone";
        public const string Url = "url";
        public const string ImageUrl = "image_url";
        public const string FileUrl = "file_url";
        public const string MqttUrl = "mqtt_url";
        public const string CompanyUrl = "company_url";
        public const string MqttUsername = "mqtt_username";
        public const string MqttPassword = "mqtt_password";
        public const string UpgradeUrl = "upgrade_url";
        public const string ClientIpUrl = "client_ip_url";
        public const string BackendForwardUrl = "backend_forward_url";
        public const string FreeTime = "free_time";
        public const string MsgCount = "msg_count";
        public const string RejectTime = "reject_time";
        public const string JsRejectTime = "js_reject_time";
        public const string Qq = "qq";
        public const string Wechat = "wechat";
        public const string DefaultProvince = "default_province";
        public const string CarNoFirstLetter = "car_no_first_letter";
        public const string ShowGuide = "show_guide";
        public const string HsType = "hs_type";
        public const string SjType = "sj_type";
        public const string CarNoType = "car_no_type";

        private string _key;
        private string _value;

        public SystemParam()
        {
        }

        public SystemParam(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Marked as the primary key, so each parameter key names at most one row.
        /// </summary>
        [ByTable(Column = "key", PrimaryKey = true)]
        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        [ByTable(Column = "value")]
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// Returns whatever ParamCacheUtils gives for this key in the system parameter table;
        /// callers below treat null, empty or whitespace as not set.
        /// </summary>
        public static string Get(string key)
        {
            return ParamCacheUtils.Get(key, "t_system_param");
        }

        public static void Set(string key, string value)
        {
            ParamCacheUtils.Set(key, value, "t_system_param");
        }

        /// <summary>
        /// Overwritten on every GetCompanyUrl call, so it keeps only the last result and does not
        /// spare a file read.
        /// </summary>
        private static string _companyUrl;

        /// <summary>
        /// Never consults the parameter table; a blank or whitespace-only config value falls back
        /// to the built-in default the same way a missing one does.
        /// </summary>
        public static string GetCompanyUrl()
        {
            _companyUrl = GetConfig(CompanyUrl);
            if (string.IsNullOrWhiteSpace(_companyUrl)) _companyUrl = "https://www.vendor.example";
            return _companyUrl;
        }

        /// <summary>
        /// Example: if the cached value is "  " and config.xml has no upgrade_url element, both
        /// checks see blank or null, so the built-in default is returned.
        /// </summary>
        public static string GetUpgradeUrl()
        {
            var upgradeUrl = ParamCacheUtils.Get(UpgradeUrl, "t_system_param");
            if (string.IsNullOrWhiteSpace(upgradeUrl))
            {
                upgradeUrl = GetConfig(UpgradeUrl);
            }
            if (string.IsNullOrWhiteSpace(upgradeUrl)) upgradeUrl = "https://updates.vendor.example/api/platform/upgrade/latest";
            return upgradeUrl;
        }

        public static string GetUrl()
        {
            var url = ParamCacheUtils.Get(Url, "t_system_param");
            if (string.IsNullOrWhiteSpace(url))
            {
                url = GetConfig(Url);
            }
            if (string.IsNullOrWhiteSpace(url)) url = "https://app.vendor.example";
            return url;
        }

        /// <summary>
        /// Returns the trimmed-free text of the first direct child of the root whose name equals
        /// key, matched case-sensitively; it returns null when the file cannot be read, the root or
        /// element is absent, or the text is blank.
        /// </summary>
        public static string GetConfig(string key)
        {
            try
            {
                // DTDs are ignored and no resolver is set, so the reader does not fetch external
                // references named in the file.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                XDocument document;
                using (var reader = XmlReader.Create(AppDomain.CurrentDomain.BaseDirectory + "config.xml", settings))
                {
                    document = XDocument.Load(reader);
                }
                if (document.Root != null)
                {
                    var element = document.Root.Element(key);
                    if (element != null)
                    {
                        // Value joins the text of all descendant nodes, so nested markup inside
                        // the element is flattened into one string.
                        var value = element.Value;
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            return value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is only logged, so to the caller a missing or malformed config.xml
                // looks the same as an absent key.
                app.App.log.Error(e.Message);
                app.App.log.Error(e.StackTrace);
            }
            return null;
        }
    }
}
