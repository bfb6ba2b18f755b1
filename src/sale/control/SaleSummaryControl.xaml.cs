/*
 * Shows one sale's summary by binding MainGrid to the Sale object. It turns clicks on the print,
 * modify and void buttons into three bubbling routed events for a parent to handle. Each click
 * handler does nothing while no sale is set.
 */
using System.Windows;
using System.Windows.Controls;
using ValriRa.sale.model;

namespace ValriRa.sale.control
{
    /// <summary>
    /// 销售单据的摘要及打印、修改、作废按钮（同 BasketSummaryControl、VipSzSummaryControl）
    /// </summary>
    public partial class SaleSummaryControl : UserControl
    {
        /// <summary>
        /// Registered once per type. Bubbling lets a handler on an ancestor, such as a list or
        /// window holding many summaries, catch clicks from any of them.
        /// </summary>
        public static readonly RoutedEvent ZfClickEvent = EventManager.RegisterRoutedEvent("ZfClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SaleSummaryControl));

        public event RoutedEventHandler ZfClick
        {
            add { AddHandler(ZfClickEvent, value); }
            remove { RemoveHandler(ZfClickEvent, value); }
        }

        public static readonly RoutedEvent PrintClickEvent = EventManager.RegisterRoutedEvent("PrintClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SaleSummaryControl));

        public event RoutedEventHandler PrintClick
        {
            add { AddHandler(PrintClickEvent, value); }
            remove { RemoveHandler(PrintClickEvent, value); }
        }

        public static readonly RoutedEvent XgClickEvent = EventManager.RegisterRoutedEvent("XgClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SaleSummaryControl));

        public event RoutedEventHandler XgClick
        {
            add { AddHandler(XgClickEvent, value); }
            remove { RemoveHandler(XgClickEvent, value); }
        }

        private Sale _sale;

        public Sale Sale
        {
            get { return _sale; }
            set
            {
                // Setting Sale rebinds the grid's DataContext, so assigning a new sale refreshes
                // every bound field, and null leaves the bindings with no source.
                _sale = value;
                MainGrid.DataContext = _sale;
            }
        }

        public SaleSummaryControl()
        {
            InitializeComponent();
        }

        private void ZfButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Sale == null) return;
            // The event's source is this control, so a handler can reach the clicked sale through
            // e.Source.
            RaiseEvent(new RoutedEventArgs(ZfClickEvent, this));
        }

        private void PrintButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Sale == null) return;
            RaiseEvent(new RoutedEventArgs(PrintClickEvent, this));
        }

        private void XgButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Sale == null) return;
            RaiseEvent(new RoutedEventArgs(XgClickEvent, this));
        }

        public void ShowHideButtons(bool show)
        {
            // Hidden keeps the buttons' layout space, so the summary does not shift when they are
            // hidden.
            var visibility = show ? Visibility.Visible : Visibility.Hidden;
            PrintButton.Visibility = visibility;
            ModifyButton.Visibility = visibility;
            ZfButton.Visibility = visibility;
        }
    }
}
