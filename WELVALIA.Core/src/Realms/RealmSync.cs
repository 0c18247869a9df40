/*
 * Synchronizes a realm's stored users with an LDAP directory and looks up single directory users.
 * Both operations hold one static lock, so in this process only one of them runs at a time.
 * Execute connects using the realm's sync options and requires the server GUID to match the realm
 * key. It then collects the filtered directory users, deletes stored users that are absent from
 * the directory, updates existing users and creates new ones. Removals and additions are reported
 * to the licensing service, and the answer decides whether new users get the default credentials.
 * Finally it refreshes the realm's organizational units and last sync time. GetUserFromSyncRealm
 * runs a narrowed search for one name and applies the same attribute reading and filters.
 */
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Core.Services;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Realms;

using Newtonsoft.Json;
using NLog;

using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;

namespace WELVALIA.Core.Realms
{
    public class RealmSync
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared by Execute and GetUserFromSyncRealm, so a single-user lookup waits for a full
        /// sync to finish, and the reverse.
        /// </summary>
        private static object syncLock = new object();

        /// <summary>
        /// Returns the added, updated and deleted counts. ArgumentException is rethrown as
        /// WelvaliaException, and WelvaliaException passes through unchanged.
        /// </summary>
        public static SyncRealmDone Execute(IStorageProvider provider,
            IRealmStorage storage, RealmKey key, RealmSyncOptions options, ILicensingService licensingService)
        {
            // The lock is held for the whole run, including LDAP enumeration, storage writes and
            // licensing calls.
            lock (syncLock)
            {
                try
                {
                    Logger.Trace("Synchronizing realm: {0} with {1}",
                        key, RealmSyncOptions.GetName(options));
                    // The connection is checked before any settings are read or any search is
                    // made.
                    RealmManagementService.CheckLdapConnection(options);
                    string mobile = new CoreSettingsAccess(provider.Get().settingsProvider).GetMobileNumberAttribute();
                    string emailAttribute = new CoreSettingsAccess(provider.Get().settingsProvider).GetEmailAttribute();
                    string displaynameAttribute = new CoreSettingsAccess(provider.Get().settingsProvider).GetDisplaynameAttribute();
                    // The attribute names from the core settings go in here. The result supplies
                    // the search filter, the attribute names read from each entry and the
                    // authentication type.
                    var ldapSyncParams = options.getLdapSyncParams(mobile, emailAttribute, displaynameAttribute);

                    // The name attribute is resolved from the first search result and kept for
                    // every later result.
                    string userAttribute = null;
                    Logger.Trace("Connecting LDAP server, Path={0} User={1} Cred={2} Auth={3}",
                        options.ServerPath, options.User, options.Password == "" ? "False" : "True", ldapSyncParams.AuthenticationType);
                    using (var root = new DirectoryEntry(options.ServerPath, options.User, options.Password, ldapSyncParams.AuthenticationType))
                    {
                        //check whether server guid is same otherwise report a different server problem
                        var serverGuid = RealmManagementService.GetSyncServerGUID(root);
                        Logger.Trace("LDAP Connected...");
                        Logger.Trace("Sync Sever guid: {0}", serverGuid);
                        // The GUID comparison ignores case. A mismatch throws before any user is
                        // read or any storage is changed.
                        if (!serverGuid.Equals(key.Id, StringComparison.InvariantCultureIgnoreCase))
                        {
                            throw new WelvaliaRealmSyncGuidMismatch(serverGuid, key.Id);
                        }
                        // The whole directory result is collected here before stored users are
                        // touched.
                        var syncUsers = new List<UserBasicData>();

                        Logger.Trace("LDAP Search Filter: {0}", ldapSyncParams.UserObjectFilter);
                        using (var searcher = new DirectorySearcherWithoutLimits(ldapSyncParams.UserObjectFilter, root))
                        {
                            Logger.Trace("Enumerating LDAP results...");
                            foreach (SearchResult sr in searcher)
                            {
                                string userName = null;
                                string phone = null;
                                string email = null;
                                string displayname = null;
                                string distinguishedName = null; 
                                // The attribute choice and the Contains check run only for the
                                // first result. Later results are checked only by the empty-value
                                // test below.
                                if (userAttribute == null)
                                {   //not initialized yet, initialize once in here
                                    //if user attribute name was not specified in the configuration, lets use default ones
                                    if (ldapSyncParams.UserAttributeName == null)
                                    {   //IsADLds == false -> its Active Directory, isLds == true -> its Lightweight Directory Services (ADLDS)
                                        // With no configured attribute, the default is
                                        // SamAccountName for LdapServerType.Windows and cn for any
                                        // other type.
                                        userAttribute = options.LdapType == LdapServerType.Windows ? "SamAccountName" : "cn";
                                    }
                                    else
                                    {
                                        userAttribute = ldapSyncParams.UserAttributeName;
                                    }
                                    //check whether ldap contains the attribute
                                    if (!sr.Properties.Contains(userAttribute))
                                    {
                                        throw new WelvaliaSyncLdapException(
                                            string.Format("LDAP user object doesn't contain an attribute '{0}'", userAttribute));
                                    }
                                }
                                //check whether ldap contains the attribute
                                if (sr.Properties[userAttribute].Count > 0)
                                {
                                    userName = sr.Properties[userAttribute][0].ToString();
                                }
                                Logger.Trace("Found user: {0}", userName);
                                // A single entry with an empty name aborts the whole sync with an
                                // exception; it is not skipped.
                                if (string.IsNullOrEmpty(userName))
                                {
                                    throw new WelvaliaSyncLdapException(
                                        string.Format("Atribute '{0}' in LDAP user object is empty", userAttribute));
                                }
                                // Phone is read only when an attribute name is configured and the
                                // entry has a value; email and display name below follow the same
                                // rule.
                                if (!string.IsNullOrEmpty(ldapSyncParams.PhoneAttributeName) &&
                                    sr.Properties[ldapSyncParams.PhoneAttributeName].Count > 0)
                                {
                                    phone = sr.Properties[ldapSyncParams.PhoneAttributeName][0].ToString();
                                }
                                Logger.Trace("Found phone: {0}", phone);
                                if (!string.IsNullOrEmpty(ldapSyncParams.EmailAttributeName) &&
                                    sr.Properties[ldapSyncParams.EmailAttributeName].Count > 0)
                                {
                                    email = sr.Properties[ldapSyncParams.EmailAttributeName][0].ToString();
                                }
                                Logger.Trace("Found email: {0}", email);
                                if (!string.IsNullOrEmpty(ldapSyncParams.DisplaynameAttributeName) &&
                                    sr.Properties[ldapSyncParams.DisplaynameAttributeName].Count > 0)
                                {
                                    displayname = sr.Properties[ldapSyncParams.DisplaynameAttributeName][0].ToString();
                                }
                                Logger.Trace("Found displayname: {0}", displayname);
                                // Unlike the other attributes, this one is checked only for null,
                                // not for an empty name.
                                if (ldapSyncParams.DistinguishedNameAttributeName != null &&
                                       sr.Properties[ldapSyncParams.DistinguishedNameAttributeName].Count > 0)
                                {
                                    distinguishedName = sr.Properties[ldapSyncParams.DistinguishedNameAttributeName][0].ToString();
                                }
                                Logger.Trace("Found distinguished name: {0}", distinguishedName);

                                if (!string.IsNullOrEmpty(userName))
                                {
                                    // When the configured attribute gives no distinguished name,
                                    // the entry's adspath with the server name removed is used
                                    // instead.
                                    if (string.IsNullOrEmpty(distinguishedName) && sr.Properties["adspath"].Count > 0)
                                    {
                                        distinguishedName = DomainHelper.GetPathWithoutServerName(sr.Properties["adspath"][0].ToString());
                                    }

                                    // Entries rejected by UserFilter are left out of syncUsers.
                                    // Any stored user with the same name is therefore deleted in
                                    // the step below.
                                    if (!UserFilter.IsNameAllowed(userName))
                                    {
                                        Logger.Trace("Skipping name \"{0}\"", userName);
                                        continue;
                                    }
                                    if (!UserFilter.IsTypeAllowed(GetSamAccountType(sr)))
                                    {
                                        Logger.Trace("Skipping type of \"{0}\"", userName);
                                        continue;
                                    };

                                    // Missing phone, email and display name are stored as "".
                                    // DistinguishedName can still be null.
                                    syncUsers.Add(
                                        new UserBasicData
                                        {
                                            Name = userName,
                                            Phone = string.IsNullOrEmpty(phone) ? "" : phone,
                                            Email = string.IsNullOrEmpty(email) ? "" : email,
                                            Displayname = string.IsNullOrEmpty(displayname) ? "" : displayname,
                                            DistinguishedName = distinguishedName
                                        });
                                }
                            }
                        }
                        //synchronize
                        var result = new SyncRealmDone();
                        var userStorage = provider.Get().userStorage;

                        // Counts deleted users that had any enabled credential, for the licensing
                        // report.
                        var LicUsers = 0;
                        
                        // Visits the realm's stored users. A stored user stays when its name
                        // matches a directory name ignoring case, so directory "Bob" keeps stored
                        // "bob".
                        userStorage.WithUsers(false, (user) =>
                        {
                            if (!syncUsers.Exists((u) => //User is not among the synchronized user ->>> delete
                                    u.Name.Equals(user.AD.Username, StringComparison.InvariantCultureIgnoreCase)))
                            {
                                Logger.Trace("Deleting user \"{0}\"", user.AD.Username);
                                
                                if (user.EnabledCredentials.Any)
                                {
                                    LicUsers++;
                                }
                                // Deletion happens inside the callback, once per stored user with
                                // no match. If syncUsers is empty, every stored user of the realm
                                // is deleted.
                                userStorage.DeleteUser(user.Realm, user.AD.Username);

                                result.DeletedCount++;
                            }
                        },
                        key);

                        // Removals are reported only as active users; the per-credential counts
                        // are 0.
                        var usageInfo = new UsageInfo
                        {
                            ActiveUsers = LicUsers,
                            AppUsers = 0,
                            SmsUsers = 0,
                            HardTokenUsers = 0,
                            FIDOUsers = 0
                        };
                        
                        string licenseWarning;
                        // The return value and warning are not used, and the sync continues
                        // whatever the licensing service answers.
                        licensingService.NotifyUsersRemoved(usageInfo, out licenseWarning);

                        // Creating and updating are skipped when the directory returned no usable
                        // users.
                        if (syncUsers.Count > 0)
                        {
                            //get the default configuration for new users by syncing
                            var defaultUserConfig = DefaultUserConfigCreator
                                .Create(key, new CoreSettingsAccess(provider.Get().settingsProvider).GetDefaultUserConfig()).EnabledCredentials;

                            // Collects new users that would get default credentials. They are
                            // created only after the licensing step below.
                            List<UserBasicData> tmpUserData = new List<UserBasicData>();

                            Logger.Trace("Found {0} users to synchronize", syncUsers.Count);
                            foreach (var userData in syncUsers)
                            {
                                // Looks up the user by name in this realm; a missing user comes
                                // back as null.
                                var user = userStorage.GetUser(key, userData.Name).GetOrElse(() => null);
                                // A new user is created at once when the defaults enable no
                                // credentials, and no licence usage is reported.
                                if (user == null && defaultUserConfig.None)
                                { //User is not among the realm's users and credentials aren't enabled -> create with no credentials enabled
                                    Logger.Trace("Adding user \"{0}\" into the realm", userData.Name);
                                    userStorage.CreateUser(key, userData.Name, null, null, null, userData.DistinguishedName, userData.Phone, userData.Email, userData.Displayname, defaultUserConfig);
                                    result.AddedCount++;
                                }
                                else if (user == null && defaultUserConfig.Any)
                                {
                                    //Count usage
                                    tmpUserData.Add(userData);
                                }
                                else
                                { //User exists in the realm's users -> update its attributes
                                    Logger.Trace("Updating user \"{0}\"", userData.Name);
                                    // The JSON round trip builds a new InMemoryADUserAccount from
                                    // user.AD. Its fields are then overwritten with the directory
                                    // values.
                                    var adAccount = JsonConvert.DeserializeObject<Users.Json.InMemoryADUserAccount>(JsonConvert.SerializeObject(user.AD));
                                    // The name is overwritten with the directory's spelling,
                                    // including its casing.
                                    adAccount.Username = userData.Name;
                                    adAccount.PhoneNumber = userData.Phone;
                                    adAccount.Email = userData.Email;
                                    adAccount.Displayname = userData.Displayname;
                                    adAccount.DistinguishedName = userData.DistinguishedName;
                                    //update user - all properties must be set
                                    var uu = user.Copy();
                                    // The copy gets this realm's key and the new AD account before
                                    // it is saved, so all its properties are set.
                                    uu.Realm = key;
                                    uu.AD = adAccount;
                                    userStorage.SaveUser(uu,false);

                                    result.UpdatedCount++;
                                }
                            }

                            //Subscription usage handling (for error notification and for cleanup, so the default 2fa for new users wont be set)
                            if (tmpUserData.Count > 0)
                            {
                                // Each type counts every new user whose default enables it. For
                                // example, 3 new users with app and SMS enabled, but not hard
                                // tokens or FIDO, give Active 3, App 3, Sms 3, HardToken 0, FIDO
                                // 0.
                                UsageInfo usage = new UsageInfo { 
                                    ActiveUsers = defaultUserConfig.Any ? tmpUserData.Count : 0,  
                                    AppUsers = defaultUserConfig.SomeOfMobileApp ? tmpUserData.Count : 0,   
                                    SmsUsers = defaultUserConfig.SmsOtps ? tmpUserData.Count : 0, 
                                    HardTokenUsers = defaultUserConfig.HardTokens ? tmpUserData.Count : 0,
                                    FIDOUsers = defaultUserConfig.FIDO ? tmpUserData.Count : 0 
                                };
                                string licenseWarning2;
                                var usResult = licensingService.NotifyUsersAdded(usage, out licenseWarning2);
                                // If the whole batch is accepted, every new user is created with
                                // the default credentials.
                                if (usResult)
                                {
                                    foreach (var userData in tmpUserData)
                                    {
                                        Logger.Trace("Adding user \"{0}\" into the realm", userData.Name);
                                        userStorage.CreateUser(key, userData.Name, null, null, null, userData.DistinguishedName, userData.Phone, userData.Email, userData.Displayname, defaultUserConfig);
                                        result.AddedCount++;
                                    }
                                }
                                else
                                {
                                    // Describes one user's worth of usage, for the one-by-one
                                    // fallback.
                                    UsageInfo usage2 = new UsageInfo
                                    {
                                        ActiveUsers = defaultUserConfig.Any ? 1 : 0,
                                        AppUsers = defaultUserConfig.SomeOfMobileApp ? 1 : 0,
                                        SmsUsers = defaultUserConfig.SmsOtps ? 1 : 0,
                                        HardTokenUsers = defaultUserConfig.HardTokens ? 1 : 0,
                                        FIDOUsers = defaultUserConfig.FIDO ? 1 : 0
                                    };
                                    //add new users one by one - once the subscription is exhausted, without default 2FA
                                    bool usResult2 = true;
                                    // After the first refused notification, usResult2 stays false.
                                    // No more licensing calls are made, and each remaining user is
                                    // created with no credentials. For example, with 5 new users
                                    // and 2 accepted, the first 2 get the defaults, the last 3 get
                                    // none, and AddedCount rises by 5.
                                    foreach (var userData in tmpUserData)
                                    {
                                        if (usResult2)
                                        {
                                            // Each accepted call reports one more user before that
                                            // user is created.
                                            usResult2 = licensingService.NotifyUsersAdded(usage2, out licenseWarning);
                                            if (usResult2)
                                            {
                                                Logger.Trace("Adding user \"{0}\" into the realm", userData.Name);
                                                userStorage.CreateUser(key, userData.Name, null, null, null, userData.DistinguishedName, userData.Phone, userData.Email, userData.Displayname, defaultUserConfig);
                                                result.AddedCount++;
                                                continue;
                                            }
                                        }
                                        //This happens only if usResult2 is false
                                        Logger.Trace("Adding user \"{0}\" into the realm without default 2FA, subscription consume failed. Please ensure that your subscription is valid and has sufficient credits for this operation.", userData.Name);
                                        // All five credential flags are false, so this user is
                                        // created with no enabled credentials.
                                        userStorage.CreateUser(key, userData.Name, null, null, null, userData.DistinguishedName, userData.Phone, userData.Email, userData.Displayname, new EnabledCredentials(false,false,false,false,false));
                                        result.AddedCount++;
                                    }
                                }
                            }
                        }

                        // A failure while refreshing organizational units is logged and swallowed.
                        // User changes made above stay, and the last sync time is still set.
                        try
                        {
                            var realm = storage.LoadRealm(key, false);
                            // A fresh organizational unit list is read with the same server path,
                            // credentials and authentication type as the user search, and it
                            // replaces the realm's list.
                            realm.OrganizationalUnits = RealmManagementService.GetOrganizationalUnits(options.ServerPath, options.User, options.Password, options.LdapType, ldapSyncParams.AuthenticationType);
                            storage.SaveRealm(realm);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "An error occurred during getting organizational units from sync realm.");
                        }
                        //update realm's last sync time
                        var syncTime = DateTime.UtcNow;
                        // The time is UTC and is written through the provider's realm storage, not
                        // the storage parameter.
                        provider.Get().realmStorage.SetLastSync(key, syncTime);

                        Logger.Trace("Added/Updated/Deleted users {0}/{1}/{2}",
                            result.AddedCount, result.UpdatedCount, result.DeletedCount);

                        return result;
                    }
                }
                catch (ArgumentException ex)
                {
                    // Only the message of the ArgumentException is carried over.
                    throw new WelvaliaException(ex.Message);
                }
                catch (WelvaliaException)
                {
                    // Rethrown as is, so the GUID check and attribute errors thrown above that
                    // derive from WelvaliaException reach the caller unchanged.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any exception that is not a WelvaliaException is passed to
                    // ExceptionDetect.Walk and then rethrown unchanged by the bare throw.
                    ExceptionDetect.Walk(ex, options);
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns null for a blank name, no match or a name or type rejected by UserFilter. Throws
        /// when more than one entry matches. Otherwise returns the single entry's data, normalized
        /// the same way Execute normalizes it.
        /// </summary>
        public static Users.UserBasicData GetUserFromSyncRealm(IStorageProvider provider, IRealmStorage storage, RealmKey key, RealmSyncOptions options, string userName)
        {
            lock (syncLock)
            {
                try
                {
                    Logger.Trace("Getting user from synchronized realm: {0} with {1}, user {2}",
                        key, RealmSyncOptions.GetName(options), userName);
                    // A null, empty or whitespace name returns null before any LDAP connection is
                    // made.
                    if (string.IsNullOrWhiteSpace(userName))
                    {
                        Logger.Debug("Getting user from synchronized realm: {0} with {1}, user is null or empty string",
                            key, RealmSyncOptions.GetName(options));
                        return null;
                    }
                    RealmManagementService.CheckLdapConnection(options);


                    string mobile = new CoreSettingsAccess(provider.Get().settingsProvider).GetMobileNumberAttribute();
                    string email = new CoreSettingsAccess(provider.Get().settingsProvider).GetEmailAttribute();
                    string displayname = new CoreSettingsAccess(provider.Get().settingsProvider).GetDisplaynameAttribute();
                    var ldapSyncParams = options.getLdapSyncParams(mobile, email, displayname);


                    string userAttribute = null;
                    Logger.Trace("Connecting LDAP server, Path={0} User={1} Cred={2} Auth={3}",
                        options.ServerPath, options.User, options.Password == "" ? "False" : "True", ldapSyncParams.AuthenticationType);
                    // No server GUID comparison is made in this method.
                    using (var root = new DirectoryEntry(options.ServerPath, options.User, options.Password, ldapSyncParams.AuthenticationType))
                    {
                        Logger.Trace("LDAP Connected...");
                        // userAttribute is always null at this point, so the attribute is chosen
                        // on every call, using the same defaults as Execute.
                        if (userAttribute == null)
                        {   //not initialized yet, initialize once in here
                            //if user attribute name was not specified in the configuration, lets use default ones
                            if (ldapSyncParams.UserAttributeName == null)
                            {   //IsADLds == false -> its Active Directory, isLds == true -> its Lightweight Directory Services (ADLDS)
                                userAttribute = options.LdapType == LdapServerType.Windows ? "SamAccountName" : "cn";
                            }
                            else
                            {
                                userAttribute = ldapSyncParams.UserAttributeName;
                            }
                        }
                        // The name is escaped before it goes into the filter. On a Windows server
                        // with no configured attribute, "bob" becomes "(SamAccountName=bob)".
                        var LdapSearchFilterToAdd_new = "(" + userAttribute + "=" + DomainHelper.EscapeLdapSearchFilter(userName) + ")";
                        var newFilter = LdapSearchFilterToAdd_new;
                        if (!string.IsNullOrEmpty(ldapSyncParams.UserObjectFilter))
                        {
                            // The configured filter and the name clause are combined under an
                            // outer AND. For example, "(objectClass=user)" becomes
                            // "(&(objectClass=user)(cn=bob))".
                            newFilter = "(&" + ldapSyncParams.UserObjectFilter + LdapSearchFilterToAdd_new + ")";
                        }
                        Logger.Trace("LDAP Search Filter: {0}", newFilter);
                        using (var searcher = new DirectorySearcherWithoutLimits(newFilter, root))
                        {
                            Logger.Trace("Enumeratin LDAP results...");
                            // Zero matches returns null and more than one throws, so only a unique
                            // match goes on.
                            if (searcher.CountIsZero())
                            {
                                Logger.Debug("Could not find user '{0}'.", userName);
                                return null;
                            }
                            if (searcher.CountIsMoreThanOne())
                            {
                                var errMessage = string.Format("Found multiple users with username '{0}'.", userName);
                                Logger.Error(errMessage);
                                throw new WelvaliaActiveDirectoryAmbiguousResultException(errMessage);
                            }

                            string curUserName = null;
                            string curPhone = null;
                            string curEmail = null;
                            string curDisplayname = null;
                            string curDN = null;

                            SearchResult sr = searcher.GetSingle();      

                            //check whether ldap contains the attribute
                            if (!sr.Properties.Contains(userAttribute))
                            {
                                throw new WelvaliaSyncLdapException(
                                    string.Format("LDAP user object doesn't contain an attribute '{0}'", userAttribute));
                            }
                            //check whether ldap contains the attribute
                            if (sr.Properties[userAttribute].Count > 0)
                            {
                                curUserName = sr.Properties[userAttribute][0].ToString();
                            }
                            if (string.IsNullOrEmpty(curUserName))
                            {
                                throw new WelvaliaSyncLdapException(
                                    string.Format("Atribute '{0}' in LDAP user object is empty", userAttribute));
                            }

                            if (!string.IsNullOrEmpty(ldapSyncParams.PhoneAttributeName) &&
                                sr.Properties[ldapSyncParams.PhoneAttributeName].Count > 0)
                            {
                                curPhone = sr.Properties[ldapSyncParams.PhoneAttributeName][0].ToString();
                            }
                            if (!string.IsNullOrEmpty(ldapSyncParams.EmailAttributeName) &&
                                sr.Properties[ldapSyncParams.EmailAttributeName].Count > 0)
                            {
                                curEmail = sr.Properties[ldapSyncParams.EmailAttributeName][0].ToString();
                            }
                            if (!string.IsNullOrEmpty(ldapSyncParams.DisplaynameAttributeName) &&
                                sr.Properties[ldapSyncParams.DisplaynameAttributeName].Count > 0)
                            {
                                curDisplayname = sr.Properties[ldapSyncParams.DisplaynameAttributeName][0].ToString();
                            }
                            if (ldapSyncParams.DistinguishedNameAttributeName != null &&
                                sr.Properties[ldapSyncParams.DistinguishedNameAttributeName].Count > 0)
                            {
                                curDN = sr.Properties[ldapSyncParams.DistinguishedNameAttributeName][0].ToString();
                            }

                            if (!string.IsNullOrEmpty(curUserName))
                            {
                                if (string.IsNullOrEmpty(curDN) && sr.Properties["adspath"].Count > 0)
                                {
                                    curDN = DomainHelper.GetPathWithoutServerName(sr.Properties["adspath"][0].ToString());
                                }

                                // A name or type rejected by UserFilter gives null, the same
                                // answer as a user that was not found.
                                if (!UserFilter.IsNameAllowed(curUserName))
                                {
                                    Logger.Trace("Skipping name \"{0}\"", curUserName);
                                    return null;
                                }
                                if (!UserFilter.IsTypeAllowed(GetSamAccountType(sr)))
                                {
                                    Logger.Trace("Skipping type of \"{0}\"", curUserName);
                                    return null;
                                };

                                return new UserBasicData
                                    {
                                        Name = curUserName,
                                        Phone = string.IsNullOrEmpty(curPhone) ? "" : curPhone,
                                        Email = string.IsNullOrEmpty(curEmail) ? "" : curEmail,
                                        Displayname = string.IsNullOrEmpty(curDisplayname) ? "" : curDisplayname,
                                        DistinguishedName = curDN
                                    };
                            }

                        }
                    }
                }
                catch (ArgumentException ex)
                {
                    // Same mapping as in Execute: only the message is carried over.
                    throw new WelvaliaException(ex.Message);
                }
                catch (WelvaliaException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // The exception is passed to ExceptionDetect.Walk with the sync options and
                    // then rethrown unchanged.
                    ExceptionDetect.Walk(ex, options);
                    throw;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the value only when samAccountType exists with exactly one value that is a boxed
        /// int. A missing, multi-valued or non-int attribute gives null, which is passed to
        /// UserFilter.IsTypeAllowed.
        /// </summary>
        private static int? GetSamAccountType(SearchResult sr)
        {
            var samAccountType = sr.Properties["samAccountType"];
            if (samAccountType != null && samAccountType.Count == 1)
            {
                return samAccountType[0] as int?;
            }
            return null;
        }
    }
}
