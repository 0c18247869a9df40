/*
 * Turns one audited action into a single sentence saying who did what, on which object, with what
 * result, reason and detail. It writes that sentence to the NLog logger and to the Windows event
 * log. When the static reportEvents hook is set, it also copies the sentence into a report record.
 * Before the record is queued, cacheService checks whether the count for this reason and component
 * type is under the limit, over it, or has just reached it. In the last case a substitute limit
 * report is sent instead.
 */
using WELVALIA.Core.Reporting;
using WELVALIA.Core.Services;
using WELVALIA.Core.Services.Security;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.StringEnums;
using NLog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;
using System.Text;

namespace WELVALIA.Core
{
  /// <summary>
  /// An object for logging audit events.  If reporting is enabled, this can send data to the cloud reporting system.
  /// </summary>
  public static class AuditLog
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    /// <summary>
    /// Map the Windows .NET Audit EventLogEntryType to the text used in Cloud Reporting
    /// </summary>
    public static readonly Dictionary<EventLogEntryType, string> AuditResultMap = new Dictionary<EventLogEntryType, string>()
    {
      {EventLogEntryType.SuccessAudit, "Success"},
      {EventLogEntryType.FailureAudit, "Failure"},
      {EventLogEntryType.Error,"Error"},
      {EventLogEntryType.Information, "Information"},
      {EventLogEntryType.Warning, "Warning"}
    };

    /// <summary>
    /// Both static hooks are assigned from outside. The reporting branch runs only when
    /// reportEvents is non-null, and it then also calls cacheService, so the two have to be set
    /// together.
    /// </summary>
    public static IReportEvents reportEvents;
    public static ICacheService cacheService;

