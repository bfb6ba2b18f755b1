using System;
using System.Globalization;
using System.Windows.Data;
using ValriRa.common.utils;

namespace ValriRa.common.convert
{
    /// <summary>
    /// Shows an amount as money text with two decimals (12.5 -> "12.50"); a null amount shows empty.
    /// </summary>
    public class MoneyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return "";
            return MathCalculateUtil.RoundAsStringWithDecimalExactly(System.Convert.ToDecimal(value), 2);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
