/*
 * Tenant-wide settings live as key/value rows of t_tenant_config. The key names are constants, and
 * static helpers turn the raw strings into flags, sort words or labels. Every read and write goes
 * through ParamCacheUtils with the table name t_tenant_config, so all helpers share that one
 * store. The weight-unit helpers add a fallback chain: the cached value, then a direct SQLite
 * query, then an HTTP call, writing any value they find back with Set. Defaults differ per key:
 * some treat a blank value as on, others as off.
 */
using ValriRa.common;
using ValriRa.common.annotation;
using ValriRa.common.cache;

namespace ValriRa.tenant.model
{
    /// <summary>
    /// Mapped to table t_tenant_config; each row is one setting, identified by the Key primary key.
    /// </summary>
    [ByTable(Table = "t_tenant_config")]
    public class TenantConfig
    {
        [ByTable(Column = "key", PrimaryKey = true)]
        public string Key { get; set; }

        [ByTable(Column = "value")]
        public string Value { get; set; }

        /// <summary>
        /// Key names passed to Get and Set; each string must match the text stored in the key
        /// column.
        /// </summary>
        public const string ExportVipInfo = "EXPORT_VIP_INFO";

        //导出供应商信息
        public const string ExportGsInfo = "EXPORT_GS_INFO";

        //导出已合找客户信息
        public const string ExportHzInfo = "EXPORT_HZ_INFO";

        //弥零类型
        public const string MlType = "ML_TYPE";

        //销售数量精度至
        public const string ProductWeightUnit = "PRODUCT_WEIGHT_UNIT";

        //是否允许开单负库存
        public const string AllowNegativeInventory = "ALLOW_NEGATIVE_INVENTORY";

        //是否允许销售免金额
        public const string AllowFreePrice = "ALLOW_FREE_PRICE";

        //销售负库存提示
        public const string NegativePrompt = "NEGATIVE_PROMPT";

        //租户创建时间
        public const string CreateDate = "CREATE_DATE";

        //租户过期时间
        public const string ExpireDate = "EXPIRE_DATE";

        //筐/件
        public const string AllowBasket = "ALLOW_BASKET";

        //合找开关
        public const string AllowHz = "ALLOW_HZ";

        //批次排序
        public const string BatchSort = "BATCH_SORT";

        //是否允许显示附加费
        public const string AllowExtra = "ALLOW_EXTRA";

        //是否允许显示去皮
        public const string AllowPeel = "ALLOW_PEEL";

        //附加费别名
        public const string ExtraName = "EXTRA_NAME";

        //重量单位 斤
        public const string WeightUnitJinCode = "1";

        //重量单位 Kg
        public const string WeightUnitKgCode = "2";


        /// <summary>
        /// Returns true whatever the stored settings hold; it reads no key.
        /// </summary>
        public static bool AllowEmployeeLogin()
        {
            return true;
        }

        /// <summary>
        /// Same lookup as Get(MlType), returning the raw string with no default applied.
        /// </summary>
        public static string GetMlType()
        {
            return ParamCacheUtils.Get(MlType, "t_tenant_config");
        }

        public static string GetExtraName()
        {
            var Name = Get(ExtraName);
            // A null, empty or whitespace-only setting falls back to the built-in label 附加费.
            if (string.IsNullOrWhiteSpace(Name))
            {
                Name = "附加费";
            }

            return Name;
        }
        
