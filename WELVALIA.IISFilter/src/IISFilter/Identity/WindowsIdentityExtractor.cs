/*
 * Builds the user from a Windows identity's account name through the realm creator, with the
 * constructor choosing whether local accounts are accepted, and derives the user key from that
 * user. A missing principal or a non-Windows identity yields null, which the SharePoint extractor
 * takes as the cue to try claims.
 */
using System.Security.Principal;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.Realms;
using NLog;

namespace WELVALIA.IISFilter.Identity
{
	public class WindowsIdentityExtractor : PrincipalBasedIdentityExtractor
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly bool allowLocalUsers;

		public WindowsIdentityExtractor(bool allowLocalUsers)
		{
			this.allowLocalUsers = allowLocalUsers;
		}

		protected override UserAndRealm ExtractUser(IPrincipal userPrincipal)
		{
			WindowsIdentity windowsIdentity = ExtractWindowsIdentity(userPrincipal);
			if (windowsIdentity == null)
			{
				return null;
			}

			return WinUserRealmCreator.CreateFromUserString(windowsIdentity.Name, allowLocalUsers);
		}

		protected override string ExtractUserKey(IPrincipal userPrincipal)
		{
			// This calls the virtual ExtractUser, so a subclass override also determines the key.
			UserAndRealm userWithRealm = ExtractUser(userPrincipal);
			if (userWithRealm == null)
			{
				return null;
			}

			return UserKeyUtil.UserWithRealmToUserKey(userWithRealm);
		}

		private WindowsIdentity ExtractWindowsIdentity(IPrincipal userPrincipal)
		{
			if (userPrincipal == null)
			{
				Logger.Trace("No user principal associated with current context");
				return null;
			}

			var windowsIdentity = userPrincipal.Identity as WindowsIdentity;
			if (windowsIdentity == null)
			{
				Logger.Trace("Current user identity not a valid Windows Identity");
				return null;
			}

			return windowsIdentity;
		}
	}
}
