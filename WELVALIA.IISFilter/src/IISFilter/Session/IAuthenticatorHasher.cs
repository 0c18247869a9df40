using System.Collections.Generic;
using WELVALIA.IISFilter.Context;

namespace WELVALIA.IISFilter.Session
{
	/// <summary>
	/// Computes the authenticator stored in the second-factor cookie from the given components.
	/// </summary>
	public interface IAuthenticatorHasher
	{
		string CreateHash(IRequestContext context, IList<string> data);
	}
}