        //获取重量单位 编码
        public static string GetProductWeightUnitCode()
        {
            var unit = ParamCacheUtils.Get(ProductWeightUnit, "t_tenant_config");
            // "0" counts as unset just like a blank value, so a stored "0" still triggers the
            // SQLite and HTTP fallbacks.
            if (string.IsNullOrWhiteSpace(unit) || unit == "0")
            {
                //数据库查询
                string sql = "select value from t_tenant_config where key = 'PRODUCT_WEIGHT_UNIT'";
                // Queries SQLite directly with a fixed key instead of going through
                // ParamCacheUtils; the cast expects a string result.
                string vvv = (string) SqliteHelper.Instance.ExecuteScalar(sql);
                if (string.IsNullOrWhiteSpace(vvv) || vvv == "0")
                {
                    //网络请求获取
                    var res = ByHttpClient.Get<string>("/platform/tenant/config/PRODUCT_WEIGHT_UNIT");
                    // Only a response Code of "1" is accepted; otherwise unit keeps the blank or
                    // "0" value from the cache, and that value is returned.
                    if (res.Code == "1")
                    {
                        unit = res.Data;
                        //插入SQLite
                        TenantConfig.Set(TenantConfig.ProductWeightUnit, unit);
                    }
                }
                else
                {
                    //插入SQLite
                    unit = vvv;
                    // The SQLite value is stored through Set under the same key and table that Get
                    // reads.
                    TenantConfig.Set(TenantConfig.ProductWeightUnit, unit);
                }
            }
            // Returns the raw code, e.g. "1" or "2", which matches WeightUnitJinCode or
            // WeightUnitKgCode when the setting holds one of them.
            return unit;
        }

        //获取重量单位
        public static string GetProductWeightUnit()
        {
            // Resolves the code through the same cache, SQLite and HTTP chain as
            // GetProductWeightUnitCode, including the write-back through Set.
            var unit = ParamCacheUtils.Get(ProductWeightUnit, "t_tenant_config");
            if (string.IsNullOrWhiteSpace(unit) || unit == "0")
            {
                //数据库查询
                string sql = "select value from t_tenant_config where key = 'PRODUCT_WEIGHT_UNIT'";
                string vvv = (string) SqliteHelper.Instance.ExecuteScalar(sql);
                if (string.IsNullOrWhiteSpace(vvv) || vvv == "0")
                {
                    //网络请求获取
                    var res = ByHttpClient.Get<string>("/platform/tenant/config/PRODUCT_WEIGHT_UNIT");
                    if (res.Code == "1")
                    {
                        unit = res.Data;
                        //插入SQLite
                        TenantConfig.Set(TenantConfig.ProductWeightUnit, unit);
                    }
                }
                else
                {
                    //插入SQLite
                    unit = vvv;
                    TenantConfig.Set(TenantConfig.ProductWeightUnit, unit);
                }
            }
            // Maps the code to a display unit: "1" gives 斤, "2" gives Kg, and any other or
            // unresolved value gives an empty string.
            if (unit == WeightUnitJinCode)
            {
                return "斤";
            }
            else if (unit == WeightUnitKgCode)
            {
                return "Kg";
            }
            return "";
        }

        //是否允许开单负库存，默认允许
        public static bool AllowNegative()
        {
            // Returns true regardless of the ALLOW_NEGATIVE_INVENTORY setting.
            return true;
        }

        public static bool AllowNegativePrompt()
        {
            string v = Get(NegativePrompt);
            // Blank means enabled: null, "" and "1" give true, while "0" or any other text gives
            // false.
            return string.IsNullOrWhiteSpace(v) || v == "1";
        }


        //是否允许销售免单价
        public static bool AllowSaleFreePrice()
        {
            // Unlike the prompt flag, a missing value means off here; only the exact string "1"
            // enables it.
            return Get(AllowFreePrice) == "1";
        }

        //是否开启合找
        public static bool GetAllowHz()
        {
            string v = Get(AllowHz);
            // Defaults to enabled when the key has no value, the same rule as AllowNegativePrompt.
            return string.IsNullOrWhiteSpace(v) || v == "1";
        }

        /**
         * 获取批次排序
         */
        public static string GetBatchSort()
        {
            string v = Get(BatchSort);
            // "1" selects "desc"; any other value, including null or blank, yields "asc".
            if (v == "1") return "desc";
            return "asc";
        }


        /// <summary>
        /// Central read used by most helpers; each key is looked up under the table name
        /// t_tenant_config.
        /// </summary>
        public static string Get(string key)
        {
            return ParamCacheUtils.Get(key, "t_tenant_config");
        }


        public static void Set(string key, string value)
        {
            // Pairs with Get by using the same table name, so both address the same key space.
            ParamCacheUtils.Set(key, value, "t_tenant_config");
        }
    }
}
