/*
 * Shows the payment records fetched for one `_qkId` in a popup and lets the user select some of
 * them and void them. On load, the records are fetched with an HTTP GET into an observable
 * collection bound to the list view. The row and select-all checkboxes keep each row's Selected
 * flag and a shared SelectedCount on `_bySalePage`, and the void button reads both. Voiding runs
 * permission checks and a confirmation that collects a description. It then sends a DELETE, may
 * print void receipts, and on success closes the window and reloads the owning order window.
 * `DoClose` expects the custom `ShowDialog` to have been used, because it treats `Owner` as the
 * inserted shade window and `Owner.Owner` as the original owner.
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
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.vip.model;
using ValriRa.vip.window;
using ValriRa.common.cache;
using ValriRa.vip.service;

namespace ValriRa.sale.window
{
    public partial class SalePayListPopupWindow : Window
    {
        private readonly string _qkId;
        private readonly VipOrderWindow _vipOrderWindow;
        /// <summary>
        /// Bound to the list view; it is cleared and refilled on every load, and each item's
        /// Selected flag decides what gets voided.
        /// </summary>
        private readonly ObservableCollection<VipPay> _observedPayList = new ObservableCollection<VipPay>();
        /// <summary>
        /// SelectedCount is updated step by step by the checkbox handlers and is meant to equal the
        /// number of rows whose Selected is true.
        /// </summary>
        private readonly SalePageInfo _bySalePage = new SalePageInfo();

        //是否在加载中
        private volatile bool _loading = false;

        //是否正提交作废单据
        private volatile bool _isOnJsOrder = false;
        private ShadeWindow _shadeWindow;

        public SalePayListPopupWindow(Window owner, string qkId)
        {
            InitializeComponent();
            Owner = owner;
            // This is null when the owner is not a VipOrderWindow, and then the reload after a
            // successful void is skipped.
            _vipOrderWindow = owner as VipOrderWindow;
            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // Size scales with the font resource, for example BasicFontSize 20 gives Height
            // 20*35.4-1 = 707 and Width 707*1.8 = 1272.6; the unboxing cast needs the resource to
            // be a double.
            Height = fontSize * 35.4 - 1;
            Width = Height * 1.8;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;

            _qkId = qkId;
            PagePanel.DataContext = _bySalePage;
        }

        private void VipJsOrderListPopupWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            JsListView.ItemsSource = _observedPayList;

            // The load is marshalled back onto the UI thread from a background task, so it starts
            // after this Loaded handler has returned.
            Task.Run(() => { Dispatcher.Invoke(RetrieveRechargeOrders); });
        }

        private async void RetrieveRechargeOrders()
        {
            // The guard stops overlapping loads, for example when the void path's sync error asks
            // for a reload.
            if (_loading == true)
                return;

            _loading = true;
            try
            {
                // Old rows are cleared before the request, so an empty or failed response leaves
                // the list empty.
                _observedPayList.Clear();

                LoadingWindow.Current.Show(this);

                var url = "/tenant/vip/pays?qkId=" + _qkId;
                var result = await Task.Run(() => ByHttpClient.Get<List<VipPay>>(url));

                // The loading window is hidden here for the normal path; the finally block hides
                // it again after an early return or an exception.
                LoadingWindow.Current.Hide();

                if (result.Code == "1")
                {
                    var data = result.Data;
                    if (data == null || data.Count == 0)
                        return;

                    _observedPayList.Clear();

                    // Row numbers are 1-based in server order, so three records get Index 1, 2 and
                    // 3.
                    var index = 1;
                    foreach (var vipPay in data)
                    {
                        vipPay.Index = index;
                        _observedPayList.Add(vipPay);
                        index++;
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
                _loading = false;
                Focus();
            }
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// This hides Window.ShowDialog and only runs through a reference of this type. It inserts
        /// a shade window as the owner, which DoClose later closes through Owner.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow
            {
                Owner = Owner
            };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            DataContext = null;
            JsListView.ItemsSource = null;
            // Owner is the shade window here, so the original owner is activated before both
            // popups close.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void SelectAll_OnClick(object sender, RoutedEventArgs e)
        {
            // The branch follows the box's current state and then sets IsChecked to match the new
            // selection, keeping SelectedCount in step with the rows.
            if (SelectAllCheckBox.IsChecked.GetValueOrDefault())
            {
                foreach (var item in _observedPayList)
                    item.Selected = false;
                _bySalePage.SelectedCount = 0;
                SelectAllCheckBox.IsChecked = false;
            }
            else
            {
                foreach (var item in _observedPayList)
                    item.Selected = true;
                _bySalePage.SelectedCount = _observedPayList.Count;
                SelectAllCheckBox.IsChecked = true;
            }
        }

        private void ZfButton_Click(object sender, RoutedEventArgs e)
        {
            if (_bySalePage.SelectedCount == 0)
            {
                new MessageWindow("请选择要作废的单据", false, false, this).ShowDialog();
                return;
            }

            // Both permissions are required; because of short-circuiting, the second is checked
            // only when the first passes.
            if (!PermissionEnum.Check(PermissionEnum.VipJs, this, true) || !PermissionEnum.Check(PermissionEnum.Zf, this, true))
                return;

            var win = new ConfirmWithDescriptionWindow("确定作废该单据吗？", this);
            win.SubmitButtonClick += delegate (string desc) { DoZf(desc); };
            win.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            var success = false;
            if (_isOnJsOrder)
                return;

            _isOnJsOrder = true;
            try
            {
                // The request body holds the optional description plus one child entry per
                // selected row, each carrying only its Id.
                var postVipPay = new PostVipPay {UserPayList = new List<PostVipPay>()};
                if (!string.IsNullOrWhiteSpace(desc))
                    postVipPay.Description = desc;

                foreach (var vipPay in _observedPayList)
                {
                    if (vipPay.Selected)
                        postVipPay.UserPayList.Add(new PostVipPay {Id = vipPay.Id});
                }

                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Delete<VipPay>("/tenant/vip/pays", postVipPay));
                LoadingWindow.Current.Hide();

                if (result.Code == "1")
                {
                    try
                    {
                        //打印
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_js") && PrintConfig.IsPrintItem("print_zf") && result.Data != null)
                        {
                            // The balance stays 0 when Others exists but has no accountBalance
                            // key; the local lookup runs only when Others is null and uses the
                            // first row's VipId.
                            decimal accountBalance = 0;

                            if (result.Others != null)
                            {
                                // 如果结果中指明了余额,那样处理
                                if (result.Others.ContainsKey("accountBalance"))
                                {
                                    accountBalance = Convert.ToDecimal(result.Others["accountBalance"]);
                                }
                            }
                            else
                            {
                                // 计算本地余额情况
                                accountBalance = VipService.SelectAccountBalance(_observedPayList[0].VipId);
                            }

                            var vipPay = result.Data;
                            DateTime rejTime;
                            // When the server gives no rejection time, SysTime is parsed; a parse
                            // failure lands in the catch below, skipping printing while the void
                            // still counts as successful.
                            if (vipPay != null && vipPay.RejectedTime.HasValue)
                                rejTime = vipPay.RejectedTime.GetValueOrDefault();
                            else
                                rejTime = DateTime.Parse(result.SysTime);

                            foreach (var pay in _observedPayList)
                            {
                                if (!pay.Selected)
                                    continue;

                                // Only these types print: HYJS and HYXDJS become HYJSFJ and HYTK
                                // becomes HYTKFJ, and any other selected row is skipped.
                                switch (pay.DocumentType)
                                {
                                    case "HYJS":
                                        pay.DocumentType = "HYJSFJ";
                                        break;
                                    case "HYXDJS":
                                        pay.DocumentType = "HYJSFJ";
                                        break;
                                    case "HYTK":
                                        pay.DocumentType = "HYTKFJ";
                                        break;
                                    default:
                                        continue;
                                }

                                // These edits change only the in-memory rows used for printing;
                                // the window closes right after success.
                                pay.RejectedDescription = postVipPay.Description;
                                pay.RejectedTime = rejTime;
                                pay.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;

                                // Receipts print one after another off the UI thread, each awaited
                                // before the next starts.
                                await Task.Run(() => { PrintUtils.PrintVipJs(pay, accountBalance, true); });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Print errors are only logged, so a failed print does not undo or hide
                        // the successful void.
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }

                    success = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog();
                }
                else
                {
                    // For this code the list is reloaded before the error message is shown.
                    if (result.Code == "sync.000001")
                    {
                        RetrieveRechargeOrders();
                    }

                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                if (success)
                {
                    // The window closes only on success; on failure it stays open with its
                    // selection so the user can retry.
                    DoClose();

                    _vipOrderWindow?.Reload();
                }

                // The guard is cleared last, so a second confirmation during the request or
                // printing is ignored.
                _isOnJsOrder = false;
            }
        }

        private void OrderCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var box = (CheckBox) sender;
            // Each row checkbox carries its VipPay in Tag.
            var order = (VipPay) box.Tag;
            if (box.IsChecked.GetValueOrDefault())
            {
                order.Selected = true;
                _bySalePage.SelectedCount += 1;
            }
            else
            {
                order.Selected = false;
                _bySalePage.SelectedCount -= 1;
            }

            // The select-all box is checked only when every row is selected, for example 3 of 3.
            if (_bySalePage.SelectedCount == _observedPayList.Count)
            {
                SelectAllCheckBox.IsChecked = true;
            }
            else
            {
                SelectAllCheckBox.IsChecked = false;
            }
        }

        private void Mx_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button) sender;
            var order = (VipPay) button.Tag;
            // The detail window for the row in Tag opens without blocking this popup.
            new PaySaleListWindow(this, order).Show();
        }
    }
}
