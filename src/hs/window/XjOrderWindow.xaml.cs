/*
 * Shows one supply balance, a take-down document or a 核算 document, in a dialog, and lets the user
 * print it or void (作废) it. The constructor wraps the SupplyBalance in an HsOrderModel that feeds
 * the product and supplier lists and the panel bindings. ShowDialog puts a ShadeWindow between the
 * caller's owner and this dialog, which is why DoClose closes both and reactivates the owner above
 * the shade. A void passes a batch-state check, two permission checks and a description prompt,
 * then DoZf sends the delete request off the UI thread and may print the voided document. On
 * success it asks the list window to remove and reload the record, then closes.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.hs.model;
using ValriRa.main.window;
using ValriRa.supply.model;
using ValriRa.supply.service;
using ValriRa.result;
using ValriRa.print.utils;

namespace ValriRa.hs.window
{
    /// <summary>
    /// XjOrderWindow.xaml 的交互逻辑
    /// </summary>
    public partial class XjOrderWindow : Window
    {
        /// <summary>
        /// The single model behind the bindings, DoZf and Print; DoZf edits its SupplyBalance in
        /// place before printing.
        /// </summary>
        private readonly HsOrderModel _xjOrderModel;
        /// <summary>
        /// Re-entry guard for DoZf. It is set before the request starts and cleared in the finally
        /// block, so a second submit while a void is running returns at once.
        /// </summary>
        private volatile bool _isOnZf = false;
        private readonly XjOrderListWindow _xjOrderListWindow;

        public XjOrderWindow(Window owner, SupplyBalance supplyBalance)
        {
            InitializeComponent();
            this.Owner = owner;
            // `as` yields null when the owner is some other window type; DoZf then skips the list
            // reload through `?.`.
            _xjOrderListWindow = owner as XjOrderListWindow;
            _xjOrderModel = new HsOrderModel(supplyBalance);
            ProductListBox.ItemsSource = _xjOrderModel.ObservedOverviewProducts;
            SupplierZcListView.ItemsSource = _xjOrderModel.ObservedSupplierSzs;
            MainPanel.DataContext = _xjOrderModel;
            // The BasicWidth resource serves as a margin unit. For example, with BasicWidth 10 on
            // a 1920x1080 screen: Width is 1248, Height is 1080 - 100 = 980, Top is 50 (leaving 50
            // below), and Left is (1920 - 1248) / 2 = 336.
            double width = (double)App.Current.Resources["BasicWidth"];
            this.Width = SystemParameters.PrimaryScreenWidth * 0.65;
            this.Height = SystemParameters.PrimaryScreenHeight - width * 10;
            this.Top = width * 5;
            this.Left = (SystemParameters.PrimaryScreenWidth - this.Width) / 2;
        }

        private ShadeWindow _shadeWindow;
        /// <summary>
        /// This hides Window.ShowDialog, so the shade appears only when the call is made through an
        /// XjOrderWindow reference.
        /// </summary>
        public void ShowDialog()
        {
            _shadeWindow = new ShadeWindow { Owner = this.Owner };
            _shadeWindow.Show();
            // After re-parenting, Owner is the shade and Owner.Owner is the original owner;
            // DoClose depends on exactly this chain.
            this.Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            // The original owner is activated first, then the dialog closes, then the shade
            // closes.
            this.Owner.Owner.Activate();
            this.Close();
            this.Owner.Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // This tests the live keyboard state, not e.Key, so any key pressed while Escape is
            // held also closes the window.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                this.DoClose();
            }
        }

        private void UIElement_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by pressing on the element this handler is attached
            // to.
            this.DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.DoClose();
        }

        private void Zf_OnClick(object sender, RoutedEventArgs e)
        {
            if (this._xjOrderModel == null) return;

            // State 3 is a batch that has already been 核算 (per the message); voiding is refused
            // before any permission prompt.
            if (_xjOrderModel.SupplyBalance.SupplyBatchState == 3)
            {
                new MessageWindow("该批次已核算！", false, false, this, MessageType.Info).ShowDialog(false, true);
                return;
            }

            // Both permissions are required. `||` short-circuits, so the Zf check is skipped when
            // the DxXj check fails.
            if (!PermissionEnum.Check(PermissionEnum.DxXj, this, true) || !PermissionEnum.Check(PermissionEnum.Zf, this, true)) return;

            var confirmWindow = new ConfirmWithDescriptionWindow("确认作废下架单据吗？", this);
            // DoZf runs only when the user submits; desc is whatever text they typed, possibly
            // empty.
            confirmWindow.SubmitButtonClick += desc =>
            {
                DoZf(desc);
            };
            confirmWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            // Set either by a "1" result or by a reply reporting the document is already Rejected.
            // In both cases the finally block reloads the list and closes.
            bool hasSuceess = false;
            // This check sits outside the try, so an early return does not clear the flag held by
            // the running call.
            if (this._isOnZf) return;
            this._isOnZf = true;
            try
            {
                // The description is trimmed, and a blank one becomes null.
                var postSupplyBalance = new PostSupplyBalance
                {
                    Id = this._xjOrderModel.SupplyBalance.Id, Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc)
                };
                LoadingWindow.Current.Show(this);
                // Task.Run keeps the blocking HTTP call off the UI thread; await then resumes on
                // the UI thread, where the window code below runs.
                var result =
                    await Task.Run(()
                        => ByHttpClient.Delete<SupplyBalance>
                            ("/tenant/supply-balances", postSupplyBalance));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // 打印
                    try
                    {
                        // Printing needs printing enabled, the document's print item on (print_hs
                        // for 核算 types, print_xj otherwise), the print_zf item on, and data
                        // returned.
                        if (PrintUtils.HasEnablePrint() && ValriRa.print.model.PrintConfig.IsPrintItem(IsHs ? "print_hs" : "print_xj") && ValriRa.print.model.PrintConfig.IsPrintItem("print_zf") && result.Data != null)
                        {
                            SupplyBalance data = result.Data;
                            // Falls back to the server's SysTime when no RejectedTime came back; a
                            // parse failure lands in the catch below.
                            DateTime time = data?.RejectedTime ?? DateTime.Parse(result.SysTime);
                            // XJ, DXXJ and DXHS are mapped to their FJ types; other types print
                            // unchanged. This edits the shown model, which is also passed to
                            // RemoveAndReload.
                            if (this._xjOrderModel.SupplyBalance.DocumentType == "XJ")
                            {
                                this._xjOrderModel.SupplyBalance.DocumentType = "XJFJ";
                            }
                            else if (this._xjOrderModel.SupplyBalance.DocumentType == "DXXJ")
                            {
                                this._xjOrderModel.SupplyBalance.DocumentType = "DXXJFJ";
                            }
                            else if (this._xjOrderModel.SupplyBalance.DocumentType == "DXHS")
                            {
                                this._xjOrderModel.SupplyBalance.DocumentType = "DXHSFJ";
                            }
                            // These fill the rejected fields for the voided slip, with the current
                            // employee taken from the tenant cache.
                            this._xjOrderModel.SupplyBalance.RejectedDescription = postSupplyBalance.Description;
                            this._xjOrderModel.SupplyBalance.RejectedTime = time;
                            this._xjOrderModel.SupplyBalance.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                            Print(true);
                        }
                    }
                    catch (Exception exc3)
                    {
                        // Print errors are only logged; the void still counts as successful.
                        App.log.Error(exc3.Message);
                        App.log.Error(exc3.StackTrace);
                    }
                    hasSuceess = true;
                    new MessageWindow("作废成功！", false, false, this, MessageType.Success).ShowDialog(false, true);
                }
                else
                {
                    // Handles sync.000001 when the reply carries a "state" entry. If that state
                    // equals the Rejected code, the document is already voided and is treated as a
                    // success.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            var state = result.Others["state"];
                            try
                            {
                                // A non-numeric value, or one above 255, throws here; it is logged
                                // and the call stays a failure.
                                var stateValue = Convert.ToByte(Convert.ToString(state));
                                if (OrderStateEnum.Rejected.Code == stateValue)
                                {
                                    hasSuceess = true;
                                }
                            }
                            catch (Exception exc)
                            {
                                App.log.Error(exc.Message);
                                App.log.Error(exc.StackTrace);
                            }
                        }
                    }
                    // The error message is shown for every non-"1" code, including the
                    // already-Rejected case.
                    ByHttpClient.HandleErrorMessage(result, this);
                }
            }
            finally
            {
                // This second Hide covers an exception thrown before the first Hide ran.
                LoadingWindow.Current.Hide();
                if (hasSuceess)
                {
                    // Passes the edited model, whose DocumentType may already be the FJ form.
                    _xjOrderListWindow?.RemoveAndReload(this._xjOrderModel.SupplyBalance);
                    this.DoClose();
                }
                this._isOnZf = false;
            }
        }

        private void Print_OnClick(object sender, RoutedEventArgs e)
        {
            // Printing is skipped whenever CanPrint refuses.
            if (!PrintUtils.CanPrint(this))
            {
                return;
            }
            // Passes false here, whereas the void path passes true.
            Print(false);
        }

        /// <summary>
        /// True for both DXHS and its voided form DXHSFJ, so Print chooses the same layout before
        /// and after DoZf's type mapping.
        /// </summary>
        private bool IsHs
        {
            get { return _xjOrderModel.SupplyBalance.DocumentType == "DXHS" || _xjOrderModel.SupplyBalance.DocumentType == "DXHSFJ"; }
        }

        /// <summary>
        /// A 核算单 (DXHS) prints as after 核算, with its fees and settled money and the supplier's
        /// balance; a take-down document prints as a take-down.
        /// </summary>
        private void Print(bool isDirectly)
        {
            // On the 核算 branch, the supplier balance lookup runs on the calling thread before the
            // print call.
            SupplyBalance supplyBalance = _xjOrderModel.SupplyBalance;
            if (IsHs)
                PrintUtils.PrintSupplyBalance(supplyBalance, SupplierService.SelectAccountBalance(supplyBalance.SupplierId), isDirectly);
            else
                PrintUtils.PrintSupplyXj(supplyBalance, isDirectly);
        }
    }
}
