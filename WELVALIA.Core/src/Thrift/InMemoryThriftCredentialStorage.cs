/*
 * Holds at most one server identity in memory for the thrift provisioning service, with nothing
 * persisted. Save replaces it, Clear resets it to None and Load returns the current value, all
 * under one shared lock.
 */
using System.IO;
using WELVALIA.Core.Thrift.Api;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.Thrift
{
    public class InMemoryThriftCredentialStorage : IThriftProvisionServiceCredentialStorage
    {
        private Option<ServerIdentity>  _serverId = new None<ServerIdentity>();
        private object _lock = new object();

        public void Save(ServerIdentity serverIdentity)
        {
            lock(_lock)
                _serverId = Option.Create(serverIdentity);
        }

        public Option<ServerIdentity> Load()
        {
            lock (_lock)
                return _serverId;
        }


        public void Clear()
        {
            lock (_lock)
                _serverId = new None<ServerIdentity>();
        }
    }
}
