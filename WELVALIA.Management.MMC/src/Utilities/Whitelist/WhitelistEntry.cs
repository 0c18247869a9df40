/*
 * Contract for one whitelist rule: given an IP address, it reports whether that address matches.
 */
using System.Net;

namespace WELVALIA.Utilities.Whitelist {
    interface WhitelistEntry {
        bool Matches(IPAddress ip);
    }
}
