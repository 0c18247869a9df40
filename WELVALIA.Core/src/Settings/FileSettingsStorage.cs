/*
 * Stores the whole settings text in one file. The constructor makes sure the folder and the file
 * exist, Load returns the file's full contents and Save overwrites it. A lock per instance keeps a
 * load from overlapping a save on the same instance.
 */
using System;
using System.IO;
using NLog;

namespace WELVALIA.Core.Settings
{
    public class FileSettingsStorage : ISettingsStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _filename;
        private readonly object _lock = new object(); 

        public FileSettingsStorage(string filename)
        {
            try
            {
                _filename = Path.GetFullPath(filename);
                var directoryName = Path.GetDirectoryName(_filename);
                if (!Directory.Exists(directoryName))
                {
                    Logger.Debug("Creating settings folder {0}.", directoryName);
                    Directory.CreateDirectory(directoryName);
                }

                Logger.Debug("FileSettingStore instantiated using file '{0}'.", _filename);
                if (!File.Exists(_filename))
                {
                    Logger.Debug("Settings file does not exist; creating a new one.");
                    File.Create(_filename).Close();
                }
            }
            catch (Exception ex)
            {
                // throw; rethrows the original exception with its stack trace after the warning is
                // logged.
                Logger.WarnException("Unable to access / create settings file '" + filename + "'.", ex);
                throw;
            }
        }

        /// <summary>
        /// The version argument is ignored, and a newly created file loads as an empty string.
        /// </summary>
        public LoadResult Load(int? onlyDifferentVersionThan = null)
        {
            lock (_lock)
            {
                return new LoadResult { DataOrNull = File.ReadAllText(_filename) };
            }
        }

        public SaveResult Save(string value)
        {
            lock (_lock)
            {
                // The new text replaces everything previously in the file.
                File.WriteAllText(_filename, value);
            }
            return new SaveResult();
        }
    }
}
