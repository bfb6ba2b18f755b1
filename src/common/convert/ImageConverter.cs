/*
 * Turns an image path from a binding into a frozen BitmapImage, loading it from the application's
 * Resources/images folder. Missing or empty paths use a packed default image. Each converter
 * instance caches images by their resolved path. Any exception is logged and makes the converter
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using ValriRa.app;

namespace ValriRa.common.convert
{
    public class ImageConverter : IValueConverter
    {
        /// <summary>
        /// Keyed only by resolved path, so the first decode width used for a file is the one later
        /// requests get back.
        /// </summary>
        private readonly Dictionary<string, BitmapImage> _dictionary = null;

        public ImageConverter()
        {
            try
            {
                _dictionary = new Dictionary<string, BitmapImage>();
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var path = (string) value;
                var isDefault = false;
                // The decode width is derived from the BasicWidth resource. With BasicWidth 5 it
                // is 50 pixels, or 100 when the parameter is "cashier_code".
                var decodePixelWidth = System.Convert.ToInt32((double) Application.Current.Resources["BasicWidth"] * 10);
                if (parameter !=null && (string) parameter == "cashier_code")
                    decodePixelWidth = System.Convert.ToInt32((double) Application.Current.Resources["BasicWidth"] * 20);
                if (string.IsNullOrEmpty(path))
                {
                    // With "cashier_code" an empty path gives no image at all instead of the
                    // default.
                    if (parameter != null && (string) parameter == "cashier_code")
                        return null;
                    path = "pack://application:,,,/Resources/images/default.png";
                    isDefault = true;
                }
                else
                {
                    // Only the text after the last '/' is kept. For example, "a/b/x.png" becomes
                    // BaseDirectory + "Resources/images/x.png", so any folders in the bound value
                    // are ignored.
                    path = "Resources/images/" + path.Substring(path.LastIndexOf("/") + 1);
                    path = AppDomain.CurrentDomain.BaseDirectory + path;
                    if (!File.Exists(path))
                    {
                        path = "pack://application:,,,/Resources/images/default.png";
                        isDefault = true;
                    }
                }
                
                if (_dictionary.ContainsKey(path)) return _dictionary[path];
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                // The default image is loaded at full size, while local files are downscaled to
                // the computed width during decoding.
                if (!isDefault)
                {
                    bitmapImage.UriSource = new Uri(path);
                    bitmapImage.DecodePixelWidth = decodePixelWidth;
                }
                else
                {
                    bitmapImage.UriSource = new Uri(path);
                }
                bitmapImage.EndInit();
                // Freezing makes the cached bitmap read-only, so the same instance can be shared
                // by several bindings.
                bitmapImage.Freeze();
                _dictionary[path] = bitmapImage;
                return bitmapImage;
            }
            catch (Exception ex)
            {
                App.log.Error(ex.Message);
                App.log.Error(ex.StackTrace);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
