/*
 * Names of configuration settings, mostly lowercase snake_case, with a few PascalCase entries such
 * as Servers and LocalUserUsage. Because each is const, the string is compiled into every assembly
 * that references it, so editing a value needs those assemblies rebuilt, and any data saved under
 * the old string will no longer match it.
 */
namespace WELVALIA.Constants
{
    public static class SettingsKeys
    {
        public const string CredentialProviderMachines = "credential_provider_machines";
        public const string Servers = "Servers";
        public const string IisFilterEnvironments = "iis_filter_environments";
        public const string AdfsAdapterMachines = "adfs_adapter_machines";
        public const string OwaAllowNon2FaUsers = "AllowNon2FaUsers";
        public const string StoredLicenseInformation = "StoredLicenseInformation";
        public const string LocalUserUsage = "LocalUserUsage";
        /// <summary>
        /// Value strings differ from member names here: both licensing timer keys begin TimeThat,
        /// not Licensing.
        /// </summary>
        public const string LicensingUserLimitTimerSetting = "TimeThatUserLimitWasExceeded";
        public const string LicensingAlrilixFeatureOffTimerSetting = "TimeThatAlrilixFeatureWasSwitchedOff";
        public const string ApiConsumers = "api_consumers";
        public const string ApiEnabled = "api_enabled";
        public const string Invitations = "invitations";
        public const string HardTokensEnabled = "hard_tokens_enabled";
        public const string SelfEnrollmentEnabled = "self_enrollment_enabled";
        public const string DefaultUserConfig = "default_user_config";
        public const string JwtKey = "jwt_key";
        public const string MobileAppTokenName = "mobile_app_token_name";
        public const string MobileNumberAttribute = "mobile_number_attribute";
        public const string EmailAttribute = "email_attribute";
        public const string DisplaynameAttribute = "displayname_attribute";
        public const string MobileAppBiometricsAllowed = "mobile_app_biometrics_allowed";
        public const string MobileAppPinEnforced = "mobile_app_pin_enforced";
        public const string MobileAppIpConfirmationEnforced = "mobile_app_ip_confirmation_enforced";
        public const string WhitelistIpList = "whitelist_ip_list";
        public const string WhitelistEnabled = "whitelist_enabled_list";
        public const string PerComponentTypeWhitelistEnabled = "per_component_type_whitelist_enabled";
        public const string WhitelistComponentList = "whitelist_component_list";
        /// <summary>
        /// delivery, notifications and smtp are single-word keys with no prefix grouping them.
        /// </summary>
        public const string Delivery = "delivery";
        public const string Notifications = "notifications";
        public const string SMTP = "smtp";
        public const string SafeModeEnabled = "safe_mode_enabled";
        public const string ScreenLockEnabled = "screen_lock_enabled";
        public const string UACEnabled = "uac_enabled";
        public const string OfflineMode = "offline_mode";
        public const string OfflineOtpsCountSetting = "offline_otps_count";
        public const string AllowWithNotPossibleCredentials = "offline_sms_disabled";
        public const string Reports = "reports";
        /// <summary>
        /// fido and fido_origin_local both start with fido, so prefix searches over keys pick up
        /// both.
        /// </summary>
        public const string FIDO = "fido";
        public const string FidoOrigin_Local = "fido_origin_local";
        /// <summary>
        /// Statistics keys: only the first three carry a statistics_ prefix; the four frame keys
        /// start with start2fa_ and name second, minute, hour and day spans.
        /// </summary>
        public const string StatisticsLastSend = "statistics_last_send";
        public const string StatisticsScheduledTime = "statistics_scheduled_time";
        public const string StatisticsCoreId = "statistics_core_id";
        public const string StatisticsStart2FaSecondFrame = "start2fa_second_frame";
        public const string StatisticsStart2FaMinuteFrame = "start2fa_minute_frame";
        public const string StatisticsStart2FaHourFrame = "start2fa_hour_frame";
        public const string StatisticsStart2FaDayFrame = "start2fa_day_frame";
        /// <summary>
        /// External endpoint settings share the external_ prefix: URL, certificate hash and expiry,
        /// and a flag whose key reads no_include_internal.
        /// </summary>
        public const string ExternalUrl = "external_url";
        public const string ExternalCertificateHash = "external_certificate_hash";
        public const string ExternalCertificateExpiration = "external_certificate_expiration";
        public const string ExternalNoIncludeInternal = "external_no_include_internal";
    }
}
