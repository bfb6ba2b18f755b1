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
using ValriRa.basket.page;
using ValriRa.sale.window;
using ValriRa.vip.model;
using ValriRa.vip.service;

namespace ValriRa.basket.window
{
    /// <summary>
    /// 押筐单修改后的收银: takes payment for a deposit (SY) or refund (TY, negative money) document
    /// edited in BasketOrderPage, sends it with PUT /tenant/baskets, prints it and hands the result
    /// back through page.ResetAfterModify. Balance (YE) and credit (SZ) are offered only for a
    /// customer; the balance passed in already adds back the document's old YE/SZ payments.
    /// </summary>
    public partial class BasketCashierWindow : Window
    {
        private readonly BasketOrderPage _page;
        private readonly Basket _postBasket;
        private readonly Vip _vip;
        private readonly BasketCashierModel _cashierModel = new BasketCashierModel();
        private volatile bool _isSubmitting;

        /// <param name="isModify">BasketOrderPage passes true (an edited document); nothing else opens this window.</param>
        /// <param name="unused">always null at the one call</param>
        public BasketCashierWindow(Window owner, BasketOrderPage page, Basket postBasket, Vip vip, bool isModify, object unused)
        {
            InitializeComponent();
            Owner = owner;
            _page = page;
            _postBasket = postBasket;
            _vip = vip;
            // The amount due is the document's money: negative for a refund (TY), paid out.
            _cashierModel.RealMoney = postBasket.BasketMoney.GetValueOrDefault();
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
            _postBasket.PayModes = string.Join(",", pays.Select(p => p.Key.Code));
            _postBasket.ReceivedMoney = !_cashierModel.MultiChecked && _cashierModel.PayMode == PayModeEnum.XJ && realMoney > 0
                ? Parse(_cashierModel.PayMoney) : realMoney;
            _postBasket.PayList = SaleCashier.MakePayList(pays, 0);
            var zf = false;
            var fresh = false;
            Basket resultBasket = null;
            try
            {
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Put<Basket>("/tenant/baskets", _postBasket));
                LoadingWindow.Current.Hide();
                if (result.Code == "1")
                {
                    resultBasket = result.Data;
                    try
                    {
                        if (resultBasket != null && PrintUtils.HasEnablePrint() && PrintConfig.IsPrintItem("print_ytk"))
                        {
                            var balance = result.Others != null && result.Others.ContainsKey("accountBalance")
                                ? Convert.ToDecimal(result.Others["accountBalance"])
                                : VipService.SelectAccountBalance(resultBasket.VipId);
                            PrintUtils.PrintBasket(resultBasket, balance, false);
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
                    // sync.000001: the document was voided (state 0) or changed meanwhile; the
                    // page drops or reloads it.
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
                _page.ResetAfterModify(null, zf, fresh, false);
            else
                _page.ResetAfterModify(resultBasket, false, false, false);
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
