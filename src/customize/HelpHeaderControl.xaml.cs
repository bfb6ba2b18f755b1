/*
 * Code-behind for a user control whose content is all defined in its XAML.
 */
using System.Windows.Controls;

namespace ValriRa.customize
{
    /// <summary>
    /// HelpHeaderControl.xaml 的交互逻辑
    /// </summary>
    public partial class HelpHeaderControl : UserControl
    {
        public HelpHeaderControl()
        {
            InitializeComponent();
        }
    }
}
