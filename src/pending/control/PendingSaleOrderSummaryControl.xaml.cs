/*
 * Shows one held sale and turns its four button clicks into routed events. Assigning PendingSale
 * rebinds the grid, and a null value hides it. Each button handler raises its event only while a
 * held sale is bound. The events bubble, so an ancestor window can attach handlers and read the
 * bound sale from the control.
 */
using System.Windows;
using ValriRa.pending.model;
using ValriRa.tenant.model;

namespace ValriRa.pending.control
{
    /// <summary>
    /// 挂单单据台面：显示选中的挂单，按钮发出打印、修改、作废、收银事件，由挂单窗口处理
    /// </summary>
    public partial class PendingSaleOrderSummaryControl
    {
        public PendingSaleOrderSummaryControl()
        {
            InitializeComponent();
        }

        private PendingSale _pendingSale;

        /// <summary>
        /// Setting this rebinds MainGrid; null blanks it and hides the buttons.
        /// </summary>
        public PendingSale PendingSale
        {
            get { return _pendingSale; }
            set
            {
                _pendingSale = value;
                MainGrid.DataContext = _pendingSale;
                // The extra-charge label is read from TenantConfig on every assignment, so a
                // changed name shows at the next selection.
                ExtraTitle.Text = TenantConfig.GetExtraName() + ":";
                // Hidden keeps the grid's layout space, so the control does not change size when
                // it is cleared.
                MainGrid.Visibility = _pendingSale == null ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// Each event bubbles with the control as its source, so a handler can cast the source back
        /// and read its PendingSale.
        /// </summary>
        public static readonly RoutedEvent PrintClickEvent = EventManager.RegisterRoutedEvent("PrintClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PendingSaleOrderSummaryControl));
        public event RoutedEventHandler PrintClick
        {
            add { AddHandler(PrintClickEvent, value); }
            remove { RemoveHandler(PrintClickEvent, value); }
        }

        public static readonly RoutedEvent XGClickEvent = EventManager.RegisterRoutedEvent("XGClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PendingSaleOrderSummaryControl));
        public event RoutedEventHandler XGClick
        {
            add { AddHandler(XGClickEvent, value); }
            remove { RemoveHandler(XGClickEvent, value); }
        }

        public static readonly RoutedEvent ZFClickEvent = EventManager.RegisterRoutedEvent("ZFClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PendingSaleOrderSummaryControl));
        public event RoutedEventHandler ZFClick
        {
            add { AddHandler(ZFClickEvent, value); }
            remove { RemoveHandler(ZFClickEvent, value); }
        }

        public static readonly RoutedEvent CashierClickEvent = EventManager.RegisterRoutedEvent("CashierClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PendingSaleOrderSummaryControl));
        public event RoutedEventHandler CashierClick
        {
            add { AddHandler(CashierClickEvent, value); }
            remove { RemoveHandler(CashierClickEvent, value); }
        }

        private void PrintButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicks with no held order bound raise nothing.
            if (PendingSale == null)
                return;
            RaiseEvent(new RoutedEventArgs(PrintClickEvent, this));
        }

        private void XGButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (PendingSale == null)
                return;
            RaiseEvent(new RoutedEventArgs(XGClickEvent, this));
        }

        private void ZFButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (PendingSale == null)
                return;
            RaiseEvent(new RoutedEventArgs(ZFClickEvent, this));
        }

        private void CashierButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (PendingSale == null)
                return;
            RaiseEvent(new RoutedEventArgs(CashierClickEvent, this));
        }
    }
}
