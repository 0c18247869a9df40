/*
 * Exposes application settings as static, read-only properties: domain account values, switches
 * that choose stubbed services, the endpoint security and exception-detail switches, and the
 * RADIUS listen address and port. Each getter passes its key and a default value to a Helper
 * reader, so the class keeps no state and properties can be read in any order. The defaults are
 * null for the domain and override texts, false for each stub switch and for exception details,
 * and true for endpoint security.
 */
using WELVALIA.Constants;
using WELVALIA.Utilities.Config;

namespace WELVALIA.Services.Connector
{
    /// <summary>
    /// Reads connection and stub switches from application settings. Each property reads the
    /// setting again on every access.
    /// </summary>
    public class BindingConfig
    {
        /// <summary>
        /// Keys for the statistics, setting, auth and licensing stub switches, each read with a
        /// default of false.
        /// </summary>
        private const string StatisticsServiceKey = @"StatisticsServiceStubbed";
        private const string SettingServiceKey = @"SettingServiceStubbed";
        private const string AuthServiceKey = @"AuthStubbed";
        private const string LicensingKey = @"LicensingStubbed";
        private const string EndpointSecurityEnabledKey = @"EndPointSecurityEnabled";
        private const string SendEndPointExceptionDetailsKey = @"SendEndPointExceptionDetails";
        private const string RadiusListenPortKey = @"RadiusListenPort";
        private const string RadiusListenIpKey = @"RadiusListenIp";

        /// <summary>
        /// This switch has its own key here, while SrvOverride takes its key from
        /// WELVALIAConstants.
        /// </summary>
        private const string SrvStubbedKey = @"SrvStubbed";

        /// <summary>
        /// The domain keys are read with a null default, so callers should expect null for these
        /// three properties.
        /// </summary>
        private const string DomainUsernameSettingKey = @"DomainUsername";
        private const string DomainPasswordSettingKey = @"DomainPassword";
        private const string DomainNameSettingKey = @"DomainName";

        public static string DomainName
        {
            get
            {
                return Helper.GetStringSetting(DomainNameSettingKey, null);
            }
        }

        public static string DomainUsername
        {
            get
            {
                return Helper.GetStringSetting(DomainUsernameSettingKey, null);
            }
        }

        public static string DomainPassword
        {
            get
            {
                return Helper.GetStringSetting(DomainPasswordSettingKey, null);
            }
        }

        /// <summary>
        /// Endpoint security is on when the setting is absent.
        /// </summary>
        public static bool EnableEndpointSecurity
        {
            get
            {
                return Helper.GetBooleanSetting(EndpointSecurityEnabledKey, true);
            }
        }

        /// <summary>
        /// Gets a value indicating when when the setting service should stubbed
        /// </summary>
        public static bool SettingServiceStubbed
        {
            get
            {
                return Helper.GetBooleanSetting(SettingServiceKey, false);
            }
        }

        public static bool AuthServiceStubbed
        {
            get
            {
                return Helper.GetBooleanSetting(AuthServiceKey, false);
            }
        }

        public static bool LicensingServiceStubbed
        {
            get
            {
                return Helper.GetBooleanSetting(LicensingKey, false);
            }
        }

        public static bool StatisticsServiceStubbed
        {
            get
            {
                return Helper.GetBooleanSetting(StatisticsServiceKey, false);
            }
        }

        public static string SrvOverride
        {
            get
            {
                // This is the only key in the class not declared as a local constant.
                return Helper.GetStringSetting(WELVALIAConstants.WELVALIAOverrideUriField, null);
            }
        }

        public static bool SrvStubbed
        {
            get
            {
                return Helper.GetBooleanSetting(SrvStubbedKey, false);
            }
        }

        /// <summary>
        /// Gets a value whether to send the exception deatils back to clients/plugins
        /// </summary>
        public static bool SendEndPointExceptionDetails
        {
            get
            {
                return Helper.GetBooleanSetting(SendEndPointExceptionDetailsKey, false);
            }
        }
        
        public static int RadiusListenPort
        {
            get
            {
                // The default port is the shared constant in WELVALIAConstants, so changing that
                // constant also changes this default.
                return Helper.GetIntegerSetting(RadiusListenPortKey, WELVALIAConstants.AlrilixDefaultRadiusPort);
            }
        }

        public static string RadiusListenIp
        {
            get
            {
                return Helper.GetStringSetting(RadiusListenIpKey, @"0.0.0.0");
            }
        }
    }
}
