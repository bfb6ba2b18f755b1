using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ValriRa.main.window;

namespace ValriRa.confirm.window
{
    /// <summary>
    /// MessageWindow.xaml 的交互逻辑: the common prompt. showCancel adds the cancel button of a
    /// choice; showClose adds the close button in the header.
    /// </summary>
    public partial class MessageWindow : Window
    {
        public delegate void ConfirmButtonClickEvent();
        public ConfirmButtonClickEvent ConfirmButtonClick;
        private ShadeWindow _shadeWindow;
        /// <summary>
        /// DoClose treats Owner as the shade until ShowDialog sets this flag.
        /// </summary>
        private bool _showShadow = true;
        private double _x;

        public MessageWindow(string message, bool showCancel, bool showClose, Window owner, MessageType type = MessageType.Info)
        {
            InitializeComponent();
            Owner = owner;
            // Width follows BasicFontSize like BackSaleSuccessWindow; the height follows the text.
            double fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 21;
            MinHeight = fontSize * 10;
            MessageTextBlock.Text = message;
            // A collapsed button takes no room, so a single confirm button fills the row.
            CancelButton.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;
            CloseButton.Visibility = showClose ? Visibility.Visible : Visibility.Collapsed;
            // Info and any unlisted value show the orange "!".
            switch (type)
            {
                case MessageType.Success:
                    TypeTextBlock.Text = "✔";
                    TypeTextBlock.Foreground = Brushes.Green;
                    break;
                case MessageType.Error:
                    TypeTextBlock.Text = "✖";
                    TypeTextBlock.Foreground = Brushes.Red;
                    break;
                case MessageType.Choice:
                    TypeTextBlock.Text = "?";
                    TypeTextBlock.Foreground = Brushes.Orange;
                    break;
                default:
                    TypeTextBlock.Text = "!";
                    TypeTextBlock.Foreground = Brushes.Orange;
                    break;
            }
        }

        /// <summary>
        /// 确定按钮文字
        /// </summary>
        public string ConfirmButtonText
        {
            // This is set-only and must be written before ShowDialog, which blocks until the
            // dialog closes.
            set { ConfirmButton.Content = value; }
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
            // Closes first, then notifies, as BackSaleSuccessWindow does.
            DoClose();
            if (ConfirmButtonClick != null)
                ConfirmButtonClick();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void DoClose()
        {
            // With a shade, Owner is the shade and Owner.Owner the caller's window.
            if (_showShadow)
            {
                // Owner.Owner is the caller's window; it is activated before both closes so focus
                // returns to it.
                if (Owner.Owner != null)
                {
                    Owner.Owner.Activate();
                }
                Close();
                Owner.Close();
            }
            else
            {
                // Without a shade the caller's window is Owner itself, and nothing else is closed.
                if (Owner != null)
                {
                    Owner.Activate();
                }
                Close();
            }
        }

        /// <summary>
        /// 显示对话框. x moves the dialog right (left when negative) of its centred place.
        /// </summary>
        public void ShowDialog(bool shadowInOwner = false, bool showShadow = true, double x = 0)
        {
            _showShadow = showShadow;
            _x = x;
            if (showShadow)
            {
                //灰色遮罩
                _shadeWindow = new ShadeWindow();
                _shadeWindow.Owner = Owner;
                // With shadowInOwner the shade is given the owner's bounds in Normal state, so it
                // covers only the owner. Otherwise it keeps its own size and state.
                if (shadowInOwner)
                {
                    //灰色遮罩遮住owner
                    _shadeWindow.WindowState = WindowState.Normal;
                    // The bounds are read from Owner before it is replaced by the shade below, so
                    // this order matters.
                    _shadeWindow.Top = Owner.Top;
                    _shadeWindow.Left = Owner.Left;
                    _shadeWindow.Width = Owner.Width;
                    _shadeWindow.Height = Owner.Height;
                }
                _shadeWindow.Show();
                // This must come after the shade is shown, so the dialog opens above it.
                Owner = _shadeWindow;
            }
            base.ShowDialog();
        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The offset is applied once, after loading, so it shifts the dialog from the place it
            // opened at. An x of -50 moves it 50 units left.
            Left += _x;
            ConfirmButton.Focus();
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter confirms, Esc closes without confirming.
            if (e.Key == Key.Enter)
            {
                // Handled stops the key from going any further up the tree.
                e.Handled = true;
                RightButton_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                DoClose();
            }
        }
    }
}
