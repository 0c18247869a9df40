/*
 * Returns the same three SRV records for any query and ignores the domain, so discovery can run
 * without DNS. The list is unsorted: two records at priority 1 precede one at priority 52.
 */
using System.Collections.Generic;
using ARSoft.Tools.Net.Dns;

namespace WELVALIA.Services.Connector.SrvLookup
{
    public class StubbedSrvLibrary : ISrvLibrary
    {
        public List<SrvRecord> Lookup(string record, string domainName = null)
        {
            return new List<SrvRecord>
                   {
                       new SrvRecord(record, 60, 1, 0, 7999, "localhost"),
                       new SrvRecord(record, 60, 1, 0, 80, "www.google.com"),
                       new SrvRecord(record, 60, 52, 100, 8000, "localhost")
                   };
        }
    }
}
