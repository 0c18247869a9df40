/*
 * Extends the Active Directory schema with add-on attributes and two classes, then sets who may
 * use them. UpdateSchema finds or creates three user attributes and the auxiliary class
 * alrilixUser, attaches that class to user, finds or creates the structural alrilixContainer
 * class, asks for a schema reload and polls until alrilixContainer is found. SyncAdSchema pushes
 * the schema partition out from the schema role owner, and CreateSettingsDirectoryEntry adds one
 * alrilixContainer object. SetAttributePermissions writes deny and allow rules, so it and
 * CreateSettingsDirectoryEntry depend on the classes and attributes from UpdateSchema being
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using WELVALIA.Constants;
using NLog;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    /// Helper class for interpreting resuts from various Active Directory objects.
    /// </summary>
    public class SchemaHelper
    {
        /// <summary>
        /// Supplies the contexts, entries, searchers, SIDs and domain that the methods here work
        /// on.
        /// </summary>
        private readonly DomainHelper _domainHelper;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Attributes that SetAttributePermissions lets Domain Users read on user objects,
        /// alongside full access for the auth group.
        /// </summary>
        private static readonly List<string> UserInfoAttributes = new List<string>{
            "alrilixLastFailedAuthentication",
            "alrilixLastSuccessfulAuthentication"
        };

        /// <summary>
        /// Attribute that SetAttributePermissions denies to the account it belongs to through a
        /// Self rule, while the auth group keeps full access.
        /// </summary>
        private static readonly List<string> UserSecretAttributes = new List<string>{
            "alrilixAuthenticationData"
        };

        /// <summary>
        /// Denied to Everyone on alrilixContainer objects below the domain root.
        /// </summary>
        private static readonly List<string> ContainerSecretAttributes = new List<string>{
            "alrilixConfigurationData"
        };

        /// <summary>
        /// Built-in attribute, not part of the add-on schema, that the auth group is only given
        /// read access to on users.
        /// </summary>
        private static readonly List<string> AdditionalAdAttributes = new List<string>
                                                                            {"userAccountControl"};

        /// <summary>
        /// The secret and info names together, three in all, built as a new list on each read so
        /// callers cannot change the static lists through it.
        /// </summary>
        private static List<string> UserAllAttributes
        {
            get
            {
                var retVal = new List<string>();
                retVal.AddRange(UserSecretAttributes);
                retVal.AddRange(UserInfoAttributes);
                return retVal;
            }
        }

        public SchemaHelper(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }

        /// <summary>
        /// Sets the context field to null; UpdateSchema calls it between polls for
        /// alrilixContainer.
        /// </summary>
        private void ClearSchemaContext()
        {
            _schemaCapableContext = null;
        }

        private DirectoryContext _schemaCapableContext;
        /// <summary>
        /// Each read asks the domain helper for a schema-capable context, loads that context's
        /// schema and refreshes it, so lookups made through it see classes and attributes saved
        /// just before. This happens on every lookup and create call, not once.
        /// </summary>
        private DirectoryContext SchemaCapableContext
        {
            get
            {
                var results = _domainHelper.GetDirectoryContext(true);
                var schma = ActiveDirectorySchema.GetSchema(results);
                schma.RefreshSchema();
                return results;
            }
        }

        /// <summary>
        /// Creates attributes and classes only when a lookup does not find them, so it can be
        /// rerun. Returns false if alrilixContainer is still not visible about a minute after the
        /// schema reload request.
        /// </summary>
        public bool UpdateSchema()
        {
            // The attributes must exist before alrilixUser is saved with them as optional properties.
            using (var authSchemaProp = GetOrCreateSchemaProperty(WelvaliaAdSchemaAttribute.UserAuthData))
            using (var failSchemaProp = GetOrCreateSchemaProperty(WelvaliaAdSchemaAttribute.UserLastFailure))
            using (var successSchemaProp = GetOrCreateSchemaProperty(WelvaliaAdSchemaAttribute.UserLastSuccess))
            {
                // trying to use a static OID to avoid conflicts in replication
                var alrilixUserClass = GetSchemaClass("alrilixUser");
                // Creation happens only when the lookup misses; on a rerun the class already in
                // the schema is used as it is, with whatever optional properties it has.
                if (alrilixUserClass == null)
                {
                    try
                    {
                        // The three attributes become optional properties of an auxiliary class,
                        // which adds attributes to objects of another class once it is attached to
                        // that class below.
                        alrilixUserClass = CreateSchemaClass(SchemaClassType.Auxiliary,
                                                         "alrilixUser",
                                                         "1.1.1.3.6.1.4.1.36642.9.5",
                                                         new List<ActiveDirectorySchemaProperty> {
                                                             authSchemaProp, failSchemaProp, successSchemaProp
                                                         });
                    }
                    catch (ActiveDirectoryObjectExistsException)
                    {
                        // Another writer created the class between the lookup and the save, so the
                        // one now in the schema is fetched instead.
                        alrilixUserClass = GetSchemaClass("alrilixUser");
                    }
                }
                // The built-in user class is opened as a DirectoryEntry so its multivalued
                // auxiliaryClass attribute can be edited directly.
                using (var userClass = GetSchemaClass("user"))
                using (var userEntry = userClass.GetDirectoryEntry())
                {
                    // Adding alrilixUser as an auxiliary class of user is what allows the new
                    // attributes on user objects. The check keeps a rerun from adding a second
                    // value.
                    if (!userEntry.Properties["auxiliaryClass"].Contains("alrilixUser"))
                    {
                        userEntry.Properties["auxiliaryClass"].Add("alrilixUser");
                        // Writes the added auxiliaryClass value to the schema; until this commit
                        // the change exists only in this entry object.
                        userEntry.CommitChanges();
                    }
                }
                // Not in a using block, so it is disposed here, whether it was created above or
                // found by a lookup.
                alrilixUserClass.Dispose();
            }

            using (var configSchemaProp = GetOrCreateSchemaProperty(WelvaliaAdSchemaAttribute.ContainerConfigData))
            {
                // Same find-or-create pattern as alrilixUser, with the configuration attribute as
                // the only optional property.
                var containerClass = GetSchemaClass("alrilixContainer");
                if (containerClass == null)
                {
                    using (var orgClass = GetSchemaClass("organizationalUnit"))
                    using (var containerBaseClass = GetSchemaClass("container"))
                    using (var domainClass = GetSchemaClass("domainDNS"))
                    {
                        try
                        {
                            // A structural class derived from organizationalUnit; container and
                            // domainDNS are listed as the classes it may be created under.
                            containerClass = CreateSchemaClass(
                                SchemaClassType.Structural,
                                "alrilixContainer",
                                "1.1.1.3.6.1.4.1.36642.9.6",
                                new List<ActiveDirectorySchemaProperty> { configSchemaProp },
                                orgClass,
                                // make it so you can only create alrilixContainer objects under containers, org units and domain.
                                new List<ActiveDirectorySchemaClass> { containerBaseClass, domainClass });
                        }
                        catch (ActiveDirectoryObjectExistsException)
                        {
                           //looks like core code tries to create this class too so handle the possible race condition
                            containerClass = GetSchemaClass("alrilixContainer");
                        }

                    }
                }
                // Disposes whichever class reached this point, created or found.
                containerClass.Dispose();
            }
            // Force a schema upate on the PDC
            using (var deRootDse = _domainHelper.GetDirectoryEntry("RootDSE", false))
            {
                // Writing 1 to the RootDSE operational attribute schemaUpdateNow asks the domain
                // controller to reload its schema cache, so the new classes can be found without
                // waiting for a scheduled reload.
                deRootDse.Properties["schemaUpdateNow"].Value = 1;
                deRootDse.CommitChanges();
            }

            // ensure that the container class is active; give it one minute to react
            var endTime = DateTime.Now;
            // The deadline is one minute after the reload request. Example: started at time t, the
            // loop looks up the class, sleeps two seconds on each miss and returns false at the
            // first miss seen after t plus 60 seconds, which is about 30 lookups.
            var maxTime = endTime.AddMinutes(1);
            var availableFound = false;
            // A successful lookup ends the loop and the method returns true; only the timeout
            // returns false.
            while (!availableFound)
            {
                Logger.Trace("Waiting for welvaliaContainer class to be available...");
                var containerClass = GetSchemaClass("alrilixContainer");
                availableFound = containerClass != null;
                if (!availableFound)
                {
                    // The deadline is checked only after a miss, so a class that turns up late
                    // still counts as success.
                    if (DateTime.Now > maxTime)
                    {
                        // we timed out, so give up.
                        return false;
                    }
                    // Let's try again!
                    ClearSchemaContext();
                    // Two seconds between lookups; each next lookup builds and refreshes a new
                    // context through SchemaCapableContext.
                    Thread.Sleep(2000);
                }
            }
            return true;
    
        }

        /// <summary>
        /// Replicates the schema partition from the schema role owner to the other servers and
        /// returns when the sync call does. Replication errors reported to the callback do not
        /// throw; they are logged and the method logs that it continues and returns.
        /// </summary>
        public void SyncAdSchema()
        {
            var syncError = false;

            // The domain's forest supplies the schema role owner, the one domain controller that
            // accepts schema writes.
            var domain = _domainHelper.GetDomain();

            var schemaOwner = domain.Forest.SchemaRoleOwner;
            // Called by the sync for each event; every event is logged at trace level, and an
            // Error event also sets syncError so it can be reported after the sync returns.
            schemaOwner.SyncFromAllServersCallback = (type, server, sourceServer, exception) =>
            {
                Logger.Trace("running callback...");

                Logger.Trace("dest server = {0}", server ?? "NULL server");
                Logger.Trace("source server = {0}", sourceServer ?? "NULL source server");
                Logger.Trace("type = {0}", type);
                Logger.Trace("exception  = {0}", exception);

                if (type == SyncFromAllServersEvent.Error)
                {
                    Logger.ErrorException(String.Format("Error during AD replication sync.  Source: {0} Dest: {1}", sourceServer, server), exception);
                    syncError = true;
                }
                // Returning true lets the sync go on with the remaining servers, even after an
                // error.
                return true;
            };

            // The schema partition DN is built from the default naming context, e.g.
            // DC=corp,DC=local gives CN=Schema,CN=Configuration,DC=corp,DC=local.
            // PushChangeOutward sends changes from the role owner out to the other servers.
            schemaOwner.SyncReplicaFromAllServers("CN=Schema,CN=Configuration," + _domainHelper.DefaultNamingContext,
                                                  SyncFromAllServersOptions.PushChangeOutward);

            // syncError is read only after the call returns, because the callback runs during the
            // sync.
            if (syncError)
            {
                Logger.Error("AD Synchronization error.  Continuing anyway.");
                return;
            }

            Logger.Trace("AD sync completed");
        }

        /// <summary>
        /// Adds one alrilixContainer object named by SettingsObjectRdn under CN=Program Data. An
        /// entry that already exists is logged and ignored, so the call can be repeated; any other
        /// failure is logged and rethrown.
        /// </summary>
        public void CreateSettingsDirectoryEntry()
        {
            try
            {
                // if there are new/modified ALRILIX object we'll want to get them.
                ActiveDirectorySchema.GetCurrentSchema().RefreshSchema();

                using (var progDataDirEntry = _domainHelper.GetDirectoryEntry("CN=Program Data",true)) // use this instead of domain root as we don't own the domain root settings
                {
                    var rdnName = WELVALIAConstants.SettingsObjectRdn;
                    // Children.Add only builds the child locally; CommitChanges creates it, and
                    // that is where an existing entry or a class not yet known fails.
                    var containerDirEntry = progDataDirEntry.Children.Add(rdnName, "alrilixContainer");  // relative name
                    containerDirEntry.CommitChanges();
                }
            }
            catch (DirectoryServicesCOMException ex)
            {
                // ErrorCode holds the HRESULT; the two values below are handled as their log
                // messages say. The rethrows in this handler are not caught by the general handler
                // below, so each error is logged once.
                switch (ex.ErrorCode)
                {
                    case unchecked((int)0x80071392):
                        Logger.Debug("Settings directory entry already existed, ignoring.");
                        break;
                    case unchecked((int)0x8007200A):
                        Logger.Error("ALRILIX attributes are not yet available; wait for AD replication to complete and retry.");        
                        throw;
                    default:
                        Logger.ErrorException(String.Format("Caught unexpected DirectoryServicesCOMException ({0}) while creating settings directory entry.", ex.ErrorCode), ex);
                        throw;
                }

            }
            catch (Exception ex)
            {
                // Reached for any exception other than DirectoryServicesCOMException; it is logged
                // with its text and rethrown.
                Logger.ErrorException(String.Format("Caught unexpected Exception ({0}) while creating settings directory entry.", ex), ex);
                throw;
            }
        }

        /// <summary>
        /// Requires the attributes and alrilixContainer from UpdateSchema to be visible; GetSchemaClass
        /// gives null for a missing class. One inheritable rule on the domain root denies Everyone
        /// the add-on attributes. The auth group gets explicit allows on users, containers and
        /// AdminSDHolder.
        /// </summary>
        public void SetAttributePermissions()
        {
            // userClass and configDataClass give the inherited-object GUIDs for the deny rules and
            // are the classes whose default descriptors are set below.
            using (var domainEntry = _domainHelper.GetDomainDirectoryEntry())
            using (var userClass = GetSchemaClass("user"))
            using (var configDataClass = GetSchemaClass("alrilixContainer")) 
            using (var adSdHolderEntry = _domainHelper.GetDirectoryEntry("CN=AdminSDHolder,CN=System", true))  // needs to be under System
            {
                //only available after we call ActiveDirectorySchema.GetCurrentSchema().RefreshSchema();  -- done before updates are committed.
                var userAttributes = GetAttributeGuids(UserAllAttributes);
                // Resolved as separate groups because each group gets its own grantee and right:
                // three names in userAttributes, two info, one secret, one built-in and one
                // container attribute.
                var userInfoAttributes = GetAttributeGuids(UserInfoAttributes);
                var userSecretAttributes = GetAttributeGuids(UserSecretAttributes);
                var adAdditionalAttributes = GetAttributeGuids(AdditionalAdAttributes);
                var configAttributes = GetAttributeGuids(ContainerSecretAttributes);

                // Everyone, Domain Users and Self are well-known SIDs; the auth group SID comes
                // from the domain helper.
                var everyoneSid = _domainHelper.GetWellKnownSid(WellKnownSidType.WorldSid);
                var alrilixAuthGroupSid = _domainHelper.CoreAuthGroupSid;
                var domainUsersSid = _domainHelper.GetWellKnownSid(WellKnownSidType.AccountDomainUsersSid);
                var selfSid = _domainHelper.GetWellKnownSid(WellKnownSidType.SelfSid);

                // One deny per user attribute, three in all, for Everyone with GenericAll.
                // Descendents with the user class GUID makes each rule apply only to user objects
                // below the object it is set on, not to that object itself.
                var invalidAttributeRules =
                    userAttributes.Select(guid => new ActiveDirectoryAccessRule(everyoneSid,
                                                                                ActiveDirectoryRights.GenericAll,
                                                                                AccessControlType.Deny,
                                                                                guid,
                                                                                ActiveDirectorySecurityInheritance
                                                                                   .Descendents,
                                                                                userClass.SchemaGuid))
                                        .ToList();
                // Adds a fourth deny, for the configuration attribute, scoped the same way to
                // alrilixContainer objects below.
                invalidAttributeRules.AddRange(configAttributes.Select(guid => new ActiveDirectoryAccessRule(
                                                                            everyoneSid,
                                                                            ActiveDirectoryRights.GenericAll,
                                                                            AccessControlType.Deny,
                                                                            guid,
                                                                            ActiveDirectorySecurityInheritance
                                                                                .Descendents,
                                                                            configDataClass.SchemaGuid)));


                // These rules are set explicitly on users. Canonical Windows ACL order places
                // explicit entries ahead of inherited ones, so these allows are evaluated before
                // the Everyone denies inherited from the domain root.
                var validAccessRules =
                    userAttributes.Select(guid => new ActiveDirectoryAccessRule(alrilixAuthGroupSid,
                                                                                ActiveDirectoryRights.GenericAll,
                                                                                AccessControlType.Allow,
                                                                                guid))
                                  .ToList();
                // userAccountControl is only given read access, unlike the full control on the
                // three add-on attributes.
                validAccessRules.AddRange(adAdditionalAttributes
                                .Select(guid => new ActiveDirectoryAccessRule(alrilixAuthGroupSid,
                                                                              ActiveDirectoryRights.GenericRead,
                                                                              AccessControlType.Allow,
                                                                              guid)));

                // all users need read to the userInfo; their own userSecret is denied to them, ALRILIX needs all
                validAccessRules.AddRange(userInfoAttributes
                                .Select(guid => new ActiveDirectoryAccessRule(domainUsersSid,
                                                                              ActiveDirectoryRights.GenericRead,
                                                                              AccessControlType.Allow,
                                                                              guid)));
                
                // An explicit Self deny on the secret attribute, placed ahead of explicit allows
                // in canonical order, so an account is denied its own secret value. With it the
                // list holds seven rules: three full allows, one read, two Domain Users reads and
                // this deny.
                validAccessRules.AddRange(userSecretAttributes
                               .Select(guid => new ActiveDirectoryAccessRule(selfSid,
                                                                             ActiveDirectoryRights.GenericAll,
                                                                             AccessControlType.Deny,
                                                                             guid)));

                
                // ---- CONFIG DATA stuff
                var alrilixConfigClass = GetSchemaClass("alrilixContainer");
                // Looked up again by name; its schema GUID scopes the single allow for the auth
                // group.
                var alrilixGuid = alrilixConfigClass.SchemaGuid;
                var validConfigDataAccessRules = new List<ActiveDirectoryAccessRule>();
                 validConfigDataAccessRules.Add(new ActiveDirectoryAccessRule(alrilixAuthGroupSid,
                                                                             ActiveDirectoryRights.GenericAll,
                                                                             AccessControlType.Allow,
                                                                             alrilixGuid));

               //---- END config data stuff

                

                // update the domain root with inheritable user denies
                foreach (var rule in invalidAttributeRules)
                {
                    // The rules change the domain root's descriptor in memory; the commit below
                    // writes them all at once, and the denies then reach matching objects below
                    // through inheritance.
                    domainEntry.ObjectSecurity.AddAccessRule(rule);
                }
                domainEntry.CommitChanges();

                // update the container class schema so new containers get the above access rules
                var validAttributeProtection = new ActiveDirectorySecurity();
                // The container default holds only the one auth group allow.
                foreach (var rule in validConfigDataAccessRules)
                {
                    validAttributeProtection.AddAccessRule(rule);
                }
                // Built from an empty descriptor, so this replaces the whole alrilixContainer default;
                // the user class below keeps its existing default and adds to it.
                configDataClass.DefaultObjectSecurityDescriptor = validAttributeProtection;
                configDataClass.Save();

                // update the user template class schema so new users get the above access rules
                var defaultAttributeProtection = new ActiveDirectorySecurity();
                // Passing the current default through its SDDL text, all sections, gives a
                // descriptor object that can be edited and then assigned back.
                defaultAttributeProtection.SetSecurityDescriptorSddlForm(
                    userClass.DefaultObjectSecurityDescriptor.GetSecurityDescriptorSddlForm(AccessControlSections.All));
                foreach (var rule in validAccessRules)
                {
                    defaultAttributeProtection.AddAccessRule(rule);
                }
                // A class default applies only to objects created after Save; existing users are
                // updated in the loop below.
                userClass.DefaultObjectSecurityDescriptor = defaultAttributeProtection;
                userClass.Save();
               

                // update all existing users with the above rules
                using (var searcher = _domainHelper.GetDirectorySearcher("(objectCategory=user)", domainEntry))
                using (var results = searcher.FindAll())
                {
                    // Each user found under the domain root gets all seven rules and is committed
                    // one at a time, so a failure partway leaves earlier users updated and later
                    // ones not.
                    foreach (SearchResult result in results)
                    {
                        var entry = result.GetDirectoryEntry();
                        foreach (var rule in validAccessRules)
                        {
                            entry.ObjectSecurity.AddAccessRule(rule);
                        }
                        entry.CommitChanges();
                    }
                }


                // update all existing alrilix containers with the above rules
                using (var searcher = _domainHelper.GetDirectorySearcher("(objectCategory=alrilixContainer)", domainEntry))
                using (var results = searcher.FindAll())
                {
                    // Existing containers get the auth group allow here, since the new class
                    // default only reaches containers created later.
                    foreach (SearchResult result in results)
                    {
                        var entry = result.GetDirectoryEntry();
                        foreach (var rule in validConfigDataAccessRules)
                        {
                            entry.ObjectSecurity.AddAccessRule(rule);
                        }
                        entry.CommitChanges();
                    }
                }

                // update the adminSDHolder with the user rules so protected accounts get them too
                foreach (var rule in validAccessRules)
                {
                    // Protected accounts have their descriptors reset from AdminSDHolder's, so
                    // without these rules there the rules added to those users above would not
                    // last.
                    adSdHolderEntry.ObjectSecurity.AddAccessRule(rule);
                }
                adSdHolderEntry.CommitChanges();
            }
        }

        /// <summary>
        /// Builds a class through a new schema-capable context, sets type, names, OID, optional
        /// properties, parent class and possible superiors, and saves it. A null list or parent
        /// leaves that part unset. UpdateSchema handles ActiveDirectoryObjectExistsException from
        /// this call.
        /// </summary>
        private ActiveDirectorySchemaClass CreateSchemaClass(SchemaClassType type,
                                                            string ldapDisplayName,
                                                            string oid,
                                                            List<ActiveDirectorySchemaProperty> optionalProperties,
                                                            ActiveDirectorySchemaClass subclassOf = null,
                                                            List<ActiveDirectorySchemaClass> possibleSuperiors = null)
        {
            var retVal = new ActiveDirectorySchemaClass(SchemaCapableContext, ldapDisplayName);
            retVal.Type = type;
            retVal.CommonName = ldapDisplayName;
            retVal.Oid = oid;

            var retVal2 = retVal;

            // add in any optional properties
            if (optionalProperties != null)
            {
                foreach (var prop in optionalProperties)
                {
                    retVal2.OptionalProperties.Add(prop);
                }
            }

            // set the base class
            if (subclassOf != null)
            {
                retVal2.SubClassOf = subclassOf;
            }

            if (possibleSuperiors != null)
            {
                foreach (var superClass in possibleSuperiors)
                {
                    retVal2.PossibleSuperiors.Add(superClass);
                }
            }


            // Nothing reaches the directory until Save; the saved class is returned open and the
            // caller disposes it.
            retVal2.Save();
            return retVal2;
        }


        /// <summary>
        /// Returns null instead of throwing when no class has that LDAP display name; UpdateSchema
        /// uses this to decide on creation and to detect availability in its poll loop.
        /// </summary>
        private ActiveDirectorySchemaClass GetSchemaClass(string ldapDisplayName)
        {
            try
            {
                return ActiveDirectorySchemaClass.FindByName(SchemaCapableContext, ldapDisplayName);
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Lookup first and creation only on a miss, so reruns reuse existing attributes; the
        /// definition comes entirely from the WelvaliaAdSchemaAttribute value.
        /// </summary>
        private ActiveDirectorySchemaProperty GetOrCreateSchemaProperty(WelvaliaAdSchemaAttribute attribute)
        {
            return GetSchemaProperty(attribute.Name) ?? CreateSchemaProperty(attribute);
        }


        /// <summary>
        /// Null for a missing attribute, as with GetSchemaClass.
        /// </summary>
        private ActiveDirectorySchemaProperty GetSchemaProperty(string ldapDisplayName)
        {
            try
            {
                return ActiveDirectorySchemaProperty.FindByName(SchemaCapableContext, ldapDisplayName);
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                return null;
            }
        }


        /// <summary>
        /// Copies the name (also used as common name), OID, syntax and single-valued flag onto a
        /// new schema attribute and saves it.
        /// </summary>
        private ActiveDirectorySchemaProperty CreateSchemaProperty(WelvaliaAdSchemaAttribute attribute)
        {
            var retVal = new ActiveDirectorySchemaProperty(SchemaCapableContext, attribute.Name);
            retVal.CommonName = attribute.Name;
            retVal.Oid = attribute.Oid;
            retVal.Syntax = attribute.Syntax; 
            retVal.IsSingleValued = attribute.IsSingleValued;
            retVal.Save();
            return retVal;
        }

        /// <summary>
        /// Maps names to schema GUIDs in input order; each name must already exist as an attribute,
        /// since the lookup gives null for a missing one. Each property is disposed once its GUID
        /// is copied.
        /// </summary>
        private List<Guid> GetAttributeGuids(IEnumerable<string> attrs)
        {
            var retVal = new List<Guid>();
            foreach (var prop in attrs)
            {
                using (var result = GetSchemaProperty(prop))
                {
                    retVal.Add(result.SchemaGuid);
                }
            }
            return retVal;
        }
    }
}
