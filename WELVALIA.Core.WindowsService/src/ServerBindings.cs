/*
 * Registers every service the Windows service needs with Ninject, almost all as singletons, so
 * each interface yields one shared instance per kernel. Load binds the core configuration provider
 * first and resolves it at once to read the integration mode. That mode picks the server finder
 * and decides whether storage creation waits for the database. Most factory bindings read
 * BindingConfig and resolve their dependencies only when first requested, so the order of the Bind
 * calls matters only for that early resolution. The helper methods build the Active Directory
 * storage container that StorageProvider receives as a delegate, sharing one settings provider and
 * one realm storage across the stores.
 */
using System;
using System.Threading.Tasks;
using Ninject.Modules;
using Ninject.Activation;
using WELVALIA.Core.Servers.ServersFinder;
using WELVALIA.Core.Authentication;
using WELVALIA.Core.Settings;
using WELVALIA.Core.SettingsAccess;
using WELVALIA.Core.Storage;
using System.IO;
using WELVALIA.Utilities;
using NLog;
using WELVALIA.Core.Thrift;
using WELVALIA.Core.Push;
using WELVALIA.Core.Email;
using WELVALIA.Core.Messaging;
using WELVALIA.Core.Notifications;
using WELVALIA.Core.Push.Crypto;
using WELVALIA.Core.Servers.Storage;
using WELVALIA.Core.WhitelistFilter;
using WELVALIA.CredentialProvider.NamedPipeProxyService.Util;
using WELVALIA.Services.Interfaces.Api;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Core.Services;
using WELVALIA.Core.Api;
using WELVALIA.Core.AlrilixGroups;
using WELVALIA.Core.UserProperties;
using WELVALIA.Core.Users;
using WELVALIA.Core.Groups;
using WELVALIA.Utilities.Network;
using WELVALIA.Core.WindowsService.Properties;
using WELVALIA.Core.DataVersion;
using WELVALIA.Core.Offline;
using WELVALIA.Core.Remoted;
using WELVALIA.Core.ApiOld;
using WELVALIA.Services.Interfaces.ApiOld;
using WELVALIA.Core.Users.AD;
using WELVALIA.Utilities.Realms;
using WELVALIA.Core.Realms;
using WELVALIA.Core.Realms.Storage;
using WELVALIA.Core.Users.Json;
using WELVALIA.Core.WebGUI;
using WELVALIA.Services.Interfaces.DTOs;
using WELVALIA.Services.Interfaces.ApiDTOs;
using WELVALIA.Services.Interfaces.WebGUI;
using Ninject;
using WELVALIA.Services.Interfaces;
using WELVALIA.Core.HardTokens.Storage;
using WELVALIA.Core.Licensing;
using WELVALIA.Core.Licensing.Interfaces;
using WELVALIA.Core.Mrk.Storage;
using WELVALIA.Core.Offline.OfflineCacheState.Storage;
using WELVALIA.Core.Reporting;
using WELVALIA.Core.Statistics;
using WELVALIA.Core.Storage.StorageOperations;
using WELVALIA.Core.ThriftPush;


namespace WELVALIA.Core.WindowsService
{
    /// <summary>
    /// Ninject module whose Load runs when the module is loaded into a kernel; the private helpers
    /// are used only as factory bodies from the bindings in Load.
    /// </summary>
    internal class ServerBindings : NinjectModule
    {
        #region Private data

        /// <summary>
        /// Shared class logger for the trace, debug and warning messages written by the factory
        /// helpers below.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion
        
        
        #region Public functions

