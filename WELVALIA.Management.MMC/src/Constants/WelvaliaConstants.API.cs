/*
 * Central store of names, paths, limits and timings used across the program: realm types, OTP
 * values, IIS filter identifiers, directory schema names, local file locations, service, pipe and
 * group names, installer property names and licensing periods. Most members are const strings or
 * numbers folded in at compile time. Values that need a runtime call (String.Format, Path.Combine,
 * ToLowerInvariant, Environment.GetFolderPath, new String) are static readonly and are set once
 * during type initialization, often from other readonly fields, so their order of declaration
 * matters. WELVALIAConstants is split into four partial parts here, and the later parts read paths
 * defined in the first. Some texts appear as separate literals in more than one class and have to
 * be kept in step by hand.
 */
using System.Runtime.CompilerServices;
using System;

namespace WELVALIA.Constants {

  /// <summary>
  /// The two realm-type strings are consts, so they work in switch cases and attributes; All is a
  /// runtime array holding exactly those two, System first, and a new realm type is not in All
  /// unless it is added to that array.
  /// </summary>
  public static class RealmTypes {
    public const string System = "system";
    public const string Auth = "auth";
    public static readonly string[] All = new [] { System, Auth };
  }

  public static class OtpGeneration {
    /// <summary>
    /// Twenty-five six-digit strings in ascending order; they are kept as text so leading zeros, as
    /// in the first two entries, survive, whereas a value parsed to an integer would lose them.
    /// </summary>
    public static readonly String[] BlacklistedOtps = new [] { "012776", "062152", "146515", "199597", "211566", "294112", "318104", "318219", "333775", "350639", "520255", "529385", "580973", "628704", "639223", "647934", "656463", "688305", "701373", "754578", "758472", "763819", "886851", "938451", "984282" };
  }

  /// <summary>
  /// TwoFactorModuleTypeName and AssetsHandlerTypeName are namespace-qualified type names,
  /// TwoFactorAssemblyName names their assembly, and PublicKeyToken completes the identity of that
  /// assembly.
  /// </summary>
  public static class IISFilterConstants
  {
    /// <summary>
    /// PathPrefix is also the base of AssetsHandlerPath below, so renaming it moves that wildcard
    /// path as well.
    /// </summary>
    public const string PathPrefix = "__alrilixInternalContent";
    public const string TwoFactorModuleTypeName = "WELVALIA.IISFilter.TwoFactorModule";
    public const string AssetsHandlerTypeName = "WELVALIA.IISFilter.Assets.AlrilixHttpHandlerFactory";
    public const string TwoFactorAssemblyName = "WELVALIA.IISFilter";
    public const string AssetsHandlerNameAttribute = "AlrilixAssetsHandler";
    /// <summary>
    /// Must match the signing key of the WELVALIA.IISFilter assembly, or the type names above will not
    /// resolve.
    /// </summary>
    public const string PublicKeyToken = "7cbe403b0553565b";
    /// <summary>
    /// A separate literal whose text starts with the same word as WELVALIAConstants.OurCodeName;
    /// changing OurCodeName leaves this cookie name as it is.
    /// </summary>
    public const string StorageCustomSessionCookieName = "ESETSECAUTH_data"; // Custom session cookie name
    public const string CurrentSiteUrlPlaceholder = "ALRILIX_CURRENT_SITE_URL"; // Current site URL placeholder
    public static string[] AlrilixFileNames = new[] { "Asset", "Otp", "WebLoginScreenActions" };
    /// <summary>
    /// Evaluates to "__alrilixInternalContent*", a wildcard that matches every path under the internal
    /// prefix.
    /// </summary>
    public static string AssetsHandlerPath = $"{PathPrefix}*";
  }

  public static partial class WELVALIAConstants {

