/*
 * Contract returning the DNS SRV records found for a record name and optional domain.
 */
using System.Collections.Generic;
using ARSoft.Tools.Net.Dns;

namespace WELVALIA.Services.Connector.SrvLookup
{
    public interface ISrvLibrary
    {
        List<SrvRecord> Lookup(string recordName, string domainName = null);
    }
}
