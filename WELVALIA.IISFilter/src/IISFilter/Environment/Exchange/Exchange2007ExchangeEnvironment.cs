/*
 * Supplies the base Exchange environment with its 2007 values: a Windows identity extractor, a
 * logoff URL pattern and redirect target under /auth, no extra clear-cookie URL, and "sessionid"
 * as the tied cookie. The class holds only these fixed values, and the base class decides how they
 * are used.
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
    /// Exchange 2007's normal environment
    /// </summary>
    public sealed class Exchange2007ExchangeEnvironment : BaseExchangeEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;

        public Exchange2007ExchangeEnvironment(IEnvironmentConfig config, IAuthenticator authenticator, IEnvironmentConfigManager configManager)
            :base(config, configManager)
        {
            // Created once per environment and returned on every IdentityExtractor read.
            _identityExtractor = new WindowsIdentityExtractor();
        }

        public override IIdentityExtractor IdentityExtractor
        {
            get { return _identityExtractor; }
        }

        protected override string ApplicationLogOffUrl
        {
            // Written in regular-expression form with the dot escaped, unlike the plain redirect
            // URL with its query string below.
            get { return @"~/auth/logoff\.aspx"; }
        }

        protected override string ApplicationAdditionalClearCookieUrl
        {
            get { return null; }
        }

        public override string ApplicationLogOffRedirectUrl
        {
            get { return "~/auth/logoff.aspx?Cmd=logoff"; }
        }

        protected override List<string> TiedCookieNames
        {
            get
            {
                // A fresh list is built on each read, so changes a caller makes to it do not carry
                // over to later reads.
                return new List<string> { "sessionid" };
            }
        }
    }
}
