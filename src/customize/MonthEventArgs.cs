/*
 * Routed event arguments that carry the MonthModel a MonthControl hands to MonthClick handlers.
 */
using System.Windows;

namespace ValriRa.customize
{
    public class MonthEventArgs : RoutedEventArgs
    {
        public MonthEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        private MonthModel uc;

        public MonthModel MonthModel
        {
            get { return uc; }
            set { uc = value; }
        }
    }
}
