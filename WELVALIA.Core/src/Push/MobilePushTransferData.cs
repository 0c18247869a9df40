/*
 * Defines JSON payloads for push authentication. One is a public key sent with a SHA-512 check
 * hash; the other is a push challenge carrying a generated id plus the requesting user's details.
 * PushChallenge serializes only its annotated private fields. Its three-digit identicon comes from
 * a hash of that same JSON, so any two parties holding identical JSON compute the same code.
 * Deserialization failures surface as PushChallengeException.
 */
using System;
using System.Security.Cryptography;
using Newtonsoft.Json;

namespace WELVALIA.Core.Push
{
    [Serializable]
    public class PtaPublicKeyTransferData
    {
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }
        [JsonProperty(PropertyName = "checkHash")]
        public string CheckHash { get; set; }

        /// <summary>
        /// Hashes the shared secret followed by the decoded key bytes, in that order, and stores
        /// the Base64 digest in CheckHash; a verifier must join the bytes the same way. Key must be
        /// valid Base64, or Convert.FromBase64String throws.
        /// </summary>
        public void GenerateCheckHash(byte[] sharedSecret)
        {
            var keyByteStream = Convert.FromBase64String(Key);
            var data = new byte[sharedSecret.Length + keyByteStream.Length];
            Buffer.BlockCopy(sharedSecret, 0, data, 0, sharedSecret.Length);
            Buffer.BlockCopy(keyByteStream, 0, data, sharedSecret.Length, keyByteStream.Length);
            using (SHA512 sha512 = new SHA512CryptoServiceProvider())
            {
                byte[] hash = sha512.ComputeHash(data);
                CheckHash = Convert.ToBase64String(hash);
            }
        }
    }

    /// <summary>
    /// With OptIn, only the JsonProperty fields are written, so the computed ChallengeId and
    /// Identicon properties never appear in the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public struct PushChallenge
    {
        /// <summary>
        /// Matches the JSON property name of the challenge id, for code that reads that field by
        /// key.
        /// </summary>
        public const string challengeIdKey = "challengeId";

        /// <summary>
        /// Json.NET writes a byte array as a Base64 string.
        /// </summary>
        [JsonProperty(PropertyName = "challengeId")]
        private byte[] _challengeId;
        [JsonProperty(PropertyName = "notificationType")]
        private string _notificationType;
        [JsonProperty(PropertyName = "timestamp")]
        private string _timestamp;
        [JsonProperty(PropertyName = "username")]
        private string _username;
        [JsonProperty(PropertyName = "realm")]
        private string _realm;
        [JsonProperty(PropertyName = "componentId")]
        private int _componentId;
        [JsonProperty(PropertyName = "componentIdNew")]
        private string _componentIdNew;
        [JsonProperty(PropertyName = "componentStr")]
        private string _componentStr;
        [JsonProperty(PropertyName = "IPaddress")]
        private string _IPaddress;
        [JsonProperty(PropertyName = "tokenName")]
        private string _tokenName;

        /// <summary>
        /// Copies the user data fields into the struct, so reassigning fields of pushUserData
        /// afterwards does not change the challenge.
        /// </summary>
        public PushChallenge( byte[] challengeId,
                              string notificationType,
                              string timestamp,
                              PushUserData pushUserData,
                              string tokenName )
        {
            _challengeId = challengeId;
            _notificationType = notificationType;
            _timestamp = timestamp;
            _username = pushUserData.username;
            _realm = pushUserData.realm;
            _componentId = pushUserData.componentId;
            _componentIdNew = pushUserData.componentIdNew;
            _componentStr = pushUserData.componentStr;
            _IPaddress = pushUserData.IPaddress;
            _tokenName = tokenName;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static PushChallenge FromJson( string json )
        {
            try
            {
                // Any failure, including malformed JSON, is wrapped in PushChallengeException with
                // the original exception kept as the inner exception.
                return JsonConvert.DeserializeObject<PushChallenge>( json );
            }
            catch ( Exception e )
            {
                throw new PushChallengeException( "Error when deserializing push challenge", e );
            }
        }

        public string ChallengeId => Convert.ToBase64String( _challengeId );

        /// <summary>
        /// Hashes the whole serialized challenge, so changing any field changes the code. Returns
        /// an empty string when there is no challenge id.
        /// </summary>
        public string Identicon => _challengeId != null ?
            CreateTextIdenticon( ToJson() )
            : "";

        public string ToMessageString() =>
            $"ID: {Identicon}\n"
            + $"Username: {_username}\n"
            + $"Realm: {_realm}\n"
            + $"Component: {_componentStr}\n"
            + $"IP Address: {_IPaddress}\n"
            + $"Timestamp: {_timestamp}";

        private static string CreateTextIdenticon( string challengeJson )
        {
            byte[] hash = null;
            using ( var sha512 = new SHA512CryptoServiceProvider() )
            {
                hash = sha512.ComputeHash( System.Text.Encoding.UTF8.GetBytes( challengeJson ) );
            }

            // The mask keeps the low 17 bits (hash[0], hash[1] and the lowest bit of hash[2]), and
            // the modulo maps that to 0..999. Example: bytes 0x10, 0x02 and 0x03 give 197136,
            // which masks to 66064 and reduces to 64, formatted as "064".
            long ul = ( (long)hash[0] + ( (long)hash[1] * 256 ) + ( (long)hash[2] * 65536 ) ) & 0x1FFFF; // 17 bits
            ul %= 1000;

            return ul.ToString( "D3" );
        }
    }

    public class PushChallengeException : Exception
    {
        public PushChallengeException( string message, Exception innerException ) : base( message, innerException ) { }
    }
}
