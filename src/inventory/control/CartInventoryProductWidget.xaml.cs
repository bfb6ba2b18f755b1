/*
 * A cart row control for one InventoryProduct, set through the Product dependency property.
 * Clicking its remove image clears the product's AfterCount and raises a bubbling Remove event, so
 * an ancestor can drop the row. A bubbling Change event is also registered for parents to
 * subscribe to.
 */
using System.Windows;
using System.Windows.Controls;
using ValriRa.inventory.model;

namespace ValriRa.inventory.control
{
    /// <summary>
    /// CartInventoryProductWidget.xaml 的交互逻辑
    /// </summary>
    public partial class CartInventoryProductWidget : UserControl
    {
        /// <summary>
        /// Bubble routing lets one handler on an ancestor list serve Remove from every row.
        /// </summary>
        public static readonly RoutedEvent RemoveEvent =
            EventManager.RegisterRoutedEvent("Remove", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CartInventoryProductWidget));

        public event RoutedEventHandler Remove
        {
            add { AddHandler(RemoveEvent, value); }
            remove { RemoveHandler(RemoveEvent, value); }
        }

        public static readonly RoutedEvent ChangeEvent =
            EventManager.RegisterRoutedEvent("Change", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CartInventoryProductWidget));

        public event RoutedEventHandler Change
        {
            add { AddHandler(ChangeEvent, value); }
            remove { RemoveHandler(ChangeEvent, value); }
        }

        public CartInventoryProductWidget()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Product defaults to null; each change is routed to OnProductChanged.
        /// </summary>
        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof(InventoryProduct), typeof(CartInventoryProductWidget),
                new PropertyMetadata(null, OnProductChanged));

        public InventoryProduct Product
        {
            get { return (InventoryProduct)GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }


        private static void OnProductChanged(object sender, DependencyPropertyChangedEventArgs args)
        {

        }

        private void RemoveImage_Click(object sender, RoutedEventArgs e)
        {
            // AfterCount is cleared before the event is raised, so Remove handlers already see the
            // product with no counted value.
            Product.AfterCount = null;
            RaiseEvent(new RoutedEventArgs(RemoveEvent, this));
            // Stops the inner click from bubbling further; only Remove continues up the tree.
            e.Handled = true;
        }
    }
}
