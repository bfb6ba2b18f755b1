/*
 * Settings page that shows the signed-in account: it fills in the username, registration and
 * expiry dates, public IP and auto-start state, and handles auto-start toggling, manual sync and
 * logout. Loading is queued to the UI thread after construction, and the IP lookup runs on a
 * worker thread. Sync and logout each run their slow work in Task.Run behind a loading window,
 * each guarded by a flag so that a second click while one is running is ignored. Logout asks for a
 * password and hands over the current shift, and only on success stops everything and returns to
 * the login window.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.interval;
using ValriRa.common.utils;
using ValriRa.confirm.window;
using ValriRa.login.window;
using ValriRa.sale.window;
using ValriRa.settings.window;
using ValriRa.shift.service;
using ValriRa.sync.service;
using ValriRa.system.model;
using ValriRa.tenant.model;

namespace ValriRa.settings.page
{
    /// <summary>
    /// AccountPage.xaml 的交互逻辑
    /// </summary>
    public partial class AccountPage : Page
    {
        /// <summary>
        /// Parent for the dialogs and the loading window, and the window that is closed after a
        /// successful logout.
        /// </summary>
        private readonly SettingsWindow _settingsWindow;

        /// <summary>
        /// Set while DoSync runs. Repeated clicks return at once until the finally block clears it.
        /// </summary>
        private volatile bool _onProcess;
        
        /// <summary>
        /// Set while ClearData runs, so a second confirmation during the handover does nothing.
        /// </summary>
        private volatile bool _isOnClear = false;

        private bool _isResettingAutoStart;
        

        public AccountPage(SettingsWindow settingsWindow)
        {
            InitializeComponent();
            _settingsWindow = settingsWindow;
            // Task.Run followed by Dispatcher.Invoke queues PageLoad back onto the UI thread. It
            // therefore runs once that thread is free after construction, and still on the thread
            // that owns the named controls.
            Task.Run(() =>
                {
                    this.Dispatcher.Invoke(PageLoad);
                }
            );
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        private void PageLoad()
        {
            UsernameTextBlock.Text = SystemParam.Get("username");
            Task.Run(() =>
            {
                // The lookup runs off the UI thread. When it returns SystemInfo.Unknown,
                // IpTextBlock keeps its previous text.
                var ip = SystemInfo.GetClientInternetIpAddress();
                if (ip != SystemInfo.Unknown)
                {
                    this.Dispatcher.Invoke(() => IpTextBlock.Text = ip);
                }
            });
            RegisterDateTextBlock.Text = TenantConfig.Get("CREATE_DATE");
            ExpireDateTextBlock.Text = TenantConfig.Get("EXPIRE_DATE");
            // MainModule can be null, in which case the check box is left in its default state.
            var main = Process.GetCurrentProcess().MainModule;
            if (main!=null)
            {
                var appName = main.ModuleName;
                // Only a lowercase ".exe" is stripped. For example, "App.exe" becomes "App", while
                // "App.EXE" is passed to IsExistKey unchanged.
                if (appName.EndsWith(".exe"))
                {
                    appName = appName.Substring(0,appName.Length-4);
                }
                AutoStartCheckBox.IsChecked = AutoStartUtils.IsExistKey(appName);
            }
        }

        /// <summary>
        /// 设置开机启动
        /// </summary>
        private void AutoStart_OnChecked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked both call this handler. When SetMeStart fails the box is set
            // back, which calls this handler again with the opposite state; that call returns at once.
            if (_isResettingAutoStart) return;
            // IsChecked is nullable, and a null state is treated as unchecked, which disables
            // auto-start.
            if (AutoStartCheckBox.IsChecked??false)
            {
                if (!AutoStartUtils.SetMeStart(true))
                {
                    _isResettingAutoStart = true;
                    AutoStartCheckBox.IsChecked = false;
                    _isResettingAutoStart = false;
                }
            }
            else
            {
                if (!AutoStartUtils.SetMeStart(false))
                {
                    _isResettingAutoStart = true;
                    AutoStartCheckBox.IsChecked = true;
                    _isResettingAutoStart = false;
                }
            }
        }

        /// <summary>
        /// 执行数据同步
        /// </summary>
        private void SyncButton_OnClick(object sender, RoutedEventArgs e)
        {
            DoSync();
        }

        /// <summary>
        /// 执行数据同步
        /// </summary>
        private async void DoSync()
        {
            if (_onProcess)
            {
                return;
            }
            _onProcess = true;
            try
            {
                SyncButton.Content = "同步中...";
                LoadingWindow.Current.Show(this._settingsWindow);
                // The sync runs on a worker thread, and the returned code selects the outcome: 1
                // shows success, 2 clears data and restarts the sale window, and any other value
                // shows failure.
                var code = await Task.Run(() => SyncService.DoSync(false));
                LoadingWindow.Current.Hide();
                SyncButton.Content = "同步";
                if (code == (byte)1)
                {
                    //同步成功
                    new MessageWindow("同步成功！",false,false,_settingsWindow,MessageType.Success).ShowDialog();
                }
                else if (code == (byte)2)
                {
                    SaleWindow.Current.ClearDataAndRestart();
                }
                else
                {
                    new MessageWindow("同步失败！",false,false,_settingsWindow,MessageType.Error).ShowDialog();
                }
            }
            finally
            {
                // Hiding again here closes the loading window even when the sync or a dialog
                // throws. Clearing the flag here lets sync be tried again.
                LoadingWindow.Current.Hide();
                _onProcess = false;
            }
        }

        /// <summary>
        /// 注销
        /// </summary>
        private void LogoutButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The permission check comes first; without Logoff permission the password window
            // never opens.
            if (!PermissionEnum.Check(PermissionEnum.Logoff,_settingsWindow,true))return;
            DoLogout();
        }

        /// <summary>
        /// 执行注销
        /// </summary>
        private void DoLogout()
        {
            var passwordConfirmWindow = new PasswordConfirmWindow(_settingsWindow, "注销本地账户");
            // ClearData runs only if the password window raises ConfirmButtonClick. Closing the
            // window any other way leaves all data in place.
            passwordConfirmWindow.ConfirmButtonClick += ClearData;
            passwordConfirmWindow.ShowDialog();
        }

        /// <summary>
        /// 清理数据
        /// </summary>
        private async void ClearData()
        {
            if (_isOnClear) return;
            _isOnClear = true;
            try
            {
                LoadingWindow.Current.Show(this._settingsWindow);
                var result = await Task.Run(() =>
                {
                    // A shift built from the current data is posted first. A response code other
                    // than "1" aborts before anything is uploaded or stopped.
                    var shift = ShiftService.MakeShift();
                    if (shift != null)
                    {
                        var postResult = ByHttpClient.Post<List<long?>>("/tenant/shifts", new[] { shift }, null, true);
                        if (postResult.Code != "1")
                        {
                            return false;
                        }
                    }
                    ShiftService.UploadShift();
                    // After the pending shifts are uploaded, any row left in t_shift means some
                    // were not accepted. Logout is then refused and local data kept.
                    if (Convert.ToInt64(SqliteHelper.Instance.ExecuteScalar("select count(1) from t_shift", new SQLiteParameter[0])) > 0L)
                    {
                        return false;
                    }
                    // Reached only when no shift failed to post and the shift table is empty.
                    ClearUtils.StopAll();
                    return true;
                });
                LoadingWindow.Current.Hide();
                if (!result)
                {
                    // Shown when the handover failed. Nothing was stopped, so the user stays
                    // signed in on this page.
                    new MessageWindow("数据交接失败  请检查网络！",false,false,_settingsWindow,MessageType.Info).ShowDialog();
                }
                else
                {
                    new MessageWindow("注销成功  请重新登录！",false,false,_settingsWindow,MessageType.Success).ShowDialog();
                    new LoginWindow().Show();
                    // The settings window closes first: the sale window owns it, and closing the
                    // owner closes it too, after which a second Close would throw.
                    _settingsWindow.Close();
                    SaleWindow.Current.DoLogoutAndClose();
                }
            }
            finally
            {
                // _isOnClear is reset even after an exception, so logout can be attempted again.
                LoadingWindow.Current.Hide();
                _isOnClear = false;
            }
        }
    }
}
