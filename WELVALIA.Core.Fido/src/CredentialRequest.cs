/*
 * Pairs credential-creation options from the FIDO2 library with a newly generated 32-byte random
 * id and round-trips both through JSON; a later attestation reply echoes this id back as its
 * request id.
 */
using Fido2NetLib;
using Newtonsoft.Json;

namespace Core.Fido
{
    public class CredentialRequest
    {
        [JsonProperty("id")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] Id { get; set; }

        [JsonProperty("credentialCreateOptions")]
        public CredentialCreateOptions CredentialCreateOptions { get; set; }

        public CredentialRequest(CredentialCreateOptions credentialCreateOptions)
        {
            Id = IdentifierHelper.NewId();
            CredentialCreateOptions = credentialCreateOptions;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);

        public static CredentialRequest FromJson(string json) => JsonConvert.DeserializeObject<CredentialRequest>(json);
    }
}
