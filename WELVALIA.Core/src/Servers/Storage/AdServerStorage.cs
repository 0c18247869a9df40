/*
 * Implements the server storage interface, but each of its four operations writes a trace message
 * and then throws NotImplementedException. Per its log text, in AD mode servers come from DNS
 * instead of being stored.
 */
using System;
using System.Collections.Generic;
using NLog;

namespace WELVALIA.Core.Servers.Storage
{
    public class AdServerStorage : IServerStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public IEnumerable<StoredServerSerializable> GetServers()
        {
            StorageNotUsed();
            return null;
        }

        public StoredServerSerializable LoadServer(string name)
        {
            StorageNotUsed();
            return null;
        }

        public void SaveServer(StoredServerSerializable server)
        {
            StorageNotUsed();
        }

        public bool DeleteServer(string name)
        {
            StorageNotUsed();
            return false;
        }

        /// <summary>
        /// Shared by every member. Because it always throws, callers get the exception rather than
        /// the null or false written after the call.
        /// </summary>
        private static void StorageNotUsed()
        {
            Logger.Trace("AdServerStorage called, but it AD mode, we still get servers from DNS (instead of explicitly storing them");
            throw new NotImplementedException();
        }
    }
}
