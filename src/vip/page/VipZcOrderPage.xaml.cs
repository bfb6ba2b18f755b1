/*
 * Shows one member gift-and-send order (VipSz) in a WPF page and lets the user reprint or void it.
 * InitVipSz loads the order into the summary control and the bound item list, and the print and
 * void handlers then work on that stored order. Voiding passes through two permission checks and a
 * confirmation dialog, then sends an HTTP delete in the background. After a successful void it can
 * print a voided slip, and it reports the outcome back through the out-interface as either a
 * success or a reload request.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ValriRa.app;
using ValriRa.confirm.window;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.common.cache;
using ValriRa.common.interface1;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.vip.model;
using ValriRa.vip.control;
using ValriRa.vip.service;
using System.Collections.ObjectModel;
using ValriRa.result;
using ValriRa.common.byenum;

namespace ValriRa.vip.page
{
    /// <summary>
    /// 会员赠寄单
    /// </summary>
    public partial class VipZcOrderPage : Page
    {
        /// <summary>
        /// Bound once to the list box in the constructor, so InitVipSz only needs to clear and
        /// refill it; the order's own item objects are added, not new ones.
        /// </summary>
        private readonly ObservableCollection<VipSzItem> _observedVipSzItems = new ObservableCollection<VipSzItem>();
        /// <summary>
        /// Null until InitVipSz gets an order; the print and void handlers return early while it is
        /// null.
        /// </summary>
        private VipSz _observedVipSz;
        private bool _isTy;
        private readonly Window _ownerWindow;
        private readonly IOrderPageOutInterface<VipSz> _outInterface;

        /// <summary>
        /// Set while a void request is running so repeated submits are ignored; cleared in DoZf's
        /// finally block.
        /// </summary>
        private volatile bool _onZf = false;

        public VipZcOrderPage(Window ownerWindow, IOrderPageOutInterface<VipSz> outInterface)
        {
            InitializeComponent();
            _ownerWindow = ownerWindow;
            _outInterface = outInterface;

            VipSzItemListBox.ItemsSource = _observedVipSzItems;
        }

        /// <summary>
        /// Replaces the shown order. The summary control receives the order even when it is null,
        /// and the clear runs first so an empty order leaves no stale rows. Items are numbered from
        /// 1 in list order and each gets a link back to the order, so three items get Index 1, 2
        /// and 3.
        /// </summary>
        public void InitVipSz(VipSz vipSz)
        {
            _observedVipSz = vipSz;
            VipSzSummaryControl.VipSz = vipSz;
            _observedVipSzItems.Clear();

            if (vipSz == null || vipSz.VipSzItemList == null)
            {
                return;
            }

            int i = 1;
            foreach (VipSzItem vipSzItem in _observedVipSz.VipSzItemList)
            {
                vipSzItem.Index = i;
                vipSzItem.VipSz = _observedVipSz;
                i++;

                _observedVipSzItems.Add(vipSzItem);
            }
        }

        private void VipSzSummaryControl_OnPrintClick(object sender, RoutedEventArgs e)
        {
            if (_observedVipSz == null)
            {
                return;
            }

            if (!PrintUtils.CanPrint(_ownerWindow))
            {
                return;
            }

            // Printing needs at least one item, because the order's type name is copied from the
            // first item.
            if (_observedVipSz.VipSzItemList == null || _observedVipSz.VipSzItemList.Count <= 0)
            {
                return;
            }
            _observedVipSz.SzTypeName = _observedVipSz.VipSzItemList[0].SzTypeName;

            // The balance is read fresh on every print; false here marks a normal print, while the
            // void path passes true.
            decimal accountBalance = VipService.SelectAccountBalance(_observedVipSz.VipId);
            PrintUtils.PrintVipSz(_observedVipSz, accountBalance, false);
        }

        private void VipSzSummaryControl_OnZFClick(object sender, RoutedEventArgs e)
        {
            if (_observedVipSz == null)
            {
                return;
            }

            // Both the Sale and the Zf permission must pass before the confirmation dialog
            // appears.
            if (!PermissionEnum.Check(PermissionEnum.Sale, this._ownerWindow, true))
            {
                return;
            }

            if (!PermissionEnum.Check(PermissionEnum.Zf, this._ownerWindow, true))
            {
                return;
            }

            ConfirmWithDescriptionWindow confirmWithDescriptionWindow = new ConfirmWithDescriptionWindow("确认作废该单据吗？",
                _ownerWindow);
            // DoZf runs only when the dialog is submitted, and it receives the text the user
            // entered.
            confirmWithDescriptionWindow.SubmitButtonClick += (desc) => { DoZf(desc); };
            confirmWithDescriptionWindow.ShowDialog();
        }

        private async void DoZf(string desc)
        {
            if (_onZf)
            {
                return;
            }

            _onZf = true;

            bool zfSuccess = false;
            bool reload = false;
            try
            {
                PostVipSz postVipSz = new PostVipSz();
                postVipSz.Id = _observedVipSz.Id;
                // A blank description is sent as null; any other description is trimmed.
                postVipSz.Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(desc);

                LoadingWindow.Current.Show(_ownerWindow);
                // The delete runs on the thread pool so the UI stays responsive, and execution
                // resumes on the UI thread after the await.
                Result<VipSz> result = await Task.Run(() =>
                {
                    return ByHttpClient.Delete<VipSz>("/tenant/vip/szs",
                        postVipSz);
                });
                LoadingWindow.Current.Hide();

                if (result.Code == "1")
                {
                    try
                    {
                        // The voided slip prints only when printing is enabled, both config items
                        // are on and the response carries data. A print failure is only logged, so
                        // the success message still appears.
                        if (PrintUtils.HasEnablePrint())
                        {
                            if (PrintConfig.IsPrintItem("print_kz")
                                && PrintConfig.IsPrintItem("print_zf"))
                            {
                                if (result.Data != null)
                                {
                                    VipSz responseData = result.Data;
                                    // The void time comes from the response's RejectedTime, or
                                    // from the parsed server SysTime when that is null.
                                    DateTime responseDataTime =
                                        responseData.RejectedTime == null
                                            ? DateTime.Parse(result.SysTime)
                                            : responseData.RejectedTime ?? default(DateTime);
                                    decimal accountBalance = 0m;
                                    // A balance returned in Others is used first; otherwise it is
                                    // queried from VipService.
                                    if (result.Others != null && result.Others.ContainsKey("accountBalance"))
                                    {
                                        accountBalance = Convert.ToDecimal(result.Others["accountBalance"]);
                                    }
                                    else
                                    {
                                        accountBalance = VipService.SelectAccountBalance(_observedVipSz.VipId);
                                    }

                                    // The local order is stamped with the current employee, the
                                    // description, the time and the document type before it is
                                    // printed.
                                    _observedVipSz.RejectedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                                    _observedVipSz.RejectedDescription = postVipSz.Description;
                                    _observedVipSz.RejectedTime = responseDataTime;
                                    _observedVipSz.DocumentType = "HYZCFJ";
                                    PrintUtils.PrintVipSz(_observedVipSz, accountBalance, true);
                                }
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.Message);
                        App.log.Error(exception.StackTrace);
                    }

                    MessageWindow window = new MessageWindow("作废成功！", false, false, _ownerWindow,
                        MessageType.Success);
                    window.ShowDialog(false, true, 0);
                    zfSuccess = true;
                }
                else
                {
                    // For this code the Others "state" value decides the follow-up: 0 counts as
                    // success and 9 requests a reload. Any other or unparsable value sets neither
                    // flag, and a failed conversion is logged.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state"))
                        {
                            object state = result.Others["state"];
                            try
                            {
                                int stateInt = Convert.ToInt32(Convert.ToString(state));
                                if (stateInt == 0)
                                {
                                    zfSuccess = true;
                                }
                                else if (stateInt == 9)
                                {
                                    reload = true;
                                }
                            }
                            catch (Exception exception)
                            {
                                App.log.Error(exception.Message);
                                App.log.Error(exception.StackTrace);
                            }
                        }
                    }

                    // The error message is shown for every result whose code is not "1", including
                    // the state-0 case.
                    ByHttpClient.HandleErrorMessage(result, _ownerWindow);
                }
            }
            finally
            {
                // Hiding the loading window again here covers exceptions thrown before the earlier
                // Hide.
                LoadingWindow.Current.Hide();
                // Success takes precedence over reload, and the two flags are never both set.
                if (zfSuccess)
                {
                    _outInterface.ZfSuccess(false);
                }
                else if (reload)
                {
                    _outInterface.ReloadEntity();
                }

                // Cleared last, so a new void cannot start while the callbacks are still running.
                _onZf = false;
            }
        }

        private void CommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
        }

        private void CommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // Marks the query handled so it does not route further, leaving CanExecute unset.
            e.Handled = true;
        }
    }
}
