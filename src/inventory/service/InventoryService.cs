/*
 * Looks up one inventory record by id in SQLite, together with its supplier's name, code and
 * mobile phone. SelectWithDetailsById reuses that lookup and then fills ProductList with the
 * record's product rows, each with its template name, code and cost price.
 */
using System.Data.SQLite;
using ValriRa.common;
using ValriRa.inventory.model;

namespace ValriRa.inventory.service {
    /**
       * 库存服务
       */
    public class InventoryService {
        /// <summary>
        /// 根据库存ID查询
        /// </summary>
        public static Inventory SelectById(string id) {
            if (string.IsNullOrEmpty(id))
                return null;
            // The left join keeps the inventory row even when no supplier matches, leaving the
            // supplier columns NULL.
            string sql = "select d.*, su.supplier_name, su.supplier_code, su.mobile_phone as supplier_mobile_phone " +
                "from t_inventory d " +
                "left join t_supplier su on su.id = d.supplier_id where d.id = @id";
            var list = SqliteHelper.Instance.Query<Inventory>(sql, new SQLiteParameter[] { new SQLiteParameter("@id", id) });
            // Only the first matching row is returned; a null or empty result gives null.
            if (null != list && list.Count > 0) {
                return list[0];
            }
            return null;
        }

        public static Inventory SelectWithDetailsById(string id) {
            Inventory model = SelectById(id);
            if (null == model) {
                return null;
            }
            // Product rows are queried only after the header is found, so an unknown id returns
            // null.
            model.ProductList = SqliteHelper.Instance.Query<InventoryItem>(
                "select d.*, ptm.product_name, ptm.product_code, p.cost_price as product_cost_price " +
                "from t_inventory_product d " +
                "left join t_product p on d.product_id = p.id " +
                "left join t_product_template ptm on p.product_template_id = ptm.id " +
                "where d.inventory_id = @id",
                new SQLiteParameter[] { new SQLiteParameter("@id", id) });
            return model;
        }
    }
}
