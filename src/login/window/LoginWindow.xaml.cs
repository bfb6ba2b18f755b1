/*
 * Handles login in two steps. With no stored shop username the shop panel shows, and a successful
 * shop login stores the username and hashed password, syncs, then switches to the employee panel.
 * Employee login reuses that stored account with the chosen employee code, records the login time
 * and syncs. Unless the sync reports ClearData, it then connects MQTT, starts the sync interval,
 * uploads shifts in the background and opens the sale window. _onLogin allows one login at a time,
 * and the static Current lets other code push time, upgrade and reset updates to this window
 * through its dispatcher.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ValriRa.app;
using ValriRa.common;
using ValriRa.common.cache;
using ValriRa.common.interval;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.employee.service;
using ValriRa.login.model;
using ValriRa.sale.window;
using ValriRa.shift.service;
using ValriRa.sync.service;
using ValriRa.system.model;
using ValriRa.upgrade;

namespace ValriRa.login.window
{
    /// <summary>
    /// 登录窗口 (the StartupUri): the shop logs in once (its data is then pulled by a sync), after
    /// that each employee logs in with the shop's stored account. A successful employee login
    /// starts MQTT and the sync interval, sends waiting shifts and opens the SaleWindow.
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Set in the constructor and cleared when this window closes; other code reaches the live
        /// login window through it.
        /// </summary>
        public static LoginWindow Current { get; private set; }

        /// <summary>
        /// Blocks a second login while one is awaiting the server; the shop login and the employee
        /// login share it.
        /// </summary>
        private volatile bool _onLogin;

        public LoginWindow()
        {
            InitializeComponent();
            Current = this;
            ClearUtils.IsLoginWindowOn = true;
            // Both logins use LoadingWindow.Current, so it is created before either can run.
            LoadingWindow.Create();
            TimeInterval.GetInstance().Start();
            // A stored username means the shop has logged in before, so the employee panel is
            // tried first; it falls back to the shop panel when no employees are stored.
            if (string.IsNullOrWhiteSpace(SystemParam.Get(SystemParam.Username)))
                ShowTenantLogin();
            else
                ShowEmployeeLogin();
        }

        public void UpdateTime(DateTime time)
        {
            // BeginInvoke queues the update on the UI thread without waiting, so the caller may
            // run on any thread.
            Dispatcher.BeginInvoke(new Action(() => { TimeTextBlock.Text = time.ToString("yyyy-MM-dd HH:mm:ss"); }));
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
        /// 清空本地数据并回到店铺登录
        /// </summary>
        public void ClearAndShowTenantLogin()
        {
            // Invoke waits for the UI thread, so the stop and the panel switch are finished when
            // this returns.
            Dispatcher.Invoke(() =>
            {
                ClearUtils.StopAll();
                ShowTenantLogin();
            });
        }

        private void ShowTenantLogin()
        {
            EmployeePanel.Visibility = Visibility.Collapsed;
            TenantPanel.Visibility = Visibility.Visible;
            PasswordBox.Clear();
            UsernameTextBox.Focus();
        }

        private void ShowEmployeeLogin()
        {
            var employees = EmployeeService.SelectAllEmployee();
            // Without synced employees there is nobody to log in: the shop logs in again.
            if (employees == null || employees.Count == 0)
            {
                ShowTenantLogin();
                return;
            }
            EmployeeComboBox.ItemsSource = employees;
            // Preselects the employee who logged in last; when that code is not in the list, the
            // first employee is chosen.
            EmployeeComboBox.SelectedValue = SystemParam.Get(SystemParam.CurrentEmployeeCode);
            if (EmployeeComboBox.SelectedIndex < 0) EmployeeComboBox.SelectedIndex = 0;
            var tenantInfo = TenantInfoCache.TenantInfo;
            // Falls back to the stored username when the cached shop info is missing or has no
            // name.
            TenantNameTextBlock.Text = tenantInfo != null && !string.IsNullOrWhiteSpace(tenantInfo.TenantName)
                ? tenantInfo.TenantName
                : SystemParam.Get(SystemParam.Username);
            TenantPanel.Visibility = Visibility.Collapsed;
            EmployeePanel.Visibility = Visibility.Visible;
            EmployeePasswordBox.Clear();
            EmployeePasswordBox.Focus();
        }

        private void TenantLogin_Click(object sender, RoutedEventArgs e)
        {
            // The username is trimmed, but the password is sent as typed.
            var username = UsernameTextBox.Text.Trim();
            if (string.IsNullOrEmpty(username))
            {
                new MessageWindow("请输入账号！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            if (string.IsNullOrEmpty(PasswordBox.Password))
            {
                new MessageWindow("请输入密码！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            DoTenantLogin(username, PasswordBox.Password);
        }

        /// <summary>
        /// 试用
        /// </summary>
        private void TryLogin_Click(object sender, RoutedEventArgs e)
        {
            DoTenantLogin(Constants.TryAccount, Constants.TryPassword);
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the Closed handler does not shut the program down.
            new RegisterWindow(this).Show();
            Hide();
        }

        /// <summary>
        /// 店铺登录: the token comes back in a header (ByHttpClient.Post keeps it); the account is
        /// saved for the employee logins and the shop's data is pulled.
        /// </summary>
        private async void DoTenantLogin(string username, string password)
        {
            if (_onLogin) return;
            _onLogin = true;
            try
            {
                // Both passwords go out MD5-hashed. The shop hash is what gets stored, and the
                // employee login sends it again unchanged.
                var tenantAuth = new TenantAuth
                {
                    Username = username,
                    Password = Md5Utils.Md5Encrypt(password),
                    Device = "P@" + App.ValidateMacAddressAndReturn()
                };
                // Starts as failed, so a failed login leaves nothing else to report; the worker
                // thread writes it before the await returns.
                byte syncCode = SyncService.SyncFailed;
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() =>
                {
                    // The login and the sync both run on the worker thread. The account is saved
                    // only when the server answers "1", and before the sync, so the sync can use
                    // it.
                    var r = ByHttpClient.Post<TenantLoginRes>("/tenant/client/login", tenantAuth, null, false);
                    if (r.Code == "1")
                    {
                        SystemParam.Set(SystemParam.Username, tenantAuth.Username);
                        SystemParam.Set(SystemParam.TenantPassword, tenantAuth.Password);
                        syncCode = SyncService.DoSync();
                    }
                    return r;
                });
                LoadingWindow.Current.Hide();
                // A sync result other than success or failure leaves the shop panel as it is and
                // shows no message.
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
                else if (syncCode == SyncService.SyncSuccess)
                {
                    ShowEmployeeLogin();
                }
                else if (syncCode == SyncService.SyncFailed)
                {
                    new MessageWindow("同步失败！", false, false, this, MessageType.Error).ShowDialog();
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _onLogin = false;
            }
        }

        private void EmployeeLogin_Click(object sender, RoutedEventArgs e)
        {
            DoEmployeeLogin();
        }

        /// <summary>
        /// 员工登录, then the first sync, MQTT, the sync interval and the shift upload, and the sale
        /// window.
        /// </summary>
        private async void DoEmployeeLogin()
        {
            // SelectedValue is the employee code, as preselected from
            // SystemParam.CurrentEmployeeCode in ShowEmployeeLogin.
            var code = EmployeeComboBox.SelectedValue as string;
            if (string.IsNullOrEmpty(code))
            {
                new MessageWindow("请选择员工！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            if (string.IsNullOrEmpty(EmployeePasswordBox.Password))
            {
                new MessageWindow("请输入口令！", false, false, this, MessageType.Info).ShowDialog();
                return;
            }
            // The input checks run before this guard, so their messages show even while a login is
            // pending.
            if (_onLogin) return;
            _onLogin = true;
            try
            {
                var tenantAuth = new TenantAuth
                {
                    Username = SystemParam.Get(SystemParam.Username),
                    Password = SystemParam.Get(SystemParam.TenantPassword),
                    EmployeeCode = code,
                    EmployeePassword = Md5Utils.Md5Encrypt(EmployeePasswordBox.Password),
                    Device = "P@" + App.ValidateMacAddressAndReturn()
                };
                byte syncCode = SyncService.SyncFailed;
                LoadingWindow.Current.Show(this);
                var result = await Task.Run(() =>
                {
                    var r = ByHttpClient.Post<TenantLoginRes>("/tenant/client/employee/login", tenantAuth, null, false);
                    if (r.Code != "1") return r;
                    SystemParam.Set(SystemParam.CurrentEmployeeCode, code);
                    // Takes the login time from the reply and falls back to the server's SysTime
                    // when the reply has none.
                    SystemParam.Set(SystemParam.CurrentLoginTime,
                        r.Data == null || string.IsNullOrWhiteSpace(r.Data.LoginTime) ? r.SysTime : r.Data.LoginTime);
                    TenantInfoCache.Employee = EmployeeService.SelectEmployeeByCode(code);
                    syncCode = SyncService.DoSync();
                    // On ClearData the login stops here: there is no MQTT connection, no sync
                    // interval, no shift upload and, further down, no sale window.
                    if (syncCode == SyncService.ClearData) return r;
                    ByMqttClient.Connect();
                    SyncService.StartInterval();
                    // Not awaited, so the shift upload keeps running after the login returns.
                    Task.Run(() => ShiftService.UploadShift());
                    return r;
                });
                LoadingWindow.Current.Hide();
                if (result.Code != "1")
                {
                    ByHttpClient.HandleErrorMessage(result, this);
                }
                else if (syncCode != SyncService.ClearData)
                {
                    // The sale window opens before Close is called, because the Closed handler
                    // ends the program unless ClearUtils.IsSaleWindowOn is set.
                    new SaleWindow().Show();
                    Close();
                }
            }
            finally
            {
                LoadingWindow.Current.Hide();
                _onLogin = false;
            }
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            // Enter acts on whichever panel is visible.
            if (TenantPanel.Visibility == Visibility.Visible)
                TenantLogin_Click(sender, e);
            else
                DoEmployeeLogin();
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// The kept LoadingWindow would hold the program open: closing the login with no sale
        /// window up ends it.
        /// </summary>
        private void LoginWindow_OnClosed(object sender, EventArgs e)
        {
            // Only the window that is still Current clears the shared flag and the reference.
            if (Current != this) return;
            ClearUtils.IsLoginWindowOn = false;
            Current = null;
            if (!ClearUtils.IsSaleWindowOn) Application.Current.Shutdown();
        }
    }
}
