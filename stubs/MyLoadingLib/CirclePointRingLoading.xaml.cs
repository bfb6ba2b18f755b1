// Stand-in for the MyLoadingLib control library (no package serves it): code-behind of the spinning ring in
// CirclePointRingLoading.xaml; the turning is a storyboard there.
namespace MyLoadingLib
{
    public partial class CirclePointRingLoading
    {
        public CirclePointRingLoading()
        {
            InitializeComponent();
        }
    }
}
