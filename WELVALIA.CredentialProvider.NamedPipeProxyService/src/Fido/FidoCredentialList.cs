/*
 * Holds a list of FidoCredential objects; the constructor stores the reference it receives, so
 * later changes to that list show through Credentials.
 */
using WELVALIA.Services.Interfaces.Fido;
using System.Collections.Generic;


namespace WELVALIA.CredentialProvider.NamedPipeProxyService.Fido
{
    public class FidoCredentialList
    {
        public FidoCredentialList(List<FidoCredential> credentials)
        {
            this.Credentials = credentials;
        }

        public List<FidoCredential> Credentials{ get; set; }
    }
}
