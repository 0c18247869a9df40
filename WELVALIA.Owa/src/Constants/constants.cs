namespace WELVALIA.Constants
{
    using System;
    using System.IO;

    /// <summary>
    /// Contains constants related to the WELVALIA
    /// </summary>
    public static class WELVALIAConstants
    {
        /// <summary>
        /// OurFriendlyName
        /// </summary>
        public const String OurFriendlyName = @"SOLVEREN Secure Authentication";

        /// <summary>
        /// OurCodeName
        /// </summary>
        public const String OurCodeName = @"PELRORA";

        /// <summary>
        /// OurApplicationGuid
        /// </summary>
        public const String OurApplicationGuid = @"{BA5393F7-AEB1-4AC6-B759-1D824E61E442}";

        /// <summary>
        /// WELVALIASrvName
        /// </summary>
        public static readonly string WELVALIASrvName = string.Format("_{0}._tcp", OurCodeName.ToLowerInvariant());

        /// <summary>
        /// OurFriendlyAuditName
        /// </summary>
        public const String OurFriendlyAuditName = OurFriendlyName + @" Auditing";

        /// <summary>
        /// OurFriendlyManagementGroupName
        /// </summary>
        public const String OurFriendlyManagementGroupName = OurFriendlyName + @" Administrators Group";

        /// <summary>
        /// RadiusServiceFriendlyName
        /// </summary>
        public const String RadiusServiceFriendlyName = OurFriendlyName + @" RADIUS Service";

        /// <summary>
        /// Contains the formatted version of the message that should be displayed to a user to inform them how we expect them to login to VPN 
        /// </summary>
        public const string OurFormattedFriendlyVpnLoginMessage = "To complete your VPN login, enter your username and {0} as a password.";

        /// <summary>
        /// Contains the formatted version of the message that tells a user how to install the application
        /// </summary>
        public static readonly string OurFormattedProvisionSmsMessage = String.Format("To install {0}, click {{0}}", OurFriendlyName);

        /// <summary>
        /// Contains the name that we'll generate tokens with.
        /// </summary>
        public const String DefaultTokenName = @"Secure Login";

        /// <summary>
        /// The prefix that we use as the RDN for each value we write to the registry.
        /// </summary>
        public const String SettingsPrefix = OurCodeName;

        /// <summary>
        /// The dn of the Key that should be added to Active Directory to store the WELVALIA settings object
        /// </summary>
        public static readonly String SettingsObjectRdn = string.Format("OU={0}", OurFriendlyName);

        /// <summary>
        /// The dn of the container which holds the settings object for service discovery
        /// </summary>
        public const String SettingsObjectContainerRdn = "CN=Program Data";

        /// <summary>
        /// The number of tokens to look forward for
        /// </summary>
        public const Int32 OtpLookAheadWindow = 25;

        /// <summary>
        /// The number of minutes before a SMS OTP expires, subsequently attempting to use it for authentication will fail.
        /// </summary> 
        public const Int32 SmsOtpLifeSpanMinutes = 15;

        /// <summary>
        /// The minimum number of seconds between SMS OTPs being dispatched, any attempt before this period ends and it's dropped silently
        /// </summary>
        public const Int32 SmsOtpMinAgeSeconds = 30;

        /// <summary>
        /// The half life when using synchronisation
        /// </summary>
        public const Double OtpWindowFraction = .5;

        /// <summary>
        /// How many unsuccessful attempts before you get locked out.
        /// </summary>
        public const Int64 UnsuccessfulAttemptsBeforeLockout = 10;


        /// <summary>
        /// Gets or sets the local data folder
        /// </summary>
        public static readonly String LocalDataFolderLocation = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), OurFriendlyName);

        /// <summary>
        /// SettingsFileLocation
        /// </summary>
        public static readonly String SettingsFileLocation = Path.Combine(LocalDataFolderLocation, "settings.json");

        /// <summary>
        /// AlrilixDefaultRadiusIp
        /// </summary>
        public const String AlrilixDefaultRadiusIp = "0.0.0.0";

        /// <summary>
        /// AlrilixDefaultRadiusPort
        /// </summary>
        public const UInt16 AlrilixDefaultRadiusPort = 1812;

        /// <summary>
        /// AlrilixDefaultServicePort
        /// </summary>
        public const UInt16 AlrilixDefaultServicePort = 8000; //TCP/8000 - Enrollment and Auth API

        /// <summary>
        /// AlrilixDefaultAuthApiServicePort
        /// </summary>
        public const UInt16 AlrilixDefaultAuthApiServicePort = 8001;

        /// <summary>
        /// AlrilixDefaultAuthApiServiceSecure
        /// </summary>
        public const Boolean AlrilixDefaultAuthApiServiceSecure = true; //HTTPS/8001 - Auth API requires HTTPS and Certficate in the MY store to be secure, but can be run insecure

        /// <summary>
        /// The default API server URI to use in the Management Console, when talking to Provisioning Server.
        /// </summary>
        public const string DefaultProvisioningServerApiAddress = "https://alrilix.vendor.example/business/api/";

        /// <summary>
        /// DiscoveryServiceName
        /// </summary>
        public const string DiscoveryServiceName = @"DiscoveryService";

        /// <summary>
        /// WELVALIAAuthServiceName
        /// </summary>
        public const string WELVALIAAuthServiceName = @"AuthenticationService";


        /// <summary>
        /// WELVALIALicensingServiceName
        /// </summary>
        public const string WELVALIALicensingServiceName = @"LicensingService";

        /// <summary>
        /// WELVALIASettingsServiceName
        /// </summary>
        public const string WELVALIASettingsServiceName = @"SettingsService";

        /// <summary>
        /// WELVALIAStatisticsServiceName
        /// </summary>
        public const string WELVALIAStatisticsServiceName = @"StatisticsService";

        /// <summary>
        /// WELVALIANtlmProxyServiceName
        /// </summary>
        public const string WELVALIANtlmProxyServiceName = @"NtlmProxyService";

        /// <summary>
        /// The field used to hold the override URI in order to locate service endpoints
        /// </summary>
        public const string WELVALIAOverrideUriField = @"WELVALIA.SRVOverride";

        /// <summary>
        /// Names of the console tree nodes for API credentials and RADIUS servers.
        /// </summary>
        public const string ApiNodeName = "API Credentials";
        public const string RadiusNodeName = "RADIUS Servers";

        /// <summary>
        /// The name of the Active Directory group which contains the users that can contact the service when endpoint security is enabled
        /// </summary>
        public const string AlrilixEndpointSecurityAllowedGroup = @"AlrilixCoreAuthServices";
        /// <summary>
        /// Name of the group for the product's service accounts. Installer.ServicesGroupName refers
        /// to it.
        /// </summary>
        public const string AlrilixServicesGroupName = @"AlrilixServices";

        /// <summary>
        /// Service Principle Name Prefix to use when building up HTTP SPNs for SPN Mutual authentication between WELVALIA endpoints
        /// </summary>
        public const string WELVALIAEndpointSPNPrefix = OurCodeName;

        /// <summary>
        /// The length of time the license client should cache responses from the license server
        /// Default is 1 hour 
        /// </summary>
        public const int DefaultLicenseCacheValidityInSeconds = 3600;

        /// <summary>
        ///  The amount of time a license can expire for before the shutdown functionality kicks in (in days)
        /// </summary>
        public const int LicenseExpiryGracePeriodInDays = 7;

        /// <summary>
        /// The amount of time before a license expires to start reporting that it is nearly expiring (in days) 
        /// </summary>
        public const int LicenseExpiryWarningPeriodInDays = 30;

        /// <summary>
        /// The amount of time that an expired license has until the DateExpired authentication failure is sent (in minutes)
        /// </summary>
        public const int LicenseExpiryTimeBeforeShutdown = 30;

        /// <summary>
        /// Where the level of SMS credits is, and lower, warnings will start to be broadcast to the UI.
        /// </summary>
        public const int LicenseSmsCreditWarningLevel = 10;

        // 36642 is a top-level branch assigned by IANA
        private const string CyvaRiaOidPrefix = @"1.1.1.3.6.1.4.1.36642";

        // 36642.9 for ALRILIX (one level apart)
        public const string WelvaliaOidPrefix = CyvaRiaOidPrefix + @".9";

        // Custom Active Directory schema attributes
        public const string WelvaliaAuthDataAttribute = @"alrilixAuthenticationData";
        /// <summary>
        /// Custom directory attributes that record the last successful and failed authentication
        /// times.
        /// </summary>
        public const string WelvaliaLastSuccessDateAttribute = @"alrilixLastSuccessfulAuthentication";
        public const string WelvaliaLastFailedDateAttribute = @"alrilixLastFailedAuthentication";
        /// <summary>
        /// Standard directory attribute that holds account flags such as disabled.
        /// </summary>
        public const string UserAccountControlAttribute = @"userAccountControl";

        // Custom Active Directory schema classes
        public const string WelvaliaContainerClass = @"alrilixContainer";
        /// <summary>
        /// Auxiliary schema class added to user objects that use the product.
        /// </summary>
        public const string WelvaliaUserAuxiliaryClass = @"alrilixUser";
        public const string WelvaliaConfigurationDataAttribute = @"alrilixConfigurationData";
        public const string ActiveDirectoryAttributeForWelvaliaMobileNumber = @"mobile";
        /// <summary>
        /// Prefix for the service account names the product creates.
        /// </summary>
        public const string ServiceAccountUsernamePrefix = @"ALRILIXSrv_";
    }

    /// <summary>
    /// UI strings shown for authentication-method choices in the management console.
    /// </summary>
    public class Mmc
    {
        public const string CompoundUiString = "Compound (passwordOTP)";
        public const string SmsOrMobileUiString = "SMS or Mobile App";
    }

    /// <summary>
    /// Names and installer property keys shared with the installer. The group names point to the
    /// WELVALIAConstants values so both places stay in step.
    /// </summary>
    public class Installer
    {
        public const string WelvaliaServiceName = @"SOLVEREN Secure Authentication Core";
        public const string ServicesGroupName = WELVALIAConstants.AlrilixServicesGroupName;
        public const string CoreServicesGroupName = WELVALIAConstants.AlrilixEndpointSecurityAllowedGroup;
        public const string ManagementGroupName = @"ALRILIX Admins";

        public const string CoreServiceUsernameWixProperty = @"CORE_SERVICE_USERNAME";
        public const string CoreServicePasswordWixProperty = @"CORE_SERVICE_PASSWORD";
        public const string DomainDnWixProperty = @"DOMAIN_DN";
        public const string SchemaMasterWixProperty = @"SCHEMA_MASTER";

        public const string UserClassCN = "CN=Users";
        public const string User = "User";
        public const string AdminSdHolderRdn = @"CN=AdminSDHolder,CN=System";
    }

    public class Aduc
    {
        public const string PropertySheetName = WELVALIAConstants.OurFriendlyName;
    }
}
