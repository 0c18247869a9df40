using NLog;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

using System.Web;
using System.Web.Hosting;
using System.Web.UI;

using WELVALIA.Services.Connector;
using WELVALIA.Services.Interfaces.Exceptions;
using WELVALIA.Utilities.Collections;
using WELVALIA.Utilities.Logging;
using WELVALIA.Services.Connector.Statistics.Owa;
using WELVALIA.Constants;
using WELVALIA.Owa.Settings;

namespace WELVALIA.Owa
{
    /// <summary>
    /// HTTP module that sits in front of the web-mail pages and forces a second login step before a
    /// verified session is allowed through. Requests pass through three events: BeginRequest clears
    /// the verification cookie on log-off, AuthenticateRequest answers the AJAX code post, and
    /// PostAuthenticateRequest decides whether to send the user to the code page.
    /// </summary>
    public class TwoFactorModule : IHttpModule
    {
        #region globals/constants/misc
        public const string UrlReturnParam = "return";
        public const string LogoffUrl = "~/auth/logoff.aspx";
        public const string LogoffUrlExchange2013 = "~/logoff.owa";

        /// <summary>
        /// Name of the cookie that holds the HMAC marking a session as verified. It is built from
        /// the shared code name, so every install of the product uses the same cookie name.
        /// </summary>
        private const string AuthCookieName = WELVALIAConstants.OurCodeName + "_authenticated";
        private static readonly string OwaLogonPage = ResourcePathProvider.PathPrefix + "logon_owa.aspx";
        private static readonly string OwaLogonPage2013 = ResourcePathProvider.PathPrefix + "logon_owa_2013.aspx";
        private static readonly string StandardLogonPage = ResourcePathProvider.PathPrefix + "otplogon.aspx";
        private static readonly string OwaErrorPage = ResourcePathProvider.PathPrefix + "error_owa.aspx";
        private static readonly string OwaErrorPage2013 = ResourcePathProvider.PathPrefix + "error_owa_2013.aspx";
        private static readonly string StandardErrorPage = ResourcePathProvider.PathPrefix + "error.aspx";
        /// <summary>
        /// Checked in this order and the first one present is used in the hash. Which one exists
        /// depends on the web-mail version, and both are tied to the web-mail session, so a new
        /// session leaves the old verification cookie unable to match.
        /// </summary>
        private static readonly string[] OwaSessionCookieNames = new string[] { "OutlookSession", "sessionid" };

        private const string LogFileName = "Owa";

        /// <summary>
        /// Paths matching any of these are never intercepted, even if they also match the intercept
        /// list. This keeps the add-on's own pages, the auth pages and language selection
        /// reachable, which prevents a redirect loop to the code page.
        /// </summary>
        private static readonly string[] WhiteList = new string[] {
            "^" + ResourcePathProvider.PathPrefix + ".*",
            @"^~/auth/.*\.aspx$",
            "languageselection.aspx",
        };

        /// <summary>
        /// Only paths matching one of these are checked at all; anything else (images, scripts,
        /// query handlers) passes straight through. All entries are joined into one alternation
        /// regex, so an entry that is too broad turns on the second step for every path it matches.
        /// </summary>
        private static readonly string[] BlackList = new string[] {
            @"\.aspx$",                         //All .aspx pages  (non query/parameterised only)
            @"^~/$",                            //root of OWA.. used by 2010 ?dlp=1
            @"^~/ev.owa",                       //2013 ev.owa root
            @"^~/ev.owa2",                      //2013 ev.owa root
            @"\.ashx",                          //all .ashx pages
            @"\.svc",                           //all .svc pages
        };

        private readonly string _otpUrl;
        private readonly string _errorUrl;
        private Exception _initializationException;
        private readonly Regex _whiteListRegex;
        private readonly Regex _matchListRegex;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static and shared by all requests. It carries the initialization failure to the error
        /// page, which reads it after the redirect.
        /// </summary>
        public static Option<Exception> ExceptionToDisplay = new None<Exception>();
        private readonly Manager _settingsManager;
        /// <summary>
        /// Static and overwritten by each module instance's constructor. All instances therefore
        /// sign and check cookies with the last secret loaded, so the configured secret has to be
        /// the same for every instance.
        /// </summary>
        private static byte[] _cookieSecret;

