using System.Web;
using System.Web.Hosting;

namespace WELVALIA.Owa
{
    /// <summary>
    /// Virtual file whose content is an embedded resource.
    /// </summary>
    public class ResourceVirtualFile : VirtualFile
    {
        private string path;

        /// <summary>
        /// Creates a virtual file for an embedded resource, keeping its app-relative path
        /// </summary>
        /// <param name="virtualPath">Virtual file path</param>
        public ResourceVirtualFile(string virtualPath)
            : base(virtualPath)
        {
            // Kept app-relative because GetResourceStream replaces the "~/"-based PathPrefix.
            path = VirtualPathUtility.ToAppRelative(virtualPath);
        }

        public override System.IO.Stream Open()
        {
            // Null if the resource cannot be found.
            return ResourcePathProvider.GetResourceStream(path);
        }
    }
}
