/*
 * Shows one member's payment records a page at a time and opens a detail window for the row that
 * is clicked. Every load goes through RetrievePays, which fetches the current page of _byPage,
 * stores the total in _byPage and refills _observedPays, the collection bound to the list. The
 * page buttons move _byPage.PageIndex first and then reload. _loading keeps a second load from
 * starting while one is still in progress.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.confirm.window;
using ValriRa.vip.model;

namespace ValriRa.sale.window
{
    /// <summary>
    /// 客户收款记录: the customer's settlements (HYJS/HYXDJS), refunds (HYTK) and other payments,
    /// newest first, a page at a time. A row opens JsOrderWindow or TkOrderWindow, which call
    /// RemoveAndReload after a void.
    /// </summary>
    public partial class VipRechargeOrderListWindow : Window
    {
        private readonly Vip _vip;
        private readonly ByPage _byPage = new ByPage();
        private readonly ObservableCollection<VipPay> _observedPays = new ObservableCollection<VipPay>();
        /// <summary>
        /// Set while a request is running. A call to RetrievePays that arrives during that time is
        /// dropped instead of being queued.
        /// </summary>
        private volatile bool _loading;

        public VipRechargeOrderListWindow(Window owner, Vip vip)
        {
            InitializeComponent();
            Owner = owner;
            _vip = vip;
            TitleTextBlock.Text = "收款记录  " + vip.VipName;
            PageGrid.DataContext = _byPage;
            PayListView.ItemsSource = _observedPays;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            RetrievePays();
        }

        private async void RetrievePays()
        {
            if (_loading) return;
            // This runs on the UI thread before the first await, so a second click finds the flag
            // already set.
            _loading = true;
            try
            {
                if (_byPage.PageIndex < 0) _byPage.PageIndex = 0;
                // PageIndex counts from zero here but the query counts from one: PageIndex 2 sends
                // pageIndex=3.
                var url = $"/tenant/vip/pays?vipId={_vip.Id}&sortType=desc&pageIndex={_byPage.PageIndex + 1}&pageSize={_byPage.PageSize}";
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() => ByHttpClient.Get<List<VipPay>>(url,
                    new Dictionary<string, string> { { Constants.QueryCount, "1" } }));
                // Hidden before any error message is shown, so the message is not covered by the
                // loading window. The finally block hides it again on every other path.
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                // An empty page past the first steps back one page.
                if ((result.Data == null || result.Data.Count == 0) && _byPage.PageIndex > 0)
                {
                    _byPage.PageIndex -= 1;
                    // The flag must be cleared first, or the nested call would see it set and
                    // return at once.
                    _loading = false;
                    RetrievePays();
                    return;
                }
                _byPage.Count = result.Total;
                _observedPays.Clear();
                // Row numbers carry on across pages: with PageIndex 2 and PageSize 20, the first
                // row gets 41.
                var index = _byPage.PageIndex * _byPage.PageSize + 1;
                foreach (var vipPay in result.Data ?? new List<VipPay>())
                {
                    vipPay.Index = index++;
                    _observedPays.Add(vipPay);
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _loading = false;
            }
        }

        /// <summary>
        /// Called by JsOrderWindow/TkOrderWindow after the payment was voided.
        /// </summary>
        public void RemoveAndReload(VipPay vipPay)
        {
            // Removing the row right away makes it disappear before the reload finishes.
            _observedPays.Remove(vipPay);
            RetrievePays();
            (Owner as vip.window.VipOrderWindow)?.Reload();
        }

        private void PayListView_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            var vipPay = PayListView.SelectedItem as VipPay;
            if (vipPay == null) return;
            // Clearing the selection means a later click on empty space finds no selected item and
            // does nothing.
            PayListView.SelectedItem = null;
            // Refund documents open the refund window. Every other document type opens the
            // settlement window.
            if (vipPay.DocumentType == "HYTK")
                new TkOrderWindow(this, vipPay).ShowDialog();
            else
                new JsOrderWindow(this, vipPay).ShowDialog();
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_byPage.PageIndex <= 0) return;
            _byPage.PageIndex -= 1;
            RetrievePays();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Stops on the last page: with TotalPage 3, PageIndex 2 cannot move forward.
            if (_byPage.PageIndex + 1 >= _byPage.TotalPage) return;
            _byPage.PageIndex += 1;
            RetrievePays();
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