        /// <summary>
        /// Builds the whole binding table. Apart from the configuration provider, nothing is
        /// constructed here; the lambdas and To&lt;&gt; bindings are evaluated only when the kernel
        /// first resolves each interface.
        /// </summary>
        public override void Load()
        {
            // Core configuration provider.
            Bind<ICoreConfigurationProvider>().To<CoreConfigurationProvider>().InSingletonScope();
            // Resolving here is only possible because the provider was bound on the previous line.
            // The mode value is also captured by the storage provider lambda further down, so that
            // lambda uses this startup value and not a later one.
            IntegrationMode mode = this.Kernel.Get<ICoreConfigurationProvider>().GetIntegrationMode();

            // Active Directory settings.
            if (string.IsNullOrEmpty(BindingConfig.DomainName) || string.IsNullOrEmpty(BindingConfig.DomainPassword) || string.IsNullOrEmpty(BindingConfig.DomainUsername))
            {
                // If any one of domain name, password or username is null or empty, the
                // parameterless DomainHelper is used, and any supplied credentials are ignored.
                // Both branches still apply the configured domain controllers.
                this.Bind<DomainHelper>().ToMethod(c => new DomainHelper().SetDomainControllers(BindingConfig.DomainControllers)).InSingletonScope();
            }
            else
            {
                // All three credentials are present, so the helper is built with explicit domain
                // name, username and password before the controllers are set.
                this.Bind<DomainHelper>().ToMethod(c => new DomainHelper(BindingConfig.DomainName, BindingConfig.DomainUsername, BindingConfig.DomainPassword).SetDomainControllers(BindingConfig.DomainControllers)).InSingletonScope();
            }

            // External authenticators.
            Bind<IExternalPasswordAuthenticator>().To<ActiveDirectoryPasswordAuthenticator>().InSingletonScope();

            // Creation of services contracts from implementations.
            Bind<ISettingsService>().To<SettingsService>().InSingletonScope();
            Bind<IStatisticsService>().To<StatisticsService>().InSingletonScope();
            // Statistics and licensing services share singleton scope with the settings service,
            // so components that depend on them see the same instance.
            Bind<ILicensingService>().To<LicensingService>().InSingletonScope();

            // Licensing.
            Bind<IProductLicInfo>().To<ALRILIXProductLicInfo>().InSingletonScope();
            // The PELVEFEN address, port and certificate path are read from the binding configuration
            // when this is first resolved. Because it is a singleton, later changes to those
            // values are not picked up.
            Bind<IECPInfo>().ToMethod(context =>
                new ECP3Info(BindingConfig.ECP3Address, BindingConfig.ECP3Port, BindingConfig.ECP3CertPath)
                ).InSingletonScope();
            // Together with IProductLicInfo and IECPInfo, this supplies the three inputs that the
            // license handler factory below resolves.
            Bind<IUnitsInfo>().To<ALRILIXUnitsInfo>().InSingletonScope();

            // The AES encryption helper is passed as a method group delegate and is not called
            // here. The handler is then wrapped in LicenseHandlerWrapper, and the wrapper is what
            // consumers of ILicenseHandler receive.
            Bind<ILicenseHandler>().ToMethod(c => new LicenseHandlerWrapper(
                new LicenseHandler(
                    NinjectKernel.Get<IProductLicInfo>(),
                    NinjectKernel.Get<IECPInfo>(),
                    NinjectKernel.Get<IUnitsInfo>(),
                    CryptoHelper.EncryptStringToStringWithIV_Aes
                    ))
                ).InSingletonScope();

            // Based on selected mode create DNS or Domain controller finder.
            if (mode == IntegrationMode.ActiveDirectory)
            {
                // In ActiveDirectory mode, servers are located through DNS.
                Bind<IServersFinder>().To<ServersFinder_UsingDns>().InSingletonScope();
            }
            // This check is separate from the DNS one. A mode that is neither ActiveDirectory nor Database
            // leaves IServersFinder unbound, and resolving ProductVersionService will then fail.
            if (mode == IntegrationMode.Database)
            {
                // In Database mode, the finder reads servers from storage.
                Bind<IServersFinder>().To<ServersFinder_UsingStorage>().InSingletonScope();
            }

            // Create ProductVersionService instance.
            Bind<IProductVersionService>().ToMethod(context => CreateProductVersionService()).InSingletonScope();

            // Create AuthenticationService instance.
            Bind<IAuthenticationService>().To<AuthenticationService>().InSingletonScope();

            // Create the Provisioning API.
            Bind<IProvisioningServiceApi>().ToMethod(context => CreateThriftProvisioningServiceApi()).InSingletonScope();

            // Create the licensing credential storage, to be used by PushProvisioningServiceApi
            Bind<ILicensingServiceCredentialStorage>().To<SettingsLicensingCredentialStorage>().InSingletonScope();

            // Create the Push Provisioning session provider
            Bind<ProvisioningSessionProvider>().ToSelf().InSingletonScope();

            // Create the Push Provisioning API.
            if (BindingConfig.PushProvisioningServiceType == "mockup")
                Bind<IPushProvisioningServiceApi>().ToMethod(context => CreateThriftMockupPushProvisioningServiceApi()).InSingletonScope();
            else
                Bind<IPushProvisioningServiceApi>().ToMethod(context => CreateThriftPushProvisioningServiceApi()).InSingletonScope();
            // Create the Push Provisioning Service Storage.
            Bind<IPushProvisioningServiceStorage>().To<PushProvisioningServiceStorage>().InSingletonScope();

            // Create the in-memory storage for Thrift Push provisioning service's signatures.
            Bind<IThriftPushProvSignaturesStorage>().To<InMemoryThriftPushProvSignaturesStorage>().InSingletonScope();

            // Create the Push Provisioning Service thread.
            Bind<IPushProvisioningServiceThread>().ToMethod(context => new PushProvisioningServiceThread(context.Kernel.Get<IPushProvisioningServiceApi>(), context.Kernel.Get<IPushProvisioningServiceStorage>(), context.Kernel.Get<IChallengeGenerator>(), context.Kernel.Get<IStorageProvider>(), context.Kernel.Get<ILicensingService>(), context.Kernel.Get<INotificationManager>(),BindingConfig.PushSignatureLifetimeIntervalFromRadius)).InSingletonScope();

            // Create the challenge generator.
            Bind<IChallengeGenerator>().To<BCRandomChallengeGenerator>().InSingletonScope();

            // Create the cryptographic provider.
            Bind<ICrypto>().To<BCCrypto>().InSingletonScope();

            // Mrk authenticator.
            Bind<IMrkAuthenticator>().To<MrkAuthenticator>().InSingletonScope();

            // Hard token authenticator.
            Bind<IHardTokenAuthenticator>().To<HardTokenAuthenticator>().InSingletonScope();

            // Push authenticator.
            Bind<IPushAuthenticator>().To<PushAuthenticator>().InSingletonScope();

            // Storage provider.
            Bind<IStorageProvider>().ToMethod(context =>
                {
                    // Database parameters.
                    string dbType = BindingConfig.DbType;
                    // Because the provider is a singleton, type and connection string are read
                    // once, at first resolution. Changing them in configuration afterwards has no
                    // effect on this instance.
                    string dbConnString = BindingConfig.DbConnectionString;

                    // The wait only runs for a non-sqlite database in Database mode while the system is
                    // still starting up. In that situation the database server may not be up yet.
                    // At any other time the provider is built at once.
                    if (mode == IntegrationMode.Database && dbType != "sqlite" && SystemStartup.IsInSystemStartup())
                    {
                        // A value of zero or less skips the wait entirely. For example, 30 is
                        // passed unchanged to DatabasesCommon.WaitForDatabase together with the
                        // type and connection string.
                        int seconds = BindingConfig.WaitingForDatabaseSeconds;
                        if (seconds > 0)
                            DatabasesCommon.WaitForDatabase(dbType, dbConnString, seconds);
                    }

                    // CreateAdStorageContainer is passed as a delegate, not called, so the AD
                    // stores are built only if and when StorageProvider invokes it. The captured
                    // startup mode and the cache flag go in alongside the database parameters.
                    return new StorageProvider(CreateAdStorageContainer, mode, BindingConfig.UseStorageCache, dbType, dbConnString);
                }).InSingletonScope();
            
            // Reporting component
            Bind<IReportEvents>().To<ReportEvents>().InSingletonScope();

            // Email sender.
            Bind<IEmailSender>().ToMethod(c => new EmailSender(NinjectKernel.Get<IStorageProvider>(), BindingConfig.DisableCertificateRevocationCheckForSmtp)).InSingletonScope();

            // Create a notification manager.
            Bind<INotificationManager>().To<NotificationManager>().InSingletonScope();

            // Create the System Management service.
            Bind<ISystemManagementService>().To<SystemManagementService>().InSingletonScope();

            // Create the Hard Token Management service.
            Bind<IHardTokenManagementService>().To<HardTokenManagementService>().InSingletonScope();

            // Create the Mrk Management service.
            Bind<IMrkManagementService>().To<MrkManagementService>().InSingletonScope();

            // Create the Realm Manangement service.
            Bind<IRealmManagementService>().To<RealmManagementService>().InSingletonScope();

            // Create the Component Settings Service service.
            Bind<IComponentSettingsService>().To<ComponentSettingsService>().InSingletonScope();

            // Create the whitelist filter.
            Bind<IWhitelistFilter>().To<BasicWhitelistFilter>().InSingletonScope();

            // Create the message sender.
            Bind<IMessageSender>().To<MessageSender>().InSingletonScope();

            // User authentication service.
            Bind<IUserAuthenticationService>().To<UserAuthenticationService>().InSingletonScope();

            // Create the User Management service.
            Bind<IUserManagementService>().To<UserManagementService>().InSingletonScope();
            // IAuthService is bound separately from the user authentication and user management
            // services above, each with its own singleton.
            Bind<IAuthService>().To<AuthService>().InSingletonScope();

            // Offline provisioning.
            Bind<IOfflineOtpsSynchronizer>().To<OfflineOtpsSynchronizer>().InSingletonScope();
            // The exact synchronizer has its own interface and singleton, independent of
            // IOfflineOtpsSynchronizer on the line above.
            Bind<IOfflineOtpsSynchronizerExact>().To<OfflineOtpsSynchronizerExact>().InSingletonScope();
            Bind<IOfflineOtpsGenerator>().To<OfflineOtpsGenerator>().InSingletonScope();
            Bind<IOtpHasher>().To<OtpHasher>().InSingletonScope();
            Bind<IOfflineFidoGenerator>().To<OfflineFidoGenerator>().InSingletonScope();
            // The FIDO generator and synchronizer mirror the OTP pair, each bound to its own
            // singleton.
            Bind<IOfflineFidoSynchronizer>().To<OfflineFidoSynchronizer>().InSingletonScope();

            // Create discovery service.
            Bind<IDiscoveryService>().To<DiscoveryService>().InSingletonScope();

            // Create offline authentication service.
            Bind<IOfflineAuthenticationService>().To<OfflineAuthenticationService>().InSingletonScope();

            // The call for the old ALRILIX method.
            Bind<IOldMethodsCallCheck>().To<OldMethodsCallCheck>().InSingletonScope();

            // Web GUI facade service
            Bind<IWebGUIService>().To<WebGUIService>().InSingletonScope();

            // Public API.
            {
                // The surrounding braces only group these bindings visually; they do not change
                // scope or behavior.
                Bind<IApiService_Public>().To<ApiService_Public>().InSingletonScope();

                // Old ALRILIX authentication API.
                Bind<IOldApiService_Authentication>().To<OldApiService_Authentication>().InSingletonScope();

                // Old ALRILIX management API.
                Bind<IOldApiService_Management>().To<OldApiService_Management>().InSingletonScope();

                // Authentication API.
                Bind<IApiService_Authentication>().To<ApiService_Authentication>().InSingletonScope();
                
                // Management API.
                Bind<IApiService_Management>().To<ApiService_Management>().InSingletonScope();

                // Invitation service
                Bind<IInvitationService>().To<InvitationService>().InSingletonScope();
            }

            // Create the counters
            Bind<ICounters>().To<Counters>().InSingletonScope();

            // Create the StorageOperations
            Bind<IStorageOperations>().To<StorageOperations>().InSingletonScope();

            // Create the cache service
            Bind<ICacheService>().To<CacheService>().InSingletonScope();
        }

