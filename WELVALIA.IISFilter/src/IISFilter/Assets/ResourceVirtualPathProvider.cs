using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using System.Web.Hosting;
using WELVALIA.WebUtilities.Assets;

namespace WELVALIA.IISFilter.Assets
{
    /// <summary>
    /// Lets ASP.NET find embedded resources as virtual files. Paths starting with "~/" plus the
    /// prefix become dotted resource names served from the resource manager, and all other paths go
    /// to the previous provider. The prefix may be used like a folder or joined directly to the
    /// file name, and a named group records which form matched. Paths under the prefix report no
    /// cache dependency.
    /// </summary>
    public class ResourceVirtualPathProvider : VirtualPathProvider
    {
        /// <summary>
        /// The regex group captures the optional slash after the prefix; if it is not empty, the
        /// prefix was used as a folder.
        /// </summary>
        private const string UsingPrefixLikeAFolder = "isFolder";

        private readonly IResourceManager _resourceManager;

        private readonly Regex _prefixRegex;


        public ResourceVirtualPathProvider(IResourceManager resourceManager, string pathPrefix)
        {
            // With the prefix "__alrilixInternalContent", this builds
            // "^~/__alrilixInternalContent(?<isFolder>/?)".
            _prefixRegex =
                new Regex(
                    string.Format("^~/{0}(?<{1}>/?)", Regex.Escape(pathPrefix),
                        UsingPrefixLikeAFolder),
                    RegexOptions.Compiled);
            _resourceManager = resourceManager;
        }

        public override bool FileExists(string virtualPath)
        {
            string resourceName = PathToResourceName(virtualPath);
            // A path under the prefix whose resource does not exist still falls through to the
            // previous provider.
            return (!string.IsNullOrEmpty(resourceName) && _resourceManager.Exists(resourceName))
                   || Previous.FileExists(virtualPath);
        }

        public override VirtualFile GetFile(string virtualPath)
        {
            if (IsValidPath(virtualPath))
            {
                string resourceName = PathToResourceName(virtualPath);
                return new ResourceVirtualFile(_resourceManager.Open(resourceName), virtualPath);
            }
            return Previous.GetFile(virtualPath);
        }

        public override CacheDependency GetCacheDependency(string virtualPath, IEnumerable virtualPathDependencies,
            DateTime utcStart)
        {
            // Null means ASP.NET watches no file for these paths.
            return IsValidPath(virtualPath)
                ? null
                : Previous.GetCacheDependency(virtualPath, virtualPathDependencies, utcStart);
        }


        private bool IsValidPath(string path)
        {
            // Absolute paths such as "/owa/__alrilixInternalContentOtp.aspx" are made app-relative
            // first, so the "^~/" pattern can match.
            path = VirtualPathUtility.ToAppRelative(path);
            return _prefixRegex.IsMatch(path);
        }

        private string PathToResourceName(string path)
        {
            path = VirtualPathUtility.ToAppRelative(path);

            Match match = _prefixRegex.Match(path);

            if (match.Success)
            {
                // With a slash, the name keeps the prefix: "~/__alrilixInternalContent/Otp.aspx"
                // becomes "__alrilixInternalContent.Otp.aspx". Without a slash only the remainder is
                // kept, so "~/__alrilixInternalContentOtp.aspx" becomes "Otp.aspx".
                string filename = match.Groups[UsingPrefixLikeAFolder].Length > 0
                    ? path.Substring(2)
                    : _prefixRegex.Replace(path, string.Empty);
                // Remaining slashes become dots, so "sub/a.aspx" after the prefix gives
                // "sub.a.aspx".
                return filename.Replace('/', '.');
            }

            // Null means the path is outside the prefix; FileExists then relies on the previous
            // provider.
            return null;
        }
    }
}
