/*
 * Runs a singleton clock and network monitor on two System.Timers timers created by Start. The
 * one-second timer advances a local time value and pushes it to the sale and login windows. The
 * network timer polls the server's /sysTime to correct that value, sets NetWorkStatus, checks
 * announcements at most every five minutes and fetches upgrade info until some is received. The
 * NetWorkStatus setter retunes the network timer's interval and forwards the status to the sale
 * window. Both timer callbacks run on pool threads and share _currentTime, ShowUpgrade and
 * UpgradeInfo1; Close discards the timers so a later Start rebuilds them.
 */
using System;
using System.Threading.Tasks;
using ValriRa.app;
using ValriRa.common.interval;
using ValriRa.common.utils;
using ValriRa.login.window;
using ValriRa.sale.service;
using ValriRa.sale.window;
using ValriRa.system.model;
using ValriRa.upgrade;

namespace ValriRa.common
{
    public class TimeInterval
    {
        /// <summary>
        /// Null until the first tick or a server correction. CurrentTime falls back to DateTime.Now
        /// while it is null.
        /// </summary>
        private DateTime? _currentTime;

        private System.Timers.Timer _currentTimeTimer;

        private System.Timers.Timer _networkTimer;

        /// <summary>
        /// Value from DateTimeUtils.ConvertDateTimeToInt at the last announcement check, or 0 if no
        /// check has run yet.
        /// </summary>
        private long _lastRetrieveNoticeTimestamp = 0;

        public UpgradeInfo UpgradeInfo1 { get; private set; }

        /// <summary>
        /// True when upgrade info newer than version 100 arrived but the sale window could not show
        /// it yet. The one-second tick shows it later and clears the flag.
        /// </summary>
        public bool ShowUpgrade { get; private set; }

        private bool _netWorkStatus = true;

        /// <summary>
        /// Created eagerly when the class loads; GetInstance always returns this one object.
        /// </summary>
        private static readonly TimeInterval This = new TimeInterval();

        private TimeInterval()
        {
        }

        public static TimeInterval GetInstance()
        {
            return This;
        }

        public bool NetWorkStatus
        {
            get { return this._netWorkStatus; }
            // The interval changes only on a transition. Going online to offline sets 12000 ms so
            // the server is retried sooner, and offline to online restores 60000 ms. Assigning an
            // unchanged value keeps the interval but still notifies an open sale window.
            set
            {
                /*
                 * 如果检测到断网
                 */
                if (this._netWorkStatus && !value)
                {
                    if (_networkTimer != null) _networkTimer.Interval = 12000;
                }

                /*
                 * 如果检测到联网
                 */
                if (!this._netWorkStatus && value)
                {
                    if (_networkTimer != null) _networkTimer.Interval = 60000;
                }

                this._netWorkStatus = value;

                /*
                 * 是否将联网信息发送给页面
                 */
                if (value)
                {
                    if (ClearUtils.IsSaleWindowOn)
                    {
                        SaleWindow.Current.SetNetWorkStatus(true);
                    }
                }

                /*
                 * 是否将断网信息发送给页面
                 */
                else
                {
                    if (ClearUtils.IsSaleWindowOn)
                    {
                        SaleWindow.Current.SetNetWorkStatus(false);
                    }
                }
            }
        }

        public void RetrieveNotice()
        {
            // Without a sale window nothing is checked, so the announcement query is skipped
            // entirely.
            if (SaleWindow.Current == null) return;
            var isNew = AnnouncementService.HasNew();
            if (isNew)
            {
                SaleWindow.Current.ShowNotice();
            }
        }


