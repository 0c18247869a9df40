using System.Web;
using WELVALIA.IISFilter.Assets.Mappers;

namespace WELVALIA.IISFilter.Assets.Mappers
{
    /// <summary>
    /// Strips the prefix like AssetMapper, then replaces the virtual file name with the physical
    /// one, so a request for a page's .aspx name loads its underlying resource. String.Replace
    /// changes every occurrence of the virtual name in the remainder, not only a whole match.
    /// </summary>
    public class VirtualAssetMapper : AssetMapper
    {
        private readonly string _virtualFilename;
        private readonly string _physicalFilename;

        public VirtualAssetMapper(string pathPrefix, string virtualFilename, string physicalFilename)
            : base(pathPrefix)
        {
            _virtualFilename = virtualFilename;
            _physicalFilename = physicalFilename;
        }

        public override string GetAssetFilename(HttpRequest request)
        {
            return base.GetAssetFilename(request).Replace(_virtualFilename, _physicalFilename);
        }
    }
}
