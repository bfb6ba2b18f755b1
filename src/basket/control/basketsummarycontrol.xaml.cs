/*
 * Shows a small summary card for one deposit record. Setting Basket binds its grid to the record
 * and relabels the card for return documents. Its three buttons raise bubbling routed events that
 * an ancestor handles. Each click is ignored while no basket is set, and ShowHideButtons shows or
 * hides all three buttons together.
 */
using System.Windows;
using ValriRa.common;
using ValriRa.common.byenum;
using ValriRa.common.cache;
using ValriRa.common.utils;

namespace ValriRa.basket.control
{
    /// <summary>
    /// 收押金台面上的一个小块
    /// </summary>
    public partial class BasketSummaryControl
    {
        public BasketSummaryControl()
        {
            InitializeComponent();
        }

        private model.Basket _basket;

        public model.Basket Basket
        {
            get { return _basket; }
            set
            {
                _basket = value;
                MainGrid.DataContext = _basket;
                // Only TY and XTTY change the label; for other types, or null, the text is left as
                // it currently is, including a label set by an earlier return basket.
                if (_basket != null && (_basket.DocumentType == "TY" || _basket.DocumentType == "XTTY"))
                { //退筐
                    BasketTextBlock.Text = "退筐:";
                }
            }
        }

        /// <summary>
        /// Bubble routing lets a parent panel hosting many cards handle ZFClick with one handler;
        /// the event source is this control, so the handler can read its Basket.
        /// </summary>
        public static readonly RoutedEvent ZFClickEvent = EventManager.RegisterRoutedEvent("ZFClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BasketSummaryControl));
        public event RoutedEventHandler ZFClick
        {
            add { AddHandler(ZFClickEvent, value); }
            remove { RemoveHandler(ZFClickEvent, value); }
        }

        public static readonly RoutedEvent PrintClickEvent = EventManager.RegisterRoutedEvent("PrintClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BasketSummaryControl));
        public event RoutedEventHandler PrintClick
        {
            add { AddHandler(PrintClickEvent, value); }
            remove { RemoveHandler(PrintClickEvent, value); }
        }

        private void ZFButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Without a record there is nothing to act on, so no event is raised.
            if (Basket == null)
                return;
            RaiseEvent(new RoutedEventArgs(ZFClickEvent, this));
        }

        public static readonly RoutedEvent XGClickEvent = EventManager.RegisterRoutedEvent("XGClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(BasketSummaryControl));
        public event RoutedEventHandler XGClick
        {
            add { AddHandler(XGClickEvent, value); }
            remove { RemoveHandler(XGClickEvent, value); }
        }

        private void BasketSummaryControl_OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void PrintButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Basket == null)
                return;
            RaiseEvent(new RoutedEventArgs(PrintClickEvent, this));
        }

        private void XGButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Basket == null)
                return;
            RaiseEvent(new RoutedEventArgs(XGClickEvent, this));
        }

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
                // Hidden keeps the buttons' layout space, so the card does not resize when the
                // buttons are toggled.
                PrintButton.Visibility = Visibility.Hidden;
                ZfButton.Visibility = Visibility.Hidden;
                ModifyButton.Visibility = Visibility.Hidden;
            }
        }
    }
}
