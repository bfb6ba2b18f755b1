/*
 * Shows one VipPay settlement record in a dialog, filling its text fields from the tenant cache
 * and the record, and lets the user print it or void it. Voiding passes two permission checks and
 * a confirmation dialog, whose submit event calls the async overload of DoZf. That overload sends
 * a DELETE request on a pool thread and may print a void receipt. Afterwards it may refresh the
 * owner window and close. The new ShowDialog puts a ShadeWindow between this window and its owner,
 * and DoClose expects that chain. A volatile flag stops overlapping void requests.
 */
using System;
using System.Data.SQLite;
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
using ValriRa.vip.window;

namespace ValriRa.sale.window
{
    /// <summary>
    /// JsOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class JsOrderWindow
    {
        /// <summary>
        /// The record on display. Voiding changes its fields before reprinting, and the owner list
        /// receives it for removal.
        /// </summary>
        private readonly VipPay _vipPay;
        /// <summary>
        /// Keeps the caller's window because ShowDialog replaces Owner with the shade. It is used
        /// after a void to refresh the right list.
        /// </summary>
        private readonly Window _owner;

        public JsOrderWindow(Window owner, VipPay vipPay)
        {
            InitializeComponent();
            Owner = _owner = owner;
            // Size scales with the BasicFontSize resource. For example, 14 gives 700 by 280.
            var basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = basicFontSize * 50;
            Height = basicFontSize * 20;
            _vipPay = vipPay;
            Tenant.Text = TenantInfoCache.TenantInfo.TenantName + @"(结算单)";
            TelPhone.Text = @"电话:" + TenantInfoCache.TenantInfo.TelPhone;
            Address.Text = @"地址:" + TenantInfoCache.TenantInfo.Address;
            Vip.Text = @"客户:" + _vipPay.VipName;
            MobilePhone.Text = @"手机:" + _vipPay.VipMobilePhone;
            // A missing time shows as DateTime.MinValue, formatted as 0001-01-01 00:00:00.
            CreatedTime.Text = @"录入:" + _vipPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            Employee.Text = @"职员:" + _vipPay.EmployeeName;
            Order.Text = @"单号:" + _vipPay.PayCode;
            Now.Text = @"打印:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");
            Jsje.Text = @"￥" + _vipPay.PayMoney.GetValueOrDefault();
            DxJsje.Text = Dx.MoneyToUpper(_vipPay.PayMoneyAsString);
            // Rounds to exactly two decimals, and the same string feeds both the figure and its
            // uppercase form so they match.
            var jsje = MathCalculateUtil.RoundAsStringWithDecimalExactly(_vipPay.MlMoney.GetValueOrDefault(), 2);
            Yhje.Text = "￥" + jsje;
            DxYhje.Text = Dx.MoneyToUpper(jsje);
            PayMode.Text = vipPay.PayModesAsString;
            Description.Text = @"备注:" + _vipPay.Description;
            Height = basicFontSize * 20.5;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void DoPrint(object sender, RoutedEventArgs e)
        {
            // The balance is read fresh from the local t_vip table at print time, not taken from
            // the record. A null scalar converts to 0. The false flag marks a normal, non-void
            // print.
            if (_vipPay == null) return;
            if (!PrintUtils.CanPrint(this)) return;
            var balance =
                Convert.ToDecimal(
                    SqliteHelper.Instance.ExecuteScalar("select account_balance from t_vip where id = @id",
                        new[] { new SQLiteParameter("@id", _vipPay.VipId) }));
            PrintUtils.PrintVipJs(_vipPay, balance, false);
        }

        private void DoZf(object sender, RoutedEventArgs e)
        {
            // Both permissions are required, and failing either returns before the confirmation
            // appears.
            if (!PermissionEnum.Check(PermissionEnum.VipJs, this)) return;
            if (!PermissionEnum.Check(PermissionEnum.Zf, this)) return;
            var confirmWindow = new ConfirmWithDescriptionWindow("确认作废结算单据吗？", this);
            // Hooks the string overload, so the text typed in the confirmation becomes the void
            // description.
            confirmWindow.SubmitButtonClick += DoZf;
            confirmWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            var needClose = false;
            // The check and set run on the UI thread before any await, so a second submit during
            // the request returns at once.
            if (_isOnZf) return;
            _isOnZf = true;
            try
            {
                var postVipPay = new PostVipPay
                {
                    Id = _vipPay.Id,
                    Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // Task.Run keeps the UI responsive while the request runs. A Code of "1" means
                // success.
                var result = await System.Threading.Tasks.Task.Run(() => ByHttpClient.Delete<VipPay>("/tenant/vip/pays", postVipPay));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    try
                    {
                        // A void receipt prints only if printing is enabled, both config items are
                        // on and the server returned data. Print errors are logged so they cannot
                        // block the success message or the close.
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_js") && PrintConfig.IsPrintItem("print_zf") && result.Data != null)
                        {
                            var vipPayInfo = result.Data;
                            // Prefers the server's void time and falls back to parsing the
                            // response's SysTime.
                            var rejectedTime = vipPayInfo.RejectedTime.HasValue ? vipPayInfo.RejectedTime.GetValueOrDefault() : DateTime.Parse(result.SysTime);
                            var balance = new decimal();
                            // If Others exists but lacks accountBalance, the balance stays 0. The
                            // local lookup is used only when Others is null.
                            if (result.Others != null)
                            {
                                if (result.Others.ContainsKey("accountBalance"))
                                {
                                    balance = Convert.ToDecimal(result.Others["accountBalance"]);
                                }
                            }
                            else
                            {
                                balance = VipService.SelectAccountBalance(_vipPay.VipId);
                            }
                            // Turns the in-memory record into its void form before printing with
                            // the true flag.
                            _vipPay.DocumentType = "HYJSFJ";
                            _vipPay.RejectedDescription = postVipPay.Description;
                            _vipPay.RejectedTime = rejectedTime;
                            _vipPay.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                            PrintUtils.PrintVipJs(_vipPay, balance, true);
                        }
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }
                    needClose = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0);
                }
                else
                {
                    // For this code, a reported state of 0 closes the window, and any other state
                    // is copied into the record. Conversion failures are only logged, and the
                    // error message is shown in every failure case.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            var state = result.Others["state"];
                            try
                            {
                                var stateValue = Convert.ToByte(Convert.ToString(state));
                                if (stateValue == 0)
                                {
                                    needClose = true;
                                }
                                else
                                {
                                    _vipPay.State = stateValue;
                                }
                            }
                            catch (Exception ex)
                            {
                                App.log.Error(ex.Message);
                                App.log.Error(ex.StackTrace);
                            }
                        }
                    }
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // Hides again because an exception from the request skips the earlier Hide.
                LoadingWindow.Current.Hide();
                if (needClose)
                {
                    // Only these two owner types are refreshed; any other owner is simply closed.
                    if (_owner is VipRechargeOrderListWindow)
                    {
                        (_owner as VipRechargeOrderListWindow).RemoveAndReload(_vipPay);
                    }
                    else if (_owner is VipOrderWindow)
                    {
                        (_owner as VipOrderWindow).Reload();
                    }
                    ButtonClose_OnClick(null, null);
                }
                // Runs even on exceptions, so voiding can be retried.
                _isOnZf = false;
            }
        }

        private volatile bool _isOnZf = false;
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// Hides the base method with new, so only calls made through a JsOrderWindow reference get
        /// the shade.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow { Owner = Owner };
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            // Owner is the shade here, so Owner.Owner is the caller's window, which regains focus
            // before this window and the shade close.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void JsOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
