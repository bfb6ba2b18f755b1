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
            if (payMode == PayModeEnum.XJ && received < realMoney)
            {
                new MessageWindow("实收金额不足！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }
            if (payMode == PayModeEnum.YE && _cashierModel.VipYe < realMoney)
            {
                new MessageWindow("余额不足！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }
            _isSubmitting = true;
            _postSale.PayModes = payMode.Code;
            _postSale.RealMoney = realMoney;
            _postSale.ReceivedMoney = payMode == PayModeEnum.XJ ? received : realMoney;
            _postSale.PayList = new List<Pay> { new Pay { PayMode = payMode.Code, Money = realMoney } };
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
