using System;
using System.Globalization;
using System.Windows.Data;

namespace ValriRa.common.convert
{
    /// <summary>
    /// Shows an amount with two decimals, e.g. 12.5 as "12.50"; null shows nothing.
    /// </summary>
    public class MoneyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return "";
            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString("0.00", CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
