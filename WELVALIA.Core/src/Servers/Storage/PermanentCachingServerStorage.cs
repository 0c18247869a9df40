/*
 * Wraps another IServerStorage with an in-memory dictionary keyed by hostname, filled once in the
 * constructor. Reads come from the dictionary under a read lock, returning deep copies when
 * useCopy is set. Writes go to the underlying storage first and then update the dictionary under
 * the write lock. Any cache error, or a load count mismatch, calls UnloadCache, which sets
 * _forceUseUnderlyingStorage and drops the dictionary. Nothing in this class clears that flag, so
 * from then on every call goes straight to the underlying storage.
 */
using Force.DeepCloner;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace WELVALIA.Core.Servers.Storage
{
    /// <summary>
    /// Reads all records at init and stores them in memory.
    /// DOESN'T CONTROL THAT ONLY ONE INSTANCE IS INITIALIZED
    /// </summary>
    public class PermanentCachingServerStorage : PermanentCachingBase, IServerStorage
    {
        private readonly IServerStorage _underlyingStorage;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The lock is static, so all instances share it even though each instance has its own
        /// dictionary.
        /// </summary>
        private static ReaderWriterLockSlim _rwLockServers = new ReaderWriterLockSlim();

        /// <summary>
        /// Null after UnloadCache, and it is reached only while _forceUseUnderlyingStorage is
        /// false.
        /// </summary>
        private ConcurrentDictionary<string, StoredServerSerializable> _servers = new ConcurrentDictionary<string, StoredServerSerializable>();

        public PermanentCachingServerStorage(IServerStorage underlyingStorage)
        {
            _underlyingStorage = underlyingStorage;
            LoadServers();
        }

        private void UnloadCache()
        {
            // The flag and the null dictionary are set together under the write lock, so a reader
            // holding the read lock never sees one without the other.
            WithWriteLock(_rwLockServers, () =>
            {
                _forceUseUnderlyingStorage = true;
                _servers = null;
            });
            Logger.Error("Error occured in PermanentCachingStorage, using DB connection only (ServerStorage)");
        }

        private void LoadServers()
        {
            bool unloadCache = false;

            WithWriteLock(_rwLockServers, () =>
            {
                try
                {
                    var servers = _underlyingStorage.GetServers();
                    foreach (var server in servers)
                    {
                        _servers.TryAdd(server.Hostname, server);
                    }

                    // Duplicate hostnames make TryAdd fail: three records with two sharing a
                    // hostname leave two entries against a count of three, and the cache is turned
                    // off.
                    if (_servers.Count != servers.Count())
                        unloadCache = true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                    unloadCache = true;
                }
            });

            // UnloadCache takes the same lock itself, so it is called only after the locked block
            // has ended.
            if (unloadCache)
            {
                UnloadCache();
            }
        }

        public IEnumerable<StoredServerSerializable> GetServers()
        {
            if (!_forceUseUnderlyingStorage)
            {
                try
                {
                    return this.WithReadLock<List<StoredServerSerializable>>(_rwLockServers, () =>
                    {
                        // Without useCopy, callers get the cached objects themselves, and changes
                        // they make show up in later reads.
                        return useCopy ? _servers.Values.ToList().DeepClone() : _servers.Values.ToList();
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                    // After an error the method falls through to the underlying storage, so the
                    // caller still gets a result.
                    UnloadCache();
                }
            }
            return _underlyingStorage.GetServers();
        }

        public StoredServerSerializable LoadServer(string name)
        {
            if (!_forceUseUnderlyingStorage)
            {
                try
                {
                    return this.WithReadLock<StoredServerSerializable>(_rwLockServers, () =>
                    {
                        StoredServerSerializable server;
                        // A name missing from the cache returns null without consulting the
                        // underlying storage.
                        if (_servers.TryGetValue(name, out server))
                        {
                            return useCopy ? server.DeepClone() : server;
                        }
                        else
                            return null;
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                    UnloadCache();
                }
            }
            return _underlyingStorage.LoadServer(name);
        }

        public void SaveServer(StoredServerSerializable server)
        {
            bool unloadCache = false;

            if (!_forceUseUnderlyingStorage)
            {
                // The underlying save sits inside the lock but outside the try, so its exception
                // propagates and leaves the cache unchanged. Only a dictionary failure turns the
                // cache off.
                WithWriteLock(_rwLockServers, () =>
                {
                    // Update in underlying storage first
                    _underlyingStorage.SaveServer(server);

                    try
                    {
                        // Stores the caller's own object, keyed by Hostname as in LoadServers.
                        _servers.AddOrUpdate(server.Hostname, server, (key, oldValue) => { return server; });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                        unloadCache = true;
                    }
                });
                if (unloadCache)
                {
                    UnloadCache();
                }
            }
            else
            {
                // Update in underlying storage
                _underlyingStorage.SaveServer(server);
            }
        }

        public bool DeleteServer(string name)
        {
            bool unloadCache = false;

            if (!_forceUseUnderlyingStorage)
            {
                // Delete first from underlying to prevent removal of a record always when
                // an error occurs - not to remove
                // If an error occurs here, Excepion should be thrown
                var res = _underlyingStorage.DeleteServer(name);

                WithWriteLock(_rwLockServers, () =>
                {
                    try
                    {
                        StoredServerSerializable server;
                        var suc = _servers.TryRemove(name, out server);
                        // A name that was not cached also turns the cache off, even when the
                        // underlying delete succeeded.
                        if (!suc)
                        {
                            unloadCache = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error occured, turning off cache, " + GetCaller() + ".");
                        unloadCache = true;
                    }
                });
                if (unloadCache)
                {
                    UnloadCache();
                }

                // The result comes from the underlying storage, whatever happened to the cache.
                return res;
            }
            else
            {
                // Delete from the underlying storage
                return _underlyingStorage.DeleteServer(name);
            }
        }
    }
}
