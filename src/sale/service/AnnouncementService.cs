/*
 * Fetches announcements over HTTP from URLs kept in system parameters, and tracks the newest
 * creation time seen in the "last_notice_time" parameter. HasNew sends that stored time, converted
 * to an integer by DateTimeUtils, to the count endpoint. QueryAnnouncement downloads the list and
 * moves the stored time forward, so later HasNew calls count only announcements created after it.
 */
using System;
using System.Collections.Generic;

using ValriRa.common;
using ValriRa.common.utils;
using ValriRa.result;
using ValriRa.sale.model;
using ValriRa.system.model;

namespace ValriRa.sale.service
{
    /// <summary>
    /// 公告服务
    /// </summary>
    public static class AnnouncementService
    {
        /// <summary>
        /// 是否有新的公告
        /// </summary>
        public static bool HasNew()
        {
            string lt = SystemParam.Get("last_notice_time");
            // When no time is stored, the request carries no lt query parameter at all.
            string url = SystemParam.Get("announcement_count_url") + (string.IsNullOrEmpty(lt)? "": "?lt=" + DateTimeUtils.ConvertDateTimeToInt(Convert.ToDateTime(lt))); 
            // The prefix test runs on the full URL, so a missing base address leaves only the
            // query string, which fails the test and yields false.
            if (string.IsNullOrEmpty(url) || !url.ToLower().StartsWith("http"))
            {
                return false;
            }
            Result<int> ret = ByHttpClient.GetWithoutToken<int>(url, null);
            // New announcements are reported only when Code is "1" and the count is positive; any
            // other code or a zero count gives false.
            if (ret.Code == "1")
            {
                if (ret.Data > 0)
                {
                    return true;
                }
                else return false;
            }
            return false;
        }

        /// <summary>
        /// 获取最新的公告
        /// </summary>
        public static List<Announcement> QueryAnnouncement() {
            string url = SystemParam.Get("announcement_url");
            if (string.IsNullOrEmpty(url) || !url.ToLower().StartsWith("http")) {
                return null;
            }
            Result<List<Announcement>> ret = ByHttpClient.GetWithoutToken<List<Announcement>>(url, null);
            if (ret.Code == "1")
            {
                List<Announcement> list = ret.Data;
                string lt = SystemParam.Get("last_notice_time");
                if (string.IsNullOrEmpty(lt)) lt = "2018-10-01 00:00:00";
                long lastTime = DateTimeUtils.ConvertDateTimeToInt(Convert.ToDateTime(lt));
                if (list != null && list.Count > 0)
                {
                    // The endpoint's sort order is not assumed: the times of the first and last
                    // items are compared and the later one is kept. For example, first 10:00 and
                    // last 09:00 makes dTime greater, so the first item's time is stored.
                    DateTime firstCreated = list[0].CreatedTime;
                    DateTime newestCreated = list[list.Count - 1].CreatedTime;
                    long dTime = DateTimeUtils.ConvertDateTimeToInt(list[0].CreatedTime);
                    long eTime = DateTimeUtils.ConvertDateTimeToInt(list[list.Count - 1].CreatedTime);
                    if (dTime > eTime)
                    {
                        eTime = dTime;
                        newestCreated = firstCreated;
                    }
                    // The stored time only moves forward; a newest time that is older or equal
                    // leaves it unchanged.
                    if (eTime > lastTime)
                    {
                        SystemParam.Set("last_notice_time", newestCreated.ToString("yyyy-MM-dd HH:mm:ss"));
                    }
                }
                return ret.Data;
            }
            return null;
        }
    }
}