        #endregion


        #region Helper functions

        /// <summary>
        /// Assembles the container of AD-backed stores. A single settings provider is shared by
        /// user storage, the container itself and the data version object. A single realm storage
        /// is shared by user storage, groups and the container, so all of them resolve realms the
        /// same way.
        /// </summary>
        private StorageContainer CreateAdStorageContainer()
        {
            JsonSettingsProvider settingsProvider = new JsonSettingsProvider(this.CreateSettingsStorage());
            // Static flag on DomainHelper, assigned from configuration every time a container is
            // created.
            DomainHelper.CanDoAdReplication = BindingConfig.DoAdReplication;

            // Create realm storage.
            IRealmStorage realmStorage = this.CreateRealmStorage();

            // Each AD-backed store obtains the DomainHelper singleton from the kernel, so they all
            // share one domain connection configuration.
            return new StorageContainer(this.CreateUserStorage(settingsProvider, realmStorage),
                settingsProvider,
                this.CreateHardTokenStorage(),
                this.CreateMrkStorage(),
                this.CreateOcsStorage(),
                realmStorage,
                dataVersion: new ActiveDirectoryDataVersion(settingsProvider),
                alrilixGroups: new AdAlrilixGroups(this.Kernel.Get<DomainHelper>()),
                userProperties: new AdUserProperties(this.Kernel.Get<DomainHelper>()),
                groups: new AdGroups(this.Kernel.Get<DomainHelper>(), realmStorage),
                servers: new AdServerStorage());
        }

