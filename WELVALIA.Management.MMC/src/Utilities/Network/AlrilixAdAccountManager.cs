/*
 * Creates and loads the directory groups and accounts the ALRILIX components use, wrapping each in
 * AlrilixAdGroup or account objects. Group access goes through properties that call
 * GetOrCreateGroup once and then cache the wrapper in a field for the life of the instance, so the
 * two Create methods only need to read those properties. GetOrCreateGroup searches by SAM account
 * name in the default principal context. When nothing is found, it saves a new local security
 * group in the context DomainHelper returns for the WELVALIA container. The Load methods open a
 * short-lived context per call and return a wrapper once the object has been found.
 */
using System;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.ServiceProcess;
using System.Security.Principal;

namespace WELVALIA.Utilities.Network
{
    public class AlrilixAdAccountManager
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Group SAM account names paired with descriptions; a description is written only when
        /// GetOrCreateGroup creates the group, never to a group that already exists.
        /// </summary>
        private const string CoreServicesName = "AlrilixCoreAuthServices";
        private const string CoreServicesDesc = "Critical ALRILIX system component";
        private const string AuthClientsName = "AlrilixServices";
        private const string AuthClientsDesc = "Critical ALRILIX system component";
        private const string ManagementClientsName = "ALRILIX Admins";
        private const string ManagementClientsDesc = "SOLVEREN Secure Authentication Administrators Group";
        private const string AlrilixUsersName = "ALRILIX Users";
        private const string AlrilixUsersDec = "ALRILIX housekeeping component";
        private const string AlrilixSmsUsersName = "ALRILIX SMS Users";
        private const string AlrilixSmsUsersDec = "ALRILIX housekeeping component";
        private const string AlrilixAppUsersName = "ALRILIX Mobile Application Users";
        private const string AlrilixAppUsersDec = "ALRILIX housekeeping component";
        private const string AlrilixHardTokenUsersName = "ALRILIX Hard Token Users";
        private const string AlrilixHardTokenUsersDec = "ALRILIX housekeeping component";
        private const string AlrilixFIDOUsersName = "ALRILIX FIDO Users";
        private const string AlrilixFIDOUsersDec = "ALRILIX housekeeping component";

        /// <summary>
        /// Supplies every principal context used here; each method opens and disposes its own
        /// context, so no context is shared between calls.
        /// </summary>
        private readonly DomainHelper _domainHelper;

        /// <summary>
        /// Lazily filled caches behind the public group properties; null means this instance has
        /// not resolved the group yet.
        /// </summary>
        private AlrilixAdGroup _coreServices;
        private AlrilixAdGroup _authClients;
        private AlrilixAdGroup _managementClients;
        private AlrilixAdGroup _alrilixUsers;
        private AlrilixAdGroup _alrilixSmsUsers;
        private AlrilixAdGroup _alrilixAppUsers;
        private AlrilixAdGroup _alrilixHardTokenUsers;
        private AlrilixAdGroup _alrilixFIDOUsers;

        public AlrilixAdAccountManager(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
        }

        /// <summary>
        /// Reading each property forces GetOrCreateGroup for that group, so after this call the
        /// three system groups exist in the directory. Calling it again does no directory work
        /// because the fields are already set.
        /// </summary>
        public void CreateSystemAlrilixGroups()
        {
            var coreServices = CoreServices;
            var managementClients = ManagementClients;
            var authClients = AuthClients;
        }

        /// <summary>
        /// Same pattern as CreateSystemAlrilixGroups for the five user groups; groups created
        /// through these properties get no description, and no nesting is set up here, which is
        /// left to ConfigureAlrilixUserGroups.
        /// </summary>
        public void CreateAlrilixUsersGroups()
        {
            var alrilixUsers = AlrilixUsers;
            var alrilixSmsUsers = AlrilixSmsUsers;
            var alrilixAppUsers = AlrilixAppUsers;
            var alrilixHardTokenUsers = AlrilixHardTokenUsers;
            var alrilixFIDOUsers = AlrilixFIDOUsers;
        }

        /// <summary>
        /// Nests the four method groups into ALRILIX Users; AddGroup skips children already nested, so
        /// repeated runs make no duplicates.
        /// </summary>
        public void ConfigureAlrilixUserGroups()
        {
            // Calls GetOrCreateGroup directly rather than the cached properties, so every call
            // queries the directory and the cached fields stay untouched; a group missing at this
            // point is created with its description.
            var alrilixUsersGroup = GetOrCreateGroup(AlrilixUsersName, AlrilixUsersDec);
            alrilixUsersGroup.AddGroup(GetOrCreateGroup(AlrilixSmsUsersName, AlrilixSmsUsersDec));
            alrilixUsersGroup.AddGroup(GetOrCreateGroup(AlrilixAppUsersName, AlrilixAppUsersDec));
            alrilixUsersGroup.AddGroup(GetOrCreateGroup(AlrilixHardTokenUsersName, AlrilixHardTokenUsersDec));
            alrilixUsersGroup.AddGroup(GetOrCreateGroup(AlrilixFIDOUsersName, AlrilixFIDOUsersDec));
        }

        //==========================================================================================

        public AlrilixAdGroup CoreServices
            => _coreServices ?? (_coreServices = GetOrCreateGroup(CoreServicesName, CoreServicesDesc));

        /// <summary>
        /// Like CoreServices, resolves once per instance; a later deletion or rename of the group
        /// in the directory is not noticed because the cached wrapper is returned.
        /// </summary>
        public AlrilixAdGroup ManagementClients
            => _managementClients ?? (_managementClients = GetOrCreateGroup(ManagementClientsName, ManagementClientsDesc));

