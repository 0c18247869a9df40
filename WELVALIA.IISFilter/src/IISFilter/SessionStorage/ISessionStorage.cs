using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.SessionStorage
{
	/// <summary>
	/// Per-session string values kept for the login screen.
	/// </summary>
	public interface ISessionStorage
	{
		bool IsUsable(IRequestContext context);
		bool WasUsed(IRequestContext context);
		void Set(IRequestContext context, string key, string value);
		string Get(IRequestContext context, string key);
		void Remove(IRequestContext context, string key);
	}
}