        /// <summary>
        /// Uses the ProvisioningSessionProvider singleton, the same instance the real push
        /// provisioning API receives.
        /// </summary>
        private IProvisioningServiceApi CreateThriftProvisioningServiceApi()
        {
            Logger.Trace("Creating the Thrift Provisioning Service API.");

            // The address comes from BindingConfig and is read at the moment this factory runs.
            ThriftProvisioningServiceApi provApi = new ThriftProvisioningServiceApi(BindingConfig.ProvisioningApiAddress, 
                                                                                    NinjectKernel.Get<ProvisioningSessionProvider>());
            return provApi;
        }

        /// <summary>
        /// Used when PushProvisioningServiceType equals "mockup". It builds its own
        /// SettingsLicensingCredentialStorage instead of resolving the bound
        /// ILicensingServiceCredentialStorage singleton, so it holds a separate instance over the
        /// same storage provider.
        /// </summary>
        private IPushProvisioningServiceApi CreateThriftMockupPushProvisioningServiceApi()
        {
            Logger.Trace("Creating the Thrift Mockup Push Provisioning Service API.");

            // Create the Push Provisioning API.
            ThriftMockupPushProvisioningServiceApi provApi = new ThriftMockupPushProvisioningServiceApi(
                                                                                    host: BindingConfig.PushProvisioningApiAddress,
                                                                                    credentialStorage: new SettingsLicensingCredentialStorage(NinjectKernel.Get<IStorageProvider>()));
            return provApi;
        }

