/*
 * Keeps the data version and data compatibility numbers as named rows in the DbInfo table, and
 * upgrades stored settings written by older versions. Every method opens its own IStorageWrapper
 * context and disposes it with a using block. The getters each read one row and parse it, and Set
 * updates both rows and saves once. Migrate runs each upgrade step whose threshold is above the
 * version it is given, lower thresholds first.
 */
using System;
using System.Globalization;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces;
using WELVALIA.Core.Settings;
using NLog;
using System.Linq;
using static WELVALIA.Core.SettingsAccess.RadiusSettingsAccess;
using System.Collections.Generic;
using WELVALIA.Services.Interfaces.ApiDTOs;

namespace WELVALIA.Core.DataVersion
{
    public class DatabaseDataVersion : IDataVersion
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Used by every method here, and also by the DatabaseSettingsProvider that the version-10
        /// migration step builds on top of it.
        /// </summary>
        private IStorageWrapper _storageWrapper;
        public DatabaseDataVersion(IStorageWrapper storageWrapper)
        {
            _storageWrapper = storageWrapper;
        }
        public int GetDataVersion()
        {
            string version = null;
            using (var contextLock = _storageWrapper.GetDbContext(ContextForEntity.DbInfo, StorageAccessType.Read))
            {
                // Single throws when there is no DataVersion row or more than one, and int.Parse
                // below throws if the value is not a plain integer. A missing or damaged row
                // therefore stops the caller instead of yielding a default.
                version = contextLock.DbInfo
                    .Where(info => info.Name.Equals("DataVersion"))
                    .Single().Value;
            }
            Logger.Trace("Data version: {0}", version);
            return int.Parse(version);
        }

        public int GetDataCompatibility()
        {
            string version = null;
            using (var contextLock = _storageWrapper.GetDbContext(ContextForEntity.DbInfo, StorageAccessType.Read))
            {
                version = contextLock.DbInfo
                    .Where(info => info.Name.Equals("DataCompatibility"))
                    .Single().Value;
            }
            Logger.Trace("Data compatibility: {0}", version);
            return int.Parse(version);
        }

        public void Migrate(int dataVersionFrom)
        {
            if (dataVersionFrom < 4)
            {
                // Set default value for hard_tokens_enabled.
                string licenseScope = SettingsScope.Licensing.GetStringValue();
                // The context is opened for write because a row may be added. SaveChanges is only
                // called when a row actually was added.
                using (var contextLock = _storageWrapper.GetDbContext(ContextForEntity.CoreSettings, StorageAccessType.Write))
                {
                    var entry = contextLock.CoreSettings
                        .Where(s => s.Scope.Equals(licenseScope) && s.Key.Equals("hard_tokens_enabled"))
                        .FirstOrDefault();
                    // Only a missing row is created, with the value "False". An existing row keeps
                    // whatever value it holds.
                    if (entry == null)
                    {
                        contextLock.CoreSettings.Add(new DbCoreSettingsEntry()
                        {
                            Scope = SettingsScope.Licensing.GetStringValue(),
                            Key = "hard_tokens_enabled",
                            Value = false.ToString()
                        });
                        contextLock.SaveChanges();
                    }
                }
            }
            if (dataVersionFrom < 10)
            {
                // A settings provider over the same storage wrapper is used, so radius servers and
                // clients are read and written through the settings API instead of raw rows.
                DatabaseSettingsProvider settings = new DatabaseSettingsProvider(_storageWrapper);
                // For every stored radius server, each client's AttributesInRequest list is
                // replaced outright by the two ClientIP entries and saved under its own id and
                // server id. Starting from version 3, this runs after the step above.
                settings.GetComponents<RadiusServerSettingsSerializable>("radius", (serverId, server) =>
                {
                    var clients = settings.GetRadiusClientList(serverId);
                    foreach (RadiusClientSettingsSerializable client in clients)
                    {
                        client.AttributesInRequest = new List<RadiusAttributeBasicSettingsSerializable>()
                        {
                            new RadiusAttributeBasicSettingsSerializable()
                            {
                                AttributeType = RadiusAttributeTypes.ClientIP,
                                VendorId = 1,
                                AttributeId = 66
                            },
                            new RadiusAttributeBasicSettingsSerializable()
                            {
                                AttributeType = RadiusAttributeTypes.ClientIP,
                                VendorId = 1,
                                AttributeId = 31
                            }
                        };
                        settings.SetRadiusClient(client.Id, serverId, client);
                    }
                });
            }
        }

        public void Set(int dataVersion, int dataCompatibility)
        {
            Logger.Trace("Saving: dataVersion={0}, dataCompatibility={1}", dataVersion, dataCompatibility);
            string dataVersionStr = dataVersion.ToString(CultureInfo.InvariantCulture);
            string dataCompabilityStr = dataCompatibility.ToString(CultureInfo.InvariantCulture);
            // Both rows are changed in one context and committed by a single SaveChanges call.
            // Single throws if either row is missing. The values were formatted with the invariant
            // culture above, so GetDataVersion and GetDataCompatibility can parse them back.
            using (var contextLock = _storageWrapper.GetDbContext(ContextForEntity.DbInfo, StorageAccessType.Write))
            {
                contextLock.DbInfo
                    .Where(info => info.Name.Equals("DataVersion"))
                    .Single().Value = dataVersionStr;
                contextLock.DbInfo
                    .Where(info => info.Name.Equals("DataCompatibility"))
                    .Single().Value = dataCompabilityStr;
                contextLock.SaveChanges();
            }
        }
    }
}
