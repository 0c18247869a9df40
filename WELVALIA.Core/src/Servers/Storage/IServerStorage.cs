/*
 * Persists stored servers by name, with listing, lookup, save and a bool-returning delete.
 */
using System.Collections.Generic;

namespace WELVALIA.Core.Servers.Storage
{
    public interface IServerStorage
    {
        IEnumerable<StoredServerSerializable> GetServers();
        StoredServerSerializable LoadServer(string name);
        void SaveServer(StoredServerSerializable server);
        bool DeleteServer(string name);
    }
}
