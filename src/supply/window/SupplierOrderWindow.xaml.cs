/*
 * Shows one supplier's documents. A page of its supplies is fetched from the server, the selected
 * supply is displayed in an embedded SupplyOrderPage, and a pay panel posts settlements and
 * refunds. The window serves as the page's IOrderPageOutInterface<Supply>, so the page reports
 * changes through ZfSuccess, ReloadEntity, RemoveCurrentAndReload and EntityUpdated, each ending
 * in a balance or list refresh. Reload returns to page one, reads the account balance again and
 * refetches; the paging buttons move _pageIndex and refetch. Open routes a supplier to this
 * window, GsOrderWindow or the supplier list, and OpenPay routes a payment to the window of its
 * kind.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.interface1;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.supplier.model;
using ValriRa.supply.model;
using ValriRa.supply.page;
using ValriRa.supply.service;

namespace ValriRa.supply.window
{
    /// <summary>
    /// One supplier's (供商) or consignor's (货主) documents: its supplies, one at a time in a
    /// SupplyOrderPage, and its payments (settle, refund, the list of payments).
    /// </summary>
    public partial class SupplierOrderWindow : Window, IOrderPageOutInterface<Supply>
    {
        /// <summary>
        /// Rows per page; NextPage_Click uses it with _total to find the last page.
        /// </summary>
        private const int PageSize = 20;

        private readonly SupplierRoleEnum _supplierRoleEnum;
        private readonly Supplier _supplier;
        private readonly SupplyOrderPage _supplyOrderPage;
        /// <summary>
        /// Bound once to SupplyListView in the constructor and refilled in place, so the list keeps
        /// the same source across pages.
        /// </summary>
        private readonly ObservableCollection<Supply> _observedSupplies = new ObservableCollection<Supply>();
        private int _pageIndex = 1;
        private long _total;
        /// <summary>
        /// _loading makes a fetch requested while another is running return at once; _isOnPay does
        /// the same for payments.
        /// </summary>
        private volatile bool _loading;
        private volatile bool _isOnPay;

        public SupplierOrderWindow(Window owner, SupplierRoleEnum supplierRoleEnum, Supplier supplier)
        {
            InitializeComponent();
            Owner = owner;
            _supplierRoleEnum = supplierRoleEnum;
            _supplier = supplier;
            // Any role that is not Hz is labelled 供商 here, and the same test picks the TkButton
            // text and the balance label.
            var role = supplierRoleEnum.Code == SupplierRoleEnum.Hz.Code ? "货主:" : "供商:";
            Title = role + supplier.SupplierName;
            SupplierTextBlock.Text = role + supplier.SupplierName + "(" + supplier.SupplierCode + ")";
            // A consignor's refund is a balancing entry (平账单, SupplierTkOrderWindow).
            TkButton.Content = supplierRoleEnum.Code == SupplierRoleEnum.Hz.Code ? "平账" : "退款";
            // The pay modes offered. DoPay sends the chosen mode's Code, and index 0 is
            // preselected so a mode is set before any payment.
            PayModeComboBox.ItemsSource = new List<PayModeEnum> { PayModeEnum.XJ, PayModeEnum.WZF, PayModeEnum.ZFB, PayModeEnum.YLK };
            PayModeComboBox.SelectedIndex = 0;
            SupplyListView.ItemsSource = _observedSupplies;
            // This one SupplyOrderPage lives as long as the window; the fetch and the selection
            // handler only change which supply it shows.
            _supplyOrderPage = new SupplyOrderPage(this, this);
            PageFrame.Content = _supplyOrderPage;
            // The first fetch runs on Loaded rather than in the constructor, after the window is
            // shown.
            Loaded += (sender, e) => Reload();
        }

        /// <summary>
        /// The documents of a supplier in the window of its role (GsOrderWindow for 供商); with no
        /// supplier, the supplier list to pick one from.
        /// </summary>
        public static void Open(Window owner, Supplier supplier)
        {
            // The permission is checked before any window opens, the supplier list included.
            if (!PermissionEnum.Check(PermissionEnum.Supply, owner, true)) return;
            if (supplier == null)
                new SupplierListWindow(owner).Show();
            else if (supplier.SupplierRole == SupplierRoleEnum.Hz.Code)
                new SupplierOrderWindow(owner, SupplierRoleEnum.Hz, supplier).Show();
            else
                new GsOrderWindow(owner, supplier).Show();
        }

        public void Reload()
        {
            // Always back to the first page, which holds the newest supplies because the query
            // sorts descending.
            _pageIndex = 1;
            ShowBalance();
            RetrieveSupplies();
        }

        private void ShowBalance()
        {
            // The label depends on the role, and the amount is rounded to two decimals.
            var balance = SupplierService.SelectAccountBalance(_supplier.Id);
            BalanceTextBlock.Text = (_supplierRoleEnum.Code == SupplierRoleEnum.Hz.Code ? "应结货款:" : "应付欠款:")
                                    + MathCalculateUtil.RoundAsStringWithDecimalExactly(balance, 2);
        }

        private async void RetrieveSupplies()
        {
            // If a fetch is running, this call returns at once, so a Reload during a load only
            // resets the page index and refreshes the balance.
            if (_loading)
                return;
            _loading = true;
            try
            {
                // For example, supplier 12 on page 3 requests
                // /tenant/supplies?supplierId=12&sortType=desc&pageIndex=3&pageSize=20.
                var url = "/tenant/supplies?supplierId=" + _supplier.Id + "&sortType=desc&pageIndex=" + _pageIndex + "&pageSize=" + PageSize;
                LoadingWindow.Current.Show(this);
                // The QueryCount entry set to "1" goes with the request; result.Total, read below,
                // supplies the count text and the paging limit.
                var result = await Task.Run(() => ByHttpClient.Get<List<Supply>>(url, new Dictionary<string, string> { { Constants.QueryCount, "1" } }));
                // Hidden before any error dialog; finally hides it again when an exception skips
                // this line.
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                _total = result.Total;
                // The page's rows are replaced in place, and a null Data leaves the list empty.
                _observedSupplies.Clear();
                if (result.Data != null)
                    foreach (var supply in result.Data)
                        _observedSupplies.Add(supply);
                PageTextBlock.Text = "第" + _pageIndex + "页 共" + _total + "单";
                // Selecting row 0 hands that supply to the page through
                // SupplyListView_OnSelectionChanged. Because that handler ignores a null
                // selection, an empty page is cleared here with InitSupply(null).
                if (_observedSupplies.Count > 0)
                    SupplyListView.SelectedIndex = 0;
                else
                    _supplyOrderPage.InitSupply(null);
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
            }
        }

        private void SupplyListView_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var supply = SupplyListView.SelectedItem as Supply;
            if (supply != null)
                _supplyOrderPage.InitSupply(supply);
        }

        private void PrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (_pageIndex <= 1) return;
            _pageIndex--;
            RetrieveSupplies();
        }

        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            // Stops on the last page. With 45 documents, page 2 (40 < 45) can move on to page 3,
            // but page 3 (60 >= 45) cannot; with exactly 40 documents, page 2 is the last.
            if (_pageIndex * PageSize >= _total) return;
            _pageIndex++;
            RetrieveSupplies();
        }

        public void ZfSuccess(bool reuse)
        {
            // The reuse flag is ignored; any completed payment reloads from page one.
            Reload();
        }

        public async void ReloadEntity()
        {
            // Fetches the selected supply again after the page changes it, and puts the new copy
            // into the same row.
            var supply = SupplyListView.SelectedItem as Supply;
            if (supply == null) return;
            var result = await Task.Run(() => ByHttpClient.Get<Supply>("/tenant/supplies/" + supply.Id));
            if (result.Code != "1" || result.Data == null)
            {
                ByHttpClient.HandleErrorMessage(result, this);
                return;
            }
            // The supply captured before the await is looked up again. If the list was refilled
            // meanwhile, it is gone and the fresh data is dropped.
            var index = _observedSupplies.IndexOf(supply);
            if (index < 0) return;
            _observedSupplies[index] = result.Data;
            // Selecting the index again passes the new object to the page through the selection
            // handler.
            SupplyListView.SelectedIndex = index;
        }

        public void RemoveCurrentAndReload()
        {
            // Whatever the page removed, the list is rebuilt from page one rather than by dropping
            // a single row.
            Reload();
        }

        public void EntityUpdated(Supply entity)
        {
            // The entity is not used. The balance is read again and the list redrawn, so changed
            // fields on the shown Supply objects appear.
            ShowBalance();
            SupplyListView.Items.Refresh();
        }

        private void Js_Click(object sender, RoutedEventArgs e)
        {
            DoPay("GSJS");
        }

        private void Tk_Click(object sender, RoutedEventArgs e)
        {
            DoPay("GSTK");
        }

        /// <summary>
        /// A payment to the supplier (GSJS) or back from it (GSTK), settling the selected supply
        /// when one is selected; opened afterwards like one picked from the list.
        /// </summary>
        private async void DoPay(string documentType)
        {
            if (!PermissionEnum.Check(PermissionEnum.SupplierJs, this, true))
                return;
            // Both boxes are normalised by InputCheck, and blank input counts as 0.
            var payText = InputCheck.MakeDecimalValue(PayMoneyTextBox.Text ?? "");
            var mlText = InputCheck.MakeDecimalValue(MlMoneyTextBox.Text ?? "");
            var payMoney = string.IsNullOrWhiteSpace(payText) ? 0 : Convert.ToDecimal(payText);
            // A refund (GSTK) always sends MlMoney 0, whatever the box holds.
            var mlMoney = string.IsNullOrWhiteSpace(mlText) || documentType == "GSTK" ? 0 : Convert.ToDecimal(mlText);
            // At least one amount must be positive. For example, pay 0 with MlMoney 5 passes for
            // GSJS, but for GSTK the same input becomes 0 and 0 and is refused.
            if (payMoney <= 0 && mlMoney <= 0)
            {
                new MessageWindow("请填写金额！", false, false, this, MessageType.Info).ShowDialog();
                PayMoneyTextBox.Focus();
                return;
            }
            // The busy check comes after validation, so a second click while a payment is posting
            // returns silently.
            if (_isOnPay)
                return;
            _isOnPay = true;
            try
            {
                // Both amounts are sent rounded to two decimals, with the selected pay mode's
                // Code.
                var postSupplierPay = new PostSupplierPay
                {
                    SupplierId = _supplier.Id,
                    DocumentType = documentType,
                    PayModes = ((PayModeEnum)PayModeComboBox.SelectedItem).Code,
                    PayMoney = MathCalculateUtil.Round(payMoney, 2),
                    MlMoney = MathCalculateUtil.Round(mlMoney, 2)
                };
                var selected = SupplyListView.SelectedItem as Supply;
                // Only a settlement is tied to a document, and only to the one selected supply. A
                // refund, or a settlement with nothing selected, is sent without SupplierQkList.
                if (documentType == "GSJS" && selected != null)
                    postSupplierPay.SupplierQkList = new List<PostSupplierQk> { new PostSupplierQk { Id = selected.Id } };
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Post<SupplierPay>("/tenant/supplier/pays", postSupplierPay));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                // The inputs are cleared once the server accepts the payment, even if it returns
                // no data.
                PayMoneyTextBox.Text = "";
                MlMoneyTextBox.Text = "";
                var supplierPay = result.Data;
                if (supplierPay == null)
                    return;
                // The supplier's name, code and phone are filled in locally for the printout and
                // the payment window.
                supplierPay.SupplierName = _supplier.SupplierName;
                supplierPay.SupplierCode = _supplier.SupplierCode;
                supplierPay.SupplierMobilePhone = _supplier.MobilePhone;
                try
                {
                    if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_js"))
                    {
                        // Prints only when printing is enabled and the print_js item is on;
                        // accountBalance from result.Others is 0 when the key is missing.
                        var accountBalance = result.Others != null && result.Others.ContainsKey("accountBalance")
                            ? Convert.ToDecimal(result.Others["accountBalance"]) : 0;
                        PrintUtils.PrintSupplierJs(supplierPay, accountBalance, false);
                    }
                }
                catch (Exception exception)
                {
                    // A printing failure is only logged and does not stop the balance refresh or
                    // the payment window.
                    App.log.Error(exception.Message);
                    App.log.Error(exception.StackTrace);
                }
                ShowBalance();
                // The payment window opens modally, so _isOnPay stays set until it closes and
                // finally runs.
                OpenPay(this, _supplierRoleEnum, supplierPay);
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isOnPay = false;
            }
        }

        /// <summary>
        /// A payment opens in the window of its kind: refunds (GSTK) in SupplierTkOrderWindow,
        /// settlements in SupplierJsOrderWindow.
        /// </summary>
        public static void OpenPay(Window owner, SupplierRoleEnum supplierRoleEnum, SupplierPay supplierPay)
        {
            // Matching by prefix sends any document type starting with GSTK to the refund window.
            // A null type, GSJS and anything else go to the settlement window.
            if (supplierPay.DocumentType != null && supplierPay.DocumentType.StartsWith("GSTK"))
                new SupplierTkOrderWindow(owner, supplierRoleEnum, supplierPay).ShowDialog();
            else
                new SupplierJsOrderWindow(owner, supplierRoleEnum, supplierPay).ShowDialog();
        }

        private void PayList_Click(object sender, RoutedEventArgs e)
        {
            var selected = SupplyListView.SelectedItem as Supply;
            if (selected == null)
            {
                new MessageWindow("请选择单据！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            // Shows the payments tied to the selected supply, looked up by its Id.
            new SupplyPayListPopupWindow(this, _supplierRoleEnum, selected.Id).ShowDialog();
        }

        private void RechargeList_Click(object sender, RoutedEventArgs e)
        {
            // Opened non-modally with this window as Owner; SupplierRechargeOrderListWindow uses
            // that Owner to reload this window after it removes a payment.
            new SupplierRechargeOrderListWindow(this, _supplierRoleEnum, _supplier).Show();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new SupplyHelpWindow(this).ShowDialog();
        }

        private void Window_OnClosed(object sender, EventArgs e)
        {
            // Brings the owner forward once this window closes.
            Owner?.Activate();
        }
    }

    /// <summary>
    /// The statement window of a supplier (供商, role 2): the same window as the consignor's.
    /// </summary>
    public class GsOrderWindow : SupplierOrderWindow
    {
        /// <summary>
        /// Fixes the role to Gs; Open uses this class for every supplier whose role is not Hz.
        /// </summary>
        public GsOrderWindow(Window owner, Supplier supplier) : base(owner, SupplierRoleEnum.Gs, supplier)
        {
        }
    }
}
