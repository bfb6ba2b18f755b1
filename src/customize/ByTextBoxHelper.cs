/*
 * Attached properties that add select-all-on-focus and numeric input filtering to text boxes from
 * XAML. Setting SelectAllWhenGotFocus to true wires three handlers that work together. While the
 * box is unfocused, a mouse press is swallowed and replaced by a focus call, so the click cannot
 * move the caret and undo the select-all. The press handler is removed once focus arrives and
 * added back when focus leaves. NumericType attaches key and text-input filters, and the Numeric
 * filter also reads DecimalPlaces on every keystroke.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ValriRa.common;

namespace ValriRa.customize
{
    public class ByTextBoxHelper
    {
        /// <summary>
        /// Defaults to false. The change callback subscribes or unsubscribes the handlers, so the
        /// behaviour follows the property value.
        /// </summary>
        public static readonly DependencyProperty SelectAllWhenGotFocusProperty =
            DependencyProperty.RegisterAttached("SelectAllWhenGotFocus", typeof(bool), typeof(ByTextBoxHelper),
                new FrameworkPropertyMetadata(false, OnSelectAllWhenGotFocusChanged));

        public static bool GetSelectAllWhenGotFocus(TextBoxBase d)
        {
            return (bool) d.GetValue(SelectAllWhenGotFocusProperty);
        }

        public static void SetSelectAllWhenGotFocus(TextBoxBase d, bool value)
        {
            d.SetValue(SelectAllWhenGotFocusProperty, value);
        }

        private static void OnSelectAllWhenGotFocusChanged(DependencyObject dependency,
            DependencyPropertyChangedEventArgs e)
        {
            if (dependency is TextBoxBase)
            {
                TextBoxBase tb = (TextBoxBase) dependency;
                bool newVal = (bool) e.NewValue;
                if (newVal)
                {
                    tb.PreviewMouseDown += TextBoxPreviewMouseDown;
                    tb.GotFocus += TextBoxOnGotFocus;
                    tb.LostFocus += TextBoxOnLostFocus;
                }
                else
                {
                    tb.PreviewMouseDown -= TextBoxPreviewMouseDown;
                    tb.GotFocus -= TextBoxOnGotFocus;
                    tb.LostFocus -= TextBoxOnLostFocus;
                }
            }
        }

        private static void TextBoxOnGotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                var tb = (TextBoxBase) sender;
                tb.SelectAll();

                // Once focused, later clicks must reach the box normally so the user can place the
                // caret inside the selected text.
                tb.PreviewMouseDown -= TextBoxPreviewMouseDown;

            }
        }

        private static void TextBoxPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                var tb = (TextBoxBase) sender;
                // Focus raises GotFocus, which selects all. Marking the press handled stops the
                // click from collapsing that selection.
                tb.Focus();
                e.Handled = true;
            }
        }

        private static void TextBoxOnLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBoxBase)
            {
                var tb = (TextBoxBase) sender;
                // Re-arms the press interception so the next click from outside again selects
                // everything.
                tb.PreviewMouseDown += TextBoxPreviewMouseDown;
            }
        }
        public static readonly DependencyProperty NumericTypeProperty =
            DependencyProperty.RegisterAttached("NumericType", typeof(NumericType), typeof(ByTextBoxHelper),
                new FrameworkPropertyMetadata(NumericType.None, OnNumericTypeChanged));

        /// <summary>
        /// Numeric and NatureNumber each add a key filter plus their own text filter. Any other
        /// value removes all three handlers.
        /// </summary>
        private static void OnNumericTypeChanged(DependencyObject dependency, DependencyPropertyChangedEventArgs e)
        {
            if (dependency is TextBoxBase)
            {
                var textBox = (TextBoxBase)dependency;
                var type = (NumericType)e.NewValue;
                if (NumericType.Numeric == type)
                {
                    textBox.PreviewKeyDown += TextBox_OnPreviewKeyDown;
                    textBox.PreviewTextInput += TextBox_PreviewTextInput_Numeric;
                }
                else if (NumericType.NatureNumber == type)
                {
                    textBox.PreviewKeyDown += TextBox_OnPreviewKeyDown;
                    textBox.PreviewTextInput += TextBox_PreviewTextInput_NatureNumber;
                }
                else
                {
                    textBox.PreviewKeyDown -= TextBox_OnPreviewKeyDown;
                    textBox.PreviewTextInput -= TextBox_PreviewTextInput_Numeric;
                    textBox.PreviewTextInput -= TextBox_PreviewTextInput_NatureNumber;
                }
            }
        }
        public static NumericType GetNumericType(TextBoxBase d)
        {
            return (NumericType)d.GetValue(NumericTypeProperty);
        }

        public static void SetNumericType(TextBoxBase d, NumericType value)
        {
            d.SetValue(NumericTypeProperty, value);
        }
        private static void TextBox_PreviewTextInput_Numeric(object sender, TextCompositionEventArgs e)
        {
            var input = (TextBox)sender;
            var text = input.Text;

            var pass = InputCheck.NumberCheck(text, e.Text);

            // A rejected dot is still allowed if the text that would remain after replacing the
            // selection has no dot. For example, "12.5" with ".5" selected leaves "12", so the dot
            // passes.
            if (!pass && e.Text == ".")
            {
                //处理小数的情况
                var index = input.SelectionStart;
                var temp = text.Substring(0, index) + text.Substring(index + input.SelectionLength);
                if (!temp.Contains("."))
                {
                    pass = true;
                }
            }

            if (pass)
            {
                var index = input.SelectionStart;
                // Builds the text as it would look after this input. A typed "0" that would create
                // a leading zero is refused: "0" plus "0" gives "00", which fails, while "0" alone
                // or "0.x" passes.
                var temp = text.Substring(0, index) + e.Text + text.Substring(index + input.SelectionLength);
                if (e.Text == "0"
                    && temp.StartsWith("0")
                    && !temp.StartsWith("0.")
                    && temp != "0")
                {
                    pass = false;
                }
            }


            if (!pass)
            {
                e.Handled = true;
                return;
            }
            else
            {
                // The digit limit is checked only when a dot already exists, so typing the dot
                // itself is never limited here. With DecimalPlaces 2, typing "1" at the end of
                // "3.14" gives "3.141", which has three digits after the dot and is rejected.
                if (text.Contains("."))
                {
                    //处理小数的情况
                    var index = input.SelectionStart;
                    text = text.Substring(0, index) + e.Text + text.Substring(index + input.SelectionLength);
                    if (text.Contains(".") && text.Substring(text.IndexOf(".") + 1).Length > GetDecimalPlaces(input))
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
        }

        private static void TextBox_PreviewTextInput_NatureNumber(object sender, TextCompositionEventArgs e)
        {
            // The decision depends only on the typed characters, never on the text already in the
            // box.
            e.Handled = !InputCheck.NatureNumberCheck(e.Text);
        }

        private static void TextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Spaces are blocked at the key stage rather than in the text-input filters.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        /// <summary>
        /// Defaults to two digits after the dot. It has no change callback and is read only when
        /// the Numeric filter runs, so a new value applies from the next keystroke.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.RegisterAttached("DecimalPlaces", typeof(int), typeof(ByTextBoxHelper),
                new FrameworkPropertyMetadata(2));
        public static int GetDecimalPlaces(TextBoxBase d)
        {
            return (int)d.GetValue(DecimalPlacesProperty);
        }

        public static void SetDecimalPlaces(TextBoxBase d, int value)
        {
            d.SetValue(DecimalPlacesProperty, value);
        }
    }
}