    /// <summary>
    /// OurFormattedProvisionSmsMessage and SettingsObjectRdn, and through it every storage DN,
    /// embed this text, so a change here reaches all of them; OurRegistryKey and the other friendly
    /// names that repeat its words are separate literals and do not follow.
    /// </summary>
    public const String OurFriendlyName = "SOLVEREN Secure Authentication";
    public const String CopyrightYear = "2026";
    public const String OurFriendlyNameShort = "ALRILIX";
    /// <summary>
    /// The doubled braces escape the placeholder: with OurFriendlyName put into {0}, the result is
    /// "To install &lt;OurFriendlyName&gt;, click {0}", itself a format string whose single {0} is
    /// still open.
    /// </summary>
    public static readonly string OurFormattedProvisionSmsMessage = String.Format("To install {0}, click {{0}}", OurFriendlyName);
    /// <summary>
    /// The first offline sync interval, 10 minutes, is a sixth of the regular 60-minute interval.
    /// </summary>
    public static readonly TimeSpan OfflineAutoSyncFirstInterval = TimeSpan.FromMinutes(10);
    public static readonly TimeSpan OfflineAutoSyncInterval = TimeSpan.FromMinutes(60);
    public static readonly Int32 PushSignatureLifetimeInterval = 150;
    /// <summary>
    /// Ten days, that is 864000 seconds.
    /// </summary>
    public static readonly TimeSpan AlrilixTimeBasedSync_MaxResyncTime = TimeSpan.FromDays(10);
    /// <summary>
    /// These five friendly storage names are the OU names that the storage Rdn and Dn fields below
    /// are built from.
    /// </summary>
    public const String OurFriendlyTokenStorageName = "Hard Token Storage";
    public const String OurFriendlyMRKStorageName = "Master Recovery Key Storage";
    public const String OurFriendlyOCSStorageName = "Offline Cache State Storage";
    public const String OurFriendlyRealmStorageName = "Realm Storage";
    public const String OurFriendlyCustomUserStorageName = "User Storage";
    /// <summary>
    /// SettingsPrefix, WELVALIASrvName and the OwaConstants names are built from OurCodeName;
    /// WELVALIAEndpointSPNPrefix holds the same text as a separate literal and does not follow it.
    /// </summary>
    public const String OurCodeName = "ESETSECAUTH";
    public const String CoreServerCertificateName = "ALRILIX Authentication Server";
    public const String IdentityProviderCertificateName = "ALRILIX Identity Provider Connector";
    public const String OldApiCertificateName = "SOLVEREN Secure Authentication API";
    public const String OurRegistryKeyPath = "Software";
    public const String OurRegistryKeyBase = "SOLVEREN";
    public const String OurRegistryKey = "SOLVEREN Secure Authentication";
    /// <summary>
    /// A separate literal equal to OurRegistryKeyPath, OurRegistryKeyBase and OurRegistryKey joined
    /// by backslashes (each doubled backslash in the literal is one backslash); it is not built
    /// from them, so editing one of the three parts leaves this full path unchanged.
    /// </summary>
    public const String OurRegistryKeyFull = "Software\\SOLVEREN\\SOLVEREN Secure Authentication";
    public const String RegValue_RegistrationSuppressedAdfs = "registration_suppressed_adfs";
    /// <summary>
    /// GUID text in braces; as a const string it is never parsed here, and Guid.Parse accepts this
    /// braced form.
    /// </summary>
    public const String OurApplicationGuid = "{BA5393F7-AEB1-4AC6-B759-1D824E61E442}";
    public const String OurFriendlyAuditName = "SOLVEREN Secure Authentication Auditing";
    public const String OurFriendlyManagementGroupName = "SOLVEREN Secure Authentication Administrators Group";
    public const String RadiusServiceFriendlyName = "SOLVEREN Secure Authentication RADIUS Service";
    /// <summary>
    /// Each of these three messages is a composite format string with one {0} slot and no other
    /// placeholder.
    /// </summary>
    public const string OurFormattedFriendlyDefaultLoginMessage = "Your OTP is {0}.";
    public const string OurFormattedFriendlyVpnLoginMessage = "To complete your VPN login, enter your username and {0} as a password.";
    public const string OurFormattedFriendlySmsOtpRequestMessage = "Your OTP is {0}. You may use it during your next login.";
    public const String DefaultTokenName = "Your Company";
    /// <summary>
    /// A const alias of OurCodeName, so it always holds the same text.
    /// </summary>
    public const String SettingsPrefix = OurCodeName;
    /// <summary>
    /// HardTokenResyncLookAheadWindow (10000) is 400 times this window of 25.
    /// </summary>
    public const int OtpLookAheadWindow = 25;
    /// <summary>
    /// The default count equals OfflineOtpsCountMin, so the default sits at the bottom of the 20 to
    /// 1000 range; OfflineOtpsWarningLimit (10) lies below that minimum.
    /// </summary>
    public const int OfflineOtpsCount = 20;
    public const int OfflineOtpsCountMax = 1000;
    public const int OfflineOtpsCountMin = 20;
    /// <summary>
    /// Feeds MAX_ITEMS_IN_OBJECT_GRAPH_2100: 2100 × 65536 = 137,625,600, well inside Int32. An int
    /// const product that overflows is a compile-time error, so this limit cannot go above 32767,
    /// since 32768 × 65536 = 2^31.
    /// </summary>
    public const int SyncMethodsMaxObjectLimit = 2100;
    /// <summary>
    /// Serializer limit of the sync methods: SyncMethodsMaxObjectLimit objects, each with the default limit of 65536 items.
    /// </summary>
    public const int MAX_ITEMS_IN_OBJECT_GRAPH_2100 = SyncMethodsMaxObjectLimit * 65536;
    public const int OfflineOtpsWarningLimit = 10; // warn when less than 10 otps remain
    public const int HardTokenResyncLookAheadWindow = 10000;
    /// <summary>
    /// The 30-second minimum age has to stay below this 15-minute (900-second) lifespan; at 900 or
    /// more, no moment would be both old enough and still alive.
    /// </summary>
    public const int AlrilixDefaultSmsOtpLifeSpanMinutes = 15; // Time during which OTP is valid
    public const int AlrilixDefaultSmsOtpMinAgeSeconds = 30; // Time after which OTP is valid (and thus can be used by user), prior to that, it cannot be used to login, though input field is displayed to user
    /// <summary>
    /// The soft tolerances are 15 seconds each way; the hard ones are 130 back and 120 forward, so
    /// the hard window is not symmetric and spans 250 seconds in all, against 30 for the soft pair.
    /// </summary>
    public const int AlrilixDefaultTimeBasedToleranceSeconds_Soft_Backward = 15;
    public const int AlrilixDefaultTimeBasedToleranceSeconds_Soft_Forward = 15;
    public const int AlrilixDefaultTimeBasedToleranceSeconds_Hard_Backward = 130;
    public const int AlrilixDefaultTimeBasedToleranceSeconds_Hard_Forward = 120;
    public const int AlrilixTimeBasedSync_AverageOtpAppearToSubmitDurationSeconds = 10; // Approximately 10 seconds is duration between when OTP is shown in Login To ALRILIX page and Authentication Request is issued
    public const int AlrilixDefaultSmsOtpWindowPercentage = 50;
    /// <summary>
    /// Declared long rather than int; comparisons with int counters still compile through implicit
    /// widening.
    /// </summary>
    public const long UnsuccessfulAttemptsBeforeLockout = 10;
    public const String AlrilixDefaultRadiusIp = "::"; // '::' includes IPv6, while '0.0.0.0' only includes IPv4
    /// <summary>
    /// 1812 is the standard RADIUS authentication port; UInt16 holds each of these ports to 0
    /// through 65535 at compile time.
    /// </summary>
    public const UInt16 AlrilixDefaultRadiusPort = 1812;
    public const UInt16 AlrilixDefaultServicePort = 8000;
    public const UInt16 AlrilixDefaultAuthApiServicePort = 8001;
    public const UInt16 AlrilixDefaultAuthApiServicePort_NoSecure = 8002;
    /// <summary>
    /// 9200 is the default HTTP port of Elasticsearch.
    /// </summary>
    public const UInt16 ElasticsearchDefaultPort = 9200;
    public const String ApiServiceName_Public = "ApiService_Public";
    public const String ApiServiceName_Authentication = "ApiService_Authentication";
    public const String ApiServiceName_Management = "ApiService_Management";
    public const String ApiServiceName_FidoConformance = "ApiServiceName_FidoConformance";
    public const String DiscoveryServiceName = "DiscoveryService";
    public const String WELVALIAAuthServiceName = "AuthenticationService";
    public const String WELVALIAUserAuthServiceName = "UserAuthenticationService";
    public const String WELVALIAOfflineAuthServiceName = "OfflineAuthenticationService";
    public const String WELVALIASystemManagementServiceName = "SystemManagementService";
    public const String WELVALIAHardTokenManagementServiceName = "HardTokenManagementService";
    public const String WELVALIAMrkManagementServiceName = "MrkManagementService";
    public const String WELVALIALicensingServiceName = "LicensingService";
    public const String WELVALIASettingsServiceName = "SettingsService";
    public const String WELVALIAStatisticsServiceName = "StatisticsService";
    public const String WELVALIAComponentSettingsServiceName = "ComponentSettingsService";
    public const String WELVALIAInvitationServiceName = "InvitationService";
    public const String WELVALIAProductVersionServiceName = "ProductVersionService";
    public const String WELVALIANtlmProxyServiceName = "NtlmProxyService";
    public const String WELVALIARealmManagementServiceName = "RealmManagementService";
    /// <summary>
    /// Built at runtime because ToLowerInvariant is a method call; the result is "_" plus the
    /// lowercased OurCodeName plus "._tcp", the service-and-protocol form of a DNS SRV name.
    /// </summary>
    public static readonly String WELVALIASrvName = String.Format("_{0}._tcp", OurCodeName.ToLowerInvariant());
    public const String WELVALIAOverrideUriField = "WELVALIA.SRVOverride";
    /// <summary>
    /// These three group names hold the same text as Installer.CoreServicesGroupName,
    /// Installer.ServicesGroupName and Installer.ManagementGroupName, but as separate literals; a
    /// rename has to be made in both classes for them to keep naming the same group.
    /// </summary>
    public const String AlrilixEndpointSecurityAllowedGroup = "AlrilixCoreAuthServices";
    public const String AlrilixServicesGroupName = "AlrilixServices";
    public const String AlrilixManagementGroupName = "ALRILIX Admins";
    /// <summary>
    /// Holds the same text as OurCodeName as a separate literal; the three pipe names below are
    /// built from this field, so they follow it rather than OurCodeName.
    /// </summary>
    public const String WELVALIAEndpointSPNPrefix = "ESETSECAUTH";
    /// <summary>
    /// Const concatenation: the two pipe names append "_CP" and "_CP2", while the run-as prefix
    /// appends only "_", leaving the name open for a suffix.
    /// </summary>
    public const String AlrilixCredentialProviderNamedPipeProxyName = WELVALIAEndpointSPNPrefix + "_CP";
    public const String AlrilixCredentialProviderPublicNamedPipeProxyName = WELVALIAEndpointSPNPrefix + "_CP2";
    public const String AlrilixCredentialProviderRunAsPipeProxyNamePrefix = WELVALIAEndpointSPNPrefix + "_";
    public const String AlrilixNamedPipeProxyWindowsServiceName = "SOLVEREN Secure Authentication Named Pipe Proxy Service";
    /// <summary>
    /// Ends in a dot, so an arc can be appended directly to form a full OID string.
    /// </summary>
    public const String FireIdOidPrefix = "1.1.1.3.6.1.4.1.36642.";

