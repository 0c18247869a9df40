/*
 * Holds one report event as public fields rather than properties, with no DataContract attribute.
 * Each new instance is given its own identifier.
 */
using System;
using System.Runtime.Serialization.Json;

namespace WELVALIA.Services.Interfaces.DTOs
{
	public class ReportEventDataSerializable
	{
		public string id;
		public DateTime time;
		public string type;
		public string eventType;
		public string audit_object;
		public string audit_entry_type;
		public string audit_caller_name;
		public string audit_caller_sid;
		public string audit_reason;
		public string audit_detail;
		public string audit_message;
		public string applog_message;
		public string user;
		public string realm;
		public string component_type;
		public string component_type_name;
		public string component_key;
		public string component_name;
		public string info;

		/// <summary>
		/// Assigns a fresh GUID string on every construction, such as
		/// "xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx" (36 characters in the default format).
		/// </summary>
		public ReportEventDataSerializable() : base()
		{
			this.id = Guid.NewGuid().ToString();
		}
	}
}