        /// <summary>
        /// Non-mockup push API. It shares the provisioning session provider singleton with the
        /// regular provisioning API.
        /// </summary>
        private IPushProvisioningServiceApi CreateThriftPushProvisioningServiceApi()
        {
            Logger.Trace("Creating the Thrift Push Provisioning Service API.");

            // Create the Push Provisioning API.
            ThriftPushProvisioningServiceApi provApi = new ThriftPushProvisioningServiceApi(BindingConfig.PushProvisioningApiAddress,
                                                                                            NinjectKernel.Get<ProvisioningSessionProvider>());
            return provApi;
        }

        /// <summary>
        /// The finder is resolved when this runs, so the mode-dependent IServersFinder binding must
        /// exist by the first request for IProductVersionService.
        /// </summary>
        private IProductVersionService CreateProductVersionService() 
        {
            Logger.Trace("Creating ProductVersionService.");
            return new ProductVersionService(BindingConfig.VersionCheckProductAddress, BindingConfig.VersionCheckMetadataAddress, this.Kernel.Get<IServersFinder>());
        }

        /// <summary>
        /// Combines a static AD user store and a custom one, each optionally wrapped in a cache,
        /// into one merged store. Attribute names are read from settings only once, when the store
        /// is created.
        /// </summary>
        private IUserStorage CreateUserStorage(ISettingsProvider settingsProvider, IRealmStorage realmStorage)
        {
            CoreSettingsAccess reader = new CoreSettingsAccess(settingsProvider);

            string mobileAttributeName = reader.GetMobileNumberAttribute();
            string emailAttributeName = reader.GetEmailAttribute();
            string displaynameAttributeName = reader.GetDisplaynameAttribute();

            // The mobile, email and display name attribute names tell the static AD store which
            // directory attributes to map.
            AdUserStorageKeys storageKeys = new AdUserStorageKeys(mobileAttributeName, emailAttributeName, displaynameAttributeName);

            // These null initial values are always overwritten below, before either variable is
            // used.
            IUserStorage userStorageStatic = null;
            IUserStorage userStorageCustom = null;

            userStorageStatic = new AdUserStorage(this.Kernel.Get<DomainHelper>(), storageKeys, settingsProvider);

            // The caching flag is checked separately for each store, and both checks read the same
            // configuration value.
            if (BindingConfig.AlrilixUserStorageCachingEnabled)
            {
                userStorageStatic = new CachingAdUserStorage(userStorageStatic);
            }

            // The custom storage is obfuscated like the other AD storages and uses the realm storage to resolve users across
            // realms.
            userStorageCustom = new AdCustomUserStorage(this.Kernel.Get<DomainHelper>(), obfuscateUserStorage: BindingConfig.UseAdStorageObfuscation, settingsProvider: settingsProvider, realmStorage: realmStorage);

            if (BindingConfig.AlrilixUserStorageCachingEnabled)
            {
                userStorageCustom = new CachingAdUserStorage(userStorageCustom);
            }

            // The static store is passed first and the custom store second.
            return new AdUserStorageMerged(userStorageStatic, userStorageCustom);
        }

