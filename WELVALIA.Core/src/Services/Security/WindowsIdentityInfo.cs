/*
 * Checks the Windows group membership of the caller of a WCF operation and turns the matching
 * Windows identity into a WindowsIdentityInfo record. Identities come from the "Identities"
 * property of the operation's authorization context, filtered to WindowsIdentity. Role checks
 * first use the token's groups through WindowsPrincipal; the named-role overload then falls back
 * to a directory query through DomainHelper and audits a failure. For LocalSystem or
 * NetworkService, the record describes the local computer's domain account instead, cached by
 * machine name for ten minutes.
 */
using WELVALIA.Utilities.Network;
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using System.Runtime.Caching;
using System.Security.Principal;
using System.ServiceModel;

namespace WELVALIA.Core.Services.Security
{
    /// <summary>
    /// Flat identity record: Sid is upper-cased, and FullName has the form DOMAIN\name, with
    /// DomainName and UserName as its two parts.
    /// </summary>
    public class WindowsIdentityInfo
    {
        public string FullName { get; set; }
        public string DomainName { get; set; }
        public string UserName { get; set; }
        public string Sid { get; set; }
    }
    public static class WindowsSecurityRoleCheck
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Process-wide cache keyed by computer name. Only the computer-account branch of
        /// CreateWindowsIdentityInfo reads or writes it.
        /// </summary>
        private static readonly ObjectCache Cache = new MemoryCache("ComputerNameToWindowsIdentityInfo", null);

        /// <summary>
        /// Returns null when there is no security context or no Identities entry. Otherwise it
        /// returns a lazy sequence that is re-evaluated on each enumeration. Non-Windows identities
        /// are dropped, so the sequence may be empty.
        /// </summary>
        private static IEnumerable<WindowsIdentity> GetIdentities(OperationContext operationContext)
        {
            Logger.Trace("Getting identities");
            var securityContext = operationContext.ServiceSecurityContext;
            if (securityContext == null)
            {
                Logger.Trace("No ServiceSecurityContext");
                return null;
            }

            if (!securityContext.AuthorizationContext.Properties.ContainsKey("Identities"))
            {
                Logger.Trace("No Identities key");
                return null;
            }

            // The cast expects the property to hold a List<IIdentity>; any other collection type
            // throws InvalidCastException.
            return ((List<IIdentity>)securityContext.AuthorizationContext.Properties["Identities"])
                .Select(identity => identity as WindowsIdentity)
                .Where(identity => identity != null);
        }

        /// <summary>
        /// SID-based check against the token's groups only, with no directory fallback. Null or
        /// empty identities give false.
        /// </summary>
        public static bool HasRole_WindowsSecurity(OperationContext operationContext, SecurityIdentifier roleSid)
        {
            var identities = GetIdentities(operationContext);
            if (identities == null)
            {
                Logger.Trace("Null identities retrieved");
                return false;
            }
            return identities.Select(identity => new WindowsPrincipal(identity))
                .Any(winp => winp.IsInRole(roleSid));
        }
        /// <summary>
        /// Returns the info of the first identity that holds the role by name. If none does, the
        /// first identity is checked directly against the directory, and a failed check is audited
        /// and yields null. Null therefore means either not authorized or no identities.
        /// </summary>
        public static WindowsIdentityInfo HasRole_WindowsSecurity(DomainHelper domainHelper, OperationContext operationContext, string role)
        {
            Logger.Trace("Checking Windows security for role: {0}", role);
            var identities = GetIdentities(operationContext);
            if (identities == null)
            {
                Logger.Trace("Null identities retrieved");
                return null;
            }
            // Count() enumerates the lazy sequence, and FirstOrDefault and First enumerate it
            // again.
            if (identities.Count() == 0)
            {
                Logger.Trace("No identities retrieved");
                return null;
            }
            WindowsIdentity authenticatedIdentity
                = identities
                    .FirstOrDefault(identity => new WindowsPrincipal(identity).IsInRole(role));
            if (authenticatedIdentity == null)
            {
                Logger.Trace("Authenticated identity not found");
                // Only the first identity gets the directory fallback; other identities that
                // failed the token check are not queried.
                var identity = identities.First();
                Logger.Debug("Custom Authorization failure for user {0} (required group = \"{1}\").  Querying directly against AD...", identity.Name, role);

                if (!domainHelper.VerifyGroupMembership(
                    identity.Name,
                    role))
                {
                    Logger.Error("Authorization failed.  User {0} is not a member of the {1} group.", identity.Name, role);
                    AuditLog.AuditEvent(AuditEvent.EndpointAuthorization, null, System.Diagnostics.EventLogEntryType.FailureAudit, identity, AuditReason.NoReason, null, null);
                    return null;
                }
                Logger.Debug(@"Custom Authorization successful.");
                return CreateWindowsIdentityInfo(identity, domainHelper);
            }
            return CreateWindowsIdentityInfo(authenticatedIdentity, domainHelper);
        }

