/*
 * Carries a decimal discount ratio with a routed WPF event.
 */
using System.Windows;

namespace ValriRa.customize
{
    public class DiscountEventArgs : RoutedEventArgs
    {
        private decimal _discountRatio;


        public DiscountEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }

        /// <summary>
        /// It stays 0 until it is set, and no range is checked.
        /// </summary>
        public decimal DiscountRatio
        {
            get { return _discountRatio; }
            set { _discountRatio = value; }
        }
    }

}
