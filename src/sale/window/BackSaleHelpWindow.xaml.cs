/*
 * Shows help over an owner window; releasing the mouse on its shadow grid reactivates the owner
 * and closes the help.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.sale.window
{
    /// <summary>
    /// BackSaleHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BackSaleHelpWindow : Window
    {
        public BackSaleHelpWindow(Window owner)
        {
            this.InitializeComponent();
            Owner = owner;
        }

        private void PrintHelpWindow_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks inside the help content report a different source, so they leave the window
            // open.
            if (object.Equals(e.Source, this.ShadowGrid))
            {
                Owner.Activate();
                this.Close();
            }

        }
    }
}
