/*
 * Shows a help window tied to its owner, which closes when a click lands on the shadow backdrop
 * and gives focus back to the owner.
 */
using System.Windows;
using System.Windows.Input;

namespace ValriRa.settings.window
{
    /// <summary>
    /// PrintHelpWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PrintHelpWindow : Window
    {
        public PrintHelpWindow(Window owner)
        {
            InitializeComponent();
            Owner = owner;
        }

        private void PrintHelpWindow_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clicks released on controls inside the grid carry a different source, so they leave
            // the window open.
            if (Equals(e.Source, ShadowGrid))
            {
                // The owner is activated before closing so that focus goes back to it.
                Owner.Activate();
                Close();
            }
        }
    }
}
