/*
 * Carries the key pressed for an order action with a routed WPF event.
 */
using System.Windows;

namespace ValriRa.customize
{
    public class DigitEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// 单据操作的按键（数字流程中的编辑，删除等）
        /// </summary>
        private ByKeyBoard key;

        public DigitEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
        /// <summary>
        /// Holds the ByKeyBoard value the handler reads.
        /// </summary>
        public ByKeyBoard Key
        {
            get { return key; }
            set { key = value; }
        }
    }
}
