/*
 * Helpers for starting two-factor authentication from the filter. CollectData maps the
 * environment's configuration key to whitelist and push component values. It then reads the
 * current request's client IP, using the whitelist component, and bundles all three in a
 * StartTwoFactorData for the authenticator call. HandleException logs a failure and redirects to
 * the asset error page, carrying the exception's own message only when it is an
 * ExternalComponentException.
 */
using System;
using WELVALIA.IISFilter.Assets;
using WELVALIA.IISFilter.Context;
using WELVALIA.IISFilter.Environment;
using WELVALIA.Services.Interfaces;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Shared.Settings;
using WELVALIA.Utilities.Collections;
using ExternalComponentException = WELVALIA.ExternalComponentCommon.ExternalComponentException;
using NLog;

namespace WELVALIA.IISFilter.TFA
{
    /// <summary>
    /// Immutable carrier: the constructor sets each value once, and the setters are private.
    /// </summary>
    internal class StartTwoFactorData
    {
        internal string Ip { get; private set; }

        internal WhitelistComponent WhitelistComponent { get; private set; }

        internal PushComponent PushComponent { get; private set; }

        internal StartTwoFactorData(string ip, WhitelistComponent whitelistComponent, PushComponent pushComponent)
        {
            Ip= ip;
            WhitelistComponent = whitelistComponent;
            PushComponent = pushComponent;
        }
    }

    internal class StartTwoFactorWrapper
    {
        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public delegate void StartTwoFactorFunc(StartTwoFactorData data);

        internal static void CollectComponents(IEnvironment env, out WhitelistComponent whitelistComponent, out PushComponent pushComponent)
        {
            // Both start as NONE, so a key that matches no branch leaves both at NONE.
            whitelistComponent = WhitelistComponent.NONE;
            pushComponent = PushComponent.NONE;

            // Keys are compared with ==, an exact, case-sensitive string match, and the first
            // matching branch wins.
            if (env.Config.EnvironmentKey == WebAppKeys.Exchange.GetStringValue())
            {
                whitelistComponent = WhitelistComponent.IIS_OWA;
                pushComponent = PushComponent.IIS_OWA;
            }
            else if (env.Config.EnvironmentKey == WebAppKeys.ExchangeControlPanel.GetStringValue())
            {
                whitelistComponent = WhitelistComponent.IIS_OWA_CtrlPanel;
                pushComponent = PushComponent.IIS_OWA_CtrlPanel;
            }
            else if (env.Config.EnvironmentKey == WebAppKeys.Rwa.GetStringValue())
            {
                whitelistComponent = WhitelistComponent.IIS_RWA;
                pushComponent = PushComponent.IIS_RWA;
            }
            else if (env.Config.EnvironmentKey == WebAppKeys.SharePoint.GetStringValue())
            {
                whitelistComponent = WhitelistComponent.IIS_Sharepoint;
                pushComponent = PushComponent.IIS_Sharepoint;
            }
            else if (env.Config.EnvironmentKey == WebAppKeys.Dynamics.GetStringValue())
            {
                whitelistComponent = WhitelistComponent.IIS_Dynamics;
                pushComponent = PushComponent.IIS_Dynamics;
            }
            else if (env.Config.EnvironmentKey == WebAppKeys.RdWeb.GetStringValue())
            {
                whitelistComponent = WhitelistComponent.IIS_RDWEB;
                pushComponent = PushComponent.IIS_RDWEB;
            }
            else if (env.Config.EnvironmentKey == "Generic")
            {
                // The "Generic" key is compared as a literal and sets only the push component; the
                // whitelist component stays NONE.
                pushComponent = PushComponent.IIS_GENERIC;
            }
        }

        internal static StartTwoFactorData CollectData(IRequestContext context, IEnvironment env)
        {
            WhitelistComponent whitelistComponent;
            PushComponent pushComponent;
            CollectComponents(env, out whitelistComponent, out pushComponent);

            // Reads HttpContext.Current rather than the passed context, and that property is null
            // off the request thread, so CollectData has to be called on the request thread.
            var requestIp = IpFromRequest.getIPAddress(System.Web.HttpContext.Current.Request, whitelistComponent);

            return new StartTwoFactorData(requestIp, whitelistComponent, pushComponent);
        }

        internal static void HandleException(IRequestContext context, Exception ex, string usernameForLog, string pathForLog)
        {
            // Only an ExternalComponentException contributes its ErrorMessage option; any other
            // exception gets None, which ConstructErrorPageUrl replaces with the default text.
            var extEx = ex as ExternalComponentException;
            if (extEx != null)
            {
                Logger.ErrorException("IISFilterException thrown while attempting to start 2FA", extEx);
            }
            else
            {
                Logger.ErrorException("Exception thrown while attempting to start 2FA", ex);
            }

            Logger.Trace("Redirecting to error page - username: {0} for {1}",
                            usernameForLog, pathForLog);

            Option<string> errorMessage;

            if (extEx != null)
            {
                errorMessage = extEx.ErrorMessage;
            }
            else
            {
                errorMessage = new None<string>();
            }

            // Passing true ends the current response after the redirect is set, so code after this
            // call in the request does not run normally.
            context.Response.Redirect(ConstructErrorPageUrl(errorMessage), true);
        }

        private static string ConstructErrorPageUrl(Option<string> errorMessage)
        {
            var errorPageUrl = AssetManager.Instance.UrlForPage(AssetManager.Instance.ErrorPageName);
            // Example: with None, the text "Internal server error" is URL-encoded to
            // "Internal+server+error", giving "<error page
            // URL>?<ErrorMessageUrlKey>=Internal+server+error".
            var errorMessageForUrl = System.Web.HttpUtility.UrlEncode(errorMessage.GetOrElse(() => "Internal server error"));

            return string.Format("{0}?{1}={2}", errorPageUrl, AssetManager.Instance.ErrorMessageUrlKey, errorMessageForUrl);
        }
    }
}
