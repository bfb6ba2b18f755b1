/*
 * Static data-access methods over the t_vip SQLite table, all going through the shared
 * SqliteHelper.Instance with parameter-bound SQL. Reads return the full list, one member or a
 * balance, and the delete returns a row count. Blank ids return null or 0 before any query runs.
 */
using System;
using System.Collections.Generic;
using ValriRa.vip.model;

namespace ValriRa.vip.service
{
    public static class VipService
    {
        /// <summary>
        /// 查询vip列表
        /// </summary>
        /// <returns></returns>
        public static List<Vip> SelectAll()
        {
            // Rows come back sorted by px ascending.
            return common.SqliteHelper.Instance.Query<model.Vip>("select * from t_vip order by px asc");
        }

        /// <summary>
        /// 根据会员id查询会员
        /// </summary>
        /// <returns></returns>
        public static Vip SelectVipById(string vipId)
        {
            // Only null or empty is rejected here, so a whitespace-only id still reaches the
            // query.
            if (string.IsNullOrEmpty(vipId)) return null;
            List<model.Vip> list = ValriRa.common.SqliteHelper.Instance.Query<Vip>("select * from t_vip where id = @vipId", new System.Data.SQLite.SQLiteParameter("@vipId",vipId));
            // If several rows matched, only the first is returned.
            if (list != null && list.Count > 0)
                return list[0];
            return null;
        }

        /// <summary>
        /// 查询账户余额
        /// </summary>
        public static decimal SelectAccountBalance(string vipId)
        {
            if (string.IsNullOrWhiteSpace(vipId)) return 0;
            object o = common.SqliteHelper.Instance.ExecuteScalar("select account_balance from t_vip where id = @vipId", new System.Data.SQLite.SQLiteParameter("@vipId", vipId));
            // A null scalar means no matching row, giving 0, so a missing member looks like a zero
            // balance.
            if (o != null)
            {
                return Convert.ToDecimal(o);
            }
            return 0;
        }

        /// <summary>
        /// 根据id删除会员
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static int DeleteById(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return 0;
            // Returns the number of deleted rows, 0 when no id matches.
            return common.SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_vip WHERE id = @id", new System.Data.SQLite.SQLiteParameter("@id", id));
        }
    }
}