    /// <summary>
    /// The integer value of auditVerb becomes the event ID. Its string value becomes the verb in
    /// the text and the report's event type.
    /// </summary>
    public static void AuditEvent(AuditEvent auditVerb, string auditObject, EventLogEntryType entryType,
      WindowsIdentity specifiedAuditSubject = null, AuditReason reason = AuditReason.NoReason, string detail = null, ReportEventDataSerializable reportEventData = null)
    {
      string auditSubjName;
      string auditSubjSid = "";

      if (specifiedAuditSubject != null)
      {
        var identity = specifiedAuditSubject;

        // We specifically do not want to use the IdentityReference from the .User here. Though that's what we're
        // both trying to create and using. The Value of the SID needs to be the same SID used in GetSidFromStringSid.
        // The IdentityReference thinks the NT Authority prefix is part of the ID, that conflicts with matching.
        auditSubjName = identity.Name;
        if (identity.User != null) // incase it's an anonymous login (we dont' know user name).
        {
          auditSubjSid = identity.User.ToString();
        }
      }
      else
      {
        // Without an explicit identity, the subject is taken from the logged-in user of the
        // current call.
        LoggedInUser li = WcfSecurityChecks.GetLoggedInUser();
        auditSubjName = li.CreateReportsText();

        auditSubjSid = li.GetSidForReports();
      }
      string auditText;
      // An empty SID drops the SID part, for example for an anonymous identity whose User is null:
      // name N and verb V give "N executed V", otherwise "N (SID = S) executed V".
      if (String.IsNullOrEmpty(auditSubjSid))
      {
        auditText = String.Format("{0} executed {1}", auditSubjName, auditVerb.GetStringValue());
      }
      else
      {
        auditText = String.Format("{0} (SID = {1}) executed {2}", auditSubjName, auditSubjSid, auditVerb.GetStringValue());
      }
      if (auditObject != null)
      {
        auditText += String.Format(" on {0}", auditObject);
      }
      // The indexer throws KeyNotFoundException for any entry type missing from AuditResultMap.
      auditText += String.Format(" with result: {0}", AuditResultMap[entryType]);
      if (reason != AuditReason.NoReason)
      {
        auditText += String.Format(" (reason: {0})", reason.GetStringValue());
      }
      if (detail != null)
      {
        auditText += "; " + detail;
      }

      Logger.Info("Audit event ({0}, {1}): {2}", entryType, (int)auditVerb, auditText);

      // A failure to write the event log is only logged, so the report step below still runs.
      try
      {
        EventLog.WriteEntry("SOLVEREN Secure Authentication Auditing", auditText, entryType, (int)auditVerb);
      } catch (Exception e)
      {
        Logger.Error(e, "Unable to write to audit log.");
      }

      if (reportEvents != null)
      {
        // A caller-supplied record keeps fields set before the call, such as component_type, which
        // the limit check below reads; the audit fields set next overwrite anything the caller put
        // there.
        if (reportEventData == null) { reportEventData = new ReportEventDataSerializable(); }

        TextInfo textInfo = CultureInfo.InvariantCulture.TextInfo;

        string eventName = auditVerb.GetStringValue();


        reportEventData.time = DateTime.UtcNow;
        reportEventData.type = "audit";
        // ToTitleCase turns a verb string such as "logon" into "Logon"; a null verb string leaves
        // eventType null.
        reportEventData.eventType = eventName != null ? textInfo.ToTitleCase(eventName) : null; // eg Logon
        reportEventData.audit_object = auditObject;
        reportEventData.audit_entry_type = AuditResultMap[entryType]; // eg Success
        // A blank name falls back to the SID, so the caller name is empty only when both are.
        reportEventData.audit_caller_name = !String.IsNullOrWhiteSpace(auditSubjName) ? auditSubjName : auditSubjSid;
        reportEventData.audit_caller_sid = auditSubjSid;
        reportEventData.audit_reason = reason != AuditReason.NoReason ? reason.GetStringValue() : null;
        reportEventData.audit_detail = detail;
        reportEventData.audit_message = auditText;

        // Reason and detail are joined with "; ", so reason R and detail D give "R; D"; with
        // neither, info stays null.
        var infoSb = new StringBuilder();
        if (reason != AuditReason.NoReason)
        {
          infoSb.Append(reason.GetStringValue());
        }
        if (!String.IsNullOrEmpty(detail))
        {
          if (infoSb.Length > 0)
          {
            infoSb.Append("; ");
          }
          infoSb.Append(detail);
        }
        reportEventData.info = infoSb.Length > 0 ? infoSb.ToString() : null;

        // Ok queues the record, FupLimit drops it with only a trace line, and CreateFupReport
        // queues a substitute limit report in its place. AddEventAsync is not awaited here.
        switch (cacheService.CheckAndIncrementReportCountForFup(reason, reportEventData.component_type, BindingConfig.LimitReportsCount))
        {
          case ReportFupStatus.Ok:
            reportEvents.AddEventAsync(reportEventData);
            break;
          case ReportFupStatus.FupLimit:
            Logger.Trace("FUP limit of reports reached for reason: '{0}', component type: '{1}'", reason, reportEventData.component_type);
            break;
          case ReportFupStatus.CreateFupReport:
            reportEvents.AddEventAsync(CreateFupReport(reportEventData, auditVerb, reason));
            break;
        }
      }
    }

    /// <summary>
    /// Builds a fresh Error-type record with the FupLimitReached reason, whose info names the
    /// throttled reason and component type. Only the component fields are carried over, so the
    /// original user, object and message are not sent.
    /// </summary>
    private static ReportEventDataSerializable CreateFupReport(ReportEventDataSerializable reportEventData, AuditEvent auditVerb, AuditReason reason)
    {
      var x = new ReportEventDataSerializable();

      var auditVerbString = auditVerb.GetStringValue();

      x.time = DateTime.UtcNow;
      x.type = "audit";
      x.audit_entry_type = AuditResultMap[EventLogEntryType.Error];
      x.audit_reason = AuditReason.FupLimitReached.GetStringValue();
      x.info = String.Format("FUP limit reached for report reason '{0}' from component '{1}'. Please check these reports and resolve potential problem.", reason, reportEventData.component_type);

      x.AddComponent(reportEventData.component_type, reportEventData.component_key, reportEventData.component_name);

      return x;
    }
  }
}