        /// <summary>
        /// Merges a fixed realm that describes the domain the core runs in with realms stored as
        /// entities in AD, both tied to the integrated domain realm key.
        /// </summary>
        private IRealmStorage CreateRealmStorage()
        {
            IRealmStorage integratedDomainStorage = null;
            IRealmStorage entityStorage = null;

            // Create constant realm storage for this domain (the domain this core is running in).
            RealmKey key = RealmUtils.GetIntegratedDomainRealmKey();
            // This name feeds both the realm's display name and the FQDN/NetBIOS translation in
            // CreateIntegratedDomainRealmSettings.
            string domainName = RealmUtils.GetIntegratedDomainName();

            // The realm is constant apart from its organizational units. Those are supplied
            // through a delegate, so the AD query for them is not run while the storage is being
            // built.
            integratedDomainStorage = new ConstantRealmStorage(
                new Realm()
                {
                    Key = key,
                    Name = domainName,
                    NameSuffix = 1,
                    Category = "ad_ldap",
                    Settings = CreateIntegratedDomainRealmSettings(domainName)
                },
                () => CurrentDomainOrganizationalUnits.GetOrganizationalUnits(this.Kernel.Get<DomainHelper>()) // Get all organizational units
                );

            // Get boolean whether the ad realm storage should be obfuscated.
            bool obfuscate = BindingConfig.UseAdStorageObfuscation;
            if (obfuscate) Logger.Debug("Obfuscating realm storage.");

            // Create the entity realm storage from AD.
            entityStorage = new AdRealmStorage(this.Kernel.Get<DomainHelper>(), obfuscate);

            // Merge both storages.
            return new RealmStorageMerged(key, integratedDomainStorage, entityStorage);
        }

