/*
 * Holds the print settings as key/value rows of the t_print_config table, plus the string
 * constants that name those keys and their allowed values. Reads and writes go through the static
 * Get and Set, which pass the key and the table name to ParamCacheUtils. IsPrintItem and
 * IsPrintFunc build on Get to turn a stored value into an on/off switch. The static Source lists
 * pair each allowed value with a readable label, and their Ids equal the Const values, so a value
 * picked from a list can be compared with those constants.
 */
using System;
using System.Collections.Generic;
using ValriRa.common.annotation;
using ValriRa.common.cache;

namespace ValriRa.print.model
{
    /// <summary>
    /// Each instance is one row: Key holds a setting name such as DoPrint, and Value holds the text
    /// stored for it.
    /// </summary>
    [ByTable(Table = "t_print_config")]
    public class PrintConfig
    {
        #region 标准配置(以此开头的属性为配置常量)
        public const string DoPrint = "do_print";
        public const string PrintTimes = "print_times";
        public const string PrintSize = "print_size";
        public const string PrintWideSize = "print_wide_size";
        public const string PrinterName = "printer_name";
        public const string PrintFontSize = "print_font_size";
        public const string LastPrintDocumentType = "last_print_document_type";
        public const string LasePrintOrderId = "last_print_order_id";
        public const string PrintTenantTelephone = "print_tenant_telephone";
        public const string PrintTenantMobilePhone = "print_tenant_mobile_phone";
        public const string PrintHorizontal = "print_horizontal";
        public const string PrintVertical = "print_vertical";
        public const string PrintTenantSkCode = "print_tenant_sk_code";
        public const string PrintTenantWmCode = "print_tenant_wm_code";
        public const string PrintTenantAddress = "print_tenant_address";
        /// <summary>
        /// Unlike its neighbours, this holds the end of a key rather than a whole key, as its
        /// leading underscore shows.
        /// </summary>
        public const string PrintPageSizeSuffix = "_page_size";
        public const string PrintTicketMode = "print_ticket_mode";
        #endregion

        #region 票据项目(以此开头的属性为项目常量)
        /// <summary>
        /// Keys of ticket items. With IsPrintItem an unset key counts as switched on, so an item
        /// prints until it is stored with a value other than "1".
        /// </summary>
        public const string PrintShift = "print_shift";
        public const string PrintSaleCount = "print_sale_count";
        public const string PrintSalePrice = "print_sale_price";
        public const string PrintSaleMoney = "print_sale_money";
        public const string PrintXs = "print_xs";
        public const string PrintSj = "print_sj";
        public const string PrintZc = "print_zc";
        public const string PrintGd = "print_gd";
        public const string PrintXj = "print_xj";
        public const string PrintHs = "print_hs";
        public const string PrintVipJs = "print_vip_js";
        public const string PrintSupplierJs = "print_supplier_js";
        public const string PrintPd = "print_pd";
        public const string PrintSz = "print_sz";
        public const string PrintJs = "print_js";
        public const string PrintKz = "print_kz";
        public const string PrintYtk = "print_ytk";
        public const string PrintModify = "print_modify";
        public const string PrintZf = "print_zf";
        #endregion

        #region 配置的常量(以此开头的属性为值常量)
        /// <summary>
        /// Size values equal the Ids in PrintSizeSource ("1" to "3") and PrintWideSizeSource ("11"
        /// to "17"); for example "15" is the 241mm*93mm entry.
        /// </summary>
        public const string ConstPrintSize58 = "1";
        public const string ConstPrintSize76 = "2";
        public const string ConstPrintSize80 = "3";
        public const string ConstPrintSize148 = "17";
        public const string ConstPrintSize210 = "11";
        public const string ConstPrintSize241 = "12";
        public const string ConstPrintSize241280 = "13";
        public const string ConstPrintSize241140 = "14";
        public const string ConstPrintSize241093 = "15";
        public const string ConstPrintSize241000 = "16";
        /// <summary>
        /// These equal the PrintFontSizeSource Ids. "15" is also ConstPrintSize241093, so a value
        /// can only be read correctly together with the key it was stored under.
        /// </summary>
        public const string ConstPrintFontSizeBig = "15";
        public const string ConstPrintFontSizeNormal = "13.5";
        public const string ConstPrintFontSizeSmall = "12";
        /// <summary>
        /// The ticket-mode values have no matching Source list here, unlike the size and font
        /// values.
        /// </summary>
        public const string ConstPrintTicketModeNormal = "n";
        public const string ConstPrintTicketModeWidely = "w";
        #endregion

