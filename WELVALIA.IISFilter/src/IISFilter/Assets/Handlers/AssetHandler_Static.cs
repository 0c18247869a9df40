/*
 * Serves embedded resources unchanged. It is reusable because it holds no per-request values, and
 * it enables If-Modified-Since checks so repeat requests can get 304.
 */
using WELVALIA.IISFilter.Assets.Mappers;
using WELVALIA.WebUtilities.Assets;

namespace WELVALIA.IISFilter.Assets.Handlers
{
    class AssetHandler_Static : AssetHandler
    {
        public AssetHandler_Static(IResourceManager resourceManager, IAssetMapper assetMapper) : base(resourceManager, assetMapper)
        {
        }

        public override bool IsReusable
        {
            get { return true; }
        }

        protected override bool Caching
        {
            get { return true; }
        }
    }
}
