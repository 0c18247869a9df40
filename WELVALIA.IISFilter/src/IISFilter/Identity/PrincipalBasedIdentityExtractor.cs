/*
 * Adapts the HttpContext-based extractor interface to the request's User principal, leaving
 * subclasses to map a principal, which may be null, to a user and a key.
 */
using System.Security.Principal;
using System.Web;
using WELVALIA.ExternalComponentCommon;

namespace WELVALIA.IISFilter.Identity
{
	public abstract class PrincipalBasedIdentityExtractor : IIdentityExtractor
	{
		public UserAndRealm ExtractUser(HttpContext context)
		{
			return ExtractUser(context.User);
		}

		public string ExtractUserKey(HttpContext context)
		{
			return ExtractUserKey(context.User);
		}

		protected abstract UserAndRealm ExtractUser(IPrincipal userPrincipal);
		protected abstract string ExtractUserKey(IPrincipal userPrincipal);
	}
}