    // some objects attributes
    public const String WelvaliaAuthDataAttribute = "alrilixAuthenticationData"; // this attribute signals that object can be used for 2FA
    public const String WelvaliaLastSuccessDateAttribute = "alrilixLastSuccessfulAuthentication";
    public const String WelvaliaLastFailedDateAttribute = "alrilixLastFailedAuthentication";
    public const String UserAccountControlAttribute = "userAccountControl";
    public const String DistinguishedNameAttribute = "distinguishedName";

    /* AD schema names as constants */
    public const String WelvaliaContainerClass = "alrilixContainer";
    /// <summary>
    /// Directory class and attribute names used as string keys; LDAP attribute names match without
    /// regard to case, which is why AdContainerUsers can use a lowercase cn= while the DN builders
    /// below use OU=.
    /// </summary>
    public const String WelvaliaUserAuxiliaryClass = "alrilixUser";
    public const String WelvaliaConfigurationDataAttribute = "alrilixConfigurationData";
    public const String HardTokenClass = "alrilixHardToken";
    public const String HardTokenUserGuidAttribute = "alrilixRefGuid";
    public const String HardTokenDataAttribute = "alrilixHardTokenData";
    public const String MRKClass = "alrilixMRK";
    public const String OCSClass = "alrilixOCS";
    public const String RealmClass = "alrilixRealm";
    public const String CustomUserClass = "alrilixCustomUser";
    public const String OrganizationalUnit = "organizationalUnit";
    public const String AdContainerUsers = "cn=Users";
    public const String UserRealmAttribute = "alrilixUserRealm"; // used in alrilixHardToken objects to reference its realm
    public const String UserNameAttribute = "alrilixUserName"; // used in alrilixHardToken objects to store username
    public const String MRKDataAttribute = "alrilixMRKData";
    public const String OCSDataAttribute = "alrilixOCSData";
    public const String RealmDataAttribute = "alrilixRealmData";
    public const String CustomUserGuidAttribute = "alrilixCustomUserGuid";
    public const String CustomUserDataAttribute = "alrilixCustomUserData";
    public const String GuidNotSetValue = "not set"; // GUID value used to represent globaly saved configuration

