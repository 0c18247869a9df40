/*
 * Supplies a web login screen handler with what it needs about the current web console request.
 * The client IP and preferred languages come from the current WCF call, and the component type is
 * fixed as "webconsole". Session values are read and written in the dictionary given to the
 * constructor, so the caller sees every change. LogIn issues a full web admin token for the admin
 * user given to the constructor.
 */
using NLog;
using System;
using System.Collections.Generic;

using WELVALIA.Core.Services;
using WELVALIA.ExternalComponentCommon.WebLoginScreen;

namespace WELVALIA.Core
{
	internal class WebLoginScreenHandlerCallbacks : IWebLoginScreenHandlerCallbacks
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private WebUser adminUser;
		/// <summary>
		/// Held by reference rather than copied, so sets and removals here change the caller's own
		/// dictionary.
		/// </summary>
		private Dictionary<string, string> session;

		public WebLoginScreenHandlerCallbacks(WebUser adminUser, Dictionary<string, string> session)
		{
			this.adminUser = adminUser;
			this.session = session;
		}

		public string GetUserIp()
		{
			return WcfSecurityChecks.GetWcfClientIp();
		}

		public string GetComponentType()
		{
			return "webconsole";
		}

		public string GetSessionValue(string key)
		{
			Logger.Trace("Getting session value: {0}", key);
			string result = null;
			// TryGetValue leaves result null for a missing key, so a missing key and a stored null
			// both return null.
			session.TryGetValue(key, out result);
			Logger.Trace("Session value: {0} present={1}", key, result != null);
			return result;
		}

		public void SetSessionValue(string key, string value)
		{
			Logger.Trace("Setting session value: {0}", key);
			session[key] = value;
		}

		public void RemoveSessionValue(string key)
		{
			Logger.Trace("Removing session value: {0}", key);
			session.Remove(key);
		}

		public void LogIn()
		{
			Logger.Trace("Logging in");
			// The token uses only the adminUser given to the constructor; nothing is taken from
			// the session.
			WcfSecurityChecks.CreateFullWebAdminToken(adminUser.userName, adminUser.domainName, adminUser.id);
		}

		public bool IsLoggedIn()
		{
			// Throws, so a handler using these callbacks must not ask whether the user is logged
			// in.
			throw new Exception("Not supported");
		}

		public Dictionary<string, string> GetComponentRegistrationAdditionalParams()
		{
			// Null stands for no additional registration parameters.
			return null;
		}

		public bool CustomLogoSupported()
		{
			return false;
		}

		public string[] GetPreferredLanguages()
		{
			return ClientPreferredLanguages.GetPreferredLanguagesFromWcf();
		}
	}
}
