/*
 * Holds one RADIUS client's address, shared secret, vendor and VPN options as a property bag that
 * Newtonsoft.Json reads and writes; Validate checks and normalises the name and IP, and Clone
 * copies it through JSON.
 */
using Newtonsoft.Json;
using System.Net;

namespace WELVALIA.Services.Shared.Settings
{
    /// <summary>
    /// One RADIUS client of a server, saved inside the servers JSON.
    /// </summary>
    public class RadiusClientSettings
    {

        

        /// <summary>
        /// JSON deserialisation uses this empty constructor and then fills each property through
        /// its setter.
        /// </summary>
        public RadiusClientSettings() {
            

        }

        /// <summary>
        /// SupportedAuthMethod and the three Auth flags are not set here, so they stay null or
        /// false.
        /// </summary>
        public RadiusClientSettings(string clientName, string clientip, string sharedsecret, int venID, string id, string allowedVpnGroup, bool allowNon2FaUsers, bool restrictVpnAccess)
        {
            ClientName = clientName;
            ClientIp = clientip;
            SharedSecret = sharedsecret;
            VendorId = venID;
            Id = id;
            RestrictVpnAccess = restrictVpnAccess;
            AllowedVpnGroup = allowedVpnGroup;
            AllowNon2FaUsers = allowNon2FaUsers;
   
          
        }

        /// <summary>
        /// Throws on an empty name or an unparseable IP and otherwise rewrites ClientIp in
        /// normalised form, which duplicate checks compare as plain strings.
        /// </summary>
        public void Validate()
        {
            IPAddress address = null;

            if (string.IsNullOrEmpty(ClientName))
            {
                throw new RadiusClientConfigurationException("The RADIUS client name cannot be empty.");
            }  
         
            if(!IPAddress.TryParse(ClientIp, out address))
            {
                throw new RadiusClientConfigurationException("The RADIUS client IP Address is not valid."); 
            }

            // The address is stored in canonical text, so "0:0:0:0:0:0:0:1" becomes "::1" and
            // equal addresses compare equal as strings.
            this.ClientIp = address.ToString();
        }

        public int VendorId { get; set; }
        public string SupportedAuthMethod { get; set; }
        public bool AllowNon2FaUsers { get; set; }
        public string Id { get; set; }
        public string ClientName { get; set; }
        public string ClientIp { get; set; }
        public string SharedSecret { get; set; }
      
        /// <summary>
        /// The copy is made by a JSON round trip, so editing it leaves the stored list entry
        /// untouched.
        /// </summary>
        public RadiusClientSettings Clone() {
            var s = JsonConvert.SerializeObject(this);
            return JsonConvert.DeserializeObject<RadiusClientSettings>(s);
        }

        public bool AuthSmsIsEnabled { get; set; }
        public bool AuthMobileIsEnabled { get; set; }
        public bool AuthCompoundIsEnabled { get; set; }
        public bool RestrictVpnAccess { get; set; }
        public string AllowedVpnGroup { get; set; }
    }
}
