/*
 * Gives the base Exchange environment its 2010 values: Windows identity extraction, a logoff.owa
 * pattern and redirect, no extra clear-cookie URL, and "sessionid" as the tied cookie. It differs
 * from the 2007 environment only in the two logoff paths.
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
    /// Exchange 2010's normal environment
    /// </summary>
    public sealed class Exchange2010ExchangeEnvironment : BaseExchangeEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;

        public Exchange2010ExchangeEnvironment(IEnvironmentConfig config, IAuthenticator authenticator, IEnvironmentConfigManager configManager)
            :base(config, configManager)
        {
            _identityExtractor = new WindowsIdentityExtractor();
        }

        public override IIdentityExtractor IdentityExtractor
        {
            get { return _identityExtractor; }
        }

        protected override string ApplicationLogOffUrl
        {
            // Pattern form with the dot escaped; ApplicationLogOffRedirectUrl is the same path as
            // a plain URL.
            get { return @"~/logoff\.owa"; }
        }

        protected override string ApplicationAdditionalClearCookieUrl
        {
            get { return null; }
        }

        public override string ApplicationLogOffRedirectUrl
        {
            get { return "~/logoff.owa"; }
        }

        protected override List<string> TiedCookieNames
        {
            get
            {
                // A new list is built on every read and holds a single cookie name.
                return new List<string> { "sessionid" };
            }
        }
    }
}
