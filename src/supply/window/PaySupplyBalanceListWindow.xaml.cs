/*
 * Lists the 核算单s one supplier payment settled, reusing PaySupplyListWindow's header text and
 * loader so both windows show a payment the same way; Escape closes it.
 */
using System.Windows;
using System.Windows.Input;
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
            HeaderTextBlock.Text = PaySupplyListWindow.Header(supplierPay);
        }

        private async void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loading waits for Loaded rather than the constructor, so the request and any error
            // message come after the window is on screen.
            await PaySupplyListWindow.Load<SupplyBalance>(this, _supplierPay, "supply-balances", OrderListView);
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }
    }
}
