/*
 * A help dialog owned by the given window that closes when the user clicks its shadow grid, then
 * hands focus back to that owner.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.supply.window
{
    /// <summary>
    /// 物资--代配送 --扫描帮助说明
    /// </summary>
    public partial class SupplyHelpWindow
    {
        public SupplyHelpWindow (Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        private void Window_OnMouseUp (object sender, MouseButtonEventArgs e)
        {
            // Comparing the routed event's Source means clicks on other elements inside the window
            // don't close it.
            if (Equals(e.Source, ShadowGrid))
            {
                Owner.Activate();
                Close();
            }
        }
    }
}
