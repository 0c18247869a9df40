/*
 * Converts licensing timestamps to UTC DateTime values, from epoch seconds or from a fixed text
 * layout, and supplies the current UTC time and a far-future Never value.
 */
using System;
using System.Globalization;

namespace WELVALIA.Core.Licensing
{
    internal static class ECP3Time
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        internal static DateTime Now => DateTime.UtcNow;

        internal static DateTime Never => DateTime.SpecifyKind(DateTime.MaxValue, DateTimeKind.Utc);

        internal static DateTime? ToDateTime(ulong ecp3Time)
        {
            try
            {
                // Zero means no time and gives null. Other values count seconds from the epoch, so
                // 86400 gives one day past it. A value beyond DateTime's range is caught and also
                // gives null.
                return ecp3Time != 0 ? (DateTime?)_epoch.AddSeconds(ecp3Time) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static DateTime? ToDateTime_WithZone(string ecp3Time)
        {
            try
            {
                // Any other layout, or a null string, gives null.
                return DateTime.ParseExact(ecp3Time, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
