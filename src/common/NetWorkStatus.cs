using System.Net.NetworkInformation;

namespace ValriRa.common
{
    /// <summary>
    /// Whether this machine has a network connection at all; ByHttpClient skips its requests when
    /// it has none.
    /// </summary>
    public class NetWorkStatus
    {
        public static bool IsConnect
        {
            get { return NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
