/*
 * Caches string parameters read from three SQLite key/value tables, keeping one concurrent
 * dictionary per table. Get serves a cached value when it is non-empty and otherwise reads the
 * table and stores the result. Set calls Get to decide between UPDATE and INSERT, then writes both
 * the cache and the database. Clear empties only the in-memory maps, so later reads go back to the
 * database.
 */
using System;
using System.Collections.Concurrent;
using System.Data.SQLite;
using static ValriRa.common.SqliteHelper;

namespace ValriRa.common.cache
{
    public static class ParamCacheUtils
    {

        public const string SystemParamTable = "t_system_param"; 
        public const string TenantConfigTable = "t_tenant_config"; 
        public const string PrintConfigTable = "t_print_config"; 


        private static readonly ConcurrentDictionary<string, string> SystemParamMap = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string> TenantConfigMap = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string> PrintConfigMap = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// A key cached as null or an empty string is read from the database again on every call. A
        /// missing row therefore costs a query each time, and its result (null) is stored again.
        /// </summary>
        public static string Get(string key,string table)
        {
            var map = GetCacheMap(table);
            if (map.ContainsKey(key))
            {
                if (!String.IsNullOrEmpty(map[key])) return  map[key];
            }
            // The table name is concatenated into the SQL while the key is bound as a parameter,
            // so only the table constants above should be passed in.
            var value = (string)Instance.ExecuteScalar("select value from "+ table +" where key = @key",
                new[] { new SQLiteParameter("@key", key) });
            map[key] = value;
            return value;
        }

        public static void Set(string key,string value,string table)
        {
            var cacheMap = GetCacheMap(table);
            string sql;
            // The existence check goes through Get, so for an uncached key this runs one SELECT
            // before the write.
            if (Get(key, table) != null)
            {
                sql = "Update {0} set value = @value where key = @key";
            }
            else
            {
                sql = "Insert into {0} (key, value) values(@key, @value)";
            }
            // The cache is updated before the statement runs, so if the write fails the cache
            // holds a value the table may not have.
            cacheMap[key] = value;
            Instance.ExecuteNonQuery(String.Format(sql,table),
                new[] { new SQLiteParameter("@key", key), new SQLiteParameter("@value", value) });
        }

        public static void Clear()
        {
            SystemParamMap.Clear();
            TenantConfigMap.Clear();
            PrintConfigMap.Clear();
        }

        /// <summary>
        /// Only the three table constants are recognised. Any other name returns null, which Get
        /// and Set then dereference.
        /// </summary>
        private static ConcurrentDictionary<string, string> GetCacheMap(string table)
        {
            switch (table)
            {
                case SystemParamTable:
                    return SystemParamMap;
                case PrintConfigTable:
                    return PrintConfigMap;
                case TenantConfigTable:
                    return TenantConfigMap;
            }

            return null;
        }
    }
}
