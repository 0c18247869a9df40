/*
 * Exposes the Windows service's settings as static read-only properties. Each property reads one
 * configuration key through Utilities.Config.Helper on every access and falls back to a default,
 * either written inline or taken from the constants class. No property has a backing field, so
 * every read goes back to the helper. Port settings are narrowed to ushort by ConvertPort. The
 * provisioning proxy password and the database connection string go through DecryptKeyIfNeeded,
 * which decrypts only for keys that AlrilixConfigKeys reports as secured. Key names are private
 * constants, except the two service port keys, which are literals in their getters.
 */
using System;
using WELVALIA.Constants;
using WELVALIA.Utilities;

namespace WELVALIA.Core.WindowsService
{
    public class BindingConfig
    {
        /// <summary>
        /// The constant values are the exact names looked up in configuration, so changing a value
        /// changes which setting is read. DecryptKeyIfNeeded passes the same key to
        /// AlrilixConfigKeys.IsSecured, so the secured check is made against the new name too.
        /// </summary>
        private const string LicHandlerStubbedKey = "LicHandlerStubbed";
        private const string ProvStubbedKey = "ProvStubbed";
        private const string PushProvTypeKey = "PushProvType";
        private const string ProvisioningApiAddressKey = "ProvisioningApiAddress";
        private const string PushProvisioningApiAddressKey = "PushProvisioningApiAddress";

        /// <summary>
        /// The proxy getters are independent of one another: ProvisioningProxyEnabled gates none of
        /// the other four, which return their configured values or defaults whatever the flag says.
        /// </summary>
        private const string ProvisioningProxyEnabledKey = "ProvisioningProxyEnabled";
        private const string ProvisioningProxyServerKey = "ProvisioningProxyServer";
        private const string ProvisioningProxyPortKey = "ProvisioningProxyPort";
        private const string ProvisioningProxyUserKey = "ProvisioningProxyUser";
        private const string ProvisioningProxyPasswordKey = "ProvisioningProxyPassword";

        private const string VersionCheckProductAddressKey = "VersionCheckProductAddress";
        private const string VersionCheckMetadataAddressKey = "VersionCheckMetadataAddress";
        private const string ECP3AddressKey = "ECP3Address";
        private const string ECP3PortKey = "ECP3Port";
        private const string ECP3CertPathKey = "ECP3CertPath";

        private const string SendEndPointExceptionDetailsKey = "SendEndPointExceptionDetails";
                    
        private const string DomainUsernameSettingKey = "DomainUsername";
        private const string DomainPasswordSettingKey = "DomainPassword";
        private const string DomainNameSettingKey = "DomainName";
        private const string DomainControllersSettingKey = "DomainControllers";
        private const string DefaultRealmCategorySettingKey = "DefaultRealmCategory";
        private const string DefaultRealmIdSettingKey = "DefaultRealmId";
        private const string DefaultRealmNameSettingKey = "DefaultRealmName";
        private const string StaticAuthenticationStubbedKey = "StaticAuthStubbed";

        private const string UseAdStorageObfuscationKey = "UseAdStorageObfuscation";

        private const string AlrilixAuthApiServicePortKey_NoSecure = "AlrilixAuthApiServicePort_NoSecure";
        private const string AlrilixServiceIdleTimeoutKey = "AlrilixServiceIdleTimeout";

        private const string AlrilixMaxSessionsKey = "AlrilixMaxSessions";
        private const string AlrilixMaxCallsKey = "AlrilixMaxCalls";
        private const string AlrilixMaxThreadsKey = "AlrilixMaxThreads";
        private const string AlrilixMinThreadsKey = "AlrilixMinThreads";

        private const string AlrilixUserStorageCachingEnabledKey = "AlrilixUserStorageCachingEnabled";

        private const string FIDOMetadataServiceAccessTokenKey = "FIDOMetadataServiceAccessToken";

        private const string FIDOAttestationTypeKey = "FIDOAttestationType";

        private const string SendStatisticsKey = "SendStatistics";

        /// <summary>
        /// This stub switch, LicenseHandlerStubbed and ProvisioningServiceStubbed all default to
        /// false, so each stays off unless its key is explicitly set to true.
        /// </summary>
        public static bool StaticAuthenticationStubbed
        {
            get { return Utilities.Config.Helper.GetBooleanSetting(StaticAuthenticationStubbedKey, false); }   
        }

