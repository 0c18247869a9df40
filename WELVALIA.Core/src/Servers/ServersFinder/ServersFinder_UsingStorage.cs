/*
 * Builds the server list from records in storage, with no network check. A server counts as in
 * error when its LastActive is more than five minutes old in UTC. Only the record whose hostname
 * matches this machine's fully qualified domain name is marked active and cannot be deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Utilities.Network;

namespace WELVALIA.Core.Servers.ServersFinder
{
    public class ServersFinder_UsingStorage : IServersFinder
    {
        private IStorageProvider storageProvider;

        public ServersFinder_UsingStorage(IStorageProvider storageProvider)
        {
            this.storageProvider = storageProvider;
        }

        public List<Server> FindServers()
        {
            return storageProvider.Get().servers
                .GetServers()
                .Select(s => {
                    //
                    // Evaluate just by LastActive and hostname for now
                    // - should be fine for any use cases
                    //

                    var isInactive = s.LastActive < DateTime.UtcNow - TimeSpan.FromMinutes(5);
                    // Activity and error are set independently, so this host's own record can be
                    // active and in error at once, for example when its LastActive is six minutes
                    // old.
                    var isCore = s.Hostname == NetworkProperties.FullyQualifiedDomainName;

                    return new Server()
                    {
                        Hostname = s.Hostname,
                        Port = s.Port,
                        Version = s.Version,
                        DataCompatibility = s.DataCompatibility,

                        IsActive = isCore,
                        HasError = isInactive,
                        ErrorMessage = isInactive? "The server is not running." : null,

                        CanBeDeleted = !isCore,
                    };
                })
                .ToList();
        }
    }
}
