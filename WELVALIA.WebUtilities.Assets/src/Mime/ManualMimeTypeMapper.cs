/*
 * Maps a file name to a MIME type by looking up its extension in a fixed table, ignoring case, and
 * falls back to application/octet-stream.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WELVALIA.WebUtilities.Assets.Mime
{
    /// <summary>
    /// Maps by file extension from a fixed table of the asset types served from resources;
    /// anything else is "application/octet-stream".
    /// </summary>
    public class ManualMimeTypeMapper : IMimeTypeMapper
    {
        private const string DefaultMimeType = "application/octet-stream";

        /// <summary>
        /// OrdinalIgnoreCase makes ".PNG" and ".png" map the same way.
        /// </summary>
        private static readonly Dictionary<string, string> extensionToMimeType = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html" },
            { ".htm", "text/html" },
            { ".css", "text/css" },
            { ".js", "application/javascript" },
            { ".json", "application/json" },
            { ".map", "application/json" },
            { ".txt", "text/plain" },
            { ".xml", "text/xml" },
            { ".png", "image/png" },
            { ".jpg", "image/jpeg" },
            { ".jpeg", "image/jpeg" },
            { ".gif", "image/gif" },
            { ".svg", "image/svg+xml" },
            { ".ico", "image/x-icon" },
            { ".woff", "font/woff" },
            { ".woff2", "font/woff2" },
            { ".ttf", "font/ttf" },
            { ".eot", "application/vnd.ms-fontobject" },
        };

        public string Map(string filename)
        {
            string mimeType;
            // Path.GetExtension keeps the dot and gives an empty string for a name without one, so
            // null, extensionless names and unknown extensions all get the default; for
            // "app.min.js" only ".js" is looked up.
            return extensionToMimeType.TryGetValue(Path.GetExtension(filename ?? ""), out mimeType) ? mimeType : DefaultMimeType;
        }
    }
}
