/*
 * Turns application events into notification emails. Events arrive through AddNotification or
 * AddNotificationFromReportEvent, which rename the event type through the alias table, reload
 * settings at most every 15 seconds, and pass only enabled types to SendNotification.
 * SendNotification either mails at once or queues into a batch, which is flushed once the
 * throttling interval in minutes has passed. SendOldNotifications lets a periodic caller flush
 * that batch. Cached settings and batch state are handled under settingsLock. License changes are
 * saved with a random token and reported from a background thread after a 5-second delay.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using WELVALIA.Core.Email;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Core.Licensing.Interfaces.StringEnums;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Storage;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using NLog;
using Newtonsoft.Json;

namespace WELVALIA.Core.Notifications
{
	public class NotificationManager : INotificationManager
	{
		public static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		
		private const string titleUserLocked = "User Locked";
		private const string titleUserUnlocked = "User Unlocked";
		private const string productName = "SOLVEREN Secure Authentication";
		private const string licenseTitle = "ALRILIX Subscription";
		
		/// <summary>
		/// Taken around each settings refresh and around all work on notificationBatch and
		/// lastNotificationBatch.
		/// </summary>
		private object settingsLock = new object();
		/// <summary>
		/// MinValue makes the first RefreshSettings call load settings whatever the 15-second
		/// window says.
		/// </summary>
		private DateTime lastSettingsRefresh = DateTime.MinValue;
		/// <summary>
		/// MinValue means the first queued notification goes out at once, since the elapsed time
		/// exceeds any throttling interval.
		/// </summary>
		private DateTime lastNotificationBatch = DateTime.MinValue;
		/// <summary>
		/// Null until settings load, and treated as disabled by GetValueOrDefault(false).
		/// </summary>
		private bool? enabled;
		private string targetEmail;
		/// <summary>
		/// Batch interval in minutes; 0 means each notification is mailed on its own immediately.
		/// </summary>
		private int throttling;
		private List<string> enabledTypes;
		private IEmailSender _emailSender;
		/// <summary>
		/// License status last read from settings, as the int value of LicenseStatus;
		/// UpdateLicenseState compares against it to skip unchanged states.
		/// </summary>
		private int licenseState;

		private List<Notification> notificationBatch;
		private List<string> allTypes;
		/// <summary>
		/// Maps an incoming event name to the name listed in allTypes, which is the name
		/// enabledTypes is checked against.
		/// </summary>
		private Dictionary<string, string> typeAlias;

		private const string licenseNotif = "Subscription";
		private readonly IStorageProvider _storageProvider;
		/// <summary>
		/// HTML fragment for one notification, holding placeholders that SendEmail replaces.
		/// </summary>
		private string templateNotification;
		/// <summary>
		/// HTML placed between consecutive notification fragments in one email.
		/// </summary>
		private string templateNotificationSeparator;
		
		public NotificationManager(IStorageProvider storageProvider, IEmailSender emailSender)
		{
			_emailSender = emailSender;
			_storageProvider = storageProvider;
			
			notificationBatch = new List<Notification>();
			allTypes = new List<string>();
			typeAlias = new Dictionary<string, string>();
			
			// allTypes receives the alias where one is given, so for locked accounts it holds
			// "User Locked" and typeAlias maps "User Account Has Been Locked" to it.
			AddType("Server Startup");
			AddType("Error");
			AddType("Web Console Login");
			AddType("User Account Has Been Locked", titleUserLocked);
			AddType("Unlock User", titleUserUnlocked);
			AddType(licenseNotif);

			// Loads settings right away because lastSettingsRefresh is still MinValue.
			RefreshSettings();

			Assembly currentAssembly = Assembly.GetExecutingAssembly();
			// Both templates are embedded resources of this assembly and are read once here.
			using (Stream stream = currentAssembly.GetManifestResourceStream("WELVALIA.Core.Notifications.resources.templateNotification.html"))
			using (StreamReader reader = new StreamReader(stream))
			{
				this.templateNotification = reader.ReadToEnd();
			}
			using (Stream stream = currentAssembly.GetManifestResourceStream("WELVALIA.Core.Notifications.resources.templateNotificationSeparator.html"))
			using (StreamReader reader = new StreamReader(stream))
			{
				this.templateNotificationSeparator = reader.ReadToEnd();
			}
		}
		
		/// <summary>
		/// Registers a type name for GetAllTypes; with an alias, only the alias is listed and
		/// incoming events carrying the raw name are renamed to it.
		/// </summary>
		private void AddType(string type, string alias = null)
		{
			allTypes.Add(alias ?? type);
			if (alias != null)
				typeAlias[type] = alias;
		}
		
		/// <summary>
		/// Overload for audit events, registering their title-cased string value.
		/// </summary>
		private void AddType(AuditEvent auditType, string alias = null)
		{
			AddType(AuditTypeToString(auditType), alias);
		}

		private string AuditTypeToString(AuditEvent auditType)
		{
			var str = auditType.GetStringValue();
			// ToTitleCase capitalises the first letter of each word, so "user login" becomes "User
			// Login"; words already in all capitals stay as they are.
			return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(str);
		}

		/// <summary>
		/// Returns the internal list itself, not a copy.
		/// </summary>
		public List<string> GetAllTypes()
		{
			return allTypes;
		}

		/// <summary>
		/// Reloads the cached settings from core settings at most once per 15 seconds.
		/// </summary>
		private void RefreshSettings()
		{
			var now = DateTime.Now;
			var period = now - lastSettingsRefresh;
			// Example: last refresh at 10:00:00; a call at 10:00:10 keeps the cached values (10 <
			// 15), while a call at 10:00:20 reloads them.
			if(period.TotalSeconds < 15)
				return;
			
			lastSettingsRefresh = now;

			var coreSettingsAccess = new CoreSettingsAccess(_storageProvider.Get().settingsProvider);
			var notifications = coreSettingsAccess.GetNotifications();
			enabled = notifications.enabled;
			targetEmail = notifications.emailTarget;
			enabledTypes = notifications.enabledTypes;
			throttling = notifications.throttling;
			licenseState = notifications.licenseState;
		}

		public void AddNotification(string type, string title, string description)
		{
			try
			{
				// The raw event name is renamed to its alias before the enabled check, because
				// enabledTypes holds the names from allTypes.
				if(typeAlias.ContainsKey(type))
					typeAlias.TryGetValue(type, out type);

				lock(settingsLock)
				{
					RefreshSettings();

					// Notifications that are disabled or of an unlisted type are dropped silently,
					// not queued.
					if(enabled.GetValueOrDefault(false) && enabledTypes.Contains(type))
						SendNotification(new Notification {dateTime = DateTime.Now, type = type, title = title, description = description});
				}
			}
			catch(Exception exp)
			{
				// Any exception is logged and swallowed, so the caller raising the event carries
				// on.
				Logger.Warn(exp, "Notification error");
			}
		}
			
		public void AddNotificationFromReportEvent(ReportEventDataSerializable eventData)
		{
			try
			{
				var eventType = eventData.eventType;
				if(typeAlias.ContainsKey(eventType))
					typeAlias.TryGetValue(eventType, out eventType);

				lock(settingsLock)
				{
					RefreshSettings();

					if(enabled.GetValueOrDefault(false) && enabledTypes.Contains(eventType))
					{
						string description;
						// These checks use the raw event name, not the alias, so these three
						// events get a user and realm line while every other event uses
						// eventData.info.
						if(eventData.eventType == "User Account Has Been Locked" || eventData.eventType == "Unlock User" || eventData.eventType == "Web Console Login")
							description = $"User = {eventData.user} ({ConvertToRealmNameIfFound(eventData.realm)})";
						else
							description = eventData.info;
						// The aliased name serves as both type and title.
						SendNotification(new Notification {dateTime = DateTime.Now, type = eventType, title = eventType, description = description});
					}
				}
			}
			catch(Exception exp)
			{
				Logger.Warn(exp, "Notification error");
			}
		}

		/// <summary>
		/// Returns the realm's full name when storage finds it, otherwise the input text unchanged.
		/// </summary>
		private string ConvertToRealmNameIfFound(string realm)
		{
			var realmKey = WELVALIA.Utilities.Realms.RealmKey.FromText(realm);
			var nameRealm = _storageProvider.Get().realmStorage.LoadRealm(realmKey, false);
			if(nameRealm == null)
			{
				Logger.Warn("Realm not found: {0}", realm);
				return realm;
			}
			return nameRealm.ToUserRealm().FullName;
		}

		private void SendNotification(Notification notification)
		{
			// Without SMTP configuration the notification is discarded, not kept for later.
			if(!_emailSender.IsConfigured())
			{
				Logger.Debug("Skipping notification '{0}' due to missing smtp configuration", notification.title);
				return;
			}

			// Immediate mode: any batch still queued from an earlier non-zero throttling is
			// flushed first, so mails go out in event order.
			if(throttling == 0)
			{
				SendBatchNotifications(true);

				try
				{
					SendEmail(new List<Notification> {notification}, false);
				}
				catch(Exception exp)
				{
					Logger.Warn(exp, "Notification error");
				}
			}
			else
			{
				Logger.Debug("Adding notification '{0}' to batch", notification.title);
				// Batch mode: the new item is queued, and the whole batch goes out only if the
				// interval has elapsed.
				notificationBatch.Add(notification);
				SendBatchNotifications(false);
			}
		}

		/// <summary>
		/// Public flush point: refreshes settings, then sends the batch if it is due or if forceNow
		/// is set.
		/// </summary>
		public void SendOldNotifications(bool forceNow)
		{
			lock(settingsLock)
			{
				RefreshSettings();
				SendBatchNotifications(forceNow);
			}
		}
			
		private void SendBatchNotifications(bool forceNow)
		{
			try
			{
				if(notificationBatch.Count == 0)
					return;

				var now = DateTime.Now;
				var period = now - lastNotificationBatch;

				// Example: throttling 10, last batch sent at 10:00; an item at 10:04 stays queued
				// (4 < 10), and the next call at 10:12 sends every queued item (12 >= 10) and
				// restarts the interval.
				if(forceNow || period.TotalMinutes >= throttling)
				{
					SendEmail(notificationBatch, true);
					// The batch is cleared only after SendEmail returns, so it is kept when
					// sending throws.
					notificationBatch.Clear();
					lastNotificationBatch = now;
				}
			}
			catch(Exception exp)
			{
				Logger.Warn(exp, "Notification error");
			}
		}
			
		/// <summary>
		/// Applies each placeholder replacement in turn over the whole template.
		/// </summary>
		private string ReplaceTemplate(string template, List<Tuple<string, string>> data)
		{
			foreach(var tuple in data)
				template = template.Replace(tuple.Item1, tuple.Item2);
			return template;
		}
			
		private void SendEmail(List<Notification> notifications, bool throttling)
		{
			var data = new List<Tuple<string, string>>();
			StringBuilder csv = new StringBuilder();
			StringBuilder html = new StringBuilder();

			// Batched mail shows a count in the subject; single mail uses the first item's title,
			// which needs the list to hold at least one item.
			string title = throttling ?
				$"{productName} – Notifications ({notifications.Count})" :
				$"{productName} - {notifications[0].title}";

			for(int i = 0; i < notifications.Count; i++)
			{
				var notification = notifications[i];

				// Each item also becomes a CSV line "dateTime;title;description", passed to the
				// sender alongside the HTML.
				csv.Append(notification.dateTime);
				csv.Append(';');
				csv.Append(notification.title);
				csv.Append(';');
				csv.AppendLine(notification.description);

				// data is reused for each item, so it is cleared before being refilled.
				data.Clear();
				data.Add(new Tuple<string, string>("%ALRILIX_NOTIFICATION_DATETIME%", notification.dateTime.ToString()));
				// Description and title are HTML-encoded before insertion; the title shows in the
				// body only for batched mail, since single mail carries it in the subject.
				data.Add(new Tuple<string, string>("%ALRILIX_NOTIFICATION_DESCRIPTION%", WebUtility.HtmlEncode(notification.description)));
				data.Add(new Tuple<string, string>("%ALRILIX_NOTIFICATION_TITLE%", throttling ? $"<div>{WebUtility.HtmlEncode(notification.title)}</div>" : string.Empty));
				string htmlPart = ReplaceTemplate(templateNotification, data);

				// The separator goes only between items, never before the first.
				if(i > 0)
					html.AppendLine(templateNotificationSeparator);
				html.AppendLine(htmlPart);
			}

			_emailSender.SendEmail(targetEmail, title, html.ToString(), csv.ToString(), "notification");
		}

		/// <summary>
		/// Saves a changed license status with a fresh random token and starts a thread that
		/// reports it later; an unchanged status does nothing.
		/// </summary>
		public void UpdateLicenseState(LicenseStatus newLicenseState)
		{
			lock(settingsLock)
			{
				RefreshSettings();
			}
			
			// Compares with the cached value from the last settings refresh.
			if(licenseState == (int)newLicenseState)
				return; //no change
			
			var coreSettingsAccess = new CoreSettingsAccess(_storageProvider.Get().settingsProvider);
			var notifications = coreSettingsAccess.GetNotifications();
			
			notifications.licenseState = (int)newLicenseState;
			// The token marks this change; a later change overwrites it before the delayed check
			// runs.
			notifications.licenseRandom = new Random().Next();
			// Settings are written back as JSON under "Core"/"notifications", where the next
			// RefreshSettings reads them.
			_storageProvider.Get().settingsProvider.SetCoreSetting("Core", "notifications", JsonConvert.SerializeObject(notifications));

			var tLicense = new System.Threading.Thread(() => CheckLicense(notifications.licenseRandom));
			tLicense.Start();
		}

		/// <summary>
		/// Waits 5 seconds, then reports only if no newer change has replaced the token. Example:
		/// Warning and then Deactivated 2 seconds apart; the first thread finds the second token
		/// and returns, and the second thread sends the Deactivated message.
		/// </summary>
		private void CheckLicense(int myRandom)
		{
			System.Threading.Thread.Sleep(5000);

			var coreSettingsAccess = new CoreSettingsAccess(_storageProvider.Get().settingsProvider);
			var notifications = coreSettingsAccess.GetNotifications();

			if(notifications.licenseRandom != myRandom)
				return;
			// Statuses without a case here send nothing; each message goes through
			// AddNotification, so the "Subscription" type must be enabled for it to be sent.
			switch((LicenseStatus)notifications.licenseState)
			{
				case LicenseStatus.Deactivated:
					AddNotification(type: licenseNotif, title: licenseTitle, description: $"Your subscription has been deactivated. {productName} functionality has been disabled.");
					break;
				case LicenseStatus.Warning:
					AddNotification(type: licenseNotif, title: licenseTitle, description: "Your subscription is close to the allowed limits or became invalid for other reasons.");
					break;
				case LicenseStatus.ViolationFullFunctionality:
					AddNotification(type: licenseNotif, title: licenseTitle, description: "Your subscription has exceeded the allowed limits or became invalid for other reasons.");
					break;
				case LicenseStatus.ViolationLimitedFunctionality:
					AddNotification(type: licenseNotif, title: licenseTitle, description: $"Your subscription has exceeded the allowed limits or became invalid for other reasons. {productName} functionality has been limited.");
					break;
				case LicenseStatus.Disabled:
					AddNotification(type: licenseNotif, title: licenseTitle, description: $"Your subscription has exceeded the allowed limits or became invalid for other reasons. {productName} functionality has been disabled.");
					break;
			}
		}
	}
}
