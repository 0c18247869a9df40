using System.Web;

namespace WELVALIA.IISFilter.Assets.Mappers
{
    /// <summary>
    /// Takes the asset name from one query-string parameter. It returns null when the parameter is
    /// absent or empty and strips one leading slash, so "?f=/img/a.png" gives "img/a.png".
    /// </summary>
    public class QueryStringAssetMapper : IAssetMapper
    {
        private readonly string _queryStringKey;
        
        public QueryStringAssetMapper(string queryStringKey)
        {
            _queryStringKey = queryStringKey;
        }
        
        public string GetAssetFilename(HttpRequest request)
        {
            string fileName = request.QueryString[_queryStringKey];
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            
            return fileName.StartsWith("/") ? fileName.Substring(1) : fileName;
        }
    }
}
