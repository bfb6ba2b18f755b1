/*
 * Builds and runs SQLite queries over t_sale that count and page sale records, always restricted
 * to rows with state 1. Records are filtered by document type, optional VIP code or name, and an
 * optional recorded-time range. Both methods assemble the same filter text and parameter list the
 * same way, so SelectCount's total matches the rows SelectOrders can page through, and a change to
 * one filter must be made in both. SelectOrders also joins supplier and employee tables for
 * display fields.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.sale.model;


namespace ValriRa.sale.service
{
    /// <summary>
    /// 销售服务
    /// </summary>
    public static class SaleService
    {
        /// <summary>
        /// 获取销售数量
        /// </summary>
        public static long SelectCount(string[] documentTypes, string vipName, string vipCode, DateTime? startTime, DateTime? endTime)
        {
            // A null or empty type list matches nothing, so no query is sent and the count is
            // zero.
            if (documentTypes == null || documentTypes.Length <= 0)
                return 0;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            StringBuilder sbTypes = new StringBuilder("s.document_type");
            // Each type gets its own numbered parameter: types {"A","B"} give "s.document_type in
            // (@type0,@type1)", while a single type gives "s.document_type = @type0".
            if (documentTypes.Length > 1)
            {
                sbTypes.Append(" in (");
                for (int i = 0; i < documentTypes.Length; i++)
                {
                    sbTypes.Append("@type").Append(i);
                    parameters.Add(new SQLiteParameter("@type" + i) { Value = documentTypes[i] });
                    if (i != documentTypes.Length - 1)
                    {
                        sbTypes.Append(",");
                    }
                }
                sbTypes.Append(")");
            }
            else
            {
                sbTypes.Append(" = @type0");
                parameters.Add(new SQLiteParameter("@type0") { Value = documentTypes[0] });
            }

            // Time bounds are written into the SQL text as quoted strings produced by
            // DateTimeUtils.GetDate, and a null bound adds no condition.
            string strSTime = startTime != null ? " and s.recorded_time >= '" + DateTimeUtils.GetDate((DateTime)startTime, 1) + "'" : "";
            string strETime = endTime != null ? " and s.recorded_time <= '" + DateTimeUtils.GetDate((DateTime)endTime, 2) + "'" : "";
            string vipCodeCondition = string.IsNullOrEmpty(vipCode) ? "" : " and v.vip_code like @vipCode";
            string vipNameCondition = string.IsNullOrEmpty(vipName) ? "" : " and v.vip_name like @vipName";
            // VIP filters match substrings: a code of "12" becomes the LIKE pattern "%12%".
            if (!string.IsNullOrEmpty(vipCode))
                parameters.Add(new SQLiteParameter("@vipCode") { Value = "%" + vipCode + "%" });
            if (!string.IsNullOrEmpty(vipName))
                parameters.Add(new SQLiteParameter("@vipName") { Value = "%" + vipName + "%" });
            string sql;
            // t_vip is joined only when a VIP condition refers to its columns; otherwise the count
            // reads t_sale alone.
            if (string.IsNullOrEmpty(vipName) && string.IsNullOrEmpty(vipCode))
            {
                sql = "select count(1) from t_sale s where " + sbTypes + " and s.state = 1 " + strSTime + strETime;
            } else
            {
                sql = "select count(1) from t_sale s left join t_vip v on s.vip_id = v.id where " + sbTypes + " and s.state = 1 " + vipCodeCondition + vipNameCondition + strSTime + strETime;
            }
            
            // The scalar result is unboxed directly as long.
            return (long)SqliteHelper.Instance.ExecuteScalar(sql, parameters.ToArray());
        }


        /// <summary>
        /// 查询销售分页
        /// </summary>
        public static List<Sale> SelectOrders(string[] documentTypes, string vipName, string vipCode, DateTime? startTime, DateTime? endTime, long pageIndex, long pageSize)
        {
            // With no types, null is returned rather than an empty list.
            if (documentTypes == null || documentTypes.Length <= 0)
                return null;
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            StringBuilder sbTypes = new StringBuilder("s.document_type");
            if (documentTypes.Length > 1)
            {
                sbTypes.Append(" in (");
                for (int i = 0; i < documentTypes.Length; i++)
                {
                    sbTypes.Append("@type").Append(i);
                    parameters.Add(new SQLiteParameter("@type" + i) { Value = documentTypes[i] });
                    if (i != documentTypes.Length - 1)
                    {
                        sbTypes.Append(",");
                    }
                }
                sbTypes.Append(")");
            }
            else
            {
                sbTypes.Append(" = @type0");
                parameters.Add(new SQLiteParameter("@type0") { Value = documentTypes[0] });
            }

            string strSTime = startTime != null ? " and s.recorded_time >= '" + DateTimeUtils.GetDate((DateTime)startTime, 1) + "'" : "";
            string strETime = endTime != null ? " and s.recorded_time <= '" + DateTimeUtils.GetDate((DateTime)endTime, 2) + "'" : "";
            string vipCodeCondition = string.IsNullOrEmpty(vipCode) ? "" : " and v.vip_code like @vipCode";
            string vipNameCondition = string.IsNullOrEmpty(vipName) ? "" : " and v.vip_name like @vipName";
            if (!string.IsNullOrEmpty(vipCode))
                parameters.Add(new SQLiteParameter("@vipCode") { Value = "%" + vipCode + "%" });
            if (!string.IsNullOrEmpty(vipName))
                parameters.Add(new SQLiteParameter("@vipName") { Value = "%" + vipName + "%" });

            // pageIndex is bound as the LIMIT offset and pageSize as the row count, so pageIndex
            // 20 with pageSize 10 returns rows 21 to 30 of the ordered result.
            SQLiteParameter start = new SQLiteParameter("@start") { Value = pageIndex},
                pSize = new SQLiteParameter("@PageSize"){ Value = pageSize};
            parameters.Add(start);
            parameters.Add(pSize);
            SqliteHelper sqlite = SqliteHelper.Instance;
            // Left joins keep sales that have no VIP, supplier or employee, leaving those columns
            // null. Ordering by recorded_time descending before LIMIT makes each page run newest
            // first.
            string sql = "select s.*, sp.supplier_name, sp.supplier_code, v.vip_code, v.vip_name, " +
                "v.mobile_phone, e.employee_code, e.employee_name from t_sale s left join t_vip v on s.vip_id = v.id " +
                "left join t_supplier sp on s.supplier_id = sp.id left join t_employee e on s.created_user = e.id " +
                "where " + sbTypes + " and s.state = 1 " + vipCodeCondition + vipNameCondition + strSTime + strETime + " order by s.recorded_time desc limit @start, @PageSize";

            return sqlite.Query<Sale>(sql, parameters.ToArray());
        }
    }
}
