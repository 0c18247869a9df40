/*
 * Normalises DateTime values read from older stored data to UTC. FixTimes changes a HardTokenData
 * in place: a Local start or expiry date is converted, and an Unspecified one is only logged as a
 * warning. FixTime_LastAuthentication repairs only Unspecified values, using the caller's flag to
 * decide whether the stored time was UTC or local. FixTimes_LicUserLimit reads a licence
 * user-limit setting in its JSON form or in an older plain-text form.
 */
using WELVALIA.Core.HardTokens;
using Newtonsoft.Json;
using NLog;
using System;
using System.Globalization;

namespace WELVALIA.Core
{
    internal static class Pre27TimeHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each date is handled on its own, and a date that is already Utc is left untouched.
        /// </summary>
        internal static void FixTimes(HardTokenData hardTokenData)
        {
            if (hardTokenData.StartDate.Kind != DateTimeKind.Utc)
            {
                if (hardTokenData.StartDate.Kind == DateTimeKind.Local)
                {
                    Logger.Debug("Fixing time zone for hard token start date");
                    hardTokenData.StartDate = hardTokenData.StartDate.ToUniversalTime();
                }
                else
                {
                    // An Unspecified kind is left as it is, because its zone cannot be known here.
                    Logger.Warn("Unspecified date time kind for hard token start date");
                }
            }

            if (hardTokenData.ExpiryDate.Kind != DateTimeKind.Utc)
            {
                if (hardTokenData.ExpiryDate.Kind == DateTimeKind.Local)
                {
                    Logger.Debug("Fixing time zone for hard token expiry date");
                    hardTokenData.ExpiryDate = hardTokenData.ExpiryDate.ToUniversalTime();
                }
                else
                {
                    Logger.Warn("Unspecified date time kind for hard token expiry date");
                }
            }
        }

        public static DateTime? FixTime_LastAuthentication(DateTime? orig, bool storedTimeIsUtc, string nameForLog)
        {
            if (orig.HasValue)
            {
                // Only Unspecified values are changed; a Utc or Local value is returned unchanged
                // after a warning.
                if (orig.Value.Kind == DateTimeKind.Unspecified)
                {
                    Logger.Debug("Fixing unspecified time zone for user last {0} authentication", nameForLog);
                    if (storedTimeIsUtc)
                    {
                        Logger.Trace("Stored time was already in UTC, specifying kind");
                        // Re-tags without shifting: an Unspecified 10:00 becomes 10:00 Utc.
                        return DateTime.SpecifyKind(orig.Value, DateTimeKind.Utc);
                    }
                    else
                    {
                        Logger.Trace("Stored time was in local time, converting");
                        // Shifts by the server's offset: an Unspecified 10:00 on a UTC+2 host
                        // becomes 08:00 Utc.
                        return orig.Value.ToUniversalTime();
                    }
                }
                else
                {
                    Logger.Warn("Unexpected date time kind {0} for last {1} authentication", orig.Value.Kind, nameForLog);
                }
            }

            return orig;
        }

        internal static DateTime? FixTimes_LicUserLimit(string setting)
        {
            try
            {
                // A JSON date string is tried first; text that is not valid JSON lands in the
                // catch below.
                return (DateTime)JsonConvert.DeserializeObject(setting);
            }
            catch(JsonReaderException)
            {
                //old format
                if (DateTime.TryParse(setting, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var result))
                {
                    // The old text is parsed with the invariant culture and assumed to be local
                    // time, then converted to UTC.
                    return result.ToUniversalTime();
                }
            }

            // Reached only when neither the JSON form nor the old text parses.
            return null;
        }
    }
}
