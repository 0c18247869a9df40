using WELVALIA.ExternalComponentCommon;
using System.Web;
using System.Web.SessionState;

namespace WELVALIA.IISFilter.Context
{
	/// <summary>
	/// The current request as the filter sees it: the ASP.NET objects, the app-relative path and
	/// the user the environment extracts.
	/// </summary>
	public interface IRequestContext
	{
		HttpRequest Request { get; }
		HttpResponse Response { get; }
		HttpSessionState Session { get; }
		string RelativePath { get; }
		UserAndRealm User { get; }
		string UserKey { get; }
	}
}