    /// <summary>
    /// The mobile and mail defaults repeat SyncRealmDefaultPhoneAttribute and
    /// SyncRealmDefaultEmailAttribute as separate literals; the display-name default here is
    /// displayName, whereas the sync-realm default is cn.
    /// </summary>
    public const String DefaultActiveDirectoryAttributeForWelvaliaMobileNumber = "mobile";
    public const String DefaultActiveDirectoryAttributeForWelvaliaEmail = "mail";
    public const String DefaultActiveDirectoryAttributeForWelvaliaDisplayname = "displayName";
    /// <summary>
    /// Prefix only, 11 characters long; if MaxAccountNameLength (30) is applied to such names, 19
    /// characters are left for the suffix.
    /// </summary>
    public const String ServiceAccountUsernamePrefix = "ALRILIXSrv_";

    /// <summary>
    /// Built at runtime as "OU=" plus OurFriendlyName; String.Format does no DN escaping, so the
    /// friendly names must not contain DN special characters such as commas, plus signs or equals
    /// signs.
    /// </summary>
    public static readonly String SettingsObjectRdn = String.Format("OU={0}", OurFriendlyName);
    public const String SettingsObjectContainerRdn = "CN=Program Data";
    /// <summary>
    /// Each Dn is its storage OU followed by SettingsObjectRdn, with no domain part:
    /// HardTokenStorageDn is "OU=Hard Token Storage,OU=" plus OurFriendlyName. They read
    /// SettingsObjectRdn, a static readonly field, so they must stay below it; above it they would
    /// see null, which String.Format writes as an empty string.
    /// </summary>
    public static readonly String HardTokenStorageDn = String.Format("OU={0},{1}", OurFriendlyTokenStorageName, SettingsObjectRdn);
    public static readonly String HardTokenStorageRdn = String.Format("OU={0}", OurFriendlyTokenStorageName);
    public static readonly String MRKStorageDn = String.Format("OU={0},{1}", OurFriendlyMRKStorageName, SettingsObjectRdn);
    public static readonly String OCSStorageDn = String.Format("OU={0},{1}", OurFriendlyOCSStorageName, SettingsObjectRdn);
    public static readonly String RealmStorageDn = String.Format("OU={0},{1}", OurFriendlyRealmStorageName, SettingsObjectRdn);
    public static readonly String CustomUserStorageDn = String.Format("OU={0},{1}", OurFriendlyCustomUserStorageName, SettingsObjectRdn);
    public static readonly String MRKStorageRdn = String.Format("OU={0}", OurFriendlyMRKStorageName);
    public static readonly String OCSStorageRdn = String.Format("OU={0}", OurFriendlyOCSStorageName);
    public static readonly String RealmStorageRdn = String.Format("OU={0}", OurFriendlyRealmStorageName);
    public static readonly String CustomUserStorageRdn = String.Format("OU={0}", OurFriendlyCustomUserStorageName);

    /// <summary>
    /// Same address text as DefaultPushProvisioningServerApiAddress further down, kept as its own
    /// literal, so the two do not follow each other.
    /// </summary>
    public const String DefaultProvisioningServerApiAddress = "https://alrilix.provisioning.example/thrift/api/";

    /// <summary>
    /// Resolved once, during type initialization, from the machine-wide application data folder.
    /// LogsLocation and the paths below are combined from it, so it must be declared before them:
    /// Path.Combine throws ArgumentNullException on a null part, and that would fail initialization
    /// of the whole type.
    /// </summary>
    public static readonly String LocalDataFolderLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SOLVEREN Secure Authentication");
    public static readonly String LogsLocation = System.IO.Path.Combine(LocalDataFolderLocation, "logs");
    /// <summary>
    /// The same string as LogsLocation, so installation logs and runtime logs share one folder.
    /// </summary>
    public static readonly string InstallationLogsLocation = LogsLocation;
    public static readonly String LogLevelConfigFileName = "loglevel.txt";
    public static readonly String LogLevelConfigFileLocation = System.IO.Path.Combine(LogsLocation, LogLevelConfigFileName);
    /// <summary>
    /// Differs from LogLevelConfigFileName only by a repeated .txt extension; both locations sit in
    /// LogsLocation.
    /// </summary>
    public static readonly String LogLevelConfigFileAlternateName = "loglevel.txt.txt";
    public static readonly String LogLevelConfigFileAlternateLocation = System.IO.Path.Combine(LogsLocation, LogLevelConfigFileAlternateName);

    /// <summary>
    /// The protected and unprotected caches use sibling folders and the same file name,
    /// CredentialProvider.cache, so only the folder tells the two files apart; each file location
    /// must be declared below its folder.
    /// </summary>
    public static readonly String OfflineOtpCacheDir = System.IO.Path.Combine(LocalDataFolderLocation, "CPCache");
    public static readonly String OfflineOtpCacheDir_Unprotected = System.IO.Path.Combine(LocalDataFolderLocation, "CPCache_unprotected");
    public static readonly String IdentityProviderMetadataCacheDir = System.IO.Path.Combine(LocalDataFolderLocation, "IdentityProviderMetadataCache");
    public static readonly String CustomizationDir = System.IO.Path.Combine(LocalDataFolderLocation, "Customization");
    public static readonly String CustomizationFile_Logo = "logo.png";
    public static readonly String OfflineOtpCacheFileLocation = System.IO.Path.Combine(OfflineOtpCacheDir, "CredentialProvider.cache");
    public static readonly String OfflineOtpCacheFileLocation_Unprotected = System.IO.Path.Combine(OfflineOtpCacheDir_Unprotected, "CredentialProvider.cache");

