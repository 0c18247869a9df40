/*
 * Maps a request principal to a user by reading the identity's Sid property through reflection and
 * resolving that SID to an account name. The name is qualified with a domain parsed from the
 * identity's name when one is found. The SID string itself serves as the user key.
 */
using System;
using System.Security.Principal;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.TFA;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.IISFilter.Identity
{
	public class ClaimsIdentityExtractor : PrincipalBasedIdentityExtractor
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		protected string ExtractSid(IPrincipal userPrincipal)
		{
			if (userPrincipal == null)
			{
				Logger.Trace("No user associated with current context");
				return null;
			}

			IIdentity identity = userPrincipal.Identity;
			Type identityType = identity.GetType();
			// An identity without a Sid property is unsupported and throws, while a present but
			// null Sid only yields null.
			var sidProperty = identityType.GetProperty("Sid");
			if (sidProperty == null)
			{
				Logger.Debug("SID property is not available on principal type {0}", identityType);
				throw new InvalidOperationException(string.Format("Unsupported principal type {0}", identityType));
			}

			object objectSid = sidProperty.GetValue(identity, null);
			if (objectSid == null)
			{
				Logger.Error("Current user identity unexpectedly empty");
				return null;
			}
			return objectSid.ToString();
		}

		protected override UserAndRealm ExtractUser(IPrincipal userPrincipal)
		{
			string sid = ExtractSid(userPrincipal);
			// The domain may be null, in which case the bare resolved name is used: a SID
			// resolving to jdoe with domain corp becomes jdoe@corp, and without a domain it stays
			// jdoe.
			string domain = userPrincipal == null ? null : ExtractDomain_OrNull(userPrincipal);
			string userNameWithoutDomain = sid == null ? null : UsernameUtils.SidToUsername(domain, sid);
			string userName = userNameWithoutDomain;
			if (userName != null && domain != null)
			{
				userName = userName + "@" + domain;
			}
			if (userName == null)
			{
				return null;
			}

			return WinUserRealmCreator.CreateFromUserString(userName, false);
		}
		protected override string ExtractUserKey(IPrincipal userPrincipal)
		{
			return ExtractSid(userPrincipal);
		}

		private static string ExtractDomain_OrNull(IPrincipal userPrincipal)
		{
			Logger.Trace("Extracting domain");
			string name = userPrincipal.Identity.Name;
			Logger.Trace("Name: {0}", name);
			// Empty names, and names from which no domain can be parsed, both give null, so
			// callers never receive an empty domain.
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}

			string domain = DomainHelper.ExtractDomainName(name);
			Logger.Trace("Domain: {0}", domain);

			if (string.IsNullOrEmpty(domain))
			{
				return null;
			}
			return domain;
		}
	}
}
