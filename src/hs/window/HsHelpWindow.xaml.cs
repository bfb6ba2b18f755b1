/*
 * Owned window that closes on mouse-up over ShadowGrid and hands focus back to its owner.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.hs.window {
    public partial class HsHelpWindow {
        public HsHelpWindow(Window owner) {
            InitializeComponent();
            // Owner.Activate in the handler needs this to be non-null.
            Owner = owner;
        }

        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e) {
            if (Equals(e.Source, ShadowGrid)) {
                Close();
                Owner.Activate();
            }
        }
    }
}
