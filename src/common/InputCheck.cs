using System.Text;
using System.Text.RegularExpressions;

namespace ValriRa.common
{
    /// <summary>
    /// Checks for typed text: key filters of the text boxes and the register/supply forms.
    /// </summary>
    public class InputCheck
    {
        /// <summary>
        /// Normalises typed amount text to a form Convert.ToDecimal accepts: only digits and the
        /// first point are kept, a leading point gets a "0" ("." -> "0.", "a1.2.3" -> "1.23") and
        /// leading zeros go ("007" -> "7"). Null or empty text comes back unchanged.
        /// </summary>
        public static string MakeDecimalValue(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            var sb = new StringBuilder();
            var hasPoint = false;
            foreach (var c in value)
            {
                if (c >= '0' && c <= '9')
                {
                    sb.Append(c);
                }
                else if (c == '.' && !hasPoint)
                {
                    hasPoint = true;
                    sb.Append(c);
                }
            }
            var result = sb.ToString();
            while (result.Length > 1 && result[0] == '0' && result[1] != '.')
            {
                result = result.Substring(1);
            }
            if (result.StartsWith(".")) result = "0" + result;
            return result;
        }

        /// <summary>
        /// Whether input may be typed into a number box holding text: digits always, a point only
        /// when the text has none yet.
        /// </summary>
        public static bool NumberCheck(string text, string input)
        {
            if (input == ".") return text == null || !text.Contains(".");
            return NatureNumberCheck(input);
        }

        /// <summary>
        /// Digits only (at least one).
        /// </summary>
        public static bool NatureNumberCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^[0-9]+$");
        }

        /// <summary>
        /// Digits and Latin letters only (at least one).
        /// </summary>
        public static bool NatureNumberAndLetterCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^[0-9A-Za-z]+$");
        }

        /// <summary>
        /// An account name: a letter first, then letters and digits (the length is checked by the caller).
        /// </summary>
        public static bool UserNameCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^[A-Za-z][A-Za-z0-9]*$");
        }

        /// <summary>
        /// A mainland mobile number: 11 digits starting with 1.
        /// </summary>
        public static bool MobilePhoneCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^1[0-9]{10}$");
        }

        /// <summary>
        /// Chinese characters, letters and digits only (car numbers, batch names).
        /// </summary>
        public static bool NameCheck(string text)
        {
            return text != null && Regex.IsMatch(text, "^[\u4e00-\u9fa5A-Za-z0-9]+$");
        }
    }
}
