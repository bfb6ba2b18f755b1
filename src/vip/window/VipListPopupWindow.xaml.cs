/*
 * Shows a modal, paged list of enabled members fetched from the server, with a keyword search, and
 * hands the clicked member to the DoSelectVip callback. Each reload requests one page over HTTP on
 * a background task, numbers the rows across pages, and fills both the bound observable list and
 * an id-keyed map. MQTT "vip" messages update those cached objects in place through the map.
 * ShowDialog puts a shade window between the real owner and this popup, so DoClose must close both
 * and unhook the MQTT handler that was added on load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.confirm.window;
using ValriRa.main.window;
using ValriRa.result;
using ValriRa.vip.model;
using ValriRa.common.utils;

namespace ValriRa.vip.window
{
    public partial class VipListPopupWindow
    {
        public delegate void DoSelectVipDelegate(Vip vip);

        public DoSelectVipDelegate DoSelectVip;

        private readonly ObservableCollection<Vip> _observedVipList = new ObservableCollection<Vip>();

        /// <summary>
        /// Holds the same instances as the bound list, keyed by id, so MQTT updates can find and
        /// change the displayed objects.
        /// </summary>
        private readonly Dictionary<string, Vip> _cachedVipMap = new Dictionary<string, Vip>();

        private readonly ByPage _byPage = new ByPage();

        private readonly VipListModel _vipListModel = new VipListModel();

        /// <summary>
        /// Set while a load is in flight; a reload requested meanwhile is dropped, not queued.
        /// </summary>
        private volatile bool _isLock = false;

        private ShadeWindow _shadeWindow;

        public VipListPopupWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            double fontSize = (double)Application.Current.Resources["BasicFontSize"];
            // With a BasicFontSize of 12, Height is 12 × 35.4 − 1 = 423.8 and Width is 762.84.
            Height = fontSize * 35.4 - 1;
            Width = Height * 1.8;
            Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
            PageGrid.DataContext = _byPage;
        }

        private void VipListWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            _byPage.PageSize = 10;
            // The delegate is invoked back on the UI thread, so the first load runs only once this
            // Loaded handler has returned.
            Task.Run(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    RetrieveVipList();
                    VipListBox.ItemsSource = _observedVipList;
                    DataContext = _vipListModel;
                });
            });
            ByMqttClient.MessageDealer += MqttMsgReceived;
        }

        private async void RetrieveVipList()
        {
            bool needReload = false;
            if (_isLock) return;
            _isLock = true;
            try
            {
                _observedVipList.Clear();
                _cachedVipMap.Clear();
                // PageIndex is zero-based while the server page is one-based, so PageIndex 0
                // requests pageIndex=1.
                if (_byPage.PageIndex < 0) _byPage.PageIndex = 0;
                string url = "/tenant/vips?withDefault=0&enableFlag=1&pageIndex=" + (_byPage.PageIndex + 1) + "&pageSize=" + _byPage.PageSize
                             + "&sortField=px&sortType=asc";
                if (!string.IsNullOrWhiteSpace(_vipListModel.Keyword))
                    url = url + "&kw=" + _vipListModel.Keyword.Trim();
                LoadingWindow.Current.Show(this);
                // The extra header asks for a total count, which feeds result.Total for the pager
                // and VipCount.
                Result<List<Vip>> result = await Task.Run(() => ByHttpClient.Get<List<Vip>>(url, new Dictionary<string, string>(1) { { "Lcyg-Query-Count", "1" } }, true));
                LoadingWindow.Current.Hide();
                // Any code other than "1" goes to the shared error handler and leaves the list
                // empty.
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this, false);
                    return;
                }
                if (result.Data == null)
                {
                    result.Data = new List<Vip>(0);
                }
                // An empty page past the first, for example after paging beyond the end, steps
                // back one page and reloads from finally. From PageIndex 3 it steps to 2.
                if (result.Data.Count == 0 && _byPage.PageIndex >= 1)
                {
                    _byPage.PageIndex -= 1;
                    needReload = true;
                    return;
                }
                _byPage.Count = result.Total;
                // Only an empty first page reaches here; the summary fields are reset to zero.
                if (result.Data.Count == 0)
                {
                    _vipListModel.VipCount = 0;
                    _vipListModel.Czye = "0.00";
                    _vipListModel.Ysqk = 0M;
                    return;
                }
                // Page 2 with PageSize 10 starts n at 20, so the rows are numbered 21 to 30.
                long n = _byPage.PageIndex * _byPage.PageSize;
                _observedVipList.Clear();
                _cachedVipMap.Clear();

                foreach (Vip vip in result.Data)
                {
                    vip.Index = ++n;
                    _observedVipList.Add(vip);
                    // If ids repeat, both rows are shown but only the first instance is kept in
                    // the map.
                    if (!_cachedVipMap.ContainsKey(vip.Id))
                    {
                        _cachedVipMap.Add(vip.Id, vip);
                    }
                }
                _vipListModel.VipCount = result.Total;
            }
            catch (Exception e)
            {
                App.log.Error("VipListWindow->MakeListBoxSource");
                App.log.Error(e.Message);
                App.log.Error(e.StackTrace);
            }
            finally
            {
                // Hides the loading window again so it also goes away after an exception or an
                // early return.
                LoadingWindow.Current.Hide();
                _isLock = false;
                // Runs after _isLock is cleared; otherwise the recursive call would return at
                // once.
                if (needReload)
                {
                    RetrieveVipList();
                }
                Focus();
            }
        }

        private void SearchTextBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                _byPage.PageIndex = 0;
                RetrieveVipList();
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            _byPage.PageIndex = 0;
            RetrieveVipList();
        }

        /// <summary>
        /// 更新会员列表里面对应数据
        /// </summary>
        private void MqttMsgReceived(string key, object o)
        {
            if (string.IsNullOrWhiteSpace(key) || o == null) return;
            if (key.ToLower() != "vip") return;
            // Runs the update on the UI thread, where the bound list and map are otherwise
            // changed.
            Dispatcher.Invoke(() =>
            {
                if (!(o is List<Vip> vipList) || vipList.Count == 0)
                    return;

                foreach (Vip v in vipList)
                {
                    // Only members on the current page are updated. Copying into the cached
                    // instance keeps the object the list already shows.
                    if (_cachedVipMap.ContainsKey(v.Id))
                    {
                        Vip vip = _cachedVipMap[v.Id];
                        BeanUtils.CopyProperties(v, vip);
                    }
                }
            });
        }

        private void PreviousPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            _byPage.PageIndex -= 1;
            if (_byPage.PageIndex < 0) _byPage.PageIndex = 0;
            RetrieveVipList();
            Focus();
        }

        private void NextPageButton_OnClick(object sender, RoutedEventArgs e)
        {
            // No upper bound here; overshooting the last page is handled by the empty-page
            // step-back in RetrieveVipList.
            _byPage.PageIndex += 1;
            RetrieveVipList();
            Focus();
        }

        private void Header_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void VipListBox_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (VipListBox.SelectedItem == null) return;
            Vip vip = (Vip)VipListBox.SelectedItem;
            SelectVipAndClose(vip);
        }

        public void SelectVipAndClose(Vip vip)
        {
            // Closes the popup and shade window before the caller's callback runs.
            DoClose();
            DoSelectVip(vip);
        }

        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow
            {
                Owner = Owner
            };
            _shadeWindow.Show();
            // From here Owner is the shade window, and DoClose relies on Owner.Owner being the
            // original window.
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            ByMqttClient.MessageDealer -= MqttMsgReceived;
            _observedVipList.Clear();
            DataContext = null;
            VipListBox.ItemsSource = null;
            // Reactivates the original window before the shade window closes.
            Owner.Owner.Activate();
            Close();
            Owner.Close();
        }
    }
}
