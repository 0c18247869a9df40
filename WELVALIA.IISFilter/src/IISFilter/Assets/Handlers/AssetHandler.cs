/*
 * Serves one embedded resource per request. The mapper names the file, slashes become dots to form
 * the resource name, and a missing name or resource gives 404. When a subclass enables Caching,
 * If-Modified-Since may produce a 304. Otherwise content type, inline disposition and
 * Last-Modified are set, and the stream passed through ProcessStream is copied to the response.
 * Subclasses decide reuse, caching and any rewriting of the content.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Web;
using WELVALIA.IISFilter.Assets.Mappers;
using WELVALIA.WebUtilities.Assets;

namespace WELVALIA.IISFilter.Assets.Handlers
{
    public abstract class AssetHandler : IHttpHandler
    {
        private readonly IResourceManager _resourceManager;

        private readonly IAssetMapper _assetMapper;


        protected AssetHandler(IResourceManager resourceManager, IAssetMapper assetMapper)
        {
            _resourceManager = resourceManager;
            _assetMapper = assetMapper;
        }

        public abstract bool IsReusable { get; }

        protected abstract bool Caching { get; }


        public void ProcessRequest(HttpContext context)
        {
            //do not cache (if cached in browser, session update is not detected and it can show "Session expired" error
            context.Response.Cache.SetCacheability(HttpCacheability.Private);
            // With private cacheability and a max age of one second, a browser must come back
            // almost at once, so a page built against an older session is not shown again.
            context.Response.Cache.SetMaxAge(new TimeSpan(0, 0, 1));
            
            ResponseUtils.TrySetSecurityHeaders(context);

            string assetFilename = _assetMapper.GetAssetFilename(context.Request);
            if (string.IsNullOrEmpty(assetFilename))
            {
                RespondWith(context, HttpStatusCode.NotFound);
                return;
            }

            // Requests may name stylesheets with ".cssfile", and these are served from the ".css"
            // resource. Replace changes every occurrence in the name, so "a.cssfile" becomes
            // "a.css".
            if (assetFilename.EndsWith(".cssfile"))
            {
                assetFilename = assetFilename.Replace(".cssfile", ".css");
            }

            // For example, "css/site.css" becomes "css.site.css".
            string resourceName = FileToResourceName(assetFilename);

            if (!_resourceManager.Exists(resourceName))
            {
                RespondWith(context, HttpStatusCode.NotFound);
                return;
            }

            // The using block disposes the resource after the whole output has been copied, so
            // ProcessStream must finish reading it inside this block.
            using (ResourceFile asset = _resourceManager.Open(resourceName))
            {
                // Caching is checked first, so handlers that rewrite content never answer 304.
                if (Caching && RespondNotModified(context, asset))
                {
                    return;
                }

                // Only the last path segment goes into Content-Disposition.
                string filename = Path.GetFileName(assetFilename);

                context.Response.ContentType = asset.MimeType;
                context.Response.AddHeader("Content-Disposition", string.Format("inline; filename={0}", filename));
                context.Response.Cache.SetLastModified(asset.LastModified);

                CopyStream(ProcessStream(asset.Stream), context.Response.OutputStream);
            }
        }

        /// <summary>
        /// By default the content is passed through unchanged; AssetHandler_Replacement overrides
        /// this to substitute placeholders.
        /// </summary>
        public virtual Stream ProcessStream(Stream inStream)
        {
            return inStream;
        }

        /// <summary>
        /// Parses If-Modified-Since with the invariant culture, treating it as UTC. It answers 304
        /// and returns true when the resource is not newer than that date. A missing or unparsable
        /// header returns false, and the full content is sent.
        /// </summary>
        private static bool RespondNotModified(HttpContext context, ResourceFile asset)
        {
            string ifModifiedSinceHeaderValue = context.Request.Headers.Get("If-Modified-Since");

            DateTime ifModifiedSinceDate;
            if (!string.IsNullOrEmpty(ifModifiedSinceHeaderValue)
                && DateTime.TryParse(ifModifiedSinceHeaderValue, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal, out ifModifiedSinceDate))
            {
                if (asset.LastModified <= DateTime.SpecifyKind(ifModifiedSinceDate, DateTimeKind.Utc))
                {
                    RespondWith(context, HttpStatusCode.NotModified);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Response.End stops any further output for this request after the status is set.
        /// </summary>
        private static void RespondWith(HttpContext context, HttpStatusCode code)
        {
            context.Response.StatusCode = (int) code;
            context.Response.End();
        }

        private static string FileToResourceName(string filename)
        {
            return filename.Replace('/', '.');
        }

        /// <summary>
        /// Copies in 4096-byte chunks until Read returns 0.
        /// </summary>
        private static void CopyStream(Stream input, Stream output, int bufferSize = 4096)
        {
            var buffer = new byte[bufferSize];
            int bytesRead;
            while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, bytesRead);
            }
        }
    }
}
