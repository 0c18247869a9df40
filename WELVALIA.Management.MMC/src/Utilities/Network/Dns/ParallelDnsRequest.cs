/*
 * Sends a site-specific SRV query and a domain-wide one at the same time, and returns as soon as
 * the answers gathered so far are judged enough. Each query's callback, and a one-shot two-second
 * timer, stores its outcome under resultLock through ProvideResults. It then rechecks
 * ResultsSufficient, which signals the event that Lookup waits on. After waking, Lookup marks the
 * request ended so late callbacks skip the event, then puts site records before domain records.
 * The fields are never reset, and DnsHelper creates a new instance for each lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ARSoft.Tools.Net.Dns;
using NLog;

namespace WELVALIA.Utilities.Network.Dns
{
  internal class ParallelDnsRequest
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Holds the outcome of one query: the records on success, the exception on failure. Both null
    /// marks the site query as skipped.
    /// </summary>
    class ResultOrException
    {
      public List<SrvRecord> result;
      public Exception exception;
    }

    /// <summary>
    /// How long domain records alone must wait for the site query before they are accepted.
    /// </summary>
    private static readonly TimeSpan waitingForSites = TimeSpan.FromSeconds(2);
    /// <summary>
    /// resultLock guards the three outcome fields. endedLock orders the ended flag against
    /// signalling, so no callback sets the event after Lookup has moved on and the using block has
    /// disposed it.
    /// </summary>
    private object resultLock = new object();
    private object endedLock = new object();

    private bool          waitingForSitesElapsed;
    private ResultOrException result_sites;
    private ResultOrException result_default;
    private bool          ended;

    public List<SrvRecord> Lookup(string recordShortName, string domainName, bool useSiteRecords)
    {
      using (var completedEvent = new ManualResetEvent(initialState: false))
      {
        using (var waitingForSitesTimer = new System.Timers.Timer(waitingForSites.TotalMilliseconds))
        {
          // Fires once; its only effect is to let domain records stand without site records.
          waitingForSitesTimer.AutoReset = false;
          waitingForSitesTimer.Elapsed += (sender, e) =>
            {
              Logger.Trace("Waiting for sites elapsed");
              ProvideResults(() => waitingForSitesElapsed = true, completedEvent);
            };
          waitingForSitesTimer.Start();

          if (useSiteRecords)
          {
            // Example: record rec, site Main and domain corp.local give
            // rec.Main._sites.corp.local. The site name is read inside ResolveAsync's try, so
            // failing to find the computer's site becomes a failed site outcome rather than an
            // exception here.
            ResolveAsync(() => string.Format("{0}.{1}._sites.{2}", recordShortName, System.DirectoryServices.ActiveDirectory.ActiveDirectorySite.GetComputerSite().Name, domainName), result =>
              {
                Logger.Trace("Sites completed");
                ProvideResults(() => result_sites = result, completedEvent);
              });
          }
          else
          {
            Logger.Trace("Sites completed (not using sites)");
            // Skipping sites stores an empty outcome at once. That counts as processed, so domain
            // records are accepted without waiting for the timer.
            ProvideResults(() => result_sites = new ResultOrException{}, completedEvent);
          }

          ResolveAsync(() => string.Format("{0}.{1}", recordShortName, domainName), result =>
            {
              Logger.Trace("Default completed");
              ProvideResults(() => result_default = result, completedEvent);
            });

          Logger.Trace("Waiting for results");

          // Waits with no timeout until ResultsSufficient holds, which at the latest is when both
          // queries have reported, whether they succeeded or failed.
          completedEvent.WaitOne();

          Logger.Trace("Results obtained");

          // From here on, ProvideResults still stores late outcomes but no longer calls Set.
          lock (endedLock)
          {
            ended = true;
          }

          var resultList = new List<SrvRecord>();

          // If both lists are empty, only the domain query's exception is rethrown. A site failure
          // alone gives an empty list, and once either query has records, all errors are dropped.
          lock (resultLock)
          {
            if (result_sites?.result != null)
            {
              resultList.AddRange(result_sites.result);
            }

            if (result_default?.result != null)
            {
              resultList.AddRange(result_default.result);
            }

            if (resultList.Count == 0)
            {
              if (result_default?.exception != null)
              {
                throw result_default.exception;
              }
            }
          }

          return resultList;
        }
      }
    }

    private void ResolveAsync(Func<string> nameGetter, Action<ResultOrException> callback)
    {
      string name;

      try
      {
        name = nameGetter();

        Logger.Trace("Resolve started for: {0}", name);

        // The completion callback runs later on another thread. Errors thrown inside it, including
        // bad return codes, are caught and passed on as failed outcomes.
        DnsClient.Default.BeginResolve(name, RecordType.Srv, ar =>
          {
            try
            {
              var dnsMessage = DnsClient.Default.EndResolve(ar);

              Logger.Trace("Resolve ended for: {0}", name);

              if (dnsMessage == null)
              {
                throw new SrvLookupException("DNS request failed.");
              }

              // NxDomain is treated as an empty answer rather than a failure.
              if (dnsMessage.ReturnCode != ReturnCode.NoError && dnsMessage.ReturnCode != ReturnCode.NxDomain)
              {
                throw new SrvLookupException("DNS request failed: " + dnsMessage.ReturnCode.ToString());
              }

              var newList = new List<SrvRecord>();
              newList.AddRange(dnsMessage.AnswerRecords.OfType<SrvRecord>());
              // Lower priority comes first and, within one priority, higher weight; e.g. (1,10),
              // (0,5), (1,50) sort to (0,5), (1,50), (1,10).
              newList = newList.OrderBy(r => r.Priority).ThenByDescending(r => r.Weight).ToList();

              if (newList.Count == 0)
              {
                Logger.Debug("No SRV records returned for {0}.", name);
              }
              else
              {
                Logger.Debug("SRV records returned for {0}:\r\n{1}", name, string.Join("\r\n", newList.Select(record => record.ToString()).ToArray()));
              }

              callback(new ResultOrException{result = newList});
            }
            catch (Exception e)
            {
              Logger.Trace(e, "Error occurred for: {0}", name);

              callback(new ResultOrException{exception = e});
            }
          }, null);
      }
      catch (Exception e)
      {
        // Failures before the query starts, such as reading the site name, are reported through
        // the same callback.
        Logger.Trace(e, "An unknown error occurred.");

        callback(new ResultOrException{exception = e});
      }
    }

    /// <summary>
    /// The outcome change and the sufficiency test run under one lock, so concurrent callbacks see
    /// each other's writes. Signalling happens afterwards under endedLock.
    /// </summary>
    private void ProvideResults(Action resultsChangeAction, ManualResetEvent completedEvent)
    {
      bool resultsSufficient;

      lock (resultLock)
      {
        resultsChangeAction();
        resultsSufficient = ResultsSufficient();
      }

      if (resultsSufficient)
      {
        lock (endedLock)
        {
          if (!this.ended)
          {
            completedEvent.Set();
          }
        }
      }
    }

    /// <summary>
    /// Results are enough when both queries have reported, when the site query returned records, or
    /// when domain records exist and either the site query has reported or the timer has fired.
    /// Example: domain records at 0.5 s with sites pending give false until the timer at 2 s, then
    /// true; with no records anywhere, Lookup waits for both queries.
    /// </summary>
    private bool ResultsSufficient()
    {
      if (result_sites != null && result_default != null)
      {
        Logger.Trace("All completed");

        return true;
      }

      if (result_sites?.result != null && result_sites.result.Count > 0)
      {
        Logger.Trace("Have sites");

        return true;
      }

      bool haveDefaults = result_default?.result != null && result_default.result.Count > 0;
      bool sitesProcessed = result_sites != null;

      if (haveDefaults && (waitingForSitesElapsed || sitesProcessed))
      {
        Logger.Trace("Have default (and no need to wait for sites)");

        return true;
      }

      return false;
    }
  }
}
