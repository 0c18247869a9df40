/*
 * Recognises a Dynamics CRM web application and sets up how its requests are filtered. The
 * abstract base class builds one cookie-based session manager from the configured hash secret and
 * the tied cookie names that a subclass supplies. The sealed subclass adds an identity extractor
 * that rejects local users, plus the URL patterns that decide which requests are intercepted or
 * ignored and which path counts as log-off.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using NLog;
using System;
using System.Collections.Generic;

namespace WELVALIA.IISFilter.Environment.DynamicsCrm
{
    public abstract class BaseDynamicsCrmEnvironment : BaseEnvironment
    {
        protected abstract List<string> TiedCookieNames { get; }

        private readonly ISessionManager _sessionManager;

        protected BaseDynamicsCrmEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            // TiedCookieNames is read here, while the base constructor runs, so the override
            // executes before any subclass constructor body and must not depend on fields the
            // subclass sets. NONE is passed as the cookie value normalization, where the Exchange
            // bases pass OWA_TRIM.
            CookieTiedAuthenticatorHasher cookieTiedAuthenticatorHasher = new CookieTiedAuthenticatorHasher(new FIPSAwareAuthenticatorHasher(this.Config.HashSecret), this.TiedCookieNames, null, CookieTiedAuthenticatorHasher.CookieValueNormalization.NONE);
            this._sessionManager = new CookieSessionManager(cookieTiedAuthenticatorHasher, base.SessionCookieName, null);
        }

        public override ISessionManager SessionManager => this._sessionManager;
    }

    public sealed class DynamicsCrmEnvironment : BaseDynamicsCrmEnvironment, INeedElevation
    {
        private readonly IIdentityExtractor _identityExtractor;

        public DynamicsCrmEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            this._identityExtractor = new GenericIdentityExtractor(allowLocalUsers: false);
        }

        /// <summary>
        /// Returns a new empty list on every read, so no application cookie is tied into the
        /// session hash.
        /// </summary>
        protected override List<string> TiedCookieNames => new List<string>();

        protected override string ApplicationAdditionalClearCookieUrl => null;

        /// <summary>
        /// This is a regular expression, so the dot is escaped; it is matched against "~/"-relative
        /// paths such as "~/logoff.aspx".
        /// </summary>
        protected override string ApplicationLogOffUrl => "~/logoff\\.aspx";

        public override string ApplicationLogOffRedirectUrl => null;

        public override IIdentityExtractor IdentityExtractor => this._identityExtractor;

        protected override string[] UrlsToIgnore
        {
            get
            {
                // These pages end in .aspx and would otherwise be caught by the ".aspx" intercept
                // pattern.
                return new string[]
                {
                    "~/_common/error/.*\\.aspx$",
                    "\\.css\\.aspx$"
                };
            }
        }

        protected override string[] UrlsToIntercept
        {
            get
            {
                // Only "^~/$" is anchored, so it matches just the application root. The other
                // patterns have no anchors and match anywhere in the path, not only at its end.
                return new string[] { 
                    "^~/$", 
                    "\\.aspx",
                    "\\.ashx",
                    "\\.asmx"
                };
            }
        }
    }
}
