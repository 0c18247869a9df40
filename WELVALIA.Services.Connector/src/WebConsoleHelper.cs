/*
 * Holds relative path constants and display text for the web console, and builds the console URL.
 * GetWebConsoleUri appends a relative path to the address reported by the public API service and
 * checks the result with IsValidUri, which accepts only absolute, well-formed http or https URLs.
 * RedirectToWebConsole starts a process with that URL.
 */
using System;
using System.Diagnostics;

namespace WELVALIA.Services.Connector
{
    // these constants will be used when redirecting the user to the web console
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
        /// The public API service is called and the URL is validated before any process starts, so
        /// a bad console address throws here without launching anything.
        /// </summary>
        public static void RedirectToWebConsole(string path = "")
        {
            Process.Start(new ProcessStartInfo(GetWebConsoleUri(path).AbsoluteUri));
        }

        public static bool IsValidUri(string uri)
        {
            // Two checks run. The string must first be well formed, and TryCreate then supplies
            // the parsed Uri. Its scheme must be exactly http or https, so schemes such as ftp or
            // file return false.
            if (!Uri.IsWellFormedUriString(uri, UriKind.Absolute))
                return false;

            Uri tmp;
            if (!Uri.TryCreate(uri, UriKind.Absolute, out tmp))
                return false;

            return tmp.Scheme == Uri.UriSchemeHttp || tmp.Scheme == Uri.UriSchemeHttps;
        }

        public static Uri GetWebConsoleUri(string path = "")
        {
            string webConsoleAddress = Connector.Instance.ApiService_Public.GetWebConsoleUrl(); 

            // The path is joined by plain concatenation with no separator added. An address ending
            // in a slash plus "users" therefore gives that address followed by users. A null or
            // empty path leaves the address unchanged.
            string uriString = path == "" || path == null ? webConsoleAddress : webConsoleAddress + path;

            // An invalid combined URL falls back to the bare console address. If that address is
            // itself invalid, a UriFormatException is thrown.
            if (!IsValidUri(uriString))
            {
                uriString = webConsoleAddress;
                if (!IsValidUri(uriString))
                    throw new UriFormatException("The web console address is not a valid http or https URL.");
            }

            return new Uri(uriString);
        }
    }
}
