using System;
using WELVALIA.Constants;
using WELVALIA.Utilities.Config;

namespace WELVALIA.Services.Connector
{
    /// <summary>
    /// Contains Binding configuration.
    /// </summary>
    public class BindingConfig
    {
        private const string EndpointSecurityEnabledKey = "EndPointSecurityEnabled";

        private const string RadiusListenIpKey = "RadiusListenIp";

        private const string AlrilixClientTimeoutKey = "AlrilixClientTimeout";

        private const string AlrilixOpenTimeoutKey = "AlrilixOpenTimeout";

        private const string IntegrationModeOverrideKey = "IntegrationModeOverride";
        private const string AuthenticationServerAccessOverrideKey = "AuthenticationServerAccessOverride";

        /// <summary>
        /// Gets a value indicating whether the WCF connection must be secured
        /// </summary>
        public static bool EnableEndpointSecurity
        {
            // This defaults to true, so the connection stays secured unless the setting explicitly
            // disables it.
            get { return Helper.GetBooleanSetting(EndpointSecurityEnabledKey, true, true); }
        }

        /// <summary>
        /// Gets the SRV override hostname.
        /// </summary>
        public static string SrvOverride
        {
            get { return Helper.GetStringSetting("WELVALIA.SRVOverride", null, true); }
        }

        /// <summary>
        /// Gets the radius listen port.
        /// </summary>
        public static int RadiusListenPort
        {
            // The default of 1812 is the standard RADIUS authentication port.
            get { return Helper.GetIntegerSetting("RadiusListenPort", WELVALIAConstants.AlrilixDefaultRadiusPort, true); }
        }

        public static string RadiusListenIp
        {
            // The default "::" is the IPv6 unspecified address, meaning listen on all interfaces.
            get { return Helper.GetStringSetting(RadiusListenIpKey, "::", true); }
        }

        /// <summary>
        /// Gets the timeout which ALRILIX client should use for its operations
        /// </summary>
        public static TimeSpan AlrilixClientTimeout
        {
            get { return Helper.GetTimeSpanSetting(AlrilixClientTimeoutKey, WELVALIAConstants.ClientTimeout, true); }
        }

        /// <summary>
        /// Gets the timeout which ALRILIX client should use to normally open the connection
        /// </summary>
        public static TimeSpan AlrilixOpenTimeout
        {
            get { return Helper.GetTimeSpanSetting(AlrilixOpenTimeoutKey, WELVALIAConstants.OpenTimeout, true); }
        }

        /// <summary>
        /// Gets the integration mode override, which disables IDA passively on the EPT's level
        /// </summary>
        public static string IntegrationModeOverride
        {
            // The last argument here is false, unlike the earlier settings; the defaults of null
            // mean no override is applied.
            get { return Helper.GetStringSetting(IntegrationModeOverrideKey, null, false); }
        }

        /// <summary>
        /// Gets the integration mode override, which disables Profile Confidence Engine on the levels of RADIUS and Credential Depot.
        /// </summary>
        public static string AuthenticationServerAccessOverride
        {
            get { return Helper.GetStringSetting(AuthenticationServerAccessOverrideKey, null, false); }
        }
    }
}
