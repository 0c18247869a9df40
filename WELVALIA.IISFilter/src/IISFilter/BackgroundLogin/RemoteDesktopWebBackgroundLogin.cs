/*
 * Treats a request as a background request only when RemoteDesktopWebUtils reports an HTML5 web
 * call and the path ends in /default.aspx. Whitelisting is never granted, and starting or ending
 * it does nothing.
 */
using System;
using WELVALIA.IISFilter.BackgroundLogin;
using WELVALIA.IISFilter.Context;
using WELVALIA.ExternalComponentCommon;
using NLog;
using WELVALIA.IISFilter.Environment.RemoteDesktopWeb;

namespace WELVALIA.IISFilter.BackgroundLogin
{
	internal class RemoteDesktopWebBackgroundLogin : IBackgroundLogin
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public bool IsBackgroundRequest(IRequestContext context)
		{
			if (!RemoteDesktopWebUtils.CalledFromHtml5Web(context))
			{
				Logger.Trace("Not called from HTML 5 web");
				return false;
			}

			// Lowercasing makes the suffix check case-insensitive, so "/app/Default.ASPX" matches,
			// while a bare "default.aspx" without a leading slash does not.
			var path = context.Request.Path.ToLower();

			// checks whether it has come to Default.aspx
			if (!path.EndsWith("/default.aspx"))
			{
				Logger.Trace("Other path: {0}", path);
				return false;
			}

			return true;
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
