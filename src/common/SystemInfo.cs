/*
 * Reads host network details: the MAC address of each network interface, the first address the
 * local host name resolves to, and a public IP fetched from a configured URL. The methods do not
 * depend on each other. When a lookup fails or the setting is missing, the two IP methods return
 * the shared Unknown string instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using ValriRa.system.model;

namespace ValriRa.common
{
    public static class SystemInfo
    {
        public static String Unknown = "unknown";

        #region 获取客户端的Mac地址

        /// <summary>
        /// Interfaces with an empty physical address are skipped. A hex string without colons, such
        /// as "0A1B2C3D4E5F", becomes "0A:1B:2C:3D:4E:5F": the regex appends ":" after every pair
        /// of characters, and the trailing colon is then removed.
        /// </summary>
        public static List<string> GetMacByNetworkInterface()
        {
            List<string> macList = new List<string>();
            NetworkInterface[] nicArr = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface ni in nicArr)
            {
                var s = ni.GetPhysicalAddress().ToString();
                if (string.IsNullOrEmpty(s)) continue;
                if (s.IndexOf(":") < 0)
                {
                    var s1 = Regex.Replace(s, ".{2}", "$0" + ":");
                    s = s1.Remove(s1.Length - 1);
                }

                macList.Add(s);
            }

            return macList;
        }

        #endregion

        #region 获取客户端的IP地址

        public static string GetClientLocalIPv4Address()
        {
            try
            {
                // Only the first resolved address is returned. Any exception, including one from
                // indexing an empty address list, yields Unknown.
                IPHostEntry ipHost = Dns.Resolve(Dns.GetHostName());
                IPAddress ipAddress = ipHost.AddressList[0];
                return ipAddress.ToString();
            }
            catch
            {
                return SystemInfo.Unknown;
            }
        }

        #endregion

        #region 获取客户端公网的IP地址

        public static string GetClientInternetIpAddress()
        {
            var getClientIPv4AddressUrl = SystemParam.Get("client_ip_url");

            // The configured value must be set and start with http (case ignored). Otherwise no
            // request is made.
            if (getClientIPv4AddressUrl == null || !getClientIPv4AddressUrl.ToLower().StartsWith("http")) return SystemInfo.Unknown;

            // The setting is read again here rather than reusing the checked variable. Success is
            // signalled by Code "1", and Data is then returned unchanged; any other code yields
            // Unknown.
            var getClientIPv4AddressResult = ByHttpClient.GetWithoutToken<string>(SystemParam.Get("client_ip_url"));

            if (getClientIPv4AddressResult.Code == "1")
            {
                return getClientIPv4AddressResult.Data;
            }

            return SystemInfo.Unknown;
        }

        #endregion
    }
}
