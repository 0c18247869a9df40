/*
 * Bypasses normal page processing: clears the response and hands the whole request to the web
 * login screen actions handler from AlrilixHttpHandlerFactory.
 */
using WELVALIA.IISFilter.Assets.Handlers;
using WELVALIA.IISFilter.Assets.Mappers;
using System.Web;

namespace WELVALIA.IISFilter.Assets.Resources
{
	public class WebLoginScreenActionsPage : System.Web.UI.Page
	{
		public override void ProcessRequest(HttpContext context)
		{
			context.Response.Clear();
			AlrilixHttpHandlerFactory.GetWebLoginScreenActionsHandler().ProcessRequest(context);
		}
	}
}
