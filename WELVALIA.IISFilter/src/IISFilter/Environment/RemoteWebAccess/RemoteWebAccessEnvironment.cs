/*
 * Two environments for the remote web portal, a newer and an older one, which differ in the
 * application cookie tied to the session hash and in their logon, logoff and ignore patterns. Each
 * constructor builds a hasher from the config's hash secret and one tied cookie name. It wraps the
 * hasher in a cookie session manager named by the base session cookie, and creates an identity
 * extractor that accepts local users. Both intercept every path, so their ignore lists alone
 * decide which requests skip the session check.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Assets;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using NLog;
using System;
using System.Collections.Generic;

namespace WELVALIA.IISFilter.Environment.RemoteWebAccess
{
    /// <summary>
    /// Newer portal environment; sessions are tied to the "RemotePortalAuth" cookie, so a new
    /// portal login changes the hash.
    /// </summary>
    public class RemoteWebAccessEnvironment : BaseEnvironment
    {
        private readonly ISessionManager _sessionManager;
        private readonly IIdentityExtractor _identityExtractor;

        public RemoteWebAccessEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            // Only "RemotePortalAuth" feeds the hash, and its value is used as is (NONE), unlike
            // the trimmed ASP.NET session cookie in the remote desktop environment.
            CookieTiedAuthenticatorHasher cookieTiedAuthenticatorHasher = new CookieTiedAuthenticatorHasher(new FIPSAwareAuthenticatorHasher(this.Config.HashSecret), new List<string> { "RemotePortalAuth" }, null, CookieTiedAuthenticatorHasher.CookieValueNormalization.NONE);
            this._sessionManager = new CookieSessionManager(cookieTiedAuthenticatorHasher, base.SessionCookieName, null);
            // Local users are allowed here, as in the other remote access environments and unlike
            // the CRM one.
            this._identityExtractor = new GenericIdentityExtractor(allowLocalUsers: true);
        }

        public override ISessionManager SessionManager => this._sessionManager;

        public override IIdentityExtractor IdentityExtractor => this._identityExtractor;

        protected override string[] UrlsToIntercept
        {
            get
            {
                // Everything is intercepted, and the ignore list carves out exceptions.
                return new string[] { ".*" };
            }
        }

        /// <summary>
        /// Unlike the older list, the ClearSessionHandler handler at the application root is also
        /// exempt from the session check.
        /// </summary>
        protected override string[] UrlsToIgnore
        {
            get
            {
                // Static files and the logon page are skipped; the extension patterns are anchored
                // to the end of the path.
                return new string[] {
                    "^~/logon$",
					"\\.jpg$",
					"\\.png$",
					"\\.gif$",
					"\\.css$",
					"\\.axd$",
					"\\.js$",
                    "^~/ClearSessionHandler\\.ashx$"
                };
            }
        }

        /// <summary>
        /// The logon address doubles as logoff, so reaching the logon page ends the protected
        /// session.
        /// </summary>
        protected override string ApplicationLogOffUrl => "~/logon$";

        /// <summary>
        /// This portal sets neither an extra clear-cookie address nor a logoff redirect.
        /// </summary>
        protected override string ApplicationAdditionalClearCookieUrl => null;

        public override string ApplicationLogOffRedirectUrl => null;
    }

    /// <summary>
    /// Older portal environment; ties sessions to the "WebWorkplace" cookie instead.
    /// </summary>
    public class RemoteWebAccessOldEnvironment : BaseEnvironment
    {
        /// <summary>
        /// Same structure as the newer environment; only the tied cookie and the URL patterns
        /// differ.
        /// </summary>
        private readonly ISessionManager _sessionManager;
        private readonly IIdentityExtractor _identityExtractor;

        public RemoteWebAccessOldEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            // "WebWorkplace" is the only tied cookie, hashed without normalization, so a new
            // portal sign-in changes the session hash.
            CookieTiedAuthenticatorHasher cookieTiedAuthenticatorHasher = new CookieTiedAuthenticatorHasher(new FIPSAwareAuthenticatorHasher(this.Config.HashSecret), new List<string> { "WebWorkplace" }, null, CookieTiedAuthenticatorHasher.CookieValueNormalization.NONE);
            this._sessionManager = new CookieSessionManager(cookieTiedAuthenticatorHasher, base.SessionCookieName, null);
            this._identityExtractor = new GenericIdentityExtractor(allowLocalUsers: true);
        }

        public override ISessionManager SessionManager => this._sessionManager;

        public override IIdentityExtractor IdentityExtractor => this._identityExtractor;

        protected override string[] UrlsToIntercept
        {
            get
            {
                // Every path is intercepted; exceptions come only from the ignore list below.
                return new string[] { ".*" };
            }
        }

        protected override string[] UrlsToIgnore
        {
            get
            {
                // The logon page exemption is anchored at both ends, so it applies only at the
                // application root.
                return new string[]
                {
                    "^~/logon.aspx$",
					"\\.jpg$",
					"\\.png$",
					"\\.gif$",
					"\\.css$",
					"\\.axd$",
					"\\.js$"
                };
            }
        }

        /// <summary>
        /// Unlike the newer portal, logoff has its own page, separate from the logon page.
        /// </summary>
        protected override string ApplicationLogOffUrl => "~/logoff.aspx$";

        protected override string ApplicationAdditionalClearCookieUrl => null;

        public override string ApplicationLogOffRedirectUrl => null;
    }
}
