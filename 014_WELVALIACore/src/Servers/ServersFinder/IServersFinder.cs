using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Shared.Helpers;
using WELVALIA.Services.Shared.Xml;
using WELVALIA.Utilities;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Version;
using WELVALIA.Utilities.LogWrapper;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data.SQLite;
using WELVALIA.Core.ServersSettings;


namespace WELVALIA.Core.Servers.ServersFinder
{
    /// <summary>
    /// Finds other servers that can be reached.
    /// </summary>
    public interface IServersFinder
    {
        /// <summary>
        /// Returns a list of the servers found.
        /// </summary>
        List<Server> FindServers();
    }
}
