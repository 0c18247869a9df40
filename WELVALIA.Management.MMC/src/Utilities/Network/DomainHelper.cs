/*
 * Wraps Active Directory access for one domain, either as the process identity or with a stored
 * user and password. It offers lookups of SIDs, sAMAccountNames, group membership, NetBIOS names
 * and attributes, and changes to SPNs, service logon rights, groups, containers, user data and ACL
 * entries. Most connections (Domain, PrincipalContext or LDAP DirectoryEntry) go through one
 * fallback helper that walks a target list and tries a remembered preferred controller first. The
 * list is an explicit domain, the controllers set by SetDomainControllers, or the default domain
 * name. Naming contexts and the domain-controller list are cached per instance under locks, while
 * SIDs are read anew on each access. Several lookups try AccountManagement first and fall back to
 * a raw LDAP search with escaped filters, and static helpers parse account names, distinguished
 * names and paths without touching the directory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Text;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Collections;
using NLog;

namespace WELVALIA.Utilities.Network
{
    /// <summary>
    /// Instances are configured once through a constructor and optionally SetDomainControllers.
    /// Later calls read these settings each time they open a connection, so changing the controller
    /// list affects every connection made afterwards. The Schema helper receives this instance and
    /// is created at the end of each constructor, after the connection fields are set.
    /// </summary>
    public class DomainHelper
    {
        #region Private fields

        /// <summary>
        /// Relative name of the product container directly below the domain root. GetDirectoryEntry
        /// and GetPrincipalContext make it absolute by appending DefaultNamingContext.
        /// EnsureWelvaliaContainerExists inserts it unescaped into a search filter, so it must stay
        /// a single literal attribute=value term.
        /// </summary>
        private const string AlrilixContainerRdn = "OU=SOLVEREN Secure Authentication";

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These two lock objects are static, so every instance shares them even though the caches
        /// they guard are per-instance fields. A slow first lookup in one instance therefore delays
        /// other instances' reads of their own cached naming contexts.
        /// </summary>
        private static readonly object lock_cached_NamingContext = new object();
        private static readonly object lock_cached_ForestDomainRootNamingContext = new object();
        /// <summary>
        /// Per-instance lock that serializes both the refresh and the read of the domain-controller
        /// cache in GetAllDomainControllers.
        /// </summary>
        private readonly object lock_cached_allDomainControllers = new object();

        /// <summary>
        /// Well-known SID types that GetWellKnownSid builds without a domain SID. Every other type
        /// gets this domain's SID as its base, which costs an LDAP read. Being protected and
        /// static, derived classes see this same shared list.
        /// </summary>
        protected static readonly List<WellKnownSidType> GloballyStaticSids = new List<WellKnownSidType>
        {
            WellKnownSidType.WorldSid,
            WellKnownSidType.NullSid,
            WellKnownSidType.AnonymousSid,
            WellKnownSidType.AuthenticatedUserSid,
        };

        #endregion

        #region Public properties

        /// <summary>
        /// DomainName property
        /// </summary>
        public string DomainName
        {
            get { return _domainName; }
        }

        /// <summary>
        /// AdHocConnection property
        /// </summary>
        public bool AdHocConnection
        {
            get { return _adHocConnection; }
        }

        /// <summary>
        /// MachineName property
        /// </summary>
        public string MachineName
		{
			get { return _machineName; }
		}

        #endregion

        #region Public static properties

        /// <summary>
        /// CanDoAdReplication property
        /// </summary>
        public static bool CanDoAdReplication { get; set; }

        #endregion

        #region Public properties

        /// <summary>
        /// DefaultNamingContext property
        /// </summary>
        public string DefaultNamingContext
        {
            get
            {
                // The lock is held across the null check and the LDAP read, so concurrent first
                // callers wait for a single lookup. If GetDomain throws, the exception leaves the
                // property and the cache stays null, so the next access retries. The same retry
                // happens when distinguishedName is not a string. Example: domain corp.local
                // yields DC=corp,DC=local.
                lock (lock_cached_NamingContext)
                {
                    if (cached_NamingContext == null)
                    {
                        using (var rootEntry = GetDomain().GetDirectoryEntry())
                        {
                            cached_NamingContext = rootEntry.Properties["distinguishedName"].Value as string;
                        }
                    }
                }
                // The field is read after the lock is released. Once set, it is never cleared for
                // the lifetime of the instance.
                return cached_NamingContext;
            }
        }

        /// <summary>
        /// ForestDomainRootNamingContext property
        /// </summary>
        public string ForestDomainRootNamingContext
        {
            get
            {
                // Same lazy caching as DefaultNamingContext, but for the root domain of the forest
                // that GetDomain belongs to. In a single-domain forest both values are equal.
                lock (lock_cached_ForestDomainRootNamingContext)
                {
                    if (cached_ForestDomainRootNamingContext == null)
                    {
                        using (var rootEntry = GetDomain().Forest.RootDomain.GetDirectoryEntry())
                        {
                            cached_ForestDomainRootNamingContext = rootEntry.Properties["distinguishedName"].Value as string;
                        }
                    }
                }
                return cached_ForestDomainRootNamingContext;
            }
        }

        /// <summary>
        /// DomainSchemaMasterName property
        /// </summary>
        public string DomainSchemaMasterName
        {
            // Not cached: each read opens a Domain through GetDomain and asks its forest for the
            // schema role owner, so repeated reads repeat the network calls.
            get { return GetDomain().Forest.SchemaRoleOwner.Name; }
        }

        /// <summary>
        /// DomainSchemaMaster property
        /// </summary>
        public DomainController DomainSchemaMaster
        {
            // Returns the DomainController object itself. GetSchemaCapableDirectoryContext uses
            // the same owner's Name to target schema operations.
            get { return GetDomain().Forest.SchemaRoleOwner; }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Filled lazily by DefaultNamingContext and ForestDomainRootNamingContext; null means the
        /// value has not been read yet.
        /// </summary>
        private string cached_NamingContext;
        private string cached_ForestDomainRootNamingContext;
        /// <summary>
        /// Cache for GetAllDomainControllers, paired with the UTC time it was built. A list older
        /// than one hour is rebuilt on the next call.
        /// </summary>
        private List<CustomDomainController> cached_allDomainControllers;
        private DateTime allDomainControllersCacheCreationTime;

        /// <summary>
        /// True only for the credentialed constructor; it selects whether connections pass
        /// _username and _password.
        /// </summary>
        private readonly bool _adHocConnection;
        private readonly string _domainName;
        private readonly string _machineName;
        /// <summary>
        /// Null until SetDomainControllers receives a non-blank value. Once set, GetDomain,
        /// GetPrincipalContext and GetDirectoryEntry try these names instead of the domain name,
        /// unless an explicit domain is given.
        /// </summary>
        private string[] _domainControllers;
        /// <summary>
        /// Last target that produced a connection when several were available.
        /// CreateUsingFirstWorkingConnectionTarget tries it first in later attempts and reads and
        /// writes it under lock_preferredDomainController.
        /// </summary>
        private string preferredDomainController;
        /// <summary>
        /// Null for the default constructor. GetRawDirectoryEntry then passes null credentials, so
        /// those entries bind as the process identity.
        /// </summary>
        private readonly string _username;
        private readonly string _password;
        private readonly object lock_preferredDomainController = new object();

        /// <summary>
        /// A reference to the SchemaHelper object used to interact with the
        /// current Active Directory environment's schema.
        /// </summary>
        public readonly SchemaHelper Schema;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor - establish AD connection on current login context
        /// </summary>
        public DomainHelper()
        {
            // Connects as the current process identity: credentials stay null and the domain name
            // comes from NetworkProperties. MachineName records the local host for the
            // local-controller check in GetAllDomainControllers.
            _adHocConnection = false;
            _domainName = NetworkProperties.DomainNameOrNull;
            _machineName = Environment.MachineName;
            
            
            _username = null;
            _password = null;

            Schema = new SchemaHelper(this);
        }

        /// <summary>
        /// Constructor. Used to establish an Active Directory connection using the given user information.
        /// </summary>
        /// <param name="domainName">Name of the Active Directory domain to work with</param>
        /// <param name="username">Active Directory username</param>
        /// <param name="password">Active Directory user password</param>
        public DomainHelper(string domainName, string username, string password)
        {
            // All three arguments are required, but an empty string passes these checks and is
            // used as given.
            if (domainName == null)
            {
                throw new ArgumentNullException("domainName");
            }

            if (username == null)
            {
                throw new ArgumentNullException("username");
            }

            if (password == null)
            {
                throw new ArgumentNullException("password");
            }

            if (!username.Contains("@"))
            {
                username = username + "@" + domainName;
            }

            // _machineName is not assigned in this constructor and stays null.
            // GetAllDomainControllers then builds a name starting with '.', no controller is
            // marked local, and RunReplication returns without replicating.
            _adHocConnection = true;

            _domainName = domainName;
            _username = username;
            _password = password;

            Schema = new SchemaHelper(this);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Sets domain controllers
        /// </summary>
        /// <param name="domainControllers">Semicolon-separated list of DCs. Specifying null will result in reseting to default. Domain controllers values will be trimmed. Empty string values become null</param>
        public DomainHelper SetDomainControllers(string domainControllers)
        {
            // The whole value is trimmed. A null, empty or all-blank argument logs nothing and
            // leaves _domainControllers as it was, so an earlier list stays active.
            domainControllers = domainControllers == null ? domainControllers : domainControllers.Trim();

            if (!string.IsNullOrEmpty(domainControllers))
            {
                Logger.Info("Using domain controllers: {0}", domainControllers);
                // Each entry is trimmed, but empty entries are kept. ' dc1 ; dc2 ' gives [dc1,
                // dc2], while 'dc1;;dc2' gives [dc1, '', dc2], and the empty name is then tried
                // like any other target.
                _domainControllers = domainControllers.Split(';').Select((x) => x.Trim()).ToArray();
                foreach (var controller in _domainControllers)
                {
                    Logger.Trace("Domain controller: {0}", controller);
                }
            }

            // Returns the same instance so the call can be chained after construction.
            return this;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Calls creator on each target in turn and returns the first result that does not throw.
        /// With more than one target, the remembered preferred controller is moved to the front:
        /// targets [dc1, dc2, dc3] with preferred dc2 are tried as dc2, dc1, dc3. If dc2 fails and
        /// dc3 succeeds, dc3 becomes the preferred controller.
        /// </summary>
        private T CreateUsingFirstWorkingConnectionTarget<T>(IEnumerable<string> connectionTargets, Func<string, T> creator)
        {
            Logger.Trace("Creating using first working connection target");
            Exception firstException = null;
            IEnumerable<string> enumerableConnectionTargets;
            lock (lock_preferredDomainController)
            {
                // With a single target nothing is reordered. The reordered sequence is built
                // lazily and is evaluated only when the loop below enumerates it.
                if (connectionTargets.Count() > 1 && preferredDomainController != null)
                {
                    enumerableConnectionTargets = connectionTargets.Where((t) => t == preferredDomainController).Concat(connectionTargets.Where((t) => t != preferredDomainController));
                }
                else
                {
                    enumerableConnectionTargets = connectionTargets;
                }
            }

            foreach (var t in enumerableConnectionTargets)
            {
                Logger.Trace("Trying connection target: {0}", t);
                try
                {
                    var result = creator(t);
                    Logger.Trace("Creating succeeded using: {0}", t);

                    // The preferred target is recorded only when there was a choice. Single-name
                    // calls, such as those for an explicit domain, therefore never overwrite the
                    // preference used by list-based calls.
                    if (connectionTargets.Count() > 1)
                    {
                        Logger.Trace("Setting preferred domain controller: {0}", t);
                        lock (lock_preferredDomainController)
                        {
                            preferredDomainController = t;
                        }
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    // Only the first failure is kept for the final throw and later ones are just
                    // traced. The reported error therefore comes from the first target tried,
                    // which is the preferred one when set.
                    if (firstException == null)
                    {
                        firstException = ex;
                    }
                    Logger.Trace(ex, "Creating failed using: {0}", t);
                }
            }

            Logger.Error(firstException, "Creating using all connection targets failed.");

            // Throwing the stored variable restarts its stack trace here. An empty target list
            // leaves firstException null, and throwing null raises a NullReferenceException
            // instead.
            throw firstException;
        }

        /// <summary>
        /// Wraps a single name in an array so it passes through the same fallback helper as a
        /// controller list.
        /// </summary>
        private static IEnumerable<T> ToEnumerable<T>(params T[] items)
        {
            return items;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Get all domain controllers
        /// </summary>
        /// <returns>Return list of discovered domain controllers</returns>
        public List<CustomDomainController> GetAllDomainControllers()
        {
            // The whole check-and-rebuild runs under the instance lock, so concurrent callers
            // share one discovery per hour.
            lock (lock_cached_allDomainControllers)
            {
                try
                {
                    // Rebuilds when there is no cache or it is more than one hour old. Comparing
                    // in UTC keeps daylight-saving clock shifts from affecting the age.
                    if (cached_allDomainControllers == null || allDomainControllersCacheCreationTime < DateTime.UtcNow.AddHours(-1))
                    {
                        List<CustomDomainController> customController = new List<CustomDomainController>();
                        string machineNameWithDomain = MachineName + "." + DomainName;
                        // Discovery uses the computer's own domain through
                        // Domain.GetComputerDomain, not GetDomain. The configured domain name,
                        // controller list and credentials play no part here.
                        foreach (DomainController dc in Domain.GetComputerDomain().FindAllDomainControllers())
                        {
                            // A controller counts as local when its name equals MachineName plus
                            // '.' plus DomainName, ignoring case. For example, machine DC01 in
                            // corp.local matches dc01.corp.local.
                            bool isLocalDC = string.Compare(dc.Name, machineNameWithDomain, true) == 0;
                            customController.Add(new CustomDomainController(isLocalDC, dc));
                        }

                        cached_allDomainControllers = customController;
                        allDomainControllersCacheCreationTime = DateTime.UtcNow;
                    }
                }
                catch (Exception ex)
                {
                    DomainHelper.Logger.Error(ex, "Error while getting LocalDomainController from current domain");
                    // On any failure null is returned and an earlier cache, if any, is left for
                    // later calls, so callers must handle null.
                    return null;
                }
            }

            return cached_allDomainControllers;
        }

        /// <summary>
        /// Normalize computer name
        /// </summary>
        public static string NormalizeComputerName(string computerName)
        {
            // Shortens the host part of a computer name to at most 15 characters, keeping a
            // trailing '$' and any domain part. The first separator found decides the format,
            // checked in the order '@', backslash, '.'. A name such as CORP\host.corp.local is
            // therefore handled as SAM form.
            Logger.Trace("Normalizing computer name: {0}", computerName);
            const int maxLen = 15;
            // UPN form. In ABCDEFGHIJKLMNOPQ$@corp the '@' is at 18 and the '$' at 17, so
            // Remove(15, 2) drops P and Q, giving ABCDEFGHIJKLMNO$@corp. Without the '$',
            // ABCDEFGHIJKLMNOPQ@corp gives ABCDEFGHIJKLMNO@corp.
            var atPos = computerName.IndexOf('@');
            if (atPos != -1)
            { // old UPN
                if (atPos > maxLen)
                {
                    // IndexOf finds the first '$', so the '$' is kept only when that first '$'
                    // sits directly before the separator.
                    if (computerName.IndexOf('$') == atPos - 1)
                    {
                        return computerName.Remove(maxLen, atPos - maxLen - 1);
                    }
                    return computerName.Remove(maxLen, atPos - maxLen);
                }
                else
                {
                    return computerName;
                }
            }
            // SAM form: truncation happens when the text after the first backslash is longer than
            // 15 characters, '$' included. CORP\ABCDEFGHIJKLMNOPQ$ has length 23 and the slash at
            // 4, so Remove(20) keeps CORP\ plus 15 letters and then re-appends '$', giving
            // CORP\ABCDEFGHIJKLMNO$.
            var slashPos = computerName.IndexOf('\\');
            if (slashPos != -1)
            { // old SAM
                if (slashPos < computerName.Length - maxLen - 1)
                {
                    // '$' is re-appended only when the first '$' is the last character. A name of
                    // 15 letters plus '$' is cut and re-suffixed back to itself.
                    if (computerName.IndexOf('$') == computerName.Length - 1)
                    {
                        return computerName.Remove(slashPos + maxLen + 1) + "$";
                    }
                    return computerName.Remove(slashPos + maxLen + 1);
                }
                else
                {
                    return computerName;
                }
            }
            // DNS form uses the same arithmetic as the UPN branch, with the first '.' as
            // separator: ABCDEFGHIJKLMNOPQ.corp.local becomes ABCDEFGHIJKLMNO.corp.local.
            var dotPos = computerName.IndexOf('.');
            if (dotPos != -1)
            { // new DNS
                if (dotPos > maxLen)
                {
                    if (computerName.IndexOf('$') == dotPos - 1)
                    {
                        return computerName.Remove(maxLen, dotPos - maxLen - 1);
                    }
                    return computerName.Remove(maxLen, dotPos - maxLen);
                }
                else
                {
                    return computerName;
                }
            }
            // Bare names of up to 15 characters are returned as is. Longer ones keep the first 15
            // and get '$' appended when a '$' appears anywhere in them, so ABCDEFGHIJKLMNOPQ$
            // becomes ABCDEFGHIJKLMNO$. A null name throws at the first IndexOf.
            if (computerName.Length <= maxLen)
            {
                return computerName;
            }
            if (computerName.IndexOf('$') == -1)
            {
                return computerName.Remove(maxLen);
            }
            return computerName.Remove(maxLen) + "$";
        }

        /// <summary>
        /// Extract username from username string
        /// </summary>
        public static string ExtractUsername(string originalUsername)
        {
            var logon = new Regex(@"([^\\]*\\)?([^@]*)@?.*", RegexOptions.Compiled);
            return logon.Replace(originalUsername, "$2");
        }

        /// <summary>
        /// Extract domain name from username string
        /// </summary>
        public static string ExtractDomainName(string originalUsername)
        {
            if (originalUsername.Contains('@'.ToString()))
            {
                return originalUsername.Split('@').GetValue(1).ToString();
            }
            if (originalUsername.Contains('\\'.ToString()))
            {
                return originalUsername.Split('\\').GetValue(0).ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Verify whether the given user belongs to the given group
        /// </summary>
        /// <param name="samAccountNameWithDomain">The username - should include the domain name</param>
        /// <param name="groupName">The group name - without the trailing $</param>
        public bool VerifyGroupMembership(string samAccountNameWithDomain, string groupName)
        {
            // The user is resolved in the domain named by its 'DOMAIN\' prefix, or in the default
            // targets without one, while the group is looked up in the default targets. Both
            // checks swallow their own errors and report false, so false covers both "not a
            // member" and "could not check".
            Logger.Trace("Verifying group membership: user={0} (from the specified domain), group={1} (from the current domain)", samAccountNameWithDomain, groupName);

            // First check to see if we are actually a member of the group
            // If the group contains any Foreign Security Principals - it won't be found by the FromUser method
            if (VerifyGroupMembership_FromUser(samAccountNameWithDomain, groupName))
            {
                Logger.Trace("User {0} belongs to group {1} - based on check FromUser", samAccountNameWithDomain, groupName);
                return true;
            }

            // If we are not a member of directly, try other check
            if (VerifyGroupMembership_FromGroup(samAccountNameWithDomain, groupName))
            {
                Logger.Trace("User {0} belongs to group {1} - based on check FromGroup", samAccountNameWithDomain, groupName);
                return true;
            }

            Logger.Trace("User {0} does not belong to group {1}", samAccountNameWithDomain, groupName);
            return false;
        }

        /// <summary>
        /// Reads the user's tokenGroups, the nested set of security-group SIDs computed by the
        /// directory, and looks for the group's SID there. A missing group or user, or any other
        /// failure, ends in the catch below and yields false.
        /// </summary>
        private bool VerifyGroupMembership_FromUser(string samAccountNameWithDomain, string groupName)
        {
            Logger.Trace("Verifying group membership (from user): user={0} (from the specified domain), group={1} (from the current domain)", samAccountNameWithDomain, groupName);
            try
            {
                SecurityIdentifier groupSID = null;

                using (var context = GetPrincipalContext())
                using (var groupPrincipal = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName))
                {
                    // A missing group throws, so the shared catch logs one warning and returns
                    // false.
                    if (groupPrincipal == null)
                    {
                        Logger.Trace("Unable to find group: {0}", groupName);
                        throw new Exception("Group not found");
                    }

                    groupSID = groupPrincipal.Sid;
                }

                Logger.Trace("Group SID: {0}", groupSID);
                {
                    // The user side connects to the domain from the 'DOMAIN\' prefix. With no
                    // prefix, DomainName is null and GetPrincipalContext falls back to its default
                    // targets.
                    var du = SplitUserName(samAccountNameWithDomain);
                    using (var context = GetPrincipalContext(du.DomainName))
                    {
                        //search by SAM Account Name, which (in combination with the previous call to get the needed group SID) will facilitate lookup across domains

                        AuthenticablePrincipal userPrincipal = null;
                        //if we are searching for computer principal
                        if (du.SamAccountName.EndsWith("$"))
                        {
                            // Names ending in '$' are first tried as computer accounts. If that
                            // finds nothing, or the name has no '$', a user lookup follows.
                            Logger.Trace("Looking for computers with name {0}", du.SamAccountName);
                            userPrincipal = ComputerPrincipal.FindByIdentity(context, IdentityType.SamAccountName, du.SamAccountName);
                        }
                        
                        if (userPrincipal == null)
                        {
                            Logger.Trace("Looking for users with name {0}", du.SamAccountName);
                            userPrincipal = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, du.SamAccountName);
                        }

                        if (userPrincipal == null)
                        {
                            Logger.Trace("User not found: {0}", du.SamAccountName);
                            throw new Exception("User not found");
                        }

                        using (userPrincipal)
                        {
                            try
                            {
                                // Reading Sid may throw, so it is wrapped to keep a logging
                                // failure from ending the check.
                                Logger.Trace("User SID: {0}", userPrincipal.Sid);
                            }
                            catch (Exception e)
                            {
                                Logger.Trace(e, "Unable to log SID");
                            }
                            using (var userEntry = (DirectoryEntry)userPrincipal.GetUnderlyingObject())
                            {
                                // tokenGroups is a constructed attribute that is returned only
                                // when requested by name, so the cache is refreshed for it
                                // explicitly before it is read.
                                userEntry.RefreshCache(new String[] { "tokenGroups" });
                                foreach (var sidObj in userEntry.Properties["tokenGroups"])
                                {
                                    // Each value is a binary SID. The first match returns true,
                                    // and an empty or non-matching list falls through to false.
                                    var sid = new SecurityIdentifier((byte[])sidObj, 0);
                                    Logger.Trace("Found group: {0}", sid);
                                    if (sid.Equals(groupSID))
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to verify group membership (from user).");
            }
            return false;
        }

        /// <summary>
        /// Walks the group's membership from the top, recursing into nested groups, with a fresh
        /// set of visited group SIDs per call. A group that is not found reaches the internal
        /// method as null. Its first Sid read then throws inside the method's own try, so the
        /// result is false.
        /// </summary>
        private bool VerifyGroupMembership_FromGroup(string samAccountNameWithDomain, string groupName)
        {
            Logger.Trace("Verifying group membership (from group): user={0} (from the specified domain), group={1} (from the current domain)", samAccountNameWithDomain, groupName);

            try
            {
                var du = SplitUserName(samAccountNameWithDomain);
                using (var context = GetPrincipalContext())
                using (var groupPrincipal = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName))
                {
                    if (VerifyGroupMembership_FromGroup_Internal(du, groupPrincipal, new HashSet<string>()))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex, "Unable to verify group membership (from group).");
            }
            return false;
        }

        /// <summary>
        /// Recursive depth-first search. The visited set, keyed by SID string, stops cycles: if
        /// group A contains B and B contains A, the second visit to A returns false at once. A
        /// member matches when both its sAMAccountName and its context name equal the split user's
        /// parts, ignoring case.
        /// </summary>
        private bool VerifyGroupMembership_FromGroup_Internal(DomainAndUser user, GroupPrincipal group, HashSet<string> checkedGroups)
        {
            try
            {
                if (checkedGroups.Contains(group.Sid.Value))
                {
                    return false;
                }

                checkedGroups.Add(group.Sid.Value);

                Logger.Trace("Checking members of group: {0}", group.Name);

                foreach (var member in group.Members)
                {
                    using (member)
                    {
                        Logger.Trace("Member: {0}", member);
                        //try to read as user, group or a computer
                        Logger.Trace("Trying user");
                        // A member may be a user, a computer or a group. Users and computers are
                        // compared, groups are recursed into, and other principal types are
                        // skipped.
                        AuthenticablePrincipal authenticablePrincipal = member as UserPrincipal;
                        if (authenticablePrincipal == null)
                        {
                            Logger.Trace("Trying computer");
                            authenticablePrincipal = member as ComputerPrincipal;
                        }

                        if (authenticablePrincipal != null)
                        {
                            Logger.Trace("Is user or computer");
                            string sam = authenticablePrincipal.SamAccountName;
                            string domain = authenticablePrincipal.Context.Name;
                            Logger.Trace("Found {0}, {1}", sam, domain);
                            if (string.Equals(sam, user.SamAccountName, StringComparison.InvariantCultureIgnoreCase) &&
                                string.Equals(domain, user.DomainName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                //this is the correct user
                                return true;
                            }
                        }

                        Logger.Trace("Trying group");
                        // The group test runs even after a non-matching user or computer, where
                        // the as-cast simply yields null.
                        var groupPrincipal = member as GroupPrincipal;

                        if (groupPrincipal != null)
                        {
                            Logger.Trace("Is group");

                            if (VerifyGroupMembership_FromGroup_Internal(user, groupPrincipal, checkedGroups))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example while enumerating Members, abandons only the rest of
                // this group. A recursive caller carries on with its own next member.
                Logger.Trace(ex, "Members getting failed");
            }
            return false;
        }

        /// <summary>
        /// Get well known SID by its type - note: this only works for SID types that use the local machine's domain (so machine relative and forrest relative SIDs will function as expected, but NOT domain relative SIDs)
        /// </summary>
        /// <param name="sidType"></param>
        /// <returns></returns>
        public SecurityIdentifier GetWellKnownSid(WellKnownSidType sidType)
        {
            // Types listed in GloballyStaticSids get a null domain SID. All others read DomainSid,
            // which opens a Domain and reads objectSid on every call.
            SecurityIdentifier domainSid = null;
            if (!GloballyStaticSids.Contains(sidType))
            {
                domainSid = DomainSid;
            }

            return new SecurityIdentifier(sidType, domainSid);
        }

        /// <summary>
        /// Retrieves a domain relative well known SID, based on the forest root domain
        /// </summary>
        /// <param name="sidType"></param>
        /// <returns></returns>
        public SecurityIdentifier GetWellKnownForestRootDomainSid(WellKnownSidType sidType)
        {
            // Always combines the type with the forest root domain's SID, read afresh through
            // ForestRootDomainSid. Domain-relative types therefore resolve against the root domain
            // even when this instance targets a child domain.
            return new SecurityIdentifier(sidType, ForestRootDomainSid);
        }

        /// <summary>
        /// This property and the two below resolve their fixed group names through GetSidForGroup,
        /// including its LDAP fallback, on every access; nothing is cached.
        /// </summary>
        public SecurityIdentifier CoreAuthGroupSid
        {
            get
            {
                return GetSidForGroup("AlrilixCoreAuthServices");
            }
        }

        public SecurityIdentifier ServicesGroupSid
        {
            get
            {
                return GetSidForGroup("AlrilixServices");
            }
        }

        public SecurityIdentifier ManagementGroupSid
        {
            get
            {
                return GetSidForGroup("ALRILIX Admins");
            }
        }

        /// <summary>
        /// Get SID by principal context by group name
        /// </summary>
        public SecurityIdentifier GetSidForGroup(string groupName)
        {
            // Two-step lookup: AccountManagement first, then an LDAP search by sAMAccountName. The
            // fallback runs when the group is not found and when the first step throws. Exceptions
            // from the fallback itself, such as several matching groups, are not caught here.
            try
            {
                SecurityIdentifier sid = null;

                // FindByIdentity without an IdentityType matches the name against any supported
                // identity form, such as sAMAccountName, name, distinguished name or SID string.
                using (var context = GetPrincipalContext())
                using (var groupPrincipal = GroupPrincipal.FindByIdentity(context, groupName))
                {
                    sid = groupPrincipal == null ? null : groupPrincipal.Sid;
                }

                if (sid != null)
                {
                    return sid;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while attempting to get SID for group '{0}'", groupName);
            }

            Logger.Debug("Attempting to get group SID using secondary method for '{0}'.", groupName);
            return GetSidByGroupNameSecondary(groupName);
        }

        public string GetSamAccountNameBySid(string domain, string sid)
        {
            string samAccountName = null;
            // A non-null domain is first resolved through GetDomain, and that Domain's Name
            // becomes the single connection target; null uses the default targets. Only
            // UserPrincipal is searched, and the result stays null when nothing is found.
            using (var pc = GetPrincipalContext(domain != null ? GetDomain(domain).Name : null))
            {
                var user = UserPrincipal.FindByIdentity(pc, IdentityType.Sid, sid);
                if (user != null)
                {
                    samAccountName = user.SamAccountName;
                }
            }
            
            return samAccountName;
        }

        /// <summary>
        /// returns sAMAccountName for given proxyAddresses value. Throws WelvaliaActiveDirectoryAmbiguousResultException when multiple users are found.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public string GetSamAccountNameByPrimarySmtpAddress(string domain, string address)
        {
            string primarySmtpAddress = "SMTP:" + address;
            string dsFilter = String.Format("(&(objectCategory=user)(proxyAddresses={0}))", EscapeLdapSearchFilter(primarySmtpAddress));
            // A null domain searches from the default domain's root. A named domain is first
            // connected through GetDomain.
            using (var domainEntry = GetDomainDirectoryEntry(domain))
            using (var ds = new DirectorySearcherWithoutLimits(dsFilter, domainEntry))
            {
                ds.Configure().PropertiesToLoad.Add("samAccountName");
                // Zero matches return null and more than one match throws the ambiguity exception,
                // so a returned name comes from a unique match.
                if (ds.CountIsZero())
                {
                    Logger.Debug("Unable to find a user account with a proxyAddresses value of '{0}'.", primarySmtpAddress);
                    return null;
                }
                if (ds.CountIsMoreThanOne())
                {
                    var errorMsg = String.Format("Multiple user accounts found with a proxyAddresses value of '{0}'.", primarySmtpAddress);
                    Logger.Error(errorMsg);
                    throw new WelvaliaActiveDirectoryAmbiguousResultException(errorMsg);
                }

                // Index [0] reads the first samAccountName value, which was requested through
                // PropertiesToLoad above.
                return ds.GetSingle().Properties["samAccountName"][0].ToString();
            }
        }

        /// <summary>
        /// returns sAMAccountName for given objectGuid value. Throws WelvaliaActiveDirectoryAmbiguousResultException when multiple users are found.
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="objectGuid"></param>
        /// <returns></returns>
        public string GetSamAccountNameByObjectGuid (string domain, string objectGuid)
        {
            // The GUID is converted to the escaped byte form that LDAP filters need for binary
            // attributes. It is inserted without EscapeLdapSearchFilter, which would escape its
            // backslashes a second time. An unparsable GUID string throws from the Guid
            // constructor before any connection is opened.
            var dsFilter = String.Format("(&(objectCategory=user)(objectGuid={0}))", GuidToQueryGuid(objectGuid));
            using (var domainEntry = GetDomainDirectoryEntry(domain))
            using (var ds = new DirectorySearcherWithoutLimits(dsFilter, domainEntry))
            {
                ds.Configure().PropertiesToLoad.Add("samAccountName");
                if (ds.CountIsZero())
                {
                    Logger.Debug("Unable to find a user account with a objectGuid value of '{0}'.", objectGuid);
                    return null;
                }
                if (ds.CountIsMoreThanOne())
                {
                    string errorMsg = String.Format("Multiple user accounts found with a objectGuid value of '{0}'.", objectGuid);
                    Logger.Error(errorMsg);
                    throw new WelvaliaActiveDirectoryAmbiguousResultException(errorMsg);
                }

                return ds.GetSingle().Properties["samAccountName"][0].ToString();
            }
        }

        /// <summary>
        /// Get SID by principal context by user name or directory search
        /// </summary>
        public SecurityIdentifier GetSidBySamAccountName(string samAccountName)
        {
            // A null name is logged and answered with null without contacting the directory.
            if (samAccountName == null)
            {
                Logger.Warn("Cannot get SID for null samAccountName");
                return null;
            }

            Logger.Trace("Attempting to get SID for samAccountName '{0}'", samAccountName);

            // First attempt to get SID from PrincipalContext
            SecurityIdentifier sid;
            try
            {
                // Primary lookup through AccountManagement. Both a null result and an exception
                // lead to the LDAP fallback below.
                sid = GetSidBySamAccountNamePrimary(samAccountName);

                if (sid != null)
                {
                    // Success!
                    return sid;
                }

                Logger.Trace("Primary SID lookup method failed.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while attempting primary SID lookup method.");
            }

            // Primary method fails; attempt to get SID by raw LDAP lookup instead
            sid = GetSidBySamAccountNameSecondary(samAccountName);
            // Exceptions from the fallback, such as several matches or a failed SID conversion,
            // propagate to the caller.
            if (sid == null)
            {
                Logger.Trace("Secondary SID lookup method failed; returning null");
            }

            return sid;
        }

        /// <summary>
        /// Primary method for getting SID is via PrincipalContext. Note that the primary method
        /// can sometimes fail when retrieving a SID by samAccountName if the user is in the
        /// Administrators group
        /// </summary>
        /// <param name="samAccountName">User the retrieve SID of</param>
        /// <returns>User's SID, or null if issue encountered, such as AD user empty property</returns>
        private SecurityIdentifier GetSidBySamAccountNamePrimary(string samAccountName)
        {
            Logger.Trace("Attempting primary SID lookup method for '{0}'.", samAccountName);
            SecurityIdentifier sid = null;

            // Uses the default targets, so the account must be reachable in this instance's domain
            // or controller set.
            using (var pc = GetPrincipalContext())
            {
                var user = UserPrincipal.FindByIdentity(pc, IdentityType.SamAccountName, samAccountName);
                if (user != null)
                {
                    Logger.Debug("Found AD user principal for samAccountName '{0}'; returning SID", samAccountName);
                    sid = user.Sid;
                }
                else
                {
                    Logger.Debug("Cannot get AD user principal for samAccountName '{0}'", samAccountName);
                }
            }

            return sid;
        }

        /// <summary>
        /// Get group SID by LDAP lookup
        /// </summary>
        /// <param name="groupName">Name of group to lookup SID of</param>
        /// <returns>Group's SID or null if issue encountered - such as AD group empty SID property</returns>
        private SecurityIdentifier GetSidByGroupNameSecondary(string groupName)
        {
            Logger.Trace("Attempting secondary SID lookup method for '{0}'", groupName);

            // The group name is escaped before it enters the filter, and FindGroup throws when
            // more than one group matches.
            var option = FindGroup("sAMAccountName", EscapeLdapSearchFilter(groupName));
            if (!option.HasValue)
            {
                Logger.Debug("Cannot find directory entry for group '{0}'; returning null.", groupName);
                return null;
            }
            Logger.Debug("Found directory entry for group '{0}'.", groupName);

            SecurityIdentifier result;
            // The returned entry is owned here and disposed when this block ends. The SID is taken
            // from the first objectSid value.
            using (option.Value)
            {
                var sidProperties = option.Value.Properties["objectSid"];
                if (sidProperties.Count == 0)
                {
                    Logger.Debug("No SID properties for group '{0}'; returning null.", groupName);
                    result = null;
                }
                else
                {
                    Logger.Debug("Number for SID properties for group '{0}': {1}", groupName, sidProperties.Count);
                    // SID property is in binary format; convert to string
                    var sidBytes = (byte[])sidProperties[0];
                    // The bytes go through the native ConvertSidToStringSid and back into a
                    // SecurityIdentifier built from the string. A conversion failure throws
                    // Win32Exception from GetSidString and never reaches the empty-string check.
                    if (sidBytes.Length == 0)
                    {
                        Logger.Error("SID property empty for group '{0}'; returning null", groupName);
                        result = null;
                    }
                    else
                    {
                        string strSid = GetSidString(sidBytes);
                        if (string.IsNullOrEmpty(strSid))
                        {
                            Logger.Error("Cannot determine SID string from property for group '{0}'.", groupName);
                            result = null;
                        }
                        else
                        {
                            result = new SecurityIdentifier(strSid);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Get user SID by LDAP lookup
        /// </summary>
        /// <param name="samAccountName">Name of user to lookup SID of</param>
        /// <returns>User's SID or null if issue encountered - such as AD user empty SID property</returns>
        private SecurityIdentifier GetSidBySamAccountNameSecondary(string samAccountName)
        {
            Logger.Trace("Attempting secondary SID lookup method for '{0}'", samAccountName);

            // Same steps as GetSidByGroupNameSecondary, but the search is restricted to
            // objectCategory=user.
            var option = FindUser("sAMAccountName", EscapeLdapSearchFilter(samAccountName));
            if (!option.HasValue)
            {
                Logger.Debug("Cannot find directory entry for user '{0}'; returning null.", samAccountName);
                return null;
            }
            Logger.Debug("Found directory entry for user '{0}'.", samAccountName);

            SecurityIdentifier result;
            using (option.Value)
            {
                var sidProperties = option.Value.Properties["objectSid"];
                if (sidProperties.Count == 0)
                {
                    Logger.Debug("No SID properties for user '{0}'; returning null.", samAccountName);
                    result = null;
                }
                else
                {
                    Logger.Debug("Number for SID properties for user '{0}': {1}", samAccountName, sidProperties.Count);
                    // SID property is in binary format; convert to string
                    var sidBytes = (byte[])sidProperties[0];
                    if (sidBytes.Length == 0)
                    {
                        Logger.Error("SID property empty for user '{0}'; returning null", samAccountName);
                        result = null;
                    }
                    else
                    {
                        string strSid = GetSidString(sidBytes);
                        if (string.IsNullOrEmpty(strSid))
                        {
                            Logger.Error("Cannot determine SID string from property for user '{0}'.", samAccountName);
                            result = null;
                        }
                        else
                        {
                            result = new SecurityIdentifier(strSid);
                        }
                    }
                }
            }

            return result;
        }

        private Option<DirectoryEntry> FindUser(string searchField, string searchValueEscaped)
        {
            return FindObject("user", searchField, searchValueEscaped);
        }

        private Option<DirectoryEntry> FindGroup(string searchField, string searchValueEscaped)
        {
            return FindObject("group", searchField, searchValueEscaped);
        }

        /// <summary>
        /// Only the types user and group are accepted; anything else returns None with a warning.
        /// The type and attribute name are escaped here, but the value must arrive already escaped.
        /// GUID values come in as backslash byte escapes that must stay intact.
        /// </summary>
        private Option<DirectoryEntry> FindObject(string entryType, string searchField, string searchValueEscaped)
        {
            if (entryType != "user" && entryType != "group")
            {
                Logger.Warn("Attempting to get directory entry for unsupported type '{0}'", entryType ?? "NULL");
                return new None<DirectoryEntry>();
            }

            // The search root is disposed when this method returns, but the DirectoryEntry wrapped
            // in Some is a separate object that the caller must dispose. Example: type user, field
            // sAMAccountName and value jdoe give (&(objectCategory=user)(sAMAccountName=jdoe)).
            using (var rootEntry = GetDomainDirectoryEntry())
            using (var ds = new DirectorySearcherWithoutLimits(string.Format("(&(objectCategory={0})({1}={2}))",
                EscapeLdapSearchFilter(entryType),
                EscapeLdapSearchFilter(searchField),
                searchValueEscaped), rootEntry))
            {
                if (ds.CountIsZero())
                {
                    return new None<DirectoryEntry>();
                }

                // More than one match throws instead of picking one, so no arbitrary account is
                // returned.
                if (ds.CountIsMoreThanOne())
                {
                    throw new Exception("Multiple results matched search criteria. FindObject returns only a single match");
                }

                return new Some<DirectoryEntry>(ds.GetSingle().GetDirectoryEntry());
            }
        }

        /// <summary>
        /// Native conversion of a binary SID to its S-1-... string form. CharSet.Auto here and
        /// PtrToStringAuto in GetSidString resolve to the same character width, and SetLastError
        /// lets Win32Exception read the failure code.
        /// </summary>
        [DllImport("advapi32", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool ConvertSidToStringSid([MarshalAs(UnmanagedType.LPArray)] byte[] pSID, out IntPtr ptrSid);

        /// <summary>
        /// Returns a standard textual representation of the security identifier, 
        /// in the form S-R-I-S-S...
        /// </summary>
        /// <param name="sid"></param>
        /// <returns></returns>
        private static string GetSidString(byte[] sid)
        {
            // On failure, the Win32Exception default constructor picks up the last Win32 error
            // left by the call. On success, the native buffer is freed in finally even if copying
            // the string throws.
            IntPtr ptr;
            if (!ConvertSidToStringSid(sid, out ptr))
            {
                throw new Win32Exception();
            }

            try
            {
                return Marshal.PtrToStringAuto(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Check whether specified username is domain user or not This function will try to read UPN from AD
        /// </summary>
        /// <param name="username">Username to check</param>
        /// <returns>Return true if user exists in AD</returns>
        public bool IsDomainUser(string username)
        {
            if (username.Contains("@"))
            {
                //this must be an UPN - try to read the user's properties from the directory
                using (var context = GetPrincipalContext())
                using (var userPrincipal = UserPrincipal.FindByIdentity(context, IdentityType.UserPrincipalName, username))
                {
                    return userPrincipal != null;
                }
            }
            var domain = ExtractDomainName(username);
            if (!string.IsNullOrEmpty(domain))
            {
                // compare against netbios name
                var bios = GetDomainNetBiosName();
                // If the NetBIOS lookup returns null, Equals yields false and the user is reported
                // as not a domain user.
                if (!domain.Equals(bios, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }
            }
            // ExtractUsername strips the prefix again, so only jdoe reaches the directory search.
            var sam = ExtractUsername(username);
            using (var context = GetPrincipalContext())
            using (var userPrincipal = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, sam))
            {
                return userPrincipal != null;
            }
        }

        /// <summary>
        /// Returns the NetBIOS name of the current domain
        /// Works perfectly in Windows 2000 or newer, but it return the UPN suffix under Windows NT
        /// </summary>
        /// <returns>NetBIOS name of the domain</returns>
        public string GetDomainNetBiosName()
        {
            //http://forums.fedoraforum.org/archive/index.php/t-265105.htm
            using (var rootDSE = GetRawDirectoryEntry("LDAP://RootDSE"))
            {
                // RootDSE is bound without a server name, so the configured controller list is not
                // used here. Its configurationNamingContext locates the Partitions container,
                // which holds a crossRef object per partition.
                var configurationDN = rootDSE.Properties["configurationNamingContext"][0].ToString();
                using (var searchentry = GetRawDirectoryEntry(string.Format("LDAP://cn=Partitions,{0}", configurationDN)))
                using (var searcher = new DirectorySearcherWithoutLimits(string.Format("(&(objectclass=crossRef)(dnsRoot={0})(netbiosname=*))", EscapeLdapSearchFilter(_domainName)), searchentry))
                {
                    // One-level search under Partitions for a crossRef whose dnsRoot equals
                    // _domainName and that has a netbiosname. For corp.local the filter is
                    // (&(objectclass=crossRef)(dnsRoot=corp.local)(netbiosname=*)). _domainName
                    // must be non-null, because escaping a null string throws.
                    searcher.Configure().SearchScope = SearchScope.OneLevel;
                    searcher.Configure().PropertiesToLoad.Add("netbiosname");
                    if (searcher.CountIsZero())
                    {
                        Logger.Trace("GetDomainNetBiosName - nothing found");
                        return null;
                    }
                    // Several matches only produce a warning, and the first result is used.
                    if (searcher.CountIsMoreThanOne())
                    {
                        Logger.Warn("GetDomainNetBiosName - more than one entry found");
                    }
                    return searcher.GetFirst().Properties["netbiosname"][0].ToString();
                }
            }
        }

        /// <summary>
        /// Moves the given SPNs onto one account. Each SPN is first removed from every object in
        /// the domain that holds it, including the target account, and then all are added to the
        /// target and committed. Removing first keeps each SPN on a single account, which Kerberos
        /// needs in order to choose one service key. An unknown account throws before anything
        /// changes.
        /// </summary>
        public void SetServicePrincipalNames(string samAccountName, string[] spns)
        {
            //getting service account
            using (var context = GetPrincipalContext())
            using (var userPrincipal = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName))
            {
                if (userPrincipal == null)
                {
                    throw new Exception("Unable to find user '" + samAccountName + "'");
                }

                //removing SPNs (in case any already exists)
                using (var rootEntry = GetDomain().GetDirectoryEntry())
                {
                    foreach (var spn in spns)
                    {
                        // Each SPN is escaped and searched over the whole subtree under the domain
                        // root. Every hit is edited and committed one object at a time, so an
                        // error midway leaves earlier removals in place.
                        using (var ds = new DirectorySearcherWithoutLimits(string.Format("({0}={1})", "ServicePrincipalName", EscapeLdapSearchFilter(spn)), rootEntry))
                        {
                            ds.Configure().SearchScope = SearchScope.Subtree;
                            ds.Configure().PropertiesToLoad.Add("ServicePrincipalName");
                            foreach (SearchResult result in ds)
                            {
                                using (var de = result.GetDirectoryEntry())
                                {
                                    de.Properties["ServicePrincipalName"].Remove(spn);
                                    de.CommitChanges();
                                }
                            }
                        }
                    }
                }

                // The user's entry comes from the principal found before the removals. AddRange
                // appends all SPNs and a single CommitChanges writes them.
                var userEntry = (DirectoryEntry)userPrincipal.GetUnderlyingObject();
                var spnValue = userEntry.Properties["ServicePrincipalName"];
                spnValue.AddRange(spns);
                userEntry.CommitChanges();
            }
        }

        /// <summary>
        /// Add "logon as service" right for specified user Will firstly try the PrincipalContext method, and
        /// revert to the Lsa methods if it fails.
        /// </summary>
        /// <param name="samAccountName">User sAMAccountName</param>
        public void AddLocalLogonAsServiceRight(string samAccountName)
        {
            // The first route passes the resolved UserPrincipal to LsaWrapper. Any exception,
            // including an unknown account, is logged, and the name string is then passed instead.
            // An exception from that fallback is not caught and reaches the caller.
            try
            {
                using (var context = GetPrincipalContext())
                    using (var userPrincipal = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName))
                    {
                        if (userPrincipal == null)
                        {
                            throw new Exception("Unable to find user '" + samAccountName + "'");
                        }

                        using (var lsaWrapper = new LsaWrapper())
                        {
                            lsaWrapper.AddPrivileges(userPrincipal, "SeServiceLogonRight");
                        }
                    }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while adding local logon as service right for user {0}", samAccountName);
                
                Logger.Trace("Attempting fallback.");
                using (var lsaWrapper = new LsaWrapper())
                {
                    lsaWrapper.AddPrivileges(samAccountName, "SeServiceLogonRight");
                }
            }
        }

        /// <summary>
        /// Block "logon as service" right for specified user
        /// </summary>
        /// <param name="samAccountName">User sAMAccountName</param>
        public void RemoveLocalLogonAsServiceRight(string samAccountName)
        {
            // Mirror of AddLocalLogonAsServiceRight using RemovePrivileges, with the same
            // name-based fallback whose failure reaches the caller.
            try
            {
                using (var context = GetPrincipalContext())
                    using (var userPrincipal = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, samAccountName))
                    {
                        if (userPrincipal == null)
                        {
                            throw new Exception("Unable to find user '" + samAccountName + "'");
                        }

                        using (var lsaWrapper = new LsaWrapper())
                        {
                            lsaWrapper.RemovePrivileges(userPrincipal, "SeServiceLogonRight");
                        }
                    }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while removing local logon as service right for user {0}", samAccountName);
                
                Logger.Trace("Attempting fallback.");
                using (var lsaWrapper = new LsaWrapper())
                {
                    lsaWrapper.RemovePrivileges(samAccountName, "SeServiceLogonRight");
                }
            }
        }

        [Obsolete("Create group manually and use AlrilixAdGroup.AddUser(), AddComputer(), ... instead")]
        public void AddPrincipalToGroup(PrincipalContext context, Principal principal, string groupName, string groupDescription = null)
        {
            // Looks up the group by sAMAccountName in the supplied context and creates it as a
            // local-scope security group with the given description if it is absent. The principal
            // is added only when it is not already a member, and each change is saved. The caller
            // owns the context and principal; only the group is disposed here.
            var grp = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName);

            if (grp == null)
            {
                grp = new GroupPrincipal(context, groupName)
                {
                    GroupScope = GroupScope.Local,
                    Description = groupDescription,
                    IsSecurityGroup = true
                };
                grp.Save();
            }

            if (!principal.IsMemberOf(grp))
            {
                grp.Members.Add(principal);
                grp.Save();
            }

            grp.Dispose();
        }

        public void RemovePrincipalFromGroup(PrincipalContext context,
                                             Principal principal,
                                             string groupName,
                                             bool deleteIfEmpty = true)
        {

            // Removal calls the directory object's ADSI Remove method with the principal's
            // ADsPath. The group is then fetched again so the membership count below reflects the
            // change. A group that does not exist is ignored.
            var group = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName);

            if (group != null)
            {
                if (principal.IsMemberOf(group))
                {
                    var groupDir = (DirectoryEntry)group.GetUnderlyingObject();
                    var principalDir = (DirectoryEntry)principal.GetUnderlyingObject();

                    groupDir.Invoke("Remove", new object[] { principalDir.Path });
                    groupDir.Dispose();

                    group = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName);
                }

                // With deleteIfEmpty, a group left with no members is deleted with all child
                // objects by DeleteTree. This also happens when the principal was not a member to
                // begin with.
                if (deleteIfEmpty)
                {
                    group.GetMembers();

                    if (group.Members.Count == 0)
                    {
                        ((DirectoryEntry)group.GetUnderlyingObject()).DeleteTree();
                    }
                }

                group.Dispose();
            }
        }

        /// <summary>
        /// A null domain uses the default targets through GetDomain. The caller owns the returned
        /// entry and must dispose it.
        /// </summary>
        public DirectoryEntry GetDomainDirectoryEntry(string domain = null)
		{
			return GetDomain(domain).GetDirectoryEntry();
		}

        /// <summary>
        /// Both overloads dispose the entry once the callback returns, so the callback must not
        /// keep a reference to it.
        /// </summary>
        public void WithDomainDirectoryEntry(Action<DirectoryEntry> f)
        {
            using (var entry = GetDomainDirectoryEntry())
            {
                f(entry);
            }
        }

        public T WithDomainDirectoryEntry<T>(Func<DirectoryEntry, T> f)
        {
            using (var entry = GetDomainDirectoryEntry())
            {
                return f(entry);
            }
        }

        #endregion

        #region Protected methods

        protected void EnsureWelvaliaContainerExists(string relativeDn)
		{
			// Searches only the level directly under the domain root for an organizational unit
			// matching relativeDn, inserted unescaped as a filter term. OU=Apps gives
			// (&(objectCategory=organizationalUnit)(OU=Apps)). Nothing is created when one or more
			// matches exist.
			using (var entry = GetDomain().GetDirectoryEntry())
			{
				using (var ds = new DirectorySearcherWithoutLimits(string.Format("(&(objectCategory={0})({1}))",
																	   EscapeLdapSearchFilter("organizationalUnit"),
																	   relativeDn),
																	   entry))
				{
					ds.Configure().SearchScope = SearchScope.OneLevel;
					if (ds.CountIsMoreThanOne())
					{
						Logger.Warn("EnsureWelvaliaContainerExists - more than one entry found");
					}
					if (ds.CountIsZero())
					{
						// A new OU is added under the domain root with showInAdvancedViewOnly set,
						// which hides it from the basic views of the standard management tools.
						// The OU is written when CommitChanges runs.
						using (var container = entry.Children.Add(relativeDn, "organizationalUnit"))
						{
							container.Properties["showInAdvancedViewOnly"].Value = true;
							container.CommitChanges();
						}
					}
				}
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Verifies whether the schema has been extended. This is only done by checking for the existence of the 2 new ALRILIX classes.
		/// </summary>
		/// <returns>True if the schema has been extended; false otherwise</returns>
		public bool SchemaHasBeenExtended()
		{
			return Schema.SchemaHasBeenExtended();
		}

		/// <summary>
		/// Checks for the existence of ALRILIX-specific core data in the current AD instance.
		/// </summary>
		/// <returns>True if the core data exists; false otherwise</returns>
		public bool CoreDataExist()
		{
            // The checked DN is the storage constant followed by CN=Program Data, and
            // GetDirectoryEntry then appends DefaultNamingContext.
            const string CustomUserStorageDirEntryName = "CN=Program Data";
			string CustomUserStorageDirEntryDn = WELVALIAConstants.CustomUserStorageDn + "," + CustomUserStorageDirEntryName;

			try
			{
                using (var rootDirEntry = GetDirectoryEntry(CustomUserStorageDirEntryDn))
				{
					// Touching NativeObject forces the bind, and that is when a missing object
					// raises the COM exception; constructing a DirectoryEntry alone does not
					// contact the server.
					var nativeObject = rootDirEntry.NativeObject;
				}
			}
			catch (DirectoryServicesCOMException ex)
			{
				// 0x80072030, or ERROR_DS_NO_SUCH_OBJECT -- treat this as an intended error response
				if (ex.ErrorCode == -2147016656)
				{
					return false;
				}

                // Other COM failures are logged and also reported as false, so false does not
                // prove the data is absent. Exceptions of other types propagate.
                Logger.Error(ex, "An unknown error occurred while retrieving the custom user storage directory entry.");
                return false;
			}

			return true;
		}

		/// <summary>
		/// DomainSid property
		/// </summary>
		public SecurityIdentifier DomainSid
		{
			// Unlike the naming contexts, the domain SID is not cached: every read opens a Domain
			// and reads objectSid from its root.
			get
			{
				using (var rootEntry = GetDomain().GetDirectoryEntry())
				{
                    return new SecurityIdentifier((byte[]) rootEntry.Properties["objectSid"].Value, 0);
				}
			}
		}

		/// <summary>
		/// ForestRootDomainSid property
		/// </summary>
		public SecurityIdentifier ForestRootDomainSid
		{
			get
			{
				using (var rootEntry = GetDomain().Forest.RootDomain.GetDirectoryEntry())
				{
					return new SecurityIdentifier((byte[]) rootEntry.Properties["objectSid"].Value, 0);
				}
			}
		}

		/// <summary>
		/// Get current domain if domain name is null
		/// </summary>
		/// <returns>Current domain</returns>
		public Domain GetDomain(string domain = null)
		{
            // Targets are chosen in priority order. An explicit domain name is used as one Domain
            // target; otherwise the configured controllers are used as DirectoryServer targets;
            // otherwise the default domain name. An explicit domain therefore bypasses the
            // controller list and does not change the preferred controller.
            var contextType = DirectoryContextType.Domain;

            IEnumerable<string> connectionTargets = null;

            if (domain != null)
            {
                connectionTargets = ToEnumerable(domain);
                Logger.Trace("GetDirectoryContext: using explicit domain name");
            }
            else if (_domainControllers != null)
            {
                connectionTargets = _domainControllers;
                contextType = DirectoryContextType.DirectoryServer;
                Logger.Trace("GetDirectoryContext: using explicit domain controllers");
            }
            else
            {
                connectionTargets = ToEnumerable(_domainName);
                Logger.Trace("GetDirectoryContext: using default domain name");
            }

            return CreateUsingFirstWorkingConnectionTarget(connectionTargets, (connectionTarget) =>
            {
                DirectoryContext directoryContext;
                // Credentials are passed only for the credentialed constructor; otherwise the
                // DirectoryContext uses the process identity.
                if (_adHocConnection)
                {
                    directoryContext = new DirectoryContext(contextType, connectionTarget, _username, _password);
                }
                else
                {
                    directoryContext = new DirectoryContext(contextType, connectionTarget);
                }
                return Domain.GetDomain(directoryContext);
            });
        }

		public DirectoryContext GetSchemaCapableDirectoryContext()
		{
			// Schema work is bound by server name to the forest's schema role owner. Resolving it
			// first opens a Domain, so this fails whenever GetDomain fails.
			var contextType = DirectoryContextType.DirectoryServer;
			var domainName = GetDomain().Forest.SchemaRoleOwner.Name;

			if (_adHocConnection)
			{
				return new DirectoryContext(contextType, domainName, _username, _password);
			}

			return new DirectoryContext(contextType, domainName);
		}

		public void DeleteWelvaliaContainer()
		{
			try
			{
				// Binds to the container under DefaultNamingContext through GetDirectoryEntry and
				// removes it with all its descendants. Only InvalidOperationException is logged
				// before being rethrown; other exceptions pass through unlogged.
				using (var clEntry = GetDirectoryEntry(AlrilixContainerRdn))
				{
					clEntry.DeleteTree();
					clEntry.CommitChanges();
				}

			}
			catch (InvalidOperationException ex)
			{
				Logger.Error(ex, "Unable to delete {0} container.", AlrilixContainerRdn);
				throw;
			}
		}

		public void DeleteUsersData()
		{
			// Every user object in the domain is visited, and Schema.ClearUserAttributes is
			// applied to each entry before its own CommitChanges. A failure on one user is logged
			// and skipped, so the remaining users are still processed.
			using (var rootEntry = GetDomainDirectoryEntry())
			using (var ds = new DirectorySearcherWithoutLimits("(objectCategory=user)", rootEntry))
            {
                foreach(SearchResult result in ds)
                {
                    using (var de = result.GetDirectoryEntry())
                    {
                        try
                        {
                            Schema.ClearUserAttributes(de);
                            de.CommitChanges();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Unable to delete data for user {0}", de.Path);
                            // and continue with the next
                        }
                    }
                }
            }
		}

		public PrincipalContext GetWelvaliaContainerContext(bool ensureExists)
		{
			// With ensureExists, the container is created first if missing. The returned context
			// is rooted at the container's full DN, so principals found or created through it are
			// inside that container.
			if (ensureExists)
			{
				EnsureWelvaliaContainerExists(AlrilixContainerRdn);
			}

			return GetPrincipalContext(null, AlrilixContainerRdn);
		}


		public PrincipalContext GetPrincipalContext (string domainName = null, string relativeDn = null)
		{
			// A relative DN is made absolute with the default domain's naming context, even when
			// domainName names another domain; OU=Apps in corp.local becomes
			// OU=Apps,DC=corp,DC=local. A null or empty value is passed on as given, and the
			// context is then rooted at the domain itself.
			if (!string.IsNullOrEmpty(relativeDn))
			{
				relativeDn = string.Format ("{0},{1}", relativeDn, DefaultNamingContext);
			}

            // ContextType.Domain is kept even for explicit controller names, since a server name
            // is accepted as the context name. Target selection otherwise follows GetDomain.
            var contextType = ContextType.Domain;


            IEnumerable<string> connectionTargets = null;

            if (domainName != null)
            {
                connectionTargets = ToEnumerable(domainName);
                Logger.Trace("GetPrincipalContext: using explicit domain name");
            }
            else if (_domainControllers != null)
            {
                connectionTargets = _domainControllers;
                Logger.Trace("GetPrincipalContext: using explicit domain controllers");
            }
            else
            {
                connectionTargets = ToEnumerable(_domainName);
                Logger.Trace("GetPrincipalContext: using default domain name");
            }

            return CreateUsingFirstWorkingConnectionTarget(connectionTargets, (connectionTarget) =>
            {
                // Ad hoc connections use the stored user and password with Negotiate, signing and sealing.
                // Otherwise the process identity is used with Negotiate, signing and sealing.
                return !_adHocConnection ? new PrincipalContext(contextType, connectionTarget, relativeDn, ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing) 
                    : new PrincipalContext(contextType, connectionTarget, relativeDn, ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing, _username, _password);
            });
		}

		public DirectoryEntry GetDirectoryEntry(string relativeDn = null, bool appendDefaultNamingContext = true)
		{
			// An empty relative DN returns the domain root entry through GetDomain instead.
			if (string.IsNullOrEmpty(relativeDn))
			{
				return GetDomainDirectoryEntry();
			}

            IEnumerable<string> connectionTargets = null;

            // Unlike GetDomain and GetPrincipalContext, there is no explicit-domain option; only
            // the controller list or the default domain name is used.
            if (_domainControllers != null)
            {
                connectionTargets = _domainControllers;
                Logger.Trace("GetDirectoryEntry: using explicit domain controllers");
            }
            else
            {
                connectionTargets = ToEnumerable(_domainName);
                Logger.Trace("GetDirectoryEntry: using default domain name");
            }

            return CreateUsingFirstWorkingConnectionTarget(connectionTargets, (connectionTarget) =>
            {
                var path = $"LDAP://{connectionTarget}/{relativeDn}";

                if (appendDefaultNamingContext)
                {
                    path += "," + DefaultNamingContext;
                }

                var entry = GetRawDirectoryEntry(path);

                // Reading Guid forces a bind, so an unreachable controller or a missing object
                // throws inside the creator and the next target is tried. With a single target,
                // the entry is returned unbound and errors surface on first use.
                if (connectionTargets.Count() > 1)
                {
                    // force re-check of object existence
                    var unused = entry.Guid;
                }

                return entry;
            });
		}

		/// <summary>
		/// Returns None when no user matches and throws when several match. The caller disposes the
		/// contained entry.
		/// </summary>
		public Option<DirectoryEntry> GetUserByGuid(string objectGuid)
		{
            return FindUser("objectGUID", GuidToQueryGuid(objectGuid));
        }

        /// <summary>
        /// Turns a GUID string into an LDAP filter value: the 16 bytes of Guid.ToByteArray, whose
        /// first three fields are little-endian, each written as a backslash plus two uppercase hex
        /// digits. Example: 00112233-4455-6677-8899-aabbccddeeff becomes
        /// \33\22\11\00\55\44\77\66\88\99\AA\BB\CC\DD\EE\FF.
        /// </summary>
        private static string GuidToQueryGuid(string objectGuid)
        {
            //https://social.msdn.microsoft.com/Forums/vstudio/en-US/343dbdf9-0b2f-4b92-8afb-64db5fa5be3d/guids-cannot-be-used-to-query-active-directory?forum=netfxnetcom
            Guid g = new Guid(objectGuid);
            byte[] byteGUID = g.ToByteArray();
            StringBuilder queryGuid = new StringBuilder();

            foreach (var item in byteGUID)
            {
                queryGuid.Append(string.Format("\\{0}", item.ToString("X2", CultureInfo.InvariantCulture)));
            }

            return queryGuid.ToString();
        }

        public DirectoryEntry GetRawLdapDirectoryEntry(string path)
		{
			return GetRawDirectoryEntry(string.Format("LDAP://{0}", path));
		}

		public DirectoryEntry GetRawDirectoryEntry(string path)
		{
			// Every raw entry uses the stored credentials, which are null for the default
			// constructor, with secure authentication plus signing and sealing. The path is used
			// as given, without controller fallback.
			return new DirectoryEntry(path,
												 _username,
												 _password,
												 AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);
		}

		/// <summary>
		/// Each special character becomes a backslash plus its two-digit hex code, which filter
		/// syntax accepts for any character. Besides backslash, '*', '(', ')' and NUL, which
		/// filters require escaped, DN-special characters and spaces are escaped as well. Example:
		/// a*(b) becomes a\2a\28b\29. Because backslashes are escaped too, already-escaped values
		/// must not pass through again.
		/// </summary>
		public static string EscapeLdapSearchFilter(string searchFilter)
		{
			var result = new StringBuilder();
			foreach (var c in searchFilter)
			{
				switch (c)
				{
					case '\\':
						result.Append("\\5c");
						break;
					case '*':
						result.Append("\\2a");
						break;
					case '(':
						result.Append("\\28");
						break;
					case ')':
						result.Append("\\29");
						break;
					case '\0':
						result.Append("\\00");
						break;
					case ' ':
						result.Append("\\20");
						break;
					case '/':
						result.Append("\\2f");
						break;
					case '+':
						result.Append("\\2b");
						break;
					case ',':
						result.Append("\\2c");
						break;
					case ';':
						result.Append("\\3b");
						break;
					case '<':
						result.Append("\\3c");
						break;
					case '=':
						result.Append("\\3d");
						break;
					case '>':
						result.Append("\\3e");
						break;
					case '"':
						result.Append("\\22");
						break;
					case '#':
						result.Append("\\23");
						break;
					default:
						result.Append(c);
						break;
				}
			}
			return result.ToString();
		}

        // Escape needed before constructing LDAP entries
        // --- see https://ldapwiki.com/wiki/DistinguishedNames
        // Warning - * and RTL are not escaped
        public static string EscapeCommonNamePart(string searchFilter)
        {
            // Escapes a value for use in a relative DN. NUL and line feed are rejected with an
            // exception, and carriage return is hex-escaped. Every space is escaped, not only
            // leading and trailing ones, so Doe, John becomes Doe\2c\20John.
            var result = new StringBuilder();
            foreach (var c in searchFilter)
            {
                switch (c)
                {
                    case '\0':
                        throw new Exception("Unsupported character (0)");
                    case '\n':
                        throw new Exception("Unsupported character (\n)");
                    case '\r':
                        result.Append("\\0d");
                        break;
                    case '"':
                        result.Append("\\22");
                        break;
                    case '+':
                        result.Append("\\2b");
                        break;
                    case ',':
                        result.Append("\\2c");
                        break;
                    case ';':
                        result.Append("\\3b");
                        break;
                    case '<':
                        result.Append("\\3c");
                        break;
                    case '=':
                        result.Append("\\3d");
                        break;
                    case '>':
                        result.Append("\\3e");
                        break;
                    case '\\':
                        result.Append("\\5c");
                        break;
                    case ' ':
                        result.Append("\\20");
                        break;
                    default:
                        result.Append(c);
                        break;
                }
            }
            return result.ToString();
        }

        public static string GetPathFromCanonicalName(string userName, string canonicalName)
        {
            // Removes the last '/' plus userName from a canonical name to leave its container
            // path: jdoe in corp.local/Users/jdoe gives corp.local/Users. If that text is not
            // found, the canonical name is returned unchanged.
            return ReplaceLastOccurrence(canonicalName, "/" + userName, string.Empty);
        }

        private static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            // A last occurrence in the middle of the string is removed as well, not only a
            // trailing one.
            var Place = Source.LastIndexOf(Find);
            if (Place == -1)
                return Source;
            return Source.Remove(Place, Find.Length).Insert(Place, Replace);
        }

        public object GetUserAttribute(string userName, string attributeName, string domainName = null)
        {
            // Returns all values of the attribute as a List<object>, which is empty when the
            // attribute is not set. The user is matched with FindByIdentity in any identity form.
            // If none is found, principal is null and the dereference throws, which, like every
            // other failure, is logged and rethrown.
            Logger.Trace("Getting attribute {0} for user {1} from domain {2}", attributeName, userName, domainName);
            try
            {

                var values = new List<object>();
                using (var context = GetPrincipalContext(domainName))
                using (var principal = UserPrincipal.FindByIdentity(context, userName))
                using (var userEntry = principal.GetUnderlyingObject() as DirectoryEntry)
                {
                    foreach (var value in userEntry.Properties[attributeName])
                    {
                        Logger.Trace("Attribute {0} for user {1}: {2}", attributeName, userName, value);
                        values.Add(value);
                    }
                }
                return values;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to get AD attribute");
                throw;
            }
        }

        /// <summary>
        /// Result of SplitUserName; DomainName is null when the input did not contain exactly one
        /// backslash.
        /// </summary>
        public class DomainAndUser
        {
            public string DomainName { get; set; }
            public string SamAccountName { get; set; }
        }

        public static DomainAndUser SplitUserName(string samAccountNameWithDomain)
        {
            Logger.Trace("splitting: {0}", samAccountNameWithDomain);
            string domainName = null;
            string sam = null;
            var parts = samAccountNameWithDomain.Split('\\');
            if (parts.Length == 2)
            {
                domainName = parts[0];
                sam = parts[1];
            }
            else
            {
                sam = samAccountNameWithDomain;
            }
            Logger.Trace("domainName: {0}", domainName);
            Logger.Trace("samAccountName: {0}", sam);
            return new DomainAndUser
            {
                DomainName = domainName,
                SamAccountName = sam
            };
        }

        public static string GetPathWithoutServerName(string structurePath)
        {
            if (!string.IsNullOrEmpty(structurePath))
            {
                var index = IndexOfXString(structurePath, "/", 3);
                if (index > 0)
                {
                    return structurePath.Substring(index + 1);
                }
            }
            return null;
        }

        public static string GetPathFromDistinguishedName(string distinguishedName)
        {
            if (!string.IsNullOrEmpty(distinguishedName))
            {
                // Returns everything after the first comma not preceded by a backslash, which is
                // the parent DN, with '/' escaped as \/ for use in ADsPath strings. CN=Doe\,
                // John,OU=Users,DC=x skips the escaped comma at 7 and cuts at 13, giving
                // OU=Users,DC=x. Input without an unescaped comma returns null.
                var run = distinguishedName.Contains(",");
                var position = 1;
                const char controlChar = '\\';
                while (run)
                {
                    var index = IndexOfXString(distinguishedName, ",", position);
                    if (index > 0)
                    {
                        if (distinguishedName[index - 1] != controlChar)
                        {
                            return distinguishedName.Substring(index + 1).Replace("/", @"\/");
                        }
                        position = position + 1;
                    }
                    else
                    {
                        run = false;
                    }
                }
            }
            return null;
        }

        public static int IndexOfXString(string source, string toFind, int position)
        {
            var index = -1;
            for (var i = 0; i < position; i++)
            {
                index = source.IndexOf(toFind, index + 1);
                if (index == -1)
                {
                    break;
                }
            }
            return index;
        }

        public void RunReplication()
        {
            try
            {
                // Replication is pushed only from a controller marked local in
                // GetAllDomainControllers, and only when there are at least two controllers. A
                // null list, a single controller or no local controller returns quietly.
                var dcs = GetAllDomainControllers();
                
                var dc = dcs == null ? null : dcs.Where( w => w.IsLocalDomainController).FirstOrDefault();

                if (dcs == null || dcs.Count == 1 || dc == null)
                {
                    return;
                }
                
                // Syncs the default naming context with PushChangeOutward, so the local
                // controller's changes are sent out to the other servers rather than pulled in.
                dc.DomainController.SyncReplicaFromAllServers(DefaultNamingContext, SyncFromAllServersOptions.PushChangeOutward);

                Logger.Trace("Replication fired from domain controller '" + dc.DomainController.Name + "' for partition: '" + DefaultNamingContext + "'");
            }
            catch (SyncFromAllServersOperationException syncEx)
            {
                Logger.Error(syncEx, "Error while running replication");
                // Per-server error details are logged one by one, and a failure while reading them
                // is ignored. Replication errors are logged and not rethrown.
                try
                {
                    foreach (var errorInformation in syncEx.ErrorInformation)
                    {
                        Logger.Error(string.Format("ErrorCategory: {0}, ErrorCode: {1}, ErrorMessage: {2}",
                            errorInformation.ErrorCategory,
                            errorInformation.ErrorCode,
                            errorInformation.ErrorMessage));
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while running replication.");
            }

            return;
        }

        public void AddDsReplicationSynchronizeRight()
        {
            // Grants the service account named in NetworkProperties an allow ACE for one extended
            // right, given by the fixed GUID below, on the domain root object, with no inheritance
            // to child objects. The SID comes from GetSidBySamAccountName with its LDAP fallback.
            // Errors are logged and not rethrown, and COM errors also log their extended codes.
            var userName = NetworkProperties.WelvaliaServiceAccountName;
            
            try
            {
                Logger.Info("Granting DS-Replication-Synchronize extended right for user " + userName);
                var sid = GetSidBySamAccountName(userName);

                using (var rootEntry = GetDomain().GetDirectoryEntry())
                {
                    Logger.Info("Granting DS-Replication-Synchronize extended right for user " + userName + " for directory " + rootEntry.Name);
                    var extendedRule = new ExtendedRightAccessRule(
                        sid,
                        AccessControlType.Allow,
                        ActiveDirectorySecurityInheritance.None,
                        new Guid("1131f6ab-9c07-11d1-f79f-00c04fc2dcd2"));
                    // AddAccessRule changes the security descriptor held by the entry, and
                    // CommitChanges writes it to the directory.
                    rootEntry.ObjectSecurity.AddAccessRule(extendedRule);
                    rootEntry.CommitChanges();
                }
                Logger.Info("DS-Replication-Synchronize extended right granted");
            }
            catch (DirectoryServicesCOMException ex)
            {
                Logger.Error(ex, "Error while adding DS-Replication-Synchronize extended right for user " +userName);
                Logger.Error(string.Format("ExtendedError: {0}, ErrorCode: {1}, ExtendedErrorMessage: {2}",
                    ex.ExtendedError,
                    ex.ErrorCode,
                    ex.ExtendedErrorMessage));
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while adding DS-Replication-Synchronize extended right for user " + userName);
            }
        }
        #endregion

    }
}
