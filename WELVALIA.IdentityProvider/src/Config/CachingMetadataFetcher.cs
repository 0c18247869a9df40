/*
 * Puts a disk cache in front of another metadata fetcher, with one file per URI named from a hash
 * of the URI. Fetch returns a cached file if it can read one, and when that file is more than a
 * minute old it starts a background refresh so that a later call gets newer content. With no
 * usable cached file, one caller per URI fetches and writes the file. Other callers for the same
 * URI wait on the urisBeingFetched monitor and then read the file that was written.
 * urisBeingFetched is both the set of URIs being fetched and the monitor, while cacheFilesLock
 * puts this instance's file reads and writes in a single order.
 */
using WELVALIA.Constants;
using WELVALIA.Utilities.NET4.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using NLog;
using System.Threading;
using System.Threading.Tasks;

namespace WELVALIA.IdentityProvider.Config
{
    public class CachingMetadataFetcher : IMetadataFetcher
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The wrapped fetcher, called only when the cache must be filled or refreshed.
        /// </summary>
        private IMetadataFetcher orig;
        /// <summary>
        /// Passed unchanged to EncryptedProtectedFile on every load and save, so files must be read
        /// with the same setting they were written with.
        /// </summary>
        private bool protect;
        /// <summary>
        /// Holds the URIs whose fetch is in progress, and is also the object that Monitor.Wait and
        /// PulseAll use for them.
        /// </summary>
        private ISet<string> urisBeingFetched = new HashSet<string>();
        private object cacheFilesLock = new object();

        public CachingMetadataFetcher(IMetadataFetcher orig, bool protect)
        {
            this.orig = orig;
            this.protect = protect;
        }

        public string Fetch(string uriString)
        {
            var cachedFileName = GetCachedFileName(uriString);
            Logger.Trace("Cached file name: {0}", cachedFileName);

            var cachedFilePath = Path.Combine(WELVALIAConstants.IdentityProviderMetadataCacheDir, cachedFileName);

            string result = null;

            // A file that exists but cannot be read is only logged; result stays null and the code
            // falls through to the no-cache path below.
            if (File.Exists(cachedFilePath))
            {
                Logger.Trace("Cached file exists");

                try
                {
                    Logger.Trace("Cached file reading started");
                    lock (cacheFilesLock)
                    {
                        result = EncryptedProtectedFile.Load(cachedFilePath, false, protect);
                    }
                    Logger.Trace("Cached file reading ended, {0} characters", result.Length);
                }
                catch (Exception ex)
                {
                    Logger.Warn(ex, "Cannot read file from cache: {0}", cachedFilePath);
                }
            }

            if (result != null)
            {
                var cachedFileWriteTimeUtc = File.GetLastWriteTimeUtc(cachedFilePath);
                // A file written two minutes ago is older than now minus one minute, so it is
                // refreshed; a file written thirty seconds ago is not.
                var maxAgeUtc = DateTime.UtcNow.Subtract(TimeSpan.FromMinutes(1));

                if (cachedFileWriteTimeUtc < maxAgeUtc)
                {
                    Logger.Trace("Cached file is old, fetching new file to be used next time");

                    // The refresh is not awaited, so this caller still gets the old content, and
                    // any error in the background task is not seen here.
                    Task.Run(() =>
                    {
                        RefreshCachedFile(cachedFilePath, uriString);
                    });
                }
            }
            else
            {
                Logger.Trace("Cached file does not exist");

                var iStart = false;
                // Only the first caller for a URI adds it to the set and fetches. Later callers
                // wait, and Monitor.Wait releases the lock while they do.
                lock (urisBeingFetched)
                {
                    if (urisBeingFetched.Contains(uriString))
                    {
                        // The loop checks again after each wake-up because PulseAll wakes every
                        // waiter, including waiters for other URIs.
                        while (urisBeingFetched.Contains(uriString))
                        {
                            Monitor.Wait(urisBeingFetched);
                        }
                    }
                    else
                    {
                        urisBeingFetched.Add(uriString);
                        iStart = true;
                    }
                }

                if (iStart)
                {
                    // The finally block removes the URI and wakes waiters even when the fetch
                    // throws; without it, waiting callers for this URI would block forever.
                    try
                    {
                        result = FetchWithWritingToCache(cachedFilePath, uriString);
                    }
                    finally
                    {
                        lock (urisBeingFetched)
                        {
                            urisBeingFetched.Remove(uriString);
                            Monitor.PulseAll(urisBeingFetched);
                        }
                    }
                }
                else
                {
                    // A waiting caller does not fetch by itself; it reads the file that the
                    // fetching caller wrote.
                    Logger.Trace("Cached file reading started");
                    lock (cacheFilesLock)
                    {
                        result = EncryptedProtectedFile.Load(cachedFilePath, false, protect);
                    }
                    Logger.Trace("Cached file reading ended, {0} characters", result.Length);
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike Fetch, this skips without waiting when the URI is already being fetched, because
        /// that fetch will write the file anyway.
        /// </summary>
        private void RefreshCachedFile(string cachedFilePath, string uriString)
        {
            bool iStart = false;
            lock (urisBeingFetched)
            {
                if (!urisBeingFetched.Contains(uriString))
                {
                    urisBeingFetched.Add(uriString);
                    iStart = true;
                }
            }

            if (iStart)
            {
                try
                {
                    FetchWithWritingToCache(cachedFilePath, uriString);
                }
                finally
                {
                    lock (urisBeingFetched)
                    {
                        urisBeingFetched.Remove(uriString);
                        Monitor.PulseAll(urisBeingFetched);
                    }
                }
            }
        }

        /// <summary>
        /// An exception from the wrapped fetcher propagates before anything is saved, so the old
        /// cache file, if any, stays in place.
        /// </summary>
        private string FetchWithWritingToCache(string cachedFilePath, string uriString)
        {
            var result = orig.Fetch(uriString);

            Logger.Trace("Writing to cache started");
            lock (cacheFilesLock)
            {
                EncryptedProtectedFile.Save(cachedFilePath, result, false, protect);
            }
            Logger.Trace("Writing to cache ended");

            return result;
        }

        /// <summary>
        /// The name is the SHA-512 of the UTF-8 URI in base64 with the padding cut off and with '+'
        /// and '/' changed to '-' and '_', then '_', then up to 64 characters of the URI. The
        /// 64-byte hash gives 88 base64 characters, 86 after trimming "==", so names are at most
        /// 151 characters long. The hash keeps names unique and the suffix keeps them readable.
        /// </summary>
        private static string GetCachedFileName(string uriString)
        {
            var resultBuilder = new StringBuilder();

            var uriStringBytes = Encoding.UTF8.GetBytes(uriString);
            byte[] hashBytes;
            using (var alg = new SHA512CryptoServiceProvider())
            {
                alg.TransformFinalBlock(uriStringBytes, 0, uriStringBytes.Length);
                hashBytes = alg.Hash;
            }
            resultBuilder.Append(Convert.ToBase64String(hashBytes).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
            resultBuilder.Append('_');

            var characterCount = 0;
            foreach (var c in uriString)
            {
                // Longer URIs are cut at 64 characters here, so two URIs with the same start
                // differ only in the hash part.
                if (characterCount == 64)
                {
                    break;
                }
                characterCount++;

                if ((c >= 'a' && c <= 'z')
                    || (c >= 'A' && c <= 'Z')
                    || (c >= '0' && c <= '9')
                    || c == '_'
                    || c == '-')
                {
                    resultBuilder.Append(c);
                }
                else
                {
                    resultBuilder.Append('_');
                }
            }

            return resultBuilder.ToString();
        }
    }
}
