/*
 * Serves an asset by clearing any buffered response and handing the request to an asset handler
 * from AlrilixHttpHandlerFactory, which picks the asset from the query-string parameter f.
 */
using System.Web;
using WELVALIA.IISFilter.Assets.Mappers;
using WELVALIA.IISFilter.Assets.Handlers;

namespace WELVALIA.IISFilter.Assets.Resources
{
	public class AssetPage : System.Web.UI.Page
	{
		public override void ProcessRequest(System.Web.HttpContext context)
		{
			context.Response.Clear();
			AlrilixHttpHandlerFactory.GetAssetHandler(_assetMapper).ProcessRequest(context);
		}

		private readonly IAssetMapper _assetMapper = new QueryStringAssetMapper("f");
	}
}
