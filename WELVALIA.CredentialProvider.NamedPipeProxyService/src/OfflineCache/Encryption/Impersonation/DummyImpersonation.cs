/*
 * Keeps a per-thread record of which user is being impersonated, without switching any real
 * Windows identity. Creating an instance registers the user name of the given credentials for the
 * current managed thread, and Dispose removes that entry. Construction and Dispose must therefore
 * run on the same thread, in pairs. GetCurrentImpersonatedUser reads the current thread's entry
 * from a static dictionary that all instances share, and every access locks on that dictionary.
 */
using System;
using System.Threading;
using System.Collections.Generic;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache.Encryption.Impersonation
{
    class DummyImpersonation : IImpersonation
    {
        private string userName;
        private static Dictionary<int, string> threadToImpersonatedUser = new Dictionary<int, string>();
        internal DummyImpersonation(ImpersonationCredentials credentials)
        {
            userName = credentials.UserKey.UserName;
            lock (threadToImpersonatedUser)
            {
                // A second instance on the same thread before the first is disposed throws, so
                // nested impersonation on one thread is rejected.
                if (threadToImpersonatedUser.ContainsKey(Thread.CurrentThread.ManagedThreadId))
                {
                    throw new Exception("Inconsistent impersonation data for threads (when adding)");
                }
                threadToImpersonatedUser.Add(Thread.CurrentThread.ManagedThreadId, userName);
            }
        }

        public void Dispose()
        {
            lock (threadToImpersonatedUser)
            {
                // Remove returns false when this thread has no entry, for example on a second
                // Dispose, and that case throws.
                if (!threadToImpersonatedUser.Remove(Thread.CurrentThread.ManagedThreadId))
                {
                    throw new Exception("Inconsistent impersonation data for threads (when removing)");
                }
            }
        }

        internal static string GetCurrentImpersonatedUser()
        {
            lock (threadToImpersonatedUser)
            {
                // The indexer throws KeyNotFoundException when the calling thread has no live
                // instance.
                return threadToImpersonatedUser[Thread.CurrentThread.ManagedThreadId];
            }
        }
    }
}
