/*
 * Describes one RADIUS client: its name, address, shared secret and flags for which authentication
 * methods it accepts, plus an exception type for invalid configuration. Validate checks the name
 * and address and rewrites the address in normalized form. Clone copies the object through a JSON
 * round trip.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace WELVALIA.Services.Shared.Settings
{
    public class RadiusClientConfigurationException : ApplicationException
    {
        public RadiusClientConfigurationException(string message) : base(message) {}
    }

    public class RadiusClientSettings
    {
        public RadiusClientSettings()
        {
            // Hard-token compound authentication defaults to on. The parameterised constructor
            // chains here, and JSON deserialization through this constructor leaves the flag true
            // when the stored text lacks the property.
            AuthHardTokenCompoundIsEnabled = true;
        }

        public RadiusClientSettings(string clientName, string clientip, string sharedsecret, int venID, string id, string allowedVpnGroup, bool allowNon2FaUsers, bool restrictVpnAccess, bool useRadiusChallenge) : this()
        {
            ClientName = clientName;
            ClientIp = clientip;
            SharedSecret = sharedsecret;
            VendorId = venID;
            Id = id;
            RestrictVpnAccess = restrictVpnAccess;
            AllowedVpnGroup = allowedVpnGroup;
            AllowNon2FaUsers = allowNon2FaUsers;
            UseRadiusChallenge = useRadiusChallenge;
        }

        /// <summary>
        /// Throws on the first failing check, name before address. On success it may change
        /// ClientIp; for example, an IPv6 address written with leading zeros in its groups is
        /// stored back in compressed form.
        /// </summary>
        public void Validate()
        {
            if (String.IsNullOrEmpty(ClientName))
            {
                throw new RadiusClientConfigurationException("The RADIUS client name cannot be empty.");
            }

            IPAddress ipAddress = null;
            // TryParse rejects null, empty and malformed text, so a client with no address fails
            // here.
            if (!IPAddress.TryParse(ClientIp, out ipAddress))
            {
                throw new RadiusClientConfigurationException("The RADIUS client IP Address is not valid.");
            }

            // make sure it's normalized
            ClientIp = ipAddress.ToString();
        }

        public int VendorId { get; set; }
        public string SupportedAuthMethod { get; set; }
        public bool AllowNon2FaUsers { get; set; }
        public string Id { get; set; }
        public string ClientName { get; set; }
        public string ClientIp { get; set; }
        public string SharedSecret { get; set; }
        public bool AuthSmsIsEnabled { get; set; }
        public bool RequestSmsIsEnabled { get; set; }
        public bool AuthMobileIsEnabled { get; set; }
        public bool AuthMobilePushIsEnabled { get; set; }
        public bool AuthHardTokenIsEnabled { get; set; }

        // this property is stored under a different name in json
        [JsonProperty(PropertyName = "AuthCompoundIsEnabled")]
        public bool AuthMobileCompoundIsEnabled { get; set; }

        public bool AuthHardTokenCompoundIsEnabled { get; set; }
        public bool RestrictVpnAccess { get; set; }
        public string AllowedVpnGroup { get; set; }
        public bool SkipFistFactorValidation { get; set; }
        public bool UseRadiusChallenge { get; set; }

        /// <summary>
        /// Deep copy via JSON. The renamed property round-trips under its stored name, and changes
        /// to the clone leave the original untouched.
        /// </summary>
        public RadiusClientSettings Clone()
        {
            var asString = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<RadiusClientSettings>(asString);
        }
    }
}
