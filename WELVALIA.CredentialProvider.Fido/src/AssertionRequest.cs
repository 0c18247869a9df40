/*
 * Pairs FIDO2 assertion options with a fresh random 32-byte identifier and converts the pair to
 * and from JSON, writing the identifier as base64url text.
 */
using Fido2NetLib;
using Newtonsoft.Json;

namespace WELVALIA.CredentialProvider.Fido
{
    public class AssertionRequest
    {
        [JsonProperty("id")]
        [JsonConverter(typeof(Base64UrlConverter))]
        public byte[] Id { get; set; }

        [JsonProperty("assertionOptions")]
        public AssertionOptions AssertionOptions { get; set; }

        public AssertionRequest(AssertionOptions assertionOptions)
        {
            // The new identifier is the storage key that the client must send back as the request
            // id.
            this.Id = IdentifierHelper.NewId();
            this.AssertionOptions = assertionOptions;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static AssertionRequest FromJson(string json)
        {
            return JsonConvert.DeserializeObject<AssertionRequest>(json);
        }
    }
}
