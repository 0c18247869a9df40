using System.Web;
using WELVALIA.ExternalComponentCommon;

namespace WELVALIA.IISFilter.Identity
{
	/// <summary>
	/// Reads the user the host authenticated, and a key that identifies that user.
	/// </summary>
	public interface IIdentityExtractor
	{
		UserAndRealm ExtractUser(HttpContext context);
		string ExtractUserKey(HttpContext context);
	}
}
