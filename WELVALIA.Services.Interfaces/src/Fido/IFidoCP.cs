/*
 * Contract for two FIDO assertion steps. AssertionOptions returns an options string built from
 * credentials and settings, and MakeAssertion takes the client's response together with the
 * credentials, origin and token.
 */
using System.Collections.Generic;

namespace WELVALIA.Services.Interfaces.Fido
{
	public interface IFidoCP
	{
		string AssertionOptions(List<FidoCredential> credentials, ApiDTOs.FIDOSettings config, string origin, string metadataServiceAccessToken);

		DTOs.AuthResultWithFidoCounter MakeAssertion(List<FidoCredential> credentials, string origin, string metadataServiceAccessToken, string clientResponse);
	}
}
