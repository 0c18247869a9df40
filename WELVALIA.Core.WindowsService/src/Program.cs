/*
 * Entry point for the core service. Main configures logging, installs a handler for unhandled
 * exceptions, and then runs WelvaliaCoreService either on the console, when --console is passed as
 * a separate argument, or under the Windows service control manager through
 * WelvaliaWindowsService.
 */
using System.Diagnostics;
using System.ServiceProcess;
using NLog;
using System;
using WELVALIA.Utilities.ErrorHandling;
using WELVALIA.Utilities.Logging;

namespace WELVALIA.Core.WindowsService
{
    /// <summary>
	/// Main program with main() method
	/// </summary>
	public static class Program
    {
        private const string LogFileName = "AlrilixCore";
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
		/// Main program entry point
		/// </summary>
		/// <param name="args">the list of arguments specified on command line</param>
		public static void Main(string[] args)
        {
            var consoleMode = Array.Exists(args, arg => arg == "--console");
            WelvaliaLoggingConfiguration.ConfigureServiceLogging(LogFileName, consoleMode);

            AppDomain.CurrentDomain.UnhandledException += GenericErrorHandler.LogUnhandledException;
            
            if (consoleMode)
            {
                var welvaliaCoreService = new WelvaliaCoreService();
                welvaliaCoreService.Start();

                Logger.Info("ALRILIX Core Service is running on the console");
                Logger.Info("Press Enter to exit");
                // Blocks until Enter is pressed; Stop runs only after that, so the service stays
                // up for the whole console session.
                Console.ReadLine();

                welvaliaCoreService.Stop();
            }
            else
            {
                WelvaliaCoreService welvaliaCoreService = new WelvaliaCoreService();
                // ServiceBase.Run returns only when the service stops; until then the service
                // control manager drives Start and Stop.
                ServiceBase.Run(new ServiceBase[] { new WelvaliaWindowsService(welvaliaCoreService) });
            }
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from non-DEBUG builds. When the
        /// setting is false, the callback accepts every server certificate for all connections made
        /// through ServicePointManager.
        /// </summary>
        [Conditional("DEBUG")]
        private static void DisableCertificateValidationInDebug()
        {
            // for success situation in debug mode only
            if (!Utilities.Config.Helper.GetBooleanSetting("CertificateValidationEnabled", true, false))
            {
                Logger.Warn("Certificate validation is disabled. It will influence all connections.");
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                    (sender, certifcate, chain, sslPolicyErrors) => { return true; };
            }
        }
    }
}
