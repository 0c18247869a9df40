/*
 * Wraps one directory group by its SID and display name and performs membership changes and
 * queries against it. Every operation goes through WithGroup, which opens a fresh principal
 * context, re-finds the group by SID and disposes both after the callback, so an instance holds no
 * open directory handles between calls. Members are resolved by name through FindUser or
 * FindComputer, through an AlrilixAdAccount, or through another wrapper's SID. Add and remove
 * check membership first and save only when something changes, so repeating them is harmless.
 * Lookups that find nothing surface as ActiveDirectoryObjectNotFoundException.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;

namespace WELVALIA.Utilities.Network
{
    public class AlrilixAdGroup
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        
        private readonly DomainHelper _domainHelper;

        /// <summary>
        /// Only these two values are kept; the GroupPrincipal is never stored, which is why every
        /// operation re-queries the directory.
        /// </summary>
        private readonly SecurityIdentifier _groupSid;
        private readonly string _groupName;

        /// <summary>
        /// Looks the group up by SAM account name and throws through FindGroup when it is missing;
        /// Name takes DisplayName when set, else Name.
        /// </summary>
        public AlrilixAdGroup(DomainHelper domainHelper, string groupName)
        {
            _domainHelper = domainHelper;
            using (var context = _domainHelper.GetPrincipalContext(null, null))
            using (var group = FindGroup(context, IdentityType.SamAccountName, groupName))
            {
                _groupSid = group.Sid;
                _groupName = group.DisplayName ?? group.Name;
            }
        }

        /// <summary>
        /// Takes ownership of contextOverride: the using disposes it when the constructor finishes,
        /// so callers must not reuse that context afterwards. Only this lookup uses it; later
        /// operations still use the default context through WithGroup.
        /// </summary>
        public AlrilixAdGroup(DomainHelper domainHelper, string groupName, PrincipalContext contextOverride)
        {
            _domainHelper = domainHelper;
            using (contextOverride)
            using (GroupPrincipal group = FindGroup(contextOverride, IdentityType.SamAccountName, groupName))
            {
                _groupSid = group.Sid;
                _groupName = group.DisplayName ?? group.Name;
            }
        }

        /// <summary>
        /// The SID is stored before the lookup, but the lookup still runs and throws if no group
        /// has that SID, so no instance is created for an unknown SID.
        /// </summary>
        public AlrilixAdGroup(DomainHelper domainHelper, SecurityIdentifier sid)
        {
            _domainHelper = domainHelper;
            _groupSid = sid;

            using (var context = _domainHelper.GetPrincipalContext(null, null))
            using (GroupPrincipal group = FindGroup(context, IdentityType.Sid, sid.ToString()))
            {
                _groupName = group.DisplayName ?? group.Name;
            }
        }

        /// <summary>
        /// Resolves the well-known SID through DomainHelper, then follows the SID constructor's
        /// lookup and failure rules.
        /// </summary>
        public AlrilixAdGroup(DomainHelper domainHelper, WellKnownSidType wellKnownSidType)
            :this(domainHelper, domainHelper.GetWellKnownSid(wellKnownSidType))
        {
        }

        /// <summary>
        /// Reads the SID and name straight from an already-fetched principal without a directory
        /// query; the caller keeps ownership of group and may dispose it right after.
        /// </summary>
        public AlrilixAdGroup(DomainHelper domainHelper, GroupPrincipal group)
        {
            _domainHelper = domainHelper;
            _groupSid = group.Sid;
            _groupName = group.DisplayName ?? group.Name;
        }

        public string Name => _groupName;

        public SecurityIdentifier Sid => _groupSid;

        //==========================================================================================
        
        public void AddUser(string username, PrincipalContext userContext = null)
        {
            // The user is searched in userContext when one is given, while the group always comes
            // from the default context opened by WithGroup. The IsMemberOf check makes a repeated
            // add a no-op and avoids a needless Save.
            WithGroup((context, group) =>
            {
                using (var user = FindUser(userContext ?? context, username))
                {
                    if (user == null)
                    {
                        throw new ActiveDirectoryObjectNotFoundException($"User '{username}' could not be found.");
                    }
                    if (!user.IsMemberOf(group))
                    {
                        group.Members.Add(user);
                        group.Save();
                    }
                }
            });
        }

        /// <summary>
        /// Mirror of AddUser: a user that exists but is not a member leaves the group unchanged,
        /// while a user that cannot be found still throws.
        /// </summary>
        public void RemoveUser(string username, PrincipalContext userContext = null)
        {
            WithGroup((context, group) =>
            {
                using (var user = FindUser(userContext ?? context, username))
                {
                    if (user == null)
                    {
                        throw new ActiveDirectoryObjectNotFoundException(
                            $"User account '{username}' could not be found.");
                    }
                    if (user.IsMemberOf(group))
                    {
                        group.Members.Remove(user);
                        group.Save();
                    }
                }
            });
        }
        
        /// <summary>
        /// Same flow as AddUser, with the name resolved through FindComputer and its domain check
        /// and normalization.
        /// </summary>
        public void AddComputer(string computerName, PrincipalContext computerContext = null)
        {
            WithGroup((context, group) =>
            {
                using (var computer = FindComputer(computerContext ?? context, computerName))
                {
                    if (computer == null)
                    {
                        throw new ActiveDirectoryObjectNotFoundException(
                            $"Computer account '{computerName}' could not be found.");
                    }
                    if (!computer.IsMemberOf(group))
                    {
                        group.Members.Add(computer);
                        group.Save();
                    }
                }
            });
        }

        public void RemoveComputer(string computerName, PrincipalContext computerContext = null)
        {
            WithGroup((context, group) =>
            {
                using (var computer = FindComputer(computerContext ?? context, computerName))
                {
                    if (computer == null)
                    {
                        throw new ActiveDirectoryObjectNotFoundException(
                            $"Computer account '{computerName}' could not be found.");
                    }
                    if (computer.IsMemberOf(group))
                    {
                        group.Members.Remove(computer);
                        group.Save();
                    }
                }
            });
        }

        /// <summary>
        /// The account supplies its principal from the group's own context, so no separate context
        /// can be passed; membership is tested before adding.
        /// </summary>
        public void AddAccount(AlrilixAdAccount account)
        {
            WithGroup((context, group) =>
            {
                using (var principal = account.GetPrincipal(context))
                {
                    if (!principal.IsMemberOf(group))
                    {
                        group.Members.Add(principal);
                        group.Save();
                    }
                }
            });
        }

        public void RemoveAccount(AlrilixAdAccount account)
        {
            WithGroup((context, group) =>
            {
                using (var principal = account.GetPrincipal(context))
                {
                    if (principal.IsMemberOf(group))
                    {
                        group.Members.Remove(principal);
                        group.Save();
                    }
                }
            });
        }

        /// <summary>
        /// The child is found by its SID in the same context, so a child wrapper whose group was
        /// deleted makes FindGroup throw before anything is saved.
        /// </summary>
        public void AddGroup(AlrilixAdGroup childGroup)
        {
            WithGroup((context, group) =>
            {
                using (var principal = FindGroup(context, IdentityType.Sid, childGroup.Sid.ToString()))
                {
                    if (!principal.IsMemberOf(group))
                    {
                        group.Members.Add(principal);
                        group.Save();
                    }
                }
            });
        }

        /// <summary>
        /// Removing a child that is not nested is a no-op; a child that no longer exists still
        /// throws from FindGroup.
        /// </summary>
        public void RemoveGroup(AlrilixAdGroup childGroup)
        {
            WithGroup((context, group) =>
            {
                using (var principal = FindGroup(context, IdentityType.Sid, childGroup.Sid.ToString()))
                {
                    if (principal.IsMemberOf(group))
                    {
                        group.Members.Remove(principal);
                        group.Save();
                    }
                }
            });
        }

        /// <summary>
        /// Check if the account is directly a member of this group.
        /// </summary>
        public bool IsDirectMember(string account, bool userAccount = true)
        {
            // A missing account gives false rather than an exception, though FindUser and
            // FindComputer still throw for a name whose domain prefix differs from the primary
            // domain.
            return WithGroup((context, group) =>
            {
                using (var principal = userAccount ? (AuthenticablePrincipal)FindUser(context, account) : FindComputer(context, account))
                {
                    return (principal != null) && principal.IsMemberOf(group);
                }
            });
        }

        /// <summary>
        /// Check if the account is a member of this group, either directly or indirectly (member of a child group).
        /// </summary>
        public bool IsMember(string account, bool userAccount = true)
        {
            return WithGroup((context, group) =>
            {
                using (var authPrincipal = userAccount ? (AuthenticablePrincipal)FindUser(context, account) : FindComputer(context, account))
                {
                    if (authPrincipal != null)
                    {
                        var sid = group.Sid;
                        using (var directoryEntry = (DirectoryEntry)authPrincipal.GetUnderlyingObject())
                        {
                            // tokenGroups is a constructed attribute that is not loaded by
                            // default, so RefreshCache must request it explicitly. It holds the
                            // SIDs of the security groups the account belongs to, including
                            // through nesting, which is what makes this check indirect.
                            directoryEntry.RefreshCache(new[] { "tokenGroups" });

                            // Each value is a binary SID parsed from offset 0 and compared by
                            // value with the group SID, returning on the first match; no match, or
                            // an account that was not found, ends in false.
                            foreach (byte[] groupSid in directoryEntry.Properties["tokenGroups"])
                            {
                                var sidGroup = new SecurityIdentifier(groupSid, 0);
                                if (sidGroup.Equals(sid))
                                    return true;
                            }
                        }
                    }
                }

                return false;
            });
        }

        //==========================================================================================

        private UserPrincipal FindUser(PrincipalContext searchContext, string username)
        {
            // An @ marks a user principal name, which is searched as-is with no domain check.
            // Otherwise a domain prefix must match the primary domain's NetBIOS name, ignoring
            // case, and only the bare user name is searched by SAM account name.
            if (username.Contains("@"))
                return UserPrincipal.FindByIdentity(searchContext, IdentityType.UserPrincipalName, username);

            var domain = DomainHelper.ExtractDomainName(username);
            if (!string.IsNullOrEmpty(domain))
            {
                var primaryDomain = _domainHelper.GetDomainNetBiosName();
                if (!domain.Equals(primaryDomain, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Thrown for a mismatched prefix from every caller, removals and membership
                    // checks included.
                    throw new InvalidOperationException(
                        $"It is not possible to add the user '{username}' to domain '{primaryDomain}'.");
                }
            }

            var name = DomainHelper.ExtractUsername(username);
            return UserPrincipal.FindByIdentity(searchContext, IdentityType.SamAccountName, name);
        }

        /// <summary>
        /// Same domain-prefix rule as FindUser but without the UPN branch. The bare name goes
        /// through DomainHelper.NormalizeComputerName, and both forms are logged before the SAM
        /// account name search.
        /// </summary>
        private ComputerPrincipal FindComputer(PrincipalContext domainCtx, string computerName)
        {
            var domain = DomainHelper.ExtractDomainName(computerName);
            if (!string.IsNullOrEmpty(domain))
            {
                var primaryDomain = _domainHelper.GetDomainNetBiosName();
                if (!domain.Equals(primaryDomain, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new InvalidOperationException(
                        $"It is not possible to add the computer '{computerName}' to domain '{primaryDomain}'.");
                }
            }

            var name = DomainHelper.ExtractUsername(computerName);
            Logger.Info("Looking(6) for computers with the samaccountname '{0}' -> '{1}'", name, DomainHelper.NormalizeComputerName(name));
            return ComputerPrincipal.FindByIdentity(domainCtx, IdentityType.SamAccountName, DomainHelper.NormalizeComputerName(name));
        }

        /// <summary>
        /// Both overloads give the callback a default context and the group re-found by SID, and
        /// dispose them when the callback returns, so anything the callback derives from them must
        /// be used before then. A group deleted since construction makes FindGroup throw before the
        /// callback runs.
        /// </summary>
        private T WithGroup<T>(Func<PrincipalContext, GroupPrincipal, T> f)
        {
            using (var context = _domainHelper.GetPrincipalContext(null, null))
            using (GroupPrincipal group = FindGroup(context, IdentityType.Sid, _groupSid.ToString()))
            {
                return f(context, group);
            }
        }

        private void WithGroup(Action<PrincipalContext, GroupPrincipal> f)
        {
            using (var context = _domainHelper.GetPrincipalContext(null, null))
            using (GroupPrincipal group = FindGroup(context, IdentityType.Sid, _groupSid.ToString()))
            {
                f(context, group);
            }
        }

        /// <summary>
        /// Turns a null FindByIdentity result into ActiveDirectoryObjectNotFoundException naming
        /// the identifier, so callers never handle a null group.
        /// </summary>
        private GroupPrincipal FindGroup(PrincipalContext context, IdentityType idType, string id)
        {
            var group = GroupPrincipal.FindByIdentity(context, idType, id);
            if (group == null)
            {
                throw new ActiveDirectoryObjectNotFoundException($"Could not find group '{id}'.");
            }
            return group;
        }
    }
}
