/*
 * Shows a modal dialog that shows a message, takes a description, and reports it through
 * ZfButtonClick with a reuse flag. The right button passes false and the center button passes
 * true. Enter and Escape give the same results from the keyboard. As with the shade pattern,
 * ShowDialog inserts a shade window as owner and DoClose closes the dialog and the shade together.
 */
using System.Windows;
using System.Windows.Input;
using ValriRa.main.window;

namespace ValriRa.confirm.window
{
    /// <summary>
    /// ZfWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ZfWindow
    {
        //自定义一个 委托(用于刷新数据用的)
        public delegate void ZfButtonClickEvent(string desc, bool reuse);
        //定义一个 委托 的 具体方法
        public ZfButtonClickEvent ZfButtonClick;
        //蒙版窗口
        private ShadeWindow _shadeWindow;

        public ZfWindow(string confirmMessage, Window owner)
        {
            InitializeComponent();
            ConformMsgTextBlock.Text = confirmMessage;
            Owner = owner;
            // The size comes from the BasicFontSize resource, which must be a double; a size of 14
            // gives 322 by 224.
            double i = (double)Application.Current.Resources["BasicFontSize"];
            this.Width = i * 23;
            this.Height = i * 16;

            DescriptionTextBox.Focus();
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
        /// Closes first, then passes the description with reuse false to any handler.
        /// </summary>
        private void RightButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose(); //退出 
            if (ZfButtonClick != null)
                ZfButtonClick(DescriptionTextBox.Text, false);
        }

        /// <summary>
        /// Hides Window.ShowDialog, so the shade is created only when called through a
        /// ZfWindow-typed reference. DoClose depends on Owner being that shade.
        /// </summary>
        public new void ShowDialog()
        {
            
            _shadeWindow = new ShadeWindow();
            _shadeWindow.Owner = Owner;
            _shadeWindow.Show();
            Owner = _shadeWindow;
            base.ShowDialog();
        }

        /// <summary>
        /// Owner.Owner is the caller's window, which gets focus back before this dialog and its
        /// shade close.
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

        private void Window_OnLoaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Checks e.Key, so only the key that raised this event counts.
        /// </summary>
        private void Window_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Enter voids without reuse, Esc closes.
            if (e.Key == Key.Enter)
            {
                RightButton_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                DoClose();
            }
        }

        /// <summary>
        /// Same as the right button, but it reports reuse as true.
        /// </summary>
        private void CenterButton_Click(object sender, RoutedEventArgs e)
        {
            DoClose(); //退出 
            if (ZfButtonClick != null)
                ZfButtonClick(DescriptionTextBox.Text, true);
        }
    }
}
