/*
 * Gives the cashier windows for edited documents one shared payment flow over a
 * BasketCashierModel, which is their DataContext. A subclass sets the model's RealMoney and calls
 * ShowPayment to bind the customer, the ways of paying and the received box. On confirm it calls
 * MakePays, which validates the input and returns the pay lines, and then Submit, which PUTs the
 * document, prints the result and closes the window, handing the outcome to a callback. _vip, set
 * in ShowPayment, is what MakePays checks pays against; _isSubmitting, set by the subclass before
 * Submit and cleared in Submit's finally, makes a second confirm return at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.basket.model;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.vip.model;
using ValriRa.vip.service;

namespace ValriRa.sale.window
{
    /// <summary>
    /// What ModifySaleCashierWindow and BasketCashierWindow share: the header, close and key handlers,
    /// the payment of an edited document on a BasketCashierModel (one way or split over two), the pay
    /// checks, and sending it with PUT.
    /// </summary>
    public abstract class ModifyCashierWindow : Window
    {
        /// <summary>
        /// Bound as DataContext in ShowPayment; its RealMoney must be set before ShowPayment, which
        /// copies it into the received box.
        /// </summary>
        protected readonly BasketCashierModel _cashierModel = new BasketCashierModel();
        protected Vip _vip;
        /// <summary>
        /// Set by the subclass before Submit and cleared in Submit's finally, also after a failure,
        /// so the cashier can try again after an error.
        /// </summary>
        protected volatile bool _isSubmitting;

        /// <summary>The received-money box of the window's markup.</summary>
        protected abstract TextBox PayMoneyBox { get; }

        /// <summary>Takes the payment; Enter does the same.</summary>
        protected abstract void Confirm_OnClick(object sender, RoutedEventArgs e);

        protected void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        protected void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter confirms with a null sender and null args, so Confirm_OnClick must not rely on
            // either.
            if (e.Key == Key.Escape) Close();
            else if (e.Key == Key.Enter) Confirm_OnClick(null, null);
        }

        /// <summary>
        /// After the amount due is set: offers balance (YE) and credit (SZ) only for a customer and shows it.
        /// </summary>
        protected void ShowPayment(Vip vip, TextBlock vipTextBlock, ComboBox payMode1ComboBox, ComboBox payMode2ComboBox)
        {
            _vip = vip;
            // Balance and credit need a customer; for a walk-in customer the balance shown and
            // checked is 0.
            _cashierModel.AllowYe = _cashierModel.AllowSz = vip != null;
            _cashierModel.VipYe = vip == null ? 0 : vip.AccountBalance.GetValueOrDefault();
            vipTextBlock.Text = vip == null ? "临时客户" : vip.VipName + "  余额:" + _cashierModel.VipYe;
            // Both split-pay lists share the one list from SaleCashier.AllowedPayModes, which
            // leaves out YE and SZ when there is no customer.
            var payModes = SaleCashier.AllowedPayModes(vip);
            payMode1ComboBox.ItemsSource = payModes;
            payMode2ComboBox.ItemsSource = payModes;
            DataContext = _cashierModel;
            // Set last: writing the box can fire PayMoney_TextChanged, which needs RealMoney and
            // the model in place to work out the change.
            PayMoneyBox.Text = _cashierModel.RealMoneyAsString;
        }

        protected void Multi_Changed(object sender, RoutedEventArgs e)
        {
            var multi = _cashierModel.MultiChecked;
            _cashierModel.SinglePayModeVisibility = multi ? Visibility.Collapsed : Visibility.Visible;
            _cashierModel.MultiPayModeVisibility = multi ? Visibility.Visible : Visibility.Collapsed;
            // Turning the split off only swaps the panels; the split amounts already typed stay in
            // the model.
            if (!multi) return;
            // On turning the split on, the first way defaults to cash, the second amount is
            // cleared, and the first way takes the whole amount due, so the split starts out as
            // one full payment.
            _cashierModel.PayMode1 = _cashierModel.PayMode1 ?? PayModeEnum.XJ;
            _cashierModel.PayMoney2 = "";
            _cashierModel.PayMoney1 = _cashierModel.RealMoneyAsString;
        }

        protected static decimal Parse(string money)
        {
            // Blank text counts as 0, so an empty split amount is a way that pays nothing.
            return string.IsNullOrWhiteSpace(money) ? 0 : Convert.ToDecimal(money);
        }

        /// <summary>
        /// The ways of paying and their money, or null after telling what is wrong.
        /// </summary>
        protected List<KeyValuePair<PayModeEnum, decimal>> MakePays()
        {
            var realMoney = _cashierModel.RealMoney;
            var pays = new List<KeyValuePair<PayModeEnum, decimal>>();
            // Split: both ways must be chosen and must differ; their amounts are taken as typed
            // and any amount of 0 is dropped, e.g. 100 and a blank leave one line of 100.
            if (_cashierModel.MultiChecked)
            {
                if (_cashierModel.PayMode1 == null || _cashierModel.PayMode2 == null ||
                    _cashierModel.PayMode1 == _cashierModel.PayMode2)
                {
                    new MessageWindow("请选择两种不同的支付方式！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                    return null;
                }
                pays.Add(new KeyValuePair<PayModeEnum, decimal>(_cashierModel.PayMode1, Parse(_cashierModel.PayMoney1)));
                pays.Add(new KeyValuePair<PayModeEnum, decimal>(_cashierModel.PayMode2, Parse(_cashierModel.PayMoney2)));
                pays = pays.FindAll(p => p.Value != 0);
            }
            else
            {
                // Single way: cash with a positive amount due needs at least that much received;
                // the line records the amount due, not what was handed over.
                if (_cashierModel.PayMode == PayModeEnum.XJ && realMoney > 0 &&
                    SaleCashier.ChangeMoney(realMoney, _cashierModel.PayMoney) == null)
                {
                    new MessageWindow("实收金额不足！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                    return null;
                }
                pays.Add(new KeyValuePair<PayModeEnum, decimal>(_cashierModel.PayMode, realMoney));
            }
            // Each line then goes through SaleCashier.CheckPay, and the first message it returns
            // stops the payment.
            foreach (var pay in pays)
            {
                var message = SaleCashier.CheckPay(pay.Key, pay.Value, _vip);
                if (message == null) continue;
                new MessageWindow(message, false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return null;
            }
            return pays;
        }

        protected void PayMode_Checked(object sender, RoutedEventArgs e)
        {
            var code = (string)((RadioButton)sender).Tag;
            _cashierModel.PayMode = PayModeEnum.FromCode(code);
            // Only cash takes a received amount with change; the other modes pay the amount due.
            if (PayMoneyBox == null) return;
            PayMoneyBox.IsEnabled = code == PayModeEnum.XJ.Code;
            // Any way other than cash resets the box to the amount due, so a cash amount typed
            // earlier does not linger.
            if (!PayMoneyBox.IsEnabled) PayMoneyBox.Text = _cashierModel.RealMoneyAsString;
        }

        protected void PayMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = InputCheck.MakeDecimalValue(PayMoneyBox.Text);
            // MakeDecimalValue cleans the text; writing the cleaned text back fires this handler
            // again, so this pass stops and the next pass does the work.
            if (text != PayMoneyBox.Text)
            {
                PayMoneyBox.Text = text;
                PayMoneyBox.CaretIndex = text.Length;
                return;
            }
            _cashierModel.PayMoney = text;
            // A short or invalid amount shows 0 change; e.g. 100 against 85.5 due gives 14.5,
            // shown to two decimals.
            _cashierModel.ReturnedMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(
                SaleCashier.ChangeMoney(_cashierModel.RealMoney, text) ?? 0, 2);
        }

        /// <summary>
        /// Sends the edited document with PUT to url and prints the one returned when printItem is on.
        /// sync.000001: the document was voided (state 0, zf) or changed meanwhile (fresh); the page
        /// drops or reloads it. Other failures keep the window open; else it closes and hands
        /// done(the returned document or null, zf, fresh).
        /// </summary>
        protected async Task Submit<T>(string url, T post, string printItem, Func<T, string> vipIdOf,
            Action<T, decimal> print, Action<T, bool, bool> done) where T : class
        {
            var zf = false;
            var fresh = false;
            T resultDoc = null;
            try
            {
                // The loading overlay is hidden right after the call and again in finally, which
                // also covers a call that throws and a failed result that returns early.
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Put<T>(url, post));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    resultDoc = result.Data;
                    try
                    {
                        // Printing needs a returned document, printing switched on and the
                        // printItem option set; a failure here is only logged, so a stored
                        // document still closes the window.
                        if (resultDoc != null && PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem(printItem))
                        {
                            // The balance printed is the server's accountBalance when the server
                            // sends one, otherwise a fresh lookup for the document's customer.
                            var balance = result.Others != null && result.Others.ContainsKey("accountBalance")
                                ? Convert.ToDecimal(result.Others["accountBalance"])
                                : VipService.SelectAccountBalance(vipIdOf(resultDoc));
                            print(resultDoc, balance);
                        }
                    }
                    catch (Exception ex)
                    {
                        App.log.Error(ex.Message);
                        App.log.Error(ex.StackTrace);
                    }
                }
                else
                {
                    // For sync.000001 the error is still shown, but the window then closes so that
                    // the page can drop or reload the stale document.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state") &&
                            Convert.ToString(result.Others["state"]) == "0")
                            zf = true;
                        else
                            fresh = true;
                    }
                    ByHttpClient.HandleErrorMessage(result, this);
                    // Any other failure returns here; finally still clears _isSubmitting, and the
                    // window stays open with what was entered.
                    if (!zf && !fresh) return;
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isSubmitting = false;
            }
            // Close runs after finally, so the callback runs with the window already closed and
            // the loading overlay gone.
            Close();
            if (zf || fresh)
                done(null, zf, fresh);
            else
                done(resultDoc, false, false);
        }
    }
}
