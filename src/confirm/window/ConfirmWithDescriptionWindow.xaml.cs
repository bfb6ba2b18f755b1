using System.Windows;
using System.Windows.Input;
using ValriRa.main.window;

namespace ValriRa.confirm.window
{
    /// <summary>
    /// ConfirmWithDescriptionWindow.xaml 的交互逻辑: ZfWindow without its void-and-reuse choice;
    /// confirming hands the typed description to SubmitButtonClick.
    /// </summary>
    public partial class ConfirmWithDescriptionWindow : Window
    {
        public delegate void SubmitButtonClickEvent(string description);
        public SubmitButtonClickEvent SubmitButtonClick;
        //蒙版窗口
        private ShadeWindow _shadeWindow;

        public ConfirmWithDescriptionWindow(string title, Window owner)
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
            // Closes first, then reports the description, as ZfWindow does.
            DoClose();
            if (SubmitButtonClick != null)
                SubmitButtonClick(DescriptionTextBox.Text);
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
            DescriptionTextBox.Focus();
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