        public AlrilixAdGroup AuthClients
            => _authClients ?? (_authClients = GetOrCreateGroup(AuthClientsName, AuthClientsDesc));

        /// <summary>
        /// Created without a description here, unlike ConfigureAlrilixUserGroups, so the description
        /// depends on which path first created the group.
        /// </summary>
        public AlrilixAdGroup AlrilixUsers
            => _alrilixUsers ?? (_alrilixUsers = GetOrCreateGroup(AlrilixUsersName));

        /// <summary>
        /// The four method-specific user groups, like AlrilixUsers, are created without a
        /// description when first reached through these properties.
        /// </summary>
        public AlrilixAdGroup AlrilixSmsUsers
            => _alrilixSmsUsers ?? (_alrilixSmsUsers = GetOrCreateGroup(AlrilixSmsUsersName));

        public AlrilixAdGroup AlrilixAppUsers
            => _alrilixAppUsers ?? (_alrilixAppUsers = GetOrCreateGroup(AlrilixAppUsersName));

        public AlrilixAdGroup AlrilixHardTokenUsers
            => _alrilixHardTokenUsers ?? (_alrilixHardTokenUsers = GetOrCreateGroup(AlrilixHardTokenUsersName));

        public AlrilixAdGroup AlrilixFIDOUsers
            => _alrilixFIDOUsers ?? (_alrilixFIDOUsers = GetOrCreateGroup(AlrilixFIDOUsersName));

        //==========================================================================================

        public AlrilixAdAccount LoadAccount(SecurityIdentifier sid)
        {
            // One context serves both lookups. The catch blocks swallow any exception, so a SID
            // that does not resolve as a user falls through to the computer attempt, and only when
            // both fail does the method throw below.
            using (var context = _domainHelper.GetPrincipalContext(null, null))
            {
                try
                {
                    var account = new AlrilixAdUserAccount(_domainHelper, sid);
                    // The principal only confirms that the SID resolves; it is disposed as the
                    // method returns, and the account wrapper is what the caller receives.
                    using (account.GetPrincipal(context))
                    {
                        return account;
                    }
                }
                catch
                {
                    // Ignore
                }
                try
                {
                    var account = new AlrilixAdComputerAccount(_domainHelper, sid);
                    using (account.GetPrincipal(context))
                    {
                        return account;
                    }
                }
                catch
                {
                    // Ignore
                }
            }
            
            // Reached only when neither the user nor the computer attempt returned.
            throw new ActiveDirectoryObjectNotFoundException($"Unable to find an account with SID '{sid}'.");
        }

        /// <summary>
        /// Unlike LoadAccount, nothing is caught here, so any exception from the lookup propagates
        /// to the caller.
        /// </summary>
        public AlrilixAdUserAccount LoadUser(string samAccountName)
        {
            var account = new AlrilixAdUserAccount(_domainHelper, samAccountName);
            using (var context = _domainHelper.GetPrincipalContext(null, null))
            using (account.GetPrincipal(context))
            {
                return account;
            }
        }

        public AlrilixAdUserAccount LoadCurrentUser()
        {
            // Environment.UserName is the name of the user running the process, without a domain
            // part, and it is passed on as the SAM account name.
            var samAccountName = Environment.UserName;
            return LoadUser(samAccountName);
        }

        public AlrilixAdComputerAccount LoadComputer(string name)
        {
            // The name passes through DomainHelper.NormalizeComputerName first, the same
            // normalization AlrilixAdGroup.FindComputer applies before searching.
            var account = new AlrilixAdComputerAccount(_domainHelper, DomainHelper.NormalizeComputerName(name));
            using (var context = _domainHelper.GetPrincipalContext(null, null))
            using (account.GetPrincipal(context))
            {
                return account;
            }
        }

        /// <summary>
        /// The three LoadGroup overloads delegate to AlrilixAdGroup constructors, which look the
        /// group up immediately and throw ActiveDirectoryObjectNotFoundException when it does not
        /// exist; none of them creates a group.
        /// </summary>
        public AlrilixAdGroup LoadGroup(string samAccountName)
        {
            return new AlrilixAdGroup(_domainHelper, samAccountName);
        }

        public AlrilixAdGroup LoadGroup(SecurityIdentifier sid)
        {
            return new AlrilixAdGroup(_domainHelper, sid);
        }

        public AlrilixAdGroup LoadGroup(WellKnownSidType wellKnownSidType)
        {
            return new AlrilixAdGroup(_domainHelper, wellKnownSidType);
        }

        //==========================================================================================

        private AlrilixAdGroup GetOrCreateGroup(string groupName, string groupDescription = null)
        {
            // Not in a using block because the context may be swapped for the container context
            // below; it is disposed explicitly before being replaced and again at the end.
            var groupContext = _domainHelper.GetPrincipalContext(null, null);

            // A hit leaves the existing group untouched, including its scope and description; only
            // a miss creates one.
            var group = GroupPrincipal.FindByIdentity(groupContext, IdentityType.SamAccountName, groupName);
            if (group == null)
            {
                groupContext.Dispose();
                groupContext = _domainHelper.GetWelvaliaContainerContext(true);
                // New groups are local-scope security groups; when groupDescription is omitted,
                // the Description property is set to null.
                group = new GroupPrincipal(groupContext, groupName)
                {
                    GroupScope = GroupScope.Local,
                    Description = groupDescription,
                    IsSecurityGroup = true
                };

                group.Save();
            }

            // AlrilixAdGroup keeps only SID and name, so disposing the principal and context right
            // after is allowed.
            var coreServices = new AlrilixAdGroup(_domainHelper, group);
            group.Dispose();
            groupContext.Dispose();

            return coreServices;
        }
    }
}
