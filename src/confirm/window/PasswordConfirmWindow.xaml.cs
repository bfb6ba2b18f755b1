using System.Windows;
using System.Windows.Input;
using ValriRa.common.utils;
using ValriRa.main.window;
using ValriRa.system.model;

namespace ValriRa.confirm.window
{
    /// <summary>
    /// PasswordConfirmWindow.xaml 的交互逻辑: asks the shop password again before a risky step.
    /// ConfirmButtonClick is raised only when the MD5 of the input equals the stored password.
    /// </summary>
    public partial class PasswordConfirmWindow : Window
    {
        public delegate void ConfirmButtonClickEvent();
        public ConfirmButtonClickEvent ConfirmButtonClick;
        //蒙版窗口
        private ShadeWindow _shadeWindow;

        public PasswordConfirmWindow(Window owner, string title)
        {
            InitializeComponent();
            TitleTextBlock.Text = title;
            Owner = owner;
            // Same size as ZfWindow: 322 by 224 with a BasicFontSize of 14.
            double i = (double)Application.Current.Resources["BasicFontSize"];
            Width = i * 23;
            Height = i * 16;
        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(PasswordBox.Password))
            {
                new MessageWindow("请输入密码！", false, false, this, MessageType.Info).ShowDialog(false, true, 0);
                PasswordBox.Focus();
                return;
            }
            // The stored shop password is the MD5 the login sent.
            if (Md5Utils.Md5Encrypt(PasswordBox.Password) != SystemParam.Get(SystemParam.TenantPassword))
            {
                new MessageWindow("密码错误！", false, false, this, MessageType.Error).ShowDialog(false, true, 0);
                PasswordBox.Clear();
                PasswordBox.Focus();
                return;
            }
            DoClose();
            if (ConfirmButtonClick != null)
                ConfirmButtonClick();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// Shows the shade over the owner, then this dialog over the shade.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow();
            _shadeWindow.Owner = Owner;
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        private void DoClose()
        {
            //关闭前，激活当前窗口的 父窗口
            var ownerWindow = Owner.Owner;
            if (ownerWindow != null)
            {
                ownerWindow.Activate();
            }
            Close();               //关闭当前窗口
            Owner.Close();         //同时关闭 阴影窗口
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Focus();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter confirms, Esc closes.
            if (e.Key == Key.Enter)
            {
                RightButton_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                DoClose();
            }
        }
    }
}
