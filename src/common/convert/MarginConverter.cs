/*
 * Builds a Thickness from a space-separated list of numbers given as the converter parameter, with
 * each number scaled by the BasicFontSize resource. The bound value is ignored.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ValriRa.common.convert
{
    public class MarginConverter : IValueConverter
    {
        /// <summary>
        /// The font size is read from the resources on first use and then kept for the life of the
        /// process, so a later change to BasicFontSize is not seen.
        /// </summary>
        static double FW = -1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (FW < 0)
            {
                FW = (double) Application.Current.Resources["BasicFontSize"];
            }
            
            if (parameter == null) return new Thickness(0);
            // Numbers are split on single spaces and parsed with the current culture. With a font
            // size of 12, "1" gives 12 on all sides.
            var r = ((string) parameter).Split(' ');
            if (r.Length == 1)
            {
                return new Thickness(System.Convert.ToDouble(r[0])*FW);
            }


            // The first number sets left and right and the second sets top and bottom. With a font
            // size of 12, "1 2" gives Thickness(12, 24, 12, 24).
            if (r.Length == 2)
            {
                var t = System.Convert.ToDouble(r[0])*FW;
                var b = System.Convert.ToDouble(r[1])*FW;
                return new Thickness(t, b, t, b);
            }

            // Three numbers give left, then top and bottom together, then right.
            if (r.Length == 3)
            {
                var b = System.Convert.ToDouble(r[1])*FW;
                return new Thickness(System.Convert.ToDouble(r[0])*FW, b, System.Convert.ToDouble(r[2])*FW, b);
            }

            // Four numbers are left, top, right and bottom, in Thickness constructor order.
            if (r.Length == 4)
            {
                return new Thickness(System.Convert.ToDouble(r[0])*FW,
                    System.Convert.ToDouble(r[1])*FW,
                    System.Convert.ToDouble(r[2])*FW,
                    System.Convert.ToDouble(r[3])*FW);
            }

            // More than four numbers give a zero margin.
            return new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           return null;
        }
    }
}
