/*
 * Answers every SRV lookup from a fixed host:port override instead of DNS, returning one record or
 * an empty list.
 */
using System.Collections.Generic;
using ARSoft.Tools.Net.Dns;
using NLog;

namespace WELVALIA.Utilities.Network.Dns
{
    public class OverriddenDnsHelper : IDnsHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _srvOverride;

        public OverriddenDnsHelper(string srvOverride)
        {
            _srvOverride = srvOverride;
        }

        public List<SrvRecord> Lookup(string recordName)
        {
            if (string.IsNullOrEmpty(_srvOverride))
            {
                Logger.Warn("SRV override requested but no value found");
                return new List<SrvRecord>();
            }

            // Exactly one colon is required. A value of the form name:8443 yields target name and
            // port 8443, while an IPv6 literal or a missing port is rejected with a warning.
            var split = _srvOverride.Split(':');
            if (split.Length != 2)
            {
                Logger.Warn("Ignoring SRV override due to incorrect format:" + _srvOverride);
                return new List<SrvRecord>();
            }

            var target = split[0];
            ushort port;
            if (!ushort.TryParse(split[1], out port))
            {
                Logger.Warn("Ignoring SRV override due to incorrect format:" + _srvOverride);
                return new List<SrvRecord>();
            }

            Logger.Warn("Using SRV override:" + _srvOverride);
            // The record keeps the requested name and uses TTL 600, priority 1 and weight 0.
            return new List<SrvRecord>
            {
                new SrvRecord(recordName, 600, 1, 0, port, target)
            };
        }
    }
}
