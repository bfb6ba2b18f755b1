/*
 * Keeps one MQTT connection per process and turns each incoming JSON message into changes in the
 * local SQLite store and the in-memory tenant caches. Connect reads the broker address,
 * credentials and device identity from cached system parameters and subscribes to the tenant's
 * topic. MessageReceive then handles each key of the payload by its name and passes the typed
 * result to the MessageDealer listener. Three static flags link the calls: Connect turns automatic
 * reconnection on, Disconnect turns it off, and Reconnect only calls Connect again while
 * reconnection is on and the client is absent or disconnected. Any exception in these methods is
 * logged and not rethrown.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using ValriRa.app;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.tenant.model;

namespace ValriRa.common
{
    /// <summary>
    /// Static holder for the single client, its connection flags and the message listener, so every
    /// caller in the process shares the same state.
    /// </summary>
    public static class ByMqttClient
    {
        /// <summary>
        /// mqtt客户端，单例
        /// </summary>
        private static MqttClient _mqttClient;

        /// <summary>
        /// Set while Connect is running, so a second call made during that time returns at once
        /// instead of building another client. It is cleared in Connect's finally block on every
        /// path.
        /// </summary>
        private static bool _isConnecting = false;

        /// <summary>
        /// 永远不再重连
        /// </summary>
        private static bool _neverReconnecting = false;

        /// <summary>
        /// Set by Connect and cleared by Disconnect. Reconnect does nothing unless it is true.
        /// </summary>
        private static bool _autoConnect = false;

        /// <summary>
        /// 消息处理器
        /// </summary>
        public static MessageDealerEvent MessageDealer;

        /// <summary>
        /// Listener signature: key is the lower-case message key that was handled, and o is the
        /// deserialized value for it, such as a long, a list of entities or a list of TenantConfig.
        /// </summary>
        public delegate void MessageDealerEvent(string key, object o);

        /// <summary>
        ///  连接到mqtt
        /// </summary>
        public static void Connect(string tenantId = null)
        {
            // Both flags are set before the re-entry guard, so even a call that returns early
            // turns automatic reconnection back on after an earlier Disconnect.
            _autoConnect = true;
            _neverReconnecting = false;
            if (_isConnecting) return;
            _isConnecting = true;

            try
            {
                // An already connected client is kept as it is. The finally block still clears
                // _isConnecting.
                if (_mqttClient != null && _mqttClient.IsConnected)
                {
                    return;
                }

                // With no tenant id given, as when Reconnect calls this, the id comes from the
                // cached tenant info.
                if (string.IsNullOrWhiteSpace(tenantId))
                {
                    tenantId = Convert.ToString(TenantInfoCache.TenantInfo.TenantId);
                }

                var mqttUrl = ParamCacheUtils.Get("mqtt_url", "t_system_param");
                var tenantOpenId = ParamCacheUtils.Get("tenant_open_id", "t_system_param");
                var username = ParamCacheUtils.Get("mqtt_username", "t_system_param");
                var password = ParamCacheUtils.Get("mqtt_password", "t_system_param");
                var deviceCode = ParamCacheUtils.Get("device_code", "t_system_param"); //设备编号
                var mac = ParamCacheUtils.Get("mac", "t_system_param");

                // The open id is the only topic subscribed, so when the system parameter is blank
                // the cached tenant's OpenId becomes the topic.
                if (string.IsNullOrWhiteSpace(tenantOpenId))
                    tenantOpenId = TenantInfoCache.TenantInfo.OpenId;

                // A blank broker address ends the attempt without creating a client, and any
                // earlier client reference stays in place.
                if (string.IsNullOrWhiteSpace(mqttUrl)) return;
                var url = mqttUrl.Substring(6).Split(':');

                // The client is built for plain TCP: the secure flag is false, no certificates are
                // given and no SSL protocol is set. Each successful pass replaces the previous
                // client reference.
                _mqttClient = new MqttClient(url[0], Convert.ToInt32(url[1]), false, null, null, MqttSslProtocols.None);

                // The client id is built from tenant, device code and MAC. For example, tenant 12,
                // device D01 and MAC AA give XZYB_P_T12_DD01_V100_AA.
                _mqttClient.Connect($"XZYB_P_T{tenantId}_D{deviceCode}_V100_" + mac, username, password);

                // Subscribes at QoS level 2, which in MQTT means exactly-once delivery for this
                // single topic.
                _mqttClient.Subscribe(new string[] { tenantOpenId }, new byte[] { 2 });

                // The message handler is attached to the new client object, so each client built
                // here gets its own subscription to MessageReceive.
                _mqttClient.MqttMsgPublishReceived += MessageReceive;

                // The closed event has an empty handler, so a dropped connection is restored only
                // when something calls Reconnect.
                _mqttClient.ConnectionClosed += (sender, args) =>
                {
                };
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
            finally
            {
                _isConnecting = false;
            }
        }

        /// <summary>
        /// 断开
        /// </summary>
        public static void Disconnect()
        {
            // Only disconnects a client that reports itself connected. A null or already closed
            // client is skipped without error.
            try
            {
                if (_mqttClient != null && _mqttClient.IsConnected)
                {
                    _mqttClient.Disconnect();
                }
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
            finally
            {
                // These flags are set in finally, so even when Disconnect throws, Reconnect stays
                // disabled until Connect is called again.
                _neverReconnecting = true;
                _autoConnect = false;
            }
        }

        /// <summary>
        /// 重连
        /// </summary>
        public static void Reconnect()
        {
            // Acts only after a Connect call and with no Disconnect since then. In that case it
            // reconnects when there is no client or the current one is not connected.
            if (_autoConnect && !_neverReconnecting)
            {
                if (_mqttClient == null || (_mqttClient != null && !_mqttClient.IsConnected))
                {
                    // No tenant id is passed, so Connect falls back to the cached tenant info.
                    Connect();
                }
            }
        }

        /// <summary>
        /// 收到的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MessageReceive(object sender, MqttMsgPublishEventArgs e)
        {
            try
            {
                // The payload is read as UTF-8 JSON whose top level must be an object. Each
                // property is one command or data set, and its value is converted below according
                // to the key.
                if (e.Message == null) return;
                var json = Encoding.UTF8.GetString(e.Message);
                if (string.IsNullOrWhiteSpace(json)) return;

                var dic = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                // An empty object or a JSON null yields nothing to process, so the method returns
                // without calling the listener.
                if (dic == null || dic.Count == 0) return;

                #region 队列通信

                // A first pass looks only for a clear command. When one is found, it takes
                // priority over every other key in the same message.
                foreach (var item in dic)
                {
                    if (string.IsNullOrWhiteSpace(item.Key) || item.Value == null)
                        continue;

                    // The key match ignores case, and the value must read exactly "1" once
                    // converted to a string. For example, {"CLEAR":1} triggers it but
                    // {"clear":"true"} does not.
                    if (item.Key.ToLower().Equals("Clear".ToLower()) && Convert.ToString(item.Value) == "1")
                    {
                        // The restart goes to whichever window ClearUtils reports as open, with
                        // the sale window checked first. If neither is open, nothing is restarted.
                        if (common.interval.ClearUtils.IsSaleWindowOn)
                        {
                            sale.window.SaleWindow.Current.ClearDataAndRestart();
                        }
                        else if (common.interval.ClearUtils.IsLoginWindowOn)
                        {
                            login.window.LoginWindow.Current.ClearAndShowTenantLogin();
                        }
                        // Returns from the whole handler, so no other key in this message is
                        // applied and the listener is not called.
                        return;
                    }
                }

                // The second pass handles every key that is not blank and has a non-null value, in
                // the order of the JSON properties. Unknown keys are ignored.
                foreach (var item in dic)
                {
                    if (string.IsNullOrWhiteSpace(item.Key) || item.Value == null)
                        continue;

                    // Keys are lower-cased, so "Vip" and "VIP" both reach the vip case.
                    switch (item.Key.ToLower())
                    {
                        case "pendingsalescount":
                            {
                                // Each value arrives as a generic Json.NET object, so it is
                                // serialized and deserialized again to get the target type. Here a
                                // value of 5 becomes the long 5.
                                var count = JsonConvert.DeserializeObject<long>(JsonConvert.SerializeObject(item.Value));
                                if (MessageDealer != null)
                                    MessageDealer("pendingsalescount", count);
                                break;
                            }
                        case "tenantinfo":
                            {
                                // Only the first tenant in the list is applied. The listener still
                                // receives the whole list.
                                var tenantInfoList = JsonConvert.DeserializeObject<List<TenantInfo>>(JsonConvert.SerializeObject(item.Value));
                                if (tenantInfoList != null && tenantInfoList.Count > 0)
                                {
                                    var tenantInfo = tenantInfoList[0];
                                    // Properties are copied into the existing cached object rather
                                    // than replacing it, so code holding that reference sees the
                                    // new values.
                                    BeanUtils.CopyProperties(tenantInfo, TenantInfoCache.TenantInfo);

                                    // The three payment code images are downloaded into
                                    // Resources/images/ before the record is stored and before
                                    // listeners are told.
                                    sync.service.SyncService.DownloadImage(tenantInfo.PersonalAlipayCodeLinkUrl, "Resources/images/");
                                    sync.service.SyncService.DownloadImage(tenantInfo.PersonalWechatCodeLinkUrl, "Resources/images/");
                                    sync.service.SyncService.DownloadImage(tenantInfo.PersonalYlkCodeLinkUrl, "Resources/images/");

                                    SqliteHelper.Instance.InsertOrUpdate(tenantInfo);

                                    if (MessageDealer != null)
                                        MessageDealer("tenantinfo", tenantInfoList);
                                }
                                break;
                            }
                        case "tenantconfig":
                            {
                                // The value is a list of string dictionaries. Each pair in each
                                // dictionary becomes one setting, so [{"a":"1","b":"2"},{"c":"3"}]
                                // yields three TenantConfig entries.
                                var tenantConfigStringList = JsonConvert
                                    .DeserializeObject<List<Dictionary<string, string>>>(JsonConvert.SerializeObject(item.Value));
                                if (tenantConfigStringList != null && tenantConfigStringList.Count > 0)
                                {
                                    // The capacity is the number of dictionaries, not pairs, so
                                    // the list grows when a dictionary holds more than one pair.
                                    var tenantConfigs = new List<TenantConfig>(tenantConfigStringList.Count);
                                    foreach (var tenantConfigString in tenantConfigStringList)
                                    {
                                        foreach (var kv in tenantConfigString)
                                        {
                                            var tenantConfig = new TenantConfig() { Key = kv.Key, Value = kv.Value };
                                            tenantConfigs.Add(tenantConfig);
                                            // Every pair is also written to the shared
                                            // TenantConfig store as it is read, before the
                                            // listener is called with the collected list.
                                            TenantConfig.Set(kv.Key, kv.Value);
                                        }
                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("tenantconfig", tenantConfigs);
                                }
                                break;
                            }
                        case "systemparam":
                            {
                                // System parameter messages are accepted but change nothing and
                                // call no listener.
                                break;
                            }
                        //会员
                        case "vip":
                            {
                                // Record-level rule used by this and the following entity cases: a
                                // record is deleted when DelFlag is 1 or MqttOptType is 3.
                                // Otherwise MqttOptType 1 inserts it and 2 updates it, and any
                                // other value, including null, leaves it untouched.
                                var vipList = JsonConvert.DeserializeObject<List<vip.model.Vip>>(JsonConvert.SerializeObject(item.Value));
                                if (vipList != null && vipList.Count > 0)
                                {
                                    foreach (var vipInfo in vipList)
                                    {
                                        // The delete test comes first, so a record with DelFlag 1
                                        // and MqttOptType 1 is deleted, not inserted.
                                        if ((vipInfo.DelFlag != null && vipInfo.DelFlag == 1) ||
                                            (vipInfo.MqttOptType != null && vipInfo.MqttOptType == 3))
                                        {
                                            vip.service.VipService.DeleteById(vipInfo.Id);
                                        }
                                        else if (vipInfo.MqttOptType != null && vipInfo.MqttOptType == 1)
                                            SqliteHelper.Instance.Insert(vipInfo);
                                        else if (vipInfo.MqttOptType != null && vipInfo.MqttOptType == 2)
                                            SqliteHelper.Instance.Update(vipInfo);
                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("vip", vipList);
                                }
                                break;
                            }
                        //供应商
                        case "supplier":
                            {
                                // Suppliers follow the same delete, insert and update rule as
                                // members, and the listener gets the full list afterwards.
                                var supplierList = JsonConvert.DeserializeObject<List<supply.model.Supplier>>(JsonConvert.SerializeObject(item.Value));
                                if (supplierList != null && supplierList.Count > 0)
                                {
                                    foreach (var vipInfo in supplierList)
                                    {
                                        if ((vipInfo.DelFlag != null && vipInfo.DelFlag == 1) ||
                                            (vipInfo.MqttOptType != null && vipInfo.MqttOptType == 3))
                                        {
                                            supply.service.SupplierService.DeleteById(vipInfo.Id);
                                        }
                                        else if (vipInfo.MqttOptType != null && vipInfo.MqttOptType == 1)
                                            SqliteHelper.Instance.Insert(vipInfo);
                                        else if (vipInfo.MqttOptType != null && vipInfo.MqttOptType == 2)
                                            SqliteHelper.Instance.Update(vipInfo);
                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("supplier", supplierList);
                                }
                                break;
                            }
                        //员工
                        case "employee":
                            {
                                // Employees are stored by the same rule. In addition, any record
                                // whose id matches the logged-in employee refreshes that cached
                                // employee.
                                var employeeList = JsonConvert.DeserializeObject<List<employee.model.Employee>>(JsonConvert.SerializeObject(item.Value));
                                if (employeeList != null && employeeList.Count > 0)
                                {
                                    foreach (var employeeInfo in employeeList)
                                    {
                                        if ((employeeInfo.DelFlag != null && employeeInfo.DelFlag == 1) ||
                                            (employeeInfo.MqttOptType != null && employeeInfo.MqttOptType == 3))
                                        {
                                            employee.service.EmployeeService.DeleteById(employeeInfo.Id);
                                        }
                                        else if (employeeInfo.MqttOptType != null && employeeInfo.MqttOptType == 1)
                                            SqliteHelper.Instance.Insert(employeeInfo);
                                        else if (employeeInfo.MqttOptType != null && employeeInfo.MqttOptType == 2)
                                            SqliteHelper.Instance.Update(employeeInfo);


                                        //修改权限
                                        if (TenantInfoCache.Employee != null)
                                        {
                                            // This check runs after the store step whatever the
                                            // operation, so a deleted record with the current
                                            // employee's id is still copied into the cache.
                                            if (employeeInfo.Id == TenantInfoCache.Employee.Id)
                                            {
                                                //权限不更新
                                                var per = TenantInfoCache.Employee.Permission;
                                                // The copy would overwrite Permission, so the cached
                                                // value is saved first and put back afterwards.
                                                // Permissions are therefore never changed by this
                                                // message.
                                                BeanUtils.CopyProperties(employeeInfo, TenantInfoCache.Employee);
                                                TenantInfoCache.Employee.Permission = per;

                                                // The sale window is refreshed only when it is open.
                                                // Otherwise the cached employee is updated without
                                                // any UI refresh.
                                                if (common.interval.ClearUtils.IsSaleWindowOn)
                                                {
                                                    //更新权限
                                                    sale.window.SaleWindow.Current.ResetEmployeeInfo();
                                                }
                                            }
                                        }
                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("employee", employeeList);
                                }
                                break;
                            }
                        //商品模板
                        case "producttemplate":
                            {
                                // Product templates use the same rule, except that the template
                                // image is downloaded before each insert or update. Deletes
                                // download nothing.
                                var productTemplateList = JsonConvert.DeserializeObject<List<product.model.ProductTemplate>>(JsonConvert.SerializeObject(item.Value));
                                if (productTemplateList != null && productTemplateList.Count > 0)
                                {
                                    foreach (var productTemplate in productTemplateList)
                                    {
                                        if ((productTemplate.DelFlag != null && productTemplate.DelFlag == 1) ||
                                           (productTemplate.MqttOptType != null && productTemplate.MqttOptType == 3))
                                        {
                                            product.service.ProductService.DeleteProductTemplateById(productTemplate.Id);
                                        }
                                        else if (productTemplate.MqttOptType != null && productTemplate.MqttOptType == 1)
                                        {
                                            sync.service.SyncService.DownloadImage(productTemplate.ImageUrl, "Resources/images/");
                                            SqliteHelper.Instance.Insert(productTemplate);
                                        }
                                        else if (productTemplate.MqttOptType != null && productTemplate.MqttOptType == 2)
                                        {
                                            sync.service.SyncService.DownloadImage(productTemplate.ImageUrl, "Resources/images/");
                                            SqliteHelper.Instance.Update(productTemplate);
                                        }

                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("producttemplate", productTemplateList);
                                }
                                break;
                            }
                        case "productpackage":
                            {
                                // Product packages use the same delete, insert and update rule.
                                // Unlike the other entity cases, no listener is called for this
                                // key.
                                var productPackageList = JsonConvert.DeserializeObject<List<product.model.ProductPackage>>(JsonConvert.SerializeObject(item.Value));
                                if (productPackageList != null && productPackageList.Count > 0)
                                {
                                    foreach (var productPackage in productPackageList)
                                    {
                                        if ((productPackage.DelFlag != null && productPackage.DelFlag == 1) ||
                                           (productPackage.MqttOptType != null && productPackage.MqttOptType == 3))
                                        {
                                            product.service.ProductService.DeleteProductPackageById(productPackage.Id);
                                        }
                                        else if (productPackage.MqttOptType != null && productPackage.MqttOptType == 1)
                                            SqliteHelper.Instance.Insert(productPackage);
                                        else if (productPackage.MqttOptType != null && productPackage.MqttOptType == 2)
                                            SqliteHelper.Instance.Update(productPackage);
                                    }
                                }
                                break;
                            }
                        case "producttype":
                            {
                                // Product types follow the same rule and then notify the listener
                                // with the full list.
                                var productTypeList = JsonConvert.DeserializeObject<List<product.model.ProductType>>(JsonConvert.SerializeObject(item.Value));
                                if (productTypeList != null && productTypeList.Count > 0)
                                {
                                    foreach (var productType in productTypeList)
                                    {
                                        if ((productType.DelFlag != null && productType.DelFlag == 1) ||
                                           (productType.MqttOptType != null && productType.MqttOptType == 3))
                                        {
                                            product.service.ProductService.DeleteProductTypeById(productType.Id);
                                        }
                                        else if (productType.MqttOptType != null && productType.MqttOptType == 1)
                                            SqliteHelper.Instance.Insert(productType);
                                        else if (productType.MqttOptType != null && productType.MqttOptType == 2)
                                            SqliteHelper.Instance.Update(productType);
                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("producttype", productTypeList);
                                }
                                break;
                            }
                        case "sztype":
                            {
                                // Types for this key follow the same rule and then notify the
                                // listener with the full list.
                                var szTypeList = JsonConvert.DeserializeObject<List<sz.model.SzType>>(JsonConvert.SerializeObject(item.Value));
                                if (szTypeList != null && szTypeList.Count > 0)
                                {
                                    foreach (var szType in szTypeList)
                                    {
                                        if ((szType.DelFlag != null && szType.DelFlag == 1) ||
                                           (szType.MqttOptType != null && szType.MqttOptType == 3))
                                        {
                                            sz.service.SzService.DeleteSzTypeById(szType.Id);
                                        }
                                        else if (szType.MqttOptType != null && szType.MqttOptType == 1)
                                            SqliteHelper.Instance.Insert(szType);
                                        else if (szType.MqttOptType != null && szType.MqttOptType == 2)
                                            SqliteHelper.Instance.Update(szType);
                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("sztype", szTypeList);
                                }
                                break;
                            }
                        //供货池
                        case "supplybatch":
                            {
                                // Supply batches ignore DelFlag. A batch is deleted when
                                // MqttOptType is 3 or its State is 0, 2 or 3, and the products
                                // tied to that batch are deleted with it.
                                var supplyBatches = JsonConvert.DeserializeObject<List<supply.model.SupplyBatch>>(JsonConvert.SerializeObject(item.Value));
                                if (supplyBatches != null && supplyBatches.Count > 0)
                                {
                                    foreach (var supplyBatch in supplyBatches)
                                    {
                                        // These fields are compared directly, so a null
                                        // MqttOptType or State simply fails each comparison and
                                        // the record falls through to no action.
                                        if (supplyBatch.MqttOptType == 3 ||
                                            supplyBatch.State == 3 ||
                                            supplyBatch.State == 2 ||
                                            supplyBatch.State == 0)
                                        {
                                            supply.service.SupplyBatchService.DeleteById(supplyBatch.Id);
                                            product.service.ProductService.DeleteBySupplyBatchId(supplyBatch.Id);
                                        }
                                        else if (supplyBatch.MqttOptType == 1)
                                            SqliteHelper.Instance.Insert(supplyBatch);
                                        else if (supplyBatch.MqttOptType == 2)
                                            SqliteHelper.Instance.Update(supplyBatch);
                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("supplybatch", supplyBatches);
                                }
                                break;
                            }
                        //供货商品
                        case "product":
                            {
                                // Products are deleted when MqttOptType is 3 or SupplyBatchState
                                // is 9, 0, 3 or 2. Otherwise opt type 1 inserts them and 2 updates
                                // them.
                                var productList = JsonConvert.DeserializeObject<List<product.model.Product>>(JsonConvert.SerializeObject(item.Value));
                                if (productList != null && productList.Count > 0)
                                {
                                    foreach (var productInfo in productList)
                                    {
                                        if (productInfo.MqttOptType == 3 ||
                                            productInfo.SupplyBatchState == 9 ||
                                            productInfo.SupplyBatchState == 0 ||
                                            productInfo.SupplyBatchState == 3 ||
                                            productInfo.SupplyBatchState == 2)
                                        {
                                            product.service.ProductService.DeleteById(productInfo.Id);
                                        }
                                        else if (productInfo.MqttOptType == 1)
                                            SqliteHelper.Instance.Insert(productInfo);
                                        else if (productInfo.MqttOptType == 2)
                                            SqliteHelper.Instance.Update(productInfo);
                                    }

                                    if (MessageDealer != null)
                                        MessageDealer("product", productList);
                                }
                                break;
                            }
                        //通知订单
                        case "noticeorder":
                            {
                                // Notice orders are dispatched only on MqttOptType. DelFlag is not
                                // checked, and values other than 1, 2 and 3 are skipped.
                                var noticeOrders = JsonConvert.DeserializeObject<List<noticeorder.model.NoticeOrder>>(JsonConvert.SerializeObject(item.Value));
                                if (noticeOrders != null && noticeOrders.Count > 0)
                                {
                                    var hasNewOrderAdd = false;
                                    foreach (var noticeOrder in noticeOrders)
                                    {
                                        switch (noticeOrder.MqttOptType)
                                        {
                                            case 1:
                                                // The order row is written first. Each detail is
                                                // then given the order's Id as OrderId before the
                                                // detail list is inserted in one call. If
                                                // ProductList is null, the loop throws, the outer
                                                // catch logs it and the rest of the message is not
                                                // applied.
                                                SqliteHelper.Instance.Insert(noticeOrder);
                                                foreach (var detail in noticeOrder.ProductList)
                                                {
                                                    detail.OrderId = noticeOrder.Id;
                                                }
                                                SqliteHelper.Instance.Insert<noticeorder.model.NoticeOrderDetail>(noticeOrder.ProductList);
                                                // The flag makes the alert sound play once per
                                                // message, however many new orders it carries.
                                                // Updates and deletes do not set it.
                                                hasNewOrderAdd = true;
                                                break;
                                            case 2:
                                                SqliteHelper.Instance.Update(noticeOrder);
                                                break;
                                            case 3:
                                                noticeorder.service.NoticeOrderService.DeleteById(noticeOrder.Id);
                                                break;
                                        }
                                    }

                                    //有新订单时
                                    if (hasNewOrderAdd)
                                    {
                                        // The sound plays on a pool thread, so message handling
                                        // and listener notification go on without waiting for it.
                                        System.Threading.Tasks.Task.Run(() =>
                                        {
                                            var player = new System.Media.SoundPlayer { Stream = Properties.Resources.coming };
                                            player.Play();
                                        });
                                    }

                                    // Listeners receive every order in the message, including
                                    // updated and deleted ones.
                                    if (MessageDealer != null)
                                        MessageDealer("noticeorder", noticeOrders);
                                }
                                break;
                            }

                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception ends the whole message. Keys handled before the failing one keep
                // their database and cache changes, and later keys are not applied.
                App.log.Error("ByMqttClient -> MessageReceive");
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }
    }
}
