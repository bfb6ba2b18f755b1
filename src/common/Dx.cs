/*
 * Converts an amount string to Chinese capital money words. MoneyToUpper parses and rounds the
 * amount, splits it into yuan, jiao and fen, and hands the integer part to IntegerToUpper.
 * IntegerToUpper walks the digits from the left, adding place units within each four-digit group
 * and a group unit after each group that held a digit.
 */
using System;
using System.Globalization;

namespace ValriRa.common
{
    /// <summary>
    /// 金额大写: a money amount in Chinese capital figures, as written on receipts.
    /// </summary>
    public class Dx
    {
        private static readonly string[] Digits = { "零", "壹", "贰", "叁", "肆", "伍", "陆", "柒", "捌", "玖" };
        private static readonly string[] Units = { "", "拾", "佰", "仟" };
        private static readonly string[] SectionUnits = { "", "万", "亿", "万亿" };

        /// <summary>
        /// "1005.30" -> "壹仟零伍元叁角整", "0.05" -> "伍分", "-12" -> "负壹拾贰元整". The amount is rounded to
        /// fen (half away from zero); text that is no number gives "".
        /// </summary>
        public static string MoneyToUpper(string money)
        {
            decimal value;
            if (string.IsNullOrWhiteSpace(money) ||
                !decimal.TryParse(money.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out value))
            {
                return "";
            }
            value = Math.Round(value, 2, MidpointRounding.AwayFromZero);
            var sign = value < 0 ? "负" : "";
            value = Math.Abs(value);
            var integer = decimal.Truncate(value);
            // After rounding to two places, the fraction times 100 is a whole number of fen: 12.34
            // gives cents 34, jiao 3 and fen 4.
            var cents = (int)((value - integer) * 100);
            var jiao = cents / 10;
            var fen = cents % 10;

            if (integer == 0 && cents == 0) return "零元整";

            var result = "";
            if (integer > 0)
            {
                result = IntegerToUpper(integer.ToString("0", CultureInfo.InvariantCulture)) + "元";
            }
            if (jiao > 0)
            {
                result += Digits[jiao] + "角";
            }
            if (fen > 0)
            {
                // A zero between yuan and fen is spoken, so 5.05 gives 伍元零伍分.
                if (jiao == 0 && integer > 0) result += "零";
                result += Digits[fen] + "分";
            }
            else
            {
                result += "整";
            }
            return sign + result;
        }

        private static string IntegerToUpper(string digits)
        {
            var result = "";
            var pendingZero = false;
            var sectionHasDigit = false;
            for (var i = 0; i < digits.Length; i++)
            {
                var d = digits[i] - '0';
                var pos = digits.Length - 1 - i;
                if (d == 0)
                {
                    // Zeros only set a flag, so a run of zeros becomes a single 零 before the next
                    // nonzero digit and trailing zeros give none: 1005 becomes 壹仟零伍.
                    pendingZero = true;
                }
                else
                {
                    if (pendingZero) result += "零";
                    pendingZero = false;
                    sectionHasDigit = true;
                    result += Digits[d] + Units[pos % 4];
                }
                if (pos % 4 == 0 && pos > 0)
                {
                    // The group unit is added only if its group had a digit, so 100000000 gives 壹亿
                    // with no 万 after it.
                    if (sectionHasDigit) result += SectionUnits[Math.Min(pos / 4, SectionUnits.Length - 1)];
                    sectionHasDigit = false;
                }
            }
            return result;
        }
    }
}
