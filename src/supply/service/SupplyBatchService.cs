/*
 * Queries, updates and deletes rows of t_supply_batch through the shared SqliteHelper instance.
 * Each static method runs one statement and keeps no state. An empty or blank id makes every
 * method return early without touching the database, so callers get null, false or no change.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.supply.model;

namespace ValriRa.supply.service 
{
    public class SupplyBatchService 
    {
        /// <summary>
        /// For an empty id this returns null rather than an empty list. Because the check is
        /// IsNullOrEmpty, a whitespace-only id still runs the query. Otherwise it returns the
        /// supplier's batches whose state is 1.
        /// </summary>
        public static List<SupplyBatch> GetCurrentSaleSupplyBySupplierId(string supplierId)
        {
            if (string.IsNullOrEmpty(supplierId))
                return null;
            return SqliteHelper.Instance.Query<SupplyBatch>(@"SELECT * FROM t_supply_batch WHERE supplier_id = @id and state = 1", new SQLiteParameter("@id", supplierId));
        }
        /// <summary>
        /// Builds a model holding only Id and the enum's Code as State, then hands it to the
        /// helper's Update. A null enum is ignored.
        /// </summary>
        public static void UpdateState(string id, OrderStateEnum orderStateEnum)
        {
            if (string.IsNullOrEmpty(id) || orderStateEnum == null)
                return;
            SupplyBatch model = new SupplyBatch {
                Id = id,
                State = orderStateEnum.Code
            };
            SqliteHelper.Instance.Update(model);
        }

        /// <summary>
        /// Both values must be non-blank, so this method cannot be used to clear car_no.
        /// </summary>
        public static void UpdateCarNo(string id, string carNo)
        {
            if (string.IsNullOrWhiteSpace(id) || string.IsNullOrWhiteSpace(carNo))
                return;
            SqliteHelper.Instance.ExecuteNonQuery("UPDATE t_supply_batch SET car_no = @carNo WHERE id = @id",
                new SQLiteParameter("@id", id), new SQLiteParameter("@carNo", carNo));
        }

        /// <summary>
        /// 根据供应过程id 删除
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteById(string id) 
        {
            if (string.IsNullOrWhiteSpace(id))
                return;
            SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_supply_batch WHERE id = @id", new SQLiteParameter("@id", id));
        }

        /// <summary>
        /// 供应商是否添加了商品
        /// </summary>
        /// <param name="supplierId"></param>
        /// <returns></returns>
        public static bool IsSupplierHasLandingProduct(string supplierId) 
        {
            if (string.IsNullOrWhiteSpace(supplierId))
            {
                return false;
            }
            List<SupplyBatch> list = SqliteHelper.Instance.Query<SupplyBatch>("SELECT supplier_id FROM t_supply_batch WHERE supplier_id = @supplierId limit 1", new SQLiteParameter("@supplierId",supplierId));
            if (list != null && list.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
