/*
 * Wraps Active Directory access for one domain. It looks up users and groups, checks group
 * membership through the expanded tokenGroups SIDs, edits service principal names and group
 * members, makes sure a named OU exists, and resolves the domain's NS records. One of two
 * connection modes is fixed at construction: the current security context, or an explicit account
 * with a password. The DirectoryContext, PrincipalContext and DirectoryEntry factories all read
 * that mode, so every lookup goes through them. Most helpers open and dispose their own context
 * per call and share no other mutable state.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using ARSoft.Tools.Net.Dns;
using WELVALIA.Constants;
using WELVALIA.Utilities.Exceptions;
using NLog;

namespace WELVALIA.Utilities.Network {
    public class DomainHelper {
        #region private variables
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// SID types built without a domain SID in GetWellKnownSid. Every other type needs the
        /// domain SID, which costs an LDAP read.
        /// </summary>
        protected static readonly List<WellKnownSidType> GloballyStaticSids = new List<WellKnownSidType> { WellKnownSidType.WorldSid, WellKnownSidType.NullSid, WellKnownSidType.AnonymousSid, WellKnownSidType.AuthenticatedUserSid };
        /// <summary>
        /// True only when the explicit-credential constructor was used. The context factories then
        /// pass _username and _password.
        /// </summary>
        private readonly bool _adHocConnection;
        #endregion //Private variables

        #region Public Properties

        public string DomainName { get { return _domainName; } }

        public bool AdHocConnection { get { return _adHocConnection; } }

        #endregion //Public Properties

        /// <summary>
        /// Built last in each constructor, after the domain and credential fields are assigned, and
        /// handed this instance.
        /// </summary>
        public readonly SchemaHelper Schema;



        #region constructors

        #region ctor(void)
        /// <summary>
        /// Takes the domain from NetworkProperties and leaves both credentials null, so contexts
        /// are created without explicit credentials.
        /// </summary>
        public DomainHelper() {
            _adHocConnection = false;
            _domainName = NetworkProperties.DomainName;
            _username = null;
            _password = null;
            Schema = new SchemaHelper(this);
        }
        #endregion //ctor(void)

        #region ctor(domainName, username, password)
        public DomainHelper(string domainName, string username, string password) {
            if (domainName == null) {
                throw new ArgumentNullException("domainName");
            }

            if (username == null) {
                throw new ArgumentNullException("username");
            }

            if (password == null) {
                throw new ArgumentNullException("password");
            }

            if (!username.Contains('@'.ToString())) {
                username = username + @"@" + domainName;
            }

            _adHocConnection = true;
            _domainName = domainName;
            _username = username;
            _password = password;
            Schema = new SchemaHelper(this);
        }
        #endregion //ctor(domainName, username, password)

        #endregion //public constuctors

        #region public methods
        /// <summary>
        /// Reads the distinguishedName of the domain root entry, such as "DC=corp,DC=local". Each
        /// access makes a new LDAP bind, and several path builders below call it.
        /// </summary>
        public string DefaultNamingContext {
            get {
                using (DirectoryEntry rootEntry = GetDomain().GetDirectoryEntry()) {
                    return rootEntry.Properties["distinguishedName"].Value as string;
                }
            }
        }

        /// <summary>
        /// Host name of the forest's schema role owner, found through a fresh Domain lookup.
        /// </summary>
        public string DomainSchemaMaster {
            get { return GetDomain().Forest.SchemaRoleOwner.Name; }
        }

        public static string ExtractUsername(string originalUsername) {
            var regex = new Regex(@"([^\\]*\\)?([^@]*)@?.*", RegexOptions.Compiled);
            return regex.Replace(originalUsername, "$2");
        }

        public static string ExtractDomainName(string originalUsername) {
            if (originalUsername.Contains('@'.ToString())) {
                return originalUsername.Split('@').GetValue(1).ToString();
            }
            return originalUsername.Contains('\\'.ToString()) ? originalUsername.Split('\\').GetValue(0).ToString() : string.Empty;
        }

        /// <summary>
        /// Returns false when the user or the group cannot be found by sAMAccountName, and also
        /// when any lookup throws (the error is logged). A match is looked for among the user's
        /// tokenGroups SIDs, so membership through nested groups counts too.
        /// </summary>
        public bool VerifyGroupMembership(string userName, string groupName) {
            bool isMember = false;
            try {
                WithPrincipalContext(context => {
                    using (GroupPrincipal group = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName))
                    using (UserPrincipal user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, userName)) {
                        if (user != null && group != null) {
                            using (var de = (DirectoryEntry)user.GetUnderlyingObject()) {
                                // tokenGroups is a constructed attribute, so it must be requested
                                // explicitly before it can be read from Properties.
                                de.RefreshCache(new[] { "tokenGroups" });
                                foreach (var bytes in de.Properties["tokenGroups"]) {
                                    var sid = new SecurityIdentifier((byte[])bytes, 0);
                                    if (group.Sid.Equals(sid)) {
                                        isMember = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                });
            } catch (Exception e) {
                Logger.Error("Exception thrown while trying to determine whether user {0} is a member of {1}.  Message = {2}.  Inner exception = {3}", userName, groupName, e.Message, e.InnerException);
                return false;
            }
            return isMember;
        }

        /// <summary>
        /// Same check as the overload above, but the group is given directly by SID, which saves
        /// the group lookup. A null SID gives false.
        /// </summary>
        public bool VerifyGroupMembership(string userName, SecurityIdentifier groupSid) {
            bool isMember = false;
            try {
                WithPrincipalContext(context => {
                    using (UserPrincipal user = UserPrincipal.FindByIdentity(context, IdentityType.SamAccountName, userName)) {
                        if (user != null && groupSid != null) {
                            using (var de = (DirectoryEntry)user.GetUnderlyingObject()) {
                                de.RefreshCache(new[] { "tokenGroups" });
                                foreach (var bytes in de.Properties["tokenGroups"]) {
                                    var sid = new SecurityIdentifier((byte[])bytes, 0);
                                    // Logs every SID in the user's token at Info level while it
                                    // scans.
                                    Logger.Info("mySid = " + sid);
                                    if (groupSid.Equals(sid)) {
                                        isMember = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                });
            } catch (Exception e) {
                Logger.Error("Exception thrown while trying to determine whether user {0} is a member of Sid {1}.  Message = {2}.  Inner exception = {3}", userName, groupSid, e.Message, e.InnerException);
                return false;
            }
            return isMember;
        }

        /// <summary>
        /// For a type in GloballyStaticSids the domain SID stays null. Any other type, for example
        /// a domain-relative admins group, is combined with DomainSid.
        /// </summary>
        public SecurityIdentifier GetWellKnownSid(WellKnownSidType sidType) {
            SecurityIdentifier domainSid = null;
            if (!GloballyStaticSids.Contains(sidType)) {
                domainSid = DomainSid;
            }
            return new SecurityIdentifier(sidType, domainSid);
        }

        /// <summary>
        /// Both group SID properties look their group up by a fixed name on every access. They
        /// return null if the group does not exist.
        /// </summary>
        public SecurityIdentifier CoreAuthGroupSid {
            get { return GetSidForGroup("AlrilixCoreAuthServices"); }
        }

        public SecurityIdentifier ManagementGroupSid {
            get { return GetSidForGroup("ALRILIX Admins"); }
        }

        public SecurityIdentifier GetSidForGroup(string groupName) {
            SecurityIdentifier sid = null;
            WithPrincipalContext(ctx => {
                // No IdentityType is given, so the name can match any identity form the library
                // accepts.
                using (GroupPrincipal group = GroupPrincipal.FindByIdentity(ctx, groupName)) {
                    sid = group == null ? null : group.Sid;
                }
            });
            return sid;
        }

        /// <summary>
        /// Expects the SID in string form. Returns null when no user has that SID.
        /// </summary>
        public string GetSamAccountNameBySid(string sid) {
            string samAccountName = null;
            WithPrincipalContext(ctx => {
                var u = UserPrincipal.FindByIdentity(ctx, IdentityType.Sid, sid);
                if (u != null) {
                    samAccountName = u.SamAccountName;
                }
            });
            return samAccountName;
        }

        /// <summary>
        /// Returns null when no user has that sAMAccountName.
        /// </summary>
        public SecurityIdentifier GetSidBySamAccountName(string samAccountName) {
            SecurityIdentifier sid = null;
            WithPrincipalContext(ctx => {
                var u = UserPrincipal.FindByIdentity(ctx, IdentityType.SamAccountName, samAccountName);
                if (u != null) {
                    sid = u.Sid;
                }
            });
            return sid;
        }

        /// <summary>
        /// Throws if the user is missing. Each SPN is first stripped from every object in the
        /// domain subtree that holds it, the target user included, and only then are all SPNs added
        /// to the user. This order leaves each SPN registered on this account alone.
        /// </summary>
        public void SetServicePrincipalNames(string samAccountName, string[] spns) {
            using (PrincipalContext ctx = GetPrincipleContext()) {
                using (UserPrincipal user = UserPrincipal.FindByIdentity(ctx, IdentityType.SamAccountName, samAccountName)) {
                    if (user == null) {
                        throw new Exception("Unable to find user '" + samAccountName + "'");
                    }

                    using (var de = GetDomain().GetDirectoryEntry()) {
                        foreach (var spn in spns) {
                            using (var deSearcher = new DirectorySearcher(de)) {
                                // The SPN is escaped so that characters like '*' or '(' cannot
                                // change the filter. For example "a*b" becomes "a\2ab".
                                deSearcher.Filter = String.Format("({0}={1})", "ServicePrincipalName", EscapeLdapSearchFilter(spn));
                                deSearcher.SearchScope = SearchScope.Subtree;
                                deSearcher.PropertiesToLoad.Add("ServicePrincipalName");
                                using (var results = deSearcher.FindAll()) {
                                    foreach (SearchResult result in results) {
                                        using (DirectoryEntry entryToUpdate = result.GetDirectoryEntry()) {
                                            entryToUpdate.Properties["ServicePrincipalName"].Remove(spn);
                                            entryToUpdate.CommitChanges();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // All SPNs are added in one AddRange and written with one CommitChanges.
                    DirectoryEntry userDe = (DirectoryEntry)user.GetUnderlyingObject();
                    userDe.Properties["ServicePrincipalName"].AddRange(spns);
                    userDe.CommitChanges();
                }
            }
        }

        /// <summary>
        /// Throws if the account is missing. Otherwise it hands the user and the right name to
        /// LsaWrapper, which is disposed right after.
        /// </summary>
        public void AddLocalLogonAsServiceRight(string samAccountName) {
            using (PrincipalContext ctx = GetPrincipleContext()) {
                using (UserPrincipal user = UserPrincipal.FindByIdentity(ctx, IdentityType.SamAccountName, samAccountName)) {
                    if (user == null) {
                        throw new Exception("Unable to find user '" + samAccountName + "'");
                    }

                    using (var lsa = new LsaWrapper()) {
                        lsa.AddPrivileges(user, "SeServiceLogonRight");
                    }
                }
            }
        }

        /// <summary>
        /// If the group is missing, it is created as a local-scope security group with the given
        /// description. The principal is added only when it is not already a member, so calling
        /// this again does nothing more.
        /// </summary>
        public void AddPrincipalToGroup(PrincipalContext context, Principal principal, string groupName, string groupDescription = null) {
            GroupPrincipal group = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName);
            if (group == null) {
                group = new GroupPrincipal(context, groupName) {
                    GroupScope = GroupScope.Local,
                    Description = groupDescription,
                    IsSecurityGroup = true,
                };
                group.Save();
            }
            if (!principal.IsMemberOf(group)) {
                group.Members.Add(principal);
                group.Save();
            }
            group.Dispose();
        }

        /// <summary>
        /// Does nothing when the group is missing. With deleteIfEmpty set, a group left with no
        /// members is deleted, even one the principal never belonged to.
        /// </summary>
        public void RemovePrincipalFromGroup(PrincipalContext context, Principal principal, string groupName, bool deleteIfEmpty = true) {
            GroupPrincipal group = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName);
            if (group != null) {
                if (principal.IsMemberOf(group)) {
                    var groupDe = (DirectoryEntry)group.GetUnderlyingObject();
                    var principalDe = (DirectoryEntry)principal.GetUnderlyingObject();
                    // Removal goes through the ADSI "Remove" method with the member's ADsPath, not
                    // through the Members collection.
                    groupDe.Invoke("Remove", new object[] { principalDe.Path });
                    groupDe.Dispose();
                    // Reload group to have updated member count
                    group = GroupPrincipal.FindByIdentity(context, IdentityType.SamAccountName, groupName);
                }
                if (deleteIfEmpty) {
                    group.GetMembers(); // Reload group members

                    // Member count is read after the re-fetch above, so a group whose last member
                    // was just removed counts as 0 here.
                    if (group.Members.Count == 0) {
                        var de = (DirectoryEntry)group.GetUnderlyingObject();
                        de.DeleteTree();
                    }
                }
                group.Dispose();
            }
        }

        public DirectoryEntry GetDomainDirectoryEntry() {
            return GetDomain().GetDirectoryEntry();
        }

        /// <summary>
        /// The client timeout (135 s) is longer than the server time limit (120 s), so the server
        /// stops first. Results are paged 499 at a time and capped at 1000 in total. Referrals are
        /// followed.
        /// </summary>
        public DirectorySearcher GetDirectorySearcher(string filter, DirectoryEntry rootDe) {
            return new DirectorySearcher(rootDe) {
                ReferralChasing = ReferralChasingOption.All, ServerTimeLimit = new TimeSpan(0, 0, 0, 120), ClientTimeout = new TimeSpan(0, 0, 0, 135), ServerPageTimeLimit = new TimeSpan(0, 0, 0, 100), SizeLimit = 1000, PageSize = 499, Filter = filter
            };
        }

        public void WithDomainDirectoryEntry(Action<DirectoryEntry> f) {
            using (DirectoryEntry de = GetDomainDirectoryEntry()) {
                f(de);
            }
        }

        public void WithPrincipalContext(Action<PrincipalContext> f) {
            WithPrincipalContext(null, f);
        }

        /// <summary>
        /// The context is disposed once the callback returns. A null or empty relativeDn scopes it
        /// to the whole domain.
        /// </summary>
        public void WithPrincipalContext(string relativeDn, Action<PrincipalContext> f) {
            using (PrincipalContext context = GetPrincipleContext(relativeDn)) {
                f(context);
            }
        }

        /// <summary>
        /// Creates the OU first if needed, because scoping a context to a container that does not
        /// exist would fail.
        /// </summary>
        public void WithWelvaliaContainerContext(Action<PrincipalContext> f) {
            EnsureWelvaliaContainerExists("OU=SOLVEREN Secure Authentication");
            WithPrincipalContext("OU=SOLVEREN Secure Authentication", f);
        }

        /// <summary>
        /// Looks only directly under the domain root. relativeDn is used both as an attribute=value
        /// filter term and as the new child's RDN, so it must be of the form "OU=name".
        /// </summary>
        protected void EnsureWelvaliaContainerExists(string relativeDn) {
            using (DirectoryEntry domainDe = GetDomain().GetDirectoryEntry()) {
                using (var de = new DirectorySearcher(domainDe) {
                    Filter = String.Format("(&(objectCategory={0})({1}))", "organizationalUnit", relativeDn),
                    SearchScope = SearchScope.OneLevel
                }) {
                    SearchResult result = de.FindOne();
                    if (result == null) {
                        using (DirectoryEntry newOu = domainDe.Children.Add(relativeDn, "organizationalUnit")) {
                            // Hides the new OU from the default view of directory admin tools.
                            newOu.Properties["showInAdvancedViewOnly"].Value = true;
                            newOu.CommitChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binding to the settings object under "CN=Program Data" is the test. Returns true when
        /// the bind succeeds. On a DirectoryServicesCOMException it returns false, logging every
        /// error code except the one checked below. Other exception types propagate.
        /// </summary>
        public bool SchemaHasBeenExtended() {
            try {
                DirectoryEntry settingsEntry = GetDirectoryEntry(string.Format("{0},{1}", WELVALIAConstants.SettingsObjectRdn, "CN=Program Data"));
                // Reading NativeObject forces the bind, which DirectoryEntry otherwise delays.
                var x = settingsEntry.NativeObject;
            } catch (DirectoryServicesCOMException dscEx) {
                if (dscEx.ErrorCode == -2147016656) {
                    return false;
                }
                Logger.ErrorException("An unknown error occurred while retrieving the settings storage directory entry: ", dscEx);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a SecurityIdentifier from the objectSid bytes on the domain root entry.
        /// </summary>
        public SecurityIdentifier DomainSid {
            get {
                using (DirectoryEntry domainDe = GetDomain().GetDirectoryEntry()) {
                    var sidBytes = (byte[])domainDe.Properties["objectSid"].Value;
                    return new SecurityIdentifier(sidBytes, 0);
                }
            }
        }
        #endregion

        #region private fields


        private readonly string _domainName;
        private readonly string _username;
        private readonly string _password;
        #endregion

        #region helper methods
        public Domain GetDomain() {
            return Domain.GetDomain(GetDirectoryContext());
        }

        /// <summary>
        /// By default this targets the domain by name. With schemaCapable it targets the schema
        /// master host as a single directory server. Credentials are attached only for an ad hoc
        /// connection.
        /// </summary>
        public DirectoryContext GetDirectoryContext(bool schemaCapable = false) {
            var contextType = DirectoryContextType.Domain;
            string hostName = _domainName;
            if (schemaCapable) {
                // Must specify the current schema operations master to avoid "Access is denied".
                hostName = GetDomain().Forest.SchemaRoleOwner.Name;
                contextType = DirectoryContextType.DirectoryServer;
            }

            DirectoryContext directoryContext;
            if (_adHocConnection) {
                directoryContext = new DirectoryContext(contextType, hostName, _username, _password);
            } else {
                directoryContext = new DirectoryContext(contextType, hostName);
            }
            return directoryContext;
        }

        /// <summary>
        /// A relative DN is made absolute, for example "OU=X" becomes "OU=X,DC=corp,DC=local".
        /// Negotiate, signing and sealing are always requested.
        /// </summary>
        protected PrincipalContext GetPrincipleContext(string relativeDn = null) {
            if (!String.IsNullOrEmpty(relativeDn)) {
                relativeDn = string.Format("{0},{1}", relativeDn, DefaultNamingContext);
            }

            PrincipalContext context;
            if (_adHocConnection) {
                context = new PrincipalContext(ContextType.Domain, _domainName, relativeDn, ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing, _username, _password);
            } else {
                context = new PrincipalContext(ContextType.Domain, _domainName, relativeDn, ContextOptions.Negotiate | ContextOptions.Signing | ContextOptions.Sealing);
            }
            return context;

        }

        public DirectoryEntry GetDirectoryEntry(string relativeDn = null, bool appendDefaultNamingContext = true) {
            if (String.IsNullOrEmpty(relativeDn)) {
                return GetDomainDirectoryEntry();
            }

            String addr = String.Format("LDAP://{0}/{1}", _domainName, relativeDn);
            if (appendDefaultNamingContext) {
                addr += "," + DefaultNamingContext;
            }

            return GetRawDirectoryEntry(addr);
        }

        /// <summary>
        /// Uses the stored credentials, which are null for the parameterless constructor, with
        /// secure, signed and sealed binding.
        /// </summary>
        public DirectoryEntry GetRawDirectoryEntry(string path) {
            return new DirectoryEntry(path, _username, _password, AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);
        }

        /// <summary>
        /// Queries the default resolver for the domain's NS records.
        /// </summary>
        public List<NsRecord> GetNsRecords() {
            DnsMessage dnsMessage = DnsClient.Default.Resolve(DomainName, RecordType.Ns);
            if (dnsMessage == null) {
                throw new DnsException("DNS request failed.");
            }
            // NXDOMAIN is not an error here and leads to an empty list. Any other non-zero return
            // code throws.
            if ((ushort)dnsMessage.ReturnCode != 0 && dnsMessage.ReturnCode != ReturnCode.NxDomain) {
                throw new DnsException("DNS request failed: " + dnsMessage.ReturnCode);
            }

            var nsRecords = new List<NsRecord>();
            // Only NS records from the answer section are kept, and any other record types there
            // are ignored.
            nsRecords.AddRange(dnsMessage.AnswerRecords.OfType<NsRecord>());
            return nsRecords;
        }


        /// <summary>
        /// Escapes filter-special characters as backslash plus two hex digits, for example "a*(b)"
        /// becomes "a\2a\28b\29". An empty input returns an empty string.
        /// </summary>
        public static string EscapeLdapSearchFilter(string searchFilter) {
            StringBuilder escapedFilter = new StringBuilder();

            foreach (char currentChar in searchFilter) {
                switch (currentChar) {
                    case '\\':
                        escapedFilter.Append("\\5c");
                        break;
                    case '*':
                        escapedFilter.Append("\\2a");
                        break;
                    case '(':
                        escapedFilter.Append("\\28");
                        break;
                    case ')':
                        escapedFilter.Append("\\29");
                        break;
                    case '\u0000':
                        escapedFilter.Append("\\00");
                        break;
                    // '/' is escaped as well, beyond the filter-special characters above.
                    case '/':
                        escapedFilter.Append("\\2f");
                        break;
                    default:
                        escapedFilter.Append(currentChar);
                        break;
                }
            }
            return escapedFilter.ToString();
        }
        #endregion //helper methods
    }
}
