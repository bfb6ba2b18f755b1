/*
 * Shows the supplier payment records for one account id and supplier role in a popup, lets the
 * user select rows and void them, then prints void slips and refreshes the owner window. The list
 * loads over HTTP when the window loads and fills `_observedJsList`, which the list view and the
 * selection handlers share. The checkbox handlers keep `_bySalePage.SelectedCount` in step with
 * each row's `Selected` flag. `DoZf` and `PrintZf` read those flags. `DoClose` assumes that
 * `Owner` is the shade window set by this class's own `ShowDialog`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.result;
using ValriRa.supplier.model;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.vip.model;

namespace ValriRa.supply.window {
    /// <summary>
    /// SupplyPayListPopupWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplyPayListPopupWindow : Window {
        /// <summary>
        /// Sent as the `qkId` query parameter when the list is fetched.
        /// </summary>
        private readonly string _dzId;
        /// <summary>
        /// Its `Code` goes into the query string and picks which detail window `Mx_Click` opens.
        /// </summary>
        private readonly SupplierRoleEnum _supplierRoleEnum;
        /// <summary>
        /// Bound to `JsListView` on load; rows keep the server's order and get a 1-based `Index`.
        /// </summary>
        private readonly ObservableCollection<SupplierPay> _observedJsList = new ObservableCollection<SupplierPay>();

        /// <summary>
        /// Bound to `PagePanel`; `SelectedCount` decides whether voiding may start and whether the
        /// select-all box is checked.
        /// </summary>
        private readonly SalePageInfo _bySalePage = new SalePageInfo();

        // 是否正在加载，防止重复加载
        private volatile bool _loading = false;

        // 是否正在结账，防止重复结账
        private volatile bool _isOnJsOrder = false;

        /// <summary>
        /// Kept apart from `Owner` because `ShowDialog` replaces `Owner` with the shade window;
        /// used to reload the caller after a successful void.
        /// </summary>
        private readonly Window _owner;
        private ShadeWindow _shadeWindow;

        public SupplyPayListPopupWindow(Window owner, SupplierRoleEnum supplierRoleEnum, string dzId) {
            InitializeComponent();
            Owner = _owner = owner;
            _supplierRoleEnum = supplierRoleEnum;

            // The resource must be a boxed double or the cast throws; with 14, height is 14*35.4-1
            // = 494.6 and width is 890.28, centred on the primary screen.
            double basicFontSize = (double) Application.Current.Resources["BasicFontSize"];

            Height = basicFontSize * 35.4 - 1;
            Width = Height * 1.8;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;

            _dzId = dzId;
            PagePanel.DataContext = _bySalePage;
        }

        private void VipJsOrderListPopupWindow_OnLoaded(object sender, RoutedEventArgs e) {
            JsListView.ItemsSource = _observedJsList;
            // Marshals the load back onto the UI thread through the dispatcher so the list can be
            // changed there.
            Task.Run(() => {
                Dispatcher.Invoke(RetrieveRechargeOrders);
            });
        }

        /// <summary>
        /// `_loading` drops overlapping calls; the list is cleared first, so a failed request
        /// leaves it empty.
        /// </summary>
        private async void RetrieveRechargeOrders() {
            if (_loading)
                return;

            _loading = true;
            try {
                _observedJsList.Clear();
                LoadingWindow.Current.Show(this);

                // For role code 1 and id "A" the URL is
                // "/tenant/supplier/pays?supplierRole=1&qkId=A".
                string url = "/tenant/supplier/pays" + "?supplierRole=" + _supplierRoleEnum.Code + "&qkId=" + _dzId;
                // The request runs on a pool thread; the await resumes on the UI thread, where the
                // collection is filled.
                var result = await Task.Run(() => ByHttpClient.Get<List<SupplierPay>>(url));

                LoadingWindow.Current.Hide();

                // Only code "1" counts as success; any other code is passed to
                // `HandleErrorMessage`.
                if (result.Code == "1") {

                    List<SupplierPay> data = result.Data;

                    // Null or empty data just returns; the finally block still hides the loader
                    // and resets the flag.
                    if (data == null || data.Count == 0) {
                        return;
                    }

                    _observedJsList.Clear();

                    // Numbers rows from 1, so three records get 1, 2 and 3.
                    int index = 1;
                    foreach (SupplierPay datum in data) {
                        datum.Index = index;
                        _observedJsList.Add(datum);
                        index++;
                    }
                }
                else {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally {
                // Runs on every path, including early returns and exceptions, so the flag can
                // never stay set.
                LoadingWindow.Current.Hide();
                _loading = false;
                Focus();
            }
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e) {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e) {
            DoClose();
        }

        /// <summary>
        /// Hides `Window.ShowDialog` only when called through this type; the shade window is owned
        /// by the original owner and then becomes this window's owner.
        /// </summary>
        public new void ShowDialog() {
            _shadeWindow = new ShadeWindow() {
                Owner = Owner
            };
            _shadeWindow.Show();

            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// Detaches the bindings and reactivates the original owner through `Owner.Owner`, then
        /// closes this window and the shade window.
        /// </summary>
        private void DoClose() {
            DataContext = null;
            JsListView.ItemsSource = null;

            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        /// <summary>
        /// If the box reads checked when clicked, every row is deselected and the count goes to 0;
        /// otherwise every row is selected and the count equals the list size.
        /// </summary>
        private void SelectAll_OnClick(object sender, RoutedEventArgs e) {
            if (SelectAllCheckBox.IsChecked.GetValueOrDefault()) {
                foreach (SupplierPay jsOrder in _observedJsList) {
                    jsOrder.Selected = false;
                }

                _bySalePage.SelectedCount = 0;
                SelectAllCheckBox.IsChecked = false;
            }
            else {
                foreach (SupplierPay jsOrder in _observedJsList) {
                    jsOrder.Selected = true;
                }

                _bySalePage.SelectedCount = _observedJsList.Count;
                SelectAllCheckBox.IsChecked = true;
            }
        }

        private void ZfButton_Click(object sender, RoutedEventArgs e) {
            // At least one row must be selected before voiding.
            if (_bySalePage.SelectedCount == 0) {
                MessageWindow messageWindow = new MessageWindow("请选择要作废的单据", false, false, this, MessageType.Info);
                messageWindow.ShowDialog();
                return;
            }

            // Both the supplier-settlement permission and the void permission must pass.
            if (!PermissionEnum.Check(PermissionEnum.SupplierJs, this) || !PermissionEnum.Check(PermissionEnum.Zf, this))
                return;

            ConfirmWithDescriptionWindow confirmWithDescriptionWindow = new ConfirmWithDescriptionWindow("确定作废该单据吗？", this);
            // `DoZf` runs only when the user submits the confirmation, with the text they entered.
            confirmWithDescriptionWindow.SubmitButtonClick += desc => {
                DoZf(desc);
            };
            confirmWithDescriptionWindow.ShowDialog();
        }

        /// <summary>
        /// `_isOnJsOrder` ignores repeat calls while a void request is in flight.
        /// </summary>
        private async void DoZf(string desc) {
            bool success = false;
            if (_isOnJsOrder)
                return;

            _isOnJsOrder = true;
            try {
                // The body holds the optional description and one inner entry per selected row
                // that carries only its Id. A blank description leaves `Description` unset, so the
                // printed slips get null.
                PostSupplierPay postSupplierPay = new PostSupplierPay();
                postSupplierPay.UserPayList = new List<PostSupplierPay>();
                if (!string.IsNullOrWhiteSpace(desc)) {
                    postSupplierPay.Description = desc;
                }

                foreach (SupplierPay pay in _observedJsList) {
                    if (pay.Selected) {
                        postSupplierPay.UserPayList.Add(new PostSupplierPay() {Id = pay.Id});
                    }
                }

                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() =>
                    ByHttpClient.Delete<SupplierPay>("/tenant/supplier/pays", postSupplierPay));
                LoadingWindow.Current.Hide();

                if (result.Code == "1") {
                    // Printing is awaited before the success message; `PrintZf` catches its own
                    // exceptions, so a print failure still counts as success.
                    await PrintZf(result, postSupplierPay.Description);
                    success = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog();
                }
                else {
                    // On this code the list is reloaded before the error is shown; the reload is
                    // async void and is not awaited.
                    if (result.Code == "sync.000001") {
                        // 数据同步失败
                        RetrieveRechargeOrders();
                    }

                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally {
                LoadingWindow.Current.Hide();

                // After success the window closes and the owner is reloaded, but only if it is a
                // `SupplierOrderWindow` or a `GsOrderWindow`.
                if (success) {
                    DoClose();
                    if (_owner is SupplierOrderWindow supplierOrderWindow)
                        supplierOrderWindow.Reload();
                    else if (_owner is GsOrderWindow gsOrderWindow)
                        gsOrderWindow.Reload();
                }

                _isOnJsOrder = false;
            }
        }

        /// <summary>
        /// Prints only when printing is enabled, both the `print_js` and `print_zf` items are on,
        /// and the server returned data.
        /// </summary>
        private async Task PrintZf(Result<SupplierPay> saleZfResult, string description) {
            try {
                if (PrintUtils.HasEnablePrint()
                    && PrintConfig.IsPrintItem("print_js")
                    && PrintConfig.IsPrintItem("print_zf")
                    && saleZfResult.Data != null) {

                    SupplierPay zfPay = saleZfResult.Data;
                    DateTime rejectedTime;
                    // Takes the rejection time from the returned record, else parses the server's
                    // `SysTime`.
                    if (zfPay != null && zfPay.RejectedTime.HasValue) {
                        rejectedTime = zfPay.RejectedTime.GetValueOrDefault();
                    }
                    else {
                        rejectedTime = DateTime.Parse(saleZfResult.SysTime);
                    }

                    decimal accountBalance = new decimal(0);

                    // If `Others` exists but lacks "accountBalance", the balance stays 0; only a
                    // null `Others` triggers a lookup by the first row's `SupplierId`.
                    if (saleZfResult.Others != null) {
                        if (saleZfResult.Others.ContainsKey("accountBalance")) {
                            accountBalance = Convert.ToDecimal(saleZfResult.Others["accountBalance"]);
                        }
                    }
                    else {
                        accountBalance = SupplierService.SelectAccountBalance(_observedJsList[0].SupplierId);
                    }

                    foreach (SupplierPay pay in _observedJsList) {
                        if (pay.Selected) {
                            // Each selected row is changed in place: the type gets "FJ" appended
                            // (e.g. GSJS becomes GSJSFJ), the rejection fields are filled, and
                            // slips print one at a time. Other types are skipped.
                            switch (pay.DocumentType) {
                                // 供商结算
                                case "GSJS": {
                                    pay.DocumentType = "GSJSFJ";
                                    pay.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                                    pay.RejectedDescription = description;
                                    pay.RejectedTime = rejectedTime;
                                    await Task.Run(() => PrintUtils.PrintSupplierJs(pay, accountBalance, true));
                                    break;
                                }
                                case "GSXDJS": {
                                    pay.DocumentType = "GSXDJSFJ";
                                    pay.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                                    pay.RejectedDescription = description;
                                    pay.RejectedTime = rejectedTime;
                                    await Task.Run(() => PrintUtils.PrintSupplierJs(pay, accountBalance, true));
                                    break;
                                }
                                // 供商退款
                                case "GSTK": {
                                    pay.DocumentType = "GSTKFJ";
                                    pay.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                                    pay.RejectedDescription = description;
                                    pay.RejectedTime = rejectedTime;
                                    await Task.Run(() => PrintUtils.PrintSupplierJs(pay, accountBalance, true));
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e) {
                // Errors are only logged, not rethrown.
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
            }
        }

        private void OrderCheckBox_Click(object sender, RoutedEventArgs e) {
            // `Tag` carries the row's `SupplierPay`; the count goes up or down by one per click.
            CheckBox checkBox = (CheckBox) sender;
            SupplierPay supplierPay = (SupplierPay) checkBox.Tag;

            if (checkBox.IsChecked.GetValueOrDefault()) {
                supplierPay.Selected = true;
                _bySalePage.SelectedCount++;
            }
            else {
                supplierPay.Selected = false;
                _bySalePage.SelectedCount--;
            }

            // Select-all is checked only when every row is selected, e.g. 3 of 3.
            if (_bySalePage.SelectedCount == _observedJsList.Count) {
                SelectAllCheckBox.IsChecked = true;
            }
            else {
                SelectAllCheckBox.IsChecked = false;
            }
        }

        private void Mx_Click(object sender, RoutedEventArgs e) {
            SupplierPay supplierPay = (SupplierPay) ((Button) sender).Tag;
            // Role code 2 opens the pay list and code 1 opens the balance list, both non-modal;
            // other codes open nothing.
            if (_supplierRoleEnum.Code == 2) {
                new PaySupplyListWindow(this, supplierPay).Show();
            }
            else if (_supplierRoleEnum.Code == 1) {
                new PaySupplyBalanceListWindow(this, supplierPay).Show();
            }
        }
    }
}
