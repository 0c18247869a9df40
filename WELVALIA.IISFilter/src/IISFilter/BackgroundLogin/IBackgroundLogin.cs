/*
 * Defines how a request is recognized as a background request and how a caller's whitelisting for
 * such requests is started, checked with prolonging, and ended.
 */
using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.BackgroundLogin
{
	internal interface IBackgroundLogin
	{
		bool IsBackgroundRequest(IRequestContext context);

		bool IsWhitelistedForBackgroundLogins_AndProlong(IRequestContext context);

		void StartWhitelistingForBackgroundLogins(IRequestContext context);

		void EndWhitelistingForBackgroundLogins(IRequestContext context);
	}
}
