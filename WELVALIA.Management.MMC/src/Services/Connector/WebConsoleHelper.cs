/*
 * Provides two helpers: one closes a WCF client channel and ignores any error, and the other
 * builds the web console address and opens it. The base console URL is fetched from the server's
 * public API on every call. A relative path constant is appended to it by plain string
 * concatenation, and the result is kept only if it is an absolute http or https URI; otherwise the
 * bare URL is used. RedirectToWebConsole passes the final absolute URI to Process.Start.
 */
using System;
using System.ServiceModel;
using WELVALIA.Constants;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.Exceptions;
using NLog;

namespace WELVALIA.Services.Connector
{
    internal static class WcfUtils
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Any exception from Close is logged at trace level and swallowed. The method never
        /// throws, so it can be called from finally blocks without hiding the original exception.
        /// </summary>
        public static void Close(IClientChannel channel)
        {
            try
            {
                Logger.Trace("Closing WCF channel");
                channel.Close();
                Logger.Trace("WCF channel closed");
            }
            catch (Exception e)
            {
                Logger.Trace(e, "An error occurred while closing WCF channel. The error will be ignored.");
            }
        }
    }

    public static class WebConsoleHelper
    {
        public const string ApiCredentialsPath = "settings/api_credentials";
        public const string ComponentRadiusPath = "components/radius";
        public const string ComponentWindowsLoginPath = "components/windows_login";
        public const string ComponentRdpPath = "components/rdp";
        public const string HardTokensPath = "hardtokens";
        public const string LicensePath = "settings/subscription";
        public const string IpWhitelistingPath = "settings/ip_whitelisting";
        public const string SettingsPath = "settings";
        public const string UsersPath = "users";
        public const string WebConsoleDescription = "This Management Console for ALRILIX will become obsolete, please use our ALRILIX Web Console instead.";
        public const string WebConsoleLinkActionTag = "WebConsoleLinkActionTag";
        public const string WebConsoleName = "ALRILIX Web Console";

        /// <summary>
        /// The URI is resolved first, so a failing server call or a UriFormatException stops the
        /// method before any process is started.
        /// </summary>
        public static void RedirectToWebConsole(string path = "")
        {
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(GetWebConsoleUri(path).AbsoluteUri));
        }

        public static bool IsValidUri(string uri)
        {
            if (!System.Uri.IsWellFormedUriString(uri, System.UriKind.Absolute))
                return false;
            System.Uri tmp;
            if (!System.Uri.TryCreate(uri, System.UriKind.Absolute, out tmp))
                return false;
            return tmp.Scheme == System.Uri.UriSchemeHttp || tmp.Scheme == System.Uri.UriSchemeHttps;
        }

        /// <summary>
        /// The console URL comes from the server on each call. If adding path does not give an
        /// absolute http or https URI, the bare URL is used instead. A base URL that is not an
        /// absolute http or https URI throws a UriFormatException.
        /// </summary>
        public static System.Uri GetWebConsoleUri(string path = "")
        {
            string url = Connector.Instance.ApiService_Public.GetWebConsoleUrl();
            // A null or empty path keeps the bare URL.
            string wholeUrl = (path == "" || path == null) ? url : url + path;
            if (!IsValidUri(wholeUrl))
            {
                // Fallback: the path is dropped and the unmodified server URL gets one more check
                // below.
                wholeUrl = url;
            }
            if (!IsValidUri(wholeUrl))
                throw new System.UriFormatException("The web console URL is not an absolute http or https URI.");
            return new System.Uri(wholeUrl);
        }
    }
}
