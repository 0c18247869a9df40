/*
 * Formats a username and realm as "[name=... realm=...]" for log messages, using the realm's own
 * ToString for either realm type.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Utilities
{
	public static class LogStrings
	{
		public static string UserAndRealm(string username, UserRealm realm)
		{
			return string.Format("[name={0} realm={1}]",
				username,
				realm
				);
		}

		public static string UserAndRealm(string username, RealmKey realm)
		{
			return string.Format("[name={0} realm={1}]",
				username,
				realm
				);
		}
	}
}
