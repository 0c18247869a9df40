/*
 * Holds the username, password and name an API consumer uses with the AuthAPI component, and can
 * make an independent copy of itself. The copy is made by writing the object to JSON text and
 * reading it back. The parameterless constructor lets a deserializer create an empty instance and
 * then fill in its properties.
 */
using System;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Settings
{
    /// <summary>
    /// A serializable representation of the API consumer settings for the AuthAPI component.
    /// </summary>
    [Serializable]
    public class AuthApiConsumerSettings
    {
        /// <summary>
        /// The username of this consumer.
        /// </summary>
        public string ApiUsername { get; set; }


        /// <summary>
        /// The password of this consumer.
        /// </summary>
        public string ApiPassword { get; set; }

        /// <summary>
        /// Consumer name.
        /// </summary>
        public string Name { get; set; }


        public AuthApiConsumerSettings()
        {

        }

        /// <summary>
        /// Initialises a new instance of the <see cref="AuthApiConsumerSettings"/> class.
        /// </summary>
        /// <param name="apiUserName">The api username.</param>
        /// <param name="apiPassword">The api password.</param>
        /// <param name="name">The consumer identifier.</param>
        public AuthApiConsumerSettings(string apiUserName, string apiPassword, string name)
        {
            // Values are stored exactly as passed, with no checks, so any of them may be null or
            // empty.
            ApiUsername = apiUserName;
            ApiPassword = apiPassword;
            Name = name;
        }

        /// <summary>
        /// Provides a deep copy of the model, for guaranteeing no changes occur during processing.
        /// </summary>
        /// <returns>The cloned consumer settings.</returns>
        public AuthApiConsumerSettings Clone()
        {
            // Every property is rebuilt from the JSON text, so the clone shares no object
            // references with this instance and later changes to one don't affect the other.
            var serialised = JsonConvert.SerializeObject(this);
            var clone = JsonConvert.DeserializeObject<AuthApiConsumerSettings>(serialised);

            return clone;
        }
    }
}
