using WELVALIA.Utilities;
using WELVALIA.Utilities.Realms;
using NLog;

namespace WELVALIA.Core.AlrilixGroups
{
    /// <summary>
    /// Used when there is no directory mode: group changes are only logged as traces and nothing is
    /// stored.
    /// </summary>
    public class DatabaseAlrilixGroups : IAlrilixGroups
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Does nothing on purpose, so callers can call IAlrilixGroups the same way whichever storage
        /// mode is in use.
        /// </summary>
        public void AddUser(RealmKey realm, string username, AlrilixGroup group)
        {
            Logger.Trace("Not adding user to ALRILIX groups (because no AD mode): {0}", LogStrings.UserAndRealm(username, realm));
        }

        public void RemoveUser(RealmKey realm, string username, AlrilixGroup group)
        {
            Logger.Trace("Not removing user from ALRILIX groups (because no AD mode): {0}", LogStrings.UserAndRealm(username, realm));
        }
    }
}
