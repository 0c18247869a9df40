/*
 * Turns a fixed list of "host and port" strings into SRV records, so callers of the IDnsHelper
 * lookup get configured endpoints instead of DNS answers. Each entry is parsed by
 * HostnameAndPort.TryParse, and entries it returns null for are logged and skipped.
 */
using System.Collections.Generic;
using ARSoft.Tools.Net.Dns;
using NLog;

namespace WELVALIA.Utilities.Network.Dns
{
  public class ConstDnsHelper : IDnsHelper
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly List<string> _addresses;

    public ConstDnsHelper(List<string> addresses)
    {
      _addresses = addresses;
    }

    public List<SrvRecord> Lookup(string recordName, bool useSiteRecords)
    {
      Logger.Trace("Preparing const addresses");

      var srvList = new List<SrvRecord>();

      foreach (var address in _addresses)
      {
        Logger.Trace("Address: {0}", address);

        var newHostnameAndPort = HostnameAndPort.TryParse(address);
        if (newHostnameAndPort != null)
        {
          // Every record gets TTL 600, priority 1 and weight 0, so all addresses rank equally and
          // keep list order; useSiteRecords plays no part.
          srvList.Add(new SrvRecord(recordName, 600, 1, 0, newHostnameAndPort.Port, newHostnameAndPort.Hostname));
          Logger.Info("Adding address: {0}", address);
        }
        else
        {
          Logger.Warn("Ignoring address due to incorrect format: {0}", address);
        }
      }

      return srvList;
    }
  }
}
