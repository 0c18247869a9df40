using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using WELVALIA.Constants;
using WELVALIA.Core.Services;

namespace WELVALIA.Core.Users.Security
{
    /// <summary>
    /// A one-time SMS code of SmsOtpLength digits with a UTC expiry.
    /// </summary>
    public class SmsSecurityCredential
    {
        // NOTE: This class only stores the password in memory at runtime, which might be less secure than storing it hashed in the AD

        public readonly String Password;
        public readonly DateTime Expiry;
        public const int SmsOtpLength = 6;

        static readonly RNGCryptoServiceProvider Random = new RNGCryptoServiceProvider();

        public SmsSecurityCredential(string password, DateTime expiry)
        {
            Password = password;
            Expiry = expiry;
        }


        /// <summary>
        /// Draws again while the code is on the blacklist, so a blacklisted code is never returned.
        /// </summary>
        public static SmsSecurityCredential Create()
        {
            string password;
            do
            {
                // Only generate digits to ensure that we can tell apart password and OTP that are entered in an otherwise combined field
                password = RandomString("0123456789", SmsOtpLength);
            } while (OtpGeneration.BlacklistedOtps.Contains(password));

            // Add lifetime to current time
            var expiry = DateTime.UtcNow.Add(TimeSpan.FromMinutes(BindingConfig.SmsOtpLifeSpanMinutes));
            // The expiry is in UTC, so compare it with DateTime.UtcNow.
            return new SmsSecurityCredential(password, expiry);
        }

        static string RandomString(string characterSet, int length)
        {
            var stringBuilder = new StringBuilder();
            var randomBytes = new byte[4];
            for (int i = 0; i < length; i++)
            {
                Random.GetBytes(randomBytes);
                // Each character uses 4 fresh random bytes, reduced modulo the set size. The
                // absolute value keeps the index in range, e.g. -13 % 10 = -3 gives index 3.
                var index = Math.Abs(BitConverter.ToInt32(randomBytes, 0) % characterSet.Length);
                stringBuilder.Append(characterSet[index]);
            }
            return stringBuilder.ToString();
        }
    }
}
