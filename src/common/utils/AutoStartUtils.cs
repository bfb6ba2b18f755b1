using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;
using ValriRa.app;

namespace ValriRa.common.utils
{
    /// <summary>
    /// 开机自动启动: an entry named after the program under the Windows Run key.
    /// </summary>
    public class AutoStartUtils
    {
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// Whether the Run key App.SetSelfStarting writes to (the user's, else the machine's) has
        /// an entry named appName.
        /// </summary>
        public static bool IsExistKey(string appName)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(RunKey) ?? Registry.LocalMachine.OpenSubKey(RunKey))
            {
                return key != null && key.GetValue(appName) != null;
            }
        }

        /// <summary>
        /// Adds (start) or removes the Run entry of this program through App.SetSelfStarting, under
        /// the exe name without ".exe", as the settings page looks it up.
        /// </summary>
        public static bool SetMeStart(bool start)
        {
            var appName = Process.GetCurrentProcess().MainModule.ModuleName;
            if (appName.EndsWith(".exe"))
            {
                appName = appName.Substring(0, appName.Length - 4);
            }
            return ((App)Application.Current).SetSelfStarting(start, appName);
        }
    }
}
