/*
 * Persists each server as a JSON string in the Details column of a Servers row, and the Name
 * column holds the server's hostname. Every method opens its own database context with read or
 * write access and disposes it before returning. GetServers, LoadServer and SaveServer convert
 * between those JSON strings and StoredServerSerializable objects, while DeleteServer removes rows
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities.Network;
using Newtonsoft.Json;

namespace WELVALIA.Core.Servers.Storage
{
    class DatabaseServerStorage : IServerStorage
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private IStorageWrapper _storageWrapper;

        public DatabaseServerStorage(IStorageWrapper storageWrapper)
        {
            _storageWrapper = storageWrapper;
            Logger.Debug("DatabaseServerStorage instantiated");
        }

        public IEnumerable<StoredServerSerializable> GetServers()
        {
            List<string> serverEntries = new List<string>();

            using (var storageContext = _storageWrapper.GetDbContext(ContextForEntity.Servers, StorageAccessType.Read))
            {
                // Only the raw JSON strings are loaded while the context is open. Deserialization
                // below runs lazily after the context is disposed and repeats on each enumeration
                // of the result.
                serverEntries = storageContext.Servers.Select(s => s.Details).ToList();
            }

            return serverEntries.Select(JsonConvert.DeserializeObject<StoredServerSerializable>);
        }

        public StoredServerSerializable LoadServer(string name)
        {
            ServerEntry entity = null;

            using (var storageContext = _storageWrapper.GetDbContext(ContextForEntity.Servers, StorageAccessType.Read))
            {
                // Takes the first row with a matching name, and the method returns null when none
                // exists.
                entity = storageContext.Servers.Where(s => s.Name.Equals(name)).FirstOrDefault();
            }

            if (entity != null)
                return JsonConvert.DeserializeObject<StoredServerSerializable>(entity.Details);
            return null;
        }

        public void SaveServer(StoredServerSerializable server)
        {
            string serializedServer = JsonConvert.SerializeObject(server);

            using (var storageContext = _storageWrapper.GetDbContext(ContextForEntity.Servers, StorageAccessType.Write))
            {
                // Works as an upsert keyed by Hostname: an existing row gets new Details,
                // otherwise a new row is added, and both are saved in one SaveChanges.
                ServerEntry entity = storageContext.Servers.Where(s => s.Name.Equals(server.Hostname)).FirstOrDefault();
                if (entity != null)
                    entity.Details = serializedServer;
                else
                {
                    entity = new ServerEntry()
                    {
                        Name = server.Hostname,
                        Details = serializedServer
                    };
                    storageContext.Servers.Add(entity);
                }
                storageContext.SaveChanges();
            }
        }

        public bool DeleteServer(string name)
        {
            using (var storageContext = _storageWrapper.GetDbContext(ContextForEntity.Servers, StorageAccessType.Write))
            {
                var entitiesToRemove = storageContext.Servers.Where(r => r.Name.Equals(name));

                var entitiesCount = entitiesToRemove.Count();
                // Every row with the name is removed, not just one, and a warning is logged when
                // there are duplicates.
                if (entitiesCount > 1)
                {
                    Logger.Warn("Deleted more servers ({0}) with the same name: {1}", entitiesCount, name);
                }

                storageContext.Servers.RemoveRange(entitiesToRemove);
                storageContext.SaveChanges();

                // Returns true whether or not any row matched.
                return true;
            }
        }
    }

}
