using System;
using System.Security.Cryptography;
using WELVALIA.Utilities.Collections;

namespace WELVALIA.Core.Users.Security
{
    /// <summary>
    /// This class encapsulates a user's soft token information.
    /// </summary>
    public class SoftTokenSecurityCredential
    {
        private const long DefaultCounter = 0;
        /// <summary>
        /// One static generator shared by all Create calls.
        /// </summary>
        private static readonly RNGCryptoServiceProvider Random = new RNGCryptoServiceProvider();

        public SoftTokenSecurityCredential(byte[] sharedSecret, long counter, Option<string> provisioningUrl, bool hasAuthenticated)
        {
            SharedSecret = sharedSecret;
            Counter = counter;
            ProvisioningUrl = provisioningUrl;
            HasAuthenticated = hasAuthenticated;
        }

        /// <summary>
        /// The shared secret used to generate OTPs.
        /// </summary>
        public byte[] SharedSecret { get; set; }

        /// <summary>
        /// This is the next counter that will be used to
        /// verify a soft token OTP, or the most recently
        /// used counter.
        /// </summary>
        public Int64 Counter { get; set; }

        /// <summary>
        /// The URL for accessing either a QR code or a direct download
        /// link to the soft token application.
        /// </summary>
        public Option<String> ProvisioningUrl { get; set; }

        /// <summary>
        /// Determine if the user has ever, at any point, successfully authenticated with this OTP
        /// </summary>
        public bool HasAuthenticated { get; set; }

        /// <summary>
        /// Creates a soft token credential with a random (CSPRNG) key.
        /// </summary>
        /// <returns>
        /// A soft token sercurity credential.
        /// </returns>
        public static SoftTokenSecurityCredential Create()
        {
            // Twenty random bytes give a 160-bit secret.
            byte[] sharedSecret = new byte[20];
            Random.GetBytes(sharedSecret);

            // A new credential starts at counter 0, with no provisioning URL, and is not yet
            // marked as authenticated.
            return new SoftTokenSecurityCredential(sharedSecret, DefaultCounter, new None<String>(), false);
        }
    }
}
