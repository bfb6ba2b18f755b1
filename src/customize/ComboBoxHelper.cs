/*
 * Declares an attached string property, IconText, that XAML can set on any element and read back
 * through the static get and set pair.
 */
using System.Windows;

namespace ValriRa.customize
{
    public class ComboBoxHelper : DependencyObject
    {
        /// <summary>
        /// The default is an empty string, so GetIconText returns "" rather than null for elements
        /// where it was never set.
        /// </summary>
        public static readonly DependencyProperty IconTextProperty =
            DependencyProperty.RegisterAttached("IconText", typeof(string), typeof(ComboBoxHelper),
                new UIPropertyMetadata(""));

        public static string GetIconText(DependencyObject obj)
        {
            return (string)obj.GetValue(IconTextProperty);
        }

        public static void SetIconText(DependencyObject obj, string value)
        {
            obj.SetValue(IconTextProperty, value);
        }
    }
}
