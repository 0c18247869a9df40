/*
 * Routes NLog output into the WiX bootstrapper engine's log. Setup stores the engine, then points
 * NLog at a method-call target that invokes the static Log method with the level name and a
 * formatted line. Log turns the level name back into an NLog level, maps it to a WiX level through
 * LogLevelMap, and passes the line to the engine. Messages logged before Setup are dropped because
 * the engine is still null.
 */
using System;
using System.Collections.Generic;
using WELVALIA.Utilities.Logging;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using NLog;
using NLog.Config;
using LogLevel = NLog.LogLevel;
using WiXLogLevel = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.LogLevel;

namespace WELVALIA.Installer.WpfUi
{
    public static class LogAdapter
    {
        public static void Setup(Engine engine)
        {
            if (engine == null)
            {
                throw new ArgumentNullException("engine");
            }

            // The engine is stored before NLog is configured because the target calls Log, which
            // writes nothing while _engine is null.
            _engine = engine;

            // Setup NLog
            var methodCallTarget = new NLog.Targets.MethodCallTarget
                                       {
                                           ClassName = typeof(LogAdapter).AssemblyQualifiedName,
                                           MethodName = "Log",
                                       };

            // Parameters are passed to Log in the order added, so the level name must come first
            // to match Log(string logLevel, string message).
            methodCallTarget.Parameters.Add(new NLog.Targets.MethodCallParameter("${level}"));
            // Example: a Warn message "x" with no exception renders as "WARN: x " with a trailing
            // space; with an exception, its ToString text follows the message.
            methodCallTarget.Parameters.Add(new NLog.Targets.MethodCallParameter("${uppercase:${level}}: ${message} ${exception:format=tostring}"));

            // Installs this target as the whole NLog configuration with Trace as the lowest level,
            // so Trace and Debug messages also reach Log.
            SimpleConfigurator.ConfigureForTargetLogging(methodCallTarget, LogLevel.Trace);

            _engine.Log(WiXLogLevel.Standard, "Setup NLog logging.");
            
            Logger.Trace("NLog logging is working");
            WindowsVersionLogging.PrintWindowsVersion();
        }

        /// <summary>
        /// The method that gets called by NLog
        /// </summary>
        /// <param name="logLevel">Level to log at</param>
        /// <param name="message">Message to log</param>
        public static void Log(string logLevel, string message) {
            if (_engine != null) {
                LogLevel nlogLevel = LogLevel.FromString(logLevel);
                // Example: "Debug" maps to Verbose and "Error" to Error; a level with no entry in
                // the map falls back to Standard.
                WiXLogLevel wixLogLevel = LogLevelMap.ContainsKey(nlogLevel) ? LogLevelMap[nlogLevel] : WiXLogLevel.Standard;
                _engine.Log(wixLogLevel, message);
            }
        }

        // map NLog log level to WiX log level
        private static readonly Dictionary<LogLevel, WiXLogLevel> LogLevelMap = new Dictionary<LogLevel, WiXLogLevel> {
            {LogLevel.Trace, WiXLogLevel.Verbose},
            {LogLevel.Debug, WiXLogLevel.Verbose},
            {LogLevel.Error, WiXLogLevel.Error},
            {LogLevel.Fatal, WiXLogLevel.Error},
            {LogLevel.Info, WiXLogLevel.Standard},
            {LogLevel.Warn, WiXLogLevel.Standard}
        };


        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static Engine _engine;
    }
}
