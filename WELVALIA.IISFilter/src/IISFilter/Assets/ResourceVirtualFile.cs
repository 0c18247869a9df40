using System.IO;
using System.Web.Hosting;
using WELVALIA.WebUtilities.Assets;

namespace WELVALIA.IISFilter.Assets
{
    /// <summary>
    /// Presents an embedded resource file, opened when the instance is built, as an ASP.NET virtual
    /// file; Open returns that resource file's stream.
    /// </summary>
    public class ResourceVirtualFile : VirtualFile
    {
        private readonly ResourceFile _resourceFile;

        public ResourceVirtualFile(ResourceFile resourceFile, string virtualPath)
            : base(virtualPath)
        {
            _resourceFile = resourceFile;
        }

        public override Stream Open()
        {
            return _resourceFile.Stream;
        }
    }
}
