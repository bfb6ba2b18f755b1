using System;
using System.Collections.Generic;
using System.Linq;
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
using ValriRa.sale.model;
using ValriRa.sale.page;
using ValriRa.vip.model;
using ValriRa.vip.service;

namespace ValriRa.sale.window
{
    /// <summary>
    /// 修改销售单的收银: takes payment for a sale edited in SaleOrderPage, sends it with PUT
    /// /tenant/sales, prints it and hands the result back through page.UpdateSale. Balance (YE) and
    /// credit (SZ) are offered only for a customer; the balance passed in already adds back the
    /// sale's old YE/SZ payments.
    /// </summary>
    public partial class ModifySaleCashierWindow : Window
    {
        private readonly SaleOrderPage _page;
        private readonly Sale _postSale;
        private readonly Vip _vip;
        private readonly BasketCashierModel _cashierModel = new BasketCashierModel();
        private volatile bool _isSubmitting;

        public ModifySaleCashierWindow(Window owner, SaleOrderPage page, Sale postSale, Vip vip, decimal totalAmount,
            decimal totalAmountXt)
        {
            InitializeComponent();
            Owner = owner;
            _page = page;
            _postSale = postSale;
            _vip = vip;
            // The amount due is the edited sale's grand total, as SaleOrderPage sums it.
            _cashierModel.RealMoney = MathCalculateUtil.Round(postSale.SaleMoney.GetValueOrDefault()
                                                              + postSale.BasketMoney.GetValueOrDefault()
                                                              + postSale.BasketInMoney.GetValueOrDefault()
                                                              + postSale.VipSzMoney.GetValueOrDefault()
                                                              + postSale.ExtraMoney.GetValueOrDefault(), 2);
            _cashierModel.AllowYe = _cashierModel.AllowSz = vip != null;
            _cashierModel.VipYe = vip == null ? 0 : vip.AccountBalance.GetValueOrDefault();
            VipTextBlock.Text = vip == null ? "临时客户" : vip.VipName + "  余额:" + _cashierModel.VipYe;
            var payModes = SaleCashier.AllowedPayModes(vip);
            PayMode1ComboBox.ItemsSource = payModes;
            PayMode2ComboBox.ItemsSource = payModes;
            DataContext = _cashierModel;
            PayMoneyTextBox.Text = _cashierModel.RealMoneyAsString;
        }

        private void Multi_Changed(object sender, RoutedEventArgs e)
        {
            var multi = _cashierModel.MultiChecked;
            _cashierModel.SinglePayModeVisibility = multi ? Visibility.Collapsed : Visibility.Visible;
            _cashierModel.MultiPayModeVisibility = multi ? Visibility.Visible : Visibility.Collapsed;
            if (!multi) return;
            _cashierModel.PayMode1 = _cashierModel.PayMode1 ?? PayModeEnum.XJ;
            _cashierModel.PayMoney2 = "";
            _cashierModel.PayMoney1 = _cashierModel.RealMoneyAsString;
        }

        private static decimal Parse(string money)
        {
            return string.IsNullOrWhiteSpace(money) ? 0 : Convert.ToDecimal(money);
        }

        /// <summary>
        /// The ways of paying and their money, or null after telling what is wrong.
        /// </summary>
        private List<KeyValuePair<PayModeEnum, decimal>> MakePays()
        {
            var realMoney = _cashierModel.RealMoney;
            var pays = new List<KeyValuePair<PayModeEnum, decimal>>();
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
                if (_cashierModel.PayMode == PayModeEnum.XJ && realMoney > 0 &&
                    SaleCashier.ChangeMoney(realMoney, _cashierModel.PayMoney) == null)
                {
                    new MessageWindow("实收金额不足！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                    return null;
                }
                pays.Add(new KeyValuePair<PayModeEnum, decimal>(_cashierModel.PayMode, realMoney));
            }
            foreach (var pay in pays)
            {
                var message = SaleCashier.CheckPay(pay.Key, pay.Value, _vip);
                if (message == null) continue;
                new MessageWindow(message, false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return null;
            }
            return pays;
        }

        private void PayMode_Checked(object sender, RoutedEventArgs e)
        {
            var code = (string)((RadioButton)sender).Tag;
            _cashierModel.PayMode = PayModeEnum.FromCode(code);
            // Only cash takes a received amount with change; the other modes pay the amount due.
            if (PayMoneyTextBox == null) return;
            PayMoneyTextBox.IsEnabled = code == PayModeEnum.XJ.Code;
            if (!PayMoneyTextBox.IsEnabled) PayMoneyTextBox.Text = _cashierModel.RealMoneyAsString;
        }

        private void PayMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            var text = InputCheck.MakeDecimalValue(PayMoneyTextBox.Text);
            if (text != PayMoneyTextBox.Text)
            {
                PayMoneyTextBox.Text = text;
                PayMoneyTextBox.CaretIndex = text.Length;
                return;
            }
            _cashierModel.PayMoney = text;
            _cashierModel.ReturnedMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(
                SaleCashier.ChangeMoney(_cashierModel.RealMoney, text) ?? 0, 2);
        }

        private async void Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            if (_isSubmitting) return;
            var pays = MakePays();
            if (pays == null) return;
            var realMoney = _cashierModel.RealMoney;
            _isSubmitting = true;
            _postSale.PayModes = string.Join(",", pays.Select(p => p.Key.Code));
            _postSale.RealMoney = realMoney;
            _postSale.ReceivedMoney = !_cashierModel.MultiChecked && _cashierModel.PayMode == PayModeEnum.XJ
                ? Parse(_cashierModel.PayMoney) : realMoney;
            _postSale.PayList = SaleCashier.MakePayList(pays, 0);
            var zf = false;
            var fresh = false;
            Sale resultSale = null;
            try
            {
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Put<Sale>("/tenant/sales", _postSale));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    resultSale = result.Data;
                    try
                    {
                        if (resultSale != null && PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_xs"))
                        {
                            var balance = result.Others != null && result.Others.ContainsKey("accountBalance")
                                ? Convert.ToDecimal(result.Others["accountBalance"])
                                : VipService.SelectAccountBalance(resultSale.VipId);
                            PrintUtils.PrintSale(resultSale, balance, false);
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
                    // sync.000001: the sale was voided (state 0) or changed meanwhile; the page
                    // drops or reloads it.
                    if (result.Code == "sync.000001")
                    {
                        if (result.Others != null && result.Others.ContainsKey("state") &&
                            Convert.ToString(result.Others["state"]) == "0")
                            zf = true;
                        else
                            fresh = true;
                    }
                    ByHttpClient.HandleErrorMessage(result, this);
                    if (!zf && !fresh) return;
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _isSubmitting = false;
            }
            Close();
            if (zf || fresh)
                _page.UpdateSale(null, zf, fresh, false);
            else
                _page.UpdateSale(resultSale, false, false, false);
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
            else if (e.Key == Key.Enter) Confirm_OnClick(null, null);
        }
    }
}
