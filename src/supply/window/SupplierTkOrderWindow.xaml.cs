/*
 * A WPF dialog that shows one supplier payment record as a printable receipt, lets the user
 * reprint it, and lets the user void it on the server. The constructor fills the text fields from
 * the passed record and the tenant cache, and titles the receipt as a refund or a settlement by
 * role code. Voiding runs two permission checks, then a confirmation dialog that collects a
 * description, then an HTTP DELETE. On success it may print a voided receipt and tells the owner
 * window to reload. ShowDialog places a shade window between the caller and this dialog, and
 * DoClose relies on that chain to close both.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.confirm.window;
using ValriRa.main.window;

namespace ValriRa.supply.window
{
    /// <summary>
    /// SupplierTkOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplierTkOrderWindow : Window
    {
        /// <summary>
        /// The record shown and voided; the constructor overwrites its SupplierRole, and a
        /// successful void sets its rejection fields before printing.
        /// </summary>
        private readonly ValriRa.supplier.model.SupplierPay _supplierPay;
        /// <summary>
        /// Kept separately because ShowDialog replaces Owner with the shade window; after a void
        /// its type decides which reload method is called.
        /// </summary>
        private readonly Window _owner;
        private readonly ValriRa.supply.model.SupplierRoleEnum _supplierRoleEnum;

        /// <summary>
        /// Created in ShowDialog and closed by DoClose together with this window.
        /// </summary>
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// Blocks overlapping void requests; it is set at the start of DoZf(string) and cleared in
        /// its finally block.
        /// </summary>
        private volatile bool _isOnZf = false;

        public SupplierTkOrderWindow(Window owner, ValriRa.supply.model.SupplierRoleEnum supplierRoleEnum, ValriRa.supplier.model.SupplierPay supplierPay)
        {
            InitializeComponent();
            Owner = _owner = owner;
            // Size scales with the shared font resource: with BasicFontSize 14 the width is 700
            // and the height set at the end is 287.
            double fontSize = (double)Application.Current.Resources["BasicFontSize"];
            this.Width = fontSize * 50;

            this._supplierRoleEnum = supplierRoleEnum;
            _supplierPay = supplierPay;
            _supplierPay.SupplierRole = supplierRoleEnum.Code;

            string tenantName = common.cache.TenantInfoCache.TenantInfo.TenantName;
            string supplierNamePrefix = string.Empty;
            // Code 2 gets the refund title and a supplier label, code 1 the settlement title and
            // an owner label; any other code leaves the tenant name bare and the label empty.
            if (supplierRoleEnum.Code == 2)
            {
                tenantName += "(退款单)";
                supplierNamePrefix = "供商:";
            }
            else if (supplierRoleEnum.Code == 1)
            {
                tenantName += "(平账单)";
                supplierNamePrefix = "货主:";
            }
            Tenant.Text = tenantName;
            supplierNamePrefix += supplierPay.SupplierName;
            TelPhone.Text = "电话:" + common.cache.TenantInfoCache.TenantInfo.TelPhone;

            Address.Text = "地址:" + common.cache.TenantInfoCache.TenantInfo.Address;

            Vip.Text = supplierNamePrefix;

            MobilePhone.Text = "手机:" + supplierPay.SupplierMobilePhone;

            CreatedTime.Text = "录入:" + supplierPay.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");

            Employee.Text = "职员:" + supplierPay.EmployeeName;

            Order.Text = "单号:" + supplierPay.PayCode;

            Now.Text = "打印:" + common.TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");

            // The absolute value makes negative payments print as positive amounts, e.g. -12.5
            // becomes "12.50", and that same string feeds the uppercase amount text.
            var money = common.utils.MathCalculateUtil
                .RoundAsStringWithDecimalExactly(Math.Abs(supplierPay.PayMoney.GetValueOrDefault()), 2);
            Money.Text = "￥" + money;

            Money2.Text = common.Dx.MoneyToUpper(money);
            PayMode.Text = supplierPay.PayModesAsString;

            Description.Text = "备注:" + supplierPay.Description;
            this.Height = fontSize * 20.5;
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
            // Both permissions are required; the void stops silently at whichever check fails
            // first.
            var isAllowed = common.byenum.PermissionEnum.Check(common.byenum.PermissionEnum.SupplierJs, this, true);
            if (!isAllowed)
            {
                return;
            }
            isAllowed = common.byenum.PermissionEnum.Check(common.byenum.PermissionEnum.Zf, this, true);
            if (!isAllowed)
            {
                return;
            }

            // This overload only opens the dialog; the submit handler passes the typed description
            // on to DoZf(string).
            ConfirmWithDescriptionWindow confirmWindow = new ConfirmWithDescriptionWindow("确认作废平账单据吗？", this);
            confirmWindow.SubmitButtonClick += (string desc) =>
            {
                DoZf(desc);
            };
            confirmWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            bool needReload = false;
            // The check and set run on the UI thread before the first await, so a second submit
            // while the request is pending returns at once.
            if (_isOnZf)
            {
                return;
            }
            _isOnZf = true;
            try
            {
                //作废
                var postSupplierPay = new ValriRa.supply.model.PostSupplierPay();
                postSupplierPay.Id = this._supplierPay.Id;
                // A blank or whitespace-only description is sent as null, and the same value is
                // later stored as the rejection description.
                postSupplierPay.Description = common.utils.StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc);

                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => common.ByHttpClient
                    .Delete<ValriRa.supplier.model.SupplierPay>("/tenant/supplier/pays"
                    , postSupplierPay));
                // Hidden here so the result dialogs are not covered; the finally block hides it
                // again in case the request throws.
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    //打印
                    try
                    {
                        //判断是否开启打印
                        if (ValriRa.print.utils.PrintUtils.HasEnablePrint()
                            && ValriRa.print.model.PrintConfig.IsPrintItem("print_js")
                            && ValriRa.print.model.PrintConfig.IsPrintItem("print_zf"))
                        {
                            //重新构建SupplierPay对象
                            var model = result.Data;

                            //操作时间
                            DateTime operationTime;
                            // The server's rejection time is preferred; otherwise the response's
                            // SysTime string is parsed.
                            if (model != null && model.RejectedTime.HasValue)
                            {
                                operationTime = model.RejectedTime.GetValueOrDefault();
                            }
                            else
                            {
                                operationTime = DateTime.Parse(result.SysTime);
                            }

                            //账户余额
                            decimal accountBalance = 0;

                            // When Others is present the balance comes from its "accountBalance"
                            // entry, staying 0 if that key is absent; only a null Others triggers
                            // a separate balance query.
                            if (result.Others != null)
                            {
                                if (result.Others.ContainsKey("accountBalance"))
                                {
                                    accountBalance = Convert.ToDecimal(result.Others["accountBalance"]);
                                }
                            }
                            else
                            {
                                accountBalance = ValriRa.supply.service.SupplierService
                                    .SelectAccountBalance(_supplierPay.SupplierId);
                            }

                            _supplierPay.RejectedEmployeeName = common.cache.TenantInfoCache.Employee.EmployeeName;
                            // The record is marked as voided before printing, and the final true
                            // argument to PrintSupplierJs differs from the false used for a plain
                            // reprint.
                            _supplierPay.DocumentType = "GSTKFJ";
                            _supplierPay.RejectedDescription = postSupplierPay.Description;
                            _supplierPay.RejectedTime = operationTime;

                            //打印
                            print.utils.PrintUtils.PrintSupplierJs(_supplierPay,
                                accountBalance, true);
                        }
                    }
                    catch (Exception e)
                    {
                        // A printing failure is only logged; the void still counts as successful
                        // and the success message follows.
                        app.App.log.Error(e.Message);
                        app.App.log.Error(e.StackTrace);
                    }

                    needReload = true;
                    new MessageWindow("作废成功！", false, false,
                        this, MessageType.Success).ShowDialog();

                    ButtonClose_OnClick(null, null);
                }
                else
                {
                    //检查是否是单据已同步
                    if (result.Code == "sync.000001")
                    {
                        // For a "sync.000001" failure with state 0 the owner is still reloaded;
                        // other states or unparseable values are logged and only the error is
                        // shown.
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            object errStateObj = result.Others["state"];
                            try
                            {
                                int errState = Convert.ToInt32(Convert.ToString(errStateObj));
                                if (errState == 0)
                                {
                                    needReload = true;
                                }
                            }
                            catch (Exception exception)
                            {
                                app.App.log.Error(exception.Message);
                                app.App.log.Error(exception.StackTrace);
                            }
                        }
                    }
                    // Every result code other than "1" ends here with the server error shown.
                    common.ByHttpClient.HandleErrorMessage(result, this, false);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                if (needReload)
                {
                    // A list owner removes this record and reloads, an order owner just reloads,
                    // and any other owner is not notified.
                    if (_owner is SupplierRechargeOrderListWindow)
                    {
                        ((SupplierRechargeOrderListWindow)_owner).RemoveCurrentAndReload(this._supplierPay);
                    }
                    else if (_owner is SupplierOrderWindow)
                    {
                        ((SupplierOrderWindow)_owner).Reload();
                    }
                    ButtonClose_OnClick(null, null);
                }
                // Cleared last so a later void can start even after the request threw.
                _isOnZf = false;
            }
        }

        private void DoPrint(object sender, RoutedEventArgs e)
        {
            // A null record makes reprinting a no-op.
            if (_supplierPay == null)
            {
                return;
            }

            var canPrint = print.utils.PrintUtils.CanPrint(this);
            if (!canPrint)
            {
                return;
            }

            //账户余额
            decimal accountBalance = ValriRa.supply.service.SupplierService
                .SelectAccountBalance(_supplierPay.SupplierId);

            print.utils.PrintUtils.PrintSupplierJs(_supplierPay, accountBalance, false);
        }

        /// <summary>
        /// Declared with new, so the shade appears only when this method is called through this
        /// type rather than through a Window reference.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow()
            {
                Owner = Owner
            };
            _shadeWindow.Show();
            // After reparenting, Owner.Owner is the original caller, which DoClose activates
            // before closing this window and the shade.
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void DoClose()
        {
            // The caller is activated first so focus goes back to it once this window and the
            // shade close.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }

        private void TkOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
