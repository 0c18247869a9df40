/*
 * Fetches metadata as text from a URI string. The scheme picks the source: https and http are
 * downloaded with WebClient, and file is read from the local disk. Any other scheme throws. Each
 * path logs its progress at trace level. On failure it logs an error with a hint that fits the
 * source, then rethrows the original exception. OurSPSsoDescriptor is a small subclass whose only
 * added member passes an XML element through to the inherited Read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

using ITfoxtec.Identity.Saml2.Schemas.Metadata;

using NLog;
using System.Xml;

namespace WELVALIA.IdentityProvider.Config
{
    /// <summary>
    /// Adds no state of its own; it only exposes the base descriptor's reading logic through a
    /// public method.
    /// </summary>
    public class OurSPSsoDescriptor : IdPSsoDescriptor
    {
        /// <summary>
        /// Returns the result of the base Read unchanged, so the result is typed as
        /// IdPSsoDescriptor.
        /// </summary>
        public IdPSsoDescriptor ReadSP(XmlElement xmlElement)
        {
            return base.Read(xmlElement);
        }
    }

    public class MetadataFetcher : IMetadataFetcher
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns the raw text without parsing it; turning it into descriptors is left to the
        /// caller.
        /// </summary>
        public string Fetch(string uriString)
        {
            Logger.Trace("Fetching metadata from URI: {0}", uriString);
            // Throws before any logging branch if the string is null, relative or malformed, so
            // those failures get no error log from this method.
            Uri uri = new Uri(uriString);
            Logger.Trace(
                "URI constructed: {0}",
                uri);

            // The scheme checks are case-insensitive and run in order: https, then http, then
            // file. Each matching branch either returns or rethrows, so at most one branch runs.
            if (String.Equals(
                    uri.Scheme,
                    "https",
                    StringComparison.OrdinalIgnoreCase))
            {
                Logger.Trace("Using HTTPS scheme");

                try
                {
                    // The using block disposes the client once DownloadString returns or throws.
                    using (var downloader = new System.Net.WebClient())
                    {
                        Logger.Trace("Starting download");
                        var result = downloader.DownloadString(uri);
                        Logger.Trace(
                            "Download ended, {0} characters",
                            result.Length);
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(
                        ex,
                        "Error while fetching metadata (make sure the URL is accessible from the ALRILIX Identity Provider Connector computer and that the certificate is valid on that computer, e.g. by opening the URL in a browser on that computer): {0}",
                        uriString);
                    // A bare throw keeps the original exception and its stack trace for the
                    // caller.
                    throw;
                }
            }

            if (String.Equals(
                    uri.Scheme,
                    "http",
                    StringComparison.OrdinalIgnoreCase))
            {
                Logger.Trace("Using HTTP scheme");
                // The download still goes ahead; the warning is only logged.
                Logger.Warn(
                    "Using insecure HTTP for metadata download: {0}",
                    uriString);

                try
                {
                    using (var downloader = new System.Net.WebClient())
                    {
                        Logger.Trace("Starting download");
                        var result = downloader.DownloadString(uri);
                        Logger.Trace(
                            "Download ended, {0} characters",
                            result.Length);
                        return result;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(
                        ex,
                        "Error while fetching metadata (make sure the URL is accessible from the ALRILIX Identity Provider Connector computer, e.g. by opening the URL in a browser on that computer): {0}",
                        uriString);
                    throw;
                }
            }

            if (String.Equals(
                    uri.Scheme,
                    "file",
                    StringComparison.OrdinalIgnoreCase))
            {
                Logger.Trace("Using FILE scheme");
                Logger.Trace(
                    "Fetching metadata from a file, metadata will not be automatically updated after changed on the original server: {0}",
                    uriString);
                var file = uri.LocalPath;
                Logger.Trace(
                    "File path: {0}",
                    file);

                try
                {
                    Logger.Trace("File loading started");
                    var result = File.ReadAllText(file);
                    Logger.Trace(
                        "File loading ended, {0} characters",
                        result.Length);
                    return result;
                }
                catch (Exception ex)
                {
                    // This logs the resolved path, not the URI string the other branches log.
                    Logger.Error(
                        ex,
                        "Error while fetching metadata (make sure the file exists on the ALRILIX Identity Provider Connector computer and is accessible by ALRILIX Identity Provider Connector): {0}",
                        file);
                    throw;
                }
            }

            Logger.Trace(
                "Unsupported scheme: {0}",
                uri);
            throw new Exception("Unsupported scheme: " + uri);
        }
    }
}
