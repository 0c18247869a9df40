/*
 * Provides per-key mutual exclusion. A named source keeps a set of the keys currently held.
 * Creating an ObjectsLock blocks until its key is absent from that set, then adds it, and Dispose
 * removes the key and wakes every waiter so each can recheck. ObjectsLocking builds keys for
 * users, hard tokens, mrk, ocs, realms and composite settings and takes them from process-wide
 * static sources, so callers such as SaveTokenKeys hold the lock in a using block. Each source has
 * its own set, so equal key values in different sources never block each other.
 */
using WELVALIA.Utilities.Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using WELVALIA.Utilities;
using NLog;

namespace WELVALIA.Core.Locking
{
    public static class ObjectsLocking
    {
        public static ObjectsLock LockUser(string username, RealmKey realm)
        {
            var key = new UserKey()
            {
                UserName = username,
                Realm = realm
            };
            return ObjectsLockSources.users.Lock(key);
        }

		public static ObjectsLock LockHardToken(string serialNumber)
		{
            return ObjectsLockSources.hardToken.Lock(serialNumber);
		}

        public static ObjectsLock LockMrk(string username, RealmKey realm)
        {
            var key = new UserKey()
            {
                UserName = username,
                Realm = realm
            };
            return ObjectsLockSources.mrk.Lock(key);
        }

        public static ObjectsLock LockOcs(string username, RealmKey realm)
        {
            var key = new UserKey()
            {
                UserName = username,
                Realm = realm
            };
            return ObjectsLockSources.ocs.Lock(key);
        }

        public static ObjectsLock LockRealm(RealmKey key)
        {
            return ObjectsLockSources.realm.Lock(key);
        }

        public static ObjectsLock LockJsonSettingsProviderCompositeSetting(string scope, string key)
        {
            // Scope and key are combined into one string by StringJoin, so the lock covers one
            // scope-and-key pair.
            return ObjectsLockSources.jsonSettingsProviderCompositeSetting.Lock(new StringJoin(',', '\\').Join(scope, key));
        }



    }


    public class ObjectsLockSource<T>
    {
        private String name;
        /// <summary>
        /// Every lock made from this source shares this set, and the set is also the monitor used
        /// for waiting and waking. Keys are compared with the set's default equality for their
        /// type.
        /// </summary>
        private HashSet<Object> lockedObjects = new HashSet<Object>();
        public ObjectsLockSource(String name)
        {
            this.name = name;
        }

        public ObjectsLock Lock(T key)
        {
            return new ObjectsLock(name, lockedObjects, key);
        }

    }

    internal class ObjectsLockSources
    {
        public static ObjectsLockSource<UserKey> users = new ObjectsLockSource<UserKey>("user");
        public static ObjectsLockSource<string> hardToken = new ObjectsLockSource<string>("hard_token");
        public static ObjectsLockSource<UserKey> mrk = new ObjectsLockSource<UserKey>("mrk");
        public static ObjectsLockSource<UserKey> ocs = new ObjectsLockSource<UserKey>("ocs");
        public static ObjectsLockSource<RealmKey> realm = new ObjectsLockSource<RealmKey>("realm");

        public static ObjectsLockSource<string> jsonSettingsProviderCompositeSetting = new ObjectsLockSource<string>("compositeSetting");
    }


    public class ObjectsLock : IDisposable
    {
        Object key;

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private string name;

        private HashSet<Object> lockedObjects;

        /// <summary>
        /// The constructor blocks until the key is free, so the lock is held as soon as
        /// construction returns. Nothing records the owning thread, so a thread that holds a key
        /// and asks for it again waits forever.
        /// </summary>
        public ObjectsLock(string name, HashSet<Object> lockedObjects, Object key)
        {
            this.name = name;
            this.lockedObjects = lockedObjects;
            this.key = key;
            Lock(key);
        }

        public void Dispose()
        {
            Unlock(key);
        }

        private void Lock(object key)
        {
            Logger.Trace("Lock, begin: {0}, {1}, {2}", System.Threading.Thread.CurrentThread.ManagedThreadId, name, key);
            lock (lockedObjects)
            {
                // Monitor.Wait releases the set's monitor while it waits. The loop rechecks after
                // each wake-up because PulseAll wakes every waiter but only one can add the key.
                while (lockedObjects.Contains(key))
                {
                    Monitor.Wait(lockedObjects);
                }
                lockedObjects.Add(key);
            }
            Logger.Trace("Lock, end: {0}, {1}, {2}", System.Threading.Thread.CurrentThread.ManagedThreadId, name, key);
        }

        private void Unlock(object key)
        {
            Logger.Trace("Unlock, begin: {0}, {1}, {2}", System.Threading.Thread.CurrentThread.ManagedThreadId, name, key);
            lock (lockedObjects)
            {
                lockedObjects.Remove(key);
                // PulseAll is used because waiters for different keys share one monitor, and a
                // single pulse could wake a thread that waits on another key.
                Monitor.PulseAll(lockedObjects);
            }
            Logger.Trace("Unlock, end: {0}, {1}, {2}", System.Threading.Thread.CurrentThread.ManagedThreadId, name, key);
        }
    }
}
