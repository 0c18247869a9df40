/*
 * Finds service SRV records for the machine's Active Directory domain and manages the one pointing
 * at this host. Lookup hands the plain DNS query to ParallelDnsRequest and then drops records that
 * share a target and port. GetNsRecords and GetSoaRecords both issue an NS query for the domain.
 * The name servers they yield are then reached over WMI's root\MicrosoftDNS namespace to list SRV
 * objects, to test that a server answers, or to create a record through
 * CreateInstanceFromPropertyData. Most methods read DomainName, which throws SrvLookupException
 * when the machine is not joined to a domain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ARSoft.Tools.Net.Dns;
using WELVALIA.Constants;
using WELVALIA.Utilities.Exceptions;
using NLog;
using System.Management;

namespace WELVALIA.Utilities.Network.Dns {
	public class DnsHelper : IDnsHelper {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private string _domainName;
		/// <summary>
		/// Read lazily and cached only on success. When NetworkProperties reports no domain, the
		/// exception becomes SrvLookupException, and the next read tries again.
		/// </summary>
		private string DomainName {
			get {
				try {
					return _domainName ?? (_domainName = NetworkProperties.DomainNameOrThrow);
				}
				catch (DomainInfo.NotJoinedToDomainException e) {
					Logger.Trace(e, "Machine not joined to a domain");
					throw new SrvLookupException("Unable to determine machine domain: Machine not joined to a domain.");
				}
			}
		}

		private string _hostname;

		private string HostName {
			get {
				return _hostname ?? (_hostname = Environment.MachineName);
			}
		}

		/// <summary>
		/// Host and domain joined by a dot, with no trailing dot; e.g. HOST1 and ad.local give
		/// HOST1.ad.local. IsForCurrentCore appends a trailing dot before comparing, while the
		/// plain DNS check compares this value as is.
		/// </summary>
		public string FullHostName {
			get {
				return HostName + "." + DomainName;
			}
		}

		/// <summary>
		/// Only the short name is passed in. ParallelDnsRequest appends the domain, and with
		/// useSiteRecords it also tries the site-specific name.
		/// </summary>
		public List<SrvRecord> Lookup(string recordShortName, bool useSiteRecords) {
			var parallelDnsRequest = new ParallelDnsRequest();
			var records = parallelDnsRequest.Lookup(recordShortName, DomainName, useSiteRecords);

			if (records.Count == 0) {
				Logger.Warn("No SRV records returned for {0}.", recordShortName);
			} else {
				Logger.Debug("SRV records returned for {0}:\r\n{1}", recordShortName, string.Join("\r\n", records.Select(record => record.ToString()).ToArray()));
			}

			// Duplicate records can exist - ensure unique
			var uniqueRecords = new List<SrvRecord>();
			var equalityComparer = new SrvRecordEqualityComparer();
			// Keeps the first occurrence of each target and port pair. Since ParallelDnsRequest
			// lists site records first, they win over default ones. The linear Contains makes this
			// quadratic in the record count.
			foreach (SrvRecord record in records) {
				if (!uniqueRecords.Contains(record, equalityComparer)) {
					uniqueRecords.Add(record);
				}
			}

			return uniqueRecords;
		}

		/// <summary>
		/// Two records count as equal when target and port match; priority, weight and TTL are
		/// ignored.
		/// </summary>
		private class SrvRecordEqualityComparer : IEqualityComparer<SrvRecord> {
			public bool Equals(SrvRecord a, SrvRecord b) {
				return a.Target == b.Target && a.Port == b.Port;
			}

			/// <summary>
			/// A constant hash puts every record in one bucket, so any hash-based use falls back
			/// entirely to Equals. Contains below only calls Equals.
			/// </summary>
			public int GetHashCode(SrvRecord obj) {
				return 0;
			}
		}

		/// <summary>
		/// Issues a fresh NS query on every read, so each of GetNsRecords and GetSoaRecords costs
		/// one round trip. NXDOMAIN is accepted as an empty answer; no response, or any other
		/// return code, throws DnsException.
		/// </summary>
		private DnsMessage ResolveMessage {
			get {
				DnsMessage resolveMessage = DnsClient.Default.Resolve(DomainName, RecordType.Ns);

				if (resolveMessage == null) {
					Logger.Error("Error while checking for domain '{0}' NS records: no response from DNS servers.", DomainName);
					throw new DnsException("DNS request failed: no response from DNS servers.");
				}

				if (resolveMessage.ReturnCode != ReturnCode.NoError && resolveMessage.ReturnCode != ReturnCode.NxDomain) {
					Logger.Error("Error while checking for domain '{0}; NS records; DNS error code '{1}'.",
								DomainName, resolveMessage.ReturnCode);
					throw new DnsException(string.Format("DNS request failed, error code '{0}'.", resolveMessage.ReturnCode));
				}

				return resolveMessage;
			}
		}

		/// <summary>
		/// Retrieves NS records for the current domain.
		/// </summary>
		/// <returns>A list of NS records for the current domain.</returns>
		public IList<NsRecord> GetNsRecords()
		{
			DnsMessage resolveMessage = ResolveMessage;
			var nsRecords = new List<NsRecord>();
			// NS records come from the answer section; GetSoaRecords reads the authority section
			// of the same kind of response.
			nsRecords.AddRange(resolveMessage.AnswerRecords.OfType<NsRecord>());
			
			Logger.Debug("{0} NS records located", nsRecords.Count);

			foreach (NsRecord record in nsRecords) {
				Logger.Trace("SOA record: {0}, {1}", record.Name, record.NameServer);
			}

			return nsRecords;
		}

		/// <summary>
		/// Retrieves SOA records for the current domain.
		/// </summary>
		/// <returns>A list of SOA records for the current domain.</returns>
		public IList<SoaRecord> GetSoaRecords()
		{
			DnsMessage resolveMessage = ResolveMessage;

			var soaRecords = new List<SoaRecord>();
			// An empty or negative NS answer normally carries the zone's SOA in its authority
			// section, and the master name server is taken from there.
			soaRecords.AddRange(resolveMessage.AuthorityRecords.OfType<SoaRecord>());

			Logger.Debug("{0} SOA records located", soaRecords.Count);

			foreach (SoaRecord record in soaRecords)
			{
				Logger.Trace("SOA record: {0}, {1}", record.Name, record.MasterName);
			}

			return soaRecords;
		}

		/// <summary>
		/// Asks each name server over WMI for SRV objects owned by the service name under the
		/// domain. It keeps those in the domain's _tcp zone or below it.
		/// </summary>
		private IList<ManagementObject> GetAllSrvRecordsUsingNsRecords()
		{
			var result = new List<ManagementObject>();
			var srvRecordOwnerName = WELVALIAConstants.WELVALIASrvName + "." + DomainName;

			// "_tcp." is put in front of the domain name to get the WELVALIA SRV records. 
			var srvRecordDomainName = string.Format("_tcp.{0}", DomainName);

			// With domain ad.local, an item passes if its DomainName equals _tcp.ad.local, or if
			// it ends with .ad.local. and is longer than that suffix, such as _tcp.site1.ad.local.
			// A bare .ad.local. fails the length test.
			var srvRecordDomainNameOpenEnding = "." + DomainName + ".";

			// WmiHelper quotes and escapes the owner name before it enters the WQL WHERE clause.
			var queryString = string.Format("SELECT * FROM MicrosoftDNS_SRVType WHERE OwnerName={0}", WmiHelper.QuoteAndEscapeWmiParam(srvRecordOwnerName));

			var nsRecords = GetNsRecords();
			
			// With no name servers nothing is searched, and the empty list returns without any
			// error count.
			if (nsRecords.Count == 0) {
				Logger.Error("Unable to locate any name servers.");
				return result;
			}

			int errorCount = 0;

			// A failure on one server is logged and counted rather than thrown, so the loop moves
			// on to the next server.
			foreach (NsRecord nsRecord in nsRecords) {
				try {
					var dnsServer = nsRecord.NameServer;

					Logger.Trace("Attempting to locate our SRV record on name server: {0}", dnsServer);

					var managementScope = new ManagementScope("\\\\" + dnsServer + "\\root\\MicrosoftDNS");
					managementScope.Connect();

					var objectQuery = new ObjectQuery(queryString);

					using (var query = new ManagementObjectSearcher(managementScope, objectQuery))
					using (var managementObjects = query.Get()) {
						foreach (ManagementObject item in managementObjects) {
							var itemDomainName = item["DomainName"].ToString();

							// Doing this differently - want to detect subdomains - so don't want to require exact match
							if (itemDomainName == srvRecordDomainName ||
							    (itemDomainName.EndsWith(srvRecordDomainNameOpenEnding) && itemDomainName.Length > srvRecordDomainNameOpenEnding.Length)) {
								Logger.Debug("Found SRV record: {0}", string.Join(", ", item.Properties.Cast<PropertyData>().Select(data => string.Format("{0}={1}", data.Name, data.Value)).ToArray()));
								// Kept objects go to the caller, who is responsible for disposing
								// them; rejected ones are disposed here.
								result.Add(item);
							} else {
								item.Dispose();
							}
						}
					}
				}
				catch (Exception e) {
					errorCount++;
					Logger.Error(e, "Error looking up SRV Record on server '{0}'", nsRecord.NameServer);
				}
			}
			
			// An empty list is returned only when every server failed. Partial failures still
			// return whatever the reachable servers had.
			if (errorCount == nsRecords.Count) {
				Logger.Error("No Queryable Name Servers.");
				return new List<ManagementObject>();
			}

			return result;
		}

		/// <summary>
		/// Same search and filter as the NS variant, but the servers are the SOA master names.
		/// </summary>
		private IList<ManagementObject> GetAllSrvRecordsUsingSoaRecords()
		{
			var result = new List<ManagementObject>();
			var srvRecordOwnerName = WELVALIAConstants.WELVALIASrvName + "." + DomainName;

			// "_tcp." is put in front of the domain name to get the WELVALIA SRV records. 
			var srvRecordDomainName = string.Format("_tcp.{0}", DomainName);

			var srvRecordDomainNameOpenEnding = "." + DomainName + ".";

			var queryString = string.Format("SELECT * FROM MicrosoftDNS_SRVType WHERE OwnerName={0}", WmiHelper.QuoteAndEscapeWmiParam(srvRecordOwnerName));

			var soaRecords = GetSoaRecords();

			if (soaRecords.Count == 0)
			{
				Logger.Error("Unable to locate any name servers.");
				return result;
			}

			int errorCount = 0;

			foreach (SoaRecord soaRecord in soaRecords)
			{
				try
				{
					var dnsServer = soaRecord.MasterName;

					Logger.Trace("Attempting to locate our SRV record on name server: {0}", dnsServer);

					var managementScope = new ManagementScope("\\\\" + dnsServer + "\\root\\MicrosoftDNS");
					managementScope.Connect();

					var objectQuery = new ObjectQuery(queryString);

					using (var query = new ManagementObjectSearcher(managementScope, objectQuery))
					using (var managementObjects = query.Get())
					{
						foreach (ManagementObject item in managementObjects)
						{
							var itemDomainName = item["DomainName"].ToString();

							// Doing this differently - want to detect subdomains - so don't want to require exact match
							if (itemDomainName == srvRecordDomainName ||
								(itemDomainName.EndsWith(srvRecordDomainNameOpenEnding) && itemDomainName.Length > srvRecordDomainNameOpenEnding.Length))
							{
								Logger.Debug("Found SRV record: {0}", string.Join(", ", item.Properties.Cast<PropertyData>().Select(data => string.Format("{0}={1}", data.Name, data.Value)).ToArray()));
								result.Add(item);
							}
							else
							{
								item.Dispose();
							}
						}
					}
				}
				catch (Exception e)
				{
					errorCount++;
					Logger.Error(e, "Error looking up SRV Record on server '{0}'", soaRecord.MasterName);
				}
			}

			if (errorCount == soaRecords.Count)
			{
				Logger.Error("No Queryable Name Servers.");
				return new List<ManagementObject>();
			}

			return result;
		}

		/// <summary>
		/// Gets SRV records for the current core (filters out ALL others).
		/// </summary>
		public IList<ManagementObject> GetSrvRecordsForCurrentCore() {
			var result = new List<ManagementObject>();

			// Both server lists are searched and their matches appended in turn. Objects that
			// point at another host are disposed at once.
			var nsRecordsSrvRecords = GetAllSrvRecordsUsingNsRecords();
			foreach (ManagementObject item in nsRecordsSrvRecords) {
				if (IsForCurrentCore(item)) {
					result.Add(item);
					// Don't dispose if used
				} else {
					item.Dispose();
				}
			}

			var soaRecordsSrvRecords = GetAllSrvRecordsUsingSoaRecords();
			foreach (ManagementObject item in soaRecordsSrvRecords) {
				if (IsForCurrentCore(item)) {
					result.Add(item);
					// Don't dispose if used
				} else {
					item.Dispose();
				}
			}
	
			return result;
		}

		/// <summary>
		/// Reads the target host from SRVDomainName when the object has that property, otherwise
		/// from DomainName. It then matches case-insensitively against FullHostName plus a trailing
		/// dot, e.g. HOST1.ad.local.
		/// </summary>
		private bool IsForCurrentCore(ManagementObject item) {
			string propToCheck = item.Properties.Cast<PropertyData>()
									  .Select(data => data.Name)
				/* Only works with .Net 3.5 */
									  .Contains("SRVDomainName")
										   ? "SRVDomainName"
										   : "DomainName";

			bool result = item[propToCheck].ToString().Equals(FullHostName + ".", StringComparison.InvariantCultureIgnoreCase);

			if (result) {
				var srvRecordOwnerName = WELVALIAConstants.WELVALIASrvName + "." + DomainName;
				Logger.Debug("Found SRV record '{0}' to '{1}'", srvRecordOwnerName, FullHostName);
			}

			return result;
		}

		/// <summary>
		/// Determines whether the SRV record for this machine is present. Utilizes the normal, and fast, standard
		/// .Net DNS query mechanism.
		/// </summary>
		public bool SrvRecordForCurrentCoreExists_CheckOnlyUsingStandardDnsQuery()
		{
			return SrvRecordExists_CheckOnlyUsingStandardDnsQuery(true);
		}
		public bool SrvRecordForOtherCoreExists_CheckOnlyUsingStandardDnsQuery() {
			return SrvRecordExists_CheckOnlyUsingStandardDnsQuery(false);
		}
		/// <summary>
		/// Uses a plain Lookup without site records. With currentCore true it seeks a target equal
		/// to FullHostName; with false it seeks any other target. The comparison is
		/// case-insensitive and adds no trailing dot.
		/// </summary>
		private bool SrvRecordExists_CheckOnlyUsingStandardDnsQuery(bool currentCore)
		{
			var helper = new DnsHelper();
			var allRecords = helper.Lookup(WELVALIAConstants.WELVALIASrvName, false);
			foreach (SrvRecord record in allRecords) {
				if (record.Target.Equals(FullHostName, StringComparison.OrdinalIgnoreCase) == currentCore) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Determines whether the domain name server is available.
		/// </summary>
		public bool NameServerLocated()
		{
			// Prefers NS name servers and turns to SOA master names only when the NS list is
			// empty. Returns true as soon as one server answers over WMI.
			var nsRecords = GetNsRecords();
			
			if (nsRecords.Count == 0) {
				Logger.Trace("Unable to locate any name servers using NS records. Attempting SOA record lookup...");

				IList<SoaRecord> soaRecords = GetSoaRecords();
				foreach (SoaRecord record in soaRecords) {
					if (DnsServerResponding(record.MasterName)) {
						return true;
					}
				}

				return false;
			}

			Logger.Trace("{0} NS records located, attempting to connect to AD DNS server...", nsRecords.Count);

			foreach (NsRecord record in nsRecords) {
				if (DnsServerResponding(record.NameServer)) {
					return true;
				}	
			}

			return false;
		}

		/// <summary>
		/// Determines whether the domain name server is available.
		/// </summary>
		public bool SoaNameServerLocated()
		{
			// Unlike NameServerLocated, this ignores NS records and tries only SOA master names.
			IList<SoaRecord> soaRecords = GetSoaRecords();

			if (soaRecords.Count == 0) {
				Logger.Trace("Unable to get any SOA records.");
				return false;
			}

			foreach (SoaRecord record in soaRecords) {
				if (DnsServerResponding(record.MasterName)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Treats a server as responding once its MicrosoftDNS_SRVType class and the
		/// CreateInstanceFromPropertyData parameters can be read over WMI. Any exception, such as
		/// an unreachable server, gives false.
		/// </summary>
		private static bool DnsServerResponding(string dnsServer)
		{
			try
			{
				Logger.Trace("dnsServer: {0}", dnsServer);

				var wmiPath = new ManagementPath
				{
					Server = dnsServer,
					NamespacePath = @"\root\MicrosoftDNS",
					ClassName = "MicrosoftDNS_SRVType"
				};

				Logger.Debug("Using WMI path {0}", wmiPath);

				var managementClass = new ManagementClass(wmiPath, null);

				Logger.Trace("Accessed class");

				ManagementBaseObject inParams = managementClass.GetMethodParameters("CreateInstanceFromPropertyData");

				Logger.Trace("Obtained params");

				/* Only works with .Net 3.5 */
				var domainNamePropertyKey = inParams.Properties.Cast<PropertyData>().Select(data => data.Name).Contains("SRVDomainName") ? "SRVDomainName" : "DomainName";

				Logger.Trace("domainNamePropertyKey: {0}", domainNamePropertyKey);

				if (!string.IsNullOrEmpty(domainNamePropertyKey))
				{
					Logger.Trace("DNS server responding");
					return true;
				}
			}
			catch (Exception e)
			{
				Logger.Trace(e, "Error while checking DNS server.");
			}

			return false;
		}

		/// <summary>
		/// Creates an SRV record on the given server that points at this host, in a container named
		/// after the machine's domain. WMI exceptions propagate to the caller.
		/// </summary>
		public void WriteSrv(string dnsServer, string srvName, int port, int weight, int priority) {
			Logger.Trace("Attempting to create SRV record on DNS server: {0}", dnsServer);

			/* Params based on https://msdn.microsoft.com/en-us/library/ms681493%28v=vs.85%29.aspx */
			var wmiPath = new ManagementPath { Server = dnsServer, NamespacePath = @"\root\MicrosoftDNS", ClassName = "MicrosoftDNS_SRVType" };
			Logger.Debug("Using WMI path {0}", wmiPath);
			ManagementClass managementClass = new ManagementClass(wmiPath, null);
			Logger.Trace("Accessed class");
			ManagementBaseObject inParams = managementClass.GetMethodParameters("CreateInstanceFromPropertyData");
			Logger.Trace("Using parameters: {0}", string.Join(", ", inParams.Properties.Cast<PropertyData>().Select(data => data.Name).ToArray()));

			/* Only works with .Net 3.5 */
			string domainNamePropertyKey = inParams.Properties.Cast<PropertyData>().Select(data => data.Name).Contains("SRVDomainName") ? "SRVDomainName" : "DomainName";

			inParams["ContainerName"] = DomainName;
			inParams["OwnerName"] = srvName;
			inParams["Port"] = port;
			// The priority argument lands in Priority and the weight argument in Weight.
			inParams["Priority"] = priority;
			inParams["Weight"] = weight;
			// The target is written as FullHostName, without a trailing dot.
			inParams[domainNamePropertyKey] = FullHostName;
			Logger.Trace("Set all parameters: {0}", string.Join(", ", inParams.Properties.Cast<PropertyData>().Select(data => string.Format("{0}={1}", data.Name, data.Value)).ToArray()));

			// The output parameters are not read, so nothing about the created instance comes
			// back.
			managementClass.InvokeMethod("CreateInstanceFromPropertyData", inParams, null);
		}
	}
}
