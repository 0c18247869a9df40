/*
 * Records a "user_authentication" event for the Core component: which endpoint type was used, for
 * which username, whether it succeeded, and optionally the container name and version. Each value
 * is kept as a named property through AddProperty and cast back on read.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Auth
{
    public class UserAuthenticationEvent : UserEvent
    {
        private const string EndpointKey = "endpoint";
        private const string EndpointContainerKey = "endpoint_container";
        private const string EndpointContainerVersionKey = "endpoint_container_version";
        private const string SuccessfulKey = "successful";

        public string Endpoint
        {
            // The endpoint is stored as the enum's string value, so this getter returns that
            // string and not a UserAuthEventType.
            get { return (string)GetProperty(EndpointKey); }
            private set { AddProperty(EndpointKey, value); }
        }

        public string EndpointContainer
        {
            get { return (string)GetProperty(EndpointContainerKey); }
            private set { AddProperty(EndpointContainerKey, value); }
        }

        public string EndpointContainerVersion
        {
            get { return (string)GetProperty(EndpointContainerVersionKey); }
            private set { AddProperty(EndpointContainerVersionKey, value); }
        }

        public bool Successful
        {
            get { return (bool) GetProperty(SuccessfulKey); }
            // Unlike the other properties, Successful has a public setter, so the outcome can be
            // changed after construction.
            set { AddProperty(SuccessfulKey, value); }
        }

        public UserAuthenticationEvent(UserAuthEventType authEndpoint, string username, bool successful) : base("user_authentication", WelvaliaComponents.Core, username)
        {
            Endpoint = authEndpoint.GetStringValue();
            Successful = successful;
        }

        /// <summary>
        /// Runs the three-argument constructor first, then adds the container fields. With the
        /// shorter constructor alone, those two properties are never added.
        /// </summary>
        public UserAuthenticationEvent(UserAuthEventType authEndpoint, string authEndpointContainer, string authEndpointContainerVersion, string username, bool successful) : this(authEndpoint, username, successful)
        {
            EndpointContainer = authEndpointContainer;
            EndpointContainerVersion = authEndpointContainerVersion;
        }
    }
}
