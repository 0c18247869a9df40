/*
 * Returns the same three fixed SRV records for any name: two at priority 1 and one at priority 52,
 * with localhost on ports 7999 and 8000 and one remote host on port 80.
 */
using System.Collections.Generic;
using ARSoft.Tools.Net.Dns;

namespace WELVALIA.Utilities.Network.Dns
{
    public class StubbedDnsHelper : IDnsHelper
    {
        public List<SrvRecord> Lookup(string record)
        {
            return new List<SrvRecord>
            {
                new SrvRecord(record, 60, 1, 0, 7999 , "localhost"),
                new SrvRecord(record, 60, 1, 0, 80 , "www.google.com"),
                new SrvRecord(record, 60, 52, 100, 8000, "localhost")
            };
        }
    }
}
