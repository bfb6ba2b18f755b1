/*
 * Lists one customer's documents of one kind (_docPath) for the chosen dates, a page at a time,
 * and shows the picked document in a page object that is created on first use and then reused.
 * List rows hold only summaries, so RetrieveAndShow fetches the full document and swaps it into
 * the list in place. Ticking documents puts their money on credit into _selectedQk, which survives
 * paging and feeds the totals on _pageInfo and the HYJS settlement. DoPostPay posts settlements
 * and refunds and then reloads the balance and the list. _loading keeps loads to one at a time and
 * _isSubmitting does the same for posts, while page and kind changes are refused as long as the
 * shown sale or deposit is being modified.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.basket.model;
using ValriRa.basket.page;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.interface1;
using ValriRa.common.utils;
using ValriRa.confirm.model;
using ValriRa.confirm.window;
using ValriRa.pay.model;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.result;
using ValriRa.sale.model;
using ValriRa.sale.page;
using ValriRa.sale.window;
using ValriRa.vip.model;
using ValriRa.vip.page;
using ValriRa.vip.service;

namespace ValriRa.vip.window
{
    /// <summary>
    /// 客户单据: one customer's sales, basket deposits and expenses, a page at a time within a date
    /// range. The picked document is shown in SaleOrderPage, BasketOrderPage or VipZcOrderPage, which
    /// report back through IOrderPageOutInterface. Documents with money on credit (SZ) can be ticked
    /// and settled together (HYJS, with a discount through SelectJsModel); the customer's balance can
    /// be refunded (HYTK, TkConfirmWindow). It also opens the payment records and help overlays.
    /// </summary>
    public partial class VipOrderWindow : Window, IOrderPageOutInterface<Sale>, IOrderPageOutInterface<Basket>,
        IOrderPageOutInterface<VipSz>
    {
        /// <summary>
        /// RefreshVip replaces this with the server's copy, so the balance shown and the one
        /// Tk_Click checks follow the latest fetch.
        /// </summary>
        private Vip _vip;

        /// <summary>
        /// Holds the zero-based page index, page size and total count, plus the ticked count and
        /// credit sum shown in PagePanel.
        /// </summary>
        private readonly SalePageInfo _pageInfo = new SalePageInfo();

        /// <summary>
        /// Holds objects of the kind in _docPath; RetrieveDocs clears it before each load.
        /// </summary>
        private readonly ObservableCollection<object> _observedDocs = new ObservableCollection<object>();

        /// <summary>
        /// Ticked documents (id, money on credit), kept across pages until settled or the kind changes.
        /// </summary>
        private readonly Dictionary<string, decimal> _selectedQk = new Dictionary<string, decimal>();

        /// <summary>
        /// Path of the listed kind under /tenant: sales, baskets or vip/szs.
        /// </summary>
        private string _docPath = "sales";

        /// <summary>
        /// Each page is created on first need with this window as both owner and
        /// IOrderPageOutInterface callback, and then reused.
        /// </summary>
        private SaleOrderPage _saleOrderPage;
        private BasketOrderPage _basketOrderPage;
        private VipZcOrderPage _vipZcOrderPage;

        private object _selectedDoc;
        private SelectJsModel _selectJsModel;
        /// <summary>
        /// The settlement pay mode; it is XJ until a radio button's Tag sets another code.
        /// </summary>
        private string _jsPayMode = "XJ";

        private volatile bool _loading;
        private volatile bool _isSubmitting;

        /// <summary>
        /// Picks a customer in VipListPopupWindow and opens that customer's documents.
        /// </summary>
        public static void PickVipAndOpen(Window owner)
        {
            var vipListPopupWindow = new VipListPopupWindow(owner);
            // The callback opens a non-modal VipOrderWindow for the customer picked in the popup.
            vipListPopupWindow.DoSelectVip = vip => new VipOrderWindow(owner, vip).Show();
            vipListPopupWindow.ShowDialog();
        }

        public VipOrderWindow(Window owner, Vip vip)
        {
            InitializeComponent();
            Owner = owner;
            // The window is sized at 90 by 45 times the BasicFontSize resource, capped at the
            // primary screen; a size of 16 asks for 1440 by 720. The cast needs that resource to
            // be a double.
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = Math.Min(SystemParameters.PrimaryScreenWidth, fontSize * 90);
            Height = Math.Min(SystemParameters.PrimaryScreenHeight, fontSize * 45);
            _vip = vip;
            _pageInfo.PageSize = 15;
            // The default range covers the last 30 days up to today; RetrieveDocs turns the dates
            // into start-of-day and end-of-day timestamps for st and et.
            StartDatePicker.SelectedDate = DateTime.Today.AddDays(-30);
            EndDatePicker.SelectedDate = DateTime.Today;
            PagePanel.DataContext = _pageInfo;
            DocListView.ItemsSource = _observedDocs;
            ShowVip();
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            RetrieveDocs();
        }

        private void ShowVip()
        {
            VipNameTextBlock.Text = "客户:" + _vip.VipName;
            // A negative balance is what the customer owes.
            VipBalanceTextBlock.Text = _vip.AccountBalance.GetValueOrDefault() < 0
                ? "欠款:" + _vip.Ysqk
                : "余额:" + MathCalculateUtil.RoundAsStringWithDecimalExactly(_vip.AccountBalance.GetValueOrDefault(), 2);
        }

        private async void RefreshVip()
        {
            // There is no overlay and no error message here; a failed refresh leaves the old
            // customer and balance on screen.
            var result = await Task.Run(() => ByHttpClient.Get<Vip>("/tenant/vips/" + _vip.Id));
            if (result.Code == "1" && result.Data != null)
            {
                _vip = result.Data;
                ShowVip();
            }
        }

        /// <summary>
        /// Money of a document paid on credit (SZ): what is left to settle.
        /// </summary>
        private static decimal QkMoneyOf(List<Pay> payList)
        {
            if (payList == null) return 0;
            // Only SZ-mode entries are summed, with a null amount counted as 0: a sale paid 100 in
            // cash and 50 as SZ gives 50.
            return payList.Where(p => p.PayMode == PayModeEnum.SZ.Code).Sum(p => p.Money.GetValueOrDefault());
        }

        private static string IdOf(object doc)
        {
            // Any other object, null included, gives a null id, which callers either skip or turn
            // into "".
            if (doc is Sale sale) return sale.Id;
            if (doc is Basket basket) return basket.Id;
            return (doc as VipSz)?.Id;
        }

        /// <summary>
        /// A voided document (rejected) has nothing left to settle, nor has a return (XT, TY), whose
        /// credit lowers the debt instead.
        /// </summary>
        private static decimal SelectableQkMoney(object doc)
        {
            if (doc is Sale sale)
                return sale.RejectedTime.HasValue || sale.DocumentType == "XT" ? 0 : QkMoneyOf(sale.PayList);
            if (doc is Basket basket)
                return basket.RejectedTime.HasValue || basket.DocumentType == "TY" || basket.DocumentType == "XTTY"
                    ? 0 : QkMoneyOf(basket.PayList);
            // Any other object gives 0, which leaves its checkbox disabled.
            if (doc is VipSz vipSz) return vipSz.RejectedTime.HasValue ? 0 : QkMoneyOf(vipSz.PayList);
            return 0;
        }

        /// <summary>
        /// GET url as T; a failure is shown here.
        /// </summary>
        private async Task<Result<T>> Get<T>(string url, Dictionary<string, string> headers = null)
        {
            // The blocking call runs on a worker thread; a failure is only shown, not thrown, so
            // callers still check Code.
            var result = await Task.Run(() => ByHttpClient.Get<T>(url, headers));
            if (result.Code != "1") ByHttpClient.HandleErrorMessage(result, this);
            return result;
        }

        private async void RetrieveDocs()
        {
            if (_loading) return;
            _loading = true;
            var needReload = false;
            try
            {
                // The shown document is dropped before the list is cleared, so no page keeps
                // showing a document that is no longer listed.
                ShowDoc(null);
                _observedDocs.Clear();
                if (_pageInfo.PageIndex < 0) _pageInfo.PageIndex = 0;
                // vipId limits the list to this customer, sorted newest first, with a one-based
                // page number.
                var url = $"/tenant/{_docPath}?vipId={_vip.Id}&sortType=desc&pageIndex={_pageInfo.PageIndex + 1}&pageSize={_pageInfo.PageSize}";
                if (StartDatePicker.SelectedDate.HasValue)
                    url += "&st=" + DateTimeUtils.GetDateStartTimestamp(StartDatePicker.SelectedDate.Value);
                if (EndDatePicker.SelectedDate.HasValue)
                    url += "&et=" + DateTimeUtils.GetDateEndTimestamp(EndDatePicker.SelectedDate.Value);
                var headers = new Dictionary<string, string> { { Constants.QueryCount, "1" } };
                // The kind is captured before the await, so a result for a kind the user has since
                // left is thrown away at the check below.
                var path = _docPath;
                LoadingWindow.Current.Show(this);
                long total;
                string code;
                IEnumerable<object> docs;
                if (path == "sales")
                {
                    var result = await Get<List<Sale>>(url, headers);
                    code = result.Code; total = result.Total; docs = result.Data;
                }
                else if (path == "baskets")
                {
                    var result = await Get<List<Basket>>(url, headers);
                    code = result.Code; total = result.Total; docs = result.Data;
                }
                else
                {
                    var result = await Get<List<VipSz>>(url, headers);
                    code = result.Code; total = result.Total; docs = result.Data;
                }
                LoadingWindow.Current.Hide();
                // After a failed load, or if the kind changed during the request, the list stays
                // empty because it was cleared above.
                if (code != "1" || path != _docPath) return;
                var list = docs == null ? new List<object>() : docs.ToList();
                // An empty page past the first (after a void) steps back one page.
                if (list.Count == 0 && _pageInfo.PageIndex > 0)
                {
                    _pageInfo.PageIndex -= 1;
                    needReload = true;
                    return;
                }
                // The total asked for by the QueryCount header sets Count, which
                // NextPageButton_OnClick checks through TotalPage.
                _pageInfo.Count = total;
                foreach (var doc in list)
                {
                    _observedDocs.Add(doc);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
                // The reload runs after the guard is cleared, or the guard would drop it.
                if (needReload) RetrieveDocs();
            }
        }

        /// <summary>
        /// Fetches the whole document (lists leave out the goods lines) and shows it in its page.
        /// </summary>
        private async void RetrieveAndShow(object doc)
        {
            // A document without an id cannot be fetched, so selecting it changes nothing.
            var id = IdOf(doc);
            if (id == null) return;
            // The path is captured for the same reason as in RetrieveDocs: if the kind changes
            // while fetching, the result is dropped.
            var path = _docPath;
            var url = "/tenant/" + path + "/" + id;
            object full = null;
            LoadingWindow.Current.Show(this);
            try
            {
                if (doc is Sale)
                {
                    var result = await Get<Sale>(url);
                    if (result.Code == "1") full = result.Data;
                }
                else if (doc is Basket)
                {
                    var result = await Get<Basket>(url);
                    if (result.Code == "1") full = result.Data;
                }
                else
                {
                    var result = await Get<VipSz>(url);
                    if (result.Code == "1") full = result.Data;
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
            }
            if (full == null || path != _docPath) return;
            // If the summary is still listed, the full document takes its place at the same index,
            // so later ticks and actions see the complete object.
            var index = _observedDocs.IndexOf(doc);
            if (index >= 0) _observedDocs[index] = full;
            ShowDoc(full);
        }

        private void ShowDoc(object doc)
        {
            _selectedDoc = doc;
            if (doc is Sale sale)
            {
                // The page's Init method loads the new document into it before the frame navigates
                // there.
                if (_saleOrderPage == null) _saleOrderPage = new SaleOrderPage(this, this);
                _saleOrderPage.InitSale(sale);
                OrderFrame.Navigate(_saleOrderPage);
            }
            else if (doc is Basket basket)
            {
                if (_basketOrderPage == null) _basketOrderPage = new BasketOrderPage(this, this);
                _basketOrderPage.InitBasket(basket);
                OrderFrame.Navigate(_basketOrderPage);
            }
            else if (doc is VipSz vipSz)
            {
                if (_vipZcOrderPage == null) _vipZcOrderPage = new VipZcOrderPage(this, this);
                _vipZcOrderPage.InitVipSz(vipSz);
                OrderFrame.Navigate(_vipZcOrderPage);
            }
            else
            {
                // With no document, each page created so far is cleared; the frame keeps the page
                // it last showed.
                _saleOrderPage?.InitSale(null);
                _basketOrderPage?.InitBasket(null);
                _vipZcOrderPage?.InitVipSz(null);
            }
        }

        /// <summary>
        /// While the shown sale or deposit is being edited, the list stays as it is: the edit is
        /// finished (收银) or cancelled in the page first.
        /// </summary>
        private bool RefuseWhileModifying()
        {
            // _selectedDoc only becomes a Sale or a Basket through ShowDoc, which creates the
            // matching page first, so the page is not null here; an expense document is never
            // treated as being modified.
            var modifying = (_selectedDoc is Sale && _saleOrderPage.OnModifyMode()) ||
                            (_selectedDoc is Basket && _basketOrderPage.OnModifyMode());
            if (modifying)
                new MessageWindow("请先完成或取消修改！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
            return modifying;
        }

        private void DocListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var doc = DocListView.SelectedItem;
            // Selecting the shown document again, including the reset below, does nothing.
            if (doc == null || doc == _selectedDoc) return;
            if (RefuseWhileModifying())
            {
                // The selection goes back to the shown document, or to none if that document is no
                // longer listed; this assignment re-enters the handler, and the check above stops
                // it.
                DocListView.SelectedItem = _observedDocs.Contains(_selectedDoc) ? _selectedDoc : null;
                return;
            }
            RetrieveAndShow(doc);
        }

        /// <summary>
        /// Reloads the customer's balance and the listed documents (after a payment was voided).
        /// </summary>
        public void Reload()
        {
            // Both calls are async and not awaited, so the balance and the list load at the same
            // time.
            RefreshVip();
            RetrieveDocs();
        }

        #region IOrderPageOutInterface

        /// <summary>
        /// The page voided its document. A sale voided for reuse (作废并重开) goes to the sale
        /// screen's cart with this customer, and this window closes.
        /// </summary>
        public void ZfSuccess(bool reuse)
        {
            // A voided document has nothing left to settle, so its tick goes; ?? "" keeps a null
            // id from reaching Dictionary.Remove, which throws on a null key.
            _selectedQk.Remove(IdOf(_selectedDoc) ?? "");
            ResetSelectedInfo();
            var saleWindow = SaleWindow.Current;
            if (reuse && saleWindow != null && _selectedDoc is Sale sale)
            {
                var vip = _vip;
                // ReuseSale runs on a worker thread with the sale and customer captured first, and
                // this window closes without waiting for it.
                Task.Run(() => saleWindow.ReuseSale(sale, vip));
                Close();
                return;
            }
            Reload();
        }

        public void ReloadEntity()
        {
            // The balance is fetched again, and so is the full shown document, which replaces its
            // row in the list.
            RefreshVip();
            if (_selectedDoc != null) RetrieveAndShow(_selectedDoc);
        }

        public void RemoveCurrentAndReload()
        {
            // The shown document is cleared first, so no page keeps a document the reload may
            // drop.
            ShowDoc(null);
            Reload();
        }

        private void ReplaceSelected(object updated)
        {
            // The index is looked up through the old object before _selectedDoc moves to the
            // updated one.
            var index = _observedDocs.IndexOf(_selectedDoc);
            _selectedDoc = updated;
            if (index >= 0) _observedDocs[index] = updated;
            // An edited document's money on credit may have changed.
            _selectedQk.Remove(IdOf(updated) ?? "");
            ResetSelectedInfo();
            RefreshVip();
        }

        public void EntityUpdated(Sale entity)
        {
            ReplaceSelected(entity);
        }

        public void EntityUpdated(Basket entity)
        {
            ReplaceSelected(entity);
        }

        public void EntityUpdated(VipSz entity)
        {
            ReplaceSelected(entity);
        }

        #endregion

        #region 选择与结算

        private void DocCheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;
            var id = IdOf(box.Tag);
            // A checkbox is enabled only if its document has money on credit left. Its tick is
            // restored from _selectedQk, so ticks survive paging and reloads; an id leaves the set
            // on untick, void, update, settlement or a kind change.
            box.IsEnabled = SelectableQkMoney(box.Tag) > 0;
            box.IsChecked = id != null && _selectedQk.ContainsKey(id);
        }

        private void DocCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox)sender;
            var id = IdOf(box.Tag);
            if (id == null) return;
            if (box.IsChecked.GetValueOrDefault())
                _selectedQk[id] = SelectableQkMoney(box.Tag);
            else
                _selectedQk.Remove(id);
            ResetSelectedInfo();
        }

        private void ResetSelectedInfo()
        {
            _pageInfo.SelectedCount = _selectedQk.Count;
            _pageInfo.SelectedQkMoney = _selectedQk.Values.Sum();
        }

        private void Js_Click(object sender, RoutedEventArgs e)
        {
            if (_selectedQk.Count == 0)
            {
                new MessageWindow("请选择要结算的欠款单据！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }
            // Settlement and refund both require the VipJs permission.
            if (!PermissionEnum.Check(PermissionEnum.VipJs, this, true)) return;
            // The ticked sum is rounded to 2 places and handed to SelectJsModel with the count;
            // that model's Money and Yh are what JsConfirm_Click posts.
            _selectJsModel = new SelectJsModel(MathCalculateUtil.Round(_pageInfo.SelectedQkMoney, 2), _selectedQk.Count);
            JsPanel.DataContext = _selectJsModel;
            JsDescriptionTextBox.Text = "";
            JsPanel.Visibility = Visibility.Visible;
        }

        private void JsPayMode_Checked(object sender, RoutedEventArgs e)
        {
            _jsPayMode = (string)((RadioButton)sender).Tag;
        }

        private void JsCancel_Click(object sender, RoutedEventArgs e)
        {
            JsPanel.Visibility = Visibility.Collapsed;
        }

        private void JsConfirm_Click(object sender, RoutedEventArgs e)
        {
            // The ticked documents go by id only; the model's Yh is sent as the discount MlMoney.
            var postVipPay = new PostVipPay
            {
                VipId = _vip.Id,
                DocumentType = "HYJS",
                PayModes = _jsPayMode,
                PayMoney = _selectJsModel.Money,
                MlMoney = _selectJsModel.Yh,
                Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(JsDescriptionTextBox.Text),
                VipQkList = _selectedQk.Keys.Select(id => new PostVipQk { Id = id }).ToList()
            };
            // On success DoPostPay runs this action before reloading: it hides the panel and
            // clears the ticks.
            DoPostPay(postVipPay, () =>
            {
                JsPanel.Visibility = Visibility.Collapsed;
                _selectedQk.Clear();
                ResetSelectedInfo();
            });
        }

        #endregion

        #region 退款

        private void Tk_Click(object sender, RoutedEventArgs e)
        {
            if (!PermissionEnum.Check(PermissionEnum.VipJs, this, true)) return;
            var balance = _vip.AccountBalance.GetValueOrDefault();
            // Only a positive balance can be refunded; zero or a debt shows a message instead.
            if (balance <= 0)
            {
                new MessageWindow("该客户没有可退的余额！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }
            var tkConfirmWindow = new TkConfirmWindow(this, balance, true, _vip.Id);
            tkConfirmWindow.ConfirmButtonClick += (payMode, money, desc, isPrint) =>
            {
                // The refund posts the mode and amount chosen in TkConfirmWindow and has no
                // success action of its own.
                DoPostPay(new PostVipPay
                {
                    VipId = _vip.Id,
                    DocumentType = "HYTK",
                    PayModes = payMode,
                    PayMoney = money,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                }, null);
            };
            tkConfirmWindow.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Posts a settlement or refund, prints it when 打印客户结算 is on, then reloads.
        /// </summary>
        private async void DoPostPay(PostVipPay postVipPay, Action onSuccess)
        {
            // A post made while another is in flight is dropped.
            if (_isSubmitting) return;
            _isSubmitting = true;
            var success = false;
            try
            {
                LoadingWindow.Current.Show(this);
                Result<VipPay> result = await Task.Run(() => ByHttpClient.Post<VipPay>("/tenant/vip/pays", postVipPay));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                // This is set before printing, so a print failure, which is caught and logged
                // below, still counts as success and leads to the reload.
                success = true;
                try
                {
                    if (result.Data != null && PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_vip_js"))
                    {
                        // The printed balance is the accountBalance the server returned with the
                        // payment; failing that, it is looked up through VipService.
                        var balance = result.Others != null && result.Others.ContainsKey("accountBalance")
                            ? Convert.ToDecimal(result.Others["accountBalance"])
                            : VipService.SelectAccountBalance(_vip.Id);
                        var vipPay = result.Data;
                        vipPay.VipName = vipPay.VipName ?? _vip.VipName;
                        vipPay.VipMobilePhone = vipPay.VipMobilePhone ?? _vip.MobilePhone;
                        PrintUtils.PrintVipJs(vipPay, balance, false);
                    }
                }
                catch (Exception ex)
                {
                    App.log.Error(ex.Message);
                    App.log.Error(ex.StackTrace);
                }
                new MessageWindow(postVipPay.DocumentType == "HYTK" ? "退款成功！" : "结算成功！", false, false, this,
                    MessageType.Success).ShowDialog(false, true, 0);
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isSubmitting = false;
                // The success action and the reload run in finally after the flag is cleared, so
                // they run even if something after the post throws.
                if (success)
                {
                    onSuccess?.Invoke();
                    Reload();
                }
            }
        }

        private void PayList_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the row's document, and its id opens that document's payment
            // list as a dialog.
            var id = IdOf(((Button)sender).Tag);
            if (id == null) return;
            new SalePayListPopupWindow(this, id).ShowDialog();
        }

        private void PayRecords_Click(object sender, RoutedEventArgs e)
        {
            new VipRechargeOrderListWindow(this, _vip).Show();
        }

        /// <summary>
        /// The overlay for what the window shows: a back-dated sale, a return, or the sale list.
        /// </summary>
        private void Help_Click(object sender, RoutedEventArgs e)
        {
            // Only sales get their own help; deposits and expenses get the sale list help.
            var sale = _selectedDoc as Sale;
            if (sale != null && sale.IsBd)
                new BdSaleHelpWindow(this).Show();
            else if (sale != null && sale.DocumentType == "XT")
                new BackSaleHelpWindow(this).Show();
            else
                new SaleOrderHelpWindow(this).Show();
        }

        private void DocKind_Checked(object sender, RoutedEventArgs e)
        {
            var path = (string)((RadioButton)sender).Tag;
            // Checked also fires when the radio button is set back below, and the match with
            // _docPath makes that call return at once.
            if (path == _docPath) return;
            if (RefuseWhileModifying())
            {
                // back to the kind still shown
                foreach (var radioButton in FilterPanel.Children.OfType<RadioButton>())
                    if ((string)radioButton.Tag == _docPath) radioButton.IsChecked = true;
                return;
            }
            _docPath = path;
            _selectedQk.Clear();
            ResetSelectedInfo();
            // The new kind starts on its first page with no ticks.
            _pageInfo.PageIndex = 0;
            // Before the window has loaded, only the kind is stored, and Window_OnLoaded makes the
            // first request.
            if (IsLoaded) RetrieveDocs();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // Search and paging are refused during a modification because RetrieveDocs would drop
            // the shown document.
            if (RefuseWhileModifying()) return;
            _pageInfo.PageIndex = 0;
            RetrieveDocs();
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_pageInfo.PageIndex <= 0 || RefuseWhileModifying()) return;
            _pageInfo.PageIndex -= 1;
            RetrieveDocs();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_pageInfo.PageIndex + 1 >= _pageInfo.TotalPage || RefuseWhileModifying()) return;
            _pageInfo.PageIndex += 1;
            RetrieveDocs();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_OnClosed(object sender, EventArgs e)
        {
            // Focus goes back to the owner window when this one closes.
            Owner?.Activate();
        }
    }
}
