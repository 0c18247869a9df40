using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using WELVALIA.Constants;

namespace WELVALIA.Owa
{
    /// <summary>
    /// Serves embedded resources for paths starting with PathPrefix. Every other path is passed to
    /// the previous provider.
    /// </summary>
    public class ResourcePathProvider : VirtualPathProvider
    {
        /// <summary>
        /// Path prefix for all ValrotecSecId specific resources
        /// </summary>
        public static readonly string PathPrefix = String.Format("~/{0}_", OwaConstants.ResourcePathPrefix);

        /// <summary>
        /// Embedded resource names use dots. PathPrefix + "branding/logo.png" maps to
        /// "WELVALIA.Owa.files.branding.logo.png".
        /// </summary>
        private const string ResourcePrefix = "WELVALIA.Owa.files.";

        /// <summary>
        /// Returns a stream to resource assets given their mapped virtual path
        /// </summary>
        /// <param name="path">A path that begins with our path prefix</param>
        /// <returns>A stream if able to find the file, else null</returns>
        internal static Stream GetResourceStream(string path)
        {
            // Replace is case-sensitive, while IsMyVirtualPath matches the prefix ignoring case. A
            // path whose prefix differs in case is left unchanged here, so no resource is found.
            string resourceName = path.Replace(PathPrefix, ResourcePrefix).Replace('/', '.');
            Assembly current = Assembly.GetExecutingAssembly();
            // Returns null when no resource has exactly this name.
            return current.GetManifestResourceStream(resourceName);
        }

        /// <summary>
        /// Checks to see if the virtual path is one that begins with our path prefix and is resource in our
        /// resource assembly.
        /// </summary>
        /// <param name="virtualPath">The path to check</param>
        /// <returns>True if we own the path.</returns>
        private static Boolean IsMyVirtualPath(string virtualPath)
        {
            // Turns "/app/..." into "~/..." so it can be compared with PathPrefix.
            string requestPath = VirtualPathUtility.ToAppRelative(virtualPath);
            if (!requestPath.StartsWith(PathPrefix, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }

            // Only prefixed paths backed by a real resource are claimed. Others fall through to
            // Previous.
            return GetResourceStream(requestPath) != null;
        }

        public override bool FileExists(string virtualPath)
        {
            return IsMyVirtualPath(virtualPath) || Previous.FileExists(virtualPath);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            if (!IsMyVirtualPath(virtualPath))
            {
                return Previous.GetFile(virtualPath);
            }
            return new ResourceVirtualFile(virtualPath);
        }

        public override CacheDependency GetCacheDependency(string virtualPath,
                                                           IEnumerable virtualPathDependencies,
                                                           DateTime utcStart)
        {
            if (!IsMyVirtualPath(virtualPath))
            {
                return Previous.GetCacheDependency(virtualPath,
                                                   virtualPathDependencies,
                                                   utcStart);
            }
            // Embedded resources change only with the assembly, so no cache dependency is
            // returned.
            return null;
        }
    }
}
