using System;
using System.Security.Principal;
using System.Text.RegularExpressions;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.Realms;
using NLog;

namespace WELVALIA.IISFilter.Identity
{
	/// <summary>
	/// Exchange identity types are matched by full type name, so no Exchange assembly has to be
	/// referenced.
	/// </summary>
	public sealed class Exchange2013AndNewerIdentityExtractor : ClaimsIdentityExtractor
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Account names of the form 'SM_[0-9A-F]{17}' are internal to the Exchange Server management system and are (mostly)
		/// not related to a real user account. Reporting requests from these accounts will lead to many spurious user
		/// registrations and should hence be ignored altogether.
		/// </summary>
		private static readonly Regex ExchangeSubSystemAccountRegex = new Regex("^SM_[0-9a-fA-F]{17}$", RegexOptions.Compiled);

		protected override UserAndRealm ExtractUser(IPrincipal userPrincipal)
		{
			if (userPrincipal == null)
			{
				Logger.Trace("No user associated with current context");
				return null;
			}

			UserAndRealm user = null;

			// EXCHANGE 2013 ECP : Its identity-type is WindowsTokenIdentity.
			IIdentity identity = userPrincipal.Identity;
			// A null Identity throws here, while a null principal was already handled above.
			Type identityType = identity.GetType();

			if (identityType.ToString().Equals(
					"Microsoft.Exchange.Security.Authentication.WindowsTokenIdentity",
					StringComparison.InvariantCulture))
			{
				Logger.Trace("Identity type: {0}",
					"Microsoft.Exchange.Security.Authentication.WindowsTokenIdentity");
				// Local accounts are rejected here, unlike the SharePoint extractor, which allows
				// them.
				user = WinUserRealmCreator.CreateFromUserString(
					identity.Name, false);
			}

			// EXCHANGE 2016 ECP : Its identity-type is OAuthIdentity.
			else if (identityType.ToString().Equals(
					"Microsoft.Exchange.Security.OAuth.OAuthIdentity",
					StringComparison.InvariantCulture))
			{
				Logger.Trace("Identity type: {0}",
					"Microsoft.Exchange.Security.OAuth.OAuthIdentity");
				user = WinUserRealmCreator.CreateFromUserString(
					identity.Name, false);
			}

			// Any other identity type, or a name that gives no user, falls back to the SID lookup
			// in the base class.
			if (user == null)
			{
				user = base.ExtractUser(userPrincipal);
			}

			if (user == null)
			{
				return null;
			}

			// The subsystem filter runs after every path, so it also covers users found through
			// the SID lookup.
			if (IsExchangeSubSystemUser(user.UserName))
			{
				Logger.Trace("Ignoring Exchange subsystem user with username: {0}", user.UserName);
				return null;
			}

			return user;
		}

		/// <summary>
		/// The key comes from the filtered user, so subsystem accounts get no key, unlike the base
		/// class, which returns the raw SID.
		/// </summary>
		protected override string ExtractUserKey(IPrincipal userPrincipal)
		{
			UserAndRealm userWithRealm = ExtractUser(userPrincipal);
			if (userWithRealm == null)
			{
				return null;
			}

			return UserKeyUtil.UserWithRealmToUserKey(userWithRealm);
		}

		private static bool IsExchangeSubSystemUser(string samAccountName)
		{
			return ExchangeSubSystemAccountRegex.IsMatch(samAccountName);
		}

	}
}
