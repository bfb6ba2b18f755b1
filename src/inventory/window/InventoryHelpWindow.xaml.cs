/*
 * Help window that closes and reactivates its owner when a mouse button is released on ShadowGrid.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.inventory.window {
    /// <summary>
    /// InventoryHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryHelpWindow : Window {
        public InventoryHelpWindow(Window owner) {
            InitializeComponent();
            this.Owner = owner;
        }

        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e) {
            // Comparing e.Source ignores releases on controls placed inside the grid.
            if (Equals(e.Source, this.ShadowGrid)) {
                this.Close();
                this.Owner.Activate();
            }
        }
    }
}
