/*
 * Help window tied to an owner window; releasing a mouse button on the shadow grid reactivates the
 * owner and closes the help window.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.sale.window
{
    /// <summary>
    /// BdSaleHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BdSaleHelpWindow : Window
    {
        public BdSaleHelpWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;

        }

        private void PrintHelpWindow_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releases over content inside the grid report another source, so the window stays
            // open.
            if (Equals(e.Source, ShadowGrid))
            {
                Owner.Activate();
                Close();
            }
        }
    }
}
