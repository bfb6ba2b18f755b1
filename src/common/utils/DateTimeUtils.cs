using System;

namespace ValriRa.common.utils
{
    public class DateTimeUtils
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC; a time of unspecified kind is read as local time.
        /// </summary>
        public static long ConvertDateTimeToInt(DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
        }

        /// <summary>
        /// kind 1: the start of the day, "yyyy-MM-dd 00:00:00"; kind 2: its end, "yyyy-MM-dd 23:59:59";
        /// any other kind: the time itself, "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public static string GetDate(DateTime time, int kind)
        {
            switch (kind)
            {
                case 1:
                    return time.ToString("yyyy-MM-dd") + " 00:00:00";
                case 2:
                    return time.ToString("yyyy-MM-dd") + " 23:59:59";
                default:
                    return time.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// Timestamp (ms) of the first moment of the day of time.
        /// </summary>
        public static long GetDateStartTimestamp(DateTime time)
        {
            return ConvertDateTimeToInt(time.Date);
        }

        /// <summary>
        /// Timestamp (ms) of the last millisecond of the day of time.
        /// </summary>
        public static long GetDateEndTimestamp(DateTime time)
        {
            return ConvertDateTimeToInt(time.Date.AddDays(1)) - 1;
        }
    }
}
