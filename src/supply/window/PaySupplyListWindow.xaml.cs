/*
 * Lists the 进货单s one supplier payment settled, and holds the two helpers it shares with
 * PaySupplyBalanceListWindow. Header builds the line shown above the list. Load<T> fetches the
 * settled documents for a given path segment and fills a ListView. Each window calls Header in its
 * constructor and Load from its Loaded handler.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.supplier.model;
using ValriRa.supply.model;

namespace ValriRa.supply.window
{
    /// <summary>
    /// The 进货单s a payment settled (GET /tenant/supplier/pays/{id}/supplies).
    /// </summary>
    public partial class PaySupplyListWindow : Window
    {
        private readonly SupplierPay _supplierPay;

        public PaySupplyListWindow(Window owner, SupplierPay supplierPay)
        {
            InitializeComponent();
            Owner = owner;
            _supplierPay = supplierPay;
            Title = "进货单明细";
            HeaderTextBlock.Text = Header(supplierPay);
        }

        /// <summary>The payment's code and money, over the list of what it settled.</summary>
        internal static string Header(SupplierPay supplierPay)
        {
            // A payment with no PayMoney shows as 0; the amount is rounded to two decimal places.
            return "单号:" + supplierPay.PayCode + "  金额:"
                   + MathCalculateUtil.RoundAsStringWithDecimalExactly(supplierPay.PayMoney.GetValueOrDefault(), 2);
        }

        private async void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            await Load<Supply>(this, _supplierPay, "supplies", OrderListView);
        }

        /// <summary>
        /// Fills the list with the documents the payment settled, GET /tenant/supplier/pays/{id}/{what}.
        /// </summary>
        internal static async Task Load<T>(Window window, SupplierPay supplierPay, string what, ListView listView)
        {
            // The blocking HTTP call runs on a pool thread, and awaiting it from the UI thread
            // brings the continuation back there, where setting ItemsSource is allowed. With what
            // = "supplies" and Id 7, the path is /tenant/supplier/pays/7/supplies.
            var result = await Task.Run(() => ByHttpClient.Get<List<T>>("/tenant/supplier/pays/" + supplierPay.Id + "/" + what));
            if (result.Code != "1")
            {
                // Any result code other than "1" is a failure: the message is reported against the
                // given window, and the list keeps whatever it showed before.
                ByHttpClient.HandleErrorMessage(result, window);
                return;
            }
            listView.ItemsSource = result.Data;
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }
    }
}
