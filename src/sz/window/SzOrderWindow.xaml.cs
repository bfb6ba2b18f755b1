/*
 * Shows one 收入/支出 order as a receipt-style dialog and lets the user void or reprint it. The
 * constructor fills the text blocks from the order and from cached tenant info, and sizes the
 * window from the BasicFontSize resource. Voiding goes through two permission checks, then a
 * confirmation dialog that collects a description, then an HTTP delete run off the UI thread. On
 * success it may print a voided copy, tells the parent SzWindow to drop the order, and closes.
 * ShowDialog puts a ShadeWindow between this dialog and the parent, and DoClose closes both.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.sz.model;

namespace ValriRa.sz.window
{
    /// <summary>
    /// SzOrderWindow
    /// </summary>
    public partial class SzOrderWindow : Window
    {
        private readonly SzOrder _szOrder;
        private readonly SzWindow _szWindow;

        /// <summary>
        /// Set while a void request is pending so repeated confirmations do not send another
        /// delete. It is reset in DoZf's finally block.
        /// </summary>
        private volatile bool _isOnZf = false;
        /// <summary>
        /// Created in ShowDialog and made this window's Owner, which is why DoClose can close it
        /// through Owner.
        /// </summary>
        private ShadeWindow _shadeWindow;

        public SzOrderWindow(SzOrder szOrder, SzWindow szWindow)
        {
            InitializeComponent();

            _szWindow = szWindow;

            var fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // Size scales with the font resource: at a BasicFontSize of 14 the window is 700 wide,
            // and 287 tall once Height is set below.
            Width = fontSize * 50;

            _szOrder = szOrder;

            // 产品标题、店名
            var isZc = szOrder.DocumentType == DocumentTypeEnum.ZC.Code;
            SzTitle.Text = isZc ? "支出名称" : "收入名称";
            Tenant.Text = TenantInfoCache.TenantInfo.TenantName + (isZc ? "(支出单)" : "(收入单)");
            TelPhone.Text = "电话:" + TenantInfoCache.TenantInfo.TelPhone;
            Address.Text = "地址:" + TenantInfoCache.TenantInfo.Address;

            // 单号、操作员、打印时间
            CreatedTime.Text = "录入:" + szOrder.RecordedTime.GetValueOrDefault().ToString("yyyy-MM-dd HH:mm:ss");
            Employee.Text = "职员:" + _szOrder.EmployeeName;
            Order.Text = "单号:" + szOrder.SzCode;
            Now.Text = "打印:" + TimeInterval.GetInstance().CurrentTime().ToString("yyyy-MM-dd HH:mm:ss");

            SzName.Text = szOrder.SzTypeName;
            Money.Text = "￥" + szOrder.PayMoneyAsString;
            Money2.Text = Dx.MoneyToUpper(szOrder.PayMoneyAsString);
            PayMode.Text = szOrder.ZFFS;

            // 存单备注 (1.1.3)
            Description.Text = "备注:" 
                + (szOrder.RecordedTime.GetValueOrDefault() != szOrder.CreatedTime.GetValueOrDefault() ?
                "(补:" + szOrder.CreatedTime.GetValueOrDefault().ToString("MM-dd") + ")" : "") + szOrder.Description;

            Height = fontSize * 20.5;

            // Centers the window within the left 73% of the primary screen. For example, with a
            // 1920 screen and Width 700, Left is (1401.6 - 700) / 2 = 350.8.
            Left = (SystemParameters.PrimaryScreenWidth * 0.73 - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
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
            // Both permissions must pass, and the second is checked only when the first succeeds.
            if (
                PermissionEnum.Check(PermissionEnum.Sz, this, true)
                && PermissionEnum.Check(PermissionEnum.Zf, this, true)
            )
            {
                var confirmWindow = new ConfirmWithDescriptionWindow("确定作废该单据吗？", this);
                // The handler receives the description typed in the confirmation window and starts
                // the async void overload, which is not awaited.
                confirmWindow.SubmitButtonClick += desc => {
                    DoZf(desc);
                };
                confirmWindow.ShowDialog();
            }
        }

        private async void DoZf(String desc)
        {
            var isSuccess = false;
            try
            {
                // When a request is already pending, no second delete is sent.
                if (!_isOnZf)
                {
                    _isOnZf = true;

                    var postSz = new PostSz
                    {
                        Id = _szOrder.Id,
                        Description = desc,
                    };

                    LoadingWindow.Current.Show(this);
                    // The blocking HTTP call runs on a pool thread, and the await resumes on the
                    // UI thread so the window can be updated afterwards.
                    var result = await Task.Run(() => ByHttpClient.Delete<SzOrder>("/tenant/sz-orders", postSz));
                    LoadingWindow.Current.Hide();

                    // Code "1" is the success result. Every other code goes to the error branch.
                    if (result.Code == "1")
                    {
                        // Print errors are only logged, so a failed print does not undo a void the
                        // server has already accepted.
                        try
                        {
                            if (PrintUtils.HasEnablePrint() 
                                && PrintConfig.IsPrintItem("print_sz")
                                && PrintConfig.IsPrintItem("print_zf")
                                && result.Data != null)
                            {
                                var szOrder = result.Data;
                                // Uses the server's RejectedTime, or parses the response's SysTime
                                // when that is null.
                                var rejectedTime = szOrder.RejectedTime ?? DateTime.Parse(result.SysTime);
                                // Turns the local copy into its voided document type before
                                // printing: "ZC" becomes the ZCFJ code, and anything else becomes
                                // "SRFJ".
                                _szOrder.DocumentType = _szOrder.DocumentType == "ZC" ? DocumentTypeEnum.ZCFJ.Code : "SRFJ";
                                _szOrder.RejectedDescription = desc;
                                _szOrder.RejectedTime = rejectedTime;
                                _szOrder.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;

                                // Passes true here, where DoPrint passes false.
                                PrintUtils.PrintSz(_szOrder, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            App.log.Error(ex.Message);
                            App.log.Error(ex.StackTrace);
                        }

                        isSuccess = true;
                        var titleConfirm = new MessageWindow("作废成功！", false, false, this, MessageType.Success);
                        titleConfirm.ShowDialog();
                    }
                    else
                    {
                        // 已从服务器删除，清除本地单据
                        if (result.Code == "sync.000001")
                        {
                            // For sync.000001, the server's current state comes back in Others. A
                            // Rejected state means the order is already voided, so it is treated
                            // as success and removed. Any other state is copied onto the local
                            // order. The error message is shown either way.
                            if (result.Others != null && result.Others.ContainsKey("state"))
                            {
                                var state = result.Others["state"];
                                try
                                {
                                    // Converts through a string so that both numeric and text
                                    // values can be parsed. A value that cannot be parsed is
                                    // logged and ignored.
                                    var orderState = Convert.ToByte(Convert.ToString(state));
                                    if (OrderStateEnum.Rejected.Code == orderState)
                                    {
                                        isSuccess = true;
                                    }
                                    else
                                    {
                                        _szOrder.State = orderState;
                                    }
                                }
                                catch (Exception ex)
                                {
                                    App.log.Error(ex.Message);
                                    App.log.Error(ex.StackTrace);
                                }
                            }
                        }

                        ByHttpClient.HandleErrorMessage(result, this, false);
                    }
                }
            }
            finally
            {
                // Hides the loading window again so it also closes when the request throws.
                LoadingWindow.Current.Hide();

                if (isSuccess)
                {
                    // The parent list drops and reloads the order before this dialog closes.
                    _szWindow?.RemoveAndReload(_szOrder);
                    DoClose();
                }
                _isOnZf = false;
            }
        }

        /// <summary>
        /// 显示
        /// </summary>
        public new void ShowDialog()
        {
            // Ownership chain: parent, then shade, then this dialog. Closing the Owner in DoClose
            // therefore closes the shade.
            _shadeWindow = new ShadeWindow()
            {
                Owner = _szWindow
            };
            _shadeWindow.Show();

            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        private void DoClose()
        {
            // Activates the parent first so focus returns to it. This relies on ShowDialog having
            // set Owner to the shade.
            _szWindow.Activate();
            Close();
            Owner.Close();
        }

        private void DoPrint(object sender, RoutedEventArgs e)
        {
            // Printing stops here when there is no order or when CanPrint returns false.
            if (_szOrder == null)
            {
                return;
            }
            if (!PrintUtils.CanPrint(this))
            {
                return;
            }
            // 打印收支单
            PrintUtils.PrintSz(_szOrder, false);
        }

        private void SzOrderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
