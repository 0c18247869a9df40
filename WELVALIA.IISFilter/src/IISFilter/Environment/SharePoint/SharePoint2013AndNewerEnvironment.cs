using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Identity;

namespace WELVALIA.IISFilter.Environment.SharePoint
{
    /// <summary>
    /// Environment for SharePoint 2013 and later. Every path is intercepted except the listed pages
    /// and static images and styles.
    /// </summary>
    public sealed class SharePoint2013AndNewerEnvironment : BaseSharePointEnvironment
    {
        private readonly IIdentityExtractor _identityExtractor;

        public SharePoint2013AndNewerEnvironment(IEnvironmentConfig config, IEnvironmentConfigManager configManager)
            : base(config, configManager)
        {            
            _identityExtractor = new SharePoint2013AndNewerIdentityExtractor();
        }

		public override IIdentityExtractor IdentityExtractor
		{
			get { return _identityExtractor; }
		}

		protected override string[] UrlsToIntercept
		{
			get
			{
                // ATTENTION: Whenever UrlsToIntercept is changed, the same change must be done in the back end's UrlHelper::wasResultFromDesiredComponent(). 
                return new[] { "~/.*" };
			}
		}

		protected override string[] UrlsToIgnore
		{
			get
			{
                // ATTENTION: Whenever UrlsToIgnore is changed, the same change must be done in the back end's UrlHelper::wasResultFromDesiredComponent(). 
                return new[] 
                { 
                    "^~/$", // Accessed directly in browser.
                    "/_layouts/[^/]*/?SignOut\\.aspx$", // Signing out.
                    "/_layouts/[^/]*/?accessdenied\\.aspx$", // Access denied message box (SP2010 only).
					"/_layouts/[^/]*/?error\\.aspx$", // Error message box.
                    "/_layouts/[^/]*/?login\\.aspx$", // Sign-out Menu of Users app.
                    "/_layouts/[^/]*/?closeConnection\\.aspx$", // Actual sign out of Users app.
                    "/_windows/default\\.aspx$", // Central Administration
                    "\\.jpg$", // Images
                    "\\.png$",
                    "\\.gif$",
                    "\\.css$",
                    "\\.ico$"
                };
			}
		}

		/// <summary>
		/// Two patterns are joined with "|" inside one string. This still works because the base
		/// class joins patterns the same way.
		/// </summary>
		protected override string ApplicationLogOffUrl
		{
			get { return @"/_layouts/[^/]*/?SignOut\.aspx$|/_layouts/[^/]*/?closeConnection\.aspx$"; }
		}

        /// <summary>
        /// No extra cookie-clearing URL, so only the logoff patterns above trigger logout.
        /// </summary>
        protected override string ApplicationAdditionalClearCookieUrl
        {
            get { return null; }
        }

		public override string ApplicationLogOffRedirectUrl
		{
			get { return "~/_layouts/SignOut.aspx"; }
		}
    }
}
