using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceModel;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;

namespace WELVALIA.Utilities.Logging
{
    /// <summary>
    /// Writes audit events to NLog and to the Windows event log.
    /// </summary>
    public static class AuditLog
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly Dictionary<EventLogEntryType, string> AuditResultMap = new Dictionary<EventLogEntryType,string>
        {
            {EventLogEntryType.SuccessAudit, "Success"},
            {EventLogEntryType.FailureAudit, "Failure"},
            {EventLogEntryType.Error, "Error"},
            {EventLogEntryType.Information, "Information"},
            {EventLogEntryType.Warning, "Warning"}
        };

        /// <summary>
        /// Records an audit event to the "SOLVEREN Secure Authentication Auditing" log.
        /// </summary>
        /// <param name="auditVerb">The action that was attempted.  An example would be "Modify Server Config".</param>
        /// <param name="auditObject">The object on which the action is being attempted.  An example would be an AD Username like "DOMAIN\\user".</param>
        /// <param name="entryType">Indicates the result of the action.</param>
        /// <param name="category">Used for log filtering purposes.  Indicates which area of the program this event concerns.</param>
        /// <param name="specifiedAuditSubject">The user identity who had security rights to perform the operation.</param>
        /// <param name="reason">Indicates why an audit event is failing.</param>
        /// <param name="detail">Optional details to include in the log message.  Try to make the events human-readable.</param>
        public static void AuditEvent(AuditEvent auditVerb, string auditObject, EventLogEntryType entryType, AuditCategory category, WindowsIdentity specifiedAuditSubject = null, AuditReason reason = AuditReason.NoReason, string detail = null)
        {
            string sid = "";
            string windowsName;

            // With no explicit subject outside a WCF call, the process identity is used and no SID
            // is written.
            if (specifiedAuditSubject == null && ServiceSecurityContext.Current == null)
            {
                // Not a WCF operation
                windowsName = WindowsIdentity.GetCurrent() != null ? WindowsIdentity.GetCurrent().Name : "User Unknown";
            }
            else
            {

                // We are in a remoting operation
                var auditSubject = specifiedAuditSubject ?? ServiceSecurityContext.Current.WindowsIdentity;

                windowsName = auditSubject.Name;

                if (auditSubject.User != null)
                {
                    sid = auditSubject.User.ToString();
                }
            }
            var summaryMessage = string.IsNullOrEmpty(sid)
                ? string.Format("{0} executed {1}", windowsName, StringEnums.GetStringValue(auditVerb))
                : string.Format("{0} (SID = {1}) executed {2}", windowsName, sid, StringEnums.GetStringValue(auditVerb));

            if (auditObject != null)
            {
                summaryMessage += string.Format(" on {0}", auditObject);
            }

            // Throws KeyNotFoundException for an entry type absent from the map.
            summaryMessage += string.Format(" with result: {0}", AuditResultMap[entryType]);

            if (reason != AuditReason.NoReason)
            {
                summaryMessage += string.Format(" (reason: {0})", StringEnums.GetStringValue(reason));
            }

            if (detail != null)
            {
                summaryMessage = summaryMessage + "; " + detail;
            }

            // log to NLog and original audit log
            Logger.Info("Audit event ({0}, {1}): {2}", entryType, (int)auditVerb, summaryMessage);

            try {
                // The audit verb value is also the event id; writing can fail when the source is
                // not registered, and the failure is only logged.
                EventLog.WriteEntry("SOLVEREN Secure Authentication Auditing", summaryMessage, entryType, (int)auditVerb);
            }
            catch (Exception e) {
                Logger.ErrorException("Unable to write to audit log.", e);
            }
        }
    }
}
