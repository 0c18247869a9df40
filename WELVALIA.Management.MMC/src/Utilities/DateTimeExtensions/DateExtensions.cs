/*
 * Converts between DateTime and two fixed text formats, always with the invariant culture so
 * separators do not vary with machine settings.
 */
using System;
using System.Globalization;

namespace WELVALIA.Utilities.DateTimeExtensions
{
    public static class DateExtensions
    {
        private const string StatsTimeFormat = "yyyy-MM-ddTHH:mm:ss";
        private const string DexterDateFormat = "MM/dd/yyyy";

        public static string ToStatsTimestamp(this DateTime value)
        {
            return value.ToString(StatsTimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime ToStatsTimestamp(this string value)
        {
            // ParseExact throws FormatException on any text not matching the format exactly, for
            // instance text with fractional seconds or an offset.
            return DateTime.ParseExact(value, StatsTimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime ToDexterDate(this string value)
        {
            var date = DateTime.ParseExact(value, DexterDateFormat, CultureInfo.InvariantCulture);
            // The format has no time part, so this marks the parsed midnight value as UTC without
            // shifting it.
            return DateTime.SpecifyKind(date, DateTimeKind.Utc);
        }

        public static string ToDexterDate(this DateTime value)
        {
            return value.ToString(DexterDateFormat, CultureInfo.InvariantCulture);
        }
    }
}
