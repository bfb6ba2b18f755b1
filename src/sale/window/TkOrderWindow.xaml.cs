/*
 * Shows a read-only refund slip for one VipPay record and lets the user print it or void it. The
 * constructor fills every label from the tenant cache and the record. DoZf checks two permissions,
 * asks for confirmation with a description, and sends an HTTP delete. On success it may reprint
 * the slip, refreshes the owning list and closes the window. ShowDialog places a ShadeWindow
 * between the caller and this window, and DoClose depends on that chain to close both windows in
 * order.
 */
using System;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.vip.model;
using ValriRa.vip.service;

namespace ValriRa.sale.window
{
    public partial class TkOrderWindow
    {
        /// <summary>
        /// The record on display. DoZf changes its document type, rejected fields and State, and
        /// the same instance is then handed to the owning list window.
        /// </summary>
        private readonly VipPay _vipPay;
        /// <summary>
        /// Keeps the original owner because ShowDialog replaces Owner with the shade. After a
        /// successful void it decides which list gets refreshed.
        /// </summary>
        private readonly Window _owner;
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// Blocks a second void while a request is still running. It is set before the first await
        /// and always cleared in the finally block.
        /// </summary>
        private volatile bool _isOnZf = false;

        public TkOrderWindow(Window owner, VipPay vipPay)
        {
            InitializeComponent();
            Owner = _owner = owner;
            // Size follows the BasicFontSize resource. A size of 14 gives a width of 700 and a
            // height of 287. The cast requires that resource to be a double.
            var fontSize = (double) Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 50d;
            _vipPay = vipPay;
            Tenant.Text = TenantInfoCache.TenantInfo.TenantName + "(退款单)";
            TelPhone.Text = "电话:" + TenantInfoCache.TenantInfo.TelPhone;
            Address.Text = "地址:" + TenantInfoCache.TenantInfo.Address;

            Vip.Text = "客户:" + _vipPay.VipName;
            MobilePhone.Text = "手机:" + _vipPay.VipMobilePhone;
            // A record with no recorded time shows the default DateTime, 0001-01-01 00:00:00.
            CreatedTime.Text = "录入:" + _vipPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            Employee.Text = "职员:" + _vipPay.EmployeeName;
            Order.Text = "单号:" + _vipPay.PayCode;
            Now.Text = "打印:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");

            // The amount is shown as an absolute value rounded to two decimals, so -120.5 becomes
            // "120.50". The same string feeds Dx.MoneyToUpper, so both amount labels match.
            var rs = MathCalculateUtil.RoundAsStringWithDecimalExactly(Math.Abs(_vipPay.PayMoney.GetValueOrDefault()), 2);
            Money.Text = "￥" + rs;
            Money2.Text = Dx.MoneyToUpper(rs);

            PayMode.Text = PayModeEnum.NameOf(_vipPay.PayModes);
            Description.Text = "备注:" + _vipPay.Description;

            Height = fontSize * 20.5;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void DoZf(object sender, RoutedEventArgs e)
        {
            // Both permission checks must pass, otherwise the method stops before the confirm
            // dialog appears.
            if (!PermissionEnum.Check(PermissionEnum.VipJs, this, true)) return;
            if (!PermissionEnum.Check(PermissionEnum.Zf, this, true)) return;

            var confirmWindow = new ConfirmWithDescriptionWindow("确认作废退款单据吗？", this);
            // The void runs only if the dialog raises SubmitButtonClick, which passes the entered
            // description.
            confirmWindow.SubmitButtonClick += desc =>
            {
                DoZf(desc);
            };
            confirmWindow.ShowDialog();
        }

