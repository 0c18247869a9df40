using System;
using Newtonsoft.Json;

namespace WELVALIA.Core.Services.Security
{
    /// <summary>
    /// Claims of a web console token. guid names the JWTInstance stored with the user; the signed
    /// part and signature are kept as read, so the HMAC is checked over the exact bytes sent.
    /// </summary>
    public class JWTData
    {
        public string user;
        public string domain;
        public string id;
        public string guid;
        public bool secondFactorValidated;
        public DateTime expires_at;

        [JsonIgnore]
        internal string signedPart;

        [JsonIgnore]
        internal string signature;

        public string CreateLogString()
        {
            return string.Format("JWT: user={0}, domain={1}, secondFactorValidated={2}, expires_at={3:o}", user, domain, secondFactorValidated, expires_at);
        }
    }
}
