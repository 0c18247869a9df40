using System;
using System.Diagnostics;
using WELVALIA.Constants;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System.IO;

namespace WELVALIA.Utilities.Logging
{
    public class WelvaliaLoggingConfiguration
    {
        /// <summary>
        /// Only builds a configuration when none is loaded, so an NLog config file takes
        /// precedence. The version details are logged either way.
        /// </summary>
        public static void ConfigureServiceLogging(string logFileName, bool logToConsole = false)
        {
            if (NLog.LogManager.Configuration == null)
            {
                var config = new LoggingConfiguration();
                ConfigureFileLogging(logFileName, config, GetConfiguredLogLevel());
                // Only errors go to the Windows event log, whatever level the file log uses.
                ConfigureEventLogging(config, NLog.LogLevel.Error);
                if (logToConsole)
                {
                    ConfigureConsoleLogging(config, NLog.LogLevel.Trace);
                }
                NLog.LogManager.Configuration = config;
            }
            WindowsVersionLogging.PrintWindowsVersion();
        }

        private static void ConfigureConsoleLogging(LoggingConfiguration config, NLog.LogLevel minLevel)
        {
            var consoleTarget = new ColoredConsoleTarget();

            consoleTarget.Layout = "${uppercase:${level}}: ${message} ${exception:format=tostring}";
            config.AddTarget("console", consoleTarget);

            config.LoggingRules.Add(new LoggingRule("*", minLevel, consoleTarget));
        }

        private static void ConfigureEventLogging(LoggingConfiguration config, NLog.LogLevel minLevel)
        {
            var eventLogTarget = new EventLogTarget();
            eventLogTarget.Source = "SOLVEREN Secure Authentication";
            eventLogTarget.Layout = "${message}";
            config.AddTarget("eventlog", eventLogTarget);

            config.LoggingRules.Add(new LoggingRule("*", minLevel, eventLogTarget));
        }

        private static void ConfigureFileLogging(string logFileName, LoggingConfiguration config, NLog.LogLevel minLevel)
        {
            var logFolder = WELVALIAConstants.LogsLocation;
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }

            Layout layout = null;
            // At Debug or lower, full exception text with stack is written; above that only the
            // short exception form.
            if (minLevel <= NLog.LogLevel.Debug)
            {
                layout = @"${longdate} ${uppercase:${level}} ${logger} ${message} ${exception:format=tostring}";
            }
            else
            {
                layout = @"${longdate} ${uppercase:${level}} ${logger} ${message} ${exception}";
            }

            var fileTarget = new FileTarget
            {
                FileName = Path.Combine(logFolder, logFileName + ".log"),

                // old log files will be moved to this archive file.
                ArchiveFileName = Path.Combine(logFolder, logFileName + "-" + "${shortdate}" + ".{#}.zip"),

                // log file layout
                Layout = layout,

                // Archive log files every month 
                ArchiveEvery = FileArchivePeriod.Month,

                // Numbering for log files in archive filename
                ArchiveNumbering = ArchiveNumberingMode.Sequence,

                // Do not concurrently write to logs
                ConcurrentWrites = false,

                // Number of archived log files (.{#}.zip) to be kept
                MaxArchiveFiles = 24,

                // Enable archive log file compression
                EnableArchiveFileCompression = true
            };

            config.AddTarget("file", fileTarget);
            config.LoggingRules.Add(new LoggingRule("*", minLevel, fileTarget));
        }

        /// <summary>
        /// Same as service logging but without the event log target.
        /// </summary>
        public static void ConfigureApplicationLogging(string logFileName, bool logToConsole = false)
        {
            if (NLog.LogManager.Configuration == null)
            {
                var config = new LoggingConfiguration();
                ConfigureFileLogging(logFileName, config, GetConfiguredLogLevel());
                if (logToConsole)
                {
                    ConfigureConsoleLogging(config, NLog.LogLevel.Trace);
                }
                NLog.LogManager.Configuration = config;
            }
            WindowsVersionLogging.PrintWindowsVersion();
        }

        /// <summary>
        /// Reads the level from the primary file, else the alternate one. A missing file,
        /// unreadable text or an unknown level name falls back to Info.
        /// </summary>
        private static NLog.LogLevel GetConfiguredLogLevel()
        {
            try
            {
                string configFilePath = null;
                if (File.Exists(WELVALIAConstants.LogLevelConfigFileLocation))
                {
                    configFilePath = WELVALIAConstants.LogLevelConfigFileLocation;
                }
                else if (File.Exists(WELVALIAConstants.LogLevelConfigFileAlternateLocation))
                {
                    configFilePath = WELVALIAConstants.LogLevelConfigFileAlternateLocation;
                }

                if (configFilePath != null)
                {
                    var levelString = OneLineAnyEncodingFile.GetString(configFilePath);

                    if (levelString != null)
                    {
                        return NLog.LogLevel.FromString(levelString.ToLowerInvariant());
                    }
                }
            }
            catch
            {
            }
            return NLog.LogLevel.Info;
        }

        public static void OpenLoggingFolderInWindowsExplorer()
        {
            Process.Start(WELVALIAConstants.LogsLocation);
        }
    }
}
