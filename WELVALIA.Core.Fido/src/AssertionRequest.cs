/*
 * Wraps assertion options from the FIDO2 library together with a fresh random 32-byte request id,
 * and converts the pair to and from JSON so that the id sent to the client can later find the
 * stored options again.
 */
using Fido2NetLib;
using Newtonsoft.Json;

namespace Core.Fido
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
            Id = IdentifierHelper.NewId();
            AssertionOptions = assertionOptions;
        }

        public string ToJson() => JsonConvert.SerializeObject(this);

        public static AssertionRequest FromJson(string json) => JsonConvert.DeserializeObject<AssertionRequest>(json);
    }
}
