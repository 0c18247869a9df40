/*
 * Finds a certificate by thumbprint in the personal store, first for the local machine and then
 * for the current user, and accepts it only if it has a private key. Certificates that were found
 * are kept in a dictionary keyed by the thumbprint string, and a thumbprint that matches nothing
 * throws.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace WELVALIA.IdentityProvider.Config
{
    public class CertificatesLoaderWithCache
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private Dictionary<string, X509Certificate2> cached = new Dictionary<string, X509Certificate2>();

        /// <summary>
        /// A cache hit returns the same instance each time. On a miss the store is read outside the
        /// lock, so two threads missing on the same thumbprint can both load it, and the later one
        /// overwrites the entry.
        /// </summary>
        public X509Certificate2 LoadCertificateWithCaching(string hash)
        {
            lock (cached)
            {
                X509Certificate2 result = null;
                if (cached.TryGetValue(hash, out result))
                {
                    Logger.Trace("Found in cache: {0}", hash);
                    return result;
                }
            }

            Logger.Trace("Not found in cache: {0}", hash);

            var result2 = LoadCertificate(hash);

            if (result2 != null)
            {
                Logger.Trace("Adding to cache cache: {0}", hash);
                lock (cached)
                {
                    cached[hash] = result2;
                }
            }

            return result2;
        }

        /// <summary>
        /// LocalMachine is searched first, so a certificate in both stores comes from LocalMachine;
        /// one found there without a private key falls through to CurrentUser.
        /// </summary>
        private X509Certificate2 LoadCertificate(string hash)
        {
            Logger.Trace("Loading certificate by hash: {0}", hash);

            var result = LoadCertificateFrom(StoreLocation.LocalMachine, hash);
            if (result != null)
            {
                return result;
            }

            var result2 = LoadCertificateFrom(StoreLocation.CurrentUser, hash);
            if (result2 != null)
            {
                return result2;
            }

            Logger.Error("Certificate not found: {0}", hash);
            throw new Exception("Certificate not found: " + hash);
        }

        private X509Certificate2 LoadCertificateFrom(StoreLocation storeLocation, string hash)
        {
            Logger.Trace("Getting certificate in {0}: {1}", storeLocation, hash);

            using (var store = new X509Store(StoreName.My, storeLocation))
            {
                store.Open(OpenFlags.ReadOnly);

                // validOnly is false, so expired or untrusted certificates are returned as well,
                // and SingleOrDefault throws if a store has more than one match.
                var result = store.Certificates.Find(X509FindType.FindByThumbprint, hash, false).Cast<X509Certificate2>().SingleOrDefault();
                if (result != null)
                {
                    // A certificate without a private key counts as not found, because callers use
                    // these certificates for signing and decryption.
                    if (!result.HasPrivateKey)
                    {
                        Logger.Warn("Certificate does not have private key");
                        result = null;
                    }
                }

                return result;
            }
        }
    }
}
