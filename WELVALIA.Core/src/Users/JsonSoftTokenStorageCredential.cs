/*
 * Serializable mirror of a soft token credential, with settable properties for JSON and
 * conversions in both directions.
 */
using NLog;
using WELVALIA.Core.Users.Security;

namespace WELVALIA.Core.Users
{
    public class JsonSoftTokenStorageCredential
    {
        public byte[] SharedSecret { get; set; }
        public long Counter { get; set; }
        public string ProvisioningUrl { get; set; }
        public bool HasAuthenticated { get; set; }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Parameterless constructor for deserializers that fill in the properties afterwards.
        /// </summary>
        public JsonSoftTokenStorageCredential()
        {
        }

        public JsonSoftTokenStorageCredential(SoftTokenSecurityCredential credential)
        {
            SharedSecret = credential.SharedSecret;
            Counter = credential.Counter;
            // An absent provisioning URL is stored as null, and ToSoftTokenCredential passes it to
            // Option.Create on the way back.
            ProvisioningUrl = credential.ProvisioningUrl.GetOrElse(() => null);
            HasAuthenticated = credential.HasAuthenticated;
        }

        public SoftTokenSecurityCredential ToSoftTokenCredential()
        {
            return new SoftTokenSecurityCredential(this.SharedSecret, this.Counter, WELVALIA.Utilities.Collections.Option.Create(this.ProvisioningUrl), this.HasAuthenticated);
        }
    }
}
