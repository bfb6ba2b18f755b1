/*
 * Shows one supply order's figures by making it the data context of MainGrid. Its void, print and
 * modify buttons are turned into the routed events ZFClick, PrintClick and XGClick. The events
 * bubble, so any ancestor element can handle them. While no order is set, the clicks raise
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;
using ValriRa.supply.model;

namespace ValriRa.supply.control
{
    /// <summary>
    /// Header of one supply order (SupplyOrderPage): its figures and the print, modify and void
    /// buttons, raised as bubbling routed events.
    /// </summary>
    public partial class SupplySummaryControl : UserControl
    {
        /// <summary>
        /// Each event is registered once for the type; the add and remove accessors below attach
        /// handlers to it, so code and XAML can subscribe by the CLR event name.
        /// </summary>
        public static readonly RoutedEvent ZFClickEvent = EventManager.RegisterRoutedEvent("ZFClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SupplySummaryControl));

        public event RoutedEventHandler ZFClick
        {
            add { AddHandler(ZFClickEvent, value); }
            remove { RemoveHandler(ZFClickEvent, value); }
        }

        public static readonly RoutedEvent PrintClickEvent = EventManager.RegisterRoutedEvent("PrintClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SupplySummaryControl));

        public event RoutedEventHandler PrintClick
        {
            add { AddHandler(PrintClickEvent, value); }
            remove { RemoveHandler(PrintClickEvent, value); }
        }

        public static readonly RoutedEvent XGClickEvent = EventManager.RegisterRoutedEvent("XGClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SupplySummaryControl));

        public event RoutedEventHandler XGClick
        {
            add { AddHandler(XGClickEvent, value); }
            remove { RemoveHandler(XGClickEvent, value); }
        }

        private Supply _supplyOrder;

        /// <summary>
        /// Every set rebinds the header, so setting null and then the same order again shows its
        /// changed figures.
        /// </summary>
        public Supply SupplyOrder
        {
            get { return _supplyOrder; }
            set
            {
                _supplyOrder = value;
                // DataContext is set even to null, which clears every binding in the grid.
                MainGrid.DataContext = _supplyOrder;
            }
        }

        public SupplySummaryControl()
        {
            InitializeComponent();
        }

        private void ZFButton_OnClick(object sender, RoutedEventArgs e)
        {
            // With no order shown the click is dropped, so handlers can rely on SupplyOrder being
            // set.
            if (SupplyOrder == null) return;
            // The control itself is passed as the source, so handlers see it as e.Source rather
            // than the inner button.
            RaiseEvent(new RoutedEventArgs(ZFClickEvent, this));
        }

        private void PrintButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (SupplyOrder == null) return;
            RaiseEvent(new RoutedEventArgs(PrintClickEvent, this));
        }

        private void XGButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (SupplyOrder == null) return;
            RaiseEvent(new RoutedEventArgs(XGClickEvent, this));
        }
    }
}
