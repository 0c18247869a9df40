using Newtonsoft.Json;

namespace WELVALIA.Core.Push
{
    /// <summary>
    /// Used for signature verification by AM server, as we receive only JSON with signature when searching a response tocken
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]//optin - the default is for all public members to be serialized/deserialized
    public struct PushChallengeResponse
    {
        /// <summary>
        /// Only fields marked with JsonProperty take part in serialization, so these three names
        /// are the whole wire format of a response.
        /// </summary>
        [JsonProperty(PropertyName = "challengeId")]
        private string _challengeId;

        [JsonProperty(PropertyName = "counter")]
        private int _counter;

        [JsonProperty(PropertyName = "signature")]
        private string _signature;

        public PushChallengeResponse(string challengeId, int counter, string signature)
        {
            this._challengeId = challengeId;
            this._counter = counter;
            this._signature = signature;
        }

        /// <summary>
        /// Serializes this struct through its JsonProperty fields, giving the same three keys that
        /// FromJson reads.
        /// </summary>
        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <exception cref="PushChallengeException"/>
        public static PushChallengeResponse FromJson(string json)
        {
            try
            {
                // Any deserialization failure, including malformed JSON, is rethrown as
                // PushChallengeException so callers catch one type.
                return JsonConvert.DeserializeObject<PushChallengeResponse>(json);
            }
            catch (System.Exception e)
            {
                throw new PushChallengeException("Error when deserializing push challenge response", e);
            }
        }

        public string ChallengeId
        {
            get { return _challengeId; }
        }

        public int Counter
        {
            get { return _counter; }
        }

        public string Signature
        {
            get { return _signature; }
        }
    }
}
