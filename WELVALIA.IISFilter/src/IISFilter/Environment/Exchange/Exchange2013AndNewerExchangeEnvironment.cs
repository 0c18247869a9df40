/*
 * Configures Exchange 2013-and-newer OWA. All session handling and URL filtering come from
 * BaseExchangeEnvironment, and this class adds only the identity extractor and the logoff.owa
 * log-off URLs. It ties no extra cookies into the session hash.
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
    public sealed class Exchange2013AndNewerExchangeEnvironment : BaseExchangeEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;

        public Exchange2013AndNewerExchangeEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            this._identityExtractor = new Exchange2013AndNewerIdentityExtractor();
        }

        protected override List<string> TiedCookieNames => null;

        /// <summary>
        /// The regex form with an escaped dot is used to recognise the log-off request. The plain
        /// path "~/logoff.owa" below is the redirect target.
        /// </summary>
        protected override string ApplicationLogOffUrl => "~/logoff\\.owa";

        protected override string ApplicationAdditionalClearCookieUrl => null;

        public override string ApplicationLogOffRedirectUrl => "~/logoff.owa";

        public override IIdentityExtractor IdentityExtractor => this._identityExtractor;
    }
}
