using System;
using System.Security.Cryptography;

namespace WELVALIA.Owa.Settings
{
    /// <summary>
    /// Represents a composite of settings which can be loaded and stored. 
    /// </summary>
    public class Manager
    {
        public readonly bool AllowUnknownUsers;

        public const string AllowUnknownUsersKey = "ESETSECAUTH.AllowUnknownUsers";

        /// <summary>
        /// Exactly CookieSecretLength bytes when created through Load.
        /// </summary>
        public readonly byte[] CookieSecret;

        public const string CookieSecretKey = "ESETSECAUTH.CookieSecret";

        public const int CookieSecretLength = 64;

        public Manager(IConfigurationManager configurationManager, bool allowUnknownUsers, byte[] cookieSecret)
        {
            // Only null is rejected here. The length is enforced only by Load.
            if (cookieSecret == null) { throw new ArgumentNullException("cookieSecret"); }

            CookieSecret = cookieSecret;
            AllowUnknownUsers = allowUnknownUsers;
        }

        /// <summary>
        /// Loads settings from the values stored in the current app domain's configuration file.
        /// </summary>
        /// <returns>A Manager instance.</returns>
        public static Manager Load(IConfigurationManager configurationManager)
        {
            bool allowUnknownUsers;
            // TryParse writes false on failure, so a missing or unparsable value is set back to
            // the default true.
            if (!Boolean.TryParse(configurationManager.GetAppSetting(AllowUnknownUsersKey), out allowUnknownUsers)) allowUnknownUsers = true;

            bool validCookieSecret = true;
            var cookieSecretString = configurationManager.GetAppSetting(CookieSecretKey);
            var cookieSecret = new byte[0];
            if (String.IsNullOrEmpty(cookieSecretString))
            {
                validCookieSecret = false;
            }
            else
            {
                try
                {
                    // Must decode to exactly 64 bytes. That is 88 base64 characters ending in
                    // "==", since 64 bytes is 21 full groups of three plus one byte.
                    cookieSecret = Convert.FromBase64String(cookieSecretString);
                    if (cookieSecret.Length != Manager.CookieSecretLength) validCookieSecret = false;
                }
                catch
                {
                    // Malformed base64 is treated like a missing secret.
                    validCookieSecret = false;
                }
            }

            if (!validCookieSecret)
            {
                // The generated secret exists only in this Manager. Each Load without a valid
                // configured secret produces a different one.
                cookieSecret = new byte[CookieSecretLength];
                var rng = new RNGCryptoServiceProvider();
                rng.GetBytes(cookieSecret);
            }

            return new Manager(configurationManager, allowUnknownUsers, cookieSecret);
        }
    }
}
