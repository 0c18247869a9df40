/*
 * Accepts any authenticated identity and builds the user from its name through the Windows realm
 * creator, with the constructor deciding whether local users are allowed. The user key is derived
 * from that user.
 */
using System.Security.Principal;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.Realms;
using NLog;

namespace WELVALIA.IISFilter.Identity
{
	public class GenericIdentityExtractor : PrincipalBasedIdentityExtractor
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly bool allowLocalUsers;

		public GenericIdentityExtractor(bool allowLocalUsers)
		{
			this.allowLocalUsers = allowLocalUsers;
		}

		protected override UserAndRealm ExtractUser(IPrincipal userPrincipal)
		{
			if (userPrincipal == null)
			{
				Logger.Trace("No user associated with current context");
				return null;
			}

			IIdentity identity = userPrincipal.Identity;
			// An unauthenticated identity gives null rather than a user with an empty name.
			if (!identity.IsAuthenticated)
			{
				Logger.Trace("No authenticated identity associated with current context");
				return null;
			}

			return WinUserRealmCreator.CreateFromUserString(identity.Name, allowLocalUsers);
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
	}
}
