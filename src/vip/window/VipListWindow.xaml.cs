/*
 * Loads customers a page at a time from /tenant/vips into an observable collection shown by the
 * list view, numbering rows across pages. A VipDetailModel copy of the picked customer feeds the
 * detail panel. The handlers share three pieces of state: _byPage (page index and size),
 * _selectedVip (the customer the detail belongs to, null for a new one) and _detail (the bound
 * copy). Search, paging and saving all end in RetrieveVips, which _loading keeps to one request at
 * a time. Edits change only the copy until the server answers, and then the panel is rebuilt from
 * the customer it returns.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.vip.model;

namespace ValriRa.vip.window
{
    /// <summary>
    /// 客户: the customer list (search, pages) with the picked customer's details, which are edited
    /// in place (VipDetailModel.ReadOnly) and saved as PostVip: POST /tenant/vips for a new customer,
    /// PUT for a changed one. It opens the customer's documents and its help overlay.
    /// </summary>
    public partial class VipListWindow : Window
    {
        /// <summary>
        /// Set as ItemsSource once in the constructor; RetrieveVips clears and refills this same
        /// collection rather than replacing it, so the binding holds.
        /// </summary>
        private readonly ObservableCollection<Vip> _observedVips = new ObservableCollection<Vip>();
        /// <summary>
        /// PageIndex is zero-based here and sent one-based in the URL; Count comes from the last
        /// load.
        /// </summary>
        private readonly ByPage _byPage = new ByPage();
        private readonly VipListModel _vipListModel = new VipListModel();
        private Vip _selectedVip;
        private VipDetailModel _detail;
        /// <summary>
        /// While a load runs, another call returns at once, so a click during a load is dropped
        /// rather than queued.
        /// </summary>
        private volatile bool _loading;
        private volatile bool _saving;

        public VipListWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            _byPage.PageSize = 15;
            PageGrid.DataContext = _byPage;
            SearchTextBox.DataContext = _vipListModel;
            VipListView.ItemsSource = _observedVips;
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            RetrieveVips();
        }

        private async void RetrieveVips()
        {
            if (_loading) return;
            _loading = true;
            var needReload = false;
            try
            {
                if (_byPage.PageIndex < 0) _byPage.PageIndex = 0;
                // The server's page number is one-based, so PageIndex 0 requests page 1, with rows
                // sorted by px ascending.
                var url = "/tenant/vips?withDefault=0&pageIndex=" + (_byPage.PageIndex + 1) + "&pageSize=" + _byPage.PageSize
                          + "&sortField=px&sortType=asc";
                // The keyword is trimmed before it is sent; a blank keyword adds no kw filter.
                if (!string.IsNullOrWhiteSpace(_vipListModel.Keyword))
                    url += "&kw=" + _vipListModel.Keyword.Trim();
                LoadingWindow.Current.Show(this);
                // The HTTP call runs on a worker thread so the window stays responsive, and with
                // the QueryCount header set, result.Total is used as the row count.
                var result = await Task.Run(() => ByHttpClient.Get<List<Vip>>(url,
                    new Dictionary<string, string> { { Constants.QueryCount, "1" } }));
                LoadingWindow.Current.Hide();
                // Code "1" means success; otherwise HandleErrorMessage shows the error and the
                // list keeps its old rows.
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                var list = result.Data ?? new List<Vip>();
                // An empty page past the first steps back one page and reloads, e.g. PageIndex 2
                // with no rows becomes 1; an empty first page just shows an empty list.
                if (list.Count == 0 && _byPage.PageIndex > 0)
                {
                    _byPage.PageIndex -= 1;
                    needReload = true;
                    return;
                }
                _byPage.Count = result.Total;
                _observedVips.Clear();
                // Row numbers continue across pages: with PageSize 15 and PageIndex 2, n starts at
                // 30 and the rows are numbered 31, 32 and so on.
                long n = _byPage.PageIndex * _byPage.PageSize;
                foreach (var vip in list)
                {
                    vip.Index = ++n;
                    _observedVips.Add(vip);
                }
            }
            finally
            {
                // Hide is repeated here so an early return or an exception still removes the
                // loading overlay.
                LoadingWindow.Current.Hide();
                _loading = false;
                // The reload runs after the guard is cleared, or the guard would drop it.
                if (needReload) RetrieveVips();
            }
        }

        private void ShowDetail(Vip vip, bool readOnly)
        {
            // A fresh model each time, filled by copying the customer's properties, so edits never
            // touch the Vip in the list; for a null customer it keeps its defaults.
            _detail = new VipDetailModel();
            if (vip != null) BeanUtils.CopyProperties(vip, _detail);
            _detail.ReadOnly = readOnly;
            DetailPanel.DataContext = _detail;
            DetailPanel.Visibility = Visibility.Visible;
        }

        private void VipListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vip = VipListView.SelectedItem as Vip;
            // Clearing the selection, as Add_Click does, raises this handler with no item, and
            // returning keeps the new-customer form open.
            if (vip == null) return;
            _selectedVip = vip;
            ShowDetail(vip, true);
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Both are cleared before the empty form is shown, so cancelling the edit hides the
            // panel instead of going back to an old customer.
            _selectedVip = null;
            VipListView.SelectedItem = null;
            ShowDetail(null, false);
        }

        /// <summary>
        /// 编辑 switches the details to edit mode; 取消 throws the edits away.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            if (_detail.ReadOnly)
            {
                _detail.ReadOnly = false;
                return;
            }
            // Cancelling rebuilds from _selectedVip, which still holds the server's version
            // because edits went only to the copy; a new customer has nothing to go back to, so
            // the panel closes.
            if (_selectedVip == null)
                DetailPanel.Visibility = Visibility.Collapsed;
            else
                ShowDetail(_selectedVip, true);
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved when no detail is shown or it is read-only, and _saving drops a
            // second click while a save is in flight.
            if (_detail == null || _detail.ReadOnly || _saving) return;
            if (string.IsNullOrWhiteSpace(_detail.VipName))
            {
                new MessageWindow("请填写客户名称！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                return;
            }
            // Blank optional fields are sent as null and the rest are trimmed, while Description
            // goes as typed; the Id decides the HTTP verb below.
            var postVip = new PostVip
            {
                Id = _detail.Id,
                VipName = _detail.VipName.Trim(),
                MobilePhone = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.MobilePhone),
                Telephone = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.Telephone),
                Tag = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.Tag),
                Address = StringUtils.GetNullIfNullOrWhiteSpaceAndTrim(_detail.Address),
                Description = _detail.Description
            };
            _saving = true;
            try
            {
                LoadingWindow.Current.Show(this);
                // A null Id means the customer is not yet on the server, so POST creates it;
                // otherwise PUT updates the customer with that Id.
                var result = await Task.Run(() => postVip.Id == null
                    ? ByHttpClient.Post<Vip>("/tenant/vips", postVip)
                    : ByHttpClient.Put<Vip>("/tenant/vips", postVip));
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                    return;
                }
                // The returned customer becomes the selection, so Orders and a later cancel work
                // with the server's copy, including the Id a new customer receives.
                _selectedVip = result.Data;
                ShowDetail(_selectedVip, true);
                new MessageWindow("保存成功！", false, false, this, MessageType.Success).ShowDialog(false, true, 0);
                // The list is reloaded so that a new or renamed customer shows up on the current
                // page; the list's selection is not set again.
                RetrieveVips();
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _saving = false;
            }
        }

        private void Orders_Click(object sender, RoutedEventArgs e)
        {
            // A customer without an Id, such as one not yet saved, has no documents to open.
            if (_selectedVip == null || _selectedVip.Id == null) return;
            new VipOrderWindow(this, _selectedVip).Show();
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            // A new search always starts from the first page.
            _byPage.PageIndex = 0;
            RetrieveVips();
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) Search_Click(null, null);
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Stays on the first page at index 0; NextPage stops at TotalPage - 1, where TotalPage
            // is ByPage's value after Count was set by the last load.
            if (_byPage.PageIndex <= 0) return;
            _byPage.PageIndex -= 1;
            RetrieveVips();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_byPage.PageIndex + 1 >= _byPage.TotalPage) return;
            _byPage.PageIndex += 1;
            RetrieveVips();
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            new VipListWindowHelp(this).Show();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
