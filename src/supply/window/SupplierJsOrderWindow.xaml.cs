/*
 * Shows one supplier settlement record in a dialog and lets the user print it or void it. The
 * constructor fills the labels from the tenant cache and from the record. ShowDialog places a
 * shade window between the caller's window and this dialog, and DoClose depends on that owner
 * chain. Voiding checks permissions, asks for a reason, then sends the delete request off the UI
 * thread. On success it can print a void slip, and it refreshes whichever kind of window opened
 * the dialog. A volatile flag blocks a second void while one is running.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.supplier.model;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.main.window;

namespace ValriRa.supply.window
{
    /// <summary>
    /// 订单详情
    /// </summary>
    public partial class SupplierJsOrderWindow
    {
        /// <summary>
        /// The record shown and voided; the constructor overwrites its SupplierRole, so the
        /// caller's object is changed too.
        /// </summary>
        private readonly SupplierPay _supplierPay;
        /// <summary>
        /// Non-null only when the opener is that list window; after a void it removes the record
        /// from that list.
        /// </summary>
        private readonly SupplierRechargeOrderListWindow _supplierRechargeOrderListWindow;
        /// <summary>
        /// Kept separately because ShowDialog replaces Owner with the shade window, and the refresh
        /// after a void must reach the real opener.
        /// </summary>
        private readonly Window _owner;
        private readonly SupplierRoleEnum _supplierRoleEnum;
        private ShadeWindow _shadeWindow;

        public SupplierJsOrderWindow(Window owner, SupplierRoleEnum supplierRoleEnum, SupplierPay supplierPay)
        {
            InitializeComponent();
            Owner = _owner = owner;
            _supplierRoleEnum = supplierRoleEnum;
            _supplierRechargeOrderListWindow = owner as SupplierRechargeOrderListWindow;

            // Size scales with the shared font resource, e.g. a BasicFontSize of 14 gives a 700 by
            // 287 window.
            var basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = basicFontSize * 50;
            Height = basicFontSize * 20.5;
            _supplierPay = supplierPay;
            _supplierPay.SupplierRole = supplierRoleEnum.Code;

            Tenant.Text = TenantInfoCache.TenantInfo.TenantName + "(结算单)";
            TelPhone.Text = "电话:" + TenantInfoCache.TenantInfo.TelPhone;
            Address.Text = "地址:" + TenantInfoCache.TenantInfo.Address;
            // Role codes other than 1 and 2 leave the prefix empty, so only the supplier name is
            // shown.
            var role = string.Empty;
            if (supplierRoleEnum.Code == 2)
            {
                role = "供商:";
            }
            else if (supplierRoleEnum.Code == 1)
            {
                role = "货主:";
            }
            Supplier.Text = role + supplierPay.SupplierName;
            MobilePhone.Text = "手机:" + supplierPay.SupplierMobilePhone;
            // A missing RecordedTime shows DateTime's default value rather than failing.
            CreatedTime.Text = "录入:" + supplierPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            Employee.Text = "职员:" + supplierPay.EmployeeName;
            Order.Text = "单号:" + supplierPay.PayCode;
            Now.Text = "打印:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");

            // Missing amounts count as zero; the same rounded string feeds both the numeric label
            // and Dx.MoneyToUpper, so the two forms always match.
            var sjje = MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierPay.PayMoney.GetValueOrDefault(), 2);
            var mlje = MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierPay.MlMoney.GetValueOrDefault(), 2);
            Jsje.Text = "￥" + sjje;
            DxJsje.Text = Dx.MoneyToUpper(sjje);
            Yhje.Text = "￥" + mlje;
            DxYhje.Text = Dx.MoneyToUpper(mlje);
            PayMode.Text = supplierPay.PayModesAsString;
            Description.Text = "备注:" + supplierPay.Description;
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private volatile bool _isOnZf = false;

        /// <summary>
        ///     作废
        /// </summary>
        private void DoZf(object sender, RoutedEventArgs e)
        {
            if (_supplierPay == null)
                return;
            // Both the settlement permission and the void permission must pass before the
            // confirmation opens.
            if (!PermissionEnum.Check(PermissionEnum.SupplierJs, this, true))
                return;
            if (!PermissionEnum.Check(PermissionEnum.Zf, this, true))
                return;

            var frm = new ConfirmWithDescriptionWindow("确认作废结算单据吗？", this);
            // The reason-taking overload runs only if the confirmation window raises
            // SubmitButtonClick.
            frm.SubmitButtonClick += desc => { DoZf(desc); };
            frm.ShowDialog();
        }

        /// <summary>
        ///     作废
        /// </summary>
        private async void DoZf(string desc)
        {
            // Decides in the finally block whether the opener is refreshed and this dialog closed.
            var deleted = false;
            // Check and set happen on the UI thread before the first await, so a second submit
            // returns here instead of sending another delete.
            if (_isOnZf)
                return;
            _isOnZf = true;
            try
            {
                var postSupplierPay = new PostSupplierPay
                {
                    Id = _supplierPay.Id,
                    Description = desc.GetNullIfNullOrWhiteSpaceAndTrim()
                };
                LoadingWindow.Current.Show(this);
                // The HTTP call runs on the thread pool so the loading window stays responsive
                // while the request is in progress.
                var data = await Task.Run(() =>
                {
                    return ByHttpClient.Delete<SupplierPay>("/tenant/supplier/pays", postSupplierPay, null, true);
                });
                LoadingWindow.Current.Hide();
                if (data.Code == "1")
                {
                    // Print errors are only logged, so a failed void slip never stops the success
                    // message or the refresh.
                    try
                    {
                        // 若没有作废打印权限则不处理
                        if (PrintUtils.HasEnablePrint() 
                            && PrintConfig.IsPrintItem("print_js")
                            && PrintConfig.IsPrintItem("print_zf"))
                        {
                            var supplierPayRet = data.Data;
                            DateTime rejectedTime;
                            // Prefers the void time returned by the server and falls back to
                            // parsing SysTime; a parse failure lands in the catch and skips the
                            // print.
                            if (supplierPayRet != null && supplierPayRet.RejectedTime != null)
                            {
                                rejectedTime = (DateTime)supplierPayRet.RejectedTime;
                            }
                            else
                            {
                                rejectedTime = DateTime.Parse(data.SysTime);
                            }

                            var accountBalanceD = (decimal)0;
                            // When Others exists but has no accountBalance key, the balance stays
                            // 0; the service is queried only when Others is null.
                            if (data.Others != null)
                            {
                                if (data.Others.ContainsKey("accountBalance"))
                                {
                                    accountBalanceD = Convert.ToDecimal(data.Others["accountBalance"]);
                                }
                            } else
                            {
                                accountBalanceD = SupplierService.SelectAccountBalance(_supplierPay.SupplierId);
                            }
                            // These fields are set on the in-memory record so the slip shows who
                            // voided it, why and when.
                            _supplierPay.RejectedEmployeeName =
                                            TenantInfoCache.Employee.EmployeeName;
                            // GSXDJS becomes GSXDJSFJ; any other type becomes GSJSFJ.
                            _supplierPay.DocumentType = _supplierPay.DocumentType == "GSXDJS" ? "GSXDJSFJ" : "GSJSFJ";
                            _supplierPay.RejectedDescription = postSupplierPay.Description;
                            _supplierPay.RejectedTime = rejectedTime;
                            PrintUtils.PrintSupplierJs(_supplierPay, accountBalanceD, true);
                        }
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.Message);
                        App.log.Error(exception.StackTrace);
                    }

                    deleted = true;
                    // 消息弹窗
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog();
                    ButtonClose_OnClick(null, null);
                }
                else if (data.Code == "sync.000001")
                {
                    // For this response code, a state of 0 in Others still counts as voided, so
                    // the opener is refreshed. A state that does not convert is logged and leaves
                    // deleted false. The error message is shown in either case.
                    if (data.Others != null)
                    {
                        if (data.Others.ContainsKey("state"))
                        {
                            var state = data.Others["state"];
                            try
                            {
                                int stateInt = Convert.ToInt32(Convert.ToString(state));
                                if (stateInt == 0)
                                {
                                    deleted = true;
                                }
                            }
                            catch (Exception exception)
                            {
                                App.log.Error(exception.Message);
                                App.log.Error(exception.StackTrace);
                            }
                        }
                    }
                    ByHttpClient.HandleErrorMessage(data, this, false);
                }
                else
                {
                    ByHttpClient.HandleErrorMessage(data, this, false);
                }
            }
            finally
            {
                // Hiding again here keeps the loading window from staying up if the request throws
                // before the earlier Hide.
                LoadingWindow.Current.Hide();
                if (deleted)
                {
                    // The refresh depends on the opener's type. The list window drops the record
                    // and reloads, and the two order windows reload. Any other opener is not
                    // refreshed.
                    if (_supplierRechargeOrderListWindow != null)
                        _supplierRechargeOrderListWindow.RemoveCurrentAndReload(_supplierPay);
                    else if (_owner is SupplierOrderWindow)
                        ((SupplierOrderWindow) _owner).Reload();
                    else if (_owner is GsOrderWindow)
                        ((GsOrderWindow) _owner).Reload();
                    ButtonClose_OnClick(null, null);
                }

                // Cleared last, so the user can try again after a failure or an exception.
                _isOnZf = false;
            }
        }

        /// <summary>
        ///     打印
        /// </summary>
        private void DoPrint(object sender, RoutedEventArgs e)
        {
            if (_supplierPay == null)
                return;
            if (!PrintUtils.CanPrint(this))
            {
                return;
            }
            // A manual print fetches the current balance on every click. The false flag marks it
            // as a normal settlement print, not a void slip.
            var accountBalanceD = SupplierService.SelectAccountBalance(_supplierPay.SupplierId);
            PrintUtils.PrintSupplierJs(_supplierPay, accountBalanceD, false);
        }

        public void ShowDialog()
        {
            // The shade is owned by the caller's window, and this dialog is then owned by the
            // shade, giving the chain opener, shade, dialog.
            _shadeWindow = new ShadeWindow {Owner = Owner};
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        ///     关闭弹窗
        /// </summary>
        private void DoClose()
        {
            // Uses that chain: Owner.Owner is the original opener, reactivated before closing.
            // Owner.Close then removes the shade after this dialog closes.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void SupplierJsOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }

   
}
