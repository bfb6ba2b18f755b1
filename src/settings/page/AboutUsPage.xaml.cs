/*
 * Loads contact details from the t_system_param key/value table into a SettingsModel and binds it
 * as the page's DataContext. The constructor queues this load on the page's dispatcher, so the
 * query and the binding run on the UI thread.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Threading.Tasks;
using System.Windows.Controls;
using ValriRa.app;
using ValriRa.common;
using ValriRa.settings.model;
using ValriRa.system.model;

namespace ValriRa.settings.page
{
    /// <summary>
    /// AboutUsPage.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsPage : Page
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public AboutUsPage()
        {
            InitializeComponent();
            Task.Run(() => { this.Dispatcher.Invoke(this.PageLoad); });
        }

        /// <summary>
        /// 页面加载
        /// </summary>
        private void PageLoad()
        {
            SettingsModel settings = new SettingsModel();
            List<SystemParam> sphList = SqliteHelper.Instance.Query<SystemParam>("select * from t_system_param", new SQLiteParameter[0]);
            if (sphList != null && sphList.Count > 0)
            {
                Dictionary<string, string> spDic = new Dictionary<string, string>(sphList.Count);
                foreach (SystemParam sp in sphList)
                {
                    // A repeated key makes Add throw here, outside the try block below, so the
                    // exception is not logged by it.
                    spDic.Add(sp.Key, sp.Value);
                }
                // A missing key throws at its line, so fields before it keep their values, later
                // ones stay unset, and the error is logged.
                try
                {
                    settings.CompanyName = spDic["company_name"];
                    settings.Username = spDic["username"];
                    settings.CompanyTelphone = spDic["telephone"];
                    settings.CompanyQq = spDic["qq"];
                    settings.CompanyWechat = spDic["wechat"];
                    settings.CompanyEmail = spDic["email"];
                    settings.CompanyAddress = spDic["address"];
                }
                catch (System.Exception e)
                {
                    App.log.Error(e.Message);
                    App.log.Error(e.StackTrace);
                }
            }
            // Runs even when the table returns no rows, binding an unfilled model.
            this.DataContext = settings;
        }
    }
}
