/*
 * Wraps a cache operation so that a failure is recorded in a WarningsCollector before the
 * exception is rethrown with throw, keeping its original stack trace.
 */
using WELVALIA.CredentialProvider.NamedPipeProxyService.Services;
using System;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService.OfflineCache
{
    class OfflineCacheErrorHandling
    {
        /// <summary>
        /// A CacheNotLoadedException records both CACHE_INITIALIZATION and the caller's fail value;
        /// any other exception records only fail. The specific catch must precede the general one.
        /// </summary>
        internal static T WithWarningsCollecting<T>(WarningsCollector warningsCollector, WarningFails fail, Func<T> f)
        {
            try
            {
                return f();
            }
            catch (OfflineOtpCache.CacheNotLoadedException)
            {
                HandleNotLoadedException(warningsCollector, fail);
                throw;
            }
            catch (Exception)
            {
                HandleOtherException(warningsCollector, fail);
                throw;
            }
        }

        /// <summary>
        /// Same handling for operations that return no value.
        /// </summary>
        internal static void WithWarningsCollecting(WarningsCollector warningsCollector, WarningFails fail, Action f)
        {
            try
            {
                f();
            }
            catch (OfflineOtpCache.CacheNotLoadedException)
            {
                HandleNotLoadedException(warningsCollector, fail);
                throw;
            }
            catch (Exception)
            {
                HandleOtherException(warningsCollector, fail);
                throw;
            }
        }

        private static void HandleNotLoadedException(WarningsCollector warningsCollector, WarningFails fail)
        {
            // A null collector records nothing; the exception is still rethrown by the caller.
            if (warningsCollector != null)
            {
                warningsCollector.AddFail(WarningFails.CACHE_INITIALIZATION);
                warningsCollector.AddFail(fail);
            }
        }

        private static void HandleOtherException(WarningsCollector warningsCollector, WarningFails fail)
        {
            if (warningsCollector != null)
            {
                warningsCollector.AddFail(fail);
            }
        }
    }
}
