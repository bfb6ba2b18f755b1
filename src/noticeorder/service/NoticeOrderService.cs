/*
 * Fetches pages of notice orders from a remote API and manages a local SQLite copy of orders and
 * their detail lines. A single-order lookup joins customer fields from t_vip, loads the order's
 * detail rows, and then RefactorProductList sets the display flags by walking those rows in their
 * returned order. The other methods count orders by state, find the oldest order in a state, and
 * delete orders, always removing detail rows by order id along with them.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.noticeorder.model;
using ValriRa.result;

namespace ValriRa.noticeorder.service
{
    public static class NoticeOrderService
    {
        public static Result<List<NoticeOrder>> RetrieveNoticeOrdersOnline(System.DateTime startTime, System.DateTime endTime, 
            long pageIndex, long pageSize)
        {
            // Each bound goes through DateTimeUtils.GetDate with its own mode and is parsed back
            // to a DateTime. It then becomes a day-start or day-end timestamp, so the query covers
            // whole days.
            var apiPath = "/tenant/notice-orders/web?sortType=desc&st=" + DateTimeUtils.GetDateStartTimestamp(System.Convert.ToDateTime(DateTimeUtils.GetDate(startTime, 1))) +
                    "&et=" + DateTimeUtils.GetDateEndTimestamp(System.Convert.ToDateTime(DateTimeUtils.GetDate(endTime, 2))) +
                    "&pageIndex=" + pageIndex +
                    "&pageSize=" + pageSize;
            var headers = new Dictionary<string, string>();
            headers.Add("Lcyg-Query-Count", "1");
            var resp = ByHttpClient.Get<List<NoticeOrder>>(apiPath, headers, false);

            return resp;
        }

        /// <summary>
        /// Returns null for an empty id or no matching row. The LEFT JOIN keeps orders that have no
        /// customer row, and their customer columns stay empty.
        /// </summary>
        static NoticeOrder SelectNoticeOrderById(string orderId)
        {
            if (string.IsNullOrEmpty(orderId))
                return null;

            var orders = SqliteHelper.Instance.Query<NoticeOrder>("SELECT n.*, v.vip_code, v.vip_name, v.mobile_phone FROM t_notice_order n" +
                " LEFT JOIN t_vip v ON n.vip_id = v.id WHERE n.id = @orderId", new SQLiteParameter("@orderId", orderId));
            // Only the first row is used. The id is expected to match at most one order.
            if (orders != null && orders.Count > 0)
                return orders[0];

            return null;
        }

        public static NoticeOrder SelectNoticeOrderWithDetailsById(string orderId)
        {
            var order = SelectNoticeOrderById(orderId);
            if (order == null)
                return null;

            // The order was found, so orderId is non-empty and the detail query runs; its result
            // may be an empty list.
            order.ProductList = SelectNoticeOrderDetailsByOrderId(orderId);
            RefactorProductList(order.ProductList);

            return order;
        }

        /// <summary>
        /// 根据供应商和上市许可编码标识是否显示
        /// </summary>
        /// <param name="productList"></param>
        public static void RefactorProductList(List<NoticeOrderDetail> productList)
        {
            if (productList != null)
            {
                var supplierName = "";
                var prePrintSupplierName = "";
                var preSupplyBatchCode = "";

                int index = 1;
                // Flags are set only to true and depend on the item before, so list order decides
                // them. Example: supplier/batch rows A/1, A/2, B/2 give ShowSupplierName on rows 1
                // and 3, PrintShowSupplierName on all three, and indices "1、", "2、", "3、". A first
                // row with an empty supplier name gets no flags.
                foreach (var item in productList)
                {
                    item.Index = index + "、";

                    if (supplierName != item.SupplierName)
                    {
                        item.ShowSupplierName = true;

                        supplierName = item.SupplierName;
                    }
                    if (prePrintSupplierName != item.SupplierName || preSupplyBatchCode != item.SupplyBatchCode)
                    {
                        item.PrintShowSupplierName = true;

                        prePrintSupplierName = item.SupplierName;
                        preSupplyBatchCode = item.SupplyBatchCode;
                    }

                    index++;
                }
            }
        }

        static List<NoticeOrderDetail> SelectNoticeOrderDetailsByOrderId(string orderId)
        {
            if (string.IsNullOrEmpty(orderId))
                return null;

            var details = SqliteHelper.Instance.Query<NoticeOrderDetail>("SELECT n.* FROM t_notice_order_detail n" +
                " WHERE n.order_id = @orderId", new SQLiteParameter("@orderId", orderId));

            return details;
        }

        public static string SelectFirstOrderIdByState(byte state)
        {
            // Picks the oldest order by created_time in the given state.
            return (string)SqliteHelper.Instance.ExecuteScalar("select id from t_notice_order where state = @state order by created_time asc limit 1",
                new SQLiteParameter("@state", state));
        }

        public static long SelectCountByState(byte state)
        {
            // Convert.ToInt64 turns the boxed scalar into a long.
            return System.Convert.ToInt64(SqliteHelper.Instance.ExecuteScalar("select count(1) from t_notice_order where state = @state", 
                new SQLiteParameter("@state", state)));
        }

        public static void DeleteById(string orderId)
        {
            if (string.IsNullOrEmpty(orderId))
                return;

            SqliteHelper.Instance.ExecuteNonQuery("delete from t_notice_order where id = @orderId", new SQLiteParameter("@orderId", orderId));
            SqliteHelper.Instance.ExecuteNonQuery("delete from t_notice_order_detail where order_id = @orderId", new SQLiteParameter("@orderId", orderId));
        }

        public static void DeleteDeal()
        {
            // Keeps only orders in state 2.
            SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_notice_order WHERE state != 2");
            // Removes every detail row whose order no longer exists, including orphans left by
            // earlier deletes.
            SqliteHelper.Instance.ExecuteNonQuery("DELETE FROM t_notice_order_detail WHERE order_id NOT IN (select id from t_notice_order)");
        }
    }
}
