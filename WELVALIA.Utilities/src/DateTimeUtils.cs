using System;
namespace WELVALIA.Utilities
{
	/// <summary>
	/// Methods for converting date and time
	/// </summary>
	public static class DateTimeUtils
	{
		/// <summary>
		/// The unix-time epoch in UTC.
		/// </summary>
		private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		
		/// <summary>
		/// Converts <see cref="DateTime" /> to unix-time.
		/// </summary>
		/// <param name="dt"><see cref="DateTime" />.</param>
		/// <returns>Unix time as a number of seconds.</returns>
		public static long ToUnixTime(DateTime dt) { return (long)dt.Subtract(_epoch).TotalSeconds; }

		/// <summary>
		/// Converts unix-time to <see cref="DateTime" />.
		/// </summary>
		/// <param name="unixTime">Unix time as a number of seconds.</param>
		/// <returns><see cref="DateTime" />.</returns>
		public static DateTime FromUnixTime(long unixTime) { return _epoch.AddSeconds(unixTime); }
	}
}
