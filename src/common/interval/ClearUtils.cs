using ValriRa.common.cache;
using ValriRa.sync.service;

namespace ValriRa.common.interval
{
    /// <summary>
    /// Which of the two main windows is open (set by LoginWindow and SaleWindow themselves, read
    /// by the timer, sync, MQTT and HTTP code before they call into a window), and the stop of
    /// every background part when the local account is cleared.
    /// </summary>
    public static class ClearUtils
    {
        public static volatile bool IsSaleWindowOn;

        public static volatile bool IsLoginWindowOn;

        /// <summary>
        /// 停止同步和消息，清空本地数据。No window is touched; callers show the login afterwards.
        /// </summary>
        public static void StopAll()
        {
            SyncService.CloseInterval();
            ByMqttClient.Disconnect();
            SqliteHelper.Instance.DropAllData();
            ParamCacheUtils.Clear();
            TenantInfoCache.Clear();
            ByHttpClient.RemoveToken();
        }
    }
}
