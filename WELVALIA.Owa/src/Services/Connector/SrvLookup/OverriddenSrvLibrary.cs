/*
 * Builds SRV lookup results from a single configured host:port value instead of querying DNS. A
 * missing or malformed setting yields an empty list with a warning, so callers see the same shape
 * as a lookup that found nothing.
 */
using System;
using System.Collections.Generic;
using ARSoft.Tools.Net.Dns;
using NLog;

namespace WELVALIA.Services.Connector.SrvLookup
{
    public class OverriddenSrvLibrary : ISrvLibrary
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public List<SrvRecord> Lookup(string recordName, string domainName = null)
        {
            var srvOverride = BindingConfig.SrvOverride;
            if (String.IsNullOrEmpty(srvOverride))
            {
                Logger.Warn("SRV override requested but no value found");
                return new List<SrvRecord>();
            }

            // Exactly one colon is required: "host:443" gives two parts, while a value with no
            // port, or one with extra colons such as an IPv6 address, gives a different count and
            // is ignored.
            var parts = srvOverride.Split(':');
            if (parts.Length != 2)
            {
                Logger.Warn("Ignoring SRV override due to incorrect format:" + srvOverride);
                return new List<SrvRecord>();
            }

            var host = parts[0];
            ushort port;
            // ushort limits the port to 0 through 65535, so "host:70000" fails here.
            if (!ushort.TryParse(parts[1], out port))
            {
                Logger.Warn("Ignoring SRV override due to incorrect format:" + srvOverride);
                return new List<SrvRecord>();
            }

            Logger.Warn("Using SRV override:" + srvOverride);
            // The record carries recordName, a TTL of 600, priority 1 and weight 0; domainName
            // plays no part.
            return new List<SrvRecord>
                   {
                       new SrvRecord(recordName, 600, 1, 0, port, host)
                   };
        }
    }
}
