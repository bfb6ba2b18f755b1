/*
 * Shows a help window over its owner that closes when its ShadowGrid is clicked, then returns
 * focus to the owner.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.vip.window {
    /// <summary>
    /// VipListHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class VipListWindowHelp : Window {
        public VipListWindowHelp(Window owner) {
            InitializeComponent();
            this.Owner = owner;
        }


        private void Window_OnMouseUp(object sender, MouseButtonEventArgs e) {
            // Comparing e.Source means a click on an element inside ShadowGrid, which becomes the
            // source instead, leaves the window open.
            if (object.Equals(e.Source, ShadowGrid)) {
                this.Close();
                this.Owner.Activate();
            }
        }
    }
}
