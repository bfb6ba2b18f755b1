/*
 * Summary panel for one VipSz record. It shows the record through data binding and reports button
 * presses as three bubbling routed events: ZFClick, PrintClick and XGClick. Assigning VipSz makes
 * it the DataContext of MainGrid. Each click handler raises its event only when a record is
 * assigned, so listeners can read VipSz from the control. ShowHideButtons toggles the three action
 * buttons together.
 */
using System.Windows;
using System.Windows.Controls;
using ValriRa.vip.model;


namespace ValriRa.vip.control
{
    public partial class VipSzSummaryControl : UserControl
    {
        /// <summary>
        /// Registered with Bubble routing, so handlers on any ancestor element can catch it, not
        /// only code holding this control.
        /// </summary>
        public static readonly RoutedEvent ZFClickEvent = EventManager.RegisterRoutedEvent("ZFClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VipSzSummaryControl));

        /// <summary>
        /// CLR wrapper over the routed event, so handlers attach with the usual += syntax.
        /// </summary>
        public event RoutedEventHandler ZFClick
        {
            add { this.AddHandler(ZFClickEvent, value); }
            remove { this.RemoveHandler(ZFClickEvent, value); }
        }

        public static readonly RoutedEvent PrintClickEvent = EventManager.RegisterRoutedEvent("PrintClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VipSzSummaryControl));

        public event RoutedEventHandler PrintClick
        {
            add { this.AddHandler(PrintClickEvent, value); }
            remove { this.RemoveHandler(PrintClickEvent, value); }
        }

        VipSz _vipSz;

        /// <summary>
        /// Setting a record rebinds MainGrid. Setting null clears its DataContext and makes the
        /// buttons raise nothing.
        /// </summary>
        public VipSz VipSz
        {
            get { return _vipSz; }
            set
            {
                _vipSz = value;
                MainGrid.DataContext = _vipSz;
            }
        }


        public VipSzSummaryControl()
        {
            InitializeComponent();
        }

        private void ZFButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored until a record is loaded, so a listener never receives an event
            // while VipSz is null.
            if (VipSz == null) return;
            // The control itself is the source, so handlers reach the record through the source
            // cast to VipSzSummaryControl.
            this.RaiseEvent(new RoutedEventArgs(ZFClickEvent, this));
        }

        public static readonly RoutedEvent XGClickEvent = EventManager.RegisterRoutedEvent("XGClick",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VipSzSummaryControl));

        public event RoutedEventHandler XGClick
        {
            add { this.AddHandler(XGClickEvent, value); }
            remove { this.RemoveHandler(XGClickEvent, value); }
        }


        private void PrintButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (VipSz == null) return;
            this.RaiseEvent(new RoutedEventArgs(PrintClickEvent, this));
        }

        private void XGButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (VipSz == null) return;
            this.RaiseEvent(new RoutedEventArgs(XGClickEvent, this));
        }


        /// <summary>
        /// Uses Collapsed rather than Hidden, so hidden buttons take no layout space.
        /// </summary>
        public void ShowHideButtons(bool show)
        {
            if (show)
            {
                PrintButton.Visibility = Visibility.Visible;
                ZfButton.Visibility = Visibility.Visible;
                ModifyButton.Visibility = Visibility.Visible;
            }
            else
            {
                PrintButton.Visibility = Visibility.Collapsed;
                ZfButton.Visibility = Visibility.Collapsed;
                ModifyButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