        /// <summary>
        /// This is an async void method, so the caller never sees exceptions that escape the inner
        /// catch blocks. The finally block still hides the loading window and resets the flag.
        /// </summary>
        private async void DoZf(string desc)
        {
            var success = false;
            if (_isOnZf)
                return;
            _isOnZf = true;
            try
            {
                var postVipPay = new PostVipPay()
                {
                    Id = _vipPay.Id,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // The request runs on the thread pool, and the continuation comes back to the UI
                // thread to update windows.
                var result = await Task.Run(() => ByHttpClient.Delete<VipPay>("/tenant/vip/pays", postVipPay, null, true));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    try
                    {
                        // The slip is reprinted only when printing is enabled, print_js and
                        // print_zf are both on, and the server returned data. A print failure is
                        // logged and does not undo the success.
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_js") && PrintConfig.IsPrintItem("print_zf") && result.Data != null)
                        {
                            var data = result.Data;
                            // Uses the server's RejectedTime if there is one, otherwise the parsed
                            // SysTime.
                            var rejectedTime = data != null && data.RejectedTime != null ? data.RejectedTime.GetValueOrDefault() : DateTime.Parse(result.SysTime);
                            var vipBalance = new decimal(0);
                            // When Others is present, the balance comes from accountBalance and
                            // stays 0 if that key is missing. VipService is queried only when
                            // Others is null.
                            if (result.Others != null)
                            {
                                if (result.Others.ContainsKey("accountBalance"))
                                {
                                    vipBalance = Convert.ToDecimal(result.Others["accountBalance"]);
                                }
                            }
                            else
                            {
                                vipBalance = VipService.SelectAccountBalance(_vipPay.VipId);
                            }
                            // These changes persist on the shared _vipPay before PrintVipJs is
                            // called with true.
                            _vipPay.DocumentType = "HYTKFJ";
                            _vipPay.RejectedDescription = postVipPay.Description;
                            _vipPay.RejectedTime = rejectedTime;
                            _vipPay.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                            PrintUtils.PrintVipJs(_vipPay, vipBalance, true);
                        }
                    }
                    catch (Exception e)
                    {
                        App.log.Error(e.Message);
                        App.log.Error(e.StackTrace);
                    }
                    success = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0d);
                }
                else
                {
                    // For sync.000001, a returned state of 0 counts as success, so the window
                    // closes and the owner refreshes. Any other state is stored on _vipPay.
                    // HandleErrorMessage still shows the error in both cases.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            var state = result.Others["state"];
                            try
                            {
                                var stateVal = Convert.ToByte(Convert.ToString(state));
                                if (stateVal == 0)
                                {
                                    success = true;
                                }
                                else
                                {
                                    _vipPay.State = stateVal;
                                }
                            }
                            catch (Exception e)
                            {
                                App.log.Error(e.Message);
                                App.log.Error(e.StackTrace);
                            }
                        }
                    }
                    ByHttpClient.HandleErrorMessage(result, this, false);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                if (success)
                {
                    // The owner is refreshed according to its type. The recharge list removes the
                    // record and reloads, while VipOrderWindow only reloads.
                    if (_owner is VipRechargeOrderListWindow window)
                        window.RemoveAndReload(_vipPay);
                    else if (_owner is vip.window.VipOrderWindow orderWindow)
                        orderWindow.Reload();
                    ButtonClose_OnClick(null, null);
                }
                _isOnZf = false;
            }
        }

        private void DoPrint(object sender, RoutedEventArgs e)
        {
            if (_vipPay == null)
                return;
            if (!PrintUtils.CanPrint(this))
                return;
            // Printing reads the balance from the local SQLite t_vip table by VipId, unlike the
            // void path, which prefers the server value.
            PrintUtils.PrintVipJs(_vipPay,
                Convert.ToDecimal(SqliteHelper.Instance.ExecuteScalar(
                    "select account_balance from t_vip where id = @id",
                    new[] { new SQLiteParameter("@id", _vipPay.VipId) })), false);
        }

        /// <summary>
        /// Declared with new, so the shade appears only when this method is called through the
        /// TkOrderWindow type. Owner becomes the shade.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow()
            {
                Owner = Owner
            };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            // Relies on the chain built in ShowDialog: Owner is the shade and Owner.Owner is the
            // original window. That window is activated before both are closed.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void CzOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
