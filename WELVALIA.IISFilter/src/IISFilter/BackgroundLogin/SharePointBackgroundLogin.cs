/*
 * Recognizes background requests by user-agent markers and keeps an in-memory whitelist keyed by
 * user key and client IP. Start adds or refreshes an entry, the check reports and refreshes it,
 * and End removes it, each under one lock and each pruning entries idle for over an hour. The
 * dictionary is per instance, so whitelisting holds across requests only if the same instance is
 * reused.
 */
using WELVALIA.IISFilter.Context;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using WELVALIA.ExternalComponentCommon;

namespace WELVALIA.IISFilter.BackgroundLogin
{
	internal class SharePointBackgroundLogin : IBackgroundLogin
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private static readonly TimeSpan sessionValidity = TimeSpan.FromHours(1);

		public bool IsBackgroundRequest(IRequestContext context)
		{
			// A missing user agent returns false; the marker checks are case-sensitive, so a
			// lowercase "microsoft office" prefix fails the first test.
			var ua = context.Request.UserAgent;
			Logger.Trace("User agent: {0}", ua);

			if (ua == null)
				return false;

			// http://msdn.microsoft.com/en-us/library/ff512352(v=office.12).aspx
			if (ua.StartsWith("Microsoft Office"))
				return true;

			//http://msdn.microsoft.com/en-us/library/ee940367
			if (ua.Contains("ms-office"))
				return true;

			if (ua.Contains("MSOffice"))
				return true;

			// Hit from Sharepoint Designer - might even suplant the armour included ExcludeUserAgentRule
			if (ua.Contains("WebDAV"))
				return true;

			return false;
		}

		public bool IsWhitelistedForBackgroundLogins_AndProlong(IRequestContext context)
		{
			Logger.Trace("Checking whitelisting: {0}", context.User);

			lock (Lock)
			{
				RemoveOldSessions();

				// Pruning runs before the lookup, so an entry idle for over an hour is not found
				// and the call returns false.
				Items.TryGetValue(CreateItemKey(context), out var itemValue);
				if (itemValue != null)
				{
					Logger.Trace("User is whitelisted for apps: {0}", context.User);
					// Refreshing lastUsed slides the one-hour window forward on each successful
					// check.
					itemValue.lastUsed = DateTime.UtcNow;
					return true;
				}

				return false;
			}
		}

		public void StartWhitelistingForBackgroundLogins(IRequestContext context)
		{
			Logger.Trace("Starting whitelisting: {0}", context.User);

			lock (Lock)
			{
				Items.TryGetValue(CreateItemKey(context), out var itemValue);
				if (itemValue == null)
				{
					var itemKey = CreateItemKey(context);
					var value = new ItemValue ();
					Items[itemKey] = value;
					itemValue = value;
				}

				itemValue.lastUsed = DateTime.UtcNow;

				RemoveOldSessions();
			}
		}

		public void EndWhitelistingForBackgroundLogins(IRequestContext context)
		{
			Logger.Trace("Ending whitelisting for: {0}", context.User);

			lock (Lock)
			{
				Items.Remove(CreateItemKey(context));
				RemoveOldSessions();
			}
		}

		private static ItemKey CreateItemKey(IRequestContext context)
		{
			var itemKey = new ItemKey();
			itemKey.username =  context.UserKey;
			// The IP comes from IpFromRequest with the configured component type, so one user from
			// two addresses gets two separate entries.
			itemKey.ip = IpFromRequest.getIPAddress(context.Request, TwoFactorModule.Environment.Config.ComponentType);
			Logger.Trace("Created item key: username={0}, ip={1}", itemKey.username, itemKey.ip);
			return itemKey;
		}

		private class ItemKey
		{
			public string username;
			public string ip;

			/// <summary>
			/// Keys are equal when both username and IP match by ordinal comparison, which agrees
			/// with GetHashCode for dictionary lookups.
			/// </summary>
			public override bool Equals(object other)
			{
				if (other == null)
					return false;

				var key = other as ItemKey;
				if (key == null)
					return false;

				if (username != key.username)
					return false;

				if (ip != key.ip)
					return false;

				return true;
			}

			public override int GetHashCode()
			{
				unchecked
				{
					int hash = 17;
					hash = hash * 23 + username.GetHashCode();
					hash = hash * 23 + ip.GetHashCode();
					return hash;
				}
			}
		}

		private class ItemValue
		{
			public DateTime lastUsed;
		}

		private Dictionary<ItemKey, ItemValue> Items = new Dictionary<ItemKey, ItemValue>();
		private object Lock = new object();

		/// <summary>
		/// Collects keys first and removes them afterwards, because removing from a Dictionary
		/// while enumerating it throws. Callers hold Lock. Example: lastUsed 10:00 and now 11:01
		/// gives 61 minutes, over the hour, so the entry goes; an entry whose lastUsed is later
		/// than now is kept.
		/// </summary>
		private void RemoveOldSessions()
		{
			var toBeRemoved = new HashSet<ItemKey>();
			var now = DateTime.UtcNow;

			foreach (var x in Items)
			{
				// no Utc? -> timezone was changed -> use expired key anyway 
				if (now > x.Value.lastUsed && now - x.Value.lastUsed > sessionValidity)
				{
					toBeRemoved.Add(x.Key);
				}
			}

			foreach (var itemKey in toBeRemoved)
			{
				Logger.Trace("Removing whitelisting for (expired): {0}", itemKey.username);
				Items.Remove(itemKey);
			}
		}
	}
}
