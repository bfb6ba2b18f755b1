/*
 * Carries an Ml string with a routed WPF event, and Ml is null until it is assigned.
 */
using System.Windows;

namespace ValriRa.customize
{
    public class MlEventArgs : RoutedEventArgs
    {
        private string ml;

        public MlEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
        public string Ml
        {
            get { return ml; }
            set { ml = value; }
        }

    }
}
