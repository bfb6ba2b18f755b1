using System;

namespace ValriRa.common.utils
{
    /// <summary>
    /// Money and weight arithmetic: rounding half away from zero (4.445 -> 4.45, -4.445 -> -4.45)
    /// and the text forms shown on screens and receipts.
    /// </summary>
    public class MathCalculateUtil
    {
        public static decimal Round(decimal value, int digits)
        {
            return Math.Round(value, digits, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Rounded, without trailing zeros: 2.50 with 1 digit gives "2.5", 3.00 gives "3".
        /// </summary>
        public static string RoundAsString(decimal value, int digits)
        {
            return Round(value, digits).ToString(digits > 0 ? "0." + new string('#', digits) : "0");
        }

        /// <summary>
        /// Rounded and always with exactly that many decimals: 12.5 gives "12.50", 3 gives "3.00".
        /// </summary>
        public static string RoundAsStringWithDecimalExactly(decimal value, int digits = 2)
        {
            return Round(value, digits).ToString("F" + digits);
        }

        public static string ToString(decimal value, string format)
        {
            return value.ToString(format);
        }

        /// <summary>
        /// A null value gives an empty string.
        /// </summary>
        public static string ToString(decimal? value, string format)
        {
            return value.HasValue ? ToString(value.Value, format) : "";
        }
    }
}
