/*
 * Merges FIDO signature counters reported from offline use back into a user's stored credentials.
 * Under the user lock, it loads the user and compares every reported credential with every stored
 * one. A stored counter is raised to the reported value when the origin and descriptor id match
 * and the reported counter is higher. The user is saved, as a copy carrying the modified
 * credentials, only when at least one counter changed.
 */
using System.Collections.Generic;
using System.Linq;
using WELVALIA.Core.Locking;
using WELVALIA.Core.Storage;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.Offline
{
    public class OfflineFidoSynchronizer : IOfflineFidoSynchronizer
    {
        private readonly IStorageProvider _storage;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public OfflineFidoSynchronizer(IStorageProvider storage)
        {
            _storage = storage;
        }

        public void Synchronize(RealmKey realm, string username, List<WELVALIA.Services.Interfaces.Fido.FidoCredential> offlineFido)
        {
            // A null or empty list returns before any lock is taken or storage is read.
            if (offlineFido == null || offlineFido.Count == 0)
            {
                return;
            }

            // The lock spans load, compare and save, so other callers using the same user lock
            // cannot change this user between the read and the write.
            using (ObjectsLocking.LockUser(username, realm))
            {
                var realStorage = _storage.Get();
                var user = realStorage.userStorage.GetUser(realm, username).GetOrElseThrow<WELVALIA.Services.Interfaces.Exceptions.WelvaliaUserNotFoundException>();
                
                Logger.Trace("Trying to synchronize fido with offline for user '{0}'.", LogStrings.UserAndRealm(username, realm));

                var somethingUpdated = false;
                var credentials = user.Credentials;

                if (credentials?.FIDO.Value?.Credentials != null)
                {
                    foreach (var offlineFut in offlineFido)
                    {
                        foreach (var localStoredFido in credentials.FIDO.Value.Credentials)
                        {
                            // Descriptor ids are byte arrays compared element by element with
                            // SequenceEqual, not by reference.
                            var isMatchingId = offlineFut.Origin.Equals(localStoredFido.Origin)
                                && offlineFut.Descriptor.Id.SequenceEqual(localStoredFido.Descriptor.Id);

                            // Counters only move forward. With a stored 10 and a reported 15, the
                            // stored value becomes 15; with a reported 8, it stays 10.
                            if (isMatchingId && offlineFut.SignatureCounter > localStoredFido.SignatureCounter)
                            {
                                // The credential object inside user.Credentials is modified in
                                // place; that same Credentials object is then attached to the copy
                                // that gets saved.
                                localStoredFido.SignatureCounter = offlineFut.SignatureCounter;
                                somethingUpdated = true;
                            }
                        }
                    }
                }

                if (somethingUpdated)
                {
                    // The save happens only when somethingUpdated is set, so a call that changes
                    // nothing writes nothing.
                    var copy = user.Copy();
                    copy.Credentials = credentials;

                    realStorage.userStorage.SaveUser(copy, false);

                    Logger.Debug("Fido successfully synchronized with offline.");
                }
            }
        }
    }
}
