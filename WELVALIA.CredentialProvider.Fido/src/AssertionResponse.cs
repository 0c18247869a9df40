/*
 * Carries the client's answer to an assertion request: the base64url request identifier, used to
 * find the stored options, plus the authenticator's raw assertion response.
 */
using Fido2NetLib;
using Newtonsoft.Json;

namespace WELVALIA.CredentialProvider.Fido
{
    public class AssertionResponse
    {
        [JsonProperty("requestId")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] RequestId { get; set; }

        [JsonProperty("authenticatorAssertionRawResponse")]
        public AuthenticatorAssertionRawResponse AuthenticatorAssertionRawResponse { get; set; }
    }
}
