using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using ValriRa.common;
using ValriRa.common.cache;
using ValriRa.common.interval;
using ValriRa.confirm.window;
using ValriRa.login.window;
using ValriRa.noticeorder.service;
using ValriRa.noticeorder.window;
using ValriRa.pending.window;
using ValriRa.sale.model;
using ValriRa.sale.service;
using ValriRa.settings.window;
using ValriRa.shift.service;
using ValriRa.sync.service;
using ValriRa.tenant.model;
using ValriRa.upgrade;

namespace ValriRa.sale.window
{
    /// <summary>
    /// 销售主窗口, opened by LoginWindow after an employee login. The timer, sync, MQTT and HTTP
    /// code call into it through Current from their own threads, so every public member goes
    /// through the Dispatcher.
    /// </summary>
    public partial class SaleWindow : Window
    {
        public static SaleWindow Current { get; private set; }

        private readonly SaleWindowModel _model = new SaleWindowModel();

        private NoticeOrderWindow _noticeOrderWindow;

        public SaleWindow()
        {
            InitializeComponent();
            Current = this;
            ClearUtils.IsSaleWindowOn = true;
            _model.TryToResetTenantConfig();
            DataContext = _model.CartModel;
            CartListView.ItemsSource = _model.CartModel.ObservedCartProducts;
            var tenantInfo = TenantInfoCache.TenantInfo;
            if (tenantInfo != null) TenantNameTextBlock.Text = tenantInfo.TenantName;
            ResetEmployeeInfo();
            SetNetWorkStatus(TimeInterval.GetInstance().NetWorkStatus);
            UpdateTime(TimeInterval.GetInstance().CurrentTime());
            SyncService.SyncComplete += OnSyncComplete;
            ByMqttClient.MessageDealer += OnMqttMessage;
            Task.Run(() => RetrievePendingOrders());
            Loaded += (s, e) => UpdateNoticeOrders();
        }

        public string GetExtraName()
        {
            return TenantConfig.GetExtraName();
        }

        public void UpdateTime(DateTime time)
        {
            Dispatcher.BeginInvoke(new Action(() => { TimeTextBlock.Text = time.ToString("yyyy-MM-dd HH:mm:ss"); }));
        }

