/*
 * Lists, read-only, the sales settled by one customer payment. The constructor binds an empty
 * observable collection to the list view. Once the window has loaded, the sales are fetched by the
 * payment's Id on a worker thread and added to that collection one by one.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.confirm.window;
using ValriRa.sale.model;
using ValriRa.vip.model;

namespace ValriRa.sale.window
{
    /// <summary>
    /// 明细: the sales a customer payment (VipPay) settled.
    /// </summary>
    public partial class PaySaleListWindow : Window
    {
        private readonly VipPay _vipPay;
        /// <summary>
        /// Bound once in the constructor; loading adds to it instead of replacing the ItemsSource.
        /// </summary>
        private readonly ObservableCollection<Sale> _observedSales = new ObservableCollection<Sale>();

        public PaySaleListWindow(SalePayListPopupWindow owner, VipPay vipPay)
        {
            InitializeComponent();
            Owner = owner;
            _vipPay = vipPay;
            TitleTextBlock.Text = "结算明细  " + vipPay.PayCode;
            SaleListView.ItemsSource = _observedSales;
        }

        private async void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadingWindow.Current.Show(this);
                // The GET runs off the UI thread; a failed code shows the server's message and
                // leaves the list empty, as null data also does.
                var result = await Task.Run(() => ByHttpClient.Get<List<Sale>>("/tenant/vip/pays/" + _vipPay.Id + "/sales"));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                if (result.Data == null) return;
                foreach (var sale in result.Data)
                {
                    _observedSales.Add(sale);
                }
            }
            finally
            {
                // Hides the overlay also when the request throws.
                LoadingWindow.Current.Hide();
            }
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
        }
    }
}
