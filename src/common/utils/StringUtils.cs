namespace ValriRa.common.utils
{
    public static class StringUtils
    {
        /// <summary>
        /// Null for null, empty or blank text; otherwise the text without surrounding spaces.
        /// </summary>
        public static string GetNullIfNullOrWhiteSpaceAndTrim(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
        }
    }
}
