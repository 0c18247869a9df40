/*
 * Serves the Swagger documentation under the "apidoc" path. On first use, GetDocFile configures
 * and creates the SwaggerWcf endpoint. It redirects the bare prefix to the UI page, builds
 * swagger.json once and caches its bytes, and serves only a fixed list of static UI files.
 * Initialization, the swagger.json cache and static content reads each have their own lock, so
 * building the JSON does not block static files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceModel.Web;
using System.Text;
using System.Threading;
using WELVALIA.Services.Interfaces.Api;
using Swagger = SwaggerWcf.SwaggerWcfEndpoint;
using SwaggerModels = SwaggerWcf.Models;

namespace WELVALIA.Core.Api.Helpers
{
    using NLog = global::NLog;

    public class SwaggerWrapper
    {
        private Swagger swagger;
        private bool initialized;
        private object initSync = new object();
        private object swaggerFileCacheSync = new object();
        private object resourceSync = new object();
        private byte[] swaggerFileCache;
        private const string docPrefix = "apidoc";
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();


        private void EnsureInitialized()
        {
            lock (initSync)
            {
                if (!initialized)
                {
                    // The global Swagger configuration is set before the endpoint is constructed.
                    // initialized is set last, so if either step throws it stays false and the
                    // next request tries again.
                    Configure();
                    swagger = new Swagger();
                    initialized = true;
                }
            }
        }

        private static void Configure()
        {
            SwaggerModels.Info info = new SwaggerModels.Info()
            {
                Title = "ALRILIX API",
                Description = GetDescription(),
            };

            SwaggerModels.SecurityDefinitions securityDefinitions = new SwaggerModels.SecurityDefinitions
            {
                { "basicAuth", new SwaggerModels.SecurityAuthorization { Type = "basic", Description = "Basic authentication" } }
            };

            Swagger.Configure(info, securityDefinitions);
        }

        private static string GetDescription()
        {
            var assembly = typeof(IApiService_Public).Assembly;
            // The description is the embedded HTML resource named after the assembly that holds
            // IApiService_Public, plus ".Documentation.html". A missing resource makes
            // initialization throw.
            string documentationFilename = assembly.GetName().Name + ".Documentation.html";
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(documentationFilename), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }


        /// <summary>
        /// Only these file names can be served after the "apidoc/" prefix is removed; any other
        /// name is rejected with an exception.
        /// </summary>
        private static HashSet<string> allowedResources = new HashSet<string>{
            "swagger-ui.js.map", "swagger-ui.css.map",
            "swagger-ui-standalone-preset.js.map", "swagger-ui-standalone-preset.js",
            "swagger-ui-bundle.js.map", "swagger-ui-bundle.js",
            "swagger-ui.js", "swagger-ui.css",
            "oauth2-redirect.html", "index.html",
            "favicon-32x32.png", "favicon-16x16.png",
        };

        public bool CanHandleFile(string path)
        {
            // Matches "apidoc" exactly or any path beginning "apidoc/"; "apidocs" does not match.
            return path == docPrefix || path.StartsWith("apidoc/");
        }

        public Stream GetDocFile(string path)
        {
            EnsureInitialized();

            const string prefix = "apidoc/";
            // Both bare forms get a 302 redirect to index.html, pointing the UI at this wrapper's
            // swagger.json. The method returns null, so no body is sent.
            if ((path == docPrefix) || (path == prefix))
            {
                var context = WebOperationContext.Current;
                context.OutgoingResponse.StatusCode = HttpStatusCode.Found;
                context.OutgoingResponse.Location = $"/{docPrefix}/index.html?url=/{docPrefix}/swagger.json&validatorUrl=";
                return null;
            }

            if (!path.StartsWith(prefix))
            {
                throw new Exception("Invalid path: " + path);
            }
            // For example, "apidoc/index.html" becomes "index.html". "apidoc/x/index.html" becomes
            // "x/index.html", which is not in the allowed list.
            path = path.Substring(prefix.Length);
            if (path == "swagger.json")
            {
                // The lock makes concurrent first requests build the JSON only once. Join makes
                // the caller wait for the thread, so the cache is filled before it is read.
                lock (swaggerFileCacheSync)
                {
                    if (swaggerFileCache == null)
                    {
                        //HISEC-5519: swagger generation causes a memory leak in DTO service. Generating it on a separate thread as a workaround.
                        var swaggerThread = new Thread(() =>
                        {
                            using (var memStream = new MemoryStream())
                            {
                                swagger.GetSwaggerFile().CopyTo(memStream);
                                swaggerFileCache = memStream.ToArray();
                            }
                        });
                        swaggerThread.Start();
                        swaggerThread.Join();
                    }
                }
                // Each request gets its own stream over the shared cached array, so disposing the
                // stream leaves the cache intact.
                return new MemoryStream(swaggerFileCache);
            }
            if (!allowedResources.Contains(path))
            {
                Logger.Debug("Unknown Swagger resource: {0}", path);
                throw new Exception("Not allowed resource: " + path);
            }
            // Static content reads from the endpoint are serialized under their own lock.
            lock (resourceSync)
            {
                return swagger.StaticContent(path);
            }
        }
    }
}
