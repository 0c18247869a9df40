/*
 * Provides a do-nothing background login: no request counts as background, nobody is whitelisted,
 * and starting or ending whitelisting has no effect. The shared Instance lets callers use it
 * without creating new objects.
 */
using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.BackgroundLogin
{
	internal class NoBackgroundLogin : IBackgroundLogin
	{
		public static IBackgroundLogin Instance = new NoBackgroundLogin();

		public bool IsBackgroundRequest(IRequestContext context)
		{
			return false;
		}

		public bool IsWhitelistedForBackgroundLogins_AndProlong(IRequestContext context)
		{
			return false;
		}

		public void StartWhitelistingForBackgroundLogins(IRequestContext context)
		{
		}

		public void EndWhitelistingForBackgroundLogins(IRequestContext context)
		{
		}
	}
}
