/*
 * Sets up SharePoint 2010 protection on the base SharePoint environment. The intercept list covers
 * every app-relative URL. A second list names patterns to ignore: the site root, the sign-out,
 * access-denied, error, login and close-connection pages, and image, stylesheet and icon files.
 * Identity comes from the Windows identity extractor. Unlike the Exchange environments, this
 * constructor passes the authenticator on to its base.
 */
using System;
using System.Web;
using System.Web.SessionState;
using WELVALIA.IISFilter.ClearCookies;
using WELVALIA.IISFilter.Helper;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Rewriting;
using WELVALIA.IISFilter.TFA;
using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.Environment.SharePoint
{
    public sealed class SharePoint2010Environment : BaseSharePointEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;

        public SharePoint2010Environment(IEnvironmentConfig config, IAuthenticator authenticator, IEnvironmentConfigManager configManager)
            :base(config, authenticator, configManager)
        {
            _identityExtractor = new WindowsIdentityExtractor();
        }

        public override IIdentityExtractor IdentityExtractor
        {
            get { return _identityExtractor; }
        }

        protected override string[] UrlsToIntercept
        {
            get
            {
                // Protect everything for SharePoint
                return new [] { "~/.*" };
            }
        }

        protected override string[] UrlsToIgnore
        {
            // Don't protect SharePoint's critical files or the login page
            get
            {
                // Under regular-expression matching, a path ending in "/_layouts/login.aspx"
                // matches the login entry, a path ending in ".png" matches the image entry, and
                // "^~/$" matches only the exact string "~/".
                return new[]
                {
                    "^~/$",
                    @"/_layouts/SignOut\.aspx$",
                    @"/_layouts/accessdenied\.aspx$",
                    @"/_layouts/error\.aspx$",
                    @"/_layouts/login\.aspx$",
                    @"/_layouts/closeConnection\.aspx$",
                    @"\.jpg$",
                    @"\.png$",
                    @"\.gif$",
                    @"\.css$",
                    @"\.ico$",
                };
            }
        }

        protected override string ApplicationLogOffUrl
        {
            // Two alternatives joined by a bar, so either the sign-out page or the
            // close-connection page counts as logoff. The redirect below points at the
            // close-connection page with loginasanotheruser=true.
            get { return @"/_layouts/SignOut\.aspx$|/_layouts/closeConnection\.aspx$"; }
        }

        protected override string ApplicationAdditionalClearCookieUrl
        {
            get { return null; }
        }

        public override string ApplicationLogOffRedirectUrl
        {
            get { return "~/_layouts/closeConnection.aspx?loginasanotheruser=true"; }
        }
    }
}
