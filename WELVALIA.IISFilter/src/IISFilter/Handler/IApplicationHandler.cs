using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.Handler
{
	/// <summary>
	/// Receives the request events the module subscribes to.
	/// </summary>
	public interface IApplicationHandler
	{
		void HandleBeginRequest(IRequestContext context);
		void HandlePostAuthenticateRequest(IRequestContext context);
		void HandleEndRequest(IRequestContext context);
	}
}
