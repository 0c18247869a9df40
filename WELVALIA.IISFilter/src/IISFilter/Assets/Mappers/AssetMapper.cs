using System.Text.RegularExpressions;
using System.Web;

namespace WELVALIA.IISFilter.Assets.Mappers
{
    /// <summary>
    /// Maps a request to an asset name by taking its app-relative path and removing "~/", the
    /// prefix and one optional slash. For example, "~/__alrilixInternalContent/img/a.png" gives
    /// "img/a.png". A path without the prefix is returned whole, still starting with "~/".
    /// </summary>
    public class AssetMapper : IAssetMapper
    {
        private readonly Regex _pathPrefixRegex;


        public AssetMapper(string pathPrefix)
        {
            _pathPrefixRegex = new Regex(
                string.Format("^~/{0}/?", Regex.Escape(pathPrefix)),
                RegexOptions.Compiled | RegexOptions.Singleline);
        }

        public virtual string GetAssetFilename(HttpRequest request)
        {
            string path = VirtualPathUtility.ToAppRelative(request.Path);
            return _pathPrefixRegex.Replace(path, string.Empty);
        }
    }
}