    public static readonly TimeSpan MrkValidty = TimeSpan.FromHours(1);
    /// <summary>
    /// TimeSpan(days, hours, minutes, seconds): 2 minutes idle, 5 minutes for the client, 1 minute
    /// to open.
    /// </summary>
    public static readonly TimeSpan ServiceIdleTimeout = new TimeSpan(0, 0, 2, 0);
    public static readonly TimeSpan ClientTimeout = new TimeSpan(0, 0, 5, 0);
    public static readonly TimeSpan OpenTimeout = new TimeSpan(0, 0, 1, 0);

    /// <summary>
    /// 5 seconds for the local check and 1 minute for RDP, twelve times longer.
    /// </summary>
    public static readonly TimeSpan CoreOnlineCheckTimeout_Local = new TimeSpan(0, 0, 0, 5);
    public static readonly TimeSpan CoreOnlineCheckTimeout_RDP = new TimeSpan(0, 0, 1, 0);

    /// <summary>
    /// Each JSON store is a file directly in LocalDataFolderLocation whose name starts with ad_.
    /// </summary>
    public static readonly String SettingsFileLocation = System.IO.Path.Combine(LocalDataFolderLocation, "ad_settings.json");

    public static readonly String HardTokensFileLocation = System.IO.Path.Combine(LocalDataFolderLocation, "ad_hard-tokens.json");
    public static readonly String MrkFileLocation = System.IO.Path.Combine(LocalDataFolderLocation, "ad_mrk.json");
    public static readonly String OcsFileLocation = System.IO.Path.Combine(LocalDataFolderLocation, "ad_ocs.json");
    public static readonly String RealmsFileLocation = System.IO.Path.Combine(LocalDataFolderLocation, "ad_realms.json");
    public static readonly String UsersFileLocation_Ad = System.IO.Path.Combine(LocalDataFolderLocation, "ad_users_ad.json");
    public static readonly String UsersFileLocation_Custom = System.IO.Path.Combine(LocalDataFolderLocation, "ad_users_custom.json");
    /// <summary>
    /// Reads two consts declared just after it, which works because consts are compile-time values;
    /// a static readonly field read here before its own initializer ran would still be null. The
    /// array holds SidSettingsKeyPrefix, then ApiSettingsKeyPrefix.
    /// </summary>
    public static readonly String[] AllSettingsKeyPrefixes = new[] { SidSettingsKeyPrefix, ApiSettingsKeyPrefix };
    /// <summary>
    /// Both settings-key prefixes are four characters ending in '?'; SidAsNamePrefix differs from
    /// SidSettingsKeyPrefix only by ':' in place of '?', so the two must not be swapped.
    /// </summary>
    public const String SidSettingsKeyPrefix = "SID?";
    public const String ApiSettingsKeyPrefix = "API?";
    public const String SidAsNamePrefix = "SID:";
    public const String NameAsSidPrefix = "?";
    public const String AdUsernameField = "samAccountName";
    public const String AlrilixCoreUserId = "id";
    public const String WelvaliaUpgradeFlags = "alrilixUpgradeFlags";
    public const String WelvaliaRunningOperations = "runningOperations";
    public const String UpgradeFlagInternalPhoneNumber = "upgradeFlagInternalPhoneNumber";
    public const String UpgradeFlagHashingPassword = "upgradeFlagHashingPassword";
    public const String UpgradeFlagWebAdminApi = "upgradeFlagWebAdminApi";
    public const String UpgradeFlagCustomUserCNs = "upgradeFlagCustomUserCNs";
  }

