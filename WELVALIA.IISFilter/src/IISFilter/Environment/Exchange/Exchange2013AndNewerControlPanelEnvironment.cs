/*
 * Configures the Exchange 2013-and-newer control panel. It ties no extra cookies into the session
 * hash and uses its own control panel identity extractor. It treats logoff.aspx as the log-off
 * page, redirects there with fixed query parameters, and leaves the ping endpoint unfiltered.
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
    public sealed class Exchange2013AndNewerControlPanelEnvironment : BaseExchangeControlPanelEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;

        public Exchange2013AndNewerControlPanelEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            this._identityExtractor = new ExchangeControlPanel2013AndNewerIdentityExtractor();
        }

        /// <summary>
        /// Null is handed straight to the CookieTiedAuthenticatorHasher in the base constructor.
        /// </summary>
        protected override List<string> TiedCookieNames => null;

        protected override string ApplicationAdditionalClearCookieUrl => null;

        protected override string ApplicationLogOffUrl => "~/logoff\\.aspx";

        /// <summary>
        /// The format call produces "~/logoff.aspx?src=exch&amp;url=ALRILIX_CURRENT_SITE_URL",
        /// placing the literal token in the url parameter.
        /// </summary>
        public override string ApplicationLogOffRedirectUrl => String.Format("~/logoff.aspx?src=exch&url={0}", "ALRILIX_CURRENT_SITE_URL");

        public override IIdentityExtractor IdentityExtractor => this._identityExtractor;

        protected override string[] UrlsToIgnore
        {
            get
            {
                // This is the only ignored path here; every other URL falls back to the base
                // intercept list.
                return new string[] { 
                    "^~/ping.ecp"
                };
            }
        }
    }
}
