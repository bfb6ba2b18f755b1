using System.Windows;

namespace ValriRa.main.window
{
    /// <summary>
    /// ShadeWindow.xaml 的交互逻辑: the grey shade shown under a dialog. It covers the screen
    /// (Maximized) unless the caller sets WindowState Normal and the owner's bounds.
    /// </summary>
    public partial class ShadeWindow : Window
    {
        public ShadeWindow()
        {
            InitializeComponent();
        }
    }
}
