/*
 * Validates a realm before it is stored, throwing a plain Exception whose message names the first
 * invalid field found.
 */
using System;
using NLog;

namespace WELVALIA.Core.Realms
{
    internal static class RealmCheck
    {
        #region Private fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Internal methods

        /// <summary>
        /// Checks run in the order type, ID, name, name suffix, category; realm and its Key must be
        /// non-null, or a NullReferenceException occurs before any check.
        /// </summary>
        internal static void CheckRealmForStorage(Realm realm)
        {
            Logger.Trace("Checking realm for storage");

            if (string.IsNullOrWhiteSpace(realm.Key.Type))
            {
                Logger.Error("Invalid realm type");
                throw new Exception("Invalid realm type");
            }
            if (string.IsNullOrWhiteSpace(realm.Key.Id))
            {
                Logger.Error("Invalid realm id");
                throw new Exception("Invalid realm id");
            }
            if (string.IsNullOrWhiteSpace(realm.Name))
            {
                Logger.Error("Invalid realm name");
                throw new Exception("Invalid realm name");
            }
            // Only zero is rejected, so any other suffix passes, such as 1, which gives the bare
            // name.
            if (realm.NameSuffix == 0)
            {
                Logger.Error("Invalid realm name suffix");
                throw new Exception("Invalid realm name suffix");
            }
            if (string.IsNullOrWhiteSpace(realm.Category))
            {
                Logger.Error("Invalid realm category");
                throw new Exception("Invalid realm category");
            }
        }

        #endregion
    }
}