        private string key;
        /// <summary>
        /// Marked as the primary key, so there is one row per setting name.
        /// </summary>
        [ByTable(Column = "key", PrimaryKey = true)]
        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        private string value;
        [ByTable(Column = "value")]
        public string Value
        {
            get { return this.value; }
            // this.value is needed here because the field shares its name with the setter's
            // implicit value parameter.
            set { this.value = value; }
        }

        /// <summary>
        /// Looks up a setting under the t_print_config table name. The callers below treat a null
        /// or blank result as unset.
        /// </summary>
        public static string Get(string key)
        {
            return ParamCacheUtils.Get(key, "t_print_config");
        }

        /// <summary>
        /// Stores the value under the same table name that Get reads from, so a later Get with this
        /// key can see it.
        /// </summary>
        public static void Set(string key, string value)
        {
            ParamCacheUtils.Set(key, value, "t_print_config");
        }

        public static bool IsPrintItem(string item)
        {
            String printShift = PrintConfig.Get(item);
            // A blank or missing value means on. Otherwise only the exact string "1" is on, so
            // "0", "true" and " 1" all give false.
            return string.IsNullOrWhiteSpace(printShift) || printShift.Equals("1");
        }

        public static bool IsPrintFunc(string func)
        {
            // Uses the same rule as IsPrintItem: unset or exactly "1" gives true, and anything
            // else gives false.
            String switchVal = PrintConfig.Get(func);
            return string.IsNullOrWhiteSpace(switchVal) || switchVal.Equals("1");
        }

        /// <summary>
        /// Offers copy counts 1 to 3. static readonly fixes only the reference, so adding to or
        /// removing from these shared lists changes them for every caller.
        /// </summary>
        public static readonly List<PrintConfigModel> PrintTimesSource = new List<PrintConfigModel>() {
            new PrintConfigModel(){Id="1",Name="1"},
            new PrintConfigModel(){Id="2",Name="2"},
            new PrintConfigModel(){Id="3",Name="3"}
        };

        /// <summary>
        /// The entries are in display order, not Id order (15, 14, 13, 16, 12, 11, 17), so an
        /// entry's position in the list says nothing about its Id.
        /// </summary>
        public static readonly List<PrintConfigModel> PrintWideSizeSource = new List<PrintConfigModel>() {
            #region 宽幅打印机纸张类型
            new PrintConfigModel() { Id = "15", Name = "241mm*93mm(连续打印，三等分)" },
            new PrintConfigModel() { Id = "14", Name = "241mm*140mm(连续打印，二等分)" },
            new PrintConfigModel() { Id = "13", Name = "241mm*280mm(连续打印，一等分)" },
            new PrintConfigModel() { Id = "16", Name = "241mm(连续打印，打完即停)" },
            new PrintConfigModel() { Id = "12", Name = "241mm(连续打印，打印机自定义)" },
            new PrintConfigModel() { Id = "11", Name = "210mm(A4打印纸)" },
            new PrintConfigModel() { Id = "17", Name = "148mm(A5打印纸)" }
            #endregion
        };

        public static readonly List<PrintConfigModel> PrintSizeSource = new List<PrintConfigModel>() {
            #region 热敏打印机纸张类型
            new PrintConfigModel(){Id="1",Name="58mm"},
            new PrintConfigModel(){Id="2",Name="76mm"},
            new PrintConfigModel(){Id="3",Name="80mm"}
            #endregion
        };

        /// <summary>
        /// The Ids are font sizes written as text, for example "13.5" for 中, so a caller that needs
        /// a number must parse them.
        /// </summary>
        public static readonly List<PrintConfigModel> PrintFontSizeSource = new List<PrintConfigModel>() {
            #region 小结单打印字体大小
            new PrintConfigModel(){Id="15",Name="大"},
            new PrintConfigModel(){Id="13.5",Name="中"},
            new PrintConfigModel(){Id="12",Name="小"}
            #endregion
        };
    }

    /// <summary>
    /// The Id/Name pair held by the Source lists: Id can be compared with the Const values, and
    /// Name is the label shown for it.
    /// </summary>
    public sealed class PrintConfigModel
    {
        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
