/*
 * Pulls incremental changes from the server and applies them to the local SQLite store and
 * in-memory caches, either every five minutes from a timer or when DoSync is called directly.
 * DoSync reads the stored last_sync_time, requests the tenant sync data from that point, and first
 * scans the response for a clear flag, which ends the pass with ClearData. Otherwise each
 * recognised key is parsed into its entity type and rows are inserted, updated or deleted, with
 * tenant and template records also fetching images through DownloadImage. SyncComplete fires only
 * when certain entity groups changed, and last_sync_time moves to the server's time only after all
 * keys were applied without an exception. A volatile flag keeps passes from overlapping.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Timers;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.cache;
using ValriRa.common.interval;
using ValriRa.common.utils;
using ValriRa.employee.model;
using ValriRa.login.window;
using ValriRa.noticeorder.model;
using ValriRa.product.model;
using ValriRa.product.service;
using ValriRa.sale.window;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.system.model;
using ValriRa.sz.model;
using ValriRa.tenant.model;
using ValriRa.vip.model;

namespace ValriRa.sync.service
{
    /// <summary>
    /// Static, so the timer, the in-progress flag and the completion callback are shared across the
    /// whole process.
    /// </summary>
    public static class SyncService
    {
        /// <summary>
        /// Return codes of DoSync: 1 when the pass finished, was skipped or got no data, 0 when the
        /// request failed or an exception was caught, and 2 when the server asked for a local data
        /// wipe.
        /// </summary>
        public const byte SyncSuccess = 1;
        public const byte SyncFailed = 0;
        public const byte ClearData = 2;

        /// <summary>
        /// Response key that is compared case-insensitively in the first loop of DoSync; only the
        /// value "1" triggers the wipe.
        /// </summary>
        public const String Clear = "Clear";
        /// <summary>
        /// Cutoff used when no last_sync_time is stored yet, so the first pass asks for data from
        /// the earliest possible time.
        /// </summary>
        private const String SyncInitTime = "1970-01-01 00:00:00";

        public delegate void SyncCompleteEvent();
        /// <summary>
        /// Public delegate field invoked at the end of a pass. When the timer drives the pass, it
        /// runs on a System.Timers thread-pool thread, not the UI thread.
        /// </summary>
        public static SyncCompleteEvent SyncComplete;

        private static Timer _timer;
        private static volatile bool _onSync = false;

        /// <summary>
        /// Builds a new timer only if none exists or the current one is disabled. 300000 ms is five
        /// minutes, and the first tick comes one full interval after starting, not at once.
        /// </summary>
        public static void StartInterval()
        {
            if (_timer == null || !_timer.Enabled)
            {
                _timer = new Timer
                {
                    Enabled = true,
                    Interval = 300000
                };
                _timer.Start();
                // The handler is attached after Start, but the first Elapsed only fires five
                // minutes later, so it is in place by then.
                _timer.Elapsed += DoSync;
            }
        }

        /// <summary>
        /// Close also disables the timer, so a later StartInterval sees Enabled false and builds a
        /// fresh one.
        /// </summary>
        public static void CloseInterval()
        {
            if (_timer != null)
            {
                _timer.Close();
            }
        }

        /// <summary>
        /// Timer adapter: calls DoSync with raiseClear true and discards the return code.
        /// </summary>
        private static void DoSync(Object source, ElapsedEventArgs e)
        {
            DoSync();
        }

        /// <summary>
        /// Runs one sync pass and returns SyncSuccess, SyncFailed or ClearData. With raiseClear
        /// false, a server wipe request only shows in the return code and no window is reset.
        /// </summary>
        public static byte DoSync(Boolean raiseClear = true)
        {
            // Re-entry guard: a timer tick arriving while a pass runs returns SyncSuccess at
            // once, so callers cannot tell a skipped pass from a completed one. It stands before
            // the try, so a skipped pass does not clear the running pass's guard in the finally.
            if (_onSync) return SyncSuccess;
            _onSync = true;
            try
            {

                // Pending orders are pulled from the open sale window before the request. The call
                // runs on whatever thread called DoSync.
                if (SaleWindow.Current != null)
                {
                    SaleWindow.Current.RetrievePendingOrders();
                }

                // Set when a change should notify SyncComplete subscribers. These are tenant
                // config keys BATCH_SORT or ALLOW_HZ, non-empty batch, template, product or
                // supplier lists, or a notice order in state 2.
                bool hasComplete = false;
                string lastSyncTime = SystemParam.Get("last_sync_time");
                // A missing or blank stored value falls back to SyncInitTime.
                if (String.IsNullOrWhiteSpace(lastSyncTime)) lastSyncTime = SyncInitTime;

                // A stored value that Convert.ToDateTime cannot parse throws into the catch, so
                // the pass returns SyncFailed.
                long lstmp = DateTimeUtils.ConvertDateTimeToInt(Convert.ToDateTime(lastSyncTime));
                var result = ByHttpClient.Get<Dictionary<string, object>>("/tenant/sync-data?lstmp=" + lstmp, null, true);
                // On a null result or a code other than "1", nothing is applied and last_sync_time
                // is unchanged, so the next pass asks from the same point.
                if (result == null || result.Code != "1")
                {
                    _onSync = false;
                    return SyncFailed;
                }
                Dictionary<string, object> data = result.Data;

                // Empty data counts as success but neither advances last_sync_time nor raises
                // SyncComplete.
                if (data == null || data.Count == 0) return SyncSuccess;

                // The clear flag is looked for in a separate loop first, so it wins over every
                // other key whatever their order. When it is set, none of the other data is
                // applied.
                foreach (var item in data)
                {
                    if (item.Key.ToLower().Equals(Clear.ToLower()) && Convert.ToString(item.Value) == "1")
                    {
                        if (raiseClear)
                        {
                            // The sale window is checked before the login window. If neither is
                            // open, nothing is reset but ClearData is still returned.
                            if (ClearUtils.IsSaleWindowOn)
                            {
                                SaleWindow.Current.ClearDataAndRestart();
                            }
                            else if (ClearUtils.IsLoginWindowOn)
                            {
                                LoginWindow.Current.ClearAndShowTenantLogin();
                            }
                        }
                        _onSync = false;
                        return ClearData;
                    }
                }

                // Keys are lower-cased before matching, so unknown keys, and a "clear" key whose
                // value is not "1", match no case and are ignored. Each value is turned to text
                // with ToString and parsed again into its entity type.
                foreach (var item in data)
                {
                    if (String.IsNullOrWhiteSpace(item.Key) || item.Value == null) continue;

                    switch (item.Key.ToLower())
                    {
                        case "systemparam"://返回格式（key:11 value:1212，key:22 value:232312）
                            Dictionary<string, string> systemParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(item.Value.ToString());
                            if (systemParams != null && systemParams.Count != 0)
                            {
                                foreach (var sp in systemParams)
                                {
                                    // Each pair is written one by one. A last_sync_time sent here
                                    // is overwritten later in the pass by result.SysTime.
                                    SystemParam.Set(sp.Key, sp.Value);
                                }
                            }
                            break;
                        case "tenantconfig":
                            Dictionary<string, string> tenantConfig = JsonConvert.DeserializeObject<Dictionary<string, string>>(item.Value.ToString());
                            if (tenantConfig != null && tenantConfig.Count != 0)
                            {
                                foreach (var tc in tenantConfig)
                                {
                                    TenantConfig.Set(tc.Key, tc.Value);
                                    // Every tenant config key is stored, but only these two raise
                                    // the completion callback.
                                    if (tc.Key == "BATCH_SORT" || tc.Key == "ALLOW_HZ")
                                    {
                                        hasComplete = true;
                                    }
                                }
                            }
                            break;
                        case "employee":
                            List<Employee> employees = JsonConvert.DeserializeObject<List<Employee>>(item.Value.ToString());
                            if (employees != null && employees.Count > 0)
                            {
                                foreach (var emp in employees)
                                {
                                    // DelFlag 1 removes the local row and any other value upserts
                                    // it. The type, package, vip, supplier and sz type cases below
                                    // follow the same pattern.
                                    if (emp.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(emp);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(emp);
                                }

                                //用户权限限制变化
                                if (TenantInfoCache.Employee != null)
                                {
                                    // Keeps the logged-in employee's cached record in step with
                                    // the server copy, stopping at the first matching Id.
                                    foreach (var emp in employees)
                                    {
                                        if (emp.Id == TenantInfoCache.Employee.Id)
                                        {
                                            // Permission is saved first and put back after
                                            // CopyProperties, so the cached employee keeps its
                                            // local permission while every other field takes the
                                            // server value.
                                            String permission = TenantInfoCache.Employee.Permission;
                                            BeanUtils.CopyProperties(emp, TenantInfoCache.Employee);
                                            TenantInfoCache.Employee.Permission = permission;

                                            if (ClearUtils.IsSaleWindowOn)
                                            {
                                                // The sale window redraws the employee details only
                                                // if it is open.
                                                SaleWindow.Current.ResetEmployeeInfo();
                                            }

                                            break;
                                        }
                                    }
                                }

                            }
                            break;
                        case "tenantinfo":
                            // The parsed tenant record is stored, then copied into the existing
                            // cached TenantInfo object rather than replacing it.
                            TenantInfo tenantInfo = JsonConvert.DeserializeObject<TenantInfo>(item.Value.ToString());
                            SqliteHelper.Instance.InsertOrUpdate(tenantInfo);
                            BeanUtils.CopyProperties(tenantInfo, TenantInfoCache.TenantInfo);
                            // Payment code images go to Resources/images/ and are skipped if a
                            // file with the same name is already there.
                            DownloadImage(tenantInfo.PersonalAlipayCodeLinkUrl, @"Resources/images/");
                            DownloadImage(tenantInfo.PersonalWechatCodeLinkUrl, @"Resources/images/");
                            DownloadImage(tenantInfo.PersonalYlkCodeLinkUrl, @"Resources/images/");
                            

                            // These two code images are kept in a separate Resources/wxacode/
                            // folder.
                            DownloadImage(tenantInfo.WxacodeUrl, @"Resources/wxacode/");
                            DownloadImage(tenantInfo.SupplierWxacodeUrl, @"Resources/wxacode/");

                            break;
                        case "supplybatch":
                            List<SupplyBatch> batches = JsonConvert.DeserializeObject<List<SupplyBatch>>(item.Value.ToString());
                            if (batches != null && batches.Count > 0)
                            {
                                // Set for any non-empty list, even one where every batch is
                                // deleted.
                                hasComplete = true;
                                foreach (var batch in batches)
                                {
                                    // Batches in states 3, 0 or 2 are removed locally together
                                    // with their products, and all other states are upserted.
                                    if (batch.State == 3
                                        || batch.State == 0
                                        || batch.State == 2)
                                    {
                                        //将-供货批次中的商品数据-也删除
                                        SupplyBatchService.DeleteById(batch.Id);
                                        // Products are deleted by batch id, so they also leave the
                                        // store when this batch's product list is absent from the
                                        // response.
                                        ProductService.DeleteBySupplyBatchId(batch.Id);
                                    }
                                    else
                                    {
                                        SqliteHelper.Instance.InsertOrUpdate(batch);
                                    }
                                }
                            }
                            break;
                        case "producttype":
                            List<ProductType> productTypes = JsonConvert.DeserializeObject<List<ProductType>>(item.Value.ToString());
                            if (productTypes != null && productTypes.Count > 0)
                            {
                                foreach (var productType in productTypes)
                                {
                                    if (productType.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(productType);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(productType);
                                }
                            }
                            break;
                        case "productpackage":
                            List<ProductPackage> productPackages = JsonConvert.DeserializeObject<List<ProductPackage>>(item.Value.ToString());
                            if (productPackages != null && productPackages.Count > 0)
                            {
                                foreach (var pkg in productPackages)
                                {
                                    if (pkg.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(pkg);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(pkg);
                                }
                            }
                            break;
                        case "producttemplate":
                            List<ProductTemplate> productTemplates = JsonConvert.DeserializeObject<List<ProductTemplate>>(item.Value.ToString());
                            if (productTemplates != null && productTemplates.Count > 0)
                            {
                                // Only kept templates fetch their image. A deleted template's
                                // image file stays on disk.
                                hasComplete = true;
                                foreach (var tpl in productTemplates)
                                {
                                    if (tpl.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(tpl);
                                    }
                                    else
                                    {
                                        SqliteHelper.Instance.InsertOrUpdate(tpl);
                                        DownloadImage(tpl.ImageUrl, @"Resources/images/");
                                    }
                                }
                            }
                            break;
                        case "product":
                            List<Product> products = JsonConvert.DeserializeObject<List<Product>>(item.Value.ToString());
                            if (products != null && products.Count > 0)
                            {
                                hasComplete = true;
                                foreach (var pro in products)
                                {
                                    // The product rule deletes for states 0, 3, 2 and 9, one state
                                    // more than the batch rule above. So a product can be deleted
                                    // while its batch record is kept.
                                    if (pro.SupplyBatchState == 0
                                    || pro.SupplyBatchState == 3
                                    || pro.SupplyBatchState == 2
                                    || pro.SupplyBatchState == 9)
                                    {
                                        //如果商品属于[流程性质】的批次
                                        //则先删除本地
                                        SqliteHelper.Instance.Delete(pro);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(pro);
                                }
                            }
                            break;
                        case "vip":
                            List<Vip> vips = JsonConvert.DeserializeObject<List<Vip>>(item.Value.ToString());
                            if (vips != null && vips.Count > 0)
                            {
                                foreach (var vip in vips)
                                {
                                    if (vip.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(vip);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(vip);
                                }
                            }
                            break;
                        case "supplier":
                            List<Supplier> suppliers = JsonConvert.DeserializeObject<List<Supplier>>(item.Value.ToString());
                            if (suppliers != null && suppliers.Count > 0)
                            {
                                hasComplete = true;
                                foreach (var sup in suppliers)
                                {
                                    if (sup.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(sup);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(sup);
                                }
                            }
                            break;
                        case "sztype":
                            List<SzType> szTypes = JsonConvert.DeserializeObject<List<SzType>>(item.Value.ToString());
                            if (szTypes != null && szTypes.Count > 0)
                            {
                                foreach (var type in szTypes)
                                {
                                    if (type.DelFlag == 1)
                                    {
                                        SqliteHelper.Instance.Delete(type);
                                    }
                                    else
                                        SqliteHelper.Instance.InsertOrUpdate(type);
                                }
                            }
                            break;
                        case "noticeorder":
                            List<NoticeOrder> noticeOrders = JsonConvert.DeserializeObject<List<NoticeOrder>>(item.Value.ToString());
                            List<NoticeOrderDetail> noticeOrderDetails = new List<NoticeOrderDetail>();
                            // Notice orders have no delete path. Each detail gets its parent's Id
                            // before being flattened into one list, so the detail rows link back
                            // to their order.
                            foreach (var order in noticeOrders)
                            {
                                foreach (var detail in order.ProductList)
                                {
                                    detail.OrderId = order.Id;
                                }
                                noticeOrderDetails.AddRange(order.ProductList);
                                if (order.State == 2)
                                {
                                    hasComplete = true;
                                }
                            }
                            // Orders are written first, then all details in one batch call.
                            SqliteHelper.Instance.InsertOrUpdate(noticeOrders);
                            SqliteHelper.Instance.InsertOrUpdate(noticeOrderDetails);

                            break;
                    }
                }

                // The callback runs synchronously before last_sync_time is saved. If a subscriber
                // throws, the pass returns SyncFailed and the same window is fetched again next
                // time.
                if (SyncComplete != null && hasComplete)
                {
                    SyncComplete();
                }

                // The server's time is stored rather than the local clock, so the next request's
                // cutoff comes from the server's clock.
                SystemParam.Set("last_sync_time", result.SysTime);

                return SyncSuccess;
            }
            catch (Exception e)
            {
                App.log.Error("SyncService DoSync");
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
                return SyncFailed;
            }
            finally
            {
                // Clears the guard on every exit path, including the early returns and the caught
                // exception.
                _onSync = false;
            }
        }

        /// <summary>
        /// Takes the file name from the text after the last '/'. For example, "a/b/qr.png" with
        /// localPath "Resources/images/" is checked as "Resources/images/qr.png" and downloaded if
        /// absent. A URL with no '/' uses the whole string as the name.
        /// </summary>
        public static void DownloadImage(string imageUrl, string localPath)
        {
            if (!String.IsNullOrWhiteSpace(imageUrl))
            {
                string name = imageUrl.Substring(imageUrl.LastIndexOf("/") + 1);
                string fileName = localPath + name;
                // This check uses the path relative to the current directory. The download method
                // checks again against the application base directory.
                if (File.Exists(fileName))
                {
                    //已经下载
                }
                else
                {
                    DownloadOneFileByUrlWithWebClient(name, imageUrl, localPath);
                }
            }
        }

        /// <summary>
        /// Downloads one file into a folder under the application base directory, creating the
        /// folder when needed.
        /// </summary>
        public static void DownloadOneFileByUrlWithWebClient(string fileName, string url, string localPath)
        {
            var client = new WebClient();
            // For example, "Resources/images/" becomes the base directory followed by
            // "/Resources/images/", and fileName is appended to that.
            localPath = AppDomain.CurrentDomain.BaseDirectory + @"/" + localPath;
            string fullPath = localPath + fileName;
            if (File.Exists(fullPath))
            {
                return;
            }

            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }

            try
            {
                // The download is synchronous, so each image blocks the sync pass until it
                // finishes or fails.
                client.DownloadFile(url, fullPath);
            }
            catch (Exception e)
            {
                App.log.Error(url + " " + fullPath);
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
            }
            return;
        }
    }
}