        /// <summary>
        /// Domain and realm strings default to null when their key is absent, whereas the proxy
        /// strings default to an empty string, so callers of these getters must handle null.
        /// </summary>
        public static string DomainName
        {
            get { return Utilities.Config.Helper.GetStringSetting(DomainNameSettingKey, null); }
        }

        public static string DomainUsername
        {
            get { return Utilities.Config.Helper.GetStringSetting(DomainUsernameSettingKey, null); }
        }

        public static string DomainPassword
        {
            get { return Utilities.Config.Helper.GetStringSetting(DomainPasswordSettingKey, null); }
        }

        public static string DomainControllers
        {
            get { return Utilities.Config.Helper.GetStringSetting(DomainControllersSettingKey, null); }
        }

        public static string DefaultRealmCategory
        {
            get { return Utilities.Config.Helper.GetStringSetting(DefaultRealmCategorySettingKey, null); }
        }
        public static string DefaultRealmId
        {
            get { return Utilities.Config.Helper.GetStringSetting(DefaultRealmIdSettingKey, null); }
        }
        public static string DefaultRealmName
        {
            get { return Utilities.Config.Helper.GetStringSetting(DefaultRealmNameSettingKey, null); }
        }

        public static bool LicenseHandlerStubbed
        {
            get { return Utilities.Config.Helper.GetBooleanSetting(LicHandlerStubbedKey, false); }
            
        }

        public static bool ProvisioningServiceStubbed 
        {
            get { return Utilities.Config.Helper.GetBooleanSetting(ProvStubbedKey, false); }
        }

        public static string PushProvisioningServiceType
        {
            // An absent key yields the text "prod"; the value is returned as read and is not
            // checked against any set of allowed types.
            get { return Utilities.Config.Helper.GetStringSetting(PushProvTypeKey, "prod"); }
            
        }

        public static string ProvisioningApiAddress
        {
            // ProvisioningApiAddress and PushProvisioningApiAddress share the same default, so the
            // two differ only when at least one of the keys is set.
            get { return Utilities.Config.Helper.GetStringSetting(ProvisioningApiAddressKey, "https://auth.vendor.example/thrift/api/"); }
        }

        public static bool ProvisioningProxyEnabled
        {
            get { return Utilities.Config.Helper.GetBooleanSetting(ProvisioningProxyEnabledKey, false); }
        }

        public static string ProvisioningProxyServer
        {
            get { return Utilities.Config.Helper.GetStringSetting(ProvisioningProxyServerKey, ""); }
        }

        public static int ProvisioningProxyPort
        {
            // An absent port yields 0; unlike the service ports, this int is returned as read,
            // without going through ConvertPort.
            get { return Utilities.Config.Helper.GetIntegerSetting(ProvisioningProxyPortKey, 0); }
        }

        public static string ProvisioningProxyUser
        {
            get { return Utilities.Config.Helper.GetStringSetting(ProvisioningProxyUserKey, ""); }
        }

        public static string ProvisioningProxyPassword
        {
            // Because the default is an empty string, an unset password comes back as "" from
            // DecryptKeyIfNeeded without any decryption attempt.
            get { return DecryptKeyIfNeeded(ProvisioningProxyPasswordKey, Utilities.Config.Helper.GetStringSetting(ProvisioningProxyPasswordKey, "")); }
        }

        public static string PushProvisioningApiAddress
        {
            get { return Utilities.Config.Helper.GetStringSetting(PushProvisioningApiAddressKey, "https://auth.vendor.example/thrift/api/"); }
        }

        public static string VersionCheckProductAddress
        {
            get { return Utilities.Config.Helper.GetStringSetting(VersionCheckProductAddressKey, "https://repository.vendor.example/v1/com/vendor/apps/business/alrilix/windows"); }
        }

        public static string ECP3Address
        {
            get { return Utilities.Config.Helper.GetStringSetting(ECP3AddressKey, "ecp.vendor.example"); }
        }

        public static int ECP3Port
        {
            // Defaults to 443 when the key is absent, and is returned as an int rather than
            // narrowed through ConvertPort.
            get { return Utilities.Config.Helper.GetIntegerSetting(ECP3PortKey, 443); }
        }

        public static string ECP3CertPath
        {
            // An absent certificate path yields an empty string, not null.
            get { return Utilities.Config.Helper.GetStringSetting(ECP3CertPathKey, ""); }
        }

