using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.Text;

namespace WELVALIA.ExternalComponentCommon
{
    public static class WinUserRealmCreator
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Domain and user name produced by the UPN lookup; the method returns null when the lookup
        /// gives no usable result.
        /// </summary>
        private struct DomainAndUsername
        {
            public string Domain { get; set; }
            public string Username { get; set; }
        }

        /// <summary>
        /// Replaces the characters that have meaning in an LDAP filter with backslash-hex escapes.
        /// For example, "a*b@dom" is then matched literally instead of as a wildcard.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder escaped = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }

        private static DomainAndUsername? FindUserByUpnInForest(string userPrincipalName)
        {
            // A machine outside a domain has no forest to search, so the caller falls back to the
            // typed halves.
            if (NetworkProperties.DomainNameOrNull == null)
            {
                Logger.Trace("Not in domain, skipping UPN resolving");
                return null;
            }
            using (Forest forest = Forest.GetCurrentForest())
            using (GlobalCatalog catalog = forest.FindGlobalCatalog())
            using (DirectorySearcher searcher = catalog.GetDirectorySearcher())
            {
                searcher.PropertiesToLoad.Add("objectSid");
                // Matches person/user objects whose UPN equals the escaped value; only objectSid
                // is loaded.
                searcher.Filter = "(&((&(objectCategory=Person)(objectClass=User)))(userPrincipalName=" + EscapeLdapFilterValue(userPrincipalName) + "))";
                using (SearchResultCollection result = searcher.FindAll())
                {
                    if (result.Count == 0)
                    {
                        Logger.Debug("Could not find user with UPN '{0}' in forest.", userPrincipalName);
                        return null;
                    }
                    // More than one match is treated like no match, so the caller falls back to
                    // splitting the string.
                    if (result.Count > 1)
                    {
                        Logger.Error("Found multiple users with UPN '{0}' in forest.", userPrincipalName);
                        return null;
                    }
                    SearchResult searchResult = result[0];
                    byte[] objectSid = (byte[])searchResult.Properties["objectSid"][0];
                    SecurityIdentifier sid = new SecurityIdentifier(objectSid, 0);
                    NTAccount ntAccount = (NTAccount)sid.Translate(typeof(NTAccount));
                    string[] domainPlusUser = ntAccount.ToString().Split('\\');
                    Logger.Trace("User with UPN {0} resolved to {1}\\{2}", userPrincipalName, domainPlusUser[0], domainPlusUser[1]);
                    return new DomainAndUsername
                    {
                        Domain = domainPlusUser[0],
                        Username = domainPlusUser[1]
                    };
                }
            }
        }

        public static UserAndRealm CreateFromUserString(string value, bool allowLocalUsers)
        {
            Logger.Trace("Extracting user from: {0} (allow local: {1})", value, allowLocalUsers);
            if (string.IsNullOrEmpty(value))
            {
                Logger.Trace("Username string is null or empty");
                throw new Exception("Invalid username string");
            }

            bool foundParsableUsernameFormat = false;
            string usernamePart = null;
            string domainPart = null;

            // Always true at this point. The flag makes each later format check run only if no
            // earlier check matched.
            if (!foundParsableUsernameFormat)
            {
                string[] parts = value.Split(new char[] { '@' });
                // Requires exactly one '@'. A string like "a@b@c" splits into three parts and
                // moves on to the backslash and bare-name checks.
                if (parts.Length == 2)
                {
                    Logger.Trace("2 UPN parts");
                    foundParsableUsernameFormat = true;
                    // The whole original string is searched as the UPN, not its parts.
                    var upnItem = FindUserByUpnInForest(value);
                    if (upnItem != null)
                    {
                        Logger.Debug("UPN resolved");
                        usernamePart = upnItem.Value.Username;
                        domainPart = upnItem.Value.Domain;
                    }
                    else
                    {
                        Logger.Debug("Unable to resolve UPN, falling back to the original");
                        usernamePart = parts[0];
                        domainPart = parts[1];
                    }
                }
            }

            if (!foundParsableUsernameFormat)
            {
                string[] parts = value.Split(new char[] { '\\' });
                // Requires exactly one backslash, with the domain before it and the user after it.
                if (parts.Length == 2)
                {
                    Logger.Trace("2 parts (backslash)");
                    foundParsableUsernameFormat = true;
                    usernamePart = parts[1];
                    domainPart = parts[0];
                }
            }

            // Fallback: the whole string is taken as the user name with no domain, which selects
            // the current AD domain below.
            if (!foundParsableUsernameFormat)
            {
                Logger.Trace("Username format not recognized, assuming it is username only");
                foundParsableUsernameFormat = true;
                usernamePart = value;
                domainPart = null;
            }

            // Catches an empty user half, such as "user1\" or an unresolved "@dom".
            if (string.IsNullOrEmpty(usernamePart))
            {
                Logger.Trace("Username part is null or empty");
                throw new Exception("Invalid username part");
            }

            Logger.Trace("Extracted: usernamePart={0}, domainPart={1}", usernamePart, domainPart);

            UserAndRealm toReturn = new UserAndRealm();
            if (domainPart == null)
            {
                Logger.Trace("Domain part not specified, using current AD domain as realm");
                toReturn.Realm = StandardRealms.CurrentAdDomain;
            }
            else
            {
                Logger.Trace("Domain part specified: {0}", domainPart);
                if (string.IsNullOrEmpty(domainPart))
                {
                    Logger.Trace("Domain part is null or empty");
                    throw new Exception("Invalid domain part");
                }
                // "." or the machine name means the local computer only when allowLocalUsers is
                // true. Otherwise it is treated as an AD domain name.
                if (allowLocalUsers && (domainPart == "." || domainPart.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    Logger.Trace("Is current computer");
                    toReturn.Realm = StandardRealms.CurrentWindowsComputer;
                }
                else
                {
                    Logger.Trace("Is not current computer");
                    try
                    {
                        toReturn.Realm = StandardRealms.CreateRealmForAdDomain(domainPart);
                    }
                    catch (Exception e)
                    {
                        // Logged at trace level and rethrown unchanged, so the caller sees the
                        // original exception.
                        Logger.Trace(e, "Unable to create realm for AD domain.");
                        throw;
                    }
                }
            }
            toReturn.UserName = usernamePart;
            Logger.Trace("Extracted username and domain: {0}", toReturn);
            return toReturn;
        }
    }
}
