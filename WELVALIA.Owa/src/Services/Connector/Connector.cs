/*
 * Gives the rest of the plugin one shared access point to the back-end services. A static Ninject
 * kernel built from ClientBindings resolves the Connector itself, so the four service interfaces
 * its constructor takes come from those bindings. The constructor wraps settings, authentication
 * and statistics in local helper types and exposes the settings and licensing services as given.
 * Other types can also be resolved through GetBinding.
 */
using System.Collections.Generic;
using Ninject;
using NLog;

namespace WELVALIA.Services.Connector
{
    public class Connector
    {
        private static readonly IKernel NinjectKernel = new StandardKernel(new ClientBindings());
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Filled on the first read of Instance and reused afterwards.
        /// </summary>
        private static Connector _instance;

        public readonly Settings Settings;
        public readonly WELVALIA.Services.Interfaces.Services.ISettingsService SettingsService;
        public readonly WELVALIA.Services.Interfaces.Services.ILicensingService LicensingService;
        public readonly Statistics.StatisticsServiceWrapper StatisticsService;
        public readonly AuthPreProcessingWrapper AuthenticationService;

        /// <summary>
        /// Ninject supplies these arguments when the kernel resolves Connector, so callers reach it
        /// through Instance rather than new.
        /// </summary>
        public Connector(Interfaces.Services.ISettingsService settingsService, 
                         Interfaces.Services.IAuthenticationService authenticationService, 
                         Interfaces.Services.ILicensingService licensingService,
                         Interfaces.Services.IStatisticsService statisticsService)
        {
            Logger.Debug("Service connector is initilizing");

            Settings = new Settings(settingsService);
            AuthenticationService = new AuthPreProcessingWrapper(authenticationService);

            SettingsService = settingsService;
            LicensingService = licensingService;
            StatisticsService = new Statistics.StatisticsServiceWrapper(statisticsService);
        }

        public static Connector Instance
        {
            get
            {
                // Resolving through the kernel rather than constructing directly lets the bindings
                // decide which service implementations are passed in.
                if (_instance == null)
                    _instance = GetBinding<Connector>();

                return _instance;
            }
        }

        public static T GetBinding<T>()
        {
            return NinjectKernel.Get<T>();
        }

        /// <summary>
        /// Delegates the health check to whatever WelvaliaServiceFinder the kernel resolves.
        /// </summary>
        public static List<Server> GetServersHealth()
        {
            return GetBinding<WelvaliaServiceFinder>().GetServersHealth();
        }
    }
}
