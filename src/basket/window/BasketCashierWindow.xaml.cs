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
using ValriRa.pay.model;
using ValriRa.print.model;
using ValriRa.print.utils;
using ValriRa.basket.page;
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
            DataContext = _cashierModel;
            PayMoneyTextBox.Text = _cashierModel.RealMoneyAsString;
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
            var received = string.IsNullOrWhiteSpace(text) ? 0 : Convert.ToDecimal(text);
            _cashierModel.ReturnedMoney = MathCalculateUtil.RoundAsStringWithDecimalExactly(
                Math.Max(0, received - _cashierModel.RealMoney), 2);
        }

        private async void Confirm_OnClick(object sender, RoutedEventArgs e)
        {
            if (_isSubmitting) return;
            var payMode = _cashierModel.PayMode;
            var realMoney = _cashierModel.RealMoney;
            var received = string.IsNullOrWhiteSpace(_cashierModel.PayMoney) ? 0 : Convert.ToDecimal(_cashierModel.PayMoney);
            if (payMode == PayModeEnum.XJ && realMoney > 0 && received < realMoney)
            {
                new MessageWindow("实收金额不足！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }
            if (payMode == PayModeEnum.YE && realMoney > 0 && _cashierModel.VipYe < realMoney)
            {
                new MessageWindow("余额不足！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }
            _isSubmitting = true;
            _postBasket.PayModes = payMode.Code;
            _postBasket.ReceivedMoney = payMode == PayModeEnum.XJ && realMoney > 0 ? received : realMoney;
            _postBasket.PayList = new List<Pay> { new Pay { PayMode = payMode.Code, Money = realMoney } };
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
