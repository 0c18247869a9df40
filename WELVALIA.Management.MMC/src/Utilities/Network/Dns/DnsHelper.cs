/*
 * Finds, checks and creates the SRV records named by WELVALIAConstants.WELVALIASrvName in the
 * machine's Active Directory domain. Lookup reads records over plain DNS through
 * ParallelDnsRequest and drops repeated target/port pairs. The WMI paths instead ask each name
 * server's root\MicrosoftDNS namespace directly; they reach those servers through NS answers and,
 * as a second source, through SOA master names. The domain and host names are resolved on first
 * use and cached per instance, and FullHostName joins them to decide which records point at this
 * machine. WriteSrv creates a record through the same WMI class that DnsServerResponding probes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using ARSoft.Tools.Net.Dns;
using WELVALIA.Constants;
using WELVALIA.Utilities.DomainInfo;
using WELVALIA.Utilities.Exceptions;
using NLog;

namespace WELVALIA.Utilities.Network.Dns
{
  public class DnsHelper : IDnsHelper
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Both caches stay null until the matching property is first read.
    /// </summary>
    private string _domainName;
    private string _hostname;

    private string DomainName
    {
      get
      {
        try
        {
          // The domain is read once and then cached. A machine outside a domain gets
          // SrvLookupException instead, and because nothing is cached on failure, the next read
          // tries again.
          return _domainName ?? (_domainName = NetworkProperties.DomainNameOrThrow);
        }
        catch (NotJoinedToDomainException e)
        {
          Logger.Trace(e, "Machine not joined to a domain");
          throw new SrvLookupException("Unable to determine machine domain: Machine not joined to a domain.");
        }
      }
    }

    private string HostName
    {
      get { return _hostname ?? (_hostname = Environment.MachineName); }
    }

    public string FullHostName
    {
      // Example: machine CORE01 in corp.local gives CORE01.corp.local. IsForCurrentCore adds a
      // trailing dot before comparing this with WMI data.
      get { return HostName + "." + DomainName; }
    }

    /// <summary>
    /// The order from ParallelDnsRequest is kept: site records come first, each group sorted by
    /// priority and then weight, and only the first record for each target and port survives.
    /// Example: a site answer A:443 plus default answers A:443 and B:443 give A:443, B:443. The
    /// default query's exception can surface here when neither query returned records.
    /// </summary>
    public List<SrvRecord> Lookup(string recordShortName, bool useSiteRecords)
    {
      var newList = new ParallelDnsRequest().Lookup(recordShortName, DomainName, useSiteRecords);

      if (newList.Count == 0)
      {
        Logger.Warn("No SRV records returned for {0}.", recordShortName);
      }
      else
      {
        Logger.Debug("SRV records returned for {0}:\r\n{1}", recordShortName, string.Join("\r\n", newList.Select(record => record.ToString()).ToArray()));
      }

      var distinctList = new List<SrvRecord>();
      var comparer     = new SrvRecordEqualityComparer();

      foreach (var newSrvRecord in newList)
      {
        // Contains walks the kept list with the comparer's Equals, so the first occurrence wins
        // and later duplicates are dropped.
        if (!distinctList.Contains(newSrvRecord, comparer))
        {
          distinctList.Add(newSrvRecord);
        }
      }

      return distinctList;
    }

    private DnsMessage ResolveMessage
    {
      get
      {
        // Each read sends a fresh NS query for the domain. NxDomain is accepted as an answer with
        // no records, while no response or any other return code is logged and throws
        // DnsException.
        var dnsMessage = DnsClient.Default.Resolve(DomainName, RecordType.Ns);
        if (dnsMessage == null)
        {
          Logger.Error("Error while checking for domain '{0}' NS records: no response from DNS servers.", DomainName);
          throw new DnsException("DNS request failed: no response from DNS servers.");
        }
        if (dnsMessage.ReturnCode != ReturnCode.NoError && dnsMessage.ReturnCode != ReturnCode.NxDomain)
        {
          Logger.Error("Error while checking for domain '{0}; NS records; DNS error code '{1}'.", DomainName, dnsMessage.ReturnCode);
          throw new DnsException(string.Format("DNS request failed, error code '{0}'.", dnsMessage.ReturnCode));
        }
        return dnsMessage;
      }
    }

    public IList<NsRecord> GetNsRecords()
    {
      var dnsMessage = ResolveMessage;
      var nsRecords  = new List<NsRecord>();
      // Only NS records in the answer section are taken. An NxDomain reply therefore gives an
      // empty list, not an error.
      nsRecords.AddRange(dnsMessage.AnswerRecords.OfType<NsRecord>());
      Logger.Debug("{0} NS records located", nsRecords.Count);
      foreach (var record in nsRecords)
      {
        Logger.Trace("SOA record: {0}, {1}", record.Name, record.NameServer);
      }

      return nsRecords;
    }

    public IList<SoaRecord> GetSoaRecords()
    {
      var dnsMessage = ResolveMessage;
      var soaRecords = new List<SoaRecord>();
      // SOA records are read from the authority section of the NS query response, not from a
      // separate SOA query.
      soaRecords.AddRange(dnsMessage.AuthorityRecords.OfType<SoaRecord>());
      Logger.Debug("{0} SOA records located", soaRecords.Count);
      foreach (var record in soaRecords)
      {
        Logger.Trace("SOA record: {0}, {1}", record.Name, record.MasterName);
      }

      return soaRecords;
    }

    /// <summary>
    /// Finds all WELVALIA SRV Objects in the current domain
    /// </summary>
    private IList<ManagementObject> GetAllSrvRecordsUsingNsRecords()
    {
      var resultList = new List<ManagementObject>();

      // Example: domain corp.local gives the owner name <WELVALIASrvName>.corp.local, which
      // WmiHelper quotes and escapes for the WQL filter.
      var srvName = WELVALIAConstants.WELVALIASrvName + "." + DomainName;

      // An item matches when its DomainName is exactly _tcp.corp.local, or ends with .corp.local.
      // and has more text before that suffix; other items are disposed at once.
      var domainPart = string.Format("_tcp.{0}", DomainName);
      var domainSuffix = "." + DomainName + ".";

      var queryString = string.Format("SELECT * FROM MicrosoftDNS_SRVType WHERE OwnerName={0}", WmiHelper.QuoteAndEscapeWmiParam(srvName));

      var nameServers = GetNsRecords();

      // With no NS answers there is no server to ask, so an empty list comes back without trying
      // SOA masters here. GetNsRecords itself can still throw DnsException, which is not caught.
      if (nameServers.Count == 0)
      {
        Logger.Error("Unable to locate any name servers.");
        return resultList;
      }

      // Counts servers whose connection, query or enumeration threw. Each failure is logged and
      // the loop moves on to the next server.
      var failedLookups = 0;

      foreach (var nameServer in nameServers)
      {
        //INFO:  Annoyingly in some environments name servers can not be queried...
        //We need to work around it!         
        try
        {
          var nameServerString = nameServer.NameServer;
          Logger.Trace("Attempting to locate our SRV record on name server: {0}", nameServerString);

          //get SRV records from WMI on Domain Controller

          var scope = new ManagementScope("\\\\" + nameServerString + "\\root\\MicrosoftDNS");
          // Connect throws when the server's WMI DNS provider can't be reached, and the catch
          // below counts that server as failed.
          scope.Connect();

          var query = new ObjectQuery(queryString);

          using (var searcher = new ManagementObjectSearcher(scope, query))
          {
            using (var results = searcher.Get())
            {
              foreach (ManagementObject item in results)
              {
                var domainName = item["DomainName"].ToString();

                var isMatch = ((domainName == domainPart) || (domainName.EndsWith(domainSuffix) && domainName.Length > domainSuffix.Length));

                if (!isMatch)
                {
                  item.Dispose();
                  continue;
                }

                Logger.Debug("Found SRV record: {0}", string.Join(", ", item.Properties.Cast<PropertyData>().Select(data => string.Format("{0}={1}", data.Name, data.Value)).ToArray()));

                // Matching items are returned undisposed, so the caller owns them.
                resultList.Add(item);
              }
            }
          }
        }
        catch (Exception e)
        {
          failedLookups++;
          Logger.Error(e, "Error looking up SRV Record on server '{0}'", nameServer.NameServer);
        }
      }

      // Only when every server failed is a fresh empty list returned, dropping anything added
      // before a failure. With at least one success, the items gathered from all servers are
      // returned, even if there are none.
      if (failedLookups == nameServers.Count)
      {
        Logger.Error("No Queryable Name Servers.");
        return new List<ManagementObject>();
      }

      return resultList;
    }

      /// <summary>
      /// Finds all WELVALIA SRV Objects in the current domain
      /// </summary>
      private IList<ManagementObject> GetAllSrvRecordsUsingSoaRecords()
      {
        // Runs the same search as the NS-based method, but asks the master names taken from SOA
        // records. A server reached both ways can therefore yield the same record in both result
        // lists.
        var resultList = new List<ManagementObject>();

        var srvName = WELVALIAConstants.WELVALIASrvName + "." + DomainName;

        var domainPart = string.Format("_tcp.{0}", DomainName);
        var domainSuffix = "." + DomainName + ".";

        var queryString = string.Format("SELECT * FROM MicrosoftDNS_SRVType WHERE OwnerName={0}", WmiHelper.QuoteAndEscapeWmiParam(srvName));

        var soaRecords = GetSoaRecords();

        // With no SOA records an empty list comes back; GetSoaRecords can still throw
        // DnsException.
        if (soaRecords.Count == 0)
        {
          Logger.Error("Unable to locate any name servers.");
          return resultList;
        }

        var failedLookups = 0;

        foreach (var soaRecord in soaRecords)
        {
          //INFO:  Annoyingly in some environments name servers can not be queried...
          //We need to work around it!         
          try
          {
            var masterName = soaRecord.MasterName;
            Logger.Trace("Attempting to locate our SRV record on name server: {0}", masterName);

            //get SRV records from WMI on Domain Controller

            var scope = new ManagementScope("\\\\" + masterName + "\\root\\MicrosoftDNS");
            scope.Connect();

            var query = new ObjectQuery(queryString);

            using (var searcher = new ManagementObjectSearcher(scope, query))
            {
              using (var results = searcher.Get())
              {
                foreach (ManagementObject item in results)
                {
                  var domainName = item["DomainName"].ToString();

                  var isMatch = ((domainName == domainPart) || (domainName.EndsWith(domainSuffix) && domainName.Length > domainSuffix.Length));

                  if (!isMatch)
                  {
                    item.Dispose();
                    continue;
                  }

                  Logger.Debug("Found SRV record: {0}",
                               string.Join(", ",
                                           item.Properties.Cast<PropertyData>().Select(data => string.Format("{0}={1}", data.Name, data.Value)).ToArray()));

                  resultList.Add(item);
                }
              }
            }
          }
          catch (Exception e)
          {
            failedLookups++;
            Logger.Error(e, "Error looking up SRV Record on server '{0}'", soaRecord.MasterName);
          }
        }

        // As in the NS pass, a pass in which every server failed yields a new empty list.
        if (failedLookups == soaRecords.Count)
        {
          Logger.Error("No Queryable Name Servers.");
          return new List<ManagementObject>();
        }

        return resultList;
      }

    /// <summary>
    /// Finds the SRV Objects for this core. If no SRV object is found an empty list is returned.
    /// </summary>
    public IList<ManagementObject> GetSrvRecordsForCurrentCore()
    {
      // Runs both searches in order, NS first and then SOA, and appends their matches without
      // merging them. Items that do not point at this host are disposed here, and the caller owns
      // the rest. An empty result is possible without any exception, but DomainName and the NS
      // query can still throw.
      var resultList = new List<ManagementObject>();

      //copy results
      foreach (var item in GetAllSrvRecordsUsingNsRecords())
      {
        if (IsForCurrentCore(item))
        {
          resultList.Add(item);
        }
        else
        {
          item.Dispose();
        }
      }

        foreach (var item in GetAllSrvRecordsUsingSoaRecords())
        {
          if (IsForCurrentCore(item))
          {
            resultList.Add(item);
          }
          else
          {
            item.Dispose();
          }
        }

      return resultList;
    }

    private bool IsForCurrentCore(ManagementObject item)
    {
      // The target host is read from SRVDomainName when the item has that property, otherwise from
      // DomainName.
      var domainNamePropertyKey = item.Properties.Cast<PropertyData>().Select(data => data.Name).Contains("SRVDomainName") ? "SRVDomainName" : "DomainName";

      // A match needs the target written with a trailing dot, case ignored; e.g.
      // core01.corp.local. equals CORE01.corp.local plus ".".
      var isForOurCore = item[domainNamePropertyKey].ToString().Equals(FullHostName + ".", StringComparison.InvariantCultureIgnoreCase);

        if (isForOurCore)
        {
        var srvName = WELVALIAConstants.WELVALIASrvName + "." + DomainName;

        Logger.Debug("Found SRV record '{0}' to '{1}'", srvName, FullHostName);
      }

      return isForOurCore;
    }

    public bool SrvRecordForCurrentCoreExists_CheckOnlyUsingStandardDnsQuery()
    {
      return SrvRecordExists_CheckOnlyUsingStandardDnsQuery(true);
    }

    public bool SrvRecordForOtherCoreExists_CheckOnlyUsingStandardDnsQuery()
    {
      return SrvRecordExists_CheckOnlyUsingStandardDnsQuery(false);
    }

    /// <summary>
    /// Uses a new DnsHelper and plain DNS without site records. With currentCore true, it returns
    /// true when any target equals FullHostName, case ignored; with false, when any target differs
    /// from it. A list holding both this host and another is therefore true for both public calls.
    /// An empty answer gives false, and lookup exceptions reach the caller.
    /// </summary>
    private bool SrvRecordExists_CheckOnlyUsingStandardDnsQuery(bool currentCore)
    {
      var dnsHelper = new DnsHelper();
      var srvName   = WELVALIAConstants.WELVALIASrvName;
      var newList   = dnsHelper.Lookup(srvName, false);

      foreach (var newSrvRecord in newList)
      {
        if (newSrvRecord.Target.Equals(FullHostName, StringComparison.OrdinalIgnoreCase) == currentCore)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Hits each name server until it gets a name server response, indicating the core is able to connect to the DNS server
    /// </summary>
    public bool NameServerLocated()
    {
      // NS name servers are tried first. SOA master names are a fallback only when there are no NS
      // answers, not when every NS server fails to respond. DnsException from the NS query is not
      // caught here.
      var nsRecords = GetNsRecords();

      if (nsRecords.Count == 0)
      {
        Logger.Trace("Unable to locate any name servers using NS records. Attempting SOA record lookup...");

        foreach (var soaRecord in GetSoaRecords())
        {
          if (DnsServerResponding(soaRecord.MasterName))
          {
            return true;
          }
        }

        return false;
      }

      Logger.Trace("{0} NS records located, attempting to connect to AD DNS server...", nsRecords.Count);

      foreach (var nameServer in nsRecords)
      {
        if (DnsServerResponding(nameServer.NameServer))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Hits each master name server until it gets a name server response, 
    /// indicating the core is able to connect to the DNS server.
    /// </summary>
    /// <returns>True if a name server is located; False otherwise.</returns>
    public bool SoaNameServerLocated()
    {
      // Works like NameServerLocated but asks only SOA master names. An empty list, or one in
      // which no server responds, gives false.
      IList<SoaRecord> soaRecords = GetSoaRecords();

      if (soaRecords.Count == 0)
      {
        Logger.Trace("Unable to get any SOA records.");

        return false;
      }

      foreach (var soaRecord in soaRecords)
      {
        if (DnsServerResponding(soaRecord.MasterName))
        {
          return true;
        }
      }

      return false;
    }

    private static bool DnsServerResponding(string dnsServer)
    {
      try
      {
        Logger.Trace("dnsServer: {0}", dnsServer);

        // A server counts as responding when its MicrosoftDNS_SRVType class can be bound and the
        // parameters of CreateInstanceFromPropertyData read. No record is created by this probe.
        var path = new ManagementPath{Server = dnsServer, NamespacePath = "\\root\\MicrosoftDNS", ClassName = "MicrosoftDNS_SRVType"};

        Logger.Debug("Using WMI path {0}", path);

        var mc = new ManagementClass(path);

        Logger.Trace("Accessed class");

        var inParams = mc.GetMethodParameters("CreateInstanceFromPropertyData");

        Logger.Trace("Obtained params");

        var domainNamePropertyKey = inParams.Properties.Cast<PropertyData>().Select(data => data.Name).Contains("SRVDomainName") ? "SRVDomainName" : "DomainName";

        Logger.Trace("domainNamePropertyKey: {0}", domainNamePropertyKey);

        // The key is always one of two non-empty names, so this branch is taken whenever the WMI
        // calls above succeed. Any exception from those calls leads to false.
        if (!string.IsNullOrEmpty(domainNamePropertyKey))
        {
          Logger.Trace("DNS server responding");
          return true;
        }
      }
      catch (Exception e)
      {
        //expected
        Logger.Trace(e, "Error while checking DNS server.");
      }

      return false;
    }

    /// <summary>
    /// Creates, through the WMI static method CreateInstanceFromPropertyData on the given DNS
    /// server, an SRV record in this machine's domain zone that points at FullHostName. WMI errors
    /// are not caught and reach the caller.
    /// </summary>
    public void WriteSrv(string dnsServer, string srvName, Int32 port, Int32 weight, Int32 priority)
    {
      Logger.Trace("Attempting to create SRV record on DNS server: {0}", dnsServer);

      var path = new ManagementPath{Server = dnsServer, NamespacePath = "\\root\\MicrosoftDNS", ClassName = "MicrosoftDNS_SRVType"};

      Logger.Debug("Using WMI path {0}", path);

      var mc = new ManagementClass(path);

      Logger.Trace("Accessed class");

      var inParams = mc.GetMethodParameters("CreateInstanceFromPropertyData");

      Logger.Trace("Using parameters: {0}", string.Join(", ", inParams.Properties.Cast<PropertyData>().Select(data => data.Name).ToArray()));

      // The target property is SRVDomainName when the method takes it, otherwise DomainName, the
      // same choice IsForCurrentCore makes when reading records.
      var domainNamePropertyKey = inParams.Properties.Cast<PropertyData>().Select(data => data.Name).Contains("SRVDomainName") ? "SRVDomainName" : "DomainName";

      // ContainerName selects the zone. Example: domain corp.local and srvName X.corp.local give a
      // record X.corp.local pointing at CORE01.corp.local on the given port.
      inParams["ContainerName"] = DomainName;
      inParams["OwnerName"]     = srvName;
      inParams["Port"]          = port;
      // Priority takes the priority argument and Weight the weight argument.
      inParams["Priority"]      = priority;
      inParams["Weight"]        = weight;
      inParams[domainNamePropertyKey] = FullHostName;

      Logger.Trace("Set all parameters: {0}", string.Join(", ", inParams.Properties.Cast<PropertyData>().Select(data => string.Format("{0}={1}", data.Name, data.Value)).ToArray()));

      // The returned out-parameters object is ignored, so success shows only as the absence of an
      // exception.
      mc.InvokeMethod("CreateInstanceFromPropertyData", inParams, null);
    }

    /// <summary>
    /// Two records are equal when target and port match, whatever their priority, weight or TTL.
    /// The constant hash gives equal records the same hash.
    /// </summary>
    private class SrvRecordEqualityComparer : IEqualityComparer<SrvRecord>
    {
      public bool Equals(SrvRecord a, SrvRecord b)
      {
        return a.Target == b.Target && a.Port == b.Port;
      }

      public int GetHashCode(SrvRecord obj)
      {
        return 0;
      }
    }
  }
}
