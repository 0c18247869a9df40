/*
 * Chooses how to host the RADIUS server: with a "--console" argument it runs the server in the
 * foreground until Enter is pressed, otherwise it hands a RadiusWindowsService to the Service
 * Control Manager. The unhandled-exception handler is attached before anything else, and logging
 * is configured before either path writes its first message.
 */
using WELVALIA.Utilities.ErrorHandling;
using WELVALIA.Utilities.Logging;
using NLog;
using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace WELVALIA.Radius.WindowsService
{
    public static class Program
    {
        #region Private Constants
        /// <summary>
        /// Service log name
        /// </summary>
        private const string LogFileName = "Radius";
        #endregion

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        #region Public Methods
        /// <summary>
        /// The main entry point for the application
        /// </summary>
        public static void Main(string[] args)
        {
            // initialise unhandled exception handling
            AppDomain.CurrentDomain.UnhandledException += GenericErrorHandler.LogUnhandledException;
            // The match is exact, so "--Console" or "-console" falls through to service mode.
            if (Array.Exists(args, arg => arg == "--console"))
            {
                WelvaliaLoggingConfiguration.ConfigureServiceLogging(LogFileName, true);
                Logger.Info("Running RADIUS server from command line");
                var server = new AlrilixRadiusServer();
                // Console mode passes an empty argument array, whereas service mode forwards the
                // start arguments from the Service Control Manager.
                server.OnStart(new string[0]);
                Logger.Info("Press <ENTER> to terminate the service and exit...");
                Console.ReadLine();
                // Runs as soon as ReadLine returns, including when input is already closed.
                server.OnStop();
            }
            else
            {
                WelvaliaLoggingConfiguration.ConfigureServiceLogging(LogFileName, false);
                Logger.Debug("ALRILIX Radius server starting as a Windows Service");
                // Blocks until the service stops.
                ServiceBase.Run(new ServiceBase[] { new RadiusWindowsService() });
            }
        }
        #endregion
    }
}
