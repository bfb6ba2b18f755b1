/*
 * The sale screen of the till lists owners and the self-run supply batches now on sale in rows of
 * buttons. Below them it shows the goods of the chosen entry, filtered by product type and search
 * text, beside a cart that can be held, checked out, or refilled from a voided sale. Catalogue
 * data goes from the supply and product services into caches and maps on the window model.
 * ReloadCatalogue, then LoadSuppliers, then RenderSuppliers and RenderProducts is the rebuild
 * path, run at start, after a sync and on MQTT change messages. A product in the cart shares one
 * Product object with the catalogue list it came from. SaleCart holds the cart rules: a new line
 * from a product, a line rebuilt from a sold line, and a held order made from the cart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.interval;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.login.window;
using ValriRa.noticeorder.service;
using ValriRa.noticeorder.window;
using ValriRa.pending.model;
using ValriRa.pending.window;
using ValriRa.product.model;
using ValriRa.product.service;
using ValriRa.product.window;
using ValriRa.sale.model;
using ValriRa.sale.service;
using ValriRa.settings.window;
using ValriRa.shift.service;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.sync.service;
using ValriRa.sz.service;
using ValriRa.tenant.model;
using ValriRa.upgrade;
using ValriRa.vip.model;
using ValriRa.vip.window;

namespace ValriRa.sale.window
{
    /// <summary>
    /// 销售主窗口, opened by LoginWindow after an employee login. The timer, sync, MQTT and HTTP
    /// code call into it through Current from their own threads, so every public member goes
    /// through the Dispatcher.
    /// </summary>
    public partial class SaleWindow : Window
    {
        /// <summary>
        /// Set by the constructor and cleared in the Closed handler only while it still points to
        /// this window, so closing a window that a newer one replaced leaves the newer one
        /// reachable.
        /// </summary>
        public static SaleWindow Current { get; private set; }

        /// <summary>
        /// Holds the screen's state: the cart, the customer, the supplier and product lists, their
        /// lookup maps and caches, and the tenant sale settings.
        /// </summary>
        private readonly SaleWindowModel _model = new SaleWindowModel();

        /// <summary>
        /// The order-notice popup while it is open, otherwise null; its Closed handler resets this
        /// so a later notice can open a new popup.
        /// </summary>
        private NoticeOrderWindow _noticeOrderWindow;

        /// <summary>
        /// 每行显示的货主/供商个数与同时显示的行数
        /// </summary>
        private const int SupplierRowSize = 6;
        /// <summary>
        /// With rows of 6, fourteen owners and batches make rows of 6, 6 and 2, and two of those
        /// rows are in view at a time.
        /// </summary>
        private const int SupplierRowsShown = 2;

        /// <summary>
        /// The type bar: a "全部" entry without an id first, then the product types read from the
        /// local store.
        /// </summary>
        private readonly ObservableCollection<ProductType> _observedProductTypes = new ObservableCollection<ProductType>();
        /// <summary>
        /// Null while "全部" is chosen; otherwise the type id the shown goods are filtered by.
        /// </summary>
        private string _selectedProductTypeId;

        /// <summary>
        /// 自营批次按批次显示：批次id -> 供商id
        /// </summary>
        private readonly Dictionary<string, string> _gsBatchSupplierIds = new Dictionary<string, string>();
        /// <summary>
        /// True while a held order is being posted, so a second click on the hold button returns at
        /// once.
        /// </summary>
        private volatile bool _isOnSubmit;

        public SaleWindow()
        {
            InitializeComponent();
            Current = this;
            ClearUtils.IsSaleWindowOn = true;
            // Tenant settings are read before the catalogue, because LoadSuppliers reads AllowHz
            // from them to decide whether owners are listed.
            _model.TryToResetTenantConfig();
            DataContext = _model.CartModel;
            CartListView.ItemsSource = _model.CartModel.ObservedCartProducts;
            SupplierItemsControl.ItemsSource = _model.ObservedSuppliers;
            ProductTypeItemsControl.ItemsSource = _observedProductTypes;
            ProductItemsControl.ItemsSource = _model.ObservedProducts;
            // Reset recomputes the cart totals, here for the empty cart.
            _model.CartModel.Reset();
            ReloadCatalogue();
            var tenantInfo = TenantInfoCache.TenantInfo;
            if (tenantInfo != null) TenantNameTextBlock.Text = tenantInfo.TenantName;
            ResetEmployeeInfo();
            // The current network state and time are copied now; later changes arrive through
            // SetNetWorkStatus and UpdateTime.
            SetNetWorkStatus(TimeInterval.GetInstance().NetWorkStatus);
            UpdateTime(TimeInterval.GetInstance().CurrentTime());
            // Both are static events raised on other threads; SaleWindow_OnClosed removes these
            // handlers again.
            SyncService.SyncComplete += OnSyncComplete;
            ByMqttClient.MessageDealer += OnMqttMessage;
            // The pending-order count needs a blocking HTTP call, so it runs on the thread pool
            // and hands its result to UpdateGdCount.
            Task.Run(() => RetrievePendingOrders());
            // The notice-order check waits until the window has loaded.
            Loaded += (s, e) => UpdateNoticeOrders();
        }

        public string GetExtraName()
        {
            return TenantConfig.GetExtraName();
        }

        public void UpdateTime(DateTime time)
        {
            // BeginInvoke only queues the change, so a timer thread calling this does not wait for
            // the UI.
            Dispatcher.BeginInvoke(new Action(() => { TimeTextBlock.Text = time.ToString("yyyy-MM-dd HH:mm:ss"); }));
        }

        public void SetNetWorkStatus(bool connected)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                NetworkTextBlock.Text = connected ? "在线" : "离线";
                NetworkTextBlock.Foreground = connected ? Brushes.LightGreen : Brushes.Red;
            }));
        }

        /// <summary>
        /// 有新公告
        /// </summary>
        public void ShowNotice()
        {
            Dispatcher.BeginInvoke(new Action(() => { NoticeTextBlock.Visibility = Visibility.Visible; }));
        }

        public void ShowUpgradeInfo(UpgradeInfo upgradeInfo)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpgradeTextBlock.Text = "发现新版本 " + upgradeInfo.VersionName;
                UpgradeTextBlock.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// 账户被清空：停止一切、清空本地数据，回到店铺登录
        /// </summary>
        public void ClearDataAndRestart()
        {
            // Invoke blocks the calling thread until the login window is shown and this window is
            // closed.
            Dispatcher.Invoke(() =>
            {
                ClearUtils.StopAll();
                new LoginWindow().Show();
                Close();
            });
        }

        /// <summary>
        /// 注销：the shift is kept in t_shift for the next login to send; the caller has opened
        /// the LoginWindow already.
        /// </summary>
        public void DoLogoutAndClose()
        {
            Dispatcher.Invoke(() =>
            {
                // The shift is built and stored before sync, MQTT and the token are stopped; a
                // null shift means nothing is stored.
                var shift = ShiftService.MakeShift();
                if (shift != null) SqliteHelper.Instance.Insert(shift);
                SyncService.CloseInterval();
                ByMqttClient.Disconnect();
                ByHttpClient.RemoveToken();
                // Close runs SaleWindow_OnClosed, which removes the event handlers.
                Close();
            });
        }

        public void ResetEmployeeInfo()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Without an employee the label is emptied rather than left with an earlier name.
                EmployeeTextBlock.Text = TenantInfoCache.Employee == null ? "" : TenantInfoCache.EmployeeNameWithCode;
            }));
        }

        /// <summary>
        /// 挂单数量 (blocking HTTP call: from a background thread)
        /// </summary>
        public void RetrievePendingOrders()
        {
            // Only the Code and Total of the reply are used. A Code of "1" counts as success and
            // its Total becomes the held-order count; any other code leaves the shown count as it
            // was.
            var result = ByHttpClient.Get<List<object>>("/tenant/pending-sales?state=1&sortType=desc&pageIndex=1&pageSize=1",
                new Dictionary<string, string>(2)
                {
                    {"Lcyg-Query-Stat", "0"},
                    {Constants.QueryCount, "1"}
                }, true);
            if (result.Code == "1")
            {
                UpdateGdCount(result.Total);
            }
        }

        public void UpdateGdCount(long count)
        {
            // The count is set on the cart model on the UI thread, where the bound label reads it.
            Dispatcher.BeginInvoke(new Action(() => { _model.CartModel.PendingOrderCount = count; }));
        }

        /// <summary>
        /// 作废并重开: the voided sale's customer, read again as the void changed the balance, and
        /// its lines go into an emptied cart to be corrected and checked out again. Lines whose
        /// goods are no longer on sale are left out. (blocking HTTP call: from a background thread)
        /// </summary>
        public void ReuseSale(Sale sale, Vip vip)
        {
            // The customer is read before entering the UI thread, so the blocking call stays on
            // the caller's thread.
            var result = ByHttpClient.Get<Vip>("/tenant/vips/" + vip.Id);
            Dispatcher.Invoke(() =>
            {
                // ClearCart also drops the customer, which is set again further down.
                ClearCart();
                foreach (SaleProduct line in sale.ProductList)
                {
                    // A self-run line is looked up under its batch id, the id LoadSuppliers gives
                    // batch entries; other lines use their supplier id. ?? "" keeps a null id out
                    // of the lookup.
                    Product product = GetProducts((line.SupplierRole == SupplierRoleEnum.Gs.Code ? line.SupplyBatchId : line.SupplierId) ?? "")
                        .FirstOrDefault(p => p.Id == line.ProductId);
                    if (product == null) continue;
                    // The line goes straight into the cart with the sold figures, without the
                    // product window.
                    CartProduct cartProduct = SaleCart.ToCartProduct(product, line);
                    _model.CartModel.ObservedCartProducts.Add(cartProduct);
                    // The by-product map is kept in step with the list, so tapping the product
                    // later edits this line instead of adding one.
                    _model.CartModel.ObservedCartProductByProductId[product.Id] = cartProduct;
                }
                // If the read fails or returns no data, the customer passed in is used.
                _model.Vip = result.Code == "1" && result.Data != null ? result.Data : vip;
                // Totals are recomputed once, after all lines are in.
                _model.CartModel.Reset();
                Activate();
            });
        }

        /// <summary>
        /// The supplier's products changed: its cached list is dropped so it is read again.
        /// </summary>
        public void ReloadProductAndRender(string supplierId)
        {
            Dispatcher.Invoke(() =>
            {
                // With a null id no cache is dropped; only the supplier rows and the product list
                // are rebuilt.
                if (supplierId != null)
                {
                    // A self-run batch is shown under its batch id: its cached list goes too.
                    foreach (var key in _model.CachedProductsBySupplierMap
                                 .Where(kv => kv.Key == supplierId || kv.Value.Any(p => p.SupplierId == supplierId))
                                 .Select(kv => kv.Key).ToList())
                    {
                        // ToList above copies the keys first, so entries can be removed without
                        // changing the map while it is walked.
                        _model.CachedProductsBySupplierMap.Remove(key);
                    }
                }
                // RenderProducts relies on the supplier maps LoadSuppliers refills, since
                // GetProducts looks each id up there before reading goods.
                LoadSuppliers();
                RenderProducts();
            });
        }

        private void OnSyncComplete()
        {
            // Raised on the sync thread, so the reload is queued to the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _model.TryToResetTenantConfig();
                ReloadCatalogue();
            }));
            // UpdateNoticeOrders does its own dispatching, so it is called here directly.
            UpdateNoticeOrders();
        }

        /// <summary>
        /// 重新读取货主/供商、商品分类和商品（本地库已同步）
        /// </summary>
        private void ReloadCatalogue()
        {
            // Every cache is dropped so suppliers, types and goods are read again from the synced
            // local store.
            _model.CachedProductsBySupplierMap.Clear();
            _model.ProductTypeByIdMap.Clear();
            _observedProductTypes.Clear();
            // The "全部" entry has no id; clicking it sets the selected type to null, which shows
            // goods of every type.
            _observedProductTypes.Add(new ProductType { ProductTypeName = "全部", Selected = _selectedProductTypeId == null });
            foreach (ProductType productType in ProductService.SelectAllProductTypes())
            {
                _model.ProductTypeByIdMap[productType.Id] = productType;
                productType.Selected = productType.Id == _selectedProductTypeId;
                _observedProductTypes.Add(productType);
            }
            // When the chosen type no longer exists after a sync, the selection falls back to
            // "全部".
            if (_selectedProductTypeId != null && !_model.ProductTypeByIdMap.ContainsKey(_selectedProductTypeId))
            {
                _selectedProductTypeId = null;
                _observedProductTypes[0].Selected = true;
            }
            LoadSuppliers();
            RenderProducts();
        }

        /// <summary>
        /// 货主（开启货主销售时）与在售的自营批次，按行分组；选中的不在了就选第一个
        /// </summary>
        private void LoadSuppliers()
        {
            _model.SupplierList.Clear();
            _model.SupplierByIdMap.Clear();
            _model.SupplierListByGroup.Clear();
            // Owners are listed only when the tenant setting allows owner sales.
            if (_model.SaleTenantConfig.AllowHz)
            {
                _model.SupplierList.AddRange(SupplierService.SelectHz());
            }
            _gsBatchSupplierIds.Clear();
            // Self-run suppliers by id, used here only to name their batches.
            var gsSuppliers = SupplierService.SelectAll(SupplierRoleEnum.Gs.Code).ToDictionary(s => s.Id);
            foreach (SupplyBatch batch in SupplierService.SelectGsSupplyBatch())
            {
                // Only batches in the normal state are listed.
                if (batch.State != OrderStateEnum.Normal.Code) continue;
                Supplier supplier;
                // A batch whose supplier is not found is still listed, named by its batch code
                // alone; ?? "" keeps a null supplier id out of the lookup.
                gsSuppliers.TryGetValue(batch.SupplierId ?? "", out supplier);
                // Each batch's supplier is remembered for SelectedSupplierOfGoods.
                _gsBatchSupplierIds[batch.Id] = batch.SupplierId;
                // A batch becomes a supplier entry whose Id is the batch id, so clicks, caches and
                // GetProducts treat it like a supplier.
                _model.SupplierList.Add(new Supplier
                {
                    Id = batch.Id,
                    SupplierRole = SupplierRoleEnum.Gs.Code,
                    SupplierName = (supplier == null ? "" : supplier.SupplierName + " ") + batch.BatchCode,
                    HiddenProductCount = batch.HiddenProductCount
                });
            }
            foreach (Supplier supplier in _model.SupplierList)
            {
                _model.SupplierByIdMap[supplier.Id] = supplier;
            }
            // Fourteen entries become rows holding entries 0-5, 6-11 and 12-13.
            for (int i = 0; i < _model.SupplierList.Count; i += SupplierRowSize)
            {
                _model.SupplierListByGroup.Add(_model.SupplierList.Skip(i).Take(SupplierRowSize).ToList());
            }
            // A selection that has disappeared falls back to the first entry, or to none when the
            // list is empty.
            if (_model.SelectedSupplierId == null || !_model.SupplierByIdMap.ContainsKey(_model.SelectedSupplierId))
            {
                _model.SelectedSupplierId = _model.SupplierList.Count > 0 ? _model.SupplierList[0].Id : null;
            }
            // The row of the selection: entry 8 is on row 8 / 6 = 1.
            _model.SelectedSupplierRowIndex = _model.SelectedSupplierId == null ? 0
                : _model.SupplierList.FindIndex(s => s.Id == _model.SelectedSupplierId) / SupplierRowSize;
            // The selected supplier's row stays in sight.
            if (_model.SelectedSupplierRowIndex < _model.CurrentSupplierDisPlayStartRow
                || _model.SelectedSupplierRowIndex >= _model.CurrentSupplierDisPlayStartRow + SupplierRowsShown)
            {
                // With rows 0 and 1 in view, selecting entry 13 (row 2) moves the start to row 2.
                // RenderSuppliers then lowers it to 1, so two rows still fill the view.
                _model.CurrentSupplierDisPlayStartRow = _model.SelectedSupplierRowIndex;
            }
            RenderSuppliers();
        }

        private void RenderSuppliers()
        {
            // The start row is held between 0 and the row count minus two (0 for two rows or
            // fewer), so the up and down buttons can run past either end without effect.
            int maxStart = Math.Max(0, _model.SupplierListByGroup.Count - SupplierRowsShown);
            _model.CurrentSupplierDisPlayStartRow = Math.Max(0, Math.Min(_model.CurrentSupplierDisPlayStartRow, maxStart));
            _model.ObservedSuppliers.Clear();
            foreach (var row in _model.SupplierListByGroup.Skip(_model.CurrentSupplierDisPlayStartRow).Take(SupplierRowsShown))
            {
                // The rows in view are flattened into the one list the supplier panel shows.
                foreach (Supplier supplier in row) _model.ObservedSuppliers.Add(supplier);
            }
            Supplier selected = SelectedSupplier();
            SelectedSupplierTextBlock.Text = selected == null ? "" : selected.SupplierName;
            // A missing hidden count reads as 0, and the hidden-goods button appears only when the
            // count is above 0.
            int hidden = selected == null ? 0 : selected.HiddenProductCount.GetValueOrDefault();
            HiddenProductButton.Content = "隐藏的商品(" + hidden + ")";
            HiddenProductButton.Visibility = hidden > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The supplier of the shown goods: for a self-run batch, its supplier.
        /// </summary>
        private string SelectedSupplierOfGoods()
        {
            string supplierId;
            // A batch id gives its supplier's id; an owner id is returned unchanged.
            if (_model.SelectedSupplierId != null && _gsBatchSupplierIds.TryGetValue(_model.SelectedSupplierId, out supplierId)) return supplierId;
            return _model.SelectedSupplierId;
        }

        private Supplier SelectedSupplier()
        {
            Supplier supplier = null;
            if (_model.SelectedSupplierId != null) _model.SupplierByIdMap.TryGetValue(_model.SelectedSupplierId, out supplier);
            return supplier;
        }

        /// <summary>
        /// 某货主（或自营批次）的全部商品，含隐藏的；读过的留在缓存里。已在购物车中的商品沿用购物车里的那个对象，
        /// 只更新它的数据
        /// </summary>
        private List<Product> GetProducts(string supplierId)
        {
            List<Product> products;
            // The cached list itself is returned.
            if (_model.CachedProductsBySupplierMap.TryGetValue(supplierId, out products)) return products;
            Supplier supplier;
            // An id that is not in SupplierByIdMap gives an empty list that is not cached, so it
            // is read again next time.
            if (!_model.SupplierByIdMap.TryGetValue(supplierId, out supplier)) return new List<Product>();
            // Batch entries read goods by batch id and owners by supplier id; a null result
            // becomes an empty list.
            products = (supplier.SupplierRole == SupplierRoleEnum.Gs.Code
                ? ProductService.SelectAllProductsBySupplyBatchId(supplierId, OrderStateEnum.Normal)
                : ProductService.SelectAllProducts(supplierId, OrderStateEnum.Normal)) ?? new List<Product>();
            for (int i = 0; i < products.Count; i++)
            {
                CartProduct cartProduct;
                // A product already in the cart keeps the cart's Product object, refreshed with
                // the new data, so the cart line and the product tile share one object.
                if (_model.CartModel.ObservedCartProductByProductId.TryGetValue(products[i].Id, out cartProduct))
                {
                    cartProduct.Product.CopyFrom(products[i]);
                    products[i] = cartProduct.Product;
                }
                // ProductByIdMap gathers each product read, across suppliers.
                _model.ProductByIdMap[products[i].Id] = products[i];
            }
            _model.CachedProductsBySupplierMap[supplierId] = products;
            return products;
        }

        /// <summary>
        /// 显示选中货主的在售商品（有搜索词时搜全部货主），按分类过滤
        /// </summary>
        private void RenderProducts()
        {
            _model.ObservedProducts.Clear();
            _model.ObservedProductByIdMap.Clear();
            _model.ProductsByTypeIdMap.Clear();
            var source = new List<Product>();
            // With search text the goods of every listed supplier are searched; otherwise only
            // those of the selected entry.
            if (!string.IsNullOrWhiteSpace(_model.SearchText))
            {
                foreach (Supplier supplier in _model.SupplierList) source.AddRange(GetProducts(supplier.Id));
            }
            else if (_model.SelectedSupplierId != null)
            {
                source.AddRange(GetProducts(_model.SelectedSupplierId));
            }
            var matching = new List<Product>();
            var ids = new HashSet<string>();
            foreach (Product product in source)
            {
                // Hidden goods (EnableFlag 0) and non-matching goods are skipped, and the HashSet
                // drops a product id seen earlier in the same pass.
                if (product.EnableFlag == 0 || !product.Like(_model.SearchText) || !ids.Add(product.Id)) continue;
                matching.Add(product);
                // Goods without a type are grouped under "".
                string typeId = product.ProductTypeId ?? "";
                List<Product> ofType;
                if (!_model.ProductsByTypeIdMap.TryGetValue(typeId, out ofType))
                {
                    // The type map is built from all matches before the type filter is applied.
                    _model.ProductsByTypeIdMap[typeId] = ofType = new List<Product>();
                }
                ofType.Add(product);
            }
            List<Product> shown;
            // A chosen type with no matching goods shows an empty list.
            if (_selectedProductTypeId == null) shown = matching;
            else if (!_model.ProductsByTypeIdMap.TryGetValue(_selectedProductTypeId, out shown)) shown = new List<Product>();
            foreach (Product product in shown)
            {
                _model.ObservedProductByIdMap[product.Id] = product;
                _model.ObservedProducts.Add(product);
            }
        }

        private void Supplier_Click(object sender, RoutedEventArgs e)
        {
            var supplier = (Supplier)((FrameworkElement)sender).Tag;
            _model.SelectedSupplierId = supplier.Id;
            _model.SelectedSupplierRowIndex = _model.SupplierList.IndexOf(supplier) / SupplierRowSize;
            // Clearing the search raises TextChanged, which renders once more. The search must be
            // emptied here, or RenderProducts would search every supplier instead of showing the
            // clicked one.
            if (!string.IsNullOrEmpty(SearchTextBox.Text)) SearchTextBox.Text = "";
            // The start row is left as it is, because the clicked entry is on a row in view.
            RenderSuppliers();
            RenderProducts();
        }

        private void SupplierRowUp_Click(object sender, RoutedEventArgs e)
        {
            // RenderSuppliers brings an out-of-range start back: with 3 rows and start 1, pressing
            // down gives 2, which is held at 1.
            _model.CurrentSupplierDisPlayStartRow -= 1;
            RenderSuppliers();
        }

        private void SupplierRowDown_Click(object sender, RoutedEventArgs e)
        {
            _model.CurrentSupplierDisPlayStartRow += 1;
            RenderSuppliers();
        }

        private void ProductType_Click(object sender, RoutedEventArgs e)
        {
            var productType = (ProductType)((FrameworkElement)sender).Tag;
            _selectedProductTypeId = productType.Id;
            // Only the clicked entry is marked selected.
            foreach (ProductType type in _observedProductTypes) type.Selected = type == productType;
            RenderProducts();
        }

        private void SearchTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Trimmed, so text of spaces alone counts as no search.
            _model.SearchText = SearchTextBox.Text.Trim();
            RenderProducts();
        }

        /// <summary>
        /// 没有输入框获得焦点时，打字就是搜索
        /// </summary>
        private void SaleWindow_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys typed into any text box are left alone.
            if (Keyboard.FocusedElement is TextBox) return;
            if (ByKeyBoardUtils.IsBackspaceKey(e.Key))
            {
                // Backspace removes the last search character and is marked handled.
                if (SearchTextBox.Text.Length > 0) SearchTextBox.Text = SearchTextBox.Text.Substring(0, SearchTextBox.Text.Length - 1);
                e.Handled = true;
            }
            else if ((e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                // A letter or digit moves focus to the search box with the caret at the end; the
                // key event itself is not marked handled.
                SearchTextBox.Focus();
                SearchTextBox.SelectionStart = SearchTextBox.Text.Length;
            }
        }

        /// <summary>
        /// 隐藏的商品：恢复显示后重新读取该货主的商品
        /// </summary>
        private void HiddenProduct_Click(object sender, RoutedEventArgs e)
        {
            string supplierId = _model.SelectedSupplierId;
            if (supplierId == null) return;
            // The hidden goods of the selected owner or batch are taken from its product list.
            List<Product> hiddenProducts = GetProducts(supplierId).Where(p => p.EnableFlag == 0).ToList();
            new HideProductList(this, hiddenProducts).ShowDialog();
            // After the dialog the list is dropped and LoadSuppliers reads suppliers and batches
            // again, which brings the hidden count up to date.
            _model.CachedProductsBySupplierMap.Remove(supplierId);
            LoadSuppliers();
            RenderProducts();
        }

        private void Product_Click(object sender, RoutedEventArgs e)
        {
            var product = (Product)((FrameworkElement)sender).Tag;
            CartProduct cartProduct;
            // A product already in the cart opens its line for editing instead of adding a second
            // line.
            if (_model.CartModel.ObservedCartProductByProductId.TryGetValue(product.Id, out cartProduct))
            {
                ShowCartProduct(cartProduct, false);
            }
            else
            {
                // A new line is a return (XT) while the return box is ticked, otherwise a sale
                // (XS); it enters the cart only if the product window confirms it.
                ShowCartProduct(SaleCart.NewCartProduct(product, ReturnCheckBox.IsChecked == true ? SaleFuncMode.XT : SaleFuncMode.XS), true);
            }
        }

        /// <summary>
        /// 商品窗口：确认后新行进购物车，合计重算。改价只在购物车为空时允许
        /// </summary>
        private void ShowCartProduct(CartProduct cartProduct, bool isNew)
        {
            // Without the sale permission no product window opens.
            if (!PermissionEnum.Check(PermissionEnum.Sale, this, true)) return;
            // The fifth argument is true only while the cart is empty.
            new SaleProductWindow(this, _model.Vip, cartProduct, _model.SaleTenantConfig, _model.CartModel.ObservedCartProducts.Count == 0,
                cp =>
                {
                    // An edited line is already in the cart; a new one is added to the list and
                    // the map together.
                    if (isNew)
                    {
                        _model.CartModel.ObservedCartProducts.Add(cp);
                        _model.CartModel.ObservedCartProductByProductId[cp.Product.Id] = cp;
                    }
                    // Reset recomputes the totals after each confirmed change.
                    _model.CartModel.Reset();
                }, null).ShowDialog();
        }

        private void EditCartProduct_Click(object sender, RoutedEventArgs e)
        {
            ShowCartProduct((CartProduct)((FrameworkElement)sender).Tag, false);
        }

        private void RemoveCartProduct_Click(object sender, RoutedEventArgs e)
        {
            var cartProduct = (CartProduct)((FrameworkElement)sender).Tag;
            RemoveFromCart(cartProduct);
            _model.CartModel.Reset();
        }

        private void RemoveFromCart(CartProduct cartProduct)
        {
            // The selection figures live on the shared Product object and are zeroed as the line
            // leaves the cart.
            cartProduct.Product.SelectedCount = 0;
            cartProduct.Product.SelectedWeight = 0;
            _model.CartModel.ObservedCartProducts.Remove(cartProduct);
            // The list and the by-product map are changed together.
            _model.CartModel.ObservedCartProductByProductId.Remove(cartProduct.Product.Id);
        }

        private void Vip_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A customer picked in the popup replaces the current one.
            new VipListPopupWindow(this) { DoSelectVip = v => _model.Vip = v }.ShowDialog();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            var messageWindow = new MessageWindow("确认清空购物车吗？", true, false, this, MessageType.Choice);
            // The cart is emptied only when the confirm button is pressed.
            messageWindow.ConfirmButtonClick += ClearCart;
            messageWindow.ShowDialog(false, true, 0d);
        }

        /// <summary>
        /// 清空购物车和客户；购物车空了，销售设置随之更新
        /// </summary>
        private void ClearCart()
        {
            // ToList copies the lines first, because RemoveFromCart removes from the collection
            // being walked.
            foreach (CartProduct cartProduct in _model.CartModel.ObservedCartProducts.ToList()) RemoveFromCart(cartProduct);
            _model.ObservedVipSzItems.Clear();
            _model.ObservedTyItems.Clear();
            _model.Vip = null;
            _model.CartModel.Reset();
            // The sale settings are read again once the cart is empty.
            _model.TryToResetTenantConfig();
        }

        /// <summary>
        /// 挂单：购物车存为服务器上的挂单（由挂单窗口收银或作废）
        /// </summary>
        private async void Pending_Click(object sender, RoutedEventArgs e)
        {
            // An empty cart, or a post already running, ends the click here.
            if (_model.CartModel.ObservedCartProducts.Count == 0 || _isOnSubmit) return;
            if (!PermissionEnum.Check(PermissionEnum.Sale, this, true)) return;
            PendingSale pendingSale = SaleCart.MakePendingSale(_model.CartModel.ObservedCartProducts, _model.Vip);
            try
            {
                _isOnSubmit = true;
                LoadingWindow.Current.Show(this);
                // The blocking post runs on the thread pool; the await returns here on the UI
                // thread.
                var result = await Task.Run(() => ByHttpClient.Post<PendingSale>("/tenant/pending-sales", pendingSale));
                LoadingWindow.Current.Hide();
                // On a failed reply the error is shown and the cart is kept; the finally block
                // still hides the loading window and clears the flag.
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnSubmit = false;
            }
            // Only after a successful post is the cart emptied, the held-order count refreshed in
            // the background, and the success message shown.
            ClearCart();
            _ = Task.Run(() => RetrievePendingOrders());
            new MessageWindow("挂单成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0d);
        }

        /// <summary>
        /// 收银：有货主商品时不带费用项
        /// </summary>
        private void Cashier_Click(object sender, RoutedEventArgs e)
        {
            if (_model.CartModel.ObservedCartProducts.Count == 0) return;
            if (!PermissionEnum.Check(PermissionEnum.Sale, this, true)) return;
            // Any line of an owner (Hz) counts as consignment.
            bool containsConsignment = _model.CartModel.ObservedCartProducts.Any(cp => cp.Product.SupplierRole == SupplierRoleEnum.Hz.Code);
            _model.ObservedVipSzItems.Clear();
            if (!containsConsignment)
            {
                // Fee items are listed only when there is no consignment line; both item
                // collections are handed to the cashier window.
                foreach (VipSzItem vipSzItem in SzService.SelectVipSzItems()) _model.ObservedVipSzItems.Add(vipSzItem);
            }
            _model.ObservedTyItems.Clear();
            var saleCashierWindow = new SaleCashierWindow(this, containsConsignment, _model.SaleTenantConfig,
                SaleCashier.MakeSale(_model.CartModel.ObservedCartProducts), _model.Vip, _model.ObservedVipSzItems, _model.ObservedTyItems);
            // The cart is emptied only when the cashier window reports success.
            saleCashierWindow.CashierSuccess = s => ClearCart();
            saleCashierWindow.ShowDialog();
        }

        /// <summary>
        /// 订货通知：the popup is opened when orders wait (state 2) and then keeps its own count,
        /// hiding itself when none is left.
        /// </summary>
        private void UpdateNoticeOrders()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // An open popup updates its own count rather than being opened again.
                if (_noticeOrderWindow != null)
                {
                    _noticeOrderWindow.UpdateOrderCount();
                }
                else if (NoticeOrderService.SelectCountByState(2) > 0)
                {
                    _noticeOrderWindow = new NoticeOrderWindow(this);
                    // The field is reset on close, so the next notice can open a new popup.
                    _noticeOrderWindow.Closed += (s, e) => _noticeOrderWindow = null;
                    _noticeOrderWindow.Show();
                }
            }));
        }

        private void OnMqttMessage(string key, object o)
        {
            // Messages arrive on the MQTT client's thread, so each branch that touches the window
            // queues its work; other keys are ignored.
            switch (key)
            {
                case "pendingsalescount":
                    // The payload must be a boxed long, since unboxing to long fails for any other
                    // type.
                    UpdateGdCount((long)o);
                    break;
                case "noticeorder":
                    UpdateNoticeOrders();
                    break;
                case "tenantconfig":
                    Dispatcher.BeginInvoke(new Action(() => _model.TryToResetTenantConfig()));
                    break;
                case "product":
                case "supplier":
                case "supplybatch":
                case "producttype":
                case "producttemplate":
                    // Any catalogue change rebuilds suppliers, types and goods.
                    Dispatcher.BeginInvoke(new Action(ReloadCatalogue));
                    break;
                case "tenantinfo":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var tenantInfo = TenantInfoCache.TenantInfo;
                        if (tenantInfo != null) TenantNameTextBlock.Text = tenantInfo.TenantName;
                    }));
                    break;
            }
        }

        private void VipList_Click(object sender, RoutedEventArgs e) => new vip.window.VipListWindow(this).Show();

        private void VipOrder_Click(object sender, RoutedEventArgs e) => vip.window.VipOrderWindow.PickVipAndOpen(this);

        private void PendingSaleMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new PendingSaleOrderWindow(this).Show();
        }

        private void SettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new SettingsWindow(this).ShowDialog();
        }

        /// <summary>
        /// 公告: the announcements, one after another, in a message window.
        /// </summary>
        private async void NoticeTextBlock_OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The new-notice mark is hidden before the announcements are read.
            NoticeTextBlock.Visibility = Visibility.Collapsed;
            // The query runs on the thread pool; nothing is shown when it returns null or an empty
            // list.
            var announcements = await Task.Run(() => AnnouncementService.QueryAnnouncement());
            if (announcements == null || announcements.Count == 0) return;
            // Each announcement is its title, its creation time and its content, with a blank line
            // between announcements.
            var text = string.Join("\n\n", announcements.ConvertAll(a =>
                a.Title + "  " + a.CreatedTime.ToString("yyyy-MM-dd HH:mm") + "\n" + a.Content));
            new MessageWindow(text, false, true, this).ShowDialog(false, true);
        }

        private void XjOrderListMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new hs.window.XjOrderListWindow(this).ShowDialog();
        }

        private void SzMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new sz.window.SzWindow(this).ShowDialog();
        }

        private void InventoryMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new inventory.window.InventoryWindow(this).ShowDialog();
        }

        private void Supply_Click(object sender, RoutedEventArgs e) => new supply.window.SupplyWindow(this).Show();

        /// <summary>
        /// For a selected batch the supplier order window gets the batch's supplier.
        /// </summary>
        private void SupplierOrder_Click(object sender, RoutedEventArgs e) => supply.window.SupplierOrderWindow.Open(this, supply.service.SupplierService.SelectById(SelectedSupplierOfGoods()));

        private void SupplierList_Click(object sender, RoutedEventArgs e) => new supply.window.SupplierListWindow(this).Show();

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void SaleWindow_OnClosed(object sender, EventArgs e)
        {
            // The static events drop their handlers, so this closed window is no longer called.
            SyncService.SyncComplete -= OnSyncComplete;
            ByMqttClient.MessageDealer -= OnMqttMessage;
            // When a newer sale window has already set Current, its flags are left alone.
            if (Current != this) return;
            ClearUtils.IsSaleWindowOn = false;
            Current = null;
            // Logout and restart open the LoginWindow first; otherwise the program ends here.
            if (!ClearUtils.IsLoginWindowOn) Application.Current.Shutdown();
        }
    }
    /// <summary>
    /// The cart rules of the sale screen, apart from the window.
    /// </summary>
    public static class SaleCart
    {
        /// <summary>
        /// A new cart line for a product: its list price for the way it is sold (weight price or
        /// package price, 0 when it has no sale mode) and its basket, tare and extra-charge defaults.
        /// </summary>
        public static CartProduct NewCartProduct(Product product, int saleFunc)
        {
            var cartProduct = new CartProduct { Product = product, SaleFunc = saleFunc };
            // Weight price is checked first: a weight-sold product with WeightPrice 3.5 gets 3.5;
            // a package-only one gets PackagePrice; one sold neither way gets 0.
            cartProduct.Price = product.IsSaleByWeight.GetValueOrDefault() ? product.WeightPrice.GetValueOrDefault()
                : product.IsSaleByPackage.GetValueOrDefault() ? product.PackagePrice.GetValueOrDefault() : 0m;
            // A flag counts as on only when it equals 1.
            cartProduct.EnableBasket = product.EnableBasket == 1;
            // The basket price is copied as a nullable value, without a default.
            cartProduct.BasketPrice = product.BasketPrice;
            cartProduct.EnablePeel = product.EnablePeel == 1;
            cartProduct.UnitPeelWeight = product.UnitPeelWeight.GetValueOrDefault();
            cartProduct.EnableExtra = product.EnableExtra == 1;
            cartProduct.ExtraPrice = product.ExtraPrice.GetValueOrDefault();
            return cartProduct;
        }

        /// <summary>
        /// The cart line a sale line was made from (SaleCashier.MakeSale): a return line (negative
        /// count or weight) is a XT line again with its figures positive; the sold price and the
        /// basket, tare and extra-charge parts whose flag is on replace the product's defaults.
        /// </summary>
        public static CartProduct ToCartProduct(Product product, SaleProduct line)
        {
            // A line is a return when either its count or its weight is negative.
            bool isReturn = line.ProductCount < 0 || line.ProductWeight < 0;
            int sign = isReturn ? -1 : 1;
            CartProduct cartProduct = NewCartProduct(product, isReturn ? SaleFuncMode.XT : SaleFuncMode.XS);
            // A ProductCount of -3 gives sign -1, so the rebuilt XT line has Count 3.
            cartProduct.Count = sign * line.ProductCount.GetValueOrDefault();
            cartProduct.Weight = sign * line.ProductWeight.GetValueOrDefault();
            cartProduct.Price = line.ProductPrice.GetValueOrDefault();
            cartProduct.EnableBasket = line.BasketFlag == 1;
            cartProduct.BasketCount = sign * line.BasketCount.GetValueOrDefault();
            // Where the sold line has no price, the product default set above is kept.
            cartProduct.BasketPrice = line.BasketPrice ?? cartProduct.BasketPrice;
            cartProduct.BasketMoney = sign * line.BasketMoney.GetValueOrDefault();
            cartProduct.EnablePeel = line.PeelFlag == 1;
            // Peel count and peel weight are copied without the sign.
            cartProduct.PeelCount = line.PeelCount.GetValueOrDefault();
            cartProduct.UnitPeelWeight = line.UnitPeelWeight ?? cartProduct.UnitPeelWeight;
            cartProduct.PeelWeight = line.PeelWeight.GetValueOrDefault();
            cartProduct.EnableExtra = line.ExtraFlag == 1;
            cartProduct.ExtraCount = sign * line.ExtraCount.GetValueOrDefault();
            cartProduct.ExtraPrice = line.ExtraPrice ?? cartProduct.ExtraPrice;
            cartProduct.ExtraMoney = sign * line.ExtraMoney.GetValueOrDefault();
            return cartProduct;
        }

        /// <summary>
        /// The held order (GD) of a cart: the lines and totals of the cart's sale, with the
        /// customer (none for a walk-in customer).
        /// </summary>
        public static PendingSale MakePendingSale(IList<CartProduct> cartProducts, Vip vip)
        {
            // The sale is made from the cart first, so the held order has the same lines and
            // totals.
            Sale sale = SaleCashier.MakeSale(cartProducts);
            var pendingSale = new PendingSale
            {
                DocumentType = "GD",
                VipId = vip == null ? null : vip.Id,
                VipName = vip == null ? null : vip.VipName,
                VipMobilePhone = vip == null ? null : vip.MobilePhone,
                ProductList = new List<PendingSaleProduct>(sale.ProductList.Count),
                SaleMoney = sale.SaleMoney,
                ExtraCount = sale.ExtraCount,
                ExtraMoney = sale.ExtraMoney,
                PeelCount = sale.PeelCount,
                PeelWeight = sale.PeelWeight,
                BasketCount = sale.BasketCount,
                BasketMoney = sale.BasketMoney
            };
            // Sale line i is paired with cart line i, so this relies on MakeSale keeping one line
            // per cart line in cart order.
            for (int i = 0; i < sale.ProductList.Count; i++)
            {
                SaleProduct line = sale.ProductList[i];
                Product product = cartProducts[i].Product;
                // Px numbers lines from 1 in cart order; template id, batch state and car number
                // come from the product, the other fields from the sale line.
                pendingSale.ProductList.Add(new PendingSaleProduct
                {
                    Px = i + 1,
                    ProductId = line.ProductId, ProductTemplateId = product.ProductTemplateId, ProductName = line.ProductName,
                    ProductCode = line.ProductCode, ProductSpec = line.ProductSpec, ProductPackageName = line.ProductPackageName,
                    SupplierId = line.SupplierId, SupplierName = line.SupplierName, SupplierRole = line.SupplierRole,
                    SupplyBatchId = line.SupplyBatchId, SupplyBatchCode = line.SupplyBatchCode, SupplyBatchState = product.SupplyBatchState,
                    SupplyCarNo = product.SupplyCarNo, SupplyMode = line.SupplyMode, SaleMode = line.SaleMode,
                    ProductCount = line.ProductCount, ProductWeight = line.ProductWeight, ProductPrice = line.ProductPrice,
                    SaleMoney = line.SaleMoney,
                    ExtraFlag = line.ExtraFlag, ExtraCount = line.ExtraCount, ExtraPrice = line.ExtraPrice, ExtraMoney = line.ExtraMoney,
                    PeelFlag = line.PeelFlag, PeelCount = line.PeelCount, UnitPeelWeight = line.UnitPeelWeight, PeelWeight = line.PeelWeight,
                    BasketFlag = line.BasketFlag, BasketCount = line.BasketCount, BasketPrice = line.BasketPrice, BasketMoney = line.BasketMoney
                });
            }
            // Missing values count as 0: lines with counts 2, 3 and none give 5.
            pendingSale.ProductCount = pendingSale.ProductList.Sum(p => p.ProductCount.GetValueOrDefault());
            pendingSale.ProductWeight = pendingSale.ProductList.Sum(p => p.ProductWeight.GetValueOrDefault());
            return pendingSale;
        }
    }
}
