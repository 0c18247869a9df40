/*
 * Entry point of the process: sets up logging and an unhandled-exception logger, then runs
 * CpProxyService either in the console or under the Service Control Manager.
 */
using System;
using System.ServiceProcess;
using NLog;
using WELVALIA.Utilities.ErrorHandling;
using WELVALIA.Utilities.Logging;

namespace WELVALIA.CredentialProvider.NamedPipeProxyService {
    public static class Program {
        private const string LogFileName = "CpProxy";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// "--console" runs the service in this console until Enter; otherwise it runs under the
        /// Service Control Manager.
        /// </summary>
        public static void Main(string[] args) {
            // The match is exact and case-sensitive, so "--Console" or "-console" falls through to
            // service mode.
            var consoleMode = Array.Exists(args, arg => arg == "--console");
            WelvaliaLoggingConfiguration.ConfigureServiceLogging(LogFileName, consoleMode);
            // Registered before the service starts, so exceptions thrown during Start are logged
            // too.
            AppDomain.CurrentDomain.UnhandledException += GenericErrorHandler.LogUnhandledException;

            if (consoleMode) {
                var service = new CpProxyService();
                service.Start();
                Logger.Info("Credential provider proxy service is running on the console");
                Logger.Info("Press Enter to exit");
                // Blocks until Enter is pressed. If input is redirected and already at its end,
                // ReadLine returns null at once and the service stops immediately. If Start
                // throws, Stop is never reached.
                Console.ReadLine();
                service.Stop();
            }
            else {
                ServiceBase.Run(new ServiceBase[] { new CpProxyWindowsService() });
            }
        }
    }
}
