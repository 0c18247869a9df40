/*
 * Polls a directory tree once per second for up to 60 attempts, trying to open every file
 * exclusively. It returns as soon as a pass finds no locked file, or when the directory does not
 * exist. After the last attempt it only logs a warning and returns, without throwing.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using NLog;

namespace WELVALIA.Installer.Shared.Utilities
{
    /// <summary>
    /// Waits (up to a minute) until no file below a folder is held open by another process.
    /// </summary>
    public static class WaitingForLockedFiles
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void WaitFor(string directory)
        {
            for (int attempt = 0; attempt < 60; attempt++)
            {
                // Each pass stops at the first locked file but rescans the whole tree, so files
                // created in the meantime are checked too.
                var locked = Directory.Exists(directory)
                    ? Directory.GetFiles(directory, "*", SearchOption.AllDirectories).FirstOrDefault(IsLocked)
                    : null;
                if (locked == null)
                {
                    return;
                }
                Logger.Trace("Waiting for locked file: {0}", locked);
                Thread.Sleep(1000);
            }
            Logger.Warn("Files in {0} are still locked, continuing.", directory);
        }

        private static bool IsLocked(string file)
        {
            try
            {
                // Read/write access with FileShare.None fails with IOException while any other
                // handle is open; UnauthorizedAccessException is not an IOException and is not
                // caught here.
                using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false;
                }
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