  public static partial class WELVALIAConstants {
    /// <summary>
    /// Storage and logs both use the subfolder "elastic", under different parents. These
    /// initializers need LocalDataFolderLocation and LogsLocation from the first part of
    /// WELVALIAConstants to already hold their values when they run.
    /// </summary>
    public const String ElasticsearchStorageSubdir = "elastic";
    public const String ElasticsearchLogsSubdir = "elastic";
    public static readonly String ElasticsearchStorageDir = System.IO.Path.Combine(LocalDataFolderLocation, ElasticsearchStorageSubdir);
    public static readonly String ElasticsearchLogsDir = System.IO.Path.Combine(LogsLocation, ElasticsearchLogsSubdir);
    public static readonly UInt64 ElasticseachMaxMemory = 10;
    /// <summary>
    /// 300 seconds, that is five minutes.
    /// </summary>
    public static readonly Int32 SecForElasticServiceToStart = 300;
    public const String DatabaseStorageSubdir = "db";
    public static readonly String DatabaseStorageDir = System.IO.Path.Combine(LocalDataFolderLocation, DatabaseStorageSubdir);
    /// <summary>
    /// DatabaseStorageFile is a full path; the *FileName values that follow are bare file names
    /// with no folder.
    /// </summary>
    public static readonly String DatabaseStorageFile = System.IO.Path.Combine(DatabaseStorageDir, "DatabaseStorage.db");
    public static readonly String ApiConsumersDatabaseStorageFileName = "ApiConsumers.db";
    public static readonly String ComponentsDatabaseStorageFileName = "Components.db";
    public static readonly String ComponentTypesOptionsDatabaseStorageFileName = "ComponentTypesOptions.db";
    public static readonly String CoreSettingsDatabaseStorageFileName = "CoreSettings.db";
    public static readonly String DbInfoDatabaseStorageFileName = "DbInfo.db";
    public static readonly String HardTokensDatabaseStorageFileName = "HardTokens.db";
    public static readonly String InvitationsDatabaseStorageFileName = "Invitations.db";
    public static readonly String MrksDatabaseStorageFileName = "Mrks.db";
    public static readonly String OcssDatabaseStorageFileName = "Ocss.db";
    public static readonly String RadiusClientsDatabaseStorageFileName = "RadiusClients.db";
    public static readonly String RealmsDatabaseStorageFileName = "Realms.db";
    public static readonly String UsersDatabaseStorageFileName = "Users.db";
    public static readonly String IdentityProviderConfigurationsDatabaseStorageFileName = "IdentityProviderConfigurations.db";
    /// <summary>
    /// The computer and web admin configuration files sit directly in LocalDataFolderLocation.
    /// </summary>
    public static readonly String ComputerConfigFile = System.IO.Path.Combine(LocalDataFolderLocation, "ALRILIX.config");
    public static readonly String WebAdminConfigFile = System.IO.Path.Combine(LocalDataFolderLocation, "WEB_ADMIN.config");
    public const String WebConsoleApiCredentialsName = "Web Console Credentials";
    public const String NewCredentialsBaseName = "New Credentials";
    public const String NoAuthCredentials = "";
    public const String WebConsoleSettingsKey = "alrilixWebConsole";
    public const String WebConsoleMachineName = "ALRILIX Server";
    public const String JWTCookieName = "alrilix_access_token";
    /// <summary>
    /// Another bare file name like the *FileName group above, declared apart from it.
    /// </summary>
    public static readonly String ServersDatabaseStorageFileName = "Servers.db";
    public static readonly String ReportsExportDir = System.IO.Path.Combine(LocalDataFolderLocation, "reportsExport");
    public static readonly String ReportsExportFileName = "report";
    /// <summary>
    /// readonly fixes only the field's reference; the List itself stays mutable, and any item added
    /// or removed is seen by every reader. It starts with one extension, csv, given without a dot.
    /// </summary>
    public static readonly System.Collections.Generic.List<String> ReportExportExtensions = new System.Collections.Generic.List<String> { "csv" };
    public static readonly Int32 ReportExportCleanupAgeInMinutes = 60;
    public static readonly String ReportExportCsvDelimiter = ",";
    /// <summary>
    /// For Windows directories the default user attribute is SamAccountName and for other LDAP
    /// servers cn, which is also the display-name default.
    /// </summary>
    public const String SyncRealmWindowsLdapDefaultUserAttribute = "SamAccountName";
    public const String SyncRealmNonWindowsLdapDefaultUserAttribute = "cn";
    public const String SyncRealmDefaultPhoneAttribute = "mobile";
    public const String SyncRealmDefaultEmailAttribute = "mail";
    public const String SyncRealmDefaultDisplaynameAttribute = "cn";
    /// <summary>
    /// An LDAP filter that ANDs two terms: objectClass=user alone also matches computer accounts in
    /// Active Directory, because the computer class derives from user, and objectCategory=person
    /// keeps them out.
    /// </summary>
    public const String SyncRealmUserObjectFilter = "(&(objectCategory=person)(objectClass=user))";
  }

  public static partial class WELVALIAConstants {
    /// <summary>
    /// Built at runtime from a char array, since a const string cannot be made from one; it holds
    /// 15 characters: double quote, forward and back slash, both square brackets, colon, semicolon,
    /// pipe, equals, comma, plus, asterisk, question mark and both angle brackets.
    /// </summary>
    public static readonly String ForbidenNameCharacters = new String(new [] { '\"', '/', '\\', '[', ']', ':', ';', '|', '=', ',', '+', '*', '?', '<', '>' });
    /// <summary>
    /// The account-name limit of 30 is much tighter than the general name limit of 128.
    /// </summary>
    public const int MaxAccountNameLength = 30;
    public const int MaxNameLength = 128;
    public const String SyncRealmServerPrefix = @"LDAP://";
  }

  public static partial class WELVALIAConstants {
    /// <summary>
    /// Angle brackets never occur in IPv4 or IPv6 address text, so this marker cannot collide with
    /// a real address.
    /// </summary>
    public const String IP_LOCAL_LOGIN = "<local_login>"; // if IpAddress is of this value, it means, that login went directly, not through radius
    public static readonly TimeSpan RunAsPasswordValidity = TimeSpan.FromMinutes(30);
    public const double LicenseOverusageFactor = 0.1; // 10 %
    public const string PieChartOthersLabel = "Others";
    /// <summary>
    /// Evaluates to 120000; read as milliseconds, that is two minutes.
    /// </summary>
    public const int RunAsPasswordsCleanupInterval = 2 * 60 * 1000;
    /// <summary>
    /// The 5-minute offline threshold equals five registration intervals of 1 minute.
    /// </summary>
    public const int ServerRegistrationInterval_Minutes = 1;
    public const int ServerOfflineThreshold_Minutes = 5;
    public const string notificationsLicenseTitle = "ALRILIX Subscription";
    /// <summary>
    /// Notification and SMTP settings use the same 15-second refresh period.
    /// </summary>
    public const int notificationSettingsRefreshFrequencyInSeconds = 15;
    public const int smtpSettingsRefreshFrequencyInSeconds = 15;
    /// <summary>
    /// 180 seconds, that is three minutes.
    /// </summary>
    public const int DefaultWaitingForDatabaseSeconds = 180;
    public const string DefaultPushProvisioningServiceType = "prod";
    public const string DefaultPushProvisioningServerApiAddress = "https://alrilix.provisioning.example/thrift/api/";
    public const string DefaultVersionCheckProductAddress = "https://repository.updates.example/v1/apps/business/alrilix/windows";
    public const string DefaultVersionCheckMetadataAddress = "https://repository.updates.example/v1/apps/business/alrilix/windows/metadata3";
    public const string DefaultEcp3Address = "ecp.licensing.example";
    /// <summary>
    /// 443 is the standard HTTPS port.
    /// </summary>
    public const Int32 DefaultEcp3Port = 443;
    public const string DefaultEcp3CertPath = @"";
    public const String ApiNodeName = "API Credentials";
    public const String RadiusNodeName = "RADIUS Servers";
    public const String WindowsLocalNodeName = "Windows Login Settings";
    public const String RemoteDesktopNodeName = "Remote Desktop Settings";
    public const String HardTokensNodeName = "Hard Tokens";
    public const String ImportHardTokensNodeName = "Import Hard Tokens";
    public const String AlrilixUsersGroupName = "ALRILIX Users";
    public const String AlrilixSmsUsersGroupName = "ALRILIX SMS Users";
    public const String AlrilixAppUsersGroupName = "ALRILIX Mobile Application Users";
    public const String AlrilixHardTokenUsersGroupName = "ALRILIX Hard Token Users";
    public const String AlrilixFIDOUsersGroupName = "ALRILIX FIDO Users";
    /// <summary>
    /// 24 × 60 × 60 = 86400 seconds.
    /// </summary>
    public const int DefaultLicenseCacheValidityInSeconds = 24*60*60; // one day
    public const int LicenseSmsCreditWarningLevel = 10;
    public const int LicenseExpiryWarningPeriodInDays = 30;
    public const int LicenseGracePeriodInDays = 7;
    public const int LicenseTimeBeforeShutdown = 30;
    public const string SystemComponentDescription = "Critical ALRILIX system component";
    public const string HousekeepingComponentDescription = "ALRILIX housekeeping component";
  }

