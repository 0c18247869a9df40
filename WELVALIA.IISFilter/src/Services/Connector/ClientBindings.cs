/*
 * Ninject module that picks, from static BindingConfig flags, which implementation each connector
 * service interface resolves to. For most interfaces a flag chooses either an in-process stub or a
 * retrying wrapper built around an AutoRetryableService creator. The creator's delegate is
 * WelvaliaServiceFinder.FindService for that same interface, so every remote service is located
 * through the one singleton finder bound here. All bindings are singletons. The if-conditions read
 * BindingConfig during Load, but the ToMethod factories run only on first resolution, and only
 * then is the finder fetched through Connector.GetBinding. IMrkManagementService and
 * IComponentSettingsService have no stub switch and always use the remote wrapper.
 */
using System.Net.Security;
using System.ServiceModel;
using WELVALIA.Services;
using WELVALIA.Services.Connector.Services;
using WELVALIA.Services.Shared.Settings;
using WELVALIA.Utilities.Cryptography;
using WELVALIA.Utilities.Network;
using WELVALIA.Utilities.Network.Dns;
using Ninject.Modules;
using WELVALIA.SystemSettings.Model;
using WELVALIA.Utilities;
using WELVALIA.Utilities.Collections;
using NLog;
using BindingConfig = WELVALIA.Services.Connector.BindingConfig;
using WELVALIA.Services.Interfaces.Services;

namespace WELVALIA.Services.Connector {
    public class ClientBindings : NinjectModule {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public override void Load() {
            Logger.Trace("Ninject Load:  Loading service modules.");

            // The credential-less DomainHelper is used when any one of name, password or username
            // is null or empty, so all three must be set to get the one with credentials. Those
            // values are read again inside the factory when the singleton is first built.
            if (string.IsNullOrEmpty(BindingConfig.DomainName) || string.IsNullOrEmpty(BindingConfig.DomainPassword) || string.IsNullOrEmpty(BindingConfig.DomainUsername)) {
                Bind<DomainHelper>().ToMethod(c => new DomainHelper()).InSingletonScope();
            }
            else {
                Bind<DomainHelper>().ToMethod(c => new DomainHelper(BindingConfig.DomainName, BindingConfig.DomainUsername, BindingConfig.DomainPassword)).InSingletonScope();
 
            }

            // A stubbed DNS helper wins over an override: with SrvStubbed set, SrvOverride is
            // ignored. With neither set the real DnsHelper is used; otherwise OverriddenDnsHelper
            // receives the override string.
            if (BindingConfig.SrvStubbed) {
                Bind<IDnsHelper>().To<StubbedDnsHelper>().InSingletonScope();                 
            }
            else if (string.IsNullOrEmpty(BindingConfig.SrvOverride))  {
                Bind<IDnsHelper>().To<DnsHelper>().InSingletonScope();                  
            }
            else {
                Bind<IDnsHelper>().ToMethod(context => new OverriddenDnsHelper(BindingConfig.SrvOverride)).InSingletonScope();
            }

            // The one finder shared by every FindService delegate below.
            Bind<WelvaliaServiceFinder>().ToSelf().InSingletonScope();

            if (BindingConfig.SettingServiceStubbed) {
                Logger.Info("Custom binding key for settings service found.  Service starting with custom bindings.");
                // This stub is built by a factory, while the other stubs in this module are bound
                // by type.
                Bind<ISettingsService>().ToMethod(context => new WELVALIA.Services.Shared.Stubbed.InMemorySettingsService()).InSingletonScope();       
            }
            else {
                // The method group FindService<ISettingsService> is bound to the finder instance
                // that Connector.GetBinding returns when this factory runs, which is the first
                // resolution of ISettingsService and not Load. Connector must therefore be able to
                // resolve WelvaliaServiceFinder by that point.
                Bind<ISettingsService>().ToMethod(context => new Services.SettingsServiceWithRetry(
                        new AutoRetryableService<WELVALIA.Services.Interfaces.Services.ISettingsService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.ISettingsService>))
                    ).InSingletonScope();
            }

