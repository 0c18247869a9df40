/*
 * Registers the connector's service bindings as a Ninject module. For most service interfaces, a
 * flag on BindingConfig picks either a local stub or a WithRetry wrapper. The wrapper is built
 * lazily by a factory lambda that fetches the WelvaliaServiceFinder through Connector.GetBinding
 * and passes its FindService<T> method as the delegate that creates the remote service. Every
 * binding is in singleton scope, so each factory runs at most once per kernel and later
 * resolutions reuse that instance. DomainHelper and IDnsHelper are chosen from the domain
 * credentials and SRV settings in the same module.
 */
using System.ServiceModel;
using WELVALIA.Services.Connector.Services;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Shared.Stubbed;
using WELVALIA.Utilities.Network;
using NLog;
using Ninject;
using Ninject.Modules;
using WELVALIA.Utilities.Network.Dns;

namespace WELVALIA.Services.Connector
{
    public class ClientBindings : NinjectModule
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Ninject calls Load when the module is added to a kernel; bindings are only registered
        /// here, and no bound instance is created until its interface is first resolved.
        /// </summary>
        public override void Load()
        {

            Logger.Trace("Ninject Load:  Loading service modules.");

            //Domain Helper Binding
            if (string.IsNullOrEmpty(BindingConfig.DomainName) || string.IsNullOrEmpty(BindingConfig.DomainPassword) || string.IsNullOrEmpty(BindingConfig.DomainUsername))
            {
                // Taken when any one of the domain name, username or password is null or empty.
                // For example, a configured name and username with an empty password still land
                // here and use the parameterless DomainHelper.
                Bind<DomainHelper>().ToMethod(c => new DomainHelper()).InSingletonScope();
            }
            else
            {
                // All three values are present, so the helper is built with the configured domain
                // and credentials.
                Bind<DomainHelper>().ToMethod(
                    c =>
                    new DomainHelper(BindingConfig.DomainName, BindingConfig.DomainUsername, BindingConfig.DomainPassword))
                                            .InSingletonScope();
            }
            // The stub flag takes precedence over SrvOverride: with SrvStubbed set, any override
            // value is ignored.
            if (BindingConfig.SrvStubbed)
            {
                Bind<IDnsHelper>().To<StubbedDnsHelper>().InSingletonScope();
            }
            else
            {
                // string.IsNullOrEmpty treats an empty override like an absent one, so both fall
                // through to the standard DnsHelper.
                if (string.IsNullOrEmpty(BindingConfig.SrvOverride))
                {
                    Bind<IDnsHelper>().To<DnsHelper>().InSingletonScope();
                }
                else
                {
                    // A non-empty SrvOverride is handed to OverriddenDnsHelper. The lambda reads
                    // BindingConfig again when the helper is first resolved, not when Load runs.
                    Bind<IDnsHelper>().ToMethod<OverriddenDnsHelper>(context =>
                    {
                        return new OverriddenDnsHelper(BindingConfig.SrvOverride);
                    }).InSingletonScope();
                }
            }

            // The finder is bound to itself as a singleton; the service factories below obtain it
            // through Connector.GetBinding when they run.
            Bind<WelvaliaServiceFinder>().ToSelf().InSingletonScope();

            if (BindingConfig.SettingServiceStubbed)
            {
                Logger.Info("Custom binding key for settings service found.  Service starting with custom bindings.");
                // The settings stub needs no constructor arguments, so the lambda simply creates
                // an InMemorySettingsService.
                Bind<ISettingsService>().ToMethod<InMemorySettingsService>(
                    context =>
                    {
                        return new InMemorySettingsService();
                    })
                    .InSingletonScope();
            }
            else
            {
                // The method group FindService<ISettingsService> is converted to the wrapper's
                // ServiceCreator delegate without being invoked here, so the wrapper decides when
                // the remote service is looked up. Connector.GetBinding itself is called once,
                // when ISettingsService is first resolved.
                Bind<ISettingsService>().ToMethod<SettingsServiceWithRetry>(
                    context =>
                    {
                        return new SettingsServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<ISettingsService>);
                    })
                    .InSingletonScope();
            }

