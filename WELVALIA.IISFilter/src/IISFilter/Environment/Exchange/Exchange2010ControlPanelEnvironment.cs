/*
 * Supplies the base control-panel environment with its 2010 settings: an identity extractor chain,
 * an empty ignore list, a logoff URL pattern and redirect, and "sessionid" as the tied cookie. All
 * values are fixed here; the base class decides how they are used.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using WELVALIA.IISFilter.ClearCookies;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Rewriting;
using WELVALIA.IISFilter.TFA;
using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.Environment.Exchange
{
    /// <summary>
    /// Exchange 2010's control panel environemnt
    /// </summary>
    public sealed class Exchange2010ControlPanelEnvironment : BaseExchangeControlPanelEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;

        public Exchange2010ControlPanelEnvironment(IEnvironmentConfig config, IAuthenticator authenticator, IEnvironmentConfigManager configManager)
            :base(config, configManager)
        {
            // The control-panel extractor takes the Windows logon identity name when the request
            // is authenticated and that name is non-empty. Otherwise it defers to this generic
            // extractor, both when the name is empty and when the request is not authenticated
            // that way.
            var fallbackExtractor = new GenericIdentityExtractor();
            _identityExtractor = new ExchangeControlPanel2010IdentityExtractor(fallbackExtractor);
        }

        public override IIdentityExtractor IdentityExtractor
        {
            get
            {
                return _identityExtractor;
            }
        }
        
        /// <summary>
        /// A new empty array on each read, never null, so this override excludes no URL.
        /// </summary>
        protected override string[] UrlsToIgnore
        {
            get
            {
                // Don't omit anything for OWA
                return new string[] { };
            }
        }

        protected override string ApplicationLogOffUrl
        {
            // Pattern form with the dot escaped; the redirect URL below is the plain path plus a
            // src query value.
            get { return @"~/logoff\.aspx"; }
        }

        protected override string ApplicationAdditionalClearCookieUrl
        {
            get { return null; }
        }

        public override string ApplicationLogOffRedirectUrl
        {
            get { return "~/logoff.aspx?src=exch"; }
        }

        protected override List<string> TiedCookieNames
        {
            get
            {
                return new List<string>{"sessionid"};
            }
        }
    }
}
