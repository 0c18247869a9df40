using System.Security.Principal;
using System.Web.Security;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.Realms;
using NLog;

namespace WELVALIA.IISFilter.Identity
{
	/// <summary>
	/// Takes the user from a forms login. Local users are never allowed.
	/// </summary>
	public class FormsIdentityExtractor : PrincipalBasedIdentityExtractor
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		protected override UserAndRealm ExtractUser(IPrincipal userPrincipal)
		{
			FormsIdentity identity = ExtractFormsIdentity(userPrincipal);
			if (identity == null)
			{
				return null;
			}

			// The forms name goes to the same realm creator as Windows names, so it has to parse
			// as a Windows user string. It is read through IIdentity: Mono's FormsIdentity is no
			// ClaimsIdentity, whose Name the compiler would otherwise call.
			return WinUserRealmCreator.CreateFromUserString(((IIdentity)identity).Name, false);
		}

		protected override string ExtractUserKey(IPrincipal userPrincipal)
		{
			UserAndRealm userWithRealm = ExtractUser(userPrincipal);
			if (userWithRealm == null)
			{
				return null;
			}

			return UserKeyUtil.UserWithRealmToUserKey(userWithRealm);
		}

		/// <summary>
		/// Returns null for a missing principal or a non-forms identity, so the caller gives no
		/// user and no key.
		/// </summary>
		private FormsIdentity ExtractFormsIdentity(IPrincipal userPrincipal)
		{
			if (userPrincipal == null)
			{
				Logger.Trace("No user principal associated with current context");
				return null;
			}

			var formsIdentity = userPrincipal.Identity as FormsIdentity;
			if (formsIdentity == null)
			{
				Logger.Trace("Current user identity not a valid Forms Identity");
				return null;
			}

			return formsIdentity;
		}
	}
}
