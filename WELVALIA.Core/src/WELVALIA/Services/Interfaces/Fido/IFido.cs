/*
 * FIDO credential flow for one user. Option strings are produced for credential creation and for
 * assertion, and the responses are then submitted. Assertion can also take offline FIDO
 * credentials, and all of a user's credentials can be removed.
 */
using System.Collections.Generic;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.Users;

namespace WELVALIA.Services.Interfaces.Fido
{
    public interface IFido
    {
        string MakeCredentialOptions(WELVALIAUserState user, string displayName, string componentType, string computerKey);
        void MakeCredential(WELVALIAUserState user, string attestationResponse);
        string AssertionOptions(WELVALIAUserState user, string componentType, string computerKey);
        AuthResultWithCredentials MakeAssertion(WELVALIAUserState user, string clientResponse, List<FidoCredential> offlineFido);
        void RemoveAllCredential(WELVALIAUserState user);
    }
}
