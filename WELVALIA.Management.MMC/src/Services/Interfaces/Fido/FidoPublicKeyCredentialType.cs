/*
 * Holds one credential type, PublicKey, with the text form "public-key".
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Interfaces.Fido
{
    public enum FidoPublicKeyCredentialType
    {
        [StringValue("public-key")]
        PublicKey = 0
    }
}