        public static string VersionCheckMetadataAddress
        {
            get { return Utilities.Config.Helper.GetStringSetting(VersionCheckMetadataAddressKey, "https://repository.vendor.example/v1/com/vendor/apps/business/alrilix/windows/metadata3"); }
        }
        
        public static bool SendEndPointExceptionDetails
        {
            get { return Utilities.Config.Helper.GetBooleanSetting(SendEndPointExceptionDetailsKey, false); }
        }

        public static bool UseAdStorageObfuscation
        {
            // Defaults to true, so this is on unless the key is explicitly set to false. The same
            // holds for AlrilixUserStorageCachingEnabled, SendStatistics, UseStorageCache and
            // DoAdReplication.
            get { return Utilities.Config.Helper.GetBooleanSetting(UseAdStorageObfuscationKey, true); }
        }


        public static ushort AlrilixServicePort
        {
            // The key is an inline literal rather than a constant. Both the default from the
            // constants class and any configured value pass through ConvertPort before being
            // returned as ushort.
            get { return ConvertPort(Utilities.Config.Helper.GetIntegerSetting("AlrilixServicePort", WELVALIAConstants.AlrilixDefaultServicePort)); }
            
        }

        public static ushort AlrilixAuthApiServicePort
        {
            get { return ConvertPort(Utilities.Config.Helper.GetIntegerSetting("AlrilixAuthApiServicePort", WELVALIAConstants.AlrilixDefaultAuthApiServicePort)); }
        }

        public static ushort AlrilixAuthApiServicePort_NoSecure
        {
            get { return ConvertPort(Utilities.Config.Helper.GetIntegerSetting(AlrilixAuthApiServicePortKey_NoSecure, WELVALIAConstants.AlrilixDefaultAuthApiServicePort_NoSecure)); }
        }

        public static System.TimeSpan AlrilixServiceIdleTimeout
        {
            get
            { 
                // The fallback comes from WELVALIAConstants.ServiceIdleTimeout when
                // AlrilixServiceIdleTimeout is missing.
                return Utilities.Config.Helper.GetTimeSpanSetting(AlrilixServiceIdleTimeoutKey, WELVALIAConstants.ServiceIdleTimeout);
            }
        }


        /// <summary>
        /// Each limit yields -1 when its key is absent, a value distinct from any non-negative
        /// configured count. The number is returned without range checks.
        /// </summary>
        public static int AlrilixMaxSessions
        {
            get { return Utilities.Config.Helper.GetIntegerSetting(AlrilixMaxSessionsKey, -1); }
        }
        public static int AlrilixMaxCalls
        {
            get { return Utilities.Config.Helper.GetIntegerSetting(AlrilixMaxCallsKey, -1); }
        }
        public static int AlrilixMaxThreads
        {
            get { return Utilities.Config.Helper.GetIntegerSetting(AlrilixMaxThreadsKey, -1); }
        }
        public static int AlrilixMinThreads
        {
            get { return Utilities.Config.Helper.GetIntegerSetting(AlrilixMinThreadsKey, -1); }
        }

        public static bool AlrilixUserStorageCachingEnabled
        {
            get { return Utilities.Config.Helper.GetBooleanSetting(AlrilixUserStorageCachingEnabledKey, true); }
        }

        public static string FIDOMetadataServiceAccessToken
        {
            // Both FIDO settings default to null when their key is absent.
            get { return Utilities.Config.Helper.GetStringSetting(FIDOMetadataServiceAccessTokenKey, null); }
        }

        public static string FIDOAttestationType
        {
            get { return Utilities.Config.Helper.GetStringSetting(FIDOAttestationTypeKey, null); }
        }

        /// <summary>
        /// IntegrationModeOverrideKey is declared further down the class; a const field can be used
        /// anywhere in its class regardless of declaration order.
        /// </summary>
        public static string IntegrationModeOverride
        {
            get { return Utilities.Config.Helper.GetStringSetting(IntegrationModeOverrideKey, null, false); }
        }

        /// <summary>
        /// Decrypts a value only when AlrilixConfigKeys marks its key as secured. Null or empty values
        /// are returned untouched before that check, so an unset secret never reaches the
        /// decryptor.
        /// </summary>
        private static string DecryptKeyIfNeeded(string key, string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            // Only the key name decides; the value itself is not inspected. A value stored in
            // plain text under a secured key is therefore still handed to the decryptor, and any
            // exception the decryptor throws reaches the property's caller.
            if (AlrilixConfigKeys.IsSecured(key))
                return CryptoHelper.DecryptStringFromStringWithIV_Aes(value);
               
            return value;
        }

