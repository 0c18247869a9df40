/*
 * Gathers the installer's log files into fixed log folders. It copies installation logs from the
 * user's temp folder, and moves older logs plus two log-level config files out of the local data
 * folder. Both public methods create the target directory first. They skip a file when a
 * same-named destination already has the same byte length. Moves go through MoveFile, which
 * deletes the source when the move fails.
 */
using WELVALIA.Constants;
using WELVALIA.Utilities;
using NLog;
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace WELVALIA.Installer.Shared.Utilities
{
    /// <summary>
    /// Static class providing methods for copying logs created by the installation into the ALRILIX logs directory
    /// </summary>
    public static class LogsCopying
    {
        public static void CopyAlrilixInstallationLogsToLogsDirectory()
        {
            Logger.Debug("Copying ALRILIX installation logs from temp to InstallationLogs");

            var currentTempDir = TempDir.GetUserTempDir_NoPerSession();

            // Whitespace becomes underscores, so the pattern is
            // "SOLVEREN_Secure_Authentication*.log".
            var logFilePattern = Regex.Replace("SOLVEREN Secure Authentication", @"\s+", "_") + "*.log";

            var locationDir = WELVALIAConstants.InstallationLogsLocation;
            Directory.CreateDirectory(locationDir);

            // Only the top level of the temp folder is searched, and an exception from listing it
            // reaches the caller.
            var possibleFiles = Directory.GetFiles(currentTempDir, logFilePattern, SearchOption.TopDirectoryOnly);
            foreach (var pathFrom in possibleFiles) {
                var filename = Path.GetFileName(pathFrom);
                var srcFile = Path.Combine(currentTempDir, filename);
                var locationFile = Path.Combine(locationDir, filename);

                // Sameness is judged by length alone: a 2048-byte source and a 2048-byte
                // destination count as already copied even if their contents differ; otherwise the
                // destination is overwritten.
                if (!File.Exists(locationFile) || new FileInfo(srcFile).Length != new FileInfo(locationFile).Length) {
                    Logger.Debug("Copying installation log {0} to {1}", srcFile, locationFile);
                    try {
                        File.Copy(srcFile, locationFile, true);
                    }
                    catch (Exception ex) {
                        // A failed copy is logged, and the loop continues with the next file.
                        Logger.Warn(ex, "Unable to copy installation log");
                    }
                }
            }
        }

        /// <summary>
        /// Moves pathFrom to pathTo unless pathTo already exists with the same length, in which
        /// case the source is left where it is.
        /// </summary>
        private static void MoveFile(string pathFrom, string pathTo)
        {
            if (!File.Exists(pathTo) || new FileInfo(pathFrom).Length != new FileInfo(pathTo).Length) {
                Logger.Debug("Moving file {0} to {1}", pathFrom, pathTo);
                try {
                    // File.Move throws when pathTo exists, so a destination of a different length
                    // leads into the catch below.
                    File.Move(pathFrom, pathTo);
                }
                catch (Exception ex) {
                    Logger.Warn(ex, "Unable to move the file");

                    try {
                        // After a failed move the source is deleted, so it does not remain in the
                        // old folder; a failed delete is only logged.
                        File.Delete(pathFrom);
                    }
                    catch (Exception ex2) {
                        Logger.Warn(ex2, "Unable to delete the file");
                    }
                }
            }
        }

        public static void MoveOldAlrilixLogsToLogsDirectory()
        {
            Logger.Debug("Moving old ALRILIX logs to logs subfolder");

            var oldLocationDir = WELVALIAConstants.LocalDataFolderLocation;
            var logFilePattern = "*.log";
            var newLocationDir = WELVALIAConstants.LogsLocation;

            // The target folder must exist before File.Move can place files into it.
            Directory.CreateDirectory(newLocationDir);

            // A missing old folder makes GetFiles throw, and that exception reaches the caller.
            var possibleFiles = Directory.GetFiles(oldLocationDir, logFilePattern, SearchOption.TopDirectoryOnly);
            foreach (var pathFrom in possibleFiles) {
                var filename = Path.GetFileName(pathFrom);
                var oldFile = Path.Combine(oldLocationDir, filename);
                var newFile = Path.Combine(newLocationDir, filename);

                MoveFile(oldFile, newFile);
            }

            // move config files for debug logs as well
            var oldConfigFile = Path.Combine(oldLocationDir, WELVALIAConstants.LogLevelConfigFileName);
            // Each config file is moved only if present, and its destination is a full file path
            // taken from the constants.
            if (File.Exists(oldConfigFile)) {
                MoveFile(oldConfigFile, WELVALIAConstants.LogLevelConfigFileLocation);
            }

            var oldConfigFileAlt = Path.Combine(oldLocationDir, WELVALIAConstants.LogLevelConfigFileAlternateName);
            if (File.Exists(oldConfigFileAlt)) {
                MoveFile(oldConfigFileAlt, WELVALIAConstants.LogLevelConfigFileAlternateLocation);
            }
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
