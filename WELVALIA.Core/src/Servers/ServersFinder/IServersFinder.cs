/*
 * Discovers servers and returns them as a list.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities;
using WELVALIA.Core.Statistics;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data.SQLite;


namespace WELVALIA.Core.Servers.ServersFinder
{
    public interface IServersFinder
    {
        List<Server> FindServers();
    }
}
