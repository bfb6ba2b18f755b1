/*
 * Reads and deletes supplier rows and supply-batch summaries in the SQLite store through the
 * shared SqliteHelper instance, mapping columns onto Supplier or SupplyBatch objects. Each method
 * runs one independent statement, so no state is kept and no call order is needed. Lookups by id
 * return early on a blank argument without querying.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using ValriRa.common;
using ValriRa.supply.model;
using ValriRa.tenant.model;

namespace ValriRa.supply.service
{
    public static class SupplierService
    {
        public static List<Supplier> SelectAll(int supplierRole)
        {

            return SqliteHelper.Instance.Query<Supplier>("select * from t_supplier where supplier_role = @sr order by px asc", new SQLiteParameter("@sr", supplierRole));

        }
        /// <summary>
        /// Returns only suppliers that appear in at least one batch whose supplier_role is 1. Each
        /// one carries hidden_product_count, the number of its products with enable_flag 0. The
        /// LEFT JOIN keeps suppliers with no such products, and they get a count of 0.
        /// </summary>
        public static List<Supplier> SelectHz()
        {

            return SqliteHelper.Instance.Query<Supplier>(@"SELECT s.*, COUNT(p.id) AS hidden_product_count from t_supplier s LEFT JOIN t_product p ON p.supplier_id = s.id AND p.enable_flag = 0 WHERE s.id IN (SELECT distinct supplier_id FROM t_supply_batch where supplier_role = 1) GROUP BY s.id ORDER BY s.px ASC");

        }

        /// <summary>
        /// Counts products with enable_flag 0 per batch in the same way, for batches whose role is
        /// 2. The direction of the id ordering is the text returned by TenantConfig.GetBatchSort(),
        /// which is concatenated into the SQL rather than bound as a parameter.
        /// </summary>
        public static List<SupplyBatch> SelectGsSupplyBatch()
        {

            return SqliteHelper.Instance.Query<SupplyBatch>(@"SELECT s.*, COUNT(p.id) AS hidden_product_count FROM t_supply_batch s LEFT JOIN t_product p ON p.supply_batch_id = s.id AND p.enable_flag = 0 WHERE s.supplier_role = 2 GROUP BY s.id ORDER BY s.id " + TenantConfig.GetBatchSort());

        }
        /// <summary>
        /// Yields one object per batch row of an enabled role-2 supplier. The id column holds the
        /// batch id (sp.id), not the supplier id, while code, name and phone come from the supplier
        /// row.
        /// </summary>
        public static List<Supplier> SelectAllGsSupply()
        {

            return SqliteHelper.Instance.Query<Supplier>("SELECT\tsp.id,\ts.supplier_code,\ts.supplier_name,\ts.mobile_phone FROM\tt_supplier s\tINNER JOIN t_supply_batch sp ON s.id = sp.supplier_id \tAND s.enable_flag = 1 WHERE\ts.supplier_role = 2");

        }
        public static Supplier SelectById(string supplierId)
        {
            if (string.IsNullOrWhiteSpace(supplierId))
                return null;
            List<Supplier> list = SqliteHelper.Instance.Query<Supplier>("select * from t_supplier where id = @supplierId", new SQLiteParameter("@supplierId", supplierId));
            if (list != null && list.Count > 0)
                return list[0];
            return null;
        }
        /// <summary>
        /// A blank id, or a scalar that comes back null as when no row matches, yields 0.00.
        /// </summary>
        public static decimal SelectAccountBalance(string supplierId)
        {
            if (string.IsNullOrWhiteSpace(supplierId))
                return 0.00M;
            object obj = SqliteHelper.Instance.ExecuteScalar("select account_balance from t_supplier where id = @supplierId", new SQLiteParameter("@supplierId", supplierId));
            if (obj != null)
            {
                return Convert.ToDecimal(obj);
            }
            return 0.00M;
        }
        public static int DeleteById(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return 0;
            return SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_supplier WHERE id = @id", new SQLiteParameter("@id", id));
        }
    }
}
