/*
 * Shared base for SharePoint environments. It creates one cookie-based session manager and one
 * SharePoint background login per environment and turns off the virtual path provider. Subclasses
 * add the identity extractor and URL patterns.
 */
using WELVALIA.IISFilter.BackgroundLogin;
using WELVALIA.IISFilter.Identity;
using WELVALIA.IISFilter.Session;

namespace WELVALIA.IISFilter.Environment.SharePoint
{
	public abstract class BaseSharePointEnvironment : BaseEnvironment, ISharePointMarker
	{
		private readonly ISessionManager _sessionManager;
		private readonly IBackgroundLogin _backgroundLogin;

		protected BaseSharePointEnvironment(IEnvironmentConfig config, 
			IEnvironmentConfigManager configManager)
			: base(config, configManager)
		{
            // Config is already set by the base constructor at this point, so its HashSecret keys
            // the hasher. The null cookie and header lists and NONE normalization are passed
            // through unchanged.
            CookieTiedAuthenticatorHasher hasher = new CookieTiedAuthenticatorHasher(
                new FIPSAwareAuthenticatorHasher(Config.HashSecret),
                cookieNames: null,
                headerNames: null,
                cookieValueNormalization: CookieTiedAuthenticatorHasher.CookieValueNormalization.NONE);

            _sessionManager = new CookieSessionManager(hasher, SessionCookieName, null);
			_backgroundLogin = new SharePointBackgroundLogin();
		}

		public override bool UseVirtualPathProvider { get { return false; } }

		public override ISessionManager SessionManager { get { return _sessionManager; } }

		public override IBackgroundLogin BackgroundLogin { get { return _backgroundLogin; } }
	}
}
