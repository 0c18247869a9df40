/*
 * Exposes connector and RADIUS listener settings as static properties. Each getter reads its key
 * through Helper on every access and passes Helper a default value.
 */
using System;
using WELVALIA.Constants;
using WELVALIA.Utilities.Config;

namespace WELVALIA.Services.Connector
{
    public class BindingConfig
    {
        private const string EndpointSecurityEnabledKey = "EndPointSecurityEnabled";

        public static bool EnableEndpointSecurity
        {
            get { return Helper.GetBooleanSetting(EndpointSecurityEnabledKey, true, true); }
        }

        public static string SrvOverride
        {
            get { return Helper.GetStringSetting("WELVALIA.SRVOverride", null, true); }
        }

        public static int RadiusListenPort
        {
            // 1812 is the standard RADIUS authentication port.
            get { return Helper.GetIntegerSetting("RadiusListenPort", 1812, true); }
        }

        private const string RadiusListenIpKey = "RadiusListenIp";

        public static string RadiusListenIp
        {
            // "::" is the IPv6 unspecified address, meaning no particular local address is chosen
            // for listening.
            get { return Helper.GetStringSetting(RadiusListenIpKey, "::", true); }
        }

        private const string AlrilixClientTimeoutKey = "AlrilixClientTimeout";
        private const string AlrilixOpenTimeoutKey = "AlrilixOpenTimeout";

        public static TimeSpan AlrilixClientTimeout
        {
            // Both timeouts take their defaults from the shared constants in WELVALIAConstants.
            get { return Helper.GetTimeSpanSetting(AlrilixClientTimeoutKey, WELVALIAConstants.ClientTimeout, true); }
        }

        public static TimeSpan AlrilixOpenTimeout
        {
            get { return Helper.GetTimeSpanSetting(AlrilixOpenTimeoutKey, WELVALIAConstants.OpenTimeout, true); }
        }

        private const string IntegrationModeOverrideKey = "IntegrationModeOverride";
        public static string IntegrationModeOverride
        {
            // Both overrides default to null and, unlike the other settings, pass false as
            // Helper's last argument.
            get { return Helper.GetStringSetting(IntegrationModeOverrideKey, null, false); }
        }

        private const string AuthenticationServerAccessOverrideKey = "AuthenticationServerAccessOverride";
        public static string AuthenticationServerAccessOverride
        {
            get { return Helper.GetStringSetting(AuthenticationServerAccessOverrideKey, null, false); }
        }
    }
}
