/*
 * A CheckBox subclass that makes WPF look up a default style keyed to its own type instead of
 * CheckBox's.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValriRa.customize
{
    public class ByCheckBox2 : CheckBox
    {
        static ByCheckBox2()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ByCheckBox2), new FrameworkPropertyMetadata(typeof(ByCheckBox2)));
        }
    }
}
