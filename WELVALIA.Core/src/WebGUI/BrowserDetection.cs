/*
 * Classifies a browser from its User-Agent header. It splits the header into lowercase tokens,
 * tests token prefixes in a fixed order, and returns one of the names in possibleBrowsers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace WELVALIA.Core.WebGUI
{
    public static class BrowserDetection
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Holds every value that GetBrowser can return.
        /// </summary>
        public static HashSet<string> possibleBrowsers = new HashSet<string>
        {
            "ie",
            "edge",
            "firefox",
            "opera",
            "chrome",
            "safari",
            "other_gecko",
            "other_applewebkit",
            "unknown"
        };

        /// <summary>
        /// Order matters because user agents carry other browsers' tokens. Edge and Opera strings
        /// also contain chrome/ and safari/, and Chrome strings contain safari/, so the more
        /// specific checks come first. A null userAgent throws in Split.
        /// </summary>
        public static string GetBrowser(string userAgent)
        {
            Logger.Trace("Getting browser from user agent string: {0}", userAgent);

            var p = Split(userAgent);

            // && binds tighter than ||, so this matches msie alone, or rv: together with trident/.
            if (p.Any(x => (x == "msie")) ||
                p.Any(x => (x.StartsWith("rv:"))) &&
                p.Any(x => (x.StartsWith("trident/"))))
            {
                return "ie";
            }

            if (p.Any(x => x.StartsWith("edge/")))
            {
                return "edge";
            }

            if (p.Any(x => x.StartsWith("firefox/")))
            {
                return "firefox";
            }

            if (p.Any(x => x.StartsWith("opr/")) ||
                p.Any(x => x.StartsWith("opera/")))
            {
                return "opera";
            }

            if (p.Any(x => x.StartsWith("chrome/")) ||
                p.Any(x => x.StartsWith("chromium/")))
            {
                return "chrome";
            }

            if (p.Any(x => x.StartsWith("safari/")) &&
                !p.Any(x => x.StartsWith("chrome/")) &&
                !p.Any(x => x.StartsWith("chromium/")))
            {
                return "safari";
            }

            if (p.Any(x => x.StartsWith("gecko/")))
            {
                return "other_gecko";
            }

            if (p.Any(x => x.StartsWith("applewebkit/")))
            {
                return "other_applewebkit";
            }

            return "unknown";
        }

        /// <summary>
        /// Lowercases the header, splits it on space, semicolon and comma, strips whitespace and
        /// parentheses from each piece and drops empty pieces. Example: "Mozilla/5.0 (Windows NT
        /// 10.0; Win64; x64)" becomes mozilla/5.0, windows, nt, 10.0, win64, x64.
        /// </summary>
        private static string[] Split(string userAgent)
        {
            return userAgent.ToLowerInvariant()
                .Split(new[] { ' ', ';', ',' })
                .Select(x => x.Trim())
                .Select(x => x.Trim(new[] { '(', ')' }))
                .Where(x => x.Length > 0)
                .ToArray();
        }
    }
}
