/*
 * Converts between DateTime and Unix seconds; ToUnixTime truncates fractional seconds and ignores
 * the input's DateTimeKind.
 */
using System;

namespace WELVALIA.Utilities
{
	public static class DateTimeUtils
	{
		private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static long ToUnixTime(DateTime dt)
		{
			return (long)(dt - _epoch).TotalSeconds;
		}

		public static DateTime FromUnixTime(long unixTime)
		{
			return _epoch.AddSeconds(unixTime);
		}
	}
}
