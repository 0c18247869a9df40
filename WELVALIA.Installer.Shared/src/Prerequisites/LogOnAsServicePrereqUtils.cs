namespace WELVALIA.Installer.Shared.Prerequisites
{
	internal static class LogonAsServicePrereqUtils
	{
		/// <summary>
		/// Matches "USER", "DOMAIN.FQDN\USER" or "FIRSTLABEL\USER" with case ignored. Example: user
		/// "svc", domain "corp.example.com" matches "CORP\svc". Any other form returns false.
		/// </summary>
		internal static bool IsSameUser(string userName, string domainName, string toCompare)
		{
			// GPO settings are case insensitive
			userName = userName.ToUpperInvariant();
			domainName = domainName.ToUpperInvariant();
			toCompare = toCompare.ToUpperInvariant();

			// toCompare is same as userName in both the SeServiceLogonRight (positive) and SeDenyServiceLogonRight (negative)
			if (userName == toCompare)
			{
				return true;
			}

			// toCompare is same as domainName\\userName in both the SeServiceLogonRight (positive) and SeDenyServiceLogonRight (negative)
			if (toCompare == domainName + "\\" + userName)
			{
				return true;
			}

			// toCompare (NetBIOS domain name) is same as domainName (FQDN) in both the SeServiceLogonRight (positive) and SeDenyServiceLogonRight (negative)
			var netbiosDomainName = domainName.Split('.')[0];
			if (toCompare == netbiosDomainName + "\\" + userName) // toCompare is NetBIOS domain name
			{
				return true;
			}

			// any of the other formats that might possibly be used in group policy:
			// - domain.local
			// - domain.local\username (case sensitive?)
			// - LDAP://CN={76DB2ED0-7449-41DD-95ED-7A4E0A7B52F8},CN=User,DC=domain,DC=local (case sensitive?)
			// - [Unknown user]

			return false;
		}
	}
}
