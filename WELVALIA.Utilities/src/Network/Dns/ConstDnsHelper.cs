/*
 * Turns a fixed list of address strings into SRV records instead of querying DNS. Each string that
 * HostnameAndPort.TryParse accepts becomes one record, and any it rejects is logged and skipped.
 */
using System;
using System.Collections.Generic;
using NLog;
using ARSoft.Tools.Net.Dns;

namespace WELVALIA.Utilities.Network.Dns {
	/// <summary>
	/// For use in unit tests only.
	/// </summary>
	public class ConstDnsHelper : IDnsHelper {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly List<string> _addresses;
		public ConstDnsHelper(List<String> addresses) {
			this._addresses = addresses;
		}

		public List<SrvRecord> Lookup(string recordName, bool useSiteRecords) {
			Logger.Trace("Preparing const addresses");
			List<SrvRecord> srvRecords = new List<SrvRecord>();
			foreach (string address in _addresses) {
				Logger.Trace("Address: {0}", address);
				var parsed = HostnameAndPort.TryParse(address);
				if (parsed != null) {
					// Every record gets TTL 600, priority 1 and weight 0, so entries rank equally
					// and keep list order. The useSiteRecords flag plays no part.
					srvRecords.Add(new SrvRecord(recordName, 600, 1, 0, parsed.Port, parsed.Hostname));
					Logger.Info("Adding address: {0}", address);
				} else {
					Logger.Warn("Ignoring address due to incorrect format: {0}", address);
				}
			}
			return srvRecords;
		}
	}
}
