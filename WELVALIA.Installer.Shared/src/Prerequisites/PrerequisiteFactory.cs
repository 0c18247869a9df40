/*
 * Holds one shared instance of each registered prerequisite check, keyed by its exact runtime
 * type, and hands them out through Get<T>. The static constructor builds and registers all of them
 * once, passing a single DomainHelper to the checks that query the domain; after that the
 * dictionary is only read. Because instances are shared, state set on a check through its setters,
 * such as a port or a proxy value, persists for later callers of Get<T>.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Installer.Shared.Prerequisites.WebApps;
using WELVALIA.Installer.Shared.Tasks;
using WELVALIA.Utilities.Network;
using DuplicateNameException = System.Data.DuplicateNameException;

namespace WELVALIA.Installer.Shared.Prerequisites
{
    public static class PrerequisiteFactory
    {
        /// <summary>
        /// Keys come from GetType(), so a lookup by a base type such as PortNotInUsePrereq or
        /// CorePortNotInUsePrereq finds nothing and throws.
        /// </summary>
        private static readonly Dictionary<Type, ITask> Prerequisites = new Dictionary<Type, ITask>();
        /// <summary>
        /// Registration order has no effect on lookup, but each concrete type may appear only once.
        /// </summary>
        static PrerequisiteFactory()
        {
            // A single helper object shared by every domain-related check below.
            var domainHelper = new DomainHelper();

            Register(new DomainMemberPrereq());
            Register(new DomainAdminPrereq(domainHelper));
            Register(new DomainAdminPrereq_Uninstall(domainHelper));
            Register(new ElevatedProcessPrereq_ElevationPossible());
            Register(new ElevatedProcessPrereq_ReallyElevatedNow());
            Register(new SystemConnectivityPrereq());
            Register(new PingCorePrereq());
            Register(new ActiveDirectoryDnsPrereq(domainHelper));
            Register(new ActiveDirectoryDnsPrereq_Uninstall(domainHelper));
            Register(new DotNet40FullPrereq());
            Register(new DotNet45FullPrereq());
            Register(new DotNet462FullPrereq());
            Register(new FIDODotNet472FullPrereq());
            Register(new DomainFunctionalLevelPrereq(domainHelper));
            Register(new SchemaAdminPrereq(domainHelper));
            Register(new SchemaAdminPrereq_Uninstall(domainHelper));
            Register(new FunctionalSchemaMasterPrereq(domainHelper));
            Register(new FunctionalSchemaMasterPrereq_Uninstall(domainHelper));
            Register(new HealthyReplicationPrereq(domainHelper));
            Register(new HealthyReplicationPrereq_Uninstall(domainHelper));
            Register(new RsatPrereq());
            Register(new Win10OrServer2012R2OrLaterPrerequisite());
            Register(new OsBitness64Prereq());
            // The API and domain port checks are distinct types, so both can be registered even
            // though they share a base class.
            Register(new CorePortNotInUsePrereq_Api());
            Register(new CorePortNotInUsePrereq_Domain());
            Register(new RadiusPortNotInUsePrereq());
            Register(new RemoteDesktopEnabledPrereq());
            Register(new ADOwaPrerequisite(domainHelper));

            Register(new ADDynamicsPrereq(domainHelper));

            Register(new ADRemoteDesktopWebPrereq(domainHelper));

            Register(new ADRemoteWebAccessPrereq(domainHelper));

            Register(new NonADOwaPrerequisite(domainHelper));

            Register(new NonADDynamicsPrereq(domainHelper));

            Register(new NonADRemoteDesktopWebPrereq(domainHelper));

            Register(new NonADRemoteWebAccessPrereq(domainHelper));

            Register(new SharePointPrereq());
            Register(new ADFSServicePrereq());
            Register(new PowerShellAvailabilityPrereq());
            Register(new ADFS3PowerShellCommandPrereq());
            Register(new ADContainersLocationPrereq(domainHelper));
            Register(new LogOnAsServicePrereq());
            Register(new LogOnAsServicePrereq_Uninstall());
            Register(new ValidComputerNamePrereq());
            Register(new VerifyInvitationPrereq());
            Register(new ManagementToolsNotAvailablePrereq());
            Register(new CannotChangeCorePrereq());
            Register(new OtherCoresDataCompatibilityPrereq_Ad());
            Register(new OtherCoresDataCompatibilityPrereq_Standalone());
            Register(new WindowsLoginRestartNeededPrereq());
            Register(new CoreRestartNeededPrereq());
            Register(new CoreIpAddressPrereq());
            Register(new ElasticsearchInfoPrereq());
            Register(new ElasticsearchJavaPrereq());
            Register(new ElasticsearchNotPresentPrereq());
            Register(new ElasticsearchRamPrereq());
            Register(new DeactivateLicensePrereq());
            Register(new Iis7Prereq());
            Register(new Iis7AspNetPrereq());
            Register(new IdentityProviderIisInfoPrereq());
            Register(new DatabaseConnectionPrereq());
        }

        /// <summary>
        /// Throws NotImplementedException for an unregistered type; the cast cannot fail because
        /// each entry's key is the type of its own value.
        /// </summary>
        public static T Get<T>() where T : ITask
        {
            Type type = typeof(T);

            if (!Prerequisites.ContainsKey(type))
            {
                throw new NotImplementedException(string.Format("No prerequisite type {0} has been registered.", type));
            }

            return (T) Prerequisites[type];
        }

        /// <summary>
        /// A duplicate throws DuplicateNameException; raised inside the static constructor, it
        /// surfaces as TypeInitializationException and leaves the factory unusable for the rest of
        /// the process.
        /// </summary>
        private static void Register(ITask prerequisite)
        {
            Type type = prerequisite.GetType();

            if (Prerequisites.ContainsKey(type))
            {
                throw new DuplicateNameException(string.Format("Prerequisite type {0} already registered.", type));
            }

            Prerequisites.Add(type, prerequisite);
        }
    }
}
