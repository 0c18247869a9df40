using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Servers.ServersFinder;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Installer.Shared.Utilities
{
    /// <summary>
    /// Authentication Servers already registered: found by DNS in Active Directory mode, and read
    /// from the given database in Database mode.
    /// </summary>
    public static class ServersUtil
    {
        public static List<Server> GetServers(IntegrationMode integrationMode, string dbType, string dbConnectionString)
        {
            IServersFinder finder = integrationMode == IntegrationMode.ActiveDirectory
                ? (IServersFinder)new ServersFinder_UsingDns()
                : new ServersFinder_UsingStorage(new StorageProvider(null, integrationMode, false, dbType, dbConnectionString));
            return finder.FindServers();
        }

        /// <summary>
        /// Servers register under the fully qualified name of their computer.
        /// </summary>
        public static bool IsCurrentComputer(IntegrationMode integrationMode, string hostname)
        {
            return string.Equals(hostname, NetworkProperties.FullyQualifiedDomainName, StringComparison.OrdinalIgnoreCase);
        }

        public static bool OtherServersExist(IntegrationMode integrationMode, string dbType, string dbConnectionString)
        {
            return GetServers(integrationMode, dbType, dbConnectionString).Any(s => !IsCurrentComputer(integrationMode, s.Hostname));
        }
    }
}
