using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.confirm.window;
using ValriRa.customize;
using ValriRa.hs.model;
using ValriRa.supply.model;
using ValriRa.supply.service;

namespace ValriRa.hs.window
{
    /// <summary>
    /// 代销核算：左边是在售的货主批次（可核算），右边是核算/下架单据（可查看、打印、作废）
    /// </summary>
    public partial class XjOrderListWindow : Window
    {
        private readonly ObservableCollection<SupplyBatch> _observedSupplyBatches = new ObservableCollection<SupplyBatch>();
        private readonly ObservableCollection<SupplyBalance> _observedSupplyBalances = new ObservableCollection<SupplyBalance>();
        private readonly Dictionary<string, Supplier> _suppliers = new Dictionary<string, Supplier>();
        private readonly HsPage _hsPage = new HsPage();
        /// <summary>
        /// A request made while another is running is dropped, not queued. PageIndex still moves,
        /// and the list shows the page the running request asked for.
        /// </summary>
        private volatile bool _loading = false;

        public XjOrderListWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            // The window takes 80% of the primary screen in each direction, whatever the owner's
            // size.
            Width = SystemParameters.PrimaryScreenWidth * 0.8;
            Height = SystemParameters.PrimaryScreenHeight * 0.8;
        }

        private void XjOrderListWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            SupplyBatchListView.ItemsSource = _observedSupplyBatches;
            SupplyBalanceListView.ItemsSource = _observedSupplyBalances;
            PagePanel.DataContext = _hsPage;
            Reload();
        }

        public void Reload()
        {
            // Batches load synchronously from the local database. Documents load from the server
            // without blocking the UI.
            RetrieveSupplyBatches();
            RetrieveSupplyBalances();
        }

        /// <summary>
        /// After a void: the reload drops the document (the one passed is a fetched copy, not a row of the list).
        /// </summary>
        public void RemoveAndReload(SupplyBalance supplyBalance)
        {
            Reload();
        }

        /// <summary>
        /// 在售（state 1）的货主批次，来自本地库
        /// </summary>
        private void RetrieveSupplyBatches()
        {
            _observedSupplyBatches.Clear();
            // _suppliers is rebuilt with the batches because Hs_Click looks up a batch's supplier
            // here.
            _suppliers.Clear();
            foreach (Supplier supplier in SupplierService.SelectHz())
            {
                // The indexer is used, so a repeated Id overwrites the earlier entry instead of
                // throwing.
                _suppliers[supplier.Id] = supplier;
                List<SupplyBatch> batches = SupplyBatchService.GetCurrentSaleSupplyBySupplierId(supplier.Id);
                if (batches == null) continue;
                foreach (SupplyBatch batch in batches)
                {
                    // Batches of any other role are skipped, even under a supplier returned by
                    // SelectHz.
                    if (batch.SupplierRole != SupplierRoleEnum.Hz.Code) continue;
                    batch.SupplierName = supplier.SupplierName;
                    _observedSupplyBatches.Add(batch);
                }
            }
        }

        private async void RetrieveSupplyBalances()
        {
            if (_loading) return;
            _loading = true;
            try
            {
                await RetrievePage("/tenant/supply-balances?state=1&sortType=desc", _hsPage, _observedSupplyBalances, this);
            }
            finally
            {
                _loading = false;
            }
        }

        /// <summary>
        /// 取回一页单据（带总数）放进列表，SzWindow 也用
        /// </summary>
        internal static async Task RetrievePage<T>(string path, ByPage page, ObservableCollection<T> observed, Window owner)
        {
            // The local index is 0-based and the server's is 1-based. PageIndex 2 with PageSize 20
            // sends "&pageIndex=3&pageSize=20".
            if (page.PageIndex < 0) page.PageIndex = 0;
            // path must already contain a query string, because the parameters are appended with
            // '&'.
            string url = $"{path}&pageIndex={page.PageIndex + 1}&pageSize={page.PageSize}";
            // The request runs off the UI thread, and the continuation returns to it before the
            // collection is touched.
            var result = await Task.Run(() => ByHttpClient.Get<List<T>>(url,
                new Dictionary<string, string>(1) { { Constants.QueryCount, "1" } }, true));
            // On failure the previous rows and page.Count stay as they were.
            if (result.Code == "1")
            {
                page.Count = result.Total;
                // The list is cleared only after a successful answer, so a failed request never
                // empties it.
                observed.Clear();
                if (result.Data != null)
                    foreach (T item in result.Data)
                        observed.Add(item);
            }
            else
            {
                ByHttpClient.HandleErrorMessage(result, owner);
            }
        }

        /// <summary>
        /// 核算：批次的销售与费用在服务器，取回后打开核算窗口
        /// </summary>
        private async void Hs_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the batch of its row.
            var supplyBatch = (SupplyBatch)((ByButton)sender).Tag;
            if (supplyBatch == null) return;
            // Permission is checked before any request is sent.
            if (!PermissionEnum.Check(PermissionEnum.DxXj, this, true)) return;

            LoadingWindow.Current.Show(this);
            var result = await Task.Run(() => ByHttpClient.Get<SupplyBatch>("/tenant/supply-batches/" + supplyBatch.Id));
            LoadingWindow.Current.Hide();
            if (result.Code != "1" || result.Data == null)
            {
                ByHttpClient.HandleErrorMessage(result, this);
                return;
            }

            SupplyBatch batch = result.Data;
            // A null product list becomes an empty one, so the window can always enumerate it.
            if (batch.ProductList == null) batch.ProductList = new List<product.model.Product>(0);
            Supplier supplier;
            // A null SupplierId is looked up as "" because a Dictionary throws on a null key.
            _suppliers.TryGetValue(supplyBatch.SupplierId ?? "", out supplier);
            // A supplier not in the dictionary is replaced by one built from the batch's own
            // fields.
            new DoHsXjOrderWindow(this, batch, supplier ?? new Supplier { Id = supplyBatch.SupplierId, SupplierName = supplyBatch.SupplierName }).ShowDialog();
        }

        private async void SupplyBalanceListView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var supplyBalance = SupplyBalanceListView.SelectedItem as SupplyBalance;
            if (supplyBalance == null) return;

            LoadingWindow.Current.Show(this);
            // The window gets a fresh copy from the server, not the list row. Closing it therefore
            // cannot change the row.
            var result = await Task.Run(() => ByHttpClient.Get<SupplyBalance>("/tenant/supply-balances/" + supplyBalance.Id));
            LoadingWindow.Current.Hide();
            if (result.Code != "1" || result.Data == null)
            {
                ByHttpClient.HandleErrorMessage(result, this);
                return;
            }
            new XjOrderWindow(this, result.Data).ShowDialog();
        }

        private void PrevPage_Click(object sender, RoutedEventArgs e)
        {
            // This stops at the first page; the index never goes below 0.
            if (_hsPage.PageIndex <= 0) return;
            _hsPage.PageIndex--;
            RetrieveSupplyBalances();
        }

        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            // This stops at the last page that TotalPage reports.
            if (_hsPage.PageIndex + 1 >= _hsPage.TotalPage) return;
            _hsPage.PageIndex++;
            RetrieveSupplyBalances();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new HsHelpWindow(this).ShowDialog();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
