/*
 * Holds a client's reply to an assertion request: the base64url request id that was issued with
 * the options, plus the authenticator's raw assertion.
 */
using Fido2NetLib;
using Newtonsoft.Json;

namespace Core.Fido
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
