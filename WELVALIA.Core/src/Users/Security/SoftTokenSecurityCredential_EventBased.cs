/*
 * Event-based soft-token credential that adds a counter, written to JSON under the name "Counter".
 * Its parameterless constructor sets TypeId to "HOTP", the value the converter maps back to this
 * class.
 */
using System;
using Newtonsoft.Json;

namespace WELVALIA.Core.Users.Security
{
    // Implementation of Hotp: http://en.wikipedia.org/wiki/HMAC-based_One-time_Password_Algorithm
    public class SoftTokenSecurityCredential_EventBased : SoftTokenSecurityCredentialBase
    {
        public const long DefaultCounter = 0;


        public SoftTokenSecurityCredential_EventBased() : base()
        {
            TypeId = TypeId_EventBased;
        }

        /// <summary>
        /// Chains to this() so TypeId is set first.
        /// </summary>
        public SoftTokenSecurityCredential_EventBased(Byte[] sharedSecret, long counter, String provisioningUrl, bool hasAuthenticated) : this()
        {
            SharedSecret = sharedSecret;
            Counter = counter;
            ProvisioningUrl = provisioningUrl;
            HasAuthenticated = hasAuthenticated;
        }

        public long Counter { get; set; }
    }
}
