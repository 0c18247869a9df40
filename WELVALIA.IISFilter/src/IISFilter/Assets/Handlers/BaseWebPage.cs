/*
 * Base page for the virtual .aspx pages. It skips normal page processing: it clears the output and
 * runs the factory's page handler directly. The VirtualAssetMapper maps the requested .aspx name
 * to the physical resource name, and the content root and actions URLs are given in .aspx form.
 */
using System.Web;
using System.Web.UI;
using WELVALIA.IISFilter.Assets.Mappers;

namespace WELVALIA.IISFilter.Assets.Handlers
{
    public abstract class BaseWebPage : Page
    {
        private readonly IAssetMapper _assetMapper;

        protected BaseWebPage(string virtualFilename, string physicalFilename)
        {
            // Reads AssetManager.Instance at construction, so any page derived from this one
            // throws if Setup has not run.
            _assetMapper = new VirtualAssetMapper(AssetManager.Instance.PathPrefix, virtualFilename, physicalFilename);
        }

        private static string GetContentRoot()
        {
            // Gives, for example, "/owa/__alrilixInternalContentAsset.aspx?f=". The page appends
            // asset names after "=", under the key AssetQueryStringKey.
            return AlrilixHttpHandlerFactory.GetRootPrefix() + "Asset.aspx?" + Constants.AssetQueryStringKey + "=";
        }

        private static string GetWebLoginScreenActionsUrl()
        {
            return AlrilixHttpHandlerFactory.GetRootPrefix() + "WebLoginScreenActions.aspx";
        }
        
        public override void ProcessRequest(HttpContext context)
        {
            // Clearing drops anything already buffered, so only the handler's output is sent.
            context.Response.Clear();
            AlrilixHttpHandlerFactory.GetPageHandler(context, _assetMapper, GetContentRoot(),
                GetWebLoginScreenActionsUrl()).ProcessRequest(context);
        }
    }
}
