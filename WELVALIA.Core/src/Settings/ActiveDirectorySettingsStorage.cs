/*
 * Keeps a settings string and a version number as two attributes of one Active Directory object.
 * The object is reached through a DirectoryEntry that DomainHelper opens at the schema's settings
 * container path. Load and Save each run their work once. On any exception they rebind the entry
 * and try one more time, and a second failure propagates. Each save stamps a fresh random version,
 * so a reader that still holds a matching version can skip re-reading the settings.
 */
using System;
using WELVALIA.Utilities.Network;
using System.DirectoryServices;
using NLog;

namespace WELVALIA.Core.Settings
{
    public class ActiveDirectorySettingsStorage : ISettingsStorage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly DomainHelper _domainHelper;
        private const int LdapNoSuchObjectError = unchecked((int)0x80072030);
        private const string SettingsProperty = "alrilixConfigurationData";
        private static readonly Random random = new Random();
        /// <summary>
        /// The one bound entry used by every load and save; after any failed call it is replaced by
        /// a new entry rather than reset.
        /// </summary>
        private DirectoryEntry settingsDe;
        private readonly string ObjectVersionProperty = "objectVersion";

        public ActiveDirectorySettingsStorage(DomainHelper domainHelper)
        {
            _domainHelper = domainHelper;
            // Binding here means a missing or unreachable container makes construction itself
            // throw.
            LoadSettingsDirectoryEntry();
        }

        private void LoadSettingsDirectoryEntry()
        {
            Logger.Trace("Loading settings directory entry");
            // The old entry is disposed before it is replaced, and a dispose failure is only
            // traced so that rebinding still goes ahead.
            if (settingsDe != null)
            {
                try
                {
                    Logger.Trace("Disposing directory entry");
                    settingsDe.Dispose();
                    Logger.Trace("Directory entry disposed");
                }
                catch (Exception exception)
                {
                    Logger.Trace(exception, "Unable to dispose directory entry.");
                }
            }
            settingsDe = _domainHelper.GetDirectoryEntry(_domainHelper.Schema.SettingsContainerPath, true);
            try
            {
                // Reading NativeObject forces the bind, so a bad path fails here rather than on
                // the first property read.
                var nativeObject = settingsDe.NativeObject;
            }
            catch (DirectoryServicesCOMException exception)
            {
                if (exception.ErrorCode == LdapNoSuchObjectError)
                {
                    Logger.Error(exception, "Settings storage directory entry was not found");
                }
                else
                {
                    Logger.Error(exception, "An unknown error occurred while retrieving the settings storage directory entry");
                }
                // Both branches only choose the log message; the exception is always rethrown to
                // the caller.
                throw;
            }
        }
        public LoadResult Load(int? onlyDifferentVersionThan)
        {
            try
            {
                return LoadInternal(onlyDifferentVersionThan);
            }
            catch (Exception exception)
            {
                Logger.Trace(exception, "Unable to load. Will retry with refreshed DirectoryEntry.");
                LoadSettingsDirectoryEntry();
                // There is only one retry, so a second exception leaves Load uncaught.
                return LoadInternal(onlyDifferentVersionThan);
            }
        }

        private LoadResult LoadInternal(int? onlyDifferentVersionThan)
        {
            // Only the version attribute is fetched first, so an unchanged version costs one small
            // read; an absent version counts as 0, so a caller passing 0 against an object with no
            // version gets UseCached.
            settingsDe.RefreshCache(new[] { ObjectVersionProperty });
            int versionFromStorage = (int?)settingsDe.Properties[ObjectVersionProperty].Value ?? 0;
            if (onlyDifferentVersionThan.HasValue && onlyDifferentVersionThan.Value == versionFromStorage)
            {
                return new LoadResult { UseCached = true };
            }
            settingsDe.RefreshCache(new[] { SettingsProperty });
            // A missing settings attribute yields an empty string, not null.
            string settings = settingsDe.Properties[SettingsProperty].Value as string ?? string.Empty;
            return new LoadResult { DataOrNull = settings, LoadedVersion = versionFromStorage };
        }

        public SaveResult Save(string value)
        {
            try
            {
                return SaveInternal(value);
            }
            catch (Exception exception)
            {
                Logger.Trace(exception, "Unable to save. Will retry with refreshed DirectoryEntry.");
                LoadSettingsDirectoryEntry();
                return SaveInternal(value);
            }
        }

        private SaveResult SaveInternal(string value)
        {
            // Random.Next gives a non-negative int, and it is not compared with the version
            // already stored.
            int newVersion = random.Next();
            settingsDe.Properties[SettingsProperty].Value = value;
            // Settings are committed before the version, so a reader that sees the new version
            // finds the new data already stored; if the version commit fails, the retry rewrites
            // both attributes with another random version.
            settingsDe.CommitChanges();
            settingsDe.Properties[ObjectVersionProperty].Value = newVersion;
            settingsDe.CommitChanges();
            return new SaveResult { LoadedVersion = newVersion };
        }
    }
}
