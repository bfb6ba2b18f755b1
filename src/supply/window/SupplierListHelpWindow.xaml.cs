/*
 * A help window owned by the given window that closes and returns focus to its owner when a mouse
 * button is released over ShadowGrid.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.supply.window {
    /// <summary>
    /// SupplierListHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SupplierListHelpWindow : Window {
        public SupplierListHelpWindow(Window owner) {
            this.InitializeComponent();
            this.Owner = owner;
        }

        

        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e) {
            // Clicks on child elements report a different Source, so they leave the window open.
            if (object.Equals(e.Source, this.ShadowGrid)) {
                this.Owner.Activate();
                this.Close();
            }
        }


    }
}
