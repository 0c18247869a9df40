/*
 * Base for the per-application environments. Subclasses supply the URL pattern lists, log-off
 * URLs, session manager and identity extractor. The constructor joins the lists into three
 * case-insensitive compiled regexes that the handlers test app-relative paths against. The class
 * also builds a composite session storage and hands out a new request context for each request. It
 * returns a DefaultApplicationHandler unless a subclass overrides that.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WELVALIA.IISFilter.Assets;
using WELVALIA.IISFilter.BackgroundLogin;
using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Handler;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using WELVALIA.IISFilter.SessionStorage;
using System.Web;

namespace WELVALIA.IISFilter.Environment
{
	public abstract class BaseEnvironment : IEnvironment
	{
        protected readonly String SessionCookieName = "ESETSECAUTH_authenticated"; // If you change this, change it in other environments too.

		private IEnvironmentConfig _config;
		private readonly IEnvironmentConfigManager _configManager;

		private readonly Regex _urlsToInterceptRegex;
		private readonly Regex _urlsToIgnoreRegex;
		private readonly Regex _applicationLogOffUrlRegex;

		private readonly SessionStorage_Composite _sessionStorage;

		public abstract ISessionManager SessionManager { get; }

		public abstract IIdentityExtractor IdentityExtractor { get; }

		protected abstract String[] UrlsToIntercept { get; }

		protected abstract String[] UrlsToIgnore { get; }

		protected abstract String ApplicationLogOffUrl { get; }

	    protected abstract String ApplicationAdditionalClearCookieUrl { get; }

		public abstract String ApplicationLogOffRedirectUrl { get; }

		protected BaseEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
		{
			_config = config;
			_configManager = configManager;

			// These abstract and virtual members are read while the base constructor runs, so
			// overrides execute before the derived constructor body and must not rely on fields it
			// sets. UseVirtualPathProvider likewise resolves to the most-derived override, so
			// SharePoint environments get the internal patterns for false.
			var interceptions = UrlsToIntercept;
			var ignores = UrlsToIgnore.Concat(Assets.Constants.GetInternalUrlPatterns(UseVirtualPathProvider)).ToArray();

			// Joining with | makes a path match when any one pattern matches, and anchors such as
			// ^ and $ bind within their own alternative. For example ~/sites/a.png matches the
			// intercept pattern ~/.* and also the ignore pattern \.png$, so it is not intercepted.
			_urlsToInterceptRegex = new Regex(String.Join("|", interceptions), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
			_urlsToIgnoreRegex = new Regex(String.Join("|", ignores), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

            var logOffUrls = new List<String>();
		    // Null entries are skipped, so an environment without an additional clear-cookie URL
		    // contributes only its log-off pattern.
		    if (ApplicationLogOffUrl != null)
		    {
                logOffUrls.Add(ApplicationLogOffUrl);
            }
		    if (ApplicationAdditionalClearCookieUrl != null)
		    {
                logOffUrls.Add(ApplicationAdditionalClearCookieUrl);
            }

			_applicationLogOffUrlRegex = new Regex(String.Join("|", logOffUrls.ToArray()), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

			_sessionStorage = new SessionStorage_Composite();

			_sessionStorage.AddPossibleStorage(new SessionStorage_OrigSession());
			_sessionStorage.AddPossibleStorage(new SessionStorage_CustomSession());
		}

		public IRequestContext CreateRequestContext(HttpContext context)
		{
			return new AppRequestContext(context, IdentityExtractor);
		}

		public virtual IApplicationHandler CreateApplicationHandler()
		{
			return new DefaultApplicationHandler(this);
		}

		public IEnvironmentConfig Config { get { return _config; } }

		public ISessionStorage SessionStorage { get { return _sessionStorage; } }

		public virtual IBackgroundLogin BackgroundLogin { get { return NoBackgroundLogin.Instance; } }

		public virtual Regex UrlsToInterceptRegex { get { return _urlsToInterceptRegex; } }

		public virtual Regex UrlsToIgnoreRegex { get { return _urlsToIgnoreRegex; } }

		public virtual Regex ApplicationLogOffUrlRegex { get { return _applicationLogOffUrlRegex; } }

		public virtual bool UseVirtualPathProvider { get { return true; } }

		public virtual bool IsLoginPreservingAlrilixCookie(IRequestContext context)
		{
			return false;
		}
	}
}