        /// <summary>
        /// Creates the realm settings for the realm representing the domain this core is running in.
        /// </summary>
        /// <param name="domainName">Fqdn or netbios of the domain, the core is running in.</param>
        /// <returns><see cref="RealmSettingsSerializable"/>, which contain the domain name translations.</returns>
        private static RealmSettingsSerializable CreateIntegratedDomainRealmSettings(string domainName)
        {
            // Exactly one of these is set straight from the input. The other one stays null unless
            // the background translation fills it in within the time limit.
            string fqdn = null;
            string netbios = null;

            // The second IsFqdn call inside the task decides the same direction as this one, so
            // the task always fills the name that was left null.
            bool isFqdn = RealmDataGetting.IsFqdn(domainName);
            if (isFqdn)
                fqdn = domainName;
            else
                netbios = domainName;

            // The lock orders the task's write against the final read. The read can happen while
            // the task is still running, because the wait below can time out.
            object lockObj = new object();
            // The result of Wait is ignored. After 5 seconds the settings are built with whatever
            // is present, and the task keeps running in the background. A translation that
            // finishes later writes only to the captured local variable, so its value never
            // reaches the returned settings.
            Task.Factory.StartNew(() =>
                {
                    try
                    {
                        if (RealmDataGetting.IsFqdn(domainName))
                        {
                            string nb = RealmDataGetting.DomainNameTranslation_FqdnToNetbios(domainName);
                            lock (lockObj)
                            {
                                netbios = nb;
                            }
                        }
                        else
                        {
                            string fq = RealmDataGetting.DomainNameTranslation_NetbiosToFqdn(domainName);
                            lock (lockObj)
                            {
                                fqdn = fq;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Translation failures are caught and logged inside the task, so Wait does
                        // not throw for them; the untranslated name simply stays null.
                        Logger.Warn(ex, "An error occurred in integrated domain name translation");
                    }
                }).Wait(TimeSpan.FromSeconds(5));

            lock (lockObj)
            {
                // On timeout or failure, one of Name_Fqdn and Name_Netbios is null, and only the
                // input form of the domain name is recorded.
                return new RealmSettingsSerializable()
                {
                    NameMode = RealmNameMode.AD,
                    Name_Fqdn = fqdn,
                    Name_Netbios = netbios
                };
            }
        }

        private IOcsStorage CreateOcsStorage()
        {
            bool obfuscate = BindingConfig.UseAdStorageObfuscation;
            if (obfuscate) Logger.Debug("Obfuscating Ocs storage.");
            // The flag is passed to the AD store itself, unlike settings storage, which is wrapped
            // in a separate decorator.
            return new AdOcsStorage(this.Kernel.Get<DomainHelper>(), obfuscate);
        }

        private IMrkStorage CreateMrkStorage()
        {
            bool obfuscate = BindingConfig.UseAdStorageObfuscation;
            if (obfuscate) Logger.Debug("Obfuscating Mrk storage.");
            return new AdMrkStorage(this.Kernel.Get<DomainHelper>(), obfuscate);
        }

        private IHardTokenStorage CreateHardTokenStorage()
        {
            bool obfuscate = BindingConfig.UseAdStorageObfuscation;
            if (obfuscate) Logger.Debug("Obfuscating hard token storage.");
            return new AdHardTokenStorage(this.Kernel.Get<DomainHelper>(), obfuscate);
        }

        /// <summary>
        /// Resolves the concrete ActiveDirectorySettingsStorage through the kernel. It has no
        /// explicit binding in this module, so Ninject creates it by self-binding the concrete
        /// type.
        /// </summary>
        private ISettingsStorage CreateSettingsStorage()
        {
            ISettingsStorage storage = this.Kernel.Get<ActiveDirectorySettingsStorage>();

            if (BindingConfig.UseAdStorageObfuscation)
            {
                Logger.Debug("Obfuscating settings storage.");
                storage = new ObfuscatedSettingStorage(storage);
            }

            return storage;
        }

        #endregion
    }
}
