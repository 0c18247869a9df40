using System.Diagnostics;
using System.IO;

namespace WELVALIA.Utilities
{
    public static class TempDir
    {
        /// <summary>
        /// The user's temp folder without the per-session subfolder Windows adds for remote
        /// desktop sessions (e.g. "...\Temp\2"), so every session of one user gets the same folder.
        /// </summary>
        public static string GetUserTempDir_NoPerSession()
        {
            var tempDir = Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var lastPart = Path.GetFileName(tempDir);
            int sessionId;
            if (int.TryParse(lastPart, out sessionId) && sessionId == Process.GetCurrentProcess().SessionId)
            {
                var parent = Path.GetDirectoryName(tempDir);
                if (!string.IsNullOrEmpty(parent))
                    return parent;
            }
            return tempDir;
        }
    }
}
