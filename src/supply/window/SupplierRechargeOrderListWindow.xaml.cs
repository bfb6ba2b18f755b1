/*
 * Pages through one supplier's payments, newest first and twenty at a time, the same way
 * SupplierOrderWindow pages supplies. Open_Click hands the selected payment to
 * SupplierOrderWindow.OpenPay with this window as owner. RemoveCurrentAndReload is the way back:
 * it drops the payment, refetches the page and reloads the owning SupplierOrderWindow.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using ValriRa.common;
using ValriRa.confirm.window;
using ValriRa.supplier.model;
using ValriRa.supply.model;

namespace ValriRa.supply.window
{
    /// <summary>
    /// A supplier's payments (settlements GSJS/GSXDJS and refunds GSTK), a page at a time; each
    /// opens in its own window, which voids it and calls back RemoveCurrentAndReload.
    /// </summary>
    public partial class SupplierRechargeOrderListWindow : Window
    {
        private const int PageSize = 20;

        /// <summary>
        /// Used only to pass on to OpenPay, which gives it to the payment window.
        /// </summary>
        private readonly SupplierRoleEnum _supplierRoleEnum;
        private readonly Supplier _supplier;
        private readonly ObservableCollection<SupplierPay> _observedPays = new ObservableCollection<SupplierPay>();
        private int _pageIndex = 1;
        private long _total;
        /// <summary>
        /// Makes a fetch requested while one is running return at once.
        /// </summary>
        private volatile bool _loading;

        public SupplierRechargeOrderListWindow(Window owner, SupplierRoleEnum supplierRoleEnum, Supplier supplier)
        {
            InitializeComponent();
            Owner = owner;
            _supplierRoleEnum = supplierRoleEnum;
            _supplier = supplier;
            Title = "结算单列表 - " + supplier.SupplierName;
            PayListView.ItemsSource = _observedPays;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The first fetch runs once the window is shown, starting at page 1.
            RetrievePays();
        }

        private async void RetrievePays()
        {
            if (_loading)
                return;
            _loading = true;
            try
            {
                // Same query shape as the supply list, sent to /tenant/supplier/pays.
                var url = "/tenant/supplier/pays?supplierId=" + _supplier.Id + "&sortType=desc&pageIndex=" + _pageIndex + "&pageSize=" + PageSize;
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Get<List<SupplierPay>>(url, new Dictionary<string, string> { { Constants.QueryCount, "1" } }));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                // Total drives NextPage_Click; for example, 21 payments give two pages, the second
                // holding one row.
                _total = result.Total;
                _observedPays.Clear();
                if (result.Data != null)
                    foreach (var pay in result.Data)
                        _observedPays.Add(pay);
                PageTextBlock.Text = "第" + _pageIndex + "页 共" + _total + "单";
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
            }
        }

        /// <summary>
        /// Removing the payment first takes its row off at once, even if RetrievePays returns early
        /// because a fetch is still running. The owner is then reloaded only when it is a
        /// SupplierOrderWindow, GsOrderWindow included.
        /// </summary>
        public void RemoveCurrentAndReload(SupplierPay supplierPay)
        {
            _observedPays.Remove(supplierPay);
            RetrievePays();
            (Owner as SupplierOrderWindow)?.Reload();
        }

        private void PrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (_pageIndex <= 1) return;
            _pageIndex--;
            RetrievePays();
        }

        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            // Same last-page rule as the supply list: with 20 payments, page 1 is the last.
            if (_pageIndex * PageSize >= _total) return;
            _pageIndex++;
            RetrievePays();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            var supplierPay = PayListView.SelectedItem as SupplierPay;
            if (supplierPay == null) return;
            // This window is passed as the payment window's owner, and the payment window is the
            // one that calls RemoveCurrentAndReload.
            SupplierOrderWindow.OpenPay(this, _supplierRoleEnum, supplierPay);
        }
    }
}
