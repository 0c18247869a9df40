/*
 * Describes one API consumer: its username, password, display name and the two flags for which
 * APIs it may use. ApiSettings keeps a list of these serialized as JSON.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Settings
{
    [Serializable]
    public class ApiConsumerSettings
    {
        public string ApiUsername { get; set; }

        public string ApiPassword { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// When a stored JSON object has no EnabledForAuthApi member, Json.NET's Populate handling
        /// assigns the DefaultValue of true instead of leaving the bool false.
        /// </summary>
        [DefaultValue(true)]//Needed for backwards compatibility with configurations that do not have this settings
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool EnabledForAuthApi { get; set; }

        public bool EnabledForUserManagementApi { get; set; }

        /// <summary>
        /// The parameterless constructor lets Json.NET create instances during deserialization and
        /// Clone.
        /// </summary>
        public ApiConsumerSettings() { }

        public ApiConsumerSettings(string apiUserName, string apiPassword, string name, bool enabledForAuthApi, bool enabledForUserManagementApi)
        {
            ApiUsername = apiUserName;
            ApiPassword = apiPassword;
            Name = name;
            EnabledForAuthApi = enabledForAuthApi;
            EnabledForUserManagementApi = enabledForUserManagementApi;
        }

        /// <summary>
        /// Deep Clone
        /// </summary>
        /// <returns>A deep clone</returns>
        public ApiConsumerSettings Clone()
        {
            // The copy is made by a JSON round trip, so only properties Json.NET serializes reach
            // the copy, and the Populate default applies as on any load.
            return JsonConvert.DeserializeObject<ApiConsumerSettings>(JsonConvert.SerializeObject(this));
        }
    }
}
