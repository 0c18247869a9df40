/*
 * Identifies SharePoint users by trying the Windows identity path first, with local users allowed,
 * and falling back to the identity's claims. From the claims it takes a name identifier or a user
 * logon name. The identity provider claim then decides between a Windows user and a forms user
 * whose realm is built from the membership provider name. A non-null principal that yields no
 * claims user throws rather than returning null.
 */
using System;
using System.Linq;
using System.Security.Principal;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Realms;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;

namespace WELVALIA.IISFilter.Identity
{
	public sealed class SharePoint2013AndNewerIdentityExtractor : WindowsIdentityExtractor
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private const string ClaimTypeSharePointUserLogonName =
			"http://schemas.microsoft.com/sharepoint/2009/08/claims/userlogonname";
		private const string ClaimTypeSoapNameIdentifier =
			"http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier";
		private const string ClaimTypeIdentityProvider =
			"http://schemas.microsoft.com/sharepoint/2009/08/claims/identityprovider";

		public SharePoint2013AndNewerIdentityExtractor() : base(true)
		{
		}

		protected override UserAndRealm ExtractUser(IPrincipal userPrincipal)
		{
			UserAndRealm windowsUser = base.ExtractUser(userPrincipal);
			if (windowsUser != null)
			{
				return windowsUser;
			}

			if (userPrincipal == null)
			{
				Logger.Trace("No user principal associated with current context");
				return null;
			}

			UserAndRealm claimsUser = ExtractUser(userPrincipal.Identity);
			if (claimsUser == null)
			{
				Logger.Trace("Cannot extract username from claims");
				throw new InvalidOperationException("Cannot extract username from claims");
			}
			return claimsUser;
		}

		private static UserAndRealm ExtractUser(IIdentity identity)
		{
			Logger.Trace("Extracting user from claims");
			// The claims sequence is lazy, so each FindClaim below enumerates the identity's
			// claims again.
			var claims = identity.ExtractClaims();
			string userName = null;

			// The name identifier is preferred over the user logon name, and the first claim
			// present wins.
			foreach (string claimType in new[] { ClaimTypeSoapNameIdentifier, ClaimTypeSharePointUserLogonName })
			{
				ClaimsIdentityClaim claim = claims.FindClaim(claimType);
				if (claim != null)
				{
					userName = claim.ClaimValue;
					break;
				}
			}
			Logger.Trace("User name: {0}", userName);

			if (userName == null)
			{
				return null;
			}

			string identityProvider = "";

			ClaimsIdentityClaim identityProviderClaim = claims.FindClaim(ClaimTypeIdentityProvider);
			if (identityProviderClaim != null && identityProviderClaim.ClaimValue != null)
			{
				identityProvider = identityProviderClaim.ClaimValue;
			}
			Logger.Trace("Identity provider: {0}", identityProvider);

			// The value is split at its first colon only, so forms:MyProvider gives a forms user
			// in realm aspnetmembprov_myprovider. Anything else, including an empty provider, goes
			// to the Windows realm creator with local users allowed.
			string[] identityProviderTokens = identityProvider.Split(new[] { ':' }, 2);
			if (identityProviderTokens.Length == 2 &&
					identityProviderTokens[0].ToLowerInvariant() == "forms")
			{
				Logger.Trace("Is external user");
				string membershipProviderName = identityProviderTokens[1];

				return new UserAndRealm
				{
					UserName = userName,
					Realm = CreateMembershipProviderRealm(membershipProviderName)
				};
			}

			Logger.Trace("Is Windows user");
			return WinUserRealmCreator.CreateFromUserString(userName, true);
		}

		private static UserRealm_WithAutoRegParams CreateMembershipProviderRealm(string membershipProviderName)
		{
			// The realm Id lowercases the provider name, while Name keeps its original case.
			return new UserRealm_WithAutoRegParams
			{
				Type = "auth",
				Id = "aspnetmembprov_" + membershipProviderName.ToLowerInvariant(),
				Name = membershipProviderName,
				Category = "custom",
				IsVerified = true
			};
		}
	}
}
