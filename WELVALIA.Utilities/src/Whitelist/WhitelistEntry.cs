using System.Net;

namespace WELVALIA.Utilities.Whitelist {

    /// <summary>
    /// One entry on the provisioning server's IP whitelist. Allows checking if that whitelist matches
    /// the given IP.
    /// </summary>
    internal interface WhitelistEntry {
        /// <summary>
        /// Implementations decide how one entry, such as one address or one range, matches.
        /// </summary>
        bool Matches(IPAddress ip);
    }
}
