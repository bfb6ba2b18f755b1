using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.supplier.model;
using ValriRa.supply.model;

namespace ValriRa.supply.window
{
    /// <summary>
    /// The 核算单s a payment settled (GET /tenant/supplier/pays/{id}/supply-balances).
    /// </summary>
    public partial class PaySupplyBalanceListWindow : Window
    {
        private readonly SupplierPay _supplierPay;

        public PaySupplyBalanceListWindow(Window owner, SupplierPay supplierPay)
        {
            InitializeComponent();
            Owner = owner;
            _supplierPay = supplierPay;
            Title = "核算单明细";
            HeaderTextBlock.Text = "单号:" + supplierPay.PayCode + "  金额:"
                                   + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierPay.PayMoney.GetValueOrDefault(), 2);
        }

        private async void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            var result = await Task.Run(() => ByHttpClient.Get<List<SupplyBalance>>("/tenant/supplier/pays/" + _supplierPay.Id + "/supply-balances"));
            if (result.Code != "1")
            {
                ByHttpClient.HandleErrorMessage(result, this);
                return;
            }
            OrderListView.ItemsSource = result.Data;
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }
    }
}