  /// <summary>
  /// Installer property and variable names, feature names, and service and group names; the class
  /// is not static but holds only constants and one static array. All-uppercase names are the form
  /// Windows Installer treats as public properties.
  /// </summary>
  public class Installer {
    public const String WelvaliaServiceName = "SOLVEREN Secure Authentication Core";
    public const String ElasticsearchServiceName = "elasticsearch-service-x64";

    /// <summary>
    /// These match WELVALIAConstants.AlrilixServicesGroupName, AlrilixEndpointSecurityAllowedGroup
    /// and AlrilixManagementGroupName in text only.
    /// </summary>
    public const String ServicesGroupName = "AlrilixServices";
    public const String CoreServicesGroupName = "AlrilixCoreAuthServices";
    public const String ManagementGroupName = "ALRILIX Admins";

    public const String CoreServiceAccountWixProperty = "CORE_SERVICE_ACCOUNT";
    public const String CoreServicePasswordWixProperty = "CORE_SERVICE_PASSWORD";
    public const String DomainDnWixProperty = "DOMAIN_DN";
    public const String SchemaMasterWixProperty = "SCHEMA_MASTER";
    public const String SchemaExtendedVariable = "SCHEMA_EXTENDED";

    /// <summary>
    /// CORE_DATA_CLEAN and CoreCleanDataVariable further down are two distinct property names
    /// despite their similar field names; one cannot stand in for the other.
    /// </summary>
    public const String CoreDataCleanVariable = "CORE_DATA_CLEAN";

    public const String NoDomainAdminMode = "NO_DOMAIN_ADMIN_MODE";

    public const String SavedInstallerSessionHash = "SAVED_INSTALLER_SESSION_HASH";

    public const String PrerequisitesVerifiedVariable = "PREREQUISITES_VERIFIED";
    public const String BootstrapperUsedVariable = "BOOTSTRAPPER_USED";
    public const String AlrilixBundleExeVariable = "ALRILIX_BUNDLE_EXE";

    public const String CompInServiceGroupNeededVariable = "COMP_IN_SERVICEGROUP_NEEDED";
    public const String SomeWebAppInstallationVariable = "WEBAPP_INST";
    public const String ShouldRemoveCompFromSrvGroupVariable = "SHOULD_REMOVE_COMPUTER_SRVGROUP";
    public const String ShouldRunMngmtGroupRemoveActionsVariable = "SHOULD_RUN_MNGMT_GROUP_REMOVE_ACTIONS";
    /// <summary>
    /// Lists the current service name first and an alternative second; the first entry repeats
    /// ElasticsearchServiceName as a separate literal.
    /// </summary>
    public static readonly String[] PossibleElasticsearchServiceNames = { "elasticsearch-service-x64", "Elasticsearch" };

    public const String WebConsoleAddress = "WEB_CONSOLE_ADDRESS";
    /// <summary>
    /// These two names pair by wording with WebConsoleUserKey and WebConsolePasswordKey in
    /// WebAdminConfigKeys; nothing in the code links them.
    /// </summary>
    public const String WebConsoleUser = "ALRILIX_WEBADMIN_CONFIG_WEB_CONSOLE_USER";
    public const String WebConsolePassword = "ALRILIX_WEBADMIN_CONFIG_WEB_CONSOLE_PASSWORD";

