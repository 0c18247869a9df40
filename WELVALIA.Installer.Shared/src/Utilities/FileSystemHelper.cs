/*
 * Removes empty directories beneath a path, working from the bottom up. A parent whose only
 * contents were empty subdirectories is also removed, and so is the starting directory if it ends
 * up empty.
 */
using System.IO;
using System.Linq;
using NLog;

namespace WELVALIA.Installer.Shared.Utilities
{
    public static class FileSystemHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void DeleteEmptyDirectoriesInTree(string path)
        {
            Logger.Info("Deleting empty directories in: {0}", path);
            DeleteEmptyDirectoriesInTree(new DirectoryInfo(path));
        }


        /// <summary>
        /// Children are handled before the parent, so with a/b/c all empty, c, then b, then a are
        /// deleted. A reparse point is neither entered nor deleted, even when it is empty.
        /// </summary>
        private static void DeleteEmptyDirectoriesInTree(DirectoryInfo di)
        {
            if (di.Attributes.HasFlag(FileAttributes.ReparsePoint))
            {
                // do not remove recursively if reparse point (likely a symlink to somewhere outside of this directory tree)
                return;
            }

            foreach (var subDi in di.EnumerateDirectories())
            {
                DeleteEmptyDirectoriesInTree(subDi);
            }

            if (!di.EnumerateFileSystemInfos().Any())
            {
                Logger.Trace("Deleting empty directory: {0}", di.Name);
                di.Delete();
                Logger.Info("Empty directory deleted: {0}", di.Name);
            }
        }
    }
}
