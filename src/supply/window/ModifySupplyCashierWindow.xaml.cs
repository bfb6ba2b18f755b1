/*
 * Runs the payment step of changing a purchase. It shows the supply money, takes a discount and a
 * pay mode, and updates the paid amount (supply money less discount) on each edit. Submit checks
 * the discount, builds the request with SupplyCashier, sends the PUT off the UI thread, then on
 * success fills the returned supply from the old one and the request, saves batch and product
 * through the page, may print it and reports to the page. UpdateSupply is called once per window,
 * guarded by _finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.cache;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.pay.model;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.product.model;
using ValriRa.supply.model;
using ValriRa.supply.page;

namespace ValriRa.supply.window
{
    /// <summary>
    /// Payment step of editing a supplier purchase (JH): the discount and the way of paying, then
    /// PUT /tenant/supplies. The page leaves modify mode through UpdateSupply whichever way this
    /// window ends.
    /// </summary>
    public partial class ModifySupplyCashierWindow : Window
    {
        private readonly SupplyOrderPage _page;
        private readonly Supply _supply;
        /// <summary>
        /// Blocks a second submit while the request is running, for example Return pressed again
        /// during the await.
        /// </summary>
        private volatile bool _isOnSubmit;
        /// <summary>
        /// Marks that UpdateSupply was already called, so OnClosing does not call it again.
        /// </summary>
        private bool _finished;

        public ModifySupplyCashierWindow(Window owner, SupplyOrderPage page, Supply supply)
        {
            InitializeComponent();
            Owner = owner;
            _page = page;
            _supply = supply;
            SupplierTextBlock.Text = "供商:" + supply.SupplierName + "  单号:" + supply.SupplyCode;
            SupplyMoneyRun.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(supply.SupplyMoney.GetValueOrDefault(), 2);
            // A null or zero discount leaves the box empty; otherwise it is shown in format 0.##.
            MlTextBox.Text = supply.MlMoney.HasValue && supply.MlMoney != 0 ? MathCalculateUtil.ToString(supply.MlMoney, "0.##") : "";
            ResetRealMoney();
        }

        private decimal MlMoney
        {
            get
            {
                // A blank result after InputCheck.MakeDecimalValue counts as 0, so the paid amount
                // equals the supply money.
                var text = InputCheck.MakeDecimalValue(MlTextBox.Text ?? "");
                return string.IsNullOrWhiteSpace(text) ? 0 : Convert.ToDecimal(text);
            }
        }

        private string PayMode
        {
            // At least one radio button must be checked, or First throws
            // InvalidOperationException; inside Submit this is logged and the window stays open.
            get { return PayModePanel.Children.OfType<RadioButton>().First(r => r.IsChecked == true).Uid; }
        }

        private void ResetRealMoney()
        {
            // Example: supply money 100 with discount 3.5 shows 96.5, rounded to two places.
            RealMoneyRun.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(_supply.SupplyMoney.GetValueOrDefault() - MlMoney, 2);
        }

        private void MlTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // The check skips change events raised before RealMoneyRun exists, such as during
            // InitializeComponent.
            if (RealMoneyRun != null) ResetRealMoney();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Return submits through the same handler with null arguments, which it never reads.
            if (e.Key == Key.Escape) Close();
            else if (e.Key == Key.Return) Submit_Click(null, null);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Runs on every close, including the one after a successful submit, where _finished is
            // already true and nothing more happens.
            base.OnClosing(e);
            // Closed without a result: the page only leaves modify mode.
            if (!_finished)
            {
                _finished = true;
                // Only this path passes true as the last argument; the submit path passes false.
                _page.UpdateSupply(null, false, false, true);
            }
        }

        private async void Submit_Click(object sender, RoutedEventArgs e)
        {
            // The discount is checked before the busy flag, so an invalid discount shows its
            // message even while a submit is running.
            var check = SupplyCashier.CheckMlMoney(_supply.SupplyMoney.GetValueOrDefault(), MlMoney);
            if (check != null)
            {
                new MessageWindow(check, false, false, this, MessageType.Info).ShowDialog();
                MlTextBox.Focus();
                return;
            }
            if (_isOnSubmit)
                return;
            _isOnSubmit = true;
            var isZf = false;
            var isFresh = false;
            Supply modified = null;
            try
            {
                // Built inside try, so a missing pay mode or a null ItemList is logged and the
                // window stays open.
                var postSupply = SupplyCashier.MakePostSupply(_supply, MlMoney, PayMode);
                LoadingWindow.Current.Show(this);
                // Task.Run keeps the blocking Put off the UI thread; finally hides the loading
                // window again if the call throws.
                var result = await Task.Run(() => ByHttpClient.Put<Supply>("/tenant/supplies", postSupply));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    // A success with no data still builds a supply from the old one and the
                    // request.
                    modified = result.Data ?? new Supply();
                    modified.Id = _supply.Id;
                    modified.CarNo = _supply.CarNo;
                    modified.CarMode = _supply.CarMode;
                    modified.EmployeeCode = _supply.EmployeeCode;
                    modified.EmployeeName = _supply.EmployeeName;
                    modified.ModifiedEmployeeName = TenantInfoCache.Employee.EmployeeName;
                    // The page gets the supply after Id, car and employee fields are set and
                    // before the fields below are copied.
                    _page.SaveBatchAndProduct(modified);
                    modified.DocumentType = _supply.DocumentType;
                    modified.SupplyCode = _supply.SupplyCode;
                    modified.SupplyBatchCode = _supply.SupplyBatchCode;
                    modified.SupplierId = _supply.SupplierId;
                    modified.SupplierCode = _supply.SupplierCode;
                    modified.SupplierName = _supply.SupplierName;
                    modified.SupplierMobilePhone = _supply.SupplierMobilePhone;
                    modified.RecordedTime = _supply.RecordedTime;
                    modified.Description = postSupply.Description;
                    modified.ItemList = _supply.ItemList;
                    // Each request line holds only its own mode's quantity. Example: a package
                    // line of 5 and a weight line of 20 give count 5 and weight 20.
                    modified.SupplyCount = postSupply.ProductList.Sum(p => p.SupplyCount.GetValueOrDefault());
                    modified.SupplyWeight = postSupply.ProductList.Sum(p => p.SupplyWeight.GetValueOrDefault());
                    modified.SupplyMoney = postSupply.SupplyMoney;
                    modified.RealMoney = postSupply.RealMoney;
                    modified.MlMoney = postSupply.MlMoney;
                    // The pay lines are copied as new Pay objects with mode and money only; the
                    // list is empty when nothing was paid.
                    modified.PayList = postSupply.PayList.Select(p => new Pay { PayMode = p.PayMode, Money = p.Money }).ToList();
                    try
                    {
                        // Printing needs an enabled printer and both the print_sj and print_modify
                        // items; a print failure is only logged, and the success message still
                        // shows.
                        if (PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_sj") && PrintConfig.IsPrintItem("print_modify"))
                        {
                            // The balance comes from the response's Others, or 0 when it is
                            // absent.
                            var accountBalance = result.Others != null && result.Others.ContainsKey("accountBalance")
                                ? Convert.ToDecimal(result.Others["accountBalance"]) : 0;
                            PrintUtils.PrintSupply(modified, accountBalance, false);
                        }
                    }
                    catch (Exception exception)
                    {
                        App.log.Error(exception.Message);
                        App.log.Error(exception.StackTrace);
                    }
                    new MessageWindow("单据修改成功！", false, false, this, MessageType.Success).ShowDialog();
                }
                else
                {
                    // State 0: the document is gone (voided); any other state: reload it.
                    if ((result.Code == "sync.000001" || result.Code == "sync_batch.000001")
                        && result.Others != null && result.Others.ContainsKey("state"))
                    {
                        // Going through a string accepts a number or numeric text; a missing or
                        // non-numeric state throws, and the outer catch logs it.
                        var state = Convert.ToInt32(Convert.ToString(result.Others["state"]));
                        isZf = state == 0;
                        isFresh = state != 0;
                    }
                    ByHttpClient.HandleErrorMessage(result, this);
                    // Other errors stop here with the window open; the voided and reload cases go
                    // on to report to the page and close.
                    if (!isZf && !isFresh) return;
                }
            }
            catch (Exception exception)
            {
                App.log.Error(exception.Message);
                App.log.Error(exception.StackTrace);
                // After an exception the window stays open, and the page is told only when the
                // user closes it, through OnClosing.
                return;
            }
            finally
            {
                LoadingWindow.Current.Hide();
                // Also runs on the returns above, so the flag is always cleared.
                _isOnSubmit = false;
            }
            // Set before Close so that OnClosing does not report to the page a second time.
            _finished = true;
            // Example: success passes the modified supply with both flags false; state 0 passes
            // null with isZf true; any other state passes null with isFresh true.
            _page.UpdateSupply(modified, isZf, isFresh, false);
            Close();
        }
    }

    /// <summary>
    /// Money rules of paying a supply: the discount may not be above the supply money, what is
    /// paid is the supply money less the discount, in one way of paying.
    /// </summary>
    public static class SupplyCashier
    {
        /// <summary>
        /// The message to show for a discount that can't be taken, else null.
        /// </summary>
        public static string CheckMlMoney(decimal supplyMoney, decimal mlMoney)
        {
            // An equal discount is allowed: 100 off 100 passes and leaves 0 to pay.
            if (mlMoney > supplyMoney)
                return "优惠金额不能大于进货金额！";
            return null;
        }

        /// <summary>
        /// The request of a supply with its lines (only the quantity of the line's mode), its
        /// money and one pay line for what is paid (none when nothing is paid or no way of paying
        /// is given, as for a consignor's goods).
        /// </summary>
        public static PostSupply MakePostSupply(Supply supply, decimal mlMoney, string payMode)
        {
            // Both amounts are rounded to two places before subtracting, so RealMoney is their
            // exact difference.
            var supplyMoney = MathCalculateUtil.Round(supply.SupplyMoney.GetValueOrDefault(), 2);
            var ml = MathCalculateUtil.Round(mlMoney, 2);
            var postSupply = new PostSupply
            {
                Id = supply.Id,
                SupplierId = supply.SupplierId,
                DocumentType = supply.DocumentType,
                CarNo = supply.CarNo,
                CarMode = supply.CarMode.GetValueOrDefault(),
                Description = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(supply.Description),
                SupplyMoney = supplyMoney,
                MlMoney = ml,
                RealMoney = supplyMoney - ml,
                PayList = new List<PostPay>(),
                ProductList = new List<PostSupplyProduct>()
            };
            // Example: 100 less a 100 discount is 0, so no pay line is added; a null payMode also
            // leaves PayList empty.
            if (payMode != null && postSupply.RealMoney != 0)
                postSupply.PayList.Add(new PostPay { PayMode = payMode, Money = postSupply.RealMoney });
            foreach (var item in supply.ItemList)
            {
                // Mode and price go with every line.
                var line = new PostSupplyProduct { ProductTemplateId = item.ProductTemplateId, SupplyMode = item.SupplyMode, SupplyPrice = item.SupplyPrice };
                // A line whose mode is neither package nor weight is sent with neither count nor
                // weight.
                if (item.SupplyMode == (int)ProductSupplyMode.PACKAGE)
                    line.SupplyCount = item.SupplyCount;
                else if (item.SupplyMode == (int)ProductSupplyMode.WEIGHT)
                    line.SupplyWeight = item.SupplyWeight;
                postSupply.ProductList.Add(line);
            }
            return postSupply;
        }
    }
}
