/*
 * Declares what the IIS filter needs from the application it protects, with no behaviour of its
 * own. Three regular expressions sort request URLs into intercepted, ignored and application
 * log-off URLs. The factory methods build a request context from each HttpContext and create an
 * application handler.
 */
using System.Text.RegularExpressions;
using System.Web;
using WELVALIA.IISFilter.BackgroundLogin;
using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Handler;
using WELVALIA.IISFilter.Session;
using WELVALIA.IISFilter.SessionStorage;

namespace WELVALIA.IISFilter.Environment
{
	/// <summary>
	/// The hosted application the filter protects: its URLs, session handling and configuration.
	/// </summary>
	public interface IEnvironment
	{
		IEnvironmentConfig Config { get; }
		ISessionManager SessionManager { get; }
		ISessionStorage SessionStorage { get; }
		IBackgroundLogin BackgroundLogin { get; }
		Regex UrlsToInterceptRegex { get; }
		Regex UrlsToIgnoreRegex { get; }
		Regex ApplicationLogOffUrlRegex { get; }
		string ApplicationLogOffRedirectUrl { get; }
		bool UseVirtualPathProvider { get; }

		IRequestContext CreateRequestContext(HttpContext context);
		IApplicationHandler CreateApplicationHandler();
		bool IsLoginPreservingAlrilixCookie(IRequestContext context);
	}
}
