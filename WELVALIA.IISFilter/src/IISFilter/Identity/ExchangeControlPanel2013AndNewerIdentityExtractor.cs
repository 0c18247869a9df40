/*
 * Identifies Exchange Control Panel users by reading Exchange-specific properties off the
 * principal through reflection. These are the executing user's object GUID and a domain, which
 * comes from UniqueName or from the distinguished name of the executing user's domain. The GUID
 * and domain are resolved to an account name, qualified as name@domain, and passed to the realm
 * creator with local users disallowed. Local System, logoff sessions and health mailbox accounts
 * produce no user. The inherited ExtractUserKey turns this override's result into the key.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using WELVALIA.ExternalComponentCommon;
using WELVALIA.IISFilter.TFA;
using NLog;

namespace WELVALIA.IISFilter.Identity
{
	public sealed class ExchangeControlPanel2013AndNewerIdentityExtractor : GenericIdentityExtractor
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public ExchangeControlPanel2013AndNewerIdentityExtractor() : base(false)
		{
		}

		protected override UserAndRealm ExtractUser(IPrincipal userPrincipal)
		{
			// A principal running as Local System is dropped before any reflection is attempted.
			if (IsLocalSystem(userPrincipal))
			{
				Logger.Trace("Is local system");
				return null;
			}

			string objectGuid = ExtractObjectGuid(userPrincipal);
			if (string.IsNullOrEmpty(objectGuid))
			{
				Logger.Trace("Unable to extract objectGuid");
				return null;
			}

			string domain = ExtractDomain(userPrincipal);
			if (string.IsNullOrEmpty(domain))
			{
				Logger.Trace("Unable to extract domain");
				return null;
			}

			Logger.Trace("Extracted domain: {0}", domain);
			string userName = UsernameUtils.ObjectGuidToUsername(domain, objectGuid);
			if (userName == null)
			{
				Logger.Trace("Unable to get username for user with objectGuid {0}", objectGuid);
				return null;
			}

			// Account names starting with healthmailbox, in any letter case, are excluded.
			if (userName.ToLowerInvariant().StartsWith("healthmailbox"))
			{
				Logger.Trace("Ignoring healthmailbox: {0}", userName);
				return null;
			}

			userName = userName + "@" + domain;

			return WinUserRealmCreator.CreateFromUserString(userName, false);
		}

		private static string ExtractObjectGuid(IPrincipal userPrincipal)
		{
			if (userPrincipal == null)
			{
				Logger.Trace("userPrincipal is null");
				return null;
			}
			// A logoff session is recognised by the exact full type name of its identity and is
			// treated as having no user.
			if (
				userPrincipal.Identity.GetType().ToString().Equals(
					"Microsoft.Exchange.Management.ControlPanel.LogoffSession", StringComparison.InvariantCulture))
			{
				Logger.Trace("is logoffType");
				return null;
			}
			// ExecutingUserId is looked up on the principal itself, not on its identity, and its
			// ObjectGuid counts only if it boxes a Guid.
			PropertyInfo executingUserIdProperty = userPrincipal.GetType().GetProperty("ExecutingUserId");
			if (executingUserIdProperty != null)
			{
				Logger.Trace("ExecutingUserId property found");
				object executingUserId = executingUserIdProperty.GetValue(userPrincipal, null);
				Logger.Trace("executingUserId: {0}", executingUserId != null);

				PropertyInfo objectGuidProperty = executingUserId.GetType().GetProperty("ObjectGuid");
				Logger.Trace("objectGuidProperty: {0}", objectGuidProperty != null);

				object objectGuidObj = objectGuidProperty.GetValue(executingUserId, null);
				Logger.Trace("objectGuidObj: {0}", objectGuidObj != null);

				Guid? objectGuid = objectGuidObj as Guid?;
				Logger.Trace("objectGuid: {0}", objectGuid.HasValue);

				if (!objectGuid.HasValue)
				{
					return null;
				}
				// The GUID is returned in its default hyphenated form, for example
				// 01234567-89ab-cdef-0123-456789abcdef.
				return objectGuid.ToString();
			}
			Logger.Trace("no executingUserId");
			return null;
		}

		private static string ExtractDomain(IPrincipal userPrincipal)
		{
			// UniqueName takes precedence when present, and the text before the first slash is the
			// domain, so corp.example/jdoe gives corp.example.
			PropertyInfo uniquePropertyProperty = userPrincipal.GetType().GetProperty("UniqueName");
			if (uniquePropertyProperty != null)
			{
				Logger.Trace("UniqueName property found");
				string uniqueName = (string)uniquePropertyProperty.GetValue(userPrincipal, null);
				Logger.Trace("UniqueName: {0}", uniqueName);

				var domain = uniqueName.Split('/')[0];
				Logger.Trace("Domain: {0}", domain);

				return domain;
			}

			// Otherwise the domain comes from the distinguished name of the executing user's
			// DomainId.
			PropertyInfo executingUserIdProperty = userPrincipal.GetType().GetProperty("ExecutingUserId");
			if (executingUserIdProperty != null)
			{
				Logger.Trace("ExecutingUserId property found");
				object executingUserId = executingUserIdProperty.GetValue(userPrincipal, null);
				Logger.Trace("executingUserId: {0}", executingUserId != null);

				PropertyInfo domainIdProperty = executingUserId.GetType().GetProperty("DomainId");
				Logger.Trace("domainIdProperty: {0}", domainIdProperty != null);

				object domainId = domainIdProperty.GetValue(executingUserId, null);
				Logger.Trace("domainId: {0}", domainId != null);

				PropertyInfo distinguishedNameProperty = domainId.GetType().GetProperty("DistinguishedName");
				Logger.Trace("distinguishedNameProperty: {0}", distinguishedNameProperty != null);

				var distinguishedName = (string)distinguishedNameProperty.GetValue(domainId, null);
				Logger.Trace("distinguishedName: {0}", distinguishedName);

				return DistinguishedNameToDomainName(distinguishedName);
			}
			Logger.Trace("no executingUserId");
			return null;
		}

		private static string DistinguishedNameToDomainName(string distinguishedName)
		{
			// Each comma-separated component contributes the text after its first equals sign, and
			// the parts are joined by dots, so DC=corp,DC=example gives corp.example.
			var parts = distinguishedName.Split(',');
			var values = new string[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				string value = part.Split('=')[1];
				values[i] = value;
			}
			return String.Join(".", values);
		}

		private static bool IsLocalSystem(IPrincipal userPrincipal)
		{
			if (userPrincipal == null)
			{
				return false;
			}
			// Only a Windows identity whose user SID is the well-known Local System SID counts,
			// and any other identity type is treated as not Local System.
			var windowsIdentity = userPrincipal.Identity as WindowsIdentity;
			if (windowsIdentity != null)
			{
				if (windowsIdentity.User != null &&
						windowsIdentity.User.IsWellKnown(WellKnownSidType.LocalSystemSid))
				{
					return true;
				}
			}
			return false;
		}
	}
}
