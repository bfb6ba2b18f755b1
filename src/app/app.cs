/*
 * Starts the WPF application as a single instance and prepares its environment before any window
 * opens. The constructor takes a named mutex and initialises the SQLite helper. It then makes sure
 * a MAC address is stored in the system parameter table and subscribes to dispatcher exceptions.
 * OnExit later closes the TimeInterval singleton and disconnects the MQTT client.
 * ValidateMacAddressAndReturn reads and writes through ParamCacheUtils, and SetSelfStarting adds
 * or removes a Run registry entry so the program starts with Windows.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using ValriRa.common;
using ValriRa.common.cache;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace ValriRa.app
{
    ///	<summary>
    ///	Interaction logic for App.xaml
    ///	</summary>
    public partial class App : Application
    {
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Held for the life of the App instance and named after the assembly's product name, so
        /// every running copy of the program asks for the same mutex.
        /// </summary>
        private Mutex _mutex;

        public App()
        {
            bool isNew;
            // Indexing with [0] requires the assembly to carry an AssemblyProductAttribute;
            // without one this throws before any mutex exists.
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0];
            _mutex = new Mutex(false, productAttribute.Product, out isNew);

            // isNew is false when another process already created a mutex with this name;
            // returning right after Shutdown keeps the second copy from touching the database.
            if (!isNew)
            {
                MessageBox.Show("程序已经运行，请勿重复启动！");
                Shutdown();
                return;
            }

            SqliteHelper.Instance.Init();
            // An empty result means no network interface reported a MAC address; Shutdown is
            // requested, but the constructor still goes on to attach the exception handler.
            if (String.IsNullOrEmpty(ValidateMacAddressAndReturn()))
            {
                Shutdown();
            }

            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Only logs; e.Handled stays false, so WPF still treats the exception as unhandled
            // after it is recorded.
            log.Error(e.Exception.Message);
            log.Error(e.Exception.StackTrace);
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Stops the shared timer and the MQTT connection before the base class finishes the
            // exit sequence.
            TimeInterval.GetInstance().Close();
            ByMqttClient.Disconnect();
            base.OnExit(e);
        }

        /// <summary>
        /// 获取并验证本机的mac地址
        /// </summary>
        public static String ValidateMacAddressAndReturn()
        {
            // Once a value is stored under key mac in t_system_param it is returned as it stands,
            // and the detected list only decides whether to fail when empty; on first run the
            // first detected address is saved and returned.
            List<String> macs = SystemInfo.GetMacByNetworkInterface();
            if (macs == null || macs.Count == 0)
            {
                MessageBox.Show("检测不到mac地址！");
                return null;
            }
            String value = ParamCacheUtils.Get("mac", "t_system_param");
            if (!String.IsNullOrWhiteSpace(value))
            { //已经初始化了
            }
            else
            {
                value = macs[0];
                ParamCacheUtils.Set("mac", value, "t_system_param");
            }
            return value;
        }

        /// <summary>
        /// 设置开机自动启动
        /// </summary>
        /// <param name="exeName">可执行文件的名称</param>
        public bool SetSelfStarting(bool started, string exeName)
        {
            // Declared outside the try so the outer catch can close it if an exception happens
            // after it was opened.
            RegistryKey key = null;
            try
            {
                String path = System.Windows.Forms.Application.ExecutablePath;
                //如果以后不在原来的目录了  直接删除key 重新设置就可以了 
                key = Registry.CurrentUser.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                // When the current user's Run key cannot be opened, the machine-wide Run key under
                // LocalMachine is created or opened instead.
                if (key == null)
                {
                    //如果该项不存在的话，则创建该子项
                    key = Registry.LocalMachine.CreateSubKey(
                        @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
                }

                if (started)
                {
                    try
                    {
                        // The default -1 stands for a missing entry: obj.ToString() then gives
                        // "-1", so nothing is deleted before writing. Example: stored C:\a\x.exe
                        // and current C:\b\x.exe, so the old value is deleted and the new path
                        // written; if they match, nothing is written.
                        var obj = key.GetValue(exeName, -1);
                        if (!obj.ToString().Equals(path))
                        {
                            if (!obj.ToString().Equals("-1"))
                            {
                                key.DeleteValue(exeName);
                            }
                            key.SetValue(exeName, path);
                        }
                        key.Close();
                    }
                    catch (Exception e)
                    {
                        log.Error(e.Message);
                        log.Error(e.StackTrace);
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // DeleteValue throws when exeName is absent, which lands in the catch
                        // below and returns false.
                        key.DeleteValue(exeName);
                        key.Close();
                    }
                    catch (Exception e)
                    {
                        log.Error(e.Message);
                        log.Error(e.StackTrace);
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                if (key != null)
                {
                    key.Close();
                }
                return false;
            }
        }


    }
}
