/*
 * Formats a user name and realm as "[name=... realm=...]" for log messages, using each realm
 * type's ToString.
 */
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Utilities.Realms;

namespace WELVALIA.Utilities
{
	public static class LogStrings
	{
		public static string UserAndRealm(string username, UserRealm realm)
		{
			return $"[name={username} realm={realm}]";
		}

		public static string UserAndRealm(string username, RealmKey realm)
		{
			return $"[name={username} realm={realm}]";
		}
	}
}
