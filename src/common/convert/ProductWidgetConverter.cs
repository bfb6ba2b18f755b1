/*
 * Provides two multi-value converters for a product widget. The first formats available inventory
 * as text. The second chooses a price font size from application resources.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ValriRa.common.utils;
using ValriRa.tenant.model;

namespace ValriRa.common.convert
{
    /// <summary>
    /// values[0] is the inventory and values[1] the frozen amount. Each must be a boxed decimal or
    /// null, and null counts as 0.
    /// </summary>
    public class ProductWidgetInventoryConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
            object parameter, CultureInfo culture)
        {
            var arg = parameter as string;
            // Parameter "1" shows the difference with the fixed suffix, and "2" uses the unit
            // returned by TenantConfig.GetProductWeightUnit. For example, 10 with 2.5 frozen is
            // formatted from 7.5. Any other parameter gives an empty string.
            if (arg == "1")
            {
                var inventory = (decimal?) values[0] ?? 0;
                var frozeInventory = (decimal?) values[1] ?? 0;
                if (frozeInventory == 0)
                    return "库存:" + MathCalculateUtil.ToString(inventory, "0.####") + "件";
                return  "库存:" + MathCalculateUtil.ToString(inventory-frozeInventory, "0.####")+ "件";
            }else if (arg == "2")
            {
                var inventory = (decimal?) values[0] ?? 0;
                var frozeInventory = (decimal?) values[1] ?? 0;
                if (frozeInventory == 0)
                    return "库存:" + MathCalculateUtil.ToString(inventory, "0.####") + TenantConfig.GetProductWeightUnit();
                return "库存:" + MathCalculateUtil.ToString(inventory - frozeInventory, "0.####") + TenantConfig.GetProductWeightUnit();
            }

            return "";
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            return null;
        }

    }

    public class ProductWidgetPriceFontSizeIMultiValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Both sizes are read when the converter is constructed, so the application resources must
        /// already contain these keys.
        /// </summary>
        private readonly double _basicFontSize = (double)Application.Current.Resources["BasicFontSize"];
        private readonly double _sFontSize4 = (double)Application.Current.Resources["SFontSize4"];

        public object Convert(object[] values, Type targetType,
            object parameter, CultureInfo culture)
        {
            var arg = parameter as string;
            // values[0] must be a boxed int or null, and null counts as 0.
            var specification = (int?) values[0] ?? 0;
            // Only parameter "1" together with a specification of 0 selects SFontSize4. Every
            // other combination uses BasicFontSize.
            if (arg == "1")
            {
                if (specification == 0)
                {
                    return _sFontSize4;
                }
            }

            return _basicFontSize;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            return null;
        }

    }
}
