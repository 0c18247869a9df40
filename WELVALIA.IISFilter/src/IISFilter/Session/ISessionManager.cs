using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.Session
{
	/// <summary>
	/// Keeps track of whether the user has passed the second factor.
	/// </summary>
	public interface ISessionManager
	{
		bool IsLoggedIn(IRequestContext context);
		bool AlrilixCookieExists(IRequestContext context);
		void LogIn(IRequestContext context);
		void LogOut(IRequestContext context);
	}
}
