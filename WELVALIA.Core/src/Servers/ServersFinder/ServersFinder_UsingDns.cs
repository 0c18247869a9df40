/*
 * Returns the server list from a health query made through Connector, using a core connection
 * config, a fresh process id and null as the third argument.
 */
using WELVALIA.Utilities;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Connector;
using WELVALIA.Services.Connector.ConnectionConfig;

namespace WELVALIA.Core.Servers.ServersFinder
{
    public class ServersFinder_UsingDns : IServersFinder
    {
        public List<Server> FindServers()
        {
            return Connector.GetServersHealth(
                   ConfigCreator.CreateForCore(),
                   ProcessId.CreateProcessId(),
                   null);
        }
    }
}