            // The remaining service pairs follow the same pattern: a stub bound by type when its
            // flag is set, otherwise a retry wrapper created from the finder's matching
            // FindService<T>.
            if (BindingConfig.AuthServiceStubbed)
            {
                Logger.Info("Custom binding key for auth service found.  Service starting with custom bindings.");
                Bind<IAuthenticationService>().To<StubbedAuthenticationService>().InSingletonScope();
            }
            else
            {
                Bind<IAuthenticationService>().ToMethod<AuthWithRetry>(
                    context =>
                    {
                        return new AuthWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IAuthenticationService>);
                    })
                    .InSingletonScope();
            }

            if (BindingConfig.UserAuthServiceStubbed)
            {
                Logger.Info("Custom binding key for user auth service found.  Service starting with custom bindings.");
                Bind<IUserAuthenticationService>().To<StubbedUserAuthenticationService>().InSingletonScope();
            }
            else
            {
                Bind<IUserAuthenticationService>().ToMethod<UserAuthWithRetry>(
                    context =>
                    {
                        return new UserAuthWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IUserAuthenticationService>);
                    })
                    .InSingletonScope();
            }

            if (BindingConfig.OfflineAuthServiceStubbed)
            {
                Logger.Info("Custom binding key for offline auth service found.  Service starting with custom bindings.");
                Bind<IOfflineAuthenticationService>().To<StubbedOfflineAuthenticationService>().InSingletonScope();
            }
            else
            {
                Bind<IOfflineAuthenticationService>().ToMethod<OfflineAuthWithRetry>(
                    context =>
                    {
                        return new OfflineAuthWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IOfflineAuthenticationService>);
                    })
                    .InSingletonScope();
            }

            if (BindingConfig.SystemManagementServiceStubbed)
            {
                Logger.Info("Stubbed binding key for System Management service found.");
                Bind<ISystemManagementService>().To<StubbedSystemManagementService>().InSingletonScope();
            }
            else
            {
                Bind<ISystemManagementService>().ToMethod<SystemManagementServiceWithRetry>(
                    context =>
                    {
                        return new SystemManagementServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<ISystemManagementService>);
                    })
                    .InSingletonScope();
            }

            if (BindingConfig.LicensingServiceStubbed)
            {
                Logger.Info("Stubbed binding key for Licensing server found.");
                Bind<ILicensingService>().To<StubbedLicensingServce>().InSingletonScope();
            }
            else
            {
                Bind<ILicensingService>().ToMethod<LicenseServiceWithRetry>(
                    context =>
                    {
                        return new LicenseServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<ILicensingService>);
                    })
                    .InSingletonScope();
            }

            if (BindingConfig.ProductVersionServiceStubbed)
            {
                Logger.Info("Stubbed binding key for Product version found.");
                Bind<IProductVersionService>().To<StubbedProductVersionService>().InSingletonScope();
            }
            else
            {
                Bind<IProductVersionService>().ToMethod<ProductVersionServiceWithRetry>(
                    context =>
                    {
                        return new ProductVersionServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IProductVersionService>);
                    })
                    .InSingletonScope();
            }

            if (BindingConfig.StatisticsServiceStubbed)
            {
                Logger.Info("Stubbed binding key for Statistics server found.");
                Bind<IStatisticsService>().To<StubbedStatisticsService>().InSingletonScope();
            }
            else
            {
                Bind<IStatisticsService>().ToMethod<StatisticsServiceWithRetry>(
                    context =>
                    {
                        return new StatisticsServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IStatisticsService>);
                    })
                    .InSingletonScope();
            }

            if (BindingConfig.HardTokenManagementServiceStubbed)
            {
                Logger.Info("Stubbed binding key for Hard Token Management service found.");
                Bind<IHardTokenManagementService>().To<StubbedHardTokenManagementService>().InSingletonScope();
            }
            else
            {
                Bind<IHardTokenManagementService>().ToMethod<HardTokenManagementServiceWithRetry>(
                    context =>
                    {
                        return new HardTokenManagementServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IHardTokenManagementService>);
                    }).InSingletonScope();
            }

            // IMrkManagementService and IComponentSettingsService have no stub flag, so they are
            // always bound to retry wrappers, even when every other service is stubbed.
            Bind<IMrkManagementService>().ToMethod<MrkManagementServiceWithRetry>(
                context =>
                {
                    return new MrkManagementServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IMrkManagementService>);
                }).InSingletonScope();

            Bind<IComponentSettingsService>().ToMethod<ComponentSettingsServiceWithRetry>(
                context =>
                {
                    return new ComponentSettingsServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IComponentSettingsService>);
                }).InSingletonScope();
        }
    }
}
