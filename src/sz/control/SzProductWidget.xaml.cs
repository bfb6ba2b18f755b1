/*
 * A WPF user control that holds a Product in a dependency property and turns a click on its inner
 * button into its own bubbling Click routed event, so parent elements can handle clicks on any
 * widget.
 */
using System.Windows;
using System.Windows.Controls;
using ValriRa.product.model;

namespace ValriRa.sz.control
{
    /// <summary>
    /// SzProductWidget.xaml 的交互逻辑
    /// </summary>
    public partial class SzProductWidget : UserControl
    {
        /// <summary>
        /// Bubble routing lets one handler on a container catch Click from many widgets, using the
        /// event source to tell which one was clicked.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SzProductWidget));

        public event RoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register(nameof(Product), typeof(Product), typeof(SzProductWidget), new PropertyMetadata(default(Product), OnProductChanged));

        public SzProductWidget()
        {
            InitializeComponent();
        }

        public Product Product
        {
            get { return (Product) GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }

        private static void OnProductChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Marking the button's event handled after raising ClickEvent means ancestors see only the
        /// widget's Click, not a second, inner button click as well.
        /// </summary>
        private void Button_OnClick(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            e.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
