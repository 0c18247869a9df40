using WELVALIA.IISFilter.Context;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Collections.Specialized;

namespace WELVALIA.IISFilter.Session
{
    /// <summary>
    /// Decorates a base hasher by appending a session cookie or header value and then the client
    /// address, tying the authenticator to both.
    /// </summary>
    public class CookieTiedAuthenticatorHasher : IAuthenticatorHasher
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public enum CookieValueNormalization
        {
            NONE,
            OWA_TRIM
        }

        private readonly IList<string> _cookieNames;
        private readonly IList<string> _headerNames;
        private readonly IAuthenticatorHasher _baseHasher;

        private CookieValueNormalization _cookieValueNormalization;

        public CookieTiedAuthenticatorHasher(IAuthenticatorHasher baseHasher, IList<string> cookieNames, 
            IList<string> headerNames, CookieValueNormalization cookieValueNormalization)
        {
            this._baseHasher = baseHasher;
            this._cookieNames = cookieNames;
            this._headerNames = headerNames;
            this._cookieValueNormalization = cookieValueNormalization;
        }

        public string CreateHash(IRequestContext context, IList<string> data)
        {
            // add cookie info to data
            string cookieValue = FirstMatchingCookieOrHeaderValue(context.Request.Cookies, context.Request.Headers);
            if (cookieValue == null)
            {
                // A warning is logged only when names were configured but none was found; with
                // none configured the hash is tied to the address alone.
                if (this._cookieNames != null || this._headerNames != null)
                {
                    Logger.Warn("No cookie or header could be found to tie authenticator hash to.");
                }
                else
                {
                    Logger.Trace("No cookie or header defined to tie authenticator hash to.");
                }
            }
            else
            {
                if (this._cookieValueNormalization == CookieValueNormalization.OWA_TRIM)
                {
                    cookieValue = TrimOwaCookieValue(cookieValue);
                }
                // The order in which components are appended matters; the base hasher joins them
                // with no separator.
                data.Add(cookieValue);
            }

            // add IP address to data
            string clientIp = GetClientIp(context.Request);
            if (clientIp == null)
            {
                Logger.Warn("No IP could be obtained to tie authenticator hash to.");
            }
            else
            {
                Logger.Trace("Using IP to build cookie hash: {0}", clientIp);
                data.Add(clientIp);
            }

            Logger.Trace("CreateHash: {0} components", data.Count);
            return this._baseHasher.CreateHash(context, data);
        }

        private string FirstMatchingCookieOrHeaderValue(HttpCookieCollection cookies, NameValueCollection headers)
        {
            if (this._cookieNames != null)
            {
                // Configured cookie names are checked in list order, and every cookie name is
                // tried before any header name.
                HttpCookie cookie = this._cookieNames.Select(name => { return cookies[name]; }).FirstOrDefault(x => x != null);
                if (cookie != null)
                {
                    return cookie.Value;
                }
            }

            if (this._headerNames != null)
            {
                string header = this._headerNames.Select(name => { return headers[name]; }).FirstOrDefault(x => x != null);
                if (header != null)
                {
                    return header;
                }
            }

            return null;
        }

        // OWA cookie value: base64+((.*):base64):base64
        // Request URL Path: base64+((.*),base64),base64
        // OWA generates 3 cookies containing this base64+((.*):base64):base64 value. One without domain 
        // (X-OWA-CANARY), one with general domain (.sub.domain.com) and one with specific domain 
        // (owa.sub.domain.com). Browser sends these in reverse order of generation, so the most specific 
        // one (owa.sub.domain.com) should always be sent. But in some cases (with OTP authentication) 
        // only the most general one (.sub.domain.com) is sent, or none at all. To fix this inconsistency 
        // we throw away everything after the first colon, so the cookie ends here: base64+(.*);base64
        // This is the unique part of this string. The Request URL Path part differs only for read vs 
        // write actions and stays the same for any page. This fix was tested for session invalidation 
        // after password change, folder switching, downloading, sending, recovering from trash in webmail.
        private static string TrimOwaCookieValue(string orig)
        {
            // Trims only when character 36 is a colon, keeping the first 36 characters; any other
            // value passes through unchanged.
            if (orig.Length > 36 && orig[36] == ':')
            {
                Logger.Debug("Trimming OWA cookie value.");
                return orig.Substring(0, 36);
            }
            return orig;
        }

        private string GetClientIp(HttpRequest request)
        {
            var ip = IpFromRequest.getIPAddress(request, TwoFactorModule.Environment.Config.ComponentType);
            if (ip != null)
            {
                ip = ip.Trim();
                // A blank address counts as none, so it is left out of the hash rather than added
                // as an empty component.
                if (ip == "")
                {
                    ip = null;
                }
            }

            return ip;
        }
    }
}