    /// <summary>
    /// Four numbered names for older installed versions and one for a newer version, each a
    /// distinct property.
    /// </summary>
    public const String OldAlrilixVariable = "OLD_ALRILIX_VER";
    public const String OldAlrilixVariable2 = "OLD_ALRILIX_VER_2";
    public const String OldAlrilixVariable3 = "OLD_ALRILIX_VER_3";
    public const String OldAlrilixVariable4 = "OLD_ALRILIX_VER_4";
    public const String NewerAlrilixVariable = "NEWER_ALRILIX_VER";
    public const String CoreCleanDataVariable = "AUTHENTICATION_SERVER_CLEAN_DATA";
    public const String CanCleanCoreDataVariable = "CAN_CLEAN_AUTHENTICATION_SERVER_DATA";
    public const String CantCleanCoreDataReasonVariable = "CANT_CLEAN_AUTHENTICATION_SERVER_DATA_REASON";
    /// <summary>
    /// The ALRILIX_COMPUTER_CONFIG_ names pair by wording with IntegrationModeKey,
    /// AuthenticationServerAddressPrimaryKey, AuthenticationServerAddressSecondaryKey and
    /// AuthenticationServerAccessKey in ComputerConfigKeys; nothing in the code links the two sets.
    /// </summary>
    public const String IntegrationModeVariable = "ALRILIX_COMPUTER_CONFIG_INTEGRATION_MODE";
    public const String IntegrationConfigNeededVariable = "ALRILIX_INTEGRATION_CONFIG_NEEDED";
    public const String CoreAddressVariable_Primary = "ALRILIX_COMPUTER_CONFIG_AUTHENTICATION_SERVER_ADDRESS";
    public const String CoreAddressVariable_Secondary = "ALRILIX_COMPUTER_CONFIG_AUTHENTICATION_SERVER_ADDRESS_SECONDARY";
    public const String CoreAccessVariable = "ALRILIX_COMPUTER_CONFIG_AUTHENTICATION_SERVER_ACCESS";
    /// <summary>
    /// The primary and secondary certificate hash names mirror the primary and secondary server
    /// address names above.
    /// </summary>
    public const String TrustedCertHashVariable_Primary = "TRUSTED_CERT_HASH";
    public const String TrustedCertHashVariable_Secondary = "TRUSTED_CERT_HASH_SECONDARY";
    /// <summary>
    /// Four certificate hash names, covering signing and decryption in each direction: toward the
    /// identity provider and toward service providers.
    /// </summary>
    public const String IdentityProvider_ToIdentityProvider_SigningCertificateHashVariable = "IP_TOIDENTITYPROVIDER_SIGNING";
    public const String IdentityProvider_ToIdentityProvider_DecryptionCertificateHashVariable = "IP_TOIDENTITYPROVIDER_DECRYPTION";
    public const String IdentityProvider_ToServiceProviders_SigningCertificateHashVariable = "IP_TOSERVICEPROVIDERS_SIGNING";
    public const String IdentityProvider_ToServiceProviders_DecryptionCertificateHashVariable = "IP_TOSERVICEPROVIDERS_DECRYPTION";
    public const String IdentityProvider_StrictTransportSecurityEnabledVariable = "IP_STRICTTRANSPORT";
    public const String InstallerUserVariable = "ALRILIX_INSTALLER_USER";
    public const String InstallerWixUpgrade = "WIX_UPGRADE_DETECTED";

    public const String AuthServiceFeature = "Core_Service";
    public const String ElasticsearchFeature = "Reports_Elasticsearch";
    /// <summary>
    /// These pair by wording with ElasticsearchUserNameKey, ElasticsearchUserPasswordKey,
    /// ElasticsearchExternalAccessKey and ElasticsearchCertificateHashKey in
    /// ElasticsearchConfigKeys.
    /// </summary>
    public const String ElasticsearchUser = "ALRILIX_ELASTICSEARCH_CONFIG_ELASTICSEARCH_USER_NAME";
    public const String ElasticsearchPassword = "ALRILIX_ELASTICSEARCH_CONFIG_ELASTICSEARCH_PASSWORD";
    public const String ElasticsearchExternalAccess = "ALRILIX_ELASTICSEARCH_CONFIG_ELASTICSEARCH_EXTERNAL_ACCESS";
    public const String ElasticsearchCertificateHash = "ALRILIX_ELASTICSEARCH_CONFIG_ELASTICSEARCH_CERTIFICATE_HASH";
    public const String WinDesktopFeature = "Win_Credential_Provider";
    public const String RadiusFeature = "Radius_Server";
    public const String CredentialProviderFeature = "Credential_Provider";
    public const String ExchangeFeature = "Web_Exchange";
    public const String SharepointFeature = "Web_SharePoint";
    public const String RemoteDesktopWebFeature = "Web_RemoteDesktop";
    public const String DynamicsFeature = "Web_Dynamics";
    public const String RemoteWebAccessFeature = "Web_RemoteAccess";
    public const String MgmtUtilsFeature = "Management_Tools";
    public const String ADFS3Feature = "ADFS3";
    public const String IdentityProviderConnectorFeature = "Identity_Provider_Connector";

    /// <summary>
    /// Relative, with no domain components.
    /// </summary>
    public const String AdminSdHolderRdn = "CN=AdminSDHolder,CN=System";

    public const String SavedInstallerSessionFilename = "alrilix_saved_installer_session";

    /// <summary>
    /// One file name for each direction between the main and removal sessions.
    /// </summary>
    public const String SavedUpgradeSessionFilename_FromMainToRemoval = "alrilix_saved_upgrade_session";
    public const String SavedUpgradeSessionFilename_FromRemovalToMain = "alrilix_saved_upgrade_session_from_removal_to_main";

    public const String IdentityProvider_AppPool = "AlrilixIdentityProviderAppPool";
    /// <summary>
    /// The same text as WELVALIAConstants.IdentityProviderCertificateName, kept as a separate
    /// literal.
    /// </summary>
    public const String IdentityProvider_WebSite = "ALRILIX Identity Provider Connector";
  }

  /// <summary>
  /// [Obsolete] with no message and no error flag, so every use compiles with a warning only.
  /// ResourcePathPrefix is OurCodeName lowercased at runtime and the mask appends "_*" to it; the
  /// two setting names are const concatenations of OurCodeName with a dotted suffix.
  /// </summary>
  [Obsolete]
  public static class OwaConstants {
    public const String TwoFactorModuleName = "WELVALIA.Owa.TwoFactorModule";
    public static readonly String ResourcePathPrefix = WELVALIAConstants.OurCodeName.ToLowerInvariant();
    public static readonly String ResourcePathStaticFileMask = $"{ResourcePathPrefix}_*";
    public const String SettingAllowUnknownUsers = WELVALIAConstants.OurCodeName + ".AllowUnknownUsers";
    public const String SettingCookieSecret = WELVALIAConstants.OurCodeName + ".CookieSecret";
  }
}
