using System;
using System.Collections.Generic;
using NLog;

namespace WELVALIA.Utilities.Command
{
    public class BasicAttributesProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keys match without regard to case, so "otp" finds "OTP".
        /// </summary>
        private Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private BasicAttributesProvider(WELVALIA.Services.Interfaces.DTOs.MessageType type, string dynamicParameter, string phoneNumber, string userName, string email, string displayName)
        {
            // Provisioning messages expose the parameter as URL, all others as OTP; the other key
            // is absent and returns null.
            attributes.Add(type == WELVALIA.Services.Interfaces.DTOs.MessageType.Provisioning ? "URL" : "OTP", dynamicParameter);
            attributes.Add("PHONE", phoneNumber);
            attributes.Add("NAME", userName);
            attributes.Add("EMAIL", email);
            attributes.Add("DISPLAYNAME", string.IsNullOrEmpty(displayName) ? string.Empty : displayName);
        }

        public static BasicAttributesProvider Create_WithRealValues(WELVALIA.Services.Interfaces.DTOs.MessageType type, string dynamicParameter, string phoneNumber, string userName, string email, string displayName)
        {
            return new BasicAttributesProvider(type, dynamicParameter, phoneNumber, userName, email, displayName);
        }

        /// <summary>
        /// Gives the same keys with empty values, for checking a template without a real user.
        /// </summary>
        public static BasicAttributesProvider Create_WithDummyValues(WELVALIA.Services.Interfaces.DTOs.MessageType type)
        {
            return new BasicAttributesProvider(type, "", "", "", "", "");
        }

        public string GetValueOrNull(string key)
        {
            Logger.Trace("Trying to get basic attribute: {0}", key);

            string value;
            if (attributes.TryGetValue(key, out value))
            {
                Logger.Trace("Found attribute: {0}", key);
                return value;
            }
            // Null means an unknown key, which is different from a known key with an empty value.
            return null;
        }
    }
}
