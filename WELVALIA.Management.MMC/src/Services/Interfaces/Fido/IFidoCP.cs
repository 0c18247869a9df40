/*
 * AssertionOptions builds an options string from stored credentials, settings, origin and token.
 * MakeAssertion takes the same credentials, origin and token plus the client's response string,
 * and returns a result carrying a counter.
 */
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.DTOs;
using System.Collections.Generic;

namespace WELVALIA.Services.Interfaces.Fido
{
    public interface IFidoCP
    {
        string AssertionOptions(List<FidoCredential> credentials, FIDOSettings config, string origin, string metadataServiceAccessToken);

        AuthResultWithFidoCounter MakeAssertion(List<FidoCredential> credentials, string origin, string metadataServiceAccessToken, string clientResponse);
    }
}