        public void SetNetWorkStatus(bool connected)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                NetworkTextBlock.Text = connected ? "在线" : "离线";
                NetworkTextBlock.Foreground = connected ? Brushes.LightGreen : Brushes.Red;
            }));
        }

        /// <summary>
        /// 有新公告
        /// </summary>
        public void ShowNotice()
        {
            Dispatcher.BeginInvoke(new Action(() => { NoticeTextBlock.Visibility = Visibility.Visible; }));
        }

        public void ShowUpgradeInfo(UpgradeInfo upgradeInfo)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpgradeTextBlock.Text = "发现新版本 " + upgradeInfo.VersionName;
                UpgradeTextBlock.Visibility = Visibility.Visible;
            }));
        }

        /// <summary>
        /// 账户被清空：停止一切、清空本地数据，回到店铺登录
        /// </summary>
        public void ClearDataAndRestart()
        {
            Dispatcher.Invoke(() =>
            {
                ClearUtils.StopAll();
                new LoginWindow().Show();
                Close();
            });
        }

        /// <summary>
        /// 注销：the shift is kept in t_shift for the next login to send; the caller has opened
        /// the LoginWindow already.
        /// </summary>
        public void DoLogoutAndClose()
        {
            Dispatcher.Invoke(() =>
            {
                var shift = ShiftService.MakeShift();
                if (shift != null) SqliteHelper.Instance.Insert(shift);
                SyncService.CloseInterval();
                ByMqttClient.Disconnect();
                ByHttpClient.RemoveToken();
                Close();
            });
        }

        public void ResetEmployeeInfo()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                EmployeeTextBlock.Text = TenantInfoCache.Employee == null ? "" : TenantInfoCache.EmployeeNameWithCode;
            }));
        }

        /// <summary>
        /// 挂单数量 (blocking HTTP call: from a background thread)
        /// </summary>
        public void RetrievePendingOrders()
        {
            var result = ByHttpClient.Get<List<object>>("/tenant/pending-sales?state=1&sortType=desc&pageIndex=1&pageSize=1",
                new Dictionary<string, string>(2)
                {
                    {"Lcyg-Query-Stat", "0"},
                    {"Lcyg-Query-Count", "1"}
                }, true);
            if (result.Code == "1")
            {
                UpdateGdCount(result.Total);
            }
        }

        public void UpdateGdCount(long count)
        {
            Dispatcher.BeginInvoke(new Action(() => { _model.CartModel.PendingOrderCount = count; }));
        }

        /// <summary>
        /// The supplier's products changed: its cached list is dropped so it is read again.
        /// </summary>
        public void ReloadProductAndRender(string supplierId)
        {
            Dispatcher.Invoke(() =>
            {
                if (supplierId != null) _model.CachedProductsBySupplierMap.Remove(supplierId);
            });
        }

        private void OnSyncComplete()
        {
            Dispatcher.BeginInvoke(new Action(() => _model.TryToResetTenantConfig()));
            UpdateNoticeOrders();
        }

        /// <summary>
        /// 订货通知：the popup is opened when orders wait (state 2) and then keeps its own count,
        /// hiding itself when none is left.
        /// </summary>
        private void UpdateNoticeOrders()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_noticeOrderWindow != null)
                {
                    _noticeOrderWindow.UpdateOrderCount();
                }
                else if (NoticeOrderService.SelectCountByState(2) > 0)
                {
                    _noticeOrderWindow = new NoticeOrderWindow(this);
                    _noticeOrderWindow.Closed += (s, e) => _noticeOrderWindow = null;
                    _noticeOrderWindow.Show();
                }
            }));
        }

        private void OnMqttMessage(string key, object o)
        {
            switch (key)
            {
                case "pendingsalescount":
                    UpdateGdCount((long)o);
                    break;
                case "noticeorder":
                    UpdateNoticeOrders();
                    break;
                case "tenantconfig":
                    Dispatcher.BeginInvoke(new Action(() => _model.TryToResetTenantConfig()));
                    break;
                case "tenantinfo":
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var tenantInfo = TenantInfoCache.TenantInfo;
                        if (tenantInfo != null) TenantNameTextBlock.Text = tenantInfo.TenantName;
                    }));
                    break;
            }
        }

        private void VipList_Click(object sender, RoutedEventArgs e) => new vip.window.VipListWindow(this).Show();

        private void VipOrder_Click(object sender, RoutedEventArgs e) => vip.window.VipOrderWindow.PickVipAndOpen(this);

        private void PendingSaleMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new PendingSaleOrderWindow(this).Show();
        }

        private void SettingsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new SettingsWindow(this).ShowDialog();
        }

        /// <summary>
        /// 公告: the announcements, one after another, in a message window.
        /// </summary>
        private async void NoticeTextBlock_OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            NoticeTextBlock.Visibility = Visibility.Collapsed;
            var announcements = await Task.Run(() => AnnouncementService.QueryAnnouncement());
            if (announcements == null || announcements.Count == 0) return;
            var text = string.Join("\n\n", announcements.ConvertAll(a =>
                a.Title + "  " + a.CreatedTime.ToString("yyyy-MM-dd HH:mm") + "\n" + a.Content));
            new MessageWindow(text, false, true, this).ShowDialog(false, true);
        }

        private void XjOrderListMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new hs.window.XjOrderListWindow(this).ShowDialog();
        }

        private void SzMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new sz.window.SzWindow(this).ShowDialog();
        }

        private void InventoryMenuItem_Click(object sender, RoutedEventArgs e)
        {
            new inventory.window.InventoryWindow(this).ShowDialog();
        }

        private void Supply_Click(object sender, RoutedEventArgs e) => new supply.window.SupplyWindow(this).Show();

        private void SupplierOrder_Click(object sender, RoutedEventArgs e) => supply.window.SupplierOrderWindow.Open(this, supply.service.SupplierService.SelectById(_model.SelectedSupplierId));

        private void SupplierList_Click(object sender, RoutedEventArgs e) => new supply.window.SupplierListWindow(this).Show();

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        private void SaleWindow_OnClosed(object sender, EventArgs e)
        {
            SyncService.SyncComplete -= OnSyncComplete;
            ByMqttClient.MessageDealer -= OnMqttMessage;
            if (Current != this) return;
            ClearUtils.IsSaleWindowOn = false;
            Current = null;
            // Logout and restart open the LoginWindow first; otherwise the program ends here.
            if (!ClearUtils.IsLoginWindowOn) Application.Current.Shutdown();
        }
    }
}
