using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.DirectoryServices;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Logging;
using WELVALIA.Utilities.Network;
using Newtonsoft.Json;
using NLog;

namespace WELVALIA.Core.Users.AD
{
    public partial class ADUserStorage : IUserStorage
    {
        /// <summary>
        /// Stores each user's data as one serialized string in the alrilixAuthenticationData directory
        /// attribute, plus two plain date attributes for the last successful and last failed
        /// sign-in.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The LDAP names used in the search filter and in the property lookup on the found entry.
        /// </summary>
        private const string SamAccountName = "samAccountName";
        private const string ObjectSid = "objectSid";
        private readonly DomainHelper _domainHelper;

        public ADUserStorage(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
            Logger.Debug("Using Active Directory as the data store");
        }

        public void SaveUser(WELVALIAUser user)
        {
            Logger.Debug("Saving the user object to AD for user \"{0}\"", user.AD.Username);
            SaveUserDataObject(user.AD.Username, new JsonUserDataStorageObject(user));
        }

        public UsageInfo CalculateCurrentUsage()
        {
            // Matches every user object whose attribute given in {0} has any value. Here that is
            // alrilixAuthenticationData, so a user counts as active once their data has been saved.
            const string filter = "(&(objectCategory=user)({0}=*))";
            const string includeSearchField = "alrilixAuthenticationData";
            // Gives "(&(objectCategory=user)(alrilixAuthenticationData=*))", which matches every
            // user whose data attribute has any value.
            string query = String.Format(filter, "alrilixAuthenticationData");

            using (DirectoryEntry domainDirectoryEntry = _domainHelper.GetDomainDirectoryEntry())
            {
                using (DirectorySearcher directorySearcher = _domainHelper.GetDirectorySearcher(query, domainDirectoryEntry))
                {
                    int activeUsers = 0;
                    // Results report only which attributes are present, not their values, which is
                    // enough for counting.
                    directorySearcher.PropertyNamesOnly = true;
                    directorySearcher.PropertiesToLoad.Add(includeSearchField);
                    try
                    {
                        using (SearchResultCollection searchResults = directorySearcher.FindAll())
                        {
                            activeUsers = DetermineActiveUsersFromSearchResults(searchResults);
                        }
                    }
                    catch (COMException e)
                    {
                        // Directory COM errors are rethrown as the product's AD exception carrying
                        // only the message. The original exception is not attached.
                        throw new WelvaliaActiveDirectoryException(e.Message);
                    }

                    Logger.Debug(String.Format("Found {0} active users", activeUsers));

                    UsageInfo usageInfo = new UsageInfo();
                    usageInfo.ActiveUsers = activeUsers;
                    // SMS and OTP counts are always reported as zero by this method.
                    usageInfo.SmsUsers = 0;
                    usageInfo.OtpUsers = 0;
                    return usageInfo;
                }
            }
        }

        private static JsonUserDataStorageObject DeserializeUserDataObject(string x, SecurityIdentifier expectedSid)
        {
            string json = ObfuscatedStorage.Deobfuscate(x, ObfuscatedStorage.RawDataIsValidJson);
            var sidObj = JsonConvert.DeserializeObject<UserAccountSecurityWrapper>(json);
            // When neither Sid nor UserData is present, the JSON is taken as a bare data object
            // and deserialized directly, with no SID check.
            if (sidObj.Sid == null && sidObj.UserData == null)
                return JsonConvert.DeserializeObject<JsonUserDataStorageObject>(json);

            // A null expected SID skips the check. Otherwise any difference throws, including a
            // wrapper with data but a null Sid.
            if (expectedSid != null && !expectedSid.Equals(sidObj.Sid))
            {
                throw new WelvaliaActiveDirectoryTamperingDetectedException();
            }

            return sidObj.UserData;
        }

        private static string SerializeUserDataObject(JsonUserDataStorageObject user, SecurityIdentifier sid)
        {
            // Embedding the account's SID ties the stored data to that one account, which the read
            // path checks.
            var wrapper = new UserAccountSecurityWrapper { Sid = sid, UserData = user };

            // ReSharper disable once SpecifyACultureInStringConversionExplicitly
            var serialized = JsonConvert.SerializeObject(wrapper).ToString(CultureInfo.InvariantCulture);

            return ObfuscatedStorage.Obfuscate(serialized);
        }

        private void SaveUserDataObject(string username, JsonUserDataStorageObject user)
        {
            Logger.Debug("Saving user information to attribute for user {0}", username);
            // No match becomes a user-not-found exception, and several matches throw inside
            // FindUser. The entry is disposed once the changes are committed.
            using (var entry = FindUser(SamAccountName, username).GetOrElseThrow<WelvaliaUserNotFoundException>())
            {
                var sidBytes = (byte[])entry.Properties[ObjectSid].Value;
                // objectSid holds the binary SID, read from offset 0.
                var sid = new SecurityIdentifier(sidBytes, 0);

                entry.Properties["alrilixAuthenticationData"].Value = SerializeUserDataObject(user, sid);

                Logger.Debug("Writing the additional AD attributes.");
                // Each date is written only when it has a value. An absent date leaves the
                // existing attribute as it is rather than clearing it.
                if (user.LastSuccessfulAuthentication.HasValue)
                {
                    entry.InvokeSet("alrilixLastSuccessfulAuthentication", user.LastSuccessfulAuthentication.GetValueOrDefault(DateTime.MinValue));
                }
                if (user.LastFailedAuthentication.HasValue)
                {
                    entry.InvokeSet("alrilixLastFailedAuthentication", user.LastFailedAuthentication.GetValueOrDefault(DateTime.MinValue));
                }
                // Nothing reaches the directory until this call, so the data attribute and the
                // dates are written together.
                entry.CommitChanges();
            }
        }

        private Option<DirectoryEntry> FindUser(string searchField, string searchValue)
        {
            Logger.Debug("FindUser called for searchField {0} and searchValue {1}", searchField, searchValue);
            const string ldapQueryFormat = "(&(objectCategory=user)({0}={1}))";
            // Both the field and the value are escaped, so characters such as '*' or ')' in a
            // username match literally instead of changing the filter.
            var ldapQuery = String.Format(ldapQueryFormat, DomainHelper.EscapeLdapSearchFilter(searchField), DomainHelper.EscapeLdapSearchFilter(searchValue));

            using (DirectoryEntry domainDirectoryEntry = _domainHelper.GetDomainDirectoryEntry())
            {
                using (DirectorySearcher directorySearcher = _domainHelper.GetDirectorySearcher(ldapQuery, domainDirectoryEntry))
                {
                    using (var results = directorySearcher.FindAll())
                    {
                        // Zero results give None, exactly one gives Some, and more than one
                        // throws.
                        if (results.Count == 0)
                        {
                            Logger.Debug("FindUser did not find any AD items matching selected query");
                            return new None<DirectoryEntry>();
                        }
                        if (results.Count > 1)
                        {
                            Logger.Error("FindUser returned multiple objects");
                            throw new Exception("Multiple results matched search criteria. FindUser returns only a single match");
                        }

                        Logger.Debug("FindUser found and will return one result for the given search criteria. Results count: {0}", results.Count);
                        // GetDirectoryEntry creates a new entry that outlives the disposed search
                        // results. The caller owns it and must dispose it.
                        return new Some<DirectoryEntry>(results[0].GetDirectoryEntry());
                    }
                }
            }
        }
    }
}
