/*
 * Plain data holder for one notification: its type, timestamp, title and description.
 */
using System;

namespace WELVALIA.Core.Notifications
{
	public class Notification
	{
		public string type;
		public DateTime dateTime;
		public string title;
		public string description;
	}
}
