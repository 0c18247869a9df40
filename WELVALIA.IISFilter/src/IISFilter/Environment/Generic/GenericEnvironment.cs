/*
 * Configures the generic web application. It uses a forms-based identity extractor and a
 * cookie-based session manager that ties no extra cookies and applies NONE normalization. Log-off
 * pages live under ~/auth, pages under ~/auth are excluded from interception, and the virtual path
 * provider is switched on.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using NLog;
using System;

namespace WELVALIA.IISFilter.Environment.Generic
{
    public sealed class GenericEnvironment : BaseEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;
        private readonly ISessionManager _sessionManager;

        public GenericEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            this._identityExtractor = new FormsIdentityExtractor();
            // With no TiedCookieNames property here, null is passed directly as the tied cookie
            // list, and NONE leaves cookie values unnormalized.
            CookieTiedAuthenticatorHasher cookieTiedAuthenticatorHasher = new CookieTiedAuthenticatorHasher(new FIPSAwareAuthenticatorHasher(this.Config.HashSecret), null, null, CookieTiedAuthenticatorHasher.CookieValueNormalization.NONE);
            this._sessionManager = new CookieSessionManager(cookieTiedAuthenticatorHasher, base.SessionCookieName, null);
        }

        protected override string ApplicationAdditionalClearCookieUrl => null;

        /// <summary>
        /// Regex used to recognise the log-off request; the redirect below is the same path without
        /// escaping.
        /// </summary>
        protected override string ApplicationLogOffUrl => "~/auth/logoff\\.aspx";

        public override string ApplicationLogOffRedirectUrl => "~/auth/logoff.aspx";

        public override IIdentityExtractor IdentityExtractor => this._identityExtractor;

        public override ISessionManager SessionManager => this._sessionManager;

        protected override string[] UrlsToIgnore
        {
            get
            {
                // Covers any .aspx page below ~/auth/, for example "~/auth/logoff.aspx".
                return new string[] { "^~/auth/.*\\.aspx$" };
            }
        }

        protected override string[] UrlsToIntercept
        {
            get
            {
                // ".aspx$" matches only at the end of the path, "^~/$" matches only the
                // application root, and ".ashx" matches anywhere.
                return new string[] { "\\.aspx$", "^~/$", "\\.ashx" };
            }
        }

        /// <summary>
        /// This is the only environment in these files that returns true here.
        /// </summary>
        public override bool UseVirtualPathProvider
        {
            get
            {
                return true;
            }
        }
    }
}
