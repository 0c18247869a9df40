/*
 * Base class for Exchange control panel environments. It builds a cookie-based session manager
 * from the hash secret and the subclass's tied cookie names, using OWA_TRIM normalization and
 * "exchange" as the third argument. It also fixes the set of intercepted URLs, leaving identity
 * extraction, log-off URLs and ignore lists to subclasses.
 */
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Session;
using System.Collections.Generic;

namespace WELVALIA.IISFilter.Environment.Exchange
{
    public abstract class BaseExchangeControlPanelEnvironment : BaseEnvironment
    {
        protected abstract List<string> TiedCookieNames { get; }

        private readonly ISessionManager _sessionManager;

        protected BaseExchangeControlPanelEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            // TiedCookieNames is read during base construction, before subclass constructors run.
            // The one subclass shown returns null for it.
            CookieTiedAuthenticatorHasher cookieTiedAuthenticatorHasher = new CookieTiedAuthenticatorHasher(new FIPSAwareAuthenticatorHasher(this.Config.HashSecret), this.TiedCookieNames, null, CookieTiedAuthenticatorHasher.CookieValueNormalization.OWA_TRIM);
            this._sessionManager = new CookieSessionManager(cookieTiedAuthenticatorHasher, base.SessionCookieName, "exchange");
        }

        public override ISessionManager SessionManager => this._sessionManager;

        protected override string[] UrlsToIntercept
        {
            get
            {
                // ".aspx$" matches only at the end of the path, while ".ashx" and ".svc" have no
                // anchors and match anywhere in it.
                return new string[] { 
                    "\\.aspx$", 
                    "^~/$" ,
                    "\\.ashx",
                    "\\.svc"
                };
            }
        }
    }
}
