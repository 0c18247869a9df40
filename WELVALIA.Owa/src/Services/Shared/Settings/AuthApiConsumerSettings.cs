/*
 * One API credential set (username, password, display name), stored by AuthApiSettings as a JSON
 * list; Clone copies it through a JSON round trip.
 */
using System;

namespace WELVALIA.Services.Shared.Settings
{
    [Serializable]
    public class AuthApiConsumerSettings
    {
        public AuthApiConsumerSettings() { }
        public AuthApiConsumerSettings(string apiUserName, string apiPassword, string name)
        {
            ApiUsername = apiUserName;
            ApiPassword = apiPassword;
            Name = name;
        }

        public string ApiUsername { get; set; }
        public string ApiPassword { get; set; }
        public string Name { get; set; }

        public AuthApiConsumerSettings Clone()
        {
            // The round trip yields a separate instance, so edits to the copy leave the original
            // unchanged.
            var s = Newtonsoft.Json.JsonConvert.SerializeObject(this);
            return Newtonsoft.Json.JsonConvert.DeserializeObject<AuthApiConsumerSettings>(s);
        }
    }
}
