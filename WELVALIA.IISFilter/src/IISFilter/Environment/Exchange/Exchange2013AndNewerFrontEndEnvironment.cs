/*
 * Configures the Exchange 2013-and-newer front end on top of BaseExchangeEnvironment's session and
 * URL handling. It defines no log-off URL or redirect and instead marks the logon page as a URL
 * where cookies are cleared. It also replaces the default application handler with an
 * ExchangeFrontEndHandler that receives this environment.
 */
using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Environment;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;
using NLog;
using System;
using System.Collections.Generic;
using WELVALIA.IISFilter.Handler;

namespace WELVALIA.IISFilter.Environment.Exchange
{
    public sealed class Exchange2013AndNewerFrontEndEnvironment : BaseExchangeEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;

        public Exchange2013AndNewerFrontEndEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {
            this._identityExtractor = new Exchange2013AndNewerIdentityExtractor();
        }

        protected override List<string> TiedCookieNames => null;

        /// <summary>
        /// A regular expression anchored at the end; it matches "~/auth/logon.aspx".
        /// </summary>
        protected override string ApplicationAdditionalClearCookieUrl => "~/auth/logon.aspx$";

        protected override string ApplicationLogOffUrl => null;

        public override string ApplicationLogOffRedirectUrl => null;

        public override IApplicationHandler CreateApplicationHandler()
        {
            // A new handler is created on each call, and this environment is passed to it.
            return new ExchangeFrontEndHandler(this);
        }

        public override IIdentityExtractor IdentityExtractor => this._identityExtractor;
    }
}
