/*
 * Runs a site-specific and a domain-wide SRV query at the same time and returns once the answers
 * are good enough, preferring site records. Each query callback, and a two-second timer, goes
 * through ProvideResults. That method updates the shared result fields under resultLock and asks
 * ResultsSufficient whether to release the caller waiting on a ManualResetEvent. The ended flag,
 * held under endedLock, stops late callbacks from signalling the event after Lookup has moved on
 * and disposed it. An instance holds one lookup's state, and DnsHelper creates a fresh one per
 * lookup.
 */
using WELVALIA.Services.Interfaces.Exceptions;
using System;
using ARSoft.Tools.Net.Dns;
using System.Collections.Generic;
using System.Threading;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Timers;
using NLog;

namespace WELVALIA.Utilities.Network.Dns {
	internal class ParallelDnsRequest {
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Grace period for site records. After it, a non-empty domain-wide answer is enough even
		/// if the site query is still pending.
		/// </summary>
		private static readonly TimeSpan waitingForSites = TimeSpan.FromSeconds(2);

		private bool waitingForSitesElapsed;
		private readonly object resultLock = new object();
		private readonly object endedLock = new object();
		private ResultOrException result_sites;
		private ResultOrException result_default;

		private bool ended;

		private class ResultOrException {
			public List<SrvRecord> result;
			public Exception exception;
		}

		public List<SrvRecord> Lookup(string recordShortName, string domainName, bool useSiteRecords) {
			using (var completedEvent = new ManualResetEvent(false)) {
				using (var timer = new System.Timers.Timer(waitingForSites.TotalMilliseconds)) {
					// This will only elapse once
					timer.AutoReset = false;
					timer.Elapsed += (sender, e) => {
						Logger.Trace("Waiting for sites elapsed");
						ProvideResults(() => waitingForSitesElapsed = true, completedEvent);
					};
					timer.Start();

					if (useSiteRecords) {
						// We prefer records for this site (if they exist)
						ResolveAsync(
							() => string.Format("{0}.{1}._sites.{2}", recordShortName, ActiveDirectorySite.GetComputerSite().Name, domainName),
							result => {
								Logger.Trace("Sites completed");
								ProvideResults(() => result_sites = result, completedEvent);
							});
					} else {
						Logger.Trace("Sites completed (not using sites)");
						// Without sites an empty result is stored at once, so a non-empty default
						// answer is enough immediately.
						ProvideResults(() => { result_sites = new ResultOrException(); }, completedEvent);
					}

					// This will fall back to any server it can find
					ResolveAsync(
						() => string.Format("{0}.{1}", recordShortName, domainName),
						result => {
							Logger.Trace("Default completed");
							ProvideResults(() => result_default = result, completedEvent);
						});

					Logger.Trace("Waiting for results");
					// Has no timeout of its own and returns only when ResultsSufficient is true.
					// At the latest that holds once both queries have reported.
					completedEvent.WaitOne();
					Logger.Trace("Results obtained");

					lock (endedLock) {
						ended = true;
					}

					// Site records come first, then default ones; a query still pending
					// contributes nothing.
					var values = new List<SrvRecord>();
					lock (resultLock) {
						if (result_sites?.result != null) {
							values.AddRange(result_sites.result);
						}
						if (result_default?.result != null) {
							values.AddRange(result_default.result);
						}
						// When there are no records at all, the domain-wide exception is rethrown.
						// A site failure alone never surfaces, and with no exception an empty list
						// is returned.
						if (values.Count == 0) {
							if (result_default?.exception != null) {
								throw result_default?.exception;
							}
						}
					}
					return values;
				}
			}
		}

		/// <summary>
		/// Failures before the request starts, including in nameGetter, and failures while reading
		/// the response both reach callback as an exception. Lookup therefore sees errors as
		/// results, not throws.
		/// </summary>
		private void ResolveAsync(Func<string> nameGetter, Action<ResultOrException> callback) {
			try {
				string name = nameGetter();
				Logger.Trace("Resolve started for: {0}", name);

				DnsClient.Default.BeginResolve(
					name,
					RecordType.Srv,
					ar => {
						try {
							var message = DnsClient.Default.EndResolve(ar);

							Logger.Trace("Resolve ended for: {0}", name);
							if (message == null) {
								throw new SrvLookupException("DNS request failed.");
							}
							if (message.ReturnCode != ReturnCode.NoError && message.ReturnCode != ReturnCode.NxDomain) {
								throw new SrvLookupException("DNS request failed: " + message.ReturnCode);
							}

							var answerRecords = new List<SrvRecord>();
							answerRecords.AddRange(message.AnswerRecords.OfType<SrvRecord>());
							// Sorted by ascending priority, then descending weight. E.g. (0,5),
							// (1,50), (0,10) becomes (0,10), (0,5), (1,50).
							var results = answerRecords.OrderBy(r => r.Priority).ThenByDescending(r => r.Weight).ToList();
							if (results.Count == 0) {
								Logger.Debug("No SRV records returned for {0}.", name);
							} else {
								Logger.Debug("SRV records returned for {0}:\r\n{1}", name, string.Join("\r\n", results.Select(record => record.ToString()).ToArray()));
							}
							callback(new ResultOrException { result = results });
						} catch (Exception ex) {
							Logger.Trace(ex, "Error occurred for: {0}", name);
							callback(new ResultOrException { exception = ex });
						}
					},
					null);
			} catch (Exception ex) {
				Logger.Trace(ex, "An unknown error occurred.");
				callback(new ResultOrException { exception = ex });
			}
		}

		private void ProvideResults(Action resultsChangeAction, ManualResetEvent completedEvent) {
			bool results;
			lock (resultLock) {
				resultsChangeAction();
				results = ResultsSufficient();
			}
			if (results) {
				lock (endedLock) {
					if (!ended) {
						completedEvent.Set();
					}
				}
			}
		}

		/// <summary>
		/// Example: sites return empty at 0.5s and default returns records at 1s, so the third test
		/// passes because a site result exists. If default answers at 0.3s and sites stay silent,
		/// the caller waits until sites report or the timer fires at 2s.
		/// </summary>
		private bool ResultsSufficient() {
			if (result_sites != null && result_default != null) {
				Logger.Trace("All completed");
				return true;
			}
			// A non-empty site answer releases the caller even while the default query is still
			// pending.
			if (result_sites?.result != null && result_sites.result.Count > 0) {
				Logger.Trace("Have sites");
				return true;
			}
			bool haveDefaultSrv = result_default?.result != null && result_default.result.Count > 0;
			bool siteResultObtained = result_sites != null;
			if (haveDefaultSrv && (waitingForSitesElapsed || siteResultObtained)) {
				Logger.Trace("Have default (and no need to wait for sites)");
				return true;
			}
			return false;
		}
	}
}
