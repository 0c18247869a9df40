/*
 * Keeps the data version and data compatibility numbers as string core settings, read and written
 * through an ISettingsProvider, and upgrades stored settings written by older versions. The
 * getters parse the stored strings. Set writes both numbers back in invariant-culture form.
 * Migrate runs, in ascending order, every upgrade step whose threshold is above the version it is
 * given.
 */
using System;
using System.Globalization;
using WELVALIA.Core.Storage;
using WELVALIA.Services.Interfaces.StringEnums;
using WELVALIA.Services.Interfaces;
using WELVALIA.Core.Settings;
using NLog;
using static WELVALIA.Core.SettingsAccess.RadiusSettingsAccess;
using WELVALIA.Services.Interfaces.ApiDTOs;
using System.Collections.Generic;

namespace WELVALIA.Core.DataVersion
{
    public class ActiveDirectoryDataVersion : IDataVersion
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private ISettingsProvider settings;
        public ActiveDirectoryDataVersion(ISettingsProvider settings)
        {
            this.settings = settings;
        }
        public int GetDataVersion()
        {
            string str = settings.GetCoreSetting(SettingsScope.Core.GetStringValue(), "DataVersion");
            Logger.Trace("Data version: {0}", str);
            // int.Parse throws when the setting is missing or is not a plain integer. A store
            // without this key therefore fails here instead of returning a default.
            return int.Parse(str);
        }

        public int GetDataCompatibility()
        {
            string str = settings.GetCoreSetting(SettingsScope.Core.GetStringValue(), "DataCompatibility");
            Logger.Trace("Data compatibility: {0}", str);
            return int.Parse(str);
        }

        public void Migrate(int dataVersionFrom)
        {
            // The steps are cumulative: starting from version 3, both this step and the version-10
            // step run, while starting from 9 only the second one does.
            if (dataVersionFrom < 4)
            {
                bool val;
                // Only a value that does not parse as a boolean, including a missing one, is
                // replaced with "False". An existing "true" or "false" is left as it is.
                if (!Boolean.TryParse(settings.GetCoreSetting(SettingsScope.Licensing.GetStringValue(), "hard_tokens_enabled"), out val))
                {
                    settings.SetCoreSetting(SettingsScope.Licensing.GetStringValue(), "hard_tokens_enabled", false.ToString());
                }
            }
            if (dataVersionFrom < 10)
            {
                // For every stored radius server, each client's AttributesInRequest list is
                // replaced outright by the two ClientIP entries below. The client is then written
                // back under its own id and the same server id.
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
            settings.SetCoreSetting(SettingsScope.Core.GetStringValue(), "DataVersion", dataVersion.ToString(CultureInfo.InvariantCulture));
            settings.SetCoreSetting(SettingsScope.Core.GetStringValue(), "DataCompatibility", dataCompatibility.ToString(CultureInfo.InvariantCulture));
        }

    }
}
