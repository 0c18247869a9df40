/*
 * Routes every request under the internal content prefix to a handler. The prefix is stripped from
 * the app-relative path, and an empty remainder gets a 404. The exact actions page name gets the
 * JSON actions handler, a remainder ending in the OTP page name gets a page handler that fills
 * placeholders, and anything else gets a static asset handler. The page handler embeds a
 * per-session token that the actions handler later compares with the one posted back. The static
 * fields read AssetManager.Instance, so AssetManager.Setup must have run before this type is first
 * used.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using WELVALIA.IISFilter.Assets.Handlers;
using WELVALIA.IISFilter.Assets.Mappers;
using WELVALIA.IISFilter.Context;
using WELVALIA.WebUtilities.Assets;
using NLog;

namespace WELVALIA.IISFilter.Assets
{
    public class AlrilixHttpHandlerFactory : IHttpHandlerFactory
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static readonly AssetManager AssetManager = Assets.AssetManager.Instance;

        /// <summary>
        /// Matches "~/" plus the prefix and at most one slash at the start. With the prefix
        /// "__alrilixInternalContent", both "~/__alrilixInternalContent/Otp.html" and
        /// "~/__alrilixInternalContentOtp.html" reduce to "Otp.html".
        /// </summary>
        private static readonly Regex PathPrefixRegex = new Regex(
            string.Format("^~/{0}/?", Regex.Escape(AssetManager.PathPrefix)),
            RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// One generator is shared by all requests, and it is only called inside the token lock
        /// below.
        /// </summary>
        private static readonly RNGCryptoServiceProvider webLoginScreenActionsTokenRandom =
            new RNGCryptoServiceProvider();

        /// <summary>
        /// A single static lock serializes the read-then-create of the token, so two concurrent
        /// first requests for one session cannot each store a different token.
        /// </summary>
        private static readonly object webLoginScreenActionsTokenLock = new object();


        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            string path = PathPrefixRegex.Replace(VirtualPathUtility.ToAppRelative(context.Request.Path),
                string.Empty);
            // The mapper uses the same prefix as PathPrefixRegex, so handlers built from it
            // resolve the same remainder that was routed on here.
            var mapper = new AssetMapper(AssetManager.PathPrefix);

            // The prefix alone, with or without a trailing slash, leaves nothing to serve.
            if (string.IsNullOrEmpty(path))
            {
                return new ErrorResponseHandler(HttpStatusCode.NotFound);
            }

            // The match must be exact, so a path such as "x/WebLoginScreenActions.json" falls
            // through to the static asset handler.
            if (path.Equals(Constants.WebLoginScreenActionsHandlerPageName))
            {
                return GetWebLoginScreenActionsHandler();
            }

            if (path.EndsWith(Constants.OtpPageName))
            {
                // GetRootPrefix has no trailing slash, so one is added here. The result, for
                // example "/owa/__alrilixInternalContent/WebLoginScreenActions.json", strips back
                // to the exact actions page name when it is requested.
                var otpWebLoginScreenActionsUrlPath =
                    string.Format("{0}/{1}", GetRootPrefix(), Constants.WebLoginScreenActionsHandlerPageName);
                return GetPageHandler(context, mapper, GetRootPrefix(), otpWebLoginScreenActionsUrlPath);
            }

            return GetAssetHandler(mapper);
        }

        /// <summary>
        /// Handlers are not pooled, so there is nothing to give back.
        /// </summary>
        public void ReleaseHandler(IHttpHandler handler)
        {
        }

        public static IHttpHandler GetPageHandler(HttpContext context, IAssetMapper assetMapper, string contentRoot,
            string webLoginScreenActionsUrl)
        {
            //webLoginScreenActionsUrl - use absolute url
            assetMapper.GetAssetFilename(context.Request);

            // Each placeholder found in the page text is replaced with its value. The log-off URL
            // is empty when there is no environment or no redirect is configured. The token entry
            // either reuses the session's token or creates and stores a new one.
            var replacements = new System.Collections.Generic.Dictionary<string, string>
            {
                {"__ALRILIX_CONTENT_ROOT__", contentRoot},
                {"__ALRILIX_WEB_LOGIN_SCREEN_ACTIONS_URL__", webLoginScreenActionsUrl},
                {"__ALRILIX_APP_LOGOFF_URL__", GetLogOffUrl()},
                {
                    "__WEB_LOGIN_SCREEN_ACTIONS_TOKEN__",
                    CreateWebLoginScreenActionsToken(context)
                }
            };

            return new AssetHandler_Replacement_Const(AssetManager.StaticResourceManager, assetMapper, replacements);
        }

        /// <summary>
        /// Returns the token already in session storage if there is one. Otherwise it fills 128
        /// bytes from the cryptographic generator, encodes them as a 172-character Base64 string
        /// and stores it under the key that WebLoginScreenActionsHandler checks.
        /// </summary>
        private static string CreateWebLoginScreenActionsToken(HttpContext context)
        {
            lock (webLoginScreenActionsTokenLock)
            {
                Logger.Trace("Creating web login screen actions token");

                IRequestContext rc = TwoFactorModule.Environment.CreateRequestContext(context);

                var ss = TwoFactorModule.Environment.SessionStorage;

                Logger.Trace("Trying to get existing token");
                // Reusing a stored token keeps the value written into every rendered page equal to
                // the single value held in the session.
                string token = ss.Get(rc, WebLoginScreenActionsHandler.WebLoginScreenActionsTokenKey);
                if (token != null)
                {
                    Logger.Trace("Existing token found");
                    return token;
                }

                Logger.Trace("Creating new token");
                byte[] bytes = new byte[128];
                webLoginScreenActionsTokenRandom.GetBytes(bytes);
                token = Convert.ToBase64String(bytes);

                Logger.Trace("Setting new token");
                ss.Set(rc, WebLoginScreenActionsHandler.WebLoginScreenActionsTokenKey, token);

                Logger.Trace("New token set");
                return token;
            }
        }

        public static IHttpHandler GetAssetHandler(IAssetMapper assetMapper)
        {
            return new AssetHandler_Static(AssetManager.StaticResourceManager, assetMapper);
        }

        public static IHttpHandler GetWebLoginScreenActionsHandler()
        {
            return new WebLoginScreenActionsHandler();
        }

        /// <summary>
        /// Returns an absolute path without a trailing slash; with the application at "/owa" it
        /// gives "/owa/__alrilixInternalContent".
        /// </summary>
        public static string GetRootPrefix()
        {
            return VirtualPathUtility.ToAbsolute("~/" + AssetManager.PathPrefix);
        }

        /// <summary>
        /// Turns the configured log-off redirect into an absolute URL. The path part goes through
        /// VirtualPathUtility.ToAbsolute and the query is reattached. For example,
        /// "~/logoff.aspx?a=1" under "/owa" gives "/owa/logoff.aspx?a=1".
        /// </summary>
        private static string GetLogOffUrl()
        {
            WELVALIA.IISFilter.Environment.IEnvironment environment = TwoFactorModule.Environment;
            if (environment == null)
            {
                return string.Empty;
            }

            string applicationLogOffRedirectUrl = environment.ApplicationLogOffRedirectUrl;
            if (string.IsNullOrEmpty(applicationLogOffRedirectUrl))
            {
                return string.Empty;
            }

            string[] parts = applicationLogOffRedirectUrl.Split('?');
            string path = parts[0];
            // Only the text between the first and second '?' is kept as the query; anything after
            // a second '?' is dropped.
            string query = parts.Length > 1 ? "?" + parts[1] : string.Empty;

            return VirtualPathUtility.ToAbsolute(path) + query;
        }
    }
}
