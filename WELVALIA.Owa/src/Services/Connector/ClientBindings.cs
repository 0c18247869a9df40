/*
 * Registers the connector's service implementations with Ninject, picking each one from
 * BindingConfig flags as they stand when Load runs. Each remote service is bound either to a
 * stubbed or in-memory local object or to a retry wrapper that is given
 * WelvaliaServiceFinder.FindService for its interface. The finder is a singleton, so all wrappers
 * share one discovery state. The service bindings are singletons too, so each wrapper is built
 * once, on first resolution.
 */
using WELVALIA.Services.Connector.Services;
using WELVALIA.Services.Connector.SrvLookup;
using WELVALIA.Services.Interfaces.Services;
using WELVALIA.Services.Shared.Stubbed;
using WELVALIA.Utilities.Network;
using Ninject;
using Ninject.Activation;
using Ninject.Modules;
using NLog;

namespace WELVALIA.Services.Connector
{
	public class ClientBindings : NinjectModule
	{
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		public override void Load()
		{
			Logger.Trace("Ninject Load:  Loading service modules.");

			// Credentials are passed only when name, username and password are all non-empty;
			// otherwise the parameterless DomainHelper is bound. No scope is given, so Ninject's
			// default transient scope builds a new helper on each resolution.
			if (string.IsNullOrEmpty(BindingConfig.DomainName) || string.IsNullOrEmpty(BindingConfig.DomainPassword) || string.IsNullOrEmpty(BindingConfig.DomainUsername))
			{
				Bind<DomainHelper>().ToMethod(c => new DomainHelper());
			}
			else
			{
				Bind<DomainHelper>().ToMethod(c => new DomainHelper(BindingConfig.DomainName, BindingConfig.DomainUsername, BindingConfig.DomainPassword));
			}

			// Stubbing wins over an override: SrvOverride is checked only when SrvStubbed is
			// false.
			if (BindingConfig.SrvStubbed)
			{
				Bind<ISrvLibrary>().To<StubbedSrvLibrary>();
			}
			else if (string.IsNullOrEmpty(BindingConfig.SrvOverride))
			{
				Bind<ISrvLibrary>().To<SrvLibrary>();
			}
			else
			{
				Bind<ISrvLibrary>().To<OverriddenSrvLibrary>();
			}

			Bind<WelvaliaServiceFinder>().ToSelf().InSingletonScope();

			if (BindingConfig.SettingServiceStubbed)
			{
				Logger.Info("Custom binding key for settings service found.  Service starting with custom bindings.");
				Bind<ISettingsService>().ToMethod(context =>
				{
					var settingsService = new InMemorySettingsService();

					settingsService.PopulateWithDefaults();

					return settingsService;
				}).InSingletonScope();
			}
			else
			{
				// The lambda runs on first resolution, not during Load, so the finder and its
				// ISrvLibrary are resolved at that point. The wrapper receives the finder's
				// FindService method, not an open channel.
				Bind<ISettingsService>().ToMethod(
					context => new SettingsServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<ISettingsService>)).InSingletonScope();
			}

			if (BindingConfig.AuthServiceStubbed)
			{
				Logger.Info("Custom binding key for auth service found.  Service starting with custom bindings.");
				Bind<IAuthenticationService>().To<StubbedAuthenticationService>().InSingletonScope();
			}
			else
			{
				Bind<IAuthenticationService>().ToMethod(
					context => new AuthWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IAuthenticationService>)).InSingletonScope();
			}

			if (BindingConfig.LicensingServiceStubbed)
			{
				Logger.Info("Stubbed binding key for Licensing server found.");
				Bind<ILicensingService>().To<StubbedLicensingServce>().InSingletonScope();
			}
			else
			{
				Bind<ILicensingService>().ToMethod(
					context => new LicenseServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<ILicensingService>)).InSingletonScope();
			}

			if (BindingConfig.StatisticsServiceStubbed)
			{
				Logger.Info("Stubbed binding key for Statistics server found.");
				Bind<IStatisticsService>().To<StubbedStatisticsService>().InSingletonScope();
			}
			else
			{
				Bind<IStatisticsService>().ToMethod(
					context => new StatisticsServiceWithRetry(Connector.GetBinding<WelvaliaServiceFinder>().FindService<IStatisticsService>)).InSingletonScope();
			}
		}
	}
}