        // We can't find this out in a static context because, very rarely, there are situations where the server context
        // isn't set up yet. The best thing we can do here, is cache it after we get it for the first time.
        private static Version _owaVersion;

        public TwoFactorModule()
        {
            // Logging is set up before anything else so that the startup and initialization errors
            // below reach the log file.
            WelvaliaLoggingConfiguration.ConfigureServiceLogging(LogFileName, false);
            Logger.Info("OWA Plugin Startup");

            // Failing to send the statistics event must not stop the module from loading, so the
            // failure is only logged as a warning.
            try
            {
                Connector.Instance.StatisticsService.SendEvent(
                    new OwaStartupEvent(GetOwaVersion()));

                Logger.Trace("Startup event sent");
            }
            catch (Exception ex)
            {
                Logger.Warn("Unable to post startup event to statistics service: " + ex.Message);
            }

            if (IsExchange2007 | IsExchange2010)
            {
                _otpUrl = OwaLogonPage;
                _errorUrl = OwaErrorPage;
                Logger.Trace("Running in pre 2013 OWA");
            }
            if (IsExchange2013)
            {
                _otpUrl = OwaLogonPage2013;
                _errorUrl = OwaErrorPage2013;
                Logger.Trace("Running in OWA 2013 mode");
            }
            // IgnoreCase is needed because IIS paths are case-insensitive. Without it,
            // "Default.ASPX" would slip past the intercept list.
            _matchListRegex = new Regex(String.Join("|", BlackList),
                RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.IgnoreCase);
            _whiteListRegex = new Regex(String.Join("|", WhiteList),
                RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.IgnoreCase);

            Logger.Debug("URL's to intercept: " + _matchListRegex);
            Logger.Debug("URL whitelist: " + _whiteListRegex);

            _settingsManager = Manager.Load(new DefaultConfigurationManager());
            _cookieSecret = _settingsManager.CookieSecret;

            // An initialization failure is kept instead of thrown so the module still loads. The
            // next intercepted request then shows it on the error page.
            try
            {
                AuthenticationServer.Init(_settingsManager);
            }
            catch (Exception ex)
            {
                Logger.ErrorException("Error during OWA plug-in initialisation", ex);
                _initializationException = ex;
            }
        }

        private static bool IsExchange2007
        {
            get { return GetOwaVersion().Major == 8; }
        }

        private static bool IsExchange2010
        {
            get { return GetOwaVersion().Major == 14; }
        }

        private static bool IsExchange2013

        {
            get { return GetOwaVersion().Major == 15; }
        }

        private static Version GetOwaVersion()
        {
            if (_owaVersion != null)
                return _owaVersion;

            try
            {
                // HttpContext.Current can be null early in startup. The exception that follows is
                // caught and logged, and the method then returns null.
                var serverPath = HttpContext.Current.Server.MapPath("~");
                var fileLocation = Path.Combine(serverPath, Path.Combine("bin", "Microsoft.Exchange.Clients.Owa.dll"));

                Logger.Trace("Possible OWA DLL location: {0}", fileLocation);

                if (File.Exists(fileLocation))
                {
                    Logger.Trace("Found OWA DLL");

                    var owaVersion = FileVersionInfo.GetVersionInfo(fileLocation).FileVersion;
                    Logger.Debug("Found OWA version {0}", owaVersion);

                    _owaVersion = new Version(owaVersion);
                }
                else
                {
                    // It's not OWA if it doesn't have the DLL
                    return new Version(0, 0, 0, 0);
                }
            }
            catch (Exception ex)
            {
                Logger.WarnException("Unable to determine OWA version info", ex);
            }

            // Can return null after an exception. The Is-version properties then throw
            // NullReferenceException when they read Major.
            return _owaVersion;
        }

        #endregion

        #region interface implementations

        public void Dispose()
        {
        }

        public string ModuleName
        {
            get { return "TwoFactorModule"; }
        }

