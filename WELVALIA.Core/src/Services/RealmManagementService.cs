/*
 * Manages realms: it lists them, counts them per category, creates plain and
 * directory-synchronized realms, edits sync and name settings, deletes realms and imports users
 * from uploaded files. Every realm write goes through SaveRealmWithNameConflictsResolution, which
 * holds a static lock while it picks a free numeric suffix among realms that share a display name.
 * A synchronized realm is created in a fixed order. The code checks the LDAP bind, takes the realm
 * Id from the server's domain GUID, and reads the OU tree. It then saves the realm and stores the
 * sync options, and can run a first sync, deleting users and realm again if the last two steps
 * fail. Several methods log failures and replace any non-WelvaliaException with a generic
 * WelvaliaException, while the sync methods pass such exceptions through ExceptionDetect.Walk and
 * rethrow them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using AuthenticationTypes = System.DirectoryServices.AuthenticationTypes;
using NLog;
using System.Linq;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Realms.Import;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using WELVALIA.Core.Users;
using WELVALIA.Core.Users.AD;
using WELVALIA.Core.Users.Json;
using WELVALIA.Core.Users.Security;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Utilities.Network;
using Newtonsoft.Json;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using WELVALIA.Utilities.Translations;

namespace WELVALIA.Core.Services
{
    /// <summary>
    /// Calls _storage.Get() at each use rather than keeping a StorageContainer in a field, so each
    /// method works on whatever container the provider hands out at that moment.
    /// </summary>
    public class RealmManagementService : IRealmManagementService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so a single lock is shared by every instance of this class; it serializes the
        /// read-check-save sequence of name-suffix resolution.
        /// </summary>
        private static readonly object _nameConflictLockObj = new object();
        private readonly IStorageProvider _storage;
        /// <summary>
        /// Used for subscription consumption when imported users are created, and handed to
        /// RealmSync.Execute when a sync runs.
        /// </summary>
        private readonly ILicensingService _licensingService;
        public RealmManagementService(IStorageProvider storage, ILicensingService licensingService)
        {
            _storage = storage;
            _licensingService = licensingService;
        }

        /// <summary>
        /// Builds one RealmInfo per non-system realm that passes both filters. When withUserCount
        /// is false, UserCount stays null, so callers can tell "not counted" from a count of zero,
        /// and no per-realm count query is made.
        /// </summary>
        public IList<RealmInfo> GetRealms(bool withUserCount, string categoryFilter, UserRealm realmFilter)
        {
            Logger.Trace("Getting realm list.");

            try
            {
                var realms = new List<RealmInfo>();

                StorageContainer storage = _storage.Get();

                foreach (Realm realm in storage.realmStorage.GetRealms(true))
                {
                    if (realm.Key.Type == "system")
                        continue;

                    // A null, empty or whitespace categoryFilter disables this filter; otherwise
                    // the category must match exactly, with case-sensitive string equality.
                    if (!string.IsNullOrWhiteSpace(categoryFilter) && categoryFilter != realm.Category)
                        continue;

                    // A null realmFilter disables this filter; otherwise only the realm whose key
                    // equals the key extracted from the filter survives, so the result has at most
                    // that one realm.
                    if (realmFilter != null && RealmUtils.ExtractRealmKey(realmFilter) != realm.Key)
                        continue;

                    // The sync type is derived from the stored sync options for this realm; this
                    // reads through a second _storage.Get() call rather than the local storage
                    // variable.
                    RealmSyncType realmSyncType = RealmSyncOptions.GetType(_storage.Get().realmStorage.GetSyncOptions(realm.Key));

                    int? userCount = null;
                    if (withUserCount)
                        userCount = storage.userStorage.CountUsers(realm.Key);

                    bool ownsUsers = storage.userStorage.OwnsUsers(realm.Key);

                    // Only the three name settings are copied into a new RealmSettings instance,
                    // so the returned object does not share the stored realm's settings object.
                    RealmSettings settings = new RealmSettings
                    {
                        NameMode = realm.Settings.NameMode,
                        Name_Fqdn = realm.Settings.Name_Fqdn,
                        Name_Netbios = realm.Settings.Name_Netbios
                    };

                    realms.Add(new RealmInfo { Realm = realm.ToUserRealm(), UserCount = userCount, OwnsUsers = ownsUsers, SyncType = realmSyncType, Settings = settings });
                }

                return realms;
            }
            catch (WelvaliaException ex)
            {
                // WelvaliaException is logged and rethrown unchanged; any other exception is
                // logged with details and replaced by a WelvaliaException that carries only a
                // fixed message and no inner exception.
                Logger.Error(ex, "Error while getting realm list.");
                throw;
            }
            catch (Exception ex)
            {
                string message = "Unknown error while getting realm list.";
                Logger.Error(ex, message);
                throw new WelvaliaException(message);
            }
        }

        /// <summary>
        /// Counts non-system realms per category. For example, realms in categories A, A and B
        /// yield A with 2 and B with 1. Output order follows Dictionary enumeration, with no
        /// sorting. A null category makes the Dictionary lookup throw, which the catch below turns
        /// into the generic WelvaliaException.
        /// </summary>
        public IList<RealmCategoryInfo> GetRealmCategories()
        {
            Logger.Trace("Getting realm categories.");

            try
            {
                var categories = new Dictionary<string, int>();

                foreach (Realm realm in _storage.Get().realmStorage.GetRealms(false))
                {
                    if (realm.Key.Type == "system")
                        continue;

                    if (categories.ContainsKey(realm.Category))
                    {
                        categories[realm.Category] += 1;
                    }
                    else
                    {
                        categories[realm.Category] = 1;
                    }
                }

                var realmCategories = new List<RealmCategoryInfo>();

                foreach (KeyValuePair<string, int> category in categories)
                {
                    realmCategories.Add(new RealmCategoryInfo { Category = category.Key, RealmCount = category.Value });
                }

                return realmCategories;
            }
            catch (WelvaliaException ex)
            {
                Logger.Error(ex, "Error while getting realm categories.");
                throw;
            }
            catch (Exception ex)
            {
                string message = "Unknown error while getting realm categories.";
                Logger.Error(ex, message);
                throw new WelvaliaException(message);
            }
        }

        /// <summary>
        /// Rejects system realms, then saves the converted realm with suffix resolution and writes
        /// an audit event. Any existing realm with the same key stops creation with
        /// WelvaliaRealmAlreadyExists.
        /// </summary>
        public UserRealm_WithInfo CreateRealm(UserRealm_WithRegParams realm)
        {
            if (realm.Type == "system")
            {
                throw new WelvaliaException("Cannot create system realms");
            }

            // This overwrites Type on the caller's own object, so every non-system request becomes
            // an "auth" realm and the caller sees the change.
            realm.Type = "auth";

            Realm r = realm.FromUserRealm();

            Logger.Trace("Creating realm Id='{0}, Name='{1}, Type='{2}', Category='{3}'.", r.Key.Id, realm.Name, r.Key.Type, r.Category);

            bool realmExists = false;
            // Any exception from the existence probe is swallowed, so a failing load counts as
            // "not found" and creation goes on.
            try
            {
                if (_storage.Get().realmStorage.LoadRealm(r.Key, false) != null)
                {
                    realmExists = true;
                }
            }
            catch (Exception) { }

            if (realmExists)
            {
                // The exception is built from the DTO's Id rather than from the converted key.
                throw WelvaliaRealmAlreadyExists.Construct(realm.Id);
            }

            try
            {
                // The save may change NameSuffix, so the returned realm and the FullName logged
                // and audited reflect the suffix actually stored.
                UserRealm_WithInfo newRealm = SaveRealmWithNameConflictsResolution(r, _storage).ToUserRealm();

                Logger.Info("The realm '{0}' successfully created.", newRealm.FullName);

                AuditLog.AuditEvent(
                    AuditEvent.CreateRealm,
                    newRealm.FullName,
                    EventLogEntryType.SuccessAudit,
                    reportEventData: new ReportEventDataSerializable().AddRealm(r.Key));

                return newRealm;
            }
            catch (WelvaliaException ex)
            {
                Logger.Error(ex, "Error while creating realm.");
                throw;
            }
            catch (Exception ex)
            {
                string message = "Unknown error while creating realm.";
                Logger.Error(ex, message);
                throw new WelvaliaException(message);
            }
        }

        /// <summary>
        /// Walks up the directory tree, replacing guid with each entry's own GUID. It stops at an
        /// entry whose objectClass includes "domain", or at one without a parent. If reading an
        /// entry's GUID throws, it returns the last GUID it read. Example: called on the parent of
        /// an OU entry whose GUID is g1; that parent is a domain object with GUID g2, so the result
        /// is g2.
        /// </summary>
        private static byte[] GetParentGuidRec(DirectoryEntry root, byte[] guid)
        {
            Logger.Trace("Current root: {0}", root.Name);

            Guid objectGuid;

            try
            {
                objectGuid = root.Guid;
            }
            catch (Exception ex)
            {
                Logger.Trace(ex, "Unable to get GUID.");
                return guid;
            }

            Logger.Trace("GUID obtained");
            guid = objectGuid.ToByteArray();
            Logger.Trace("GUID converted");

            if (!IsTopLevelObject(root) && root.Parent != null)
            {
                Logger.Trace("Continuing to parent");
                return GetParentGuidRec(root.Parent, guid);
            }

            return guid;
        }

        /// <summary>
        /// Returns true as soon as any objectClass value equals "domain" under ordinal,
        /// case-sensitive comparison. Values that are not strings become null and never match.
        /// </summary>
        private static bool IsTopLevelObject(DirectoryEntry root)
        {
            Logger.Trace("Checking if top-level object: {0}", root.Name);

            PropertyValueCollection objectClassProp = root.Properties["objectClass"];
            if (objectClassProp != null)
            {
                Logger.Trace("objectClass found");
                foreach (object o in objectClassProp)
                {
                    var value = o as string;
                    Logger.Trace("Value: {0}", value);
                    if (value == "domain")
                    {
                        Logger.Trace("Is top-level object");
                        return true;
                    }
                }
            }

            Logger.Trace("Is not top-level object");
            return false;
        }

        /// <summary>
        /// Produces the realm Id for a synchronized realm. Normally this is the lowercase GUID
        /// string of the domain object above root. If the upward walk fails, it is root's own
        /// objectGuid. If objectGuid is missing or unreadable, it is an Id derived from root.Path
        /// by TranslatePathToId.
        /// </summary>
        public static string GetSyncServerGUID(DirectoryEntry root)
        {
            Logger.Trace("Resolving GUID of the server");

            byte[] guid;

            try
            {
                // A missing objectGuid is raised as an exception on purpose, so the outer catch
                // switches to the path-derived Id.
                if (root.Properties["objectGuid"].Count == 0)
                {
                    throw new Exception("Missing \"objectGuid\"");
                }

                guid = (byte[])root.Properties["objectGuid"][0];

                Logger.Trace("Current root: {0}", root.Name);

                // A failure while climbing is logged but does not reach the outer catch, so guid
                // keeps root's own objectGuid instead of falling back to the path.
                try
                {
                    Logger.Trace("Trying to get top-level object");
                    // Reading root.Guid binds the entry; if the bind throws, the whole upward walk
                    // is skipped and root's objectGuid is kept.
                    Guid objectGuid = root.Guid;

                    if (!IsTopLevelObject(root) && root.Parent != null)
                    {
                        Logger.Trace("Continuing to parent");
                        guid = GetParentGuidRec(root.Parent, guid);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error while trying to get top Parent GUID.");
                }
            }
            catch (Exception ex)
            {
                Logger.Trace("Cannot retrieve the GUID of the server {0}", ex.Message);

                string id = RealmSyncOptions.TranslatePathToId(root.Path);
                Logger.Trace("Generated GUID according to the server path: {0}", id);
                return id;
            }

            // The Guid(byte[]) constructor needs exactly 16 bytes; any other length throws
            // ArgumentException here, outside both try blocks, so it reaches the caller.
            string result = new Guid(guid).ToString().ToLowerInvariant();
            Logger.Trace("Resolved guid: {0}", result);

            return result;
        }

        /// <summary>
        /// DirectoryEntry binds lazily, so reading Name is what forces the bind. Wrong paths or
        /// credentials therefore throw here, before any realm or option is written.
        /// </summary>
        public static void CheckLdapConnection(RealmSyncOptions options)
        {
            Logger.Trace("Checking LDAP connection, path: \"{0}\", user: \"{1}\"", options.ServerPath, options.User);

            // The authentication type comes from the options with null arguments, the same call
            // the create and set methods use, so the check binds the same way as the later work.
            var entry = new DirectoryEntry(options.ServerPath, options.User, options.Password, options.getLdapSyncParams(null, null, null).AuthenticationType);

            using (entry)
            {
                string name = entry.Name;
                entry.Close();
            }
        }

        /// <summary>
        /// Runs RealmSync.Execute synchronously on the calling thread and returns its result for
        /// the caller to report.
        /// </summary>
        private SyncRealmDone SyncRealm(IStorageProvider provider, IRealmStorage storage, RealmKey key, RealmSyncOptions options)
        {
            Logger.Trace("Sync starting immediately");

            SyncRealmDone processed = RealmSync.Execute(_storage, storage, key, options, _licensingService);

            Logger.Trace("Sync for the realm \"{0}\" successfully processed", key.Text);
            return processed;
        }

        /// <summary>
        /// The steps must run in this order. The server path is validated and the bind checked
        /// before the GUID is read. The duplicate check uses the GUID, and the realm is saved
        /// before the sync options because the options are keyed by the realm. Only the options and
        /// immediate-sync step is undone on failure, by deleting the realm's users and then the
        /// realm.
        /// </summary>
        public CreateSyncRealmResult CreateRealmSync(RealmSyncParams syncParams)
        {
            RealmSyncOptions.CheckSyncServerPath(syncParams.ServerPath);
            RealmSyncOptions options = new RealmSyncOptions(syncParams);

            try
            {
                CheckLdapConnection(options);

                Logger.Trace("Creating a new sync realm for the server path: \"{0}\"", syncParams.ServerPath);

                // The authentication type is computed once and reused for the GUID lookup and for
                // every bind in the OU search.
                AuthenticationTypes getLdapSyncParams = options.getLdapSyncParams(null, null, null).AuthenticationType;

                using (var entry = new DirectoryEntry(syncParams.ServerPath, syncParams.User, syncParams.Password, getLdapSyncParams))
                {
                    string serverGuid = GetSyncServerGUID(entry);

                    var key = new RealmKey
                    {
                        Id = serverGuid,
                        Type = "auth"
                    };

                    IRealmStorage storage = _storage.Get().realmStorage;

                    string realmName = RealmSyncOptions.GetName(options);

                    // Unlike CreateRealm, an exception from this load is not swallowed; it leaves
                    // through the outer catch blocks.
                    if (storage.LoadRealm(key, false) != null)
                    {
                        throw WelvaliaRealmAlreadyExists.Construct(serverGuid);
                    }

                    Realm realm = new Realm
                    {
                        Key = key,
                        Name = RealmSyncOptions.GetName(options),
                        Category = "ad_ldap"
                    };

                    // Failing to read OUs is only logged, so the realm is still created, with
                    // OrganizationalUnits left at its default.
                    try
                    {
                        // The recursive reader builds a List eagerly, so directory errors occur
                        // inside this try rather than later, when the OUs are enumerated.
                        realm.OrganizationalUnits = GetOrganizationalUnits(syncParams.ServerPath, syncParams.User, syncParams.Password, syncParams.LdapType, getLdapSyncParams);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "An error occurred during getting organizational units from sync realm.");
                    }

                    // The realm is stored from here on, which is why a failure in the block below
                    // must delete it again.
                    SaveRealmWithNameConflictsResolution(realm, _storage);

                    var createSyncRealmResult = new CreateSyncRealmResult
                    {
                        SyncServerGuid = serverGuid,
                        RealmName = RealmSyncOptions.GetName(options)
                    };

                    // Rollback covers only storing the sync options and the optional immediate
                    // sync; when RunImmediately is false, Processed stays unset.
                    try
                    {
                        storage.SetSyncOptions(key, options);
                        if (syncParams.RunImmediately)
                        {
                            createSyncRealmResult.Processed = SyncRealm(_storage, storage, key, options);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "An error occurred during initial realm setup/sync. Will try to delete the realm.");
                        try
                        {
                            Logger.Trace("Deleting realm because an error occurred: {0}", key);
                            Logger.Trace("Deleting users from realm: {0}", key);
                            IUserStorage userStorage = _storage.Get().userStorage;
                            // Users are deleted before the realm, one by one by AD username, so
                            // that the realm is empty when DeleteRealm runs.
                            userStorage.WithUsers(false, user =>
                            {
                                Logger.Trace("Deleting users : {0}", user.AD.Username);
                                userStorage.DeleteUser(key, user.AD.Username);
                            }, key, null);
                            Logger.Trace("Deleting realm: {0}", key);
                            storage.DeleteRealm(key);
                            Logger.Trace("Realm deleted.");
                        }
                        catch (Exception ex2)
                        {
                            // A failure during cleanup is logged and dropped, so the following
                            // throw still reports the original setup or sync error.
                            Logger.Error(ex2, "An error occurred while deleting the realm after error. Ignoring.");
                        }

                        throw;
                    }

                    // realmName comes from the options, not from the saved realm, so any suffix
                    // added during the save does not appear in this log or audit entry.
                    Logger.Info("The synchronized realm '{0}' successfully created.", realmName);

                    AuditLog.AuditEvent(
                        AuditEvent.CreateSyncRealm,
                        realmName,
                        EventLogEntryType.SuccessAudit,
                        reportEventData: new ReportEventDataSerializable().AddRealm(key));

                    return createSyncRealmResult;
                }
            }
            catch (WelvaliaException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Non-Welvalia exceptions are passed through ExceptionDetect.Walk with the options
                // before being rethrown; Welvalia exceptions are rethrown as they are.
                ExceptionDetect.Walk(ex, options);
                throw;
            }
        }

        /// <summary>
        /// The filter selects entries whose objectCategory or objectClass is organizationalUnit,
        /// plus entries whose cn is Users. The same filter is applied at every level of the
        /// recursive walk.
        /// </summary>
        public static IEnumerable<OrganizationalUnit> GetOrganizationalUnits(string serverPath, string user, string password, LdapServerType ldapType, AuthenticationTypes authenticationType)
        {
            string ouFilter = "(|(objectCategory=organizationalUnit)(cn=Users)(|(objectClass=organizationalUnit)))";

            Logger.Trace("Getting organizational units from " + serverPath);

            return GetOrganizationalUnitsRec(serverPath, user, password, ldapType, authenticationType, ouFilter);
        }

        // ReSharper disable once TooManyArguments
        private static IEnumerable<OrganizationalUnit> GetOrganizationalUnitsRec(string adspath, string user, string password, LdapServerType ldapType, AuthenticationTypes authenticationType, string filter)
        {
            // Searches one level below adspath, keeps the children whose name is allowed, and
            // recurses into each child's own adspath, so the result is a depth-first tree. Every
            // level opens a new bind with the same credentials and authentication type, so large
            // trees cost one bind per container visited.
            var units = new List<OrganizationalUnit>();

            try
            {
                using (var entry = new DirectoryEntry(adspath, user, password, authenticationType))
                using (var searcher = new DirectorySearcherWithoutLimits(filter, entry))
                {
                    // OneLevel returns only direct children; deeper levels come from recursion, so
                    // each OU appears exactly once, under its parent.
                    searcher.Configure().SearchScope = SearchScope.OneLevel;

                    // Only Windows servers get an explicit property list; other server types use
                    // the searcher's default set, and the code below handles each property being
                    // absent.
                    if (ldapType == LdapServerType.Windows)
                    {
                        searcher.Configure().PropertiesToLoad.Add("name");
                        searcher.Configure().PropertiesToLoad.Add("distinguishedName");
                        searcher.Configure().PropertiesToLoad.Add("adspath");
                        searcher.Configure().PropertiesToLoad.Add("canonicalName");
                        searcher.Configure().PropertiesToLoad.Add("objectGUID");
                    }

                    foreach (SearchResult entryfromdirectory in searcher)
                    {
                        // The name falls back from name to cn to ou; an entry with none of them is
                        // skipped together with everything beneath it.
                        string name = (string)entryfromdirectory.Properties.GetFirstOrNull("name");
                        if (name == null)
                        {
                            name = (string)entryfromdirectory.Properties.GetFirstOrNull("cn");
                            if (name == null)
                            {
                                name = (string)entryfromdirectory.Properties.GetFirstOrNull("ou");
                            }
                        }
                        var distinguishedName = (string)entryfromdirectory.Properties.GetFirstOrNull("distinguishedName");

                        // A name rejected by OuNameFilter prunes the whole subtree, because
                        // recursion only happens for accepted entries.
                        if (name != null && OuNameFilter.IsNameAllowed(name))
                        {
                            // This reuses the adspath parameter. The searcher was already built
                            // from the old value, so the loop is unaffected, and StructurePath
                            // receives the child's own path.
                            adspath = (string)entryfromdirectory.Properties.GetFirstOrNull("adspath");

                            IEnumerable<OrganizationalUnit> organizationalUnits = new List<OrganizationalUnit>();
                            // Without a child path there is nothing to bind to, so the OU becomes
                            // a leaf with an empty list.
                            if (adspath != null)
                            {
                                organizationalUnits = GetOrganizationalUnitsRec(adspath, user, password, ldapType, authenticationType, filter);
                            }

                            var guid = (byte[])entryfromdirectory.Properties.GetFirstOrNull("objectGUID");
                            var ou = new OrganizationalUnit
                            {
                                Name = name,
                                OrganizationalUnits = organizationalUnits,
                                StructurePath = adspath
                            };
                            // A present objectGUID is turned into its GUID string; otherwise the
                            // Guid comes from GenerateGuid on the new OrganizationalUnit.
                            ou.Guid = guid == null ? ou.GenerateGuid() : new Guid(guid).ToString();
                            units.Add(ou);
                        }
                    }

                    return units;
                }
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                // Only COMException is translated, keeping just its message; other exception types
                // pass through unchanged, from any depth of the recursion.
                throw new WelvaliaActiveDirectoryException(ex.Message);
            }
        }

        /// <summary>
        /// Any non-system realm maps to an "auth" key; the realm must exist, and its stored sync
        /// options are returned as a DTO.
        /// </summary>
        public GetSyncRealmResult GetRealmSync(UserRealm realm)
        {
            if (realm.Type == "system")
            {
                throw new WelvaliaException("System realms cannot be synchronized");
            }

            var realmKey = new RealmKey
            {
                Id = realm.Id,
                Type = "auth"
            };

            Logger.Trace("Getting realm sync for ({0}).", realmKey.Text);


            if (_storage.Get().realmStorage.LoadRealm(realmKey, false) == null)
            {
                throw WelvaliaRealmNotFoundException.Construct(realmKey.Text);
            }

            RealmSyncOptions realmSyncOptions = _storage.Get().realmStorage.GetSyncOptions(realmKey);

            // Password is set to null so the stored password is never returned; SetRealmSync
            // treats a null password as "keep the stored one", so a client can send these values
            // back unchanged.
            var getSyncRealmResult = new GetSyncRealmResult
            {
                ServerPath = realmSyncOptions.ServerPath,
                LdapType = realmSyncOptions.LdapType,
                ConfigStr = realmSyncOptions.ConfigStr,
                User = realmSyncOptions.User,
                Password = null,
                SyncInterval = realmSyncOptions.SyncInterval,
                LastSync = realmSyncOptions.LastSync
            };
            return getSyncRealmResult;
        }

        public SetSyncRealmResult SetRealmSync(UserRealm realm, RealmSyncParams syncParams)
        {
            if (realm.Type == "system")
            {
                throw new WelvaliaException("System realms cannot be synchronized");
            }

            // The path is validated before anything else, including the lookup of the stored
            // password.
            RealmSyncOptions.CheckSyncServerPath(syncParams.ServerPath);

            Logger.Trace("Saving realm sync settings (server path: '{0})", syncParams.ServerPath);

            // A null password is replaced by the stored one for this realm. Any failure in that
            // lookup is ignored, so the bind below then runs with a null password.
            if (syncParams.Password == null)
            {
                try
                {
                    Logger.Trace("Get the prior settings");
                    var realmKey = new RealmKey
                    {
                        Id = realm.Id,
                        Type = "auth"
                    };
                    if (_storage.Get().realmStorage.LoadRealm(realmKey, false) != null)
                    {
                        syncParams.Password = _storage.Get().realmStorage.GetSyncOptions(realmKey).Password;
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            RealmSyncOptions options = new RealmSyncOptions(syncParams);

            try
            {
                CheckLdapConnection(options);

                using (var entry = new DirectoryEntry(syncParams.ServerPath, syncParams.User, syncParams.Password, options.getLdapSyncParams(null, null, null).AuthenticationType))
                {
                    string serverGuid = GetSyncServerGUID(entry);
                    // This ensures the new path still leads to the same directory the realm Id was
                    // derived from. Case is ignored because GetSyncServerGUID lowercases its
                    // result, while the stored Id may differ in case.
                    if (!realm.Id.Equals(serverGuid, StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw new WelvaliaRealmSyncGuidMismatch(serverGuid, realm.Id);
                    }

                    var key = new RealmKey
                    {
                        Id = realm.Id,
                        Type = "auth"
                    };

                    IRealmStorage storage = _storage.Get().realmStorage;

                    // Options built from the request do not carry LastSync, so it is copied from
                    // the stored options; otherwise saving would reset the last-sync time.
                    options.LastSync = storage.GetSyncOptions(key).LastSync;

                    // The realm Id, not a display name, is what the log and audit entries
                    // identify; the result's RealmName is derived from the options.
                    string realmName = realm.Id;

                    // The new options are stored before the audit and the optional sync, and
                    // unlike creation nothing is undone if the sync then fails.
                    storage.SetSyncOptions(key, options);

                    Logger.Info("The synchronized realm '{0}' successfully updated.", realmName);

                    AuditLog.AuditEvent(
                        AuditEvent.UpdateSyncRealm,
                        realmName,
                        EventLogEntryType.SuccessAudit,
                        reportEventData: new ReportEventDataSerializable().AddRealm(key));

                    var setSyncRealmResult = new SetSyncRealmResult
                    {
                        RealmName = RealmSyncOptions.GetName(options)
                    };
                    if (syncParams.RunImmediately)
                    {
                        setSyncRealmResult.Processed = SyncRealm(_storage, storage, key, options);
                    }
                    return setSyncRealmResult;
                }
            }
            catch (WelvaliaException)
            {
                throw;
            }
            catch (Exception ex)
            {
                ExceptionDetect.Walk(ex, options);
                throw;
            }
        }

        /// <summary>
        /// Any non-system realm maps to an "auth" key. The realm must have no users, and a false
        /// result from storage means it was not found. Exceptions here are not wrapped.
        /// </summary>
        public void DeleteRealm(UserRealm realm)
        {
            if (realm.Type == "system")
            {
                throw new WelvaliaRealmException("Cannot delete system realms");
            }

            RealmKey realmKey = new RealmKey { Id = realm.Id, Type = "auth" };

            Logger.Trace("Deleting realm ({0}).", realmKey.Text);

            // Only stored users count; a realm with one or more users is refused before any
            // deletion is tried.
            if (_storage.Get().userStorage.CountUsers(realmKey) > 0)
            {
                string message = string.Format("The realm \"{0}\" is not empty.", realm.Id);
                Logger.Error(message);
                throw new WelvaliaRealmException(message);
            }

            string realmName = realm.Id;
            if (!_storage.Get().realmStorage.DeleteRealm(realmKey))
            {
                throw WelvaliaRealmNotFoundException.Construct(realmKey.Text);
            }

            Logger.Info("The realm '{0}' successfully deleted.", realmName);

            AuditLog.AuditEvent(
                AuditEvent.DeleteRealm,
                realmName,
                EventLogEntryType.SuccessAudit,
                reportEventData: new ReportEventDataSerializable().AddRealm(realmKey));
        }

        /// <summary>
        /// Deletes every non-system realm that matches the category filter, has no users and for
        /// which OwnsUsers is true, and audits each deletion; the return value is the number of
        /// realms processed this way.
        /// </summary>
        public int DeleteEmptyRealms(string categoryFilter)
        {
            if (string.IsNullOrWhiteSpace(categoryFilter))
            {
                Logger.Trace("Deleting empty realms");
            }
            else
            {
                Logger.Trace("Deleting empty realms with category {0}", categoryFilter);
            }


            try
            {
                int deletedCount = 0;

                StorageContainer storage = _storage.Get();

                foreach (Realm realm in storage.realmStorage.GetRealms(false))
                {
                    if (realm.Key.Type == "system")
                        continue;

                    if (!string.IsNullOrWhiteSpace(categoryFilter) && categoryFilter != realm.Category)
                        continue;

                    // Realms that still hold users are left alone; the count must be exactly zero.
                    if (storage.userStorage.CountUsers(realm.Key) > 0)
                        continue;

                    // An empty realm for which OwnsUsers is false is kept and not counted.
                    if (storage.userStorage.OwnsUsers(realm.Key))
                    {
                        string realmName = realm.Key.Text;

                        Logger.Trace("Deleting empty realm ({0}).", realm.Key.Text);
                        storage.realmStorage.DeleteRealm(realm.Key);

                        ++deletedCount;

                        AuditLog.AuditEvent(
                            AuditEvent.DeleteEmptyRealm,
                            realmName,
                            EventLogEntryType.SuccessAudit,
                            reportEventData: new ReportEventDataSerializable().AddRealm(realm.Key));
                    }
                }

                Logger.Trace("Deleted {0} empty realms.", deletedCount);
                return deletedCount;
            }
            catch (WelvaliaException ex)
            {
                Logger.Error(ex, "Error while deleting empty realms.");
                throw;
            }
            catch (Exception ex)
            {
                string message = "Unknown error while deleting empty realms.";
                Logger.Error(ex, message);
                throw new WelvaliaException(message);
            }
        }

        // ReSharper disable once TooManyDeclarations
        // ReSharper disable once TooManyArguments
        public RealmImportUsersResult RealmImportUsers(string fileContents, UserRealm realm, RealmImportOptions options)
        {
            // Parses the file, then sorts each row into new or existing users. All checks run
            // before any write, so an existing user with Overwrite off aborts the import with
            // nothing changed. Subscription consumption is requested for all new users at once,
            // before any of them is created. New users are then created and existing users
            // updated. An Information audit marks the start and a second audit marks the end.
            if (realm.Type == "system")
            {
                throw new WelvaliaException("Cannot import to system realms");
            }

            try
            {
                var realmKey = new RealmKey { Id = realm.Id, Type = "auth" };

                Logger.Debug("Importing users into the realm (id: {0}) from the file.", realm.Id);

                // The key above is already built, but a null Id is rejected here, before any
                // storage lookup.
                if (realm.Id == null)
                {
                    throw new WelvaliaRealmImportException("Invalid realm arguments");
                }

                if (_storage.Get().realmStorage.LoadRealm(realmKey, false) == null)
                {
                    throw WelvaliaRealmNotFoundException.Construct(realmKey.Text);
                }

                // A null fileContents throws here and reaches the generic catch, which turns it
                // into the generic WelvaliaException.
                Logger.Debug("File contents length: {0}", fileContents.Length);
                Logger.Debug("File checksum: {0}", HashHelper.GetChecksum(fileContents));
                Logger.Debug("File type: {0}", options.Type);
                Logger.Debug("User name column name: '{0}'", options.UserNameColumn);
                Logger.Debug("Phone number column name: '{0}'", options.UserPhoneColumn);
                Logger.Debug("Email column name: '{0}'", options.UserEmailColumn);
                Logger.Debug("Displayname column name: '{0}'", options.UserDisplaynameColumn);

                IRealmImportParser importParser = null;
                // Only CSV and LDF are supported; any other type throws before the file is read.
                switch (options.Type)
                {
                    case RealmImportFileType.csv:
                        Logger.Debug("Parsing CSV data");
                        importParser = new RealmImportCsvParser(fileContents, options);
                        break;
                    case RealmImportFileType.ldf:
                        Logger.Debug("Parsing LDF data");
                        importParser = new RealmImportLdfParser(fileContents, options);
                        break;
                    default:
                        throw new WelvaliaRealmImportException("Unknown file type");
                }

                IUserStorage userStorage = _storage.Get().userStorage;

                List<RealmImportEntry> newEntries = new List<RealmImportEntry>();
                List<RealmImportEntry> updatedEntries = new List<RealmImportEntry>();

                string name;
                string phone;
                string email;
                string displayname;
                // GetNext fills the four fields for each row until it returns false. Rows whose
                // name fails UserFilter are skipped silently and not counted as imported.
                while (importParser.GetNext(out name, out phone, out email, out displayname))
                {
                    if (!UserFilter.IsNameAllowed(name))
                        continue;

                    // Each name is looked up in storage alone, not among earlier rows, so a name
                    // repeated in the file is queued once per row.
                    var import = new RealmImportEntry { UserName = name, UserPhone = phone, UserEmail = email, UserDisplayname = displayname };
                    import.Found = userStorage.GetUser(realmKey, name).GetOrElse(() => null);

                    // With Overwrite off, the first row matching an existing user aborts the whole
                    // import, and because writes only start after this loop, nothing has been
                    // written yet.
                    if (import.Found != null && !options.Overwrite)
                    {
                        throw new WelvaliaUserInvalidOperationException(string.Format(Translations.T("USER_ALREADY_EXISTS"), name));
                    }

                    if (import.Found != null)
                    {
                        updatedEntries.Add(import);
                    }
                    else
                    {
                        newEntries.Add(import);
                    }
                }

                Logger.Debug("Import of the users has been started");

                AuditLog.AuditEvent(
                    AuditEvent.RealmImportUsers,
                    realm.Id,
                    EventLogEntryType.Information,
                    reportEventData: new ReportEventDataSerializable().AddRealm(realmKey));

                // Default credentials come from the default user configuration for this realm, and
                // every new user gets exactly these.
                EnabledCredentials defaultEnabledCredentials = DefaultUserConfigCreator.Create(realmKey, new CoreSettingsAccess(_storage.Get().settingsProvider, null).GetDefaultUserConfig(null), null).EnabledCredentials;

                int limitedUsers = 0;

                if (newEntries.Count > 0)
                {
                    // Consumption is requested only if some credential is enabled by default. Each
                    // counter is either the number of new users or zero, and ActiveUsers is always
                    // that number because this branch already requires Any. Example: ten new users
                    // with app and SMS enabled give ActiveUsers 10, AppUsers 10, SmsUsers 10,
                    // HardTokenUsers 0 and FIDOUsers 0. Updated users are never counted.
                    if (defaultEnabledCredentials.Any)
                    {
                        UsageInfo consumption = new UsageInfo()
                        {
                            ActiveUsers = defaultEnabledCredentials.Any ? newEntries.Count : 0,
                            AppUsers = defaultEnabledCredentials.SomeOfMobileApp ? newEntries.Count : 0,
                            SmsUsers = defaultEnabledCredentials.SmsOtps ? newEntries.Count : 0,
                            HardTokenUsers = defaultEnabledCredentials.HardTokens ? newEntries.Count : 0,
                            FIDOUsers = defaultEnabledCredentials.FIDO ? newEntries.Count : 0,
                        };

                        // For the sake of correct subscription consumption, we just 
                        // consume the full set, even if part of it will be withought
                        // any multi-factor! 
                        if (!_licensingService.NotifyUsersAdded(consumption, out string _))
                            throw new WelvaliaLicenseException("Subscription consume failed. Please ensure that your subscription is valid and has sufficient credits for this operation.");
                    }

                    // Users are created only after consumption succeeded; if one creation throws,
                    // the earlier users stay created while consumption was reported for the full
                    // set.
                    foreach (var import in newEntries)
                    {
                        Logger.Debug("Adding user {0}", import.UserName);
                        userStorage.CreateUser(realmKey, import.UserName, import.UserPhone, import.UserEmail, import.UserDisplayname, null, null, null, null, defaultEnabledCredentials);
                    }
                }

                foreach (var import in updatedEntries)
                {
                    Logger.Debug("Updating user {0}", import.UserName);
                    
                    // A JSON round trip gives a separate copy of the stored AD account, so
                    // changing it leaves import.Found untouched. All four imported fields are
                    // overwritten, so a null or empty column from the file clears the stored
                    // value.
                    InMemoryADUserAccount newAdAccount = JsonConvert.DeserializeObject<InMemoryADUserAccount>(JsonConvert.SerializeObject(import.Found.AD));
                    newAdAccount.Username = import.UserName;
                    newAdAccount.PhoneNumber = import.UserPhone;
                    newAdAccount.Email = import.UserEmail;
                    newAdAccount.Displayname = import.UserDisplayname;

                    // The copy keeps the user's other data; only the realm key and the AD account
                    // are replaced before saving.
                    WELVALIAUser newUser = import.Found.Copy();
                    newUser.Realm = realmKey;
                    newUser.AD = newAdAccount;

                    userStorage.SaveUser(newUser);
                }

                // A positive limitedUsers produces a Warning audit with reason LicenseOverused;
                // otherwise a SuccessAudit entry closes the import.
                if (limitedUsers > 0)
                {
                    AuditLog.AuditEvent(
                        AuditEvent.RealmImportUsersWithout2FA,
                        realm.Id,
                        EventLogEntryType.Warning,
                        null,
                        AuditReason.LicenseOverused,
                        $"{limitedUsers} from {newEntries.Count + updatedEntries.Count} created without default 2Fa types, because of subscription limits",
                        new ReportEventDataSerializable().AddRealm(realmKey));
                }
                else
                {
                    AuditLog.AuditEvent(
                        AuditEvent.RealmImportUsers,
                        realm.Id,
                        EventLogEntryType.SuccessAudit,
                        reportEventData: new ReportEventDataSerializable().AddRealm(realmKey));
                }

                Logger.Debug("Imported {0} users", newEntries.Count + updatedEntries.Count);

                // The imported count includes both created and updated users; rows skipped by
                // UserFilter are not counted.
                return new RealmImportUsersResult
                {
                    ImportedUserCount = newEntries.Count + updatedEntries.Count
                };
            }
            catch (WelvaliaException ex)
            {
                Logger.Error(ex, "Error while importing users from the file.");
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Unknown error while importing users from the file.");
                throw new WelvaliaException("Unknown error while importing users from the file.");
            }
        }

        /// <summary>
        /// Only owned realms can be changed; otherwise a plain Exception, not a WelvaliaException,
        /// is thrown. The realm lock is held around loading, changing and saving, so the stored
        /// realm cannot change between them.
        /// </summary>
        public void SetRealmSettings(UserRealm realm, RealmSettings settings)
        {
            RealmKey realmKey = RealmUtils.ExtractRealmKey(realm);

            if (!_storage.Get().realmStorage.RealmIsOwned(realmKey))
            {
                throw new Exception("Cannot change realm settings for not owned realms");
            }

            using (ObjectsLocking.LockRealm(realmKey))
            {
                Realm realm2 = _storage.Get().realmStorage.LoadRealm(realmKey, true);

                if (realm2 == null)
                {
                    throw WelvaliaRealmNotFoundException.Construct(realmKey.Text);
                }

                realm2.Settings.NameMode = settings.NameMode;
                realm2.Settings.Name_Fqdn = settings.Name_Fqdn;
                realm2.Settings.Name_Netbios = settings.Name_Netbios;

                // In AD mode the display name follows the FQDN; the comparison ignores case, so a
                // name differing only in case is left as is, with its suffix. Example: Name
                // "Sales" with suffix 2 and a new FQDN "Sales2" gives Name "Sales2" with suffix 0,
                // which the save below then resolves.
                if (settings.NameMode == RealmNameMode.AD && !string.Equals(realm2.Name, settings.Name_Fqdn, StringComparison.InvariantCultureIgnoreCase))
                {
                    realm2.Name = settings.Name_Fqdn;
                    realm2.NameSuffix = 0;
                }

                SaveRealmWithNameConflictsResolution(realm2, _storage);
            }
        }

        /// <summary>
        /// Collects the suffixes used by other realms with the same name, compared without regard
        /// to case. Suffix 0 is always treated as taken, so a realm saved with suffix 0 always ends
        /// up with 1 or higher. If the realm's own suffix is taken, the smallest free positive
        /// number is used. Example: others use 1 and 3, and the realm has 0; the set is {0,1,3}, so
        /// the new suffix is 2.
        /// </summary>
        public static Realm SaveRealmWithNameConflictsResolution(Realm realm, IStorageProvider storageProvider)
        {
            lock (_nameConflictLockObj)
            {
                Logger.Trace("Resolving name conflicts for realm: {0}", realm.Key);

                var usedNameSuffixes = new HashSet<int> {0};

                StorageContainer storage = storageProvider.Get();

                foreach (Realm otherRealm in storage.realmStorage.GetRealms(false))
                {
                    // The realm's own stored copy is skipped by key, so saving an existing realm
                    // again does not clash with its own suffix.
                    if (otherRealm.Key == realm.Key)
                    {
                        Logger.Trace("Ignoring this realm: {0}", otherRealm.Key);
                        continue;
                    }

                    if (!string.Equals(otherRealm.Name, realm.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Logger.Trace("Ignoring realm with different name: {0}", otherRealm.Key);
                        continue;
                    }

                    usedNameSuffixes.Add(otherRealm.NameSuffix);
                }

                // A suffix that no other realm of that name uses is kept as it is; for example, 5
                // stays 5 even when 1 is free.
                if (usedNameSuffixes.Contains(realm.NameSuffix))
                {
                    Logger.Trace("Realm has not usable name suffix: {0}, {1}", realm.Key, realm.NameSuffix);

                    int newSuffix = 1;
                    while (usedNameSuffixes.Contains(newSuffix))
                    {
                        ++newSuffix;
                    }

                    realm.NameSuffix = newSuffix;

                    Logger.Trace("Saving realm with new name suffix: {0}, {1}", realm.Key, realm.NameSuffix);
                }
                else
                {
                    Logger.Trace("Name suffix does not need to change: {0}, {1}", realm.Key, realm.NameSuffix);
                }

                Logger.Trace("Saving: {0}", realm.Key);
                // The realm is saved whether or not its suffix changed, so this method is also the
                // single save path for name-setting edits.
                storage.realmStorage.SaveRealm(realm);

                return realm;
            }
        }
    }
}
