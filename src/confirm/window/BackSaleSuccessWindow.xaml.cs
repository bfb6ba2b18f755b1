/*
 * Shows a small dialog with a confirm button and, depending on the constructor, a title and an
 * optional close button. It is sized from the app's font resource. ShowDialog can first show a
 * grey ShadeWindow over the owner and then make that shade the dialog's owner, so the chain
 * becomes original window → shade → dialog. DoClose relies on that chain: with the shade it
 * activates the owner's owner and closes both the dialog and the shade; without it, it activates
 * the owner and closes only the dialog. The confirm button and the Enter key close the dialog
 * first and then invoke ConfirmButtonClick.
 */
using System.Windows;
using System.Windows.Input;
using ValriRa.main.window;

namespace ValriRa.confirm.window
{
    /// <summary>
    /// BackSaleSuccessWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BackSaleSuccessWindow : Window
    {
        public delegate void ConfirmButtonClickEvent();
        public ConfirmButtonClickEvent ConfirmButtonClick;
        private ShadeWindow _shadeWindow;
        public BackSaleSuccessWindow(bool showClose,Window owner):this(owner)
        {
            CloseButton.Visibility = showClose ? Visibility.Visible : Visibility.Collapsed;
        }
        public BackSaleSuccessWindow(string title,bool showClose, Window owner) : this(owner)
        {
            Title1 = title;
            CloseButton.Visibility = showClose ? Visibility.Visible : Visibility.Collapsed;
        }
        /// <summary>
        /// Starts true, and ShowDialog overwrites it; DoClose reads it to decide whether the
        /// current Owner is a shade that must also close.
        /// </summary>
        bool _showShadow=true;
        private BackSaleSuccessWindow(Window owner)
        {
            InitializeComponent();
            //设置为所有者
            Owner = owner;
            // Throws if the BasicFontSize resource is missing or not a double. Example: font size
            // 16 gives a 336 × 200 window.
            double fontSize = (double)Application.Current.Resources["BasicFontSize"];
            Width = fontSize * 21;
            Height = fontSize * 12.5;
        }

        public string Title1
        {
            set
            {
                TitleLabel.Text = value;
            }
        }

        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing happens before the callback runs, so the callback sees the dialog and any
            // shade already closed.
            DoClose();
            if (ConfirmButtonClick != null)
                ConfirmButtonClick();
        }

        /// <summary>
        /// 拖动窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        private void DoClose()
        {
            if (_showShadow)
            {
                // Here Owner is the shade, so Owner.Owner is the window that was passed in.
                if (Owner.Owner != null)
                {
                    //当单据页面要激活
                    Owner.Owner.Activate();
                }
                //遮罩比窗口多一层，要关掉
                Close();
                //关掉窗体
                Owner.Close();
            }
            else
            {
                //不需要遮罩
                if (Owner != null)
                {
                    //当单据页面要激活
                    Owner.Activate();
                }
                Close();
            }
        }
        /// <summary>
        /// 显示对话框
        /// </summary>
        public void ShowDialog(bool shadowInOwner = false, bool showShadow = true)
        {
            _showShadow = showShadow;
            if (showShadow)
            {
                //灰色遮罩
                _shadeWindow = new ShadeWindow();
                // The shade is owned by the original window, which keeps the owner chain that
                // DoClose walks.
                _shadeWindow.Owner = Owner;
                if (shadowInOwner)
                {
                    //灰色遮罩遮住owner
                    _shadeWindow.WindowState = WindowState.Normal;
                    // Copies the owner's position and size so the shade covers only that window
                    // instead of opening in its default state.
                    _shadeWindow.Top = Owner.Top;
                    _shadeWindow.Left = Owner.Left;
                    _shadeWindow.Width = Owner.Width;
                    _shadeWindow.Height = Owner.Height;
                }
                _shadeWindow.Show();
                // Replacing Owner makes the dialog sit on top of the shade; DoClose later closes
                // this shade through Owner.
                Owner = _shadeWindow;
            }
            base.ShowDialog();

        }

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Centers only vertically on the primary screen, using the Height set in the
            // constructor; Left is left unchanged.
            this.Top = (SystemParameters.PrimaryScreenHeight - this.Height) / 2;
        }

        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                RightButton_Click(null, null);
            }
            // Every key is marked handled, whether or not it is Enter, so none reaches other
            // handlers.
            e.Handled = true;
        }
    }
}
