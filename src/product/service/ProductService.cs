/*
 * Reads and deletes product data in the local SQLite database through the shared SqliteHelper
 * instance, passing each input value as a SQLiteParameter. The product queries join t_product to
 * its supply batch, template, package and supplier. Their inner join on the batch keeps only
 * products whose batch state equals the given OrderStateEnum code. The two supplier-based queries
 * order batches by the tenant's batch sort setting, which is read again on each call.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.inventory.model;
using ValriRa.product.model;
using ValriRa.supply.model;
using ValriRa.tenant.model;

namespace ValriRa.product.service
{
    public class ProductService
    {
        /// <summary>
        /// The left join keeps templates that have no package, so product_package_name is null for
        /// them. Rows are ordered by product_code.
        /// </summary>
        public static List<ProductTemplate> SelectAllProducts()
        {
            return SqliteHelper.Instance.Query<ProductTemplate>(
                "SELECT pt.*, pp.product_package_name FROM t_product_template pt LEFT JOIN t_product_package pp ON pt.product_package_id = pp.id order by pt.product_code asc");
        }

        /// <summary>
        /// Rows are ordered by the px column, ascending.
        /// </summary>
        public static List<ProductType> SelectAllProductTypes()
        {
            return SqliteHelper.Instance.Query<ProductType>(
                "select * from t_product_type order by px asc");
        }

        /// <summary>
        /// Returns null for a blank id or when no row matches. If several rows match, the first one
        /// returned is used.
        /// </summary>
        public static ProductPackage SelectProductPackageById(string productPackageId)
        {
            if (string.IsNullOrWhiteSpace(productPackageId))
            {
                return null;
            }
            List<ProductPackage> datas = SqliteHelper.Instance.Query<ProductPackage>(
                "select * from t_product_package where id = @ppId",
                new SQLiteParameter("@ppId", productPackageId));
            // Checks for a null result as well as an empty list before indexing.
            if (datas != null && datas.Count > 0)
            {
                return datas[0];
            }

            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, when the batch id is blank or the state is null, so
        /// callers must check for null.
        /// </summary>
        public static List<Product> SelectAllProductsBySupplyBatchId(string supplyBatchId, OrderStateEnum orderStateEnum)
        {
            if (string.IsNullOrWhiteSpace(supplyBatchId) || orderStateEnum == null) return null;
            // The inner join drops products whose batch is missing or in another state. The left
            // joins leave template, package and supplier columns null when no match is found.
            // product_package_id is read from the package reached through the template.
            return SqliteHelper.Instance.Query<Product>(
                "SELECT p.*, " +
                "sb.batch_code as supply_batch_code, " +
                "sb.state as supply_batch_state, " +
                "s.supplier_role, " +
                "s.supplier_name, " +
                "sb.car_no, " +
                "sb.car_mode, " +
                "ptm.product_code, " +
                "ptm.product_name, " +
                "ptm.pinyin, " +
                "ptm.product_spec, " +
                "ptm.produce_address, " +
                "ptm.image_name, " +
                "pp.id as product_package_id, " +
                "pp.product_package_name " +
                "FROM t_product p " +
                "INNER JOIN t_supply_batch sb ON p.supply_batch_id = sb.id AND sb.state = @state " +
                "LEFT JOIN t_product_template ptm ON p.product_template_id = ptm.id " +
                "LEFT JOIN t_product_package pp ON ptm.product_package_id = pp.id " +
                "LEFT JOIN t_supplier s ON s.id = p.supplier_id " +
                "WHERE p.supply_batch_id = @supplyBatchId " +
                "ORDER BY ptm.product_code ASC",
                new SQLiteParameter("@supplyBatchId", supplyBatchId),
                new SQLiteParameter("@state", orderStateEnum.Code));
        }

        /// <summary>
        /// Same columns and joins as the batch query, but it covers every batch of one supplier
        /// that is in the given state.
        /// </summary>
        public static List<Product> SelectAllProducts(string supplierId, OrderStateEnum orderStateEnum)
        {
            string sql = TenantConfig.GetBatchSort();
            // Normalises the tenant setting so that only one of the two literals is concatenated
            // into the SQL. A value equal to DESC after trimming, ignoring case, gives DESC. For
            // example, " desc " becomes DESC, while null, "" or "down" become ASC.
            sql = sql != null && sql.Trim().Equals("DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            // This guard runs after the config read, so the setting is read even for input that is
            // then rejected with null.
            if (string.IsNullOrWhiteSpace(supplierId) || orderStateEnum == null) return null;
            return SqliteHelper.Instance.Query<Product>(
                "SELECT p.*, " +
                "sb.batch_code as supply_batch_code, " +
                "sb.state as supply_batch_state, " +
                "s.supplier_role, " +
                "s.supplier_name, " +
                "sb.car_no, " +
                "sb.car_mode, " +
                "ptm.product_code, " +
                "ptm.product_name, " +
                "ptm.pinyin, " +
                "ptm.product_spec, " +
                "ptm.produce_address, " +
                "ptm.image_name, " +
                "pp.id as product_package_id, " +
                "pp.product_package_name " +
                "FROM t_product p " +
                "INNER JOIN t_supply_batch sb ON p.supply_batch_id = sb.id AND sb.state = @state " +
                "LEFT JOIN t_product_template ptm ON p.product_template_id = ptm.id " +
                "LEFT JOIN t_product_package pp ON ptm.product_package_id = pp.id " +
                "LEFT JOIN t_supplier s ON s.id = p.supplier_id " +
                "WHERE p.supplier_id = @supplierId " +
                "ORDER BY p.supply_batch_id " + sql + ", ptm.product_code ASC",
                new SQLiteParameter("@supplierId", supplierId),
                new SQLiteParameter("@state", orderStateEnum.Code));
        }

        /// <summary>
        /// Has no blank or null guard: orderStateEnum must not be null, because its Code is read
        /// when the parameter is built. This query selects neither car_mode nor product_spec.
        /// </summary>
        public static List<InventoryProduct> SelectAllInventoryProducts(string supplierId, OrderStateEnum orderStateEnum)
        {
            string sql = TenantConfig.GetBatchSort();
            // Uses the same ASC/DESC normalisation as SelectAllProducts.
            sql = sql != null && sql.Trim().Equals("DESC", StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            return SqliteHelper.Instance.Query<InventoryProduct>(
                "SELECT p.*, " +
                "sb.batch_code as supply_batch_code, " +
                "sb.state as supply_batch_state, " +
                "s.supplier_role, " +
                "s.supplier_name, " +
                "sb.car_no, " +
                "ptm.product_code, " +
                "ptm.product_name, " +
                "ptm.pinyin, " +
                "ptm.produce_address, " +
                "ptm.image_name, " +
                "pp.id as product_package_id, " +
                "pp.product_package_name " +
                "FROM t_product p " +
                "INNER JOIN t_supply_batch sb ON p.supply_batch_id = sb.id AND sb.state = @state " +
                "LEFT JOIN t_product_template ptm ON p.product_template_id = ptm.id " +
                "LEFT JOIN t_product_package pp ON ptm.product_package_id = pp.id " +
                "LEFT JOIN t_supplier s ON s.id = p.supplier_id " +
                "WHERE p.supplier_id = @supplierId " +
                "ORDER BY p.supply_batch_id " + sql + ", ptm.product_code ASC",
                new SQLiteParameter("@supplierId", supplierId),
                new SQLiteParameter("@state", orderStateEnum.Code));
        }

        /// <summary>
        /// The batch order here is fixed to DESC and ignores the tenant setting. Every row shares
        /// the one batch id, so in effect rows come out in product_code order. orderStateEnum must
        /// not be null.
        /// </summary>
        public static List<InventoryProduct> SelectAllInventoryProductsBySupplyBatchId(string supplyBatchId, OrderStateEnum orderStateEnum)
        {
            return SqliteHelper.Instance.Query<InventoryProduct>(
                "SELECT p.*, " +
                "sb.batch_code as supply_batch_code, " +
                "sb.state as supply_batch_state, " +
                "s.supplier_role, " +
                "s.supplier_name, " +
                "sb.car_no, " +
                "ptm.product_code, " +
                "ptm.product_name, " +
                "ptm.pinyin, " +
                "ptm.produce_address, " +
                "ptm.image_name, " +
                "pp.id as product_package_id, " +
                "pp.product_package_name " +
                "FROM t_product p " +
                "INNER JOIN t_supply_batch sb ON p.supply_batch_id = sb.id AND sb.state = @state " +
                "LEFT JOIN t_product_template ptm ON p.product_template_id = ptm.id " +
                "LEFT JOIN t_product_package pp ON ptm.product_package_id = pp.id " +
                "LEFT JOIN t_supplier s ON s.id = p.supplier_id " +
                "WHERE p.supply_batch_id = @supplyBatchId " +
                "ORDER BY p.supply_batch_id DESC, ptm.product_code ASC",
                new SQLiteParameter("@supplyBatchId", supplyBatchId),
                new SQLiteParameter("@state", orderStateEnum.Code));
        }

        /// <summary>
        /// Counts only products whose supplier row exists and has the Gs role code, because of the
        /// inner join on t_supplier.
        /// </summary>
        public static long SelectSelfProductCount()
        {
            object o = SqliteHelper.Instance.ExecuteScalar(
                "SELECT COUNT(*)" +
                "FROM t_product p " +
                "INNER JOIN t_supplier s ON s.id = p.supplier_id AND s.supplier_role = @role",
                new SQLiteParameter("@role", SupplierRoleEnum.Gs.Code));
            // COUNT(*) yields a single row. SQLite returns that integer as a 64-bit value, which
            // is why it is cast to long. A null result counts as 0.
            if (o == null) return 0;
            return (long)o;
        }

        /// <summary>
        /// A blank id is silently ignored. Otherwise every product row of that batch is removed,
        /// and the affected count is discarded.
        /// </summary>
        public static void DeleteBySupplyBatchId(string batchId)
        {
            if (string.IsNullOrWhiteSpace(batchId)) return;
            SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_product WHERE supply_batch_id = @batchId",
                new SQLiteParameter("@batchId", batchId));
        }

        /// <summary>
        /// Returns the number of rows deleted. This is 0 for a blank id or when no template has
        /// that id.
        /// </summary>
        public static int DeleteProductTemplateById(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return 0;
            return SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_product_template WHERE id = @id",
                new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// Returns the number of package rows deleted. This is 0 for a blank id or no match.
        /// </summary>
        public static int DeleteProductPackageById(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return 0;
            return SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_product_package WHERE id = @id",
                new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// Returns the number of type rows deleted. This is 0 for a blank id or no match.
        /// </summary>
        public static int DeleteProductTypeById(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return 0;
            return SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_product_type WHERE id = @id",
                new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// Deletes one product row by its id and returns the affected count. This is 0 for a blank
        /// id or no match.
        /// </summary>
        public static int DeleteById(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return 0;
            return SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_product WHERE id = @id",
                new SQLiteParameter("@id", id));
        }
    }
}
