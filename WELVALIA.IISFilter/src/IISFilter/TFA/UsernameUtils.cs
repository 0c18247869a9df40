using System;
using WELVALIA.IISFilter.Helper;
using WELVALIA.Utilities.Network;
using NLog;

namespace WELVALIA.IISFilter.TFA
{
    /// <summary>
    /// Utilities for handling usernames not specified in a request.
    /// </summary>
    internal class UsernameUtils
    {
        /// <summary>
        /// Private logger field.
        /// </summary>
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets the AD username corresponding to the given SID from the given domain.
        /// </summary>
        /// <param name="domain">The domain to search in.</param>
        /// <param name="sid">The SID to search for.</param>
        /// <returns>The AD username corresponding to the given SID if it could be found.</returns>
        public static string SidToUsername(string domain, string sid)
        {
            // An empty SID returns null without a directory lookup.
            if (string.IsNullOrEmpty(sid))
            {
                return null;
            }

            // The cache key includes the domain, so the same SID in different domains is cached
            // separately.
            string CacheKey = string.Format("User_SID_{0}@{1}", sid, domain);
            var cachedResult = CacheHelper.Get<string>(CacheKey);
            if (cachedResult != null)
            {
                Logger.Trace("Cached SID {0} -> Username = {1}", sid, cachedResult);
                return cachedResult;
            }

            var username = Try_SamAccountNameBySid_Local(domain, sid);

            // An empty result is treated as not found.
            if (string.IsNullOrEmpty(username))
            {
                username = null;
            }

            // Only successful lookups are cached, so a failed lookup is retried on every call.
            if (username != null)
            {
                CacheHelper.Set(CacheKey, username);
            }

            Logger.Trace("SID {0} -> Username = {1}", sid, username);

            return username;
        }

        /// <summary>
        /// Gets the AD username corresponding to the given object GUID from the given domain.
        /// </summary>
        /// <param name="domain">The domain to search in.</param>
        /// <param name="objectGuid">The object GUID to search for.</param>
        /// <returns>The AD username corresponding to the given object GUID if it could be found.</returns>
        public static string ObjectGuidToUsername(string domain, string objectGuid)
        {
            // An empty GUID returns null without a directory lookup.
            if (string.IsNullOrEmpty(objectGuid))
            {
                return null;
            }

            // The cache key includes the domain, so the same GUID in different domains is cached
            // separately.
            string CacheKey = string.Format("User_ObjectGuid_{0}@{1}", objectGuid, domain);
            var cachedResult = CacheHelper.Get<string>(CacheKey);
            if (cachedResult != null)
            {
                Logger.Trace("Cached objectGuid {0} -> Username = {1}", objectGuid, cachedResult);
                return cachedResult;
            }

            var username =
                Try_ObjectGuidToUsername_Local(domain, objectGuid);

            // An empty result is treated as not found.
            if (string.IsNullOrEmpty(username))
            {
                username = null;
            }

            // Only successful lookups are cached, so a failed lookup is retried on every call.
            if (username != null)
            {
                CacheHelper.Set(CacheKey, username);
            }

            Logger.Trace("ObjectGuid {0} -> Username = {1}", objectGuid, username);

            return username;
        }
        #region do the dirty Windowsy stuff

        /// <summary>
        /// Tries to get the username by SID locally (from the local computer or local cached domain data).
        /// </summary>
        /// <param name="Domain">Domain the SID is in.</param>
        /// <param name="sid">The SID in question.</param>
        /// <returns>Username of the user identified by the SID if found, null if not found.</returns>
        private static string Try_SamAccountNameBySid_Local(string Domain, string sid)
        {
            Logger.Trace("Trying to get username by SID locally: {0}", sid);

            // Any directory error is logged at Trace level only and reported to the caller as
            // null.
            try
            {
                //find by direct query to active directory
                var domainHelper = new DomainHelper();
                var res = domainHelper.GetSamAccountNameBySid(Domain, sid);

                Logger.Trace("User name got locally: {0} -> {1}", sid, res);

                return res;
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Unable to get username by SID locally: {0}.", sid);
            }
            return null;
        }

        /// <summary>
        /// Tries to get the username by objectGuid locally (from the local computer or local cached domain data).
        /// </summary>
        /// <param name="Domain">Domain the object is in.</param>
        /// <param name="objectGuid">The object GUID in question.</param>
        /// <returns>Username of the user identified by the object GUID if found, null if not found.</returns>
        private static string Try_ObjectGuidToUsername_Local(string Domain, string objectGuid)
        {
            Logger.Trace("Trying to get username from objectGuid locally: {0}", objectGuid);

            // Any directory error is logged at Trace level only and reported to the caller as
            // null.
            try
            {
                //find by direct query to active directory
                var domainHelper = new DomainHelper();
                string res = domainHelper.GetSamAccountNameByObjectGuid(Domain, objectGuid);
                Logger.Trace("User name: {0} -> {1}", objectGuid, res);

                return res;
            }
            catch (Exception e)
            {
                Logger.Trace(e, "Unable to get username from objectGuid locally: {0}.", objectGuid);
            }

            return null;
        }

        #endregion
    }
}
