/*
 * Maps a document type code string to the brush used to display it, for one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace ValriRa.common.convert
{
    public class DocumentTypeBrushConverter : IValueConverter
    {
        /// <summary>
        /// Created once per converter instance, so every binding that uses the same instance shares
        /// these two brushes.
        /// </summary>
        private Brush _srBrush = new SolidColorBrush(Color.FromRgb(0xFF, 0x98, 0x2E));
        private Brush _zcBrush = new SolidColorBrush(Color.FromRgb(0, 128, 0));
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a string or null, because any other type fails this cast.
            var type = (String)value;
            if (!String.IsNullOrEmpty(type))
            {
                // Codes are grouped in fours: two map to Orange, two to Gray, and three each map
                // to the two custom brushes. Matching is exact and case-sensitive.
                switch (type)
                {
                    case "XS":
                    case "JH":
                        return Brushes.Orange;
                    case "XT":
                    case "JT":
                        return Brushes.Gray;
                    case "ZC":
                    case "XTTY":
                    case "TY":
                        return _zcBrush;
                    case "SR":
                    case "XSSY":
                    case "SY":
                        return _srBrush;
                }
            }
            // Null, empty and unrecognised codes all fall back to Gray.
            return Brushes.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