            if (BindingConfig.AuthServiceStubbed) {
                Logger.Info("Custom binding key for auth service found.  Service starting with custom bindings.");
                Bind<IAuthenticationService>().To<WELVALIA.Services.Shared.Stubbed.StubbedAuthenticationService>().InSingletonScope();
            }
            else {
                // The same pattern as the settings service: AuthWithRetry wraps an
                // AutoRetryableService whose creator locates IAuthenticationService through the
                // finder.
                Bind<IAuthenticationService>().ToMethod(context => new Services.AuthWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.IAuthenticationService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.IAuthenticationService>))
                        ).InSingletonScope();
            }



            if (BindingConfig.UserAuthServiceStubbed) {
                Logger.Info("Custom binding key for user auth service found.  Service starting with custom bindings.");
                Bind<IUserAuthenticationService>().To<WELVALIA.Services.Shared.Stubbed.StubbedUserAuthenticationService>().InSingletonScope();
            }
            else {
                // Each remote binding pairs a wrapper made for its interface with the generic
                // AutoRetryableService creator typed on that same interface, and FindService is
                // called with that type as well.
                Bind<IUserAuthenticationService>().ToMethod(context => new Services.UserAuthWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.IUserAuthenticationService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.IUserAuthenticationService>))
                        ).InSingletonScope();
            }

            if (BindingConfig.OfflineAuthServiceStubbed) {
                Logger.Info("Custom binding key for offline auth service found.  Service starting with custom bindings.");
                // The stub flags are independent, so any mix of stubbed and remote services can be
                // configured at once.
                Bind<IOfflineAuthenticationService>().To<WELVALIA.Services.Shared.Stubbed.StubbedOfflineAuthenticationService>().InSingletonScope();
            }
            else {
                Bind<IOfflineAuthenticationService>().ToMethod(context => new Services.OfflineAuthWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.IOfflineAuthenticationService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.IOfflineAuthenticationService>))
                        ).InSingletonScope();

            }

            if (BindingConfig.SystemManagementServiceStubbed) {
                Logger.Info("Stubbed binding key for System Management service found.");
                // A stubbed service is bound by type, so Ninject constructs it on first request
                // and then reuses it as a singleton.
                Bind<ISystemManagementService>().To<WELVALIA.Services.Shared.Stubbed.StubbedSystemManagementService>().InSingletonScope();
            }
            else {
                Bind<ISystemManagementService>().ToMethod(context => new Services.SystemManagementServiceWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.ISystemManagementService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.ISystemManagementService>))
                        ).InSingletonScope();

            }

            if (BindingConfig.LicensingServiceStubbed) {
                Logger.Info("Stubbed binding key for Licensing server found.");
                Bind<ILicensingService>().To<WELVALIA.Services.Shared.Stubbed.StubbedLicensingServce>().InSingletonScope();
            }
            else {
                // Like the bindings above, the finder lookup for this service happens only when
                // ILicensingService is first resolved.
                Bind<ILicensingService>().ToMethod(context => new Services.LicenseServiceWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.ILicensingService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.ILicensingService>))
                        ).InSingletonScope();
            }

            if (BindingConfig.ProductVersionServiceStubbed) {
                Logger.Info("Stubbed binding key for Product version found.");
                Bind<IProductVersionService>().To<WELVALIA.Services.Shared.Stubbed.StubbedProductVersionService>().InSingletonScope();
            }
            else {
                // Follows the same stub-or-remote choice as the other services.
                Bind<IProductVersionService>().ToMethod(context => new Services.ProductVersionServiceWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.IProductVersionService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.IProductVersionService>))
                        ).InSingletonScope();

            }

            if (BindingConfig.StatisticsServiceStubbed) {
                Logger.Info("Stubbed binding key for Statistics server found.");
                Bind<IStatisticsService>().To<WELVALIA.Services.Shared.Stubbed.StubbedStatisticsService>().InSingletonScope();
            }
            else {
                // Follows the same stub-or-remote choice as the other services.
                Bind<IStatisticsService>().ToMethod(context => new Services.StatisticsServiceWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.IStatisticsService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.IStatisticsService>))
                        ).InSingletonScope();
            }

            if (BindingConfig.HardTokenManagementServiceStubbed) {
                Logger.Info("Stubbed binding key for Hard Token Management service found.");
                Bind<IHardTokenManagementService>().To<WELVALIA.Services.Shared.Stubbed.StubbedHardTokenManagementService>().InSingletonScope();
            }
            else {
                // Follows the same stub-or-remote choice as the other services.
                Bind<IHardTokenManagementService>().ToMethod(context => new Services.HardTokenManagementServiceWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.IHardTokenManagementService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.IHardTokenManagementService>))
                        ).InSingletonScope();
            }

            // There is no stub flag for this service, so even a configuration that stubs
            // everything else resolves IMrkManagementService through the finder.
            Bind<IMrkManagementService>().ToMethod(context => new Services.MrkManagementServiceWithRetry(
                    new AutoRetryableService<WELVALIA.Services.Interfaces.Services.IMrkManagementService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.IMrkManagementService>))
                ).InSingletonScope();

            // Likewise has no stub option and always goes through the finder.
            Bind<IComponentSettingsService>().ToMethod(context => new Services.ComponentSettingsServiceWithRetry(
                new AutoRetryableService<WELVALIA.Services.Interfaces.Services.IComponentSettingsService>.ServiceCreator(Connector.GetBinding<WelvaliaServiceFinder>().FindService<WELVALIA.Services.Interfaces.Services.IComponentSettingsService>))
                    ).InSingletonScope();
        }
    }
}
