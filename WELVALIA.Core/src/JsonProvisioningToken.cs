/*
 * Builds the JSON payload for mobile-app provisioning. The constructor packs the counter bytes
 * ahead of the secret into a "!"-prefixed Base64 Seed and sets defaults, callers fill the
 * remaining public fields, and CreateJsonToken serializes the result indented.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace WELVALIA.Core
{
    public class JsonProvisioningToken
    {
        public string AutoLength;
        public string NewToken;
        public string TokenName;
        public string Type;
        public string Version;
        public string MinPINLength;
        public string CheckIP;
        public string Realm;
        public string Username;
        public string TimeStep;
        public string BiometricsAllowed;
        
        public JsonProvisioningToken(byte[] secretKey, long counter)
        {
            // BitConverter uses machine byte order; counter 0 with a 20-byte secret gives 8 zero
            // bytes plus 20, so 28 bytes and 40 Base64 characters.
            var data = BitConverter.GetBytes(counter).Concat(secretKey);
            var secretKeyString = Convert.ToBase64String(data.ToArray());
            Seed = "!" + secretKeyString;
            MinPINLength = "0";
            CheckIP = "false";
            Realm = "";
            Username = "";
            BiometricsAllowed = "false";
        }

        public string Seed { get; private set; }

        public static string CreateJsonToken(JsonProvisioningToken token)
        {
            // Fields left null, such as TimeStep for an HOTP token, are omitted from the JSON.
            return JsonConvert.SerializeObject(token, Newtonsoft.Json.Formatting.Indented,
                new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
