/*
 * Base class for Exchange OWA-style environments. It builds the same kind of cookie-based session
 * manager as the control panel base, with OWA_TRIM normalization and "exchange" as the third
 * argument. It adds the "ev.owa" endpoints to the intercepted URLs and excludes the authentication
 * and language-selection pages.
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

namespace WELVALIA.IISFilter.Environment.Exchange
{
    public abstract class BaseExchangeEnvironment : BaseEnvironment
    {
        protected abstract List<string> TiedCookieNames { get; }

        private readonly ISessionManager _sessionManager;

        protected BaseExchangeEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            // TiedCookieNames is read inside the base constructor, so overrides must not rely on
            // subclass fields. The subclasses shown return null for it.
            CookieTiedAuthenticatorHasher cookieTiedAuthenticatorHasher = new CookieTiedAuthenticatorHasher(new FIPSAwareAuthenticatorHasher(this.Config.HashSecret), this.TiedCookieNames, null, CookieTiedAuthenticatorHasher.CookieValueNormalization.OWA_TRIM);
            this._sessionManager = new CookieSessionManager(cookieTiedAuthenticatorHasher, base.SessionCookieName, "exchange");
        }

        public override ISessionManager SessionManager => this._sessionManager;

        protected override string[] UrlsToIntercept
        {
            get
            {
                // Patterns are matched against "~/"-relative paths. Besides pages and handlers,
                // paths starting with "~/ev.owa" are intercepted.
                return new string[] { 
                    "\\.aspx$", 
                    "^~/$" ,
					"^~/ev.owa",
					"^~/ev.owa2",
                    "\\.ashx",
                    "\\.svc"
                };
            }
        }

        protected override string[] UrlsToIgnore
        {
            get
            {
                // The first pattern covers any .aspx page below ~/auth/, for example
                // "~/auth/logon.aspx". The other two patterns each match exactly one path.
                return new string[] { 
                    "^~/auth/.*\\.aspx$",
					"^~/auth\\.owa$",
					"^~/languageselection.aspx$"
                };
            }
        }
    }
}
