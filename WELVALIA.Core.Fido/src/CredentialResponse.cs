/*
 * Carries a client's attestation reply: the base64url request id issued with the creation options
 * and the authenticator's raw attestation response.
 */
using Fido2NetLib;
using Newtonsoft.Json;

namespace Core.Fido
{
    public class CredentialResponse
    {
        [JsonProperty("requestId")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] RequestId { get; set; }

        [JsonProperty("authenticatorAttestationRawResponse")]
        public AuthenticatorAttestationRawResponse AuthenticatorAttestationRawResponse { get; set; }
    }
}
