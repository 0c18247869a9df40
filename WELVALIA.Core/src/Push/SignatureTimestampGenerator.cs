/*
 * Supplies timestamps for push signatures from the local clock (DateTime.Now) and converts them to
 * and from strings. Strings use the invariant culture and a format with whole seconds and the UTC
 * offset, so fractional seconds are lost on a round trip. Parsing returns None for null or
 * unparseable input and logs the failure at trace level instead of throwing. cleanupSignatures and
 * SignatureData both read this clock, so expiry checks compare local times.
 */
using System;
using System.Globalization;
using WELVALIA.Constants;
using WELVALIA.Services.Shared;

using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Core.Push
{
    public class SignatureTimestampGenerator
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private const string timestampFormat = "yyyy-MM-ddTHH:mm:sszzz";

        public static string GenerateTimestamp()
        {
            return DateTimeToTimestampStr(GenerateTimestampRaw());
        }

        public static DateTime Now
        {
            get { return GenerateTimestampRaw(); }
        }

        public static DateTime GenerateTimestampRaw()
        {
            return DateTime.Now;
        }

        public static Option<DateTime> TimestampStrToDateTime(string timestamp)
        {
            if (timestamp == null)
            {
                return new None<DateTime>();
            }
            try
            {
                return new Some<DateTime>(DateTime.Parse(timestamp, CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Error while attempting to parse signature timestamp {0}.", timestamp);
                return new None<DateTime>();
            }
        }

        public static string DateTimeToTimestampStr(DateTime dateTime)
        {
            return dateTime.ToString(timestampFormat, CultureInfo.InvariantCulture);
        }
    }
}
