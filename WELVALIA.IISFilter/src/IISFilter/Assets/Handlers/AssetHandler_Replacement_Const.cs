/*
 * Replacement handler whose placeholder map is fixed when it is built. A null map becomes an empty
 * one, so the resource is then served unchanged. It is not reusable because each instance carries
 * values built for one request, such as the session token.
 */
using System.Collections.Generic;
using WELVALIA.IISFilter.Assets.Mappers;
using WELVALIA.WebUtilities.Assets;

namespace WELVALIA.IISFilter.Assets.Handlers
{
    class AssetHandler_Replacement_Const : AssetHandler_Replacement
    {
        private readonly Dictionary<string, string> _replacements;

        public AssetHandler_Replacement_Const(IResourceManager resourceManager, IAssetMapper assetMapper, Dictionary<string, string> replacements) : base(resourceManager, assetMapper)
        {
            _replacements = replacements ?? new Dictionary<string, string>();
        }

        public override bool IsReusable
        {
            get { return false; }
        }

        protected override Dictionary<string, string> GetReplacements()
        {
            return _replacements;
        }
     }
}
