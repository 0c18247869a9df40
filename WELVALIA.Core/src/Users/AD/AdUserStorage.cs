/*
 * Maps Active Directory user objects to WELVALIAUser instances and writes their second-factor data
 * back into the same directory objects. A read goes through FindUser or FindUserByGuid, then
 * AdUserDTO, then InflateUser, which decodes the stored auth-data attribute (or builds defaults
 * from the config history) and assembles the user in CreateWelvaliaUser. SaveUser reverses this
 * path: the last-authentication times go to their own attributes, and the rest is serialized with
 * the account SID into the auth-data attribute. The bulk scans share one volatile shutdown flag.
 * Only the integrated domain realm is served, and creating or deleting accounts is refused.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Runtime.Caching;

using WELVALIA.Core.Settings;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Exceptions;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Auditing;
using WELVALIA.Core.Users.Security;
using WELVALIA.Core.Users.Json;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;

using Newtonsoft.Json;

using NLog;

namespace WELVALIA.Core.Users.AD
{
    /// <summary>
    /// Keeps no per-user cache, so every lookup queries the directory again; the only cached value
    /// is the default-config history.
    /// </summary>
    public class AdUserStorage : IUserStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so one checker is shared by all instances; it is told per user GUID whether the
        /// auth-data attribute was present, on each inflate and after each save.
        /// </summary>
        private static MissingAuthDataPropertyChecker _missingAuthDataPropertyChecker = new MissingAuthDataPropertyChecker();

        private readonly DomainHelper _domainHelper;
        private readonly AdUserStorageKeys _userStorageKeys;
        /// <summary>
        /// Set by Shutdown and polled once per search result in CountUsersInternal, WithUsers and
        /// GetSimpleUserList; volatile so a running scan sees a flag set on another thread. Nothing
        /// in this class clears it, so later scans also throw on their first result.
        /// </summary>
        private volatile bool _shutdownRequested;
        private ISettingsProvider _settingsProvider;
        /// <summary>
        /// Per-instance MemoryCache holding only the default-user-config history, under a single
        /// key.
        /// </summary>
        private readonly ObjectCache _defaultUserConfigCache ;

        public AdUserStorage(DomainHelper domainHelper, AdUserStorageKeys userStorageKeys, ISettingsProvider settingsProvider)
        {
            _domainHelper = domainHelper;
            _userStorageKeys = userStorageKeys;
            _settingsProvider = settingsProvider;
            _defaultUserConfigCache = new MemoryCache("DefaultUserConfigCache");
        }

        public Option<WELVALIAUser> GetUser(RealmKey realm, string username)
        {
            // Only the integrated domain realm lives in AD; any other realm yields None without
            // querying the directory.
            if (realm != RealmUtils.GetIntegratedDomainRealmKey())
            {
                return new None<WELVALIAUser>();
            }

            // LoadUser returns null for a filtered or missing name, and InflateUser passes that
            // null on, which ends in None.
            AdUserDTO userDto = LoadUser(username);
            WELVALIAUser user = InflateUser(userDto);

            if (user == null)
            {
                return new None<WELVALIAUser>();
            }

            return new Some<WELVALIAUser>(user);
        }
        /// <summary>
        /// No realm check here: a GUID lookup goes to AD regardless of realm.
        /// </summary>
        public Option<WELVALIAUser> GetUserByGuid(string userGuid)
        {
            AdUserDTO userDto = LoadUserByGuid(userGuid);
            WELVALIAUser user = InflateUser(userDto);

            if (user == null)
            {
                return new None<WELVALIAUser>();
            }

            return new Some<WELVALIAUser>(user);
        }

        /// <summary>
        /// A null DTO gives null. A read can also write: a user whose profile needs migration is
        /// migrated and saved back through SaveUser before it is returned.
        /// </summary>
        private WELVALIAUser InflateUser(AdUserDTO userDto)
        {
            if (userDto == null)
            {
                return null;
            }

            // The checker gets only non-null presence, so an empty attribute counts as present
            // here, while the next test treats it as missing.
            _missingAuthDataPropertyChecker.Check(userDto.UserGuid.ToString(), userDto.AuthenticationData != null);

            JsonUserDataStorageObject authData;
            if (string.IsNullOrEmpty(userDto.AuthenticationData))
            {
                // With no stored data the user gets defaults, taken from the config history entry
                // in force when the AD account was created, not the current one.
                authData = new JsonUserDataStorageObject(DefaultUserConfigCreator.Create(RealmUtils.GetIntegratedDomainRealmKey(), GetDefaultUserConfigValidOn(userDto.Created)));
            }
            else
            {
                // Passing the account SID makes DeserializeUserDataObject reject a blob that was
                // written for another account.
                authData = DeserializeUserDataObject(userDto.AuthenticationData, userDto.SecurityIdentifier);
            }

            WELVALIAUser user = CreateWelvaliaUser(authData, userDto);

            // SaveUser throws if the account cannot be found again by name, and that exception
            // propagates out of this read.
            if (user.NeedMigration())
            {
                user.DoProfileMigration(null);
                SaveUser(user);
            }

            return user;
        }

        /// <summary>
        /// Credentials, enabled flags, audit counters and profile fields come from the decoded
        /// data; account fields come from the DTO. UnconfirmedData is built by recursion with the
        /// same DTO, so a pending change becomes its own full user object on the same AD account.
        /// </summary>
        private static WELVALIAUser CreateWelvaliaUser(JsonUserDataStorageObject authData, AdUserDTO userDto)
        {
            Credentials securityCredentials = new Credentials(
                authData.SmsSecurityCredential,
                authData.SoftTokenSecurityCredential,
                authData.HardTokenSecurityCredential,
                authData.MrkSecurityCredential,
                authData.PushSecurityCredential,
                authData.FidoSecurityCredential);

            EnabledCredentials enabledCredentials = new EnabledCredentials(
                authData.SmsEnabled,
                authData.SoftTokensEnabled,
                authData.HardTokensEnabled, 
                authData.SoftTokensPushEnabled,

                authData.FidoEnabled);

            // The last-auth times come from separate AD attributes, not from the blob. A blob
            // without ExternalLastAuthenticationTimesAreUtc is treated as false; SaveUser always
            // stores true.
            Audit audit = new Audit(
                Pre27TimeHelper.FixTime_LastAuthentication(userDto.LastSuccessfulAuthentication, authData.ExternalLastAuthenticationTimesAreUtc.GetValueOrDefault(false), "successful"),
                Pre27TimeHelper.FixTime_LastAuthentication(userDto.LastFailedAuthentication, authData.ExternalLastAuthenticationTimesAreUtc.GetValueOrDefault(false), "failed"),
                authData.LifetimeSuccesses,
                authData.LifetimeFailures,
                authData.UnsuccessfulAttempts);

            bool isLocked = authData.TwoFactorAuthIsLocked;

            return new WELVALIAUser(
                RealmUtils.GetIntegratedDomainRealmKey(),
                new AdUserAccount(userDto),
                enabledCredentials,
                securityCredentials,
                audit,
                isLocked,
                authData.InternalPhoneNumber,
                authData.ProvisionedWithCompleteId,
                authData.SelfEnrollmentKey,
                userDto.CanonicalName,
                authData.UnconfirmedData != null ? CreateWelvaliaUser(authData.UnconfirmedData, userDto) : null, 
                authData.ManualPhoneNumber,
                authData.ManualEmail,
                authData.ManualDisplayname,
                authData.ProfileVersion,
                authData.SoftTokenType,
                authData.JwtTokens,
                authData.UsedComponents
            );
        }

        /// <summary>
        /// The name filter runs before any directory query. The account type is only known from the
        /// search result, so it is checked afterwards. Each rejection returns null, the same as not
        /// found.
        /// </summary>
        private AdUserDTO LoadUser(string username)
        {
            if (!UserFilter.IsNameAllowed(username))
            {
                return null;
            }

            SearchResult searchResult = FindUser(username);

            if (searchResult == null)
            {
                return null;
            }

            AdUserDTO adUser = new AdUserDTO(searchResult, _userStorageKeys);

            if (!UserFilter.IsTypeAllowed(adUser.SamAccountType))
            {
                return null;
            }

            return adUser;
        }

        /// <summary>
        /// Here the name is known only after the lookup, so both filters are applied to the result.
        /// The entry is disposed whether or not it passes.
        /// </summary>
        private AdUserDTO LoadUserByGuid(string userGuid)
        {
            var searchResult = FindUserByGuid(userGuid);
            if (searchResult != null)
            {
                using (searchResult)
                {
                    var adUser = new AdUserDTO(searchResult, _userStorageKeys);
                    if (UserFilter.IsNameAllowed(adUser.SamAccountName) && UserFilter.IsTypeAllowed(adUser.SamAccountType))
                    {
                        return adUser;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes only to an existing AD account found by the user's name. A non-domain realm
        /// throws before any query, and a missing account throws WelvaliaUserNotFoundException.
        /// </summary>
        public void SaveUser(WELVALIAUser user, bool canCreateUser = false)
        {
            if (user.Realm != RealmUtils.GetIntegratedDomainRealmKey())
            {
                throw new Exception("Invalid realm for AdFileUserStorage: " + user.Realm);
            }

            Logger.Debug("User: {0}, AD phone: {1}, Internal phone: {2}, Complete ID provisioning: {3}", user.AD.Username, user.AD.PhoneNumber, user.InternalPhoneNumber, user.ProvisionedWithCompleteId);
            string username = user.AD.Username;
            SearchResult searchResult = FindUser(username);
            if (searchResult == null)
            {
                throw WelvaliaUserNotFoundException.Construct(username);
            }

            // The DTO supplies the account SID, which is stored with the data so later reads can
            // check it.
            AdUserDTO adUser = new AdUserDTO(searchResult, _userStorageKeys);
            var serializable = new JsonUserDataStorageObject(user);

            using (DirectoryEntry entry = searchResult.GetDirectoryEntry())
            {
                // Each last-auth time is written to its own attribute and cleared from the blob,
                // so it is stored once. A null time leaves the existing attribute unchanged.
                if (serializable.LastSuccessfulAuthentication.HasValue)
                {
                    entry.InvokeSet(_userStorageKeys.LastSuccessfulAuthentication, serializable.LastSuccessfulAuthentication.GetValueOrDefault(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc)));
                    serializable.LastSuccessfulAuthentication = null;
                }
                if (serializable.LastFailedAuthentication.HasValue)
                {
                    entry.InvokeSet(_userStorageKeys.LastFailedAuthentication, serializable.LastFailedAuthentication.GetValueOrDefault(DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc)));
                    serializable.LastFailedAuthentication = null;
                }

                // Marks the separately stored times as UTC for the Pre27TimeHelper calls in
                // CreateWelvaliaUser.
                serializable.ExternalLastAuthenticationTimesAreUtc = true;
                entry.Properties[_userStorageKeys.AuthenticationData].Value = SerializeUserDataObject(serializable, adUser.SecurityIdentifier);
                // The attribute writes and the new blob reach AD together in this single commit.
                entry.CommitChanges();
            }

            _missingAuthDataPropertyChecker.Check(user.AD.Guid, true);

            Logger.Trace("Saved data for user '{0}' to Active Directory.", username);
        }

        /// <summary>
        /// Accepts two layouts. The current one is a UserAccountSecurityWrapper with Sid and
        /// UserData. JSON that has neither property is read as a bare JsonUserDataStorageObject. In
        /// both cases the two last-auth times are cleared, because they are read from their own
        /// attributes.
        /// </summary>
        private static JsonUserDataStorageObject DeserializeUserDataObject(string data, SecurityIdentifier expectedSid)
        {
            string s = ObfuscatedStorage.Deobfuscate(data, ObfuscatedStorage.RawDataIsValidJson);

            UserAccountSecurityWrapper wrapper = JsonConvert.DeserializeObject<UserAccountSecurityWrapper>(s);
            if (wrapper.UserData != null)
            {
                wrapper.UserData.LastSuccessfulAuthentication = null;
                wrapper.UserData.LastFailedAuthentication = null;
            }

            if((wrapper.Sid == null) && (wrapper.UserData == null))
            {
                var oldUserData = JsonConvert.DeserializeObject<JsonUserDataStorageObject>(s);
                oldUserData.LastSuccessfulAuthentication = null;
                oldUserData.LastFailedAuthentication = null;
                return oldUserData;
            }

            // The test is true only when expectedSid is non-null and differs, so a null expected
            // SID skips the check. Example: a non-null expected SID with wrapper.Sid null makes
            // Equals return false, and the read throws.
            if ((expectedSid?.Equals(wrapper.Sid) == false))
            {
                throw new Exception("Invalid SID");
            }

            return wrapper.UserData;
        }

        private static string SerializeUserDataObject(JsonUserDataStorageObject user, SecurityIdentifier sid)
        {
            var wrapper = new UserAccountSecurityWrapper
            {
                Sid = sid,
                UserData = user
            };

            // ToString with a culture on a string returns the same string.
            var serialized = JsonConvert.SerializeObject(wrapper).ToString(CultureInfo.InvariantCulture);
            // The result is what SaveUser writes to the auth-data attribute and what
            // DeserializeUserDataObject decodes.
            return ObfuscatedStorage.Obfuscate(serialized);
        }

        /// <summary>
        /// Returns null for no match and throws WelvaliaActiveDirectoryAmbiguousResultException for
        /// more than one, so callers never choose among duplicates. The name is escaped so that
        /// filter characters in it cannot change the query.
        /// </summary>
        private SearchResult FindUser(string username)
        {
            Logger.Trace("Fetching user '{0}' from Active Directory...", username);
            var filter = string.Format("(&(objectCategory=user)(samAccountName={0}))", DomainHelper.EscapeLdapSearchFilter(username));

            using (DirectoryEntry domainDirectoryEntry = _domainHelper.GetDomainDirectoryEntry())
            using (DirectorySearcherWithoutLimits directorySearcher = new DirectorySearcherWithoutLimits(filter, domainDirectoryEntry))
            {
                // Every storage key is loaded so that AdUserDTO can be built from the result
                // without a second query.
                directorySearcher.Configure().PropertiesToLoad.AddRange(_userStorageKeys.All);

                if (directorySearcher.CountIsZero())
                {
                    Logger.Debug("Could not find user '{0}'.", username);
                    return null;
                }

                if (directorySearcher.CountIsMoreThanOne())
                {
                    string message = string.Format("Found multiple users with username '{0}'.", username);
                    Logger.Error(message);
                    throw new WelvaliaActiveDirectoryAmbiguousResultException(message);
                }

                return directorySearcher.GetSingle();
            }
        }


        /// <summary>
        /// Returns the entry found by DomainHelper, or null when there is none; the caller disposes
        /// the entry.
        /// </summary>
        private DirectoryEntry FindUserByGuid(string userGuid)
        {
            Logger.Trace("Fetching user with GUID '{0}' from Active Directory...", userGuid);
            var result = _domainHelper.GetUserByGuid(userGuid);
            if(result.HasValue)
            {
                return result.Value;
            }
            Logger.Debug("Could not find user with GUID '{0}'", userGuid);
            return null;
        }

        public void InvalidateCached(RealmKey realm, string username)
        {
            // We shortcircuit in GetUser, and thus never cache any users, so
            // there is no reason to be able to invalidate cached anything
        }

        /// <summary>
        /// Loads only name and type, the two fields the filters need. Accounts without
        /// samAccountName are not counted.
        /// </summary>
        private int CountUsersInternal()
        {
            Logger.Debug("Counting users");
            int counter = 0;
            const string filter = "(&(objectCategory=user))";
            using (DirectoryEntry domainDirectoryEntry = _domainHelper.GetDomainDirectoryEntry())
            using (DirectorySearcherWithoutLimits directorySearcher = new DirectorySearcherWithoutLimits(filter, domainDirectoryEntry))
            {
                directorySearcher.Configure().PropertiesToLoad.Add(_userStorageKeys.SamAccountName);
                directorySearcher.Configure().PropertiesToLoad.Add(_userStorageKeys.SamAccountType);
                // Only COMException is wrapped, and it keeps just its message. The shutdown
                // exception is a plain Exception and passes through unchanged.
                try
                {
                    foreach (SearchResult searchResult in directorySearcher)
                    {
                        if (_shutdownRequested)
                        {
                            Logger.Trace("Stopping the users task");
                            throw new Exception("Users operation interrupted");
                        }

                        if (searchResult.Properties.Contains(_userStorageKeys.SamAccountName))
                        {
                            string username = (string)searchResult.Properties[_userStorageKeys.SamAccountName][0];
                            // A missing type gives null, which is passed to IsTypeAllowed as is.
                            int? type = (int?)searchResult.Properties.GetFirstOrNull("samAccountType");
                            if (UserFilter.IsNameAllowed(username) && UserFilter.IsTypeAllowed(type))
                            {
                                counter++;
                            }
                        }
                    }
                }
                catch (COMException comException)
                {
                    throw new WelvaliaActiveDirectoryException(comException.Message);
                }
            }
            Logger.Debug("done");
            return counter;
        }

        /// <summary>
        /// A null realmOrNull means all realms, AD included. With tryOptimizeOutUnused, only
        /// accounts whose auth-data attribute is set are listed, so users still on defaults are
        /// skipped. A null structurePath searches the whole domain; otherwise the search starts at
        /// that raw entry.
        /// </summary>
        public void WithUsers(bool tryOptimizeOutUnused, Action<WELVALIAUser> action, RealmKey realmOrNull, string structurePath)
        {
            if (realmOrNull != null && realmOrNull != RealmUtils.GetIntegratedDomainRealmKey())
            {
                return;
            }

            // The attribute name is escaped because it is placed inside the LDAP filter.
            string filter = tryOptimizeOutUnused ? String.Format("(&(objectCategory=user)({0}=*))", DomainHelper.EscapeLdapSearchFilter(_userStorageKeys.AuthenticationData)) : "(&(objectCategory=user))";

            using (DirectoryEntry directorySearcherEntry = structurePath == null ? _domainHelper.GetDomainDirectoryEntry() : _domainHelper.GetRawDirectoryEntry(structurePath))
            using (DirectorySearcherWithoutLimits directorySearcher = new DirectorySearcherWithoutLimits(filter, directorySearcherEntry))
            {
                directorySearcher.Configure().PropertiesToLoad.AddRange(_userStorageKeys.All);
                try
                {
                    foreach (SearchResult searchResult in directorySearcher)
                    {
                        if (_shutdownRequested)
                        {
                            Logger.Trace("Stopping the users task");
                            throw new Exception("Users operation interrupted");
                        }

                        if (searchResult.Properties.Contains(_userStorageKeys.SamAccountName))
                        {
                            AdUserDTO adUser = new AdUserDTO(searchResult, _userStorageKeys);

                            WELVALIAUser user = null;
                            // A user whose data fails to decode or inflate is logged and skipped,
                            // so one bad entry does not end the scan.
                            try
                            {
                                user = InflateUser(adUser);
                            }
                            catch (Exception e)
                            {
                                Logger.Warn(e, "Error while inflating user '{0}'.", adUser.SamAccountName);
                            }

                            // The filters run after InflateUser, so an excluded account may still
                            // be migrated and saved during the scan.
                            if ((user != null) && UserFilter.IsNameAllowed(user.AD.Username) && UserFilter.IsTypeAllowed(adUser.SamAccountType))
                            {
                                action(user);
                            }
                        }
                    }
                }
                catch (COMException comException)
                {
                    throw new WelvaliaActiveDirectoryException(comException.Message);
                }
            }
        }

        /// <summary>
        /// Lists only accounts with the auth-data attribute set and loads just name and objectGuid.
        /// UserFilter is not applied here, and every entry gets the integrated domain realm.
        /// </summary>
        public List<SimpleUser> GetSimpleUserList(bool orderByGuid)
        {
            var siUserList = new List<SimpleUser>();
            string filter = string.Format("(&(objectCategory=user)({0}=*))", DomainHelper.EscapeLdapSearchFilter(_userStorageKeys.AuthenticationData));

            using (DirectoryEntry directorySearcherEntry = _domainHelper.GetDomainDirectoryEntry())
            using (DirectorySearcherWithoutLimits directorySearcher = new DirectorySearcherWithoutLimits(filter, directorySearcherEntry))
            {
                directorySearcher.Configure().PropertiesToLoad.AddRange(new[] { _userStorageKeys.SamAccountName, AdUserStorageKeys.ObjectGuid });
                try
                {
                    foreach (SearchResult searchResult in directorySearcher)
                    {
                        if (_shutdownRequested)
                        {
                            Logger.Trace("Stopping the users task");
                            throw new Exception("Users operation interrupted");
                        }

                        if (searchResult.Properties.Contains(_userStorageKeys.SamAccountName))
                        {
                            var adUserName = (string)searchResult.Properties.GetFirst(_userStorageKeys.SamAccountName);
                            // new Guid(byte[]) needs the 16-byte objectGuid; ToString gives the
                            // hyphenated lowercase form, and OrderBy below compares these strings.
                            var adUserGuid = new Guid((byte[])searchResult.Properties.GetFirst(AdUserStorageKeys.ObjectGuid)).ToString();
                            var adUserRealm = RealmUtils.GetIntegratedDomainRealmKey();
                            siUserList.Add(new SimpleUser
                                {
                                    Name = adUserName,
                                    Guid = adUserGuid,
                                    Realm = adUserRealm.Text
                                });

                        }
                    }
                }
                catch (COMException comException)
                {
                    throw new WelvaliaActiveDirectoryException(comException.Message);
                }
            }

            if (orderByGuid)
            {
                // Sorted with the default string comparer.
                return siUserList.OrderBy(u => u.Guid).ToList();
            }
            return siUserList;
        }

        public void Shutdown()
        {
            _shutdownRequested = true;
        }

        /// <summary>
        /// A null realm also counts the AD users.
        /// </summary>
        public int CountUsers(RealmKey realm)
        {
            if (realm != null && realm != RealmUtils.GetIntegratedDomainRealmKey())
            {
                return 0;
            }

            return CountUsersInternal();
        }

        public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname)
        {
            throw new WelvaliaUserInvalidOperationException("Cannot create user in integrated AD storage");
        }

        public void DeleteUser(RealmKey realm, string username)
        {
            throw new WelvaliaUserInvalidOperationException("Cannot delete user in integrated AD storage");
        }

        /// <summary>
        /// Returns false for every realm, including the domain realm this storage serves.
        /// </summary>
        public bool OwnsUsers(RealmKey realm)
        {
            return false;
        }

        /// <summary>
        /// Walks the history in list order and keeps the last entry whose ValidFrom is not after
        /// date. It stops at the first later entry, so Items must be ascending by ValidFrom.
        /// Example: with entries from T1 and T2 (T1 &lt; T2), a date between them gives T1's
        /// config, and a date before T1 gives a new DefaultUserConfig.
        /// </summary>
        private DefaultUserConfig GetDefaultUserConfigValidOn(DateTime date)
        {
            var current = GetDefaultUserConfig();
            var validOn = new DefaultUserConfig();
            foreach (var c in current.Items)
            {
                if (date < c.ValidFrom)
                {
                    break;
                }
                validOn = c.DefaultUserConfig;
            }
            return validOn;
        }

        /// <summary>
        /// Two concurrent misses both read the settings, and the later Set replaces the earlier
        /// value.
        /// </summary>
        private DefaultUserConfigWithHistorySerialzable GetDefaultUserConfig()
        {
            string cacheKey = "default";

            var cachedItem = _defaultUserConfigCache.Get(cacheKey) as DefaultUserConfigWithHistorySerialzable;
            if (cachedItem != null)
            {
                Logger.Trace("Default authentication types found in cache");
                return cachedItem;
            }
            Logger.Trace("Default authentication types not found in cache");
            
            var coreSettingsAccess = new CoreSettingsAccess(_settingsProvider);

            var config = coreSettingsAccess.GetDefaultUserConfigHistory();

            // Cache the fetched value for five seconds
            _defaultUserConfigCache.Set(cacheKey, config, DateTime.Now.AddSeconds(5));

            return config;
        }

        public void CreateUser(RealmKey realm, string username, string phone, string email, string displayname, string distinguishedName, string syncPhone, string syncEmail, string syncDisplayname, EnabledCredentials enabledCredentials)
        {
            throw new WelvaliaUserInvalidOperationException("Cannot create user in integrated AD storage");
        }
    }

    /// <summary>
    /// Ties stored user data to one account SID; JsonSecurityIdentifierConverter handles the SID's
    /// JSON form.
    /// </summary>
    public class UserAccountSecurityWrapper
    {
        [JsonConverter(typeof(JsonSecurityIdentifierConverter))]
        public SecurityIdentifier Sid { get; set; }

        public JsonUserDataStorageObject UserData { get; set; }
    }
}
