using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;
using Newtonsoft.Json;
using WELVALIA.Constants;
using WELVALIA.Core.Wcf.MultipleSetCookieWorkaround;
using WELVALIA.Services.Interfaces.Exceptions;

namespace WELVALIA.Core.Services.Security
{
    /// <summary>
    /// Web console session tokens: an HS256 JWT in an HttpOnly cookie, and its HMAC in a second,
    /// script-readable cookie that the console sends back in the body as jwtHash. Each token is
    /// valid only while its guid is stored with the user.
    /// </summary>
    public static class JsonWebTokens
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private static readonly TimeSpan Lifetime = TimeSpan.FromMinutes(30);
        private const string HashCookieName = WELVALIAConstants.JWTCookieName + "_hash";
        private static byte[] key;

        public static void SetJWTKey(string keyBase64)
        {
            key = Convert.FromBase64String(keyBase64);
        }

        public static JWTData ReadJWT(OperationContext operationContext)
        {
            var request = (HttpRequestMessageProperty)operationContext.IncomingMessageProperties[HttpRequestMessageProperty.Name];
            var token = (request.Headers[HttpRequestHeader.Cookie] ?? "").Split(';')
                .Select(c => c.Trim())
                .Where(c => c.StartsWith(WELVALIAConstants.JWTCookieName + "="))
                .Select(c => c.Substring(WELVALIAConstants.JWTCookieName.Length + 1))
                .First();

            var parts = token.Split('.');
            var jwtData = JsonConvert.DeserializeObject<JWTData>(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
            jwtData.signedPart = parts[0] + "." + parts[1];
            jwtData.signature = parts[2];
            return jwtData;
        }

        public static bool ValidateJWT(JWTData jwtData)
        {
            var expected = Encoding.ASCII.GetBytes(GetJWTHMAC(jwtData));
            var actual = Encoding.ASCII.GetBytes(jwtData.signature ?? "");
            int diff = expected.Length ^ actual.Length;
            for (int i = 0; i < expected.Length && i < actual.Length; i++)
                diff |= expected[i] ^ actual[i];
            return diff == 0 && jwtData.expires_at > DateTime.UtcNow;
        }

        public static string GetJWTHMAC(JWTData jwtData)
        {
            using (var hmac = new HMACSHA256(key))
            {
                return ToBase64Url(hmac.ComputeHash(Encoding.ASCII.GetBytes(jwtData.signedPart)));
            }
        }

        /// <summary>
        /// Creates a token id with the user (createJwtToUser) and sends the new token.
        /// </summary>
        public static void SetNewJWT(string userName, bool secondFactorValidated, string domain, string id,
                                     Func<string, string, DateTime, string> createJwtToUser)
        {
            var expDateTime = DateTime.UtcNow.Add(Lifetime);
            var guid = createJwtToUser(domain, userName, expDateTime);
            SetJWT(new JWTData { user = userName, domain = domain, id = id, guid = guid, secondFactorValidated = secondFactorValidated, expires_at = expDateTime });
        }

        /// <summary>
        /// A user no longer allowed loses the token. Otherwise the stored id is checked
        /// (handleJwt throws when it is gone) and, on its first use, replaced by a new one that
        /// is sent with a fresh expiry.
        /// </summary>
        public static void UpdateJWTIfNecessary(JWTData jwtData, bool secondFactorValidated,
                                                Func<JWTData, bool> userStillValid,
                                                Func<JWTData, DateTime, string> handleJwt,
                                                Action<JWTData> deleteJwt,
                                                Func<string, string, DateTime, string> createJwtToUser)
        {
            if (!userStillValid(jwtData))
            {
                Logger.Info("JWT user {0} is no longer valid", jwtData.user);
                deleteJwt(jwtData);
                ClearJWTCookie();
                throw new WelvaliaNoAccessException();
            }

            var expDateTime = DateTime.UtcNow.Add(Lifetime);
            var newGuid = handleJwt(jwtData, expDateTime);
            if (string.IsNullOrEmpty(newGuid))
                return;

            SetJWT(new JWTData { user = jwtData.user, domain = jwtData.domain, id = jwtData.id, guid = newGuid, secondFactorValidated = secondFactorValidated, expires_at = expDateTime });
        }

        public static void ClearJWTCookie()
        {
            var expired = DateTime.UtcNow.AddDays(-1);
            SetCookies("", "", expired);
        }

        private static void SetJWT(JWTData jwtData)
        {
            var header = ToBase64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            var payload = ToBase64Url(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(jwtData)));
            jwtData.signedPart = header + "." + payload;
            var hmac = GetJWTHMAC(jwtData);
            SetCookies(jwtData.signedPart + "." + hmac, hmac, jwtData.expires_at);
        }

        private static void SetCookies(string token, string hash, DateTime expires)
        {
            var context = WebOperationContext.Current;
            if (context == null)
                return;

            var attributes = "; Path=/; SameSite=Strict; Expires=" + expires.ToString("R");
            var to = OperationContext.Current?.IncomingMessageHeaders?.To;
            if (to != null && to.Scheme == Uri.UriSchemeHttps)
                attributes += "; Secure";

            // Two Set-Cookie headers in one reply: the workaround inspector reports both under
            // their real name. A token set again in the same reply (renewed, then made full)
            // replaces the earlier one.
            context.OutgoingResponse.Headers[HeaderNameCreator.CreateTemporarySetCookieHeaderName("jwt")] =
                WELVALIAConstants.JWTCookieName + "=" + token + attributes + "; HttpOnly";
            context.OutgoingResponse.Headers[HeaderNameCreator.CreateTemporarySetCookieHeaderName("jwthash")] =
                HashCookieName + "=" + hash + attributes;
        }

        private static string ToBase64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string data)
        {
            var s = data.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }
    }
}
