using WELVALIA.Services.Interfaces.DTOs;
using System;
using System.Collections.Generic;

namespace WELVALIA.Utilities.Command {
    /// <summary>
    /// This class exposes 5 attributes for use in the $D transform
    /// </summary>
    public class BasicAttributesProvider {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The attributes in this dictionary will be used to transform the $D value in the command template.
        /// </summary>
        private Dictionary<string, string> attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Creates a new BasicAttributesProvider. Private, use static wrapper methods.
        /// </summary>
        private BasicAttributesProvider(MessageType type, string dynamicParameter, string phoneNumber, string userName, string email, string displayName) {
            //Either the one time password or the URL, depending on the message type.
            attributes.Add(type == MessageType.ProvisioningPackageDelivery ? "URL" : "OTP", dynamicParameter);

            // Keys are matched case-insensitively, so a template may write [phone] or [PHONE]. Add
            // throws on duplicates, which cannot happen here because all keys are distinct.
            attributes.Add("PHONE", phoneNumber);
            attributes.Add("NAME", userName);
            attributes.Add("EMAIL", email);
            // An empty display name is stored as an empty string, so a template using
            // [DISPLAYNAME] never resolves to null and never falls through to the AD provider.
            attributes.Add("DISPLAYNAME", string.IsNullOrEmpty(displayName) ? string.Empty : displayName);
        }

        /// <summary>
        /// This static wrapper method creates a new BasicAttributesProvider using the provided values.
        /// Use this method if you actually know the values at hand.
        /// </summary>
        public static BasicAttributesProvider Create_WithRealValues(MessageType type, string dynamicParameter, string phoneNumber, string userName, string email, string displayName) {
            return new BasicAttributesProvider(type, dynamicParameter, phoneNumber, userName, email, displayName);
        }

        /// <summary>
        /// This static wrapper method creates a new BasicAttributesProvider which uses empty strings as values.
        /// Use it when you are checking/validating command lines where the values are not known.
        /// </summary>
        public static BasicAttributesProvider Create_WithDummyValues(MessageType type) {
            // Each key is still present, so validation sees the same keys as a real run and
            // GetValueOrNull returns an empty string rather than null.
            return new BasicAttributesProvider(type, "", "", "", "", "");
        }

        /// <summary>
        /// Returns null only for unknown keys. CommandProcessor treats null as "not a basic
        /// attribute" and then asks the AD provider.
        /// </summary>
        public string GetValueOrNull(string key) {
            Logger.Trace("Trying to get basic attribute: {0}", key);
            string value;
            if (attributes.TryGetValue(key, out value)) {
                Logger.Trace("Found: {0}", value);
                return value;
            }
            else {
                return null;
            }
        }
    }
}
