/*
 * Tracks login state with one cookie per port. The cookie's value is a hash of the user key made
 * by the injected hasher. LogIn writes that cookie, and IsLoggedIn recomputes the hash on a later
 * request and compares it with the cookie. LogOut overwrites the current cookie, and every other
 * cookie matching the name pattern, with an expunged value and a past expiry. The cookie name is
 * built from the base name, the customer-visible port and an optional description. The instance
 * holds only read-only configuration, so no state is shared between requests.
 */
using WELVALIA.IISFilter.Context;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace WELVALIA.IISFilter.Session
{
    public class CookieSessionManager : ISessionManager
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IAuthenticatorHasher _authenticatorHasher;
        private readonly string _baseCookieName;
        private readonly string _cookieDescription;
        private readonly Regex _cookieRegex;
        private static readonly string cookieExpungedValue = "expunged";

        /// <summary>
        /// The regex matches names such as base_8443_description and captures the port digits;
        /// GetAlternativeCookies uses it to find cookies set for other ports, and the base name and
        /// description are inserted into the pattern as written.
        /// </summary>
        public CookieSessionManager(IAuthenticatorHasher authenticatorHasher, string sessionCookieName, string cookieDescription)
        {
            this._authenticatorHasher = authenticatorHasher;
            this._baseCookieName = sessionCookieName;
            this._cookieDescription = cookieDescription;
            this._cookieRegex = new Regex(_baseCookieName + @"_([0-9]+)_" + _cookieDescription);
        }

        /// <summary>
        /// Example: a header of "8443:https:443" splits into three parts and yields 8443. A missing
        /// header, a part count other than three, or a non-numeric first part falls back to the
        /// port of the request URL.
        /// </summary>
        private int GetPort(IRequestContext context)
        {
            // Work out what port number to use
            // Sometimes IIS can take a non standard port number for the access, 
            // this will be passed through in X-OriginalRequestHostSchemePort
            // in the format: {Request Port | Request Host Scheme | Master Port}, which is exactly the customer visible port we want
            string origPortHeader = context.Request.Headers["X-OriginalRequestHostSchemePort"];

            if (origPortHeader != null)
            {
                Logger.Trace("X-OriginalRequestHostSchemePort found, probably running on exchange with proxy: {0}", origPortHeader);
                var ports = origPortHeader.Split(':');
                if (ports.Length == 3)
                {
                    Logger.Trace("X-OriginalRequestHostSchemePort has 3 parts");
                    int port;
                    if (Int32.TryParse(ports[0].Trim(), out port))
                    {
                        Logger.Trace("Extracted port: {0}", port);
                        return port;
                    }
                }
            }

            int originalPort = context.Request.Url.Port;
            Logger.Trace("Using port from request: {0}", originalPort);
            return originalPort;
        }

        /// <summary>
        /// Example: base "AUTH", port 443 and description "owa" give "AUTH_443_owa"; with a null
        /// description the name is "AUTH_443".
        /// </summary>
        private string ConstructCookieName(IRequestContext context)
        {
            string cookieName = string.Format("{0}_{1}", _baseCookieName, GetPort(context));
            if (_cookieDescription != null)
            {
                cookieName += "_" + _cookieDescription;
            }

            return cookieName;
        }

        /// <summary>
        /// Collects request cookies for any port, including the current one, whose names match the
        /// regex; it returns an empty list when there is no description. The TryParse check drops
        /// names whose digit run does not fit in an int.
        /// </summary>
        private List<HttpCookie> GetAlternativeCookies(IRequestContext context)
        {
            List<HttpCookie> otherCookies = new List<HttpCookie>();

            if (_cookieDescription == null)
            {
                return otherCookies;
            }

            int cookieCount = context.Request.Cookies.Count;

            for (int i = 0; i < cookieCount; ++i)
            {
                HttpCookie cookie = context.Request.Cookies.Get(i);
                Match match = _cookieRegex.Match(cookie.Name);
                if (match.Success)
                {
                    int tmp;
                    if (Int32.TryParse(match.Groups[1].Value, out tmp))
                    {
                        otherCookies.Add(cookie);
                    }

                }
            }

            return otherCookies;
        }

        /// <summary>
        /// Checks whether or not the given user is authenticated, using a cookie as authenticator
        /// </summary>
        /// <param name="context">The context of the current request</param>
        /// <returns>Whether the user holds a valid authentication cookie</returns>
        public bool IsLoggedIn(IRequestContext context)
        {
            // The expected hash is recomputed from the current request, so it matches only if the
            // user key, port and everything the hasher folds in (such as the tied cookie or client
            // IP) are unchanged since LogIn. A cookie holding the expunged value fails the
            // comparison.
            string contextUserKeyL = context.UserKey;
            string cookieNameL = this.ConstructCookieName(context);
            var cookie = context.Request.Cookies[cookieNameL];

            if (cookie == null)
            {
                Logger.Trace("User {0} is not authenticated: no cookie [{1}]", contextUserKeyL, cookieNameL);
                return false;
            }

            string validAuthenticator = this.CreateAuthenticatorHash(context, contextUserKeyL);
            string authenticator = cookie.Value;
            bool result = validAuthenticator.Equals(authenticator, StringComparison.InvariantCulture);
            if (!result)
            {
                Logger.Warn("User {0} is not authenticated: cookie mismatch [{1}]", contextUserKeyL, cookieNameL);
            }
            return result;
        }

        /// <summary>
        /// Checks only that the current port's cookie exists and is not the expunged marker; unlike
        /// IsLoggedIn, it does not verify the hash.
        /// </summary>
        public bool AlrilixCookieExists(IRequestContext context)
        {
            string cookieName = ConstructCookieName(context);
            var cookie = context.Request.Cookies[cookieName];
            if (cookie == null)
            {
                return false;
            }
            if (cookie.Value == cookieExpungedValue)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Actually logs the user in, by setting a cookie containing the username and authenticator, 
        /// which can be used later to avoid logging in repeatedly
        /// </summary>
        /// <param name="context">The context to log in with</param>
        public void LogIn(IRequestContext context)
        {
            // Secure is set only over https, so the cookie is still sent on plain http. The value
            // must equal what IsLoggedIn recomputes later for this user and port.
            bool https = context.Request.Url.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase);
            string key = context.UserKey;
            string cookieName = ConstructCookieName(context);
            HttpCookie cookie = new HttpCookie(cookieName, CreateAuthenticatorHash(context, key));
            cookie.HttpOnly = true;
            cookie.Secure = https;
            context.Response.SetCookie(cookie);
            Logger.Info("Logged in user '{0}' [{1}]", key, cookieName);
        }

        /// <summary>
        /// Logs the current user out
        /// </summary>
        /// <param name="context">The context of the current request</param>
        public void LogOut(IRequestContext context)
        {
            // UserKey is read inside a try because the getter may throw; the key is used here only
            // in log messages, so a null key is acceptable.
            string key = null;
            try
            {
                key = context.UserKey;
            }
            catch
            {
                Logger.Trace("Using null userKey for loging");
            }

            List<HttpCookie> cookiesToDelete = new List<HttpCookie>();

            string primaryCookieName = ConstructCookieName(context);
            Logger.Trace("Primary cookie name: {0}", primaryCookieName);
            HttpCookie primaryCookie = context.Request.Cookies[primaryCookieName];
            // When the browser sent no cookie for this port, a fresh cookie with the same name is
            // built so the overwrite is still sent to the client.
            if (primaryCookie == null)
            {
                Logger.Trace("User '{0}' login cookie '{1}' not found, forcing logout.", key, primaryCookieName);

                bool https = context.Request.Url.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase);
                primaryCookie = new HttpCookie(primaryCookieName);
                primaryCookie.HttpOnly = true;
                primaryCookie.Secure = https;
            }
            cookiesToDelete.Add(primaryCookie);

            List<HttpCookie> otherCookies = this.GetAlternativeCookies(context);
            foreach (var cookie in otherCookies)
            {
                Logger.Trace("Alternative cookie name: {0}", cookie.Name);
                cookiesToDelete.Add(cookie);
            }

            // Each cookie gets the expunged value and an expiry ten years in the past so the
            // browser discards it; until it does, AlrilixCookieExists treats the value as no
            // cookie.
            foreach (var cookie in cookiesToDelete)
            {
                cookie.Value = CookieSessionManager.cookieExpungedValue;
                cookie.Expires = DateTime.UtcNow.AddYears(-10);
                context.Response.SetCookie(cookie);
                Logger.Info("Logged out user {0} [{1}]", key, cookie.Name);
            }
        }

        /// <summary>
        /// A new list is built on each call because hashers such as CookieTiedAuthenticatorHasher
        /// append the tied cookie value and the IP to the list they receive.
        /// </summary>
        private string CreateAuthenticatorHash(IRequestContext context, string userSid)
        {
            var hashComponentsList = new List<string> { userSid };
            return _authenticatorHasher.CreateHash(context, hashComponentsList);
        }
    }
}
