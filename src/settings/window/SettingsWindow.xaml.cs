using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using ValriRa.customize;
using ValriRa.main.window;
using ValriRa.settings.page;

namespace ValriRa.settings.window
{
    /// <summary>
    /// SettingsWindow.xaml 的交互逻辑: 账户、打印、关于我们, one page at a time in the frame. Each page
    /// is made on its first visit and kept, so the printer list is read once per opening.
    /// </summary>
    public partial class SettingsWindow : Window
    {
        //蒙版窗口
        private ShadeWindow _shadeWindow;

        private AccountPage _accountPage;

        private PrintPage _printPage;

        private AboutUsPage _aboutUsPage;

        private ByButton _selectedButton;

        /// <summary>
        /// Size follows BasicWidth: 45 by 32 units, 900 by 640 with 20.
        /// </summary>
        public SettingsWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
            double basicWidth = (double)Application.Current.Resources["BasicWidth"];
            Width = basicWidth * 45;
            Height = basicWidth * 32;
            ShowPage(AccountButton);
        }

        /// <summary>
        /// Highlights the button (red style as on the print page) and shows its page.
        /// </summary>
        private void ShowPage(ByButton button)
        {
            if (_selectedButton == button) return;
            if (_selectedButton != null)
            {
                _selectedButton.Style = (Style)Application.Current.Resources["ButtonGrayBorderStyle"];
            }
            button.Style = (Style)Application.Current.Resources["ButtonRedBorderStyle"];
            _selectedButton = button;

            Page page;
            if (button == PrintButton)
            {
                page = _printPage ?? (_printPage = new PrintPage(this));
            }
            else if (button == AboutUsButton)
            {
                page = _aboutUsPage ?? (_aboutUsPage = new AboutUsPage());
            }
            else
            {
                page = _accountPage ?? (_accountPage = new AccountPage(this));
            }
            ContentFrame.Content = page;
        }

        /// <summary>
        /// Pages change only through the three buttons; the frame's back/forward keys would show a
        /// page other than the highlighted one.
        /// </summary>
        private void ContentFrame_OnNavigating(object sender, NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back || e.NavigationMode == NavigationMode.Forward)
            {
                e.Cancel = true;
            }
        }

        private void AccountButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(AccountButton);
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(PrintButton);
        }

        private void AboutUsButton_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(AboutUsButton);
        }

        /// <summary>
        /// The print help overlay covers this window; a click on it closes it.
        /// </summary>
        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            new PrintHelpWindow(this)
            {
                WindowStartupLocation = WindowStartupLocation.Manual,
                Left = Left,
                Top = Top,
                Width = ActualWidth,
                Height = ActualHeight
            }.ShowDialog();
        }

        /// <summary>
        /// Shows the shade over the owner, then this window over the shade.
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

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DoClose();
            }
        }
    }
}