        public void Init(HttpApplication application)
        {
            // Registers the provider that serves the add-on's embedded pages under PathPrefix. The
            // code page and error page depend on it.
            HostingEnvironment.RegisterVirtualPathProvider(new ResourcePathProvider());
            application.PostAuthenticateRequest += PostAuthenticateRequest;
            application.BeginRequest += BeginRequest;
            application.AuthenticateRequest += AuthenticateRequest;
        }


        /// <summary>
        /// Runs before PostAuthenticateRequest. The AJAX code post is handled here and ended with
        /// CompleteRequest, so the intercept logic in the later stage never sees it.
        /// </summary>
        private void AuthenticateRequest(object source, EventArgs e)
        {
            var app = (HttpApplication)source;

            String relativePath = VirtualPathUtility.ToAppRelative(app.Context.Request.FilePath);

            Logger.Debug("AuthenticateRequest initiated, processing path {0}", relativePath);

            // Catch postback from the asyncotp.aspx page - this is invoked when the user performs 
            // AJAX based form submission from the asyncotp.aspx page.  
            // We need to catch this and redirect the user to the target page.
            // Note that we handle form requests in the AuthenticateRequest stage and other requests in 
            // the PostAuthenticateRequest stage
            if (string.Equals(app.Request.HttpMethod, "POST")
                && String.Equals(relativePath, ResourcePathProvider.PathPrefix + "asyncotp.aspx"))
            {
                try
                {
                    // Process postback, authenticate the user, logs the user in and redirects to the target page
                    var otp = app.Request.Form.Get("otp");

                    // Checks the posted code against the central service for the account that
                    // belongs to the request's SID.
                    bool authenticated = AuthenticateUser(app, otp);

                    if (authenticated)
                    {
                        Logger.Trace("User authenticated in AuthenticateRequest.");
                        LogUserIn(app);
                        app.Response.Write(@"{""Authentication"":""true""}");
                        app.Response.StatusCode = 200;
                        app.CompleteRequest();
                    }
                    else
                    {
                        // When the service gives no reason for the failure, a generic message is
                        // used instead, so the JSON always has an Error field.
                        var failureDescription = AuthenticationServer.Instance.GetLastFailureDescription;
                        if (string.IsNullOrEmpty(failureDescription))
                        {
                            failureDescription = "Invalid username or password.";
                        }

                        Logger.Trace("Failed authentication in AuthenticateRequest.");
                        // Double quotes in the message are escaped so they cannot break the JSON
                        // string. For example, a"b is written as a\"b.
                        app.Response.Write(
                            @"{""Authentication"":""false"", ""Error"":""" + failureDescription.Replace("\"", "\\\"") + "\"}");
                        app.Response.StatusCode = 200;
                        app.CompleteRequest();
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorException("Error while processing asyncotp.aspx AJAX call", ex);
                    // send error response code
                    app.Response.StatusCode = 500;
                    app.CompleteRequest();
                }
            }
        }
        #endregion

        #region core module logic

        /// <summary>
        /// Decides whether a request needs the second step. Order matters: path filters, then
        /// initialization error, then SID, then existing cookie, then service accounts, then a
        /// service call. The cheap local checks come before any remote lookup.
        /// </summary>
        public void PostAuthenticateRequest(object source, EventArgs e)
        {
            var app = (HttpApplication)source;

            var relativePath = VirtualPathUtility.ToAppRelative(app.Context.Request.FilePath);
            Logger.Trace("Processing path {0}", relativePath);

            if (!_matchListRegex.IsMatch(relativePath))
            {
                Logger.Trace("Not intercepting: Path does not require 2FA for {0}", relativePath);
                return;
            }

            if (_whiteListRegex.IsMatch(relativePath))
            {
                Logger.Trace("Not intercepting: Path is in whitelist for {0}", relativePath);
                return;
            }

            // Display initializatoin exception (retrieved from configuration) if exists
            if (_initializationException != null)
            {
                Logger.Debug("Displaying initialization error");
                try
                {
                    // The stored error is cleared in finally, so it is shown only once. Later
                    // requests go on to the normal checks even if the failure still exists.
                    DisplayException(app, _initializationException, true);
                }
                finally
                {
                    _initializationException = null;
                }
                return;
            }

            var userSid = DetermineUserSid(app);
            if (userSid == null)
            {
                Logger.Trace("Not intercepting: no user SID available for {0}", relativePath);
                return;
            }

            // An existing cookie is checked before the service-account lookup and the service
            // calls, so verified users cause no remote calls.
            if (IsUserAuthenticated(app, userSid))
            {
                Logger.Trace("Not intercepting: User is already authenticated for {0}", relativePath);
                return;
            }


            // Check if the SID belongs to the exchange built-in service account
            // We won't do 2 factor authentication on accounts which can no possibly exist in ADuc
            if (IsExchangeSubSystemSid(userSid))
            {
                Logger.Trace(String.Format("Sid {0} belongs to built-in Exchange user.  Skipping... ", userSid));
                return;
            }

            // Throws WelvaliaException when the SID cannot be resolved. This happens outside the try,
            // so the exception is not caught here.
            var samAccountName = GetSamAccountNameBySid(userSid);

            try
            {
                // Outlook Web App (OWA) can be enabled while WELVALIA is active for all users,
                // and allowing users to login without two-factor authentication (given that users
                // have not been granted that they must use two-factor authentication)
                if (Connector.Instance.AuthenticationService.AllowNon2FaOwaUser(samAccountName))
                {
                    Logger.Debug("Non-2FA user {0}, logging in", samAccountName);

                    // Users allowed to skip the second step get the verification cookie straight
                    // away, which avoids asking the service again on every request.
                    LogUserIn(app);
                    return;
                }

                // Sends a text code only when the service says one is needed. The redirect happens
                // whether or not a text was sent.
                Connector.Instance.AuthenticationService.SendSmsOtpIfRequired(samAccountName);
                RedirectToOtpPage(app);
            }
            catch (WelvaliaInsufficientSmsCredits ex)
            {
                Logger.ErrorException("Caught exception while sending SMS OTP ", ex);
                DisplayException(app, ex);
            }
            catch (WelvaliaMissingOrInvalidPhoneNumber ex)
            {
                Logger.ErrorException("Could not send SMS OTP - no phone number ", ex);
                DisplayException(app, ex);
            }
            catch (WelvaliaAccountLockedorDisabled ex)
            {
                // Locked accounts still go to the code page, so the lockout is reported there
                // rather than on the error page.
                Logger.ErrorException("User account locked, redirecting to OTP page ", ex);
                RedirectToOtpPage(app);
            }
            catch (WelvaliaException ex)
            {
                Logger.ErrorException("Error during 2FA filter", ex);
                DisplayException(app, ex);
            }
        }

        private void RedirectToOtpPage(HttpApplication app)
        {
            // The original path and query are encoded into the return parameter so the code page
            // can send the user back. With no query string, the value ends in a bare "?".
            string returnUrl = app.Server.UrlEncode(app.Context.Request.Path 
                                                    + "?" 
                                                    + app.Context.Request.QueryString);
            Logger.Debug("Return URL is : " + returnUrl);

            string url = _otpUrl + "?" + UrlReturnParam + "=" + returnUrl;
            Logger.Debug("Redirect Url is : " + url);
            // endResponse is true, so the rest of the pipeline is skipped for this request.
            app.Context.Response.Redirect(url, true);
        }

        private void RedirectToLogOffPage(HttpApplication app)
        {
            if (IsExchange2013)
            {
               app.Context.Response.Redirect(LogoffUrlExchange2013);
            }
            else
            {
               app.Context.Response.Redirect(LogoffUrl);
            }
        }

        private void DisplayException(HttpApplication app, Exception ex, bool initializationException = false)
        {
            Logger.Error("An exception was thrown by WELVALIA Plug-In. Message: {0}", ex.Message);
            Logger.Error("Inner exception contains the following: {0}", ex.InnerException != null ? ex.InnerException.Message : "Nothing");
            Logger.Error("Stack trace contains the following: {0}", ex.InnerException != null ? ex.InnerException.StackTrace : "Nothing");
            Logger.ErrorException(ex.Message, ex);

            var cm = new DefaultConfigurationManager();
            Logger.Debug("customErrors : " + cm.GetAppSetting("customErrors"));
            // When customErrors is Off or false in app settings, the exception is rethrown so the
            // full error shows. Rethrowing with "throw ex" resets the stack trace.
            if (cm.GetAppSetting("customErrors") == "Off" ||
                cm.GetAppSetting("customErrors") == "false")
            {
                throw ex;
            }

            // For initalisation exceptions, we will prepare the state for error.aspx
            if (initializationException)
            {
                // The initialization exception goes through the static field rather than the URL
                // because the full exception object is needed, not only its message.
                ExceptionToDisplay = new Some<Exception>(ex);
                app.Context.Response.Redirect(_errorUrl);
                return;
            }

            // For other exceptions, we will just pass the error message to error.aspx
            app.Context.Response.Redirect(_errorUrl + "?" + "error=" + app.Server.UrlEncode(ex.Message));
        }

        private static bool IsLogOffUrl(string relativePath)
        {
            var exchange2007or2010 =
                (IsExchange2007 || IsExchange2010) &&
                relativePath.Equals(LogoffUrl, StringComparison.InvariantCultureIgnoreCase);

            var exchange2013 =
                IsExchange2013 &&
                relativePath.Equals(LogoffUrlExchange2013, StringComparison.InvariantCultureIgnoreCase);

            return exchange2007or2010 || exchange2013;
        }

        /// <summary>
        /// Called by the OWA platform when the client tries to start any communitation.
        /// We use this to detect when the user is logging off from owa as this is surprisingly difficult to detect.
        /// </summary>
        public void BeginRequest(object source, EventArgs e)
        {
            var app = (HttpApplication)source;
            var relativePath = VirtualPathUtility.ToAppRelative(app.Context.Request.FilePath);

            // Log-off is detected by path alone. Expiring the verification cookie makes the next
            // session ask for a code again.
            if (IsLogOffUrl(relativePath))
            {
                HttpCookie cookie = app.Context.Request.Cookies[AuthCookieName];
                if (cookie != null)
                {
                    // Delete cookie
                    cookie.Expires = DateTime.Now.AddYears(-10);
                    app.Context.Response.SetCookie(cookie);

                    Logger.Info("Logged out user {0}", DetermineUserSid(app) ?? "(null)");
                }
            }
        }
        #endregion

        #region auth verification / enforcement

        public static bool AuthenticateUser(HttpApplication app, string otp)
        {
            var userSid = DetermineUserSid(app);
            var samAccountName = GetSamAccountNameBySid(userSid);

            return AuthenticationServer.Instance.Authenticate(samAccountName, otp);
        }
        
        public static void LogUserIn(HttpApplication app)
        {
            var userSid = DetermineUserSid(app);

            // HttpOnly keeps page script from reading the verification value.
            var cookie = new HttpCookie(AuthCookieName, CreateAuthenticatorHash(app, userSid))
            {
                HttpOnly = true
            };
            app.Context.Response.SetCookie(cookie);

            Logger.Info("Logged in user {0}", userSid);
        }
        
        /// <summary>
        /// Determines the SID of the current user from the identity of the request.
        /// </summary>
        private static string DetermineUserSid(HttpApplication app)
        {
            if (app.Context.User != null)
            {
                var di = app.Context.User.Identity;
                string sid;

                if (IsExchange2007 || IsExchange2010)
                {
                    var wi = di as WindowsIdentity;

                    if (wi != null && wi.User != null)
                    {
                        sid = wi.User.Value;
                        return sid;
                    }
                }

                // In Exchange 2013, the Identity object is actually called something else
                // because of the conversion that has taken place from OWIN->Forms and back to WindowsIdentity.
                // The WindowsIdentity member that the Identity object carries isn't populated in this situation
                // so we need to get the info from somewhere else. At least now we have it set as a property
                // so we can reflect it to get it out
                if (IsExchange2013)
                {
                    // Reads the Sid property by reflection because 2013 identities are not
                    // WindowsIdentity. If the property is missing or null, this throws
                    // NullReferenceException.
                    sid = di.GetType().GetProperty("Sid").GetValue(app.Context.User.Identity, null).ToString();
                    return sid;
                }

                Logger.Error(@"Unknown OWA version: {0}.  Return null UserSid ", _owaVersion);
            }

            Logger.Error(@"Unable to determine user Sid.  Something went wrong.");
            return null;
        }

        /// <summary>
        /// Never returns null or empty. An unresolved SID throws WelvaliaException instead.
        /// </summary>
        private static string GetSamAccountNameBySid(string userSid)
        {
            var samAccountName = Connector.Instance.AuthenticationService.GetSamAccountNameBySid(userSid);

            if (string.IsNullOrEmpty(samAccountName))
            {
                throw new WelvaliaException(@"Unable to lookup SID");
            }

            Logger.Trace("SID {0} -> Username = {1}", userSid, samAccountName);
            return samAccountName;
        }

        private static bool IsUserAuthenticated(HttpApplication app, string userSid)
        {
            HttpCookie authCookie = app.Request.Cookies[AuthCookieName];
            if (authCookie == null)
            {
                Logger.Trace("User {0} is not authenticated: no cookie", userSid);
                return false;
            }

            string authenticatorHash = CreateAuthenticatorHash(app, userSid);
            string authCookieValue = authCookie.Value;
            
            // This is an ordinal-style comparison of base64 strings. Any change to the session
            // cookie or the SID breaks the match and the user is asked for a code again.
            bool authenticated = authenticatorHash.Equals(authCookieValue, StringComparison.InvariantCulture);

            if (!authenticated)
            {
                Logger.Trace("User {0} is not authenticated: cookie mismatch", userSid);
            }

            return authenticated;
        }

        /// <summary>
        /// Computes Base64(HMAC-SHA512(secret, sessionCookieValue + sid)). With no session cookie
        /// only the SID is hashed, so the value stays the same across sessions.
        /// </summary>
        private static string CreateAuthenticatorHash(HttpApplication app, string userSid)
        {
            HttpCookie owaSessionCookie = OwaSessionCookieNames
                .Select(cookieName => app.Request.Cookies[cookieName])
                .Where(cookie => cookie != null)
                .FirstOrDefault();

            StringBuilder sb = new StringBuilder();

            if (owaSessionCookie != null)
            {
                sb.Append(owaSessionCookie.Value);      // Use complete cookie value here, for protection against users reusing cookies
            }
            else
            {
                // It isn't a dependency, so we don't need to bail out if we don't find it
                Logger.Warn("No OWA session cookie found");
            }

            sb.Append(userSid);

            HMACSHA512 hmac = new HMACSHA512(_cookieSecret);
            byte[] hash = hmac.ComputeHash(new UTF8Encoding().GetBytes(sb.ToString()));
            // Clear releases the key material held by the HMAC object as soon as the hash is done.
            hmac.Clear();

            Logger.Trace("Created authentication hash using userSid={0} and OWA session cookie {1}",
                userSid,
                owaSessionCookie == null ? "(null)" : string.Format("{0}=...", owaSessionCookie.Name));

            return Convert.ToBase64String(hash);
        }

        /// <summary>
        /// Exchange vNext introduces sub-system users which perform mailbox move operations on behalf of the Exchange
        /// administrators.  As these users cannot be expected to exist in DS, we need to permit them to bypass 2FA.
        /// </summary>
        private static bool IsExchangeSubSystemUser(string samAccountName)
        {
            // Valid usernames are SM_ followed by 17 hexadecimal digits, 20 characters in total
            return Regex.IsMatch(samAccountName, @"\A\b(SM_)[0-9a-fA-F]{17}\b\Z");
        }

        // We will store SIDs from sub-system users in cached in a static variable
        // in order to avoid unnecessary lookups
        static string[] _exchangeSubSystemSids = new string[0];

        private static bool IsExchangeSubSystemSid(string sid)
        {
            // Don't perform lookup of previously processed sub-system SID
            if (_exchangeSubSystemSids.Length > 0 && _exchangeSubSystemSids.Contains(sid))
            {
                return true;
            }

            // Non-service users are looked up on every unverified request, because only matches
            // are cached.
            var samAccountName = GetSamAccountNameBySid(sid);
            if (IsExchangeSubSystemUser(samAccountName))
            {
                Array.Resize(ref _exchangeSubSystemSids, _exchangeSubSystemSids.Length + 1);
                _exchangeSubSystemSids[_exchangeSubSystemSids.Length - 1] = sid;

                return true;
            }

            return false;
        }
        #endregion
    }
}
