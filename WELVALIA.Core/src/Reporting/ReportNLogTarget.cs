/*
 * Turns NLog events into "applog" report events and passes them to an IReportEvents sink. Write
 * fills a ReportEventDataSerializable with the UTC timestamp, the level name and the formatted
 * message, and copies the message into info as well. For Error events it appends the short host
 * name, which the constructor resolves once.
 */
using System;
using System.Net;
using NLog;
using NLog.Targets;
using NLog.Config;
using WELVALIA.Services.Interfaces.DTOs;

namespace WELVALIA.Core.Reporting
{
    public sealed class ReportNLogTarget : TargetWithLayout
    {
        public IReportEvents reportEvents;

        private string hostname;

        public ReportNLogTarget(IReportEvents reportEvents)
        {
            var fqdn = Dns.GetHostEntry("").HostName;
            // Keeps only the first dot-separated label of the resolved name, so "web01.corp.local"
            // becomes "web01".
            this.hostname = fqdn.Split('.')[0];
            this.reportEvents = reportEvents;
        }

        protected override void Write(LogEventInfo logEvent)
        {
            var dtoEvent = new ReportEventDataSerializable();
            dtoEvent.time = logEvent.TimeStamp.ToUniversalTime();
            dtoEvent.type = "applog";
            dtoEvent.eventType = logEvent.Level.ToString();
            dtoEvent.applog_message = FormatMessage(logEvent);
            // Only Error gets the server suffix; Fatal, Warn and other levels keep the bare
            // message.
            if (logEvent.Level == LogLevel.Error)
            {
                dtoEvent.applog_message = string.Format("{0}  Server: {1}", dtoEvent.applog_message, this.hostname);
            }
            dtoEvent.info = dtoEvent.applog_message;
            reportEvents.AddEventAsync(dtoEvent);
        }

        private static string FormatMessage(LogEventInfo logEvent)
        {
            // An empty or null template yields a null message rather than an empty string.
            if (string.IsNullOrEmpty(logEvent.Message))
            {
                return null;
            }

            if (logEvent.Parameters == null || logEvent.Parameters.Length == 0)
            {
                return logEvent.Message;
            }

            try
            {
                // A template and arguments that don't match fall back to the raw template instead
                // of failing the log write, so "{1} failed" with one argument is reported
                // unformatted.
                return string.Format(logEvent.Message, logEvent.Parameters);
            }
            catch (FormatException)
            {
                return logEvent.Message;
            }
        }
    }
}
