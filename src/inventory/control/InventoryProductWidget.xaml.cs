/*
 * A product tile control bound to one InventoryProduct through the Product dependency property. It
 * turns a click on its inner button into its own bubbling Click routed event, so an ancestor can
 * tell which tile, and therefore which product, was chosen.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ValriRa.inventory.model;
using ValriRa.tenant.model;

namespace ValriRa.inventory.control
{
    /// <summary>
    /// InventoryProductWidget.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryProductWidget : UserControl
    {
        /// <summary>
        /// A custom routed Click, registered on this control type, so handlers attached at a parent
        /// receive it from any tile.
        /// </summary>
        public static readonly RoutedEvent ClickEvent =
            EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(InventoryProductWidget));

        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        #region private SolidColorBrush _gray = new SolidColorBrush(Color.FromRgb(241, 241, 241));

        /// <summary>
        /// A light gray brush created separately for each widget instance.
        /// </summary>
        private SolidColorBrush _gray = new SolidColorBrush(Color.FromRgb(241, 241, 241));

        #endregion

        public InventoryProductWidget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Product defaults to null; changes are passed to OnProductChanged.
        /// </summary>
        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof(InventoryProduct), typeof(InventoryProductWidget),
                new PropertyMetadata(null, OnProductChanged));
        public InventoryProduct Product
        {
            get { return (InventoryProduct)GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }

        private static void OnProductChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            
        }

        private void Button_OnClick(object sender, RoutedEventArgs e)
        {
            // The widget itself is the event source, so handlers can read its Product instead of
            // receiving the inner button.
            RaiseEvent(new RoutedEventArgs(ClickEvent, this));
            // Marks the button's own click handled, so only the widget's Click keeps bubbling.
            e.Handled = true;
        }
    }
}
