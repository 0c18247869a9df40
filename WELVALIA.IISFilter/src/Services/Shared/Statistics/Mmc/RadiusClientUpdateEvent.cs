/*
 * Records a "radius_client_update" management console event with the client IP and VPN type as
 * string properties.
 */
using WELVALIA.Services.Interfaces.StringEnums;

namespace WELVALIA.Services.Shared.Statistics.Mmc
{
    public class RadiusClientUpdateEvent : StatsEvent
    {
        /// <summary>
        /// This key is public, unlike the VPN type key, so code outside this class can refer to the
        /// client IP property by its key.
        /// </summary>
        public const string ClientIpKey_Sensitive = "client_ip";
        private const string VpnTypeKey = "vpn_type";

        public string ClientIp
        {
            get { return (string)GetProperty(ClientIpKey_Sensitive); }
            set { AddProperty(ClientIpKey_Sensitive, value); }
        }

        public string VpnType
        {
            get { return (string)GetProperty(VpnTypeKey); }
            set { AddProperty(VpnTypeKey, value); }
        }

        public RadiusClientUpdateEvent(string clientIp, string vpnType)
            : base("radius_client_update", WelvaliaComponents.ManagementConsole)
        {
            ClientIp = clientIp;
            VpnType = vpnType;
        }
    }
}