        /// <summary>
        /// Returns the info of the first Windows identity without any role check, or null when
        /// there are none.
        /// </summary>
        public static WindowsIdentityInfo GetUnathorizedWindowsIdentity(DomainHelper domainHelper, OperationContext operationContext)
        {
            Logger.Trace("Getting unauthorized Windows identity");
            var identities = GetIdentities(operationContext);
            if (identities == null)
            {
                Logger.Trace("Null identities retrieved");
                return null;
            }
            if (identities.Count() == 0)
            {
                Logger.Trace("No identities retrieved");
                return null;
            }
            return CreateWindowsIdentityInfo(identities.First(), domainHelper);
        }

        /// <summary>
        /// LocalSystem and NetworkService act on the network as the computer account, so for them
        /// the record describes the local machine's domain account rather than the service
        /// identity.
        /// </summary>
        private static WindowsIdentityInfo CreateWindowsIdentityInfo(WindowsIdentity identity, DomainHelper domainHelper)
        {
            Logger.Trace("Creating Windows identity info");
            var identitySid = identity.User;
            if (new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).Equals(identitySid)
                || new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null).Equals(identitySid))
            {
                Logger.Trace("SID {0} is local system / network service, trying to get computer SID", identitySid);
                var localSystemComputerName = System.Environment.MachineName;
                // A cache hit returns the same instance to every caller until ten minutes after it
                // was stored.
                var cachedComputer = Cache.Get(localSystemComputerName) as WindowsIdentityInfo;
                if (cachedComputer != null)
                {
                    Logger.Trace("Current computer WindowsIdentityInfo found in cache");
                    return cachedComputer;
                }
                Logger.Trace("Current computer WindowsIdentityInfo not found in cache");
                var computerAccount = new AlrilixAdComputerAccount(domainHelper, DomainHelper.NormalizeComputerName(localSystemComputerName));
                // Both the principal context and the computer principal are disposed after the
                // fields are copied out, so the returned record holds only strings.
                using (var computerContext = domainHelper.GetPrincipalContext(null, null))
                using (var computerPrincipal = computerAccount.GetPrincipal(computerContext))
                {
                    var computerIdentityInfo = new WindowsIdentityInfo
                    {
                        FullName = computerPrincipal.Context.Name + "\\" + computerPrincipal.SamAccountName,
                        DomainName = computerPrincipal.Context.Name,
                        UserName = computerPrincipal.SamAccountName,
                        Sid = computerPrincipal.Sid.ToString().ToUpperInvariant()
                    };
                    // Absolute expiry, ten minutes after the moment of storing.
                    Cache.Set(localSystemComputerName, computerIdentityInfo, DateTime.Now.AddMinutes(10), null);
                    return computerIdentityInfo;
                }
            }
            var identityInfo = new WindowsIdentityInfo();
            identityInfo.FullName = identity.Name;
            // Splits on the backslash: "CORP\svc" gives CORP and svc. A name without a backslash
            // yields the whole name for both fields.
            identityInfo.DomainName = identity.Name.Split('\\').First();
            identityInfo.UserName = identity.Name.Split('\\').Last();
            // The SID is upper-cased here as in the computer-account branch, so both kinds of
            // record use the same casing.
            identityInfo.Sid = identity.User.ToString().ToUpperInvariant();
            return identityInfo;
        }
    }
}
