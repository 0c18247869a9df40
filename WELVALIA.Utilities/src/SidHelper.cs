using System;
using System.Security.Principal;
using NLog;

namespace WELVALIA.Utilities
{
    /// <summary>
    /// Turns a SID into an account name for access lists.
    /// </summary>
    public static class SidHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Falls back to the given name when the SID cannot be mapped to an account name, so the
        /// caller always gets a string to grant.
        /// </summary>
        public static string TranslateSidToName(SecurityIdentifier sid, string defaultName)
        {
            try
            {
                return sid.Translate(typeof(NTAccount)).Value;
            }
            catch (Exception ex)
            {
                Logger.Trace("Cannot resolve SID name for \"{0}\": {1}", sid, ex.Message);
                return defaultName;
            }
        }
    }
}
