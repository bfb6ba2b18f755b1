using System.Windows.Controls;

namespace ValriRa.customize
{
    /// <summary>
    /// NoResourceControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoResourceControl : UserControl
    {
        public NoResourceControl()
        {
            InitializeComponent();
        }
    }
}
