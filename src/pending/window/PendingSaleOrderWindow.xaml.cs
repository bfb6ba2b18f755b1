/*
 * Shows pending sales from the tenant service one page at a time, shows the chosen sale's
 * products, and lets the user pay, void, edit or print it. RetrieveSales fetches a page into the
 * bound list. SelectFirst or a click hands a row to SelectSale, which fetches the full sale with
 * its products, swaps it into the list and passes it to InitSale to fill the summary control and
 * product list. The fetching methods share the _loading flag and skip work while another request
 * runs; voiding uses its own _onZf flag. After a payment or void, RemoveCurrentAndReload drops the
 * row and then reselects, refetches the page or pulls one extra record to refill it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.basket.model;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.pending.model;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.sale.model;
using ValriRa.sale.window;
using ValriRa.sz.service;
using ValriRa.tenant.model;
using ValriRa.vip.model;

namespace ValriRa.pending.window
{
    /// <summary>
    /// 挂单单据
    /// </summary>
    public partial class PendingSaleOrderWindow
    {
        /// <summary>
        /// Rows of the current page, bound to SaleOrderListBox; SelectSale and Reset replace
        /// entries in place, found with IndexOf, so the row order is kept.
        /// </summary>
        private readonly ObservableCollection<PendingSale> _observedPendingSales =
            new ObservableCollection<PendingSale>();

        /// <summary>
        /// Products of the selected sale, bound to ProductListBox and refilled only by InitSale.
        /// </summary>
        private readonly ObservableCollection<PendingSaleProduct> _observedPendingSaleProducts =
            new ObservableCollection<PendingSaleProduct>();

        /// <summary>
        /// Paging state bound to PageGrid; PageIndex is zero-based here, Count holds the server
        /// total and PageSize is set once the window has loaded.
        /// </summary>
        private readonly ByPage _byPage = new ByPage();
        /// <summary>
        /// The sale whose details are shown; null means the detail panel is empty.
        /// </summary>
        private PendingSale _selectedObservedSale;

        /// <summary>
        /// Set while RetrieveSales, SelectSale or GetOneAndAddToObserved awaits a request; each of
        /// these returns at once if it is already set, so a second call is dropped, not queued.
        /// </summary>
        private volatile bool _loading;
        /// <summary>
        /// Guards DoZf against a second void request while one is pending, independently of
        /// _loading.
        /// </summary>
        private volatile bool _onZf = false;

        public PendingSaleOrderWindow(Window owner)
        {
            InitializeComponent();

            Owner = owner;

            _byPage.Show = Visibility.Hidden;
            PageGrid.DataContext = _byPage;

            SaleOrderListBox.ItemsSource = _observedPendingSales;
            ProductListBox.ItemsSource = _observedPendingSaleProducts;
        }

        /// <summary>
        /// 获取单据
        /// </summary>
        private async void RetrieveSales()
        {
            // A call made while another load runs is ignored, which is why callers clear _loading
            // before calling in.
            if (_loading) return;

            _loading = true;

            // Clears the selection and product list before the request so the previous sale is not
            // shown while the new page loads.
            _selectedObservedSale = null;
            _observedPendingSales.Clear();
            InitSale(_selectedObservedSale);
            // A previous-page click on the first page leaves -1; it is clamped back to 0 here.
            if (_byPage.PageIndex < 0)
                _byPage.PageIndex = 0;
            // The server counts pages from 1, so PageIndex 0 requests pageIndex=1; only state=1
            // sales are listed, newest first.
            var url =
                $"/tenant/pending-sales?state=1&sortType=desc&pageIndex={_byPage.PageIndex + 1}&pageSize={_byPage.PageSize}";
            LoadingWindow.Current.Show(this);
            var result = await Task.Run(() => ByHttpClient.Get<List<PendingSale>>(url,
                new Dictionary<string, string>(2)
                {
                    {"Lcyg-Query-Stat", "0"},
                    {"Lcyg-Query-Count", "1"}
                }, true));
            LoadingWindow.Current.Hide();

            // Set when an empty page past the first forces a step back and a refetch.
            var renCount = false;

            try
            {
                if (result.Code == "1")
                {
                    var list = result.Data;
                    if (list == null || list.Count == 0)
                    {
                        // An empty page past the first, for example page index 2 after its last
                        // rows were removed, steps back to index 1 and is refetched in the finally
                        // block.
                        if (_byPage.PageIndex > 0)
                        {
                            _byPage.PageIndex = _byPage.PageIndex - 1;
                            renCount = true;
                        }
                        else
                        {
                            // An empty first page keeps the list empty and only records the total.
                            _byPage.Count = result.Total;
                        }
                    }
                    else
                    {
                        _byPage.Count = result.Total;
                        // The sale window's pending-sale counter is updated with the same total.
                        SaleWindow.Current.UpdateGdCount(result.Total);
                        _observedPendingSales.Clear();
                        foreach (var observedPendingSale in list)
                        {
                            _observedPendingSales.Add(observedPendingSale);
                        }
                    }
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                // _loading must be cleared before the recursive call or SelectFirst, because
                // RetrieveSales and SelectSale return early while it is set.
                _loading = false;
                if (renCount)
                {
                    RetrieveSales();
                }
                else
                {
                    SelectFirst();
                }

                // Gives focus back to the window so keyboard handling such as Escape keeps
                // working.
                Focus();
            }
        }

        /// <summary>
        /// Shows the first row with full details, or clears the panel when the page is empty.
        /// </summary>
        private void SelectFirst()
        {
            if (_observedPendingSales.Count > 0)
            {
                SaleOrderListBox.SelectedIndex = 0;
                _selectedObservedSale = _observedPendingSales[0];
                SelectSale();
            }
            else
            {
                _selectedObservedSale = null;
                InitSale(_selectedObservedSale);
            }
        }

        /// <summary>
        /// 编辑保存成功后，替换被编辑的observedPendingSale
        /// </summary>
        /// <param name="observedPendingSale"></param>
        /// <param name="newPendingSale"></param>
        public void Reset(PendingSale observedPendingSale, PendingSale newPendingSale)
        {
            // A sale no longer in the list is ignored; otherwise the new copy goes into the same
            // position and becomes the shown sale.
            var index = _observedPendingSales.IndexOf(observedPendingSale);
            if (index < 0) return;
            _observedPendingSales.Remove(observedPendingSale);
            _observedPendingSales.Insert(index, newPendingSale);
            _selectedObservedSale = newPendingSale;
            InitSale(_selectedObservedSale);
        }

        /// <summary>
        /// 选择单据
        /// </summary>
        public async void SelectSale()
        {
            // Needs a selected row; the row's Id is used to fetch the full sale including its
            // products.
            if (_selectedObservedSale == null) return;

            if (_loading) return;

            _loading = true;
            try
            {
                LoadingWindow.Current.Show(this);
                var id = _selectedObservedSale.Id;
                var result = await Task.Run(() => ByHttpClient.Get<PendingSale>("/tenant/pending-sales/" + id + "/u",
                    new Dictionary<string, string>(1) {{"Lcyg-Request-Items", "product"}}, true));
                LoadingWindow.Current.Hide();

                if (result.Code == "1")
                {
                    var newSale = result.Data;
                    // With no data the display stays as it was.
                    if (newSale == null)
                    {
                        return;
                    }

                    // State 0 means the sale was already voided; it is reported and removed from
                    // the page.
                    if (newSale.State == 0)
                    {
                        new MessageWindow("该单据已作废！", false, false, this).ShowDialog(false, true);

                        // Cleared early because RemoveCurrentAndReload may call RetrieveSales or
                        // GetOneAndAddToObserved, which would return at their _loading check.
                        _loading = false;

                        RemoveCurrentAndReload();

                        return;
                    }

                    // The list may have changed during the await; if the row is gone the panel is
                    // cleared instead.
                    var index = _observedPendingSales.IndexOf(_selectedObservedSale);
                    if (index < 0)
                    {
                        _selectedObservedSale = null;
                        InitSale(_selectedObservedSale);
                        return;
                    }

                    // Replacing the row drops the list box selection, so the new copy is selected
                    // again just after.
                    _observedPendingSales.Remove(_selectedObservedSale);
                    _observedPendingSales.Insert(index, newSale);
                    _selectedObservedSale = newSale;
                    SaleOrderListBox.SelectedItem = newSale;
                    InitSale(_selectedObservedSale);
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
            }
        }

        /// <summary>
        /// Sets the shown sale, the summary control and the product list together; null clears the
        /// panel.
        /// </summary>
        private void InitSale(PendingSale pendingSale)
        {
            _selectedObservedSale = pendingSale;

            SaleSummaryControl.PendingSale = pendingSale;

            _observedPendingSaleProducts.Clear();

            if (pendingSale == null) return;

            if (pendingSale.ProductList != null && pendingSale.ProductList.Count > 0)
            {
                foreach (var saleProduct in pendingSale.ProductList)
                {
                    _observedPendingSaleProducts.Add(saleProduct);
                }
            }
        }

        /// <summary>
        /// 删除当前_observedPendingSales中显示的数据，然后重新获取
        /// </summary>
        public void RemoveCurrentAndReload()
        {
            // Keeps the page full and the count right after the selected row is paid or voided.
            if (_selectedObservedSale == null) return;
            _observedPendingSales.Remove(_selectedObservedSale);
            // Everything fits on one page, for example Count 5 with PageSize 8: the count drops to
            // 4 and the first remaining row is shown.
            if (_byPage.Count <= _byPage.PageSize)
            {
                _byPage.Count = _byPage.Count - 1;
                SelectFirst();
            }
            else
            {
                // On the last page nothing follows to move up; if the page is now empty,
                // RetrieveSales finds it empty and steps back a page.
                if (_byPage.PageIndex == _byPage.TotalPage - 1) //最后一页
                {
                    _byPage.Count = _byPage.Count - 1;
                    if (_observedPendingSales.Count == 0)
                    {
                        RetrieveSales();
                    }
                    else
                    {
                        SelectFirst();
                    }
                }
                else
                {
                    // On an earlier page one row is missing, so a single record is fetched using
                    // the last row's creation timestamp as pt and appended to refill the page.
                    _byPage.Count = _byPage.Count - 1;
                    if (_byPage.Count > 0)
                    {
                        if (_observedPendingSales.Count > 0)
                        {
                            // A missing timestamp is sent as 0.
                            GetOneAndAddToObserved(_observedPendingSales.Last().CreatedTimestamp.GetValueOrDefault());
                        }
                        else
                        {
                            // An empty non-first page moves to the previous page and reloads it.
                            if (_byPage.PageIndex > 0)
                            {
                                PreviousPageButton_OnClick(null, null);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 取得一条数据并添加到_observedPendingSales里
        /// </summary>
        /// <param name="pt"></param>
        private async void GetOneAndAddToObserved(long pt)
        {
            // Requests one record with pageSize=1 and the given pt; SelectFirst runs in finally so
            // a row is shown even if the request fails.
            if (_loading) return;
            _loading = true;
            try
            {
                var url = $"/tenant/pending-sales?state=1&sortType=desc&pageIndex=1&pageSize=1&pt={pt}";
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Get<List<PendingSale>>(url, null, true));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    var list = result.Data;
                    if (list != null && list.Count > 0)
                    {
                        _observedPendingSales.Add(list[0]);
                    }
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
                SelectFirst();
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing is ignored while a load runs.
            if (_loading) return;

            Owner.Activate();

            DoClose();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void DoClose()
        {
            // Returns focus to the owner and unbinds the collections before closing.
            Owner.Activate();
            Owner.Focus();

            _observedPendingSales.Clear();
            _observedPendingSaleProducts.Clear();
            PageGrid.DataContext = null;
            SaleOrderListBox.ItemsSource = null;
            ProductListBox.ItemsSource = null;

            Close();
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // May go to -1 on the first page; RetrieveSales clamps it to 0.
            _byPage.PageIndex = _byPage.PageIndex - 1;
            RetrieveSales();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // There is no upper bound here; an empty page past the end makes RetrieveSales step
            // back.
            _byPage.PageIndex = _byPage.PageIndex + 1;
            RetrieveSales();
        }

        private void SaleOrderListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the row that is already shown does not refetch it.
            var item = (PendingSale) SaleOrderListBox.SelectedItem;
            if (item == null) return;
            if (_selectedObservedSale != null && item.Id == _selectedObservedSale.Id) return;

            _selectedObservedSale = item;

            SelectSale();
        }

        /// <summary>
        /// 收银
        /// </summary>
        private async void Cashier_Click(object sender, RoutedEventArgs e)
        {
            // Payment needs the Sale permission and a selected sale whose products were loaded by
            // SelectSale.
            if (!PermissionEnum.Check(PermissionEnum.Sale, this)) return;

            if (_selectedObservedSale == null) return;
            foreach (var observedPendingSaleProduct in _selectedObservedSale.ProductList)
            {
                // Products of a deleted (0, 9) or accounted (3) supply batch block payment. The
                // message depends on whether the state equals OrderStateEnum.Hs.Code.
                if (observedPendingSaleProduct.IsDel || observedPendingSaleProduct.IsHs)
                {
                    var msg = "该挂单存在已删除商品  不能收银！";
                    if (observedPendingSaleProduct.SupplyBatchState == OrderStateEnum.Hs.Code)
                    {
                        msg = "该挂单存在已核算商品  不能收银！";
                    }
                    new MessageWindow(msg, false, false, this).ShowDialog(false, true);
                    return;
                }
            }
            if (_loading) return;
            LoadingWindow.Current.Show(this);
            // Fetches the member linked to the sale by VipId.
            var result = await Task.Run(() => ByHttpClient.Get<Vip>("/tenant/vips/" + _selectedObservedSale.VipId));
            LoadingWindow.Current.Hide();

            Vip vip = null;
            try
            {
                if (result.Code == "1")
                {
                    // A member with VipCode "0000" is passed as no member, so the cashier gets
                    // null.
                    if (result.Data != null && result.Data.VipCode != "0000")
                        vip = result.Data;
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    // On failure the payment stops here; the finally block still hides the loading
                    // window.
                    return;
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
            }

            // Builds the sale to pay from the pending sale, keeping its Id as PendingSaleId and
            // copying its totals.
            var sale = new Sale()
            {
                PendingSaleId = _selectedObservedSale.Id,
                VipId = _selectedObservedSale.VipId,
                ProductList = new List<SaleProduct>(_selectedObservedSale.ProductList.Count),
                ExtraCount = _selectedObservedSale.ExtraCount,
                ExtraMoney = _selectedObservedSale.ExtraMoney,
                PeelCount = _selectedObservedSale.PeelCount,
                PeelWeight = _selectedObservedSale.PeelWeight,
                BasketCount = _selectedObservedSale.BasketCount,
                BasketMoney = _selectedObservedSale.BasketMoney,
                SaleMoney = _selectedObservedSale.SaleMoney
            };
            // Set when any product has SupplierRole 1; this changes the cashier window and skips
            // loading the member items below.
            var containsConsignment = false;
            foreach (var pendingSaleProduct in _selectedObservedSale.ProductList)
            {
                if (pendingSaleProduct.SupplierRole == 1)
                {
                    containsConsignment = true;
                }

                var saleProduct = new SaleProduct
                {
                    SupplierId = pendingSaleProduct.SupplierId,
                    ProductId = pendingSaleProduct.ProductId,
                    ProductCount = pendingSaleProduct.ProductCount,
                    ProductPrice = pendingSaleProduct.ProductPrice,
                    ProductName = pendingSaleProduct.ProductName,
                    ProductCode = pendingSaleProduct.ProductCode,
                    ProductSpec = pendingSaleProduct.ProductSpec,
                    ProductPackageName = pendingSaleProduct.ProductPackageName,
                    SupplyBatchId = pendingSaleProduct.SupplyBatchId,
                    SaleMode = pendingSaleProduct.SaleMode,
                    ProductWeight = pendingSaleProduct.ProductWeight,
                    SupplierName = pendingSaleProduct.SupplierName,
                    SaleMoney = pendingSaleProduct.SaleMoney
                };

                // Extra, basket and peel values are copied only when their count is present and
                // non-zero; otherwise the SaleProduct keeps its defaults.
                if (pendingSaleProduct.ExtraCount != null && pendingSaleProduct.ExtraCount != 0)
                {
                    saleProduct.ExtraCount = pendingSaleProduct.ExtraCount;
                    saleProduct.ExtraPrice = pendingSaleProduct.ExtraPrice;
                    saleProduct.ExtraMoney = pendingSaleProduct.ExtraMoney;
                }

                if (pendingSaleProduct.BasketCount != null && pendingSaleProduct.BasketCount != 0)
                {
                    saleProduct.BasketCount = pendingSaleProduct.BasketCount;
                    saleProduct.BasketPrice = pendingSaleProduct.BasketPrice;
                    saleProduct.BasketMoney = pendingSaleProduct.BasketMoney;
                }

                if (pendingSaleProduct.PeelCount != null && pendingSaleProduct.PeelCount != 0)
                {
                    saleProduct.PeelCount = pendingSaleProduct.PeelCount;
                    saleProduct.UnitPeelWeight = pendingSaleProduct.UnitPeelWeight;
                    saleProduct.PeelWeight = pendingSaleProduct.PeelWeight;
                }

                sale.ProductList.Add(saleProduct);
            }

            var vipSzItems = new ObservableCollection<VipSzItem>();

            if (!containsConsignment)
            {
                // Loaded only when no product has SupplierRole 1; otherwise the cashier gets an
                // empty list.
                var tv = SzService.SelectVipSzItems();

                if (tv != null && tv.Count > 0)
                {
                    foreach (var vipSzItem in tv)
                    {
                        vipSzItems.Add(vipSzItem);
                    }
                }
            }

            var basketModels = new ObservableCollection<BasketModel>();

            // Baskets are allowed only when the tenant setting ALLOW_BASKET is "1"; the basket
            // list starts empty.
            var saleCashierWindow = new SaleCashierWindow(this, containsConsignment,
                new SaleTenantConfig() {AllowBasket = TenantConfig.Get("ALLOW_BASKET") == "1"},
                sale, vip, vipSzItems, basketModels);
            // After a successful payment the pending sale is removed from the page and the page is
            // refilled.
            saleCashierWindow.CashierSuccess = s => RemoveCurrentAndReload();
            saleCashierWindow.ShowDialog();
        }

        /// <summary>
        /// 作废挂单
        /// </summary>
        private void ZF_Click(object sender, RoutedEventArgs e)
        {
            // Voiding needs both the Sale and the Zf permissions.
            if (!PermissionEnum.Check(PermissionEnum.Sale, this)
                || !PermissionEnum.Check(PermissionEnum.Zf, this)) return;

            if (_selectedObservedSale == null) return;
            // On confirm DoZf runs with no description; the dialog's Owner is set to this window
            // after it is built.
            var permissionWindow = new MessageWindow("确认作废挂单单据吗？", true, true, Owner);
            permissionWindow.ConfirmButtonClick += () => { DoZf(null); };
            permissionWindow.Owner = this;
            permissionWindow.ShowDialog(false, true);
        }

        /// <summary>
        /// 作废单据
        /// </summary>
        /// <param name="desc"></param>
        private async void DoZf(string desc)
        {
            // The outcome flags are set inside try and acted on in finally, after the request has
            // finished.
            var rmCurrent = false;
            var resetState = false;
            if (_onZf) return;
            _onZf = true;
            try
            {
                var postSale = new PostSale
                {
                    Id = _selectedObservedSale.Id,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // The void is sent as a DELETE whose body carries the sale Id and the description.
                var result = await Task.Run(() => ByHttpClient.Delete<Sale>("/tenant/pending-sales", postSale));
                LoadingWindow.Current.Hide();

                if (result.Code == "1")
                {
                    //打印作废单
                    try
                    {
                        // A void slip prints only when printing is enabled, both print_xs and
                        // print_zf are on, and the server returned the sale.
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_xs") &&
                            PrintConfig.IsPrintItem("print_zf") && result.Data != null)
                        {
                            Sale newSale = result.Data;
                            DateTime rejectedTime;
                            // Uses the void time from the response, or else parses the server time
                            // sent with the result.
                            if (newSale != null && newSale.RejectedTime != null)
                            {
                                rejectedTime = newSale.RejectedTime.GetValueOrDefault();
                            }
                            else
                            {
                                rejectedTime = DateTime.Parse(result.SysTime);
                            }

                            // The void details are written onto the shown sale and its document
                            // type set to GDFJ, so the slip prints as a void.
                            _selectedObservedSale.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                            _selectedObservedSale.RejectedDescription = postSale.Description;
                            _selectedObservedSale.RejectedTime = rejectedTime;
                            _selectedObservedSale.DocumentType = "GDFJ";
                            PrintUtils.PrintPendingSale(_selectedObservedSale, isDirectly: true);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Printing errors are only logged; the void is still reported as
                        // successful.
                        App.log.Error(exception.Message);
                        App.log.Error(exception.StackTrace);
                    }

                    new MessageWindow("作废成功！", false, false, this, type: MessageType.Success).ShowDialog(false, true);
                    rmCurrent = true;
                }
                else
                {
                    // For sync.000001 the server's state decides the follow-up: 0 removes the row,
                    // 9 refetches the sale; the error message is shown in both cases.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            var o = result.Others["state"];
                            try
                            {
                                // Converting through a string accepts the boxed value whatever its
                                // numeric type; a bad value is logged and nothing is done.
                                var state = Convert.ToInt32(Convert.ToString(o));
                                if (state == 0)
                                {
                                    rmCurrent = true;
                                }
                                else if (state == 9)
                                {
                                    resetState = true;
                                }
                            }
                            catch (Exception exception)
                            {
                                App.log.Error(exception.Message);
                                App.log.Error(exception.StackTrace);
                            }
                        }
                    }

                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();

                if (rmCurrent)
                {
                    // Runs after the loading window is hidden, so the removal or refetch can show
                    // its own loading window.
                    RemoveCurrentAndReload();
                }
                else if (resetState)
                {
                    SelectSale();
                }

                // Cleared last so the follow-up reload finishes before another void can start.
                _onZf = false;
            }
        }

        /// <summary>
        /// 修改挂单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnXgClick(object sender, RoutedEventArgs e)
        {
            // Editing needs the Sale and OrderEdit permissions and opens a non-modal edit window
            // for the shown sale.
            if (!PermissionEnum.Check(PermissionEnum.Sale, this)
                || !PermissionEnum.Check(PermissionEnum.OrderEdit, this)) return;

            new PendingSaleWindow(this, _selectedObservedSale).Show();
        }

        private void PendingSaleOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            var basicFontSize = (double) Application.Current.Resources["BasicFontSize"];
            // Rows per page follow the list height, for example 600 / (20 * 3) = 10 rows when the
            // font size is 20.
            _byPage.PageSize = (int) Math.Floor(SaleOrderListBox.ActualHeight / (basicFontSize * 3));
            // The first load is started from a worker thread and marshalled back to the UI thread
            // with Dispatcher.Invoke.
            Task.Run(() => { Dispatcher.Invoke(RetrieveSales); });
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window without checking _loading, unlike the back button.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                DoClose();
            }
        }

        /// <summary>
        /// 打印挂单
        /// </summary>
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedObservedSale == null) return;
            if (!PrintUtils.CanPrint(this)) return;
            // Document type GD marks an ordinary pending-sale print, unlike GDFJ used for the void
            // slip.
            _selectedObservedSale.DocumentType = "GD";
            PrintUtils.PrintPendingSale(_selectedObservedSale, false);
        }
    }
}
