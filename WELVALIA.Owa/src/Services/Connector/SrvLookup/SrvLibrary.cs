/*
 * Finds service endpoints by querying DNS for SRV records under a given or detected domain. The
 * short record name is joined to the domain, the answer is checked for failure codes, and the SRV
 * entries come back ordered with the lowest priority first. Lookup failures raise
 * SrvLookupException, while a name that does not exist yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ARSoft.Tools.Net.Dns;
using NLog;

namespace WELVALIA.Services.Connector.SrvLookup
{
    public class SrvLibrary : ISrvLibrary
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        public List<SrvRecord> Lookup(string recordShortName, string domain = null)
        {
            // With no domain supplied, the computer's Active Directory domain is used; a machine
            // outside a domain cannot go further.
            if (String.IsNullOrEmpty(domain))
            {
                try
                {
                    domain = System.DirectoryServices.ActiveDirectory.Domain.GetComputerDomain().ToString();
                }
                catch (System.DirectoryServices.ActiveDirectory.ActiveDirectoryObjectNotFoundException e)
                {
                    Logger.TraceException("Machine not joined to a domain", e);
                    throw new SrvLookupException("Unable to determine machine domain: Machine not joined to a domain.");
                }
            }

            // For example, short name "_svc._tcp" and domain "corp.local" give
            // "_svc._tcp.corp.local".
            var recordName = $"{recordShortName}.{domain}";

            var response = DnsClient.Default.Resolve(recordName, RecordType.Srv);

            if (response == null)
            {
                throw new SrvLookupException("DNS request failed.");
            }
            // NxDomain is accepted so that a missing record name reaches the empty-list path
            // instead of throwing.
            if (response.ReturnCode != ReturnCode.NoError && response.ReturnCode != ReturnCode.NxDomain)
            {
                throw new SrvLookupException("DNS request failed: " + response.ReturnCode);
            }

            var srvRecords = new List<SrvRecord>();
            // OfType keeps only SRV answers and drops any other record types the response
            // includes.
            srvRecords.AddRange(response.AnswerRecords.OfType<SrvRecord>());
            
            if (srvRecords.Count == 0)
            {
                Logger.Warn("No SRV records returned for {0}.", recordName);
            }
            else
            {
                Logger.Debug("SRV records returned for {0}:\r\n{1}", recordName, String.Join("\r\n", srvRecords.Select((record) => record.ToString()).ToArray()));
            }

            // Lower Priority values come first, and among equal priorities higher Weight comes
            // first, so priority 1 with weight 0 sorts before priority 2 with weight 100.
            srvRecords = srvRecords.OrderBy(r => r.Priority)
                                   .ThenByDescending(r => r.Weight)
                                   .ToList();

            return srvRecords;
        }
    }
}
