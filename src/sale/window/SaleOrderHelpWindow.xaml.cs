/*
 * Shows a help window owned by another window, and closes it, reactivating the owner, when a mouse
 * button is released directly on ShadowGrid.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.sale.window
{
    public partial class SaleOrderHelpWindow : Window
    {
        public SaleOrderHelpWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }
        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releases over elements inside ShadowGrid report those elements as Source, so they
            // leave the window open.
            if (Equals(e.Source , ShadowGrid ))
            {
                Owner.Activate();
                Close();
            }
        }
    }
}
