/*
 * Supports Remote Desktop Web Access. Its bootstrapper registers the component as "iis_rdweb" and
 * builds the environment from the returned config. The environment ties its session hash to the
 * ASP.NET_SessionId cookie, accepts local users and adds a background login. It decides from the
 * Referer header whether a POST is a login that keeps the ALRILIX cookie. It derives the log-off
 * redirect from the first path segment of the request's return URL.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Assets;
using WELVALIA.IISFilter.BackgroundLogin;
using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using NLog;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Web;

namespace WELVALIA.IISFilter.Environment.RemoteDesktopWeb
{
    internal static class RemoteDesktopWebUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static bool CalledFromHtml5Web(IRequestContext context)
        {
            Logger.Trace("Checking whether called from HTML 5 web");
            string text = context.Request.Headers["Referer"];
            if (string.IsNullOrEmpty(text))
            {
                Logger.Trace("No referer - returning false");
                return false;
            }
            Logger.Trace("Referer: {0}", text);
            // Without this trim, a referer ending in "/" would yield an empty last segment and
            // never match.
            text = text.TrimEnd(new char[] { '/' });
            int num = text.LastIndexOf('/');
            // A referer with no slash at all has no segment to test.
            if (num == -1)
            {
                return false;
            }
            string text2 = text.Substring(num + 1).ToLowerInvariant();
            return text2 == "webclient" || text2.StartsWith("webclient-");
        }
    }

    public class RemoteDesktopWebBootstrapper : IEnvironmentBootstrapper, IEnvironmentConfigManager
    {
        private readonly Version _applicationVersion;

        public RemoteDesktopWebBootstrapper(Version applicationVersion)
        {
            this._applicationVersion = applicationVersion;
        }

        public IEnvironment CreateEnvironment()
        {
            // The environment type is fixed here; there is no creator delegate or version switch
            // as in the other bootstrappers.
            return new RemoteDesktopWebEnvironment(GetOrCreateConfig(), this);
        }

        private IEnvironmentConfig GetOrCreateConfig()
        {
            // The first config exists only to produce the registration parameters. The config
            // returned wraps the registration result, and registration repeats on each
            // CreateEnvironment call.
            return new RemoteDesktopWebConfig(
                ComponentRegistrationHelper.RegisterComponent(
                    "iis_rdweb",
                    new RemoteDesktopWebConfig(_applicationVersion).ToComponentRegistrationAdditionalParams(), canBeComponentStartup: true, getSettingsOnlyAfterVersion: null)
                );
        }
    }

    public class RemoteDesktopWebConfig : BaseEnvironmentConfig
    {
        public RemoteDesktopWebConfig(Version applicationVersion) : base(applicationVersion)
        {
        }

        public RemoteDesktopWebConfig(ComponentRegistration componentRegistration) : base(componentRegistration)
        {
        }

        public override string Name => "Remote Desktop Web Access";

        public override string ComponentType => "iis_rdweb";
    }

    public sealed class RemoteDesktopWebEnvironment : BaseEnvironment
    {
        private readonly ISessionManager _sessionManager;
        private readonly IBackgroundLogin _backgroundLogin;
        private readonly IIdentityExtractor _identityExtractor;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const string LangPlaceholder = "language";
        /// <summary>
        /// Captures the first path segment after "~/" into the "language" group; for example
        /// "~/en-US/Default.aspx" gives "en-US". The regex is compiled once for each environment
        /// instance.
        /// </summary>
        private readonly Regex _logOffGenerationRegex = new Regex(string.Format("^~/(?<{0}>[^/]+)/", LangPlaceholder), RegexOptions.Compiled);

        public RemoteDesktopWebEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            // The ASP.NET_SessionId cookie is tied into the session hash, so that cookie's value
            // becomes part of the authenticator hash.
            CookieTiedAuthenticatorHasher cookieTiedAuthenticatorHasher = new CookieTiedAuthenticatorHasher(new FIPSAwareAuthenticatorHasher(this.Config.HashSecret), new List<string> { "ASP.NET_SessionId" }, null, CookieTiedAuthenticatorHasher.CookieValueNormalization.OWA_TRIM);
            this._sessionManager = new CookieSessionManager(cookieTiedAuthenticatorHasher, base.SessionCookieName, null);
            // Local accounts are accepted, whereas the Dynamics CRM environment passes false.
            this._identityExtractor = new GenericIdentityExtractor(allowLocalUsers: true);
            this._backgroundLogin = new RemoteDesktopWebBackgroundLogin();
        }

        public override ISessionManager SessionManager => this._sessionManager;

        public override IBackgroundLogin BackgroundLogin => this._backgroundLogin;

        public override IIdentityExtractor IdentityExtractor => this._identityExtractor;

        /// <summary>
        /// Only a POST whose referer is the HTML 5 client counts as a login that keeps the ALRILIX
        /// cookie.
        /// </summary>
        public override bool IsLoginPreservingAlrilixCookie(IRequestContext context)
        {
            Logger.Trace("Checking whether ALRILIX cookie should be preserved during this action");
            // The method is upper-cased before comparison, so "post" also counts.
            if (context.Request.HttpMethod.ToUpperInvariant() != "POST")
            {
                Logger.Trace("Is not POST, so it is not a login - returning false");
                return false;
            }

            // Both checks must pass: a POST whose referer is not the HTML 5 client returns false.
            if (!RemoteDesktopWebUtils.CalledFromHtml5Web(context))
            {
                Logger.Trace("Not called from HTML 5 web");
                return false;
            }
            return true;
        }

        protected override string[] UrlsToIntercept
        {
            get
            {
                // Besides pages and handlers, .axd resources and any path containing ".js" are
                // intercepted, because these patterns have no end anchor.
                return new string[] { 
                    "\\.aspx$", 
                    "^~/$" ,
                    "\\.ashx",
                    "\\.axd",
                    "\\.js"
                };
            }
        }

        protected override string[] UrlsToIgnore
        {
            get
            {
                // The login page in any subfolder is excluded, along with images and stylesheets.
                // The file-type patterns are anchored at the end.
                return new string[] { 
                    "^~/.*/login.aspx",
                    "\\.jpg$",
                    "\\.png$",
                    "\\.gif$",
                    "\\.css$"
                };
            }
        }

        /// <summary>
        /// The ".*" lets the log-off page sit in any folder, for example "~/en-US/LogOff.aspx".
        /// </summary>
        protected override string ApplicationLogOffUrl => "~/.*/LogOff\\.aspx$";

        /// <summary>
        /// Reaching the login page in any folder triggers the extra cookie clearing.
        /// </summary>
        protected override string ApplicationAdditionalClearCookieUrl => "~/.*/login\\.aspx$";

        public override string ApplicationLogOffRedirectUrl
        {
            get
            {
                // Outside a request HttpContext.Current is null, and the property then falls
                // through to null.
                HttpContext context = HttpContext.Current;
                if (context != null)
                {
                    // The query string key comes from AssetManager, not from this class.
                    string returnUrl = context.Request.QueryString[AssetManager.Instance.ReturnUrlKey];
                    if (!string.IsNullOrEmpty(returnUrl))
                    {
                        // The return URL is converted to "~/" form so that the anchored regex can
                        // match it.
                        returnUrl = VirtualPathUtility.ToAppRelative(returnUrl);
                        Match match = _logOffGenerationRegex.Match(returnUrl);
                        // Example: a return URL that becomes "~/en-US/Default.aspx" produces
                        // "~/en-US/LogOff.aspx".
                        if (match.Success && match.Groups[LangPlaceholder].Length > 0)
                        {
                            string lang = match.Groups[LangPlaceholder].Value;
                            return string.Format("~/{0}/LogOff.aspx", lang);
                        }
                    }
                }
                // Reached when there is no request, no return URL, or no first segment followed by
                // a slash, for example "~/Default.aspx".
                return null;
            }
        }
    }
}
