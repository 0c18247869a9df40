/*
 * Creates the settings container and its storage children in Active Directory, and writes access
 * rules that deny Everyone the custom attributes while granting access back to selected
 * principals. Each permission method resolves schema GUIDs for a class and for the attribute names
 * in the static lists at the bottom, builds ActiveDirectoryAccessRule lists, and applies them in
 * stages: the domain root, the class default security, every existing object of the class, and for
 * users also AdminSDHolder. Each stage goes through TaskWithVerification.Run with a check that
 * only tests anything when set is true. Between the default security stage and the existing
 * objects stage, the schema partition is replicated from the schema master; failures there are
 * logged and never reach the caller. All connections, contexts and well-known SIDs come from the
 * DomainHelper given to the constructor, and every schema lookup except the extension check
 * refreshes the schema cache first.
 */
using WELVALIA.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.DirectoryServices.AccountManagement;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace WELVALIA.Utilities.Network {
    public class SchemaHelper {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source of every DirectoryEntry, DirectoryContext, domain name and SID used below; set
        /// once by the constructor and never replaced.
        /// </summary>
        private readonly DomainHelper _domainHelper;


        /// <summary>
        /// Replicates the schema partition from the forest's schema role owner to its partners, so
        /// that schema and default security changes made there can reach other domain controllers.
        /// Errors reported per server are only logged; only exceptions thrown by the sync call
        /// itself reach the caller.
        /// </summary>
        public void SyncAdSchema() {
            // Captured by the callback below and read after the sync returns; it only records that
            // at least one Error event arrived.
            bool syncError = false;

            // Schema changes are made on the schema master, so the sync starts from that
            // controller rather than from whichever one the helper normally binds to.
            DomainController schemaMaster = _domainHelper.GetDomain().Forest.SchemaRoleOwner;

            // Called once for each replication event. It logs the event and never stops the sync.
            schemaMaster.SyncFromAllServersCallback = (type, server, sourceServer, exception) => {
                Logger.Trace("running callback...");
                Logger.Trace("dest server = {0}", server ?? "NULL server");
                Logger.Trace("source server = {0}", sourceServer ?? "NULL source server");
                Logger.Trace("type = {0}", type);
                Logger.Trace("exception  = {0}", exception);

                if (type == SyncFromAllServersEvent.Error) {
                    // something wrong with schema (access right)
                    Logger.Error(exception, "Error during AD replication sync.  Source: {0} Dest: {1}", sourceServer, server);
                    syncError = true;
                }

                // Returning true tells the sync to go on with the remaining servers, so one
                // failing partner does not cancel the others.
                return true;
            };

            // Builds the schema partition DN from the forest root naming context, e.g. a root of
            // DC=domain,DC=name gives CN=Schema,CN=Configuration,DC=domain,DC=name.
            string baseDn = "CN=Schema,CN=Configuration," + _domainHelper.ForestDomainRootNamingContext;

            // PushChangeOutward sends the schema master's changes out to the other servers rather
            // than pulling changes into the schema master.
            schemaMaster.SyncReplicaFromAllServers(baseDn, SyncFromAllServersOptions.PushChangeOutward);

            // An error seen by the callback does not throw; the method ends normally and only the
            // log shows the failure.
            if (syncError) {
                Logger.Error("AD Synchronization error.  Continuing anyway.");
            }
            else {
                Logger.Trace("AD sync completed");
            }
        }

        /// <summary>
        /// Runs SyncAdSchema during a permission setup. Any exception that comes out of
        /// TaskWithVerification.Run is logged as a warning and dropped, so the caller always goes
        /// on to its next stage.
        /// </summary>
        private void TrySyncAdSchemaWithRetry() {
            try {
                Logger.Trace("Trying to sync AD schema with retry - begin");
                // The verification delegate always returns true, so success here only means
                // SyncAdSchema finished without an exception.
                TaskWithVerification.Run(
                    SyncAdSchema,
                    () => true,
                    "SyncAdSchema"
                );
                Logger.Trace("Trying to sync AD schema with retry - success");
            }
            catch (Exception) {
                // Just catch and ignore everything, we are already in a recovery process from a hard error earlier
                Logger.Warn("Trying to sync AD schema with retry - failed");
            }
        }

        #region Schema setting methods
        /// <summary>
        /// Relative base of the settings tree. It has no domain part, so the paths built from it
        /// are handed to DomainHelper methods that take container paths.
        /// </summary>
        public string SettingsContainerPathBase { get { return "CN=Program Data"; } }

        /// <summary>
        /// Prefixes the settings RDN to the base. With an RDN of CN=Settings, for example, this
        /// gives CN=Settings,CN=Program Data.
        /// </summary>
        public string SettingsContainerPath { get { return string.Format("{0},{1}", WELVALIAConstants.SettingsObjectRdn, SettingsContainerPathBase); } }

        /// <summary>
        /// Reports whether a container can be bound. The answer is true only when the bind
        /// succeeds. It is false for a "no such object" error and also for any other
        /// DirectoryServicesCOMException code, while exceptions of other types propagate.
        /// </summary>
        public bool SettingsContainerExists(string container) {
            try {
                using (DirectoryEntry tokenStorage = _domainHelper.GetDirectoryEntry(container, true)) {
                    // DirectoryEntry binds lazily, so reading NativeObject forces the bind;
                    // without it a missing object would not raise an error here.
                    var t = tokenStorage.NativeObject;
                    return true;
                }
                //e.g. container = "LDAP://CN=Settings,CN=Program Data,DC=domain,DC=name"
            }
            catch (DirectoryServicesCOMException exception) {
                if (exception.ErrorCode == -2147016656) { //"There is no such object on the server"
                    return false;
                }
            }
            // Also reached for DirectoryServicesCOMException codes other than the one tested
            // above, so those cases also read as "does not exist".
            return false;
        }

        /// <summary>
        /// Deletes the whole settings container, with every storage container and object beneath
        /// it. A missing container is logged as a warning and the method returns without an error.
        /// </summary>
        public void RemoveSettingsDirectoryEntry() {
            if (!SettingsContainerExists(SettingsContainerPath)) {
                Logger.Warn("Settings container {0} does not exist. Skipping", SettingsContainerPath);
                return;
            }
            using (DirectoryEntry settings = _domainHelper.GetDirectoryEntry(SettingsContainerPath, true)) {
                try {
                    // DeleteTree removes the entry together with all its children in one
                    // operation, so the storage containers need not be emptied first.
                    settings.DeleteTree();
                    settings.CommitChanges();
                }
                catch (InvalidOperationException exception) {
                    // Only InvalidOperationException is logged here before it is rethrown; other
                    // exceptions propagate without this log entry.
                    Logger.Error(exception, "Unable to delete settings container {0}.", SettingsContainerPath);
                    throw;
                }
            }

        }

        /// <summary>
        /// Ensures that the settings container exists and then creates the five storage containers
        /// under it. stepName tracks the current step so the catch blocks can report which part
        /// failed.
        /// </summary>
        public void CreateSettingsDirectoryEntry() {
            string stepName = "settings";
            try {
                // refresh schema in case the previous extension just occurred
                ActiveDirectorySchema.GetCurrentSchema().RefreshSchema();

                bool settingsExist = SettingsContainerExists(SettingsContainerPath);
                // Picks the parent to bind to. If settings already exists it is opened directly;
                // otherwise the base CN=Program Data is opened so the settings child can be added
                // under it.
                string startPath = settingsExist ? SettingsContainerPath : SettingsContainerPathBase;
                using (DirectoryEntry domain = _domainHelper.GetDirectoryEntry(startPath, true)) {
                    DirectoryEntry settings = null;

                    try {
                        if (settingsExist) {
                            // Reuses the bound entry as the parent of the storage containers; the
                            // finally block tests for this so the entry is not disposed twice.
                            settings = domain;
                        }
                        else {
                            // Creates the settings object with class alrilixContainer. The class
                            // must already be in the schema, which is why the schema cache was
                            // refreshed first.
                            settings = domain.Children.Add(WELVALIAConstants.SettingsObjectRdn, "alrilixContainer");
                            // The child must be committed before storage containers can be added
                            // beneath it.
                            settings.CommitChanges();
                        }
                        Logger.Debug("Settings path = {0}", SettingsContainerPath);

                        // Each storage step sets stepName first, so a failure inside CreateStorage
                        // is reported under the right name.
                        stepName = "token storage";
                        CreateStorage(WELVALIAConstants.HardTokenStorageRdn, stepName, settings);

                        stepName = "mrk storage";
                        CreateStorage(WELVALIAConstants.MRKStorageRdn, stepName, settings);

                        stepName = "ocs storage";
                        CreateStorage(WELVALIAConstants.OCSStorageRdn, stepName, settings);

                        stepName = "realm storage";
                        CreateStorage(WELVALIAConstants.RealmStorageRdn, stepName, settings);

                        stepName = "custom user storage";
                        CreateStorage(WELVALIAConstants.CustomUserStorageRdn, stepName, settings);
                    }
                    finally {
                        // Disposes only a newly created child entry; when settings is the same
                        // object as domain, the using block disposes it.
                        if (settings != null && settings!= domain) {
                            settings.Dispose();
                        }
                    }
                }
            }
            catch (DirectoryServicesCOMException dusce) {
                switch (dusce.ErrorCode) {
                    // CreateStorage absorbs this code for each storage container, so it arrives
                    // here from the settings Add step. The method then returns without running the
                    // storage steps that follow.
                    case -2147019886: //"Directory object already exists"
                        Logger.Debug("{0} directory entry already existed, ignoring.", stepName);
                        break;

                    // This code means the attributes of the class are not visible yet on the
                    // domain controller in use; the caller gets the exception and can retry once
                    // replication has finished.
                    case -2147016694: //"The specified directory service attribute or value does not exist"
                        Logger.Error("ALRILIX attributes are not yet available; wait for AD replication to complete and retry.");
                        throw;

                    default:
                        Logger.Error(dusce,
                            string.Format("Caught unexpected DirectoryServicesCOMException ({0}) while creating {1} directory entry.",
                                dusce.ErrorCode,
                                stepName)
                        );
                        throw;
                }
            }
            catch (Exception e) {
                // Any other failure, including non-COM exceptions raised by the schema refresh, is
                // logged with the step name and rethrown.
                Logger.Error(e, "Caught unexpected Exception ({0}) while creating {1} directory entry.", e, stepName);
                throw;
            }
        }

        /// <summary>
        /// Adds one alrilixContainer child under rootEntry and commits it. An existing child with
        /// that RDN counts as success, so the method can be called again safely.
        /// </summary>
        private void CreateStorage(string storageRdn, string stepName, DirectoryEntry rootEntry) {
            try {
                using (DirectoryEntry entry = rootEntry.Children.Add(storageRdn, "alrilixContainer")) {
                    entry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException dusce) {
                switch (dusce.ErrorCode) {
                    // Same code as in CreateSettingsDirectoryEntry; only this code is absorbed,
                    // and every other COM error is rethrown to the caller.
                    case -2147019886: // "Directory object already exists"
                        Logger.Debug("{0} directory entry already existed, ignoring.", stepName);
                        break;
                    default:
                        throw;
                }
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Gives the core auth group rights on the Member attribute of the four named groups, or
        /// removes those rights. The groups are handled in turn; if one group throws, the later
        /// groups are not processed.
        /// </summary>
        public void SetAlrilixContainerPermissions(bool set, bool allowToProceedWhenFailedButVerified) {

            SecurityIdentifier coreAuthGroupSid = _domainHelper.CoreAuthGroupSid;

            // Looks up the schema GUID of the Member attribute, so the rule below covers only that
            // attribute and not the whole group object.
            Guid memberGuid = GetAttributeGuid("Member");

            // Read control, listing, validated write, and read and write of property for the core
            // auth group, all scoped by memberGuid to the Member attribute of each group.
            var newRule = new ActiveDirectoryAccessRule(
                coreAuthGroupSid,
                ActiveDirectoryRights.ReadControl | ActiveDirectoryRights.ListChildren | ActiveDirectoryRights.Self | ActiveDirectoryRights.ReadProperty | ActiveDirectoryRights.WriteProperty | ActiveDirectoryRights.ListObject,
                AccessControlType.Allow,
                memberGuid);

            // All four calls share the same rule object; only the group name differs between them.
            SetAlrilixContainerPermissions_ForGroup(
                set,
                "ALRILIX SMS Users",
                newRule,
                allowToProceedWhenFailedButVerified);

            SetAlrilixContainerPermissions_ForGroup(
                set,
                "ALRILIX Mobile Application Users",
                newRule,
                allowToProceedWhenFailedButVerified);

            SetAlrilixContainerPermissions_ForGroup(
                set,
                "ALRILIX Hard Token Users",
                newRule,
                allowToProceedWhenFailedButVerified);

            SetAlrilixContainerPermissions_ForGroup(
                set,
                "ALRILIX FIDO Users",
                newRule,
                allowToProceedWhenFailedButVerified);
        }

        /// <summary>
        /// Adds or removes rule on one group found by sAMAccountName in the Welvalia container
        /// context. When set is true and allowToProceedWhenFailedButVerified is true, a failed run
        /// is accepted as long as a fresh check shows the rule is present on the group.
        /// </summary>
        private void SetAlrilixContainerPermissions_ForGroup(
            bool set,
            string groupName,
            ActiveDirectoryAccessRule rule,
            bool allowToProceedWhenFailedButVerified) {

            try {
                TaskWithVerification.Run(
                    () => {
                        // The group is found through the account management API to get its
                        // distinguished name; the ACL itself is then edited on a raw LDAP entry
                        // for that DN.
                        using (GroupPrincipal group = GroupPrincipal.FindByIdentity(
                            _domainHelper.GetWelvaliaContainerContext(false),
                            IdentityType.SamAccountName,
                            groupName)) {
                            using (DirectoryEntry groupEntry = _domainHelper.GetRawLdapDirectoryEntry(group.DistinguishedName)) {
                                // AddAccessRule and RemoveAccessRule only change the in-memory
                                // descriptor; nothing is written until CommitChanges.
                                if (set) {
                                    groupEntry.ObjectSecurity.AddAccessRule(
                                        rule
                                    );
                                } else {
                                    groupEntry.ObjectSecurity.RemoveAccessRule(
                                        rule
                                    );
                                }

                                // Writes the modified security descriptor back to the group
                                // object.
                                groupEntry.CommitChanges();
                            }
                        }
                    },
                    () => {
                        // Only additions are checked; after a removal the verification returns
                        // true without reading the group.
                        if (set) {
                            VerifyGroupRule(groupName, rule);
                        }
                        return true;
                    },
                    "SetAlrilixContainerPermissions_ForGroup: " + groupName
                );
            } catch (Exception e) {
                // Fallback for set runs: the rule may have reached the group even though the run
                // threw, so it is checked again before the error is accepted. In every other case
                // the original exception is rethrown.
                if (set && allowToProceedWhenFailedButVerified) {
                    try {
                        // Verify setting succeeded
                        VerifyGroupRule(groupName, rule);

                        Logger.Warn(e, "SetAlrilixContainerPermissions_ForGroup: {0} failed but the access rule verification succeeded. Proceeding.", groupName);
                    } catch (Exception e2) {
                        // The inner throw rethrows the verification exception, not the original
                        // failure, which is only logged with the warning path.
                        Logger.Error(e2, "SetAlrilixContainerPermissions_ForGroup: {0} failed and the access rule verification failed.", groupName);
                        throw;
                    }
                } else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Reopens the group by sAMAccountName and throws unless an explicit rule equal to
        /// ruleToVerify, as judged by RulesEqual, is on its DACL. Passing false means a missing
        /// rule always throws.
        /// </summary>
        private void VerifyGroupRule(String groupNameToVerify, ActiveDirectoryAccessRule ruleToVerify) {
            using (
                GroupPrincipal group = GroupPrincipal.FindByIdentity(
                                                                        _domainHelper.GetWelvaliaContainerContext(false),
                                                                        IdentityType.SamAccountName,
                                                                        groupNameToVerify
                                                                    )
            ) {
                using (DirectoryEntry groupEntryCheck = _domainHelper.GetRawLdapDirectoryEntry(group.DistinguishedName)) {
                    VerifyAccessRuleExists(
                        groupEntryCheck,
                        ruleToVerify,
                        false
                    );
                }
            }
        }


        /// <summary>
        /// Sets or removes permissions for the configuration containers in three places: the
        /// alrilixContainer class default security, a deny on the configuration attribute at the domain
        /// root, and every existing alrilixContainer object.
        /// </summary>
        public void SetConfigContainerPermissions(bool set) {
            // Schema GUID of the alrilixContainer class, used as the inherited object type so the
            // domain root denies apply only to objects of that class.
            Guid configGuid;
            using (ActiveDirectorySchemaClass alrilixContainerClass = GetSchemaClass("alrilixContainer")) {
                configGuid = alrilixContainerClass.SchemaGuid;
            }

            // One GUID per name in ContainerSecretAttributes; each lookup refreshes the schema
            // cache.
            List<Guid> configAttrGuids = GetAttributeGuids(
                                                             ContainerSecretAttributes
                                                         );


            SecurityIdentifier everyoneSid = _domainHelper.GetWellKnownSid(WellKnownSidType.WorldSid); // Everyone
            SecurityIdentifier coreAuthGroupSid = _domainHelper.CoreAuthGroupSid;


            // Denies Everyone all access to the configuration attributes on all objects of class
            // alrilixContainer, inherited throughout the domain; the Allow for the core auth group
            // grants access back on the container objects themselves.
            IEnumerable<ActiveDirectoryAccessRule> domainRootRules = configAttrGuids.Select(
                                                                                              guid => new ActiveDirectoryAccessRule(
                                                                                                                                       everyoneSid,
                                                                                                                                       ActiveDirectoryRights.GenericAll,
                                                                                                                                       AccessControlType.Deny,
                                                                                                                                       guid,
                                                                                                                                       ActiveDirectorySecurityInheritance.All,
                                                                                                                                       configGuid
                                                                                                                                   ));

            // Same GUID as configGuid, fetched again through a second schema lookup.
            Guid alrilixContainerClassGuid = GetSchemaClass("alrilixContainer").SchemaGuid;
            // Rules applied to the class default security and to every existing alrilixContainer
            // object.
            var configObjectRules = new List<ActiveDirectoryAccessRule>();
            // Rules kept out of removal: when set is false they are skipped, so they stay on
            // existing objects.
            var configObjectRules_setOnly = new HashSet<ActiveDirectoryAccessRule>();
            // Rules whose failed verification is only logged as a warning, because missing them
            // affects only a later full uninstall.
            var configObjectRules_importantOnlyForUninstall = new HashSet<ActiveDirectoryAccessRule>();

            // Full control for the core auth group, tied by object type to the alrilixContainer
            // class and inherited to all descendants.
            configObjectRules.Add(new ActiveDirectoryAccessRule(
                                      coreAuthGroupSid,
                                      ActiveDirectoryRights.GenericAll,
                                      AccessControlType.Allow,
                                      alrilixContainerClassGuid,
                                      ActiveDirectorySecurityInheritance.All
                                  ));
            {
                // Lets Domain Admins delete an alrilixContainer object and its subtree. It is not
                // inherited, and it is listed in both sets above, so it is never removed and a
                // failed check on it only warns.
                ActiveDirectoryAccessRule deleteTreeRule = new ActiveDirectoryAccessRule(
                    _domainHelper.GetWellKnownSid(WellKnownSidType.AccountDomainAdminsSid),
                    ActiveDirectoryRights.Delete | ActiveDirectoryRights.DeleteTree,
                    AccessControlType.Allow,
                    alrilixContainerClassGuid,
                    ActiveDirectorySecurityInheritance.None
                );
                configObjectRules.Add(deleteTreeRule);
                configObjectRules_setOnly.Add(deleteTreeRule);
                configObjectRules_importantOnlyForUninstall.Add(deleteTreeRule);
            }


            // Stage one writes the class default security, which new alrilixContainer objects
            // receive when they are created.
            TaskWithVerification.Run(
                () => {
                    using (ActiveDirectorySchemaClass alrilixContainerSchemaClass = GetSchemaClass("alrilixContainer")) {
                        // The descriptor starts empty, so the saved default security holds only
                        // the rules added in this loop. When set is false nothing is added,
                        // because RemoveAccessRule on an empty descriptor has nothing to remove,
                        // and an empty descriptor is saved.
                        ActiveDirectorySecurity sec = new ActiveDirectorySecurity();

                        foreach (ActiveDirectoryAccessRule rule in configObjectRules) {
                            if (set) {
                                sec.AddAccessRule(rule);
                            }
                            else if (!configObjectRules_setOnly.Contains(rule)) {
                                sec.RemoveAccessRule(rule);
                            }
                        }

                        // Assigning the descriptor only changes the schema class object; Save
                        // writes it to the schema partition.
                        alrilixContainerSchemaClass.DefaultObjectSecurityDescriptor = sec;
                        alrilixContainerSchemaClass.Save();
                    }
                },
                () => {
                    // Reads the saved default security back and checks every rule; for the Domain
                    // Admins delete rule a miss only warns.
                    if (set) {
                        using (ActiveDirectorySchemaClass alrilixContainerSchemaClass = GetSchemaClass("alrilixContainer")) {
                            foreach (ActiveDirectoryAccessRule rule in configObjectRules) {
                                VerifyAccessRuleExists(
                                    alrilixContainerSchemaClass.DefaultObjectSecurityDescriptor,
                                    rule,
                                    configObjectRules_importantOnlyForUninstall.Contains(rule)
                                );
                            }
                        }
                    }
                    return true;
                },
                "SetConfigContainerPermissions: default security"
            );

            // Replicates the changed class default security before the domain root and object
            // stages run; a failure here is logged and does not stop them.
            TrySyncAdSchemaWithRetry();


            // Stage two adds or removes the inherited Everyone deny on the configuration attribute
            // at the domain root.
            TaskWithVerification.Run(
                () => {
                    using (DirectoryEntry domainRoot = _domainHelper.GetDomainDirectoryEntry()) {
                        // domainRootRules is a deferred Select over configAttrGuids, so each loop
                        // over it builds new rule objects from the GUIDs.
                        foreach (ActiveDirectoryAccessRule rule in domainRootRules) {
                            if (set) {
                                domainRoot.ObjectSecurity.AddAccessRule(
                                    rule
                                );
                            }
                            else {
                                domainRoot.ObjectSecurity.RemoveAccessRule(
                                    rule
                                );
                            }
                        }

                        domainRoot.CommitChanges();
                    }
                },
                () => {
                    if (set) {
                        using (DirectoryEntry domainRoot = _domainHelper.GetDomainDirectoryEntry()) {
                            foreach (ActiveDirectoryAccessRule rule in domainRootRules) {
                                VerifyAccessRuleExists(
                                    domainRoot,
                                    rule,
                                    configObjectRules_importantOnlyForUninstall.Contains(rule)
                                );
                            }
                        }
                    }
                    return true;
                },
                "SetConfigContainerPermissions: domain root"
            );


            // Finds every object of the alrilixContainer category anywhere under the domain root,
            // including the settings and storage containers created above.
            string ldapPath = "(objectCategory=" + "alrilixContainer" + ")";
            using (DirectoryEntry entros = _domainHelper.GetDomainDirectoryEntry()) {
                using (DirectorySearcherWithoutLimits searcher = new DirectorySearcherWithoutLimits(ldapPath, entros)) {
                    foreach (SearchResult result in searcher) {
                        // Each object gets its own run and verification, so a failure on one
                        // object stops the loop at that object and later objects keep their old
                        // rules.
                        TaskWithVerification.Run(
                            () => {
                                using (DirectoryEntry config = result.GetDirectoryEntry()) {
                                    Logger.Trace("Setting: {0}", config.Name);
                                    foreach (ActiveDirectoryAccessRule rule in configObjectRules) {
                                        if (set) {
                                            config.ObjectSecurity.AddAccessRule(
                                                rule
                                            );
                                        }
                                        else {
                                            // When removing, the Domain Admins delete rule is left
                                            // on each object, so the existing containers can still
                                            // be deleted as a tree.
                                            if (!configObjectRules_setOnly.Contains(rule)) {
                                                config.ObjectSecurity.RemoveAccessRule(
                                                    rule
                                                );
                                            }
                                        }
                                    }

                                    config.CommitChanges();
                                }
                            },
                            () => {
                                // The entry is bound again from the search result, so the check
                                // reads the descriptor as stored after the commit rather than the
                                // local copy.
                                if (set) {
                                    using (DirectoryEntry config = result.GetDirectoryEntry()) {
                                        Logger.Trace("Checking: {0}", config.Name);
                                        foreach (ActiveDirectoryAccessRule rule in configObjectRules) {
                                            VerifyAccessRuleExists(
                                                config,
                                                rule,
                                                configObjectRules_importantOnlyForUninstall.Contains(rule)
                                            );
                                        }
                                    }
                                }
                                return true;
                            },
                            "SetConfigContainerPermissions: existing objects"
                        );
                    }
                }
            }
        }


        /// <summary>
        /// Clears every user attribute listed in UserAllAttributes from the entry's property cache.
        /// Nothing is written to the directory until the caller calls CommitChanges on userDe.
        /// </summary>
        public void ClearUserAttributes(DirectoryEntry userDe) {
            foreach (String attr in UserAllAttributes) {
                userDe.Properties[attr].Clear();
            }
        }

        /// <summary>
        /// Locks down the custom user attributes. Everyone is denied them through an inherited deny
        /// at the domain root, and then explicit rules on user objects grant access back. Explicit
        /// ACEs are evaluated before inherited ones, so these explicit allows take effect despite
        /// the inherited deny. The same rules go to the user class default security, to every
        /// existing user and to AdminSDHolder.
        /// </summary>
        public void SetAttributePermissions(bool set) {
            Guid userClassSchemaGuid;

            // allAttrGuids is the secret GUIDs followed by the info GUIDs, in the order
            // UserAllAttributes lists them; the three lists after it are subsets or extras used
            // for narrower rules.
            List<Guid> allAttrGuids = GetAttributeGuids(
                                                           UserAllAttributes
                                                       );
            List<Guid> userInfoAttrGuids = GetAttributeGuids(
                                                                UserInfoAttributes
                                                            );
            List<Guid> userSecretAttrGuids = GetAttributeGuids(
                                                                  UserSecretAttributes
                                                              );
            List<Guid> additionalAdAttrGuids = GetAttributeGuids(
                                                                    AdditionalAdAttributes
                                                                );


            SecurityIdentifier everyoneSid = _domainHelper.GetWellKnownSid(WellKnownSidType.WorldSid); // Everyone
            SecurityIdentifier coreAuthGroupSid = _domainHelper.CoreAuthGroupSid;
            SecurityIdentifier domainUsersSid = _domainHelper.GetWellKnownSid(WellKnownSidType.AccountDomainUsersSid); // Domain Users
            SecurityIdentifier selfSid = _domainHelper.GetWellKnownSid(WellKnownSidType.SelfSid); // Self

            using (ActiveDirectorySchemaClass userSchemaClass = GetSchemaClass("user")) {
                userClassSchemaGuid = userSchemaClass.SchemaGuid;
            }

            // Everyone is denied full control of each custom user attribute. The rule is inherited
            // only by descendants whose class is user, so it has no effect on the domain root
            // itself.
            List<ActiveDirectoryAccessRule> domainRootRules = allAttrGuids.Select(
                                                                                     guid => new ActiveDirectoryAccessRule(
                                                                                                                              everyoneSid,
                                                                                                                              ActiveDirectoryRights.GenericAll,
                                                                                                                              AccessControlType.Deny,
                                                                                                                              guid,
                                                                                                                              ActiveDirectorySecurityInheritance.Descendents,
                                                                                                                              userClassSchemaGuid
                                                                                                                          )).ToList();


            // Explicit full control for the core auth group on each custom attribute, placed on
            // user objects so it overrides the inherited deny.
            List<ActiveDirectoryAccessRule> userObjectRules = allAttrGuids.Select(
                                                                                      guid => new ActiveDirectoryAccessRule(
                                                                                                                               coreAuthGroupSid,
                                                                                                                               ActiveDirectoryRights.GenericAll,
                                                                                                                               AccessControlType.Allow,
                                                                                                                               guid
                                                                                                                           )).ToList();


            // The core auth group also gets read access to userAccountControl, which is not one of
            // the custom attributes.
            userObjectRules.AddRange(
                additionalAdAttrGuids.Select(
                                                 guid => new ActiveDirectoryAccessRule(
                                                                                          coreAuthGroupSid,
                                                                                          ActiveDirectoryRights.GenericRead,
                                                                                          AccessControlType.Allow,
                                                                                          guid
                                                                                      )
                                            ));


            // Domain Users may read the two info attributes, e.g. the last failed and last
            // successful authentication values, but not the secret attribute.
            userObjectRules.AddRange(
                userInfoAttrGuids.Select(
                                            guid => new ActiveDirectoryAccessRule(
                                                                                     domainUsersSid,
                                                                                     ActiveDirectoryRights.GenericRead,
                                                                                     AccessControlType.Allow,
                                                                                     guid
                                                                                 )
                                        ));


            // An explicit deny for Self on the secret attribute, so an account cannot read or
            // write its own secret value.
            userObjectRules.AddRange(
                userSecretAttrGuids.Select(
                                              guid => new ActiveDirectoryAccessRule(
                                                                                       selfSid,
                                                                                       ActiveDirectoryRights.GenericAll,
                                                                                       AccessControlType.Deny,
                                                                                       guid
                                                                                   )
                                          ));


            // Stage one places or removes the inherited denies at the domain root.
            TaskWithVerification.Run(
                () => {
                    using (DirectoryEntry domainRoot = _domainHelper.GetDomainDirectoryEntry()) {
                        // Limits the security descriptor that is read and written to its DACL, so
                        // committing does not require rights to the owner or the SACL.
                        domainRoot.Options.SecurityMasks = SecurityMasks.Dacl;

                        foreach (ActiveDirectoryAccessRule rule in domainRootRules) {
                            if (!set) {
                                domainRoot.ObjectSecurity.RemoveAccessRule(
                                    rule
                                );
                            }
                            else {
                                domainRoot.ObjectSecurity.AddAccessRule(
                                    rule
                                );
                            }
                        }

                        domainRoot.CommitChanges();
                    }
                },
                () => {
                    if (set) {
                        using (DirectoryEntry domainRoot = _domainHelper.GetDomainDirectoryEntry()) {
                            foreach (ActiveDirectoryAccessRule rule in domainRootRules) {
                                // Only the root denies are checked here; the explicit user rules
                                // are checked in the later stages.
                                VerifyAccessRuleExists(domainRoot, rule, false);
                            }
                        }
                    }
                    return true;
                },
                "User attribute permissions: domain root"
            );


            // Stage two puts the explicit user rules into the user class default security, which
            // new user objects receive when they are created.
            TaskWithVerification.Run(
                () => {
                    using (ActiveDirectorySchemaClass userSchemaClass = GetSchemaClass("user")) {
                        ActiveDirectorySecurity sec = new ActiveDirectorySecurity();
                        // Unlike the alrilixContainer case, this starts from the user class's existing
                        // default security and adds or removes rules on top of it.
                        sec.SetSecurityDescriptorSddlForm(userSchemaClass.DefaultObjectSecurityDescriptor.GetSecurityDescriptorSddlForm(AccessControlSections.All));

                        foreach (ActiveDirectoryAccessRule rule in userObjectRules) {
                            if (!set) {
                                sec.RemoveAccessRule(
                                    rule
                                );
                            }
                            else {
                                sec.AddAccessRule(
                                    rule
                                );
                            }
                        }

                        // The modified copy replaces the class default security, and Save writes
                        // it to the schema.
                        userSchemaClass.DefaultObjectSecurityDescriptor = sec;
                        userSchemaClass.Save();
                    }
                },
                () => {
                    if (set) {
                        using (ActiveDirectorySchemaClass userSchemaClass = GetSchemaClass("user")) {
                            foreach (ActiveDirectoryAccessRule rule in userObjectRules) {
                                // Verify
                                VerifyAccessRuleExists(userSchemaClass.DefaultObjectSecurityDescriptor,
                                    rule,
                                    false
                                );
                            }
                        }
                    }
                    return true;
                },
                "User attribute permissions: default security"
            );

            // Replicates the new user default security before the pass over existing users; a
            // failure here is only logged.
            TrySyncAdSchemaWithRetry();


            // Matches every object whose category is user, and each match is updated in its own
            // run.
            string ldapPath = "(objectCategory=user)";
            using (DirectoryEntry entros = _domainHelper.GetDomainDirectoryEntry()) {
                using (DirectorySearcherWithoutLimits searcher = new DirectorySearcherWithoutLimits(ldapPath, entros)) {
                    foreach (SearchResult result in searcher) {
                        TaskWithVerification.Run(
                            () => {
                                using (DirectoryEntry user = result.GetDirectoryEntry()) {
                                    Logger.Trace("Setting: {0}", user.Name);
                                    // Same DACL-only mask as at the domain root, applied to each
                                    // user object before its rules are changed.
                                    user.Options.SecurityMasks = SecurityMasks.Dacl;
                                    foreach (ActiveDirectoryAccessRule rule in userObjectRules) {
                                        if (!set) {
                                            user.ObjectSecurity.RemoveAccessRule(
                                                rule
                                            );
                                        }
                                        else {
                                            user.ObjectSecurity.AddAccessRule(
                                                rule
                                            );
                                        }
                                    }
                                    user.CommitChanges();
                                }
                            },
                            () => {
                                if (set) {
                                    using (DirectoryEntry user = result.GetDirectoryEntry()) {
                                        Logger.Trace("Checking: {0}", user.Name);
                                        foreach (ActiveDirectoryAccessRule rule in userObjectRules) {
                                            // Verify
                                            VerifyAccessRuleExists(user,
                                                rule,
                                                false
                                            );
                                        }
                                    }
                                }
                                return true;
                            },
                            "User attribute permissions: existing objects"
                        );
                    }
                }
            }


            // Stage four gives AdminSDHolder the same explicit rules. Its ACL is copied onto
            // protected accounts on a schedule, so rules placed only on those accounts would
            // otherwise be overwritten.
            TaskWithVerification.Run(
                () => {
                    // Relative path under the domain, opened through the same GetDirectoryEntry
                    // call used for the settings containers.
                    using (DirectoryEntry adminSdHolder = _domainHelper.GetDirectoryEntry("CN=AdminSDHolder,CN=System", true)) {
                        foreach (ActiveDirectoryAccessRule rule in userObjectRules) {
                            if (!set) {
                                adminSdHolder.ObjectSecurity.RemoveAccessRule(
                                    rule
                                );
                            }
                            else {
                                adminSdHolder.ObjectSecurity.AddAccessRule(
                                    rule
                                );
                            }
                        }

                        adminSdHolder.CommitChanges();
                    }
                },
                () => {
                    if (set) {
                        using (DirectoryEntry adminSdHolder = _domainHelper.GetDirectoryEntry("CN=AdminSDHolder,CN=System", true)) {
                            foreach (ActiveDirectoryAccessRule rule in userObjectRules) {
                                VerifyAccessRuleExists(adminSdHolder, rule, false);
                            }
                        }
                    }
                    return true;
                },
                "User attribute permissions: adminSdHolder"
            );
        }

        /// <summary>
        /// Generic version of SetAttributePermissions for one custom class. At the domain root,
        /// Everyone is denied the listed attributes on descendants of that class. The core auth
        /// group then gets full control of whole objects of the class, both in the class default
        /// security and on every existing object.
        /// </summary>
        private void SetALRILIXClassAttributePermissions(string className, List<string> allClassAttributes, bool set) {
            Logger.Trace("{1} {0} attribute permissions...", className, set ? "Setting" : "Removing");

            Guid alrilixClassSchemaGuid;

            List<Guid> allAttrGuids = GetAttributeGuids(
                                                           allClassAttributes
                                                       );

            SecurityIdentifier everyoneSid = _domainHelper.GetWellKnownSid(WellKnownSidType.WorldSid); // Everyone
            SecurityIdentifier coreAuthGroupSid = _domainHelper.CoreAuthGroupSid;

            using (ActiveDirectorySchemaClass alrilixClassSchemaClass = GetSchemaClass(className)) {
                alrilixClassSchemaGuid = alrilixClassSchemaClass.SchemaGuid;
            }


            // One deny per attribute, inherited only by descendants of class className; for
            // example, alrilixHardToken with two attributes gives two rules.
            List<ActiveDirectoryAccessRule> domainRootRules = allAttrGuids.Select(
                                                                                     guid => new ActiveDirectoryAccessRule(
                                                                                                                              everyoneSid,
                                                                                                                              ActiveDirectoryRights.GenericAll,
                                                                                                                              AccessControlType.Deny,
                                                                                                                              guid,
                                                                                                                              ActiveDirectorySecurityInheritance.Descendents,
                                                                                                                              alrilixClassSchemaGuid
                                                                                                                          )).ToList();

            // This rule names no object type, so it grants full control of the whole object and
            // all of its attributes rather than of single attributes.
            List<ActiveDirectoryAccessRule> objectRules = new List<ActiveDirectoryAccessRule> {
                new ActiveDirectoryAccessRule(coreAuthGroupSid,
                    ActiveDirectoryRights.GenericAll,
                    AccessControlType.Allow)
            };

            TaskWithVerification.Run(
                () => {
                    using (DirectoryEntry domainRoot = _domainHelper.GetDomainDirectoryEntry()) {
                        // DACL-only, as in SetAttributePermissions.
                        domainRoot.Options.SecurityMasks = SecurityMasks.Dacl;

                        foreach (ActiveDirectoryAccessRule rule in domainRootRules) {
                            if (set) {
                                domainRoot.ObjectSecurity.AddAccessRule(
                                    rule
                                );
                            }
                            else {
                                domainRoot.ObjectSecurity.RemoveAccessRule(
                                    rule
                                );
                            }
                        }

                        domainRoot.CommitChanges();
                    }
                },
                () => {
                    if (set) {
                        using (DirectoryEntry domainRoot = _domainHelper.GetDomainDirectoryEntry()) {
                            foreach (ActiveDirectoryAccessRule rule in domainRootRules) {
                                VerifyAccessRuleExists(domainRoot, rule, false);
                            };
                        }
                    }
                    return true;
                },
                "SetALRILIXClassAttributePermissions: domain root"
            );


            TaskWithVerification.Run(
                () => {
                    using (ActiveDirectorySchemaClass alrilixClassSchemaClass = GetSchemaClass(className)) {
                        ActiveDirectorySecurity sec = new ActiveDirectorySecurity();

                        // A class may have no default security descriptor; in that case the rules
                        // start from an empty descriptor instead of being added to an existing
                        // one.
                        if (alrilixClassSchemaClass.DefaultObjectSecurityDescriptor != null) {
                            sec.SetSecurityDescriptorSddlForm(alrilixClassSchemaClass.DefaultObjectSecurityDescriptor.GetSecurityDescriptorSddlForm(AccessControlSections.All));
                        }

                        foreach (ActiveDirectoryAccessRule rule in objectRules) {
                            if (set) {
                                sec.AddAccessRule(
                                    rule
                                );
                            }
                            else {
                                sec.RemoveAccessRule(
                                    rule
                                );
                            }
                        }

                        alrilixClassSchemaClass.DefaultObjectSecurityDescriptor = sec;
                        alrilixClassSchemaClass.Save();
                    }
                },
                () => {
                    if (set) {
                        using (ActiveDirectorySchemaClass alrilixClassSchemaClass = GetSchemaClass(className)) {
                            foreach (ActiveDirectoryAccessRule rule in objectRules) {
                                VerifyAccessRuleExists(
                                    alrilixClassSchemaClass.DefaultObjectSecurityDescriptor,
                                    rule,
                                    false
                                );
                            }
                        }
                    }
                    return true;
                },
                "SetALRILIXClassAttributePermissions: default security"
            );

            // Replicates the saved default security before existing objects are processed; a
            // failure is logged and processing continues.
            TrySyncAdSchemaWithRetry();


            // Category filter built from the class name, e.g. alrilixMRK gives
            // (objectCategory=alrilixMRK).
            string ldapPath = "(objectCategory=" + className + ")";
            using (DirectoryEntry entros = _domainHelper.GetDomainDirectoryEntry()) {
                using (DirectorySearcherWithoutLimits searcher = new DirectorySearcherWithoutLimits(ldapPath, entros)) {
                    foreach (SearchResult result in searcher) {
                        TaskWithVerification.Run(
                            () => {
                                using (DirectoryEntry entry = result.GetDirectoryEntry()) {
                                    Logger.Trace("Setting: {0}", entry.Name);
                                    entry.Options.SecurityMasks = SecurityMasks.Dacl;

                                    foreach (ActiveDirectoryAccessRule rule in objectRules) {
                                        if (set) {
                                            entry.ObjectSecurity.AddAccessRule(
                                                rule
                                            );
                                        }
                                        else {
                                            entry.ObjectSecurity.RemoveAccessRule(
                                                rule
                                            );
                                        }
                                    }

                                    entry.CommitChanges();
                                }
                            },
                            () => {
                                if (set) {
                                    using (DirectoryEntry entry = result.GetDirectoryEntry()) {
                                        Logger.Trace("Checking: {0}", entry.Name);
                                        foreach (ActiveDirectoryAccessRule rule in objectRules) {
                                            VerifyAccessRuleExists(
                                                entry,
                                                rule,
                                                false
                                            );
                                        }
                                    }
                                }
                                return true;
                            },
                            "SetALRILIXClassAttributePermissions: existing objects"
                        );
                    }
                }
            }
        }

        /// <summary>
        /// On one storage container, lets the core auth group create and delete child objects of
        /// class className only, or removes that right. The container DN must already exist,
        /// because it is opened directly.
        /// </summary>
        private void SetAlrilixClassContainerPermissions(String containerDN, string className, bool set) {
            Logger.Trace("{1} {0} container permissions...", className, set ? "Setting" : "Removing");

            SecurityIdentifier coreAuthGroupSid = _domainHelper.CoreAuthGroupSid;

            Guid alrilixClassSchemaGuid;
            using (ActiveDirectorySchemaClass alrilixClassSchemaClass = GetSchemaClass(className)) {
                alrilixClassSchemaGuid = alrilixClassSchemaClass.SchemaGuid;
            }

            // Passing the class GUID as the object type limits CreateChild and DeleteChild to
            // objects of that class; other classes cannot be created in the container through this
            // rule.
            List<ActiveDirectoryAccessRule> accessRules = new List<ActiveDirectoryAccessRule> {
                new ActiveDirectoryAccessRule(
                    coreAuthGroupSid,
                    ActiveDirectoryRights.CreateChild | ActiveDirectoryRights.DeleteChild,
                    AccessControlType.Allow,
                    alrilixClassSchemaGuid
            )
            };

            // A single stage with no schema sync, because only the container object's own ACL
            // changes.
            TaskWithVerification.Run(
                () => {
                    using (DirectoryEntry container = _domainHelper.GetDirectoryEntry(containerDN, true)) {
                        foreach (ActiveDirectoryAccessRule rule in accessRules) {
                            if (set) {
                                container.ObjectSecurity.AddAccessRule(
                                    rule
                                );
                            }
                            else {
                                container.ObjectSecurity.RemoveAccessRule(
                                    rule
                                );
                            }
                        }

                        container.CommitChanges();
                    }
                },
                () => {
                    if (set) {
                        using (DirectoryEntry container = _domainHelper.GetDirectoryEntry(containerDN, true)) {

                            foreach (ActiveDirectoryAccessRule rule in accessRules) {
                                // Verify
                                VerifyAccessRuleExists(
                                    container,
                                    rule,
                                    false
                                );
                            }
                        }
                    }
                    return true;
                },
                "SetAlrilixClassContainerPermissions"
            );
        }



        /// <summary>
        /// Applies the class attribute permissions to alrilixHardToken using the hard token
        /// attribute list.
        /// </summary>
        public void SetHardTokenAttributePermissions(bool set) {
            SetALRILIXClassAttributePermissions("alrilixHardToken", HardTokenAllAttributes, set);
        }

        public void SetHardTokenContainerPermissions(bool set) {
            // Container DN is the storage DN constant joined to the CN=Program Data base, e.g.
            // "{HardTokenStorageDn},CN=Program Data".
            SetAlrilixClassContainerPermissions(
                string.Format("{0},{1}",
                    WELVALIAConstants.HardTokenStorageDn,
                    SettingsContainerPathBase),
                "alrilixHardToken",
                set
            );
        }


        /// <summary>
        /// Same pattern for alrilixMRK and its attribute list.
        /// </summary>
        public void SetMRKAttributePermissions(bool set) {
            SetALRILIXClassAttributePermissions("alrilixMRK", MRKAllAttributes, set);
        }

        /// <summary>
        /// Same pattern for alrilixOCS.
        /// </summary>
        public void SetOCSAttributePermissions(bool set) {
            SetALRILIXClassAttributePermissions("alrilixOCS", OCSAllAttributes, set);
        }

        /// <summary>
        /// Same pattern for alrilixRealm.
        /// </summary>
        public void SetRealmAttributePermissions(bool set) {
            SetALRILIXClassAttributePermissions("alrilixRealm", RealmAllAttributes, set);
        }

        /// <summary>
        /// Same pattern for alrilixCustomUser.
        /// </summary>
        public void SetCustomUserAttributePermissions(bool set) {
            SetALRILIXClassAttributePermissions("alrilixCustomUser", CustomUserAllAttributes, set);
        }

        /// <summary>
        /// Returns the secret list instance itself, not a copy, so changing the returned list
        /// changes HardTokenSecretAttributes.
        /// </summary>
        private static List<string> HardTokenAllAttributes {
            get { return HardTokenSecretAttributes; }
        }

        /// <summary>
        /// Attribute names resolved to schema GUIDs when permissions are set; each must exist in
        /// the schema.
        /// </summary>
        private static readonly List<string> HardTokenSecretAttributes = new List<string> {
            "alrilixRefGuid",
            "alrilixHardTokenData"
        };


        /// <summary>
        /// Grants child create and delete for alrilixMRK objects on the MRK storage container.
        /// </summary>
        public void SetMRKContainerPermissions(bool set) {
            SetAlrilixClassContainerPermissions(
                string.Format("{0},{1}",
                    WELVALIAConstants.MRKStorageDn,
                    SettingsContainerPathBase),
                "alrilixMRK",
                set);
        }

        /// <summary>
        /// Same list instance as MRKSecretAttributes.
        /// </summary>
        private static List<string> MRKAllAttributes {
            get { return MRKSecretAttributes; }
        }

        /// <summary>
        /// alrilixUserRealm and alrilixUserName also appear in the OCS and custom user lists, so
        /// each of those classes gets its own deny on them.
        /// </summary>
        private static readonly List<string> MRKSecretAttributes = new List<string> {
            "alrilixMRKData",
            "alrilixUserRealm",
            "alrilixUserName"
        };


        /// <summary>
        /// Grants child create and delete for alrilixOCS objects on the OCS storage container.
        /// </summary>
        public void SetOCSContainerPermissions(bool set) {
            SetAlrilixClassContainerPermissions(
                string.Format("{0},{1}",
                    WELVALIAConstants.OCSStorageDn,
                    SettingsContainerPathBase),
                "alrilixOCS",
                set);
        }

        /// <summary>
        /// Same list instance as OCSSecretAttributes.
        /// </summary>
        private static List<string> OCSAllAttributes {
            get { return OCSSecretAttributes; }
        }

        /// <summary>
        /// Same shared user realm and user name attributes as the MRK list, plus the OCS data
        /// attribute.
        /// </summary>
        private static readonly List<string> OCSSecretAttributes = new List<string> {
            "alrilixOCSData",
            "alrilixUserRealm",
            "alrilixUserName"
        };

        /// <summary>
        /// Grants child create and delete for alrilixRealm objects on the realm storage container.
        /// </summary>
        public void SetRealmContainerPermissions(bool set) {
            SetAlrilixClassContainerPermissions(
                string.Format("{0},{1}",
                    WELVALIAConstants.RealmStorageDn,
                    SettingsContainerPathBase),
                "alrilixRealm",
                set);
        }

        /// <summary>
        /// Same list instance as RealmSecretAttributes.
        /// </summary>
        private static List<string> RealmAllAttributes {
            get { return RealmSecretAttributes; }
        }

        /// <summary>
        /// One attribute, so the realm class gets a single root deny rule.
        /// </summary>
        private static readonly List<string> RealmSecretAttributes = new List<string> {
            "alrilixRealmData"
        };

        /// <summary>
        /// Grants child create and delete for alrilixCustomUser objects on the custom user storage
        /// container.
        /// </summary>
        public void SetCustomUserContainerPermissions(bool set) {
            SetAlrilixClassContainerPermissions(
                string.Format("{0},{1}",
                    WELVALIAConstants.CustomUserStorageDn,
                    SettingsContainerPathBase),
                "alrilixCustomUser",
                set);
        }

        /// <summary>
        /// Same list instance as CustomUserSecretAttributes.
        /// </summary>
        private static List<string> CustomUserAllAttributes {
            get { return CustomUserSecretAttributes; }
        }

        /// <summary>
        /// Holds alrilixCustomUserData, which SchemaHasBeenExtended also uses as its marker
        /// attribute.
        /// </summary>
        private static readonly List<string> CustomUserSecretAttributes = new List<string> {
            "alrilixUserRealm",
            "alrilixUserName",
            "alrilixCustomUserGuid",
            "alrilixCustomUserData"
        };

        /// <summary>
        /// Builds a new list on every call, secret names first and then info names, giving three
        /// names; SetAttributePermissions relies on this for allAttrGuids and ClearUserAttributes
        /// for the attributes it clears.
        /// </summary>
        private static List<string> UserAllAttributes {
            get {
                List<string> allAttributes = new List<string>();
                allAttributes.AddRange(UserSecretAttributes);
                allAttributes.AddRange(UserInfoAttributes);
                return allAttributes;
            }
        }

        /// <summary>
        /// Readable by Domain Users through the rule built in SetAttributePermissions.
        /// </summary>
        private static readonly List<string> UserInfoAttributes = new List<string> {
            "alrilixLastFailedAuthentication",
            "alrilixLastSuccessfulAuthentication"
        };

        /// <summary>
        /// Denied to Self and granted only to the core auth group.
        /// </summary>
        private static readonly List<string> UserSecretAttributes = new List<string> {
            "alrilixAuthenticationData"
        };

        /// <summary>
        /// Denied to Everyone at the domain root for alrilixContainer objects by
        /// SetConfigContainerPermissions.
        /// </summary>
        private static readonly List<string> ContainerSecretAttributes = new List<string> {
            "alrilixConfigurationData"
        };

        /// <summary>
        /// Standard attribute to which the core auth group only receives read access; it is not
        /// cleared by ClearUserAttributes.
        /// </summary>
        private static readonly List<string> AdditionalAdAttributes = new List<string> {
            "userAccountControl"
        };
        #endregion

        #region Test Methods

        /// <summary>
        /// Returns true when the marker attribute is found and false when it is missing or when any
        /// exception is thrown, so a lookup failure reads the same as a schema that has not been
        /// extended.
        /// </summary>
        public bool SchemaHasBeenExtended() {
            try {
                // Uses alrilixCustomUserData as the marker that the schema extension is present, and
                // skips the schema refresh.
                return (GetSchemaProperty("alrilixCustomUserData", false) != null);

            }
            catch (Exception e) {
                // The exception is logged and swallowed, so callers only ever see the boolean
                // result.
                Logger.Error(e, "An unknown error occurred while retrieving the custom user data attribute.");
                return false;
            }
        }

        #endregion

        #region schema manipulation helper methods
        /// <summary>
        /// Builds and saves a new schema class with the given type, OID, optional attributes,
        /// parent class and possible superiors. The saved object is returned, and the caller owns
        /// it and must dispose it.
        /// </summary>
        private ActiveDirectorySchemaClass CreateSchemaClass(SchemaClassType type, String ldapDisplayName, String oid, List<ActiveDirectorySchemaProperty> optionalProperties, ActiveDirectorySchemaClass subclassOf = null, List<ActiveDirectorySchemaClass> possibleSuperiors = null) {
            // A schema-capable context with a refreshed cache, so optional properties or superiors
            // added moments earlier can be resolved.
            ActiveDirectorySchemaClass newClass = new ActiveDirectorySchemaClass(SchemaCapableContext(true), ldapDisplayName);
            newClass.Type = type;
            // The common name is set equal to the LDAP display name, so both name forms of the
            // class are the same string.
            newClass.CommonName = ldapDisplayName;
            newClass.Oid = oid;
            if (optionalProperties != null) {
                foreach (ActiveDirectorySchemaProperty property in optionalProperties) {
                    newClass.OptionalProperties.Add(property);
                }
            }

            if (subclassOf != null) {
                newClass.SubClassOf = subclassOf;
            }

            if (possibleSuperiors != null) {
                foreach (ActiveDirectorySchemaClass possibleSuperior in possibleSuperiors) {
                    newClass.PossibleSuperiors.Add(possibleSuperior);
                }
            }

            // Writes the class to the schema; until this call nothing exists in the directory.
            newClass.Save();
            return newClass;
        }

        /// <summary>
        /// Looks up a class by LDAP display name after refreshing the schema cache. It returns null
        /// when the class is not found, and the caller owns the returned object.
        /// </summary>
        private ActiveDirectorySchemaClass GetSchemaClass(String ldapDisplayName) {
            ActiveDirectorySchemaClass aClass;
            try {
                aClass = ActiveDirectorySchemaClass.FindByName(SchemaCapableContext(true), ldapDisplayName);
            }
            catch (ActiveDirectoryObjectNotFoundException) {
                // Only the not-found case becomes null; other lookup exceptions propagate.
                aClass = null;
            }
            return aClass;
        }

        /// <summary>
        /// Finds an attribute by LDAP display name; refreshSchema defaults to true, so every call
        /// reloads the schema cache unless the caller passes false.
        /// </summary>
        private ActiveDirectorySchemaProperty GetSchemaProperty(string ldapDisplayName, bool refreshSchema = true) {
            try {
                Logger.Trace("Checking for AD schema property '{0}'...", ldapDisplayName);
                // A missing attribute raises ActiveDirectoryObjectNotFoundException, which the
                // catch turns into null.
                return ActiveDirectorySchemaProperty.FindByName(SchemaCapableContext(refreshSchema), ldapDisplayName);
            }
            catch (ActiveDirectoryObjectNotFoundException) {
                Logger.Trace("AD schema property '{0}' not found.", ldapDisplayName);
                return null;
            }
        }

        /// <summary>
        /// Stores the helper that every method uses for directory access.
        /// </summary>
        public SchemaHelper(DomainHelper domainHelper) {
            _domainHelper = domainHelper;
        }

        /// <summary>
        /// Gets the schema-capable context from DomainHelper and, when asked, refreshes that
        /// schema's cache first, so classes and attributes created earlier in the same process are
        /// found.
        /// </summary>
        private DirectoryContext SchemaCapableContext(bool refreshSchema) {
            DirectoryContext context = _domainHelper.GetSchemaCapableDirectoryContext();
            if (refreshSchema) {
                // Refreshing reloads the locally cached schema for this context; without it,
                // lookups can miss recent schema changes.
                ActiveDirectorySchema.GetSchema(context).RefreshSchema();
            }
            return context;
        }

        /// <summary>
        /// Resolves one attribute name to its schema GUID, using a fresh schema lookup for each
        /// call.
        /// </summary>
        private Guid GetAttributeGuid(string attribute) {
            using (ActiveDirectorySchemaProperty attr = GetSchemaProperty(attribute, true)) {
                return attr.SchemaGuid;
            }
        }

        /// <summary>
        /// Resolves each name in order, so the GUID list matches the input order; each name costs
        /// one schema refresh and lookup.
        /// </summary>
        private List<Guid> GetAttributeGuids(IEnumerable<String> attrs) {
            List<Guid> attrGuids = new List<Guid>();
            foreach (string attr in attrs) {
                using (ActiveDirectorySchemaProperty attrObject = GetSchemaProperty(attr, true)) {
                    attrGuids.Add(attrObject.SchemaGuid);
                }
            }
            return attrGuids;
        }

        #endregion
        #region adsi and security helper methods

        /// <summary>
        /// Throws unless the entry's DACL holds an explicit rule equal to ruleToFind. When
        /// importantOnlyForUninstall is true, any failure, including an error while reading the
        /// entry, is logged as a warning and dropped.
        /// </summary>
        private void VerifyAccessRuleExists(DirectoryEntry directoryEntry, ActiveDirectoryAccessRule ruleToFind, bool importantOnlyForUninstall) {
            try {
                string name = directoryEntry.Name;

                Logger.Trace("Checking rule for: {0}", name);
                // Reads the descriptor through ObjectSecurity on each call, so callers use a
                // freshly bound entry to see what was actually stored.
                if (AccessRuleExists(directoryEntry.ObjectSecurity, ruleToFind)) {
                    Logger.Trace("Rule set properly for: {0}", name);
                }
                else {
                    Logger.Trace("Rule not set properly for: {0}", name);
                    throw new Exception("Rule not set properly");
                }
            }
            catch (Exception ex) {
                // Demotes both a missing rule and a read error to a warning; otherwise the
                // exception is rethrown so the surrounding TaskWithVerification run fails.
                if (importantOnlyForUninstall) {
                    Logger.Warn(ex, "Rule check failed. It is possible that some AD objects will not be removed correctly on complete uninstall.");
                }
                else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same check as the DirectoryEntry overload, but on a security descriptor object such as a
        /// schema class's default security.
        /// </summary>
        private void VerifyAccessRuleExists(ActiveDirectorySecurity sec, ActiveDirectoryAccessRule ruleToFind, bool importantOnlyForUninstall) {
            try {
                Logger.Trace("Checking rule for ActiveDirectorySecurity");
                if (AccessRuleExists(sec, ruleToFind)) {
                    Logger.Trace("Rule set properly for ActiveDirectorySecurity");
                }
                else {
                    Logger.Trace("Rule not set properly for ActiveDirectorySecurity");
                    throw new Exception("Rule not set properly");
                }
            }
            catch (Exception ex) {
                if (importantOnlyForUninstall) {
                    Logger.Warn(ex, "Rule check failed. It is possible that some AD objects will not be removed correctly on complete uninstall.");
                }
                else {
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns true on the first rule in sec that RulesEqual accepts; an empty DACL gives
        /// false.
        /// </summary>
        private bool AccessRuleExists(ActiveDirectorySecurity sec, ActiveDirectoryAccessRule ruleToFind) {
            // Only explicit rules are listed, with identities as SIDs; inherited rules never count
            // as present, so the root denies are checked on the root itself.
            foreach (object item in sec.GetAccessRules(true, false, typeof(SecurityIdentifier))) {
                ActiveDirectoryAccessRule rule = item as ActiveDirectoryAccessRule;
                if (rule != null && RulesEqual(ruleToFind, rule)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Treats two rules as equal when SID, rights, allow or deny, and object type all match;
        /// inheritance and inherited object type are not compared. So the root deny with inherited
        /// type user would also match a deny that differs only in its inherited type.
        /// </summary>
        private static bool RulesEqual(ActiveDirectoryAccessRule toFind, ActiveDirectoryAccessRule found) {
            // Both identities are SecurityIdentifier values here, so this compares SID strings.
            if (toFind.IdentityReference.Value != found.IdentityReference.Value) {
                return false;
            }

            // Rights must match exactly: a stored rule holding ReadProperty | WriteProperty does
            // not match a rule asking only for ReadProperty.
            if (toFind.ActiveDirectoryRights != found.ActiveDirectoryRights) {
                return false;
            }

            if (toFind.AccessControlType != found.AccessControlType) {
                return false;
            }

            // A rule with no object type has Guid.Empty here, so it only matches stored rules that
            // also cover the whole object.
            if (toFind.ObjectType != found.ObjectType) {
                return false;
            }

            // All four compared fields matched.
            return true;
        }
        #endregion

    }
}
