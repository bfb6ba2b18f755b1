namespace ValriRa.common.utils
{
    public class StringUtils
    {
        /// <summary>
        /// Null for null, empty or blank text; otherwise the text without surrounding spaces.
        /// </summary>
        public static string GetNullIfNullOrWhiteSpaceAndTrim(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }
    }
}
