using ARSoft.Tools.Net.Dns;
using System.Collections.Generic;

namespace WELVALIA.Utilities.Network.Dns {
    /// <summary>
    /// Encapsulates DNS lookups.
    /// </summary>
    public interface IDnsHelper {
        /// <summary>
        /// If "useSiteRecords" is specified, this client will also consider general SRV records on the second lookup.
        /// Returns the first lookup result that is not empty, or an empty list if both are empty.
        /// 
        /// Errors are returned to the caller.
        /// 
        /// Throws DnsOperationException.
        /// </summary>
        List<SrvRecord> Lookup(string recordName, bool useSiteRecords);
    }
}
