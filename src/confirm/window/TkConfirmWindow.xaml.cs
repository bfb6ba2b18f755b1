/*
 * Shows a modal confirm dialog for an amount, lets the user pick one payment mode from a group of
 * buttons, and reports the choice through the ConfirmButtonClick delegate. ShowDialog puts a shade
 * window between the caller's window and this dialog, and DoClose later activates the caller's
 * window and closes both. The selected button's Uid is the payment-mode value handed to the
 * callback. The callback's print argument is always false here, while the print checkbox
 * separately writes its state to PrintConfig under a key chosen by the VIP flag.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ValriRa.common.utils;
using ValriRa.customize;
using ValriRa.main.window;
using ValriRa.print.model;

namespace ValriRa.confirm.window
{
    /// <summary>
    /// TkConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TkConfirmWindow : Window
    {
        //自定义一个 委托(用于刷新数据用的)
        public delegate void ConfirmButtonClickEvent(string payMode, decimal money, string desc, bool isPrint);

        //定义一个 委托 的 具体方法
        public ConfirmButtonClickEvent ConfirmButtonClick;
        //支付方式选择按钮(默认现金)
        private ByButton _selectPayModeButton;
        //默认边框颜色(选中的颜色)
        private static readonly SolidColorBrush SelectedBorderBrush = new SolidColorBrush(Color.FromRgb(253, 88, 96));
        //选中 背景颜色
        private static readonly SolidColorBrush SelectedBackground = new SolidColorBrush(Color.FromRgb(255, 237, 238));
        //没有选中 边框颜色
        private static readonly SolidColorBrush UnSelectedBorderBrush = new SolidColorBrush(Color.FromRgb(192, 192, 192));
        //没有选中 背景颜色
        private static readonly SolidColorBrush UnSelectedBackground = new SolidColorBrush(Color.FromRgb(254, 254, 254));
        //参数
        private readonly bool _isVip;
        /// <summary>
        /// Kept from the constructor; no shown member reads it.
        /// </summary>
        private readonly string _id;
        /// <summary>
        /// The unrounded amount passed to the callback; the text block only shows a two-decimal
        /// string of it.
        /// </summary>
        private readonly decimal _money;
        //蒙版窗口
        private ShadeWindow _shadeWindow;

        /// <summary>
        /// The size is a multiple of the BasicFontSize resource, which must be a double for the
        /// cast to work; a size of 14 gives a 392 by 280 window.
        /// </summary>
        public TkConfirmWindow(Window owner, decimal money, bool isVip, string id)
        {
            InitializeComponent();
            this.Owner = owner;
            double i = (double) Application.Current.Resources["BasicFontSize"];
            _isVip = isVip;
            _id = id;
            this.Width = i * 28;
            this.Height = i * 20;
            _money = money;
            MoneyTextBlock.Text = MathCalculateUtil.RoundAsStringWithDecimalExactly(money, 2);
            // A button must be selected here, because PayMode_Button_Click reads
            // _selectPayModeButton's brushes and would fail on null.
            _selectPayModeButton = PayModeXj;
            _selectPayModeButton.BorderBrush = SelectedBorderBrush;
            _selectPayModeButton.Background = SelectedBackground;
            // Only non-VIP dialogs get a different title; VIP dialogs keep the title set in XAML.
            if (!isVip)
            {
                TitleTextBlock.Text = "平账";
            }

        }

        private void HeaderGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void LeftButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose(); //退出
        }

        /// <summary>
        /// The window and shade close before the callback runs. The description box object still
        /// exists afterwards, so its text can be read.
        /// </summary>
        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose(); //退出 
            if (ConfirmButtonClick != null)
                ConfirmButtonClick(_selectPayModeButton.Uid, _money, DescriptionTextBox.Text, false);
        }

        /// <summary>
        /// This hides Window.ShowDialog rather than overriding it, so it runs only through a
        /// TkConfirmWindow-typed reference. Through a plain Window reference no shade is made, and
        /// DoClose would then close the caller's own window. It blocks until the dialog closes.
        /// </summary>
        public new void ShowDialog()
        {
            _shadeWindow = new ShadeWindow();
            _shadeWindow.Owner = Owner;
            _shadeWindow.Show();
            // Re-parenting to the shade is what lets DoClose reach both the shade (Owner) and the
            // caller's window (Owner.Owner).
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// Needs ShowDialog to have run first, since Owner is expected to be the shade window.
        /// </summary>
        private void DoClose()
        {
            //关闭前，激活当前窗口的 父窗口
            var ownerWindow = Owner.Owner;
            if (ownerWindow != null)
            {
                ownerWindow.Activate();
            }
            this.Close();               //关闭当前窗口 
            Owner.Close();              //同时关闭 阴影窗口
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DoClose(); //退出
        }

        private void PayMode_Button_Click(object sender, RoutedEventArgs e)
        {
            var item = (ByButton)sender;
            // Clicking the button that is already selected does nothing; otherwise the new button
            // gets the selected brushes and the old one the unselected brushes.
            if (_selectPayModeButton == item)
            {
                return;
            }
            item.BorderBrush = SelectedBorderBrush;
            item.Background = SelectedBackground;
            _selectPayModeButton.BorderBrush = UnSelectedBorderBrush;
            _selectPayModeButton.Background = UnSelectedBackground;
            _selectPayModeButton = item;
        }

        /// <summary>
        /// Reads the live Enter key state, not e.Key, so any key pressed while Enter is held also
        /// confirms.
        /// </summary>
        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // 回车键，执行窗口确定事件
            if (Keyboard.IsKeyDown(Key.Enter))
            {
                // Null arguments are fine, since RightButton_Click never reads them.
                RightButton_Click(null, null);
            }
        }

        private void TkConfirmWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void PrintCheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            // The key depends on the VIP flag, and the value is "1" when checked and "0" when
            // unchecked.
            PrintConfig.Set(_isVip ? "print_vip_js" : "print_supplier_js", "1");
        }

        private void PrintCheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            PrintConfig.Set(_isVip ? "print_vip_js" : "print_supplier_js", "0");
        }
    }
}