        /// <summary>
        /// Narrows a port number from the int the helper returns to the ushort the port properties
        /// expose. An exception raised by the cast is rethrown with the port in its message.
        /// </summary>
        private static ushort ConvertPort(int port)
        {
            try
            {
                return (ushort)port;
            }
            catch (Exception x)
            {
                // The new exception is a plain Exception carrying the original as InnerException,
                // so a caller catching a more specific type will not match it.
                throw new Exception("Invalid port: " + port, x);
            }
        }
        private const string IntegrationModeOverrideKey = "IntegrationModeOverride";
        private const string UseStorageCacheKey = "UseStorageCache";
        private const string DbTypeKey = "DbType";
        private const string DbConnectionStringKey = "DbConnectionString";
        private const string DoAdReplicationKey = "AdReplication";
        private const string WaitingForDatabaseSecondsKey = "WaitingForDatabaseSeconds";
        private const string PushSignatureLifetimeIntervalFromRadiusKey = "PushSignatureLifetimeIntervalFromRadius";
        private const string DisableCertificateRevocationCheckForSmtpKey = "DisableCertificateRevocationCheckForSmtp";
        public static bool SendStatistics
        {
            get {
            	return Utilities.Config.Helper.GetBooleanSetting(SendStatisticsKey, true);
            }
        }

        public static bool UseStorageCache
        {
			get
			{
                return Utilities.Config.Helper.GetBooleanSetting(UseStorageCacheKey, true);
			}
        }

        public static string DbType
        {
            get
            {
                // An absent key yields "sqlite"; the text is returned as read, with no check of
                // its case or spelling.
                return Utilities.Config.Helper.GetStringSetting(DbTypeKey, "sqlite");
            }
        }

        public static string DbConnectionString
        {
            get
            {
                // The null default means an unset connection string comes back as null rather than
                // as an empty string.
                return DecryptKeyIfNeeded(DbConnectionStringKey, Utilities.Config.Helper.GetStringSetting(DbConnectionStringKey, null)); 
            }
        }

        public static bool DoAdReplication
        {
            get
            {
                return Utilities.Config.Helper.GetBooleanSetting(DoAdReplicationKey, true);
            }
        }

        public static int WaitingForDatabaseSeconds
		{
			get {
				// The fallback is taken from the constants class; a configured value, including 0
				// or a negative number, is returned unchanged.
				return Utilities.Config.Helper.GetIntegerSetting(WaitingForDatabaseSecondsKey, WELVALIAConstants.DefaultWaitingForDatabaseSeconds);
			}
		}

        public static int PushSignatureLifetimeIntervalFromRadius
        {
            get
            {
                // Both an absent key and an explicit 0 select the constant. For example, 0 yields
                // WELVALIAConstants.PushSignatureLifetimeInterval, while 30 yields 30. Zero can
                // therefore never be configured as the interval itself.
                var val = Utilities.Config.Helper.GetIntegerSetting(PushSignatureLifetimeIntervalFromRadiusKey, 0);
                // Only exactly 0 is replaced; a negative configured value such as -5 is returned
                // as -5.
                return val == 0 ? WELVALIAConstants.PushSignatureLifetimeInterval : val;
            }
        }

        public static bool DisableCertificateRevocationCheckForSmtp
        {
            get
            {
                return Utilities.Config.Helper.GetBooleanSetting(DisableCertificateRevocationCheckForSmtpKey, false);
            }
        }


        private const string ExcludedServiceAccountNamesKey = "ExcludedServiceAccountNames";
        private const string ExcludedServiceAccountNamePrefixesKey = "ExcludedServiceAccountNamePrefixes";
        public static string ExcludedServiceAccountNames
        {
            get
            {
                // The null-conditional Trim keeps an absent key as null and strips only outer
                // whitespace: "  a, b  " becomes "a, b" with its inner space kept, and an
                // all-blank value becomes the empty string. The list is not split here.
                return Utilities.Config.Helper.GetStringSetting(ExcludedServiceAccountNamesKey, null, false)?.Trim();
            }
        }
        public static string ExcludedServiceAccountNamePrefixes
        {
            get
            {
                // Trimmed the same way as ExcludedServiceAccountNames: null stays null and "\tpre_
                // " becomes "pre_".
                return Utilities.Config.Helper.GetStringSetting(ExcludedServiceAccountNamePrefixesKey, null, false)?.Trim();
            }
        }
    }
}