        /// <summary>
        /// Safe to call repeatedly: each timer is built only if its field is null and started only
        /// if it is not already enabled.
        /// </summary>
        public void Start()
        {
            if (_currentTimeTimer == null)
            {
                _currentTimeTimer = new System.Timers.Timer
                {
                    Interval = 1000
                };

                // The first tick seeds the clock from local time. Later ticks add one second, so a
                // server time written by the network timer carries forward from that point.
                _currentTimeTimer.Elapsed += delegate
                {
                    if (!_currentTime.HasValue)
                    {
                        _currentTime = DateTime.Now;
                    }
                    else
                    {
                        _currentTime = _currentTime.Value.AddSeconds(1);
                    }

                    if (ClearUtils.IsSaleWindowOn)
                    {
                        SaleWindow.Current.UpdateTime(_currentTime.Value);
                    }

                    if (ClearUtils.IsLoginWindowOn)
                    {
                        LoginWindow.Current.UpdateTime(_currentTime.Value);
                    }

                    // Called on every tick while online; whether it actually reconnects is decided
                    // inside ByMqttClient.
                    if (NetWorkStatus)
                    {
                        ByMqttClient.Reconnect();
                    }

                    // Shows upgrade info that arrived before the sale window was open, then clears
                    // the flag so it is shown only once.
                    if (ShowUpgrade && ClearUtils.IsSaleWindowOn && UpgradeInfo1 != null)
                    {
                        SaleWindow.Current.ShowUpgradeInfo(UpgradeInfo1);
                        ShowUpgrade = false;
                    }
                };
            }


            if (_networkTimer == null)
            {
                // An interval of 1 ms makes the first poll fire almost immediately after Start.
                _networkTimer = new System.Timers.Timer
                {
                    Interval = 1
                };

                _networkTimer.Elapsed += delegate
                {
                    // After that first fire the interval becomes 60000 ms. The 12000 and 60000
                    // values set by NetWorkStatus are above 1001, so they are left alone.
                    if (_networkTimer.Interval <= 1001)
                    {
                        _networkTimer.Interval = 60000;
                    }

                    var now = DateTimeUtils.ConvertDateTimeToInt(this.CurrentTime());
                    // A check runs on the first poll and then whenever more than 300000 units have
                    // passed since the last one. It runs on a separate task so the poll is not
                    // delayed.
                    if (_lastRetrieveNoticeTimestamp == 0 || (now - _lastRetrieveNoticeTimestamp) > 5 * 60 * 1000)
                    {
                        _lastRetrieveNoticeTimestamp = now;
                        Task.Run(() => { this.RetrieveNotice(); });
                    }

                    /*
                     * 1. 获取网络时间, 并与本机校正.
                     * 2. 根据网络状态设置可显示的内容.
                     */
                    var requestSysTimeResult = ByHttpClient.GetWithoutToken<string>("/sysTime");

                    // Only Code "1" counts as online. Its SysTime string replaces the local clock,
                    // so a server time of 10:00:00 makes the next tick read 10:00:01.
                    if (requestSysTimeResult.Code == "1")
                    {
                        _currentTime = DateTime.Parse(requestSysTimeResult.SysTime);

                        NetWorkStatus = true;

                        // The fetch repeats on every successful poll until a response carries
                        // Data. After that, UpgradeInfo1 stays set and no further upgrade requests
                        // are made.
                        if (UpgradeInfo1 == null)
                        {
                            Task.Run(() =>
                            {
                                try
                                {
                                    var upgradeUrl = SystemParam.GetUpgradeUrl();

                                    var finalUpgradeUrl = upgradeUrl + "?type=9&appType=P";

                                    // Guards against an unset base URL: the request is skipped
                                    // unless the final URL begins with http in any case.
                                    if (!finalUpgradeUrl.ToLower().StartsWith("http")) return;
                                    var requestUpgradeInfoResult =
                                        ByHttpClient.GetWithoutToken<UpgradeInfo>(finalUpgradeUrl);

                                    if (requestUpgradeInfoResult.Data != null)
                                    {
                                        UpgradeInfo1 = requestUpgradeInfoResult.Data;

                                        // Only versions above 100 trigger a display; lower
                                        // versions are stored but never shown.
                                        if (UpgradeInfo1.VersionCode >
                                            Convert.ToInt32("100"))
                                        {
                                            ShowUpgrade = true;

                                            // Showing the info on the sale window clears the flag.
                                            // Showing it on the login window does not, so the sale
                                            // window still gets it from the tick once it opens.
                                            if (ClearUtils.IsSaleWindowOn)
                                            {
                                                SaleWindow.Current.ShowUpgradeInfo(UpgradeInfo1);
                                                ShowUpgrade = false;
                                            }

                                            if (ClearUtils.IsLoginWindowOn)
                                            {
                                                LoginWindow.Current.ShowUpgradeInfo(UpgradeInfo1);
                                            }
                                        }
                                    }
                                }
                                catch (Exception e)
                                {
                                    // Errors are only logged. UpgradeInfo1 stays null in that
                                    // case, so the next successful poll tries again.
                                    App.log.Error(e.Message);
                                    App.log.Error(e.StackTrace);
                                }
                            });
                        }
                    }

                    else
                    {
                        // Any code other than "1" marks the client offline, which shortens the
                        // polling interval.
                        NetWorkStatus = false;
                    }
                };
            }


            if (_currentTimeTimer != null && !_currentTimeTimer.Enabled)
            {
                _currentTimeTimer.Start();
            }

            if (_networkTimer != null && !_networkTimer.Enabled)
            {
                _networkTimer.Start();
            }
        }

        /// <summary>
        /// Clears the clock and disposes both timers. The last announcement time and UpgradeInfo1
        /// are kept across a later Start.
        /// </summary>
        public void Close()
        {
            /*
             * 清除
             */
            _currentTime = null;

            /*
             * 关闭定时器
             */
            if (_currentTimeTimer != null)
            {
                _currentTimeTimer.Close();
                _currentTimeTimer = null;
            }

            if (_networkTimer != null)
            {
                _networkTimer.Close();
                _networkTimer = null;
            }
        }


        public DateTime CurrentTime()
        {
            // Returns the ticking or server-corrected time when one exists, otherwise the
            // machine's local time.
            return !_currentTime.HasValue ? DateTime.Now : _currentTime.Value;
        }

        public void CorrectCurrentTime(DateTime? dateTime)
        {
            // A null argument is ignored and leaves the current clock value unchanged.
            if (dateTime != null) _currentTime = dateTime;
        }
    }
}
