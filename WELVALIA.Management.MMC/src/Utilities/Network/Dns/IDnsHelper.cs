/*
 * Looks up SRV records by name as ARSoft.Tools.Net SrvRecord objects, with a flag for site
 * records.
 */
using System.Collections.Generic;
using ARSoft.Tools.Net.Dns;

namespace WELVALIA.Utilities.Network.Dns {
    public interface IDnsHelper {
        List<SrvRecord> Lookup(string recordName, bool useSiteRecords);
    }
}
