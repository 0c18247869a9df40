/*
 * Models soft-token credentials, either event based ("HOTP") or time based ("TOTP"), which share a
 * secret, a provisioning URL and an authenticated flag. The JsonConverter attribute on the
 * abstract base lets Newtonsoft.Json deserialize it: CreateTarget reads TypeId from the JSON
 * object and returns an instance of the matching subclass. Each subclass's parameterless
 * constructor sets TypeId, so serialized credentials carry the value the converter later reads.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;

namespace WELVALIA.Core.Users.Security
{
    public class JsonSoftTokenSecurityCredentialConverter : JsonAbstractTypeConverter<SoftTokenSecurityCredentialBase>
    {
        readonly static Logger Logger = LogManager.GetCurrentClassLogger();


        protected override SoftTokenSecurityCredentialBase CreateTarget(Type objectType, JObject jObject)
        {
            JToken typeJToken;
            if (!jObject.TryGetValue("TypeId", out typeJToken))
            {
                // Old event-based credential before introduce of derived classes
                return Activator.CreateInstance(typeof(SoftTokenSecurityCredential_EventBased)) as SoftTokenSecurityCredentialBase;
            }

            // Compared ordinally and case-sensitively. "HOTP" or "TOTP" picks a subclass, while
            // any other value, such as "hotp", throws NotSupportedException.
            var typeId = typeJToken.ToObject<String>();
            if (typeId == SoftTokenSecurityCredentialBase.TypeId_EventBased)
            {
                // Activator.CreateInstance uses the parameterless constructor, which also sets
                // TypeId.
                return Activator.CreateInstance(typeof(SoftTokenSecurityCredential_EventBased)) as SoftTokenSecurityCredentialBase;
            }
            else if (typeId == SoftTokenSecurityCredentialBase.TypeId_TimeBased)
            {
                return Activator.CreateInstance(typeof(SoftTokenSecurityCredential_TimeBased)) as SoftTokenSecurityCredentialBase;
            }
            else
            {
                throw new NotSupportedException("Invalid type ID: " + typeId);
            }
        }
    }

    [JsonConverter(typeof(JsonSoftTokenSecurityCredentialConverter))]
    public abstract class SoftTokenSecurityCredentialBase
    {
        public const string TypeId_EventBased = "HOTP";
        public const string TypeId_TimeBased = "TOTP";


        public string TypeId
        {
            get;
            set;
        }

        public byte[] SharedSecret { get; set; }
        public string ProvisioningUrl { get; set; }
        public bool HasAuthenticated { get; set; }

        /// <summary>
        /// Protected, so only subclasses can construct the base.
        /// </summary>
        protected SoftTokenSecurityCredentialBase()
        {
        }
    }


    public class SoftTokenSecurityCredential_TimeBased : SoftTokenSecurityCredentialBase
    {
        public const long DefaultTimeIntervalSeconds = 30;
        public const long DefaultTimeIntervalCounter = 0;


        public SoftTokenSecurityCredential_TimeBased() : base()
        {
            TypeId = TypeId_TimeBased;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so TypeId is set to "TOTP" before the other
        /// properties.
        /// </summary>
        public SoftTokenSecurityCredential_TimeBased(Byte[] sharedSecret, long timeIntervalSeconds, long timeIntervalCounter, String provisioningUrl, bool hasAuthenticated) : this()
        {
            SharedSecret = sharedSecret;
            TimeIntervalSeconds = timeIntervalSeconds;
            TimeIntervalCounter = timeIntervalCounter;
            ProvisioningUrl = provisioningUrl;
            HasAuthenticated = hasAuthenticated;
        }

        /// <summary>
        /// In JSON these two properties appear as "TimeInterval" and "Counter".
        /// </summary>
        [JsonProperty(PropertyName = "TimeInterval")]
        public long TimeIntervalSeconds { get; set; }

        [JsonProperty(PropertyName = "Counter")]
        public long TimeIntervalCounter { get; set; }
    }
}
