/*
 * Serves the web console over WCF web endpoints: static files from the WebConsole folder under the
 * application base directory, the translated UI strings, the CoreInfo record and a per-browser
 * usage counter. GetPage routes console URLs to index.html and other paths to files. ServeFile
 * pairs each file with a content type taken from its extension and answers 404 when either the
 * file or the type is missing. Response headers are set only when a WebOperationContext exists.
 * The language for strings and CoreInfo comes from the client's preferred languages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Web;
using WELVALIA.Core.Statistics;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.WebGUI;
using WELVALIA.Utilities.Translations;
using NLog;

namespace WELVALIA.Core.WebGUI
{
    public class WebGUIService : IWebGUIService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly Strings webConsoleStrings;

        private readonly ICounters counters;

        /// <summary>
        /// Ends with a separator, so its full path keeps the trailing backslash, and the
        /// containment check in GetPageStream_OrNull cannot match a sibling folder whose name
        /// merely starts with WebConsole.
        /// </summary>
        private readonly string webConsoleBaseDir = AppDomain.CurrentDomain.BaseDirectory + @"\WebConsole\";

        private readonly string indexPath = "index.html";

        /// <summary>
        /// Top-level routes of the console's client-side pages; requests under them receive
        /// index.html rather than a file.
        /// </summary>
        private static readonly string[] knownWebConsolePathComponents = {
            "users",
            "components",
            "hardtokens",
            "reports",
            "settings"
        };

        public WebGUIService(ICounters counters)
        {
            // Both string sets are loaded into the same Strings object, so GetWebConsoleStrings
            // returns them together.
            webConsoleStrings = new Strings();
            StringsLoader.LoadStrings(System.Reflection.Assembly.GetExecutingAssembly(), "web_console", webConsoleStrings);
            StringsLoader.LoadStrings(System.Reflection.Assembly.GetExecutingAssembly(), "login_screens", webConsoleStrings);
            this.counters = counters;
        }

        public Stream GetPage(string path)
        {
            Logger.Debug("Getting page: " + path);

            // Example: "users" and "users/42/edit" count as console pages and get index.html.
            // "usersettings" does not, because a component must be the whole path or be followed
            // by a slash, so it is looked up as a file.
            var webConsolePagePath = path == "" || path == "/" || PathStartsWithComponent(path, knownWebConsolePathComponents);

            string pathWithoutParameters;

            if (webConsolePagePath)
            {
                Logger.Trace("Is web console page path: " + path);
                pathWithoutParameters = indexPath;
            }
            else
            {
                Logger.Trace("Is resource path: " + path);
                pathWithoutParameters = path;
            }

            return ServeFile(pathWithoutParameters);
        }

        private Stream ServeFile(string filePath)
        {
            Logger.Trace("Serving file: " + filePath);

            // The content type is looked up only when the file opened. An unknown extension also
            // leaves it null, so both cases end in the 404 branch below.
            var stream = GetPageStream_OrNull(filePath);

            string contentType = null;

            if (stream != null)
            {
                contentType = ExtensionToContentType_OrNull(
                       ExtractExtension(filePath));
            }

            var operationContext = WebOperationContext.Current;

            if (contentType == null)
            {
                Logger.Trace("Not found: " + filePath);

                if (operationContext != null)
                {
                    operationContext.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.NotFound;
                }

                return null;
            }

            Logger.Trace("Found: {0} (content type: {1})", filePath, contentType);

            if (operationContext != null)
            {
                operationContext.OutgoingResponse.ContentType = contentType;
            }

            if (IsFavicon(filePath))
            {
                Logger.Trace("Is favicon: " + filePath);

                // Tell browser to cache for a month, because it is unlikely
                // that the favicon will change soon.
                if (operationContext != null)
                {
                    operationContext.OutgoingResponse.Headers.Add("Cache-Control", "public, max-age=2592000");
                }
            }

            return stream;
        }

        /// <summary>
        /// Matches names such as favicon.ico or favicon-32x32.png. The comparison is case-sensitive
        /// and applies only to the start of the path, so a favicon inside a subfolder does not
        /// match.
        /// </summary>
        private bool IsFavicon(string path)
        {
            return (path.StartsWith("favicon.") || path.StartsWith("favicon-")) &&
                   (path.EndsWith(".ico") || path.EndsWith(".png"));
        }

        public Dictionary<string, string> GetWebConsoleStrings()
        {
            var preferredLanguages = ClientPreferredLanguages.GetPreferredLanguagesFromWcf();
            return webConsoleStrings.GetAllStrings(preferredLanguages);
        }

        public CoreInfo GetCoreInfo()
        {
            var preferredLanguages = ClientPreferredLanguages.GetPreferredLanguagesFromWcf();

            // The language actually chosen for the strings also sets the culture in CoreInfo, so
            // both responses agree. A new factory is created on each call, but its OS type cache
            // is static and shared.
            var localeName = webConsoleStrings.DetectUsedLanguage(preferredLanguages);

            return new CoreInfoFactory().CreateCoreInfo(localeName);
        }

        private static bool PathStartsWithComponent(string path, string[] possibleComponents)
        {
            return possibleComponents.Any(c => PathStartsWithComponent(path, c));
        }

        private static bool PathStartsWithComponent(string path, string component)
        {
            return path.Equals(component) || path.StartsWith(component + "/");
        }

        /// <summary>
        /// Returns the text after the last dot in lower case, or an empty string when there is no
        /// dot. Example: "js/app.Min.JS" gives "js". A path such as "v1.2/readme" gives "2/readme",
        /// which maps to no content type.
        /// </summary>
        private static string ExtractExtension(string path)
        {
            var lastDotPos = path.LastIndexOf('.');

            if (lastDotPos == -1)
            {
                return "";
            }

            return path.Substring(lastDotPos + 1).ToLowerInvariant();
        }

        /// <summary>
        /// Unknown extensions, including the empty one, log an error and return null, which
        /// ServeFile turns into a 404.
        /// </summary>
        private string ExtensionToContentType_OrNull(string extension)
        {
            switch (extension)
            {
                case "html":
                    return "text/html";
                case "js":
                    return "text/javascript";
                case "css":
                    return "text/css";
                case "gif":
                    return "image/gif";
                case "jpg":
                case "jpeg":
                    return "image/jpeg";
                case "png":
                    return "image/png";
                case "ico":
                    return "image/x-icon";
                case "json":
                case "map":
                    return "application/json";
                case "woff":
                    return "application/font-woff";
                case "woff2":
                    return "font/woff2";
                case "ttf":
                    return "application/octet-stream";
                case "eot":
                    return "application/vnd.ms-fontobject";
                case "svg":
                    return "image/svg+xml";
                default:
                    string errorMsg = string.Format("Unknown extension: {0}", extension);
                    Logger.Error(errorMsg);
                    return null;
            }
        }

        /// <summary>
        /// Resolves both the base folder and the requested file to absolute paths and refuses any
        /// file whose path does not begin with the base, so a request like ../x that resolves above
        /// the folder returns null. Only FileNotFoundException is caught; other I/O errors, such as
        /// a missing subfolder, propagate to the caller. The file is opened read-only with shared
        /// read access.
        /// </summary>
        private Stream GetPageStream_OrNull(string destPath)
        {
            try
            {
                var baseFullPath = Path.GetFullPath(webConsoleBaseDir);
                var fileFullPath = Path.GetFullPath(webConsoleBaseDir + destPath);

                if (!fileFullPath.StartsWith(baseFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.Warn("Requested path is outside of web console directory: {0}", destPath);
                    return null;
                }

                return new FileStream(fileFullPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (FileNotFoundException e)
            {
                string errorMsg = string.Format("File not found: {0}", destPath);

                // Missing source maps and manifest files are logged at Trace level; any other
                // missing file is logged as an error.
                bool isSourceMapFile = destPath.EndsWith(".map");
                bool isManifestFile = destPath == "manifest.json" ||
                                      destPath == "asset-manifest.json";

                if (isSourceMapFile || isManifestFile)
                {
                    Logger.Trace(e, errorMsg);
                }
                else
                {
                    Logger.Error(e, errorMsg);
                }

                return null;
            }
        }

        /// <summary>
        /// The counter name joins "browser_" with the detected name, as in "browser_firefox". A
        /// request outside a web operation, or with a missing or empty User-Agent header, counts
        /// nothing.
        /// </summary>
        public void AddBrowserToStatistics()
        {
            string userAgentString = null;

            var operationContext = WebOperationContext.Current;
            if (operationContext != null)
            {
                try
                {
                    userAgentString = operationContext.IncomingRequest
                        .Headers["User-Agent"];
                }
                catch (InvalidOperationException)
                {
                    // Not available.
                }
            }

            if (!string.IsNullOrEmpty(userAgentString))
            {
                var browserName = BrowserDetection.GetBrowser(userAgentString);
                counters.Increment("browser_" + browserName);
            }
        }
    }
}
